using System;
using System.Linq;
using System.Net;
using System.Text;
using PSBase;
using PSNetFilters;
using PSSDB;
using Xunit;

namespace Drivers2.Tests
{
    [Collection("Drivers")]
    public class IxsarioTests
    {
        /// <summary>
        /// The op_code of the document-creating block; it comes back as DocumentNumber in "N" form,
        /// the 32 hex digits without hyphens.
        /// </summary>
        static readonly Guid DOC = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");

        /// <summary>
        /// Every block carries the same XML declaration and date, 2024-01-15; time fills
        /// TransactionTime and fields is appended as raw XML after it. For example, time "10:30:25"
        /// gives the Date 2024-01-15 10:30:25 that is asserted for the last transaction.
        /// </summary>
        static byte[] Block(int function, string time, string fields = "")
        {
            return Encoding.UTF8.GetBytes(string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><TransactionBlock><FunctionNumber>{0}</FunctionNumber><TransactionDate>2024-01-15</TransactionDate><TransactionTime>{1}</TransactionTime>{2}</TransactionBlock>",
                function, time, fields));
        }

        /// <summary>
        /// The blocks of cash 7 (by its IP), one of cash 8 between them: the cash's start gives the shift to all that
        /// follow, the document's number lives from its creation to its closing, each for its own cash. A block
        /// without the XML declaration, an unknown function and the register's request to number positions give no
        /// transaction.
        /// </summary>
        [Fact]
        public void BlocksBecomeTransactionsInTheStateOfTheirCash()
        {
            var db = PSStatic.GetDatabase(true);
            // Both cashes must exist before the pushes, or their IPs could not be matched to a
            // cash; Code becomes the transactions' CashNo.
            foreach (var code in new[] { 7, 8 })
            {
                var cash = db.ActivePOSObject.Cashes.CreateEntityRecord();
                cash.Code = code;
                cash.Name = "Ixsario " + code;
                cash.IP = "127.0.0." + code;
                cash.Insert();
            }

            // With the default skip_network the pushes enter the element after the network source,
            // so the test's idents stand in for the network.
            using (var chain = new Chain("030"))
            {
                var ident = new IPAddressIdent(null, IPAddress.Parse("127.0.0.7"));
                chain.Push(Block(1, "10:30:00", "<shift_number>3</shift_number>"), ident);
                chain.Push(Block(6, "10:30:05", "<op_code>" + DOC + "</op_code>"), ident);
                // Another cash in between: it has neither the shift nor the document.
                chain.Push(Block(12, "10:30:06", "<pos>1</pos>"), new IPAddressIdent(null, IPAddress.Parse("127.0.0.8")));
                // No XML declaration, so no transaction from it.
                chain.Push(Encoding.UTF8.GetBytes("<TransactionBlock><FunctionNumber>12</FunctionNumber></TransactionBlock>"), ident);
                chain.Push(Block(12, "10:30:10", "<pos>1</pos><quant>2</quant><price>12.50</price><opsum>25.00</opsum><manual_bc>1</manual_bc><found_by_name/>"), ident);
                // Function 19 and function 99 in the next line add nothing to the expected list.
                chain.Push(Block(19, "10:30:11"), ident);
                chain.Push(Block(99, "10:30:12"), ident);
                chain.Push(Block(20, "10:30:15", "<cash_sum>25.00</cash_sum><cashless_sum>0</cashless_sum>"), ident);
                chain.Push(Block(8, "10:30:20", "<check_sum>25.00</check_sum>"), ident);
                chain.Push(Block(17, "10:30:25"), ident);

                // Single also proves that cash 8's block gave exactly one transaction.
                var other = chain.Transactions.Single(i => i.CashNo == 8);
                Assert.Null(other.DocumentNumber);
                Assert.Null(other.ShiftNumber);

                var t = chain.Transactions.Where(i => i.CashNo == 7).ToList();
                // Six transactions from the functions 1, 6, 12, 20, 8 and 17, in the order they
                // were pushed.
                Assert.Equal(new[] { OperType.СтартКассы, OperType.НачалоДокумента, OperType.ДобавлениеТовараВДокумент, OperType.ОплатаВыплата, OperType.КонецДокумента, OperType.ОткрытКассовыйЯщик },
                    t.Select(i => i.OperType).ToArray());
                Assert.All(t, i => Assert.Equal(7, i.CashNo));
                Assert.All(t, i => Assert.Equal(3, i.ShiftNumber));
                Assert.Equal(new DateTime(2024, 1, 15, 10, 30, 0), t[0].Date);
                Assert.Equal(new DateTime(2024, 1, 15, 10, 30, 25), t[5].Date);
                Assert.Null(t[0].DocumentNumber);
                // The document number holds from function 6 through function 8 (t[1] to t[4]), and
                // is absent before it and after it.
                Assert.All(t.Skip(1).Take(4), i => Assert.Equal(DOC.ToString("N"), i.DocumentNumber));
                Assert.Null(t[5].DocumentNumber);

                Assert.Equal(1, t[2].Position);
                Assert.Equal(2m, t[2].Quantity);
                Assert.Equal(12.50m, t[2].Price);
                Assert.Equal(25m, t[2].Total);
                Assert.Equal(PSDBInputKind.ManuaBarcode, t[2].InputKind);
                Assert.Equal(25m, t[3].Payment);
                Assert.Equal(PSDBPayType.Cash, t[3].PayType);
                Assert.Equal(25m, t[4].TotalDoc);
            }
        }
    }
}
