/*
 * Watches one cash register's stream for a message containing a fixed marker substring, or for a
 * PSO_ATTENTION operation, and reports it subject to rate limits. Run keeps state across
 * transactions: the last real cashier name, whether a document is open, whether the open document
 * has already alarmed, and the wall-clock time of the last report. A trigger without the
 * remembered cashier name gets that name written back and saved before the reporting decision.
 */
using System;
using PSSDB;
using PSServerBase;
using PSBase;
using LORSAVIO;

namespace PSStandartScenario
{
    [PSDBAutoCreate(true)]
    public sealed class PSSCNX5ImitationScan : PSSCNStream
    {
        public PSSCNX5ImitationScan()
            : base("PSSCNX5ImitationScan", 1028, "Сканирование вне чека", 1, "Автоматические", "Кассир нажимает кнопку 'Количество' или 'Вес' и начинает пробивать товар, штрих-код которого при этом не отображается на мониторе, соответственно не пробивается.")
        {
            TimeReaction = 0;
            UseInDocument = false;
        }

        [PSBinaryConfigField(), PSControlGenerate(PSControlType.CheckBox, "Применить интервал к документу")]
        public bool UseInDocument
        { get; set; }

        [PSBinaryConfigField(), PSControlGenerate(PSControlType.IntegerBox, "Интервал реагирования, сек.")]
        public int TimeReaction
        { get; set; }

        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }

        sealed class Context : PSSCNStreamContext
        {
            public new PSSCNX5ImitationScan Owner
            { get { return (PSSCNX5ImitationScan)base.Owner; } }

            /// <summary>
            /// An hour in the past, so the first trigger passes any TimeReaction up to 3600
            /// seconds.
            /// </summary>
            DateTime f_last = DateTime.Now.AddHours(-1);

            public Context(PSSCNX5ImitationScan owner, PSDBCash cash)
                : base(owner, cash)
            {
            }

            bool f_is_document;
            bool f_is_alarm;
            string f_last_cashier;

            protected override PSDBViolation Run()
            {
                while (true)
                {
                    if (!Owner.IsStarted)
                        return null;

                    Wait();

                    // Empty names and the placeholder name, compared case-insensitively, are not
                    // remembered.
                    if (!string.IsNullOrEmpty(Transaction.CashierName) && Transaction.CashierName.ToLower() != "нет")
                    {
                        f_last_cashier = Transaction.CashierName;
                    }

                    if (Transaction.OperType == OperType.НачалоДокумента)
                    {
                        // Both document boundaries clear the alarm flag, so each document can
                        // alarm again.
                        f_is_alarm = false;
                        f_is_document = true;
                    }
                    else
                        if (Transaction.OperType == OperType.КонецДокумента)
                        {
                            f_is_alarm = false;
                            f_is_document = false;
                        }

                    if ((Transaction.OperType == OperType.Сообщение && Transaction.Text.Contains("игнорируется")) ||
                        Transaction.OperType == OperType.PSO_ATTENTION)
                    {
                        if (!string.IsNullOrEmpty(f_last_cashier) && Transaction.CashierName != f_last_cashier)
                        {
                            // The trigger is rewritten with the remembered cashier and saved
                            // through InsertOrUpdate.
                            Transaction.CashierName = f_last_cashier;
                            Transaction.InsertOrUpdate();
                        }

                        if (f_is_document)
                        {
                            if (Owner.UseInDocument)
                            {
                                // With UseInDocument, triggers inside a document are throttled the
                                // same way as outside one.
                                if ((DateTime.Now - f_last).TotalSeconds >= Owner.TimeReaction)
                                    break;
                            }
                            else
                            {
                                // Without it, only the first trigger in a document reports,
                                // however far apart later ones are.
                                if (!f_is_alarm)
                                {
                                    f_is_alarm = true;
                                    f_last = DateTime.Now;
                                    return CreateViolation(base.ViolationType, Transaction);
                                }
                            }
                        }
                        else
                        {
                            // Example: TimeReaction 30, last report at 12:00:00; a trigger at
                            // 12:00:20 (20 s < 30 s) is skipped and one at 12:00:35 reports. Times
                            // come from DateTime.Now, not the transaction date.
                            if ((DateTime.Now - f_last).TotalSeconds >= Owner.TimeReaction)
                                break;

                        }
                    }
                }
                var res = CreateViolation(base.ViolationType, Transaction);
                // Stamped after the violation is built, so the throttle counts from this report.
                f_last = DateTime.Now;
                return res;
            }
        }
    }
}
