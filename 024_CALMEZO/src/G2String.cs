/*
 * Turns a table cell into a string: blank input gives null, one pair of surrounding quotes is
 * stripped, each "&" plus two hex digits becomes one character decoded with the owner's Encoding,
 * and a decoded "null" becomes empty.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace CALMEZO
{
    /// <summary>
    /// Строка
    /// </summary>
    public sealed class G2String : G2FieldType
    {
        /// <summary>
        /// Создает тип данных STRING
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="name"></param>
        public G2String(G2X5Source owner, string name)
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
            if (string.IsNullOrWhiteSpace(source))
            {
                //Обработка пустой строки
                return null;
            }
            //Удаление кавычек
            if ((source.Length >= 2) && (source[0] == '\"') && (source[source.Length - 1] == '\"'))
            {
                source = source.Substring(1, source.Length - 2);
            }
            //Раскодирование экранированных символов
            StringBuilder result = new StringBuilder();
            StringReader reader = new StringReader(source);
            int data;
            // Read returns -1 at the end of input; the loop also stops at a NUL character.
            while ((data = reader.Read()) > 0)
            {
                char item = (char)data;
                if (item == '&')
                {
                    //это экранированный код
                    char[] code = new char[2];
                    // An escape needs exactly two more characters, so a trailing "&" or "&4"
                    // throws.
                    if (reader.Read(code, 0, 2) != 2)
                    {
                        throw new FormatException("G2String: Неверный формат.");
                    }
                    // For example "&41" gives byte 0x41, which is "A" in ASCII-compatible
                    // encodings.
                    byte codepoint = byte.Parse(new string(code), NumberStyles.HexNumber);
                    item = Owner.Encoding.GetChars(new byte[] { codepoint })[0];
                }
                result.Append(item);               
            }
			string resultString = result.ToString();
			// This runs after quote removal, so a quoted "null" also becomes empty, unlike blank
			// input.
			if (resultString == "null")
				resultString = "";
            return resultString;
        }
    }

}
