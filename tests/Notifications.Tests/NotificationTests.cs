using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using PSBase;
using PSDrivers.Tests;
using PSServerBase;
using SELRABEX;
using TelegramBotApi;
using Xunit;

namespace Notifications.Tests
{
    /// <summary>
    /// 034: the notices come as PSNotificationBroadcaster sends them (a BinaryFormatter PSViolationNotification in one
    /// UDP datagram, 050's UDPSender) to the UDP source of the part's graph element.
    /// </summary>
    [Collection("Notifications")]
    public class NotificationTests
    {
        const string Token = "4242:local-bot";

        /// <summary>
        /// The notice of one violation of the manual type, as the broadcaster makes it.
        /// </summary>
        static void Notify(int port, string[] emails, string[] telegrams)
        {
            var db = PSStatic.GetDatabase(true);
            var violation = db.Violations.CreateEntityRecord();
            violation.Date = new DateTime(2024, 3, 5, 14, 30, 0);
            violation.ViolationType.Key = 1;
            var notice = new PSViolationNotification(db.ActivePOSObject, new[] { violation }, emails, telegrams);
            using (var ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, notice);
                SendersClass.UDPSender.Send("127.0.0.1", port, ms.ToArray());
            }
        }

        [Fact]
        public void Notice_GoesByMailAndToSubscribedChats()
        {
            int port = Sink.FreePort();
            using (var api = new BotApiServer(18081, Token))
            using (var smtp = new SmtpReceiver())
            using (new Element("034", "Port", port.ToString(), "TelegramBotToken", Token,
                "EMailInfo", "127.0.0.1+" + smtp.Port + "+server@shop.local+"))
            {
                // A chat subscribes with /start; a user without a public name is told to set one.
                api.UserWrites(77, "boss", "/start");
                api.UserWrites(78, null, "/start");
                Assert.True(Wait.Until(() => api.SentMessages.Length == 2));
                Assert.Contains("подписаны", api.SentMessages.Single(i => i.ChatId == 77).Text);
                Assert.Contains("публичное имя", api.SentMessages.Single(i => i.ChatId == 78).Text);
                var chat = PSStatic.GetDatabase(false).TelegramChats.SelectWithAutoSort().Single();
                Assert.Equal(new[] { "77", "boss", "4242" }, new[] { chat.ChatID, chat.User, chat.BotID });

                Notify(port, new[] { "boss@shop.local" }, new[] { "boss", "nobody" });

                Assert.True(Wait.Until(() => api.SentMessages.Length == 3 && smtp.Mails.Length == 1), DriverDatabase.Text);
                var message = api.SentMessages.Last();
                Assert.Equal(77, message.ChatId);
                Assert.Equal("Html", message.ParseMode);
                Assert.Contains("14:30:00 Зафиксирован инцидент", message.Text);
                Assert.Contains("Нарушение, регистрируемое оператором вручную", message.Text);
                var mail = smtp.Mails[0];
                Assert.Contains("RCPT TO:<boss@shop.local>", mail);
                Assert.Contains("Subject: Тревожное событие:", mail);
                Assert.Contains("05.03.2024 14:30:00", mail);
            }
        }

        [Fact]
        public void BadNotice_UnreachableMailServer_RefusedBot_AreLogged()
        {
            int port = Sink.FreePort(), closed = Sink.FreePort();
            using (var api = new BotApiServer(18081, Token))
            using (new Element("034", "Port", port.ToString(), "TelegramBotToken", "13:wrong",
                "EMailInfo", "127.0.0.1+" + closed + "+server@shop.local+"))
            {
                // The Bot API refuses the token: the bot stops.
                Assert.True(Wait.Until(() => DriverDatabase.Logged("TelegramBot Error=401")), DriverDatabase.Text);
                Assert.True(Wait.Until(() => DriverDatabase.Logged("Остановлен TelegramBot ID=13")));

                SendersClass.UDPSender.Send("127.0.0.1", port, new byte[] { 1, 2, 3 });
                Notify(port, new[] { "boss@shop.local" }, null);

                // The bad datagram is logged by the source and the next notice still handled: its mail fails (the
                // SmtpException's text of .NET or of Mono).
                Assert.True(Wait.Until(() => DriverDatabase.Logged("SerializationException")
                    && (DriverDatabase.Logged("NotificationWrapper: Failure sending mail")
                        || DriverDatabase.Logged("NotificationWrapper: Message could not be sent"))), DriverDatabase.Text);
            }
        }
    }
}
