/*
 * Edits a period with a date picker and a time picker per bound and keeps them in step with the
 * From and Till dependency properties both ways. Changing a property, by code, binding, or the
 * filter and parameter methods, copies it into the pickers; changing any picker rebuilds both
 * properties from all four pickers. The f_updating flag keeps each direction from echoing back
 * into the other. The filter methods pass the bounds as v1 and v2, and the parameter methods
 * exchange them with a PSRange value of the IPSParameter given to Init.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LORSAVIO;
using PSClientIntrf;
using Xceed.Wpf.Toolkit;

namespace PSClient2
{
    /// <summary>
    /// Period "from date time - till date time". A bound without its date is null; a bound without
    /// its time starts (From) or ends (Till) its day. Serves as a search filter (v1 = From, v2 =
    /// Till) and as the editor of PSRange&lt;DateTime&gt; report parameters.
    /// </summary>
    public class DateRangeControl : FilterControlBase, IPSParameterControl
    {
        /// <summary>
        /// Time given to Till when its time picker is empty, so a till date alone covers its whole
        /// day up to 23:59:59.
        /// </summary>
        static readonly TimeSpan DAY_END = new TimeSpan(23, 59, 59);

        readonly DatePicker f_from_date = new DatePicker { Margin = new Thickness(2) };
        readonly TimePicker f_from_time = new TimePicker { Margin = new Thickness(2), MinWidth = 70, Format = DateTimeFormat.LongTime };
        readonly DatePicker f_till_date = new DatePicker { Margin = new Thickness(2) };
        readonly TimePicker f_till_time = new TimePicker { Margin = new Thickness(2), MinWidth = 70, Format = DateTimeFormat.LongTime };
        IPSParameter f_parameter;
        /// <summary>
        /// True while one direction of the sync is running.
        /// </summary>
        bool f_updating;

        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(DateTime?), typeof(DateRangeControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBoundChanged));

        public DateTime? From
        {
            get { return (DateTime?)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public static readonly DependencyProperty TillProperty = DependencyProperty.Register("Till", typeof(DateTime?), typeof(DateRangeControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBoundChanged));

        public DateTime? Till
        {
            get { return (DateTime?)GetValue(TillProperty); }
            set { SetValue(TillProperty, value); }
        }

        /// <summary>
        /// Starts with today, from its beginning to its end.
        /// </summary>
        public DateRangeControl()
        {
            AddLabel("с");
            AddEditor(f_from_date);
            AddEditor(f_from_time);
            AddLabel("по");
            AddEditor(f_till_date);
            AddEditor(f_till_time);

            f_from_date.SelectedDateChanged += (s, e) => EditorsToBounds();
            f_till_date.SelectedDateChanged += (s, e) => EditorsToBounds();
            f_from_time.ValueChanged += (s, e) => EditorsToBounds();
            f_till_time.ValueChanged += (s, e) => EditorsToBounds();

            // The picker handlers are already attached, but setting the bounds fills the pickers
            // through BoundsToEditors, whose flag makes the handlers' calls return at once.
            From = DateTime.Today;
            Till = DateTime.Today + DAY_END;
        }

        static void OnBoundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateRangeControl)d).BoundsToEditors();
        }

        void BoundsToEditors()
        {
            // Setting the pickers raises their change events, which call EditorsToBounds; the flag
            // makes those calls return, so a half-updated set of pickers is never written back
            // into the bounds.
            if (f_updating) return;
            f_updating = true;
            try
            {
                f_from_date.SelectedDate = From.HasValue ? From.Value.Date : (DateTime?)null;
                // The time picker gets the whole DateTime; Combine reads back only its time of
                // day.
                f_from_time.Value = From;
                f_till_date.SelectedDate = Till.HasValue ? Till.Value.Date : (DateTime?)null;
                f_till_time.Value = Till;
            }
            finally
            {
                f_updating = false;
            }
        }

        void EditorsToBounds()
        {
            if (f_updating) return;
            f_updating = true;
            try
            {
                // Setting From and Till raises OnBoundChanged, whose BoundsToEditors call returns
                // because of the flag, so the pickers are not reset while the user edits them.
                From = Combine(f_from_date.SelectedDate, f_from_time.Value, TimeSpan.Zero);
                Till = Combine(f_till_date.SelectedDate, f_till_time.Value, DAY_END);
            }
            finally
            {
                f_updating = false;
            }
        }

        static DateTime? Combine(DateTime? date, DateTime? time, TimeSpan no_time)
        {
            // An empty date gives null even when a time is set.
            if (!date.HasValue) return null;
            // Example: date D with time 14:30:00 gives D 14:30:00; D with no time gives D 00:00:00
            // for From and D 23:59:59 for Till.
            return date.Value.Date + (time.HasValue ? time.Value.TimeOfDay : no_time);
        }

        #region IFilterControl
        public override void ValuesFromControl(out object v1, out object v2)
        {
            v1 = From;
            v2 = Till;
        }

        public override void ValuesToControl(object v1, object v2)
        {
            // Convert.ToDateTime also accepts strings, parsed with the current culture; a value it
            // cannot convert throws to the caller.
            From = v1 != null ? Convert.ToDateTime(v1) : (DateTime?)null;
            Till = v2 != null ? Convert.ToDateTime(v2) : (DateTime?)null;
        }
        #endregion

        #region IPSParameterControl
        public IPSParameter Parameter
        {
            get { return f_parameter; }
        }

        public void Init(IPSParameter parameter)
        {
            if (parameter == null) throw new ArgumentNullException("parameter");
            f_parameter = parameter;
            // The caption is the friendly name with a colon; there is no negated caption and no
            // item list.
            Init(parameter.FriendlyName + ":", null, null);
        }

        public void Clear()
        {
            f_parameter = null;
            // The caption is hidden, but the bounds keep their values.
            Init(null, null, null);
        }

        public void ValueToControl()
        {
            if (f_parameter == null) throw new InvalidOperationException("Элемент не задан.");
            var range = f_parameter.Value as IPSRange;
            // A value that is not an IPSRange, null included, clears both bounds.
            From = range != null ? (DateTime?)range.From : null;
            Till = range != null ? (DateTime?)range.Till : null;
        }

        /// <summary>
        /// PSRange refuses a beginning after the end; the error goes to the caller.
        /// </summary>
        public void ControlToValue()
        {
            if (f_parameter == null) throw new InvalidOperationException("Элемент не задан.");
            // Either bound can be null and is passed as is; each call gives the parameter a new
            // range object.
            f_parameter.Value = new PSRange<DateTime>(From, Till);
        }
        #endregion
    }
}
