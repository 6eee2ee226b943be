/*
 * Runs one driver per context. The constructor obtains the driver named in the owner's Driver
 * setting, gives it a logger adapter and registers this context as its host. PushData feeds binary
 * payloads to the driver. The driver hands packets back through ProcessPacket, which converts them
 * using the owner's field names and forwards them to the owner's destination. FilterStart loads a
 * null configuration before starting the driver, and FilterStop only stops it.
 */
using System;

using vmintrf;

using SELRABEX;

using PSServerIntrf;
using PSServerBase;

using PSBase;
using PS3Intrf;

namespace OldPSServerSupport
{
    //Контекст старого драйвера
    public sealed class PSOldDriverContext : PSChildFilter, IPSTransformFilter, SELRABEX.IPSHost, INLBVMHost
    {
        private IPSDriver f_driver;
        /// <summary>
        /// Serializes ProcessData so that concurrent PushData calls never hand the driver two
        /// buffers at once.
        /// </summary>
        private object f_driver_lock;

        public PSOldDriver OldOwner { get; private set; }

        public PSOldDriverContext(PSOldDriver owner)
            : base(owner, "PSOldDriverContext")
        {
            f_driver_lock = new Object();

            if (owner == null) throw new ArgumentNullException("owner");

            OldOwner = owner;

            f_driver = PSDriverActivator.GetDriver(OldOwner.Driver);

            // Logger comes from the base filter, so the driver's messages end up in this filter's
            // log.
            f_driver.SetLogger(new PSOldLogger(Logger));
            f_driver.RegisterHost(this);
        } 

        protected override void FilterStart()
        {
            f_driver.LoadConfig(null);
            f_driver.Start();
        }


        protected override void FilterAskStop()
        {
        }

        protected override void FilterStop()
        {
            f_driver.Stop();
        }

        #region IPSTransformFilter Members

        public IPSDestinationFilter Destination
        {
            get { return OldOwner.Destination; }
            // The destination belongs to the PSOldDriver owner and can only be set there.
            set { throw new NotSupportedException(); }
        }

        public void PushData(PSData data)
        {
            try
            {
                // Anything other than a byte array is rejected here, but the catch below only logs
                // it, so the caller never gets an exception.
                if (!(data.Data is Byte[])) throw new PSObjectException(this, "Переданные данные не являются бинарными.", null);

                lock (f_driver_lock)
                {
                    f_driver.ProcessData(data.Data as Byte[]);
                }
            }
            catch (Exception e)
            {
                LogError(e);
            }
        }

        public void NotifyContextDead(PSChannelIdent ident) { }

        #endregion

        #region IPSHost Members

        //Обработка пакета данных для внешенго источника
        public void ProcessPacket(INLBVMPacket p)
        {
            // The reader lock holds State steady while a packet is forwarded. Packets that arrive
            // when the filter is not Running are dropped without any log entry.
            f_state_lock.AcquireReaderLock(Consts.DefaultReaderTimeOut);
            try
            {
                if (State == PSFilterState.Running)
                {
                    if (Destination != null)
                    {
                        PSPacket np = PSOldPacket.OldPacketToNew(p, OldOwner.EventField, OldOwner.SourceField, OldOwner.DateField);

                        // The source ident is built from the converted packet's SouceID together
                        // with this context.
                        Destination.PushData(new PSData(np, new PSSourceIDIdent(np.SouceID, this, null), null));
                    }
                    else
                    {
                        LogWarning("Нет подключения к внешнему источнику.");
                    }
                }
            }
            finally
            {
                f_state_lock.ReleaseReaderLock();
            }
        }
        #endregion
    }
}
