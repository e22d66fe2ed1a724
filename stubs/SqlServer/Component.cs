// Part of a stand-in for the server-side backup component (master..vtbackup, vtdata, vtGetHeader,
// vtdir, vtmail) that the SQLSrvGUI client calls; it exists only to run the client here.
// This file: start-up, the component's own tables, vtdata, vtdir, vtmail, the argument parser
// and the helpers the other Component*.cs files share.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace SqlServerStub
{
	public static partial class Component
	{
		static Server srv;

		public static void Init(Server server)
		{
			srv = server;
			// backuphistory keeps the column names the client's vtdata queries use; LSNs have
			// numeric affinity so that the queries' comparisons are numeric.
			srv.Exec(@"create table if not exists backuphistory(
  I_backup_id integer primary key, dbname text collate nocase, backup_type text,
  D_backup_start text, filename text,
  first_lsn numeric, last_lsn numeric, checkpoint_lsn numeric, database_backup_lsn numeric,
  B_encryption integer, I_code integer);
create table if not exists registration(I_type integer, SN text, D_expire text);
create trigger if not exists registration_refuses before insert on registration
  begin select raise(abort, 'the registration store accepts no entries'); end;
create table if not exists vt_dbstate(dbid integer primary key, crdate text,
  base_lsn integer, chain_lsn integer, redo_lsn integer, redo_date text);");
			Procedures.Register("vtbackup", VtBackup);
			Procedures.Register("vtdata", VtData);
			Procedures.Register("vtgetheader", VtGetHeader);
			Procedures.Register("vtdir", VtDir);
			Procedures.Register("vtmail", VtMail);
		}

		static long? Long(object v) => v == null ? (long?)null : Convert.ToInt64(v, CultureInfo.InvariantCulture);
		static string Str(object v) => v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture);

		static DateTime? ParseTime(object v)
		{
			try { return (DateTime?)Value.Convert(v, ColType.DateTime); }
			catch (SqlError) { return null; }
		}

		static SqlError Err(int number, string message) => new SqlError(number, message, 16);

		// Windows paths are handled as text: the host's Path class does not split on '\'.
		static string WinDir(string p) { int i = p.LastIndexOf('\\'); return i < 0 ? "" : p.Substring(0, i); }
		static string WinName(string p) => p.Substring(p.LastIndexOf('\\') + 1);
		static string WinJoin(string dir, string name) => dir.EndsWith("\\") || dir.EndsWith("/") ? dir + name : dir + "\\" + name;

		// ---- the -X "value" argument string of vtbackup and vtGetHeader ----

		sealed class Args
		{
			readonly Dictionary<char, string> v = new Dictionary<char, string>();
			public bool Has(char o) => v.ContainsKey(o);
			public string this[char o] => v.TryGetValue(o, out string s) ? s : null;

			// Options with a value: -S -P -C -L -l -T -t -M -m; flags: -V -R. Options are case
			// sensitive. A quoted value ends at the double quote that is followed by the end or by
			// white space and the next option, so values may hold spaces, quotes and a trailing
			// backslash (the client does not escape double quotes inside a value).
			public static Args Parse(string s, string valued, string flags)
			{
				var a = new Args();
				s = s ?? "";
				int i = 0;
				while (true)
				{
					while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
					if (i >= s.Length) return a;
					if (s[i] != '-' || i + 1 >= s.Length || !char.IsLetter(s[i + 1]))
						throw Err(50000, "Invalid argument near '" + Snip(s, i) + "': an option such as -S \"...\" is expected.");
					char o = s[i + 1];
					i += 2;
					if (a.v.ContainsKey(o)) throw Err(50000, "Option -" + o + " is given more than once.");
					if (flags.IndexOf(o) >= 0) { a.v[o] = ""; continue; }
					if (valued.IndexOf(o) < 0) throw Err(50000, "Unknown option -" + o + ".");
					while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
					if (i < s.Length && s[i] == '"')
					{
						int end = -1;
						for (int j = i + 1; j < s.Length && end < 0; j++)
							if (s[j] == '"' && EndsValue(s, j + 1)) end = j;
						if (end < 0) throw Err(50000, "Option -" + o + ": the quoted value is not closed.");
						a.v[o] = s.Substring(i + 1, end - i - 1);
						i = end + 1;
					}
					else
					{
						int j = i;
						while (j < s.Length && !char.IsWhiteSpace(s[j])) j++;
						if (j == i || s[i] == '-') throw Err(50000, "Option -" + o + " needs a value.");
						a.v[o] = s.Substring(i, j - i);
						i = j;
					}
				}
			}

			static bool EndsValue(string s, int k)
			{
				int k0 = k;
				while (k < s.Length && char.IsWhiteSpace(s[k])) k++;
				if (k == s.Length) return true;
				return k > k0 && s[k] == '-' && k + 1 < s.Length && char.IsLetter(s[k + 1])
					&& (k + 2 == s.Length || char.IsWhiteSpace(s[k + 2]) || s[k + 2] == '"');
			}

			static string Snip(string s, int i) => s.Substring(i, Math.Min(30, s.Length - i));
		}

		static string FirstArg(ProcArgs a, string name)
		{
			object v = a[name] ?? (a.Count > 0 ? a[0] : null);
			return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture);
		}

		// ---- master..vtdata 'select ...': a read-only query on the component's store ----

		static int VtData(Session s, ProcArgs a)
		{
			string sql = FirstArg(a, "sql");
			if (string.IsNullOrWhiteSpace(sql)) throw Err(50000, "vtdata: a SELECT statement is expected.");
			List<object[]> rows;
			string[] names;
			lock (srv.Lock)
			{
				CheckReadOnlyQuery(sql);
				rows = srv.Query(sql, new object[0], out names);
			}
			// The prefix of an output column's name gives its type: I_ int, D_ datetime,
			// B_ bit; the prefix is dropped from the name. Other columns are text.
			var cols = new (string Name, ColType Type)[names.Length];
			for (int i = 0; i < cols.Length; i++)
			{
				string n = names[i];
				ColType t = ColType.NVarChar;
				if (n.Length > 2 && n[1] == '_' && "IDB".IndexOf(n[0]) >= 0)
				{
					t = n[0] == 'I' ? ColType.Int : n[0] == 'D' ? ColType.DateTime : ColType.Bit;
					n = n.Substring(2);
				}
				cols[i] = (n, t);
			}
			var rs = new ResultSet(cols);
			foreach (object[] r in rows)
			{
				for (int i = 0; i < r.Length; i++)
				{
					object v = r[i];
					if (v == null) continue;
					switch (cols[i].Type)
					{
						case ColType.Int: r[i] = Convert.ToInt32(v, CultureInfo.InvariantCulture); break;
						case ColType.DateTime: r[i] = ParseTime(v) ?? throw Err(241, "Not a date and time: '" + v + "'."); break;
						case ColType.Bit: r[i] = Convert.ToInt64(v, CultureInfo.InvariantCulture) != 0; break;
						default: r[i] = v is double dv ? dv.ToString("R", CultureInfo.InvariantCulture) : Str(v); break;
					}
				}
				rs.Add(r);
			}
			s.Send(rs);
			return 0;
		}

		// One statement that does not write: anything else is refused before it runs.
		static void CheckReadOnlyQuery(string sql)
		{
			SQLitePCL.sqlite3_stmt stmt = null;
			try
			{
				int rc = SQLitePCL.raw.sqlite3_prepare_v2(srv.Db.Handle, sql, out stmt, out string tail);
				if (rc != SQLitePCL.raw.SQLITE_OK)
					throw Err(50000, "vtdata: " + SQLitePCL.raw.sqlite3_errmsg(srv.Db.Handle).utf8_to_string());
				if (stmt == null || stmt.IsInvalid) throw Err(50000, "vtdata: a SELECT statement is expected.");
				if (!string.IsNullOrWhiteSpace((tail ?? "").Replace(";", "")))
					throw Err(50000, "vtdata: only one statement is allowed.");
				if (SQLitePCL.raw.sqlite3_stmt_readonly(stmt) == 0 || !sql.TrimStart().StartsWith("select", StringComparison.OrdinalIgnoreCase))
					throw Err(50000, "vtdata: only SELECT statements are allowed; the component's store is read-only here.");
			}
			finally
			{
				stmt?.Dispose();
			}
		}

		// ---- master..vtdir @path: the drives, or one folder's entries ----

		static int VtDir(Session s, ProcArgs a)
		{
			string path = (FirstArg(a, "path") ?? "").Trim();
			var rs = new ResultSet(("name", ColType.NVarChar), ("type", ColType.NVarChar));
			if (path == "")
			{
				// The drives table holds the client's type codes (VR VM VC VA, V... fixed).
				foreach (object[] d in srv.Query("select letter, label, type from drives order by letter"))
					rs.Add(Str(d[1]) + " (" + Str(d[0]).ToUpperInvariant() + ":)", Str(d[2]));
			}
			else
			{
				string host = srv.MapPath(path.EndsWith(":") ? path + "\\" : path);
				if (!Directory.Exists(host))
					throw Err(3, "No folder '" + path + "' on the server.");
				try
				{
					var dirs = new DirectoryInfo(host).GetDirectories().Select(x => x.Name).OrderBy(x => x, StringComparer.OrdinalIgnoreCase);
					var files = new DirectoryInfo(host).GetFiles().Select(x => x.Name).OrderBy(x => x, StringComparer.OrdinalIgnoreCase);
					foreach (string d in dirs) rs.Add(d, "D");
					foreach (string f in files) rs.Add(f, "F");
				}
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
				{
					throw Err(5, "The folder '" + path + "' cannot be read: " + e.Message);
				}
			}
			s.Send(rs);
			return 0;
		}

		// ---- master..vtmail @to: a test mail through the stored SMTP settings ----

		static int VtMail(Session s, ProcArgs a)
		{
			string to = (FirstArg(a, "to") ?? "").Trim();
			if (to == "") throw Err(50000, "vtmail: a recipient address is required.");
			Smtp smtp = ReadSmtp();
			if (smtp == null)
				throw Err(50000, "No SMTP settings are stored for instance " + srv.InstanceName + ": set them in the options first.");
			string server = srv.Setting("ServerName");
			try
			{
				SendMail(smtp, to, "SQL Backup test mail from " + server,
					"This test mail was sent by the backup component of " + server + " at "
					+ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
					+ " through " + smtp.Host + ":" + smtp.Port + ".");
			}
			catch (Exception e)
			{
				throw Err(50000, "The test mail could not be sent through " + smtp.Host + ":" + smtp.Port + ": " + Inner(e));
			}
			s.Info("Test mail sent to " + to + " through " + smtp.Host + ":" + smtp.Port + ".");
			return 0;
		}

		sealed class Smtp { public string Host, From, User, Password; public int Port; public bool Tls; }

		// The SMTP values under HKLM\Software\Zalsazo\SQL Backup\Options\<instance>; null when
		// no server is set.
		static Smtp ReadSmtp()
		{
			var v = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (object[] r in srv.Query("select value_name, value from registry where hive = 'HKEY_LOCAL_MACHINE' collate nocase and key = @p0",
				@"Software\Zalsazo\SQL Backup\Options\" + srv.InstanceName))
				v[Str(r[0])] = Str(r[1]);
			string Get(string n) => v.TryGetValue(n, out string x) ? (x ?? "").Trim() : "";
			if (Get("SmtpServer") == "") return null;
			var smtp = new Smtp { Host = Get("SmtpServer"), From = Get("MailFrom"), User = Get("SmtpUser"), Tls = Get("SmtpTLS").Equals("on", StringComparison.OrdinalIgnoreCase) };
			smtp.Port = int.TryParse(Get("SmtpPort"), out int p) && p > 0 ? p : 25;
			if (smtp.From == "") smtp.From = "sqlbackup@" + (srv.Setting("MachineName") ?? "localhost");
			string pw = Get("SmtpPasswd");
			if (pw != "")
			{
				try { smtp.Password = new SQLSrvGUI.Encrypt().DecryptString(pw); }
				catch (Exception) { smtp.Password = null; }
			}
			return smtp;
		}

		static void SendMail(Smtp smtp, string to, string subject, string body)
		{
			using (var client = new SmtpClient(smtp.Host, smtp.Port))
			using (var msg = new MailMessage(smtp.From, to, subject, body))
			{
				client.EnableSsl = smtp.Tls;
				client.Timeout = 30000;
				if (smtp.User != "") client.Credentials = new NetworkCredential(smtp.User, smtp.Password ?? "");
				msg.BodyEncoding = msg.SubjectEncoding = Encoding.UTF8;
				client.Send(msg);
			}
		}

		static string Inner(Exception e)
		{
			string m = e.Message;
			for (Exception i = e.InnerException; i != null; i = i.InnerException) m += " " + i.Message;
			return m;
		}
	}
}
