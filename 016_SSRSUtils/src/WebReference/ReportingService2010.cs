using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace SSRSUtils.WebReference
{
    /// <summary>
    /// Client of the report server's catalog web service (ReportService2010.asmx, SOAP): the calls this library makes.
    /// </summary>
    [WebServiceBinding(Name = "ReportingService2010Soap", Namespace = ReportingService2010.NS)]
    public class ReportingService2010 : SoapHttpClientProtocol
    {
        public const string NS = "http://schemas.microsoft.com/sqlserver/reporting/2010/03/01/ReportServer";

        /// <summary>
        /// The items of a folder (with Recursive, of its subfolders too).
        /// </summary>
        [SoapDocumentMethod(NS + "/ListChildren", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("CatalogItems")]
        public CatalogItem[] ListChildren(string ItemPath, bool Recursive)
        {
            return (CatalogItem[])Invoke("ListChildren", new object[] { ItemPath, Recursive })[0];
        }
    }

    /// <summary>
    /// An item of the report server's catalog: a folder, a report, a data source.
    /// </summary>
    [XmlType(Namespace = ReportingService2010.NS)]
    public class CatalogItem
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string TypeName { get; set; }
    }
}
