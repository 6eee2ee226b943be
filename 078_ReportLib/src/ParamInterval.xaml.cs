/*
 * WPF filter control that collects up to three numeric ranges, each typed in a pair of text boxes.
 * On each text change the handler strips characters that are not digits, enables a pair only when
 * the pair before it is complete, and shows a bracketed preview of the ranges in a label.
 * GetValueParameter rebuilds the same preview and turns it into a semicolon-separated string for
 * the report parameter.
 */
using System.Windows.Controls;

namespace ReportLib
{
    /// <summary>
    /// Логика взаимодействия для ParamInterval.xaml
    /// </summary>
    public partial class ParamInterval : UserControl, IFilterControl
    {
        private string f_par_name;

        public ParamInterval(string par_name)
        {
            f_par_name = par_name;
            
            InitializeComponent();
        }

        private void txt_i1_TextChanged(object sender, TextChangedEventArgs e)
        {
            string s = (sender as TextBox).Text;
            string s253 = "";

            // int.TryParse accepts a whole number such as -5 as it is; otherwise only single
            // characters that parse as digits are kept, so 1a2 becomes 12.
            if (!StringIsDigit(s))
            {
                foreach (char item in s)
                {
                    if (StringIsDigit(item.ToString()))
                    {
                        s253 += item.ToString();
                    }
                }
                (sender as TextBox).Text = s253;
            }

            EnabledTxtRefresh();

            lbl_interv.Content = int1() + int2() + int3();
        }
        private bool StringIsDigit(string str)
        {
            int n;
            if (int.TryParse(str, out n))
            {
                return true;
            }
            return false;
        }

        private void EnabledTxtRefresh()
        {
            bool bl;
            // Pair two is enabled only when both boxes of pair one hold text, and pair three only
            // when pair two is full as well; clearing pair one disables both later pairs.
            if (txt_i1.Text == "" || txt_i11.Text == "")
            {
                txt_i2.IsEnabled
                    = txt_i21.IsEnabled
                    = txt_i3.IsEnabled
                    = txt_i31.IsEnabled = bl = false;
                return;
            }
            else
            {
                txt_i2.IsEnabled = txt_i21.IsEnabled = bl = true;
            }

            if (txt_i2.Text == "" || txt_i21.Text == "")
            {
                txt_i3.IsEnabled = txt_i31.IsEnabled = bl = false;
                return;
            }
            else
            {
                txt_i3.IsEnabled = txt_i31.IsEnabled = bl = true;
            }
        }

        private string int1()
        {
            // A lower bound with no upper bound is shown as [> value].
            if (txt_i1.Text == "") return "";
            if (txt_i11.Text != "")
            {
                return "[" + txt_i1.Text + " - " + txt_i11.Text + "]    ";
            }
            else
            {
                return "[> " + txt_i1.Text + "]    ";
            }
        }

        private string int2()
        {
            // Text left in a disabled pair is ignored, so an incomplete earlier pair hides the
            // later ranges.
            if (txt_i2.Text == "" || !txt_i2.IsEnabled) return "";
            if (txt_i21.Text != "")
            {
                return "[" + txt_i2.Text + " - " + txt_i21.Text + "]    ";
            }
            else
            {
                return "[> " + txt_i2.Text + "]    ";
            }
        }

        private string int3()
        {
            if (txt_i3.Text == "" || !txt_i3.IsEnabled) return "";
            if (txt_i31.Text != "")
            {
                return "[" + txt_i3.Text + " - " + txt_i31.Text + "]    ";
            }
            else
            {
                return "[> " + txt_i3.Text + "]    ";
            }
        }

        public void GetValueParameter(out object obj)
        {
            // Brackets and spaces are removed and each closing bracket becomes a separator, e.g.
            // [1 - 5]    [> 10] gives 1-5;>10 once the trailing semicolon is trimmed.
            obj =
                (int1() + int2() + int3()).Replace("[", "").Replace(" ", "").Replace("]", ";").TrimEnd(new char[] { ';' });
        }

        public string Param_Name
        {
            get
            {
                return f_par_name;
            }
        }

        public TypesFilters FType
        {
            get
            {
                return TypesFilters.interval;
            }
        }
    }
}
