/*
 * Wraps one open SqlConnection to a SQL Server instance and runs SQL text on it, returning a
 * reader, a scalar, a filled DataTable or a row count. Every command is built by CreateCommand, so
 * all of them share the connection and have no timeout. The constructor opens the connection at
 * once and reads @@servername, which ServerName and InstanceName reuse. The cmdshell variants hold
 * the object's lock while they switch xp_cmdshell on, run the statement, and switch it off again
 * in finally, so the setting is reset even when the statement throws.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace SQLSrvGUI
{
	/// <summary>
	/// 一个 SQL Server 实例的数据访问层：共用一个打开的连接，调用者用 lock 锁住本对象后使用。
	/// </summary>
	public class DataAccessTierClass
	{
		private SqlConnection connection;
		private string serverName;

		public DataAccessTierClass(string connectionString)
		{
			connection = new SqlConnection(connectionString);
			connection.Open();
			// Read once here, so ServerName and InstanceName never need another round trip.
			serverName = (string)ExecScalar("select @@servername");
		}

		/// <summary>
		/// 共用的连接，作业通过其 InfoMessage 事件接收服务器消息
		/// </summary>
		public SqlConnection Connection
		{
			get { return connection; }
		}

		/// <summary>
		/// 服务器的 @@servername
		/// </summary>
		public string ServerName
		{
			get { return serverName; }
		}

		/// <summary>
		/// 实例名：服务器名中“\”之后的部分，没有时为 (local)
		/// </summary>
		public string InstanceName
		{
			get
			{
				int i = serverName.IndexOf("\\");
				// Example: "SRV\INST" has the backslash at index 3 and yields "INST"; "SRV" has
				// none and yields "(local)".
				return i == -1 ? "(local)" : serverName.Substring(i + 1);
			}
		}

		private SqlCommand CreateCommand(string sql)
		{
			SqlCommand cmd = new SqlCommand(sql, connection);
			// 0 removes the client-side timeout, so long-running statements are never cut off by
			// the client.
			cmd.CommandTimeout = 0;
			return cmd;
		}

		public SqlDataReader ExecReader(string sql)
		{
			// The caller owns the reader and must dispose it; while it is open, the shared
			// connection cannot run another command unless the connection string enables multiple
			// active result sets.
			return CreateCommand(sql).ExecuteReader();
		}

		public object ExecScalar(string sql)
		{
			return CreateCommand(sql).ExecuteScalar();
		}

		public DataTable Execute(string sql)
		{
			DataTable table = new DataTable();
			Execute(sql, table);
			return table;
		}

		public void Execute(string sql, DataTable table)
		{
			// The connection is already open, so Fill leaves it open. Fill adds rows to the given
			// table instead of replacing them.
			using (SqlDataAdapter adapter = new SqlDataAdapter(CreateCommand(sql)))
			{
				adapter.Fill(table);
			}
		}

		public int ExecNoQuery(string sql)
		{
			return CreateCommand(sql).ExecuteNonQuery();
		}

		/// <summary>
		/// 打开 xp_cmdshell 后执行语句，再关闭（2005 及以后默认关闭）
		/// </summary>
		public DataTable ExecWithCmdshell(string sql)
		{
			// Monitor locks are reentrant, so a caller that already holds this object's lock can
			// call this on the same thread.
			lock (this)
			{
				SetCmdshell(1);
				try
				{
					return Execute(sql);
				}
				finally
				{
					SetCmdshell(0);
				}
			}
		}

		public void ExecNoQueryWithCmdshell(string sql)
		{
			lock (this)
			{
				SetCmdshell(1);
				try
				{
					ExecNoQuery(sql);
				}
				finally
				{
					SetCmdshell(0);
				}
			}
		}

		private void SetCmdshell(int value)
		{
			// 'show advanced options' is turned on first because xp_cmdshell is an advanced
			// option; each reconfigure applies the sp_configure before it. Switching off with 0
			// resets only xp_cmdshell.
			SqlCommand cmd = CreateCommand("exec master..sp_configure 'show advanced options', 1; reconfigure; exec master..sp_configure 'xp_cmdshell', @value; reconfigure");
			cmd.Parameters.AddWithValue("@value", value);
			cmd.ExecuteNonQuery();
		}
	}
}
