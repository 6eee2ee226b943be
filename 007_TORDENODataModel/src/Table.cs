using System;
using System.Collections.Generic;
using System.Linq;
using static TORDENO.DataModel.DataFilters;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Таблица в базе данных.
    /// </summary>
    public abstract class Table : DBNamedObject
    {

        /// <summary>
        /// Описатель ссылочного поля в ссылающейся таблице.
        /// </summary>
        public FieldDef ReferenceFieldDef { get; private set; }

        /// <summary>
        /// Запись на которую указывает ссылающаяся таблица.
        /// </summary>
        public Record ReferencedRecord { get; private set; }

        /// <summary>
        /// Описатель таблицы.
        /// </summary>
        public TableDef Defination { get; private set; }

        /// <summary>
        /// Владелец таблицы.
        /// </summary>
        public Database Database { get { return (Database)Owner; } }

        /// <summary>
        /// Имя таблицы.
        /// </summary>
        public override string Name { get { return this.Defination.Name; } }

        /// <summary>
        /// Создать запись основанную на данной таблице.
        /// </summary>
        /// <returns>Новая запись.</returns>
        public abstract Record CreateRecord();
        
        /// <summary>
        /// Создать таблицу.
        /// </summary>
        /// <param name="defination">Описатель таблицы.</param>
        protected Table(TableDef defination)
            : base(null)
        {
            // Every table needs a definition, because Name and all key and field checks read from
            // it.
            if (defination == null) throw new ArgumentNullException("defination");

            this.Defination = defination;
        }

        /// <summary>
        /// Создать таблицу ссылающуюся на запись.
        /// </summary>
        /// <param name="defination">Описатель таблицы.</param>
        /// <param name="reference_field_def">Описатель ссылочного поля.</param>
        /// <param name="referenced_record">Ссылаемая запись.</param>
        protected Table(TableDef defination, FieldDef reference_field_def, Record referenced_record)
            : this(defination)
        {
            if (reference_field_def == null) throw new ArgumentNullException("reference_field_def");
            // The field must be a reference, and when a record is given it must belong to the
            // table that the field points to; a null record is allowed and simply turns the parent
            // scoping off.
            if (!reference_field_def.IsReference || (referenced_record != null && reference_field_def.MasterTableDef != referenced_record.Defination)) throw new ArgumentOutOfRangeException("reference_field_def");

            this.ReferenceFieldDef = reference_field_def;
            this.ReferencedRecord = referenced_record;
        }

        /// <summary>
        /// Задать владельца таблицы.
        /// </summary>
        /// <param name="owner">Владелец.</param>
        public override void SetOwner(DBObject owner)
        {
            // A null owner is allowed so the table can be detached; any other owner must be a
            // Database, since the Database property casts Owner to it.
            if (owner != null && (!(owner is Database)))
            {
                throw new DBObjectEception(this, "Владелец должен быть Database.");
            }
            base.SetOwner(owner);
        }

        /// <summary>
        /// Провести проверку записи.
        /// </summary>
        /// <param name="record">Запись.</param>
        private void CheckRecord(Record record)
        {

            if (record == null) throw new ArgumentNullException("record");
            // The record is matched by reference to the same definition object, not by name.
            if (record.Defination != this.Defination) throw new ArgumentException(String.Format("Данная запись не относится к таблице {0}.", this.Defination), "record");

        }

        /// <summary>
        /// Вставить данные в таблицу.
        /// </summary>
        /// <param name="record">Запись для вставки.</param>
        /// <returns>Ключ записи в таблице.</returns>
        public object Insert(Record record)
        {
            CheckRecord(record);
            CheckPrimaryKey(record);
            return Database.Provider.Insert(record);
        }

        /// <summary>
        /// Проверить первичный ключ.
        /// </summary>
        /// <param name="record">Запись.</param>
        private void CheckPrimaryKey(Record record)
        {
            var ak = this.Defination.AllowedKeys;
            // The check runs only when the table has a primary key and an allowed-key list; with
            // either missing, any key is accepted.
            if (this.Defination.PrimaryKey != null && ak != null && !ak.Contains(record.PrimaryKey))
            {
                throw new System.InvalidOperationException(string.Format("{0}: Ключ не входит в диапазон разрешенных значений.", "Table"));
            }
        }

        /// <summary>
        /// Вставить или обновить запись.
        /// </summary>
        /// <param name="record">Запись.</param>
        public void InsertOrUpdate(Record record)
        {
            CheckRecord(record);
            CheckPrimaryKey(record);
            // In a scoped table the reference column is overwritten with the parent's primary key,
            // so a saved row always stays linked to that parent. Insert and Update do not do this.
            if (this.ReferencedRecord != null && this.ReferenceFieldDef != null)
            {
                record[ReferenceFieldDef.Index].Value = this.ReferencedRecord[this.ReferencedRecord.Table.Defination.PrimaryKey.Index].Value;
            }
            Database.Provider.InsertOrUpdate(record);
        }

        /// <summary>
        /// Обновить запись в таблице.
        /// </summary>
        /// <param name="record">Запись.</param>
        public bool Update(Record record)
        {
            CheckRecord(record);
            CheckPrimaryKey(record);
            return Database.Provider.Update(record);

        }

        /// <summary>
        /// Удалить данные.
        /// </summary>
        /// <param name="filter">Фильтр данных. NULL при условии, что таблица ссылочная - удаляются записи ТОЛЬКО ЭТОЙ ССЫЛОЧНОЙ ТАБЛИЦЫ.</param>
        public int Delete(IDataFilter filter = null)
        {
            // An unscoped table refuses a delete with no filter; a scoped table with no filter
            // deletes only the rows that point at its parent record.
            if (filter == null && this.GetReferenceFilter() == null) throw new ArgumentNullException("filter", "Полное удаление данных из таблицы запрещено.");

            return Database.Provider.Delete(this, this.GetSummaryFilter(filter));
        }

        #region Высокоуровневые выборки
        /// <summary>
        /// Получить фильтр по первичному ключу.
        /// </summary>
        /// <param name="key">Первичный ключ.</param>
        /// <returns>Фильтр.</returns>
        public IDataFilter PrimaryKeyFilter(object key)
        {
            if (key == null) throw new ArgumentNullException("key");
            if (Defination.PrimaryKey == null) throw new DataModelException("Таблица не имеет первичного ключа.");

            return new Equals(this.Defination.PrimaryKey.CreateIdent(), key);
        }

        /// <summary>
        /// Получить фильтр для ссылающейся таблицы.
        /// </summary>
        /// <returns>Фильтр для ссылающейся таблицы.</returns>
        public IDataFilter GetReferenceFilter()
        {
            // Without both the reference field and the parent record there is no scoping, and the
            // callers then use only the user filter.
            if (this.ReferenceFieldDef == null || this.ReferencedRecord == null) return null;

            var tdi = new TableDefIdent(this.Defination, null);
            // The filter compares the reference column with the parent record's primary key value.
            return new Equals(tdi.FieldDefIdents[this.ReferenceFieldDef.Index], this.ReferencedRecord[ReferencedRecord.Table.Defination.PrimaryKey.Index].Value);
        }

        /// <summary>
        /// Получить финальный фильтр для поиска данных.
        /// </summary>
        /// <param name="filter">Пользовательский фильтр.</param>
        /// <returns>Финальный фильтр</returns>
        protected virtual IDataFilter GetSummaryFilter(IDataFilter filter)
        {
            var rf = this.GetReferenceFilter();
            if (filter == null && rf == null) return null;
            if (filter != null && rf == null) return filter;
            if (filter == null && rf != null) return rf;
            // When both filters exist the parent scope is combined with And, so the user filter
            // can never widen the result beyond the parent's rows.
            return new And(rf, filter);
        }

        /// <summary>
        /// Получить данные по первичному ключу.
        /// </summary>
        /// <param name="key">Первичный ключ.</param>
        /// <returns>Запись.</returns>
        public Record GetByKey(object key)
        {
            // SingleOrDefault returns null when no row matches and throws if more than one row
            // shares the key.
            return this.Select(this.PrimaryKeyFilter(key)).SingleOrDefault();
        }
        #endregion
        #region Построение выборок
        /// <summary>
        /// Получить идентификатор описателя таблицы.
        /// </summary>
        /// <param name="make_master">true - создать идентификатор ссылающейся таблицы.</param>
        /// <returns>Идентификатор.</returns>
        public TableDefIdent GetTableIdent(bool make_master)
        {
            // Passing make_master=true drops the reference field, so the identifier covers the
            // whole table rather than the scoped one.
            return new TableDefIdent(Defination, make_master ? null : this.ReferenceFieldDef);
        }

        /// <summary>
        /// Получить идентификатор поля.
        /// </summary>
        /// <param name="fd">Описатель поля.</param>
        /// <param name="make_master">true - создать идентификатор поля ссылающейся таблицы.</param>
        /// <returns>Идентификатор.</returns>
        public FieldDefIdent GetFieldIdent(FieldDef fd, bool make_master)
        {
            if (fd == null) throw new ArgumentNullException("fd");
            if (fd.TableDef != this.Defination) throw new ArgumentOutOfRangeException("fd");

            // Single requires exactly one identifier for this field in the table identifier.
            return GetTableIdent(make_master).FieldDefIdents.Single(i => i.FieldDef == fd);
        }

        /// <summary>
        /// Получить идентификатор поля.
        /// </summary>
        /// <param name="field_name">Имя поля.</param>
        /// <param name="make_master">true - создать идентификатор поля ссылающейся таблицы.</param>
        /// <returns>Идентификатор.</returns>
        public FieldDefIdent GetFieldIdent(string field_name, bool make_master)
        {
            return this.GetFieldIdent(this.Defination.FieldDefs[field_name], make_master);
        }
        #endregion
        #region Выборки данных
        /// <summary>
        /// Выполнить выборку данных.
        /// </summary>
        /// <param name="query">Запрос.</param>
        /// <returns>Набор записей.</returns>
        public CompiledQuery Select(SelectQuery query)
        {
            if (query == null) throw new ArgumentOutOfRangeException("query");
            // A query built for another table would run under this table's parent scope, so it is
            // rejected.
            if (query.Table != this) throw new ArgumentOutOfRangeException("query");

            // The filter is replaced in place; running the same query object through Select again
            // adds the parent scope a second time.
            query.Filter = this.GetSummaryFilter(query.Filter);

            if (!query.IsPrepared) query.Prepare();

            return Database.Provider.Select(query);
        }

        /// <summary>
        /// Выполнить выборку данных.
        /// </summary>
        /// <param name="filter">Фильтр.</param>
        /// <param name="sorters">Сортировщики</param>
        /// <returns>Набор записей.</returns>
        public CompiledQuery Select(IDataFilter filter = null, params SortFieldIdentInfo[] sorters)
        {
            SelectQuery query = new SelectQuery(this, null);
            query.Filter = filter;
            if (sorters != null) query.SortFields.AddRange(sorters);
            return this.Select(query);
        }

        /// <summary>
        /// Выполнить выборку данных.
        /// </summary>
        /// <param name="parts">Набор частей запроса.</param>
        /// <returns>Набор записей.</returns>
        /// <remarks>Используемые объекты: IDataFilter, SortFieldIdentInfo, IQueryPostProcessor, массив QueryInstruction
        /// или одна QueryInstruction</remarks>
        public CompiledQuery Select(params System.Object[] parts)
        {
            SelectQuery query = new SelectQuery(this, null);
            if (parts != null && parts.Length > 0)
            {
                List<IDataFilter> filters = new List<IDataFilter>();
                bool iq_single = false;
                bool iq_multi = false;
                foreach (var part in parts)
                {
                    // A post-processor is checked first and the chain then goes on without else,
                    // so an object that is also a filter or sorter is used in both roles.
                    if (part is IQueryPostProcessor)
                    {
                        if (query.PostProcessor != null) throw new InvalidOperationException("Table: Постобработчик запроса уже установлен.");
                        query.PostProcessor = (IQueryPostProcessor)part;
                    }
                    if (part is IDataFilter)
                    {
                        filters.Add((IDataFilter)part);
                    }
                    else if (part is SortFieldIdentInfo)
                    {
                        query.SortFields.Add((SortFieldIdentInfo)part);
                    }
                    else if (part is QueryInstruction)
                    {
                        var inst = (QueryInstruction)part;
                        if (iq_multi) throw new InvalidOperationException("Table.Select: Уже был указан массив инструкций.");

                        // An instruction marked IsOnly replaces any earlier instruction of the
                        // same type instead of adding to it.
                        if (inst.IsOnly)
                        {
                            query.Instructions.RemoveAll(i => i.GetType() == inst.GetType());
                        }

                        query.Instructions.Add(inst);
                        iq_single = true;
                    }
                    else if (part is QueryInstruction[])
                    {
                        if (iq_single || iq_multi) throw new InvalidOperationException("Table.Select: Можно указывать массив инструкций или несколько инструкций.");

                        var arr = (QueryInstruction[])part;

                        // Within an array, instructions marked IsOnly may appear at most once per
                        // type.
                        if (arr.Where(i => i.IsOnly).GroupBy(i => i.GetType()).Any(i => i.Count() > 1)) throw new InvalidOperationException("Table.Select: Уникальная инструкция дублирована.");

                        // An array fully replaces the instruction list, default instructions
                        // included; single instructions are added on top of the defaults.
                        query.IncludeDefaultInstructions = false;
                        query.Instructions.Clear();
                        query.Instructions.AddRange(arr);
                        iq_multi = true;
                    }
                    else if (part != null && !(part is IQueryPostProcessor))
                    {
                        throw new ArgumentOutOfRangeException("parts");
                    }
                }
                // All filter parts are joined with And, so passing two filters keeps only rows
                // that match both.
                if (filters.Count > 0) query.Filter = new And(filters.ToArray());
            }
            return this.Select(query);
        }

        /// <summary>
        /// Выполнить выборку с сортировкой по умолчанию.
        /// </summary>
        /// <returns>Набор записией.</returns>
        public CompiledQuery SelectWithAutoSort()
        {
            return this.Select(Defination.GetAutoSorters());
        }

        /// <summary>
        /// Выполнить агрегатную функцию.
        /// </summary>
        /// <param name="query">Запрос.</param>
        /// <returns>Результат.</returns>
        public object Aggregate(AggregateQuery query)
        {
            if (query == null) throw new ArgumentNullException("query");

            query.Filter = this.GetSummaryFilter(query.Filter);

            if (!query.IsPrepared) query.Prepare();

            return Database.Provider.Aggregate(query);
        }

        /// <summary>
        /// Подсчет числа записей.
        /// </summary>
        /// <param name="field_def">Поле для подсчета (NULL - подсчет по всем записям).</param>
        /// <param name="filter">Фильтр для подсчета.</param>
        /// <returns>Количество записей.</returns>
        public int Count(FieldDef field_def = null, IDataFilter filter = null)
        {
            if (field_def == null)
            {
                // Counting with no field counts the primary-key column, so a table without a
                // primary key cannot be counted this way.
                if (this.Defination.PrimaryKey == null) throw new DataModelException("Таблица не имеет первичного ключа.");
                field_def = this.Defination.PrimaryKey;
            }
            var aq = new AggregateQuery("COUNT", this, field_def);
            aq.Filter = filter;
            // The provider's result can be of any numeric type; Convert.ToInt32 turns it into int
            // and throws if it does not fit.
            return Convert.ToInt32(this.Aggregate(aq));
        }

        /// <summary>
        /// Подсчет суммы значений.
        /// </summary>
        /// <param name="field_def">Поле для подсчета.</param>
        /// <param name="filter">Фильтр для подсчета.</param>
        /// <returns>Сумма.</returns>
        public object Sum(FieldDef field_def, IDataFilter filter = null)
        {
            if (field_def == null)
            {
                throw new ArgumentNullException("field_def");
            }
            var aq = new AggregateQuery("SUM", this, field_def);
            aq.Filter = filter;
            return this.Aggregate(aq);
        }

        /// <summary>
        /// Подсчет среднего значения.
        /// </summary>
        /// <param name="field_def">Поле для подсчета.</param>
        /// <param name="filter">Фильтр.</param>
        /// <returns>Среднее.</returns>
        public object Avg(FieldDef field_def, IDataFilter filter = null)
        {
            if (field_def == null)
            {
                throw new ArgumentNullException("field_def");
            }
            var aq = new AggregateQuery("AVG", this, field_def);
            aq.Filter = filter;
            return this.Aggregate(aq);
        }

        /// <summary>
        /// Получение минимального значения.
        /// </summary>
        /// <param name="field_def">Поле для подсчета.</param>
        /// <param name="filter">Фильтр.</param>
        /// <returns>Минимум.</returns>
        /// <remarks>Можно выполнить выборку отсортированную по этому полю, чтобы получить то же самое.</remarks>
        public object Min(FieldDef field_def, IDataFilter filter = null)
        {
            if (field_def == null)
            {
                throw new ArgumentNullException("field_def");
            }
            var aq = new AggregateQuery("MIN", this, field_def);
            aq.Filter = filter;
            return this.Aggregate(aq);
        }

        /// <summary>
        /// Получение максимального значения.
        /// </summary>
        /// <param name="field_def">Поле для подсчета.</param>
        /// <param name="filter">Фильтр.</param>
        /// <returns>Максимум.</returns>
        /// <remarks>Можно выполнить выборку отсортированную по этому полю, чтобы получить то же самое.</remarks>
        public object Max(FieldDef field_def, IDataFilter filter = null)
        {
            if (field_def == null)
            {
                throw new ArgumentNullException("field_def");
            }
            var aq = new AggregateQuery("MAX", this, field_def);
            aq.Filter = filter;
            return this.Aggregate(aq);
        }
        #endregion
    }
}
