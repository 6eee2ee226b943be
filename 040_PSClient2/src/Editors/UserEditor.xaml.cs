/*
 * WPF editor for a user account that binds the assigned PSACUser as DataContext. The password
 * button opens a dialog, stores the resulting hash on the user and raises Changed. CheckValues
 * fetches the current user list from the login service and throws when the edit would leave no
 * user with role 1.
 */
using PS3Intrf;
using PSClient2.Dialogs;
using PSClient2.LoginService;
using PSClientBase;
using TORDENO.DataModel;
using SOLLERO;
using PSSDB;
using LORSAVIO;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PSClient2.Editors
{
	/// <summary>
	/// Interaction logic for UserEditor.xaml
	/// </summary>
	public partial class UserEditor : UserControl, IPSRecordEditor
	{
		PSACUser f_user;

		public UserEditor()
		{			
			InitializeComponent();
		}

		public object Record
		{
			get
			{
				return f_user;
			}
			set
			{
				if (value == null || value is PSACUser)
				{
					f_user = (PSACUser)value;					
					DataContext = f_user;
				}
				else
					throw new InvalidCastException("Ожидалось PSACUser");
			}
		}

		public event EventHandler Changed;

		private void ChangedHandler(object sender, EventArgs e)
		{
			if (Changed != null)
				Changed(this, e);
		}

		private void clear_role_button_Click(object sender, RoutedEventArgs e)
		{
			role_combo.SelectedItem = null;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// The dialog copies this window's background and is owned by it, so it opens modally
			// over the editor.
			PasswordDialog pd = new PasswordDialog();
			pd.Background = Window.GetWindow(this).Background;
			pd.Owner = Window.GetWindow(this);
			if (pd.ShowDialog() == true)
			{
				f_user.Hash = pd.Hash;
				
				ChangedHandler(this, new EventArgs());
			}
		}

		public void Refresh()
		{


		}

		public void CheckValues()
		{
			PSACUserManager upsmgr;
			

			using (PSLoginServiceClient service = PSClient2.PSServer.GetLoginService())
			{
				upsmgr = (PSACUserManager)(PSBinary.Deserialize(service.GetUserManager(PSClientStatic.User.Name, PSClientStatic.PasswordHash)));
			}


			// The check passes if any other user has role 1, or if the edited user keeps role 1.
			// For example, if the edited user is the only one with role 1 and is changed to role
			// 2, an exception is thrown.
			if (upsmgr.Where(i => i.RoleID == 1 && i.ID != f_user.ID).ToArray().Count() == 0 &&
				f_user.RoleID != 1)
				throw new Exception("В системе не остается ни одного пользователя с ролью Администратор");
		}

		
	}
}
