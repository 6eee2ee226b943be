// Stands in for the Telegram.Bot client library (old event API) as 034 NotificationSender calls it: a bot client that polls the Bot API at the setting TelegramBotApiUrl for messages and sends text messages.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telegram.Bot.Args;
using Telegram.Bot.Exceptions;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;

namespace Telegram.Bot
{
    /// <summary>
    /// A bot of the Bot API at TelegramBotApiUrl (appSettings; the local stand-in's address by default): requests go as
    /// JSON to {url}/bot{token}/{method}. StartReceiving polls getUpdates on a thread of its own and raises OnMessage for
    /// each message; a refused request raises OnReceiveError, a failed one OnReceiveGeneralError.
    /// </summary>
    public class TelegramBotClient
    {
        /// <summary>
        /// The Bot API stand-in's address when the setting is absent.
        /// </summary>
        public const string DefaultApiUrl = "http://127.0.0.1:8081";

        /// <summary>
        /// How long (s) one getUpdates waits for messages at the server.
        /// </summary>
        const int PollTimeout = 10;

        readonly string f_token;
        readonly string f_url;
        CancellationTokenSource f_receiving;

        public event EventHandler<MessageEventArgs> OnMessage;
        public event EventHandler<ReceiveErrorEventArgs> OnReceiveError;
        public event EventHandler<ReceiveGeneralErrorEventArgs> OnReceiveGeneralError;

        /// <summary>
        /// token is "bot number:key", the number being the bot's.
        /// </summary>
        public TelegramBotClient(string token)
        {
            int colon = token == null ? -1 : token.IndexOf(':');
            long id;
            if (colon <= 0 || !long.TryParse(token.Substring(0, colon), out id))
                throw new ArgumentException("Invalid token format", "token");
            BotId = id;
            f_token = token;
            f_url = ApiUrl().TrimEnd('/');
        }

        public long BotId { get; private set; }

        /// <summary>
        /// Starts polling for messages (from the next one not yet received).
        /// </summary>
        public void StartReceiving()
        {
            if (f_receiving != null)
                return;
            var receiving = new CancellationTokenSource();
            f_receiving = receiving;
            new Thread(() => Receive(receiving.Token)) { IsBackground = true, Name = "TelegramBotClient" }.Start();
        }

        /// <summary>
        /// Stops polling; a poll under way is dropped. May be called from the event handlers.
        /// </summary>
        public void StopReceiving()
        {
            var receiving = f_receiving;
            f_receiving = null;
            if (receiving != null)
                receiving.Cancel();
        }

        public Task<Message> SendTextMessageAsync(ChatId chatId, string text, ParseMode parseMode = ParseMode.Default,
            bool disableNotification = false)
        {
            var request = new JObject { ["chat_id"] = JToken.FromObject(chatId), ["text"] = text };
            if (parseMode != ParseMode.Default)
                request["parse_mode"] = parseMode.ToString();
            if (disableNotification)
                request["disable_notification"] = true;
            return Task.Run(() => Call("sendMessage", request, 30, CancellationToken.None).ToObject<Message>());
        }

        /// <summary>
        /// The setting TelegramBotApiUrl from the appSettings of the program's config file, read from the file itself:
        /// under Mono, System.Web (HttpUtility.HtmlEncode, which 084 calls in the same server) puts web.config's
        /// settings in place of ConfigurationManager's.
        /// </summary>
        static string ApiUrl()
        {
            var file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            var setting = file == null || !File.Exists(file) ? null : XDocument.Load(file).Descendants("appSettings").Elements("add")
                .FirstOrDefault(i => (string)i.Attribute("key") == "TelegramBotApiUrl");
            return setting == null ? DefaultApiUrl : (string)setting.Attribute("value");
        }

        void Receive(CancellationToken cancel)
        {
            int offset = 0;
            while (!cancel.IsCancellationRequested)
            {
                try
                {
                    var request = new JObject { ["offset"] = offset, ["timeout"] = PollTimeout };
                    foreach (var update in Call("getUpdates", request, PollTimeout + 10, cancel).ToObject<Update[]>())
                    {
                        offset = update.Id + 1;
                        if (update.Message != null && OnMessage != null && !cancel.IsCancellationRequested)
                            OnMessage(this, new MessageEventArgs(update.Message));
                    }
                    continue;
                }
                catch (ApiRequestException e)
                {
                    if (cancel.IsCancellationRequested)
                        return;
                    if (OnReceiveError != null)
                        OnReceiveError(this, new ReceiveErrorEventArgs(e));
                }
                catch (Exception e)
                {
                    if (cancel.IsCancellationRequested)
                        return;
                    if (OnReceiveGeneralError != null)
                        OnReceiveGeneralError(this, new ReceiveGeneralErrorEventArgs(e));
                }
                // After an error the next poll waits a second.
                cancel.WaitHandle.WaitOne(1000);
            }
        }

        /// <summary>
        /// Posts the request and gives the reply's result; a reply with "ok": false throws ApiRequestException, a timeout
        /// one with code 408.
        /// </summary>
        JToken Call(string method, JObject request, int timeout_sec, CancellationToken cancel)
        {
            var http = (HttpWebRequest)WebRequest.Create(string.Format("{0}/bot{1}/{2}", f_url, f_token, method));
            http.Method = "POST";
            http.ContentType = "application/json";
            http.Timeout = http.ReadWriteTimeout = timeout_sec * 1000;
            var body = Encoding.UTF8.GetBytes(request.ToString(Formatting.None));
            using (cancel.Register(http.Abort))
            {
                HttpWebResponse response;
                try
                {
                    using (var stream = http.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                    response = (HttpWebResponse)http.GetResponse();
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.Timeout)
                        throw new ApiRequestException("Request timed out", 408, e);
                    response = (HttpWebResponse)e.Response;
                    if (response == null)
                        throw;
                }
                JObject reply;
                using (response)
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    reply = JObject.Parse(reader.ReadToEnd());
                if (!(bool)reply["ok"])
                    throw new ApiRequestException((string)reply["description"], (int)reply["error_code"]);
                return reply["result"];
            }
        }
    }
}
