/*
 * Raises a violation for a cash after repeated events of operation type 30012 whose Text parses as
 * false, at most once per configured number of hours. Each cash gets its own Context. Its Run loop
 * waits for transactions, keeps the time of the last violation and a confirmation count, and saves
 * and returns the event that pushes the count past AlarmCount. Exceptions during a pass, including
 * Text that is not a boolean, are swallowed and the loop continues.
 */
using PSBase;
using PSSDB;
using PSServerBase;
using LORSAVIO;
using System;

namespace PSStandartScenario
{

    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5ShelfAlarm : PSSCNStream
    {

        public PSSCNX5ShelfAlarm() : base("PSSCNX5ShelfAlarm", 0x409, "Опустошение полки", 1, "Автоматические", "Уровень заполненности полки ниже допустимой границы")
        {
            Interval = 0;
            AlarmCount = 0;
        }      

        /// <summary>
        /// Интервал, в течении которого не срабатывает сигнал, час
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Частота срабатывания, час", null)]
        public int Interval { get; set; }
        /// <summary>
        /// Количество подтверждений
        /// </summary>
        [PSBinaryConfigField]
        [PSControlGenerate(PSControlType.IntegerBox, "Количество подтверждений", null)]
        public int AlarmCount { get; set; }

        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }

        private sealed class Context : PSSCNStreamContext
        {

            private DateTime f_last_violation = DateTime.MinValue;
            private int f_alarm_cnt = 0;

            public new PSSCNX5ShelfAlarm Owner
            {
                get { return (PSSCNX5ShelfAlarm)base.Owner; }
            }

            public Context(PSSCNX5ShelfAlarm owner, PSDBCash cash) : base(owner, cash)
            {
            }

            protected override PSDBViolation Run()
            {
                while (true)
                {
                    try
                    {
                        if (!Owner.IsStarted) return null;
                        this.Wait();
                        if ((int)Transaction.OperType == 30012)
                        {
                            // Example: Interval 2 holds off for 7200 seconds, so an event 1 hour
                            // after the last violation is not counted and one 3 hours after is.
                            bool bFirst = (Transaction.Date - f_last_violation).TotalSeconds <= Owner.Interval * 60 * 60;
                            // A Text of true ends processing of the event before anything is
                            // counted.
                            if (bool.Parse(Transaction.Text))
                                continue;
                            if (!bFirst)
                                f_alarm_cnt++;

                            // The count must exceed AlarmCount: with 0 the first counted event
                            // fires, and with 2 the third does.
                            if (f_alarm_cnt <= Owner.AlarmCount)
                                continue;

                            f_last_violation = Transaction.Date;
                            f_alarm_cnt = 0;
                            Transaction.InsertOrUpdate();
                            return  CreateViolation(ViolationType, Transaction);
                        }
                    }
                    catch
                    {
                    }
                }
            }

        }
    }
}
