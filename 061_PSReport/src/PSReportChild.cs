/*
 * Base for report parts, each carrying a name that can be set at most once and a report that can
 * be set at most once. Also defines a keyed collection that binds every added part to its owning
 * report. The collection keys items by name, ignoring culture and case. Adding or replacing an
 * item calls SetParent, which is the point where PSReportAutoSource takes its name.
 */
using System;
using System.Collections.ObjectModel;
using LORSAVIO;

namespace PSReport {
    public abstract class PSReportChild {
        public PSBaseReport Report { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// A blank name throws, and so does any attempt once a name exists. A name can therefore be
        /// given here only when the constructor left it blank.
        /// </summary>
        protected virtual void SetName(string name) {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentOutOfRangeException("name");
            if (!string.IsNullOrWhiteSpace(Name)) throw new InvalidOperationException("PSReportChild: Имя можно задать только один раз.");

            Name = name;
        }

        /// <summary>
        /// Reattaching throws even when the same report is passed again.
        /// </summary>
        public virtual void SetParent(PSBaseReport report) {
            if (report == null) throw new ArgumentNullException("report");
            if (Report != null) throw new InvalidOperationException("Данный элемент уже привязан к другому отчету.");
            Report = report;
        }

        public virtual void Initialize() {
        }

        public virtual void Check() {
            if (string.IsNullOrWhiteSpace(Name)) throw new PSReportException("Элементу не задано наименование.");
            if (Report == null) throw new PSReportException("Элементу не задан отчет.");
        }

        /// <summary>
        /// The name may be null here and supplied later through SetName.
        /// </summary>
        public PSReportChild(string name = null) {
            Name = name;
            Report = null;
        }

        public override string ToString() {
            if (!string.IsNullOrWhiteSpace(Name)) return Name;
            else return base.ToString();
        }
    }


    public class PSReportChildCollection<TChild> : KeyedCollection<string, TChild>
    where TChild : PSReportChild {
        public PSBaseReport Report { get; private set; }

        public PSReportChildCollection(PSBaseReport report)
            : base(StringComparer.InvariantCultureIgnoreCase) {
            if (report == null) throw new ArgumentNullException("report");
            Report = report;
        }

        protected override string GetKeyForItem(TChild item) {
            return item.Name;
        }

        /// <summary>
        /// The item is validated before insertion and parented after it. An item rejected as a
        /// duplicate key is therefore never attached to the report.
        /// </summary>
        protected override void InsertItem(int index, TChild item) {
            CheckItem(item);
            base.InsertItem(index, item);
            item.SetParent(Report);
        }

        /// <summary>
        /// Replacement follows the same order as insertion. The item being replaced keeps its
        /// Report reference.
        /// </summary>
        protected override void SetItem(int index, TChild item) {
            CheckItem(item);
            base.SetItem(index, item);
            item.SetParent(Report);
        }

        public void Initialize() {
            foreach (var i in this) i.Initialize();
        }

        public void Check() {
            foreach (var i in this) i.Check();
        }

        /// <summary>
        /// Refusing items already bound to a report keeps one part from belonging to two reports.
        /// </summary>
        private void CheckItem(TChild item) {
            if (item == null) throw new ArgumentNullException("item");
            if (item.Report != null) throw new PSReportException("Невозможно добавить элемент, уже привязанный к отчету.");
        }
    }
}
