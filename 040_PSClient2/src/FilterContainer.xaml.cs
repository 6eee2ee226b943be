/*
 * Hosts one filter's editing control with close, negate and duplicate buttons and a drag handle.
 * Close and duplicate requests go back to the owner through the ControlEvent callback passed to
 * Init. Init must run before any button is used. It builds the control from the filter and enables
 * negate and duplicate only when the control implements IFilterControl and the filter allows them.
 * Dragging the handle starts a drag with the container itself as data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PSClient2
{

    public partial class FilterContainer : UserControl
    {
        private Filter f_filter;
        private Control f_control;

        public Filter Filter
        {
            get { return f_filter; }
        }

        public Control Control
        {
            get { return f_control; }
        }

        private bool f_allow_dragdrop = true;
        public bool AllowDragAndDrop
        {
            get
            {
                return f_allow_dragdrop;
            }
            set
            {
                // The label is updated only on a real change, so setting the current value again
                // leaves its XAML visibility alone.
                if (f_allow_dragdrop != value)
                {
                    if (value) move_label.Visibility = Visibility.Visible;
                    else move_label.Visibility = Visibility.Collapsed;
                }

                f_allow_dragdrop = value;
            }
        }

        private event ControlEvent f_control_event;

        public bool IsNegate
        {
            get
            {
                // A control that doesn't implement IFilterControl counts as not negated.
                if (!(f_control is IFilterControl)) return false;
                return (f_control as IFilterControl).IsNegate;
            }
        }

        public FilterContainer()
        {
            InitializeComponent();
        }

        public void Init(Filter filter, ControlEvent control_event)
        {
            f_filter = filter;
            f_control = filter.CreateControl();
            f_control_event = control_event;
            // Clearing first lets Init be called again to replace the control.
            value_grid.Children.Clear();
            value_grid.Children.Add(f_control);
            negate_button.IsEnabled = f_filter.CanNegate && f_control is IFilterControl;
            dublicate_button.IsEnabled = !f_filter.IsOnly && f_control is IFilterControl;
        }
        private void close_button_Click(object sender, RoutedEventArgs e)
        {
            f_control_event(this, ControlEventType.Close);
        }
        /// <summary>
        /// Toggles the flag on the control. The button is enabled only when the control implements
        /// IFilterControl.
        /// </summary>
        private void negate_button_Click(object sender, RoutedEventArgs e)
        {
            (f_control as IFilterControl).IsNegate = !(f_control as IFilterControl).IsNegate;
        }
        private void dublicate_button_Click(object sender, RoutedEventArgs e)
        {
            f_control_event(this, ControlEventType.Dublicate);
        }
        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            base.OnGiveFeedback(e);

            // Copy is checked first, so when both flags are set the hand cursor wins.
            if (e.Effects.HasFlag(DragDropEffects.Copy))
            {
                Mouse.SetCursor(Cursors.Hand);
            }
            else if (e.Effects.HasFlag(DragDropEffects.Move))
            {
                Mouse.SetCursor(Cursors.Pen);
            }
            else
            {
                Mouse.SetCursor(Cursors.No);
            }

            // Marking the event handled keeps the default drag cursors from replacing these.
            e.Handled = true;
        }

        private void move_label_MouseMove(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Offers both Copy and Move, and the drop target decides which applies. DoDragDrop
                // blocks until the drag ends.
                DragDrop.DoDragDrop(this, this, DragDropEffects.Copy | DragDropEffects.Move);
            }
        }
    }
}
