/*
 * Entity records are checked on a database whose data provider is a transparent proxy that fails
 * on every call, so each test sees only what happens before a provider is reached. The tests cover
 * the defaults of new records, the allowed-key check on insert, the layout size limits, the
 * trigger plugin lookup, and the tables that map enum values to names and descriptions. A
 * NotSupportedException tells a test that a write got past the record's own checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using PSSDB;
using SELRABEX;
using TORDENO.DataModel;
using Xunit;

namespace PSSDB.Tests
{
    public class RecordTests
    {
        /// <summary>
        /// A provider that is never reached: every call fails, so a test sees where a write stops.
        /// </summary>
        class NoProvider : RealProxy
        {
            /// <summary>
            /// The proxy stands for IDataProvider, so its transparent proxy can be cast to that
            /// interface.
            /// </summary>
            public NoProvider() : base(typeof(IDataProvider)) { }

            public override IMessage Invoke(IMessage msg)
            {
                // Whatever method is called, the proxy throws a NotSupportedException carrying
                // that method's name back to the caller.
                return new ReturnMessage(new NotSupportedException(((IMethodCallMessage)msg).MethodName), (IMethodCallMessage)msg);
            }
        }

        static SELRABEXDatabase CreateDatabase()
        {
            // Each call builds a new database over a new proxy, so records made in one test don't
            // reach another through it.
            return new SELRABEXDatabase(new EntityDatabaseDef(typeof(SELRABEXDatabase)), (IDataProvider)new NoProvider().GetTransparentProxy());
        }

        [Fact]
        public void NewRecordsCarryTheirDefaults()
        {
            var db = CreateDatabase();
            var org = db.ServiceOrganizations.CreateEntityRecord();
            Assert.Equal("Организация", org.Name);

            var cash1 = db.Cashes.CreateEntityRecord();
            var cash2 = db.Cashes.CreateEntityRecord();
            Assert.Equal(-1, cash1.Code);
            // Two new records get different, non-empty IDs, so the ID is generated for each record
            // rather than shared as a fixed default.
            Assert.NotEqual(Guid.Empty, cash1.ID);
            Assert.NotEqual(cash1.ID, cash2.ID);
        }

        [Fact]
        public void InsertRefusesAKeyOutsideTheAllowedOnes()
        {
            var db = CreateDatabase();
            // Only keys 1 and 2 may be inserted into this table from here on.
            db.Opers.Defination.AllowedKeys = new HashSet<object> { 1, 2 };
            var oper = db.Opers.CreateEntityRecord();

            oper.Code = 3;
            // InvalidOperationException, not NotSupportedException, shows that key 3 is refused
            // before the provider is called.
            Assert.Throws<InvalidOperationException>(() => oper.Insert());
            // An allowed key passes the check and goes on to the provider.
            oper.Code = 2;
            Assert.Throws<NotSupportedException>(() => oper.Insert());
        }

        [Fact]
        public void LayoutSizeOutsideOneToTenIsRefused()
        {
            var layout = CreateDatabase().Layouts.CreateEntityRecord();
            layout.Width = 10;
            // 10 is the top of the range and 11 is refused; 0 lies below it.
            Assert.Throws<InvalidOperationException>(() => layout.Width = 11);
            Assert.Throws<InvalidOperationException>(() => layout.Height = 0);
            // A refused assignment leaves the earlier value, 10, in place.
            Assert.Equal(10, layout.Width);
        }

        [Fact]
        public void TriggerPluginIsFoundAndLoaded()
        {
            // The database is created after the current directory is set to the output folder, so
            // a lookup by relative path starts there.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            var db = CreateDatabase();

            var triggers = db.GetTriggers(db.Opers);
            Assert.NotNull(triggers);
            // A table without triggers gives null rather than an empty set.
            Assert.Null(db.GetTriggers(db.Cashes));
            triggers.RaiseForTable();
            triggers.RaiseForRecord(db.Opers.CreateEntityRecord());
            // A record of another table is refused by the triggers of Opers.
            Assert.Throws<ArgumentOutOfRangeException>(() => triggers.RaiseForRecord(db.Cashes.CreateEntityRecord()));
        }

        [Fact]
        public void EnumNameTablesNameEveryValue()
        {
            Assert.Equal("Евро", PSDBEnumNames<PSDBCurrencyType>.GetName(PSDBCurrencyType.EUR));
            foreach (PSDBPayType i in Enum.GetValues(typeof(PSDBPayType)))
                Assert.False(string.IsNullOrEmpty(PSDBEnumNames<PSDBPayType>.GetName(i)));
            foreach (PSDBModeType i in Enum.GetValues(typeof(PSDBModeType)))
                Assert.False(string.IsNullOrEmpty(PSDBEnumNames<PSDBModeType>.GetName(i)));
            // A code without a name falls back to the number.
            Assert.Equal("99", PSDBEnumNames<PSDBCardType>.TryGetName((PSDBCardType)99));
        }

        [Fact]
        public void TicketStatesReadByDescription()
        {
            Assert.Equal("Отправлена", EnumUtils.GetDescription(TicketState.Send));
            Assert.Equal(TicketState.Send, EnumUtils.GetEnumByDescription("Отправлена", typeof(TicketState)));
            // A description that matches no value gives null rather than throwing.
            Assert.Null(EnumUtils.GetEnumByDescription("нет такого", typeof(TicketState)));
            // The same lookup can return the numeric value, here 1, instead of the enum member.
            Assert.Equal(1, EnumUtils.GetEnumValueByDescription("Отправлена", typeof(TicketState)));
            Assert.Contains("Создана", EnumUtils.GetDescriptionArray(typeof(TicketState)));
        }
    }
}
