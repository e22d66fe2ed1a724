// Part of a stand-in for the server-side backup component that the SQLSrvGUI client calls; it
// exists only to run the client here. This file: vtGetHeader, RESTORE FILELISTONLY / HEADERONLY
// and the RESTORE engine of vtbackup.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SqlServerStub
{
	public static partial class Component
	{
		static string DecryptArg(string p)
		{
			if (p == null) return null;
			try { return new SQLSrvGUI.Encrypt().DecryptString(p); }
			catch (Exception) { throw Err(50000, "The -P value is not a password as the client encodes it."); }
		}

		// exec master..vtGetHeader '-L "file" [-P "password"]'
		static int VtGetHeader(Session s, ProcArgs a)
		{
			Args args = Args.Parse(FirstArg(a, "cmd"), "LP", "");
			string file = (args['L'] ?? "").Trim();
			if (file == "") throw Err(50000, "vtGetHeader: the backup file (-L \"...\") is missing.");
			BakHeader h = ReadHeader(file);
			CheckPassword(h, DecryptArg(args['P']), false);
			var rs = new ResultSet(("Encrypted", ColType.Bit), ("backup_start_date", ColType.DateTime), ("type", ColType.NVarChar),
				("first_lsn", ColType.NVarChar), ("last_lsn", ColType.NVarChar), ("checkpoint_lsn", ColType.NVarChar),
				("database_backup_lsn", ColType.NVarChar), ("database_name", ColType.NVarChar));
			rs.Add(h.Encrypted, h.Start, h.Type, Str(h.First), Str(h.Last), Str(h.Checkpoint), Str(h.DbBackup), h.Database);
			s.Send(rs);
			return 0;
		}

		static ResultSet FileList(string file, string password)
		{
			BakHeader h = ReadHeader(file);
			CheckPassword(h, password, true);
			var rs = new ResultSet(("LogicalName", ColType.NVarChar), ("PhysicalName", ColType.NVarChar), ("Type", ColType.NVarChar),
				("FileGroupName", ColType.NVarChar), ("Size", ColType.BigInt), ("IsPresent", ColType.Bit));
			foreach (BakFile f in h.Files)
				rs.Add(f.Logical, f.Physical, f.Type, f.Type == "L" ? null : f.Group, f.Pages * 8192, f.Present);
			return rs;
		}

		static ResultSet HeaderOnly(string file, string password)
		{
			BakHeader h = ReadHeader(file);
			CheckPassword(h, password, false);
			var rs = new ResultSet(("BackupType", ColType.Int), ("Position", ColType.Int), ("ServerName", ColType.NVarChar),
				("MachineName", ColType.NVarChar), ("DatabaseName", ColType.NVarChar), ("DatabaseCreationDate", ColType.DateTime),
				("BackupSize", ColType.BigInt), ("Compressed", ColType.Bit), ("Encrypted", ColType.Bit),
				("FirstLSN", ColType.Decimal), ("LastLSN", ColType.Decimal), ("CheckpointLSN", ColType.Decimal), ("DatabaseBackupLSN", ColType.Decimal),
				("BackupStartDate", ColType.DateTime), ("BackupFinishDate", ColType.DateTime), ("RecoveryModel", ColType.NVarChar));
			int type = h.Type == "D" ? 1 : h.Type == "L" ? 2 : h.Type == "F" ? 4 : 5;
			rs.Add(type, 1, h.Server, h.Machine, h.Database, h.Created, h.FileLength, h.Compress > 0, h.Encrypted,
				(decimal)h.First, (decimal)h.Last, (decimal)h.Checkpoint, (decimal)h.DbBackup, h.Start, h.Finish, h.Recovery);
			return rs;
		}

		static DateTime Seconds(DateTime t) => new DateTime(t.Ticks - t.Ticks % TimeSpan.TicksPerSecond);

		static void Restore(Stmt st, string file, string password, Action<string> info)
		{
			string name = st.Dbs[0];
			BakHeader h = ReadHeader(file);
			byte[] key = CheckPassword(h, password, true);
			if ((st.Kind == "LOG") != (h.Type == "L"))
				throw Err(3032, "The backup set in file '" + file + "' was created by BACKUP " + (h.Type == "L" ? "LOG" : "DATABASE")
					+ " and cannot be used for RESTORE " + st.Kind + ".");
			if (name.Equals("tempdb", StringComparison.OrdinalIgnoreCase))
				throw Err(3147, "Backup and restore operations are not allowed on database tempdb.");
			if (name.Equals("master", StringComparison.OrdinalIgnoreCase))
				throw Err(3108, "To restore the master database, the server must be running in single-user mode.");
			DateTime? stopAt = null;
			if (st.Opts.TryGetValue("STOPAT", out string sa))
				stopAt = ParseTime(sa) ?? throw Err(241, "Conversion failed when converting date and/or time from character string: '" + sa + "'.");
			string mode = st.Has("STANDBY") ? "STANDBY" : st.Has("NORECOVERY") ? "NORECOVERY" : "RECOVERY";
			bool replace = st.Has("REPLACE");
			bool fileRestore = st.Files.Count > 0 || h.Type == "F";
			var moves = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var (l, p) in st.Moves)
			{
				if (!h.Files.Any(f => f.Logical.Equals(l, StringComparison.OrdinalIgnoreCase)))
					throw Err(3234, "Logical file '" + l + "' is not part of database '" + h.Database + "'. Use RESTORE FILELISTONLY to list the logical file names.");
				moves[l] = p.Trim();
			}

			lock (srv.Lock)
			{
				Db db = FindDb(name);
				DbState state = db == null ? new DbState() : LoadState(db);
				var targets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);   // logical -> Windows path
				List<BakFile> current = db == null ? new List<BakFile>() : DbFiles(db.Id);
				long redo = state.Redo ?? db?.Lsn ?? 0;
				if (h.Type == "D" && !fileRestore)
				{
					if (db != null && !db.Name.Equals(h.Database, StringComparison.OrdinalIgnoreCase) && !replace)
						throw Err(3154, "The backup set holds a backup of a database other than the existing '" + db.Name + "' database.");
					if (db != null && !db.Restoring && db.Recovery != "SIMPLE" && !replace)
						throw Err(3159, "The tail of the log for the database \"" + db.Name + "\" has not been backed up. Use BACKUP LOG WITH NORECOVERY to backup the log if it contains work you do not want to lose. Use the WITH REPLACE or WITH STOPAT clause of the RESTORE statement to just overwrite the contents of the log.");
					foreach (BakFile f in h.Files.Where(f => f.Present))
						targets[f.Logical] = moves.TryGetValue(f.Logical, out string m) ? m : f.Physical;
					if (stopAt != null && stopAt < Seconds(h.Start))
						throw Err(4338, "The STOPAT clause specifies a point too early to allow this backup set to be restored. Choose a different stop point or use RESTORE DATABASE WITH RECOVERY to recover at the current point.");
				}
				else
				{
					if (db == null)
						throw Err(911, "Database '" + name + "' does not exist. A " + (fileRestore ? "file" : h.Type == "L" ? "log" : "differential") + " restore needs the database that the earlier restores made.");
					if (fileRestore)
					{
						if (!db.Name.Equals(h.Database, StringComparison.OrdinalIgnoreCase) && !replace)
							throw Err(3154, "The backup set holds a backup of a database other than the existing '" + db.Name + "' database.");
						var chosen = h.Files.Where(f => f.Present && f.Type == "D" && (st.Files.Count == 0
							|| st.Files.Any(c => string.Equals(c.Group ? f.Group : f.Logical, c.Name, StringComparison.OrdinalIgnoreCase)))).ToList();
						foreach (var (g, n) in st.Files)
							if (!chosen.Any(f => string.Equals(g ? f.Group : f.Logical, n, StringComparison.OrdinalIgnoreCase)))
								throw Err(3034, (g ? "The filegroup \"" : "The file \"") + n + "\" is not present in the backup set '" + file + "'.");
						foreach (BakFile f in chosen) targets[f.Logical] = null;
					}
					else
					{
						if (!db.Restoring)
							throw Err(3117, "The log or differential backup cannot be restored because no files are ready to rollforward.");
						if (h.Type == "I" && state.Base != h.DbBackup)
							throw Err(3136, "This differential backup cannot be restored because the database has not been restored to the correct earlier state.");
						if (h.Type == "L" && h.First > redo)
							throw Err(4305, "The log in this backup set begins at LSN " + h.First + ", which is too recent to apply to the database. An earlier log backup that includes LSN " + redo + " can be restored.");
						if (h.Last <= redo)
							throw Err(4326, "The " + (h.Type == "L" ? "log" : "differential backup") + " in this backup set terminates at LSN " + h.Last + ", which is too early to apply to the database. A more recent log backup that includes LSN " + redo + " can be restored.");
						if (stopAt != null && stopAt < Seconds(state.RedoDate ?? h.Start))
							throw Err(4335, "The specified STOPAT time is too early. All or part of the database is already rolled forward beyond that point.");
						foreach (BakFile f in h.Files.Where(f => f.Present)) targets[f.Logical] = null;
					}
					// Differential, log and file restores write over the database's own files.
					foreach (string l in targets.Keys.ToList())
						targets[l] = moves.TryGetValue(l, out string m) ? m
							: current.FirstOrDefault(f => f.Logical.Equals(l, StringComparison.OrdinalIgnoreCase))?.Physical
							?? throw Err(3234, "Logical file '" + l + "' is not part of database '" + db.Name + "'. Use RESTORE FILELISTONLY to list the logical file names.");
				}

				// Where the files go: one file per path, none that another database uses, and no
				// foreign file overwritten without REPLACE.
				var hosts = new Dictionary<string, string>();
				foreach (var (l, p) in targets)
				{
					string host = Path.GetFullPath(srv.MapPath(p));
					string other = hosts.FirstOrDefault(x => x.Value == host).Key;
					if (other != null)
						throw Err(3176, "File '" + p + "' is claimed by '" + other + "' and '" + l + "'. The WITH MOVE clause can be used to relocate one or more files.");
					hosts[l] = host;
					object user = Scalar("select d.name from dbfiles f join databases d on d.dbid = f.dbid where f.filename = @p0 collate nocase and f.dbid <> @p1", p, db?.Id ?? -1);
					if (user != null)
						throw Err(1834, "The file '" + p + "' cannot be overwritten. It is being used by database '" + user + "'.");
					if (!replace && File.Exists(host) && !current.Any(f => f.Physical.Equals(p, StringComparison.OrdinalIgnoreCase)))
						throw Err(3142, "File \"" + l + "\" cannot be restored over the existing \"" + p + "\". Reissue the RESTORE statement using WITH REPLACE to overwrite pre-existing files, or WITH MOVE to identify an alternate file location.");
				}
				string undoHost = mode == "STANDBY" ? srv.MapPath(st.Opts["STANDBY"]) : null;

				DateTime started = DateTime.Now;
				var pages = new List<(string Logical, long Pages)>();
				ReadBody(h, key, (logical, data) =>
				{
					if (!hosts.TryGetValue(logical, out string host)) return;
					Directory.CreateDirectory(Path.GetDirectoryName(host));
					using (var fs = new FileStream(host, FileMode.Create, FileAccess.Write))
					{
						data.CopyTo(fs);
						pages.Add((logical, (fs.Length + 8191) / 8192));
					}
				});

				// Point in time: the LSN reached inside a log, by the time within its range.
				bool beyond = stopAt != null && stopAt > h.Finish;
				long reached = h.Last;
				if (stopAt != null && !beyond && h.Type == "L")
				{
					DateTime t0 = state.RedoDate ?? h.Start;
					double frac = h.Finish > t0 ? Math.Clamp((stopAt.Value - t0).TotalSeconds / (h.Finish - t0).TotalSeconds, 0, 1) : 1;
					reached = Math.Min(h.Last, redo + Math.Max(1, (long)Math.Round((h.Last - redo) * frac)));
				}

				string now = DateTime.Now.ToString(TimeFormat, CultureInfo.InvariantCulture);
				if (h.Type == "D" && !fileRestore)
				{
					if (db == null)
						Exec("insert into databases(name, status, standby, read_only, recovery, crdate, lsn) values (@p0, 'RESTORING', 0, 0, @p1, @p2, @p3)",
							name, h.Recovery, now, reached);
					else
					{
						foreach (BakFile f in current)
						{
							string oldHost = Path.GetFullPath(srv.MapPath(f.Physical));
							if (!hosts.ContainsValue(oldHost) && File.Exists(oldHost)) File.Delete(oldHost);
						}
						Exec("delete from dbfiles where dbid = @p0; delete from filegroups where dbid = @p0;", db.Id);
						Exec("update databases set recovery = @p0, crdate = @p1 where dbid = @p2", h.Recovery, now, db.Id);
					}
					db = FindDb(name);
					int fileId = 0;
					foreach (BakFile f in h.Files)
						Exec("insert into dbfiles(dbid, fileid, name, filename, type, groupid, size) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
							db.Id, ++fileId, f.Logical, targets.TryGetValue(f.Logical, out string p) ? p : f.Physical, f.Type,
							f.Type == "L" ? (object)null : f.GroupId, f.Pages);
					foreach (var g in h.Files.Where(f => f.Type != "L" && f.Group != null).GroupBy(f => f.GroupId))
						Exec("insert into filegroups(dbid, groupid, groupname) values (@p0, @p1, @p2)", db.Id, g.Key, g.First().Group);
					state = new DbState { Base = h.Checkpoint };
				}
				else
					foreach (var (l, n) in pages)
						Exec("update dbfiles set size = @p0 where dbid = @p1 and name = @p2 collate nocase", n, db.Id, l);

				// The state the restore leaves.
				if (beyond && mode == "RECOVERY")
				{
					mode = "NORECOVERY";
					info("This backup set contains records that were logged before the designated point in time. The database is being left in the restoring state so that more roll forward can be performed.");
				}
				state.Redo = reached;
				state.RedoDate = stopAt != null && !beyond ? stopAt : h.Start;
				if (db.UndoFile != null && mode != "STANDBY")
				{
					string u = srv.MapPath(db.UndoFile);
					if (File.Exists(u)) File.Delete(u);
				}
				if (mode == "STANDBY")
				{
					Directory.CreateDirectory(Path.GetDirectoryName(undoHost));
					File.WriteAllText(undoHost, "Undo file of database " + db.Name + " (standby at LSN " + reached + ", " + now + ")\n");
				}
				if (mode == "RECOVERY")
				{
					// Recovered: log backups go on from here, differentials from the restored base.
					state.Chain = db.Recovery == "SIMPLE" ? (long?)null : reached;
					state.Redo = null;
					state.RedoDate = null;
				}
				Exec("update databases set status = @p0, standby = @p1, read_only = @p1, undo_file = @p2, lsn = @p3 where dbid = @p4",
					mode == "NORECOVERY" ? "RESTORING" : "ONLINE", mode == "STANDBY" ? 1 : 0, mode == "STANDBY" ? st.Opts["STANDBY"] : null, reached, db.Id);
				SaveState(db, state);

				long total = 0;
				foreach (var (l, n) in pages)
				{
					total += n;
					info("Processed " + n + " pages for database '" + db.Name + "', file '" + l + "' on file 1.");
				}
				double secs = Math.Max((DateTime.Now - started).TotalSeconds, 0.001);
				info(string.Format(CultureInfo.InvariantCulture, "RESTORE {0} successfully processed {1} pages in {2:0.000} seconds ({3:0.000} MB/sec).",
					st.Kind, total, secs, total * 8192 / 1048576.0 / secs));
				info("Database '" + db.Name + "' restored from '" + file + "': " + (mode == "RECOVERY" ? "online" : mode == "STANDBY" ? "standby, read-only" : "restoring") + ".");
			}
		}
	}
}
