using System;
using System.Linq;
using DataProviders.PostgreSQL;
using PSBase;
using PSSDB;
using Xunit;

namespace MessageEditor.Tests
{
    public class PreviewTests
    {
        /// <summary>
        /// What the editor's window does with an oper (MainWindow is WPF and does not run here): the template
        /// typed into the oper is saved with Update and read back, and the preview - a copy of the sample
        /// transaction given that oper - shows the transaction through the template.
        /// </summary>
        [Fact]
        public void SavedTemplateFormatsThePreview()
        {
            var provider = new PGSQLProvider { ConnectionString = "Host=127.0.0.1;Port=5432;Username=pss;Password=pss;Database=pss_msg_" + Guid.NewGuid().ToString("N") };
            PSStatic.SetDefaultDataProvider(provider);
            var f_db = PSStatic.GetDatabase(false);
            f_db.CreateDatabase(true);
            try
            {
                var oper = f_db.Opers.Select(f_db.Opers.Asc(i => i.Name)).First();
                oper.MessageFormat = "{name}: {quantity} x {price}";
                oper.Update();
                oper = f_db.Opers.Select(i => i.Code == oper.Code).Single();
                Assert.Equal("{name}: {quantity} x {price}", oper.MessageFormat);

                var sample = f_db.Transactions.CreateEntityRecord();
                sample.Name = "Батон нарезной";
                sample.Quantity = 2;
                sample.Price = 9.50M;
                var trans = (PSDBTransaction)sample.CreateCopy();
                trans.Oper.SetRecord(oper);
                Assert.Equal("Батон нарезной: 2.0000 x 9.50", trans.ToString());
            }
            finally
            {
                provider.DropDatabase();
            }
        }
    }
}
