/*
 * Binds the Uri dependency property to the server, port, login, password, channel and
 * fragment-length fields in both directions. A Uri set from outside is parsed by the driver into a
 * camera, whose values fill the fields. Editing a field builds a new camera from the fields and
 * writes its URI back to Uri. Two flags stop the updates from looping: one blocks reparsing while
 * the control sets Uri itself, the other blocks OnChanged while fields are filled from code.
 */
using PSDeviceIntrf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PSNVDVeldedor
{
	/// <summary>
	/// Interaction logic for HikEditor.xaml
	/// </summary>
	public partial class HikEditor : UserControl
	{
		private bool f_UriChanged_lock = false;
		private bool f_OnChanged_lock = false;

		#region Uri

		public static readonly DependencyProperty UriProperty =
			DependencyProperty.Register("Uri",
					typeof(string), typeof(HikEditor), new PropertyMetadata(UriChanged));

		private static void UriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((HikEditor)d).UriChanged(e);
		}

		/// <summary>
		/// Строка соединения для создания IPSDevice.
		/// </summary>
		public string Uri
		{
			get
			{
				return (string)GetValue(UriProperty);
			}
			private set
			{
				// The previous flag value is restored rather than cleared, so a nested set leaves
				// an outer lock in place.
				bool old = f_UriChanged_lock;
				f_UriChanged_lock = true;
				try
				{
					SetValue(UriProperty, value);
				}
				finally
				{
					f_UriChanged_lock = old;
				}
			}
		}

		#endregion

		HikDriver f_driver = new HikDriver();

		/// <summary>
		/// Создает новый экземпляр.
		/// </summary>
		public HikEditor()
		{
			InitializeComponent();
		}

		private void UriChanged(DependencyPropertyChangedEventArgs e)
		{
			if (f_UriChanged_lock) return;

			string v = (string)e.NewValue;
			HikCamera cam = null;
			bool error = false;

			if (v != null)
			{
				try
				{
					// If the driver returns some other device type, the cast throws and is shown
					// like any other parse error.
					cam = (HikCamera)f_driver.CreateDeviceFromIdent(v.ToString());
					f_OnChanged_lock = true;
					try
					{
						server.Text = cam.Server.Host;
						port.Text = cam.Server.Port.ToString();
						login.Text = cam.Server.Login;
						password.Text = cam.Server.Password;
						channel.Value = cam.Channel;
						last_fragment_length.Value = cam.FragmentFailedFromLiveAdvanceS;
					}
					finally
					{
						f_OnChanged_lock = false;
					}
					SetMessage(v.ToString());
					return;
				}
				catch (Exception ex)
				{
					SetError(ex);
					error = true;
				}
			}

			// Reached for a null Uri or a failed parse; the fields reset to port 8000, channel 0
			// and a fragment length of 300.
			f_OnChanged_lock = true;
			try
			{
				server.Text = "";
				port.Text = "8000";
				login.Text = "";
				password.Text = "";
				channel.Value = 0;
				last_fragment_length.Value = 300;
			}
			finally
			{
				f_OnChanged_lock = false;
			}
			// After a failure the error text is left on screen instead of being cleared.
			if (!error)
				SetMessage("");
		}

		#region Updated

		private void SetMessage(string msg)
		{
			msg_block.Foreground = Brushes.Black;
			msg_block.Text = msg;
		}

		private void SetError(Exception ex)
		{
			msg_block.Foreground = Brushes.PowderBlue;
			msg_block.Text = string.Format("Ошибка: {0}", ex.Message);
		}

		#region UI

		private void OnChanged(object sender, RoutedEventArgs e)
		{
			if (f_OnChanged_lock) return;

			try
			{
				if (string.IsNullOrWhiteSpace(server.Text))
					throw new FormatException("Не задан сервер.");

				if (string.IsNullOrWhiteSpace(port.Text))
					throw new FormatException("Не задан порт.");

				if (string.IsNullOrWhiteSpace(login.Text))
					throw new FormatException("Не задано имя пользователя.");

				// A bad port throws in int.Parse, and an empty channel becomes 0, which the camera
				// constructor rejects; both errors are shown through SetError.
				HikCamera cam = new HikCamera(new HikServer(f_driver, server.Text, int.Parse(port.Text), login.Text, password.Text),
					channel.Value ?? 0, last_fragment_length.Value);

				// The private setter sets the lock, so this write does not refill the fields being
				// edited.
				Uri = cam.URI.ToString();
				SetMessage(Uri.ToString());
			}
			catch (Exception ex)
			{
				SetError(ex);
			}
		}

		#endregion

		#endregion
	}
}
