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

		// exec master..vtGetHeader '-L "file"'
		static int VtGetHeader(Session s, ProcArgs a)
		{
			Args args = Args.Parse(FirstArg(a, "cmd"), "L", "");
			string file = (args['L'] ?? "").Trim();
			if (file == "") throw Err(50000, "vtGetHeader: the backup file (-L \"...\") is missing.");
			BakHeader h = ReadHeader(file);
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
			// Only five columns are returned, unlike SQL Server's RESTORE FILELISTONLY, which also
			// returns size, file id, LSNs and more.
			var rs = new ResultSet(("LogicalName", ColType.NVarChar), ("PhysicalName", ColType.NVarChar), ("Type", ColType.NVarChar),
				("FileGroupName", ColType.NVarChar), ("IsPresent", ColType.Bit));
			foreach (BakFile f in h.Files)
				rs.Add(f.Logical, f.Physical, f.Type, f.Type == "L" ? null : f.Group, f.Present);
			return rs;
		}

		static ResultSet HeaderOnly(string file, string password)
		{
			BakHeader h = ReadHeader(file);
			CheckPassword(h, password, false);
			// Only ServerName is returned, unlike SQL Server's RESTORE HEADERONLY, which returns
			// one row per backup set with many columns.
			var rs = new ResultSet(("ServerName", ColType.NVarChar));
			rs.Add(h.Server);
			return rs;
		}

		static SqlError NoFile(string logical, string db) => Err(3234, "MOVE: database '" + db + "' has no file '" + logical + "'.");
		static SqlError OtherDb(string db) => Err(3154, "The backup is of another database than '" + db + "': add REPLACE to overwrite it.");

		static DateTime Seconds(DateTime t) => new DateTime(t.Ticks - t.Ticks % TimeSpan.TicksPerSecond);

		static void Restore(Stmt st, string file, string password, Action<string> info)
		{
			string name = st.Dbs[0];
			BakHeader h = ReadHeader(file);
			byte[] key = CheckPassword(h, password, true);
			if ((st.Kind == "LOG") != (h.Type == "L"))
				throw Err(3032, "'" + file + "' holds a " + (h.Type == "L" ? "log" : "database") + " backup: RESTORE " + st.Kind + " cannot use it.");
			// Restoring master is always refused here. SQL Server restores master when the
			// instance runs in single-user mode.
			if (name.Equals("tempdb", StringComparison.OrdinalIgnoreCase) || name.Equals("master", StringComparison.OrdinalIgnoreCase))
				throw Err(3108, "The stand-in does not restore " + name + ".");
			DateTime? stopAt = null;
			if (st.Opts.TryGetValue("STOPAT", out string sa))
				stopAt = ParseTime(sa) ?? throw Err(241, "STOPAT: not a date and time: '" + sa + "'.");
			string mode = st.Has("STANDBY") ? "STANDBY" : st.Has("NORECOVERY") ? "NORECOVERY" : "RECOVERY";
			bool replace = st.Has("REPLACE");
			bool fileRestore = st.Files.Count > 0 || h.Type == "F";
			var moves = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var (l, p) in st.Moves)
			{
				if (!h.Files.Any(f => f.Logical.Equals(l, StringComparison.OrdinalIgnoreCase)))
					throw NoFile(l, h.Database);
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
						throw OtherDb(db.Name);
					if (db != null && !db.Restoring && db.Recovery != "SIMPLE" && !replace)
						throw Err(3159, "Database '" + db.Name + "' has a log tail that is not backed up: back it up WITH NORECOVERY first, or add REPLACE.");
					foreach (BakFile f in h.Files.Where(f => f.Present))
						targets[f.Logical] = moves.TryGetValue(f.Logical, out string m) ? m : f.Physical;
					if (stopAt != null && stopAt < Seconds(h.Start))
						throw Err(4338, "STOPAT lies before this backup was made.");
				}
				else
				{
					if (db == null)
						throw Err(911, "No database '" + name + "': a " + (fileRestore ? "file" : h.Type == "L" ? "log" : "differential") + " restore needs the database that the earlier restores made.");
					if (fileRestore)
					{
						if (!db.Name.Equals(h.Database, StringComparison.OrdinalIgnoreCase) && !replace)
							throw OtherDb(db.Name);
						var chosen = h.Files.Where(f => f.Present && f.Type == "D" && (st.Files.Count == 0
							|| st.Files.Any(c => string.Equals(c.Group ? f.Group : f.Logical, c.Name, StringComparison.OrdinalIgnoreCase)))).ToList();
						foreach (var (g, n) in st.Files)
							if (!chosen.Any(f => string.Equals(g ? f.Group : f.Logical, n, StringComparison.OrdinalIgnoreCase)))
								throw Err(3034, "'" + file + "' holds no " + (g ? "file group '" : "file '") + n + "'.");
						foreach (BakFile f in chosen) targets[f.Logical] = null;
					}
					else
					{
						if (!db.Restoring)
							throw Err(3117, "Database '" + db.Name + "' is not restoring: restore a full backup WITH NORECOVERY first.");
						if (h.Type == "I" && state.Base != h.DbBackup)
							throw Err(3136, "This differential backup belongs to another full backup than the one restored.");
						if (h.Type == "L" && h.First > redo)
							throw Err(4305, "This log backup starts at LSN " + h.First + ", after the restored LSN " + redo + ": a log backup is missing.");
						if (h.Last <= redo)
							throw Err(4326, "This backup ends at LSN " + h.Last + ", which the restore has passed already (LSN " + redo + ").");
						if (stopAt != null && stopAt < Seconds(state.RedoDate ?? h.Start))
							throw Err(4335, "STOPAT lies before the point the restore has reached.");
						foreach (BakFile f in h.Files.Where(f => f.Present)) targets[f.Logical] = null;
					}
					// Differential, log and file restores write over the database's own files.
					foreach (string l in targets.Keys.ToList())
						targets[l] = moves.TryGetValue(l, out string m) ? m
							: current.FirstOrDefault(f => f.Logical.Equals(l, StringComparison.OrdinalIgnoreCase))?.Physical
							?? throw NoFile(l, db.Name);
				}

				// Where the files go: one file per path, none that another database uses, and no
				// foreign file overwritten without REPLACE.
				var hosts = new Dictionary<string, string>();
				foreach (var (l, p) in targets)
				{
					string host = Path.GetFullPath(srv.MapPath(p));
					string other = hosts.FirstOrDefault(x => x.Value == host).Key;
					if (other != null)
						throw Err(3176, "Files '" + other + "' and '" + l + "' would both go to '" + p + "': MOVE one of them.");
					hosts[l] = host;
					object user = srv.Scalar("select d.name from dbfiles f join databases d on d.dbid = f.dbid where f.filename = @p0 collate nocase and f.dbid <> @p1", p, db?.Id ?? -1);
					if (user != null)
						throw Err(1834, "Database '" + user + "' uses the file '" + p + "'.");
					if (!replace && File.Exists(host) && !current.Any(f => f.Physical.Equals(p, StringComparison.OrdinalIgnoreCase)))
						throw Err(3142, "The file '" + p + "' for '" + l + "' exists already: add REPLACE, or MOVE it elsewhere.");
				}
				string undoHost = mode == "STANDBY" ? srv.MapPath(st.Opts["STANDBY"]) : null;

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
					// No log records are kept here, so a STOPAT inside a log backup becomes an LSN
					// by linear interpolation over the backup's time span. SQL Server instead
					// stops at the log record written at that time.
					reached = Math.Min(h.Last, redo + Math.Max(1, (long)Math.Round((h.Last - redo) * frac)));
				}

				string now = DateTime.Now.ToString(Value.DateFormat, CultureInfo.InvariantCulture);
				if (h.Type == "D" && !fileRestore)
				{
					if (db == null)
						srv.Exec("insert into databases(name, status, standby, read_only, recovery, crdate, lsn) values (@p0, 'RESTORING', 0, 0, @p1, @p2, @p3)",
							name, h.Recovery, now, reached);
					else
					{
						foreach (BakFile f in current)
						{
							string oldHost = Path.GetFullPath(srv.MapPath(f.Physical));
							if (!hosts.ContainsValue(oldHost) && File.Exists(oldHost)) File.Delete(oldHost);
						}
						srv.Exec("delete from dbfiles where dbid = @p0; delete from filegroups where dbid = @p0;", db.Id);
						srv.Exec("update databases set recovery = @p0, crdate = @p1 where dbid = @p2", h.Recovery, now, db.Id);
					}
					db = FindDb(name);
					int fileId = 0;
					foreach (BakFile f in h.Files)
						srv.Exec("insert into dbfiles(dbid, fileid, name, filename, type, groupid, size) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
							db.Id, ++fileId, f.Logical, targets.TryGetValue(f.Logical, out string p) ? p : f.Physical, f.Type,
							f.Type == "L" ? (object)null : f.GroupId, f.Pages);
					foreach (var g in h.Files.Where(f => f.Type != "L" && f.Group != null).GroupBy(f => f.GroupId))
						srv.Exec("insert into filegroups(dbid, groupid, groupname) values (@p0, @p1, @p2)", db.Id, g.Key, g.First().Group);
					state = new DbState { Base = h.Checkpoint };
				}
				else
					foreach (var (l, n) in pages)
						srv.Exec("update dbfiles set size = @p0 where dbid = @p1 and name = @p2 collate nocase", n, db.Id, l);

				// The state the restore leaves.
				if (beyond && mode == "RECOVERY")
				{
					mode = "NORECOVERY";
					info("STOPAT lies after this backup: the database stays restoring for the next log backup.");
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
					// The undo file holds only one line of text, unlike SQL Server's standby file,
					// which keeps the pages rolled back to make the database readable.
					File.WriteAllText(undoHost, "Undo file of database " + db.Name + " (standby at LSN " + reached + ", " + now + ")\n");
				}
				if (mode == "RECOVERY")
				{
					// Recovered: log backups go on from here, differentials from the restored base.
					state.Chain = db.Recovery == "SIMPLE" ? (long?)null : reached;
					state.Redo = null;
					state.RedoDate = null;
				}
				srv.Exec("update databases set status = @p0, standby = @p1, read_only = @p1, undo_file = @p2, lsn = @p3 where dbid = @p4",
					mode == "NORECOVERY" ? "RESTORING" : "ONLINE", mode == "STANDBY" ? 1 : 0, mode == "STANDBY" ? st.Opts["STANDBY"] : null, reached, db.Id);
				SaveState(db, state);

				foreach (var (l, n) in pages)
					info("Copied " + n + " pages of database '" + db.Name + "', file '" + l + "'.");
				info("Database '" + db.Name + "' restored from '" + file + "': " + (mode == "RECOVERY" ? "online" : mode == "STANDBY" ? "standby, read-only" : "restoring") + ".");
			}
		}
	}
}
