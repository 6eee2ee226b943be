/*
 * Filter controls for a whole number, text, a condition without a value, and integer, decimal and
 * time-span ranges, each built on FilterControlBase. The single-value controls add one editor and
 * report v2 as null. The range controls inherit a generic base that places a from editor, the
 * label "до" and a till editor, and they pass the two editor values as v1 and v2. Incoming values
 * are converted with Convert, or type-checked for time spans, and null clears an editor.
 */
using System;
using TORDENO.DataModel;
using Xceed.Wpf.Toolkit;

namespace PSClient2
{
    /// <summary>
    /// Whole number: v1 is the number or null, v2 is always null.
    /// </summary>
    public class IntegerFilterControl : FilterControlBase
    {
        readonly IntegerUpDown f_value = new IntegerUpDown { MinWidth = 60, Margin = new System.Windows.Thickness(2) };

        public IntegerFilterControl()
        {
            AddEditor(f_value);
        }

        public override void ValuesFromControl(out object v1, out object v2)
        {
            // An empty editor gives a null v1, since an empty nullable int boxes to null.
            v1 = f_value.Value;
            v2 = null;
        }

        public override void ValuesToControl(object v1, object v2)
        {
            // v2 is ignored. Convert.ToInt32 throws to the caller on text that is not a number or
            // on a value beyond int, such as 3000000000.
            f_value.Value = v1 != null ? Convert.ToInt32(v1) : (int?)null;
        }
    }

    /// <summary>
    /// Text: v1 is the text ("" when empty), v2 is always null.
    /// </summary>
    public class StringFilterControl : FilterControlBase
    {
        readonly System.Windows.Controls.TextBox f_text = new System.Windows.Controls.TextBox { MinWidth = 120, Margin = new System.Windows.Thickness(2) };

        public StringFilterControl()
        {
            AddEditor(f_text);
        }

        public override void ValuesFromControl(out object v1, out object v2)
        {
            v1 = f_text.Text;
            v2 = null;
        }

        public override void ValuesToControl(object v1, object v2)
        {
            // Null is shown as empty text.
            f_text.Text = v1 != null ? Convert.ToString(v1) : "";
        }
    }

    /// <summary>
    /// Condition without a value ("has elements" / "has no elements", by IsNegate): v1 is true so
    /// the filter is always made.
    /// </summary>
    public class ContainsTableFilterControl : FilterControlBase
    {
        public override void ValuesFromControl(out object v1, out object v2)
        {
            // There is nothing to show, so ValuesToControl ignores its arguments and only IsNegate
            // carries the choice.
            v1 = true;
            v2 = null;
        }

        public override void ValuesToControl(object v1, object v2)
        {
        }
    }

    /// <summary>
    /// Range "from ... to ..." of two editors; an empty bound is null.
    /// </summary>
    public abstract class RangeFilterControlBase<TEditor> : FilterControlBase where TEditor : System.Windows.FrameworkElement, new()
    {
        /// <summary>
        /// The new() constraint lets the base build both editors, and subclasses see them typed as
        /// TEditor, so they reach Value without casts.
        /// </summary>
        protected readonly TEditor f_from = new TEditor { Margin = new System.Windows.Thickness(2), MinWidth = 60 };
        protected readonly TEditor f_till = new TEditor { Margin = new System.Windows.Thickness(2), MinWidth = 60 };

        protected RangeFilterControlBase()
        {
            AddEditor(f_from);
            AddLabel("до");
            AddEditor(f_till);
        }
    }

    public class IntegerRangeControl : RangeFilterControlBase<IntegerUpDown>
    {
        public override void ValuesFromControl(out object v1, out object v2)
        {
            v1 = f_from.Value;
            v2 = f_till.Value;
        }

        public override void ValuesToControl(object v1, object v2)
        {
            f_from.Value = v1 != null ? Convert.ToInt32(v1) : (int?)null;
            f_till.Value = v2 != null ? Convert.ToInt32(v2) : (int?)null;
        }
    }

    /// <summary>
    /// Range of decimals, shown in the format of Column when one is given.
    /// </summary>
    public class DecimalRangeControl : RangeFilterControlBase<DecimalBox>
    {
        EntityColumn f_column;

        public EntityColumn Column
        {
            get { return f_column; }
            set
            {
                f_column = value;
                // Both editors take the column's format, or none when Column is null; each value
                // is then set again after the format changes.
                f_from.StringFormat = f_till.StringFormat = value != null ? value.StringFormat : null;
                f_from.Value = f_from.Value;
                f_till.Value = f_till.Value;
            }
        }

        public override void ValuesFromControl(out object v1, out object v2)
        {
            v1 = f_from.Value;
            v2 = f_till.Value;
        }

        public override void ValuesToControl(object v1, object v2)
        {
            // Convert.ToDecimal takes any numeric type and numeric text; anything else throws to
            // the caller.
            f_from.Value = v1 != null ? Convert.ToDecimal(v1) : (decimal?)null;
            f_till.Value = v2 != null ? Convert.ToDecimal(v2) : (decimal?)null;
        }
    }

    public class TimeSpanRangeFilterControl : RangeFilterControlBase<TimeSpanBox>
    {
        public override void ValuesFromControl(out object v1, out object v2)
        {
            v1 = f_from.Value;
            v2 = f_till.Value;
        }

        public override void ValuesToControl(object v1, object v2)
        {
            // Only a boxed TimeSpan is taken; any other value, strings included, clears the bound
            // instead of being converted.
            f_from.Value = v1 is TimeSpan ? (TimeSpan)v1 : (TimeSpan?)null;
            f_till.Value = v2 is TimeSpan ? (TimeSpan)v2 : (TimeSpan?)null;
        }
    }
}
