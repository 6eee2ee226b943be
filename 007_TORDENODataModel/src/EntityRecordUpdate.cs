using System;
using System.Linq;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Определяет менеджер записи объектного обновления.
    /// </summary>
    /// <typeparam name="TRecord">Тип объектной записи.</typeparam>
    public abstract class EntityRecordUpdate<TRecord> : RecordUpdate
        where TRecord : class
    {
        #region Секция открытых методов.

        /// <summary>
        /// Определяет абстрактный метод обновления записи.
        /// </summary>
        /// <param name="record">Запись для обновления.</param>
        /// <returns>True, если требуется обновление в базе.</returns>
        protected abstract bool UpdateRecord(TRecord record);

        /// <summary>
        /// Создаёт обновление сущности.
        /// </summary>
        /// <param name="key">Ключ записи.</param>
        /// <param name="db_def">Определение базы данных.</param>
        public EntityRecordUpdate(object key, EntityDatabaseDef db_def)
            : base(key, db_def.TableDefs.OrderedList.OfType<EntityTableDef>().Single(i => i.RecordType.Equals(typeof(TRecord)))) { }

        /// <summary>
        /// Переопределяет обновление записи.
        /// </summary>
        /// <param name="record">Запись для обновления.</param>
        /// <returns>True, если требуется обновление в базе.</returns>
        protected override bool UpdateRecord(Record record)
        {
            // The cast fails unless the record was built for the same TRecord.
            EntityRecord<TRecord> er = (EntityRecord<TRecord>)record;
            return UpdateRecord(er.Value);
        }

        #endregion Секция открытых методов.
    }

    /// <summary>
    /// Определяет обновление записи с определения действия над записью.
    /// </summary>
    /// <typeparam name="TRecord">Тип объектной записи.</typeparam>
    public sealed class EntityRecordActionUpdate<TRecord> : EntityRecordUpdate<TRecord>
        where TRecord : class
    {
        #region Поля объекта.

        // Выполняемое действие.
        private Predicate<TRecord> f_action;

        #endregion Поля объекта.

        #region Секция открытых методов.

        /// <summary>
        /// Создаёт обновление записи с определенным действием её обновления.
        /// </summary>
        /// <param name="key">Ключ записи.</param>
        /// <param name="db_def">Определение базы данных.</param>
        /// <param name="action">Логика обновления записи.</param>
        public EntityRecordActionUpdate(object key, EntityDatabaseDef db_def, Predicate<TRecord> action) : base(key, db_def)
        {
            if (action == null) throw new ArgumentNullException("action");
            f_action = action;
        }

        /// <summary>
        /// Переопределяет обновление записи.
        /// </summary>
        /// <param name="record">Запись для обновления.</param>
        /// <returns>True, если требуется обновление в базе.</returns>
        protected override bool UpdateRecord(TRecord record)
        {
            // The action's result decides whether the change is written to the database.
            return f_action(record);
        }

        #endregion Секция открытых методов.
    }
}
