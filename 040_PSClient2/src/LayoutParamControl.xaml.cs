/*
 * A user control that re-raises changes from its inner elements as its own Changed event, with
 * itself as the sender.
 */
using System;
using System.Windows;

namespace PSClient2
{
    /// <summary>
    /// Логика взаимодействия для LayoutParamControl.xaml
    /// </summary>
    public partial class LayoutParamControl
    {
        public LayoutParamControl()
        {
            InitializeComponent();
        }

        public event EventHandler Changed;

        private void ChangedHandler(object sender, EventArgs e)
        {
            if (Changed != null)
                Changed(this, e);
        }
    }
}
