/*
 * Code-behind for the users editor; it only loads its XAML layout.
 */
using PS3Intrf;
using PSClientBase;
using TORDENO.DataModel;
using SOLLERO;
using PSSDB;
using LORSAVIO;
using System.Windows;
using System.Windows.Controls;

namespace PSClient2.Editors
{
	/// <summary>
	/// Interaction logic for UsersEditor.xaml
	/// </summary>
	public partial class UsersEditor : UserControl
	{
		public UsersEditor()
		{			
			InitializeComponent();			
		}
	}
}
