using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using DataProviders.PostgreSQL;
using Xunit;

namespace DataProviders.Tests
{
    /// <summary>
    /// DBCreator.exe as it is started: from a folder with its DLLs (and PSServer3.exe, whose graph the shipped
    /// PSServerConfig.xml holds) and that PSServerConfig.xml, here pointed
    /// at a database of the test's own.
    /// </summary>
    public sealed class DBCreatorTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder and database.
        /// </summary>
        private readonly string f_folder = Path.Combine(Path.GetTempPath(), "dbcreator_" + Guid.NewGuid().ToString("N"));
        private readonly PGSQLProvider f_provider;

        public DBCreatorTests()
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(f_folder);
            // DBCreator runs from this copy and finds its DLLs and PSServer3.exe beside it.
            foreach (var file in Directory.GetFiles(bin, "*.dll").Concat(Directory.GetFiles(bin, "*.exe")))
                File.Copy(file, Path.Combine(f_folder, Path.GetFileName(file)));
            var database = "pss_dbcreator_" + Guid.NewGuid().ToString("N");
            // Only the exact text "Database=PSSDB;" is replaced. If the shipped config were
            // written otherwise, DBCreator would work on PSSDB.
            var config = File.ReadAllText(Path.Combine(bin, "PSServerConfig.xml")).Replace("Database=PSSDB;", "Database=" + database + ";");
            File.WriteAllText(Path.Combine(f_folder, "PSServerConfig.xml"), config);
            // Without pooling: DBCreator drops the database with its connections.
            f_provider = new PGSQLProvider { ConnectionString = TestDatabase.SERVER + ";Pooling=false;Database=" + database };
        }

        public void Dispose()
        {
            // A run that failed early may leave no database, so the drop is tried only when one
            // exists.
            if (f_provider.DatabaseExists())
                f_provider.DropDatabase();
            Directory.Delete(f_folder, true);
        }

        private int Run(string input, out string output, params string[] args)
        {
            // Under Mono the exe is started through the mono launcher, with DBCreator.exe as its
            // first argument.
            var mono = Type.GetType("Mono.Runtime") != null;
            var psi = new ProcessStartInfo(mono ? "mono" : Path.Combine(f_folder, "DBCreator.exe"),
                (mono ? "DBCreator.exe " : "") + string.Join(" ", args))
            {
                WorkingDirectory = f_folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            // A UTF-8 locale makes the child write what StandardOutputEncoding reads, so the
            // Russian output comes through intact.
            psi.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (var process = Process.Start(psi))
            {
                var bytes = Encoding.UTF8.GetBytes(input);
                process.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
                // Closing input lets a prompt that reads past the given answers get end of input
                // instead of waiting.
                process.StandardInput.Close();
                // Output is read to the end before waiting, so a full pipe cannot hold the
                // process.
                output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000), "DBCreator did not finish.");
                return process.ExitCode;
            }
        }

        private long Scalar(string sql)
        {
            using (var reader = f_provider.Select(sql))
            {
                reader.Read();
                return Convert.ToInt64(reader.GetValue(0));
            }
        }

        [Fact]
        public void EmptyServer_CreatesTablesReferencesAndSeedRows()
        {
            string output;
            Assert.True(0 == Run("", out output), output);

            Assert.DoesNotContain("уже существует", output);
            // These counts follow the schema, so adding a table or a reference changes them.
            Assert.Equal(69, f_provider.GetTables().Length);
            Assert.Equal(71, Scalar("SELECT COUNT(*) FROM pg_constraint WHERE contype = 'f'"));
            Assert.True(f_provider.GetIndexes("transaction").Length > 0);
            Assert.True(Scalar("SELECT COUNT(*) FROM oper") > 100);
            // PSStandartScenario.dll lies beside it (it comes with PSServer3.exe): besides the manual violation type,
            // the types of its scenarios are written.
            Assert.True(Scalar("SELECT COUNT(*) FROM violation_type") > 1);
            Assert.Equal(1, Scalar("SELECT COUNT(*) FROM param WHERE id = 'VERSION'"));
        }

        [Fact]
        public void ExistingDatabase_AsksAgainOnUnknownAnswer_NoKeepsRows_YesRecreates()
        {
            string output;
            // /SILENT creates the database without asking. The next run then finds an existing
            // database.
            Assert.True(0 == Run("", out output, "/SILENT"), output);
            f_provider.Select("INSERT INTO role (code, name) VALUES (77, 'Маркер')").Dispose();

            // "maybe" is refused and the question asked again. "no" then keeps the database and
            // the marker role.
            Assert.True(0 == Run("maybe\nno\n", out output), output);
            Assert.Contains("Неизвестная команда maybe.", output);
            // The prompt appears twice, once at the start and once after the unknown answer.
            Assert.Equal(2, output.Split(new[] { "Пересоздать БД (да/нет или yes/no)" }, StringSplitOptions.None).Length - 1);
            Assert.Equal(1, Scalar("SELECT COUNT(*) FROM role WHERE code = 77"));

            // The Russian "да" counts as yes and recreates the database, so the marker row is
            // gone.
            Assert.True(0 == Run("да\n", out output), output);
            Assert.Contains("Удаление БД...", output);
            Assert.Equal(0, Scalar("SELECT COUNT(*) FROM role WHERE code = 77"));
        }
    }
}
