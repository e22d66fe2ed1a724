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
		public sealed class Col { public string Name; public ColType? Type; public string Target; }
		sealed class Source { public string Alias; public List<(string Name, ColType? Type)> Cols; }

		readonly Engine.Ctx c;
		readonly Dictionary<string, object> prms = new Dictionary<string, object>();
		readonly List<List<Source>> scopes = new List<List<Source>>();
		readonly Dictionary<ScalarSubquery, ColType?> subqueryTypes = new Dictionary<ScalarSubquery, ColType?>();

		public Translator(Engine.Ctx ctx) { c = ctx; }

		public static string Quote(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";
		public static string Lit(string s) => "'" + s.Replace("'", "''") + "'";
		static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		static SqlError Unsupported(string what) => new SqlError(40515, $"'{what}' is not supported in this version of SQL Server.", 15);

		public (string[] Names, List<object[]> Rows) Run(string sql)
		{
			lock (c.Srv.Lock)
			{
				using var cmd = c.Srv.Db.CreateCommand();
				cmd.CommandText = sql;
				foreach (var p in prms) cmd.Parameters.AddWithValue(p.Key, Value.ToSqlite(p.Value));
				try
				{
					using var r = cmd.ExecuteReader();
					var names = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
					var rows = new List<object[]>();
					while (r.Read())
					{
						var row = new object[r.FieldCount];
						r.GetValues(row);
						for (int i = 0; i < row.Length; i++) if (row[i] is DBNull) row[i] = null;
						rows.Add(row);
					}
					return (names, rows);
				}
				catch (SqliteException e) { throw Engine.FromSqlite(e); }
			}
		}

		string Param(object v)
		{
			string key = "@g" + prms.Count;
			prms[key] = v;
			return key;
		}

		// ---- queries ----

		public string Query(QueryExpression q, out List<Col> cols)
		{
			switch (q)
			{
				case QuerySpecification s: return Spec(s, out cols);
				case QueryParenthesisExpression p: return "SELECT * FROM (" + Query(p.QueryExpression, out cols) + ")" + OrderBy(q);
				case BinaryQueryExpression b:
					string op = b.BinaryQueryExpressionType switch
					{
						BinaryQueryExpressionType.Union => b.All ? " UNION ALL " : " UNION ",
						BinaryQueryExpressionType.Except => " EXCEPT ",
						_ => " INTERSECT "
					};
					return Query(b.FirstQueryExpression, out cols) + op + Query(b.SecondQueryExpression, out _) + OrderBy(q);
				default: throw Unsupported(q.GetType().Name);
			}
		}

		string OrderBy(QueryExpression q) => q.OrderByClause == null ? "" :
			" ORDER BY " + string.Join(", ", q.OrderByClause.OrderByElements.Select(o => Expr(o.Expression) + (o.SortOrder == SortOrder.Descending ? " DESC" : "")));

		string Spec(QuerySpecification q, out List<Col> cols)
		{
			var scope = new List<Source>();
			scopes.Add(scope);
			try
			{
				if (q.ForClause != null) throw Unsupported("FOR");
				string from = q.FromClause == null ? "" : " FROM " + string.Join(", ", q.FromClause.TableReferences.Select(TableRef));
				cols = new List<Col>();
				var items = new List<string>();
				foreach (var el in q.SelectElements)
					switch (el)
					{
						case SelectScalarExpression se:
						{
							string name = se.ColumnName?.Value ?? (se.Expression is ColumnReferenceExpression cr && cr.ColumnType == ColumnType.Regular
								? cr.MultiPartIdentifier.Identifiers.Last().Value : null);
							items.Add(Expr(se.Expression) + " AS " + Quote(name ?? "_c" + items.Count));
							cols.Add(new Col { Name = name ?? "", Type = Infer(se.Expression) });
							break;
						}
						case SelectSetVariable sv:
							if (sv.AssignmentKind != AssignmentKind.Equals) throw Unsupported("compound assignment");
							items.Add(Expr(sv.Expression) + " AS " + Quote("_c" + items.Count));
							cols.Add(new Col { Target = sv.Variable.Name, Type = Infer(sv.Expression) });
							break;
						case SelectStarExpression st:
						{
							string qual = st.Qualifier?.Identifiers.Last().Value;
							items.Add(qual == null ? "*" : Quote(qual) + ".*");
							foreach (var src in scope.Where(x => qual == null || Eq(x.Alias, qual)))
								foreach (var (n, t) in src.Cols ?? new List<(string, ColType?)> { (null, null), (null, null) })
									cols.Add(new Col { Name = n, Type = t });   // unknown columns make the count differ: names then come from SQLite
							break;
						}
					}
				var sb = new StringBuilder("SELECT ");
				if (q.UniqueRowFilter == UniqueRowFilter.Distinct) sb.Append("DISTINCT ");
				sb.Append(string.Join(", ", items)).Append(from);
				if (q.WhereClause != null) sb.Append(" WHERE ").Append(Bool(q.WhereClause.SearchCondition));
				if (q.GroupByClause != null)
					sb.Append(" GROUP BY ").Append(string.Join(", ", q.GroupByClause.GroupingSpecifications.Select(g =>
						g is ExpressionGroupingSpecification e ? Expr(e.Expression) : throw Unsupported("GROUP BY " + g.GetType().Name))));
				if (q.HavingClause != null) sb.Append(" HAVING ").Append(Bool(q.HavingClause.SearchCondition));
				sb.Append(OrderBy(q));
				if (q.TopRowFilter != null)
				{
					if (q.TopRowFilter.Percent) throw Unsupported("TOP PERCENT");
					sb.Append(" LIMIT ").Append(Expr(q.TopRowFilter.Expression));
				}
				return sb.ToString();
			}
			finally { scopes.RemoveAt(scopes.Count - 1); }
		}

		string TableRef(TableReference t)
		{
			switch (t)
			{
				case NamedTableReference n:
				{
					var so = n.SchemaObject;
					if (so.ServerIdentifier != null) throw Unsupported("linked server");
					string full = string.Join(".", so.Identifiers.Select(i => i.Value));
					string sql = Engine.MapTable(c.Srv, so.DatabaseIdentifier?.Value ?? c.S.Database, so.BaseIdentifier.Value, out var cols)
						?? throw new SqlError(208, $"Invalid object name '{full}'.");
					string alias = n.Alias?.Value ?? so.BaseIdentifier.Value;
					scopes[^1].Add(new Source { Alias = alias, Cols = cols.Select(x => (x.Name, Value.FromDecl(x.Decl))).ToList() });
					return sql + " AS " + Quote(alias);
				}
				case QualifiedJoin j:
				{
					string kind = j.QualifiedJoinType switch
					{
						QualifiedJoinType.LeftOuter => " LEFT JOIN ",
						QualifiedJoinType.RightOuter => " RIGHT JOIN ",
						QualifiedJoinType.FullOuter => " FULL JOIN ",
						_ => " JOIN "
					};
					string first = TableRef(j.FirstTableReference), second = TableRef(j.SecondTableReference);
					return first + kind + second + " ON " + Bool(j.SearchCondition);
				}
				case UnqualifiedJoin u when u.UnqualifiedJoinType == UnqualifiedJoinType.CrossJoin:
				{
					string first = TableRef(u.FirstTableReference);
					return first + " CROSS JOIN " + TableRef(u.SecondTableReference);
				}
				case QueryDerivedTable d:
				{
					string inner = Query(d.QueryExpression, out var ic);
					string alias = d.Alias?.Value ?? "_t" + scopes[^1].Count;
					scopes[^1].Add(new Source { Alias = alias, Cols = ic.Select(x => (x.Name, x.Type)).ToList() });
					return "(" + inner + ") AS " + Quote(alias);
				}
				case JoinParenthesisTableReference p: return "(" + TableRef(p.Join) + ")";
				default: throw Unsupported(t.GetType().Name);
			}
		}

		// ---- expressions ----

		public string Expr(ScalarExpression e)
		{
			switch (e)
			{
				case ColumnReferenceExpression cr:
				{
					if (cr.ColumnType == ColumnType.Wildcard) return "*";
					var ids = cr.MultiPartIdentifier.Identifiers;
					return string.Join(".", ids.Skip(Math.Max(0, ids.Count - 2)).Select(i => Quote(i.Value)));
				}
				case VariableReference v: return Param(Engine.GetVar(c, v.Name).Value);
				case GlobalVariableExpression g: return Param(Global(g.Name));
				case IntegerLiteral i: return i.Value;
				case NumericLiteral n: return n.Value;
				case RealLiteral r: return r.Value;
				case MoneyLiteral m: return m.Value.TrimStart('$');
				case StringLiteral s: return Lit(s.Value);
				case NullLiteral: return "NULL";
				case BinaryLiteral b: return "X'" + (b.Value.Length > 2 ? b.Value.Substring(2) : "") + "'";
				case ParenthesisExpression p: return "(" + Expr(p.Expression) + ")";
				case UnaryExpression u:
					return u.UnaryExpressionType switch
					{
						UnaryExpressionType.Negative => "(-" + Expr(u.Expression) + ")",
						UnaryExpressionType.BitwiseNot => "(~" + Expr(u.Expression) + ")",
						_ => Expr(u.Expression)
					};
				case BinaryExpression b:
				{
					string l = Expr(b.FirstExpression), r = Expr(b.SecondExpression);
					return b.BinaryExpressionType switch
					{
						BinaryExpressionType.Add => $"tsql_add({l}, {r})",
						BinaryExpressionType.Subtract => $"({l} - {r})",
						BinaryExpressionType.Multiply => $"({l} * {r})",
						BinaryExpressionType.Divide => $"({l} / {r})",
						BinaryExpressionType.Modulo => $"({l} % {r})",
						BinaryExpressionType.BitwiseAnd => $"({l} & {r})",
						BinaryExpressionType.BitwiseOr => $"({l} | {r})",
						_ => $"(({l} | {r}) - ({l} & {r}))"
					};
				}
				case FunctionCall f: return Function(f);
				case LeftFunctionCall lf: return $"substr({Expr(lf.Parameters[0])}, 1, {Expr(lf.Parameters[1])})";
				case RightFunctionCall rf: return $"substr({Expr(rf.Parameters[0])}, -({Expr(rf.Parameters[1])}))";
				case CastCall cc: return Cast(Expr(cc.Parameter), cc.DataType);
				case ConvertCall cv: return Cast(Expr(cv.Parameter), cv.DataType);
				case SearchedCaseExpression sc:
					return "CASE" + string.Concat(sc.WhenClauses.Select(w => " WHEN " + Bool(w.WhenExpression) + " THEN " + Expr(w.ThenExpression)))
						+ (sc.ElseExpression != null ? " ELSE " + Expr(sc.ElseExpression) : "") + " END";
				case SimpleCaseExpression sc:
					return "CASE " + Expr(sc.InputExpression) + string.Concat(sc.WhenClauses.Select(w => " WHEN " + Expr(w.WhenExpression) + " THEN " + Expr(w.ThenExpression)))
						+ (sc.ElseExpression != null ? " ELSE " + Expr(sc.ElseExpression) : "") + " END";
				case CoalesceExpression ce: return "coalesce(" + string.Join(", ", ce.Expressions.Select(Expr)) + ")";
				case NullIfExpression ni: return $"nullif({Expr(ni.FirstExpression)}, {Expr(ni.SecondExpression)})";
				case IIfCall ii: return $"CASE WHEN {Bool(ii.Predicate)} THEN {Expr(ii.ThenExpression)} ELSE {Expr(ii.ElseExpression)} END";
				case ScalarSubquery sq:
				{
					string sql = Query(sq.QueryExpression, out var cols);
					subqueryTypes[sq] = cols.Count > 0 ? cols[0].Type : null;
					return "(" + sql + ")";
				}
				case ParameterlessCall pc: return pc.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp ? "getdate()" : Param(c.S.User);
				default: throw Unsupported(e.GetType().Name);
			}
		}

		string Function(FunctionCall f)
		{
			string name = f.FunctionName.Value.ToLowerInvariant();
			var args = f.Parameters.Select(Expr).ToList();
			switch (name)
			{
				case "isnull": name = "ifnull"; break;
				case "substring": name = "substr"; break;
				case "len": return $"length(rtrim({args[0]}))";
				case "charindex": return $"instr({args[1]}, {args[0]})";
				case "count_big": name = "count"; break;
			}
			return name + "(" + (f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + string.Join(", ", args) + ")";
		}

		static string Cast(string x, DataTypeReference dt) => Engine.TypeOf(dt) switch
		{
			ColType.Int or ColType.BigInt or ColType.Bit => $"CAST({x} AS INTEGER)",
			ColType.Decimal => $"CAST({x} AS REAL)",
			ColType.NVarChar => $"CAST({x} AS TEXT)",
			_ => x
		};

		public string Bool(BooleanExpression b)
		{
			switch (b)
			{
				case BooleanComparisonExpression ce:
				{
					string op = ce.ComparisonType switch
					{
						BooleanComparisonType.Equals => "=",
						BooleanComparisonType.GreaterThan => ">",
						BooleanComparisonType.LessThan => "<",
						BooleanComparisonType.GreaterThanOrEqualTo or BooleanComparisonType.NotLessThan => ">=",
						BooleanComparisonType.LessThanOrEqualTo or BooleanComparisonType.NotGreaterThan => "<=",
						_ => "<>"
					};
					string collate = op == "=" || op == "<>" ? " COLLATE NOCASE" : "";   // T-SQL compares text case-insensitively
					return $"({Expr(ce.FirstExpression)}{collate} {op} {Expr(ce.SecondExpression)})";
				}
				case BooleanBinaryExpression bb:
					return $"({Bool(bb.FirstExpression)} {(bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? "AND" : "OR")} {Bool(bb.SecondExpression)})";
				case BooleanNotExpression n: return $"(NOT {Bool(n.Expression)})";
				case BooleanParenthesisExpression p: return $"({Bool(p.Expression)})";
				case BooleanIsNullExpression i: return $"({Expr(i.Expression)} IS {(i.IsNot ? "NOT " : "")}NULL)";
				case LikePredicate l:
					return $"({Expr(l.FirstExpression)} {(l.NotDefined ? "NOT " : "")}LIKE {Expr(l.SecondExpression)}" +
						(l.EscapeExpression != null ? " ESCAPE " + Expr(l.EscapeExpression) : "") + ")";
				case InPredicate ip:
					return $"({Expr(ip.Expression)} {(ip.NotDefined ? "NOT " : "")}IN (" +
						(ip.Subquery != null ? Query(ip.Subquery.QueryExpression, out _) : string.Join(", ", ip.Values.Select(Expr))) + "))";
				case ExistsPredicate ex: return "EXISTS (" + Query(ex.Subquery.QueryExpression, out _) + ")";
				case BooleanTernaryExpression t:
					return $"({Expr(t.FirstExpression)} {(t.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? "NOT " : "")}BETWEEN {Expr(t.SecondExpression)} AND {Expr(t.ThirdExpression)})";
				default: throw Unsupported(b.GetType().Name);
			}
		}

		object Global(string name)
		{
			var s = c.Srv;
			string server = s.Setting("ServerName");
			switch (name.ToLowerInvariant())
			{
				case "@@servername": return server;
				case "@@servicename": int i = server.IndexOf('\\'); return i < 0 ? "MSSQLSERVER" : server.Substring(i + 1);
				case "@@version":
					return $"{s.Setting("ProductName")} - {s.Setting("Version")} (Intel X86) \n\t{s.Setting("BuildDate")} \n\tCopyright (c) 1988-2005 Microsoft Corporation\n\t{s.Setting("Edition")} on {s.Setting("OS")}\n";
				case "@@spid": return c.S.Spid;
				case "@@language": return "us_english";
				case "@@error": case "@@rowcount": case "@@trancount": return 0;
				default: throw new SqlError(137, $"Must declare the scalar variable \"{name}\".", 15, 2);
			}
		}

		// ---- types ----

		public ColType? Infer(ScalarExpression e)
		{
			switch (e)
			{
				case ColumnReferenceExpression cr: return Lookup(cr);
				case VariableReference v: return Engine.GetVar(c, v.Name).Type;
				case GlobalVariableExpression g: return Global(g.Name) is int ? ColType.Int : ColType.NVarChar;
				case IntegerLiteral i: return long.TryParse(i.Value, out long il) ? (il <= int.MaxValue ? ColType.Int : ColType.BigInt) : ColType.Decimal;
				case NumericLiteral or RealLiteral or MoneyLiteral: return ColType.Decimal;
				case StringLiteral or LeftFunctionCall or RightFunctionCall: return ColType.NVarChar;
				case ParenthesisExpression p: return Infer(p.Expression);
				case UnaryExpression u: return Infer(u.Expression);
				case BinaryExpression b:
				{
					var l = Infer(b.FirstExpression);
					var r = Infer(b.SecondExpression);
					if (l == ColType.NVarChar && r is null or ColType.NVarChar || r == ColType.NVarChar && l is null) return ColType.NVarChar;
					if (l == ColType.DateTime || r == ColType.DateTime) return ColType.DateTime;
					if (l == ColType.Decimal || r == ColType.Decimal) return ColType.Decimal;
					if (l == ColType.BigInt || r == ColType.BigInt) return ColType.BigInt;
					return l == null && r == null ? null : ColType.Int;
				}
				case FunctionCall f:
					switch (f.FunctionName.Value.ToLowerInvariant())
					{
						case "getdate": case "getutcdate": case "dateadd": return ColType.DateTime;
						case "databaseproperty": case "object_id": case "db_id": case "len": case "charindex": case "count": case "datalength":
						case "datediff": case "datepart": case "year": case "month": case "day": return ColType.Int;
						case "count_big": return ColType.BigInt;
						case "newid": return ColType.UniqueIdentifier;
						case "isnull": case "coalesce": case "max": case "min": case "sum": case "avg": case "abs": case "round": case "nullif":
						case "floor": case "ceiling":
							return f.Parameters.Select(Infer).FirstOrDefault(t => t != null);
						default: return ColType.NVarChar;
					}
				case CastCall cc: return Engine.TypeOf(cc.DataType);
				case ConvertCall cv: return Engine.TypeOf(cv.DataType);
				case SearchedCaseExpression sc: return sc.WhenClauses.Select(w => Infer(w.ThenExpression)).Append(Infer(sc.ElseExpression)).FirstOrDefault(t => t != null);
				case SimpleCaseExpression sc: return sc.WhenClauses.Select(w => Infer(w.ThenExpression)).Append(Infer(sc.ElseExpression)).FirstOrDefault(t => t != null);
				case CoalesceExpression ce: return ce.Expressions.Select(Infer).FirstOrDefault(t => t != null);
				case NullIfExpression ni: return Infer(ni.FirstExpression);
				case IIfCall ii: return Infer(ii.ThenExpression) ?? Infer(ii.ElseExpression);
				case ScalarSubquery sq: return subqueryTypes.TryGetValue(sq, out var st) ? st : null;
				case ParameterlessCall pc: return pc.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp ? ColType.DateTime : ColType.NVarChar;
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
