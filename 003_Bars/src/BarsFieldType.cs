using System;

namespace Bars
{
    /// <summary>
    /// Типы полей данных
    /// </summary>
    public abstract class BarsFieldType
    {
        /// <summary>
        /// Владелец
        /// </summary>
        public BarsSource Owner { get; private set; }

        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="name"></param>
        public BarsFieldType(BarsSource owner, string name)
        {
            // Every field type belongs to one source, which registers it under Name in its field
            // table.
            if (owner == null)
                throw new ArgumentNullException("owner");

            // Name is the key in the source's case-insensitive field table, so a blank name is
            // refused.
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentOutOfRangeException("name");

            Owner = owner;
            Name = name;
        }

        /// <summary>
        /// Разобрать строковое предствление
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public abstract object Parse(string source);
    }
}
