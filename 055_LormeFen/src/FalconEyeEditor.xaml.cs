/*
 * Edits a FalconEye connection string in WPF. The Uri dependency property holds the ident, and its
 * change callback parses it through the driver into the server, port, login, password and channel
 * fields. When a field changes, OnChanged validates the fields, builds a camera and writes its Uri
 * back. Two flags break the loop between these paths: uri_changed_lock keeps the editor's own
 * writes from being parsed again, and on_changed_lock keeps field updates made from a parsed URI
 * from triggering OnChanged.
 */
using System;
using System.Windows.Controls;
using PSDeviceIntrf;
using System.Globalization;
using System.Windows;
using System.Windows.Media;


namespace LormeFen
{
    /// <summary>
    /// Interaction logic for FalconEyeEditor.xaml
    /// </summary>
    public partial class FalconEyeEditor : UserControl
    {
        public static readonly DependencyProperty UriProperty =
            DependencyProperty.Register("Uri", typeof(string), typeof(FalconEyeEditor), new PropertyMetadata(UriChanged));

        /// <summary>
        /// Bindings write through SetValue directly and so reach UriChanged; only this setter
        /// raises the lock. It saves and restores the earlier value, so a nested write leaves the
        /// outer lock state intact.
        /// </summary>
        private string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set
            {
                bool olock = uri_changed_lock;
                uri_changed_lock = true;
                try
                {
                    SetValue(UriProperty, value);
                }
                finally
                {
                    uri_changed_lock = olock;
                }
            }
        }

        static void UriChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((FalconEyeEditor)d).UriChanged(e);
        }

        private FalconEyeDriver driver = new FalconEyeDriver();
        private bool uri_changed_lock = false;
        private bool on_changed_lock = false;
        private readonly string default_port = "37777";

        public FalconEyeEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null value or a parse failure falls through to reset the fields: empty text, port
        /// 37777 and channel 0. After a failure, the error message is kept rather than cleared.
        /// </summary>
        private void UriChanged(DependencyPropertyChangedEventArgs e)
        {
            if(uri_changed_lock)
                return;

            string uri = (string)e.NewValue;
            FalconEyeCamera cam = null;
            bool bError = false;
            if (uri != null)
            {
                try
                {
                    cam = (FalconEyeCamera)driver.CreateDeviceFromIdent(uri.ToString());
                    on_changed_lock = true;
                    try
                    {
                        server.Text = cam.Host;
                        port.Text = cam.Port.ToString(CultureInfo.CurrentCulture);
                        login.Text = cam.UserName;
                        password.Text = cam.Password;
                        channel.Value = cam.ChannelNumber;
                    }
                    finally
                    {
                        on_changed_lock = false;
                    }
                    SetMessage(uri.ToString());
                    return;
                }
                catch (Exception ex)
                {
                    SetError(ex);
                    bError = true;
                }
            }

            on_changed_lock = true;
            try
            {
                server.Text = "";
                port.Text = default_port;
                login.Text = "";
                password.Text = "";
                channel.Value = 0;
            }
            finally
            {
                on_changed_lock = false;
            }
            if(!bError) SetMessage("");
        }

        private void SetMessage(string msg)
        {
            msg_block.Foreground = Brushes.Black;
            msg_block.Text = msg;
        }

        private void SetError(Exception ex)
        {
            msg_block.Foreground = Brushes.PowderBlue;
            msg_block.Text = string.Format(CultureInfo.CurrentCulture, "Ошибка: {0}", ex.Message);
        }

        /// <summary>
        /// Server, port and login must be non-blank, while the password may be empty.
        /// Convert.ToInt32 throws FormatException for a non-numeric port or channel, and every
        /// error is shown instead of updating Uri. Example: port 0 passes here and the camera
        /// replaces it with 37777, so Uri gets 37777 while the port box still shows 0, because the
        /// locked write skips UriChanged.
        /// </summary>
        private void OnChanged(object sender, RoutedEventArgs e)
        {
            if(on_changed_lock)
                return;

            try
            {
                if (string.IsNullOrWhiteSpace(server.Text))
                    throw new FormatException("Не задан сервер.");
                if (string.IsNullOrWhiteSpace(port.Text))
                    throw new FormatException("Не задан порт.");
                if (string.IsNullOrWhiteSpace(login.Text))
                    throw new FormatException("Не задано имя пользователя.");
                FalconEyeCamera cam = new FalconEyeCamera(server.Text, Convert.ToInt32(port.Text),
                    login.Text, password.Text,
                    Convert.ToInt32(channel.Text));
                Uri = cam.Uri.ToString();
                SetMessage(Uri.ToString());
            }
            catch (Exception ex)
            {
                SetError(ex);
            }
        }
    }
}
