using System;
using System.Collections.Generic;
using System.Linq;

using PS3Intrf;
using PSSDB;
using TORDENO.DataModel;

namespace Ixsario
{
	using FieldInfo = FieldDef;

	// ===========================================================================

	public partial class IxsarioTransformer
	{
		#region Обработчики остальных операций

		/// <summary>
		/// The operations the map of the other half leaves: each gets the operation of its meaning;
		/// a document is entered on its creation and left on its closing, postponing or
		/// cancelling, the cash's whole state on its start.
		/// </summary>
		static IxsarioTransformer()
		{
			f_opers_map.Add(new AutoOperProcessor(IxsarioOper.запуск_кассы, OperType.СтартКассы, ContextScope.Global, ContextScopeMode.Enter));
			f_opers_map.Add(new AutoOperProcessor(IxsarioOper.регистрация_пользователя, OperType.АвторизацияПользователя, ContextScope.Global));
			f_opers_map.Add(new AutoOperProcessor(IxsarioOper.открытие_смены, OperType.НачалоСмены, ContextScope.Global));
			f_opers_map.Add(new AutoOperProcessor(IxsarioOper.закрытие_смены, OperType.ЗакрытиеСмены, ContextScope.Global));
			f_opers_map.Add(new AutoOperProcessor(IxsarioOper.создание_операции, OperType.НачалоДокумента, ContextScope.Document, ContextScopeMode.Enter));
			f_opers_map.Add(new AutoOperProcessor(IxsarioOper.закрытие_операции, OperType.КонецДокумента, ContextScope.Document, ContextScopeMode.Exit));
			f_opers_map.Add(new AutoOperProcessor(IxsarioOper.операция_отложена, OperType.ОтложениеЧека, ContextScope.Document, ContextScopeMode.Exit));
			f_opers_map.Add(new AutoOperProcessor(IxsarioOper.отмена_операции, OperType.АннулированиеДокумента, ContextScope.Document, ContextScopeMode.Exit));
			f_opers_map.Add(new AutoOperProcessor(IxsarioOper.действия_перед_закрытием_операции, OperType.Итог, ContextScope.Document));
			f_opers_map.Add(new AutoOperProcessor(IxsarioOper.добавлена_товарная_позиция, OperType.ДобавлениеТовараВДокумент, ContextScope.Document));
			f_opers_map.Add(new AutoOperProcessor(IxsarioOper.позиция_изменена, OperType.ИзменениеКоличестваТовара, ContextScope.Document));
			f_opers_map.Add(new AutoOperProcessor(IxsarioOper.позиция_удалена, OperType.УдалениеТовараИзДокумента, ContextScope.Document));
			f_opers_map.Add(new AutoOperProcessor(IxsarioOper.поставить_задание_на_печать_товарного_чека, OperType.ПечатьТоварногоЧека, ContextScope.Document));
			f_opers_map.Add(new AutoOperProcessor(IxsarioOper.открытие_денежного_ящика, OperType.ОткрытКассовыйЯщик));
			f_opers_map.Add(new ManualOperProcessor(IxsarioOper.требуется_нумерация_товарных_позиций, NoTransaction));
			f_opers_map.Add(new ManualOperProcessor(IxsarioOper.оплата, Payment, ContextScope.Document));
		}

		/// <summary>
		/// A request of the register to itself: no transaction.
		/// </summary>
		private static void NoTransaction(Context ctx)
		{
			ctx.Transaction = null;
		}

		/// <summary>
		/// The cash and cashless sums together; a cashless part makes it a card payment.
		/// </summary>
		private static void Payment(Context ctx)
		{
			ctx.Transaction.OperType = OperType.ОплатаВыплата;
			ctx.FillFields();
			decimal cash = ctx.GetDecimal("cash_sum");
			decimal cashless = ctx.GetDecimal("cashless_sum");
			ctx.Transaction.Payment = cash + cashless;
			ctx.Transaction.PayType = cashless != 0 ? PSDBPayType.Card : PSDBPayType.Cash;
		}

		#endregion
		#region Поля операций

		/// <summary>
		/// Fills the column from the source field through the conversion; a null result leaves the
		/// column as it is.
		/// </summary>
		sealed class ConvertFieldProcessor
			: BaseFieldProcessor
		{
			public string SrcField {get; private set;}
			public Func<IPSPacket, object, object> Converter {get; private set;}
			public ConvertFieldProcessor(FieldInfo dest_field, string src_field, Func<IPSPacket, object, object> converter)
				: base(dest_field)
			{
				SrcField = src_field;
				Converter = converter;
			}

			public override bool Fill(Context ctx)
			{
				if(!ctx.Packet.ContainsField(SrcField) || ctx.Packet[SrcField].IsEmpty)
					return false;
				object value = Converter(ctx.Packet, ctx.Packet[SrcField].Value);
				if(value == null)
					return false;
				ctx.Transaction.Wrapper[DestField.Index].Value = value;
				return true;
			}
		}

		/// <summary>
		/// A column that keeps its value for the cash: what a packet gives is stored in the scope
		/// of its operation; a packet without it gets the stored value.
		/// </summary>
		sealed class StateFieldProcessor
			: BaseFieldProcessor
		{
			public BaseFieldProcessor Source {get; private set;}
			public StateFieldProcessor(BaseFieldProcessor source)
				: base(source.DestField)
			{
				Source = source;
			}

			public override bool Fill(Context ctx)
			{
				Field field = ctx.Transaction.Wrapper[DestField.Index];
				if(Source.Fill(ctx))
				{
					ctx.SetState(DestField.Name, field.Value);
					return true;
				}
				object value;
				if(!ctx.TryGetState(DestField.Name, out value))
					return false;
				field.Value = value;
				return true;
			}
		}

		/// <summary>
		/// Filled by FillFields in this order; made on every start (the columns come from the
		/// database).
		/// </summary>
		private List<BaseFieldProcessor> f_fields_map;

		protected override void Load()
		{
			var t = Database.Transactions;
			f_fields_map = new List<BaseFieldProcessor>
			{
				new ConvertFieldProcessor(t.GetFieldDef(i => i.Date), "TransactionDate", delegate(IPSPacket p, object v)
				{
					DateTime date = ((DateTime)v).Date;
					if(p.ContainsField("TransactionTime") && !p["TransactionTime"].IsEmpty)
						date += (TimeSpan)p["TransactionTime"].Value;
					return date;
				}),
				new StateFieldProcessor(new AutoFieldprocessor(t.GetFieldDef(i => i.ShiftNumber), "shift_number")),
				// The operation's GUID in its 32-digit form: the width of the column.
				new StateFieldProcessor(new ConvertFieldProcessor(t.GetFieldDef(i => i.DocumentNumber), "op_code", (p, v) => ((Guid)v).ToString("N"))),
				new AutoFieldprocessor(t.GetFieldDef(i => i.Position), "pos"),
				new AutoFieldprocessor(t.GetFieldDef(i => i.Quantity), "quant"),
				new AutoFieldprocessor(t.GetFieldDef(i => i.Price), "price"),
				new AutoFieldprocessor(t.GetFieldDef(i => i.Total), "opsum"),
				new AutoFieldprocessor(t.GetFieldDef(i => i.TotalDoc), "check_sum"),
				new AutoFieldprocessor(t.GetFieldDef(i => i.TotalDoc), "cashsum"),
				new ConvertFieldProcessor(t.GetFieldDef(i => i._InputKind), "manual_bc", (p, v) => (bool)v ? (object)(int)PSDBInputKind.ManuaBarcode : null),
				new ConvertFieldProcessor(t.GetFieldDef(i => i._InputKind), "found_by_name", (p, v) => (bool)v ? (object)(int)PSDBInputKind.Selection : null),
			};
		}

		#endregion
		#region PSTransactionCreator

		protected override object CreateContext(int cash_no)
		{
			return new Context(this, cash_no);
		}

		/// <summary>
		/// An operation without a processor makes no transaction.
		/// </summary>
		protected override bool FillTransaction(object context, IPSPacket packet, PSDBTransaction transaction)
		{
			var ctx = (Context)context;
			ctx.Packet = packet;
			ctx.Transaction = transaction;
			if(!f_opers_map.Contains(ctx.Oper))
			{
				LogDebug("Операция {0} не обрабатывается.", packet.Event);
				return false;
			}

			BaseOperProcessor processor = f_opers_map[ctx.Oper];
			ctx.Scope = processor.Scope;
			try
			{
				processor.Fill(ctx);
			}
			finally
			{
				ctx.EndFill();
			}
			return ctx.Transaction != null;
		}

		#endregion
		#region Контекст кассы

		sealed partial class Context
		{
			/// <summary>
			/// Stored column values by column name.
			/// </summary>
			private readonly Dictionary<string, StateItem> f_state = new Dictionary<string, StateItem>();
			/// <summary>
			/// Scopes left by the operation in work: their values go after it.
			/// </summary>
			private ContextScope f_leaving;

			/// <summary>
			/// Scope of the operation in work: the values it gives for the first time live until
			/// this scope is left (None: they are not stored).
			/// </summary>
			public ContextScope Scope {get; set;}

			/// <summary>
			/// Leaving the cash's whole state (Global) leaves its document too.
			/// </summary>
			private static ContextScope Expand(ContextScope scope)
			{
				return (scope & ContextScope.Global) != 0 ? ContextScope.Global | ContextScope.Document : scope;
			}

			/// <summary>
			/// The scope starts anew: its stored values are dropped before the operation is filled.
			/// </summary>
			public void EnterScope(ContextScope scope)
			{
				Drop(Expand(scope));
			}

			/// <summary>
			/// The operation still gets the values of the scope; they are dropped after it.
			/// </summary>
			public void ExitScope(ContextScope scope)
			{
				f_leaving |= Expand(scope);
			}

			public void EndFill()
			{
				Drop(f_leaving);
				f_leaving = ContextScope.None;
				Packet = null;
			}

			public void FillFields()
			{
				foreach(BaseFieldProcessor field in Owner.f_fields_map)
					field.Fill(this);
			}

			/// <summary>
			/// A value already stored keeps its scope.
			/// </summary>
			public void SetState(string name, object value)
			{
				StateItem item;
				if(f_state.TryGetValue(name, out item))
					item.Value = value;
				else if(Scope != ContextScope.None)
					f_state.Add(name, new StateItem(name, Scope, value));
			}

			public bool TryGetState(string name, out object value)
			{
				StateItem item;
				value = f_state.TryGetValue(name, out item) ? item.Value : null;
				return item != null;
			}

			/// <summary>
			/// The packet's decimal field; 0 without it.
			/// </summary>
			public decimal GetDecimal(string name)
			{
				if(!Packet.ContainsField(name) || Packet[name].IsEmpty)
					return 0;
				return Convert.ToDecimal(Packet[name].Value);
			}

			private void Drop(ContextScope scope)
			{
				foreach(StateItem item in f_state.Values.Where(i => (i.Scope & scope) != 0).ToList())
					f_state.Remove(item.Name);
			}
		}

		#endregion
	}
}
