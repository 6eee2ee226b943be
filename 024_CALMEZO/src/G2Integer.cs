using System;

namespace CALMEZO
{
    /// <summary>
    /// Целочисленная величина
    /// </summary>
    public sealed class G2Integer : G2FieldType
    {
        /// <summary>
        /// Создает тип данных INTEGER
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="name"></param>
        public G2Integer(G2X5Source owner, string name)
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
            // Blank cells and the exact word "null" both give a missing value.
            if (string.IsNullOrWhiteSpace(source)) 
            {
                // Обработка пустой строки
                return null;
            }

            // This comparison is case-sensitive, so "NULL" goes on to int.Parse and throws.
            if (source.Equals("null"))
            {
                return null;
            }

            // Знак "-" тоже парсится
            return int.Parse(source);
        }
    }
}
