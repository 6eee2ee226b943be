/*
 * Marks a member with the type of control, caption, table and parameters to use for it. Every
 * constructor argument is optional. Caption can only be given through the constructor, while the
 * other values can also be set as named attribute properties.
 */
using System;

namespace PSBase
{
    public class PSControlGenerateAttribute : Attribute
    {
        public string Caption { get; private set; }

        public PSControlType ControlType { get; set; }
        
        public string Table { get; set; }
        
        public object[] Parameters { get; set; }

        public PSControlGenerateAttribute(PSControlType control_type = PSControlType.Auto, string caption = null, string table = null, object[] pars = null)
        {
            ControlType = control_type;
            Caption = caption;
            Table = table;
            Parameters = pars;
        }
    }
}
