// Part of a stand-in for SQL Server (with the backup component) used to run the SQLSrvGUI client here.
// The system procedures the client calls: sp_configure/RECONFIGURE, xp_cmdshell ('set NAME' only),
// registry reads and writes, xp_servicecontrol QueryState, and msdb's sp_add_job* family.
using System;
using System.Globalization;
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
			Procedures.Register("xp_instance_regwrite", RegWrite);
			Procedures.Register("xp_servicecontrol", ServiceControl);
			Procedures.Register("sp_add_job", AddJob);
			Procedures.Register("sp_add_jobserver", AddJobServer);
			Procedures.Register("sp_add_jobschedule", AddJobSchedule);
			Procedures.Register("sp_add_jobstep", AddJobStep);
		}

		static string Text(object v) => Value.Text(v);
		static int? Int(object v) => v == null ? null : (int)Value.Convert(v, ColType.Int);

		// ---- sp_configure ----

		static int Configure(Session s, ProcArgs a)
		{
			var srv = s.Server;
			string name = Text(a.Get("configname", 0));
			object val = a.Get("configvalue", 1);
			bool adv = Convert.ToInt64(srv.Scalar("select run_value from configure where name = 'show advanced options'") ?? 0L) != 0;
			var rows = srv.Query("select name from configure where name = @p0" + (adv ? "" : " and advanced = 0"), name);
			if (rows.Count == 0) throw new SqlError(15123, $"No option '{name}' (advanced options show only when 'show advanced options' is on).");
			srv.Exec("update configure set value = @p0 where name = @p1", (int)Value.Convert(val, ColType.Int), rows[0][0]);
			return 0;
		}

		public static void Reconfigure(Server srv) => srv.Exec("update configure set run_value = value");

		// ---- xp_cmdshell ----

		static int CmdShell(Session s, ProcArgs a)
		{
			var srv = s.Server;
			if (Convert.ToInt64(srv.Scalar("select run_value from configure where name = 'xp_cmdshell'") ?? 0L) == 0)
				throw new SqlError(15281, "xp_cmdshell is switched off: turn it on with sp_configure first.");
			string cmd = (Text(a.Get("command_string", 0)) ?? "").Trim();
			var m = Regex.Match(cmd, @"^set\s+([^\s=]+)$", RegexOptions.IgnoreCase);
			if (!m.Success) throw new SqlError(50000, $"The stand-in's xp_cmdshell runs only 'set NAME', not '{cmd}'.");
			var rs = new ResultSet(("output", ColType.NVarChar));
			object v = srv.Scalar("select value from environment where name = @p0", m.Groups[1].Value);
			if (v != null) rs.Add($"{m.Groups[1].Value}={v}");
			s.Send(rs);
			return v == null ? 1 : 0;
		}

		// ---- registry ----

		static string Key(string k) => (k ?? "").Trim().Trim('\\');

		static int RegRead(Session s, ProcArgs a)
		{
			if (a.Count < 4) throw new SqlError(22001, "xp_instance_regread takes a root key, a key, a value name and an OUTPUT variable.");
			var rows = s.Server.Query("select type, value from registry where hive = @p0 and key = @p1 and value_name = @p2", Text(a[0]), Key(Text(a[1])), Text(a[2]));
			a[3] = rows.Count == 0 ? null : (string)rows[0][0] == "REG_DWORD" ? (object)(int)(uint)long.Parse((string)rows[0][1], CultureInfo.InvariantCulture) : rows[0][1];
			return 0;
		}

		static int RegWrite(Session s, ProcArgs a)
		{
			if (a.Count < 5) throw new SqlError(22023, "xp_instance_regwrite takes a root key, a key, a value name, a type and a value.");
			string type = (Text(a[3]) ?? "").Trim().ToUpperInvariant();
			object v = a[4];
			string text = type switch
			{
				"REG_DWORD" => v == null ? "0" : ((long)Value.Convert(v, ColType.BigInt) & 0xFFFFFFFFL).ToString(CultureInfo.InvariantCulture),
				"REG_SZ" => Text(v) ?? "",
				_ => throw new SqlError(22023, $"xp_instance_regwrite: the stand-in stores REG_SZ and REG_DWORD, not '{type}'.")
			};
			s.Server.Exec("insert or replace into registry values(@p0, @p1, @p2, @p3, @p4)", Text(a[0]), Key(Text(a[1])), Text(a[2]), type, text);
			return 0;
		}

		// ---- xp_servicecontrol ----

		static int ServiceControl(Session s, ProcArgs a)
		{
			string action = Text(a[0]), service = Text(a[1]);
			if (!string.Equals(action, "QueryState", StringComparison.OrdinalIgnoreCase))
				throw new SqlError(22003, $"xp_servicecontrol: the stand-in answers QueryState only, not '{action}'.");
			string state = s.Server.Setting("Service:" + service)
				?? throw new SqlError(22003, $"xp_servicecontrol: no service '{service}' on this server.");
			var rs = new ResultSet(("Current Service State", ColType.NVarChar));
			rs.Add(state);
			s.Send(rs);
			return 0;
		}

		// ---- msdb jobs ----

		static int AddJob(Session s, ProcArgs a)
		{
			var srv = s.Server;
			string name = Text(a["job_name"]);
			if (srv.Scalar("select 1 from sysjobs where name = @p0", name) != null)
			{
				s.Error(new SqlError(14261, $"A job named '{name}' exists already."));
				return 1;
			}
			var id = Guid.NewGuid();
			srv.Exec("insert into sysjobs values(@p0, @p1, @p2)", id, name, Int(a["enabled"]) ?? 1);
			a["job_id"] = id;
			return 0;
		}

		/// <summary>The job named by @job_id; null (and an error message) when there is none.</summary>
		static string Job(Session s, ProcArgs a)
		{
			object id = a["job_id"];
			string found = id == null ? null : s.Server.Scalar("select job_id from sysjobs where job_id = @p0", Value.Convert(id, ColType.UniqueIdentifier)) as string;
			if (found == null) s.Error(new SqlError(14262, $"No job with @job_id '{Text(id)}'."));
			return found;
		}

		static int AddJobServer(Session s, ProcArgs a)
		{
			string job = Job(s, a);
			if (job == null) return 1;
			s.Server.Exec("insert into sysjobservers values(@p0, @p1)", job, s.Server.Setting("ServerName"));
			return 0;
		}

		static int AddJobSchedule(Session s, ProcArgs a)
		{
			string job = Job(s, a);
			if (job == null) return 1;
			s.Server.Exec("insert into sysjobschedules(job_id, name, enabled, freq_type, freq_interval, freq_subday_type, freq_subday_interval, " +
				"freq_relative_interval, freq_recurrence_factor, active_start_date, active_end_date, active_start_time, active_end_time) " +
				"values(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12)",
				job, Text(a["name"]), Int(a["enabled"]), Int(a["freq_type"]), Int(a["freq_interval"]), Int(a["freq_subday_type"]),
				Int(a["freq_subday_interval"]), Int(a["freq_relative_interval"]), Int(a["freq_recurrence_factor"]),
				Int(a["active_start_date"]), Int(a["active_end_date"]), Int(a["active_start_time"]), Int(a["active_end_time"]));
			return 0;
		}

		static int AddJobStep(Session s, ProcArgs a)
		{
			string job = Job(s, a);
			if (job == null) return 1;
			s.Server.Exec("insert into sysjobsteps values(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", job, Int(a["step_id"]), Text(a["step_name"]),
				Text(a["command"]), Text(a["database_name"]), Int(a["on_success_action"]), Int(a["on_fail_action"]), Int(a["retry_attempts"]));
			return 0;
		}
	}
}
