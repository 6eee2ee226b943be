/*
 * Buffers incoming data items in a bounded queue and writes them to the database on a background
 * thread. ProcessData only enqueues the item and signals an AutoResetEvent. Run wakes on that
 * signal, or after one second, and empties the whole queue under the same lock. It then inserts
 * records or applies updates outside the lock, and after each successful insert it sends a
 * table-update notification onward. FilterStart must create the queue, event and thread before
 * data arrives, and FilterStop releases them only after the thread has ended.
 */
using PS3Intrf;
using PSBase;
using PSServerBase;
using PSServerIntrf;
using PSSDB;
using TORDENO.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PSServer3
{
    public sealed class PSDBWriter : PSTransformFilter
    {
        /// <summary>
        /// Upper bound on pending items; the default equals the largest value the setter accepts.
        /// </summary>
        private int f_max_queue_count = 65535;

        [PSObjectConfigField(false)]
        public int MaxQueueCount
        {
            get { return f_max_queue_count; }
            set
            {
                using (GetReaderStateLock())
                {
                    if (State != PSFilterState.Stopped)
                        throw new PSObjectException(this, "Невозможно установить максимальную длину очереди в рабочем состоянии.");

                    // Setting the same value skips the range check; a new value must lie in
                    // 1..65535.
                    if (f_max_queue_count != value)
                    {
                        if (value <= 0 || value > ushort.MaxValue)
                            throw new ArgumentOutOfRangeException("value");

                        f_max_queue_count = value;
                    }
                }
            }
        }

        private Queue<PSData> f_queue;
        private AutoResetEvent f_event;
        private Thread f_thread;
        private PSSDB.SELRABEXDatabase f_db;

        /// <summary>Создает и возвращает новый экземпляр.</summary>
        public PSDBWriter() : base("DBWriter") { }

        protected override bool ProcessData(PSData input)
        {
            lock (f_queue)
            {
                // When the queue is full, the new item is logged as an error and dropped, yet true
                // is still returned.
                if (f_queue.Count >= MaxQueueCount)
                {
                    LogError("Очередь переполнена!");
                    return true;
                }

                f_queue.Enqueue(input);
                // Several Sets before one wait give a single wake-up, which is enough because Run
                // takes everything queued.
                f_event.Set();
            }

            return true;
        }

        private void Run()
        {
			Log("Поток запущен.");
			try
			{
				while (true)
				{
					// The timeout means the loop also runs without a signal, often on an empty
					// queue.
					f_event.WaitOne(1000);
					PSData[] recs;
					lock (f_queue)
					{
						// Taking a snapshot and clearing under the lock keeps ProcessData waiting
						// only briefly while the database work runs.
						recs = f_queue.ToArray();
						f_queue.Clear();
					}

					foreach (var rec in recs)
					{
						if (rec.Data is PSSDB.PSDBRecord)
						{
							// Запись в БД записи.
							var r = (rec.Data as PSSDB.PSDBRecord);
							try
							{
								// Transactions are written only when SaveData is true; null or
								// false skips them. Other record types are always written.
								if (r is PSDBTransaction)
									if (rec.SaveData == null || !rec.SaveData.Value)
										continue;

								WriteRecord(r);
								var notify = new DMTableUpdateNotify(r.Table.Defination.Name, r.PrimaryKey);
								// The notification carries the table name and primary key and is
								// sent only after Insert succeeded, on the item's own channel.
								SendData(new PSData(notify, rec.ChannelIdent));
							}
							catch (Exception xcp)
							{
								LogError(xcp);
								string str;
								// ToString may itself throw, so its message in angle brackets is
								// logged instead.
								try
								{
									str = r.ToString();	
								}
								catch (Exception xcp2)
								{
									str = string.Format("<{0}>", xcp2.Message);
								}
								LogError(@"Ошибка записи: {0}", str);
							}
						}
						else if (rec.Data is RecordUpdate)
						{
							// Обновление записи.
							var upd = ((RecordUpdate)rec.Data);
							try
							{
								upd.Update(f_db);
							}
							catch (Exception xcp)
							{
								LogError(@"Ошибка обновления.");
								LogError(xcp);
							}
						}
					}
				}
			}
			catch (ThreadAbortException)
			{
				Log("Получен запрос на остановку потока.");
			}
			catch (Exception xcp)
			{
				LogError(xcp);
			}
        }

        private void WriteRecord(PSDBRecord record)
        {
            if (Logger.MaxLogLevel >= 3)
            {
                LogDebug("Запись {0}: {1}.", record.GetType(), record);
            }

            record.Insert();
        }

        protected override void FilterStart()
        {
            f_db = PSStatic.GetDatabase(false);
            f_queue = new Queue<PSData>();
            f_event = new AutoResetEvent(false);

            f_thread = new Thread(Run);
            f_thread.Start();
        }

        protected override void FilterAskStop()
        {
            f_thread.Abort();
        }

        protected override void FilterStop()
        {
            // Aborting again covers a stop without FilterAskStop; Join waits for Run to exit
            // before its fields are released.
            f_thread.Abort();
            f_thread.Join();
            f_thread = null;
            f_event.Close();
            f_event = null;
            f_queue = null;
            f_db = null;
        }
    }
}
