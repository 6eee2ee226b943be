/*
 * Defines the search filters of a document browser. Each filter builds a WPF input control in
 * InternalCreateControl and, in InternalCreateFilter, turns the values read from that control (v1,
 * v2) and a negate flag into a TORDENO IDataFilter. A filter may return null to mean "no
 * condition". Fixed filters carry string IDs and query Database.Documents, Cashes, Cashiers or
 * Transactions directly. Auto* filters work from a FieldDef. EqualsFilter holds the captions for
 * the equality controls, RangeFilter joins a lower and an upper bound, and AutoContainsFilter
 * applies another filter through a reference field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using PSClientBase;
using static TORDENO.DataModel.DataFilters;
using TORDENO.DataModel;
using PSSDB;

namespace PSClient2
{
	/// <summary>
	/// Wraps an inner AutoFilter so its condition is tested on rows reached through
	/// ReferenceFieldDef, using ContainsDataFilter, instead of on the filter's own table. The
	/// field, type and negation settings are taken from the inner filter.
	/// </summary>
	sealed class AutoContainsFilter : AutoFilter
	{
		public AutoFilter Filter
		{
			get;
			private set;
		}

		public FieldDef ReferenceFieldDef
		{
			get;
			private set;
		}

		public AutoContainsFilter(FieldDef ref_field_def, AutoFilter filter)
			: base(filter.FieldDef, filter.Type, filter.CanNegate)
		{
			if (ref_field_def == null)
				throw new ArgumentNullException("ref_field_def");

			// The reference field must really be a reference and must share its ActiveTableDef
			// with the inner filter's field; any other field throws ArgumentOutOfRangeException.
			if (!ref_field_def.IsReference || ref_field_def.ActiveTableDef != filter.FieldDef.ActiveTableDef)
				throw new ArgumentOutOfRangeException("ref_field_def");

			this.ReferenceFieldDef = ref_field_def;
			this.Filter = filter;

			Name = filter.Name;
            // The name is copied from the inner filter, so the ID has to tell the wrapper apart
            // from it. For example, inner ID "X" with reference A.B whose master table is C gives
            // "CONTAINS_A_B_C_X".
            ID = "CONTAINS_" + ReferenceFieldDef.TableDef.Name + "_" + ReferenceFieldDef.Name + "_" + ReferenceFieldDef.MasterTableDef.Name + "_" + Filter.ID;
		}

		protected override Control InternalCreateControl()
		{
			// The wrapper reuses the inner filter's control, so the user enters values exactly as
			// for the plain filter.
			return Filter.CreateControl();
		}

        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
		{
			// The inner condition is always built without negation. Negation wraps the Contains
			// result instead, which gives "has no matching row" rather than "has some non-matching
			// row".
			TORDENO.DataModel.IDataFilter item = Filter.InternalCreateFilter(v1, v2, false);

			// A null inner condition means the user set nothing, so no Contains wrapper is built.
			if (item == null)
				return null;

            item = new TORDENO.DataModel.ContainsDataFilter(ReferenceFieldDef, item);

			if (is_negate)
                item = new TORDENO.DataModel.DataFilters.Not(item);

			return item;
		}
	}

    /// <summary>
    /// Inclusive date range over document dates: the lower bound uses &gt;= and the upper bound
    /// uses &lt;=.
    /// </summary>
    sealed class DateFilter : RangeFilter
    {
        DateFilter()
            : base("DOCUMENT_DATE", "Диапазон дат")
        {
        }

        protected override Control InternalCreateControl()
        {
            return new DateRangeControl();
        }

        protected override TORDENO.DataModel.IDataFilter CreateFilter1(object v)
        {
            // The value from DateRangeControl is turned into a DateTime with Convert.ToDateTime,
            // so a string or a DateTime both work if they convert.
            return Database.Documents.Filter(i => i.Date >= Convert.ToDateTime(v));
        }

        protected override TORDENO.DataModel.IDataFilter CreateFilter2(object v)
        {
            return Database.Documents.Filter(i => i.Date <= Convert.ToDateTime(v));
        }
    }

    /// <summary>
    /// The range logic comes from AutoRangeFilter for the given field. Only the control and IsOnly
    /// are overridden here.
    /// </summary>
    sealed class AutoDateFilter : AutoRangeFilter
    {
        public AutoDateFilter(FieldDef fd)
            : base(fd)
        {
        }

		public override bool IsOnly
		{
			get
			{
				return false;
			}
		}

        protected override Control InternalCreateControl()
        {
			return new DateRangeControl() { Margin = new System.Windows.Thickness(0, 5, 0, 5) };
        }
    }

	/// <summary>
	/// Matches documents that have at least one transaction whose operation code equals the chosen
	/// value. It can be negated.
	/// </summary>
	sealed class ContainsOperFilter : Filter
	{
		ContainsOperFilter()
			: base("CONTAINS_OPER", "Содержит операцию", FilterType.Equals, true)
		{
		}

		protected override Control InternalCreateControl()
		{
            // Combo items are the operations sorted by name and turned into CodeName pairs. The
            // two captions are the texts for the normal and the negated mode.
            var ret = new ReferenceCombo();
			ret.IsClearShown = false;
			ret.IsCodeShown = true;

			(ret as IFilterControl).Init("Содержит операцию", "Не содержит операцию", Database.Opers.Select(Database.Opers.Asc(i => i.Name)).Select(i => new CodeName(i.Code, i.Name)));
			return ret;
		}

		internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
		{
			// ContainsFilter links Transactions back to their Document. v1 is the operation code,
			// converted to Int32 before the key comparison.
			var item = Database.Transactions.ContainsFilter<EntityMasterReference<System.Guid, PSDBDocument>>(i=>i.Document,
				i=>i.Oper.TypedKey == Convert.ToInt32(v1));

			if (is_negate)
                return new TORDENO.DataModel.DataFilters.Not(item);

			return item;
		}
	}

	/// <summary>
	/// Keeps documents dated within the last N calendar days, today included. It is built with
	/// can_negate false, and is_negate is ignored.
	/// </summary>
	sealed class LastDaysFilter : Filter
	{
		LastDaysFilter()
			: base ("DOCUMENT_LAST_DAYS", "Последние дни", FilterType.Equals, false)
		{
		}

		protected override Control InternalCreateControl()
		{
			var ret = new IntegerFilterControl();
			ret.Init("Не более скольки дней назад", null, null);
			// A starting value of 1 means today only.
			ret.ValuesToControl(1, null);

			return ret;
		}

        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
		{
			// Counts back from today's midnight. For v1 = 1 the start is today. For v1 = 7 it is
			// six days back, seven calendar days in all. For v1 = 0 the start is tomorrow's
			// midnight.
			DateTime start_date = DateTime.Now.Date - TimeSpan.FromDays(Convert.ToInt32(v1) - 1);
			return Database.Documents.Filter(i => i.Date >= start_date);
		}
	}

	/// <summary>
	/// Same day arithmetic as LastDaysFilter, but compares the given field with BiggerEquals
	/// instead of the document date.
	/// </summary>
	sealed class AutoLastDaysFilter : AutoFilter
	{
		public AutoLastDaysFilter(FieldDef fd)
			: base (fd, FilterType.Equals, false)
		{
			Name = "Не ранее";
		}

		protected override Control InternalCreateControl()
		{
			var ret = new IntegerFilterControl();
			ret.Init("Не ранее (дней)", null, null);
			ret.ValuesToControl(1, null);

			return ret;
		}

        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
		{
			DateTime start_date = DateTime.Now.Date - TimeSpan.FromDays(Convert.ToInt32(v1) - 1);
			return new TORDENO.DataModel.DataFilters.BiggerEquals(FieldDef.CreateIdent(), start_date);
		}
	}

	/// <summary>
	/// Base for equality filters. It keeps the normal caption and the negated caption, which
	/// subclasses pass to their control's Init.
	/// </summary>
	abstract class EqualsFilter : Filter
	{
		protected string f_caption;
		protected string f_negate_caption;

		protected EqualsFilter(string id, string name, string caption, string negate_caption, bool can_negate)
			: base (id, name, FilterType.Equals, can_negate)
		{
			f_caption = caption;
			f_negate_caption = negate_caption;
		}
	}

    abstract class IntegerFilter : EqualsFilter
	{
		protected IntegerFilter (string id, string name, string caption, string negate_caption, bool can_negate)
			: base(id, name, caption, negate_caption, can_negate)
		{
		}

		protected override Control InternalCreateControl()
		{
			var ret = new IntegerFilterControl();
			// No item list is passed, because the control takes free integer input.
			ret.Init(f_caption, f_negate_caption, null);

			return ret;
		}
	}

    abstract class StringFilter : EqualsFilter
	{
		protected StringFilter (string id, string name, string caption, string negate_caption, bool can_negate)
			: base(id, name, caption, negate_caption, can_negate)
		{
		}

		protected override Control InternalCreateControl()
		{
			var ret = new StringFilterControl();
			ret.Init(f_caption, f_negate_caption, null);

			return ret;
		}
	}

    /// <summary>
    /// Equality filter picked from a combo. Subclasses supply the items, and the code is shown next
    /// to each item.
    /// </summary>
    abstract class ReferenceComboFilter : EqualsFilter
	{
		string f_display_member_path;

		protected ReferenceComboFilter (string id, string name, string caption, string negate_caption, bool can_negate, string display_member_path = "name")
			: base(id, name, caption, negate_caption, can_negate)
		{
			f_display_member_path = display_member_path;
		}

		protected override Control InternalCreateControl()
		{
			// GetItemsSource is called again each time a control is created, so the list reflects
			// the data at that moment.
			var ret = new ReferenceCombo();
			ret.IsCodeShown = true;
			ret.IsClearShown = false;

			(ret as IFilterControl).Init(f_caption, f_negate_caption, GetItemsSource());
			return ret;
		}

		protected abstract System.Collections.IEnumerable GetItemsSource();
	}

    /// <summary>
    /// Same as ReferenceComboFilter, but with a ReferenceLookup control for lists that are searched
    /// rather than scrolled.
    /// </summary>
    abstract class ReferenceLookupFilter : EqualsFilter
    {
        protected ReferenceLookupFilter(string id, string name, string caption, string negate_caption, bool can_negate)
            : base(id, name, caption, negate_caption, can_negate)
        {
        }

        protected override Control InternalCreateControl()
        {
            var ret = new ReferenceLookup();
            ret.IsCodeShown = true;
            ret.IsClearShown = false;

            (ret as IFilterControl).Init(f_caption, f_negate_caption, GetItemsSource());
            return ret;
        }

        protected abstract System.Collections.IEnumerable GetItemsSource();
    }

    /// <summary>
    /// Builds the lookup control for a field from its table's metadata and picks a combo or a
    /// lookup depending on the key type and whether a code field exists.
    /// </summary>
    sealed class AutoReferenceLookupFilter : AutoEqualsFilter
    {
        public AutoReferenceLookupFilter(FieldDef fd)
            : base(fd)
        {
        }

        protected override System.Windows.Controls.Control InternalCreateControl()
        {
            // A reference field lists rows of its master table. A field without a master table
            // lists rows of its own table.
            var mtd = (BaseEntityTable)Database.Tables[FieldDef.MasterTableDef != null ? FieldDef.MasterTableDef.Name : FieldDef.TableDef.Name];
            // Sort column: the first name field, else the first code field, else the primary key.
            var type = mtd.Defination.FieldDefs.OrderedList.FirstOrDefault(i => i.IsNameField) ??
                       mtd.Defination.FieldDefs.OrderedList.FirstOrDefault(i => i.IsCodeField) ??
                       mtd.Defination.PrimaryKey;
            bool has_code = mtd.Defination.FieldDefs.OrderedList.Any(i => i.IsCodeField);
            // A Guid-keyed table with no code field gets a clearable combo that hides codes. Both
            // sides of the non-short-circuit & are evaluated, which is harmless here.
            if (FieldDef.Type == SqlTypes.Guid & !has_code)
            {
                var ret = new ReferenceCombo { IsClearShown = true, IsCodeShown = false };

                (ret as IFilterControl).Init(this.Name, "Не " + this.Name, 
                    mtd.TypedSelect(new SortFieldIdentInfo(type.CreateIdent(), System.Data.SqlClient.SortOrder.Ascending)));

                return ret;
            }
            else
            {
                // Any other case gets a lookup that shows codes.
                var ret = new ReferenceLookup { IsCodeShown = true, IsClearShown = false };

                // The list holds the select arguments: an optional code condition, the sort and an
                // optional post-processor. It grows past 2 when all three are present.
                List<object> ies = new List<object>(2);

                if (has_code)
                {
                    // Only rows with a code above 0 are listed. Single throws if the table has
                    // more than one code field.
                    ies.Add(new Bigger(mtd.Defination.FieldDefs.OrderedList.Single(i => i.IsCodeField).CreateIdent(), 0));
                }

                ies.Add(new SortFieldIdentInfo(type.CreateIdent(), System.Data.SqlClient.SortOrder.Ascending));

                // A post-processor registered for this table, if any, is passed along with the
                // select.
                var processor = SelectRefProcessors.GetPostProcessor(mtd);
                if (processor != null)
                {
                    ies.Add(processor);
                }

                (ret as IFilterControl).Init(this.Name, "Не " + this.Name,
                    mtd.TypedSelect(ies.ToArray()));

                return ret;
            }
        }
    }

	/// <summary>
	/// Immutable code and display-name pair used as the item type of the combos and lookups in this
	/// file.
	/// </summary>
	sealed class CodeName
	{
		public object code
		{
			get;
			private set;
		}

		public string name
		{
			get;
			private set;
		}

		public CodeName(object code, string name)
		{
			this.code = code;
			this.name = name;
		}
	}

	sealed class DocumentNumberFilter : StringFilter
	{
		DocumentNumberFilter()
			: base("DOCUMENT_NUMBER", "Номер документа", "Номер документа", null, false)
		{
		}

        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
		{
			// Exact string match on the document number. The filter is not negatable.
			return Database.Documents.Filter(i => i.Number == Convert.ToString(v1));
		}
	}

	sealed class DocumentTypeFilter : ReferenceComboFilter
	{
		DocumentTypeFilter()
			: base("DOCUMENT_TYPE", "Тип документа", "Тип документа", "Любой тип документа кроме", true, "name")
		{
		}

		protected override System.Collections.IEnumerable GetItemsSource()
		{
			// Items come from the document type enum names, with the key as code and the text as
			// name.
			return PSDBEnumNames<PSDBDocumentType>.GetItems().Select(i => new CodeName(i.Key, i.Value));
		}

        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
		{
			// Negation is built into the comparison (!=) instead of a Not wrapper.
			if (is_negate)
				return Database.Documents.Filter(i => i._Type.TypedKey != Convert.ToInt32(v1));
			else
				return Database.Documents.Filter(i => i._Type.TypedKey == Convert.ToInt32(v1));
		}
	}

	sealed class CashNoFilter : ReferenceComboFilter
	{
		CashNoFilter()
			: base("DOCUMENT_CASH_NO", "Касса", "Касса", "Любая касса кроме", true, "name")
		{
		}

		protected override System.Collections.IEnumerable GetItemsSource()
		{
			return Database.Cashes.Select(Database.Cashes.Asc(i => i.Name)).Select(i => new CodeName(i.Code, i.Name));
		}

        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
		{
			// Unlike the other document filters, this builds its condition on the Cashes table,
			// keyed by cash code converted to Int32.
			if (is_negate)
				return Database.Cashes.Filter(i => i.Code != Convert.ToInt32(v1));
			else
				return Database.Cashes.Filter(i => i.Code == Convert.ToInt32(v1));
		}
	}

	sealed class CashierFilter : ReferenceComboFilter
	{
		CashierFilter()
			: base("DOCUMENT_CASHIER", "Кассир", "Кассир", "Любой кассир кроме", true, "name")
		{
		}

		protected override System.Collections.IEnumerable GetItemsSource()
		{
			return Database.Cashiers.Select(Database.Cashiers.Asc(i => i.Name)).Select(i => new CodeName(i.Code, i.Name));
		}

        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
		{
			// The cashier key is a string, so v1 is converted with Convert.ToString before
			// comparing.
			if (is_negate)
				return Database.Documents.Filter(i => i.Cashier.TypedKey != Convert.ToString(v1));
			else
				return Database.Documents.Filter(i => i.Cashier.TypedKey == Convert.ToString(v1));
		}
	}

	/// <summary>
	/// Range filter that is never negatable. CreateFilter1 builds the lower bound and CreateFilter2
	/// the upper bound, and a null value skips that side.
	/// </summary>
	abstract class RangeFilter : Filter
	{
		protected RangeFilter (string id, string name)
			: base (id, name, FilterType.Range, false)
		{
		}

        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
		{
			// With both bounds empty the result is null, meaning no condition.
			if (v1 == null && v2 == null)
				return null;

            TORDENO.DataModel.IDataFilter item1 = null;
            TORDENO.DataModel.IDataFilter item2 = null;

			if (v1 != null)
				item1 = CreateFilter1(v1);

			if (v2 != null)
				item2 = CreateFilter2(v2);

			// With only v2 = 100 set, the upper-bound filter alone is returned. With both set, the
			// two are joined by And.
			if (item1 == null)
				return item2;
			else if (item2 == null)
				return item1;
			else
                return new TORDENO.DataModel.DataFilters.And(new[] { item1, item2 });
		}

        protected abstract TORDENO.DataModel.IDataFilter CreateFilter1(object v);

        protected abstract TORDENO.DataModel.IDataFilter CreateFilter2(object v);
	}

    /// <summary>
    /// The decimal control gets the field's EntityColumn when the table definition is an
    /// EntityTableDef that has a column of the field's name. Otherwise Column stays unset.
    /// </summary>
    sealed class AutoDecimalRangeFilter : AutoRangeFilter
    {
        public AutoDecimalRangeFilter(FieldDef fd)
            : base(fd)
        {
        }

        protected override Control InternalCreateControl()
        {
            var ret = new DecimalRangeControl();
			EntityColumn column;
			if (FieldDef.TableDef is EntityTableDef && ((EntityTableDef)FieldDef.TableDef).Columns.TryGetValue(FieldDef.Name, out column))
			{
                ret.Column = column;
			}
            (ret as IFilterControl).Init(Name + " от", null, null);

            return ret;
        }
    }

    /// <summary>
    /// Integer range control for a field. The caption is the field name followed by " от".
    /// </summary>
    sealed class AutoIntegerRangeFilter : AutoRangeFilter
    {
        public AutoIntegerRangeFilter(FieldDef fd)
            : base(fd)
        {
        }

        protected override Control InternalCreateControl()
        {
            var ret = new IntegerRangeControl();
            (ret as IFilterControl).Init(Name + " от", null, null);

            return ret;
        }
    }

	/// <summary>
	/// Range over check duration. The values are cast directly to TimeSpan, so the control must
	/// supply boxed TimeSpan values or an InvalidCastException follows.
	/// </summary>
	sealed class DocumentDurationFilter : RangeFilter
	{
		DocumentDurationFilter()
			: base ("DOCUMENT_DURATION", "Длительность чека")
		{
		}

		protected override Control InternalCreateControl()
		{
			var ret = new TimeSpanRangeFilterControl();
			ret.Init("Длительность чека от", null, null);
			return ret;
		}

        protected override TORDENO.DataModel.IDataFilter CreateFilter1(object v)
		{
			return Database.Documents.Filter(i => i.Duration >= (TimeSpan)v);
		}

        protected override TORDENO.DataModel.IDataFilter CreateFilter2(object v)
		{
			return Database.Documents.Filter(i => i.Duration <= (TimeSpan)v);
		}
	}

    /// <summary>
    /// TimeSpan range control captioned with the field name. The range logic is inherited.
    /// </summary>
    sealed class AutoTimeSpanFilter : AutoRangeFilter
    {
        public AutoTimeSpanFilter(FieldDef fd)
            : base(fd)
        {
        }

        protected override Control InternalCreateControl()
        {
            var ret = new TimeSpanRangeFilterControl();
            (ret as IFilterControl).Init(Name, null, null);
            return ret;
        }
    }

	/// <summary>
	/// Inclusive range over the document total, using values converted with Convert.ToDecimal.
	/// </summary>
	sealed class DocumentTotalFilter : DecimalRangeFilter
	{
		DocumentTotalFilter()
			: base ("DOCUMENT_TOTAL", "Сумма чека")
		{
		}

        protected override TORDENO.DataModel.IDataFilter CreateFilter1(object v)
		{
			return Database.Documents.Filter(i => i.Total >= Convert.ToDecimal(v));
		}

        protected override TORDENO.DataModel.IDataFilter CreateFilter2(object v)
		{
			return Database.Documents.Filter(i => i.Total <= Convert.ToDecimal(v));
		}
	}

	/// <summary>
	/// Position count bounds go through Convert.ToInt32, which rounds half to even: a decimal 2.5
	/// becomes 2 and 3.5 becomes 4.
	/// </summary>
	sealed class DocumentPositionFilter : DecimalRangeFilter
	{
		DocumentPositionFilter()
			: base ("DOCUMENT_POSITION", "Число позиций")
		{
		}

        protected override TORDENO.DataModel.IDataFilter CreateFilter1(object v)
		{
			return Database.Documents.Filter(i => i.PositionCount >= Convert.ToInt32(v));
		}

        protected override TORDENO.DataModel.IDataFilter CreateFilter2(object v)
		{
			return Database.Documents.Filter(i => i.PositionCount <= Convert.ToInt32(v));
		}
	}

	/// <summary>
	/// Same rounding as DocumentPositionFilter, applied to the transaction count.
	/// </summary>
	sealed class DocumentTransactionFilter : DecimalRangeFilter
	{
		DocumentTransactionFilter ()
			: base ("DOCUMENT_TRANSACTION", "Число операций")
		{
		}

        protected override TORDENO.DataModel.IDataFilter CreateFilter1(object v)
		{
			return Database.Documents.Filter(i => i.TransactionCount >= Convert.ToInt32(v));
		}

        protected override TORDENO.DataModel.IDataFilter CreateFilter2(object v)
		{
			return Database.Documents.Filter(i => i.TransactionCount <= Convert.ToInt32(v));
		}
	}

	/// <summary>
	/// Matches documents that contain a transaction for the chosen good. The lookup lists all goods
	/// sorted by name.
	/// </summary>
	sealed class ContainsGoodFilter : ReferenceLookupFilter
	{
		ContainsGoodFilter()
			: base("DOCUMENT_CONTAINS_GOOD", "Содержит товар", "Содержит товар", "Не содержит товар", true)
		{
		}

        protected override System.Collections.IEnumerable GetItemsSource()
		{
			return Database.Goods.Select(Database.Goods.Asc(i => i.Name));
		}

        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
		{
			// The good key is compared as a string via v1.ToString(), so v1 must be non-null.
			// Negation wraps the whole Contains condition, giving "no transaction with this good".
			var ret = Database.Transactions.ContainsFilter<EntityMasterReference<Guid, PSDBDocument>>(i => i.Document,
				i => i.Good.TypedKey == v1.ToString());

			if (is_negate)
			{
                var item = new TORDENO.DataModel.DataFilters.Not(ret);
				return item;
			}
			else
				return ret;
		}
	}
}
