/*
 * A dialog that edits one ticket bound as its DataContext. The state combo writes the chosen state
 * straight into the ticket. Save checks the required fields and calls InsertOrUpdate before
 * returning a true DialogResult, which the caller checks.
 */
using SELRABEX;
using PSSDB;
using LANVETRO;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PSClient2
{
    /// <summary>
    /// Логика взаимодействия для TicketEditor.xaml
    /// </summary>
    public partial class TicketEditor : Window
    {
        private bool f_is_new_ticket;
        private PSDBTicket f_ticket;

        public TicketEditor(PSSDB.PSDBTicket ticket, Boolean new_ticket = false)
        {
            InitializeComponent();

            // When set, the status panel stays hidden.
            f_is_new_ticket = new_ticket;

            this.f_ticket = ticket;

            this.DataContext = this.f_ticket;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.combo_state.ItemsSource = EnumUtils.GetDescriptionArray(typeof(TicketState));
            // Setting the item raises SelectionChanged, which writes the same state back to the
            // ticket.
            this.combo_state.SelectedItem = this.f_ticket.StateTypeName;

            if (f_is_new_ticket == false)
            {
                this.sp_status.Visibility = Visibility.Visible;
            }
        }

        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            // Any empty required field blocks the save and leaves the dialog open.
            if (this.tb_name.Text == "" || this.tb_obj_id.Text == "" || this.tb_obj_name.Text == "")
            {
                MyMsgBox.Show("Заполнены не все обязательные поля!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);

                return;
            }

            if (this.DataContext != null && this.DataContext is PSSDB.PSDBTicket)
            {
                var ticket = (PSSDB.PSDBTicket)this.DataContext;

                ticket.InsertOrUpdate();

                this.DialogResult = true;
            }

            this.Close();
        }

        private void combo_state_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes the bound ticket directly, so the new state is on the object even before
            // Save is pressed.
            this.f_ticket.StateNum = (int)EnumUtils.GetEnumValueByDescription(this.combo_state.SelectedItem.ToString(), typeof(TicketState));
        }
    }
}
