using TORDENO.DataModel;

namespace PSSDB
{
	/// <summary>
	/// The (user, bot_id) index is not unique, so several chats can exist for one user and bot.
	/// </summary>
	[DMRecord("telegram_chat", "Telegram чаты")]
	[DMIndex("user;bot_id")]
	public class PSDBTelegramChat : PSDBGUIDRecord
	{
		public PSDBTelegramChat(EntityRecord<PSDBTelegramChat> wrapper) : base(wrapper) { }

		[DMDataField("chat_id", "Чат", DataNullable = true, DataLength = 64)]
		[DMColumn(VisualLevel = DMVisualizationLevel.Optional10)]
		public string ChatID { get; set; }

		[DMDataField("user", "Пользователь", DataLength = 50, DataNullable = true)]
		[DMColumn(VisualLevel = DMVisualizationLevel.Optional10)]
		public string User { get; set; }

		/// <summary>
		/// The only required field here. ChatID and User may be null.
		/// </summary>
		[DMDataField("bot_id", "ID бота", DataLength = 64, DataNullable = false)]
		[DMColumn(VisualLevel = DMVisualizationLevel.Optional10)]
		public string BotID { get; set; }
	}
}
