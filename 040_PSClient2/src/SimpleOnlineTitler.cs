using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PSClient2
{
    /// <summary>
    /// The live ticker of OnlineTitler: the newest events at the bottom, older ones above as far as the height
    /// goes, in the control's font. With the parent's UseColors on, records with their own colours are drawn in
    /// them.
    /// </summary>
    public class SimpleOnlineTitler : Control
    {
        /// <summary>
        /// More lines than this never fit on a screen; older ones are dropped.
        /// </summary>
        public const int MAX_ITEMS = 200;

        private readonly List<TitlerItem> f_items = new List<TitlerItem>();
        private double f_border_width = 2;
        private bool f_show_cash_no;

        /// <summary>
        /// Space kept free at the left and right edges.
        /// </summary>
        public double BorderWidth
        {
            get { return f_border_width; }
            set { f_border_width = value; InvalidateVisual(); }
        }

        /// <summary>
        /// Each line starts with the cash number ("ККМ n: ").
        /// </summary>
        public bool ShowCashNo
        {
            get { return f_show_cash_no; }
            set { f_show_cash_no = value; InvalidateVisual(); }
        }

        public void Clear()
        {
            f_items.Clear();
            InvalidateVisual();
        }

        public void SetRange(IEnumerable<TitlerItem> items)
        {
            f_items.Clear();
            f_items.AddRange(items.Skip(Math.Max(0, items.Count() - MAX_ITEMS)));
            InvalidateVisual();
        }

        public void Add(TitlerItem item)
        {
            f_items.Add(item);
            if (f_items.Count > MAX_ITEMS)
                f_items.RemoveAt(0);
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            dc.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));

            var parent = FindParent();
            bool use_colors = parent != null && parent.UseColors;
            var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            double width = Math.Max(1, ActualWidth - 2 * f_border_width);
            double y = ActualHeight;

            for (int i = f_items.Count - 1; i >= 0 && y > 0; i--)
            {
                var item = f_items[i];
                var fore = use_colors && !item.UseDefaultForeColor ? item.ForeColor : Foreground;
                var text = new FormattedText(f_show_cash_no ? item.ToString() : item.TrimmedText, CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, typeface, FontSize, fore ?? Brushes.Black);
                text.MaxTextWidth = width;
                y -= text.Height;
                if (use_colors && !item.UseDefaultBackColor)
                    dc.DrawRectangle(item.BackColor, null, new Rect(0, y, ActualWidth, text.Height));
                dc.DrawText(text, new Point(f_border_width, y));
            }
        }

        private OnlineTitler FindParent()
        {
            DependencyObject obj = this;
            while (obj != null && !(obj is OnlineTitler))
                obj = VisualTreeHelper.GetParent(obj);
            return obj as OnlineTitler;
        }
    }
}
