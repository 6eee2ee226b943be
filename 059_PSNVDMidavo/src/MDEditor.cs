/*
 * A WPF control that edits a Midavo connection string held in the Uri dependency property. When
 * Uri changes from outside, UriChanged parses it through the driver into an MDCamera and fills the
 * server, port, login, password and channel fields. If the value is null or parsing fails, it
 * fills defaults instead. When a field changes, OnChanged validates the fields, builds an MDCamera
 * and writes its Uri back. Two lock flags keep these paths from triggering each other.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PSNVDMidavo
{
    public partial class MDEditor : UserControl
    {
        public static readonly DependencyProperty UriProperty;

        /// <summary>
        /// True while UriChanged fills the fields itself, so the resulting change events do not
        /// rebuild Uri.
        /// </summary>
        private bool f_OnChanged_lock;
        /// <summary>
        /// True while the control sets Uri itself, so UriChanged does not refill the fields it was
        /// just built from.
        /// </summary>
        private bool f_UriChanged_lock;

        string Uri
        {
            get
            {
                return (string)GetValue(UriProperty);
            }
            set
            {
                // The previous lock value is restored instead of false, so a nested set leaves an
                // outer lock in place.
                bool was_UriChanged_lock = f_UriChanged_lock;
                f_UriChanged_lock = true;
                try
                {
                    SetValue(UriProperty, value);
                }
                finally
                {
                    f_UriChanged_lock = was_UriChanged_lock;
                }
            }
        }

        static MDEditor()
        {
            UriProperty = DependencyProperty.Register(
                "Uri", typeof(string), typeof(MDEditor),
                new PropertyMetadata(UriChanged));
        }

        private static void UriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MDEditor)d).UriChanged(e);
        }

        readonly string default_port = "5445";
        MDDriver f_driver = new MDDriver();
        public MDEditor()
        {
            InitializeComponent();
        }

        private void UriChanged(DependencyPropertyChangedEventArgs e)
        {
            if (f_UriChanged_lock)
                return;

            string uri = (string)e.NewValue;
            MDCamera camera = null;
            bool error = false;
            if (uri != null)
            {
                try
                {
                    // Parsing can throw, for example on a malformed string or a bad channelId; the
                    // catch shows the error and falls through to the defaults below.
                    camera = (MDCamera)f_driver.CreateDeviceFromIdent(uri.ToString());
                    f_OnChanged_lock = true;
                    try
                    {
                        server.Text = camera.Host;
                        port.Text = camera.Port.ToString(CultureInfo.CurrentCulture);
                        login.Text = camera.UserName;
                        password.Text = camera.Password;
                        channel.Value = camera.ChannelNumber;
                    }
                    finally
                    {
                        f_OnChanged_lock = false;
                    }
                    SetMessage(uri.ToString());

                }
                catch (Exception ex)
                {
                    SetError(ex);
                    error = true;
                }
            }

            // Defaults are written on null or on a parse error; after an error SetMessage is
            // skipped, so the error text set by SetError stays visible.
            if (uri == null || error)
            {
                f_OnChanged_lock = true;
                try
                {
                    server.Text = "";
                    port.Text = default_port;
                    login.Text = "admin";
                    password.Text = "";
                    channel.Value = 0;
                }
                finally
                {
                    f_OnChanged_lock = false;
                }

                if (!error)
                    SetMessage("");
            }
        }

        private void SetMessage(string msg)
        {
            msg_block.Foreground = Brushes.Black;
            msg_block.Text = msg;
        }

        private void OnChanged(object sender, RoutedEventArgs e)
        {
            if (f_OnChanged_lock)
                return;

            try
            {
                // Each missing required field is reported as a FormatException and shown through
                // the same catch as parse errors.
                if (String.IsNullOrWhiteSpace(server.Text))
                {
                    throw new FormatException("Не задан сервер.");
                }
                if (String.IsNullOrWhiteSpace(port.Text))
                {
                    throw new FormatException("Не задан порт.");
                }
                if (String.IsNullOrWhiteSpace(login.Text))
                {
                    throw new FormatException("Не задано имя пользователя.");
                }

                // Convert.ToInt32 throws on non-numeric port or channel text, and the catch
                // reports it. A port outside 1 to 65536 is silently changed to 5445 by the
                // MDCamera constructor.
                MDCamera cam = new MDCamera(server.Text, Convert.ToInt32(port.Text), login.Text, password.Text, Convert.ToInt32(channel.Text));
                // Setting Uri through the property raises f_UriChanged_lock, so the fields are not
                // overwritten by a reparse of the value just built.
                Uri = cam.Uri.ToString();
                SetMessage(Uri.ToString());
            }
            catch (Exception ex)
            {
                SetError(ex);
            }
        }

        private void SetError(Exception ex)
        {
            // Errors differ from normal messages only in colour, PowderBlue instead of black, and
            // carry a prefix before the exception message.
            msg_block.Foreground = Brushes.PowderBlue;
            msg_block.Text = String.Format(CultureInfo.CurrentCulture, "Ошибка: {0}", ex.Message);
        }
    }
}
