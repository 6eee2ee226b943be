/*
 * Defines numeric codes for the event kinds read from events.xml. Several names share a code:
 * sessionOpened and persSessionOpened are both 1, and sessionClosed, cashierSessionClosed and
 * persSessionClosed are all 2.
 */
using System.Xml.Serialization;
using PSBase;

namespace BRARATRO
{
    // types of events in events.xml
    public enum TypesEvent
    {
        shutdownTerminalRun = 0,
        sessionOpened = 1,
        persSessionOpened = 1,
        sessionClosed = 2,
        cashierSessionClosed = 2,
        persSessionClosed = 2,
        pinAuthorization = 3,
        /// <summary>
        /// pinAuthorization and cardAuthorization share 3, so turning the number back into a name
        /// yields only one of them.
        /// </summary>
        cardAuthorization = 3,
        xReportPrinted = 4,
        drawerOpened = 5,
        orderOpened = 6,
        addItemToOrder = 7,
        orderDiscounted = 8,
        orderDiscountDeleted = 9,
        orderCashMemoPrinted = 10,
        orderPrechequed = 11,
        deletedNewItems = 12,
        orderPaid = 13,
        orderReturned = 14,
        deletedPrintedItems = 15,
        orderDeleted = 16,
        orderPrepaid = 17,
        orderPrepayReturned = 18,
        orderCancelPrecheque = 19,
        demandBalanceCheckFailed = 20
    }
}
