// Stands in for the Extended WPF Toolkit's input controls: text boxes that read and write a typed Value.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public enum DateTimeFormat
    {
        FullDateTime,
        LongDate,
        LongTime,
        ShortDate,
        ShortTime,
        Custom
    }

    /// <summary>
    /// A text box holding a value of T: typing sets Value when the text parses, setting Value rewrites the text, and each
    /// change of Value raises ValueChanged.
    /// </summary>
    public abstract class ValueBox<T> : TextBox
    {
        bool f_updating;

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T), typeof(ValueBox<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, (d, v) => ((ValueBox<T>)d).Coerce((T)v)));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(ValueBox<T>));

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        protected abstract bool TryParse(string text, out T value);
        protected abstract string ToText(T value);
        protected virtual T Coerce(T value) { return value; }

        static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (ValueBox<T>)d;
            if (!box.f_updating)
            {
                box.f_updating = true;
                box.Text = box.ToText((T)e.NewValue);
                box.f_updating = false;
            }
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (f_updating || !TryParse(Text, out T value))
                return;
            f_updating = true;
            Value = value;
            f_updating = false;
        }
    }

    public class IntegerUpDown : ValueBox<int?>
    {
        public int? Minimum { get; set; }
        public int? Maximum { get; set; }

        protected override bool TryParse(string text, out int? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return true;
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out int number))
                return false;
            value = number;
            return true;
        }

        protected override string ToText(int? value) { return value?.ToString(CultureInfo.CurrentCulture) ?? ""; }

        protected override int? Coerce(int? value)
        {
            if (value != null && Minimum != null && value < Minimum) return Minimum;
            if (value != null && Maximum != null && value > Maximum) return Maximum;
            return value;
        }
    }

    public class TimePicker : ValueBox<DateTime?>
    {
        public DateTimeFormat Format { get; set; } = DateTimeFormat.ShortTime;
        public string FormatString { get; set; }

        protected override bool TryParse(string text, out DateTime? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return true;
            if (!DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out DateTime time))
                return false;
            value = (Value ?? DateTime.Today).Date + time.TimeOfDay;
            return true;
        }

        protected override string ToText(DateTime? value)
        {
            if (value == null)
                return "";
            switch (Format)
            {
                case DateTimeFormat.LongTime: return value.Value.ToLongTimeString();
                case DateTimeFormat.Custom: return value.Value.ToString(FormatString);
                default: return value.Value.ToShortTimeString();
            }
        }
    }

    public class DateTimePicker : TimePicker
    {
    }

    public class ColorPicker : ValueBox<Color?>
    {
        public static readonly RoutedEvent SelectedColorChangedEvent = ValueChangedEvent;

        public Color? SelectedColor
        {
            get { return Value; }
            set { Value = value; }
        }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add { ValueChanged += (s, e) => value(s, new RoutedPropertyChangedEventArgs<Color?>((Color?)e.OldValue, (Color?)e.NewValue)); }
            remove { }
        }

        protected override bool TryParse(string text, out Color? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return true;
            try
            {
                value = (Color)ColorConverter.ConvertFromString(text);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        protected override string ToText(Color? value) { return value?.ToString() ?? ""; }
    }
}
