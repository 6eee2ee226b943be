/*
 * Clients of the running server are played over WCF, using the server's own contracts and net.tcp
 * binding on WcfPort. The tests log in, register a duplex client and receive transactions that are
 * pushed through PacketSource as they are written. They also catch a violation notice on the
 * fixture's UDP listener and show that a queue analysis source with no protection key drops every
 * packet. Channels are aborted in finally blocks, so no open session outlives its test.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using LORSAVIO;
using PSBase;
using PSSDB;
using PSServerBase;
using PSServerIntrf;
using QueueAnalysis;
using SOLLERO;
using Xunit;

namespace PSServer3.Tests
{
    /// <summary>
    /// The server's services for the clients (WCF, through the server's own contracts and binding), its notices and
    /// the licence without a key.
    /// </summary>
    public partial class ServerTests
    {
        private EndpointAddress Address(string service)
        {
            return new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/PSServer3/{1}/", f_server.WcfPort, service));
        }

        private static byte[] Hash(string password)
        {
            // Passwords go over the wire as the MD5 hash of their UTF-8 bytes.
            return MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(password));
        }

        [Fact]
        public void LoginService_LetsAStandardUserInAndRefusesAWrongPassword()
        {
            var factory = new ChannelFactory<IPSLoginService>(PSServiceHosts.CreateTcpBinding(), Address("PSLoginService"));
            var service = factory.CreateChannel();
            try
            {
                // The three standard users, compared in this order.
                Assert.Equal(new[] { "Администратор", "Аналитик", "Оператор" }, service.GetUserNames());
                var user = service.Login("Аналитик", Hash("222"));
                // The role manager comes in a separate call as serialized bytes and has to be
                // attached before Role is read.
                user.RoleManager = (PSACRoleManager)PSBinary.Deserialize(service.GetRoleManager("Аналитик", Hash("222")));
                Assert.Equal("Аналитик", user.Role.Name);
                // A wrong password comes back as a FaultException.
                Assert.ThrowsAny<FaultException>(() => service.Login("Аналитик", Hash("111")));
            }
            finally
            {
                ((IClientChannel)service).Abort();
                // Abort rather than Close, because Close on a faulted channel throws again.
                factory.Abort();
            }
        }

        private sealed class Client : IPSServer3HostCallback
        {
            /// <summary>
            /// Callbacks arrive on WCF threads; TryTake lets the test wait for them with a timeout.
            /// </summary>
            public readonly BlockingCollection<object> Packets = new BlockingCollection<object>();
            public readonly ManualResetEvent Accepted = new ManualResetEvent(false);
            /// <summary>
            /// Null until SendLicenseInfo has been received.
            /// </summary>
            public bool? LicenseValid;

            public void SendPacket(byte[] packet_data)
            {
                // Each pushed packet is a BinaryFormatter-serialized object.
                Packets.Add(new BinaryFormatter().Deserialize(new MemoryStream(packet_data)));
            }

            public void SendLicenseInfo(bool is_demo_mode, bool is_valid, bool is_expired, int cash_num, int rclient_num, DateTime? end_date)
            {
                LicenseValid = is_valid;
            }

            public void Disconnect() { }
            public void SendAccepted() { Accepted.Set(); }
            public void SetKeyState(bool is_connected) { }
        }

        [Fact]
        public void RegisteredClient_GetsTheTransactionsPushedAsTheyAreWritten()
        {
            var client = new Client();
            var factory = new DuplexChannelFactory<IPSServer3Host>(new InstanceContext(client), PSServiceHosts.CreateTcpBinding(), Address("PSServer3Host"));
            var host = factory.CreateChannel();
            try
            {
                host.RegisterClient();
                // No protection key: the licence is not valid, the local client is still accepted.
                Assert.True(client.Accepted.WaitOne(10000));
                Assert.False(client.LicenseValid);

                f_server.Packets.Push(1, 7, "W");
                f_server.Packets.Push(2, 7, "W", "G7", 1, 5);
                object packet;
                PSDBTransaction pushed = null;
                // Skips packets that aren't transactions, and stops at the first transaction or
                // after 10 s without any packet.
                while (pushed == null && client.Packets.TryTake(out packet, 10000))
                    pushed = packet as PSDBTransaction;
                Assert.NotNull(pushed);
                Assert.Equal(7, pushed.CashNo);
                Assert.Equal("W", pushed.DocumentNumber);
                host.UnregisterClient();

                // The cash is active while its transactions are fresh.
                RunningServer.WaitFor(db => db.Transactions.Select().Where(i => i.CashNo == 7).ToArray(), 2);
                Assert.True(PSServerStatic.CashIsActive(7, 1));
                Assert.False(PSServerStatic.CashIsActive(8, 1));
                // Other tests may have made cashes active too, so only a range is checked.
                Assert.InRange(PSServerStatic.ActiveCashCount(1), 1, 10);
            }
            finally
            {
                ((IClientChannel)host).Abort();
                factory.Abort();
            }
        }

        [Fact]
        public void NotificationBroadcaster_SendsAViolationNoticeOverUdp()
        {
            var db = PSStatic.GetDatabase(false);
            var type = db.ViolationTypes.Select().First();
            var violation = db.Violations.CreateEntityRecord();
            violation.ViolationType.SetRecord(type);
            violation.Date = DateTime.Now;
            violation.CashNo = 9;
            // The violation belongs to the system user, which always exists.
            violation.User.Key = PSDBUser.SYSTEM_UUID;
            // Its receipt, which the DB writer stores on its own thread, isn't stored yet.
            violation.Document.Key = Guid.NewGuid();
            // The violation goes into the graph from the source, with cash 9 as its source ID.
            f_server.Packets.Send(new PSData(violation, new PSSourceIDIdent(9, f_server.Packets, null)));

            // Receive throws a SocketException if no notice arrives within 10 s.
            f_server.Notices.Client.ReceiveTimeout = 10000;
            var from = new IPEndPoint(IPAddress.Any, 0);
            var notice = (PSViolationNotification)new BinaryFormatter().Deserialize(new MemoryStream(f_server.Notices.Receive(ref from)));

            // The recipient comes from NTFViolationEMail, set when the fixture was made.
            Assert.Equal(new[] { "shop@127.0.0.1" }, notice.EMailRecipients);
            Assert.Null(notice.TelegramRecipients);
            // The statistics are keyed by violation type code and hold one violation of this type.
            Assert.Equal(1, notice.GetViolationStatistics()[type.Code]);
            Assert.Equal(0M, notice.Sum);
        }

        [Fact]
        public void QueueAnalysis_WithoutAKey_DropsEveryPacket()
        {
            var source = new PelroRaSource();
            var collector = new Collector();
            PSFilter.Connect(source, collector);
            source.Start();
            // One text packet and one byte packet; without a key neither reaches the collector.
            source.PushData(new PSData("#Q;1;3", null));
            source.PushData(new PSData(Encoding.UTF8.GetBytes("#S;1;70;1"), null));
            source.Stop();

            Assert.Empty(collector.Data);
        }
    }
}
