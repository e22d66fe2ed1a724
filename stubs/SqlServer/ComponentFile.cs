// Part of a stand-in for the server-side backup component that the SQLSrvGUI client calls; it
// exists only to run the client here. This file: the backup file format.
//
// A backup file is "VTBAK1\r\n", an int32 header length and the header (BinaryWriter fields:
// server, database, type, dates, the four LSNs, compression, encryption salt/verifier/IV, the file
// list), then the body and a SHA-256 of the body. The body holds each present file (logical name,
// length, bytes) and an end mark, deflated when compressed, then AES-256-CBC encrypted with a key
// derived from the password (PBKDF2) when encrypted. The header is readable without the password.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace SqlServerStub
{
	public static partial class Component
	{
		static readonly byte[] Magic = Encoding.ASCII.GetBytes("VTBAK1\r\n");
		const int EndMark = 0x444E4556; // "VEND"
		const int FinishOffset = 8 + 4 + 4 + 8;  // magic, header length, version, start

		sealed class BakFile
		{
			public string Logical, Physical, Type, Group;
			public int GroupId;
			public long Pages;
			public bool Present;
		}

		sealed class BakHeader
		{
			public string Server, Database, Type, Recovery;
			public DateTime Start, Finish;
			public long First, Last, Checkpoint, DbBackup;
			public int Compress;
			public bool Encrypted;
			public byte[] Salt, Verifier, IV;
			public List<BakFile> Files = new List<BakFile>();
			public long BodyStart, BodyEnd, FileLength;
			public string Path;        // Windows path the header was read from
		}

		static byte[] DeriveKey(string password, byte[] salt) =>
			Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, 20000, HashAlgorithmName.SHA256, 64);

		static void WriteHeader(BinaryWriter w, BakHeader h)
		{
			w.Write(1);
			w.Write(h.Start.Ticks); w.Write(h.Finish.Ticks);  // Finish at FinishOffset
			foreach (string s in new[] { h.Server, h.Database, h.Type, h.Recovery }) w.Write(s ?? "");
			w.Write(h.First); w.Write(h.Last); w.Write(h.Checkpoint); w.Write(h.DbBackup);
			w.Write(h.Compress);
			w.Write(h.Encrypted);
			if (h.Encrypted) { w.Write(h.Salt); w.Write(h.Verifier); w.Write(h.IV); }
			w.Write(h.Files.Count);
			foreach (BakFile f in h.Files)
			{
				w.Write(f.Logical); w.Write(f.Physical); w.Write(f.Type); w.Write(f.Group ?? "");
				w.Write(f.GroupId); w.Write(f.Pages); w.Write(f.Present);
			}
		}

		// Writes the whole file; hostOf gives the host path of a present database file.
		static void WriteBackupFile(string hostPath, BakHeader h, string password, Func<BakFile, string> hostOf)
		{
			byte[] key = null;
			if (password != null)
			{
				h.Encrypted = true;
				h.Salt = RandomNumberGenerator.GetBytes(16);
				h.IV = RandomNumberGenerator.GetBytes(16);
				byte[] k = DeriveKey(password, h.Salt);
				key = k[..32];
				h.Verifier = k[32..];
			}
			var hm = new MemoryStream();
			using (var hw = new BinaryWriter(hm, Encoding.UTF8, true)) WriteHeader(hw, h);
			using (var fs = new FileStream(hostPath, FileMode.Create, FileAccess.ReadWrite))
			{
				fs.Write(Magic);
				fs.Write(BitConverter.GetBytes((int)hm.Length));
				hm.Position = 0;
				hm.CopyTo(fs);
				long bodyStart = fs.Position;
				Aes aes = null;
				CryptoStream cs = null;
				DeflateStream ds = null;
				Stream s = fs;
				if (key != null)
				{
					aes = Aes.Create();
					s = cs = new CryptoStream(fs, aes.CreateEncryptor(key, h.IV), CryptoStreamMode.Write, true);
				}
				if (h.Compress > 0)
					s = ds = new DeflateStream(s, h.Compress <= 3 ? CompressionLevel.Fastest : h.Compress <= 8 ? CompressionLevel.Optimal : CompressionLevel.SmallestSize, true);
				using (var w = new BinaryWriter(s, Encoding.UTF8, true))
				{
					foreach (BakFile f in h.Files)
					{
						if (!f.Present) continue;
						using (var src = new FileStream(hostOf(f), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
						{
							w.Write(f.Logical);
							w.Write(src.Length);
							w.Flush();
							src.CopyTo(s);
						}
					}
					w.Write("");
					w.Write(EndMark);
				}
				ds?.Dispose();
				cs?.Dispose();
				aes?.Dispose();
				// The finish time is known only now: it is patched into the header.
				h.Finish = DateTime.Now;
				fs.Seek(FinishOffset, SeekOrigin.Begin);
				fs.Write(BitConverter.GetBytes(h.Finish.Ticks));
				fs.Flush();
				byte[] hash = HashRange(fs, bodyStart, fs.Length);
				fs.Seek(0, SeekOrigin.End);
				fs.Write(hash);
			}
		}

		static byte[] HashRange(FileStream fs, long from, long to)
		{
			using (var sha = IncrementalHash.CreateHash(HashAlgorithmName.SHA256))
			{
				fs.Seek(from, SeekOrigin.Begin);
				byte[] buf = new byte[81920];
				long left = to - from;
				while (left > 0)
				{
					int n = fs.Read(buf, 0, (int)Math.Min(buf.Length, left));
					if (n <= 0) throw new EndOfStreamException();
					sha.AppendData(buf, 0, n);
					left -= n;
				}
				return sha.GetHashAndReset();
			}
		}

		// Reads the header; an error when the file is missing or is no backup file.
		static BakHeader ReadHeader(string winPath)
		{
			string host = srv.MapPath(winPath);
			if (!File.Exists(host))
				throw Err(3201, "No backup file '" + winPath + "'.");
			try
			{
				using (var fs = new FileStream(host, FileMode.Open, FileAccess.Read, FileShare.Read))
				using (var r = new BinaryReader(fs, Encoding.UTF8))
				{
					byte[] m = r.ReadBytes(Magic.Length);
					if (m.Length != Magic.Length || !m.AsSpan().SequenceEqual(Magic)) throw new InvalidDataException();
					int len = r.ReadInt32();
					long end = fs.Position + len;
					var h = new BakHeader { Path = winPath };
					if (r.ReadInt32() != 1) throw new InvalidDataException();
					h.Start = new DateTime(r.ReadInt64()); h.Finish = new DateTime(r.ReadInt64());
					h.Server = r.ReadString(); h.Database = r.ReadString();
					h.Type = r.ReadString(); h.Recovery = r.ReadString();
					h.First = r.ReadInt64(); h.Last = r.ReadInt64(); h.Checkpoint = r.ReadInt64(); h.DbBackup = r.ReadInt64();
					h.Compress = r.ReadInt32();
					h.Encrypted = r.ReadBoolean();
					if (h.Encrypted) { h.Salt = r.ReadBytes(16); h.Verifier = r.ReadBytes(32); h.IV = r.ReadBytes(16); }
					int n = r.ReadInt32();
					for (int i = 0; i < n; i++)
					{
						var f = new BakFile { Logical = r.ReadString(), Physical = r.ReadString(), Type = r.ReadString(), Group = r.ReadString() };
						if (f.Group == "") f.Group = null;
						f.GroupId = r.ReadInt32(); f.Pages = r.ReadInt64(); f.Present = r.ReadBoolean();
						h.Files.Add(f);
					}
					if (fs.Position != end || fs.Length < end + 32) throw new InvalidDataException();
					h.BodyStart = end;
					h.FileLength = fs.Length;
					h.BodyEnd = fs.Length - 32;
					return h;
				}
			}
			catch (Exception e) when (e is InvalidDataException || e is EndOfStreamException || e is IOException && !(e is FileNotFoundException))
			{
				throw Err(3241, "'" + winPath + "' is not a backup file of this component.");
			}
		}

		// The key of an encrypted file; an error when the password is missing or wrong. Null
		// for a file that is not encrypted.
		static byte[] CheckPassword(BakHeader h, string password, bool required)
		{
			if (!h.Encrypted) return null;
			if (password == null)
			{
				if (!required) return null;
				throw Err(3279, "Backup file '" + h.Path + "' is encrypted: give its password.");
			}
			byte[] k = DeriveKey(password, h.Salt);
			if (!CryptographicOperations.FixedTimeEquals(k.AsSpan(32), h.Verifier))
				throw Err(3279, "Wrong password for backup file '" + h.Path + "'.");
			return k[..32];
		}

		// Checks the body's hash, then reads it: each present file is handed to the sink
		// (logical name, stream of its bytes); a null sink only reads through (verify).
		static void ReadBody(BakHeader h, byte[] key, Action<string, Stream> sink)
		{
			string host = srv.MapPath(h.Path);
			try
			{
				using (var fs = new FileStream(host, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					if (fs.Length != h.FileLength) throw new InvalidDataException();
					byte[] hash = HashRange(fs, h.BodyStart, h.BodyEnd);
					byte[] stored = new byte[32];
					fs.Seek(h.BodyEnd, SeekOrigin.Begin);
					fs.ReadExactly(stored);
					if (!hash.AsSpan().SequenceEqual(stored)) throw new InvalidDataException();
					fs.Seek(h.BodyStart, SeekOrigin.Begin);
					Stream s = new SubStream(fs, h.BodyEnd - h.BodyStart);
					Aes aes = null;
					if (h.Encrypted)
					{
						aes = Aes.Create();
						s = new CryptoStream(s, aes.CreateDecryptor(key, h.IV), CryptoStreamMode.Read);
					}
					if (h.Compress > 0) s = new DeflateStream(s, CompressionMode.Decompress);
					using (var r = new BinaryReader(s, Encoding.UTF8))
					{
						byte[] buf = new byte[81920];
						for (string name = r.ReadString(); name != ""; name = r.ReadString())
						{
							long len = r.ReadInt64();
							var part = new SubStream(s, len);
							if (sink != null) sink(name, part);
							while (part.Read(buf, 0, buf.Length) > 0) { }
						}
						if (r.ReadInt32() != EndMark) throw new InvalidDataException();
					}
					aes?.Dispose();
				}
			}
			catch (Exception e) when (e is InvalidDataException || e is EndOfStreamException || e is CryptographicException)
			{
				throw Err(3183, "Backup file '" + h.Path + "' is damaged.");
			}
		}

		// A read-only window of a stream's next `length` bytes.
		sealed class SubStream : Stream
		{
			readonly Stream inner;
			long left;
			public SubStream(Stream inner, long length) { this.inner = inner; left = length; }
			public override int Read(byte[] buffer, int offset, int count)
			{
				if (left <= 0) return 0;
				int n = inner.Read(buffer, offset, (int)Math.Min(count, left));
				if (n <= 0) throw new EndOfStreamException();
				left -= n;
				return n;
			}
			public override bool CanRead => true;
			public override bool CanSeek => false;
			public override bool CanWrite => false;
			public override long Length => throw new NotSupportedException();
			public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
			public override void SetLength(long value) => throw new NotSupportedException();
			public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
		}
	}
}
