/*
 * Adds no logic of its own: it only names the scenario and sets ListCode for the
 * PSSCNGoodListDetector base.
 */
using PSSDB;
using PSServerBase;

namespace PSStandartScenario
{
    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5IntentionalSkipGood : PSSCNGoodListDetector
    {
        public PSSCNX5IntentionalSkipGood() : base("PSSCNX5IntentionalSkipGood", 1005, "Преднамеренное изменение вида товара", 1, "Автоматические",
                "При обработке товара вместо того, чтобы считать штрих-код с данного товара, " +
                "кассир считывает штрих-код с ранее приготовленной этикетки или другого заведомо более дешевого товара. \r\n" +
                "Таким образом, кассир может продать своему сообщнику дорогой товар по низкой цене.")
        {
            // ListCode is given the same value, 1005, as the scenario number passed to the base
            // constructor.
            ListCode = 1005;
        }

#region implemented
#endregion
        
    }
}
