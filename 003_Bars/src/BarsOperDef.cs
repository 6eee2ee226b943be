/*
 * Describes the ordered list of field types that one event type carries, keyed by an integer event
 * ID and tied to the BarsSource that owns the field registry. Either constructor fills the private
 * array. The string form resolves semicolon-separated names through the owner's case-insensitive
 * dictionary, so that dictionary must already be populated. GetFieldTypes yields the base
 * operation's fields first, recursively, then this operation's own, giving the column order used
 * to read an incoming line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bars
{
    /// <summary>
    /// Определение операции
    /// </summary>
    public sealed class BarsOperDef
    {
        /// <summary>
        /// Владелец
        /// </summary>
        public BarsSource Owner { get; private set; }

        /// <summary>
        /// Тип события
        /// </summary>
        public int EventID { get; private set; }

        /// <summary>
        /// Определения полей данного события
        /// </summary>
        private BarsFieldType[] f_field_types;

        /// <summary>
        /// Optional parent definition whose fields come before this one's in GetFieldTypes; null
        /// means there is no prefix.
        /// </summary>
        public BarsOperDef BaseOper { get; private set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="event_id"></param>
        /// <param name="field_types"></param>
        public BarsOperDef(BarsSource owner, int event_id, IEnumerable<BarsFieldType> field_types, BarsOperDef base_oper = null)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            if (field_types == null)
                throw new ArgumentNullException("field_types");

            Owner = owner;
            EventID = event_id;
            // ToArray makes a private array, so later changes to the caller's sequence do not
            // alter this definition.
            f_field_types = field_types.ToArray();
            BaseOper = base_oper;
        }

        public BarsOperDef(BarsSource owner, int event_id, string field_types, BarsOperDef base_oper=null)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            if (field_types == null)
                throw new ArgumentNullException("field_types");

            Owner = owner;
            EventID = event_id;
            BaseOper = base_oper;

            // разбираем поля и строим определения
            var lst_fts = new List<BarsFieldType>();
            // Each name must match a registered field apart from letter case. An empty string or a
            // doubled semicolon produces an empty name, which throws KeyNotFoundException.
            foreach(var field in field_types.Split(';'))
            {
                BarsFieldType ft;
                if (!Owner.f_field_types.TryGetValue(field, out ft))
                    throw new KeyNotFoundException(string.Format("Поле {0} не найдено.",field));
                lst_fts.Add(ft);
            }

            f_field_types = lst_fts.ToArray();
        }

        /// <summary>
        /// Перечисление всех определений пакета для конкретной операции
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BarsFieldType> GetFieldTypes()
        {
            // Recursion runs down the BaseOper chain, so the deepest ancestor's fields come out
            // first.
            if(BaseOper != null)
            {
                foreach (var ft in BaseOper.GetFieldTypes())
                {
                    yield return ft;
                }
            }
            foreach (var ft in f_field_types)
            {
                yield return ft;
            }
        }
    }
}
