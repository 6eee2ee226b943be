// Stands in for Extended.Wpf.Toolkit's CheckListBox and CheckComboBox: check lists, the second in a drop-down.
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Unlike the toolkit's CheckListBox, whose style puts a check box before each item, this
    /// template is only a gray border around a scroll viewer of the items, with no check box of its
    /// own.
    /// </summary>
    public class CheckListBox : Xceed.Wpf.Toolkit.Primitives.Selector
    {
        public CheckListBox()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BorderBrushProperty, System.Windows.Media.Brushes.Gray);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            var scroll = new FrameworkElementFactory(typeof(ScrollViewer));
            scroll.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            border.AppendChild(scroll);
            Template = new ControlTemplate(typeof(CheckListBox)) { VisualTree = border };
        }
    }

    /// <summary>
    /// The closed box shows the selected items joined with ", " (through DisplayMemberPath when set).
    /// </summary>
    public class CheckComboBox : Xceed.Wpf.Toolkit.Primitives.Selector
    {
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(CheckComboBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        static readonly DependencyPropertyKey TextPropertyKey = DependencyProperty.RegisterReadOnly("Text", typeof(string), typeof(CheckComboBox),
            new PropertyMetadata(""));
        public static readonly DependencyProperty TextProperty = TextPropertyKey.DependencyProperty;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
        }

        public CheckComboBox()
        {
            var grid = new FrameworkElementFactory(typeof(Grid));

            var toggle = new FrameworkElementFactory(typeof(ToggleButton));
            toggle.SetValue(HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            toggle.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsDropDownOpen") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            toggle.SetBinding(ContentControl.ContentProperty, new Binding("Text") { RelativeSource = RelativeSource.TemplatedParent });
            grid.AppendChild(toggle);

            var popup = new FrameworkElementFactory(typeof(Popup));
            popup.SetValue(Popup.StaysOpenProperty, false);
            popup.SetBinding(Popup.IsOpenProperty, new Binding("IsDropDownOpen") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            popup.SetBinding(FrameworkElement.MinWidthProperty, new Binding("ActualWidth") { RelativeSource = RelativeSource.TemplatedParent });
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, System.Windows.SystemColors.WindowBrush);
            border.SetValue(Border.BorderBrushProperty, System.Windows.Media.Brushes.Gray);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            var scroll = new FrameworkElementFactory(typeof(ScrollViewer));
            scroll.SetValue(FrameworkElement.MaxHeightProperty, 300.0);
            scroll.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            border.AppendChild(scroll);
            popup.AppendChild(border);
            grid.AppendChild(popup);

            Template = new ControlTemplate(typeof(CheckComboBox)) { VisualTree = grid };
        }

        protected override void OnItemSelectionChanged(object item, bool is_selected)
        {
            // The toolkit joins the display values of the selected items with the Selector's
            // Delimiter, which is a comma by default. This stub always joins them with a comma and
            // a space.
            SetValue(TextPropertyKey, string.Join(", ", SelectedItems.Cast<object>().Select(GetItemText)));
            base.OnItemSelectionChanged(item, is_selected);
        }

        string GetItemText(object item)
        {
            if (item == null) return "";
            if (!string.IsNullOrEmpty(DisplayMemberPath))
            {
                var prop = TypeDescriptor.GetProperties(item).Find(DisplayMemberPath, false);
                if (prop != null) return System.Convert.ToString(prop.GetValue(item));
            }
            return item.ToString();
        }
    }
}
