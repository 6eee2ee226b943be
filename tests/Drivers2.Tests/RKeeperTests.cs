using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using PSSDB;
using Xunit;

namespace Drivers2.Tests
{
    [Collection("Drivers")]
    public class RKeeperTests
    {
        const string SYS = "<SysParams><unit_code>5</unit_code><shift_num>3</shift_num><LoginPerson><item_code>12</item_code><item_name>Ivanova</item_name></LoginPerson></SysParams>";

        /// <summary>
        /// A cashier's login cut in two reads and a check line (oper_code 475), with the decimal comma of the Russian
        /// culture the driver writes its numbers in; a broken document fails its read and the next one goes through.
        /// </summary>
        [Fact]
        public void DocumentsBecomeTransactionsOfTheUnitsCash()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                using (var chain = new Chain("079"))
                {
                    var login = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><Document item_code=\"21\" guid=\"g1\">" + SYS + "</Document>");
                    chain.Push(login.Take(60).ToArray());
                    Assert.Empty(chain.Transactions);
                    chain.Push(login.Skip(60).ToArray());
                    chain.Push(Encoding.UTF8.GetBytes("<Document item_code=\"3\" guid=\"g2\">" + SYS
                        + "<ChangedItem><oper_code>475</oper_code><Item><CheckLine><item_code>4601</item_code><item_name>Milk</item_name><item_price>12.50</item_price><item_count>2</item_count></CheckLine></Item></ChangedItem>"
                        + "<Order><item_code>77</item_code></Order></Document>"));
                    Assert.Throws<XmlException>(() => chain.Push(Encoding.UTF8.GetBytes("<Document item_code=\"9\" guid=\"g3\">" + SYS + "</Documen></Document>")));
                    chain.Push(Encoding.UTF8.GetBytes("<Document item_code=\"9\" guid=\"g4\">" + SYS + "</Document>"));

                    var t = chain.Transactions;
                    Assert.Equal(new[] { OperType.АвторизацияПользователя, OperType.ДобавлениеТовараВДокумент, OperType.КонецДокумента },
                        t.Select(i => i.OperType).ToArray());
                    Assert.All(t, i => Assert.Equal(5, i.CashNo));
                    Assert.All(t, i => Assert.Equal("12", i.Cashier.TypedKey));
                    Assert.Equal("Ivanova", t[0].CashierName);
                    Assert.Equal("4601", t[1].Good.TypedKey);
                    Assert.Equal(12.50m, t[1].Price);
                    Assert.Equal(2m, t[1].Quantity);
                    Assert.Equal(25m, t[1].Total);
                    Assert.Equal("77", t[1].DocumentNumber);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// A document cut off without its end is dropped when the next read brings a whole document, which goes through.
        /// </summary>
        [Fact]
        public void AWholeDocumentAfterACutOneGoesThrough()
        {
            using (var chain = new Chain("079"))
            {
                chain.Push(Encoding.UTF8.GetBytes("<Document item_code=\"21\" guid=\"g1\"><SysParams>"));
                chain.Push(Encoding.UTF8.GetBytes("<Document item_code=\"21\" guid=\"g2\">" + SYS + "</Document>"));
                Assert.Equal(new[] { OperType.АвторизацияПользователя }, chain.Transactions.Select(i => i.OperType).ToArray());
            }
        }

        /// <summary>
        /// An order payment (25) without its order is skipped; the documents after it in the same read go through.
        /// </summary>
        [Fact]
        public void APaymentWithoutOrderSkipsOnlyItself()
        {
            using (var chain = new Chain("079"))
            {
                chain.Push(Encoding.UTF8.GetBytes("<Document item_code=\"25\" guid=\"g1\">" + SYS + "</Document>"
                    + "<Document item_code=\"21\" guid=\"g2\">" + SYS + "</Document>"));
                Assert.Equal(new[] { OperType.АвторизацияПользователя }, chain.Transactions.Select(i => i.OperType).ToArray());
            }
        }
    }
}
