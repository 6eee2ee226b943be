/*
 * Defines the parts used to turn Ixsario packets into database transactions: the source operation
 * codes, context scopes, a per-cash-register Context, and processors for operations and fields.
 * Operation processors sit in a static map keyed by source operation. Calling Fill first enters or
 * exits the processor's scope on the context and then runs its specific fill step. An automatic
 * processor sets the transaction's operation type and then asks the context to fill fields. Field
 * processors copy one packet field into one column of the "transaction" table.
 */
using System;
using System.IO;

using PS3Intrf;
using PSBase;
using PSServerBase;
using PSSDB;
using TORDENO.DataModel;
using PSServerIntrf;

namespace Ixsario
{
	using FieldInfo = FieldDef;

	// ===========================================================================

	public partial class IxsarioTransformer
		: PSTransactionCreator
	{
		#region Описание методов обработки операций
		/// <summary>
		/// Numbered consecutively from 1, so закрытие_смены is 5, денежная_операция is 15 and
		/// оплата is 20. Context.Oper casts the packet event to this enum, so these numbers must
		/// match the incoming FunctionNumber codes.
		/// </summary>
		private enum IxsarioOper {
			запуск_кассы = 1,
			регистрация_пользователя,
			выход_пользователя,
			открытие_смены,
			закрытие_смены,
			создание_операции,
			возобновление_отложенной_операции,
			закрытие_операции,
			операция_отложена,
			отмена_операции,
			действия_перед_закрытием_операции,
			добавлена_товарная_позиция,
			позиция_изменена,
			позиция_удалена,
			денежная_операция,
			поставить_задание_на_печать_товарного_чека,
			открытие_денежного_ящика,
			выход,
			требуется_нумерация_товарных_позиций,
			оплата,
		}
		/// <summary>
		/// Flags allow a combined scope; Global | Document has the value 3.
		/// </summary>
		[Flags]
		private enum ContextScope
		{
			None = 0,
			Global = 1,
			Document = 2,
		}
		/// <summary>
		/// Tells BaseOperProcessor.Fill whether to enter the scope, exit it, or leave the context
		/// unchanged.
		/// </summary>
		private enum ContextScopeMode
		{
			None,
			Enter,
			Exit,
		}
		private delegate void OperProcessorHandler(Context ctx);

		/// <summary>
		/// A named value tagged with the scope it belongs to; Value can be changed after creation,
		/// while Name and Scope cannot.
		/// </summary>
		sealed class StateItem
		{
			public string Name {get; private set;}
			public ContextScope Scope {get; private set;}
			public object Value {get; set;}

			public StateItem(string name, ContextScope scope, object value)
			{
				Name = name;
				Scope = scope;
				Value = value;
			}
		}
		sealed partial class Context
			: PSObject
		{
			/// <summary>
			/// One context per cash number, named after it in the log. Packet must be set before
			/// Oper is read, because Oper is computed from Packet.Event.
			/// </summary>
			public IxsarioTransformer Owner {get; private set;}
			public int CashNo {get; private set;}
			public PSDBTransaction Transaction {get; set;}
			public IPSPacket Packet {get; set;}
			public IxsarioOper Oper {get {return (IxsarioOper)Packet.Event;}}

			public Context(IxsarioTransformer owner, int cash_no)
				: base(String.Format("IxsarioTransformer.Context[{0}]", cash_no))
			{
				Owner = owner;
				CashNo = cash_no;
				Log("Контекст создан.");
			}
		}

		/// <summary>
		/// Keyed by SrcOper, so each source operation can have at most one processor.
		/// </summary>
		sealed class OperProcessorMap
			: System.Collections.ObjectModel.KeyedCollection<IxsarioOper, BaseOperProcessor>
		{
			protected override IxsarioOper GetKeyForItem(BaseOperProcessor item)
			{
				return item.SrcOper;
			}
		}

		abstract class BaseOperProcessor
		{
			protected abstract void InternalFill(Context ctx);

			public IxsarioOper SrcOper {get; private set;}
			public ContextScope Scope {get; private set;}
			public ContextScopeMode ScopeMode {get; private set;}
			/// <summary>
			/// The scope change happens before InternalFill, so the fill step already sees the
			/// entered or exited scope.
			/// </summary>
			public void Fill(Context ctx)
			{
				if(ScopeMode == ContextScopeMode.Enter)
					ctx.EnterScope(Scope);
				else if(ScopeMode == ContextScopeMode.Exit)
					ctx.ExitScope(Scope);
				InternalFill(ctx);
			}

			protected BaseOperProcessor(IxsarioOper src_oper, ContextScope scope, ContextScopeMode scope_mode)
			{
				SrcOper = src_oper;
				Scope = scope;
				ScopeMode = scope_mode;
			}
		}

		/// <summary>
		/// Runs a caller-supplied handler for operations that need custom logic.
		/// </summary>
		sealed class ManualOperProcessor
			: BaseOperProcessor
		{
			public OperProcessorHandler Handler {get; private set;}

			public ManualOperProcessor(IxsarioOper src_oper, OperProcessorHandler handler, ContextScope scope = ContextScope.None, ContextScopeMode scope_mode = ContextScopeMode.None)
				: base(src_oper, scope, scope_mode)
			{
				Handler = handler;
			}

			protected override void InternalFill(Context ctx)
			{
				Handler(ctx);
			}
		}

		sealed class AutoOperProcessor
			: BaseOperProcessor
		{
			public OperType DestOper {get; private set;}
			public AutoOperProcessor(IxsarioOper src_oper, OperType dest_oper, ContextScope scope = ContextScope.None, ContextScopeMode scope_mode = ContextScopeMode.None)
				: base(src_oper, scope, scope_mode)
			{
				DestOper = dest_oper;
			}

			/// <summary>
			/// OperType is set before FillFields, so field filling sees the new operation type.
			/// </summary>
			protected override void InternalFill(Context ctx)
			{
				ctx.Transaction.OperType = DestOper;
				ctx.FillFields();
			}
		}

		#endregion
		#region Описание полей операций

		/// <summary>
		/// None of these entries passes a scope mode, so their ScopeMode is None and Fill changes
		/// no scope for them. The map holds only these four source operations.
		/// </summary>
		private static readonly OperProcessorMap f_opers_map = new OperProcessorMap
		{
			new AutoOperProcessor(IxsarioOper.возобновление_отложенной_операции, OperType.ВосстановлениеОтложенногоЧека, ContextScope.Document),
			new AutoOperProcessor(IxsarioOper.выход, OperType.ВыходИзКассы, ContextScope.Global),
			new AutoOperProcessor(IxsarioOper.выход_пользователя, OperType.РазрегистрацияПользователя, ContextScope.Global),
			new AutoOperProcessor(IxsarioOper.денежная_операция, OperType.Инкассация),
		};
		#region Базовые заготовки для обработчиков полей
		abstract class BaseFieldProcessor
		{
			public FieldInfo DestField {get; private set;}
			/// <summary>
			/// Only columns of the "transaction" table are accepted; any other table raises
			/// ArgumentOutOfRangeException.
			/// </summary>
			protected BaseFieldProcessor(FieldInfo dest_field)
			{
				if(dest_field.TableDef.Name != "transaction")
					throw new ArgumentOutOfRangeException("dest_field");
				DestField = dest_field;
			}

			/// <summary>
			/// Returns whether a value was written to the transaction.
			/// </summary>
			public abstract bool Fill(Context ctx);
		}

		sealed class AutoFieldprocessor
			: BaseFieldProcessor
		{
			public string SrcField {get; private set;}
			public AutoFieldprocessor(FieldInfo dest_field, string src_field)
				: base(dest_field)
			{
				SrcField = src_field;
			}

			/// <summary>
			/// Returns false and leaves the column unchanged when the source field is missing or
			/// empty; otherwise copies the value into the column at DestField.Index.
			/// </summary>
			public override bool Fill(Context ctx)
			{
				if(!ctx.Packet.ContainsField(SrcField) || ctx.Packet[SrcField].IsEmpty)
					return false;
				ctx.Transaction.Wrapper[DestField.Index].Value = ctx.Packet[SrcField].Value;
				return true;
			}
		}
		#endregion
		#endregion

		public IxsarioTransformer()
			: base("IxsarioTransformer") {}

		/// <summary>
		/// Only the base class start-up runs; this class adds nothing of its own.
		/// </summary>
		protected override void FilterStart()
		{
			base.FilterStart();
		}
		protected override void FilterAskStop()
		{
		}
		protected override void FilterStop()
		{
		}
	}
}
