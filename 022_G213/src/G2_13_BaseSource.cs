using System;
using System.Collections.Generic;
using System.Text;

using PS3Intrf;
using PSBase;
using PSServerBase;
using PSServerIntrf;

namespace G2_13
{
	/// <summary>
	/// Базовая оснастка протокола G2 v13: одна запись на входной пакет, поля через ';' в кодировке 866,
	/// "ProtocolID;EventID;...". The record is parsed by the definition of its event (EventID is the
	/// second field) into a packet of named fields; EventID, CashRegisterID and DateTime take the
	/// event, source and time roles. A record that does not fit its definition is logged and dropped.
	/// </summary>
	public abstract class G2_13_BaseSource : PSTransformFilter
	{
		#region Fields

		/// <summary>
		/// Типы полей по имени (без учёта регистра).
		/// </summary>
		internal Dictionary<string, G2FieldType> f_field_types = new Dictionary<string, G2FieldType>(StringComparer.InvariantCultureIgnoreCase);

		/// <summary>
		/// Определения операций по коду события.
		/// </summary>
		internal Dictionary<int, G2OperDef> f_oper_defs = new Dictionary<int, G2OperDef>();

		/// <summary>
		/// Events without a definition, logged once each.
		/// </summary>
		private List<int> f_not_found_opers = new List<int>();

		#endregion
		#region Constructor

		/// <summary>
		/// Field types are created before the operations, which look them up by name.
		/// </summary>
		protected G2_13_BaseSource(string name)
			: base(name)
		{
			Encoding = Encoding.GetEncoding(866);
			CreateFieldTypes();
			CreateOperDefs();
		}

		#endregion
		#region Definitions

		/// <summary>
		/// Кодировка входного потока.
		/// </summary>
		public Encoding Encoding { get; private set; }

		protected abstract void CreateOperDefs();

		protected abstract void CreateFieldTypes();

		protected void AddOperDef(G2OperDef oper_def)
		{
			f_oper_defs.Add(oper_def.EventID, oper_def);
		}

		protected void AddFieldType(G2FieldType ft)
		{
			f_field_types.Add(ft.Name, ft);
		}

		#endregion
		#region PSTransformFilter

		/// <summary>
		/// Non-binary input is declined (false); a binary record is always taken, parsed or not.
		/// </summary>
		protected override bool ProcessData(PSData input)
		{
			if (!(input.Data is byte[]))
			{
				LogWarning("Получены не бинарные данные.");
				return false;
			}

			PSSourceIDIdent source_ident = input.ChannelIdent as PSSourceIDIdent;
			string data = null;
			PSPacket packet;
			try
			{
				data = Encoding.GetString((byte[])input.Data);
				if (Logger.MaxLogLevel >= LOG_LEVEL_DEBUG)
					LogDebug("Вход: {0}", data);

				string[] fields = data.Split(';');
				if (fields.Length < 2)
					throw new FormatException("Входная строка имела неверный формат.");

				int event_id = int.Parse(fields[1]);
				G2OperDef oper_def;
				if (!f_oper_defs.TryGetValue(event_id, out oper_def))
				{
					if (!f_not_found_opers.Contains(event_id))
					{
						LogError("Не найдено определение для события {0}.", event_id);
						f_not_found_opers.Add(event_id);
					}
					return true;
				}

				G2FieldType[] types = oper_def.FieldTypes;
				if (fields.Length != types.Length)
					throw new PSObjectException(this, string.Format("Несоответствие количества полей в пакете для события {0}.", event_id));

				packet = new PSPacket();
				for (int i = 0; i < types.Length; i++)
				{
					PSFieldType field_type = PSFieldType.Normal;
					if (types[i].Name == "EventID")
						field_type = PSFieldType.Event;
					else if (types[i].Name == "CashRegisterID")
						field_type = PSFieldType.SourceID;
					else if (types[i].Name == "DateTime")
						field_type = PSFieldType.DateTime;

					object value;
					try
					{
						// The cash of the channel, when it has one, stands for the record's own.
						if (field_type == PSFieldType.SourceID)
						{
							if (source_ident == null)
								source_ident = new PSSourceIDIdent(Convert.ToInt32(types[i].Parse(fields[i])), this, input.ChannelIdent);
							value = source_ident.SourceID;
						}
						else
							value = types[i].Parse(fields[i]);
					}
					catch (Exception exc)
					{
						throw new FormatException(string.Format("Ошибка анализа поля {0} (\"{1}\"): {2}", types[i].Name, fields[i], exc.Message), exc);
					}
					packet.Add(types[i].Name, value, field_type);
				}
			}
			catch (Exception exc)
			{
				LogError("Ошибка анализа: \"{0}\"", data);
				LogError(exc);
				return true;
			}

			SendData(new PSData(packet, source_ident));
			return true;
		}

		protected override void FilterStart()
		{
		}

		protected override void FilterAskStop()
		{
		}

		protected override void FilterStop()
		{
		}

		#endregion
	}
}
