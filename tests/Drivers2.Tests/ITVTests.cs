/*
 * Tests for the driver chain of graph 027, which turns UTF-8 datagrams of TransactionBlock
 * elements into transactions. Each test builds a Chain, which loads graphs/027.xml without its
 * network source and starts it. It pushes byte arrays as the datagrams would arrive, then reads
 * the sink's transactions and output. The first test covers one receipt, a block that passes
 * through unchanged, and two receipts sharing a datagram. The second test shows that skipped
 * blocks do not stop the blocks after them.
 */
using System;
using System.Linq;
using System.Text;
using PSSDB;
using PSServerBase;
using Xunit;

namespace Drivers2.Tests
{
    [Collection("Drivers")]
    public class ITVTests
    {
        /// <summary>
        /// Wraps the given inner elements in a TransactionBlock for terminal 5, so a block reads as
        /// the tests' inline XML does.
        /// </summary>
        static byte[] Block(string fields)
        {
            return Encoding.UTF8.GetBytes("<TransactionBlock><Terminal>5</Terminal>" + fields + "</TransactionBlock>");
        }

        /// <summary>
        /// A document in one datagram (the opening block sent last still comes first, the closing 8 last), then a
        /// block without FunctionNumber: it makes no transaction and goes on as it came; then two receipts in one datagram.
        /// </summary>
        [Fact]
        public void DocumentBlocksBecomeTransactionsOfTheTerminalsCash()
        {
            // Disposing the chain stops its head, so each test gets a freshly started chain.
            using (var chain = new Chain("027"))
            {
                var data = Encoding.UTF8.GetBytes(string.Concat(
                    "<TransactionBlock><Terminal>5</Terminal><FunctionNumber>1010</FunctionNumber><CashTime>2024-01-15 10:30:05</CashTime><CheckNumber>101</CheckNumber><Code>4601</Code><ItemName>Milk</ItemName><Price>12.50</Price><Quantity>2</Quantity><Amount>25.00</Amount><PosNum>1</PosNum></TransactionBlock>",
                    "<TransactionBlock><Terminal>5</Terminal><FunctionNumber>8</FunctionNumber><CashTime>2024-01-15 10:30:20</CashTime><CheckNumber>101</CheckNumber><Amount>25.00</Amount></TransactionBlock>",
                    "<TransactionBlock><Terminal>5</Terminal><FunctionNumber>1014</FunctionNumber><CashTime>2024-01-15 10:30:10</CashTime><CheckNumber>101</CheckNumber><Amount>25.00</Amount><CurrencyCode>1</CurrencyCode></TransactionBlock>",
                    "<TransactionBlock><Terminal>5</Terminal><FunctionNumber>1003</FunctionNumber><CashTime>2024-01-15 10:30:00</CashTime><UserId>12</UserId><UserName>Ivanova</UserName><CheckNumber>101</CheckNumber></TransactionBlock>"));
                // One Push stands for one received datagram holding all four blocks concatenated
                // with no separator.
                chain.Push(data);

                // Transactions returns a list copy, so later pushes do not change t.
                var t = chain.Transactions;
                // The expected order follows CashTime (10:30:00, :05, :10, :20), not the order the
                // blocks were sent (1010, 8, 1014, 1003).
                Assert.Equal(new[] { OperType.НачалоДокумента, OperType.ДобавлениеТовараВДокумент, OperType.ОплатаВыплата, OperType.КонецДокумента },
                    t.Select(i => i.OperType).ToArray());
                Assert.All(t, i => Assert.Equal(5, i.CashNo));
                Assert.All(t, i => Assert.Equal("101", i.DocumentNumber));
                // The Terminal value 5 also becomes the SourceID of every output item's channel
                // ident.
                Assert.All(chain.Output, i => Assert.Equal(5, ((PSSourceIDIdent)i.ChannelIdent).SourceID));

                // The 1003 opening gives a sale; the second test shows 1004 giving a return.
                Assert.Equal(PSDBDocumentType.Sale, t[0].DocumentType);
                // UserId 12 of the opening block becomes the cashier key, and its CashTime becomes
                // the date.
                Assert.Equal("12", t[0].Cashier.TypedKey);
                Assert.Equal(new DateTime(2024, 1, 15, 10, 30, 0), t[0].Date);
                Assert.Equal("4601", t[1].Good.TypedKey);
                Assert.Equal(12.50m, t[1].Price);
                Assert.Equal(2m, t[1].Quantity);
                Assert.Equal(25m, t[1].Total);
                // PosNum 1 becomes the position; the price 12.50 times quantity 2 matches the
                // 25.00 total.
                Assert.Equal(1, t[1].Position);
                // 1014: the amount is the payment; currency 1 is cash.
                Assert.Equal(25m, t[2].Payment);
                // A payment block carries its amount only in Payment.
                Assert.Null(t[2].Total);
                Assert.Equal(PSDBPayType.Cash, t[2].PayType);
                // 8 has no total of its own: the amount is the document's.
                Assert.Equal(25m, t[3].TotalDoc);

                // This block has a Terminal and a CashTime but no FunctionNumber.
                var bad = Encoding.UTF8.GetBytes("<TransactionBlock><Terminal>5</Terminal><CashTime>2024-01-15 10:31:00</CashTime></TransactionBlock>");
                chain.Push(bad);
                // The count stays at 4, so the block made no transaction.
                Assert.Equal(4, chain.Transactions.Count);
                // Assert.Same checks that the very same byte array object is the last output data.
                Assert.Same(bad, chain.Output.Last().Data);

                // Two receipts in one datagram: both openings and both ends come.
                chain.Push(Encoding.UTF8.GetBytes(string.Concat(
                    "<TransactionBlock><Terminal>5</Terminal><FunctionNumber>1003</FunctionNumber><CashTime>2024-01-15 10:32:00</CashTime><CheckNumber>103</CheckNumber></TransactionBlock>",
                    "<TransactionBlock><Terminal>5</Terminal><FunctionNumber>8</FunctionNumber><CashTime>2024-01-15 10:32:10</CashTime><CheckNumber>103</CheckNumber><Amount>5.00</Amount></TransactionBlock>",
                    "<TransactionBlock><Terminal>5</Terminal><FunctionNumber>1003</FunctionNumber><CashTime>2024-01-15 10:33:00</CashTime><CheckNumber>104</CheckNumber></TransactionBlock>",
                    "<TransactionBlock><Terminal>5</Terminal><FunctionNumber>8</FunctionNumber><CashTime>2024-01-15 10:33:10</CashTime><CheckNumber>104</CheckNumber><Amount>7.00</Amount></TransactionBlock>")));
                // Skip(4) drops the first receipt; sorting the strings checks which transactions
                // came without fixing their arrival order.
                Assert.Equal(new[] { "103 КонецДокумента", "103 НачалоДокумента", "104 КонецДокумента", "104 НачалоДокумента" },
                    chain.Transactions.Skip(4).Select(i => i.DocumentNumber + " " + i.OperType).OrderBy(i => i).ToArray());
            }
        }

        /// <summary>
        /// A return document in one datagram with a filtered block (1046) and a block without Terminal inside it: only
        /// those two are skipped, the payment and the end after them still come.
        /// </summary>
        [Fact]
        public void SkippedBlocksLeaveTheLaterBlocksOfTheDatagram()
        {
            // A fresh chain, so the transactions seen come only from this datagram.
            using (var chain = new Chain("027"))
            {
                // The 1046 block is filtered and the 1010 block has no Terminal; both sit between
                // the opening and the payment.
                chain.Push(Encoding.UTF8.GetBytes(string.Concat(
                    "<TransactionBlock><Terminal>5</Terminal><FunctionNumber>1004</FunctionNumber><CashTime>2024-01-15 11:00:00</CashTime><CheckNumber>102</CheckNumber></TransactionBlock>",
                    "<TransactionBlock><Terminal>5</Terminal><FunctionNumber>1046</FunctionNumber><CashTime>2024-01-15 11:00:05</CashTime><CheckNumber>102</CheckNumber></TransactionBlock>",
                    "<TransactionBlock><FunctionNumber>1010</FunctionNumber><CashTime>2024-01-15 11:00:06</CashTime><CheckNumber>102</CheckNumber></TransactionBlock>",
                    "<TransactionBlock><Terminal>5</Terminal><FunctionNumber>1014</FunctionNumber><CashTime>2024-01-15 11:00:10</CashTime><CheckNumber>102</CheckNumber><Amount>25.00</Amount><CurrencyCode>1</CurrencyCode></TransactionBlock>",
                    "<TransactionBlock><Terminal>5</Terminal><FunctionNumber>8</FunctionNumber><CashTime>2024-01-15 11:00:20</CashTime><CheckNumber>102</CheckNumber><Amount>25.00</Amount></TransactionBlock>")));

                // Three transactions remain: the skipped blocks, including the item line, add
                // nothing.
                var t = chain.Transactions;
                Assert.Equal(new[] { OperType.НачалоДокумента, OperType.ОплатаВыплата, OperType.КонецДокумента },
                    t.Select(i => i.OperType).ToArray());
                // The 1004 opening gives a return document.
                Assert.Equal(PSDBDocumentType.Return, t[0].DocumentType);
                // The 1014 payment after the skipped blocks still carries its 25.00 amount.
                Assert.Equal(25m, t[1].Payment);
            }
        }
    }
}
