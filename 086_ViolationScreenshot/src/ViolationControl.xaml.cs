using System.Windows.Controls;

namespace ViolationScreenshot
{
    /// <summary>
    /// Флаг "Скриншот" одного типа нарушения; MainWindow сохраняет запись типа при применении.
    /// </summary>
    public partial class ViolationControl : UserControl
    {
        public ViolationControl()
        {
            InitializeComponent();
        }
    }
}
