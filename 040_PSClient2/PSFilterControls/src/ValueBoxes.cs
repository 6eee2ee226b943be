using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;

namespace PSClient2
{
    /// <summary>
    /// Text box of a nullable value: typed text is read when the box loses focus or on Enter, an
    /// empty text is null, and text that does not read is replaced by the current value.
    /// </summary>
    public abstract class ValueBox<T> : TextBox where T : struct
    {
        T? f_value;

        public event EventHandler ValueChanged;

        public T? Value
        {
            get { return f_value; }
            set
            {
                bool changed = !Equals(f_value, value);
                f_value = value;
                Text = value.HasValue ? Format(value.Value) : "";
                if (changed && ValueChanged != null) ValueChanged(this, EventArgs.Empty);
            }
        }

        protected abstract string Format(T value);

        protected abstract bool TryParse(string text, out T value);

        void Commit()
        {
            T value;
            if (string.IsNullOrWhiteSpace(Text)) Value = null;
            else if (TryParse(Text.Trim(), out value)) Value = value;
            else Value = f_value;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            Commit();
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter) Commit();
            base.OnKeyDown(e);
        }
    }

    /// <summary>
    /// Decimal in the current culture (a point is read as the decimal separator too), shown with
    /// StringFormat.
    /// </summary>
    public class DecimalBox : ValueBox<decimal>
    {
        public string StringFormat { get; set; }

        public DecimalBox()
        {
            MinWidth = 60;
        }

        protected override string Format(decimal value)
        {
            return string.IsNullOrWhiteSpace(StringFormat) ? value.ToString(CultureInfo.CurrentCulture) : value.ToString(StringFormat, CultureInfo.CurrentCulture);
        }

        protected override bool TryParse(string text, out decimal value)
        {
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value)
                || decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value);
        }
    }

    /// <summary>
    /// Duration written as [d.]hh:mm[:ss].
    /// </summary>
    public class TimeSpanBox : ValueBox<TimeSpan>
    {
        public TimeSpanBox()
        {
            MinWidth = 60;
        }

        protected override string Format(TimeSpan value)
        {
            return value.ToString("c", CultureInfo.InvariantCulture);
        }

        protected override bool TryParse(string text, out TimeSpan value)
        {
            return TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out value);
        }
    }
}
