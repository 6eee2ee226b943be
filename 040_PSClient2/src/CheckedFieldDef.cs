/*
 * Wraps a field definition with a checkable flag for data binding, so a list can show which fields
 * are selected. Only IsChecked changes after construction, and it raises PropertyChanged only when
 * the value actually differs. Reference fields are shown in bold.
 */
namespace PSClient2
{
    using System;
    using System.ComponentModel;
    using System.Windows;

    using PSClientBase;
    using TORDENO.DataModel;

    public sealed class CheckedFieldDef : INotifyPropertyChanged
    {
        private FieldDef f_defination;
        private bool f_is_checked;

        public FieldDef Defination { get { return f_defination; } }
        /// <summary>
        /// Setting the same value again raises no event, so bound controls are not notified for
        /// nothing.
        /// </summary>
        public bool IsChecked 
        {
            get { return f_is_checked; }

            set 
            {
                if (f_is_checked != value)
                {
                    f_is_checked = value;
                    NotifyPropertyChanged("IsChecked");
                }
            }
        }

        public FontWeight FontWeight
        {
            get { return Defination.IsReference ? FontWeights.Bold : FontWeights.Normal; }
        }

        /// <summary>
        /// The field definition is required. The initial check state defaults to unchecked and is
        /// set without raising PropertyChanged.
        /// </summary>
        public CheckedFieldDef(FieldDef fd, bool is_checked = false)
        {
            if (fd == null)
                throw new ArgumentNullException("fd");

            f_defination = fd;
            f_is_checked = is_checked;
        }

        public override string ToString()
        {
            return Defination.FilterName;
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
