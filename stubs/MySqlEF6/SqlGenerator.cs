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
    /// Writes one command tree as MariaDB SQL. Each query level is one SELECT that Filter, Sort, Project
    /// and Limit fold into while the meaning holds; otherwise the level so far becomes a derived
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
            public string From, Alias, Where, OrderBy, Limit;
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
                    + (OrderBy == null ? "" : " ORDER BY " + OrderBy)
                    + (Limit == null ? "" : " LIMIT " + Limit);
            }
        }

        public readonly List<Constant> Constants = new List<Constant>();
        readonly Dictionary<string, Select> variables = new Dictionary<string, Select>();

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
                    return sql + " RETURNING " + string.Join(", ", Row(insert.Returning));
                case DbUpdateCommandTree update:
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
            return Quote(set.Table);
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
            return s.Columns != null || s.Distinct || s.Limit != null;
        }

        Select Relation(DbExpression e)
        {
            Select s;
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    return new Select { From = Table(e) };
                case DbExpressionKind.NewInstance:
                    // The one-row table EF puts under a query it knows is empty (Contains on an empty list).
                    return new Select { From = "(SELECT " + Expression(((DbNewInstanceExpression)e).Arguments[0]) + " AS `X`)" };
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
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)e;
                    s = Relation(limit.Argument);
                    s.Limit = Expression(limit.Limit);
                    return s;
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    s = Input(project.Input.Expression, project.Input.VariableName, x => x.Columns != null || x.Distinct);
                    s.Columns = Row(project.Projection);
                    return s;
                case DbExpressionKind.Distinct:
                    s = Relation(((DbDistinctExpression)e).Argument);
                    s.Distinct = true;
                    s.OrderBy = null;
                    return s;
                case DbExpressionKind.GroupBy:
                    var group = (DbGroupByExpression)e;
                    s = Input(group.Input.Expression, group.Input.VariableName, Shaped);
                    variables[group.Input.GroupVariableName] = s;
                    var names = ((RowType)((CollectionType)group.ResultType.EdmType).TypeUsage.EdmType).Properties;
                    s.Columns = group.Aggregates.Select((a, i) => Aggregate(a) + " AS " + Quote(names[i].Name)).ToList();
                    s.OrderBy = null;
                    return s;
            }
            throw new NotSupportedException("MySqlEF6: query expression " + e.ExpressionKind);
        }

        /// <summary>ORDER BY keys.</summary>
        string Order(IEnumerable<DbSortClause> keys)
        {
            return string.Join(", ", keys.Select(k => Expression(k.Expression) + (k.Ascending ? " ASC" : " DESC")));
        }

        List<string> Row(DbExpression e)
        {
            var row = (DbNewInstanceExpression)e;
            var properties = ((RowType)row.ResultType.EdmType).Properties;
            return row.Arguments.Select((a, i) => Expression(a) + " AS " + Quote(properties[i].Name)).ToList();
        }

        string Aggregate(DbAggregate aggregate)
        {
            var f = (DbFunctionAggregate)aggregate;
            // Only the function name and first argument are written, so a distinct aggregate loses
            // DISTINCT here, while EF6's SQL Server provider writes COUNT(DISTINCT ...).
            return f.Function.Name.ToUpperInvariant() + "(" + Expression(f.Arguments[0]) + ")";
        }

        /// <summary>A comparison or AND/OR.</summary>
        string Binary(DbExpression e, string op)
        {
            var b = (DbBinaryExpression)e;
            return "(" + Expression(b.Left) + " " + op + " " + Expression(b.Right) + ")";
        }

        string Expression(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Property:
                    var property = (DbPropertyExpression)e;
                    return variables[((DbVariableReferenceExpression)property.Instance).VariableName].Column(property.Property.Name);
                case DbExpressionKind.Constant:
                    return Inline(((DbConstantExpression)e).Value) ?? AddConstant(e.ResultType, ((DbConstantExpression)e).Value);
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Null:
                    return "NULL";
                // Only =, <= and >= are written; NotEquals, LessThan and GreaterThan fall through
                // to the NotSupportedException, while EF6's SQL Server provider writes every
                // comparison.
                case DbExpressionKind.Equals: return Binary(e, "=");
                case DbExpressionKind.LessThanOrEquals: return Binary(e, "<=");
                case DbExpressionKind.GreaterThanOrEquals: return Binary(e, ">=");
                case DbExpressionKind.And: return Binary(e, "AND");
                case DbExpressionKind.Or: return Binary(e, "OR");
                case DbExpressionKind.Not:
                    return "(NOT " + Expression(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.IsNull:
                    return "(" + Expression(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Like:
                    var like = (DbLikeExpression)e;
                    var escape = like.Escape is DbConstantExpression c ? "'" + c.Value + "'" : null;
                    return "(" + Expression(like.Argument) + " LIKE " + Expression(like.Pattern) + (escape == null ? "" : " ESCAPE " + escape) + ")";
                case DbExpressionKind.In:
                    var @in = (DbInExpression)e;
                    return "(" + Expression(@in.Item) + " IN (" + string.Join(", ", @in.List.Select(Expression)) + "))";
                case DbExpressionKind.Cast:
                    // Every cast is written AS CHAR whatever target type the tree asks for, while
                    // EF6's SQL Server provider casts to the store type matching the target.
                    return "CAST(" + Expression(((DbCastExpression)e).Argument) + " AS CHAR)";
                case DbExpressionKind.Case:
                    var @case = (DbCaseExpression)e;
                    return "(CASE" + string.Concat(@case.When.Select((w, i) => " WHEN " + Expression(w) + " THEN " + Expression(@case.Then[i])))
                        + " ELSE " + Expression(@case.Else) + " END)";
                case DbExpressionKind.Function:
                    return Function((DbFunctionExpression)e);
            }
            throw new NotSupportedException("MySqlEF6: expression " + e.ExpressionKind);
        }

        static string Inline(object value)
        {
            switch (value)
            {
                case bool b: return b ? "1" : "0";
                case int _: case long _:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                case double d when !double.IsNaN(d) && !double.IsInfinity(d):
                    return d.ToString("R", CultureInfo.InvariantCulture);
            }
            return null;
        }

        string AddConstant(TypeUsage type, object value)
        {
            var name = "const" + Constants.Count;
            Constants.Add(new Constant { Name = name, Type = type, Value = value });
            return "@" + name;
        }

        /// <summary>An EDM canonical function by its MariaDB name.</summary>
        string Function(DbFunctionExpression f)
        {
            // Every function is written as its upper-cased name with its arguments in order, with
            // no per-function mapping, while EF6's SQL Server provider translates many canonical
            // functions into other SQL, such as StartsWith into a LIKE pattern.
            return f.Function.Name.ToUpperInvariant() + "(" + string.Join(", ", f.Arguments.Select(Expression)) + ")";
        }
    }
}
