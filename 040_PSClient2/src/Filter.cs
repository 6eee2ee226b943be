/*
 * Defines user-selectable filters and turns the values entered in their controls into data
 * filters. Each Filter subclass creates its own input control, tagged with the filter.
 * Filter.CreateFilter reads two values back through IFilterControl, returns null when both are
 * empty, checks them against the filter type and then calls the subclass to build an IDataFilter.
 * The auto filters take their ID and name from a field definition and build range, equality or
 * contains conditions. Filters keeps a process-wide registry of filter instances keyed by ID.
 */
using System;
using System.Collections.Generic;
using TORDENO.DataModel;
using static TORDENO.DataModel.DataFilters;
using System.Windows.Controls;
using PSBase;
using PSClientBase;
using System.Windows;

namespace PSClient2
{
    public static class Filters
    {
        /// <summary>
        /// Guards the dictionary, since the static methods can be called from any thread.
        /// </summary>
        static object f_lock = new object();
        /// <summary>
        /// IDs match case-insensitively, and registering an ID again replaces the earlier filter.
        /// </summary>
        static Dictionary<string, Filter> f_filters_by_id = new Dictionary<string, Filter>(StringComparer.InvariantCultureIgnoreCase);
        public static void RegisterFilter(Filter filter) 
        {
            if (filter == null) throw new ArgumentOutOfRangeException("filter");
            lock(f_lock)
                f_filters_by_id[filter.ID] = filter;
        }
        public static Filter GetFilter(Type type) 
        {
            if (type == null) throw new ArgumentNullException("type");

            // Each call builds a new instance, using a non-public constructor if needed, and
            // registers it under its ID, replacing any filter already held for that ID.
            Filter f = (Filter)Activator.CreateInstance(type,true);
            RegisterFilter(f);
            return f;
        }
        public static Filter GetFilter(string id)
        {
            lock (f_lock)
            {
                Filter f;
                // An unknown ID returns null, and a null id throws from the dictionary.
                if (!f_filters_by_id.TryGetValue(id, out f)) return null;
                return f;
            }
        }
    }
    /// <summary>
    /// Comparing by Name lets lists of filters be sorted.
    /// </summary>
    public abstract class Filter : IComparable<Filter>
    {
        protected abstract Control InternalCreateControl();
        internal abstract IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate);

        /// <summary>
        /// Key in the Filters registry; the auto filters compute it in their constructors.
        /// </summary>
        public string ID
        {
            get;
            protected set;
        }
        public FilterType Type
        {
            get;
            private set;
        }
        public bool CanNegate
        {
            get;
            private set;
        }
        public string Name
        {
            get;
            set;
        }

        protected PSSDB.SELRABEXDatabase Database
        {
            get { return PSClientStatic.Database; }
        }

        /// <summary>
        /// Может ли существовать только один фильтр подобного типа
        /// </summary>
        public virtual bool IsOnly
        {
            // By default only range filters are limited to a single instance; subclasses may
            // override this.
            get { return Type == FilterType.Range; }
        }

        protected Filter(string id, string name, FilterType type, bool can_negate)
        {
            ID = id;
            Type = type;
            Name = name;
            CanNegate = can_negate;
        }

        /// <summary>
        /// Создать новый контрол ввода данных для фильтра
        /// </summary>
        /// <returns>Новый контрол</returns>
        public Control CreateControl()
        {
            Control c = InternalCreateControl();
            // The tag links the control back to its filter.
            c.Tag = this;
            return c;
        }

        /// <summary>
        /// Получить значения из содержимого контрола
        /// </summary>
        /// <param name="c">Контрол</param>
        /// <param name="v1">Первый параметр</param>
        /// <param name="v2">Второй параметр</param>
        public virtual void ValuesFromControl(Control c, out object v1, out object v2)
        {
            // Reading and writing values is delegated to the control; a control without
            // IFilterControl throws NotImplementedException.
            IFilterControl fc = c as IFilterControl;
            if (fc != null)
            {
                fc.ValuesFromControl(out v1, out v2);
            }
            else
            {
                throw new NotImplementedException("Control does not implement IFilterControl.");
            }
        }
        /// <summary>
        /// Вставить значения в наготовленный контрол
        /// </summary>
        /// <param name="c">Контрол</param>
        /// <param name="v1">Первое значение</param>
        /// <param name="v2">Второе значение</param>
        public virtual void ValuesToControl(Control c, object v1, object v2)
        {
            IFilterControl fc = c as IFilterControl;
            if (fc != null)
            {
                fc.ValuesToControl(v1, v2);
            }
            else
            {
                throw new NotImplementedException("Control does not implement IFilterControl.");
            }
        }
        /// <summary>
        /// Создать фильтр
        /// </summary>
        /// <param name="c">контрол</param>
        /// <returns>Фильтр или null</returns>
        public virtual IDataFilter CreateFilter(Control c)
        {
            if (!(c is IFilterControl)) throw new NotImplementedException("Control does not implement IFilterControl.");

            IFilterControl fc = c as IFilterControl;

            object v1, v2;

            fc.ValuesFromControl(out v1, out v2);
            // Two empty values mean nothing was entered, so the caller gets null; for example, v1
            // "" with v2 null gives null, while v1 5 with v2 null goes on.
            if ((v1 == null || v1.Equals(String.Empty)) && (v2 == null || v2.Equals(String.Empty))) return null;
            // Validation runs before the subclass sees the values.
            CheckParameters(v1, v2);

            return InternalCreateFilter(v1, v2, fc.IsNegate);
        }

        protected void CheckParameters(object v1, object v2)
        {
            // An Equals filter needs exactly one value, in v1; a range filter accepts either bound
            // or both; any other type throws.
            switch (Type)
            {
                case FilterType.Equals:
                    if (v1 == null)
                    {
                        throw new ArgumentNullException("v1", "Filter: v1 должен быть не null для Equals.");
                    }
                    if (v2 != null)
                    {
                        throw new ArgumentException("v2", "Filter: v2 должен быть null для Equals.");
                    }
                    break;

                case FilterType.Range:
                    break;

                default:
                    throw new InvalidOperationException("Filter: Данный тип фильтра не поддерживается.");
            }
        }

        public override string ToString()
        {
            return Name;
        }

        #region IComparable<Filter> Members

        /// <summary>
        /// Explicit implementation, reached only through IComparable&lt;Filter&gt;, for example
        /// when a list is sorted; it uses culture-sensitive string comparison of Name.
        /// </summary>
        int IComparable<Filter>.CompareTo(Filter other)
        {
            if (other == null) throw new ArgumentNullException("other");
            return Name.CompareTo(other.Name);
        }

        #endregion
    }
    #region Auto Filters
    public abstract class AutoFilter : Filter
    {
        public TORDENO.DataModel.FieldDef FieldDef
        {
            get;
            private set;
        }

        /// <summary>
        /// The ID and Name passed to the base constructor are replaced below, once the field
        /// definition is known.
        /// </summary>
        protected AutoFilter(TORDENO.DataModel.FieldDef fd, FilterType type, bool can_negate)
            : base("TEMP", "TEMP",
            type, can_negate)
        {
            if (fd == null) throw new ArgumentNullException("fd");
            FieldDef = fd;
            // The ID joins the table, field and concrete class names in upper case with
            // underscores; for example, table Cash, field IP and class IpFilter give
            // CASH_IP_IPFILTER.
            ID = fd.TableDef.Name.ToUpper() + "_" + fd.Name.ToUpper() + "_" + GetType().Name.ToUpper();
            Name = fd.FilterName;
        }
    }

    abstract class AutoRangeFilter : AutoFilter
    {
        protected AutoRangeFilter(TORDENO.DataModel.FieldDef fd)
            : base(fd, FilterType.Range, false)
        {
        }

        /// <summary>
        /// Range filters are created with CanNegate false, and is_negate is not used here.
        /// </summary>
        internal override IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
        {
            if ((v1 == null || v1.Equals(String.Empty)) && (v2 == null || v2.Equals(String.Empty))) return null;

            IDataFilter f1 = null;
            IDataFilter f2 = null;

            // v1 is the lower bound and v2 the upper, both inclusive; for example, v1 10 alone
            // gives field >= 10, while 10 and 20 give field >= 10 And field <= 20.
            if (v1 != null) f1 = CreateFilter1(v1);
            if (v2 != null) f2 = CreateFilter2(v2);

            if (f1 == null) return f2;
            if (f2 == null) return f1;

            return new And(new IDataFilter[] { f1, f2 });
        }

        /// <summary>
        /// Virtual so that a subclass can change how each bound becomes a condition.
        /// </summary>
        protected virtual IDataFilter CreateFilter1(object v)
        {
            return new BiggerEquals(FieldDef.CreateIdent(), v);
        }

        protected virtual IDataFilter CreateFilter2(object v)
        {
            return new SmallerEquals(FieldDef.CreateIdent(), v);
        }

    }

    abstract class AutoEqualsFilter : AutoFilter
    {
        protected AutoEqualsFilter(TORDENO.DataModel.FieldDef fd)
            : base(fd, FilterType.Equals, true)
        {

        }

        internal override IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
        {
            if ((v1 == null || v1.Equals(String.Empty)) && (v2 == null || v2.Equals(String.Empty))) return null;

            // Negation turns the condition into not-equals on the same field and value; v2 is not
            // used.
            if (is_negate) return new NotEquals(FieldDef.CreateIdent(), v1);
            else return new Equals(FieldDef.CreateIdent(), v1);
        }
    }

    sealed class AutoTableContainsFilter : AutoFilter
    {
        public TORDENO.DataModel.FieldDef ReferenceFieldDef
        {
            get;
            private set;
        }

        /// <summary>
        /// Always limited to a single instance, even though its type is Equals.
        /// </summary>
        public override bool IsOnly
        {
            get { return true; }
        }

        /// <summary>
        /// The base is given the primary key of the referencing table, then Name and ID are rebuilt
        /// from the reference field; unlike AutoFilter, this ID is not upper-cased.
        /// </summary>
        public AutoTableContainsFilter(TORDENO.DataModel.FieldDef ref_field)
            : base(ref_field.TableDef.PrimaryKey, FilterType.Equals, true)
        {
            ReferenceFieldDef = ref_field;
            Name = String.Format("Есть элементы \"{0}\"", ref_field.TableDef.FriendlyName);
            ID = ref_field.MasterTableDef.Name + "_CONTAINS_TABLE_" + ref_field.TableDef.Name + "_" + ref_field.Name;
        }

        protected override Control InternalCreateControl()
        {
            // The control gets one caption for the contains choice and one for the
            // does-not-contain choice.
            ContainsTableFilterControl c = new ContainsTableFilterControl();
            ((IFilterControl)c).Init(String.Format("Есть элементы \"{0}\" ", ReferenceFieldDef.TableDef.FriendlyName),
                String.Format("Нет элементов \"{0}\" ", ReferenceFieldDef.TableDef.FriendlyName),
                null);

            return c;
        }

        internal override IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
        {
            // The entered values are ignored: a ContainsDataFilter on ReferenceFieldDef is built,
            // wrapped in Not when negated. Because Filter.CreateFilter returns null when both
            // values are empty, this is reached only when the control reports a value.
            IDataFilter f = new ContainsDataFilter(ReferenceFieldDef, null);
            if (is_negate) f = new Not(f);
            return f;
        }
    }
    #endregion Auto Fitlers
}
