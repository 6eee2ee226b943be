/*
 * Holds the aggregate functions (sum, minimum, maximum, average) chosen for one field of a grouped
 * view and converts them to and from a compact text form. Each flag raises PropertyChanged only
 * when it changes. Assign and Clear go through the same setters, so bound controls see every
 * change. ToString and Parse write and read the form field name, underscore, then the letters A,
 * X, N, S.
 */
namespace PSClient2
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows;

    using PSClientBase;
    using TORDENO.DataModel;

    public sealed class GroupColumn : INotifyPropertyChanged
    {
        private FieldDef f_defination;
        private bool f_show_sum;
        private bool f_show_min;
        private bool f_show_max;
        private bool f_show_avg;

        #region Public

        public FieldDef Defination { get { return f_defination; } }
        public bool ShowSum 
        {
            get { return f_show_sum; }

            set 
            {
                if (f_show_sum != value)
                {
                    f_show_sum = value;
                    NotifyPropertyChanged("ShowSum");
                }
            }
        }
        public bool ShowMin 
        {
            get { return f_show_min; }
            
            set 
            {
                if (f_show_min != value)
                {
                    f_show_min = value;
                    NotifyPropertyChanged("ShowMin");
                }
            }
        }
        public bool ShowMax 
        {
            get { return f_show_max; }

            set 
            {
                if (f_show_max != value)
                {
                    f_show_max = value;
                    NotifyPropertyChanged("ShowMax");
                }
            }
        }
        public bool ShowAvg 
        {
            get { return f_show_avg; }

            set 
            {
                if (f_show_avg != value)
                {
                    f_show_avg = value;
                    NotifyPropertyChanged("ShowAvg");
                }
            }
        }

        /// <summary>
        /// True when at least one aggregate is selected; a column with none selected counts as
        /// unassigned.
        /// </summary>
        public bool IsAssigned
        {
            get { return f_show_sum || f_show_min || f_show_max || f_show_avg; }
        }

        #endregion

        public GroupColumn(FieldDef fd)
        {
            if (fd == null)
                throw new ArgumentNullException("fd");

            f_defination = fd;
        }

        #region Public

        /// <summary>
        /// Copies flags only between columns bound to the same field definition instance. The
        /// setters raise events only for flags that differ.
        /// </summary>
        public void Assign(GroupColumn other)
        {
            if (other == null)
                throw new ArgumentNullException("other");

            if (Defination != other.Defination)
                throw new InvalidOperationException("Невозможно присвоить GroupColumn привязанный к другому полю.");

            ShowAvg = other.ShowAvg;
            ShowMax = other.ShowMax;
            ShowMin = other.ShowMin;
            ShowSum = other.ShowSum;
        }

        public void Clear()
        {
            ShowAvg = false;
            ShowMax = false;
            ShowMin = false;
            ShowSum = false;
        }

        #endregion

        #region Static

        /// <summary>
        /// Splits at the last underscore, so field names may contain underscores themselves. E.g.
        /// 'Unit_Price_AS' gives field 'Unit_Price' with average and sum on and maximum and minimum
        /// off. A string with no underscore, or with one only at the start, throws FormatException.
        /// The letters are found anywhere in the suffix, in any order, and other characters are
        /// ignored.
        /// </summary>
        public static GroupColumn Parse(string str, TableDef td)
        {
            if (str == null)
                throw new ArgumentNullException("str");

            if (td == null)
                throw new ArgumentNullException("td");

            int x = str.LastIndexOf('_');
            if (x <= 0)
                throw new FormatException("Не найден постфикс GroupColumn.");

            string col = str.Substring(0, x);
            string fun = str.Substring(x + 1);

            // The field is looked up by name in the table definition. The flags are set through
            // the setters right after construction, before any handler can subscribe.
            return new GroupColumn(td.FieldDefs[col])
                {
                    ShowAvg = fun.IndexOf('A') >= 0,
                    ShowMax = fun.IndexOf('X') >= 0,
                    ShowMin = fun.IndexOf('N') >= 0,
                    ShowSum = fun.IndexOf('S') >= 0
                };
        }

        #endregion

        /// <summary>
        /// Writes letters in the fixed order A, X, N, S. A column with nothing selected gives
        /// 'Name_', which Parse reads back as all flags off.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (ShowAvg) sb.Append('A');
            if (ShowMax) sb.Append('X');
            if (ShowMin) sb.Append('N');
            if (ShowSum) sb.Append('S');

            return Defination.Name + "_" + sb.ToString();
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
