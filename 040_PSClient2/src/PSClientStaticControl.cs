using System;
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel;

using PSClientIntrf;
using PSClientBase;
using PSDecoding;
using LORSAVIO;
using PSSDB;
using PSDeviceIntrf;
using PSClient2;

namespace PSClient2
{
    public enum SeachMode { Search, Statistic }
    public enum CameraControlMode { Empty, Live, Archive }
    public enum CameraControlParent { Standart, Violation, Finder }
    public enum VideoMode { None, Live, Archive }
    public enum FilterType { Equals, Range }
    public enum ControlEventType { Close, Dublicate } 
    public delegate void ControlEvent(FilterContainer control, ControlEventType type);
    internal delegate void NotificationDelegateHandler(object state);
    interface IPSTabControl
    {
        void Closing(object sender, System.ComponentModel.CancelEventArgs e, bool is_active);
    }
    public enum CheckMode { Preview, Next }
    interface IObjectProcessor
    {
        void ProcessObject(object obj);
    }
    interface IFirstLast
    {
        TitlerItem First { get; }
        TitlerItem Last { get; }

    }
}

namespace PSClient2.LoginService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://schemas.microsoft.com/2006/04/mex", ConfigurationName="LoginService.IMetadataExchange")]
    public interface IMetadataExchange
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://schemas.xmlsoap.org/ws/2004/09/transfer/Get", ReplyAction="http://schemas.xmlsoap.org/ws/2004/09/transfer/GetResponse")]
        System.ServiceModel.Channels.Message Get(System.ServiceModel.Channels.Message request);
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://schemas.xmlsoap.org/ws/2004/09/transfer/Get", ReplyAction="http://schemas.xmlsoap.org/ws/2004/09/transfer/GetResponse")]
        System.IAsyncResult BeginGet(System.ServiceModel.Channels.Message request, System.AsyncCallback callback, object asyncState);
        System.ServiceModel.Channels.Message EndGet(System.IAsyncResult result);
    }
}
