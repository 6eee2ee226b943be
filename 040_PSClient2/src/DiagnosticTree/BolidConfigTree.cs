/*
 * Plain data holders for a configuration tree. BolidConfigTree names a tree and its source and
 * holds top-level DeviceTreeElement nodes in an observable collection, while BolidTreeElement is a
 * recursive node whose FormatView builds a one-line display label.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PSClient2.DiagnosticTree
{
    public class BolidConfigTree
    {
        public string Name { get; set; }
        public string Source { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<DeviceTreeElement> Elements { get; set; } = new System.Collections.ObjectModel.ObservableCollection<DeviceTreeElement>();

        public override string ToString()
        {
            // Yields "Name [Source]"; a null Name or Source leaves that segment empty.
            return string.Format("{0} [{1}]", Name, Source);
        }
    }

    public class BolidTreeElement
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int ModbusID { get; set; }
        public List<BolidTreeElement> Elements { get; set; } = new List<BolidTreeElement>();
        public int Count { get { return Elements.Count(); } }

        public string FormatView
        {
            get
            {
                string str = "";
                // A zero or negative ModbusID omits the angle-bracket prefix, so the label then
                // starts with a space. Example: ModbusID 5, ID 3, Name "A" and two children give
                // "<5> [3] A (2)".
                if (ModbusID > 0)
                    str = string.Format("<{0}>", ModbusID);
                str += string.Format(" [{0}] {1}", ID, Name);
                if (Elements.Count() > 0)
                    str += string.Format(" ({0})", Elements.Count());
                return str;
            }
        }
    }
}
