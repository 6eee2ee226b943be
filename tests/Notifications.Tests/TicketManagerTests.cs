/*
 * Drives the ticket manager with UDP diagnostic reports and checks both the tickets table and the
 * letters caught by a local SMTP receiver. Diagnostic builds one report of an object from
 * fragments of crash elements and manual tickets. The test sends four reports in a row, and each
 * step relies on the tickets the previous one left, so their order matters. The mailing parameters
 * are written before the first datagram goes out.
 */
using System;
using System.Linq;
using System.Text;
using PSBase;
using PSDrivers.Tests;
using PSSDB;
using Xunit;

namespace Notifications.Tests
{
    /// <summary>
    /// 084 from its graph element: an object's diagnostic XML by UDP; the letters go to an SMTP receiver of the test.
    /// </summary>
    [Collection("Notifications")]
    public class TicketManagerTests
    {
        /// <summary>
        /// Asserted later as an ElementType.VideoDecoder ticket; its name 'DVR' and id 'D1'
        /// reappear in the letter as "DVR [D1]".
        /// </summary>
        const string Decoder = "<el id='D1' name='DVR' type='2' owner='' status='1' />";
        /// <summary>
        /// A manual ticket; its id 'M1' is the ElementCode it is looked up by.
        /// </summary>
        const string Printer = "<t id='M1' name='Printer' t_type='1' comment='no paper' />";

        /// <summary>
        /// The root's id 17 and name Shop come back in every subject as "[17] Shop" and as the
        /// ticket's ServerName. The fragments are pasted in unescaped, so they must be well-formed
        /// XML; two empty strings give empty sections, which reads as nothing crashed.
        /// </summary>
        static byte[] Diagnostic(string crash_elements, string manual_tickets)
        {
            return Encoding.UTF8.GetBytes(string.Format("<root id='17' name='Shop'><CrashElements>{0}</CrashElements>" +
                "<ManualTickets>{1}</ManualTickets></root>", crash_elements, manual_tickets));
        }

        [Fact]
        public void Tickets_OpenCloseReopen_AndAreMailed()
        {
            int port = Sink.FreePort();
            using (var smtp = new SmtpReceiver())
            using (new Element("084", "Port", port.ToString()))
            {
                var db = PSStatic.GetDatabase(false);
                var pm = db.CreateParamManager();
                // Closing letters are switched on here; the third step waits for two of them.
                pm.SendTicketsActive = pm.TicketClosedSend = true;
                // The "host+port+sender+" value points the sender at the receiver's port.
                pm.TicketSenderAddress = "127.0.0.1+" + smtp.Port + "+desk@service.local+";
                pm.TicketAddresses = "engineer@service.local";
                pm.TicketIPConfirm = "127.0.0.1";

                // The manual ticket opens at once; the decoder's only on its second crash in a row (ConfirmCount 2).
                // An element that can't be read is logged and left out.
                Sink.SendUdp(port, Diagnostic(Decoder + "<el id='X' name='Bad' type='x' owner='' status='1' />", Printer));
                // One letter only: the manual ticket's, since the decoder has crashed just once so
                // far.
                Assert.True(Wait.Until(() => smtp.Mails.Length == 1), DriverDatabase.Text);
                Assert.True(DriverDatabase.Logged("Ошибка обработки статуса элемента"));
                Sink.SendUdp(port, Diagnostic(Decoder, Printer));
                // A ticket mailed goes on as sent.
                Func<TicketState?> decoder_state = () => db.Tickets.Select(i => i.ElementCode == "D1").Select(i => (TicketState?)i.StateType).SingleOrDefault();
                // The letter count and the stored state are polled together, as they are checked
                // through different channels.
                Assert.True(Wait.Until(() => smtp.Mails.Length == 2 && decoder_state() == TicketState.Send), DriverDatabase.Text);
                var decoder = db.Tickets.Select(i => i.ElementCode == "D1").Single();
                Assert.Equal(new object[] { TicketType.Automatic, TicketState.Send, ElementType.VideoDecoder, "Shop" },
                    new object[] { decoder.TicketType, decoder.StateType, decoder.ElementType, decoder.ServerName });

                // Both gone: both closed.
                Sink.SendUdp(port, Diagnostic("", ""));
                // Four letters: the two openings plus one closing for each ticket.
                Assert.True(Wait.Until(() => smtp.Mails.Length == 4 && decoder_state() == TicketState.Closed), DriverDatabase.Text);

                // The decoder crashes again: its ticket re-opens. The closed manual ticket is reported to the
                // object's API (port 19996 at the sender's address), to be tried again while that fails.
                Sink.SendUdp(port, Diagnostic(Decoder, Printer));
                // The fifth letter is the decoder's re-opening; the printer is reported again yet
                // gets no new letter.
                Assert.True(Wait.Until(() => smtp.Mails.Length == 5 && decoder_state() == TicketState.Send && DriverDatabase.Logged("Закрытие заявки 'M1' на сервере 127.0.0.1")), DriverDatabase.Text);

                decoder = db.Tickets.Select(i => i.ElementCode == "D1").Single();
                var printer = db.Tickets.Select(i => i.ElementCode == "M1").Single();
                // Rows are sorted by enum value and compared as sorted arrays, so the order they
                // were written in does not matter; Send is expected twice.
                Func<TicketState[]> history = () => db.TicketHistory.SelectWithAutoSort().Where(i => i.Ticket.TypedKey == decoder.ID).Select(i => i.StateType).OrderBy(i => i).ToArray();
                Assert.True(Wait.Until(() => history().Length == 5));
                Assert.Equal(new[] { TicketState.Created, TicketState.Send, TicketState.Closed, TicketState.ReOpened, TicketState.Send }.OrderBy(i => i).ToArray(), history());
                Assert.Equal(new object[] { TicketType.Manual, TicketState.Closed }, new object[] { printer.TicketType, printer.StateType });
                // Holds whichever way the call to the object's API went in this run: a logged
                // failure must leave the flag set, a success must clear it.
                Assert.Equal(DriverDatabase.Logged("Закрытие заявки 'M1' на сервере 127.0.0.1 = False"), printer.NeedSendClose);

                // The tag is the second space-separated word, e.g. "Subject: [NEW] ..." splits to
                // "[NEW]".
                var subjects = smtp.Mails.Select(i => i.Split('\n').Single(l => l.StartsWith("Subject:")).Trim()).ToArray();
                Assert.Equal(new[] { "[NEW]", "[NEW]", "[CLOSED]", "[CLOSED]", "[REOPENED]" }, subjects.Select(i => i.Split(' ')[1]));
                Assert.All(subjects, i => Assert.EndsWith("Неисправность оборудования [17] Shop", i));
                // Mails[1] is the decoder's opening letter, the second one sent.
                var opened = smtp.Mails[1];
                Assert.Contains("RCPT TO:<engineer@service.local>", opened);
                Assert.Contains("СОТН", opened);
                Assert.Contains("Элемент : DVR [D1]", opened);
                // The link carries the ticket's own ID and asks for the "inwork" state.
                Assert.Contains(string.Format("http://127.0.0.1:19996/set_ticket_state?id={0}&state=inwork", decoder.ID), opened);
            }
        }
    }
}
