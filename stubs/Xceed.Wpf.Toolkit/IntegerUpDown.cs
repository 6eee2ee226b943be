// Stands in for Extended.Wpf.Toolkit's IntegerUpDown: a text box holding an int? between Minimum and Maximum.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A text box that keeps Value within Minimum and Maximum, shows it as text, takes typed text
    /// as the value on Enter or on losing focus, and steps it by Increment with Up, Down or the
    /// wheel while focused; unlike the toolkit's IntegerUpDown, it is a plain TextBox, so it draws
    /// no spinner buttons.
    /// </summary>
    public class IntegerUpDown : TextBox
    {
        bool f_updating_text;

        #region Value
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int?), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(IntegerUpDown),
            new PropertyMetadata(int.MinValue, OnLimitChanged));

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(IntegerUpDown),
            new PropertyMetadata(int.MaxValue, OnLimitChanged));

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(int), typeof(IntegerUpDown),
            new PropertyMetadata(1));

        public int Increment
        {
            get { return (int)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(IntegerUpDown));

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }
        #endregion

        static object CoerceValue(DependencyObject d, object value)
        {
            var c = (IntegerUpDown)d;
            var v = (int?)value;
            if (v == null) return null;
            return Math.Max(c.Minimum, Math.Min(c.Maximum, v.Value));
        }

        static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (IntegerUpDown)d;
            c.ShowValue();
            c.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        void ShowValue()
        {
            f_updating_text = true;
            try { Text = Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : ""; }
            finally { f_updating_text = false; }
        }

        /// <summary>
        /// Typed text becomes the value when it parses; an empty text clears it; anything else is
        /// replaced by the current value.
        /// </summary>
        void CommitText()
        {
            if (f_updating_text) return;
            int v;
            if (string.IsNullOrWhiteSpace(Text)) Value = null;
            else if (int.TryParse(Text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out v)) Value = v;
            ShowValue();
        }

        void Step(int sign)
        {
            long v = (long)(Value ?? 0) + sign * (long)Increment;
            Value = (int)Math.Max(Minimum, Math.Min(Maximum, v));
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            CommitText();
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter) { CommitText(); e.Handled = true; }
            else if (e.Key == Key.Up) { CommitText(); Step(1); e.Handled = true; }
            else if (e.Key == Key.Down) { CommitText(); Step(-1); e.Handled = true; }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (IsKeyboardFocusWithin)
            {
                CommitText();
                Step(e.Delta > 0 ? 1 : -1);
                e.Handled = true;
            }
            base.OnMouseWheel(e);
        }
    }
}
