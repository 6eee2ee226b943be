using System;
using System.Globalization;

namespace CALMEZO
{
    /// <summary>
    /// Вещественное число представляется строкой, первым символом которой является одно из знаковых чисел "+" или "-", 
    /// затем идет символ "." (точка) и строка различных цифр 0,1,...,9. Строка должна содержать хотя бы одну цифру после точки.
    /// Число заключается в кавычки "" и может содержать пробелы, которые игнорируются. Пробелы могут стоять впереди знака, 
    /// между ним и точкой или позади строки цифр после точки.
    /// </summary>
    public sealed class G2Float : G2FieldType
    {
        /// <summary>
        /// This is shared by all instances and built once by the static constructor.
        /// </summary>
        private static NumberFormatInfo f_nf;

        static G2Float()
        {
            // A new NumberFormatInfo starts from invariant settings, so its number decimal
            // separator is already "." whatever the thread culture is.
            f_nf = new NumberFormatInfo();
            f_nf.CurrencyDecimalSeparator = ".";
            f_nf.CurrencyGroupSeparator = "";
            f_nf.CurrencySymbol = "";
        }

        /// <summary>
        /// Создает типа данных FLOAT.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="name"></param>
        public G2Float(G2X5Source owner, string name)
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
            // The result is a decimal, so digits are kept exactly. For example, "-.25" gives
            // -0.25m.
            if (string.IsNullOrWhiteSpace(source) || source.Equals("null"))
            {
                //Обработка пустой строки
                return null;
            }
            // Spaces are removed first; the default Number style then allows a leading sign and a
            // decimal point. Any other text throws.
            return decimal.Parse(source.Replace(" ", string.Empty),f_nf);
        }
    }

    /// <summary>
    /// Представление знака HEX.
    /// </summary>
    public sealed class G2HEX : G2FieldType
    {
        public G2HEX(G2X5Source owner, string name)
            : base(owner, name)
        {
        }

        public override object Parse(string source)
        {
            // Every cell of this type gives null, whatever it contains.
            return null;
        }
    }


    /// <summary>
    /// Представление массива HEX 
    /// </summary>
    public sealed class G2HEXARRAY : G2FieldType
    {
        public G2HEXARRAY(G2X5Source owner, string name)
            : base(owner, name)
        {
        }

        public override object Parse(string source)
        {
            // Every cell of this type gives null, whatever it contains.
            return null;
        }
    }

    /// <summary>
    /// Дата 
    /// </summary>
    public sealed class G2DATE : G2FieldType
    {
        public G2DATE(G2X5Source owner, string name)
            : base(owner, name)
        {
        }

        public override object Parse(string source)
        {
            DateTime result;
            // The two-digit year layout is tried before the four-digit one. For example,
            // "05.03.24" is 5 March 2024, and "05.03.2024" gives the same date.
            if (DateTime.TryParseExact(source, "dd.MM.yy", null, DateTimeStyles.None, out result) || DateTime.TryParseExact(source, "dd.MM.yyyy", null, DateTimeStyles.None, out result))
            {
                return result;
            }
            else
            {
                // Anything else must be the compact layout, for example "25122023143005120" is
                // 25.12.2023 14:30:05.120. A null or non-matching cell throws instead of returning
                // null.
                return DateTime.ParseExact(source, "ddMMyyyyHHmmssFFF", null);
            }
        }
    }
}
