using PSSDB;

namespace MagnerSN
{
    /// <summary>
    /// Events of the banknote counter's packets; MagnerTransformer maps each to the operation of the
    /// same code.
    /// </summary>
    public static class PSExchangeEvent
    {
        /// <summary>
        /// Header of a counted batch (its file): the notes are taken into the cash.
        /// </summary>
        public const int BankNoteAccepting = (int)OperType.ВнесениеДенегВКассу;

        /// <summary>
        /// One counted note: nominal, currency and serial number.
        /// </summary>
        public const int CashMediaMsg = (int)OperType.Сообщение;
    }
}
