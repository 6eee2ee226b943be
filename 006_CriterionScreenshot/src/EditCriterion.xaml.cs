/*
 * Code-behind of a dialog that edits a criterion bound as its data context and lets the user pick
 * its channel from a camera list.
 */
using System.Windows;

namespace CriterionScreenshot
{
    /// <summary>
    /// Interaction logic for EditCriterion.xaml
    /// </summary>
    public partial class EditCriterion : Window
    {
        public EditCriterion(PSServerBase.Criterion criterion)
        {
            InitializeComponent();

            DataContext = criterion;
        }

        private void btn_clear_Click(object sender, RoutedEventArgs e)
        {
            tb_ch_name.Clear();
            // Channel number 0 is the cleared value.
            tb_ch_num.Text = "0";
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }

        private void btn_cam_select_Click(object sender, RoutedEventArgs e)
        {
            CamSelectWindow csw = new CamSelectWindow();
            csw.ShowDialog();

            // If no camera is chosen, both fields keep their values.
            if (csw.Camera != null)
            {
                tb_ch_name.Text = csw.Camera.Name;
                tb_ch_num.Text = csw.Camera.Code.ToString();
            }
        }

    }
}
