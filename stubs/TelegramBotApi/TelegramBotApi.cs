// Stands in for the Telegram Bot API (a messenger's service that can't be had here) for the bots of 034 NotificationSender: getUpdates and sendMessage of one bot, with the users' side kept on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelegramBotApi
{
    /// <summary>
    /// The Bot API of one bot (its token) on http://127.0.0.1:port/: POST /bot{token}/getUpdates {offset, timeout} gives
    /// the users' messages from offset on (waiting up to timeout s for one), POST /bot{token}/sendMessage {chat_id, text,
    /// parse_mode} delivers a message to a chat that has written to the bot. Another token is refused (401).
    /// The users' side: POST /user/{chat_id}/{username} with the text as body writes to the bot;
    /// GET /chat/{chat_id} gives the messages the bot sent there, one JSON object a line.
    /// Usage: TelegramBotApi.exe port token
    /// </summary>
    public sealed class BotApiServer : StandIns.HttpStandIn
    {
        /// <summary>
        /// A message the bot sent: chat, text, parse mode.
        /// </summary>
        public sealed class Sent
        {
            public long ChatId;
            public string Text;
            public string ParseMode;
        }

        readonly string f_token;
        readonly List<JObject> f_updates = new List<JObject>();
        readonly Dictionary<long, string> f_chats = new Dictionary<long, string>();
        readonly List<Sent> f_sent = new List<Sent>();
        int f_message_id;

        public BotApiServer(int port, string token)
        {
            f_token = token;
            Start(port);
        }

        static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: TelegramBotApi.exe port token");
                return;
            }
            using (new BotApiServer(int.Parse(args[0]), args[1]))
            {
                Console.WriteLine("Bot API on http://127.0.0.1:{0}/, Enter stops it", args[0]);
                Console.ReadLine();
            }
        }

        /// <summary>
        /// A user writes text to the bot from chat chat_id.
        /// </summary>
        public void UserWrites(long chat_id, string username, string text)
        {
            lock (f_updates)
            {
                f_chats[chat_id] = username;
                var chat = new JObject { ["id"] = chat_id, ["type"] = "private" };
                if (!string.IsNullOrEmpty(username))
                    chat["username"] = username;
                var message = new JObject
                {
                    ["message_id"] = ++f_message_id,
                    ["from"] = new JObject { ["id"] = chat_id, ["is_bot"] = false, ["username"] = username },
                    ["chat"] = chat,
                    ["date"] = UnixTime(),
                    ["text"] = text
                };
                f_updates.Add(new JObject { ["update_id"] = f_updates.Count + 1, ["message"] = message });
                Monitor.PulseAll(f_updates);
            }
        }

        /// <summary>
        /// The messages the bot has sent so far.
        /// </summary>
        public Sent[] SentMessages
        {
            get { lock (f_updates) return f_sent.ToArray(); }
        }

        protected override void Serve(HttpListenerContext context)
        {
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                if (path.Length == 3 && path[0] == "user")
                {
                    UserWrites(long.Parse(path[1]), Uri.UnescapeDataString(path[2]), body);
                    Reply(context, 200, "");
                }
                else if (path.Length == 2 && path[0] == "chat")
                {
                    long chat_id = long.Parse(path[1]);
                    Reply(context, 200, string.Concat(SentMessages.Where(i => i.ChatId == chat_id).Select(i => JsonConvert.SerializeObject(i) + "\n")));
                }
                else if (path.Length != 2 || path[0] != "bot" + f_token)
                    Reply(context, 401, Error(401, "Unauthorized"));
                else
                {
                    var request = string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body);
                    if (path[1] == "getUpdates")
                        Reply(context, 200, Ok(GetUpdates((int?)request["offset"] ?? 0, (int?)request["timeout"] ?? 0)));
                    else if (path[1] == "sendMessage")
                    {
                        var result = SendMessage(request);
                        Reply(context, result == null ? 400 : 200, result == null ? Error(400, "Bad Request: chat not found") : Ok(result));
                    }
                    else
                        Reply(context, 404, Error(404, "Not Found"));
                }
            }
            catch (Exception e)
            {
                Reply(context, 400, Error(400, "Bad Request: " + e.Message));
            }
        }

        JArray GetUpdates(int offset, int timeout)
        {
            var until = DateTime.Now.AddSeconds(timeout);
            int start = Math.Max(offset - 1, 0);
            lock (f_updates)
            {
                while (f_updates.Count <= start && DateTime.Now < until)
                    Monitor.Wait(f_updates, until - DateTime.Now);
                return new JArray(f_updates.Skip(start).Select(i => i.DeepClone()));
            }
        }

        /// <summary>
        /// The sent message, or null for a chat that never wrote to the bot.
        /// </summary>
        JObject SendMessage(JObject request)
        {
            long chat_id = (long)request["chat_id"];
            lock (f_updates)
            {
                string username;
                if (!f_chats.TryGetValue(chat_id, out username))
                    return null;
                f_sent.Add(new Sent { ChatId = chat_id, Text = (string)request["text"], ParseMode = (string)request["parse_mode"] });
                return new JObject
                {
                    ["message_id"] = ++f_message_id,
                    ["from"] = new JObject { ["id"] = long.Parse(f_token.Split(':')[0]), ["is_bot"] = true },
                    ["chat"] = new JObject { ["id"] = chat_id, ["username"] = username },
                    ["date"] = UnixTime(),
                    ["text"] = request["text"]
                };
            }
        }

        static long UnixTime()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        static string Ok(JToken result)
        {
            return new JObject { ["ok"] = true, ["result"] = result }.ToString(Formatting.None);
        }

        static string Error(int code, string description)
        {
            return new JObject { ["ok"] = false, ["error_code"] = code, ["description"] = description }.ToString(Formatting.None);
        }

        static void Reply(HttpListenerContext context, int status, string text)
        {
            try
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
