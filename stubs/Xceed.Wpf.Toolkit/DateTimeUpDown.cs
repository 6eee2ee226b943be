// Stands in for Extended.Wpf.Toolkit's DateTimeUpDown, DateTimePicker, TimePicker and DateTimeFormat: a text box holding a DateTime? in the chosen format.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    public enum DateTimeFormat
    {
        Custom,
        FullDateTime,
        LongDate,
        LongTime,
        MonthDay,
        RFC1123,
        ShortDate,
        ShortTime,
        SortableDateTime,
        UniversalSortableDateTime,
        YearMonth
    }

    /// <summary>
    /// The toolkit's DateTimeUpDown has spinner buttons, steps the date part under the caret with
    /// the arrow keys or the mouse wheel, and clamps Value between Minimum and Maximum. This stub
    /// is a bare text box with none of these.
    /// </summary>
    public class DateTimeUpDown : TextBox
    {
        bool f_updating_text;

        #region Properties
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimeUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, (d, v) => ((DateTimeUpDown)d).CoerceDateTime((DateTime?)v)));

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(DateTimeFormat), typeof(DateTimeUpDown),
            new PropertyMetadata(DateTimeFormat.FullDateTime, OnFormatChanged));

        public DateTimeFormat Format
        {
            get { return (DateTimeFormat)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register("FormatString", typeof(string), typeof(DateTimeUpDown),
            new PropertyMetadata(null, OnFormatChanged));

        /// <summary>
        /// The .NET format used when Format is Custom; without one the general format "G" is used.
        /// </summary>
        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(DateTimeUpDown));

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }
        #endregion

        protected virtual DateTime? CoerceDateTime(DateTime? value)
        {
            return value;
        }

        static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (DateTimeUpDown)d;
            c.ShowValue();
            c.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeUpDown)d).ShowValue();
        }

        public string GetFormatString()
        {
            switch (Format)
            {
                case DateTimeFormat.Custom: return string.IsNullOrEmpty(FormatString) ? "G" : FormatString;
                case DateTimeFormat.FullDateTime: return "F";
                case DateTimeFormat.LongDate: return "D";
                case DateTimeFormat.LongTime: return "T";
                case DateTimeFormat.MonthDay: return "M";
                case DateTimeFormat.RFC1123: return "R";
                case DateTimeFormat.ShortDate: return "d";
                case DateTimeFormat.ShortTime: return "t";
                case DateTimeFormat.SortableDateTime: return "s";
                case DateTimeFormat.UniversalSortableDateTime: return "u";
                default: return "Y";
            }
        }

        void ShowValue()
        {
            f_updating_text = true;
            try { Text = Value.HasValue ? Value.Value.ToString(GetFormatString(), CultureInfo.CurrentCulture) : ""; }
            finally { f_updating_text = false; }
        }

        /// <summary>
        /// The text is read in the shown format first, then in any form DateTime understands. A
        /// time-only format keeps the date of the current value (today when there is none).
        /// </summary>
        void CommitText()
        {
            if (f_updating_text) return;
            DateTime v;
            if (string.IsNullOrWhiteSpace(Text)) Value = null;
            else if (DateTime.TryParseExact(Text.Trim(), GetFormatString(), CultureInfo.CurrentCulture, DateTimeStyles.None, out v)
                  || DateTime.TryParse(Text.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.None, out v))
            {
                if (Format == DateTimeFormat.ShortTime || Format == DateTimeFormat.LongTime)
                    v = (Value ?? DateTime.Today).Date + v.TimeOfDay;
                Value = v;
            }
            ShowValue();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            CommitText();
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter) { CommitText(); e.Handled = true; }
            base.OnPreviewKeyDown(e);
        }
    }

    /// <summary>
    /// The toolkit's DateTimePicker adds a drop-down calendar and time picker. Here it is the text
    /// box alone.
    /// </summary>
    public class DateTimePicker : DateTimeUpDown
    {
    }

    /// <summary>
    /// Holds a time of day (on the date of its value) between StartTime and EndTime.
    /// </summary>
    public class TimePicker : DateTimeUpDown
    {
        /// <summary>
        /// The toolkit's TimePicker opens a drop-down list of times spaced by its TimeInterval.
        /// This stub has no list and no TimeInterval.
        /// </summary>
        static TimePicker()
        {
            FormatProperty.OverrideMetadata(typeof(TimePicker), new PropertyMetadata(DateTimeFormat.ShortTime));
        }

        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime", typeof(TimeSpan), typeof(TimePicker),
            new PropertyMetadata(TimeSpan.Zero, OnRangeChanged));

        public TimeSpan StartTime
        {
            get { return (TimeSpan)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime", typeof(TimeSpan), typeof(TimePicker),
            new PropertyMetadata(new TimeSpan(23, 59, 59), OnRangeChanged));

        public TimeSpan EndTime
        {
            get { return (TimeSpan)GetValue(EndTimeProperty); }
            set { SetValue(EndTimeProperty, value); }
        }

        static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        protected override DateTime? CoerceDateTime(DateTime? value)
        {
            if (value == null) return null;
            var t = value.Value.TimeOfDay;
            if (t < StartTime) t = StartTime;
            if (t > EndTime) t = EndTime;
            return value.Value.Date + t;
        }
    }
}
