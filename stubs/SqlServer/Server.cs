// Part of a stand-in for SQL Server (with the backup component) used to run the SQLSrvGUI client here.
// The process, its state (one SQLite file), the seed and the API the component procedures use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStub
{
	public sealed class SqlError : Exception
	{
		public int Number;
		public byte Severity;
		public byte State;
		public SqlError(int number, string message, byte severity = 16, byte state = 1) : base(message)
		{ Number = number; Severity = severity; State = state; }
	}

	public enum ColType { Int, BigInt, NVarChar, Bit, DateTime, UniqueIdentifier }

	public sealed class ResultSet
	{
		public List<(string Name, ColType Type)> Columns;
		public List<object[]> Rows = new List<object[]>();
		public ResultSet(params (string Name, ColType Type)[] columns) { Columns = columns.ToList(); }
		public void Add(params object[] row) { Rows.Add(row); }
	}

	/// <summary>Arguments of a procedure call, positional and named; an OUTPUT argument is written back by setting it.</summary>
	public sealed class ProcArgs
	{
		internal readonly List<(string Name, object Value)> Items = new List<(string, object)>();
		public int Count => Items.Count;
		internal void Add(string name, object value) => Items.Add((name?.TrimStart('@'), value));
		public object this[int i]
		{
			get => i >= 0 && i < Items.Count ? Items[i].Value : null;
			set { if (i >= 0 && i < Items.Count) Items[i] = (Items[i].Name, value); }
		}
		int Find(string name)
		{
			name = name.TrimStart('@');
			return Items.FindIndex(x => x.Name != null && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
		}
		public object this[string name] { get => this[Find(name)]; set => this[Find(name)] = value; }
		/// <summary>By name, else the positional argument at pos (only when that one is unnamed).</summary>
		public object Get(string name, int pos = -1)
		{
			int i = Find(name);
			if (i >= 0) return Items[i].Value;
			return pos >= 0 && pos < Items.Count && Items[pos].Name == null ? Items[pos].Value : null;
		}
	}

	public delegate int Procedure(Session s, ProcArgs a);

	public static class Procedures
	{
		static readonly Dictionary<string, Procedure> all = new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase);
		public static void Register(string name, Procedure p) { lock (all) all[name] = p; }
		public static Procedure Find(string name) { lock (all) return all.TryGetValue(name, out var p) ? p : null; }
		public static bool Exists(string name) { lock (all) return all.ContainsKey(name); }
	}

	public sealed class Server
	{
		public SqliteConnection Db { get; }
		public object Lock { get; } = new object();
		public string DataDir { get; }
		int nextSpid = 51;

		public Server(string dataDir)
		{
			DataDir = Path.GetFullPath(dataDir);
			Directory.CreateDirectory(DataDir);
			string file = Path.Combine(DataDir, "state.db");
			bool fresh = !File.Exists(file);
			Db = new SqliteConnection("Data Source=" + file);
			Db.Open();
			Catalog.RegisterFunctions(this);
			Builtins.Register();
			if (fresh)
				try { Catalog.Seed(this, Path.Combine(AppContext.BaseDirectory, "seed.json")); }
				catch { Db.Close(); SqliteConnection.ClearAllPools(); File.Delete(file); throw; }
		}

		public string Setting(string name) => Scalar("select value from config where name = @p0", name) as string;

		/// <summary>The part of the server name after '\', or (local): the rule the client applies too.</summary>
		public string InstanceName
		{
			get
			{
				string sn = Setting("ServerName") ?? "";
				int i = sn.IndexOf('\\');
				return i < 0 ? "(local)" : sn.Substring(i + 1);
			}
		}

		public object Scalar(string sql, params object[] args)
		{
			lock (Lock)
			{
				using var cmd = Command(sql, args);
				var v = cmd.ExecuteScalar();
				return v is DBNull ? null : v;
			}
		}

		public int Exec(string sql, params object[] args)
		{
			lock (Lock) { using var cmd = Command(sql, args); return cmd.ExecuteNonQuery(); }
		}

		public List<object[]> Query(string sql, params object[] args) => Query(sql, args, out _);

		public List<object[]> Query(string sql, object[] args, out string[] names)
		{
			lock (Lock)
			{
				using var cmd = Command(sql, args);
				using var r = cmd.ExecuteReader();
				names = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
				var rows = new List<object[]>();
				while (r.Read())
				{
					var row = new object[r.FieldCount];
					r.GetValues(row);
					for (int i = 0; i < row.Length; i++) if (row[i] is DBNull) row[i] = null;
					rows.Add(row);
				}
				return rows;
			}
		}

		SqliteCommand Command(string sql, object[] args)
		{
			var cmd = Db.CreateCommand();
			cmd.CommandText = sql;
			for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, Value.ToSqlite(args[i]));
			return cmd;
		}

		/// <summary>"C:\a\b.mdf" → host path under DataDir per the drives table (existing names matched case-insensitively).</summary>
		public string MapPath(string windowsPath)
		{
			string p = (windowsPath ?? "").Trim().Replace('/', '\\');
			if (p.Length < 2 || p[1] != ':' || !char.IsLetter(p[0]))
				throw new SqlError(3, $"Not a path on a drive of the server: '{windowsPath}'.");
			string folder = Scalar("select folder from drives where letter = @p0", p.Substring(0, 1)) as string;
			if (folder == null)
				throw new SqlError(3, $"No drive {p[0]}: on the server: '{windowsPath}'.");
			string host = Path.Combine(DataDir, folder);
			foreach (var part in p.Substring(2).Split('\\', StringSplitOptions.RemoveEmptyEntries))
			{
				if (part == ".") continue;
				// Windows resolves .. in a path that SQL Server is given; this stub rejects it
				// with error 123.
				if (part == ".." || part.IndexOfAny(new[] { ':', '*', '?', '"', '<', '>', '|' }) >= 0)
					throw new SqlError(123, $"Bad path: '{windowsPath}'.");
				string next = Path.Combine(host, part);
				if (!File.Exists(next) && !Directory.Exists(next) && Directory.Exists(host))
					next = Directory.EnumerateFileSystemEntries(host)
						.FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase)) ?? next;
				host = next;
			}
			return host;
		}

		internal int NewSpid() => Interlocked.Increment(ref nextSpid);

		static void Main(string[] args)
		{
			int port = 1433;
			string data = "data";
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				else if (args[i] == "--data") data = args[i + 1];
				else { Console.Error.WriteLine("usage: --port N --data DIR"); Environment.Exit(2); }
			}
			var server = new Server(data);
			Component.Init(server);
			// Only the loopback address is bound, so unlike a SQL Server instance listening on the
			// network, only clients on this machine can connect.
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine($"{server.Setting("ServerName")} listening on 127.0.0.1:{port}, data in {server.DataDir}");
			while (true)
			{
				var client = listener.AcceptTcpClient();
				new Thread(() => new Session(server, client).Run()) { IsBackground = true }.Start();
			}
		}
	}

	/// <summary>Conversions between CLR values, SQLite values and the column types.</summary>
	public static class Value
	{
		public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
		static readonly string[] dateFormats = { DateFormat, "yyyy-MM-dd HH:mm:ss" };   // stored values; STOPAT

		public static object ToSqlite(object v) => v switch
		{
			null => DBNull.Value,
			DBNull => v,
			DateTime d => d.ToString(DateFormat, CultureInfo.InvariantCulture),
			Guid g => g.ToString().ToUpperInvariant(),
			bool b => b ? 1L : 0L,
			_ => v
		};

		public static object Convert(object v, ColType t)
		{
			if (v == null || v is DBNull) return null;
			try
			{
				switch (t)
				{
					case ColType.Int:
						// A blank string raises error 245 here, where SQL Server converts it to
						// int 0.
						if (v is string s1) return int.Parse(s1.Trim(), CultureInfo.InvariantCulture);
						if (v is bool b1) return b1 ? 1 : 0;
						// System.Convert rounds a fractional value, such as a SQLite REAL, to the
						// nearest integer with ties to even (1.7 gives 2, 2.5 gives 2), while SQL
						// Server truncates (1 and 2).
						return System.Convert.ToInt32(v, CultureInfo.InvariantCulture);
					case ColType.BigInt:
						if (v is string s2) return long.Parse(s2.Trim(), CultureInfo.InvariantCulture);
						if (v is bool b2) return b2 ? 1L : 0L;
						return System.Convert.ToInt64(v, CultureInfo.InvariantCulture);
					case ColType.Bit:
						if (v is string s3) return s3.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) || (s3.Trim() != "false" && decimal.Parse(s3, CultureInfo.InvariantCulture) != 0);
						return v is bool b3 ? b3 : System.Convert.ToDecimal(v, CultureInfo.InvariantCulture) != 0;
					case ColType.DateTime:
						if (v is DateTime) return v;
						// Only the two formats in dateFormats convert, so a string holding a date
						// alone raises error 245, where SQL Server takes it as midnight of that
						// day.
						return DateTime.ParseExact(((string)v).Trim(), dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
					case ColType.UniqueIdentifier:
						return v is Guid ? v : Guid.Parse(((string)v).Trim());
					default:
						return Text(v);
				}
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
			{
				throw new SqlError(t == ColType.UniqueIdentifier ? 8169 : 245, $"Cannot make a {t.ToString().ToLowerInvariant()} of '{Text(v)}'.");
			}
		}

		public static string Text(object v) => v switch
		{
			null => null,
			DateTime d => d.ToString(DateFormat, CultureInfo.InvariantCulture),
			Guid g => g.ToString().ToUpperInvariant(),
			bool b => b ? "1" : "0",
			byte[] a => "0x" + System.Convert.ToHexString(a),
			IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
			_ => v.ToString()
		};

		/// <summary>Column type from a SQLite declared type; null when it says nothing.</summary>
		public static ColType? FromDecl(string decl)
		{
			if (string.IsNullOrEmpty(decl)) return null;
			decl = decl.ToUpperInvariant();
			if (decl.StartsWith("BIGINT")) return ColType.BigInt;
			if (decl.StartsWith("BIT")) return ColType.Bit;
			if (decl.Contains("INT")) return ColType.Int;
			if (decl.Contains("DATE")) return ColType.DateTime;
			if (decl.StartsWith("UNIQUEIDENTIFIER") || decl == "GUID") return ColType.UniqueIdentifier;
			return ColType.NVarChar;
		}

		/// <summary>Column type from the values when nothing else tells it.</summary>
		public static ColType FromValues(IEnumerable<object> values)
		{
			ColType? t = null;
			foreach (var v in values)
			{
				ColType c = v switch
				{
					null => t ?? ColType.NVarChar,
					int => ColType.Int,
					long l => l >= int.MinValue && l <= int.MaxValue ? ColType.Int : ColType.BigInt,
					bool => ColType.Bit,
					DateTime => ColType.DateTime,
					Guid => ColType.UniqueIdentifier,
					_ => ColType.NVarChar
				};
				if (v == null) continue;
				if (t == null || t == c) t = c;
				else if (t == ColType.Int && c == ColType.BigInt) t = c;
				else if (!(c == ColType.Int && t == ColType.BigInt)) t = ColType.NVarChar;
			}
			return t ?? ColType.NVarChar;
		}
	}
}
