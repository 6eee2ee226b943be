/*
 * Asks for a password twice and, when both entries match, exposes the MD5 hash of its UTF-8 bytes
 * through Hash and closes with DialogResult true; cancel closes with false and leaves Hash null.
 */
using System.Windows;
using System.Security.Cryptography;
using LANVETRO;

namespace PSClient2.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для PasswordDialog.xaml
    /// </summary>
    public partial class PasswordDialog : Window
    {
        public byte[] Hash { get; private set; }

        public PasswordDialog()
        {
            InitializeComponent();
        }

        private void ok_button_Click(object sender, RoutedEventArgs e)
        {
            // On a mismatch the dialog stays open and Hash is not set.
            if (pwd1.Password != pwd2.Password)
            {
                MyMsgBox.Show("Пароли не совпадают.", icon: MessageBoxImage.Error);
                return;
            }

            MD5 md5Hash = MD5.Create();
            Hash = md5Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(pwd1.Password));

            DialogResult = true;
            Close();
        }

        private void cancel_button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
