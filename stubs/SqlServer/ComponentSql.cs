// Part of a stand-in for the server-side backup component that the SQLSrvGUI client calls; it
// exists only to run the client here. This file: the BACKUP / RESTORE statement of vtbackup -S.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStub
{
	public static partial class Component
	{
		enum TK { Word, Str, Id, Sym, End }

		sealed class Stmt
		{
			public bool Backup;
			public string Kind;                                  // DATABASE LOG FILELISTONLY HEADERONLY
			public bool Exclude;
			public List<string> Dbs = new List<string>();
			public List<(bool Group, string Name)> Files = new List<(bool, string)>();
			public Dictionary<string, string> Opts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			public List<(string Logical, string Physical)> Moves = new List<(string, string)>();
			public string Text;
			public bool Has(string o) => Opts.ContainsKey(o);
		}

		static List<(TK K, string V)> Lex(string s)
		{
			var t = new List<(TK, string)>();
			int i = 0;
			while (i < s.Length)
			{
				char c = s[i];
				if (char.IsWhiteSpace(c)) { i++; continue; }
				if (c == '\'')
				{
					var sb = new StringBuilder();
					for (i++; ; i++)
					{
						if (i >= s.Length) throw Err(105, "A quoted string is not closed: '" + sb + "'.");
						if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') { sb.Append('\''); i++; } else { i++; break; } }
						else sb.Append(s[i]);
					}
					t.Add((TK.Str, sb.ToString()));
				}
				else if (c == '[')
				{
					var sb = new StringBuilder();
					for (i++; ; i++)
					{
						if (i >= s.Length) throw Err(105, "A bracketed name is not closed: '" + sb + "'.");
						if (s[i] == ']') { if (i + 1 < s.Length && s[i + 1] == ']') { sb.Append(']'); i++; } else { i++; break; } }
						else sb.Append(s[i]);
					}
					t.Add((TK.Id, sb.ToString()));
				}
				else if (char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#')
				{
					int j = i;
					while (j < s.Length && (char.IsLetterOrDigit(s[j]) || "_@#$".IndexOf(s[j]) >= 0)) j++;
					t.Add((TK.Word, s.Substring(i, j - i)));
					i = j;
				}
				else { t.Add((TK.Sym, c.ToString())); i++; }
			}
			t.Add((TK.End, ""));
			return t;
		}

		sealed class Parser
		{
			readonly List<(TK K, string V)> t;
			int i;
			public Parser(string s) { t = Lex(s); }
			public (TK K, string V) Cur => t[i];
			public bool Is(string w) => t[i].K == TK.Word && t[i].V.Equals(w, StringComparison.OrdinalIgnoreCase);
			public bool Accept(string w) { if (!Is(w)) return false; i++; return true; }
			public bool AcceptSym(string c) { if (t[i].K != TK.Sym || t[i].V != c) return false; i++; return true; }
			public SqlError Syntax() => Err(102, "Syntax error at '" + (t[i].K == TK.End ? "the end" : t[i].V) + "'.");
			public void Expect(string w) { if (!Accept(w)) throw Syntax(); }
			public void ExpectSym(string c) { if (!AcceptSym(c)) throw Syntax(); }
			public string Take(TK k) { if (t[i].K != k) throw Syntax(); return t[i++].V; }
			public string Name() => t[i].K == TK.Id || t[i].K == TK.Word ? t[i++].V : throw Syntax();
			public string Value() => t[i].K == TK.Str || t[i].K == TK.Word || t[i].K == TK.Id ? t[i++].V : throw Syntax();
			public void End() { AcceptSym(";"); if (t[i].K != TK.End) throw Syntax(); }
		}

		static readonly string[] BackupOptions = { "BUFFERCOUNT", "MAXTRANSFERSIZE", "DIFFERENTIAL", "NO_TRUNCATE", "NORECOVERY" };
		static readonly string[] RestoreOptions = { "REPLACE", "RECOVERY", "NORECOVERY", "STANDBY", "STOPAT" };

		// BACKUP DATABASE|LOG [ a, b ] | EXCLUDE [ ... ] [FILEGROUP = '..', FILE = '..'] TO VIRTUAL_DEVICE = '..' [WITH ...]
		// RESTORE DATABASE|LOG [db] [FILEGROUP/FILE = '..'] FROM VIRTUAL_DEVICE = '..' [WITH ...]
		// RESTORE FILELISTONLY|HEADERONLY FROM VIRTUAL_DEVICE = '..'
		static Stmt ParseStatement(string text)
		{
			var p = new Parser(text);
			var st = new Stmt { Text = text.Trim() };
			if (p.Accept("BACKUP")) st.Backup = true;
			else if (!p.Accept("RESTORE")) throw p.Syntax();
			string kind = p.Name().ToUpperInvariant();
			// Only DATABASE and LOG pass, plus FILELISTONLY and HEADERONLY after RESTORE; SQL
			// Server's RESTORE also takes LABELONLY and VERIFYONLY, which give error 102 here.
			if (kind != "DATABASE" && kind != "LOG" && (st.Backup || kind != "FILELISTONLY" && kind != "HEADERONLY")) throw Err(102, "Syntax error at '" + kind + "'.");
			st.Kind = kind;
			if (kind == "DATABASE" || kind == "LOG")
			{
				if (st.Backup && p.Accept("EXCLUDE")) st.Exclude = true;
				if (st.Backup && p.Cur.K == TK.Id)
					// The client lists the names inside one pair of brackets: "[ a, b ]".
					st.Dbs.AddRange(p.Take(TK.Id).Split(',').Select(x => x.Trim()).Where(x => x != ""));
				else
					do st.Dbs.Add(p.Name()); while (st.Backup && p.AcceptSym(","));
				if (st.Dbs.Count == 0 && !st.Exclude) throw p.Syntax();
				while (p.Is("FILEGROUP") || p.Is("FILE"))
				{
					bool group = p.Accept("FILEGROUP");
					if (!group) p.Expect("FILE");
					p.ExpectSym("=");
					st.Files.Add((group, p.Take(TK.Str)));
					p.AcceptSym(",");
				}
			}
			p.Expect(st.Backup ? "TO" : "FROM");
			p.Expect("VIRTUAL_DEVICE");
			p.ExpectSym("=");
			// The device name is read but the statement does not keep it, while SQL Server uses
			// the name to find the virtual device the data goes through.
			p.Value();
			if (p.Accept("WITH"))
			{
				do
				{
					string o = p.Name().ToUpperInvariant();
					if (!st.Backup && o == "MOVE")
					{
						string l = p.Take(TK.Str);
						p.Expect("TO");
						st.Moves.Add((l, p.Take(TK.Str)));
						continue;
					}
					// Each kind accepts only its five listed options, plus MOVE for RESTORE; SQL
					// Server takes many more, such as STATS or CHECKSUM, which raise error 155
					// here.
					if (!(st.Backup ? BackupOptions : RestoreOptions).Contains(o))
						throw Err(155, (st.Backup ? "BACKUP" : "RESTORE") + " here takes no option '" + o + "'.");
					st.Opts[o] = p.AcceptSym("=") ? p.Value() : "";
				} while (p.AcceptSym(","));
			}
			p.End();
			return st;
		}
	}
}
