using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PSClient2
{
    /// <summary>
    /// Filter control of a violation's processing state (ApproveTypes) or, with resolve, of its
    /// resolution (ResolveTypes): v1 is the chosen option packed by ToInt32, v2 is always null.
    /// It starts on the default option.
    /// </summary>
    public class ViolationStateControl : FilterControlBase
    {
        readonly ComboBox f_combo = new ComboBox { MinWidth = 120, Margin = new Thickness(2) };
        readonly bool f_resolve;

        public ViolationStateControl(bool resolve)
        {
            f_resolve = resolve;
            if (resolve)
            {
                var types = new ResolveTypes();
                f_combo.ItemsSource = types.ToList();
                f_combo.SelectedItem = types.Default;
            }
            else
            {
                var types = new ApproveTypes();
                f_combo.ItemsSource = types.ToList();
                f_combo.SelectedItem = types.Default;
            }
            f_combo.SelectionChanged += (s, e) => e.Handled = true;
            AddEditor(f_combo);
        }

        public override void ValuesFromControl(out object v1, out object v2)
        {
            if (f_combo.SelectedItem is ResolveTypeItem) v1 = ((ResolveTypeItem)f_combo.SelectedItem).ToInt32();
            else if (f_combo.SelectedItem is ApproveTypeItem) v1 = ((ApproveTypeItem)f_combo.SelectedItem).ToInt32();
            else v1 = null;
            v2 = null;
        }

        public override void ValuesToControl(object v1, object v2)
        {
            if (v1 == null) return;
            if (f_resolve) f_combo.SelectedItem = ResolveTypes.FromInt32(Convert.ToInt32(v1));
            else f_combo.SelectedItem = ApproveTypes.FromInt32(Convert.ToInt32(v1));
        }
    }
}
