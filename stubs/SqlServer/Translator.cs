// Part of a stand-in for SQL Server (with the backup component) used to run the SQLSrvGUI client here.
// Translates ScriptDom's T-SQL expressions and queries to SQLite SQL, and infers each column's type
// (declared types of the catalog's columns, variables' types, functions' result types).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStub
{
	sealed class Translator
	{
		public sealed class Col { public string Name; public ColType? Type; }
		sealed class Source { public string Alias; public List<(string Name, ColType? Type)> Cols; }

		readonly Engine.Ctx c;
		readonly List<object> prms = new List<object>();
		readonly List<List<Source>> scopes = new List<List<Source>>();
		readonly Dictionary<ScalarSubquery, ColType?> subqueryTypes = new Dictionary<ScalarSubquery, ColType?>();

		public Translator(Engine.Ctx ctx) { c = ctx; }

		public static string Quote(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";
		public static string Lit(string s) => "'" + s.Replace("'", "''") + "'";
		static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

		public List<object[]> Run(string sql)
		{
			try { return c.Srv.Query(sql, prms.ToArray()); }
			catch (SqliteException e) { throw Engine.FromSqlite(e); }
		}

		string Param(object v)
		{
			prms.Add(v);
			return "@p" + (prms.Count - 1);
		}

		// ---- queries ----

		public string Query(QueryExpression q, out List<Col> cols)
		{
			if (q is not QuerySpecification s) throw Engine.Unsupported(q.GetType().Name);
			var scope = new List<Source>();
			scopes.Add(scope);
			try
			{
				// Only a single SELECT of plain expressions is translated. Set operations, GROUP
				// BY, HAVING, TOP, DISTINCT, FOR and star or assignment select items all raise the
				// unsupported error, though SQL Server accepts them.
				if (s.ForClause != null || s.GroupByClause != null || s.HavingClause != null || s.TopRowFilter != null || s.UniqueRowFilter == UniqueRowFilter.Distinct)
					throw Engine.Unsupported("this SELECT");
				string from = s.FromClause == null ? "" : " FROM " + string.Join(", ", s.FromClause.TableReferences.Select(TableRef));
				cols = new List<Col>();
				var items = new List<string>();
				foreach (var el in s.SelectElements)
				{
					if (el is not SelectScalarExpression se) throw Engine.Unsupported(el.GetType().Name);
					string name = se.ColumnName?.Value ?? (se.Expression is ColumnReferenceExpression cr && cr.ColumnType == ColumnType.Regular
						? cr.MultiPartIdentifier.Identifiers.Last().Value : null);
					items.Add(Expr(se.Expression) + " AS " + Quote(name ?? "_c" + items.Count));
					cols.Add(new Col { Name = name ?? "", Type = Infer(se.Expression) });
				}
				var sb = new StringBuilder("SELECT ");
				sb.Append(string.Join(", ", items)).Append(from);
				if (s.WhereClause != null) sb.Append(" WHERE ").Append(Bool(s.WhereClause.SearchCondition));
				if (q.OrderByClause != null)
					sb.Append(" ORDER BY ").Append(string.Join(", ", q.OrderByClause.OrderByElements.Select(o => Expr(o.Expression) + (o.SortOrder == SortOrder.Descending ? " DESC" : ""))));
				return sb.ToString();
			}
			finally { scopes.RemoveAt(scopes.Count - 1); }
		}

		string TableRef(TableReference t)
		{
			if (t is not NamedTableReference n) throw Engine.Unsupported(t.GetType().Name);
			var so = n.SchemaObject;
			string full = string.Join(".", so.Identifiers.Select(i => i.Value));
			string sql = Engine.MapTable(c.Srv, so.DatabaseIdentifier?.Value ?? c.S.Database, so.BaseIdentifier.Value, out var cols)
				?? throw new SqlError(208, $"No table or view '{full}'.");
			string alias = n.Alias?.Value ?? so.BaseIdentifier.Value;
			scopes[^1].Add(new Source { Alias = alias, Cols = cols.Select(x => (x.Name, Value.FromDecl(x.Decl))).ToList() });
			return sql + " AS " + Quote(alias);
		}

		// ---- expressions ----

		public string Expr(ScalarExpression e)
		{
			switch (e)
			{
				case ColumnReferenceExpression cr when cr.ColumnType == ColumnType.Regular:
				{
					var ids = cr.MultiPartIdentifier.Identifiers;
					return string.Join(".", ids.Skip(Math.Max(0, ids.Count - 2)).Select(i => Quote(i.Value)));
				}
				case VariableReference v: return Param(Engine.GetVar(c, v.Name).Value);
				case GlobalVariableExpression g: return Param(Global(g.Name));
				case IntegerLiteral i: return i.Value;
				case StringLiteral s: return Lit(s.Value);
				// Of the binary operators only + is translated, through tsql_add. Any other
				// arithmetic raises the unsupported error.
				case BinaryExpression { BinaryExpressionType: BinaryExpressionType.Add } b: return $"tsql_add({Expr(b.FirstExpression)}, {Expr(b.SecondExpression)})";
				case FunctionCall f when f.UniqueRowFilter != UniqueRowFilter.Distinct:
					return f.FunctionName.Value.ToLowerInvariant() + "(" + string.Join(", ", f.Parameters.Select(Expr)) + ")";
				case SearchedCaseExpression sc:
					return "CASE" + string.Concat(sc.WhenClauses.Select(w => " WHEN " + Bool(w.WhenExpression) + " THEN " + Expr(w.ThenExpression)))
						+ (sc.ElseExpression != null ? " ELSE " + Expr(sc.ElseExpression) : "") + " END";
				case SimpleCaseExpression sc:
					return "CASE " + Expr(sc.InputExpression) + string.Concat(sc.WhenClauses.Select(w => " WHEN " + Expr(w.WhenExpression) + " THEN " + Expr(w.ThenExpression)))
						+ (sc.ElseExpression != null ? " ELSE " + Expr(sc.ElseExpression) : "") + " END";
				case ScalarSubquery sq:
				{
					string sql = Query(sq.QueryExpression, out var cols);
					subqueryTypes[sq] = cols.Count > 0 ? cols[0].Type : null;
					return "(" + sql + ")";
				}
				default: throw Engine.Unsupported(e.GetType().Name);
			}
		}

		public string Bool(BooleanExpression b)
		{
			switch (b)
			{
				case BooleanComparisonExpression ce when ce.ComparisonType == BooleanComparisonType.Equals:
					// T-SQL compares text case-insensitively
					return $"({Expr(ce.FirstExpression)} COLLATE NOCASE = {Expr(ce.SecondExpression)})";
				// Besides = only <= is translated. Other comparisons, LIKE and NOT raise the
				// unsupported error, unlike SQL Server.
				case BooleanComparisonExpression ce when ce.ComparisonType == BooleanComparisonType.LessThanOrEqualTo:
					return $"({Expr(ce.FirstExpression)} <= {Expr(ce.SecondExpression)})";
				case BooleanBinaryExpression bb:
					return $"({Bool(bb.FirstExpression)} {(bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? "AND" : "OR")} {Bool(bb.SecondExpression)})";
				case BooleanParenthesisExpression p: return $"({Bool(p.Expression)})";
				case BooleanIsNullExpression i: return $"({Expr(i.Expression)} IS {(i.IsNot ? "NOT " : "")}NULL)";
				default: throw Engine.Unsupported(b.GetType().Name);
			}
		}

		object Global(string name) => Eq(name, "@@servername") ? c.Srv.Setting("ServerName") : throw Engine.Undeclared(name);

		// ---- types ----

		public ColType? Infer(ScalarExpression e)
		{
			switch (e)
			{
				case ColumnReferenceExpression cr: return Lookup(cr);
				case VariableReference v: return Engine.GetVar(c, v.Name).Type;
				case IntegerLiteral: return ColType.Int;
				// Any binary expression is typed nvarchar, even int + int, which SQL Server types
				// as int.
				case GlobalVariableExpression or StringLiteral or BinaryExpression: return ColType.NVarChar;
				case FunctionCall f:
					switch (f.FunctionName.Value.ToLowerInvariant())
					{
						case "getdate": return ColType.DateTime;
						case "databaseproperty": case "object_id": return ColType.Int;
						case "max": return f.Parameters.Select(Infer).FirstOrDefault(t => t != null);
						default: return ColType.NVarChar;
					}
				case SearchedCaseExpression sc: return sc.WhenClauses.Select(w => Infer(w.ThenExpression)).Append(Infer(sc.ElseExpression)).FirstOrDefault(t => t != null);
				case SimpleCaseExpression sc: return sc.WhenClauses.Select(w => Infer(w.ThenExpression)).Append(Infer(sc.ElseExpression)).FirstOrDefault(t => t != null);
				case ScalarSubquery sq: return subqueryTypes.TryGetValue(sq, out var st) ? st : null;
				default: return null;
			}
		}

		/// <summary>A column's declared type, looked up through the aliases in scope (inner first).</summary>
		ColType? Lookup(ColumnReferenceExpression cr)
		{
			if (cr.ColumnType != ColumnType.Regular) return null;
			var ids = cr.MultiPartIdentifier.Identifiers;
			string col = ids[^1].Value, qual = ids.Count >= 2 ? ids[^2].Value : null;
			for (int i = scopes.Count - 1; i >= 0; i--)
				foreach (var src in scopes[i])
					if ((qual == null || Eq(src.Alias, qual)) && src.Cols != null)
						foreach (var (n, t) in src.Cols)
							if (Eq(n, col)) return t;
			return null;
		}
	}
}
