/*
 * Exercises the stream-scenario base by running Run in a Context built per cash: it waits for the
 * start of a Sale document, then for an OperType.Итог transaction, then for up to ten seconds for
 * OperType.КонецДокумента. It logs the document start and end and returns a violation that points
 * at the Итог transaction.
 */
using PSBase;
using PSSDB;
using PSServerBase;
using System;

namespace PSStandartScenario
{
    public sealed class PSSCNStreamTester : PSSCNStream
    {
        public PSSCNStreamTester() : base("PSSCNStreamTester", 10000, "Тестирование PSSCNStream", 1, "Автоматические", null) { }

        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }


        sealed class Context: PSSCNStreamContext
        {
            public Context(PSSCNStreamTester owner, PSDBCash cash) : base(owner, cash) { }

            protected override PSDBViolation Run()
            {
                Wait(i => i.OperType == OperType.НачалоДокумента && i.DocumentType == PSDBDocumentType.Sale, null);
                Log("[[Касса: {0}, Дата: {1}]]: Начало документа {2}", Transaction.CashNo, Now, Transaction.DocumentNumber);
                Wait(i => i.OperType == OperType.Итог, i => i.OperType != OperType.НачалоДокумента && i.OperType != OperType.КонецДокумента && i.OperType != OperType.АннулированиеДокумента);
                // The Итог transaction is kept here because Transaction is read again after the
                // next Wait to log the document end, while the violation must point at the Итог
                // transaction.
                var last = Transaction;
                Wait(TimeSpan.FromSeconds(10), i => i.OperType == OperType.КонецДокумента, null);
                Log("[[Касса: {0}, Дата: {1}]]: Конец документа {2}", Transaction.CashNo, Now, Transaction.DocumentNumber);
                return CreateViolation(ViolationType, last);
            }
        }
    }
}
