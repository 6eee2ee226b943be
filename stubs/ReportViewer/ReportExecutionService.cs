// Stands in for ReportViewer's client of the report server's execution web service (ReportExecution2005.asmx, SOAP).
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Microsoft.Reporting.WinForms.Internal.Soap.ReportingServices2005.Execution
{
    /// <summary>
    /// One execution of a report on the server: LoadReport opens it and returns its ID in the execution header, which
    /// the later calls send back.
    /// </summary>
    [WebServiceBinding(Name = "ReportExecutionServiceSoap", Namespace = ReportExecutionService.NS)]
    public class ReportExecutionService : SoapHttpClientProtocol
    {
        public const string NS = "http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices";

        public ExecutionHeader ExecutionHeaderValue { get; set; }

        [SoapHeader("ExecutionHeaderValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod(NS + "/LoadReport", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("executionInfo")]
        public ExecutionInfo LoadReport(string Report, string HistoryID)
        {
            return (ExecutionInfo)Invoke("LoadReport", new object[] { Report, HistoryID })[0];
        }

        [SoapHeader("ExecutionHeaderValue")]
        [SoapDocumentMethod(NS + "/SetExecutionParameters", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("executionInfo")]
        public ExecutionInfo SetExecutionParameters(ParameterValue[] Parameters, string ParameterLanguage)
        {
            return (ExecutionInfo)Invoke("SetExecutionParameters", new object[] { Parameters, ParameterLanguage })[0];
        }

        [SoapHeader("ExecutionHeaderValue")]
        [SoapDocumentMethod(NS + "/Render", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Result", DataType = "base64Binary")]
        public byte[] Render(string Format, string DeviceInfo, out string Extension, out string MimeType, out string Encoding, out Warning[] Warnings, out string[] StreamIds)
        {
            object[] results = Invoke("Render", new object[] { Format, DeviceInfo });
            Extension = (string)results[1];
            MimeType = (string)results[2];
            Encoding = (string)results[3];
            Warnings = (Warning[])results[4];
            StreamIds = (string[])results[5];
            return (byte[])results[0];
        }

        [SoapHeader("ExecutionHeaderValue")]
        [SoapDocumentMethod(NS + "/GetExecutionInfo", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("executionInfo")]
        public ExecutionInfo GetExecutionInfo()
        {
            return (ExecutionInfo)Invoke("GetExecutionInfo", new object[0])[0];
        }
    }

    [XmlType(Namespace = ReportExecutionService.NS)]
    [XmlRoot(Namespace = ReportExecutionService.NS, IsNullable = false)]
    public class ExecutionHeader : SoapHeader
    {
        public string ExecutionID { get; set; }
    }

    /// <summary>
    /// Only four fields of the execution info are kept here, while the report server's own
    /// ExecutionInfo also reports such things as the report's parameters, data source prompts,
    /// history ID and page settings; XmlSerializer skips reply elements it has no member for, so
    /// those values are dropped when a reply is read.
    /// </summary>
    [XmlType(Namespace = ReportExecutionService.NS)]
    public class ExecutionInfo
    {
        public string ExecutionID { get; set; }
        public string ReportPath { get; set; }
        public bool HasDocumentMap { get; set; }
        public int NumPages { get; set; }
    }

    [XmlType(Namespace = ReportExecutionService.NS)]
    public class ParameterValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Label { get; set; }
    }

    [XmlType(Namespace = ReportExecutionService.NS)]
    public class Warning
    {
        public string Code { get; set; }
        public string Severity { get; set; }
        public string ObjectName { get; set; }
        public string ObjectType { get; set; }
        public string Message { get; set; }
    }
}
