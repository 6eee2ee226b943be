using System;
using System.Collections.Generic;
using PSSDB;

namespace PSServerBase
{
	/// <summary>
	/// One position of a rebuilt basket: quantity, price (every price it had, in order) and total.
	/// </summary>
	public sealed class PSSCNBasketPosition
	{
		private decimal f_price;

		/// <summary>
		/// The position as the transaction gives it; a transaction without quantity or price throws
		/// KeyNotFoundException.
		/// </summary>
		public PSSCNBasketPosition(PSDBTransaction transaction)
		{
			PriceLog = new List<decimal>();
			Quantity = transaction.GetQuantity(this);
			Price = transaction.GetPrice(this);
			Total = transaction.GetTotal(this);
		}

		public decimal Quantity { get; set; }

		/// <summary>
		/// Setting the price adds it to PriceLog.
		/// </summary>
		public decimal Price
		{
			get { return f_price; }
			set
			{
				f_price = value;
				PriceLog.Add(value);
			}
		}

		public decimal Total { get; set; }

		/// <summary>
		/// The prices of the position, the first one first.
		/// </summary>
		public List<decimal> PriceLog { get; private set; }

		/// <summary>
		/// Total from price and quantity, rounded to kopecks as PSDBTransaction.GetTotal does.
		/// </summary>
		public void CalcTotal()
		{
			Total = Math.Round(Price * Quantity, 2);
		}
	}
}
