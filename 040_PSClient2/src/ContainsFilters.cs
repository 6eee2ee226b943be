/*
 * Defines the document search filters that the client offers: each class builds an input control
 * and turns the values entered there into a TORDENO IDataFilter. The "Contains" range filters put
 * a condition on a Transactions column together with the Transactions Document field, either
 * through ContainsFilter or through a ContainsDataFilter built directly. CreateFilter1 gives the
 * lower bound and CreateFilter2 the upper bound of the range. The combo filters list enum names
 * and compare a transaction key with the selected code, optionally negated. The Auto string
 * filters work on whatever FieldDef they are given and match either a fragment or the exact text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Controls;
using TORDENO.DataModel;
using static TORDENO.DataModel.DataFilters;
using PSClientBase;


namespace PSClient2
{
    /// <summary>
    /// Price range over a document's transactions: both bounds are inclusive, so a range from 10 to
    /// 10 keeps a transaction priced exactly 10.
    /// </summary>
    internal sealed class ContainsPriceFilter : DecimalRangeFilter
    {

        private ContainsPriceFilter() : base("DOCUMENT_CONTAINS_PRICE", "Содержит товар ценой")
        { }



        /// <summary>
        /// Lower bound: Price &gt;= v. Convert.ToDecimal turns a null into 0 and parses a string
        /// with the current culture, so "12,5" or "12.5" depends on locale settings.
        /// </summary>
        protected override TORDENO.DataModel.IDataFilter CreateFilter1(object v)
        {
            return Database.Transactions.ContainsFilter(i => i.Document, i => i.Price >= Convert.ToDecimal(v));
        }
        
        /// <summary>
        /// Upper bound: Price &lt;= v, with the same conversion rules as the lower bound.
        /// </summary>
        protected override TORDENO.DataModel.IDataFilter CreateFilter2(object v)
        {
            return Database.Transactions.ContainsFilter(i => i.Document, i => i.Price <= Convert.ToDecimal(v));
        }
    }

    /// <summary>
    /// Text filter on the Name column of Transactions: its condition is joined to the document
    /// through the Document field.
    /// </summary>
    internal sealed class ContainsNameFilter : Filter
    {

        public ContainsNameFilter() : base("DOCUMENT_CONTAINS_NAME", "Содержит часть наименования", FilterType.Equals, false)
        { }


        /// <summary>
        /// A plain text control labelled with Name; both of the other Init arguments are null.
        /// </summary>
        protected override Control InternalCreateControl()
        {
            StringFilterControl sfc = new StringFilterControl();
            sfc.Init(Name, null, null);
            return sfc;
        }

        /// <summary>
        /// Создает фильтр данных
        /// </summary>
        /// <param name="v1">Значение 1</param>
        /// <param name="v2">Значение 2</param>
        /// <param name="is_negate">Отрицание</param>
        /// <returns>Фильтр</returns>
        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
        {

            // Built directly rather than through ContainsFilter, because the inner condition is a
            // Match on the Name field identifier and not a lambda. Only v1 is read, and it is cast
            // to string: a value of another type throws InvalidCastException, while a null passes
            // the cast as null.
            TORDENO.DataModel.ContainsDataFilter cdf = new TORDENO.DataModel.ContainsDataFilter(
                Database.Transactions.GetFieldDef(i => i.Document),
                new TORDENO.DataModel.DataFilters.Match(
                    PSClientBase.PSClientStatic.Database.Transactions.GetFieldDef(i => i.Name).CreateIdent(), (string)v1)
            );
            return cdf;
        }

    }

    /// <summary>
    /// Fragment search on any given field: Match is used where AutoStringFilter uses Equals.
    /// </summary>
    internal sealed class AutoStringPartFilter : AutoFilter
    {
        public AutoStringPartFilter(TORDENO.DataModel.FieldDef fd) : base(fd, FilterType.Equals, false)
        {
            // Changes the Name set by the base constructor, so the label later passed to
            // StringFilterControl.Init carries the suffix.
            Name += " (фрагмент)";            
        }


        protected override Control InternalCreateControl()
        {
            StringFilterControl sfc = new StringFilterControl();
            sfc.Init(Name, null, null);
            return sfc;
        }


        /// <summary>
        /// Создает фильтр данных
        /// </summary>
        /// <param name="v1">Значение 1</param>
        /// <param name="v2">Значение 2</param>
        /// <param name="is_negate">Отрицание</param>
        /// <returns>Фильтр</returns>
        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
        {
            // Matches the filter's own FieldDef identifier against the text in v1; v2 and
            // is_negate are not used.
            return new TORDENO.DataModel.DataFilters.Match(FieldDef.CreateIdent(), (string)v1);
        }
    }

    /// <summary>
    /// Exact-text counterpart of AutoStringPartFilter for the same kind of field, keeping the base
    /// Name unchanged.
    /// </summary>
    internal sealed class AutoStringFilter : AutoFilter
    {
        public AutoStringFilter(TORDENO.DataModel.FieldDef fd) : base(fd, FilterType.Equals, false)
        {
        }


        protected override Control InternalCreateControl()
        {
            StringFilterControl sfc = new StringFilterControl();
            sfc.Init(Name, null, null);
            return sfc;
        }

        /// <summary>
        /// Создает фильтр данных
        /// </summary>
        /// <param name="v1">Значение 1</param>
        /// <param name="v2">Значение 2</param>
        /// <param name="is_negate">Отрицание</param>
        /// <returns>Фильтр</returns>
        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
        {
            // Equals compares the field with v1 cast to string. A non-string value throws
            // InvalidCastException when the cast runs.
            return new TORDENO.DataModel.DataFilters.Equals(FieldDef.CreateIdent(), (string)v1);
        }
    }


    /// <summary>
    /// Quantity range over transactions, with both bounds inclusive.
    /// </summary>
    internal sealed class ContainsQuantityFilter : DecimalRangeFilter
    {
        private ContainsQuantityFilter() : base("DOCUMENT_CONTAINS_QUANTITY", "Содержит позицию количеством")
        { }

        protected override TORDENO.DataModel.IDataFilter CreateFilter1(object v)
        {

            // Pairs the Transactions Document field definition with a row filter on Quantity. This
            // is the explicit form of what the ContainsFilter helper is given in the price filter.
            TORDENO.DataModel.ContainsDataFilter cdf = new TORDENO.DataModel.ContainsDataFilter(
                Database.Transactions.GetFieldDef(i => i.Document),
                Database.Transactions.Filter(i => i.Quantity >= Convert.ToDecimal(v))
            );
            return cdf;
        }


        /// <summary>
        /// Upper bound: Quantity &lt;= v.
        /// </summary>
        protected override TORDENO.DataModel.IDataFilter CreateFilter2(object v)
        {
            TORDENO.DataModel.ContainsDataFilter cdf = new TORDENO.DataModel.ContainsDataFilter(
                Database.Transactions.GetFieldDef(i => i.Document),
                Database.Transactions.Filter(i => i.Quantity <= Convert.ToDecimal(v))
            );
            return cdf;
        }
    }

    /// <summary>
    /// Range on the Total column of transactions, with both bounds inclusive.
    /// </summary>
    internal sealed class ContainsTotalFilter : DecimalRangeFilter
    {
        private ContainsTotalFilter() : base("DOCUMENT_CONTAINS_TOTAL", "Содержит операцию с суммой")
        { }



        /// <summary>
        /// Lower bound: Total &gt;= v.
        /// </summary>
        protected override TORDENO.DataModel.IDataFilter CreateFilter1(object v)
        {
            TORDENO.DataModel.ContainsDataFilter cdf = new TORDENO.DataModel.ContainsDataFilter(
                Database.Transactions.GetFieldDef(i => i.Document),
                Database.Transactions.Filter(i => i.Total >= Convert.ToDecimal(v))
            );
            return cdf;
        }


        /// <summary>
        /// Upper bound: Total &lt;= v.
        /// </summary>
        protected override TORDENO.DataModel.IDataFilter CreateFilter2(object v)
        {
            TORDENO.DataModel.ContainsDataFilter cdf = new TORDENO.DataModel.ContainsDataFilter(
                Database.Transactions.GetFieldDef(i => i.Document),
                Database.Transactions.Filter(i => i.Total <= Convert.ToDecimal(v))
            );
            return cdf;
        }
    }

    /// <summary>
    /// Choice from the input-kind enum. The base receives a positive and a negative caption, true,
    /// and the member name "name".
    /// </summary>
    internal sealed class ContainsInputKindFilter : ReferenceComboFilter
    {
        private ContainsInputKindFilter() : base("DOCUMENT_CONTAINS_INPUT_KIND", "Содержит позицию с типом ввода",
            "Содержит позицию с типом ввода:", "Не содержит позицию с типом ввода:", true, "name")
        {
        }


        /// <summary>
        /// Each enum entry becomes a CodeName built from its Key and Value.
        /// </summary>
        protected override IEnumerable GetItemsSource()
        {
            return PSSDB.PSDBEnumNames<PSSDB.PSDBInputKind>.GetItems().Select(i => new CodeName(i.Key, i.Value));
        }


        /// <summary>
        /// v1 holds the selected code and is converted with Convert.ToInt32; v2 is not used.
        /// </summary>
        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
        {
            TORDENO.DataModel.IDataFilter res = Database.Transactions.ContainsFilter(
                i => i.Document, i => i._InputKind.TypedKey == Convert.ToInt32(v1)
            );

            // The negation wraps the whole containment condition. A document then passes when no
            // transaction has that input kind, not when some transaction has a different one.
            if (!is_negate)
                return res;
            else
            {
                TORDENO.DataModel.IDataFilter nres = new TORDENO.DataModel.DataFilters.Not(res);
                return nres;
            }
        }
    }

    /// <summary>
    /// Same pattern as the input-kind filter, applied to the card type key of transactions.
    /// </summary>
    internal sealed class ContainsCardTypeFilter : ReferenceComboFilter
    {
        private ContainsCardTypeFilter() : base("DOCUMENT_CONTAINS_CARD_TYPE", "Содержит карту типа", "Содержит карту типа:",
            "Не содержит карту типа:", true, "name")
        {
        }


        /// <summary>
        /// Card type codes and names for the combo.
        /// </summary>
        protected override IEnumerable GetItemsSource()
        {
            return PSSDB.PSDBEnumNames<PSSDB.PSDBCardType>.GetItems().Select(i => new CodeName(i.Key, i.Value));
        }


        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
        {
            TORDENO.DataModel.IDataFilter res = Database.Transactions.ContainsFilter(
                i => i.Document, i => i._CardType.TypedKey == Convert.ToInt32(v1)
            );

            // When negated, Not wraps the full containment, so the document must hold no
            // transaction with that card type.
            if (!is_negate)
                return res;
            else
            {
                TORDENO.DataModel.IDataFilter nres = new TORDENO.DataModel.DataFilters.Not(res);
                return nres;
            }
        }
    }


    /// <summary>
    /// Фильтр диапазона
    /// </summary>
    internal abstract class DecimalRangeFilter : RangeFilter
    {

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id">Идентификатор</param>
        /// <param name="name">Наименование</param>
        protected DecimalRangeFilter(string id, string name) : base(id, name)
        { }


        /// <summary>
        /// Создает элемент управления
        /// </summary>
        /// <returns>Элемент управления</returns>
        protected override Control InternalCreateControl()
        {
            // Range control labelled with the filter Name; each range subclass except the discount
            // filter uses it.
            DecimalRangeControl dc = new DecimalRangeControl();
            dc.Init(Name, null, null);
            return dc;
        }
    }


    /// <summary>
    /// Discount range over transactions, with both bounds inclusive.
    /// </summary>
    internal sealed class ContainsDiscountFilter : DecimalRangeFilter
    {
        private ContainsDiscountFilter() : base("DOCUMENT_CONTAINS_DISCOUNT", "Содержит скидку")
        { }


        /// <summary>
        /// Unlike the base control, this one is returned without calling Init, so Name is never
        /// passed to it.
        /// </summary>
        protected override Control InternalCreateControl()
        {
            return new DecimalRangeControl();
        }

        /// <summary>
        /// Lower bound: Discount &gt;= v.
        /// </summary>
        protected override TORDENO.DataModel.IDataFilter CreateFilter1(object v)
        {
            TORDENO.DataModel.ContainsDataFilter cdf = new TORDENO.DataModel.ContainsDataFilter(
                Database.Transactions.GetFieldDef(i => i.Document),
                Database.Transactions.Filter(i => i.Discount >= Convert.ToDecimal(v))
            );
            return cdf;
        }


        /// <summary>
        /// Upper bound: Discount &lt;= v.
        /// </summary>
        protected override TORDENO.DataModel.IDataFilter CreateFilter2(object v)
        {
            TORDENO.DataModel.ContainsDataFilter cdf = new TORDENO.DataModel.ContainsDataFilter(
                Database.Transactions.GetFieldDef(i => i.Document),
                Database.Transactions.Filter(i => i.Discount <= Convert.ToDecimal(v))
            );
            return cdf;
        }
    }

    /// <summary>
    /// Payment type choice, following the same pattern as the card type filter.
    /// </summary>
    internal sealed class ContainsPayTypeFilter : ReferenceComboFilter
    {
        private ContainsPayTypeFilter() : base("DOCUMENT_CONTAINS_PAY_TYPE", "Содержит оплату типа", "Содержит оплату типа:",
            "Не содержит оплату типа:", true, "name")
        {
        }


        /// <summary>
        /// Payment type codes and names for the combo.
        /// </summary>
        protected override IEnumerable GetItemsSource()
        {
            return PSSDB.PSDBEnumNames<PSSDB.PSDBPayType>.GetItems().Select(i => new CodeName(i.Key, i.Value));
        }


        internal override TORDENO.DataModel.IDataFilter InternalCreateFilter(object v1, object v2, bool is_negate)
        {
            TORDENO.DataModel.IDataFilter res = Database.Transactions.ContainsFilter(
                i => i.Document, i => i._PayType.TypedKey == Convert.ToInt32(v1)
            );

            // When negated, the filter keeps documents with no transaction of the chosen payment
            // type.
            if (!is_negate)
                return res;
            else
            {
                TORDENO.DataModel.IDataFilter nres = new TORDENO.DataModel.DataFilters.Not(res);
                return nres;
            }
        }
    }
}
