/*
 * Base class for application configuration that is saved to a file, with a single process-wide
 * default instance. The file path is fixed at construction and is used by Load and Save.
 * ProviderObject holds the data provider, and Provider returns it typed as IDataProvider.
 * CreateDefaultConfig fills in starting values by loading a provider type by reflection.
 */
using System;
using PS3Intrf;
using TORDENO.DataModel;

namespace PSBase
{
    public abstract class PSConfig : PSObject
    {
        public static PSConfig Current { get; set; }

        /// <summary>
        /// Refuses a second default once Current is set.
        /// </summary>
        public static void SetDefaultConfig(PSConfig config)
        {
            if (config == null)
                throw new ArgumentNullException("config");
            if (Current != null)
                throw new PSException("PSConfig: Конфигурацию по-умолчанию можно установить только один раз.");
            Current = config;
        }

        public string ConfigFile { get; private set; }
        [PSObjectConfigField(false)]
        public IPSObject ProviderObject { get; set; }
        [PSObjectConfigField(true)]
        public int ActivePOSObjectCode { get; set; }

        /// <summary>
        /// Passes the file path given at construction to LoadConfig. Save does the same with
        /// SaveConfig.
        /// </summary>
        public void Load()
        {
            LoadConfig(ConfigFile);
        }

        public void Save()
        {
            SaveConfig(ConfigFile);
        }

        public bool HasProvider
        {
            get { return ProviderObject != null; }
        }

        public IDataProvider Provider
        {
            get
            {
                // Throws when the object is missing and also when it has the wrong type, while
                // HasProvider checks only for null.
                if (!(ProviderObject is IDataProvider))
                    throw new PSObjectException(this, "Объект провайдера данных не задан или не реализует IDataProvider.");
                return ProviderObject as IDataProvider;
            }
        }

        public virtual void CreateDefaultConfig()
        {
            ActivePOSObjectCode = 1;
            CreateDefaultProvider();
        }

        private void CreateDefaultProvider()
        {
            // LoadFrom resolves the relative file name against the current directory. Passing true
            // to GetType makes a missing type throw instead of returning null.
            var asm = System.Reflection.Assembly.LoadFrom("DataProvider.MSSQL.dll");
            var type = asm.GetType("DataProviders.MSSQL.MSSQLProvider", true);
            ProviderObject = (IPSObject)Activator.CreateInstance(type);
            // The property is set by reflection, because the provider is only known here as
            // IPSObject.
            type.GetProperty("ConnectionString").SetValue(ProviderObject, "Integrated Security=True;Initial Catalog=PSSDB4;Data Source=.\\SQLEXPRESS");
        }

        protected PSConfig(string name, string config_file) : base(name)
        {
            if (config_file == null)
                throw new ArgumentNullException("config_file");
            ConfigFile = config_file;
            // The code stays -1 until CreateDefaultConfig sets it to 1 or a loaded configuration
            // replaces it.
            ActivePOSObjectCode = -1;
        }
    }
}
