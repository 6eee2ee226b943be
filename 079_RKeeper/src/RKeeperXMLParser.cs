/*
 * Splits text holding one or more concatenated R-Keeper documents into self-contained Document
 * blocks, and reads trimmed element and attribute values, returning "" for anything missing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace RKeeper
{
    public class RKeeperXMLParser
    {
        public const string OPEN_BLOCK_SIGN = "<Document";
        public const string CLOSE_BLOCK_SIGN = "</Document>";
        public const string BEGIN_DECLARATION_SIGN = "<?xml";

        public string[] Blocks { get; private set; }

        private string xml_source;

        public RKeeperXMLParser(string xml_source)
        {
            this.xml_source = xml_source;
            GetBlocks();
        }

        public string GetAttrValue(XElement element, string attribute_name)
        {
            if (element.Attribute(attribute_name) == null) return "";
            return element.Attribute(attribute_name).Value;
        }
        /// <summary>
        /// A null parent or a missing child gives "" rather than null.
        /// </summary>
        public string GetElementValue(XElement root, string element_name)
        {
            if (root == null) return "";
            if (root.Element(element_name) == null) return "";
            return root.Element(element_name).Value.Trim();
        }

        /// <summary>
        /// Splits on the close tag and drops only the first empty piece, which is the one after a
        /// final close tag. For each piece it strips a leading XML declaration and anything before
        /// "&lt;Document", then puts the close tag back. For example, "&lt;?xml
        /// version=\"1.0\"?&gt;&lt;Document a=\"1\"&gt;x" becomes "&lt;Document
        /// a=\"1\"&gt;x&lt;/Document&gt;".
        /// </summary>
        private void GetBlocks()
        {
            Blocks = xml_source.Split(new string[] { CLOSE_BLOCK_SIGN }, System.StringSplitOptions.None);

            List<string> list = new List<string>(Blocks);
            list.Remove("");
            Blocks = list.ToArray();

            int blocks_count = Blocks.Count();

            for (int i = 0; i < blocks_count; ++i)
            {
                string current_block = Blocks[i].Trim();
                bool start_with = current_block.StartsWith(BEGIN_DECLARATION_SIGN);
                if (start_with)
                {
                    Blocks[i] = current_block.Remove(0, current_block.IndexOf('>') + 1).Trim() + CLOSE_BLOCK_SIGN;
                }
                else
                {
                    Blocks[i] = current_block + CLOSE_BLOCK_SIGN;
                }

                current_block = Blocks[i];
                if (!current_block.StartsWith(OPEN_BLOCK_SIGN) && current_block.Contains(OPEN_BLOCK_SIGN))
                {
                    Blocks[i] = current_block.Remove(0, current_block.IndexOf(OPEN_BLOCK_SIGN));
                }
            }
        }
    }
}
