using System.Collections;
using System.Collections.Generic;

namespace TORDENO.DataModel {
    /// <summary>
    /// Представляет основу для любого типизированного запроса.
    /// </summary>
    public abstract class BaseEntityCompiledQuery : IEnumerable {
        /// <summary>
        /// Аналог IEnumerable.GetEnumerator()
        /// </summary>
        protected abstract IEnumerator InternalGetEnumerator();

        /// <summary>
        /// Выполняет запрос и возвращает типизированный массив.
        /// </summary>
        public abstract IEnumerable ToTypedArray();

        /// <summary>
        /// Выполняет запрос и возвращает типизированный лист.
        /// </summary>
        public abstract IEnumerable ToTypedList();

        /// <summary>
        /// Описывает исходный запрос.
        /// </summary>
        public CompiledQuery Source { get; private set; }

        /// <summary>
        /// Таблица, по которой выполняется запрос.
        /// </summary>
        public BaseEntityTable Table {
            get { return (BaseEntityTable) Source.Query.Table; }
        }

        /// <summary>
        /// Создание объекта.
        /// </summary>
        /// <param name="source"></param>
        protected BaseEntityCompiledQuery(CompiledQuery source) {
            // A null source is rejected before Source.Query is read below.
            if (source == null) {
                throw new System.ArgumentNullException(nameof(source));
            }

            // The cast in Table relies on this check; a query over any other table kind is
            // rejected here rather than failing later on access.
            if (!(source.Query.Table is BaseEntityTable)) {
                throw new System.ArgumentOutOfRangeException(nameof(source));
            }

            Source = source;
        }

        /// <summary>
        /// Explicit implementation so the typed GetEnumerator of subclasses can be the public one
        /// while non-generic callers still work.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() {
            return InternalGetEnumerator();
        }
    }
}
