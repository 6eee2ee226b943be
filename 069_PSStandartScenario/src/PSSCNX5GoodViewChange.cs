/*
 * Flags every addition of a Piece good whose input kind is ManualCode or SpeedButton, producing
 * one violation per such transaction. ProcessDocument never reports anything, and Start and Stop
 * do nothing, so no state is kept between calls.
 */
using PSSDB;
using PSServerBase;

namespace PSStandartScenario
{
    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5GoodViewChange : PSScenario
    {
        public PSSCNX5GoodViewChange()
            : base("PSSCNX5GoodViewChange", 1007, "Непреднамеренное изменение вида товара", 1, "Автоматические",
                "Кассир делает вид, что код товара сканером штрих-кодов не считался, поэтому он вводит код товара вручную, " +
                "при этом он «ошибается», и под видом одного товара продается другой товар (дешевый – своему сообщнику, дорогой – покупателю с целью обсчета).")
        {
        }

#region implemented
        public override PSDBViolation ProcessTransaction(PSDBViolationType vtype, PSDBTransaction transaction, IPSViolationSender sender)
        {
            // Goods whose GoodType is not Piece are ignored even when entered by code, and scanner
            // input is never flagged here.
            if (transaction.OperType == OperType.ДобавлениеТовараВДокумент && transaction.GoodType == PSDBGoodType.Piece)
                if (transaction.InputKind == PSDBInputKind.ManualCode || transaction.InputKind == PSDBInputKind.SpeedButton)
                    return CreateViolation(vtype, transaction);

            return null;
        }
        public override PSDBViolation ProcessDocument(PSDBViolationType vtype, PSDBDocument document, IPSViolationSender sender)
        {
            return null;
        }
        public override void Start() { }

        public override void Stop()
        {
           
        }
#endregion
    }
}
