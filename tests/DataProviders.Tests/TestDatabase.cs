using System;
using DataProviders.PostgreSQL;
using PSBase;
using PSSDB;
using Xunit;

namespace DataProviders.Tests
{
    /// <summary>
    /// A database of its own for this test run on the local PostgreSQL (role pss), created through the provider and
    /// dropped at the end.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        public const string SERVER = "Host=127.0.0.1;Port=5432;Username=pss;Password=pss";

        public PGSQLProvider Provider { get; private set; }

        public TestDatabase()
        {
            Provider = new PGSQLProvider { ConnectionString = SERVER + ";Database=pss_test_" + Guid.NewGuid().ToString("N") };
            PSStatic.SetDefaultDataProvider(Provider);
            PSStatic.GetDatabase(false).CreateDatabase(true);
        }

        public void Dispose()
        {
            Provider.DropDatabase();
        }
    }

    [CollectionDefinition("PostgreSQL")]
    public sealed class PostgreSQLCollection : ICollectionFixture<TestDatabase>
    {
    }
}
