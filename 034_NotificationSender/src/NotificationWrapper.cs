/*
 * Forwards binary-serialized violation notifications as HTML text to Telegram chats and to email
 * recipients, acting as a pipeline transform filter. FilterStart loads the database and the
 * violation types once and, when a bot token is set, creates the Telegram client and subscribes
 * its handlers. When a user sends "/start" to the bot, a chat record (user name, chat id, bot id)
 * is stored in the database. ProcessData later looks those records up by recipient nickname. Both
 * message builders turn violation codes into names through the cached type array, so FilterStart
 * must run before ProcessData.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Runtime.Serialization.Formatters.Binary;

using MailUtils;
using TORDENO.DataModel;
using PSServerBase;
using PS3Intrf;
using PSBase;
using PSSDB;
using PSServerIntrf;
using Telegram.Bot;
using Telegram.Bot.Args;
using Telegram.Bot.Types.Enums;
using Telegram.Bot.Exceptions;

namespace NotificationSender
{   /// <summary>
    /// <version>4.X; 5.X</version>
    /// <description>
    /// Фильтр, в котором инкапсулирован Telegram.Bot.TelegramBotClient. Рассылает уведомления о тревожных
    /// событиях в зарегистрированные чаты Telegram и на почту.
    /// </description>
    /// </summary>
    public class NotificationWrapper : PSTransformFilter
    {
        /// <summary>
        /// Клиент Telegram-бота
        /// </summary>
        TelegramBotClient telegramBot;
        /// <summary>
        /// База данных. Нрузится при загрузке
        /// </summary>
        SELRABEXDatabase db;
        /// <summary>
        /// Типы тревожных событий
        /// </summary>
        PSDBViolationType[] vTypes;
        /// <summary>
        /// Токе для Telegram.Bot.TelegramBotClient
        /// </summary>
        [PSObjectConfigField(true)]
        public String TelegramBotToken { 
            // When this is empty, FilterStart creates no client and ProcessData skips the Telegram
            // branch.
            set; get;
        }
        /// <summary>
        /// Сервисная информация для отправки почты:
        /// четыре поля, разделённых '+', второе поле - номер порта
        /// </summary>
        [PSObjectConfigField(true)]
        public String EMailInfo
        {
            // Trimmed and split on '+'. Exactly four parts go to MailSender as (part 0, port from
            // part 1, part 2, "", part 3), so "host+25+a+b" gives port 25. Trim only strips the
            // outer ends, and a non-numeric second part makes Int32.Parse throw inside
            // ProcessData.
            set; get;
        }
        /// <summary>
        /// Taken only by ProcessData, so one notification is handled at a time. The Telegram event
        /// handlers run without it.
        /// </summary>
        Object lockObj = new Object();

        /// <summary>
        /// One shared instance, used only inside the lock in ProcessData.
        /// </summary>
        BinaryFormatter formatter = new BinaryFormatter();

        /// <summary>
        /// Конструктор
        /// </summary>
        public NotificationWrapper()
            : base("NotificationWrapper")
        {
            // ServicePointManager settings are process-wide, so constructing this filter changes
            // the allowed protocols for every HTTP connection in the process.
            ServicePointManager.SecurityProtocol =
            SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // Replaces any earlier process-wide callback. A server certificate is accepted only
            // when the policy errors value is None.
            ServicePointManager.ServerCertificateValidationCallback =
                (RemoteCertificateValidationCallback)((e, c, v, p) => p == SslPolicyErrors.None);
        }
        /// <summary>
        /// Отсылка уведомлений на телеграм и почту
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected override bool ProcessData(PSData input)
        {
            lock (lockObj)
            {
                //Обработка событий не проводится, если задан пустой!!! токен telegram и пустая информация об электропочте.
                if (String.IsNullOrEmpty(TelegramBotToken) && String.IsNullOrEmpty(EMailInfo)) return true;

                // Any payload other than a byte array throws instead of returning false.
                if (!(input.Data is Byte[]))
                    throw new InvalidOperationException("Входными данными должны быть byte[].");

                Byte[] bytes = (Byte[])input.Data;

                // A deserialized object that is not a PSViolationNotification falls through, and
                // the method returns true without sending anything.
                Object obj = formatter.Deserialize(new MemoryStream(bytes));

                if (obj is PSViolationNotification)
                {
                    PSViolationNotification notif = (PSViolationNotification)obj;

                    //Отправка тревожного события на предварительно зарегестрированные чаты-telegram.
                    if (telegramBot != null && !String.IsNullOrEmpty(TelegramBotToken)
                        && notif.TelegramRecipients != null)
                    {
                        // Returning early on an empty message also skips the email branch below
                        // for this notification.
                        String msg = CreateMessageTelegram(notif);

                        //Может быть незначащее событие
                        if (String.IsNullOrEmpty(msg)) return true;

                        // Each nickname is matched against chat records saved by
                        // TelegramBot_OnMessage for this bot's id. Recipients who never sent
                        // "/start" are skipped without logging.
                        foreach (String nickname in notif.TelegramRecipients)
                        {
                            if (String.IsNullOrEmpty(nickname)) continue;
                            // If duplicate records exist for the same user and bot, only the first
                            // one found receives the message.
                            PSDBTelegramChat chat = db.TelegramChats.Select(i => i.User == nickname
                                && i.BotID == telegramBot.BotId.ToString()).FirstOrDefault();
                            if (chat == null)
                            {
                                continue;
                            }
                            // The returned task is not awaited. The loop moves on without waiting
                            // for delivery, and this method never sees the send result.
                            telegramBot.SendTextMessageAsync(
                                chatId: chat.ChatID,
                                text: msg,
                                parseMode: ParseMode.Html,
                                disableNotification: false);
                        }
                    }
                    //Отправка тревожного события на почту.
                    if (!String.IsNullOrEmpty(EMailInfo) && notif.EMailRecipients != null)
                    {
                        String[] fields = EMailInfo.Trim().Split(new[] { '+' });
                        // A malformed EMailInfo makes the method return true without sending or
                        // logging.
                        if (fields.Count() != 4) return true;

                        String subj;
                        String msg = CreateMessageMail(notif, out subj);
                        if (String.IsNullOrEmpty(msg)) return true;

                        // A new MailSender is built for every notification that reaches this
                        // point.
                        MailSender sender = new MailSender(fields[0],
                                                    Int32.Parse(fields[1]),
                                                    fields[2], "", fields[3]);
                        // Each recipient gets a separate send, so one failure is logged and does
                        // not stop the rest.
                        foreach (String recpt in notif.EMailRecipients)
                        {
                            if (!sender.SendHtmlMessage(subj, msg, new string[] { recpt }, null))
                            {
                                LogError(sender.GetLastError());
                            }
                        }
                    }
                }
            }
            // Every path that does not throw reports success, including skipped and filtered
            // notifications.
            return true;
        }
        /// <summary>
        /// Сообщение для telegram.
        /// </summary>
        /// <param name="ntfc"></param>
        /// <returns></returns>
        private String CreateMessageTelegram(PSViolationNotification ntfc)
        {
            // The statistics map a violation code to its count. Exactly one code with count 1
            // gives a single-incident text with the time. Anything else gives a list sorted by
            // count, so {5:3, 7:1} yields "(3) name-of-5" then "(1) name-of-7". Empty statistics
            // fall into the list branch with only the header.
            StringBuilder msg = new StringBuilder();
            Dictionary<int, int> statistics = ntfc.GetViolationStatistics();

            if (statistics.Count() == 1 && statistics.First().Value == 1)
            {
                String date = ntfc.Date.ToString("HH:mm:ss");
                // First throws if the code is missing from the type array cached at FilterStart.
                PSDBViolationType vt = vTypes.First(i => i.Code == statistics.Keys.First());

                msg.AppendLine(String.Format("<u>{0} Зафиксирован инцидент:</u>", date));
                msg.AppendLine(String.Format("<b><i>{0}</i></b>", vt.Name));

                // The sum line appears only for positive sums, so zero or negative amounts are
                // omitted.
                if (ntfc.Sum > (decimal)0)
                    msg.AppendLine(String.Format("Сумма = <b>{0}</b>", ntfc.Sum));

                msg.AppendLine();
                msg.AppendLine(String.Format("Объект: [{0}] {1}", ntfc.POSObj.ID, ntfc.POSObj.Name));
            }
            else
            {
                msg.AppendLine("<u>Необработанные инциденты:</u>");
                foreach (var kv in statistics.OrderByDescending(i => i.Value))
                {
                    PSDBViolationType vt = vTypes.First(i => i.Code == kv.Key);
                    msg.AppendLine(String.Format("<b><i>({0}) {1}</i></b>", kv.Value, vt.Name));
                }
                if (ntfc.Sum > (decimal)0)
                    msg.AppendLine(String.Format("Сумма = <b>{0}</b>", ntfc.Sum));

                msg.AppendLine();
                msg.AppendLine(String.Format("Объект: [{0}] {1}", ntfc.POSObj.ID, ntfc.POSObj.Name));
            }
            return msg.ToString();
        }
        /// <summary>
        /// Сообщение для почты
        /// </summary>
        /// <param name="ntfc"></param>
        /// <param name="subj"></param>
        /// <returns></returns>
        private String CreateMessageMail(PSViolationNotification ntfc, out String subj)
        {
            // Fills the subject and HTML body by string concatenation. The violation type is
            // formatted through its own ToString rather than the Name property used in the
            // Telegram text.
            String msg = "";
            subj = "";

            Dictionary<int, int> statistics = ntfc.GetViolationStatistics();
            // Unlike the Telegram text, this includes the date as well as the time.
            String date = ntfc.Date.ToString("dd.MM.yyyy HH:mm:ss");
            if (statistics.Count() == 1 && statistics.First().Value == 1)
            {
                // Throws if the code is not among the cached violation types, as in the Telegram
                // builder.
                PSDBViolationType vt = vTypes.First(i => i.Code == statistics.Keys.First());
                subj = String.Format("Тревожное событие: {0} [{1}] {2}", vt, ntfc.POSObj.ID, ntfc.POSObj.Name);
                msg += String.Format("<p>[{0}]<br/>Системой ВидеоМаркет зафиксировано новое тревожное событие:</p>", date);
                msg += String.Format("<p><strong><em>{0}</em></strong>", vt);
                if (ntfc.Sum > (decimal)0)
                    msg += String.Format("<br/>Сумма = <strong>{0}</strong>", ntfc.Sum);
                msg += "</p>";
                msg += String.Format("<p>Объект: [{0}] '{1}'", ntfc.POSObj.ID, ntfc.POSObj.Name);
                // The address is appended after the object name only when it is non-empty.
                if (!String.IsNullOrEmpty(ntfc.POSObj.Address))
                    msg += " " + ntfc.POSObj.Address;
                msg += "</p>";
            }
            else
            {
                subj = String.Format("Необработанные тревожные события [{0}] {1}", ntfc.POSObj.ID, ntfc.POSObj.Name);
                msg += "<p>В системе ВидеоМаркет есть необработанные тревожные события (Количество => Тип ТС):</p>";
                msg += "<p>";
                foreach (var kv in statistics.OrderByDescending(i => i.Value))
                {
                    PSDBViolationType vt = vTypes.First(i => i.Code == kv.Key);
                    msg += String.Format("<strong>{0} => <em>{1}</em></strong><br/>", kv.Value, vt);
                }
                // The total is the sum of all counts, so {5:3, 7:1} shows 4.
                msg += String.Format("Всего : {0}", statistics.Values.Sum());
                if (ntfc.Sum > (decimal)0)
                    msg += String.Format("<br/>Сумма = <strong>{0}</strong>", ntfc.Sum);

                msg += "</p>";
                msg += String.Format("<p>Объект: [{0}] '{1}'", ntfc.POSObj.ID, ntfc.POSObj.Name);
                if (!String.IsNullOrEmpty(ntfc.POSObj.Address))
                    msg += " " + ntfc.POSObj.Address;
                msg += "</p>";
            }
            return msg;
        }
        /// <summary>
        /// Сообщение, получаемое ботом
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TelegramBot_OnMessage(object sender, MessageEventArgs e)
        {
            // Registers chats for ProcessData. Messages from bots and messages without text are
            // ignored.
            Telegram.Bot.Types.Message msg = e.Message;
            String txt = msg.Text;
            if (msg.From.IsBot || String.IsNullOrEmpty(txt)) return;
            Int64 chatID = msg.Chat.Id;
            // The chat's user name is the key that ProcessData matches against TelegramRecipients,
            // so a chat without one cannot be registered.
            String userName = msg.Chat.Username;
            String botID = telegramBot.BotId.ToString();

            if (String.IsNullOrEmpty(userName))
            {
                telegramBot.SendTextMessageAsync(
                    chatId: chatID,
                    text: "Необходимо задать публичное имя в Telegram: Настройки -> Имя пользователя");
                return;
            }
            // Only the exact text "/start" registers. Any other text gets no reply.
            if (txt == "/start")
            {
                // A record is inserted only if none exists for this user and bot, so repeating
                // "/start" creates no duplicate but still gets the confirmation.
                if (!db.TelegramChats.Select(i => i.User == userName && i.BotID == botID).Any())
                {
                    PSDBTelegramChat chat = db.TelegramChats.CreateEntityRecord();
                    chat.ChatID = chatID.ToString();
                    chat.User = userName;
                    chat.BotID = botID;
                    chat.Insert();
                }

                telegramBot.SendTextMessageAsync(
                    chatId: chatID,
                    text: "Вы успешно подписаны на уведомления ВидеоМаркет");
            }
        }
        /// <summary>
        /// Ошибка получения телеграфных сообщений
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TelegramBot_OnReceiveError(object sender, ReceiveErrorEventArgs e)
        {
            // Logs the API error code, message and inner exception before choosing whether to
            // restart.
            ApiRequestException apiE = e.ApiRequestException;
            LogError(String.Format("TelegramBot Error={0}: {1} {2}",
                apiE.ErrorCode, apiE.Message, apiE.InnerException));
            switch (e.ApiRequestException.ErrorCode)
            {
                // Code 408 restarts polling.
                case 408:
                    Log("TelegramBot Перезапуск");
                    telegramBot.StopReceiving();
                    telegramBot.StartReceiving();
                    break;
                // Any other code stops polling. The client stays assigned, so ProcessData can
                // still send but no new subscriptions arrive.
                default:
                    telegramBot.StopReceiving();
                    Log(String.Format("Остановлен TelegramBot ID={0}", telegramBot.BotId));
                    break;
            }
        }
        /// <summary>
        /// Ошибка получения общих сообщений телеграфа
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TelegramBot_OnReceiveGeneralError(object sender, ReceiveGeneralErrorEventArgs e)
        {
            // General receive errors always restart polling after a 5-second pause. The pause
            // blocks the thread that raised the event.
            LogError("Ошибка GeneralTelegram " + e.Exception.Message + e.Exception.InnerException);
            Log("TelegramBot Перезапуск");
            telegramBot.StopReceiving();
            System.Threading.Thread.Sleep(5000);
            telegramBot.StartReceiving();
        }
        /// <summary>
        /// Остановка фильтра
        /// </summary>
        protected override void FilterAskStop()
        {
            //Критического участка нет. Ожидать выхода из ProcessData() не нужно!
        }
        /// <summary>
        /// Старт фильтра
        /// </summary>
        protected override void FilterStart()
        {
            // The database and the violation types are loaded only while still null. Later
            // restarts reuse the cached array.
            if (db == null) db = PSStatic.GetDatabase(true);

            if (vTypes == null)
                vTypes = db.ViolationTypes.
                    SelectWithAutoSort().ToArray();

            if (!String.IsNullOrEmpty(TelegramBotToken))
            {
                // A fresh client is created on every start. FilterStop sets the field to null, so
                // clients are not reused.
                telegramBot = new TelegramBotClient(TelegramBotToken);
                telegramBot.OnMessage += TelegramBot_OnMessage;
                telegramBot.OnReceiveError += TelegramBot_OnReceiveError;
                telegramBot.OnReceiveGeneralError += TelegramBot_OnReceiveGeneralError;
                telegramBot.StartReceiving();
                Log(String.Format("Запущен TelegramBot ID={0}", telegramBot.BotId));
            }
        }
        /// <summary>
        /// Остановить фильтр. Остановить TelegramBot
        /// </summary>
        protected override void FilterStop()
        {
            if (telegramBot != null)
            {
                // Handlers are detached before polling stops, so late events do not reach this
                // filter.
                telegramBot.OnReceiveError -= TelegramBot_OnReceiveError;
                telegramBot.OnReceiveGeneralError -= TelegramBot_OnReceiveGeneralError;
                telegramBot.OnMessage -= TelegramBot_OnMessage;
                telegramBot.StopReceiving();
                Log(String.Format("Остановлен TelegramBot ID={0}", telegramBot.BotId));
                // Clearing the client makes ProcessData skip the Telegram branch until the next
                // FilterStart.
                telegramBot = null;
            }
        }
    }//End of class NotificationWrapper
}//End of namespace NotificationSender
