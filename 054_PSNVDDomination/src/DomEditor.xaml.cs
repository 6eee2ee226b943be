/*
 * Code-behind of an editor for a Domination channel URI that keeps the URI and its text fields in
 * step both ways. When Uri is set from outside, UriChanged parses it through a private DomDriver
 * and fills the fields; if it can't, it resets them to defaults and shows an error. When a field
 * changes, OnChanged builds a DomCamera from the fields and writes its URI back. Two flags stop
 * the loop: the private Uri setter suppresses UriChanged, and filling the fields suppresses
 * OnChanged.
 */
using System.Windows;
using PSVideoIntrf;

namespace PSNVDDomination
{
  /// <summary>
  /// Interaction logic for DomEditor.xaml
  /// </summary>
  public partial class DomEditor
  {
    public static readonly DependencyProperty UriProperty = DependencyProperty.Register(
        "Uri",
        typeof(string),
        typeof(DomEditor),
        new PropertyMetadata(UriChanged));

    static void UriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((DomEditor)d).UriChanged(e);
    }

    /// <summary>
    /// True while the editor itself writes Uri, so the change handler doesn't parse back a value it
    /// has just built.
    /// </summary>
    bool f_UriChanged_lock = false;

    public string Uri
    {
      get
      {
        return (string)GetValue(UriProperty);
      }
      private set
      {
        // The previous flag value is restored rather than cleared, so a nested set keeps the outer
        // suppression.
        var old_lock = f_UriChanged_lock;
        f_UriChanged_lock = true;
        try { SetValue(UriProperty, value); }
        finally { f_UriChanged_lock = old_lock; }
      }
    }

    /// <summary>
    /// Used only to parse URIs; it is given no allocators.
    /// </summary>
    private DomDriver f_driver = new DomDriver();

    public DomEditor()
    {
      this.InitializeComponent();
    }

    private void UriChanged(DependencyPropertyChangedEventArgs e)
    {
      if (f_UriChanged_lock)
        return;
      var value = (string)e.NewValue;
      DomCamera camera = null;
      var error = false;
      if (value != null)
        try
        {
          camera = (DomCamera)f_driver.CreateDeviceFromIdent(value.ToString());
          f_OnChanged_lock = true;
          try
          {
            server.Text = camera.Host;
            port.Text = camera.Port.ToString();
            login.Text = camera.Login;
            password.Text = camera.Password;
            channel.Value = camera.Channel;
          }
          finally { f_OnChanged_lock = false; }
          SetMessage(value.ToString());
          return;
        }
        catch (System.Exception ex)
        {
          SetError(ex);
          error = true;
        }
      // Reached when the value is null or failed to parse: the fields go back to port 7000 and
      // channel 1. A parse error stays shown, while a null value clears the message.
      f_OnChanged_lock = true;
      try
      {
        server.Text = "";
        port.Text = "7000";
        login.Text = "";
        password.Text = "";
        channel.Value = 1;
      }
      finally { f_OnChanged_lock = false; }
      if (!error)
        SetMessage("");
    }

    private void SetMessage(string msg)
    {
      msg_block.Foreground = System.Windows.Media.Brushes.Black;
      msg_block.Text = msg;
    }

    private void SetError(System.Exception ex)
    {
      msg_block.Foreground = System.Windows.Media.Brushes.PowderBlue;
      msg_block.Text = string.Format("Ошибка: {0}", ex.Message);
    }

    /// <summary>
    /// True while UriChanged fills the fields, so OnChanged doesn't rebuild the URI from
    /// half-filled fields.
    /// </summary>
    bool f_OnChanged_lock = false;

    private void OnChanged(object sender, RoutedEventArgs e)
    {
      if (f_OnChanged_lock)
        return;
      try
      {
        if (string.IsNullOrWhiteSpace(server.Text))
          throw new System.FormatException("Не задан сервер.");
        if (string.IsNullOrWhiteSpace(port.Text))
          throw new System.FormatException("Не задан порт.");
        if (string.IsNullOrWhiteSpace(login.Text))
          throw new System.FormatException("Не задано имя пользователя.");
        // Password may be empty. A non-numeric port or channel makes int.Parse throw, and
        // DomCamera turns a port of zero or below into 7000. Every failure is shown through
        // SetError and leaves Uri unchanged.
        var camera = new DomCamera(server.Text,
          int.Parse(port.Text),
          login.Text,
          password.Text,
          int.Parse(channel.Text));
        Uri = camera.URI.ToString();
        SetMessage(Uri.ToString());
      }
      catch (System.Exception ex)
      {
        SetError(ex);
      }
    }
  }
}
