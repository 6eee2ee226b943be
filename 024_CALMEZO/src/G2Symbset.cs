namespace CALMEZO
{
    /// <summary>
    /// Символьный набор определяется данной записью
    /// </summary>
    public sealed class G2Symbset : G2FieldType
    {
        /// <summary>
        /// Создает тип данных SYMBSET
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="name"></param>
        public G2Symbset(G2X5Source owner, string name)
            : base(owner, name)
        {
        }

        /// <summary>
        /// Преобразует строчку в объект
        /// </summary>
        /// <param name="source">Ячейка таблицы</param>
        /// <returns>Объект</returns>
        public override object Parse(string source)
        {
            if (source == null)
            {
                // A missing cell gives no symbol.
                return null;
            }
            // Both the word "Нет" and the literal "null" mark a missing symbol. The check is
            // case-sensitive, so "NULL" comes back as the symbol itself.
            if ((source == "Нет") || (source == "null"))
                return null;
			return source;
        }
    }
}
