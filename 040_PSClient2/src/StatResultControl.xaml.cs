/*
 * Shows statistics results in a grid for the owning SearchControl. The return button leaves report
 * mode through Owner, so Owner must be set, as SearchControl's constructor does.
 */
using System.Windows;
using System.Windows.Controls;
using TORDENO.DataModel;
using TORDENO.DataModel.Visualization;

namespace PSClient2
{
    public partial class StatResultControl : UserControl
    {
        public SearchControl Owner { get; internal set; }

        public StatResultControl()
        {
            InitializeComponent();
        }

        public void Clear()
        {
            this.grid.Clear();
        }
        public void InitData(object query_obj)
        {
            // The query is passed to the grid as an untyped object.
            this.grid.Query = query_obj;
        }

        private void return_button_Click(object sender, RoutedEventArgs e)
        {
            Owner.InReport = false;
        }
    }
}
