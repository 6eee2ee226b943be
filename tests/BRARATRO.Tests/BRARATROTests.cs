using System;
using System.IO;
using System.Linq;
using System.Threading;
using BRARATRO;
using PSSDB;
using Xunit;

namespace PSDrivers.Tests
{
    public class BRARATROTests : IClassFixture<DriverDatabase>
    {
        static string Event(string type, string date, params string[] attributes)
        {
            return string.Format("<event><id>{0}</id><date>{1}</date><type>{0}</type>{2}</event>", type, date,
                string.Concat(attributes.Select(i => i.Split('=')).Select(i => string.Format("<attribute><name>{0}</name><value>{1}</value></attribute>", i[0], i[1]))));
        }

        /// <summary>
        /// Runs the source of GraphElement.xml (terminal Bar on cash 3) against the REST API stand-in on 127.0.0.1: the
        /// feed's history is taken by the first poll, then the given events are added and the first count
        /// transactions they give are returned.
        /// </summary>
        static PSDBTransaction[] Poll(int count, params string[] events)
        {
            var feed = Path.GetTempFileName();
            // The feed's history: the first poll only takes its revision.
            var history = Event("sessionOpened", "2024-01-15T09:00:00", "terminal=Bar");
            File.WriteAllText(feed, "<eventsList>" + history + "</eventsList>");
            int port = Sink.FreePort();
            try
            {
                using (var server = new RestoServer.RestoServer(port, "admin", "secret", feed))
                {
                    var sink = new Sink();
                    var source = (BRARATROSource)sink.Load("GraphElement.xml");
                    source.Host = "http://127.0.0.1:" + port;
                    source.Password = "secret";
                    source.Terminals = "Bar(3)";
                    source.Delay = 1;
                    source.Start();
                    try
                    {
                        // What comes after the first poll is new.
                        for (int i = 0; i < 100 && server.EventRequests == 0; i++)
                            Thread.Sleep(100);
                        File.WriteAllText(feed, "<eventsList>" + history + string.Concat(events) + "</eventsList>");
                        Assert.True(sink.WaitFor(count), DriverDatabase.Text);
                    }
                    finally
                    {
                        source.Stop();
                    }
                    return sink.Transactions.ToArray();
                }
            }
            finally
            {
                File.Delete(feed);
            }
        }

        /// <summary>
        /// Events of the restaurant system's feed, polled from its REST API (stand-in on 127.0.0.1), come out as the
        /// transactions of the terminal's cash: order opened, a dish added (quantity taken from "2 x"), the payment
        /// split into cash and card; the event of a terminal with no cash is refused.
        /// </summary>
        [Fact]
        public void FeedEventsBecomeTransactions()
        {
            var t = Poll(4,
                Event("orderOpened", "2024-01-15T10:30:00", "terminal=Hall", "orderNum=100"),
                Event("orderOpened", "2024-01-15T10:30:01", "terminal=Bar", "orderNum=101", "user=5", "userName=Anna"),
                Event("addItemToOrder", "2024-01-15T10:31:00", "terminal=Bar", "orderNum=101", "dishes=2 x Soup", "sum=10.00"),
                Event("orderPaid", "2024-01-15T10:32:00", "terminal=Bar", "orderNum=101", "sum=15.00", "sumCash=10.00", "sumCard=5.00", "sumCredit=0", "changeSum=0"));
            Assert.Equal(new[] { OperType.НачалоДокумента, OperType.ДобавлениеТовараВДокумент, OperType.ОплатаВыплата, OperType.ОплатаВыплата },
                t.Select(i => i.OperType).ToArray());
            Assert.All(t, i => Assert.Equal(3, i.CashNo));
            Assert.All(t, i => Assert.Equal("101", i.DocumentNumber));
            Assert.Equal(new DateTime(2024, 1, 15, 10, 30, 1), t[0].Date);
            Assert.Equal(PSDBDocumentType.Sale, t[0].DocumentType);
            Assert.Equal("5", t[0].Cashier.TypedKey);
            Assert.Equal("Anna", t[0].CashierName);
            Assert.Equal("Soup", t[1].Name);
            Assert.Equal(2m, t[1].Quantity);
            Assert.Equal(5m, t[1].Price);
            Assert.Equal(10m, t[1].Total);
            Assert.Equal(new[] { PSDBPayType.Cash, PSDBPayType.Card }, t.Skip(2).Select(i => i.PayType).ToArray());
            Assert.Equal(new decimal?[] { 10m, 5m }, t.Skip(2).Select(i => i.Payment).ToArray());

            Assert.True(DriverDatabase.Logged("Не найдено соотвествие терминалу 'Hall'"));
        }

        /// <summary>
        /// A payment without "sumCredit" fails after its parts are sent; the later events of the same poll still
        /// come through.
        /// </summary>
        [Fact]
        public void FailedEventKeepsTheRestOfItsPoll()
        {
            var t = Poll(2,
                Event("orderPaid", "2024-01-15T10:32:00", "terminal=Bar", "orderNum=101", "sum=10.00", "sumCash=10.00", "sumCard=0", "changeSum=0"),
                Event("orderOpened", "2024-01-15T10:33:00", "terminal=Bar", "orderNum=102"));
            Assert.Equal(new[] { OperType.ОплатаВыплата, OperType.НачалоДокумента }, t.Select(i => i.OperType).ToArray());
            Assert.Equal("102", t[1].DocumentNumber);
        }
    }
}
