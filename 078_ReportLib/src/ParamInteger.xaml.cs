/*
 * WPF filter control for one integer report parameter: the constructor stores the parameter name
 * and puts the caption in the label, and GetValueParameter returns the up-down value, or 0 when
 * the field is empty. The name and the integer filter type are exposed through IFilterControl.
 */
using System.Windows;
using System.Windows.Controls;

namespace ReportLib
{
    /// <summary>
    /// Логика взаимодействия для ParamInteger.xaml
    /// </summary>
    public partial class ParamInteger : UserControl, IFilterControl
    {
        private string f_param_name;
 

        public ParamInteger(string par_name, string caption)
        {
            f_param_name = par_name;
            InitializeComponent();
            lbl.Content = caption;
        }

        public TypesFilters FType
        {
            get
            {
                return TypesFilters.integer;
            }
        }

        public string Param_Name
        {
            get { return f_param_name; }
        }

        public void GetValueParameter(out object obj)
        {
            if (!ud_int.Value.HasValue)
            {
                obj = 0;
                return;
            }
            obj = ud_int.Value.Value;
        }
    }
}
