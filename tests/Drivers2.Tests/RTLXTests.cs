/*
 * Checks that the chain of graph 080 turns StorePoint-PositiveEvent messages into transactions.
 * The header's Terminal gives the cash, Operator the cashier and TransactionType the event kind.
 * Event builds one such element with the date 20240115 and a list of named P parameters. The first
 * test checks a full sale and a headerless event. The second checks the order of transactions when
 * a return start matches nothing.
 */
using System;
using System.Linq;
using System.Text;
using PSSDB;
using Xunit;

namespace Drivers2.Tests
{
    [Collection("Drivers")]
    public class RTLXTests
    {
        /// <summary>
        /// TimeStamp is the date joined to a six-digit time, so "103000" gives 20240115103000, that
        /// is 2024-01-15 10:30:00, as asserted for t[0].
        /// </summary>
        static string Event(int type, string time, string parameters)
        {
            return string.Format("<StorePoint-PositiveEvent><EventHeader Terminal=\"5\" Operator=\"12\" TimeStamp=\"20240115{0}\" TransactionType=\"{1}\"/><Params>{2}</Params></StorePoint-PositiveEvent>",
                time, type, parameters);
        }

        /// <summary>
        /// Login, sale start, an article and a cashless tender in one message; then a message whose event has no
        /// header, which is dropped.
        /// </summary>
        [Fact]
        public void EventsBecomeTransactionsOfTheTerminalsCash()
        {
            using (var chain = new Chain("080"))
            {
                // Four events arrive in one push and give four transactions in order; the
                // article's extra parameter named Unlisted does not stop it from coming through.
                chain.Push(Encoding.UTF8.GetBytes(string.Concat(
                    Event(4021, "103000", "<P Name=\"Till Num\" Value=\"1\"/>"),
                    Event(4092, "103005", "<P Name=\"Till Num\" Value=\"101\"/>"),
                    Event(4002, "103010", "<P Name=\"Till Num\" Value=\"101\"/><P Name=\"Item Code\" Value=\"4601\"/><P Name=\"Description\" Value=\"Milk\"/><P Name=\"Actual Price\" Value=\"12.50\"/><P Name=\"Quantity\" Value=\"2\"/><P Name=\"Sales Amount\" Value=\"25.00\"/><P Name=\"Unlisted\" Value=\"x\"/>"),
                    Event(4003, "103020", "<P Name=\"Till Num\" Value=\"101\"/><P Name=\"Amount\" Value=\"25.00\"/><P Name=\"Tender Type\" Value=\"8\"/>"))));
                // No EventHeader, so this event gives no fifth transaction.
                chain.Push(Encoding.UTF8.GetBytes("<StorePoint-PositiveEvent><Params><P Name=\"Till Num\" Value=\"101\"/></Params></StorePoint-PositiveEvent>"));

                var t = chain.Transactions;
                Assert.Equal(new[] { OperType.АвторизацияПользователя, OperType.НачалоДокумента, OperType.ДобавлениеТовараВДокумент, OperType.ОплатаВыплата },
                    t.Select(i => i.OperType).ToArray());
                Assert.All(t, i => Assert.Equal(5, i.CashNo));
                // Every event's Operator 12 becomes the cashier's key.
                Assert.All(t, i => Assert.Equal("12", i.Cashier.TypedKey));
                Assert.Equal(new DateTime(2024, 1, 15, 10, 30, 0), t[0].Date);
                Assert.Equal(PSDBDocumentType.Sale, t[1].DocumentType);
                // The Till Num of the sale start becomes the document number.
                Assert.Equal("101", t[1].DocumentNumber);
                Assert.Equal("4601", t[2].Good.TypedKey);
                Assert.Equal("Milk", t[2].Name);
                Assert.Equal(12.50m, t[2].Price);
                Assert.Equal(2m, t[2].Quantity);
                Assert.Equal(25m, t[2].Total);
                // Tender type 8 is cashless: payment by statement.
                Assert.Equal(25m, t[3].Payment);
                Assert.Equal(PSDBPayType.Ведомости, t[3].PayType);
            }
        }

        /// <summary>
        /// A return start whose reference matches no pending collection: the logout goes on as a logout after the
        /// zero-total invoice start, not as a second invoice start.
        /// </summary>
        [Fact]
        public void AnUnpairedReturnKeepsTheLogout()
        {
            // Three events in one push: a start with Sales Amount 500, a return start with
            // Reference 99 and one with Grand Total 120.
            using (var chain = new Chain("080"))
            {
                chain.Push(Encoding.UTF8.GetBytes(string.Concat(
                    Event(4090, "110000", "<P Name=\"Till Num\" Value=\"7\"/><P Name=\"Sales Amount\" Value=\"500\"/>"),
                    Event(4222, "110010", "<P Name=\"Till Num\" Value=\"14\"/><P Name=\"Reference\" Value=\"99\"/>"),
                    Event(4065, "110020", "<P Name=\"Till Num\" Value=\"15\"/><P Name=\"Grand Total\" Value=\"120\"/>"))));

                // Exactly three transactions with a single НачалоДокумента, so the unmatched
                // reference adds no second document start.
                Assert.Equal(new[] { OperType.НачалоЗаправки, OperType.НачалоДокумента, OperType.ПредварительныйИтог },
                    chain.Transactions.Select(i => i.OperType).ToArray());
            }
        }
    }
}
