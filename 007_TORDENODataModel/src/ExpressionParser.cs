using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Содержит данные о контексте разбора выражения.
    /// </summary>
    class ExpressionParseContext : ICloneable
    {
        #region Свойства объекта.

        // Текущая позиция в выражении.
        public Expression Position { get; set; }

        // Выражение для разбора.
        public LambdaExpression MainExpression { get; private set; }

        // Определение базы данных.
        public EntityDatabaseDef DatabaseDef { get; private set; }

        #endregion Свойства объекта.

        #region Секция открытых методов.

        /// <summary>
        /// Создаёт контекст разбора выражения.
        /// </summary>
        /// <param name="expression">Выражение для разбора.</param>
        public ExpressionParseContext(LambdaExpression expression, EntityDatabaseDef database_def)
        {
            if (expression == null) throw new ArgumentNullException("expression");
            if (database_def == null) throw new ArgumentNullException("database_def");
            DatabaseDef = database_def;
            MainExpression = expression;
            Position = expression.Body;
        }

        // Создаёт копию контекста разбора.
        public virtual ExpressionParseContext MakeCopy()
        {
            // The copy shares the expression and database definition; only Position is separate,
            // so a failed parse leaves the caller's position as it was.
            return new ExpressionParseContext(MainExpression, DatabaseDef) { Position = Position };
        }

        // Интерфейс ICloneable.
        public object Clone() { return MakeCopy(); }

        #endregion Секция открытых методов.
    }

    // Класс, реализующий логику разбора выражения.
    static class ExpressionParsers
    {
        // Разбор поля.
        public static bool ParseField(ExpressionParseContext ctx, out JoinWay way, out FieldDefIdent fdi)
        {
            if (ctx == null) throw new ArgumentNullException("ctx");
            fdi = null;
            way = null;

            // Сначала определяем, что выражение это MemberExpression.
            if (!(ctx.Position is MemberExpression))
                return false;
            MemberExpression mexpr = ctx.Position as MemberExpression;

            // Проверяем, что также есть DeclaringTypeCalling, мало ли что.
            if (mexpr.Expression == null)
                return false;

            // Создаём копию контекста и сдвигаем её вглубь выражения, таким образом удаляя ключ.
            ExpressionParseContext ctx2 = ctx.MakeCopy();

            // Определяем, не выражение ли на ключ мастер-таблицы с имеемым полем.
            if (ParseKey(ctx2))
                mexpr = mexpr.Expression as MemberExpression; // Если да, то корректируем указатель на выражение доступа до ключа.
            else ctx2.Position = mexpr.Expression; // Иначе позиция ctx2 начинается с выражения доступа к полю.

            // Определяем выражение доступа до таблицы.
            if (!ParseSelector(ctx2, out way)) return false;

            // Вычисляем идентификатор определения поля.
            TableDefIdent tdi = way.First();
            // Only the first table of the way is searched, which is the innermost table the field
            // belongs to.
            EntityFieldDef fd = ((EntityTableDef)tdi.TableDef).FieldDefs.OfType<EntityFieldDef>().SingleOrDefault(i => ReflectionTools.MembersEquals(i.Property, mexpr.Member));
            if (fd == null) throw new DataModelException("Определение поля не найдено");
            // The field ident comes from the table ident, so the field is tied to its place in the
            // join.
            fdi = tdi.FieldDefIdents[fd.Index];

            // Успешное переопределение нового положения поля в выражении.
            ctx.Position = ctx2.Position;

            // Возвращаем успешный разбор выражения.
            return true;
        }

        // Разбор ключа на таблицу-мастер.
        private static bool ParseKey(ExpressionParseContext ctx)
        {
            if (ctx == null) throw new ArgumentNullException("ctx");
            if (!(ctx.Position is MemberExpression))
                return false;
            MemberExpression mexpr = ctx.Position as MemberExpression;
            if (!(mexpr.Expression is MemberExpression))
                return false;
            MemberExpression tbl_expr = mexpr.Expression as MemberExpression;

            // Определение хозяина выражения.
            Type tbl_ref_type = tbl_expr.Type;
            // Only EntityMasterReference instances are treated as keys; other generic wrappers are
            // left for the plain field parse.
            if (!tbl_ref_type.IsConstructedGenericType || !tbl_ref_type.GetGenericTypeDefinition().Equals(typeof(EntityMasterReference<,>)))
                return false;
            PropertyInfo pi_key = tbl_ref_type.GetProperty("Key"); // Тут со значением ссылки разбираться не надо.
            PropertyInfo pi_tkey = tbl_ref_type.GetProperty("TypedKey"); // Тут со значением ссылки разбираться не надо.
            // Both Key and TypedKey mean the same key column.
            if (!ReflectionTools.MembersEquals(pi_key, mexpr.Member) && !ReflectionTools.MembersEquals(pi_tkey, mexpr.Member))
                return false;

            // Успешное переопределение нового положения поля в выражении.
            ctx.Position = tbl_expr.Expression;

            // Возвращаем успешный разбор выражения.
            return true;
        }

        // Разбор выражения доступа до таблицы, возвращает объединение таблиц.
        private static bool ParseSelector(ExpressionParseContext ctx, out JoinWay way)
        {
            if (ctx == null) throw new ArgumentNullException("ctx");
            way = null;

            // Сначала проверим не находимся ли мы на входной переменной первого уровня.
            TableDefIdent tdi;
            // The lambda parameter ends the recursion and becomes the last table of the way.
            if (ParseArgument(ctx, out tdi))
            {
                way = new JoinWay();
                way.Add(tdi);
                return true;
            }

            // Всё остальное - должен быть внутренний доступ до поля.
            if (!(ctx.Position is MemberExpression))
                return false;
            MemberExpression mexpr = ctx.Position as MemberExpression;

            // Проверяем, что также есть DeclaringTypeCalling.
            if (mexpr.Expression == null)
                return false;

            // Следующее выражение должно быть выражением определения таблицы.
            if (!(mexpr.Expression is MemberExpression))
                return false;

            // Имя свойства должно быть Selector.
            if (mexpr.Member.Name != "Selector")
                return false;

            // Определение мастер таблицы.
            MemberExpression table_expr = mexpr.Expression as MemberExpression;
            Type record_type = mexpr.Type;
            // The table property must be EntityTable of exactly the selected record type.
            if (!table_expr.Type.Equals(typeof(EntityTable<>).MakeGenericType(record_type)))
                return false;
            // Exactly one table must use this record type; otherwise Single throws instead of
            // returning false.
            EntityTableDef table_def = ctx.DatabaseDef.TableDefs.OfType<EntityTableDef>().Single(i => i.RecordType.Equals(record_type));

            // Создаём копию контекста и выполняем разбор.
            ExpressionParseContext ctx2 = ctx.MakeCopy();
            ctx2.Position = table_expr.Expression;
            JoinWay master_way;
            if (!ParseSelector(ctx2, out master_way))
                return false;

            // Последняя определённая таблица в дороге должна быть таблицей-мастером или тем, что вложено в неё.
            EntityNestedTable ent = ((EntityTableDef)master_way.First().TableDef).NestedTables.OrderedList.Single(i => ReflectionTools.MembersEquals(i.Property, table_expr.Member));
            if (ent.NestedTableDef != table_def)
                throw new DataModelException("Определение таблицы пути не соответствует рекурсивной цепочке.");

            // Вычисляем идентификатор поля связывания.
            way = new JoinWay();
            // The nested table goes at the front, so the first item is always the innermost table
            // and the last is the lambda parameter.
            way.Add(new TableDefIdent(ent.NestedTableDef, ent.ReferenceFieldDef));

            // Добавление идентификатора связанной таблицы к объединению.
            foreach (TableDefIdent wtdi in master_way)
                way.Add(wtdi);

            // Успешное переопределение нового положения поля в выражении.
            ctx.Position = ctx2.Position;

            // Возвращаем успешный разбор выражения.
            return true;
        }

        // Разбор выражения доступа до таблицы.
        private static bool ParseArgument(ExpressionParseContext ctx, out TableDefIdent tdi)
        {
            tdi = null;
            // Проверяем, что текущее положение выражения указывает на ParameterExpression.
            if (!(ctx.Position is ParameterExpression))
                return false;
            ParameterExpression pexpr = ctx.Position as ParameterExpression;

            // Проверяем, что переменная является входным параметром.
            if (!ctx.MainExpression.Parameters.Any(i => i.Name == pexpr.Name))
                return false;

            // Возвращаем определение таблицы по типу записи.
            EntityTableDef table_def = ctx.DatabaseDef.TableDefs.OfType<EntityTableDef>().Single(i => i.RecordType.Equals(pexpr.Type));
            tdi = new TableDefIdent(table_def, null);
            // A null position marks that nothing remains to be parsed.
            ctx.Position = null;
            return true;
        }
    }
}
