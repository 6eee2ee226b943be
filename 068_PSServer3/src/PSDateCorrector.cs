/*
 * Adjusts transaction dates according to the server-wide time correction mode and then forwards
 * each transaction. ServerTime replaces the date with the server clock. SystemTime keeps the date
 * but may set the machine clock from it, throttled by static state that all instances share. A
 * mode not listed in the switch throws instead of forwarding.
 */
using PSBase;
using PSServerBase;
using PSServerIntrf;
using PSSDB;
using System;

namespace PSServer3
{
    /// <summary>
    /// Фильтр-корректор даты.
    /// </summary>
    public sealed class PSDateCorrector : PSTransactionTransformer
    {
        /// <summary>Создает и возвращает новый экземпляр.</summary>
        public PSDateCorrector() : base("DateCorrector") { }

        protected override bool ProcessTransaction(PSDBTransaction transaction, PSChannelIdent ident)
        {
            switch (PSServerConfig.Current.TimeCorrectionMode)
            {
                case PSTimeCorrectionMode.ServerTime:
                    transaction.Date = DateTime.Now;
                    // Jumps to the shared forwarding step once the date has been handled.
                    goto case PSTimeCorrectionMode.NoCorrection;

                case PSTimeCorrectionMode.SystemTime:
                    TimeCorrection(transaction.Date);
                    goto case PSTimeCorrectionMode.NoCorrection;

                // Any mode not named in a case label, including ones added later, throws here.
                default:
                    throw new NotSupportedException(string.Format("{0} не поддерживается.", PSServerConfig.Current.TimeCorrectionMode));

                // MachineFully: the cash sets the time and the server leaves it, as with NoCorrection.
                case PSTimeCorrectionMode.MachineFully:
                case PSTimeCorrectionMode.NoCorrection:
                    SendTransaction(transaction, ident);
                    return true;
            }
        }

        /// <summary>
        /// Static, so one throttle covers every instance in the process.
        /// </summary>
        private static object f_time_cor_lock = new object();
        private static int f_time_cor_last_tick = 0;
        private static bool f_time_cor_done = false;
        private void TimeCorrection(DateTime dt)
        {
            lock (f_time_cor_lock)
            {
                // The first call always checks; later calls check only after
                // TimeCorrectionMinPeriodMS. Unchecked subtraction keeps the interval right when
                // TickCount wraps: last 2147483000, now -2147483000 gives 1296.
                if (!f_time_cor_done || unchecked(Environment.TickCount - f_time_cor_last_tick) >= PSServerConfig.Current.TimeCorrectionMinPeriodMS)
                {
                    // The clock is set only when it differs from the transaction date by more than
                    // TimeCorrectionAccuracyMS, ahead or behind.
                    if (Math.Abs((DateTime.Now - dt).TotalMilliseconds) > PSServerConfig.Current.TimeCorrectionAccuracyMS)
                    {
                        try
                        {
                            Log("Устанавливается новое системное время: {0}.", dt);
                            var st = new SystemTime(dt);
                            st.SetTime();
                        }
                        catch (Exception xcp)
                        {
                            LogError(xcp);
                        }
                    }

                    // The time is recorded even when no change was needed or setting failed, so
                    // the next check waits a full period.
                    f_time_cor_last_tick = Environment.TickCount;
                    f_time_cor_done = true;
                }
            }
        }

        protected override void FilterStart()
        {
        }

        protected override void FilterAskStop()
        {
        }

        protected override void FilterStop()
        {
        }
    }
}
