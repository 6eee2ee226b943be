using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using PSBase;
using PSSDB;

namespace PSClient2
{
    /// <summary>
    /// Запись действий пользователя в журнал
    /// </summary>
    class PSActivityLogger : IDisposable
    {
        public const Int32 MAX_QUEUE_COUNT = 256;

        public static PSActivityLogger Current { get; private set; }

        private volatile bool f_terminated = false;

        private Thread f_thread;

        private Queue<PSDBActivityLog> f_queue = new Queue<PSDBActivityLog>(MAX_QUEUE_COUNT);

        private Object f_lock = new Object();

        private Processor[] f_processors;

        /// <summary>
        /// Обработчик записей журнала
        /// </summary>
        private abstract class Processor
        {
            public PSActivityLogger Owner { get; private set; }

            public PSDBActivityActionType Type { get; private set; }

            public virtual bool ProcessAnyType { get { return false; } }

            public Processor(PSActivityLogger owner, PSDBActivityActionType type)
            {
                this.Owner = owner;
                this.Type = type;
            }

            public abstract void Process(PSDBActivityLog record); 
        }

        /// <summary>
        /// Обработчик записей журнала для расчета длительности действий
        /// </summary>
        private abstract class CloseProcessor : Processor
        {
            public ISet<PSDBActivityActionType> CloseTypes { get; private set; }

            public override bool ProcessAnyType { get { return true; } }

            public CloseProcessor(PSActivityLogger owner, PSDBActivityActionType type, ISet<PSDBActivityActionType> close_types)
                :base(owner, type)
            {
                this.CloseTypes = close_types;
            }

            public override void Process(PSDBActivityLog record)
            {
                if (this.IsStart(record) == true)
                {
                    this.f_saved_log = record;
                }
                else if (this.f_saved_log != null && this.CloseTypes.Contains(record.Action) == true)
                {
                    if (this.IsEnd(record))
                    {
                        try
                        {
                            this.Close(this.f_saved_log, record);
                        }
                        finally
                        {
                            this.f_saved_log = null;
                        }
                    }
                }
            }


            public virtual bool IsStart(PSDBActivityLog record)
            {
                return record.Action == this.Type;
            }

            public virtual bool IsEnd(PSDBActivityLog record)
            {
                return true;
            }

            public abstract void Close(PSDBActivityLog start, PSDBActivityLog end);

            private PSDBActivityLog f_saved_log  = null; 
        }

        private class DurationProcessor : CloseProcessor
        {
            public Boolean MarkStart { get; set; }

            public Boolean MarkEnd { get; set; }

            public DurationProcessor(PSActivityLogger owner, PSDBActivityActionType type, ISet<PSDBActivityActionType> close_types)
                :base(owner, type, close_types)
            {
                this.MarkStart = true;
                this.MarkEnd = false;
            }

            public override void Close(PSDBActivityLog start, PSDBActivityLog end)
            {
                var span = end.Date - start.Date;

                if (this.MarkStart == true)
                {
                    start.Duration = span;

                    try
                    {
                        start.Update();
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine($"PSActivityLogger: {e.Message}");
                    }
                }

                if(this.MarkEnd == true)
                    end.Duration = span;
            }
        }

        private class ViolationProcessor : DurationProcessor
        {
            private static SELRABEXDatabase f_db = PSStatic.GlobalDatabase;

            private String f_p1 = null;

            public ViolationProcessor(PSActivityLogger owner)
                :base(owner, PSDBActivityActionType.Анализ_записи, 
                     new SortedSet<PSDBActivityActionType>() {
                         PSDBActivityActionType.Анализ_тревожного_события_с_подтверждением,
                         PSDBActivityActionType.Анализ_тревожного_события_с_отклонением
                     })
            {
                this.MarkStart = true;
                this.MarkEnd = true;
            }

            public override bool IsStart(PSDBActivityLog record)
            {
                var r = base.IsStart(record) && record.Source == f_db.Violations.Defination.FriendlyName;

                if(r==true)
                {
                    this.f_p1 = record.P1;
                }

                return r;
            }

            public override bool IsEnd(PSDBActivityLog record)
            {
                return base.IsEnd(record) && record.P1 == this.f_p1;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public PSActivityLogger()
        {
            this.f_processors = new Processor[]
            {
                new ViolationProcessor(this)
            };

            this.f_thread = new Thread(this.Run) { Name = "PSActivityLogger", IsBackground = true };
            this.f_thread.Start();
        }

        /// <summary>
        /// Добавление записи в очередь журнала
        /// </summary>
        public void Push(PSDBActivityLog item)
        {
            lock (this.f_lock)
            {
                if (this.f_terminated)
                    return;

                if (this.f_queue.Count >= MAX_QUEUE_COUNT)
                {
                    Trace.WriteLine($"PSActivityLogger: Переполнение очереди");
                    return;
                }

                this.f_queue.Enqueue(item);
                Monitor.Pulse(this.f_lock);
            }
        }

        public void Dispose()
        {
            lock (this.f_lock)
            {
                if (this.f_terminated)
                    return;

                this.f_terminated = true;
                Monitor.Pulse(this.f_lock);
            }

            bool joined = this.f_thread.Join(5000);

            this.f_thread = null;
            if (joined)
                this.f_queue = null;
        }

        /// <summary>
        /// Запись в журнал
        /// </summary>
        private void Run()
        {
            while (true)
            {
                PSDBActivityLog[] array=null;
                lock (this.f_lock)
                {
                    if (this.f_queue.Count > 0)
                    {
                        array = this.f_queue.ToArray();
                        this.f_queue.Clear();
                        Monitor.Pulse(this.f_lock);
                    }
                    else
                    {
                        if (this.f_terminated)
                            break;
                        else
                            Monitor.Wait(this.f_lock);
                    }
                }

                if (array!=null)
                {
#if DEBUG
                    Debug.WriteLine($"PSActivityLogger: ------- Save array count = {array.Length}");
#endif
                    foreach (var record in array)
                    {
                        try
                        {
                            foreach (var item in this.f_processors)
                            {
                                if (item.ProcessAnyType || record.Action == item.Type)
                                {
                                    item.Process(record);
                                }
                            }

                            record.Insert();
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine($"PSActivityLogger: {e.Message}");
                        }
                    }
                }
            }
        }

        #region Статические методы

        public static void Start()
        {
            if (PSActivityLogger.Current == null)
                PSActivityLogger.Current = new PSActivityLogger();
        }

        public static void Stop()
        {
            if (PSActivityLogger.Current != null)
            {
                PSActivityLogger.Current.Dispose();
                PSActivityLogger.Current = null;
            }
        }

        public static void Log(PSDBActivityActionType action, String source, Object p1 = null, Object p2 = null, Object p3 = null)
        {
            if (String.IsNullOrWhiteSpace(source))
                throw new ArgumentOutOfRangeException(nameof(source));

            if (PSActivityLogger.Current != null)
            {
                var record = PSStatic.GlobalDatabase.ActivityLog.CreateEntityRecord();

                record.Action = action;
                record.Source = source;
                record.User.TypedKey = PSClientBase.PSClientStatic.User.ID;

                if (p1 != null) record.P1 = p1.ToString();
                if (p2 != null) record.P2 = p2.ToString();
                if (p3 != null) record.P3 = p3.ToString();

                PSActivityLogger.Current.Push(record);
            }
        }

        #endregion
    }
}
