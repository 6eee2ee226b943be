/*
 * A WPF editor control for a titler record: setting Record accepts only null or a PSDBTitler,
 * gives a record with no positive code the next code after the database's highest, and binds it as
 * DataContext; Refresh then sends the current record to the client content's InsertOrUpdate.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using PS3Intrf;
using PSClientBase;
using PSSDB;
using LANVETRO;
using PSRecord = PSSDB.PSDBRecord;

namespace PSClient2
{
    /// <summary>
    /// Логика взаимодействия для TitlerEditor.xaml
    /// </summary>
    public partial class TitlerEditor : UserControl, IPSRecordEditor
    {
        PSDBTitler f_titler;

        public TitlerEditor()
        {
            InitializeComponent();
        }

        public Object Record
        {
            get { return f_titler; }
            set
            {
                if (value == null || value is PSDBTitler)
                {
                    f_titler = (PSDBTitler)value;
                    // For example, existing codes 3 and 7 give a new record code 8, while a record
                    // whose code is above zero keeps it.
                    if (f_titler != null && f_titler.Code <= 0)
                        f_titler.Code = f_titler.Database.Titlers.Max(i => i.Code) + 1;
                    DataContext = f_titler;
                }
                else
                    throw new InvalidCastException("Ожидалось PSDBTitler");
            }
        }


        public event EventHandler Changed;
       /// <summary>
       /// Re-raises Changed with this control as sender and the incoming event args, and does
       /// nothing when no handler is attached.
       /// </summary>
       void ChangedHandler(object sender, EventArgs e)
       {
          if (Changed != null)
             Changed(this, e);

       }

        public void Refresh()
        {
            PSClientStatic.ClientContent.InsertOrUpdate(f_titler);
        }
       public void CheckValues()
       {

       }
    }
}
