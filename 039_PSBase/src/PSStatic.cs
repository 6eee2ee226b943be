/*
 * Holds the process-wide logger, data model and data provider used by the rest of the code. The
 * static constructor creates a MultiLogger that starts with a TraceLogger. SetDefaultDataProvider
 * must run before GetDatabase, GlobalDatabase or CheckDatabase, because they read DataProvider,
 * which throws until a provider is set. CheckDatabase compares the stored schema version with
 * DB_VERSION.
 */
using System;
using System.Data;
using System.Linq;
using PS3Intrf;
using TORDENO.DataModel;
using PSSDB;

namespace PSBase
{
    public class PSStatic
    {
        private static MultiLogger f_logger;
        private static EntityDatabaseDef f_data_model;
        private static IDataProvider f_data_provider;
        private static PSDBInfo f_db_info;
        private static SELRABEXDatabase f_global_database;
        private static object f_global_database_lock;

        public static ILogger Logger { get { return f_logger; } }
        public static void AddLogger(ILogger logger) { f_logger.Add(logger); }

        public static EntityDatabaseDef DataModel { get { return f_data_model; } }
        public static IDataProvider DataProvider { get { if (f_data_provider == null) throw new PSDBException("Провайдер данных не задан.", null); return f_data_provider; } }
        public static bool HasProvider { get { return f_data_provider != null; } }

        static PSStatic()
        {
            f_logger = new MultiLogger();
            f_data_model = null;
            f_data_provider = null;
            f_db_info = null;
            f_global_database_lock = new object();
            f_logger.Add(new TraceLogger());
        }

        /// <summary>
        /// Disposes the shared logger; objects that captured PSStatic.Logger still hold the
        /// disposed instance.
        /// </summary>
        public static void Finish()
        {
            f_logger.Dispose();
        }

        /// <summary>
        /// The entity model is rebuilt on each call and then db_info is applied to it if given, so
        /// a second call replaces the model, the provider and the db info together.
        /// </summary>
        public static void SetDefaultDataProvider(IDataProvider provider, PSDBInfo db_info = null)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");
            f_data_model = new EntityDatabaseDef(typeof(SELRABEXDatabase));
            f_data_provider = provider;
            f_db_info = db_info;
            if (f_db_info != null)
                f_db_info.Apply(f_data_model);
        }

        public const int DB_VERSION = 12;

        /// <summary>
        /// Each read builds a new database object under the lock and also stores it in
        /// f_global_database, so two reads return different instances.
        /// </summary>
        public static SELRABEXDatabase GlobalDatabase
        {
            get
            {
                lock (f_global_database_lock)
                {
                    f_global_database = GetDatabase(load_active_objects: false);
                    return f_global_database;
                }
            }
        }

        public static SELRABEXDatabase GetDatabase(bool load_active_objects)
        {
            var db = new SELRABEXDatabase(DataModel, DataProvider);
            if (load_active_objects)
                db.ActivePOSObject = db.POSObjects
                    .Select(i => i.Code == PSConfig.Current.ActivePOSObjectCode)
                    .SingleOrDefault();
            return db;
        }

        /// <summary>
        /// A version mismatch leaves as FormatException without being logged. Any other failure,
        /// such as PSDBException when no provider is set, is logged at error level and rethrown.
        /// </summary>
        public static void CheckDatabase()
        {
            try
            {
                var db = GetDatabase(load_active_objects: false);
                var params_mgr = db.CreateParamManager();
                if (params_mgr.Version != DB_VERSION)
                    throw new FormatException("Формат БД не соответствует версии системы.");
            }
            catch (FormatException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Log("CheckDatabase", string.Format("{0}: {1}\n{2}",
                    ex.GetType().Name, ex.Message, ex.StackTrace), PSObject.LOG_LEVEL_ERROR);
                throw ex;
            }
        }
    }
}
