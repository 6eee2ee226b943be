/*
 * Wraps one event record for display in the titler, exposing its date, text, colours and a tooltip
 * of its filled-in fields. When the record has no colour information, colours fall back to black
 * on white and the default-colour flags to true. Items are ordered by the record date.
 */
namespace PSClient2
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Media;

    using System.Windows.Media;
    using PS3Intrf;
    using PSClientBase;
    using TORDENO.DataModel;
    using PSSDB;

    public sealed class TitlerItem : IComparable<TitlerItem>
    {
        public IPSDBEvent Record { get; private set; }

        public int CashNo { get; private set; }

        public string DocumentNumber { get; set; }

        public bool IsFirstInContext { get; set; }

        public DateTime Date { get { return Record.Date; } }
        public string Text { get { return Record.ToString(); } }

        public string TrimmedText { get { return Text.Trim(); } }

        public Brush ForeColor { get { return Record is IDMColorRecord ? ((IDMColorRecord)Record).ForeColorBrush : Brushes.Black; } }
        public Brush BackColor { get { return Record is IDMColorRecord ? ((IDMColorRecord)Record).BackColorBrush : Brushes.White; } }
        public bool UseDefaultBackColor { get { return !(Record is IDMColorRecord) || ((IDMColorRecord)Record).UseDefaultBackColor; } }
        public bool UseDefaultForeColor { get { return !(Record is IDMColorRecord) || ((IDMColorRecord)Record).UseDefaultForeColor; } }
        public string ToolTip
        {
            get
            {
                if (Record is PSDBRecord)
                {
                    var sw = new StringWriter();
                    // Lists the record's columns that are at standard visualization level or
                    // higher and have a friendly name, sorted by that name, one 'Name=value' line
                    // each. Empty values are skipped and trailing line breaks are trimmed.
                    foreach (var v in (Record as PSDBRecord).Defination.Columns.OrderedList.Where(i => i.VisualizationLevel >= DMVisualizationLevel.Standart && !string.IsNullOrWhiteSpace(i.FriendlyName)).OrderBy(i => i.FriendlyName))
                    {
                        object obj = v.Property.GetValue(Record);
                        if (!IsEmptyValue(obj))
                        {
                            sw.WriteLine("{0}={1}", v.FriendlyName, obj);
                        }
                    }

                    return sw.ToString().TrimEnd();
                }
                return null;
            }
        }
        /// <summary>
        /// Treats null, blank text, DBNull, a zero TimeSpan and any built-in numeric type equal to
        /// zero as empty, so a field holding 0 or 0.0 is left out of the tooltip.
        /// </summary>
        private static bool IsEmptyValue(object v)
        {
            if (v == null)
                return true;
            if (string.IsNullOrWhiteSpace(v.ToString()))
                return true;
            if (Convert.IsDBNull(v))
                return true;
            if (v is TimeSpan)
            {
                return v.Equals(TimeSpan.Zero);
            }
            if ((v is byte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong || v is decimal || v is float || v is double) && Convert.ToDouble(v) == 0)
            {
                return true;
            }
            return false;
        }

        public TitlerItem(PSDBRecord record)
        {
            // The record must also be an event, or the constructor throws
            // ArgumentOutOfRangeException. CashNo is read by reflection from a public CashNo
            // property and is -1 when the record type has none.
            Record = record as IPSDBEvent;
            if (Record == null)
                throw new ArgumentOutOfRangeException("record", "record must be IPSDBEventRecord.");

            var cash_no_prop = record.GetType().GetProperty("CashNo");
            CashNo = cash_no_prop != null ? Convert.ToInt32(cash_no_prop.GetValue(record)) : -1;
        }

        public override string ToString()
        {
            return string.Format("ККМ {0}: {1}", CashNo, Text);
        }

        #region IComparable<TitlerItem> Members

        /// <summary>
        /// Items with equal dates compare as equal (0).
        /// </summary>
        public int CompareTo(TitlerItem other)
        {
            if (other == null)
                throw new ArgumentNullException("other");

            return Date.CompareTo(other.Date);
        }

        #endregion
    }
}
