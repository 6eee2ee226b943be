/*
 * A modal text prompt: the static helper creates the window, and the instance overload preloads
 * the text box and title, shows it, and writes the edited text back through str only on
 * confirmation.
 */
using System;

using System.Windows;
using System.Windows.Controls;

namespace LANVETRO
{
    /// <summary>
    /// Логика взаимодействия для InputWindow.xaml
    /// </summary>
    public partial class InputWindow : Window
    {
        public InputWindow()
        {
            InitializeComponent();
        }

        public bool ShowDialog(ref string str, string caption = null, Window owner = null)
        {
            text_box.Text = str ?? "";
            Title = caption ?? "Введите значение";
            Owner = owner;
            bool? res = ShowDialog();
            // Null or false both count as cancel, so str keeps its incoming value.
            if (res != null && res == true)
            {
                str = text_box.Text;
                return true;
            }
            return false;
        }

        public static bool InputString(ref string str, string caption = null, Window owner = null)
        {
            InputWindow wnd = new InputWindow();
            return wnd.ShowDialog(ref str, caption, owner);
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Selecting all lets typing replace the preset text at once.
            text_box.Focus();
            text_box.SelectAll();
        }

        private void ok_button_Click(object sender, RoutedEventArgs e)
        {
            // Makes the modal ShowDialog call return true.
            DialogResult = true;
            Close();
        }
    }
}
