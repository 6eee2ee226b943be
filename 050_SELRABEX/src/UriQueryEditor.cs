using System;
using System.Collections.Generic;
using System.Linq;

namespace SELRABEX
{
    /// <summary>
    /// Reads and builds the query part of a URI ("a=1&amp;b=2"); names keep their order, values are
    /// escaped. ToString gives the query without the leading '?', as UriBuilder.Query expects.
    /// </summary>
    public class UriQueryEditor
    {
        List<KeyValuePair<string, string>> f_items = new List<KeyValuePair<string, string>>();

        public UriQueryEditor()
        {
        }

        /// <summary>
        /// query may start with '?', as Uri.Query gives it.
        /// </summary>
        public UriQueryEditor(string query)
        {
            if (string.IsNullOrEmpty(query))
                return;
            foreach (string part in query.TrimStart('?').Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string name = Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq));
                string value = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' '));
                this[name] = value;
            }
        }

        /// <summary>
        /// null when the name is absent; setting null removes the name.
        /// </summary>
        public string this[string name]
        {
            get
            {
                int i = f_items.FindIndex(p => p.Key == name);
                return i < 0 ? null : f_items[i].Value;
            }
            set
            {
                int i = f_items.FindIndex(p => p.Key == name);
                if (value == null)
                {
                    if (i >= 0)
                        f_items.RemoveAt(i);
                }
                else if (i < 0)
                    f_items.Add(new KeyValuePair<string, string>(name, value));
                else
                    f_items[i] = new KeyValuePair<string, string>(name, value);
            }
        }

        public override string ToString()
        {
            return string.Join("&", f_items.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }
    }
}
