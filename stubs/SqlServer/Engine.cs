// Part of a stand-in for SQL Server (with the backup component) used to run the SQLSrvGUI client here.
// T-SQL batches: parsed with ScriptDom, run statement by statement; expressions and SELECTs are
// translated to SQLite SQL and run on the catalog (variables become SQLite parameters).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStub
{
	static class Engine
	{
		internal sealed class Var { public ColType Type; public object Value; }
		internal sealed class Ctx
		{
			public Session S;
			public Server Srv => S.Server;
			public Dictionary<string, Var> Vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
		}

		public static void RunBatch(Session s, string sql) => Run(new Ctx { S = s }, Parse(sql));

		static TSqlScript Parse(string sql)
		{
			var f = new TSql160Parser(true).Parse(new StringReader(sql), out IList<ParseError> errs);
			if (errs.Count > 0) throw new SqlError(102, "Syntax error: " + errs[0].Message, 15);
			return (TSqlScript)f;
		}

		static void Run(Ctx c, TSqlScript script)
		{
			// ScriptDom splits the text at GO lines, and all batches share the one variable set in
			// the Ctx; SQL Server never receives GO, and there a variable lives only within its
			// batch.
			foreach (var b in script.Batches)
				foreach (var st in b.Statements) Exec(c, st);
		}

		static void Exec(Ctx c, TSqlStatement st)
		{
			// Only these statement kinds run; any other, such as INSERT, WHILE or PRINT, raises
			// error 40515, where SQL Server would run it.
			switch (st)
			{
				case DeclareVariableStatement d:
					foreach (var e in d.Declarations)
					{
						// Only int, uniqueidentifier and nvarchar can be declared, and an nvarchar
						// length is not enforced: SQL Server cuts 'abcdef' to 'abc' in an
						// nvarchar(3) variable, this stub keeps all six characters.
						var v = new Var { Type = TypeOf(e.DataType) };
						c.Vars[VarName(e.VariableName.Value)] = v;
						if (e.Value != null) v.Value = Value.Convert(Eval(c, e.Value), v.Type);
					}
					break;
				case SetVariableStatement sv:
				{
					var v = GetVar(c, sv.Variable.Name);
					// SET @x += 1 and the other compound forms, which SQL Server accepts, raise
					// error 40515 here.
					if (sv.AssignmentKind != AssignmentKind.Equals) throw Unsupported("compound assignment");
					v.Value = Value.Convert(Eval(c, sv.Expression), v.Type);
					break;
				}
				case IfStatement i:
					if (Test(c, i.Predicate)) Exec(c, i.ThenStatement);
					else if (i.ElseStatement != null) Exec(c, i.ElseStatement);
					break;
				case BeginEndBlockStatement b:
					foreach (var x in b.StatementList.Statements) Exec(c, x);
					break;
				case ExecuteStatement e: ExecProc(c, e.ExecuteSpecification); break;
				case SelectStatement s: Select(c, s); break;
				case ReconfigureStatement: Builtins.Reconfigure(c.Srv); break;
				default: throw Unsupported(st.GetType().Name.Replace("Statement", "").ToUpperInvariant());
			}
		}

		internal static SqlError Unsupported(string what) => new SqlError(40515, $"The stand-in does not run {what}.", 15);
		internal static SqlError Undeclared(string name) => new SqlError(137, $"Variable {name} is not declared.", 15, 2);

		static string VarName(string n) => n.StartsWith("@") ? n : "@" + n;

		internal static Var GetVar(Ctx c, string name) =>
			c.Vars.TryGetValue(VarName(name), out var v) ? v : throw Undeclared(VarName(name));

		/// <summary>The variable types the client declares: int, uniqueidentifier and nvarchar.</summary>
		internal static ColType TypeOf(DataTypeReference dt) => (dt as SqlDataTypeReference)?.SqlDataTypeOption switch
		{
			SqlDataTypeOption.Int => ColType.Int,
			SqlDataTypeOption.UniqueIdentifier => ColType.UniqueIdentifier,
			SqlDataTypeOption.NVarChar => ColType.NVarChar,
			_ => throw Unsupported("variables of this type")
		};

		/// <summary>A scalar expression's value: literals and variables directly, anything else through SQLite.</summary>
		internal static object Eval(Ctx c, ScalarExpression e)
		{
			switch (e)
			{
				case StringLiteral s: return s.Value;
				case IntegerLiteral i: return int.Parse(i.Value, CultureInfo.InvariantCulture);
				case VariableReference v: return GetVar(c, v.Name).Value;
			}
			var tr = new Translator(c);
			string sql = "SELECT " + tr.Expr(e);
			var rows = tr.Run(sql);
			object raw = rows.Count > 0 ? rows[0][0] : null;
			return Value.Convert(raw, tr.Infer(e) ?? Value.FromValues(new[] { raw }));
		}

		static bool Test(Ctx c, BooleanExpression b)
		{
			var tr = new Translator(c);
			var rows = tr.Run("SELECT CASE WHEN " + tr.Bool(b) + " THEN 1 ELSE 0 END");
			return rows[0][0] is long l && l == 1;
		}

		static void Select(Ctx c, SelectStatement s)
		{
			if (s.Into != null || s.WithCtesAndXmlNamespaces != null) throw Unsupported("SELECT INTO/WITH");
			var tr = new Translator(c);
			string sql = tr.Query(s.QueryExpression, out var cols);
			var rows = tr.Run(sql);
			var rs = new ResultSet();
			for (int i = 0; i < cols.Count; i++)
			{
				var t = cols[i].Type ?? Value.FromValues(rows.Select(r => r[i]));
				if (t == ColType.Int && rows.Any(r => r[i] is long l && (l > int.MaxValue || l < int.MinValue))) t = ColType.BigInt;
				rs.Columns.Add((cols[i].Name, t));
			}
			foreach (var r in rows) rs.Add(r.Select((v, i) => Value.Convert(v, rs.Columns[i].Type)).ToArray());
			c.S.Send(rs);
		}

		static void ExecProc(Ctx c, ExecuteSpecification spec)
		{
			if (spec.ExecutableEntity is not ExecutableProcedureReference { ProcedureReference.ProcedureReference.Name: SchemaObjectName so } pr)
				throw Unsupported("this EXEC");
			string name = so.DatabaseIdentifier != null && so.SchemaIdentifier == null ? so.DatabaseIdentifier.Value + ".." + so.BaseIdentifier.Value
				: string.Join(".", so.Identifiers.Select(i => i.Value));
			var a = new ProcArgs();
			var targets = new List<(int, Var)>();
			foreach (var p in pr.Parameters)
			{
				a.Add(p.Variable?.Name, Eval(c, p.ParameterValue));
				if (p.IsOutput && p.ParameterValue is VariableReference vr) targets.Add((a.Count - 1, GetVar(c, vr.Name)));
			}
			int rc = Call(c.S, name, a);
			foreach (var (i, v) in targets) v.Value = Value.Convert(a[i], v.Type);
			if (spec.Variable != null)
			{
				var rv = GetVar(c, spec.Variable.Name);
				rv.Value = Value.Convert(rc, rv.Type);
			}
		}

		/// <summary>Calls a registered procedure by its (possibly qualified) name, holding the state lock.</summary>
		public static int Call(Session s, string name, ProcArgs a)
		{
			var parts = SplitName(name);
			if (parts.Length >= 3 && parts[^3] != "" && s.Server.Scalar("select name from databases where name = @p0", parts[^3]) == null)
				throw NoDatabase(parts[^3]);
			// Only the last part of the name picks the procedure, so any schema finds the same
			// one, unlike SQL Server, which looks the name up in the given schema.
			var p = Procedures.Find(parts[^1]) ?? throw new SqlError(2812, $"No procedure '{name}'.", 16, 62);
			bool was = s.InProc;
			s.InProc = true;
			try { lock (s.Server.Lock) return p(s, a); }
			finally { s.InProc = was; }
		}

		internal static SqlError NoDatabase(string db) => new SqlError(911, $"No database '{db}'.");

		/// <summary>sp_executesql: the statement runs with the declared parameters as its variables.</summary>
		internal static int ExecuteSql(Session s, ProcArgs a)
		{
			string stmt = Value.Text(a.Get("stmt", 0)), decl = Value.Text(a.Get("params", 1));
			if (string.IsNullOrWhiteSpace(stmt)) return 0;
			var c = new Ctx { S = s };
			if (!string.IsNullOrWhiteSpace(decl))
			{
				var d = Parse("DECLARE " + decl);
				if (d.Batches.Count != 1 || d.Batches[0].Statements.Count != 1 || d.Batches[0].Statements[0] is not DeclareVariableStatement dv)
					throw new SqlError(8178, "Bad parameter list for sp_executesql.");
				foreach (var e in dv.Declarations)
				{
					var t = TypeOf(e.DataType);
					// A declared parameter with no matching argument gets null here; SQL Server
					// raises error 8178 for it.
					c.Vars[VarName(e.VariableName.Value)] = new Var { Type = t, Value = Value.Convert(a[e.VariableName.Value], t) };
				}
			}
			Run(c, Parse(stmt));
			return 0;
		}

		/// <summary>"[master]..vtdir" → { "master", "", "vtdir" }.</summary>
		public static string[] SplitName(string name)
		{
			var parts = new List<string>();
			var sb = new StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				char ch = name[i];
				if (ch == '[' || ch == '"')
				{
					char close = ch == '[' ? ']' : '"';
					for (i++; i < name.Length; i++)
					{
						if (name[i] == close) { if (i + 1 < name.Length && name[i + 1] == close) i++; else break; }
						sb.Append(name[i]);
					}
				}
				else if (ch == '.') { parts.Add(sb.ToString().Trim()); sb.Clear(); }
				else sb.Append(ch);
			}
			parts.Add(sb.ToString().Trim());
			return parts.ToArray();
		}

		/// <summary>The SQLite source for a T-SQL table name in a database, with its columns; null when there is none.</summary>
		public static string MapTable(Server s, string db, string name, out List<(string Name, string Decl)> cols)
		{
			cols = null;
			object dbid = s.Scalar("select dbid from databases where name = @p0", db) ?? throw NoDatabase(db);
			foreach (var (n, view, columns) in Catalog.PerDb)
				if (n.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					cols = TableColumns(s, view).Where(x => x.Name != "dbid").ToList();
					return $"(select {columns} from {view} where dbid = {dbid})";
				}
			if (!db.Equals("master", StringComparison.OrdinalIgnoreCase) && !db.Equals("msdb", StringComparison.OrdinalIgnoreCase)) return null;
			var real = s.Scalar("select name from sqlite_master where type in ('table', 'view') and name = @p0 collate nocase and name not like '%\\_all' escape '\\'", name) as string;
			if (real == null) return null;
			cols = TableColumns(s, real);
			return Translator.Quote(real);
		}

		static List<(string Name, string Decl)> TableColumns(Server s, string table) =>
			s.Query($"select name, type from pragma_table_info({Translator.Lit(table)})").Select(r => ((string)r[0], (string)r[1])).ToList();

		internal static SqlError FromSqlite(SqliteException e)
		{
			string m = e.Message;
			var x = Regex.Match(m, @"no such column: ([^\s']+)");
			string col = x.Groups[1].Value.Replace("\"", "");
			if (x.Success) return new SqlError(207, $"No column '{col.Substring(col.LastIndexOf('.') + 1)}'.");
			x = Regex.Match(m, @"no such function: (\w+)");
			if (x.Success) return new SqlError(195, $"No function '{x.Groups[1].Value}'.", 15);
			return new SqlError(50000, m.Replace("SQLite Error 1: ", ""));
		}
	}
}
