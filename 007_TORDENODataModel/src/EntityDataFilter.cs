/*
 * Translates a typed predicate over TRecord into a SQL filter fragment and reports which tables
 * the predicate touches. GetIdents walks the expression body and collects the join path of every
 * member access that parses as a field. GenerateFilterString recursively renders binary, unary,
 * member and constant nodes. It resolves field references through the query context and binds
 * every other value as a parameter. Operator spellings come from two static maps filled in the
 * static constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace TORDENO.DataModel {
    public sealed class EntityDataFilter<TRecord> : IDataFilter {
        /// <summary>
        /// Static fields of a generic class exist per closed type, so each TRecord builds its own
        /// copy of these maps.
        /// </summary>
        static Dictionary<ExpressionType, string> f_binary_operators;
        static Dictionary<ExpressionType, string> f_unary_operators;

        Expression<System.Func<TRecord, bool>> f_expression;
        EntityDatabaseDef f_database_def;

        /// <summary>
        /// Создание объекта.
        /// </summary>
        /// <param name="database_def"></param>
        /// <param name="expression"></param>
        public EntityDataFilter(EntityDatabaseDef database_def, Expression<System.Func<TRecord, bool>> expression) {
            if (database_def == null) {
                throw new System.ArgumentNullException(nameof(database_def));
            }

            if (expression == null) {
                throw new System.ArgumentNullException(nameof(expression));
            }

            f_database_def = database_def;
            f_expression = expression;
        }

        static EntityDataFilter() {

            // Создаем переводчик операторов в выражении в операторы SQL.
            f_binary_operators = new Dictionary<ExpressionType, string>();
            f_unary_operators = new Dictionary<ExpressionType, string>();
            f_binary_operators[ExpressionType.Add] = "+";
            f_binary_operators[ExpressionType.AddChecked] = "+";
            f_binary_operators[ExpressionType.And] = "AND";
            f_binary_operators[ExpressionType.AndAlso] = "AND";
            f_binary_operators[ExpressionType.Divide] = "/";
            f_binary_operators[ExpressionType.Equal] = "=";
            f_binary_operators[ExpressionType.GreaterThan] = ">";
            f_binary_operators[ExpressionType.GreaterThanOrEqual] = ">=";
            f_binary_operators[ExpressionType.LessThan] = "<";
            f_binary_operators[ExpressionType.LessThanOrEqual] = "<=";
            f_binary_operators[ExpressionType.Multiply] = "*";
            f_binary_operators[ExpressionType.MultiplyChecked] = "*";
            f_binary_operators[ExpressionType.Or] = "OR";
            f_binary_operators[ExpressionType.OrElse] = "OR";
            f_binary_operators[ExpressionType.Subtract] = "-";
            f_binary_operators[ExpressionType.SubtractChecked] = "-";
            f_binary_operators[ExpressionType.NotEqual] = "!=";

            // Only Not is translated; a Convert around a record field is passed through, other unary
            // nodes fall through to evaluation of the whole node.
            f_unary_operators[ExpressionType.Not] = "NOT";
        }

        /// <summary>
        /// Собирает информацию о необходимых присоединениях.
        /// </summary>
        public TableDefIdent[] GetIdents() {
            // The set drops repeated join paths by TableDefIdent equality, so two conditions
            // reached through the same reference can yield one identity.
            HashSet<TableDefIdent> idents = new HashSet<TableDefIdent>();
            Scan(idents, f_expression.Body);
            return idents.ToArray();
        }

        /// <summary>
        /// Создает строку с фильтром.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="use_alias"></param>
        /// <returns></returns>
        public string GenerateFilterString(IDataQueryContext context, bool use_alias) {
            return InternalGenerateFilterString(f_expression.Body, context, use_alias);
        }

        /// <summary>
        /// Each branch either returns SQL text or falls through to the end, where the whole subtree
        /// is compiled, run in memory and bound as a parameter. Example: x =&gt; x.Price &gt; limit
        /// * 2 gives (&lt;Price field&gt; &gt; (&lt;p1&gt; * &lt;p2&gt;)). The captured limit fails
        /// field parsing and is evaluated, and 2 is a constant.
        /// </summary>
        string InternalGenerateFilterString(Expression expr, IDataQueryContext ctx, bool use_alias) {

            if (expr is BinaryExpression) {
                var be = expr as BinaryExpression;
                string op;

                // A comparison with a literal null becomes IS NULL or IS NOT NULL, because "=
                // NULL" never matches in SQL. This runs before the operator map lookup. Example: x
                // => x.Parent != null gives (<field> IS NOT NULL).
                if (be.NodeType == ExpressionType.Equal || be.NodeType == ExpressionType.NotEqual) {
                    Expression operand = IsNullConstant(be.Right) ? be.Left : IsNullConstant(be.Left) ? be.Right : null;
                    if (operand != null) {
                        return string.Format("({0} {1})",
                            InternalGenerateFilterString(operand, ctx, use_alias),
                            be.NodeType == ExpressionType.Equal ? "IS NULL" : "IS NOT NULL");
                    }
                }

                // Node types absent from the map, such as Modulo or Coalesce, throw here rather
                // than being evaluated locally, even when both sides are constants.
                if (!f_binary_operators.TryGetValue(be.NodeType, out op)) {
                    throw new DataModelException(string.Format("Оператор для {0} не определен.", be.NodeType));
                }

                // Every binary result is wrapped in parentheses, so the nesting of the expression
                // tree survives without any precedence rules.
                return string.Format("({0} {1} {2})",
                    InternalGenerateFilterString(be.Left, ctx, use_alias),
                    op,
                    InternalGenerateFilterString(be.Right, ctx, use_alias));

            }
            else if (expr is UnaryExpression) {
                var ue = expr as UnaryExpression;
                string op;

                // Not renders as "NOT <operand>". A bare bool field gives NOT <field>, and a
                // comparison operand arrives already parenthesized.
                if (f_unary_operators.TryGetValue(ue.NodeType, out op)) {
                    return string.Format("{0} {1}",
                        op,
                        InternalGenerateFilterString(ue.Operand, ctx, use_alias));
                }

                // A Convert over a member chain rooted in the lambda parameter is dropped, so the
                // column is used directly. Any other unary node reaches the evaluation at the end.
                if ((ue.NodeType == ExpressionType.Convert || ue.NodeType == ExpressionType.ConvertChecked)
                    && IsParameterChain(ue.Operand)) {
                    return InternalGenerateFilterString(ue.Operand, ctx, use_alias);
                }

            }
            else if (expr is MemberExpression) {
                var me = expr as MemberExpression;

                // Это может быть или равенство на поле текущей таблицы
                // или веерный path.
                ExpressionParseContext epc = new ExpressionParseContext(f_expression, f_database_def);
                // Parsing starts at this member node. The extra Position == null test requires the
                // parse to consume the whole node. A captured local or a partial match falls
                // through to evaluation as a parameter.
                epc.Position = me;
                JoinWay way;
                FieldDefIdent ident;

                if (ExpressionParsers.ParseField(
                                        epc,
                                        out way,
                                        out ident) && epc.Position == null) {

                    // Парс удался. Выдаем результат.
                    return ctx.GetFieldName(ident, use_alias);

                }

            }
            else if (expr is ConstantExpression) {
                // Constants are bound without passing through Provider.ToSqlValue, unlike the
                // evaluated values at the end.
                return ctx.AddParameter((expr as ConstantExpression).Value);
            }

            // Пытаемся найти значение выражения и если не получаемся - вываливаем эксепшн.
            return ctx.AddParameter(ctx.Provider.ToSqlValue(null, Evaluate(expr)));
        }

        /// <summary>
        /// Only a literal null counts. A captured variable holding null is a MemberExpression, so
        /// x.Name == s renders as (&lt;field&gt; = &lt;param&gt;) with a null parameter.
        /// </summary>
        static bool IsNullConstant(Expression e) {
            return e is ConstantExpression && (e as ConstantExpression).Value == null;
        }

        /// <summary>
        /// True for x.A.B, because the chain ends at the parameter. False for a captured local,
        /// whose chain ends in a constant, and for a static member, whose Expression is null.
        /// </summary>
        static bool IsParameterChain(Expression e) {
            while (e is MemberExpression) {
                e = (e as MemberExpression).Expression;
            }
            return e is ParameterExpression;
        }

        /// <summary>
        /// Builds and compiles a parameterless lambda on every call. A subtree that still refers to
        /// the record parameter cannot compile this way and throws.
        /// </summary>
        static object Evaluate(Expression expr) {
            return Expression.Lambda(expr).Compile().DynamicInvoke();
        }

        /// <summary>
        /// Only unary, binary and member nodes are searched. Fields inside method calls or
        /// conditionals contribute no joins.
        /// </summary>
        void Scan(HashSet<TableDefIdent> idents, Expression expr) {

            if (expr is UnaryExpression) {
                Scan(idents, (expr as UnaryExpression).Operand);
            }
            else if (expr is BinaryExpression) {
                var be = expr as BinaryExpression;
                Scan(idents, be.Left);
                Scan(idents, be.Right);
            }
            else if (expr is MemberExpression) {
                JoinWay way;
                FieldDefIdent ident;
                ExpressionParseContext epc = new ExpressionParseContext(f_expression, f_database_def);

                epc.Position = expr;

                // Every link of the parsed join path is added, not just the last table.
                if (ExpressionParsers.ParseField(epc, out way, out ident)) {
                    foreach (var iway in way) {
                        idents.Add(iway);
                    }
                }
            }
        }
    }
}
