/*
 * Shows a modal message box with a chosen caption, icon and button set, and returns the result of
 * the button the user clicked. The static Show overloads create the window, pick its owner and
 * startup position, then fill in the text, the icon (a system icon turned into an image source)
 * and the visible buttons before blocking in ShowDialog. InitButtons stores a preset result, and a
 * button click replaces it with the MessageBoxResult held in that button's Tag. UpdateAsProgress
 * and SetMessage let a caller reuse the same window as a borderless progress display whose text
 * can be updated later.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LANVETRO
{
    /// <summary>
    /// MyMsgBox.xaml 的互動邏輯
    /// </summary>
    public partial class MyMsgBox : Window
    {
        /// <summary>
        /// Holds the value that Show returns. InitButtons presets it, and a button click overwrites
        /// it, so closing the window without clicking a button keeps the preset, for example No for
        /// YesNo.
        /// </summary>
        MessageBoxResult f_result;

        /// <summary>
        /// Used as the title only when Show receives a null caption. When both are null, the title
        /// from the XAML is kept.
        /// </summary>
        public static string DefaultCaption
        {
            get;
            set;
        }
        /// <summary>
        /// show message box that close with only owner that's why this function initially prev to normal show
        /// </summary>
        /// <returns></returns>
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption = null,
                      MessageBoxButton button = MessageBoxButton.OK,
                      MessageBoxImage icon = MessageBoxImage.Information, bool show_in_task_bar=false, bool suspress_owner=false)
        {
            if (messageBoxText == null)
            {
                throw new System.ArgumentNullException("messageBoxText");
            }

            MyMsgBox wnd = new MyMsgBox();
            // Owner resolution: an explicit owner wins. Otherwise the main window is used unless
            // suspress_owner is set, in which case the box has no owner.
            if (owner != null)
            {
                wnd.Owner = owner;
            }
            else if (!suspress_owner)
            {
                wnd.Owner = Application.Current.MainWindow;
            }
            // With no owner there is nothing to center on, so the box falls back to the center of
            // the screen.
            if (wnd.Owner == null) wnd.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            wnd.ShowInTaskbar = show_in_task_bar;

            if (caption != null)
            {
                wnd.Title = caption;
            }
            else if(MyMsgBox.DefaultCaption!=null)
            {
                wnd.Title = MyMsgBox.DefaultCaption;
            }

            wnd.msg.Text = messageBoxText;
            wnd.InitIcon(icon);
            wnd.InitButtons(button);

            // Blocks until the window closes. By then f_result holds either the preset value or
            // the Tag of the clicked button.
            wnd.ShowDialog();

            return wnd.f_result;
        }

        /// <summary>
        /// show message box that default window's owner is the application's main window
        /// </summary>
        /// <returns></returns>
        public static MessageBoxResult Show( string messageBoxText, string caption = null,
                      MessageBoxButton button = MessageBoxButton.OK,
                      MessageBoxImage icon = MessageBoxImage.Information)
        {
            // Passes a null owner and leaves suspress_owner false, so the box is owned by
            // Application.Current.MainWindow and is not shown in the taskbar.
            return MyMsgBox.Show( null, messageBoxText, caption, button, icon);
        }

        public MyMsgBox()
        {
            InitializeComponent();

            // Limits the window to the desktop work area, so a very long message cannot grow the
            // box past the screen.
            this.MaxWidth = SystemParameters.WorkArea.Width;
            this.MaxHeight = SystemParameters.WorkArea.Height;
        }

        /// <summary>
        /// Switches the window to a borderless, centered loading display. Every button is hidden,
        /// the icon is hidden and the wfi host holding the loading picture is shown instead, so the
        /// user has no button to close it.
        /// </summary>
        public void UpdateAsProgress(string messageBoxText)
        {
            HideButtons();
            msg.Text = messageBoxText;
            this.pictureBoxLoading.Image = global::LANVETRO.Properties.Resources.loading; 

            this.img.Visibility = System.Windows.Visibility.Hidden;
            this.wfi.Visibility = System.Windows.Visibility.Visible;
            this.WindowStyle = System.Windows.WindowStyle.None;

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }
        public void SetMessage(string text_msg)
        {
            // BeginInvoke queues the update on the text block's dispatcher, so the method can be
            // called from another thread and returns before the text actually changes.
            msg.Dispatcher.BeginInvoke((Action)(()=>{
                msg.Text = text_msg;
            }));
        }
        private void InitButtons(MessageBoxButton btn)
        {
            // Every button is hidden first, so only the ones listed for the chosen
            // MessageBoxButton become visible. The tags are set before any of them can be clicked.
            HideButtons();
            InitButtonsTags();
            switch (btn)
            {
                case MessageBoxButton.OK:
                    {
                        ok_button.Visibility = System.Windows.Visibility.Visible;
                        ok_button.IsDefault = true;
                        f_result = MessageBoxResult.OK;
                    }
                    break;
                case MessageBoxButton.OKCancel:
                    {
                        ok_button.Visibility = cancel_button.Visibility = System.Windows.Visibility.Visible;
                        ok_button.IsDefault = true;
                        cancel_button.IsCancel = true;
                        // The preset matches what dismissing the box would mean: OK alone gives
                        // OK, while OKCancel and YesNoCancel give Cancel. A MessageBoxButton value
                        // not listed here leaves every button hidden.
                        f_result = MessageBoxResult.Cancel;
                    }
                    break;
                case MessageBoxButton.YesNo:
                    {
                        yes_button.Visibility = no_button.Visibility = System.Windows.Visibility.Visible;
                        yes_button.IsDefault = true;
                        no_button.IsCancel = true;
                        f_result = MessageBoxResult.No;
                    }
                    break;
                case MessageBoxButton.YesNoCancel:
                    {
                        yes_button.Visibility = no_button.Visibility = cancel_button.Visibility = System.Windows.Visibility.Visible;
                        yes_button.IsDefault = true;
                        cancel_button.IsCancel = true;
                        f_result = MessageBoxResult.Cancel;
                    }
                    break;
            }
        }
        private void InitButtonsTags()
        { 
            ok_button.Tag = MessageBoxResult.OK; 
            cancel_button.Tag = MessageBoxResult.Cancel;
            yes_button.Tag = MessageBoxResult.Yes; 
            no_button.Tag = MessageBoxResult.No;
        }
        private void HideButtons()
        {
            // Each child of button_panel is cast to Button, so any other kind of child makes the
            // cast throw.
            foreach (var child in this.button_panel.Children)
            {
                ((Button)child).Visibility = System.Windows.Visibility.Hidden;
            }
        }
        private void InitIcon( MessageBoxImage mbi)
        {
            System.Drawing.Icon icon = MyMsgBox.GetIcon(mbi);
            this.img.Source = IconUtils.ToImageSource(icon);
        }
        static private System.Drawing.Icon GetIcon(MessageBoxImage mbi)
        {
            // Enum aliases map to these cases, so Hand or Stop shows the Error icon and
            // Exclamation shows Warning. None, or any value not listed, falls through to the
            // Information icon.
            switch (mbi)
            {
                case MessageBoxImage.Error:
                    return System.Drawing.SystemIcons.Error;
                case MessageBoxImage.Information:
                    return System.Drawing.SystemIcons.Information;
                case MessageBoxImage.Question:
                    return System.Drawing.SystemIcons.Question;
                case MessageBoxImage.Warning:
                    return System.Drawing.SystemIcons.Warning;
            }
            return System.Drawing.SystemIcons.Information;
        }
        private void ok_button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            // The result comes from the sender's Tag rather than from a fixed value, so any button
            // wired to this handler returns the result that InitButtonsTags assigned to it.
            this.f_result = (MessageBoxResult)btn.Tag;
            Close();
        }
    }
}
