/*
 * Watches one cash register's stream for operation type 10048 with a non-empty DocumentNumber and
 * reports the first such number not yet reported that day. Reported numbers stay in the context's
 * list between Run calls and are dropped when the day changes.
 */
using System;
using System.Collections.Generic;
using PSSDB;
using PSServerBase;
using PSBase;
using LORSAVIO;

namespace PSStandartScenario
{
    [PSDBAutoCreate(false)]
    public sealed class PSSCNX5ChangeBufer : PSSCNStream
    {
        public PSSCNX5ChangeBufer()
            : base("PSSCNX5ChangeBufer", 1025, 
            "[Приемка] Возврат поставщику", 1, 
            "Автоматические",
            "Удаление позиции из буфера при возврате поставщику" )
        {
        }

        protected override PSSCNStreamContext CreateStreamContext(PSDBCash cash)
        {
            return new Context(this, cash);
        }

        sealed class Context : PSSCNStreamContext
        {
            public new PSSCNX5ChangeBufer Owner
            { get { return (PSSCNX5ChangeBufer)base.Owner; } }

            /// <summary>
            /// Document numbers already reported since the last day change.
            /// </summary>
            List<string> f_lst_buffers;
            /// <summary>
            /// Last matching transaction; only it is used to detect a day change.
            /// </summary>
            private PSDBTransaction f_last_trans;

            public Context(PSSCNX5ChangeBufer owner, PSDBCash cash)
                : base(owner, cash)
            {
                f_lst_buffers = new List<string>();
            }

            protected override PSDBViolation Run()
            {
                while (true)
                {
                    if (!Owner.IsStarted)
                        return null;

                    Wait();

                    // Only the day-of-month is compared: a match on the 4th followed by a
                    // transaction on the 5th clears the list.
                    if (f_last_trans != null)
                        if (f_last_trans.Date.Day != Transaction.Date.Day)
                            f_lst_buffers.Clear();

                    if (Transaction.OperType == (OperType)10048)
                    {
                        if (!string.IsNullOrEmpty(Transaction.DocumentNumber))
                        {
                            f_last_trans = Transaction;

                            // A number already in the list is skipped, so each number reports at
                            // most once per day.
                            if (!f_lst_buffers.Contains(Transaction.DocumentNumber))
                                break;
                        }
                    }
                }

                f_lst_buffers.Add(Transaction.DocumentNumber);

                return CreateViolation(base.ViolationType, Transaction);
            }
        }
    }
}
