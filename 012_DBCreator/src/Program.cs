/*
 * Console entry point that prepares or refreshes the system's main database. It loads the server
 * config, sets the default data provider, and opens the database, retrying because access may fail
 * briefly. If the database exists and /SILENT is absent, it asks whether to drop it. It then
 * creates or updates it, passing /VREWRITE through as the third CreateDatabase argument. Any
 * exception is printed with its inner exception and makes the exit code 1.
 */
using System;
using System.Linq;
using System.Resources;
using System.Threading;
using PSSDB;
using PSBase;
using PSServerBase;
using TORDENO;
using System.Diagnostics;

namespace DBCreator
{
    internal class Program
    {        
        private static int Main(string[] args)
        {
            // Process exit code: stays 0 on success and is set to 1 only in the catch block.
            int result = 0;
            Console.WriteLine("DBCreator - утилита для создания прикладной базы данных системы \"ВидеоМаркет\".");

            // Sends Trace output to the console so trace messages appear alongside the tool's own
            // output.
            Trace.Listeners.Add(new ConsoleTraceListener());

            try
            {                
                SELRABEXDatabase pssdb = null;
                Exception ex = null;
                // Stays true unless a DatabaseExists call succeeds and returns false.
                bool exists = true;
                                
                PSServerConfig.InitConfig();
                PSStatic.SetDefaultDataProvider(PSServerConfig.Current.Provider, null); // Работа DBCreator только с основной БД системы.
                
                for (int i = 0; i < 15; i++) // Если вдруг БД "прикидывается" отсутствующей, пытаться получить к ней доступ 15 раз (с последовательной попыткой 1 раз в секунду).
                {
                    try
                    {
                        pssdb = PSStatic.GetDatabase(false);
                        exists = pssdb.Provider.DatabaseExists();
                        // Clearing ex after success is required, otherwise an exception from an
                        // earlier failed attempt would still be rethrown below.
                        ex = null;
                        break;
                    }
                    catch (Exception e)
                    {
                        ex = e;
                        Thread.Sleep(1000);
                    }
                }
                // After 15 failed attempts, about 15 seconds of sleeping, the last exception
                // reaches the outer catch.
                if (ex != null) throw ex;
                
                Console.WriteLine("БД: {0}.", pssdb.Provider.DatabaseName);

                // Flags match exactly and case-sensitively. With /SILENT an existing database is
                // never dropped, only updated.
                if (!args.Contains("/SILENT") && exists)
                {
                    Console.WriteLine("БД {0} уже существует.", pssdb.Provider.DatabaseName);
                    bool drop = false;
                    while (true)
                    {
                        Console.Write("Пересоздать БД (да/нет или yes/no): ");
                        // Trimming and lowercasing make input such as " YES " match "yes".
                        string answer = Console.ReadLine().Trim().ToLower();
                        if (answer == "yes" || answer == "да") { drop = true; break; }
                        if (answer == "no" || answer == "нет") { drop = false; break; }
                        Console.WriteLine("Неизвестная команда {0}.", answer);
                    }
                    if (drop)
                    {
                        Console.WriteLine("Удаление БД...");
                        pssdb.Provider.DropDatabase();
                    }
                }

                Console.WriteLine("Создание или обновление БД...");
                // The branches differ only in the third argument.
                if (args.Contains("/VREWRITE"))
                    pssdb.CreateDatabase(true, null, true);
                else
                    pssdb.CreateDatabase(true, null, false);
                                
            }
            catch (Exception e)
            {                
                Console.WriteLine("{0}: {1}.", e.GetType(), e.Message);
                Console.WriteLine(e.StackTrace);
                if (e.InnerException != null)
                {
                    Console.WriteLine("Inner exception: {0}: {1}.", e.InnerException.GetType(), e.InnerException.Message);
                    Console.WriteLine(e.InnerException.StackTrace);
                }
                Console.WriteLine("Нажмите любую клавишу...");
                // Silent runs skip the key wait so unattended callers get the exit code without
                // blocking.
                if (!args.Contains("/SILENT")) Console.ReadKey();
                result = 1;
            }
               
            return result;
        }

    }
}
