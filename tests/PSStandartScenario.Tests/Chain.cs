using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using LORSAVIO;
using PSSDB;
using PSServerBase;
using PSServerIntrf;
using TORDENO.DataModel;

namespace PSStandartScenario.Tests
{
    /// <summary>
    /// A test source -> PSScenarioProcessor -> a collecting destination, with violation types made as
    /// DBCreator makes them (module file name + type name + the scenario's settings in Data), and an
    /// in-memory database behind the records.
    /// </summary>
    public sealed class Chain : IDisposable
    {
        /// <summary>A database that is never reached: the records live in memory.</summary>
        sealed class NoProvider : RealProxy
        {
            public NoProvider() : base(typeof(IDataProvider)) { }
            public override IMessage Invoke(IMessage msg)
            {
                return new ReturnMessage(new NotSupportedException(((IMethodCallMessage)msg).MethodName), (IMethodCallMessage)msg);
            }
        }

        sealed class Source : PSSourceFilter
        {
            public Source() : base("TestSource") { }
            public void Push(PSData data) { SendData(data); }
            protected override void FilterStart() { }
            protected override void FilterAskStop() { }
            protected override void FilterStop() { }
        }

        sealed class Collector : PSDestinationFilter
        {
            public readonly List<object> Data = new List<object>();
            public Collector() : base("TestDestination") { }
            protected override void InternalPushData(PSData data) { lock (Data) Data.Add(data.Data); }
            protected override void StartChildren() { }
            protected override void FilterStart() { }
            protected override void FilterAskStop() { }
            protected override void FilterStop() { }
        }

        /// <summary>The errors the filters and scenarios log.</summary>
        public sealed class ErrorLog : PS3Intrf.ILogger
        {
            public readonly List<string> Lines = new List<string>();
            public int MaxLogLevel { get { return 1; } }
            public void Log(string sender, string message, int level = 0) { lock (Lines) Lines.Add(sender + ": " + message); }
            public void Dispose() { }
        }

        public static readonly ErrorLog Errors = new ErrorLog();

        static Chain()
        {
            PSBase.PSStatic.AddLogger(Errors);
        }

        public static readonly DateTime T0 = new DateTime(2024, 3, 1, 12, 0, 0);

        public readonly SELRABEXDatabase Db;
        public readonly PSScenarioProcessor Processor;
        readonly Source f_source = new Source();
        readonly Collector f_destination = new Collector();
        readonly PSDBCash f_cash;
        Guid f_document;

        /// <param name="scenarios">The scenarios to run, with their settings.</param>
        public Chain(params PSScenario[] scenarios)
        {
            // The violation types name the module by file name; the server loads it from its folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

            Db = new SELRABEXDatabase(new EntityDatabaseDef(typeof(SELRABEXDatabase)), (IDataProvider)new NoProvider().GetTransparentProxy());
            f_cash = Db.Cashes.CreateEntityRecord();
            f_cash.Code = 7;

            Processor = new PSScenarioProcessor() { IsRealTime = false, BlockingMode = true };
            Processor.ManualTypeList = scenarios.Select((s, i) => CreateType(s, 1000 + i)).ToArray();
            PSFilter.Connect(f_source, Processor, f_destination);
            f_source.Start();
        }

        public PSDBViolationType CreateType(PSScenario scenario, int code)
        {
            var type = Db.ViolationTypes.CreateEntityRecord();
            type.Code = code;
            type.Name = scenario.DefaultName;
            type.Assembly = Path.GetFileName(scenario.GetType().Assembly.Location);
            type.Type = scenario.GetType().ToString();
            type.Data = PSBinaryConfig.Save(scenario);
            return type;
        }

        /// <summary>Starts a new document: the next transactions belong to it.</summary>
        public void NewDocument() { f_document = Guid.NewGuid(); }

        /// <summary>Ends the document: the next transactions belong to none.</summary>
        public void NoDocument() { f_document = Guid.Empty; }

        /// <summary>A transaction of the cash at T0 + seconds, sent into the chain.</summary>
        public PSDBTransaction Send(OperType oper, double seconds, Action<PSDBTransaction> fill = null)
        {
            var t = Db.Transactions.CreateEntityRecord();
            t.OperType = oper;
            t.Date = T0.AddSeconds(seconds);
            t.Cash.SetRecord(f_cash);
            t.CashNo = f_cash.Code;
            if (f_document != Guid.Empty)
                t.Document.TypedKey = f_document;
            if (fill != null)
                fill(t);
            f_source.Push(new PSData(t, new PSSourceIDIdent(f_cash.Code, f_source, null), true));
            return t;
        }

        /// <summary>A good of the document: position, code, price, quantity.</summary>
        public PSDBTransaction Good(OperType oper, double seconds, int pos, string good, decimal price, decimal quantity = 1, PSDBInputKind input = PSDBInputKind.Scanner)
        {
            return Send(oper, seconds, t =>
            {
                t.Position = pos;
                t.Good.TypedKey = good;
                t.Price = price;
                t.Quantity = quantity;
                t.InputKind = input;
                t.DocumentType = PSDBDocumentType.Sale;
            });
        }

        /// <summary>Everything that left the processor, in order, once the queue is through.</summary>
        public List<object> Output
        {
            get
            {
                Processor.WaitForQueue();
                lock (f_destination.Data)
                    return f_destination.Data.ToList();
            }
        }

        /// <summary>The violations made so far; each one is forgotten once read.</summary>
        public List<PSDBViolation> TakeViolations()
        {
            Processor.WaitForQueue();
            lock (f_destination.Data)
            {
                var result = f_destination.Data.OfType<PSDBViolation>().ToList();
                f_destination.Data.RemoveAll(i => i is PSDBViolation);
                return result;
            }
        }

        public void Dispose()
        {
            f_source.Stop();
        }
    }
}
