/*
 * User control whose only child is the ActiveX player control, docked to fill it.
 */
using System.Windows.Forms;

namespace PSNVDMidavo
{
	public partial class CameraControl : UserControl
	{
		public CameraControl()
		{
			InitializeComponent();
		}

	}
}
