/*
 * Keeps a running model of a POS basket as an array indexed by the transaction's position number,
 * and counts the additions, changes and deletions made to it. ProcessTransaction first drops
 * transactions with a negative position or whose good has no reference. It then dispatches on the
 * operation type: an addition stores a new position, a removal or line cancel clears the slot, and
 * a quantity or price change either creates the slot or updates it and refreshes its total. The
 * Check helpers stop an update when the field it needs is missing.
 */
using System;
using System.Collections.Generic;
using TORDENO.DataModel;
using PSSDB;

namespace PSServerBase
{
	public abstract class PSSCNBasketAnalyzerCtx : PSSCNDocContext
	{
		public PSAutoArray<PSSCNBasketPosition> Basket { get; private set; }
		/// <summary>
		/// These counters only ever increase. ChangeCount counts quantity changes only, never price
		/// changes.
		/// </summary>
		public int AddCount { get; private set; }
		public int ChangeCount { get; private set; }
		public int DeleteCount { get; private set; }

		/// <summary>
		/// Инициализирует новый контекст анализа корзины.
		/// </summary>
		/// <param name="owner">Указатель на экземпляр детектора, к которому привязан данный
		/// контекст.</param>
		/// <param name="transaction">Классификатор сгенерировавшей события транзакции.</param>
		protected PSSCNBasketAnalyzerCtx(PSSCNBasketAnalyzer owner, PSDBTransaction transaction)
			: base(owner, transaction)
		{
			Basket = new PSAutoArray<PSSCNBasketPosition>();
			AddCount = 0;
			ChangeCount = 0;
			DeleteCount = 0;
		}

		/// <summary>
		/// Обрабатывает одну транзакцию POS-терминала.
		/// </summary>
		/// <param name="vtype">Тип создаваемого нарушения.</param>
		/// <param name="transaction">Детали транзакций, передаваемые POS-терминалом.</param>
		/// <param name="sender">Объект, посылающий запрос на создание шаблона.</param>
		/// <returns>Всегда null.</returns>
		public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
		{
			// A null Position compares false against zero, so it passes this guard and is caught
			// later: by the Check helpers, or in the add case by Position.Value throwing.
			if ((transaction.Position < 0) || (!((MasterReference)transaction.Good).HasReference))
			{
				return null;
			}

			switch (transaction.OperType)
			{
				case OperType.ДобавлениеТовараВДокумент:
					try
					{
						PSSCNBasketPosition pos = new PSSCNBasketPosition(transaction);
						// Adding at an occupied index overwrites the old position and still counts
						// as an addition.
						Basket[transaction.Position.Value] = pos;
						AddCount++;
					}
					catch (Exception x)
					{
						// Any failure while building or storing the position, including a missing
						// Position, is rewrapped with the position in the message.
						throw new InvalidOperationException(String.Format("Неверная позиция в корзине {0}.", transaction.Position), x);
					}
					break;

				case OperType.УдалениеТовараИзДокумента:
				case OperType.ОтменаСтрокиТовара:
					CheckTransactionPosition(transaction);
					// The slot is set to null rather than removed, so the other positions keep
					// their indices.
					Basket[transaction.Position.Value] = null;
					DeleteCount++;
					break;

				case OperType.ИзменениеКоличестваТовара:
					CheckTransactionPosition(transaction);
					// A change for an empty slot builds the position from the transaction alone,
					// with no Quantity check.
					if (Basket[transaction.Position.Value] == null)
					{
						Basket[transaction.Position.Value] = new PSSCNBasketPosition(transaction);
					}
					else
					{
						// Updating an existing position requires Quantity. The total is taken from
						// the transaction when present, otherwise it is recomputed by CalcTotal.
						CheckTransactionQuantity(transaction);
						Basket[transaction.Position.Value].Quantity = transaction.Quantity.Value;
						if (transaction.Total.HasValue)
						{
							Basket[transaction.Position.Value].Total = transaction.Total.Value;
						}
						else
						{
							Basket[transaction.Position.Value].CalcTotal();
						}
					}

					// For example, a change to quantity 0 clears the slot and counts as a
					// deletion, not a change. This also applies to a position that was just
					// created.
					if (Basket[transaction.Position.Value].Quantity == 0.0M)
					{
						Basket[transaction.Position.Value] = null;
						DeleteCount++;
					}
					else
					{
						ChangeCount++;
					}
					break;

				// Price changes follow the same create-or-update path but leave all three counters
				// untouched.
				case OperType.ИзменениеЦеныТовараВДокументе:
					CheckTransactionPosition(transaction);
					if (Basket[transaction.Position.Value] == null)
					{
						Basket[transaction.Position.Value] = new PSSCNBasketPosition(transaction);
					}
					else
					{
						CheckTransactionPrice(transaction);
						Basket[transaction.Position.Value].Price = transaction.Price.Value;
						if (transaction.Total.HasValue)
						{
							Basket[transaction.Position.Value].Total = transaction.Total.Value;
						}
						else
						{
							Basket[transaction.Position.Value].CalcTotal();
						}
					}
					break;
			}

			// No violation is produced here; callers read Basket and the counters instead.
			return null;
		}

		/// <summary>
		/// Throws KeyNotFoundException naming the runtime type and the missing field; the Quantity
		/// and Price helpers below do the same.
		/// </summary>
		private void CheckTransactionPosition(PSDBTransaction transaction)
		{
			if (!transaction.Position.HasValue)
			{
				throw new KeyNotFoundException(String.Format("{0}: Не задано в транзакции {1}.", GetType(), "Position"));
			}
		}

		private void CheckTransactionQuantity(PSDBTransaction transaction)
		{
			if (!transaction.Quantity.HasValue)
			{
				throw new KeyNotFoundException(String.Format("{0}: Не задано в транзакции {1}.", GetType(), "Quantity"));
			}
		}

		private void CheckTransactionPrice(PSDBTransaction transaction)
		{
			if (!transaction.Price.HasValue)
			{
				throw new KeyNotFoundException(String.Format("{0}: Не задано в транзакции {1}.", GetType(), "Price"));
			}
		}

	}
}
