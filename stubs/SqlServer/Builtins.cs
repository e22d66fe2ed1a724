// Part of a stand-in for SQL Server (with the backup component) used to run the SQLSrvGUI client here.
// The system procedures the client calls: sp_configure/RECONFIGURE, xp_cmdshell ('set NAME' only),
// registry reads and writes, xp_servicecontrol QueryState, and msdb's sp_add_job* family.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStub
{
	static class Builtins
	{
		public static void Register()
		{
			Procedures.Register("sp_executesql", Engine.ExecuteSql);
			Procedures.Register("sp_configure", Configure);
			Procedures.Register("xp_cmdshell", CmdShell);
			Procedures.Register("xp_instance_regread", RegRead);
			Procedures.Register("xp_regread", RegRead);
			Procedures.Register("xp_instance_regwrite", RegWrite);
			Procedures.Register("xp_regwrite", RegWrite);
			Procedures.Register("xp_servicecontrol", ServiceControl);
			Procedures.Register("sp_add_job", AddJob);
			Procedures.Register("sp_add_jobserver", AddJobServer);
			Procedures.Register("sp_add_jobschedule", AddJobSchedule);
			Procedures.Register("sp_add_jobstep", AddJobStep);
		}

		static string Text(object v) => Value.Text(v);
		static int? Int(object v) => v == null ? null : (int)Value.Convert(v, ColType.Int);
		static string Like(string s) => s.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "%";
		static string Now => Value.Text(DateTime.Now);

		// ---- sp_configure ----

		static int Configure(Session s, ProcArgs a)
		{
			var srv = s.Server;
			string name = Text(a.Get("configname", 0));
			object val = a.Get("configvalue", 1);
			bool adv = Convert.ToInt64(srv.Scalar("select run_value from configure where name = 'show advanced options'") ?? 0L) != 0;
			string sql = "select name, minimum, maximum, value, run_value from configure where (@p0 is null or name = @p0 or name like @p1 escape '\\')"
				+ (adv ? "" : " and advanced = 0") + " order by name";
			var rows = srv.Query(sql, name, Like(name ?? ""));
			if (name != null)
			{
				var exact = rows.Where(r => string.Equals((string)r[0], name, StringComparison.OrdinalIgnoreCase)).ToList();
				if (exact.Count > 0) rows = exact;
				if (rows.Count == 0) throw new SqlError(15123, $"The configuration option '{name}' does not exist, or it may be an advanced option.");
				if (rows.Count > 1) throw new SqlError(15125, $"The configuration option '{name}' is not unique.");
			}
			if (name == null || val == null)
			{
				var rs = new ResultSet(("name", ColType.NVarChar), ("minimum", ColType.Int), ("maximum", ColType.Int), ("config_value", ColType.Int), ("run_value", ColType.Int));
				foreach (var r in rows) rs.Add(r);
				s.Send(rs);
				return 0;
			}
			int v = (int)Value.Convert(val, ColType.Int);
			if (v < (long)rows[0][1] || v > (long)rows[0][2]) throw new SqlError(15129, $"'{v}' is not a valid value for configuration option '{rows[0][0]}'.");
			srv.Exec("update configure set value = @p0 where name = @p1", v, rows[0][0]);
			s.Info(15457, $"Configuration option '{rows[0][0]}' changed from {rows[0][3]} to {v}. Run the RECONFIGURE statement to install.");
			return 0;
		}

		public static void Reconfigure(Server srv) => srv.Exec("update configure set run_value = value");

		// ---- xp_cmdshell ----

		static int CmdShell(Session s, ProcArgs a)
		{
			var srv = s.Server;
			if (Convert.ToInt64(srv.Scalar("select run_value from configure where name = 'xp_cmdshell'") ?? 0L) == 0)
				throw new SqlError(15281, "SQL Server blocked access to procedure 'sys.xp_cmdshell' of component 'xp_cmdshell' because this component is turned off "
					+ "as part of the security configuration for this server. A system administrator can enable the use of 'xp_cmdshell' by using sp_configure. "
					+ "For more information about enabling 'xp_cmdshell', see \"Surface Area Configuration\" in SQL Server Books Online.");
			string cmd = (Text(a.Get("command_string", 0)) ?? "").Trim();
			var rs = new ResultSet(("output", ColType.NVarChar));
			int rc = 0;
			var m = Regex.Match(cmd, @"^set(?:\s+([^\s=]+))?\s*$", RegexOptions.IgnoreCase);
			if (m.Success)
			{
				string prefix = m.Groups[1].Value;
				var rows = srv.Query("select name, value from environment where name like @p0 escape '\\' order by name", Like(prefix));
				foreach (var r in rows) rs.Add($"{r[0]}={r[1]}");
				if (rows.Count == 0) { rs.Add($"Environment variable {prefix} not defined"); rc = 1; }
			}
			else
			{
				rs.Add($"'{cmd.Split(' ')[0]}' is not recognized as an internal or external command,");
				rs.Add("operable program or batch file.");
				rc = 1;
			}
			s.Send(rs);
			return rc;
		}

		// ---- registry ----

		static string Hive(string h)
		{
			h = (h ?? "").Trim().ToUpperInvariant();
			return h switch { "HKLM" => "HKEY_LOCAL_MACHINE", "HKCU" => "HKEY_CURRENT_USER", _ => h };
		}

		static string Key(string k) => (k ?? "").Trim().Trim('\\');

		static int RegRead(Session s, ProcArgs a)
		{
			if (a.Count < 3) throw new SqlError(22001, "xp_instance_regread: expected a root key, a key and a value name.");
			string name = Text(a[2]);
			var rows = s.Server.Query("select type, value from registry where hive = @p0 and key = @p1 and value_name = @p2", Hive(Text(a[0])), Key(Text(a[1])), name);
			bool dword = rows.Count > 0 && (string)rows[0][0] == "REG_DWORD";
			object v = rows.Count == 0 ? null : dword ? (object)(int)(uint)long.Parse((string)rows[0][1], CultureInfo.InvariantCulture) : rows[0][1];
			if (a.Count >= 4) { a[3] = v; return 0; }
			var rs = new ResultSet(("Value", ColType.NVarChar), ("Data", dword ? ColType.Int : ColType.NVarChar));
			if (rows.Count > 0) rs.Add(name, v);
			s.Send(rs);
			return 0;
		}

		static int RegWrite(Session s, ProcArgs a)
		{
			if (a.Count < 5) throw new SqlError(22023, "xp_instance_regwrite: expected a root key, a key, a value name, a type and a value.");
			string type = (Text(a[3]) ?? "").Trim().ToUpperInvariant();
			object v = a[4];
			string text = type switch
			{
				"REG_DWORD" => v == null ? "0" : ((long)Value.Convert(v, ColType.BigInt) & 0xFFFFFFFFL).ToString(CultureInfo.InvariantCulture),
				"REG_SZ" or "REG_EXPAND_SZ" => Text(v) ?? "",
				_ => throw new SqlError(22023, $"xp_instance_regwrite: the value type '{type}' is not supported.")
			};
			s.Server.Exec("insert or replace into registry values(@p0, @p1, @p2, @p3, @p4)", Hive(Text(a[0])), Key(Text(a[1])), Text(a[2]), type, text);
			return 0;
		}

		// ---- xp_servicecontrol ----

		static int ServiceControl(Session s, ProcArgs a)
		{
			string action = Text(a[0]), service = Text(a[1]);
			if (!string.Equals(action, "QueryState", StringComparison.OrdinalIgnoreCase))
				throw new SqlError(22003, $"xp_servicecontrol: the action '{action}' is not supported by this server.");
			string state = s.Server.Setting("Service:" + service)
				?? throw new SqlError(22003, "xp_servicecontrol() returned error 1060, 'The specified service does not exist as an installed service.'");
			var rs = new ResultSet(("Current Service State", ColType.NVarChar));
			rs.Add(state);
			s.Send(rs);
			return 0;
		}

		// ---- msdb jobs ----

		static int AddJob(Session s, ProcArgs a)
		{
			var srv = s.Server;
			string name = Text(a.Get("job_name", 0));
			if (string.IsNullOrWhiteSpace(name)) { s.Error(new SqlError(14234, "The specified '@job_name' is invalid.")); return 1; }
			if (srv.Scalar("select 1 from sysjobs where name = @p0", name) != null)
			{
				s.Error(new SqlError(14261, $"The specified @name ('{name}') already exists."));
				return 1;
			}
			var id = Guid.NewGuid();
			srv.Exec("insert into sysjobs values(@p0, @p1, @p2, @p3, 1, @p4, @p5, @p5)", id, name, Int(a.Get("enabled", 1)) ?? 1,
				Text(a["description"]) ?? "No description available.", Text(a["owner_login_name"]) ?? s.User, Now);
			a["job_id"] = id;
			return 0;
		}

		/// <summary>The job named by @job_id or @job_name; null (and an error message) when there is none.</summary>
		static string Job(Session s, ProcArgs a)
		{
			object id = a["job_id"];
			string name = Text(a["job_name"]);
			if (id == null && name == null)
			{
				s.Error(new SqlError(14280, "Supply either a job name (and job aspect), or a job ID (and job aspect)."));
				return null;
			}
			string found = id != null
				? s.Server.Scalar("select job_id from sysjobs where job_id = @p0", Value.Convert(id, ColType.UniqueIdentifier)) as string
				: s.Server.Scalar("select job_id from sysjobs where name = @p0", name) as string;
			if (found == null)
				s.Error(new SqlError(14262, id != null ? $"The specified @job_id ('{Text(Value.Convert(id, ColType.UniqueIdentifier))}') does not exist."
					: $"The specified @job_name ('{name}') does not exist."));
			return found;
		}

		static int AddJobServer(Session s, ProcArgs a)
		{
			string job = Job(s, a);
			if (job == null) return 1;
			string server = Text(a["server_name"]);
			if (server == null || server == "(local)" || server == ".") server = s.Server.Setting("ServerName");
			if (s.Server.Scalar("select 1 from sysjobservers where job_id = @p0", job) != null)
			{
				s.Error(new SqlError(14269, $"Job '{s.Server.Scalar("select name from sysjobs where job_id = @p0", job)}' is already targeted at server '{server}'."));
				return 1;
			}
			s.Server.Exec("insert into sysjobservers values(@p0, 0, @p1)", job, server);
			return 0;
		}

		static int AddJobSchedule(Session s, ProcArgs a)
		{
			string job = Job(s, a);
			if (job == null) return 1;
			string name = Text(a["name"]);
			if (string.IsNullOrWhiteSpace(name)) { s.Error(new SqlError(14234, "The specified '@name' is invalid.")); return 1; }
			s.Server.Exec("insert into sysjobschedules(job_id, name, enabled, freq_type, freq_interval, freq_subday_type, freq_subday_interval, " +
				"freq_relative_interval, freq_recurrence_factor, active_start_date, active_end_date, active_start_time, active_end_time) " +
				"values(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12)",
				job, name, Int(a["enabled"]) ?? 1, Int(a["freq_type"]) ?? 1, Int(a["freq_interval"]) ?? 0, Int(a["freq_subday_type"]) ?? 0,
				Int(a["freq_subday_interval"]) ?? 0, Int(a["freq_relative_interval"]) ?? 0, Int(a["freq_recurrence_factor"]) ?? 0,
				Int(a["active_start_date"]) ?? int.Parse(DateTime.Now.ToString("yyyyMMdd")), Int(a["active_end_date"]) ?? 99991231,
				Int(a["active_start_time"]) ?? 0, Int(a["active_end_time"]) ?? 235959);
			a["schedule_id"] = (int)(long)s.Server.Scalar("select last_insert_rowid()");
			s.Server.Exec("update sysjobs set date_modified = @p1 where job_id = @p0", job, Now);
			return 0;
		}

		static int AddJobStep(Session s, ProcArgs a)
		{
			string job = Job(s, a);
			if (job == null) return 1;
			string name = Text(a["step_name"]);
			if (string.IsNullOrWhiteSpace(name)) { s.Error(new SqlError(14234, "The specified '@step_name' is invalid.")); return 1; }
			int step = Int(a["step_id"]) ?? (int)(long)s.Server.Scalar("select ifnull(max(step_id), 0) + 1 from sysjobsteps where job_id = @p0", job);
			// a step inserted before existing ones moves them down, as msdb does
			s.Server.Exec("update sysjobsteps set step_id = step_id + 1000000 where job_id = @p0 and step_id >= @p1;" +
				"update sysjobsteps set step_id = step_id - 999999 where job_id = @p0 and step_id >= 1000000", job, step);
			s.Server.Exec("insert into sysjobsteps values(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)", job, step, name,
				Text(a["subsystem"]) ?? "TSQL", Text(a["command"]), Text(a["database_name"]) ?? "master",
				Int(a["on_success_action"]) ?? 1, Int(a["on_fail_action"]) ?? 2, Int(a["retry_attempts"]) ?? 0, Int(a["retry_interval"]) ?? 0);
			s.Server.Exec("update sysjobs set date_modified = @p1 where job_id = @p0", job, Now);
			return 0;
		}
	}
}
