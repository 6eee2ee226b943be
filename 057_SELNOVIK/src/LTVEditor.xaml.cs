/*
 * Editor control that keeps the Uri dependency property and its text fields in step. When Uri
 * changes from outside, the string is parsed through a private LTVDriver and the fields are
 * filled. When a field changes, OnChanged builds a camera from the fields and writes its URI back
 * to Uri. f_UriChanged_lock stops the control's own Uri writes from refilling the fields, and
 * f_OnChanged_lock stops that refill from triggering OnChanged. Results and errors are shown in
 * msg_block.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using PS3Intrf;
using PSDeviceIntrf;

namespace SELNOVIK
{
    public partial class LTVEditor : UserControl
    {
        /// <summary>
        /// Set while the control itself writes Uri, so UriChanged ignores that change.
        /// </summary>
        bool f_UriChanged_lock = false;
        /// <summary>
        /// Set while UriChanged fills the fields, so the resulting change events do not rebuild
        /// Uri.
        /// </summary>
        bool f_OnChanged_lock = false;
        /// <summary>
        /// Used here only to parse idents; CreateDeviceFromIdent just constructs an LTVCamera, so
        /// the SDK is not needed for that.
        /// </summary>
        LTVDriver f_driver = new LTVDriver();

        static void UriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LTVEditor)d).UriChanged(e);
        }

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            // The previous flag value is restored in finally, so an exception from SetValue or a
            // nested write leaves the flag as it was.
            private set
            {
                bool x = f_UriChanged_lock;
                f_UriChanged_lock = true;
                try
                {
                    SetValue(UriProperty, value);
                }
                finally
                {
                    f_UriChanged_lock = x;
                }
            }
        }
        public static readonly DependencyProperty UriProperty =
            DependencyProperty.Register("Uri", typeof(string), typeof(LTVEditor),
            new PropertyMetadata(UriChanged));

        public LTVEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null value fills the defaults and clears the message. A value that fails to parse
        /// shows the error and fills the defaults, and err stops the error from being cleared.
        /// </summary>
        private void UriChanged(DependencyPropertyChangedEventArgs e)
        {
            if (f_UriChanged_lock) return;

            string value = (string)e.NewValue;
            LTVCamera camera = null;
            bool err = false;
            if (value != null)
            {
                try
                {
                    camera = (LTVCamera)f_driver.CreateDeviceFromIdent(value.ToString());
                    f_OnChanged_lock = true;
                    try
                    {
                        server.Text = camera.Host;
                        port.Text = camera.Port.ToString();
                        login.Text = camera.Login;
                        password.Text = camera.Password;
                        channel.Value = camera.Channel;
                    }
                    finally
                    {
                        f_OnChanged_lock = false;
                    }
                    SetMessage(value.ToString());
                    // Returns here so the defaults below are not applied over the parsed values.
                    return;
                }
                catch (Exception ex)
                {
                    SetError(ex);
                    err = true;
                }
            }
            f_OnChanged_lock = true;
            try
            {
                server.Text = "";
                port.Text = "8000";
                login.Text = "admin";
                password.Text = "";
                channel.Value = 1;
            }
            finally
            {
                f_OnChanged_lock = false;
            }
            if (!err) SetMessage("");
        }
        void SetMessage(string msg)
        {
            msg_block.Foreground = Brushes.Black;
            msg_block.Text = msg;
        }
        void SetError(Exception ex)
        {
            msg_block.Foreground = Brushes.PowderBlue;
            msg_block.Text = string.Format("Ошибка: {0}", ex.Message);
        }

        /// <summary>
        /// Empty or blank host, port or login throws FormatException, which the catch below shows.
        /// An int.Parse or constructor failure is shown the same way, and Uri keeps its last value.
        /// An empty password is allowed.
        /// </summary>
        private void OnChanged(object sender, RoutedEventArgs e)
        {

            if (f_OnChanged_lock) return;
            try
            {
                if (string.IsNullOrWhiteSpace(server.Text))
                    throw new FormatException("Не задан ip.");
                if (string.IsNullOrWhiteSpace(port.Text))
                    throw new FormatException("Не задан порт.");
                if (string.IsNullOrWhiteSpace(login.Text))
                    throw new FormatException("Не задано имя пользователя.");

                // A port of 0 here becomes 8000 in the constructor, so the stored Uri then carries
                // port 8000 rather than the typed value.
                LTVCamera camera = new LTVCamera(server.Text, int.Parse(port.Text), login.Text, password.Text, int.Parse(channel.Text));
                Uri = camera.URI.ToString();
                SetMessage(Uri.ToString());
            }
            catch (Exception ex)
            {
                SetError(ex);
            }
        }
    }
}
