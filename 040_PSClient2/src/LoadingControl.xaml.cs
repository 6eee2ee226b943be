/*
 * A user control that shows the loading image from the project resources in its picture box.
 */
using PSClient2.Properties;
using System.Windows.Controls;

namespace PSClient2
{
    /// <summary>
    /// Логика взаимодействия для LoadingControl.xaml
    /// </summary>
    public partial class LoadingControl : UserControl
    {
        public LoadingControl()
        {
            InitializeComponent();
            pictureBoxLoading.Image = PSClient2.Properties.Resources.loading;
        }
    }
}
