// Stands in for Extended.Wpf.Toolkit's Primitives.Selector: an items control whose items are ticked into SelectedItems.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>
    /// Defines the ItemSelectionChanged delegate and arguments, and an items control that wraps
    /// each item in a CheckBox and keeps the boxes and SelectedItems in step. Ticking a box adds or
    /// removes its item. Each change of SelectedItems is compared with the last known selection to
    /// tick the boxes and raise the event, removals first. The toolkit's Selector wraps items in
    /// SelectorItem containers rather than check boxes.
    /// </summary>
    public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);

    public class ItemSelectionChangedEventArgs : RoutedEventArgs
    {
        public object Item { get; private set; }
        public bool IsSelected { get; private set; }

        public ItemSelectionChangedEventArgs(RoutedEvent routed_event, object source, object item, bool is_selected)
            : base(routed_event, source)
        {
            Item = item;
            IsSelected = is_selected;
        }
    }

    /// <summary>
    /// Each item is shown in a check box; ticking it adds the item to SelectedItems, and changes of
    /// SelectedItems tick the boxes. Every change raises ItemSelectionChanged.
    /// </summary>
    public class Selector : ItemsControl
    {
        readonly ObservableCollection<object> f_selected_items = new ObservableCollection<object>();
        readonly List<object> f_known_selection = new List<object>();

        public IList SelectedItems
        {
            get { return f_selected_items; }
        }

        public static readonly RoutedEvent ItemSelectionChangedEvent = EventManager.RegisterRoutedEvent("ItemSelectionChanged", RoutingStrategy.Bubble,
            typeof(ItemSelectionChangedEventHandler), typeof(Selector));

        public event ItemSelectionChangedEventHandler ItemSelectionChanged
        {
            add { AddHandler(ItemSelectionChangedEvent, value); }
            remove { RemoveHandler(ItemSelectionChangedEvent, value); }
        }

        public Selector()
        {
            f_selected_items.CollectionChanged += SelectedItems_CollectionChanged;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CheckBox { Margin = new Thickness(2) };
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CheckBox;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var box = (CheckBox)element;
            box.IsChecked = f_selected_items.Contains(item);
            box.Checked += Container_CheckedChanged;
            box.Unchecked += Container_CheckedChanged;
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var box = (CheckBox)element;
            box.Checked -= Container_CheckedChanged;
            box.Unchecked -= Container_CheckedChanged;
            base.ClearContainerForItemOverride(element, item);
        }

        void Container_CheckedChanged(object sender, RoutedEventArgs e)
        {
            var box = (CheckBox)sender;
            var item = ItemContainerGenerator.ItemFromContainer(box);
            if (item == DependencyProperty.UnsetValue) return;
            bool selected = box.IsChecked == true;
            if (selected && !f_selected_items.Contains(item)) f_selected_items.Add(item);
            else if (!selected) f_selected_items.Remove(item);
        }

        void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var removed = f_known_selection.Where(i => !f_selected_items.Contains(i)).ToList();
            var added = f_selected_items.Where(i => !f_known_selection.Contains(i)).ToList();
            f_known_selection.Clear();
            f_known_selection.AddRange(f_selected_items);

            foreach (var item in removed) OnItemSelectionChanged(item, false);
            foreach (var item in added) OnItemSelectionChanged(item, true);
        }

        protected virtual void OnItemSelectionChanged(object item, bool is_selected)
        {
            var box = ItemContainerGenerator.ContainerFromItem(item) as CheckBox;
            if (box != null && box.IsChecked != is_selected) box.IsChecked = is_selected;
            RaiseEvent(new ItemSelectionChangedEventArgs(ItemSelectionChangedEvent, this, item, is_selected));
        }
    }
}
