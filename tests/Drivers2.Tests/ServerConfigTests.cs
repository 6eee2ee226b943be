using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PSBase;
using PSSDB;
using PSServerBase;
using PSServerIntrf;
using PSTestTransformers;
using Xunit;

namespace Drivers2.Tests
{
    /// <summary>
    /// The two parts that the server's graph names without a driver of their own.
    /// </summary>
    [Collection("Drivers")]
    public class ServerConfigTests
    {
        [Fact]
        public void DriverSourceHoldsItsPlaceAndSendsNothing()
        {
            using (var chain = new Chain("017", false))
            {
                Assert.Equal(PSFilterState.Running, chain.Head.State);
                Assert.Empty(chain.Output);
            }
        }

        /// <summary>
        /// Each cashier gets a cash of its own, numbered in the order they come and kept in CashesByCashier.xml; a
        /// transaction without a cashier keeps its cash; all stay marked to be written as they came; what is not a
        /// transaction is dropped.
        /// </summary>
        [Fact]
        public void CashierDistributorGivesEachCashierACash()
        {
            File.Delete(PSCashCashierMap.FILE_NAME);
            var db = PSStatic.GetDatabase(true);
            Func<string, PSDBTransaction> make = cashier =>
            {
                var t = db.Transactions.CreateEntityRecord();
                t.CashNo = 9;
                if (cashier != null)
                    t.Cashier.TypedKey = cashier;
                return t;
            };

            using (var chain = new Chain("072", false))
            {
                foreach (var cashier in new[] { "C1", "C2", "C1", null })
                    chain.Push(make(cashier), new PSSourceIDIdent(9, null), true);
                chain.Push("text");

                var t = chain.Transactions;
                Assert.Equal(new[] { 1, 2, 1, 9 }, t.Select(i => i.CashNo).ToArray());
                Assert.Equal(new[] { 1, 2, 1, 9 }, chain.Output.Select(i => ((PSSourceIDIdent)i.ChannelIdent).SourceID).ToArray());
                // Written as the driver marked them.
                Assert.All(chain.Output, i => Assert.True(i.SaveData));
                Assert.Equal(db.Cashes.Select(i => i.Code == 2).Single().ID, t[1].Cash.TypedKey);
                Assert.False(t[3].Cash.HasReference);
                var map = XDocument.Load(PSCashCashierMap.FILE_NAME).Root.Elements("Mapping")
                    .ToDictionary(i => i.Attribute("cashier").Value, i => i.Attribute("cash").Value);
                Assert.Equal("1", map["C1"]);
                Assert.Equal("2", map["C2"]);
            }
        }
    }
}
