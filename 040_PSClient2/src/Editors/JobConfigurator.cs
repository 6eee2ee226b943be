/*
 * Edits one PSDBJobConfig whose XML holds parameter elements carrying xid, name and par_type
 * attributes. InitParams copies these into a dictionary keyed by xid. GetParamUIElements builds
 * one panel per parameter, tagged with it. SetParamValue reads an edited panel back into the
 * dictionary. Save writes the dictionary values into the same XML elements and persists the
 * config, turning a default config into a new non-default copy first.
 */
using PSSDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PSClient2.Editors
{
    public class JobConfigurator
    {
        private PSDBJobConfig f_job_config;
        /// <summary>
        /// Keyed by the xid attribute. InitParams and Save use the same element filter, so the keys
        /// match the elements Save writes to.
        /// </summary>
        private Dictionary<string, JobParameter> f_dic_params = new Dictionary<string, JobParameter>();

        public Guid ID => f_job_config.ID;   

        public string Name
        {
            get { return f_job_config.Name; }
            set { f_job_config.Name = value; }
        }

        /// <summary>
        /// Copied from the config at construction and not written back. Save's argument, not this
        /// property, sets the stored flag.
        /// </summary>
        public bool IsActive { get; set; }


        public string Shema => f_job_config.Shema;

        public IEnumerable<JobParameter> GetParameters() { return f_dic_params.Values; }

        /// <summary>
        /// Параметры задачи для отображения в списке
        /// </summary>
        public string ViewParameters
        {
            get
            {
                List<string> list = new List<string>();
                foreach (var par in f_dic_params.Values)
                {
                    list.Add(string.Format("{0} = {1}", par.Name, par.Value));
                }
                return string.Join("; ", list);
            }
        }



        public JobConfigurator(PSDBJobConfig job_config)
        {
            f_job_config = job_config;
            Name = job_config.Name;
            IsActive = job_config.IsActive;


            InitParams();
        }

        public void SetJobActive(bool is_active)
        {
            // Writes to the database only when the flag actually changes.
            if (f_job_config.IsActive == is_active) return;

            f_job_config.IsActive = is_active;
            f_job_config.InsertOrUpdate();
        }


        public void Save(bool is_active = true)
        {
            var doc = f_job_config.XMLSource;

            var elem_params = doc.Root.Descendants().Where(a => a.Attribute("xid") != null && a.Attribute("name") != null && a.Attribute("par_type") != null);
            foreach (var elem in elem_params)
            {
                var key = elem.Attribute("xid").Value;
                if (!f_dic_params.ContainsKey(key)) continue;

                var par = f_dic_params[key];
                // A net_protocol value lives in the element's type attribute. Other values replace
                // the element text, but only when the element has no child elements.
                if (par.Type == "net_protocol")
                {
                    elem.Attribute("type").Value = par.Value;
                }
                else if (!elem.HasElements)
                {
                    elem.Value = par.Value;
                }
            }

            f_job_config.Name = Name;
            f_job_config.XMLSource = doc;
            f_job_config.IsActive = is_active;

            // A default config is never overwritten. A copy with a new Guid and IsDefault false is
            // inserted, and the field now points at it, so later saves update the copy.
            if (f_job_config.IsDefault)
            {
                f_job_config = (PSDBJobConfig)f_job_config.CreateCopy();
                f_job_config.ID = Guid.NewGuid();
                f_job_config.IsDefault = false;
            }

            f_job_config.InsertOrUpdate();
        }

        private void InitParams()
        {
            // Add throws on a repeated xid, so each parameter element must have a distinct xid.
            f_dic_params.Clear();

            var elem_params = f_job_config.XMLSource.Root.Descendants().Where(a => a.Attribute("xid") != null && a.Attribute("name") != null && a.Attribute("par_type") != null);
            foreach (var elem in elem_params)
            {
                var par = new JobParameter()
                {
                    ID = elem.Attribute("xid").Value,
                    Name = elem.Attribute("name").Value,
                    Type = elem.Attribute("par_type").Value
                };

                if (par.Type == "net_protocol")
                {
                    par.Value = elem.Attribute("type").Value;
                }
                else if (!elem.HasElements)
                {
                    par.Value = elem.Value;
                }

                f_dic_params.Add(par.ID, par);
            }
        }


        public IEnumerable<UIElement> GetParamUIElements()
        {
            List<UIElement> parentPanels = new List<UIElement>();
            int grid_width = 255;
            int ctrl_min_width = 100;
            var dfltMargin = new Thickness(0, 5, 0, 5);

            foreach (var param in f_dic_params.Values)
            {
                var parentPanel = new StackPanel();
                parentPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                parentPanel.Tag = param;

                parentPanel.Children.Add(new TextBlock()
                {
                    Text = param.Name,
                    Width = grid_width,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                });

                // Chooses the editor by par_type. Any unlisted type gets a plain TextBox.
                if (param.Type == "int")
                {
                    var int_upd = new Xceed.Wpf.Toolkit.IntegerUpDown()
                    {
                        MinWidth = ctrl_min_width,
                        Margin = dfltMargin
                    };

                    // Starts at 0, so text that cannot be parsed shows as 0 rather than empty.
                    int_upd.Value = 0;

                    if (int.TryParse(param.Value, out int intParam))
                    {
                        int_upd.Value = intParam;
                    }

                    parentPanel.Children.Add(int_upd);
                }
                else if (param.Type == "net_protocol")
                {
                    var combo = new ComboBox()
                    {
                        MinWidth = ctrl_min_width,
                        Margin = dfltMargin
                    };

                    combo.Items.Add("TCP");
                    combo.Items.Add("UDP");

                    // The value is split on dots and its second part picks the item. Example:
                    // "x.UDP" selects UDP.
                    var clientParts = param.Value.Split('.');
                    combo.SelectedItem = clientParts[1];

                    parentPanel.Children.Add(combo);
                }
                else if (param.Type == "time")
                {
                    var timeUpd = new Xceed.Wpf.Toolkit.TimePicker()
                    {
                        MinWidth = ctrl_min_width,
                        Margin = dfltMargin
                    };

                    // Limits the picker's times to the end of the day.
                    timeUpd.EndTime = new TimeSpan(23, 59, 59);

                    if (TimeSpan.TryParse(param.Value, out TimeSpan timeParam))
                    {
                        // The stored time of day is added to today's date. Example: "06:30:00"
                        // becomes today at 06:30.
                        timeUpd.Value = DateTime.Now.Date + timeParam;
                    }

                    parentPanel.Children.Add(timeUpd);
                }
                else if (param.Type == "bool")
                {
                    var timeUpd = new CheckBox()
                    {
                        MinWidth = ctrl_min_width,
                        Margin = dfltMargin,
                        IsChecked = Convert.ToBoolean(param.Value)
                    };

                    parentPanel.Children.Add(timeUpd);
                }
                else
                {
                    var text_box = new TextBox()
                    {
                        MinWidth = 100,
                        Text = param.Value,
                        Margin = dfltMargin
                    };

                    parentPanel.Children.Add(text_box);
                }


                parentPanels.Add(parentPanel);
            }

            return parentPanels;
        }

        public void SetParamValue(UIElement uiElementPar)
        {
            // Expects a panel from GetParamUIElements, with the label at index 0, the editor at
            // index 1 and the parameter in Tag. Other elements are ignored.
            if (uiElementPar is StackPanel)
            {
                var parent = (StackPanel)uiElementPar;
                var uiElem = parent.Children[1];
                var param = (JobParameter)parent.Tag;

                if (param.Type == "int")
                {
                    var int_upd = (Xceed.Wpf.Toolkit.IntegerUpDown)uiElem;
                    // An empty editor leaves the previous value in place.
                    if (int_upd.Value != null)
                    {
                        param.Value = int_upd.Value.Value.ToString();
                    }
                }
                else if (param.Type == "net_protocol")
                {
                    var combo = (ComboBox)uiElem;
                    if (combo.SelectedItem != null)
                    {
                        // Keeps the part before the first dot and replaces the rest with the
                        // chosen protocol. Example: "x.TCP" with UDP chosen becomes "x.UDP".
                        param.Value = string.Join(".", new object[] { param.Value.Split('.')[0], combo.SelectedItem });
                    }
                }
                else if (param.Type == "time")
                {
                    var timeUpd = (Xceed.Wpf.Toolkit.TimePicker)uiElem;
                    if (timeUpd.Value != null)
                    {
                        // Stored as a time of day ("06:00:00", as the job files hold it), which
                        // TimeSpan.TryParse reads back when the editor is rebuilt in any culture.
                        param.Value = timeUpd.Value.Value.TimeOfDay.ToString();
                    }
                }
                else if (param.Type == "bool")
                {
                    var chb = (CheckBox)uiElem;
                    // A nullable bool gives "True", "False", or an empty string when unset.
                    param.Value = chb.IsChecked.ToString();
                }
                else if (uiElem is TextBox)
                {
                    var text = (TextBox)uiElem;
                    param.Value = text.Text;
                }

                // Stores the same object back under its key; Save later writes this value into the
                // XML.
                f_dic_params[param.ID] = param;
            }
        }

        public override string ToString()
        {
            // Controls that show this object without a template display the job name.
            return Name;
        }
    }
}
