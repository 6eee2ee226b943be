/*
 * Holds a flat XML reply from the server as name-to-text pairs and exposes its common status
 * fields. LoadData must run before LoadFields or the indexer, and only once per instance.
 * LoadFields throws MCXmlException when the reply does not report success.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PSNVDMacroscop
{
    public class MCXmlResponse
    {
        #region XML request

        Dictionary<String, String> f_data;

        public string QueryName { get; private set; }

        public bool Succeeded { get; private set; }

        public string QueryMsg { get; private set; }

        public DateTime QueryTimeLocal { get; private set; }

        /// <summary>
        /// Lookup by element local name. A missing field throws KeyNotFoundException naming the
        /// field instead of returning null.
        /// </summary>
        public string this[String field_name] 
        {
            get
            {
                String value;
                if(!f_data.TryGetValue(field_name, out value))
                {
                    throw new System.Collections.Generic.KeyNotFoundException(string.Format("MCXmlResponse: Поле {0} не найдено.", field_name));
                }
                return value;
            }
        }

        public String RequestString { get; set; }

        public String ResponseString { get; set; }

        /// <summary>
        /// All four common fields are assigned before the success check, so the MCXmlException's
        /// Response carries them. query_time_local is parsed with the current culture.
        /// </summary>
        public virtual void LoadFields()
        {
            QueryName = this["query_name"];
            // Success means the text "Ok" in any letter case; any other value counts as failure.
            Succeeded = this["query_result"].Equals("Ok", StringComparison.InvariantCultureIgnoreCase);
            QueryMsg = this["query_msg"];
            QueryTimeLocal = DateTime.Parse(this["query_time_local"]);

            if (!Succeeded)
            {
                string msg = QueryMsg;
                throw new MCXmlException(this, msg);
            }
        }

        /// <summary>
        /// Only the root's direct children are read, keyed by local name with their text content. A
        /// repeated element name makes Dictionary.Add throw.
        /// </summary>
        public void LoadData(XDocument doc)
        {
            if (f_data != null)
            {
                throw new InvalidOperationException("MCXmlResponse уже загружен.");
            }

            f_data = new Dictionary<string, string>();
            foreach (XElement element in doc.Root.Elements())
            {
                f_data.Add(element.Name.LocalName, element.Value);
            }
        }

        #endregion
    }
}
