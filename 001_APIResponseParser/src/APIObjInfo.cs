/*
 * Holds one object's descriptive fields as strings; ResponseParser.ParseObjInfo fills them from
 * the reply's child elements.
 */
namespace APIResponseParser
{
    public struct APIObjInfo
    {
        public string IP { get; set; }
        public string ID { get; set; }
        public string Region { get; set; }
        public string Division { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
    }
}
