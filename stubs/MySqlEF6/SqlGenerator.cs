// A small stand-in EF6 provider for MariaDB over MySqlConnector, because no EF6 provider for MariaDB is served on NuGet.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;

namespace MySqlEF6
{
    /// <summary>
    /// Writes one command tree as MariaDB SQL. Each query level is one SELECT that Filter, Sort, Project,
    /// Limit and Skip fold into while the meaning holds; otherwise the level so far becomes a derived
    /// table. (MariaDB drops ORDER BY inside a derived table without LIMIT, so ORDER BY must stay outermost.)
    /// Numbers and booleans are inlined; every other constant becomes a parameter in <see cref="Constants"/>.
    /// </summary>
    internal class SqlGenerator
    {
        internal class Constant
        {
            public string Name;
            public TypeUsage Type;
            public object Value;
        }

        /// <summary>One SELECT being built. Columns null means every column of From.</summary>
        class Select
        {
            public string From, Alias, Where, GroupBy, OrderBy, Limit, Offset;
            public List<string> Columns;
            public bool Distinct;

            /// <summary>A column of this level's row: bare in DML (no alias), else alias-qualified.</summary>
            public string Column(string name)
            {
                return Alias == null ? Quote(name) : Quote(Alias) + "." + Quote(name);
            }

            public string Sql()
            {
                return "SELECT " + (Distinct ? "DISTINCT " : "") + (Columns == null ? "*" : string.Join(", ", Columns))
                    + " FROM " + From
                    + (Where == null ? "" : " WHERE " + Where)
                    + (GroupBy == null ? "" : " GROUP BY " + GroupBy)
                    + (OrderBy == null ? "" : " ORDER BY " + OrderBy)
                    + (Limit == null ? (Offset == null ? "" : " LIMIT 18446744073709551615") : " LIMIT " + Limit)
                    + (Offset == null ? "" : " OFFSET " + Offset);
            }
        }

        public readonly List<Constant> Constants = new List<Constant>();
        readonly Dictionary<string, Select> variables = new Dictionary<string, Select>();
        int wraps;

        static readonly Dictionary<string, string> FunctionNames = new Dictionary<string, string>
        {
            { "Length", "CHAR_LENGTH" }, { "ToUpper", "UPPER" }, { "ToLower", "LOWER" }, { "IndexOf", "LOCATE" },
            { "CurrentDateTime", "NOW" }, { "Ceiling", "CEILING" },
        };

        public string Generate(DbCommandTree tree)
        {
            switch (tree)
            {
                case DbQueryCommandTree query:
                    return Relation(query.Query).Sql();
                case DbInsertCommandTree insert:
                    var sets = insert.SetClauses.Cast<DbSetClause>().ToList();
                    var sql = "INSERT INTO " + Target(insert.Target)
                        + " (" + string.Join(", ", sets.Select(s => Expression(s.Property))) + ")"
                        + " VALUES (" + string.Join(", ", sets.Select(s => Expression(s.Value))) + ")";
                    return insert.Returning == null ? sql : sql + " RETURNING " + string.Join(", ", Row(insert.Returning));
                case DbUpdateCommandTree update:
                    if (update.Returning != null)
                        throw new NotSupportedException("MySqlEF6: store-generated values on update");
                    return "UPDATE " + Target(update.Target) + " SET "
                        + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(s => Expression(s.Property) + " = " + Expression(s.Value)))
                        + " WHERE " + Expression(update.Predicate);
                case DbDeleteCommandTree delete:
                    return "DELETE FROM " + Target(delete.Target) + " WHERE " + Expression(delete.Predicate);
            }
            throw new NotSupportedException("MySqlEF6: " + tree.GetType().Name);
        }

        static string Quote(string name)
        {
            return "`" + name.Replace("`", "``") + "`";
        }

        static string Table(DbExpression scan)
        {
            var set = ((DbScanExpression)scan).Target as EntitySet;
            return Quote(set.Table ?? set.Name);
        }

        /// <summary>The table a DML tree changes; its columns are written bare.</summary>
        string Target(DbExpressionBinding target)
        {
            variables[target.VariableName] = new Select();
            return Table(target.Expression);
        }

        /// <summary>
        /// The SELECT that a binding's input builds, ready for its consumer to fold into, or wrapped as a
        /// derived table named by the binding's variable when <paramref name="mustWrap"/> says so.
        /// </summary>
        Select Input(DbExpression input, string variable, Func<Select, bool> mustWrap)
        {
            var s = Relation(input);
            if (s.Alias == null)
            {
                s.Alias = variable;
                s.From += " AS " + Quote(variable);
            }
            else if (mustWrap(s))
                s = Wrap(s, variable);
            return variables[variable] = s;
        }

        static Select Wrap(Select inner, string alias)
        {
            return new Select { From = "(" + inner.Sql() + ") AS " + Quote(alias), Alias = alias };
        }

        /// <summary>Does s shape its rows (project, distinct, group, cut) so that a consumer cannot fold in?</summary>
        static bool Shaped(Select s)
        {
            return s.Columns != null || s.Distinct || s.Limit != null || s.Offset != null;
        }

        Select Relation(DbExpression e)
        {
            Select s;
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    return new Select { From = Table(e) };
                case DbExpressionKind.NewInstance:
                    // The one-row table EF puts under Any() and the like.
                    var rows = ((DbNewInstanceExpression)e).Arguments;
                    if (rows.Count == 1)
                        return new Select { From = "(SELECT " + (rows[0] is DbNewInstanceExpression ? string.Join(", ", Row(rows[0])) : Expression(rows[0]) + " AS `X`") + ")" };
                    break;
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)e;
                    s = Input(filter.Input.Expression, filter.Input.VariableName, Shaped);
                    var predicate = Expression(filter.Predicate);
                    s.Where = s.Where == null ? predicate : s.Where + " AND " + predicate;
                    return s;
                case DbExpressionKind.Sort:
                    var sort = (DbSortExpression)e;
                    s = Input(sort.Input.Expression, sort.Input.VariableName, Shaped);
                    s.OrderBy = Order(sort.SortOrder);
                    return s;
                case DbExpressionKind.Skip:
                    var skip = (DbSkipExpression)e;
                    s = Input(skip.Input.Expression, skip.Input.VariableName, Shaped);
                    s.OrderBy = Order(skip.SortOrder);
                    s.Offset = Expression(skip.Count);
                    return s;
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)e;
                    s = Relation(limit.Argument);
                    if (s.Limit != null)
                        s = Wrap(s, "Wrap" + ++wraps);
                    s.Limit = Expression(limit.Limit);
                    return s;
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    s = Input(project.Input.Expression, project.Input.VariableName, x => x.Columns != null || x.Distinct);
                    s.Columns = project.Projection is DbNewInstanceExpression ? Row(project.Projection) : new List<string> { Expression(project.Projection) + " AS `C1`" };
                    return s;
                case DbExpressionKind.Distinct:
                    s = Relation(((DbDistinctExpression)e).Argument);
                    if (s.Distinct || s.Limit != null || s.Offset != null)
                        s = Wrap(s, "Wrap" + ++wraps);
                    s.Distinct = true;
                    s.OrderBy = null;
                    return s;
                case DbExpressionKind.GroupBy:
                    var group = (DbGroupByExpression)e;
                    s = Input(group.Input.Expression, group.Input.VariableName, Shaped);
                    variables[group.Input.GroupVariableName] = s;
                    var names = ((RowType)((CollectionType)group.ResultType.EdmType).TypeUsage.EdmType).Properties;
                    var keys = group.Keys.Select(Expression).ToList();
                    s.Columns = keys.Select((k, i) => k + " AS " + Quote(names[i].Name))
                        .Concat(group.Aggregates.Select((a, i) => Aggregate(a) + " AS " + Quote(names[keys.Count + i].Name))).ToList();
                    s.GroupBy = keys.Count == 0 ? null : string.Join(", ", keys);
                    s.OrderBy = null;
                    return s;
            }
            throw new NotSupportedException("MySqlEF6: query expression " + e.ExpressionKind);
        }

        /// <summary>ORDER BY keys; constant keys are left out (MariaDB reads ORDER BY 1 as a column number).</summary>
        string Order(IEnumerable<DbSortClause> keys)
        {
            var list = keys.Where(k => !(k.Expression is DbConstantExpression))
                .Select(k => Expression(k.Expression) + (k.Ascending ? " ASC" : " DESC")).ToList();
            return list.Count == 0 ? null : string.Join(", ", list);
        }

        List<string> Row(DbExpression e)
        {
            var row = (DbNewInstanceExpression)e;
            var properties = ((RowType)row.ResultType.EdmType).Properties;
            return row.Arguments.Select((a, i) => Expression(a) + " AS " + Quote(properties[i].Name)).ToList();
        }

        string Aggregate(DbAggregate aggregate)
        {
            var f = aggregate as DbFunctionAggregate;
            if (f == null || f.Arguments.Count != 1)
                throw new NotSupportedException("MySqlEF6: aggregate " + aggregate.GetType().Name);
            var name = f.Function.Name == "BigCount" ? "COUNT" : f.Function.Name.ToUpperInvariant();
            var sql = name + "(" + (f.Distinct ? "DISTINCT " : "") + Expression(f.Arguments[0]) + ")";
            // SUM of integers is DECIMAL in MariaDB; the reader wants an integer back.
            return name == "SUM" && IsInteger(f.ResultType) ? "CAST(" + sql + " AS SIGNED)" : sql;
        }

        static bool IsInteger(TypeUsage type)
        {
            var kind = (type.EdmType as PrimitiveType)?.PrimitiveTypeKind;
            return kind == PrimitiveTypeKind.Int16 || kind == PrimitiveTypeKind.Int32 || kind == PrimitiveTypeKind.Int64 || kind == PrimitiveTypeKind.Byte;
        }

        /// <summary>A comparison, AND/OR, or arithmetic (which EF keeps as an argument list).</summary>
        string Binary(DbExpression e, string op)
        {
            var args = e is DbBinaryExpression b ? new[] { b.Left, b.Right } : ((DbArithmeticExpression)e).Arguments.ToArray();
            return "(" + Expression(args[0]) + " " + op + " " + Expression(args[1]) + ")";
        }

        string Expression(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Property:
                    var property = (DbPropertyExpression)e;
                    if (property.Instance is DbVariableReferenceExpression v)
                        return variables[v.VariableName].Column(property.Property.Name);
                    break;
                case DbExpressionKind.Constant:
                    return Inline(((DbConstantExpression)e).Value) ?? AddConstant(e.ResultType, ((DbConstantExpression)e).Value);
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.Equals: return Binary(e, "=");
                case DbExpressionKind.NotEquals: return Binary(e, "<>");
                case DbExpressionKind.LessThan: return Binary(e, "<");
                case DbExpressionKind.LessThanOrEquals: return Binary(e, "<=");
                case DbExpressionKind.GreaterThan: return Binary(e, ">");
                case DbExpressionKind.GreaterThanOrEquals: return Binary(e, ">=");
                case DbExpressionKind.And: return Binary(e, "AND");
                case DbExpressionKind.Or: return Binary(e, "OR");
                case DbExpressionKind.Plus: return Binary(e, "+");
                case DbExpressionKind.Minus: return Binary(e, "-");
                case DbExpressionKind.Multiply: return Binary(e, "*");
                case DbExpressionKind.Divide: return Binary(e, IsInteger(e.ResultType) ? "DIV" : "/");
                case DbExpressionKind.Modulo: return Binary(e, "%");
                case DbExpressionKind.UnaryMinus:
                    return "(- " + Expression(((DbArithmeticExpression)e).Arguments[0]) + ")";
                case DbExpressionKind.Not:
                    return "(NOT " + Expression(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.IsNull:
                    return "(" + Expression(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Like:
                    var like = (DbLikeExpression)e;
                    var escape = like.Escape is DbConstantExpression c && c.Value is string s && s.Length == 1 && s != "'" && s != "\\"
                        ? "'" + s + "'" : like.Escape is DbNullExpression ? null : Expression(like.Escape);
                    return "(" + Expression(like.Argument) + " LIKE " + Expression(like.Pattern) + (escape == null ? "" : " ESCAPE " + escape) + ")";
                case DbExpressionKind.In:
                    var @in = (DbInExpression)e;
                    return "(" + Expression(@in.Item) + " IN (" + string.Join(", ", @in.List.Select(Expression)) + "))";
                case DbExpressionKind.Cast:
                    return "CAST(" + Expression(((DbCastExpression)e).Argument) + " AS " + CastType(e.ResultType) + ")";
                case DbExpressionKind.Case:
                    var @case = (DbCaseExpression)e;
                    return "(CASE" + string.Concat(@case.When.Select((w, i) => " WHEN " + Expression(w) + " THEN " + Expression(@case.Then[i])))
                        + " ELSE " + Expression(@case.Else) + " END)";
                case DbExpressionKind.Function:
                    return Function((DbFunctionExpression)e);
                case DbExpressionKind.IsEmpty:
                    return "(NOT EXISTS (" + Relation(((DbIsEmptyExpression)e).Argument).Sql() + "))";
            }
            throw new NotSupportedException("MySqlEF6: expression " + e.ExpressionKind);
        }

        static string Inline(object value)
        {
            switch (value)
            {
                case bool b: return b ? "1" : "0";
                case int _: case long _: case short _: case byte _: case decimal _:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                case double d when !double.IsNaN(d) && !double.IsInfinity(d):
                    return d.ToString("R", CultureInfo.InvariantCulture);
                case float f when !float.IsNaN(f) && !float.IsInfinity(f):
                    return f.ToString("R", CultureInfo.InvariantCulture);
            }
            return null;
        }

        string AddConstant(TypeUsage type, object value)
        {
            var name = "const" + Constants.Count;
            Constants.Add(new Constant { Name = name, Type = type, Value = value });
            return "@" + name;
        }

        static string CastType(TypeUsage type)
        {
            switch (((PrimitiveType)type.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: case PrimitiveTypeKind.Byte: case PrimitiveTypeKind.Int16:
                case PrimitiveTypeKind.Int32: case PrimitiveTypeKind.Int64:
                    return "SIGNED";
                case PrimitiveTypeKind.Single: case PrimitiveTypeKind.Double: return "DOUBLE";
                case PrimitiveTypeKind.Decimal: return "DECIMAL(65, 10)";
                case PrimitiveTypeKind.DateTime: return "DATETIME";
                case PrimitiveTypeKind.String: return "CHAR";
            }
            throw new NotSupportedException("MySqlEF6: cast to " + type.EdmType.Name);
        }

        /// <summary>EDM canonical functions by their MariaDB names; string tests written out.</summary>
        string Function(DbFunctionExpression f)
        {
            var args = f.Arguments.Select(Expression).ToList();
            switch (f.Function.Name)
            {
                case "Contains": return "(LOCATE(" + args[1] + ", " + args[0] + ") > 0)";
                case "StartsWith": return "(LEFT(" + args[0] + ", CHAR_LENGTH(" + args[1] + ")) = " + args[1] + ")";
                case "EndsWith": return "(RIGHT(" + args[0] + ", CHAR_LENGTH(" + args[1] + ")) = " + args[1] + ")";
            }
            var name = FunctionNames.TryGetValue(f.Function.Name, out var n) ? n : f.Function.Name.ToUpperInvariant();
            return name + "(" + string.Join(", ", args) + ")";
        }
    }
}
