// Stands in for the Telegram.Bot client library (old event API): the types of the Bot API that 034 NotificationSender reads.
using System;
using Newtonsoft.Json;

namespace Telegram.Bot.Types
{
    /// <summary>
    /// A chat: its number, or its public name as "@name".
    /// </summary>
    [JsonConverter(typeof(ChatIdConverter))]
    public sealed class ChatId
    {
        public readonly long Identifier;
        public readonly string Username;

        public ChatId(long identifier) { Identifier = identifier; }

        /// <summary>
        /// A number in text is taken as the chat's number, anything else as its public name.
        /// </summary>
        public ChatId(string id)
        {
            long number;
            if (long.TryParse(id, out number))
                Identifier = number;
            else
                Username = id;
        }

        public static implicit operator ChatId(long identifier) { return new ChatId(identifier); }
        public static implicit operator ChatId(string id) { return new ChatId(id); }

        public override string ToString() { return Username ?? Identifier.ToString(); }

        sealed class ChatIdConverter : JsonConverter
        {
            public override bool CanConvert(Type type) { return type == typeof(ChatId); }

            public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
            {
                return new ChatId(Convert.ToString(reader.Value));
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var id = (ChatId)value;
                if (id.Username != null)
                    writer.WriteValue(id.Username);
                else
                    writer.WriteValue(id.Identifier);
            }
        }
    }

    public sealed class User
    {
        [JsonProperty("id")] public long Id { get; set; }
        [JsonProperty("is_bot")] public bool IsBot { get; set; }
        [JsonProperty("username")] public string Username { get; set; }
    }

    public sealed class Chat
    {
        [JsonProperty("id")] public long Id { get; set; }
        [JsonProperty("username")] public string Username { get; set; }
    }

    public sealed class Message
    {
        [JsonProperty("message_id")] public int MessageId { get; set; }
        [JsonProperty("from")] public User From { get; set; }
        [JsonProperty("chat")] public Chat Chat { get; set; }
        [JsonProperty("text")] public string Text { get; set; }
    }

    public sealed class Update
    {
        [JsonProperty("update_id")] public int Id { get; set; }
        [JsonProperty("message")] public Message Message { get; set; }
    }
}

namespace Telegram.Bot.Types.Enums
{
    /// <summary>
    /// How the text of a message is marked up (Default: plain text).
    /// </summary>
    public enum ParseMode
    {
        Default,
        Markdown,
        Html
    }
}

namespace Telegram.Bot.Exceptions
{
    /// <summary>
    /// The Bot API refused a request: its error code and description.
    /// </summary>
    public class ApiRequestException : Exception
    {
        public ApiRequestException(string message, int error_code, Exception inner = null)
            : base(message, inner)
        {
            ErrorCode = error_code;
        }

        public int ErrorCode { get; private set; }
    }
}

namespace Telegram.Bot.Args
{
    using Telegram.Bot.Exceptions;
    using Telegram.Bot.Types;

    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(Message message) { Message = message; }
        public Message Message { get; private set; }
    }

    public class ReceiveErrorEventArgs : EventArgs
    {
        public ReceiveErrorEventArgs(ApiRequestException e) { ApiRequestException = e; }
        public ApiRequestException ApiRequestException { get; private set; }
    }

    public class ReceiveGeneralErrorEventArgs : EventArgs
    {
        public ReceiveGeneralErrorEventArgs(Exception e) { Exception = e; }
        public Exception Exception { get; private set; }
    }
}
