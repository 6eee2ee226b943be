/*
 * A hand-written SOAP client for the report server's catalog service. Each public method packs its
 * arguments into an object array in the order of the service's request, passes it to the base
 * class's Invoke with the operation name, and casts the returned array back: element 0 is the
 * return value and any later elements are the out parameters. The plain classes after it are the
 * data shapes that XmlSerializer maps to the service's XML, and each one is placed in the NS
 * namespace. The address is read from the settings when an instance is made and stays as it is
 * unless Url is set on that instance.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace ReportLib.WebReference
{
    /// <summary>
    /// Client of the report server's catalog web service (ReportService2010.asmx, SOAP): the calls the installer makes.
    /// Its address is the one the settings hold.
    /// </summary>
    [WebServiceBinding(Name = "ReportingService2010Soap", Namespace = ReportingService2010.NS)]
    public class ReportingService2010 : SoapHttpClientProtocol
    {
        /// <summary>
        /// Every SOAP action below is this namespace plus "/" plus the operation name, for example
        /// NS + "/ListChildren"; the request and response elements and the data classes use it too.
        /// </summary>
        public const string NS = "http://schemas.microsoft.com/sqlserver/reporting/2010/03/01/ReportServer";

        public ReportingService2010()
        {
            // Settings.Default is one shared synchronized instance, so every client made in the
            // process starts from the same saved address.
            Url = Properties.Settings.Default.WebReference_RS2010;
        }

        /// <summary>
        /// Wrapped literal style: the arguments become child elements of an element named after the
        /// operation, in the order of the object array passed to Invoke.
        /// </summary>
        [SoapDocumentMethod(NS + "/ListChildren", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("CatalogItems")]
        public CatalogItem[] ListChildren(string ItemPath, bool Recursive)
        {
            // ListChildren has no out parameters, so only element 0 of the response, the
            // CatalogItems array, is read.
            return (CatalogItem[])Invoke("ListChildren", new object[] { ItemPath, Recursive })[0];
        }

        [SoapDocumentMethod(NS + "/CreateFolder", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ItemInfo")]
        public CatalogItem CreateFolder(string Folder, string Parent, Property[] Properties)
        {
            // Folder is the new folder's name and Parent the path it is created under; the created
            // item comes back as ItemInfo.
            return (CatalogItem)Invoke("CreateFolder", new object[] { Folder, Parent, Properties })[0];
        }

        [SoapDocumentMethod(NS + "/CreateDataSource", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ItemInfo")]
        public CatalogItem CreateDataSource(string DataSource, string Parent, bool Overwrite, DataSourceDefinition Definition, Property[] Properties)
        {
            // The argument order in the array must match the service's request: name, parent,
            // Overwrite, the connection settings and then the properties.
            return (CatalogItem)Invoke("CreateDataSource", new object[] { DataSource, Parent, Overwrite, Definition, Properties })[0];
        }

        [SoapDocumentMethod(NS + "/CreateCatalogItem", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ItemInfo")]
        public CatalogItem CreateCatalogItem(string ItemType, string Name, string Parent, bool Overwrite, [XmlElement(DataType = "base64Binary")] byte[] Definition, Property[] Properties, out Warning[] Warnings)
        {
            // Warnings is an out parameter, so it is not put in the request array; Definition is
            // sent as base64 because of the DataType on the parameter.
            object[] results = Invoke("CreateCatalogItem", new object[] { ItemType, Name, Parent, Overwrite, Definition, Properties });
            // Out values follow the return value in the response: element 1 is the Warnings array
            // and element 0 the created item.
            Warnings = (Warning[])results[1];
            return (CatalogItem)results[0];
        }

        [SoapDocumentMethod(NS + "/GetPolicies", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("Policies")]
        public Policy[] GetPolicies(string ItemPath, out bool InheritParent)
        {
            object[] results = Invoke("GetPolicies", new object[] { ItemPath });
            // InheritParent is the second value of the response, after the Policies array.
            InheritParent = (bool)results[1];
            return (Policy[])results[0];
        }

        [SoapDocumentMethod(NS + "/SetPolicies", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void SetPolicies(string ItemPath, Policy[] Policies)
        {
            // The operation returns nothing, so the result of Invoke is not read.
            Invoke("SetPolicies", new object[] { ItemPath, Policies });
        }

        [SoapDocumentMethod(NS + "/DeleteItem", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void DeleteItem(string ItemPath)
        {
            Invoke("DeleteItem", new object[] { ItemPath });
        }
    }

    /// <summary>
    /// Only these four fields are mapped; XmlSerializer skips other elements of the response.
    /// </summary>
    [XmlType(Namespace = ReportingService2010.NS)]
    public class CatalogItem
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string TypeName { get; set; }
    }

    [XmlType(Namespace = ReportingService2010.NS)]
    public class Property
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// XmlSerializer writes and reads these members by their names, so the names must match the
    /// service's values exactly.
    /// </summary>
    [XmlType(Namespace = ReportingService2010.NS)]
    public enum CredentialRetrievalEnum
    {
        Prompt,
        Store,
        Integrated,
        None
    }

    /// <summary>
    /// How the report server connects to a data source. The *Specified flags say whether the value beside them is
    /// sent.
    /// </summary>
    [XmlType(Namespace = ReportingService2010.NS)]
    public class DataSourceDefinition
    {
        public string Extension { get; set; }
        public string ConnectString { get; set; }
        public bool UseOriginalConnectString { get; set; }
        public bool OriginalConnectStringExpressionBased { get; set; }
        public CredentialRetrievalEnum CredentialRetrieval { get; set; }
        public bool WindowsCredentials { get; set; }
        public bool ImpersonateUser { get; set; }
        /// <summary>
        /// XmlSerializer sends ImpersonateUser only when this flag is true; the flag itself is
        /// never serialized.
        /// </summary>
        [XmlIgnore]
        public bool ImpersonateUserSpecified { get; set; }
        public string Prompt { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// Same pattern for Enabled: leave it false and Enabled is left out of the request.
        /// </summary>
        [XmlIgnore]
        public bool EnabledSpecified { get; set; }
    }

    /// <summary>
    /// Returned by CreateCatalogItem beside the created item; every field is kept as the text the
    /// service sends.
    /// </summary>
    [XmlType(Namespace = ReportingService2010.NS)]
    public class Warning
    {
        public string Code { get; set; }
        public string Severity { get; set; }
        public string ObjectName { get; set; }
        public string ObjectType { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The roles a user or group has on an item.
    /// </summary>
    [XmlType(Namespace = ReportingService2010.NS)]
    public class Policy
    {
        public string GroupUserName { get; set; }
        public Role[] Roles { get; set; }
    }

    [XmlType(Namespace = ReportingService2010.NS)]
    public class Role
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
