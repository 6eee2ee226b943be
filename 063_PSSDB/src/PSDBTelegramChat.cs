/*
 * Maps the telegram_chat table of chat, user and bot identifiers, with a non-unique index on the
 * user and bot_id pair.
 */
using TORDENO.DataModel;

namespace PSSDB
{
	[DMRecord("telegram_chat", "Telegram чаты")]
	[DMIndex("user;bot_id")]
	public class PSDBTelegramChat : PSDBGUIDRecord
	{
		public PSDBTelegramChat(EntityRecord<PSDBTelegramChat> wrapper) : base(wrapper) { }

		/// <summary>
		/// ChatID and User accept null; BotID, up to 64 characters, does not.
		/// </summary>
		[DMDataField("chat_id", "Чат", allow_nulls: true, length: 64)]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public string ChatID { get; set; }

		[DMDataField("user", "Пользователь", length: 50, allow_nulls: true)]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public string User { get; set; }

		[DMDataField("bot_id", "ID бота", length: 64, allow_nulls: false)]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public string BotID { get; set; }
	}
}
