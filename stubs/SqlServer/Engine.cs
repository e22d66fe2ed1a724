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
			public bool Returned;
		}

		public static void RunBatch(Session s, string sql) => Run(new Ctx { S = s }, Parse(sql));

		static TSqlScript Parse(string sql)
		{
			var f = new TSql160Parser(true).Parse(new StringReader(sql), out IList<ParseError> errs);
			if (errs.Count > 0) throw new SqlError(102, errs[0].Message, 15);
			return (TSqlScript)f;
		}

		static void Run(Ctx c, TSqlScript script)
		{
			foreach (var b in script.Batches)
				foreach (var st in b.Statements)
				{
					if (c.Returned) return;
					Exec(c, st);
				}
		}

		static void Exec(Ctx c, TSqlStatement st)
		{
			switch (st)
			{
				case DeclareVariableStatement d:
					foreach (var e in d.Declarations)
					{
						var v = new Var { Type = TypeOf(e.DataType) };
						c.Vars[VarName(e.VariableName.Value)] = v;
						if (e.Value != null) v.Value = Value.Convert(Eval(c, e.Value), v.Type);
					}
					break;
				case SetVariableStatement sv:
				{
					var v = GetVar(c, sv.Variable.Name);
					if (sv.AssignmentKind != AssignmentKind.Equals) throw Unsupported("compound assignment");
					v.Value = Value.Convert(Eval(c, sv.Expression), v.Type);
					break;
				}
				case IfStatement i:
					if (Test(c, i.Predicate)) Exec(c, i.ThenStatement);
					else if (i.ElseStatement != null) Exec(c, i.ElseStatement);
					break;
				case BeginEndBlockStatement b:
					foreach (var x in b.StatementList.Statements) { if (c.Returned) break; Exec(c, x); }
					break;
				case ExecuteStatement e: ExecProc(c, e.ExecuteSpecification); break;
				case SelectStatement s: Select(c, s); break;
				case ReconfigureStatement: Builtins.Reconfigure(c.Srv); break;
				case PrintStatement p: c.S.Info(Value.Text(Eval(c, p.Expression)) ?? ""); break;
				case RaiseErrorStatement r: RaiseError(c, r); break;
				case ReturnStatement: c.Returned = true; break;
				case PredicateSetStatement: case SetOnOffStatement: case SetRowCountStatement: case SetTransactionIsolationLevelStatement: break;
				default: throw Unsupported(st.GetType().Name.Replace("Statement", "").ToUpperInvariant());
			}
		}

		static SqlError Unsupported(string what) => new SqlError(40515, $"'{what}' is not supported in this version of SQL Server.", 15);

		static string VarName(string n) => n.StartsWith("@") ? n : "@" + n;

		internal static Var GetVar(Ctx c, string name) =>
			c.Vars.TryGetValue(VarName(name), out var v) ? v : throw new SqlError(137, $"Must declare the scalar variable \"{VarName(name)}\".", 15, 2);

		internal static ColType TypeOf(DataTypeReference dt)
		{
			if (dt is SqlDataTypeReference s)
				switch (s.SqlDataTypeOption)
				{
					case SqlDataTypeOption.Int: case SqlDataTypeOption.SmallInt: case SqlDataTypeOption.TinyInt: return ColType.Int;
					case SqlDataTypeOption.BigInt: return ColType.BigInt;
					case SqlDataTypeOption.Bit: return ColType.Bit;
					case SqlDataTypeOption.DateTime: case SqlDataTypeOption.SmallDateTime: case SqlDataTypeOption.Date: case SqlDataTypeOption.DateTime2: return ColType.DateTime;
					case SqlDataTypeOption.UniqueIdentifier: return ColType.UniqueIdentifier;
					case SqlDataTypeOption.Decimal: case SqlDataTypeOption.Numeric: case SqlDataTypeOption.Money: case SqlDataTypeOption.SmallMoney:
					case SqlDataTypeOption.Float: case SqlDataTypeOption.Real: return ColType.Decimal;
				}
			return ColType.NVarChar;
		}

		/// <summary>A scalar expression's value: literals and variables directly, anything else through SQLite.</summary>
		internal static object Eval(Ctx c, ScalarExpression e)
		{
			switch (e)
			{
				case NullLiteral: return null;
				case StringLiteral s: return s.Value;
				case IntegerLiteral i: return IntLit(i.Value);
				case NumericLiteral n: return decimal.Parse(n.Value, CultureInfo.InvariantCulture);
				case VariableReference v: return GetVar(c, v.Name).Value;
				case UnaryExpression { UnaryExpressionType: UnaryExpressionType.Negative, Expression: IntegerLiteral il }: return IntLit("-" + il.Value);
			}
			var tr = new Translator(c);
			string sql = "SELECT " + tr.Expr(e);
			var (_, rows) = tr.Run(sql);
			object raw = rows.Count > 0 ? rows[0][0] : null;
			return Value.Convert(raw, tr.Infer(e) ?? Value.FromValues(new[] { raw }));
		}

		static object IntLit(string s) =>
			int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int i) ? i
			: long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long l) ? l : (object)decimal.Parse(s, CultureInfo.InvariantCulture);

		static bool Test(Ctx c, BooleanExpression b)
		{
			var tr = new Translator(c);
			var (_, rows) = tr.Run("SELECT CASE WHEN " + tr.Bool(b) + " THEN 1 ELSE 0 END");
			return rows[0][0] is long l && l == 1;
		}

		static void Select(Ctx c, SelectStatement s)
		{
			if (s.Into != null || s.WithCtesAndXmlNamespaces != null) throw Unsupported("SELECT INTO/WITH");
			var tr = new Translator(c);
			string sql = tr.Query(s.QueryExpression, out var cols);
			var (names, rows) = tr.Run(sql);
			if (cols.Count != names.Length) cols = names.Select(n => new Translator.Col { Name = n }).ToList();
			if (cols.Any(x => x.Target != null))
			{
				if (rows.Count == 0) return;
				for (int i = 0; i < cols.Count; i++)
				{
					var v = GetVar(c, cols[i].Target);
					v.Value = Value.Convert(rows[^1][i], v.Type);
				}
				return;
			}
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
			if (spec.ExecutableEntity is not ExecutableProcedureReference pr) throw Unsupported("EXEC of a string");
			var pref = pr.ProcedureReference;
			string name = pref.ProcedureVariable != null ? Value.Text(GetVar(c, pref.ProcedureVariable.Name).Value)
				: string.Join(".", pref.ProcedureReference.Name.Identifiers.Select(i => i.Value));
			if (pref.ProcedureReference?.Name is SchemaObjectName so && so.DatabaseIdentifier != null && so.SchemaIdentifier == null)
				name = so.DatabaseIdentifier.Value + ".." + so.BaseIdentifier.Value;
			var a = new ProcArgs();
			var targets = new List<(int, Var)>();
			foreach (var p in pr.Parameters)
			{
				object v = p.ParameterValue switch
				{
					ColumnReferenceExpression cr when cr.MultiPartIdentifier?.Identifiers.Count == 1 => cr.MultiPartIdentifier.Identifiers[0].Value,
					DefaultLiteral => null,
					_ => Eval(c, p.ParameterValue)
				};
				a.Add(p.Variable?.Name, v, p.IsOutput);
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
				throw new SqlError(911, $"Database '{parts[^3]}' does not exist. Make sure that the name is entered correctly.");
			var p = Procedures.Find(parts[^1]) ?? throw new SqlError(2812, $"Could not find stored procedure '{name}'.", 16, 62);
			bool was = s.InProc;
			s.InProc = true;
			try { lock (s.Server.Lock) return p(s, a); }
			finally { s.InProc = was; }
		}

		/// <summary>sp_executesql: the statement runs with the declared parameters as its variables.</summary>
		internal static int ExecuteSql(Session s, ProcArgs a)
		{
			string stmt = Value.Text(a.Get("stmt", 0)), decl = Value.Text(a.Get("params", 1));
			if (string.IsNullOrWhiteSpace(stmt)) return 0;
			var c = new Ctx { S = s };
			if (!string.IsNullOrWhiteSpace(decl))
			{
				var d = Parse("DECLARE " + Regex.Replace(decl, @"(?<![@\w#$])(output|out|readonly)\b", "", RegexOptions.IgnoreCase));
				if (d.Batches.Count != 1 || d.Batches[0].Statements.Count != 1 || d.Batches[0].Statements[0] is not DeclareVariableStatement dv)
					throw new SqlError(8178, "The parameterized query has an invalid parameter list.");
				foreach (var e in dv.Declarations)
				{
					var t = TypeOf(e.DataType);
					c.Vars[VarName(e.VariableName.Value)] = new Var { Type = t, Value = Value.Convert(a[e.VariableName.Value], t) };
				}
			}
			Run(c, Parse(stmt));
			for (int i = 0; i < a.Count; i++)
				if (a.IsOutput(i) && a.NameAt(i) != null && c.Vars.TryGetValue(VarName(a.NameAt(i)), out var v)) a[i] = v.Value;
			return 0;
		}

		static void RaiseError(Ctx c, RaiseErrorStatement r)
		{
			object first = Eval(c, r.FirstParameter);
			int sev = (int)Value.Convert(Eval(c, r.SecondParameter), ColType.Int), state = (int)Value.Convert(Eval(c, r.ThirdParameter), ColType.Int);
			var args = new Queue<object>(r.OptionalParameters.Select(p => Eval(c, p)));
			string msg = first is string s ? Regex.Replace(s, @"%[-+ 0#]*\d*(?:\.\d+)?(?:l|h|I64)?[sdiuxXo]", m => Value.Text(args.Count > 0 ? args.Dequeue() : null) ?? "(null)")
				: $"Error {first}";
			if (sev <= 10) c.S.Info(msg);
			else throw new SqlError(first is string ? 50000 : (int)Value.Convert(first, ColType.Int), msg, (byte)sev, (byte)state);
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
			object dbid = s.Scalar("select dbid from databases where name = @p0", db)
				?? throw new SqlError(911, $"Database '{db}' does not exist. Make sure that the name is entered correctly.");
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
			if (x.Success) return new SqlError(207, $"Invalid column name '{col.Substring(col.LastIndexOf('.') + 1)}'.");
			x = Regex.Match(m, @"no such function: (\w+)");
			if (x.Success) return new SqlError(195, $"'{x.Groups[1].Value}' is not a recognized built-in function name.", 15);
			return new SqlError(50000, m.Replace("SQLite Error 1: ", ""));
		}
	}
}
