/*
 * Shows a filterable grid of tickets, lets the user create, edit and close them through
 * TicketEditor dialogs, and shows the chosen ticket's history on double click. UserControl_Loaded
 * sets the default date range and combo contents once and then runs Refresh, which rebuilds the
 * grid query from the dates, type, open-only checkbox and selected states. Refresh also caches the
 * database in f_db, which the button handlers and the history view read, so it must have run
 * before they are used. f_is_load stays false during setup so the filter handlers do not trigger
 * extra refreshes.
 */
using SELRABEX;
using TORDENO.DataModel;
using static TORDENO.DataModel.DataFilters;
using PSClientBase;
using PSSDB;
using LANVETRO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PSClient2
{
    /// <summary>
    /// Логика взаимодействия для TicketControl.xaml
    /// </summary>
    public partial class TicketControl : UserControl
    {
        public delegate void ClosedCommand();
        public event ClosedCommand Closed;

        /// <summary>
        /// Reassigned from PSClientStatic.Database on every Refresh.
        /// </summary>
        private SELRABEXDatabase f_db;
        private DateTime f_min_date;
        private DateTime f_max_date;
        private TicketState[] f_selected_states;
        private Boolean f_is_load;

        public TicketControl()
        {
            InitializeComponent();
        }

        private void back_button_Click(object sender, RoutedEventArgs e)
        {
            this.Closed?.Invoke();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Loaded can fire again when the control is re-shown; the flag keeps filters the user
            // has changed from being reset.
            if (f_is_load)
                return;

            var date_now_use = PSClientStatic.DBParamManager.DateNowUse;
            var date_interval = PSClientStatic.DBParamManager.DateInterval;

            // Both branches give a range of date_interval days. For example, with an interval of 7
            // and DateNowUse set, the range runs from 6 days ago through today; without it, from 7
            // days ago through yesterday.
            if (date_interval > 1)
            {
                if (date_now_use)
                {
                    this.date_picker_from.SelectedDate = DateTime.Now.Date.AddDays(-(date_interval - 1));
                    this.date_picker_till.SelectedDate = DateTime.Now.Date;
                }
                else
                {
                    this.date_picker_from.SelectedDate = DateTime.Now.Date.AddDays(-date_interval);
                    this.date_picker_till.SelectedDate = this.date_picker_from.SelectedDate.Value.Date.AddDays(date_interval - 1);
                }
            }
            else
            {
                // A single-day range, either today or yesterday.
                if (date_now_use)
                    this.date_picker_from.SelectedDate = DateTime.Now.Date;
                else
                    this.date_picker_from.SelectedDate = DateTime.Now.Date.AddDays(-1); ;

                this.date_picker_till.SelectedDate = this.date_picker_from.SelectedDate;
            }

            var first_item = "Все";
            var items = new List<string>() { first_item };
            // A type filter is added in Refresh only when the chosen text resolves to a
            // TicketType, so the leading "Все" entry shows every type.
            items.AddRange(SELRABEX.EnumUtils.GetDescriptionArray(typeof(TicketType)));

            this.combo_type.ItemsSource = items;
            this.combo_type.SelectedIndex = 0;

            this.combo_status.ItemsSource = SELRABEX.EnumUtils.GetDescriptionArray(typeof(TicketState));
            
            Refresh();

            // Set only after the first Refresh, because filling the pickers and combos above
            // raises the change handlers.
            this.f_is_load = true;
        }

        private void date_picker_from_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.f_is_load == false)
                return;

            Refresh();
        }

        private void combo_type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.f_is_load == false)
                return;

            Refresh();
        }

        private void combo_status_ItemSelectionChanged(object sender, Xceed.Wpf.Toolkit.Primitives.ItemSelectionChangedEventArgs e)
        {
            Refresh();
        }

        private void btn_new_ticket_Click(object sender, RoutedEventArgs e)
        {
            // Uses f_db, so Refresh must already have run.
            var new_ticket = this.f_db.Tickets.CreateEntityRecord();
            new_ticket.Date = DateTime.Now;
            new_ticket.ServerID = PSClientStatic.Database.ActivePOSObject.ID;
            new_ticket.ServerName = PSClientStatic.Database.ActivePOSObject.Name;
            new_ticket.TicketTypeNum = (int)TicketType.Manual;

            // ElementCode is copied from the ID of the newly created record.
            new_ticket.ElementCode = new_ticket.ID.ToString();
            new_ticket.SetExternalID();

            TicketEditor re = new TicketEditor(new_ticket, true);
            re.Owner = Window.GetWindow(this);

            var res = re.ShowDialog();

            // The editor has already saved the record through InsertOrUpdate. The grid is
            // refreshed, and then the change is saved.
            if (res.HasValue && res.Value == true)
            {
                this.Refresh();

                var u_modified_ticket = re.DataContext as PSSDB.PSDBTicket;
                u_modified_ticket.SaveTicketChange();
            }
        }

        private void btn_edit_ticket_Click(object sender, RoutedEventArgs e)
        {
            var ticket_record = this.ticket_grid.SelectedRecord;

            if (ticket_record == null)
                return;

            PSSDB.PSDBTicket selected_ticket = (PSSDB.PSDBTicket)ticket_record;

            var ticket_editor = new TicketEditor(selected_ticket);

            ticket_editor.Owner = Window.GetWindow(this);

            var res = ticket_editor.ShowDialog();

            if (res.HasValue && res.Value == true)
                this.Refresh();
        }

        private void btn_close_ticket_Click(object sender, RoutedEventArgs e)
        {
            var ticket_record = this.ticket_grid.SelectedRecord;

            if (ticket_record == null)
                return;

            PSSDB.PSDBTicket closed_ticket = (PSSDB.PSDBTicket)ticket_record;

            var res = MyMsgBox.Show("Вы действительно хотите закрыть заявку?", "Подтверждение",
                    MessageBoxButton.YesNo, MessageBoxImage.Information);

            if (res == MessageBoxResult.Yes)
            {
                // The state is written and the record updated before the refresh, so the grid
                // shows the ticket as closed.
                closed_ticket.StateNum = (int)TicketState.Closed;

                closed_ticket.Update();

                this.Refresh();

                closed_ticket.SaveTicketChange();
            }
        }

        private void ticket_grid_SelectedRecordChanged(object sender, RoutedEventArgs e)
        {
            // Any history shown belongs to the previous selection, so it is hidden until the next
            // double click.
            this.history_grid.Visibility = Visibility.Collapsed;
            this.splitter.Visibility = Visibility.Collapsed;

            var selected_ticket_item = this.ticket_grid.SelectedRecord;

            if (selected_ticket_item == null)
                return;

            var selected_ticket = (PSDBTicket)selected_ticket_item;

            // A ticket that is already closed cannot be closed again. With no selection, the
            // button keeps its last state.
            this.btn_close_ticket.IsEnabled = selected_ticket.StateType != TicketState.Closed;
        }

        private void cb_open_tickets_Checked(object sender, RoutedEventArgs e)
        {
            if (this.f_is_load == false)
                return;

            Refresh();
        }

        private void ticket_grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var grid_record = this.ticket_grid.SelectedRecord;

            if (grid_record == null)
                return;

            var ticket = (PSDBTicket)grid_record;

            // Limits the history to the entries whose ticket key equals the double-clicked
            // ticket's ID.
            this.history_grid.Query = this.f_db.TicketHistory.Select(new object[] { this.f_db.TicketHistory.Filter(i => i.Ticket.TypedKey == ticket.ID) });

            this.history_grid.Visibility = Visibility.Visible;
            this.splitter.Visibility = Visibility.Visible;
        }

        private void Refresh()
        {
            // While only open tickets are shown, the state list has no effect, so it is disabled.
            this.combo_status.IsEnabled = !this.cb_open_tickets.IsChecked.Value;

            this.f_db = PSClientStatic.Database;

            this.f_min_date = this.date_picker_from.SelectedDate.Value.Date;
            // One day is added to the end date, so the filter covers the whole of the "till" day.
            // For example, a till date of the 10th gives a bound of the 11th at 00:00.
            this.f_max_date = this.date_picker_till.SelectedDate.Value.Date + TimeSpan.FromDays(1.0);

            // Holds the sort order and each filter, all passed together to Select.
            var query = new List<object>();

            query.Add(this.f_db.Tickets.Asc(i => i.Date));
            query.Add(this.f_db.Tickets.Filter(i => i.Date >= this.f_min_date && i.Date <= this.f_max_date));

            var selected_type = this.combo_type.SelectedItem.ToString();

            var obj = EnumUtils.GetEnumByDescription(selected_type, typeof(TicketType));

            if (obj != null)
            {
                TicketType t_type = (TicketType)(obj);

                query.Add(this.f_db.Tickets.Filter(i => i.TicketTypeNum == (int)t_type));
            }

            if (this.cb_open_tickets.IsChecked.Value == true)
            {
                // The open-only mode ignores the state selection and excludes every closed ticket.
                query.Add(this.f_db.Tickets.Filter(i => i.StateNum != (int)TicketState.Closed));
            }
            else
            {
                // When no state is selected, no state filter is added, so tickets of every state
                // are shown.
                var selected_state = this.combo_status.SelectedItems.Count > 0 ? this.combo_status.SelectedItems.OfType<string>().ToArray() : null;

                if (selected_state != null)
                {
                    this.f_selected_states = selected_state.Select(x => (TicketState)(EnumUtils.GetEnumByDescription(x.ToString(), typeof(TicketState)))).ToArray();

                    // Each chosen state becomes an equality filter, and these are joined with Or
                    // so a ticket matches any one of them.
                    query.Add(new Or(this.f_selected_states.Select<TicketState, IDataFilter>(states => this.f_db.Tickets.Filter(i => i.StateNum == (int)states)).ToArray()));
                }               
            }

            this.ticket_grid.Query = this.f_db.Tickets.Select(query.ToArray());
        }
    }
}
