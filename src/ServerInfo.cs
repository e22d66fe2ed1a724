/*
 * Probes one SQL Server instance and caches the results in public fields: names, version, Agent
 * state, a per-database table and the component's registration rows. Refresh is the only method
 * that fills them. It reuses an open DataAccessTierClass or opens one from the stored connection
 * string, then runs every query under a lock on that object. The outcome is summed up in Status,
 * which leaves UNKNOWN after the first call.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace SQLSrvGUI
{
	/// <summary>
	/// 一个 SQL Server 实例的信息：连接、版本、代理状态、数据库列表和组件的注册状态
	/// </summary>
	public class ServerInfo
	{
		public enum InstanceStatus
		{
			UNKNOWN,		// 尚未检查
			STOPPED,		// 无法连接服务器
			FAILED,			// 连接上了，但登录或检查失败
			NOTINSTALLED,	// 未安装服务器端组件
			UNAUTHORIZED,	// 已安装，未激活
			EXPIRED,		// 注册已过期
			REGISTERED		// 已注册
		}

		/// <summary>
		/// Database ids 1 to 4 are the built-in system databases. RecoveryModel maps SIMPLE to 1,
		/// FULL to 2 and anything else to 3. LastFullBackup is NULL when msdb has no backup row of
		/// type 'D' for that database.
		/// </summary>
		private const string sqlDBInfo = @"select d.name DatabaseName,
 case when d.dbid <= 4 then 1 else 0 end IsSystemDatabase,
 databaseproperty(d.name, 'IsReadOnly') IsReadOnly,
 databaseproperty(d.name, 'IsInStandBy') IsInStandby,
 databaseproperty(d.name, 'IsInLoad') IsRestoring,
 databaseproperty(d.name, 'IsInRecovery') IsRecovering,
 databaseproperty(d.name, 'IsEmergencyMode') IsEmergency,
 databaseproperty(d.name, 'IsSuspect') IsSuspect,
 case when databasepropertyex(d.name, 'Status') = 'ONLINE' then 1 else 0 end IsOnline,
 databaseproperty(d.name, 'IsOffline') IsOffline,
 case databasepropertyex(d.name, 'Recovery') when 'SIMPLE' then 1 when 'FULL' then 2 else 3 end RecoveryModel,
 d.crdate CreationDate, d.filename FileName,
 (select max(b.backup_finish_date) from msdb..backupset b where b.database_name = d.name and b.type = 'D') LastFullBackup
from master..sysdatabases d order by d.name";

		private string connectionString;

		/// <summary>
		/// 配置文件中的名称，即树中显示的文字
		/// </summary>
		public string Name;
		public DataAccessTierClass Datc;
		public string ServerName;
		public string MachineName;
		public string Version;
		/// <summary>
		/// xp_servicecontrol 返回的代理状态（Running. 或 Stopped.），无代理时为 null
		/// </summary>
		public string AgentStatus;
		public DataTable TableDBInfo = new DataTable();
		public DataTable TableRegInfo = new DataTable();
		public InstanceStatus Status = InstanceStatus.UNKNOWN;

		public ServerInfo(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>
		/// 重新读取实例的全部信息并确定其状态
		/// </summary>
		public void Refresh()
		{
			try
			{
				// A connection that exists but is not open is replaced, not reopened. A failure
				// here leaves Datc and all cached fields as they were.
				if (Datc == null || Datc.Connection.State != ConnectionState.Open)
					Datc = new DataAccessTierClass(connectionString);
			}
			catch (SqlException e)
			{
				// 18456：登录失败
				Status = e.Number == 18456 ? InstanceStatus.FAILED : InstanceStatus.STOPPED;
				return;
			}
			catch (Exception)
			{
				Status = InstanceStatus.STOPPED;
				return;
			}

			lock (Datc)
			{
				try
				{
					using (SqlDataReader reader = Datc.ExecReader("select @@servername, serverproperty('MachineName'), serverproperty('ProductVersion')"))
					{
						// A NULL in any of the three columns makes GetString throw, which the
						// outer catch turns into FAILED.
						reader.Read();
						ServerName = reader.GetString(0);
						MachineName = reader.GetString(1);
						Version = reader.GetString(2);
					}
					try
					{
						// Failure of this query, for example when the procedure is missing or not
						// permitted, only clears AgentStatus. The rest of the refresh goes on.
						DataTable agent = Datc.Execute("exec master..xp_servicecontrol 'QueryState', 'SQLServerAgent'");
						AgentStatus = agent.Rows.Count > 0 ? agent.Rows[0][0] as string : null;
					}
					catch (SqlException)
					{
						AgentStatus = null;
					}

					DataTable dbInfo = Datc.Execute(sqlDBInfo);
					// The key on DatabaseName lets callers find a database's row by name with
					// Rows.Find.
					dbInfo.PrimaryKey = new DataColumn[] { dbInfo.Columns["DatabaseName"] };
					TableDBInfo = dbInfo;

					// object_id gives NULL when the procedure does not exist. On this path
					// TableRegInfo keeps whatever an earlier call stored.
					if (Datc.ExecScalar("select object_id('master..vtbackup')") is DBNull)
					{
						Status = InstanceStatus.NOTINSTALLED;
						return;
					}
					DataTable regInfo = Datc.Execute("exec master..vtdata 'select I_type, SN, D_expire from registration'");
					TableRegInfo = regInfo;
					// An empty registration table means the component is installed but not
					// activated.
					if (regInfo.Rows.Count == 0)
						Status = InstanceStatus.UNAUTHORIZED;
					else if (!regInfo.Rows[0].IsNull("expire") && (DateTime)regInfo.Rows[0]["expire"] < DateTime.Now)
						Status = InstanceStatus.EXPIRED;
					else
						Status = InstanceStatus.REGISTERED;
				}
				catch (Exception)
				{
					// 检查失败的实例与登录失败时一样，不保留可用的连接
					Datc.Connection.Close();
					// With Datc null, the next Refresh opens a fresh connection from
					// connectionString.
					Datc = null;
					Status = InstanceStatus.FAILED;
				}
			}
		}
	}
}
