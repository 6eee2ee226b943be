using System;
using System.IO;
using System.Linq;
using LORSAVIO;
using PSBase;
using PSClientBase;
using PSSDB;
using TORDENO.DataModel;
using Xunit;

namespace PSClient2.Tests
{
    /// <summary>
    /// Records the server pushes (IPSServer3HostCallback.SendPacket): a binary packet restored against the
    /// client's database and handed to the object processors, here the live feed of the tickers.
    /// </summary>
    [Collection("PostgreSQL")]
    public class PacketTests
    {
        readonly ClientDatabase f_db;

        public PacketTests(ClientDatabase db)
        {
            f_db = db;
            PSStatic.SetDefaultDataProvider(db.Provider);
            PSClientStatic.ClientContent.Reload();
            ObjectProcessor.Register(GlobalOnlineSource.Current);
            GlobalOnlineSource.Current.Clear();
        }

        /// <summary>
        /// As MainWindow.SendPacket: the packet's object is deserialized, restored against the database and
        /// processed (the window's dispatcher aside).
        /// </summary>
        static void Receive(byte[] data)
        {
            var obj = PSBinary.CreateBinaryFormatter().Deserialize(new MemoryStream(data));
            if (obj is IDMRestore)
                ((IDMRestore)obj).Restore(new DMRestoreContext() { Database = PSStatic.GlobalDatabase });
            ObjectProcessor.Process(obj);
        }

        static PSDBTransaction Transaction(PSDBDocument doc, OperType oper)
        {
            return PSStatic.GetDatabase(false).Transactions.Select(i => i.Document.TypedKey == doc.ID).Single(i => i.OperType == oper);
        }

        [Fact]
        public void APushedTransactionReachesTheLiveFeedAndTheTickersOfItsCashOnly()
        {
            var sent = Transaction(f_db.WithDeletion, OperType.УдалениеТовараИзДокумента);
            var cash = sent.Cash.TypedKey;
            var own = new FilterOnlineSource(GlobalOnlineSource.Current, i => i.Record.CashID == cash);
            var other = new FilterOnlineSource(GlobalOnlineSource.Current, i => i.Record.CashID == Guid.NewGuid());

            Receive(PSBinary.Serialize(sent));

            var item = GlobalOnlineSource.Current.Single();
            var received = Assert.IsType<PSDBTransaction>(item.Record);
            Assert.Equal(sent.ID, received.ID);
            Assert.Equal(sent.Date, item.Date);
            Assert.Equal(1, item.CashNo);
            Assert.Equal(OperType.УдалениеТовараИзДокумента, received.OperType);
            Assert.Same(item, own.Single());
            Assert.Empty(other);
        }

        [Fact]
        public void OpersHiddenInTheTitlerAndDocumentsStayOutOfTheFeed()
        {
            var hidden = Transaction(f_db.Plain, OperType.ДобавлениеТовараВДокумент);
            PSClientStatic.ClientContent.GetOper(hidden.Oper.TypedKey).IsHiddenTitler = true;
            try
            {
                Receive(PSBinary.Serialize(hidden));
                Receive(PSBinary.Serialize(f_db.Plain));
                Assert.Empty(GlobalOnlineSource.Current);
            }
            finally
            {
                PSClientStatic.ClientContent.GetOper(hidden.Oper.TypedKey).IsHiddenTitler = false;
            }
        }
    }
}
