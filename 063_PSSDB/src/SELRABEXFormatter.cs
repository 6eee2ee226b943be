/*
 * Renders a record as text by filling {Ident} placeholders in a format string with column values
 * from the table definition given to the constructor. ToString scans the format and passes each
 * identifier to GetValue, which finds the column and formats its property value through
 * ConvertToString. Missing columns and failing getters become inline markers; only an unclosed
 * brace throws.
 */
using System;
using System.Linq;
using System.Text;

using TORDENO.DataModel;

namespace PSSDB
{
	public sealed class SELRABEXFormatter
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		public SELRABEXFormatter(EntityTableDef defination, string format, bool process_html)
		{
			if (defination == null)
				throw new ArgumentNullException("defination");
			if (format == null)
				throw new ArgumentNullException("format");

			this.Defination = defination;
			this.Format = format;
			this.ProcessHTML = process_html;
		}

		/// <summary>
		/// Описание схемы записи.
		/// </summary>
		public EntityTableDef Defination { get; private set; }

		/// <summary>
		/// Формат вывода.
		/// </summary>
		public string Format { get; private set; }

		public bool ProcessHTML { get; private set; }

		/// <summary>
		/// Генерирует строковое представление записи.
		/// </summary>
		public string ToString<TRecord>(TRecord record) where TRecord : PSDBRecord
		{
			if (record == null)
				throw new ArgumentNullException("record");

			// The record's exact runtime type must equal RecordType, so an instance of a derived
			// class is rejected as well.
			if (!record.GetType().Equals(Defination.RecordType))
				throw new ArgumentOutOfRangeException("record");

			StringBuilder sb = new StringBuilder(Format.Length);
			StringBuilder identBuilder = null;

			// Outside a placeholder, '{' opens one and every other character, including a stray
			// '}', is copied. Inside, '}' closes it and any other character, even '{', joins the
			// identifier: "{Code} - {Name}" gives "5 - A".
			foreach (char ch in Format)
			{
				if (identBuilder == null)
				{
					if (ch == '{')
					{
						identBuilder = new StringBuilder();
					}
					else
						sb.Append(ch);
				}
				else
				{
					if (ch == '}')
					{
						sb.Append(GetValue(identBuilder.ToString(), record));
						identBuilder = null;
					}
					else
						identBuilder.Append(ch);
				}
			}

			// A format that ends inside an open placeholder, such as "{Code", is rejected here.
			if (identBuilder != null)
				throw new FormatException(string.Format("Неверный формат: {0}.", Format));

			String result = sb.ToString();

			// <br> is replaced first because the generic opening-tag pattern would otherwise
			// delete it without leaving a newline.
			if (ProcessHTML)
			{
				result = result.Replace("<br>", Environment.NewLine);
				result = f_htm_tag_reg.Replace(result, "");
				result = f_htm_tag_close_reg.Replace(result, "");
			}

			return result.ToString();
		}

		private string GetValue(string ident, object record)
		{
			EntityColumn col;
			if (!Defination.Columns.TryGetValue(ident, out col))
				return String.Format("<{0} НЕ НАЙДЕНО>", ident);

			//Get value
			try
			{
				string result = ConvertToString(col.Property.GetValue(record), col.StringFormat);
				if (result == null)
					result = "";
				return result;
			}
			catch (Exception ex)
			{
				return String.Format("<{0}>", ex.Message);
			}
		}

		private static String ConvertToString(object value, string format)
		{
			if (value == null)
				return "";

			if (!String.IsNullOrEmpty(format) && (value is IFormattable))
				return (value as IFormattable).ToString(format, null);

			return value.ToString();
		}

		private static readonly System.Text.RegularExpressions.Regex f_htm_tag_reg = new System.Text.RegularExpressions.Regex(@"<(\w+)[^>]*>", System.Text.RegularExpressions.RegexOptions.Multiline);
		private static readonly System.Text.RegularExpressions.Regex f_htm_tag_close_reg = new System.Text.RegularExpressions.Regex(@"</(\w+)>", System.Text.RegularExpressions.RegexOptions.Multiline);
	}
}
