using System;

namespace SSRSUtils
{
    /// <summary>
    /// The rendering format of a report; the name, upper-cased, is the report server's format name. The order is the
    /// order of the format list in the delivery settings, which take the list's index as the value.
    /// </summary>
    public enum ReportExtension
    {
        PDF,
        EXCEL,
        WORD
    }

    /// <summary>
    /// The type of a report parameter, as ReportConfig.xml names it: a date, a whole number or intervals of numbers
    /// (the three kinds of value ReportLib's parameter controls edit).
    /// </summary>
    public enum RepParamType
    {
        DateTime,
        Integer,
        Interval
    }

    /// <summary>
    /// A report parameter with its value; the value's text is what the report server receives.
    /// </summary>
    public struct Parameter
    {
        public String Name { get; set; }
        public RepParamType RType { get; set; }
        public object Value { get; set; }
    }
}
