/*
 * Keeps a combined Value in step with separate DatePart and TimePart dependency properties.
 * Changing either part rebuilds Value, and changing Value splits it back into the two parts. A
 * shared flag stops those writes from re-triggering each other.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

using PSClientBase;
using PSSDB;
using PS3Intrf;

namespace PSClient2
{
    /// <summary>
    /// Логика взаимодействия для DateTimeControl.xaml
    /// </summary>
    public partial class DateTimeControl : UserControl
    {
        /// <summary>
        /// No default is given in the metadata, so DatePart starts at the default DateTime.
        /// </summary>
        public static readonly DependencyProperty DatePartProperty = DependencyProperty.Register(
            "DatePart", typeof(DateTime), typeof(DateTimeControl), new PropertyMetadata(DatePartChanged));

        /// <summary>
        /// TimePart holds only a time of day, on the date of DateTime.MinValue.
        /// </summary>
        public static readonly DependencyProperty TimePartProperty = DependencyProperty.Register(
            "TimePart", typeof(DateTime), typeof(DateTimeControl), new PropertyMetadata(DateTime.MinValue, TimePartChanged));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime), typeof(DateTimeControl), new PropertyMetadata(ValueChanged));

        public DateTime DatePart
        {
            get { return (DateTime)GetValue(DatePartProperty); }
            set { SetValue(DatePartProperty, value); }
        }

        public DateTime TimePart
        {
            get { return (DateTime)GetValue(TimePartProperty); }
            set { SetValue(TimePartProperty, value); }
        }

        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Set while one callback writes the other properties, so the callbacks those writes
        /// trigger return at once instead of looping.
        /// </summary>
        bool f_change_lock = false;

        public DateTimeControl()
        {
            InitializeComponent();
        }

        static void DatePartChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DateTimeControl c = (DateTimeControl)obj;

            if (c.f_change_lock) return;

            c.f_change_lock = true;
            {
                // The new date is added as given, so any time inside DatePart adds to TimePart's
                // time of day.
                c.Value = ((DateTime)args.NewValue) + c.TimePart.TimeOfDay;
            }
            c.f_change_lock = false;
        }

        static void TimePartChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DateTimeControl c = (DateTimeControl)obj;

            if (c.f_change_lock) return;

            c.f_change_lock = true;
            {
                // Only the time of day of the new TimePart is kept; its date is dropped.
                c.Value = c.DatePart + ((DateTime)args.NewValue).TimeOfDay;
            }
            c.f_change_lock = false;
        }

        static void ValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DateTimeControl c = (DateTimeControl)obj;

            if (c.f_change_lock) return;

            c.f_change_lock = true;
            {
                DateTime v = (DateTime)args.NewValue;
                c.DatePart = v.Date;
                // For example, a Value at 14:30 gives a DatePart at midnight of that day and a
                // TimePart of 14:30 on MinValue's date.
                c.TimePart = DateTime.MinValue + v.TimeOfDay;
            }
            c.f_change_lock = false;
        }

        private void userControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the current time each time the control is loaded, overwriting any value set
            // before.
            Value = DateTime.Now;
        }
    }
}
