/*
 * A user control that shows a stream of titler items in its inner titler element and follows the
 * assigned source's collection events. The source must implement INotifyCollectionChanged, because
 * the setter casts it. Single additions are appended one at a time, while other changes reload the
 * whole source. The color and transparency flags are dependency properties that default to false,
 * whereas border width and cash-number display are passed straight to the inner element.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace PSClient2
{
    public partial class OnlineTitler : UserControl
    {
        IEnumerable<TitlerItem> f_source;

        public static readonly DependencyProperty UseColorsProperty = DependencyProperty.Register("UseColors", typeof(bool), typeof(OnlineTitler));

        public static readonly DependencyProperty IsTransparentProperty = DependencyProperty.Register("IsTransparent", typeof(bool), typeof(OnlineTitler));

        public IEnumerable<TitlerItem> Source
        {
            get
            {
                return f_source;
            }
            set
            {
                // Assigning the same source again does nothing. Otherwise the old source is
                // unsubscribed, the display is cleared, and the new source is loaded before it is
                // subscribed.
                if (f_source != value)
                {
                    if (f_source != null)
                    {
                        ((INotifyCollectionChanged)f_source).CollectionChanged -= OnCollectionChanged;
                        f_source = null;
                    }
                    titler.Clear();
                    if (value != null)
                    {
                        f_source = value;
                        titler.SetRange(f_source);
                        ((INotifyCollectionChanged)f_source).CollectionChanged += OnCollectionChanged;
                    }
                }
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals are ignored, so items already shown stay until the next full reload.
            // Resets, bulk adds, replaces and moves reload from the current source, or clear the
            // display if no source is set.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count == 1)
            {
                titler.Add((TitlerItem)e.NewItems[0]);
            }
            else if (e.Action != NotifyCollectionChangedAction.Remove)
            {
                if (f_source != null)
                {
                    titler.SetRange(f_source);
                }
                else
                {
                    titler.Clear();
                }
            }
        }

        public double BorderWidth
        {
            get { return titler.BorderWidth; }
            set { titler.BorderWidth = value; }
        }

        public bool ShowCashNo
        {
            get { return titler.ShowCashNo; }
            set { titler.ShowCashNo = value; }
        }

        public bool UseColors
        {
            get { return (bool)GetValue(UseColorsProperty); }
            set { SetValue(UseColorsProperty, value); }
        }

        public bool IsTransparent
        {
            get { return (bool)GetValue(IsTransparentProperty); }
            set { SetValue(IsTransparentProperty, value); }
        }

        public OnlineTitler()
        {
            InitializeComponent();
        }
    }
}
