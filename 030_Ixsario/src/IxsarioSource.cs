/*
 * Parses one XML transaction block, given as a byte buffer, into a PSPacket of named fields and
 * passes that packet on under the same source identifier. Each child element of TransactionBlock
 * becomes one packet field. Known names are converted through the static field map, and unknown
 * names are kept as strings. The first FunctionNumber element becomes the packet's event field.
 * Any parsing or validation error is logged, the input is dropped and processing still reports
 * success.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Reflection;

using PS3Intrf;
using PSServerIntrf;
using PSServerBase;
using PSBase;

namespace Ixsario
{
	public class IxsarioSource
		: PSTransformFilter
	{
		private static readonly Encoding f_encoding = Encoding.GetEncoding(1251);
		/// <summary>
		/// Field map keyed by element name. An entry either has a converter delegate that gets the
		/// raw element text or has a Type for the reader's typed content read. Dates and times
		/// parse with the invariant culture, and the two flags treat any nonzero integer as true,
		/// so "0" gives false and "2" gives true. Only manual_bc and found_by_name have a default,
		/// false, which is used when their element is empty.
		/// </summary>
		private static readonly FieldsMap f_fields_map = new FieldsMap
		{
			new FieldInfo("FunctionNumber", typeof(int)),
			new FieldInfo("TransactionDate", delegate(string i) { return DateTime.Parse(i, System.Globalization.CultureInfo.InvariantCulture); }),
			new FieldInfo("TransactionTime", delegate(string i) { return TimeSpan.Parse(i, System.Globalization.CultureInfo.InvariantCulture); }),
			new FieldInfo("shift_number", typeof(int)),
			new FieldInfo("cash_number", typeof(int)),
			new FieldInfo("op_code", delegate(string i) { return Guid.Parse(i); }),
			new FieldInfo("opsum", typeof(decimal)),
			new FieldInfo("quant", typeof(decimal)),
			new FieldInfo("price", typeof(decimal)),
			new FieldInfo("round", typeof(int)),
			new FieldInfo("pos", typeof(int)),
			new FieldInfo("manual_bc", delegate(string i) { return int.Parse(i) != 0; }, false),
			new FieldInfo("found_by_name", delegate(string i) { return int.Parse(i) != 0; }, false),
			new FieldInfo("cash_sum", typeof(decimal)),
			new FieldInfo("cashless_sum", typeof(decimal)),
			new FieldInfo("check_sum", typeof(decimal)),
			new FieldInfo("pay_type", typeof(int)),
			new FieldInfo("cashsum", typeof(decimal)),
		};

		public IxsarioSource()
			: base("IxsarioSource")
		{}
		/// <summary>
		/// Input must be a byte[] with a PSSourceIDIdent channel; otherwise the exception thrown
		/// here goes to the catch below and nothing is sent.
		/// </summary>
		protected override bool ProcessData(PSData input)
		{
			try
			{
				byte[] buffer;
				if(input.Data is byte[])
					buffer = (byte[])input.Data;
				else
					throw new InvalidOperationException("Входными данными должны быть byte[].");
				PSSourceIDIdent slon_ident;
				if(input.ChannelIdent is PSSourceIDIdent)
					slon_ident = (PSSourceIDIdent)input.ChannelIdent;
				else
					throw new InvalidOperationException("Идентификатором источника должен быть PSSourceIDIdent.");

				System.IO.MemoryStream stream = new System.IO.MemoryStream(buffer, false);
				System.Xml.XmlReaderSettings reader_settings = new System.Xml.XmlReaderSettings();
				reader_settings.IgnoreComments = true;
				reader_settings.IgnoreProcessingInstructions = true;
				// Ignoring whitespace matters: after ReadStartElement the reader sits directly on
				// the next sibling element or on the closing tag, which is what the loop condition
				// and the checks after it rely on.
				reader_settings.IgnoreWhitespace = true;
				using(System.Xml.XmlReader xml_reader = System.Xml.XmlReader.Create(stream, reader_settings))
				{
					// The first node must be the XML declaration, so input without a leading <?xml
					// ...?> is rejected.
					xml_reader.Read();
					if(xml_reader.NodeType != System.Xml.XmlNodeType.XmlDeclaration)
						throw new FormatException("Ожидался XmlDeclaration.");
					xml_reader.ReadStartElement("TransactionBlock");
					bool oper_flag = false;
					PSPacket data = new PSPacket();
					// Every packet starts with the source ID as _cash_no and the local receive
					// time as _date, before any parsed field.
					data.Add("_cash_no", slon_ident.SourceID, PSFieldType.SourceID);
					data.Add("_date", DateTime.Now, PSFieldType.DateTime);
					while(xml_reader.NodeType == System.Xml.XmlNodeType.Element)
					{
						string name = xml_reader.Name;
						object value = null;
						// IsEmptyElement must be captured before ReadStartElement moves the
						// reader; a self-closing element such as <pos/> has no content or end tag
						// to read.
						bool read_flag = !xml_reader.IsEmptyElement;
						xml_reader.ReadStartElement();
						FieldInfo field_info;
						if(f_fields_map.Contains(name))
							field_info = f_fields_map[name];
						else
							field_info = null;
						// A non-empty element has its content converted and its end tag consumed.
						// An empty known element takes the field's DefaultValue, and an empty
						// unknown element stays null.
						if(read_flag)
						{
							if(field_info != null)
							{
								field_info = f_fields_map[name];
								if(field_info.Converter != null)
									value = field_info.Converter(xml_reader.ReadContentAsString());
								else
									value = xml_reader.ReadContentAs(field_info.Type, null);
							}
							else
							{
								// Names missing from the map are still added to the packet, as raw
								// strings.
								value = xml_reader.ReadContentAsString();
							}
							xml_reader.ReadEndElement();
						}
						else if (field_info != null)
							value = field_info.DefaultValue;
						// Источник не попадает в стили oper_type_field и oper_sum_field, хотя должно бы
						PSFieldType value_type = PSFieldType.Normal;
						// Only the first FunctionNumber is marked as the event; a later one takes
						// the duplicate branch below.
						if(!oper_flag && name == "FunctionNumber")
						{
							oper_flag = true;
							value_type = PSFieldType.Event;
						}
						// A duplicate name always logs a warning. A null new value keeps the
						// stored one. A non-null value may only fill a stored field that reports
						// IsEmpty; otherwise the whole block is rejected.
						if(data.ContainsField(name))
						{
							if(oper_flag)
								LogWarning("Поле {0} дублируется для операции {1}.", name, data.Event);
							else
								LogWarning("Поле {0} дублируется.", name);
							if (value != null)
							{
								if(!data[name].IsEmpty)
								{
									if(oper_flag)
										throw new InvalidOperationException(String.Format("Для поля {0} операции {1} дублируются ненулевые значения.", name, data.Event));
									else
										throw new InvalidOperationException(String.Format("Для поля {0} дублируются ненулевые значения.", name));
								}
								data[name].Value = value;
							}
						}
						else
							data.Add(name, value, value_type);
					}
					// After the loop the reader must be on the closing TransactionBlock; any other
					// node, such as text between elements, ends parsing with an error.
					if(xml_reader.NodeType == System.Xml.XmlNodeType.EndElement)
					{
						if(xml_reader.Name != "TransactionBlock")
							throw new FormatException("Ожидался закрывающий TransactionBlock");
					}
					else
						throw new FormatException(String.Format("Узел {1} типа {0} не ожидался.", xml_reader.NodeType, xml_reader.Name));
					// Nothing may follow the closing tag; a successful Read means extra content.
					if(xml_reader.Read())
						throw new FormatException(String.Format("Узел {1} типа {0} не ожидался.", xml_reader.NodeType, xml_reader.Name));
					// Every packet that is sent therefore carries an event field.
					if(!oper_flag)
						throw new System.Collections.Generic.KeyNotFoundException("Не обнаружен FunctionNumber.");
					SendData(new PSData(data, slon_ident));
				}
			}
			catch(Exception x)
			{
				// Errors are logged and not rethrown, and the method returns true whether or not a
				// packet was sent.
				LogError(x);
			}
			return true;
		}
		/// <summary>
		/// The filter keeps no state across calls, so its lifecycle hooks have nothing to do.
		/// </summary>
		protected override void FilterStart()
		{
		}
		protected override void FilterAskStop()
		{
		}
		protected override void FilterStop()
		{
		}

		delegate object SpecialConverter(string input);
		/// <summary>
		/// Exactly one of Type or Converter is set, depending on the constructor used; ProcessData
		/// checks Converter first.
		/// </summary>
		sealed class FieldInfo
		{
			public string Name
			{get; private set;}
			public Type Type
			{get; private set;}
			public SpecialConverter Converter
			{get; private set;}
			public object DefaultValue
			{get; private set;}

			public FieldInfo(string name, Type type, object default_value = null)
			{
				Name = name;
				Type = type;
				DefaultValue = default_value;
			}
			public FieldInfo(string name, SpecialConverter converter, object default_value = null)
			{
				Name = name;
				Converter = converter;
				DefaultValue = default_value;
			}
		}
		/// <summary>
		/// Keyed by Name, so two entries with the same name in the initializer would make
		/// KeyedCollection throw an ArgumentException.
		/// </summary>
		sealed class FieldsMap
			: System.Collections.ObjectModel.KeyedCollection<string, FieldInfo>
		{
			protected override string GetKeyForItem(FieldInfo item)
			{
				return item.Name;
			}
		}
	}
}
