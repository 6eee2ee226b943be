/*
 * Provides the abstract base for a report. It reads a category, a main data set name and a table
 * name from a class-level PSReportAttribute, and it builds parameters from attributed properties.
 * The constructor creates the two child collections. Initialize must then run once with a
 * database: it resolves the table, lets subclasses add sources and then parameters, and
 * initializes sources before parameters. Check validates sources, then parameters, then required
 * values. EditFilters, EditSortOrder and TransformAutoDataObject are called by the automatic table
 * source while it builds its query and result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using PS3Intrf;
using PSClientIntrf;
using TORDENO.DataModel;

namespace PSReport {
    public abstract class PSBaseReport : PSBase.PSObject, IPSParameterHost, IPSNamedItem {
        public abstract void Render(string file_name, string format);

        public abstract void Show(Window owner, bool is_modal);

        public Database DB { get; private set; }
        public Table Table { get; set; }
        public string Category { get; set; }
        public string MainDataSetName { get; private set; }

        public PSReportChildCollection<PSReportParameter> Parameters { get; private set; }
        public PSReportChildCollection<PSReportSource> Sources { get; private set; }

        public PSBaseReport(string name)
            : base(name) {
            // The lookup includes inherited attributes, so a subclass without its own attribute
            // gets its base class's category and data set. With no attribute at all, both stay
            // null.
            var attr = GetType().GetCustomAttribute<PSReportAttribute>();

            if (attr != null) {
                Category = attr.Category;
                MainDataSetName = attr.DataSet;
            }

            Parameters = new PSReportChildCollection<PSReportParameter>(this);
            Sources = new PSReportChildCollection<PSReportSource>(this);
        }

        public virtual void Initialize(Database db) {
            if (db == null) throw new ArgumentNullException("db");
            // DB also serves as the initialized flag, so a second call throws before any source or
            // parameter is added twice.
            if (DB != null) throw new InvalidOperationException("Отчет уже был инициализирован.");
            DB = db;

            // ищем таблицу
            var attr = GetType().GetCustomAttribute<PSReportAttribute>();
            // With no attribute or an empty table name, Table keeps whatever was assigned through
            // its public setter.
            if (attr != null && !string.IsNullOrEmpty(attr.Table)) Table = DB.Tables[attr.Table];

            // конфигурируем
            CreateDataSources();
            CreateParameters();

            // инициализируем дочерние объекты
            Sources.Initialize();
            Parameters.Initialize();
        }

        public virtual void Check() {
            Sources.Check();

            Parameters.Check();

            // A required parameter whose value is null or an empty range stops the check, and its
            // friendly name appears in the message.
            foreach (var i in Parameters)
                if (i.IsRequired && !i.HasValue)
                    throw new PSReportException(string.Format("Не задан обязательный параметр {0}.", i.FriendlyName));
        }

        protected virtual void CreateParameters() {
            // Public and non-public instance properties are scanned. Each
            // PSReportParameterAttribute on a property yields its own parameter, so two attributes
            // on one property give two parameters over the same property. They then need distinct
            // Name values, because the collection rejects a duplicate key, compared ignoring case.
            var mi = GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var i in mi) {
                foreach (PSReportParameterAttribute attr in i.GetCustomAttributes<PSReportParameterAttribute>())
                    Parameters.Add(new PSReportPropertyParameter(i, attr));
            }
        }

        protected virtual void CreateDataSources() {
            // The automatic source is added only when both a table and a main data set name exist.
            // It takes MainDataSetName as its name once it is attached.
            if (Table != null && !string.IsNullOrEmpty(MainDataSetName)) 
                Sources.Add(new PSReportAutoSource());
        }


        public override string ToString() {
            return Name;
        }

        #region Интерфейсы
        /// <summary>
        /// The named-item view exposes the report name read-only, and every setter in this region
        /// throws.
        /// </summary>
        string IPSNamedItem.Name {
            get {
                return Name;
            }
            set {
                throw new InvalidOperationException();
            }
        }


        string IPSNamedItem.FriendlyName {
            get {
                return Name;
            }
            set {
                throw new InvalidOperationException();
            }
        }


        string IPSNamedItem.Description {
            get {
                return null;
            }
            set {
                throw new InvalidOperationException();
            }
        }


        IEnumerable<IPSParameter> IPSParameterHost.Parameters {
            // Hidden parameters are left out of the host view. The query is deferred, so it is
            // evaluated again on each enumeration and reflects later IsHidden changes.
            get { return from i in Parameters where i.IsHidden == false select (IPSParameter)i; }
        }
        #endregion

        /// <summary>
        /// Переопределяет фильтры запроса. (при необходимости). вызывается до EditSortOrder(sorters)
        /// </summary>
        public virtual void EditFilters(ICollection<IDataFilter> filters) {
        }

        /// <summary>
        /// Переопределяет сортировку запроса. (при необходимости) вызывается после EditFilters(filters)
        /// </summary>
        public virtual void EditSortOrder(ICollection<SortFieldIdentInfo> sorters) {
        }

        /// <summary>
        /// Пре-обработка результата запроса. (при необходимости).
        /// </summary>
        public virtual object TransformAutoDataObject(object data_obj) {
            return data_obj;
        }

        /// <summary>
        /// Создает элемент управления для задания параметтров, которые будут переданы в метод EditFilters(
        /// </summary>
        /// <returns>Контрол</returns>
        public virtual System.Windows.Controls.Control CreateSpecialParamsControl() {
            return null;
        }

        /// <summary>
        /// Действия перед невосредственным созданием запроса. Параметрами передается контрол, созданный CreateSpecialParamsControl()
        /// </summary>
        /// <param name="control">Контрол, созданный CreateSpecialParamsControl()</param>
        /// <returns>Если вернуло true - напоминание будет прервано.</returns>
        public virtual bool SpecialParamsControlBeforeGenerate(System.Windows.Controls.Control control) {
            return false;
        }
    }
}
