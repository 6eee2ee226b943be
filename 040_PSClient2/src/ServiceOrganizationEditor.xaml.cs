/*
 * Edits a service organization record through WPF data binding. Assigning Record makes the record
 * the DataContext, and ChangedHandler passes control events on as the Changed event. CheckValues
 * and Refresh do nothing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PS3Intrf;
using PSSDB;

namespace PSClient2
{
    /// <summary>
    /// Interaction logic for ServiceOrganizationEditor.xaml
    /// </summary>
    public partial class ServiceOrganizationEditor : UserControl, IPSRecordEditor
    {
        PSDBServiceOrganization f_organization;
        public event EventHandler Changed;

        public ServiceOrganizationEditor()
        {
            InitializeComponent();
        }

        public object Record
        {
            get
            {
                return f_organization;
            }
            set
            {
                // Null is accepted and clears the DataContext. Any other type throws
                // InvalidCastException.
                if (value == null || value is PSDBServiceOrganization)
                {
                    f_organization = (PSDBServiceOrganization)value;
                    // A Code of zero or below gets the next number, one more than the largest Code
                    // among all service organizations. For example, codes 3 and 7 give 8, and an
                    // empty table gives 1.
                    if (f_organization != null && f_organization.Code <= 0)
                    {
                        var surs = f_organization.Database.ServiceOrganizations.SelectWithAutoSort().ToArray();
                        if (surs.Count() > 0)
                        {
                            f_organization.Code = surs.Max(i => i.Code) + 1;
                        }
                        else
                        {
                            f_organization.Code = 1;
                        }
                    }
                    DataContext = f_organization;
                }
                else
                {
                    throw new InvalidCastException("Ожидалось PSDBServiceOrganization");
                }
            }
        }

        private void ChangedHandler(object sender, EventArgs e)
        {
            if (Changed != null)
            {
                Changed(this, e);
            }
        }

        public void CheckValues()
        {
            // ничего не проверяю
        }

        public void Refresh()
        {
            // ничего
        }
    }
}
