using System;
using System.Linq;
using LORSAVIO;
using PSSDB;
using Xunit;

namespace PSStandartScenario.Tests
{
    /// <summary>
    /// One test per scenario family: transactions of one cash go through the processor; the
    /// sequences that must raise the violation raise it (at the transaction the scenario names),
    /// those that must not don't.
    /// </summary>
    public class ScenarioTests
    {
        static int Code(PSDBViolation v) { return v.ViolationType.TypedKey; }

        [Fact]
        public void ReturnsFollowTheirSettingsAndAReloadAppliesNewOnes()
        {
            using (var c = new Chain(new PSSCNX5Return()))
            {
                // Default: opening a return receipt is the violation, a sale receipt is not.
                c.NewDocument();
                c.Send(OperType.НачалоДокумента, 0, t => t.DocumentType = PSDBDocumentType.Sale);
                c.Send(OperType.КонецДокумента, 5, t => t.DocumentType = PSDBDocumentType.Sale);
                c.NewDocument();
                var open = c.Send(OperType.НачалоДокумента, 10, t => t.DocumentType = PSDBDocumentType.Return);
                // The violation leaves the processor right after the transaction that made it.
                var output = c.Output;
                var v = (PSDBViolation)output.Last();
                Assert.Same(open, output[output.Count - 2]);
                Assert.Same(open, v.Transaction.TypedRecord);
                Assert.Equal(1000, Code(v));
                Assert.Equal(7, v.CashNo);
                Assert.Single(c.TakeViolations());

                // Same-day returns allowed: a return paid in cash passes, one without is flagged
                // at its opening when it closes. The new settings apply after NeedUpdate.
                var type = c.Processor.ManualTypeList.Single();
                type.Data = PSBinaryConfig.Save(new PSSCNX5Return() { DayReturn = true });
                c.Processor.NeedUpdate = true;
                c.NewDocument();
                c.Send(OperType.НачалоДокумента, 20, t => t.DocumentType = PSDBDocumentType.Return);
                c.Send(OperType.ОплатаВыплата, 25, t => t.PayType = PSDBPayType.Cash);
                c.Send(OperType.КонецДокумента, 30);
                Assert.Empty(c.TakeViolations());
                c.NewDocument();
                open = c.Send(OperType.НачалоДокумента, 40, t => t.DocumentType = PSDBDocumentType.Return);
                Assert.Empty(c.TakeViolations());
                c.Send(OperType.КонецДокумента, 45);
                Assert.Same(open, c.TakeViolations().Single().Transaction.TypedRecord);
            }
        }

        [Fact]
        public void StornoOfAllPositionsThenServingTheNextBuyerIsFlagged()
        {
            using (var c = new Chain(new PSSCNX5StornoCancel()))
            {
                // Voided everything and went on within 30 s: not flagged.
                c.NewDocument();
                c.Send(OperType.НачалоДокумента, 0, t => t.DocumentType = PSDBDocumentType.Sale);
                c.Good(OperType.ДобавлениеТовараВДокумент, 1, 1, "A", 100);
                c.Good(OperType.УдалениеТовараИзДокумента, 5, 1, "A", 100);
                c.Good(OperType.ДобавлениеТовараВДокумент, 20, 2, "B", 50);
                c.Send(OperType.КонецДокумента, 25);
                Assert.Empty(c.TakeViolations());

                // The same receipt takes a new good 35 s after the last storno: flagged there.
                c.NewDocument();
                c.Send(OperType.НачалоДокумента, 100, t => t.DocumentType = PSDBDocumentType.Sale);
                c.Good(OperType.ДобавлениеТовараВДокумент, 101, 1, "A", 100);
                c.Good(OperType.УдалениеТовараИзДокумента, 105, 1, "A", 100);
                var next = c.Good(OperType.ДобавлениеТовараВДокумент, 140, 2, "B", 50);
                Assert.Same(next, c.TakeViolations().Single().Transaction.TypedRecord);
            }
        }

        [Fact]
        public void MinimalReceiptIsFlaggedAtItsClose()
        {
            using (var c = new Chain(new PSSCNX5OpenDrawer()))
            {
                c.NewDocument();
                c.Send(OperType.НачалоДокумента, 0, t => t.DocumentType = PSDBDocumentType.Sale);
                c.Send(OperType.Итог, 5, t => t.TotalDoc = 150);
                c.Send(OperType.КонецДокумента, 6, t => t.DocumentType = PSDBDocumentType.Sale);
                c.NewDocument();
                c.Send(OperType.НачалоДокумента, 10, t => t.DocumentType = PSDBDocumentType.Return);
                c.Send(OperType.Итог, 15, t => t.TotalDoc = 50);
                c.Send(OperType.КонецДокумента, 16, t => t.DocumentType = PSDBDocumentType.Return);
                Assert.Empty(c.TakeViolations());

                c.NewDocument();
                c.Send(OperType.НачалоДокумента, 20, t => t.DocumentType = PSDBDocumentType.Sale);
                c.Send(OperType.Итог, 25, t => t.TotalDoc = 50);
                var close = c.Send(OperType.КонецДокумента, 26, t => t.DocumentType = PSDBDocumentType.Sale);
                Assert.Same(close, c.TakeViolations().Single().Transaction.TypedRecord);
            }
        }

        [Fact]
        public void PriceAndQuantityChangesAreJudgedAgainstTheBasket()
        {
            using (var c = new Chain(new PSSCNX5PriceUp(), new PSSCNX5PriceDown(), new PSSCNX5QuantityChangeMistake()))
            {
                c.NewDocument();
                c.Good(OperType.ДобавлениеТовараВДокумент, 0, 0, "A", 100);
                var down = c.Good(OperType.ИзменениеЦеныТовараВДокументе, 5, 0, "A", 80);
                var up = c.Good(OperType.ИзменениеЦеныТовараВДокументе, 10, 0, "A", 120);
                // 110 is above the first price but not above every earlier one.
                c.Good(OperType.ИзменениеЦеныТовараВДокументе, 15, 0, "A", 110);
                // A small quantity cancelled is fine, a large one (>= 10) cancelled is flagged.
                c.Good(OperType.ДобавлениеТовараВДокумент, 20, 1, "B", 10, 3);
                c.Good(OperType.УдалениеТовараИзДокумента, 21, 1, "B", 10, 3);
                var large = c.Good(OperType.ДобавлениеТовараВДокумент, 30, 2, "C", 10, 33);
                c.Good(OperType.УдалениеТовараИзДокумента, 31, 2, "C", 10, 33);

                var v = c.TakeViolations();
                Assert.Equal(3, v.Count);
                Assert.Same(down, v.Single(i => Code(i) == 1001).Transaction.TypedRecord);
                Assert.Same(up, v.Single(i => Code(i) == 1000).Transaction.TypedRecord);
                Assert.Same(large, v.Single(i => Code(i) == 1002).Transaction.TypedRecord);
            }
        }

        [Fact]
        public void DoubleScanIsAScannedRepeatWithinTheTimeout()
        {
            using (var c = new Chain(new PSSCNX5DoubleScan()))
            {
                c.NewDocument();
                c.Good(OperType.ДобавлениеТовараВДокумент, 0, 0, "A", 10);
                c.Good(OperType.ДобавлениеТовараВДокумент, 0.5, 1, "A", 10);
                c.Good(OperType.ДобавлениеТовараВДокумент, 1, 2, "B", 10, 1, PSDBInputKind.ManualCode);
                c.Good(OperType.ДобавлениеТовараВДокумент, 1.1, 3, "B", 10, 1, PSDBInputKind.ManualCode);
                Assert.Empty(c.TakeViolations());

                c.Good(OperType.ДобавлениеТовараВДокумент, 2, 4, "C", 10);
                var repeat = c.Good(OperType.ДобавлениеТовараВДокумент, 2.2, 5, "C", 10, 1, PSDBInputKind.ManuaBarcode);
                Assert.Same(repeat, c.TakeViolations().Single().Transaction.TypedRecord);
            }
        }

        [Fact]
        public void MissedScanIsAPauseBetweenScansOfOneReceipt()
        {
            using (var c = new Chain(new PSSCNX5MissedScan()))
            {
                c.NewDocument();
                c.Good(OperType.ДобавлениеТовараВДокумент, 0, 0, "A", 10);
                var before = c.Good(OperType.ДобавлениеТовараВДокумент, 5, 1, "B", 10);
                c.Good(OperType.ДобавлениеТовараВДокумент, 65, 2, "C", 10);
                // The pause spans two receipts: not one receipt's missed scan.
                c.NewDocument();
                c.Good(OperType.ДобавлениеТовараВДокумент, 130, 0, "D", 10);
                var v = c.TakeViolations();
                Assert.Same(before, v.Single().Transaction.TypedRecord);
            }
        }

        [Fact]
        public void BasketAnalysisSeesOneCheapPositionAndAnEmptiedBasketRefilled()
        {
            using (var c = new Chain(new PSSCNX5MissedBasket(), new PSSCNX5CancelAllAddAfter()))
            {
                // Two cheap positions, and a basket emptied after two adds: nothing.
                c.NewDocument();
                c.Good(OperType.ДобавлениеТовараВДокумент, 0, 0, "A", 1);
                c.Good(OperType.ДобавлениеТовараВДокумент, 1, 1, "B", 1);
                c.Send(OperType.ПредварительныйИтог, 2, t => t.DocumentType = PSDBDocumentType.Sale);
                c.Good(OperType.УдалениеТовараИзДокумента, 3, 0, "A", 1);
                c.Good(OperType.УдалениеТовараИзДокумента, 4, 1, "B", 1);
                c.Good(OperType.ДобавлениеТовараВДокумент, 5, 2, "C", 50);
                Assert.Empty(c.TakeViolations());

                // One position of 1.50 before the subtotal.
                c.NewDocument();
                c.Good(OperType.ДобавлениеТовараВДокумент, 10, 0, "A", 1.5m);
                var subtotal = c.Send(OperType.ПредварительныйИтог, 11, t => t.DocumentType = PSDBDocumentType.Sale);
                // Three positions voided, then a new add to the same receipt.
                c.NewDocument();
                for (int i = 0; i < 3; i++)
                    c.Good(OperType.ДобавлениеТовараВДокумент, 20 + i, i, "G" + i, 100);
                for (int i = 0; i < 3; i++)
                    c.Good(OperType.УдалениеТовараИзДокумента, 30 + i, i, "G" + i, 100);
                var refill = c.Good(OperType.ДобавлениеТовараВДокумент, 40, 3, "H", 10);

                var v = c.TakeViolations();
                Assert.Equal(2, v.Count);
                Assert.Same(subtotal, v.Single(i => Code(i) == 1000).Transaction.TypedRecord);
                Assert.Same(refill, v.Single(i => Code(i) == 1001).Transaction.TypedRecord);
            }
        }

        [Fact]
        public void AnEmptiedBasketRefilledIsFlaggedOnlyWhenTheTimeoutHasPassed()
        {
            using (var c = new Chain(new PSSCNX5CancelAllAddAfter() { Timeout = TimeSpan.FromSeconds(30) }))
            {
                // Refilled 10 s after the last add: within the timeout, nothing.
                c.NewDocument();
                for (int i = 0; i < 3; i++)
                    c.Good(OperType.ДобавлениеТовараВДокумент, i, i, "G" + i, 100);
                for (int i = 0; i < 3; i++)
                    c.Good(OperType.УдалениеТовараИзДокумента, 5 + i, i, "G" + i, 100);
                c.Good(OperType.ДобавлениеТовараВДокумент, 12, 3, "H", 10);
                Assert.Empty(c.TakeViolations());

                // Refilled 60 s after the last add: flagged, though another cash sold meanwhile.
                c.NewDocument();
                for (int i = 0; i < 3; i++)
                    c.Good(OperType.ДобавлениеТовараВДокумент, 100 + i, i, "G" + i, 100);
                for (int i = 0; i < 3; i++)
                    c.Good(OperType.УдалениеТовараИзДокумента, 110 + i, i, "G" + i, 100);
                var other = c.Db.Cashes.CreateEntityRecord();
                other.Code = 8;
                var other_document = Guid.NewGuid();
                c.Send(OperType.ДобавлениеТовараВДокумент, 150, t =>
                {
                    t.Cash.SetRecord(other);
                    t.CashNo = other.Code;
                    t.Document.TypedKey = other_document;
                    t.Position = 0;
                    t.Good.TypedKey = "K";
                    t.Price = 5;
                    t.Quantity = 1;
                });
                var refill = c.Good(OperType.ДобавлениеТовараВДокумент, 162, 3, "H", 10);
                Assert.Same(refill, c.TakeViolations().Single().Transaction.TypedRecord);
            }
        }

        [Fact]
        public void ADiscountKeepsThePositionInTheBasket()
        {
            using (var c = new Chain(new PSSCNX5StornoCancel()))
            {
                // A discounted good is still bought: the next good 35 s later is not flagged.
                c.NewDocument();
                c.Send(OperType.НачалоДокумента, 0, t => t.DocumentType = PSDBDocumentType.Sale);
                c.Good(OperType.ДобавлениеТовараВДокумент, 1, 1, "A", 100);
                c.Good(OperType.НазначениеСкидкиНаТовар, 5, 1, "A", 100);
                c.Good(OperType.ДобавлениеТовараВДокумент, 40, 2, "B", 50);
                Assert.Empty(c.TakeViolations());
            }
        }

        [Fact]
        public void AStornoTakesItsPositionOutOfTheAverage()
        {
            using (var c = new Chain(new PSSCNX5AverageCost()))
            {
                // Two goods, one voided: one position left, under the default minimum of 2.
                c.NewDocument();
                c.Send(OperType.НачалоДокумента, 0, t => t.DocumentType = PSDBDocumentType.Sale);
                c.Good(OperType.ДобавлениеТовараВДокумент, 1, 1, "A", 10);
                c.Good(OperType.ДобавлениеТовараВДокумент, 2, 2, "B", 200);
                c.Good(OperType.УдалениеТовараИзДокумента, 3, 2, "B", 200);
                c.Send(OperType.КонецДокумента, 4, t => { t.DocumentType = PSDBDocumentType.Sale; t.TotalDoc = 10; });
                Assert.Empty(c.TakeViolations());
            }
        }

        [Fact]
        public void X5CashRulesFollowEachCashAcrossDocuments()
        {
            using (var c = new Chain(new PSSCNX5Restart(), new PSSCNX5CashCount(),
                new PSSCNX5Calculator() { MinTimeout = TimeSpan.FromSeconds(30) }))
            {
                // Restart: a login after a closed receipt is fine, one in the middle of a sale is
                // flagged at the sale, a service restart at once.
                c.Send(OperType.АвторизацияПользователя, 0);
                c.Send(OperType.КонецДокумента, 1);
                c.Send(OperType.АвторизацияПользователя, 2);
                // Calculator: an add within 30 s ends the calculator mode.
                c.NewDocument();
                c.Send(OperType.Калькулятор, 3);
                c.Good(OperType.ДобавлениеТовараВДокумент, 10, 0, "A", 10);
                c.Send(OperType.КонецДокумента, 12);
                c.NoDocument();
                // Cash count: a receipt opened 40 s after the last one closed, no X report between.
                c.NewDocument();
                c.Send(OperType.НачалоДокумента, 52);
                Assert.Empty(c.TakeViolations());

                var sale = c.Good(OperType.ДобавлениеТовараВДокумент, 53, 0, "A", 10);
                c.Send(OperType.АвторизацияПользователя, 54);
                var restart = c.Send(OperType.ПерезапускКассы, 55);
                // Calculator left idle 40 s in an open receipt.
                var calc = c.Send(OperType.Калькулятор, 56);
                c.Send(OperType.Итог, 96);
                // Cash count: close, then an X report 40 s later.
                c.Send(OperType.КонецДокумента, 97);
                c.NoDocument();
                var x = c.Send(OperType.ОтчетФР, 137, t => t.DocumentType = PSDBDocumentType.XReport);

                var v = c.TakeViolations();
                var restarts = v.Where(i => Code(i) == 1000).Select(i => i.Transaction.TypedRecord).ToArray();
                Assert.Equal(2, restarts.Length);
                Assert.Same(sale, restarts[0]);
                Assert.Same(restart, restarts[1]);
                Assert.Same(x, v.Single(i => Code(i) == 1001).Transaction.TypedRecord);
                Assert.Same(calc, v.Single(i => Code(i) == 1002).Transaction.TypedRecord);
                Assert.Equal(4, v.Count);
            }
        }

        [Fact]
        public void TorvezaDrawerAndCashReturnRules()
        {
            using (var c = new Chain(new PSSCNTorvezaTimeOpenDrawer() { IsStorno = true }, new PSSCNTorvezaReturnNal()))
            {
                // Drawer open 40 s before the result, without a storno; a sale paid in cash.
                c.NewDocument();
                c.Send(OperType.НачалоДокумента, 0, t => t.DocumentType = PSDBDocumentType.Sale);
                c.Send(OperType.ОткрытКассовыйЯщик, 1);
                c.Send(OperType.ОплатаВыплата, 2, t => t.PayType = PSDBPayType.Cash);
                c.Send(OperType.Итог, 41);
                Assert.Empty(c.TakeViolations());

                // With a storno the late result is flagged at the drawer opening; a return paid
                // in cash is flagged at its opening.
                c.NewDocument();
                var open = c.Send(OperType.НачалоДокумента, 50, t => t.DocumentType = PSDBDocumentType.Return);
                var drawer = c.Send(OperType.ОткрытКассовыйЯщик, 51);
                c.Good(OperType.ОтменаСтрокиТовара, 52, 0, "A", 10);
                c.Send(OperType.ОплатаВыплата, 53, t => t.PayType = PSDBPayType.Cash);
                c.Send(OperType.Итог, 91);

                var v = c.TakeViolations();
                Assert.Equal(2, v.Count);
                Assert.Same(drawer, v.Single(i => Code(i) == 1000).Transaction.TypedRecord);
                Assert.Same(open, v.Single(i => Code(i) == 1001).Transaction.TypedRecord);
            }
        }
    }
}
