/*
 * Checks that the chain of graph 036 joins journal blocks split across reads and turns them into
 * transactions of the cash named by AparatoNr. HEAD gives every block the date 24.01.15, cash 5
 * and receipt 101, and the journal holds four blocks, the third with the time 10:30:61.
 */
using System;
using System.Linq;
using System.Text;
using PSSDB;
using Xunit;

namespace Drivers2.Tests
{
    [Collection("Drivers")]
    public class POSTraceTests
    {
        /// <summary>
        /// The yy.MM.dd date 24.01.15 is read as 2024-01-15, as asserted for t[0].
        /// </summary>
        const string HEAD = "<TransactionBlock><TransactionDate>24.01.15</TransactionDate><AparatoNr>5</AparatoNr><ReceiptNumber>101</ReceiptNumber>";

        /// <summary>
        /// A journal read in two pieces cut inside a block; a block with a bad time is dropped and the next one still
        /// comes through.
        /// </summary>
        [Fact]
        public void JournalBlocksBecomeTransactionsOfTheAparatosCash()
        {
            using (var chain = new Chain("036"))
            {
                // The blocks are joined with CRLF; each is plain ASCII, so characters and bytes
                // count alike.
                string journal = string.Concat(
                    HEAD, "<TransactionTime>10:30:00</TransactionTime><FunctionNumber>2000</FunctionNumber><UserNumber>12</UserNumber><UserName>Ivanova</UserName></TransactionBlock>\r\n",
                    HEAD, "<TransactionTime>10:30:05</TransactionTime><FunctionNumber>2012</FunctionNumber><LineNr>1</LineNr><PluTitle>Milk</PluTitle><PluBarcode>4601</PluBarcode><PluCount>2</PluCount><PluPrice>12.5</PluPrice><PluAmount>25</PluAmount></TransactionBlock>\r\n",
                    HEAD, "<TransactionTime>10:30:61</TransactionTime><FunctionNumber>2002</FunctionNumber><LineNr>1</LineNr></TransactionBlock>\r\n",
                    HEAD, "<TransactionTime>10:30:10</TransactionTime><FunctionNumber>2004</FunctionNumber><ReceiptAmount>25.00</ReceiptAmount><PaymentCardAmount>25.00</PaymentCardAmount></TransactionBlock>\r\n");
                var bytes = Encoding.UTF8.GetBytes(journal);
                // The first block takes 275 bytes (HEAD 119, time 43, function 37, user number 27,
                // user name 28, end tag 19, CRLF 2), so the cut at 300 falls 25 bytes into the
                // second block's header and only the first block can come out yet.
                chain.Push(bytes.Take(300).ToArray());
                Assert.Single(chain.Transactions);
                // The rest completes the second block; the third, with seconds 61, is dropped and
                // the fourth still follows.
                chain.Push(bytes.Skip(300).ToArray());

                var t = chain.Transactions;
                // Three transactions from the functions 2000, 2012 and 2004; the 2002 block leaves
                // none.
                Assert.Equal(new[] { OperType.НачалоДокумента, OperType.ДобавлениеТовараВДокумент, OperType.Итог }, t.Select(i => i.OperType).ToArray());
                Assert.All(t, i => Assert.Equal(5, i.CashNo));
                Assert.All(t, i => Assert.Equal("101", i.DocumentNumber));
                Assert.Equal(new DateTime(2024, 1, 15, 10, 30, 0), t[0].Date);
                Assert.Equal(PSDBDocumentType.Sale, t[0].DocumentType);
                // UserNumber becomes the cashier's key.
                Assert.Equal("12", t[0].Cashier.TypedKey);
                Assert.Equal("Milk", t[1].Name);
                Assert.Equal(2m, t[1].Quantity);
                Assert.Equal(12.5m, t[1].Price);
                Assert.Equal(25m, t[1].Total);
                // 2004 ends a card receipt: its total and payment, pay type 4.
                Assert.Equal(25m, t[2].TotalDoc);
                Assert.Equal(25m, t[2].Payment);
                Assert.Equal(PSDBPayType.Card, t[2].PayType);
            }
        }
    }
}
