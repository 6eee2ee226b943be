// Stands in for Extended.Wpf.Toolkit's ColorPicker: a drop-down of the named colours, keeping any other colour it is given.
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// The toolkit's ColorPicker is not a ComboBox. It opens a popup with standard, available and
    /// recent colour palettes and an advanced colour canvas. This stub only lists the named
    /// colours.
    /// </summary>
    public class ColorPicker : ComboBox
    {
        /// <summary>
        /// One entry of the list: a colour and the name shown beside its swatch.
        /// </summary>
        public sealed class ColorItem
        {
            public Color Color { get; private set; }
            public string Name { get; private set; }
            public Brush Brush { get; private set; }

            public ColorItem(Color color, string name)
            {
                Color = color;
                Name = name;
                Brush = new SolidColorBrush(color);
            }
        }

        readonly ObservableCollection<ColorItem> f_items;
        bool f_selecting;

        /// <summary>
        /// Here SelectedColor is a plain Color that starts as black. In the toolkit it is a Color?,
        /// and its changed event carries Color? values.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        public ColorPicker()
        {
            f_items = new ObservableCollection<ColorItem>(
                typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)
                    .Select(p => new ColorItem((Color)p.GetValue(null), p.Name)));
            ItemsSource = f_items;

            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(WidthProperty, 16.0);
            swatch.SetValue(HeightProperty, 12.0);
            swatch.SetValue(MarginProperty, new Thickness(0, 0, 4, 0));
            swatch.SetValue(Shape.StrokeProperty, Brushes.Gray);
            swatch.SetBinding(Shape.FillProperty, new Binding("Brush"));
            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            panel.AppendChild(swatch);
            panel.AppendChild(name);
            ItemTemplate = new DataTemplate { VisualTree = panel };

            SelectColorItem(SelectedColor);
        }

        static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (ColorPicker)d;
            c.SelectColorItem((Color)e.NewValue);
            c.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, SelectedColorChangedEvent));
        }

        /// <summary>
        /// A colour that has no name is added to the list under its #AARRGGBB text.
        /// </summary>
        void SelectColorItem(Color color)
        {
            var item = f_items.FirstOrDefault(i => i.Color == color);
            if (item == null)
            {
                item = new ColorItem(color, color.ToString());
                f_items.Add(item);
            }
            f_selecting = true;
            try { SelectedItem = item; }
            finally { f_selecting = false; }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var item = SelectedItem as ColorItem;
            if (!f_selecting && item != null)
                SelectedColor = item.Color;
        }
    }
}
