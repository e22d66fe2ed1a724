// Part of a stand-in for SQL Server (with the backup component) used to run the SQLSrvGUI client here.
// One client connection: TDS 7.4 without encryption (PRELOGIN, LOGIN7, SQL batch, RPC, attention), as
// System.Data.SqlClient speaks it; answers go out as tokens in packets of the negotiated size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStub
{
	public sealed class Session
	{
		[ThreadStatic] internal static Session Current;
		public Server Server { get; }
		internal string Database = "master", LoginDatabase = "master", User;
		internal bool InProc, HadError;
		readonly TcpClient client;
		readonly Stream net;
		readonly MemoryStream outBuf = new MemoryStream();
		readonly int spid;
		int packetSize = 4096;
		byte packetId;
		static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS

		internal Session(Server server, TcpClient c)
		{
			Server = server; client = c; net = c.GetStream(); spid = server.NewSpid();
			c.NoDelay = true;
		}

		internal int Spid => spid;

		internal void Run()
		{
			Current = this;
			try
			{
				bool loggedIn = false;
				while (true)
				{
					var (type, status, p) = ReadMessage();
					if (type == 0) return;
					switch (type)
					{
						case 0x12: PreLogin(); break;
						case 0x10: if (!(loggedIn = Login(p))) return; break;
						// An attention gets an immediate DONE with the attention flag. Requests
						// run to completion before the next message is read, so nothing in
						// progress is cancelled. SQL Server stops the batch that is running.
						case 0x06: Done(0xFD, 0x20, 0); Flush(true); break;
						case 0x01 when loggedIn: Request(status, () => Batch(p)); break;
						case 0x03 when loggedIn: Request(status, () => Rpc(p)); break;
						default: return;
					}
				}
			}
			catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
			catch (Exception e) { Console.Error.WriteLine($"connection {spid}: {e}"); }
			finally { client.Close(); }
		}

		(byte, byte, byte[]) ReadMessage()
		{
			var body = new MemoryStream();
			var h = new byte[8];
			byte type, first = 0;
			bool firstPacket = true;
			while (true)
			{
				if (!ReadFull(h, 8)) return (0, 0, null);
				type = h[0];
				if (firstPacket) { first = h[1]; firstPacket = false; }
				int len = (h[2] << 8) | h[3];
				var data = new byte[Math.Max(0, len - 8)];
				if (!ReadFull(data, data.Length)) return (0, 0, null);
				body.Write(data);
				if ((h[1] & 1) != 0) return (type, first, body.ToArray());
			}
		}

		bool ReadFull(byte[] b, int n)
		{
			for (int o = 0; o < n;)
			{
				int r = net.Read(b, o, n - o);
				if (r <= 0) return false;
				o += r;
			}
			return true;
		}

		void Request(byte status, Action run)
		{
			HadError = false;
			if ((status & 0x18) != 0)   // RESETCONNECTION from the pool: back to the login's state
			{
				Database = LoginDatabase;
				EnvChange(18, null, null);
			}
			run();
			Flush(true);
		}

		// ---- PRELOGIN and LOGIN7 ----

		void PreLogin()
		{
			var v = (Server.Setting("Version") ?? "9.00.5000.00").Split('.');
			int build = v.Length > 2 ? int.Parse(v[2]) : 0;
			byte[] opts = { 0, 1, 2, 3, 4 };
			byte[][] vals = { new byte[] { byte.Parse(v[0]), byte.Parse(v[1]), (byte)(build >> 8), (byte)build, 0, 0 },
				new byte[] { 2 /* ENCRYPT_NOT_SUP */ }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
			int off = opts.Length * 5 + 1;
			foreach (var (o, val) in opts.Zip(vals))
			{
				outBuf.WriteByte(o); U16BE(off); U16BE(val.Length);
				off += val.Length;
			}
			outBuf.WriteByte(0xFF);
			foreach (var val in vals) outBuf.Write(val);
			Flush(true);
		}

		bool Login(byte[] p)
		{
			string Str(int at) => Encoding.Unicode.GetString(p, BitConverter.ToUInt16(p, at), BitConverter.ToUInt16(p, at + 2) * 2);
			packetSize = Math.Clamp(BitConverter.ToInt32(p, 8), 512, 32767);
			User = Str(40);
			var pw = new byte[BitConverter.ToUInt16(p, 46) * 2];
			for (int i = 0; i < pw.Length; i++)
			{
				int b = p[BitConverter.ToUInt16(p, 44) + i] ^ 0xA5;
				pw[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
			}
			string db = Str(68);
			try
			{
				string stored = Server.Scalar("select password from logins where name = @p0", User) as string;
				if (stored == null || stored != Encoding.Unicode.GetString(pw))
					throw new SqlError(18456, $"Wrong login name or password for '{User}'.", 14);
				if (db != "")
				{
					db = Server.Scalar("select name from databases where name = @p0", db) as string;
					if (db == null) throw new SqlError(18456, $"The login asks for database '{Str(68)}', which is not here.", 14);
				}
				Database = LoginDatabase = db == "" ? "master" : db;
			}
			catch (SqlError e)
			{
				Error(e);
				Done(0xFD, 0x02, 0);
				Flush(true);
				return false;
			}
			EnvChange(1, Database, "master");
			EnvChange(7, null, null);
			EnvChange(2, "us_english", "");
			var v = (Server.Setting("Version") ?? "9.00.5000.00").Split('.');
			int build = int.Parse(v[2]);
			var ack = new MemoryStream();
			ack.WriteByte(1);
			// The LOGINACK always states TDS 7.4, whatever version the client's LOGIN7 asked for.
			// SQL Server answers with the version it agrees on with the client.
			ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
			string prog = "Microsoft SQL Server";
			ack.WriteByte((byte)prog.Length); ack.Write(Encoding.Unicode.GetBytes(prog));
			ack.Write(new byte[] { byte.Parse(v[0]), byte.Parse(v[1]), (byte)(build >> 8), (byte)build });
			outBuf.WriteByte(0xAD); U16((int)ack.Length); outBuf.Write(ack.ToArray());
			EnvChange(4, packetSize.ToString(), "4096");
			Done(0xFD, 0, 0);
			Flush(true);
			return true;
		}

		// ---- requests ----

		static int SkipHeaders(byte[] p) => p.Length >= 4 ? (int)BitConverter.ToUInt32(p, 0) : 0;

		void Batch(byte[] p)
		{
			int at = SkipHeaders(p);
			string sql = Encoding.Unicode.GetString(p, at, p.Length - at);
			try { Engine.RunBatch(this, sql); }
			catch (Exception e) { Error(e); }
			Done(0xFD, HadError ? 0x02 : 0, 0);
		}

		void Rpc(byte[] p)
		{
			int at = SkipHeaders(p);
			for (bool first = true; at < p.Length; first = false)
			{
				if (!first) at++;   // the batch separator between RPCs
				HadError = false;
				try
				{
					string name;
					int nlen = BitConverter.ToUInt16(p, at); at += 2;
					if (nlen == 0xFFFF)
					{
						int id = BitConverter.ToUInt16(p, at); at += 2;
						// Only procedure id 10 gets its name here, and any other id becomes a
						// '#proc' name. SQL Server maps each of its well-known procedure ids to a
						// system procedure such as sp_prepare or sp_execute.
						name = id == 10 ? "sp_executesql" : "#proc" + id;
					}
					else { name = Encoding.Unicode.GetString(p, at, nlen * 2); at += nlen * 2; }
					at += 2;   // option flags
					var args = new ProcArgs();
					while (at < p.Length && p[at] != 0xFF && p[at] != 0x80)
					{
						int l = p[at++];
						string pname = Encoding.Unicode.GetString(p, at, l * 2); at += l * 2;
						at++;   // status flags: no OUTPUT parameter is sent by RPC
						args.Add(pname == "" ? null : pname, ReadParam(p, ref at));
					}
					int rc = Engine.Call(this, name, args);
					outBuf.WriteByte(0x79); I32(rc);
				}
				catch (Exception e)
				{
					Error(e);
					at = p.Length;   // the rest of the request cannot be read
				}
				Done(0xFE, (HadError ? 0x02 : 0) | (at < p.Length ? 0x01 : 0), 0);
			}
		}

		/// <summary>A parameter's value: the client sends int (INTN) and nvarchar(n) ones.</summary>
		object ReadParam(byte[] p, ref int at)
		{
			byte type = p[at++];
			if (type == 0x26)
			{
				at++;   // max length
				int l = p[at++];
				var b = p.AsSpan(at, l); at += l;
				return l switch { 0 => null, 1 => (int)b[0], 2 => (int)BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => (object)BitConverter.ToInt64(b) };
			}
			if (type != 0xE7 || BitConverter.ToUInt16(p, at) == 0xFFFF)
				throw new SqlError(8016, $"The stand-in reads int and nvarchar(n) parameters only, not type 0x{type:X2}.");
			at += 2 + 5;   // max length, collation
			int n = BitConverter.ToUInt16(p, at); at += 2;
			if (n == 0xFFFF) return null;
			string v = Encoding.Unicode.GetString(p, at, n); at += n;
			return v;
		}

		// ---- API for the procedures ----

		public void Send(ResultSet rs)
		{
			int n = rs.Columns.Count;
			bool[] max = new bool[n];
			for (int i = 0; i < n; i++)
				foreach (var r in rs.Rows)
				{
					object v = i < r.Length ? r[i] : null;
					if (rs.Columns[i].Type == ColType.NVarChar && v != null && Value.Text(v).Length > 4000) max[i] = true;
				}
			outBuf.WriteByte(0x81); U16(n);
			for (int i = 0; i < n; i++)
			{
				I32(0); U16(1);   // user type; flags: nullable
				TypeInfo(rs.Columns[i].Type, max[i]);
				BVarChar(rs.Columns[i].Name ?? "");
			}
			foreach (var r in rs.Rows)
			{
				outBuf.WriteByte(0xD1);
				for (int i = 0; i < n; i++) WriteValue(rs.Columns[i].Type, max[i], i < r.Length ? r[i] : null);
				if (outBuf.Length > packetSize * 8) Flush(false);
			}
			Done((byte)(InProc ? 0xFF : 0xFD), 0x11, rs.Rows.Count);
		}

		/// <summary>An INFO token (number 0, severity 0) in this response; it goes out at once (SqlClient raises
		/// InfoMessage for it at once while reading with ExecuteReader, or with FireInfoMessageEventOnUserErrors).</summary>
		public void Info(string message) { Info(0, message); Flush(false); }

		/// <summary>An error token that does not stop the batch (a procedure that reports and returns non-zero).</summary>
		public void Error(SqlError e)
		{
			HadError |= e.Severity > 10;
			Message(e.Severity > 10 ? (byte)0xAA : (byte)0xAB, e.Number, e.State, e.Severity, e.Message);
		}

		internal void Error(Exception e)
		{
			if (e is SqlError se) Error(se);
			else
			{
				Console.Error.WriteLine(e);
				Error(new SqlError(50000, "Internal error of the stand-in: " + e.Message));
			}
		}

		internal void Info(int number, string msg) => Message(0xAB, number, 1, 0, msg);

		// ---- tokens ----

		void Message(byte token, int number, byte state, byte cls, string msg)
		{
			string srv = Server.Setting("ServerName") ?? "";
			if (msg.Length > 4000) msg = msg.Substring(0, 4000);
			outBuf.WriteByte(token);
			U16(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + srv.Length * 2 + 1 + 4);
			I32(number); outBuf.WriteByte(state); outBuf.WriteByte(cls);
			U16(msg.Length); outBuf.Write(Encoding.Unicode.GetBytes(msg));
			// The procedure name is always empty and the line number always 1. SQL Server reports
			// the procedure and line that raised the message.
			BVarChar(srv); BVarChar(""); I32(1);
		}

		void EnvChange(byte type, string nv, string ov)
		{
			var b = new MemoryStream();
			b.WriteByte(type);
			if (type == 7) { b.WriteByte(5); b.Write(Collation); b.WriteByte(0); }
			else if (type == 18) { b.WriteByte(0); b.WriteByte(0); }
			else foreach (var s in new[] { nv, ov }) { b.WriteByte((byte)s.Length); b.Write(Encoding.Unicode.GetBytes(s)); }
			outBuf.WriteByte(0xE3); U16((int)b.Length); outBuf.Write(b.ToArray());
		}

		internal void Done(byte token, int status, long count)
		{
			outBuf.WriteByte(token); U16(status); U16((status & 0x10) != 0 ? 0xC1 : 0);
			outBuf.Write(BitConverter.GetBytes(count));
		}

		void TypeInfo(ColType t, bool max)
		{
			switch (t)
			{
				case ColType.Int: outBuf.WriteByte(0x26); outBuf.WriteByte(4); break;
				case ColType.BigInt: outBuf.WriteByte(0x26); outBuf.WriteByte(8); break;
				case ColType.Bit: outBuf.WriteByte(0x68); outBuf.WriteByte(1); break;
				case ColType.DateTime: outBuf.WriteByte(0x6F); outBuf.WriteByte(8); break;
				case ColType.UniqueIdentifier: outBuf.WriteByte(0x24); outBuf.WriteByte(16); break;
				// Every nvarchar column is described with the fixed collation held in Collation.
				// In SQL Server the collation follows the column or database.
				default: outBuf.WriteByte(0xE7); U16(max ? 0xFFFF : 8000); outBuf.Write(Collation); break;
			}
		}

		void WriteValue(ColType t, bool max, object v)
		{
			v = Value.Convert(v, t);
			if (v == null)
			{
				if (t == ColType.NVarChar) { if (max) outBuf.Write(BitConverter.GetBytes(ulong.MaxValue)); else U16(0xFFFF); }
				else outBuf.WriteByte(0);
				return;
			}
			switch (t)
			{
				case ColType.Int: outBuf.WriteByte(4); I32((int)v); break;
				case ColType.BigInt: outBuf.WriteByte(8); outBuf.Write(BitConverter.GetBytes((long)v)); break;
				case ColType.Bit: outBuf.WriteByte(1); outBuf.WriteByte((bool)v ? (byte)1 : (byte)0); break;
				case ColType.UniqueIdentifier: outBuf.WriteByte(16); outBuf.Write(((Guid)v).ToByteArray()); break;
				case ColType.DateTime:
				{
					var d = (DateTime)v;
					int days = (d.Date - new DateTime(1900, 1, 1)).Days;
					long ticks = (long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
					if (ticks >= 300L * 86400) { days++; ticks = 0; }
					outBuf.WriteByte(8); I32(days); I32((int)ticks);
					break;
				}
				default:
				{
					var b = Encoding.Unicode.GetBytes((string)v);
					if (!max) { U16(b.Length); outBuf.Write(b); break; }
					outBuf.Write(BitConverter.GetBytes((ulong)b.Length));
					if (b.Length > 0) { I32(b.Length); outBuf.Write(b); }
					I32(0);
					break;
				}
			}
		}

		void U16(int v) { outBuf.WriteByte((byte)v); outBuf.WriteByte((byte)(v >> 8)); }
		void U16BE(int v) { outBuf.WriteByte((byte)(v >> 8)); outBuf.WriteByte((byte)v); }
		void I32(int v) => outBuf.Write(BitConverter.GetBytes(v));
		void BVarChar(string s) { if (s.Length > 255) s = s.Substring(0, 255); outBuf.WriteByte((byte)s.Length); outBuf.Write(Encoding.Unicode.GetBytes(s)); }

		/// <summary>Sends the buffered tokens as packets of the negotiated size; the last one carries EOM when final.</summary>
		void Flush(bool final)
		{
			if (!final && outBuf.Length == 0) return;
			var data = outBuf.ToArray();
			outBuf.SetLength(0);
			int body = packetSize - 8, off = 0;
			do
			{
				int n = Math.Min(body, data.Length - off);
				bool last = off + n >= data.Length;
				var h = new byte[] { 0x04, (byte)(last && final ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), (byte)(spid >> 8), (byte)spid, ++packetId, 0 };
				net.Write(h); net.Write(data, off, n);
				off += n;
			} while (off < data.Length);
			net.Flush();
			if (final) packetId = 0;
		}
	}
}
