/*
 * Lets callers work with a plain `TRecord` class and lambda expressions instead of untyped base
 * records. Inserts and updates wrap the object in an `EntityRecord<TRecord>` bound to this table
 * and pass it to the base class. Predicate lambdas become `EntityDataFilter` objects built against
 * the database definition. Field-selecting lambdas are parsed by `ExpressionParsers` into field
 * identifiers, which feed sorting, aggregates and contains filters. Query results come back
 * wrapped in `EntityCompiledQuery<TRecord>`, and the static selector property is resolved once for
 * each closed generic type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Linq.Expressions;
using System.Reflection;

namespace TORDENO.DataModel
{
    public sealed class EntityTable<TRecord> : BaseEntityTable where TRecord : class
    {
        #region Static fields and properties

        /// <summary>
        /// Static fields of a generic class are separate for each `TRecord`, so each closed type
        /// caches its own `PropertyInfo` for its own `Selector` property.
        /// </summary>
        private static PropertyInfo f_selector_property;

        public static Type StaticRecordType 
        { 
            get 
            { 
                return typeof(TRecord); 
            } 
        }

        #endregion

        #region Properties

        public override Type RecordType 
        { 
            get 
            { 
                return typeof(TRecord); 
            }  
        }

        public override PropertyInfo SelectorProperty 
        { 
            get 
            { 
                return f_selector_property; 
            } 
        }

        /// <summary>
        /// The getter always throws, so this property is never meant to be read at run time; only
        /// its `PropertyInfo`, exposed through `SelectorProperty`, is meant to be used.
        /// </summary>
        public TRecord Selector
        {
            get
            {
                throw new NotImplementedException("Данное свойство предназначено только для использования внутри ExprSelect.");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Runs once per `TRecord` before first use. The lookup is by the literal name "Selector",
        /// so renaming that property without changing this string leaves `SelectorProperty` null.
        /// </summary>
        static EntityTable()
        {
            f_selector_property = typeof(EntityTable<TRecord>).GetProperty("Selector");
        }

        public EntityTable(EntityTableDef defination) 
            : base(defination)
        {
        }

        /// <summary>
        /// Binds the table to a parent record through a reference field; `InsertOrUpdate` later
        /// copies the parent's key into that field.
        /// </summary>
        public EntityTable(EntityTableDef defination, FieldDef reference_field_def, Record referenced_record)
            : base(defination, reference_field_def, referenced_record)
        {
        }

        #endregion

        #region Methods
        #region Base overrides

        /// <summary>
        /// `TRecord` is constrained to a class, so `default(TRecord)` is null and the new record
        /// receives no caller object; what its `Value` holds afterwards is up to `EntityRecord`.
        /// </summary>
        public override Record CreateRecord()
        {
            return new EntityRecord<TRecord>(this, default(TRecord));
        }

        #endregion
        #region Specific methods

        public TRecord CreateEntityRecord()
        {
            // `CreateRecord` here always builds an `EntityRecord<TRecord>`, so the `as` cast
            // succeeds; the extra cast through `Object` converts `Value` to `TRecord`.
            return (TRecord)(Object)(CreateRecord() as EntityRecord<TRecord>).Value;
        }

        /// <summary>
        /// Shared guard for the typed write methods, so a null object is rejected before any
        /// `EntityRecord` wrapper is built.
        /// </summary>
        private static void CheckRecord(TRecord record)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }
        }

        #endregion
        #region Insert, update and insert-or-update methods

        /// <summary>
        /// `new` hides the base method rather than overriding it, so this typed version is chosen
        /// only when the static type of the caller's reference is `EntityTable&lt;TRecord&gt;`.
        /// </summary>
        public new Object Insert(TRecord record)
        {
            CheckRecord(record);
            var typed_record = new EntityRecord<TRecord>(this, record);
            return base.Insert(typed_record);
        }

        public new Boolean Update(TRecord record)
        {
            CheckRecord(record);
            var typed_record = new EntityRecord<TRecord>(this, record);
            return base.Update(typed_record);
        }

        /// <summary>
        /// Unlike `Insert` and `Update`, this method links the row to the parent record when the
        /// table was built with the three-argument constructor; otherwise the reference field keeps
        /// whatever the object holds.
        /// </summary>
        public new void InsertOrUpdate(TRecord record)
        {
            CheckRecord(record);
            var typed_record = new EntityRecord<TRecord>(this, record);

            if (ReferencedRecord != null)
                typed_record[ReferenceFieldDef.Index].Value = ReferencedRecord.PrimaryKey;

            base.InsertOrUpdate(typed_record);
        }

        #endregion
        #region Delete methods

        /// <summary>
        /// Converts the predicate into a filter through `Filter` and returns the count given by the
        /// base `Delete`.
        /// </summary>
        public new Int32 Delete(Expression<Func<TRecord, bool>> expr)
        {
            return base.Delete(Filter(expr));
        }

        #endregion
        #region Filter methods

        public IDataFilter Filter(Expression<Func<TRecord, bool>> expr)
        {
            return new EntityDataFilter<TRecord>((EntityDatabaseDef)(Object)Database.Defination, expr);
        }

        /// <summary>
        /// The first lambda picks the field to test and the optional second one narrows the inner
        /// rows; passing no second lambda gives `ContainsDataFilter` a null inner filter.
        /// </summary>
        public IDataFilter ContainsFilter<TField>(Expression<Func<TRecord, TField>> ref_field_expr, Expression<Func<TRecord, Boolean>> expr = null)
        {
            FieldDef ref_field_def = GetFieldIdent<TField>(ref_field_expr).FieldDef;
            IDataFilter typed_expr = (expr != null) ? Filter(expr) : null;
            return new ContainsDataFilter(ref_field_def, typed_expr);
        }

        #endregion
        #region Select methods

        public new EntityCompiledQuery<TRecord> Select(SelectQuery query)
        {
            return new EntityCompiledQuery<TRecord>(base.Select(query));
        }

        /// <summary>
        /// A null predicate means no filter at all, so only the sorters (typically built with `Asc`
        /// and `Desc`) reach the base query.
        /// </summary>
        public EntityCompiledQuery<TRecord> Select(Expression<Func<TRecord, bool>> expr, params SortFieldIdentInfo[] sorters)
        {
            IDataFilter data_filter = (expr != null) ? new EntityDataFilter<TRecord>((EntityDatabaseDef)(Object)Database.Defination, expr) : null;
            return new EntityCompiledQuery<TRecord>(base.Select(data_filter, sorters));
        }

        /// <summary>
        /// The filter is built for another entity type, `TSelectRecord`, while the rows returned
        /// stay typed as `TRecord`.
        /// </summary>
        public EntityCompiledQuery<TRecord> Select<TSelectRecord>(Expression<Func<TSelectRecord, bool>> expr, params SortFieldIdentInfo[] sorters)
        {
            IDataFilter data_filter = (expr != null) ? new EntityDataFilter<TSelectRecord>((EntityDatabaseDef)(Object)Database.Defination, expr) : null;
            return new EntityCompiledQuery<TRecord>(base.Select(data_filter, sorters));
        }

        public EntityCompiledQuery<TRecord> Select(params Object[] parts)
        {
            return new EntityCompiledQuery<TRecord>(base.Select(parts));
        }

        public EntityCompiledQuery<TRecord> SelectWithAutoSort()
        {
            // The auto sorters are boxed into an `Object[]` so the call binds to the `params
            // Object[]` overload of `Select`.
            return Select(Defination.GetAutoSorters().OfType<Object>().ToArray());
        }

        public TRecord GetByKey(Object key)
        {
            // Wrapping the key filter in an explicit `Object[]` picks the parts overload; the
            // result is null when no row matches.
            return Select(new Object[] { PrimaryKeyFilter(key) }).SingleOrDefault();
        }

        #endregion

        #region Переопределённые методы выборки

        /// <summary>
        /// Lets code holding only a `BaseEntityTable` reach the typed query without knowing
        /// `TRecord`.
        /// </summary>
        public override BaseEntityCompiledQuery TypedSelect(params Object[] parts)
        {
            return Select(parts);
        }

        public override BaseEntityCompiledQuery TypedSelectWithAutoSort()
        {
            return SelectWithAutoSort();
        }

        #endregion
        #region Агрегатные функции

        /// <summary>
        /// A missing field selector is rejected up front, while a missing filter simply means every
        /// row is counted.
        /// </summary>
        public Int32 Count<TField>(Expression<Func<TRecord, TField>> field_selector, Expression<Func<TRecord, Boolean>> filter = null)
        {
            if (field_selector == null)
                throw new ArgumentNullException("field_selector");

            return base.Count(GetFieldIdent<TField>(field_selector).FieldDef, (filter != null) ? Filter(filter) : null);
        }

        public TField Sum<TField>(Expression<Func<TRecord, TField>> field_selector, Expression<Func<TRecord, Boolean>> filter = null)
        {
            if (field_selector == null)
                throw new ArgumentNullException("field_selector");

            var sum = base.Sum(GetFieldIdent<TField>(field_selector).FieldDef, (filter != null) ? Filter(filter) : null);
            // A null base result yields `default(TField)`, for example 0 for an `Int32` field. A
            // non-null result is converted with `Convert.ChangeType`; if the base returned the
            // `Decimal` 7.5 for an `Int32` field, the conversion rounds it to 8.
            return (sum != null) ? (TField)Convert.ChangeType(sum, typeof(TField)) : default(TField);
        }

        public TField Avg<TField>(Expression<Func<TRecord, TField>> field_selector, Expression<Func<TRecord, Boolean>> filter = null)
        {
            if (field_selector == null)
                throw new ArgumentNullException("field_selector");

            var avg = base.Avg(GetFieldIdent<TField>(field_selector).FieldDef, (filter != null) ? Filter(filter) : null);
            // Same null and conversion handling as `Sum`, applied to the average.
            return (avg != null) ? (TField)Convert.ChangeType(avg, typeof(TField)) : default(TField);
        }

        public TField Min<TField>(Expression<Func<TRecord, TField>> field_selector, Expression<Func<TRecord, Boolean>> filter = null)
        {
            if (field_selector == null)
                throw new ArgumentNullException("field_selector");

            var min = base.Min(GetFieldIdent<TField>(field_selector).FieldDef, (filter != null) ? Filter(filter) : null);
            // Same null and conversion handling as `Sum`, applied to the minimum.
            return (min != null) ? (TField)Convert.ChangeType(min, typeof(TField)) : default(TField);
        }

        public TField Max<TField>(Expression<Func<TRecord, TField>> field_selector, Expression<Func<TRecord, Boolean>> filter = null)
        {
            if (field_selector == null)
                throw new ArgumentNullException("field_selector");

            var max = base.Max(GetFieldIdent<TField>(field_selector).FieldDef, (filter != null) ? Filter(filter) : null);
            // Same null and conversion handling as `Sum`, applied to the maximum.
            return (max != null) ? (TField)Convert.ChangeType(max, typeof(TField)) : default(TField);
        }

        #endregion
        #region Методы для created sorters

        /// <summary>
        /// Parses a field lambda against the database definition and reports the join path through
        /// `way`. The parse fails if the lambda is not recognised at all, or if `context.Position`
        /// is left non-null because part of the expression was not consumed.
        /// </summary>
        public FieldDefIdent GetFieldIdent<TField>(Expression<Func<TRecord, TField>> expr, out JoinWay way)
        {
            var context = new ExpressionParseContext(expr, (EntityDatabaseDef)(Object)Defination.DatabaseDef);

            FieldDefIdent fdi;
            if (!ExpressionParsers.ParseField(context, out way, out fdi))
                throw new DataModelException(String.Format("Не удалось создать идентификатор поля для {0}.", expr));

            if (context.Position != null)
                throw new DataModelException(String.Format("Не удалось обработать {0}.", context.Position));

            return fdi;
        }

        public FieldDefIdent GetFieldIdent<TField>(Expression<Func<TRecord, TField>> expr)
        {
            JoinWay way;
            return GetFieldIdent<TField>(expr, out way);
        }

        /// <summary>
        /// Builds an ascending sort item that keeps the join path, so a field reached through a
        /// reference can still be ordered.
        /// </summary>
        public SortFieldIdentInfo Asc<TValue>(Expression<Func<TRecord, TValue>> expr)
        {
            JoinWay way;
            return new SortFieldIdentInfo(GetFieldIdent<TValue>(expr, out way), SortOrder.Ascending, way);
        }

        public SortFieldIdentInfo Desc<TValue>(Expression<Func<TRecord, TValue>> expr)
        {
            JoinWay way;
            return new SortFieldIdentInfo(GetFieldIdent<TValue>(expr, out way), SortOrder.Descending, way);
        }
        #endregion
        #region Реализация методов для FieldDefExprConverter

        /// <summary>
        /// Accepts only a direct property access on the lambda parameter, such as `r =&gt; r.Name`.
        /// A nested access like `r =&gt; r.Parent.Name` is rejected because its inner expression is
        /// a member access, not the parameter.
        /// </summary>
        public EntityFieldDef GetFieldDef(Expression<Func<TRecord, Object>> expr)
        {
            if (expr == null)
                throw new ArgumentNullException("expr");

            var field_expr = expr.Body;

            // Выделим выражение из конвертирования, если это необходимо
            if (field_expr.NodeType == ExpressionType.Convert)
                field_expr = ((UnaryExpression)field_expr).Operand;

            if (field_expr.NodeType != ExpressionType.MemberAccess)
                throw new ArgumentOutOfRangeException("expr");

            var me = (MemberExpression)field_expr;
            if (me.Expression.NodeType != ExpressionType.Parameter)
                throw new ArgumentOutOfRangeException("expr");

            // The match is made by reflected member rather than by name; if two field definitions
            // share one member, `SingleOrDefault` throws instead of choosing one.
            var field_def = Defination.FieldDefs.OrderedList.OfType<EntityFieldDef>().SingleOrDefault(i => ReflectionTools.MembersEquals(i.Property, me.Member));
            if (field_def == null)
                throw new KeyNotFoundException(String.Format("Не найдено определение поля для {0} в {1}.", me.Member, this.Defination));

            return field_def;
        }

        #endregion

        #endregion
    }
}
