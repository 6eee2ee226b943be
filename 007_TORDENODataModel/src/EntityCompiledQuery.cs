/*
 * Wraps a CompiledQuery whose table is an EntityTable<TRecord> and presents its rows as typed
 * records. Enumeration filters in two stages. First it keeps the EntityRecord<TRecord> items that
 * pass the source's own FilterRecord, then it unwraps each to its Value and keeps those the
 * post-processor accepts. ToTypedArray and ToTypedList materialize that same pipeline.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TORDENO.DataModel {
    /// <summary>
    /// Представляет типизированный запрос.
    /// </summary>
    public sealed class EntityCompiledQuery<TRecord> : BaseEntityCompiledQuery, IEnumerable<TRecord> where TRecord : class {
        /// <summary>
        /// Пост-процессор запроса.
        /// </summary>
        public IQueryPostProcessor<TRecord> PostProcessor {
            get {
                // A post-processor written for another record type gives null here, and
                // FilterRecord treats null as accept-all.
                if (Source.Query.PostProcessor is IQueryPostProcessor<TRecord>) {
                    return Source.Query.PostProcessor as IQueryPostProcessor<TRecord>;
                }
                else {
                    return null;
                }
            }
        }

        /// <summary>
        /// Создание объекта
        /// </summary>
        /// <param name="source"></param>
        public EntityCompiledQuery(CompiledQuery source) : base(source) {
            // The base constructor has already rejected null and non-entity tables. This narrows
            // the table to the exact record type.
            if (!(source.Query.Table is EntityTable<TRecord>)) {
                throw new System.ArgumentOutOfRangeException(nameof(source));
            }
        }

        /// <summary>
        /// Исполняет запрос и возвращает коллекцию записей.
        /// Метод имеет отложенное исполнение.
        /// </summary>
        public IEnumerator<TRecord> GetEnumerator() {

            // Deferred: Source is enumerated only as the returned enumerator advances. Items that
            // are not EntityRecord<TRecord> are skipped silently by OfType.
            return Source
                   .OfType<EntityRecord<TRecord>>()
                   .Where(i => Source.FilterRecord(i))
                   .Select(i => i.Value)
                   .Where(i => FilterRecord(i))
                   .GetEnumerator();
        }

        bool FilterRecord(TRecord i) {
            // PostProcessor is re-read for every record, twice when it is non-null.
            return PostProcessor == null || PostProcessor.FilterRecord(i);
        }

        protected override IEnumerator InternalGetEnumerator() {
            return GetEnumerator();
        }

        public override IEnumerable ToTypedArray() {
            return this.ToArray();
        }

        public override IEnumerable ToTypedList() {
            return this.ToList();
        }
    }
}
