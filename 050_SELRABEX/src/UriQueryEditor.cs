using System;
using System.Collections.Generic;
using System.Linq;

namespace SELRABEX
{
    /// <summary>
    /// Query part of a connection URI as name/value pairs: parsed from "?a=b&amp;c=d" (the leading '?'
    /// optional, names and values unescaped), written back as "a=b&amp;c=d" in the order the names
    /// were first set. A name that is absent reads as null.
    /// </summary>
    public sealed class UriQueryEditor
    {
        #region Private data members
        private readonly List<KeyValuePair<string, string>> f_items = new List<KeyValuePair<string, string>>();
        #endregion

        #region Constructors
        public UriQueryEditor()
        {
        }

        public UriQueryEditor(string query)
        {
            if (string.IsNullOrEmpty(query))
                return;
            if (query[0] == '?')
                query = query.Substring(1);
            foreach (string part in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string name = eq < 0 ? part : part.Substring(0, eq);
                string value = eq < 0 ? string.Empty : part.Substring(eq + 1);
                this[Unescape(name)] = Unescape(value);
            }
        }
        #endregion

        #region Public members
        public string this[string name]
        {
            get
            {
                int index = IndexOf(name);
                return index < 0 ? null : f_items[index].Value;
            }
            set
            {
                int index = IndexOf(name);
                if (value == null)
                {
                    if (index >= 0)
                        f_items.RemoveAt(index);
                }
                else if (index < 0)
                    f_items.Add(new KeyValuePair<string, string>(name, value));
                else
                    f_items[index] = new KeyValuePair<string, string>(name, value);
            }
        }

        public override string ToString()
        {
            return string.Join("&", f_items.Select(i => Uri.EscapeDataString(i.Key) + "=" + Uri.EscapeDataString(i.Value)));
        }
        #endregion

        #region Private members
        int IndexOf(string name)
        {
            return f_items.FindIndex(i => string.Equals(i.Key, name, StringComparison.OrdinalIgnoreCase));
        }

        static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
        #endregion
    }
}
