// Stands in for Microsoft.Reporting.WinForms.LocalReport (ReportViewer, not served): the RDLC definition it is given, its parameters and data sources, rendered as plain tables (HTML, or PDF through PdfSharpCore).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// A report processed on this machine; the definition is the RDLC (XML) text it was loaded from.
    /// Rendering lays out the body's text boxes and tables in order, the plainest form: no page layout, no styles.
    /// </summary>
    public class LocalReport
    {
        /// <summary>
        /// The loaded report definition, null until one is loaded.
        /// </summary>
        private XDocument f_definition;

        private readonly Dictionary<string, ReportParameter> f_parameters = new Dictionary<string, ReportParameter>();

        public LocalReport()
        {
            DataSources = new ReportDataSourceCollection();
        }

        public ReportDataSourceCollection DataSources { get; private set; }

        public void LoadReportDefinition(Stream report)
        {
            if (report == null)
                throw new ArgumentNullException("report");
            f_definition = XDocument.Load(report);
            f_parameters.Clear();
        }

        public void SetParameters(ReportParameter parameter)
        {
            SetParameters(new[] { parameter });
        }

        /// <summary>
        /// Every parameter must be declared in the definition's ReportParameters.
        /// </summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters");
            var declared = new HashSet<string>(Elements(CheckDefinition().Root, "ReportParameters", "ReportParameter").Select(i => (string)i.Attribute("Name")));
            foreach (var i in parameters)
            {
                if (!declared.Contains(i.Name))
                    throw new ArgumentException(string.Format("An attempt was made to set a report parameter '{0}' that is not defined in this report.", i.Name));
                f_parameters[i.Name] = i;
            }
        }

        /// <summary>
        /// Renders the report as a table document: "EXCEL" and "WORD" give an HTML document, which both programs open;
        /// "PDF" gives the same lines and tables as a PDF document.
        /// </summary>
        public byte[] Render(string format)
        {
            var root = CheckDefinition().Root;
            bool pdf = string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase);
            if (!pdf && !string.Equals(format, "EXCEL", StringComparison.OrdinalIgnoreCase) && !string.Equals(format, "WORD", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException(string.Format("Формат {0} не поддерживается.", format));

            // The body's items in order: a text box is one line (null rows), a table its rows of cells.
            var items = new List<KeyValuePair<string, List<string[]>>>();
            foreach (var item in Elements(root, "Body", "ReportItems").SelectMany(i => i.Elements()))
            {
                if (item.Name.LocalName == "Textbox")
                    items.Add(new KeyValuePair<string, List<string[]>>(TextOf(item, null, null), null));
                else if (item.Name.LocalName == "Tablix")
                    items.Add(new KeyValuePair<string, List<string[]>>(null, TableRows(root, item)));
            }
            return pdf ? PdfDocumentOf(items) : HtmlDocumentOf(items);
        }

        #region Rendering

        private static byte[] HtmlDocumentOf(List<KeyValuePair<string, List<string[]>>> items)
        {
            var html = new StringBuilder("<html><head><meta charset=\"utf-8\"></head><body>\n");
            foreach (var item in items)
            {
                if (item.Value == null)
                    html.AppendFormat("<p>{0}</p>\n", Encode(item.Key));
                else
                {
                    html.Append("<table border=\"1\">\n");
                    foreach (var row in item.Value)
                        AppendRow(html, row);
                    html.Append("</table>\n");
                }
            }
            html.Append("</body></html>\n");
            return Encoding.UTF8.GetBytes(html.ToString());
        }

        /// <summary>
        /// A4 pages of text lines and tables with their cells' borders (columns of equal width), in a font of this
        /// machine with Cyrillic letters.
        /// </summary>
        private static byte[] PdfDocumentOf(List<KeyValuePair<string, List<string[]>>> items)
        {
            const double margin = 40, line = 16;
            var font = new XFont(PDF_FONT, 9, XFontStyle.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
            using (var document = new PdfDocument())
            {
                PdfPage page = null;
                XGraphics gfx = null;
                double y = 0;
                Action next_line = () =>
                {
                    if (page == null || y + line > page.Height.Point - margin)
                    {
                        if (gfx != null)
                            gfx.Dispose();
                        page = document.AddPage();
                        page.Size = PdfSharpCore.PageSize.A4;
                        gfx = XGraphics.FromPdfPage(page);
                        y = margin;
                    }
                };
                foreach (var item in items)
                {
                    var rows = item.Value ?? new List<string[]> { new[] { item.Key } };
                    foreach (var row in rows)
                    {
                        next_line();
                        double width = (page.Width.Point - 2 * margin) / Math.Max(1, row.Length);
                        for (int i = 0; i < row.Length; i++)
                        {
                            var cell = new XRect(margin + i * width, y, width, line);
                            if (item.Value != null)
                                gfx.DrawRectangle(XPens.Black, cell);
                            gfx.DrawString(row[i], font, XBrushes.Black, new XRect(cell.X + 2, cell.Y, cell.Width - 4, cell.Height), XStringFormats.CenterLeft);
                        }
                        y += line;
                    }
                    y += line / 2;
                }
                if (page == null)
                    document.AddPage();
                if (gfx != null)
                    gfx.Dispose();
                using (var stream = new MemoryStream())
                {
                    document.Save(stream, false);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// The font of the PDF output: DejaVu Sans (Debian's fonts-dejavu-core), which has Cyrillic letters.
        /// </summary>
        private const string PDF_FONT = "DejaVu Sans";

        /// <summary>
        /// Rows whose row hierarchy member has a group repeat for every record of the table's data set; the others are
        /// shown once.
        /// </summary>
        private List<string[]> TableRows(XElement root, XElement tablix)
        {
            string data_set = (string)Child(tablix, "DataSetName");
            var fields = Elements(root, "DataSets", "DataSet").Where(i => (string)i.Attribute("Name") == data_set)
                .SelectMany(i => Elements(i, "Fields", "Field"))
                .ToDictionary(i => (string)i.Attribute("Name"), i => (string)Child(i, "DataField"));
            var members = Elements(tablix, "TablixRowHierarchy", "TablixMembers", "TablixMember").ToArray();
            var rows = Elements(tablix, "TablixBody", "TablixRows", "TablixRow").ToArray();

            var result = new List<string[]>();
            for (int i = 0; i < rows.Length; i++)
            {
                var cells = Elements(rows[i], "TablixCells", "TablixCell").Select(c => c.Descendants().First(d => d.Name.LocalName == "Textbox")).ToArray();
                if (i < members.Length && Child(members[i], "Group") != null)
                {
                    foreach (var record in GetRecords(data_set))
                        result.Add(cells.Select(c => TextOf(c, record, fields)).ToArray());
                }
                else
                    result.Add(cells.Select(c => TextOf(c, null, null)).ToArray());
            }
            return result;
        }

        private static void AppendRow(StringBuilder html, IEnumerable<string> cells)
        {
            html.Append("<tr>");
            foreach (var i in cells)
                html.AppendFormat("<td>{0}</td>", Encode(i));
            html.Append("</tr>\n");
        }

        /// <summary>
        /// Only the markup characters are escaped: the text stays readable in the UTF-8 document.
        /// </summary>
        private static string Encode(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }

        private IEnumerable GetRecords(string data_set)
        {
            var source = DataSources.FirstOrDefault(i => i.Name == data_set);
            if (source == null)
                throw new InvalidOperationException(string.Format("A data source instance has not been supplied for the data source '{0}'.", data_set));
            if (source.Value is DataTable)
                return ((DataTable)source.Value).Rows;
            return (IEnumerable)source.Value ?? new object[0];
        }

        /// <summary>
        /// A text box's value: literal text, =Fields!Name.Value of the current record or =Parameters!Name.Value.
        /// </summary>
        private string TextOf(XElement textbox, object record, Dictionary<string, string> fields)
        {
            var sb = new StringBuilder();
            foreach (var value in textbox.Descendants().Where(i => i.Name.LocalName == "Value"))
            {
                string expr = value.Value;
                if (!expr.StartsWith("="))
                    sb.Append(expr);
                else if (expr.StartsWith("=Fields!") && expr.EndsWith(".Value") && record != null)
                    sb.Append(Format(FieldValue(record, fields[expr.Substring(8, expr.Length - 14)])));
                else if (expr.StartsWith("=Parameters!") && expr.EndsWith(".Value"))
                {
                    ReportParameter p;
                    if (f_parameters.TryGetValue(expr.Substring(12, expr.Length - 18), out p))
                        sb.Append(string.Join(", ", p.Values.Cast<string>()));
                }
                else
                    throw new NotSupportedException(string.Format("Выражение {0} не поддерживается.", expr));
            }
            return sb.ToString();
        }

        private static object FieldValue(object record, string data_field)
        {
            if (record is DataRow)
                return ((DataRow)record)[data_field];
            var property = record.GetType().GetProperty(data_field);
            if (property == null)
                throw new InvalidOperationException(string.Format("The field '{0}' is not a property of {1}.", data_field, record.GetType()));
            return property.GetValue(record, null);
        }

        private static string Format(object value)
        {
            return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        #endregion

        #region Definition

        private XDocument CheckDefinition()
        {
            if (f_definition == null)
                throw new InvalidOperationException("The report definition for report has not been specified.");
            return f_definition;
        }

        /// <summary>
        /// RDLC elements stand in the schema's namespace (2005, 2008 or 2010): they are matched by local name.
        /// </summary>
        private static XElement Child(XElement element, string name)
        {
            return element.Elements().FirstOrDefault(i => i.Name.LocalName == name);
        }

        private static IEnumerable<XElement> Elements(XElement element, params string[] path)
        {
            IEnumerable<XElement> items = new[] { element };
            for (int i = 0; i < path.Length; i++)
            {
                string name = path[i];
                items = items.SelectMany(e => e.Elements().Where(c => c.Name.LocalName == name));
            }
            return items;
        }

        #endregion
    }

    /// <summary>
    /// A parameter's values given to a report, as text.
    /// </summary>
    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new System.Collections.Specialized.StringCollection();
            Values.Add(value);
        }

        public string Name { get; set; }

        public System.Collections.Specialized.StringCollection Values { get; private set; }
    }

    /// <summary>
    /// The records of a data set, by the data set's name: an enumerable of objects (their properties are the
    /// fields) or a DataTable.
    /// </summary>
    public class ReportDataSource
    {
        public ReportDataSource(string name, object dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public sealed class ReportDataSourceCollection : Collection<ReportDataSource>
    {
    }
}
