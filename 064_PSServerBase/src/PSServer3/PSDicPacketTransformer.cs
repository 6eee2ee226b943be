using System;
using System.Collections.Generic;
using System.Linq;

using PS3Intrf;
using PSBase;
using PSSDB;
using PSServerBase;
using PSServerIntrf;
using TORDENO.DataModel;

namespace PSServer3
{
	/// <summary>
	/// Flags of a field mapping, given in place of the event code; None maps the field for every
	/// event.
	/// </summary>
	[Flags]
	public enum MapFlags
	{
		None = 0,
	}

	/// <summary>
	/// Base of the driver transformers: turns a driver's packet into a transaction record by two
	/// dictionaries that Load fills on every start.
	/// - Event map: the packet's event becomes the operation code (Oper); a packet whose event is
	///   not mapped is dropped.
	/// - Field map: each packet field goes into the columns mapped to it, through the conversion
	///   when one is given; a null result leaves the column as it is. Entries with an event code
	///   apply only to packets of that event, after the entries for every event (code 0), so they
	///   win where both write one column.
	/// The cash is found (or made) by the CashNo the map gives. The transaction goes on with the
	/// channel of its cash and SaveData set, unless its operation is marked "not to save".
	/// Data other than a driver's packet passes on unchanged.
	/// </summary>
	public abstract class PSDicPacketTransformer : PSTransformFilter
	{
		#region Reference codes

		/// <summary>
		/// Codes of the reference tables that the mappings of all transformers can give, by table
		/// name.
		/// </summary>
		private static readonly Dictionary<string, SortedSet<int>> s_ref_codes = new Dictionary<string, SortedSet<int>>();

		/// <summary>
		/// The codes registered with SetRefCodes for the reference table; empty if none.
		/// </summary>
		public static int[] GetRefCodes(string ref_id)
		{
			lock (s_ref_codes)
			{
				SortedSet<int> codes;
				return s_ref_codes.TryGetValue(ref_id, out codes) ? codes.ToArray() : new int[0];
			}
		}

		/// <summary>
		/// The reference tables that have codes registered with SetRefCodes.
		/// </summary>
		public static string[] GetRefTables()
		{
			lock (s_ref_codes)
				return s_ref_codes.Keys.ToArray();
		}

		#endregion
		#region Fields

		private readonly Dictionary<int, int> f_event_map;
		/// <summary>
		/// By event code (0: every event). A field mapped to several columns under one code has an
		/// entry in as many layers.
		/// </summary>
		private readonly Dictionary<int, List<PSFieldsTransformer>> f_field_maps;
		/// <summary>
		/// Number of columns mapped to a field under an event code, by "code:field".
		/// </summary>
		private readonly Dictionary<string, int> f_field_counts;
		private SELRABEXDatabase f_db;
		private PSDBCashCache f_cash_cache;
		private HashSet<int> f_not_saved_opers;

		#endregion
		#region Constructor

		protected PSDicPacketTransformer(string name)
			: base(name)
		{
			f_event_map = new Dictionary<int, int>();
			f_field_maps = new Dictionary<int, List<PSFieldsTransformer>>();
			f_field_counts = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
		}

		#endregion
		#region Maps

		/// <summary>
		/// Fills the maps; called on every start, with the maps empty.
		/// </summary>
		public abstract void Load();

		protected void AddEventMapping(int source_event, int oper)
		{
			f_event_map[source_event] = oper;
		}

		public bool TryGetOperByEvent(int source_event, out int oper)
		{
			return f_event_map.TryGetValue(source_event, out oper);
		}

		/// <summary>
		/// Maps the packet field to the column; event_code other than 0 limits the entry to the
		/// packets of that event. convert gets the packet and the field's value and returns the
		/// column's value.
		/// </summary>
		protected void AddFieldMapping(string source_field, FieldDef defination, int event_code = 0, Func<IPSPacket, object, object> convert = null)
		{
			var transformer = new PSFieldTransformer(source_field, defination, convert);

			var count_key = string.Format("{0}:{1}", event_code, source_field);
			int layer;
			f_field_counts.TryGetValue(count_key, out layer);
			f_field_counts[count_key] = layer + 1;

			List<PSFieldsTransformer> layers;
			if (!f_field_maps.TryGetValue(event_code, out layers))
			{
				layers = new List<PSFieldsTransformer>();
				f_field_maps.Add(event_code, layers);
			}
			if (layers.Count == layer)
				layers.Add(new PSFieldsTransformer());
			layers[layer].Add(transformer);
		}

		protected void AddFieldMapping(string source_field, FieldDef defination, MapFlags flags, Func<IPSPacket, object, object> convert = null)
		{
			AddFieldMapping(source_field, defination, 0, convert);
		}

		/// <summary>
		/// Registers the codes of the reference table that this transformer's mappings give.
		/// </summary>
		protected void SetRefCodes(TableDef master, params int[] codes)
		{
			if (master == null)
				throw new ArgumentNullException("master");

			lock (s_ref_codes)
			{
				SortedSet<int> set;
				if (!s_ref_codes.TryGetValue(master.Name, out set))
				{
					set = new SortedSet<int>();
					s_ref_codes.Add(master.Name, set);
				}
				set.UnionWith(codes);
			}
		}

		private void Fill(int event_code, IPSPacket packet, PSDBTransaction transaction)
		{
			List<PSFieldsTransformer> layers;
			if (f_field_maps.TryGetValue(event_code, out layers))
				foreach (var layer in layers)
					layer.Fill(packet, transaction);
		}

		#endregion
		#region PSTransformFilter

		protected override bool ProcessData(PSData input)
		{
			var packet = input.Data as IPSPacket;
			if (packet == null || packet is PSDBTransaction)
				return false;

			try
			{
				int source_event = packet.Event;
				int oper;
				if (!TryGetOperByEvent(source_event, out oper))
				{
					LogDebug("Событие {0} не сопоставлено операции, пакет пропущен.", source_event);
					return true;
				}

				var transaction = f_db.Transactions.CreateEntityRecord();
				transaction.Oper.TypedKey = oper;
				transaction.InitRiskAndColors();
				Fill(0, packet, transaction);
				if (source_event != 0)
					Fill(source_event, packet, transaction);
				transaction.Cash.SetRecord(f_cash_cache.GetByCode(transaction.CashNo));

				SendData(new PSData(transaction,
					new PSSourceIDIdent(transaction.CashNo, this, input.ChannelIdent),
					!f_not_saved_opers.Contains(oper)));
			}
			catch (Exception xcp)
			{
				LogError("Ошибка преобразования пакета.");
				LogError(xcp);
			}
			return true;
		}

		/// <summary>
		/// Opens the database and fills the maps anew.
		/// </summary>
		protected override void FilterStart()
		{
			f_event_map.Clear();
			f_field_maps.Clear();
			f_field_counts.Clear();

			f_db = PSStatic.GetDatabase(true);
			f_cash_cache = new PSDBCashCache(f_db.Cashes);
			f_not_saved_opers = new HashSet<int>(f_db.Opers.Select().Where(i => i.NotSave).Select(i => i.Code));

			Load();
		}

		protected override void FilterStop()
		{
			f_cash_cache = null;
			f_db = null;
		}

		#endregion
	}
}
