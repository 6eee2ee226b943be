/*
 * Holds one job parameter's ID, name, type and value as strings, and shows as Name.
 */
using System;
using System.Windows.Controls;

namespace PSClient2.Editors
{ 
    public struct JobParameter
    {
        public string ID;
        public string Name;
        public string Type;
        public string Value;
        public override string ToString()
        {
            return Name;
        }
    }
}
