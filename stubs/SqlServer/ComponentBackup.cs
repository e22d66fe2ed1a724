// Part of a stand-in for the server-side backup component that the SQLSrvGUI client calls; it
// exists only to run the client here. This file: master..vtbackup and its BACKUP engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStub
{
	public static partial class Component
	{
		const string DefaultNameFormat = "<TYPE>_<INSTANCE>_<DATABASE>_<DATETIME>.vbf";

		// What the component keeps per database besides the catalog: the differential base (the
		// last full backup's checkpoint LSN), where the next log backup starts (null: no log
		// chain), and while restoring, the LSN and time the restore has reached.
		sealed class DbState { public long? Base, Chain, Redo; public DateTime? RedoDate; }

		sealed class Db
		{
			public long Id, Lsn;
			public string Name, Status, Recovery, Crdate, UndoFile;
			public bool Standby;
			public bool Restoring => Status == "RESTORING" || Standby;
		}

		static Db FindDb(string name)
		{
			object[] r = srv.Query("select dbid, name, status, standby, recovery, crdate, lsn, undo_file from databases where name = @p0 collate nocase", name).FirstOrDefault();
			if (r == null) return null;
			return new Db
			{
				Id = Long(r[0]).Value, Name = Str(r[1]), Status = (Str(r[2]) ?? "ONLINE").ToUpperInvariant(),
				Standby = (Long(r[3]) ?? 0) != 0, Recovery = (Str(r[4]) ?? "SIMPLE").ToUpperInvariant(),
				Crdate = Str(r[5]), Lsn = Long(r[6]) ?? 0, UndoFile = Str(r[7])
			};
		}

		static DbState LoadState(Db db)
		{
			object[] r = srv.Query("select base_lsn, chain_lsn, redo_lsn, redo_date, crdate from vt_dbstate where dbid = @p0", db.Id).FirstOrDefault();
			// A row left by an earlier database with the same id does not count.
			if (r == null || Str(r[4]) != db.Crdate) return new DbState();
			return new DbState { Base = Long(r[0]), Chain = Long(r[1]), Redo = Long(r[2]), RedoDate = ParseTime(r[3]) };
		}

		static void SaveState(Db db, DbState s) =>
			srv.Exec("insert or replace into vt_dbstate(dbid, crdate, base_lsn, chain_lsn, redo_lsn, redo_date) values (@p0, @p1, @p2, @p3, @p4, @p5)",
				db.Id, db.Crdate, s.Base, s.Chain, s.Redo, s.RedoDate);

		// exec master..vtbackup '-S "statement" [-P ..] [-C n] -L "file" [-l dir] [-T|-t hours] [-V] [-R] [-M|-m addr]'
		static int VtBackup(Session s, ProcArgs a)
		{
			Args args = Args.Parse(FirstArg(a, "cmd"), "SPCLlTtMm", "VR");
			if (string.IsNullOrWhiteSpace(args['S'])) throw Err(50000, "vtbackup: the statement (-S \"...\") is missing.");
			if (string.IsNullOrWhiteSpace(args['L'])) throw Err(50000, "vtbackup: the backup file (-L \"...\") is missing.");
			Stmt st = ParseStatement(args['S']);
			string password = DecryptArg(args['P']);
			var log = new StringBuilder();
			void Info(string m) { s.Info(m); log.AppendLine(m); }
			bool ok = false;
			try
			{
				if (st.Backup) Backup(st, args, password, Info);
				else if (st.Kind == "FILELISTONLY") s.Send(FileList(args['L'].Trim(), password));
				else if (st.Kind == "HEADERONLY") s.Send(HeaderOnly(args['L'].Trim(), password));
				else Restore(st, args['L'].Trim(), password, Info);
				ok = true;
			}
			catch (SqlError e)
			{
				log.AppendLine("Error " + e.Number + ": " + e.Message);
				throw;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				log.AppendLine(e.Message);
				throw Err(3013, (st.Backup ? "Backup" : "Restore") + " stopped: " + e.Message);
			}
			finally
			{
				if (args.Has('M') || args.Has('m') && !ok)
					MailOutcome(args['M'] ?? args['m'], ok, st, log, Info);
			}
			return 0;
		}

		static void MailOutcome(string to, bool ok, Stmt st, StringBuilder log, Action<string> info)
		{
			Smtp smtp = ReadSmtp();
			if (smtp == null)
			{
				info("No SMTP settings are stored for instance " + srv.InstanceName + ": the outcome was not mailed to " + to + ".");
				return;
			}
			string server = srv.Setting("ServerName");
			string what = (st.Backup ? "BACKUP " : "RESTORE ") + st.Kind + " " + string.Join(", ", st.Dbs);
			try
			{
				SendMail(smtp, to, server + ": " + what + (ok ? " succeeded" : " FAILED"),
					"Server: " + server + "\r\nStatement: " + st.Text + "\r\nFinished: "
					+ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
					+ "\r\nOutcome: " + (ok ? "succeeded" : "failed") + "\r\n\r\n" + log);
				info("The outcome was mailed to " + to + ".");
			}
			catch (Exception e)
			{
				info("The outcome could not be mailed to " + to + ": " + Inner(e));
			}
		}

		static int? Hours(Args args, char o)
		{
			if (!args.Has(o)) return null;
			if (!int.TryParse(args[o], NumberStyles.None, CultureInfo.InvariantCulture, out int h))
				throw Err(50000, "vtbackup: -" + o + " expects a number of hours.");
			return h;
		}

		sealed class BackupRun
		{
			public Stmt St;
			public Args Args;
			public string Type, Password;
			public int Compress;
			public int? DelBefore, DelAfter;
			public HashSet<string> Written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			public Action<string> Info;
		}

		static void Backup(Stmt st, Args args, string password, Action<string> info)
		{
			var run = new BackupRun { St = st, Args = args, Password = password, Info = info, DelBefore = Hours(args, 'T'), DelAfter = Hours(args, 't') };
			bool log = st.Kind == "LOG";
			if (log && st.Files.Count > 0) throw Err(102, "BACKUP LOG takes no file list.");
			// A differential backup of chosen files or file groups is refused here. SQL Server
			// accepts BACKUP DATABASE with FILE or FILEGROUP together with WITH DIFFERENTIAL.
			string bad = log ? (st.Has("DIFFERENTIAL") ? "differential" : null)
				: st.Has("NO_TRUNCATE") ? "no_truncate" : st.Has("NORECOVERY") ? "norecovery"
				: st.Has("DIFFERENTIAL") && st.Files.Count > 0 ? "differential" : null;
			if (bad != null) throw Err(3032, "BACKUP " + st.Kind + " does not take the option " + bad + " here.");
			run.Type = log ? "L" : st.Files.Count > 0 ? "F" : st.Has("DIFFERENTIAL") ? "I" : "D";
			if (args.Has('C') && (!int.TryParse(args['C'], out run.Compress) || run.Compress < 1 || run.Compress > 9))
				throw Err(50000, "vtbackup: -C expects a compression rate from 1 to 9.");

			List<string> names;
			if (st.Exclude)
				names = srv.Query("select name from databases order by dbid").Select(r => Str(r[0]))
					.Where(n => !n.Equals("tempdb", StringComparison.OrdinalIgnoreCase)
						&& !st.Dbs.Contains(n, StringComparer.OrdinalIgnoreCase)).ToList();
			else
				names = st.Dbs;

			var failed = new List<string>();
			string lastError = null;
			int done = 0;
			foreach (string name in names)
			{
				try
				{
					if (BackupOne(run, name)) done++;
				}
				catch (Exception e) when (e is SqlError || e is IOException || e is UnauthorizedAccessException)
				{
					int number = e is SqlError se ? se.Number : 3013;
					lastError = e.Message;
					failed.Add(name);
					info("Database '" + name + "' not backed up: " + e.Message);
					srv.Exec("insert into backuphistory(dbname, backup_type, D_backup_start, B_encryption, I_code) values (@p0, @p1, @p2, @p3, @p4)",
						name, run.Type, DateTime.Now, password != null ? 1 : 0, number);
				}
			}
			if (failed.Count > 0)
				throw Err(3013, "Backup failed for " + failed.Count + " of " + names.Count + " database(s): "
					+ string.Join(", ", failed) + (failed.Count == 1 ? ". " + lastError : "."));
			if (done == 0) info("No database was backed up.");
		}

		// Why this database cannot take this backup; null when it can.
		static SqlError Ineligible(BackupRun run, Db db, DbState state)
		{
			string n = db.Name, t = run.Type;
			if (n.Equals("tempdb", StringComparison.OrdinalIgnoreCase))
				return Err(3147, "tempdb is never backed up.");
			if (db.Restoring)
				return Err(927, "Database '" + n + "' is in a restore sequence (restoring or standby): finish the restore first.");
			if (t != "D" && n.Equals("master", StringComparison.OrdinalIgnoreCase))
				return Err(3024, "master takes full backups only.");
			if (t == "I" && state.Base == null)
				return Err(3035, "Database '" + n + "' has no full backup yet: a differential backup needs one.");
			if (t == "L" && db.Recovery == "SIMPLE")
				return Err(4208, "Database '" + n + "' uses the simple recovery model: it has no log to back up.");
			if (t == "L" && state.Chain == null)
				return Err(4214, "Database '" + n + "' has no log chain yet: make a full backup first.");
			// Every file or file group backup is refused under the simple recovery model. SQL
			// Server still allows file backups of read-only file groups under that model.
			if (t == "F" && db.Recovery == "SIMPLE")
				return Err(4208, "Database '" + n + "' uses the simple recovery model: back it up whole, not by file or file group.");
			return null;
		}

		static List<BakFile> DbFiles(long dbid) =>
			srv.Query(@"select f.name, f.filename, f.type, f.groupid, g.groupname, f.size from dbfiles f
left join filegroups g on g.dbid = f.dbid and g.groupid = f.groupid where f.dbid = @p0 order by f.fileid", dbid)
			.Select(r => new BakFile
			{
				Logical = Str(r[0]), Physical = Str(r[1]), Type = (Str(r[2]) ?? "D").Trim().ToUpperInvariant(),
				GroupId = (int)(Long(r[3]) ?? 0), Group = Str(r[4]), Pages = Long(r[5]) ?? 0, Present = true
			}).ToList();

		static string ExpandName(string spec, string type, string db, DateTime t)
		{
			// A folder alone (trailing backslash, or an existing folder) takes the default name format.
			string s = spec.Trim();
			if (s.EndsWith("\\") || s.EndsWith("/") || !s.Contains('<') && Directory.Exists(srv.MapPath(s))) s = WinJoin(s, DefaultNameFormat);
			string word = type == "D" ? "FULL" : type == "I" ? "DIFF" : type == "L" ? "LOG" : "FILE";
			var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
			{
				["<TYPE>"] = word, ["<INSTANCE>"] = srv.InstanceName, ["<DATETIME>"] = t.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture),
				["<DATABASE>"] = Regex.Replace(db, "[\\\\/:*?\"<>|]", "_"),
			};
			return Regex.Replace(s, "<(TYPE|INSTANCE|DATETIME|DATABASE)>", m => map[m.Value], RegexOptions.IgnoreCase);
		}

		// Backs up one database; false when an EXCLUDE run skips it.
		static bool BackupOne(BackupRun run, string name)
		{
			lock (srv.Lock)
			{
				Db db = FindDb(name) ?? throw Engine.NoDatabase(name);
				DbState state = LoadState(db);
				SqlError why = Ineligible(run, db, state);
				if (why != null)
				{
					if (!run.St.Exclude) throw why;
					run.Info("Database '" + db.Name + "' skipped: " + why.Message);
					return false;
				}
				string t = run.Type;
				List<BakFile> files = DbFiles(db.Id);
				if (t == "F")
				{
					foreach (BakFile f in files) f.Present = f.Type == "L";
					foreach (var (group, fname) in run.St.Files)
					{
						var hit = files.Where(f => f.Type == "D" && string.Equals(group ? f.Group : f.Logical, fname, StringComparison.OrdinalIgnoreCase)).ToList();
						if (hit.Count == 0)
							throw Err(3013, "Database '" + db.Name + "' has no " + (group ? "file group '" : "file '") + fname + "'.");
						hit.ForEach(f => f.Present = true);
					}
				}
				foreach (BakFile f in files.Where(f => f.Present))
					if (!File.Exists(srv.MapPath(f.Physical)))
						throw Err(3201, "The database file '" + f.Physical + "' is missing.");

				// LSNs from the database's counter; every backup takes a checkpoint of its own.
				long first, cp, last;
				// LSNs move only when a backup or restore is made, and each backup here advances
				// them by two. In SQL Server, every logged change advances the LSN, so log ranges
				// here do not reflect any activity in the database.
				if (t == "L") { first = state.Chain.Value; cp = db.Lsn + 1; last = db.Lsn + 2; }
				else { first = db.Lsn + 1; cp = first; last = first + 1; }
				DateTime start = DateTime.Now;
				string target = ExpandName(run.Args['L'], t, db.Name, start);
				if (!run.Written.Add(target))
					throw Err(3013, "The backup file '" + target + "' was already written for another database in this run: put <DATABASE> in the file name format.");
				string host = srv.MapPath(target);
				string mirrorDir = run.Args.Has('l') ? run.Args['l'].Trim().TrimEnd('\\', '/') : null;
				string mirror = mirrorDir == null ? null : WinJoin(mirrorDir, WinName(target));
				string mirrorHost = mirror == null ? null : srv.MapPath(mirror);
				if (run.DelBefore != null) DeleteOld(run, db.Name, run.DelBefore.Value, WinDir(target), mirrorDir, -1);
				foreach (var (w, h) in new[] { (target, host), (mirror, mirrorHost) })
					if (w != null && File.Exists(h) && !run.Args.Has('R'))
						throw Err(3013, "The backup file '" + w + "' already exists. Use -R to overwrite it.");

				var hd = new BakHeader
				{
					Server = srv.Setting("ServerName"), Database = db.Name, Type = t,
					Recovery = db.Recovery, Start = start, Finish = start,
					First = first, Last = last, Checkpoint = cp, DbBackup = state.Base ?? 0, Compress = run.Compress, Files = files,
				};
				foreach (BakFile f in files.Where(f => f.Present)) f.Pages = (new FileInfo(srv.MapPath(f.Physical)).Length + 8191) / 8192;
				Directory.CreateDirectory(Path.GetDirectoryName(host));
				try
				{
					WriteBackupFile(host, hd, run.Password, f => srv.MapPath(f.Physical));
				}
				catch
				{
					File.Delete(host);
					throw;
				}
				if (run.Args.Has('V'))
				{
					BakHeader check = ReadHeader(target);
					ReadBody(check, CheckPassword(check, run.Password, true), null);
					run.Info("Verified '" + target + "': it reads back whole.");
				}
				if (mirror != null)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(mirrorHost));
					File.Copy(host, mirrorHost, true);
				}

				// The database moves on: LSN counter, differential base, log chain, NORECOVERY.
				srv.Exec("update databases set lsn = @p0 where dbid = @p1", last, db.Id);
				if (t == "D") state.Base = cp;
				if (t == "L") state.Chain = last;
				else if ((t == "D" || t == "I") && db.Recovery != "SIMPLE" && state.Chain == null) state.Chain = first;
				if (db.Recovery == "SIMPLE") state.Chain = null;
				if (run.St.Has("NORECOVERY"))
				{
					srv.Exec("update databases set status = 'RESTORING' where dbid = @p0", db.Id);
					state.Redo = last;
					state.RedoDate = start;
				}
				SaveState(db, state);

				long id = (long)srv.Scalar(@"insert into backuphistory(dbname, backup_type, D_backup_start, filename,
  first_lsn, last_lsn, checkpoint_lsn, database_backup_lsn, B_encryption, I_code) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, 0);
select last_insert_rowid();", db.Name, t, start, target, first, last, cp, hd.DbBackup, run.Password != null ? 1 : 0);
				srv.Exec("insert into backupset values (@p0, @p1, @p2)", db.Name, t, hd.Finish);

				foreach (BakFile f in files.Where(f => f.Present))
					run.Info("Copied " + f.Pages + " pages of database '" + db.Name + "', file '" + f.Logical + "'.");
				run.Info("Database '" + db.Name + "' backed up to '" + target + "'" + (mirror != null ? " and mirrored to '" + mirror + "'" : "")
					+ " (BACKUP " + (t == "L" ? "LOG" : "DATABASE") + ", " + files.Where(f => f.Present).Sum(f => f.Pages) + " pages).");
				if (run.DelAfter != null) DeleteOld(run, db.Name, run.DelAfter.Value, WinDir(target), mirrorDir, id);
				return true;
			}
		}

		// -T / -t: removes this database's backup files older than `hours` from the backup folder
		// (and their copies in the mirror folder), with their history rows.
		static void DeleteOld(BackupRun run, string db, int hours, string dir, string mirrorDir, long keepId)
		{
			DateTime cutoff = DateTime.Now.AddHours(-hours);
			foreach (object[] r in srv.Query("select I_backup_id, filename, D_backup_start from backuphistory where dbname = @p0 and I_code = 0 and filename is not null", db))
			{
				string file = Str(r[1]);
				if (Long(r[0]) == keepId || !(ParseTime(r[2]) < cutoff) || !WinDir(file).Equals(dir, StringComparison.OrdinalIgnoreCase)) continue;
				foreach (string w in new[] { file, mirrorDir == null ? null : WinJoin(mirrorDir, WinName(file)) })
				{
					if (w == null) continue;
					string h = srv.MapPath(w);
					if (!File.Exists(h)) continue;
					File.Delete(h);
					run.Info("Deleted backup file '" + w + "' of database '" + db + "' (older than " + hours + " hours).");
				}
				srv.Exec("delete from backuphistory where I_backup_id = @p0", Long(r[0]));
			}
		}
	}
}
