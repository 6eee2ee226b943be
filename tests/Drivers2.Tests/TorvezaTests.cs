using System.Linq;
using System.Text;
using PSSDB;
using Xunit;

namespace Drivers2.Tests
{
    [Collection("Drivers")]
    public class TorvezaTests
    {
        /// <summary>
        /// A record in the default layout (cp866): Prefix 3, Number 6, Mode 4, CassirItem 20, Cassir 30, CK_Number 10,
        /// Count 3, BarCode 13, GoodsItem 30, GoodsName 30, GoodsPrice, GoodsQuant, GoodsSum, Sum 15 each, CardType 3,
        /// CardNumber 20, DiscStr, DiscSum 15 each.
        /// </summary>
        static byte[] Record(string prefix, int mode, string goods_name = "", string price = "", string quant = "", string sum = "")
        {
            var s = prefix + "5".PadLeft(6) + mode.ToString().PadLeft(4) + "12".PadRight(20) + "Иванова".PadRight(30) + "101".PadLeft(10)
                + "1".PadLeft(3) + "4601".PadRight(13) + "".PadRight(30) + goods_name.PadRight(30)
                + price.PadLeft(15) + quant.PadLeft(15) + sum.PadLeft(15) + "".PadLeft(15) + "".PadRight(3) + "".PadRight(20)
                + "".PadLeft(15) + "".PadLeft(15);
            Assert.Equal(262, s.Length);
            return Encoding.GetEncoding(866).GetBytes(s);
        }

        /// <summary>
        /// A document opening and a sale from register 5; a record with a foreign prefix is dropped.
        /// </summary>
        [Fact]
        public void RecordsBecomeTransactionsOfTheirCash()
        {
            using (var chain = new Chain("037"))
            {
                chain.Push(Record("KKM", 4));
                chain.Push(Record("XYZ", 6, "Молоко", "12.50", "2", "25.00"));
                chain.Push(Record("KKM", 6, "Молоко", "12.50", "2", "25.00"));

                var t = chain.Transactions;
                Assert.Equal(new[] { OperType.НачалоДокумента, OperType.ДобавлениеТовараВДокумент }, t.Select(i => i.OperType).ToArray());
                Assert.All(t, i => Assert.Equal(5, i.CashNo));
                Assert.All(t, i => Assert.Equal("101", i.DocumentNumber));
                Assert.All(t, i => Assert.Equal("Иванова", i.CashierName));
                Assert.Equal(PSDBDocumentType.Sale, t[0].DocumentType);
                // No goods item: the bar code stands for it.
                Assert.Equal("4601", t[1].Good.TypedKey);
                Assert.Equal("Молоко", t[1].Name);
                Assert.Equal(12.50m, t[1].Price);
                Assert.Equal(2m, t[1].Quantity);
                Assert.Equal(25m, t[1].Total);
            }
        }
    }
}
