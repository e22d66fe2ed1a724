// Part of a stand-in for SQL Server (with the backup component) used to run the SQLSrvGUI client here.
// The catalog in SQLite: schema, views under the T-SQL names, the seed, and the T-SQL functions SQLite lacks.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SqlServerStub
{
	static class Catalog
	{
		/// <summary>
		/// Only a few of SQL Server's system tables exist here, and with few columns. The
		/// sysdatabases view gives only name, dbid, crdate and filename, unlike SQL Server's
		/// sysdatabases, which also has status, mode, cmptlevel and more.
		/// </summary>
		const string Schema = @"
create table config(name TEXT PRIMARY KEY COLLATE NOCASE, value TEXT);
create table logins(name TEXT PRIMARY KEY COLLATE NOCASE, password TEXT);
create table environment(name TEXT PRIMARY KEY COLLATE NOCASE, value TEXT);
create table drives(letter TEXT PRIMARY KEY COLLATE NOCASE, label TEXT, type TEXT, folder TEXT);
create table databases(dbid INTEGER PRIMARY KEY, name TEXT UNIQUE COLLATE NOCASE, status TEXT, standby INT DEFAULT 0,
 read_only INT DEFAULT 0, recovery TEXT, crdate DATETIME, lsn INTEGER, undo_file TEXT);
create table dbfiles(dbid INT, fileid INT, name TEXT COLLATE NOCASE, filename TEXT, type TEXT, groupid INT, size INT, PRIMARY KEY(dbid, fileid));
create table filegroups(dbid INT, groupid INT, groupname TEXT COLLATE NOCASE, PRIMARY KEY(dbid, groupid));
create table backupset(database_name TEXT COLLATE NOCASE, type TEXT, backup_finish_date DATETIME);
create table sysjobs(job_id UNIQUEIDENTIFIER PRIMARY KEY, name TEXT UNIQUE COLLATE NOCASE, enabled INT);
create table sysjobservers(job_id UNIQUEIDENTIFIER, server_name TEXT);
create table sysjobschedules(schedule_id INTEGER PRIMARY KEY, job_id UNIQUEIDENTIFIER, name TEXT, enabled INT, freq_type INT,
 freq_interval INT, freq_subday_type INT, freq_subday_interval INT, freq_relative_interval INT, freq_recurrence_factor INT,
 active_start_date INT, active_end_date INT, active_start_time INT, active_end_time INT);
create table sysjobsteps(job_id UNIQUEIDENTIFIER, step_id INT, step_name TEXT, command TEXT, database_name TEXT,
 on_success_action INT, on_fail_action INT, retry_attempts INT, PRIMARY KEY(job_id, step_id));
create table registry(hive TEXT, key TEXT COLLATE NOCASE, value_name TEXT COLLATE NOCASE, type TEXT, value TEXT, PRIMARY KEY(hive, key, value_name));
create table configure(name TEXT PRIMARY KEY COLLATE NOCASE, value INT, run_value INT, advanced INT);
create view sysdatabases as select d.name, d.dbid, d.crdate,
 (select f.filename from dbfiles f where f.dbid = d.dbid and f.type = 'D' order by f.fileid limit 1) as filename
 from databases d;
create view sysfiles_all as select dbid, ifnull(groupid, 0) as groupid, name, filename from dbfiles;
create view sysfilegroups_all as select dbid, groupid, groupname from filegroups;
";
		/// <summary>Per-database system views: T-SQL name → (SQLite view with a dbid column, its columns without dbid).</summary>
		public static readonly (string Name, string View, string Columns)[] PerDb =
		{
			("sysfiles", "sysfiles_all", "groupid, name, filename"),
			("sysfilegroups", "sysfilegroups_all", "groupid, groupname"),
		};

		public static void Seed(Server s, string seedFile)
		{
			using var doc = JsonDocument.Parse(File.ReadAllText(seedFile), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
			var j = doc.RootElement;
			using var tx = s.Db.BeginTransaction();
			s.Exec(Schema);
			foreach (var p in j.GetProperty("config").EnumerateObject()) s.Exec("insert into config values(@p0, @p1)", p.Name, p.Value.GetString());
			foreach (var p in j.GetProperty("logins").EnumerateObject()) s.Exec("insert into logins values(@p0, @p1)", p.Name, p.Value.GetString());
			foreach (var p in j.GetProperty("environment").EnumerateObject()) s.Exec("insert into environment values(@p0, @p1)", p.Name, p.Value.GetString());
			foreach (var d in j.GetProperty("drives").EnumerateArray())
			{
				s.Exec("insert into drives values(@p0, @p1, @p2, @p3)", Str(d, "letter"), Str(d, "label"), Str(d, "type"), Str(d, "folder"));
				Directory.CreateDirectory(Path.Combine(s.DataDir, Str(d, "folder")));
			}
			foreach (var r in j.GetProperty("registry").EnumerateArray())
				s.Exec("insert into registry values('HKEY_LOCAL_MACHINE', @p0, @p1, @p2, @p3)", Str(r, "key"), Str(r, "name"), Str(r, "type"), Str(r, "value"));
			foreach (var c in j.GetProperty("configure").EnumerateArray())
				s.Exec("insert into configure values(@p0, @p1, @p1, @p2)", Str(c, "name"), Int(c, "value"), Int(c, "advanced"));
			tx.Commit();
			using var tx2 = s.Db.BeginTransaction();
			foreach (var f in j.GetProperty("folders").EnumerateArray()) Directory.CreateDirectory(s.MapPath(f.GetString()));
			int dbid = 0;
			foreach (var d in j.GetProperty("databases").EnumerateArray())
			{
				string db = Str(d, "name");
				s.Exec("insert into databases(dbid, name, status, recovery, crdate, lsn) values(@p0, @p1, 'ONLINE', @p2, @p3, @p4)",
					++dbid, db, Str(d, "recovery"), Str(d, "crdate"), 21000000001000001L + dbid * 100000000000L);
				int fileid = 0;
				var groups = new System.Collections.Generic.List<string> { "PRIMARY" };
				foreach (var f in d.GetProperty("files").EnumerateArray())
				{
					bool log = Str(f, "type") == "L";
					string group = log ? null : Str(f, "group") ?? "PRIMARY";
					if (group != null && !groups.Contains(group)) groups.Add(group);
					string file = Str(f, "filename");
					int size = Int(f, "size");
					s.Exec("insert into dbfiles values(@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
						dbid, ++fileid, Str(f, "name"), file, log ? "L" : "D", group == null ? null : (object)(groups.IndexOf(group) + 1), size);
					WriteFile(s.MapPath(file), db, Str(f, "name"), size);
				}
				for (int g = 0; g < groups.Count; g++) s.Exec("insert into filegroups values(@p0, @p1, @p2)", dbid, g + 1, groups[g]);
			}
			tx2.Commit();
		}

		static string Str(JsonElement e, string name) => e.TryGetProperty(name, out var v) ? v.GetString() : null;
		static int Int(JsonElement e, string name) => e.TryGetProperty(name, out var v) ? v.GetInt32() : 0;

		/// <summary>A database file of size pages of 8 KB: each page names itself, the rest a fixed pattern.</summary>
		static void WriteFile(string path, string db, string logical, int pages)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// Each 8 KB page of a seeded data or log file holds a text tag followed by a fixed
			// byte pattern, not SQL Server's page format.
			var buf = new byte[pages * 8192];
			for (int p = 0; p < pages; p++)
			{
				for (int i = 0; i < 8192; i++) buf[p * 8192 + i] = (byte)((i * 7 + p * 13) % 251);
				Encoding.ASCII.GetBytes($"{db}/{logical} page {p}\n").CopyTo(buf, p * 8192);
			}
			File.WriteAllBytes(path, buf);
		}

		public static void RegisterFunctions(Server s)
		{
			var db = s.Db;
			db.CreateFunction("getdate", () => Value.Text(DateTime.Now));
			db.CreateFunction("serverproperty", (object p) => ServerProperty(s, Value.Text(p)));
			db.CreateFunction("databaseproperty", (object d, object p) => DatabaseProperty(s, Value.Text(d), Value.Text(p), false));
			db.CreateFunction("databasepropertyex", (object d, object p) => DatabaseProperty(s, Value.Text(d), Value.Text(p), true));
			db.CreateFunction("object_id", (object n) => ObjectId(s, Value.Text(n)));
			db.CreateFunction("tsql_add", (object a, object b) => Add(a, b));
		}

		/// <summary>T-SQL '+' on text: concatenates, NULL wins.</summary>
		static object Add(object a, object b) => a == null || b == null || a is DBNull || b is DBNull ? null : Value.Text(a) + Value.Text(b);

		public static object ServerProperty(Server s, string p)
		{
			// Only MachineName and ProductVersion are answered from the settings, and every other
			// property gives null. SQL Server answers many more, such as Edition, ServerName and
			// InstanceName.
			switch ((p ?? "").ToLowerInvariant())
			{
				case "machinename": return s.Setting("MachineName");
				case "productversion": return s.Setting("Version");
				default: return null;
			}
		}

		public static object DatabaseProperty(Server s, string db, string p, bool ex)
		{
			var rows = s.Query("select status, standby, read_only, recovery from databases where name = @p0", db);
			if (rows.Count == 0) return null;
			string status = (string)rows[0][0], recovery = (string)rows[0][3];
			long standby = (long)rows[0][1], ro = (long)rows[0][2];
			// Only status, recovery and a few flags are known here, and other properties such as
			// Collation or UserAccess give null. SQL Server's DATABASEPROPERTYEX returns values
			// for those.
			switch ((p ?? "").ToLowerInvariant())
			{
				case "status" when ex: return status;
				case "recovery" when ex: return recovery;
				case "isreadonly": return ro != 0 ? 1L : 0L;
				case "isinstandby": return standby != 0 ? 1L : 0L;
				case "isinload": return status == "RESTORING" ? 1L : 0L;
				case "isinrecovery": return status == "RECOVERING" ? 1L : 0L;
				case "isemergencymode": return status == "EMERGENCY" ? 1L : 0L;
				case "issuspect": return status == "SUSPECT" ? 1L : 0L;
				case "isoffline": return status == "OFFLINE" ? 1L : 0L;
				default: return null;
			}
		}

		/// <summary>Object ids: the procedures registered in master; NULL otherwise.</summary>
		public static object ObjectId(Server s, string name)
		{
			if (name == null) return null;
			var parts = Engine.SplitName(name);
			string db = parts.Length >= 3 && parts[^3] != "" ? parts[^3] : Session.Current?.Database;
			string obj = parts[^1];
			// Ids exist here only for procedures registered in master, and a name resolved in any
			// other database gives null. SQL Server returns an id for any object in any database.
			if (!"master".Equals(db, StringComparison.OrdinalIgnoreCase) || !Procedures.Exists(obj)) return null;
			uint h = 2166136261;
			foreach (char c in (db + "." + obj).ToLowerInvariant()) h = (h ^ c) * 16777619;
			return (long)(h % 2000000000 + 1000);
		}
	}
}
