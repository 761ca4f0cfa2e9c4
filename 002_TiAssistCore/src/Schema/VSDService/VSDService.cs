using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace TiAssist.Core.Schema.VSDService
{

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/vsds/VSDService/v5.2")]
    public class ReadVSD
    {

        private string ehcHandleField;

        private string hpcHandleField;

        private bool performOnlineCheckField;

        private bool readOnlineReceiptField;

        private ContextType contextField;

        /// <remarks/>
        public string EhcHandle
        {
            get
            {
                return this.ehcHandleField;
            }
            set
            {
                this.ehcHandleField = value;
            }
        }

        /// <remarks/>
        public string HpcHandle
        {
            get
            {
                return this.hpcHandleField;
            }
            set
            {
                this.hpcHandleField = value;
            }
        }

        /// <remarks/>
        public bool PerformOnlineCheck
        {
            get
            {
                return this.performOnlineCheckField;
            }
            set
            {
                this.performOnlineCheckField = value;
            }
        }

        /// <remarks/>
        public bool ReadOnlineReceipt
        {
            get
            {
                return this.readOnlineReceiptField;
            }
            set
            {
                this.readOnlineReceiptField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(IsNullable = true, Namespace = "http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context
        {
            get
            {
                return this.contextField;
            }
            set
            {
                this.contextField = value;
            }
        }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/vsds/VSDService/v5.2")]
    public class ReadVSDResponse
    {

        private string persoenlicheVersichertendatenField;

        private string allgemeineVersicherungsdatenField;

        private string geschuetzteVersichertendatenField;

        private VSD_StatusType vSD_StatusField;

        private string pruefungsnachweisField;

        /// <remarks/>
        public string PersoenlicheVersichertendaten
        {
            get
            {
                return this.persoenlicheVersichertendatenField;
            }
            set
            {
                this.persoenlicheVersichertendatenField = value;
            }
        }

        /// <remarks/>
        public string AllgemeineVersicherungsdaten
        {
            get
            {
                return this.allgemeineVersicherungsdatenField;
            }
            set
            {
                this.allgemeineVersicherungsdatenField = value;
            }
        }

        /// <remarks/>
        public string GeschuetzteVersichertendaten
        {
            get
            {
                return this.geschuetzteVersichertendatenField;
            }
            set
            {
                this.geschuetzteVersichertendatenField = value;
            }
        }

        /// <remarks/>
        public VSD_StatusType VSD_Status
        {
            get
            {
                return this.vSD_StatusField;
            }
            set
            {
                this.vSD_StatusField = value;
            }
        }

        /// <remarks/>
        public string Pruefungsnachweis
        {
            get
            {
                return this.pruefungsnachweisField;
            }
            set
            {
                this.pruefungsnachweisField = value;
            }
        }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://ws.gematik.de/conn/ConnectorContext/v2.0")]
    public class ContextType
    {

        private string mandantIdField;

        private string clientSystemIdField;

        private string workplaceIdField;

        private string userIdField;

        /// <remarks/>
        [XmlElementAttribute(IsNullable = true, Namespace = "http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string MandantId
        {
            get
            {
                return this.mandantIdField;
            }
            set
            {
                this.mandantIdField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(IsNullable = true, Namespace = "http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string ClientSystemId
        {
            get
            {
                return this.clientSystemIdField;
            }
            set
            {
                this.clientSystemIdField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(IsNullable = true, Namespace = "http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string WorkplaceId
        {
            get
            {
                return this.workplaceIdField;
            }
            set
            {
                this.workplaceIdField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(IsNullable = true, Namespace = "http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string UserId
        {
            get
            {
                return this.userIdField;
            }
            set
            {
                this.userIdField = value;
            }
        }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://ws.gematik.de/conn/vsds/VSDService/v5.2")]
    public class VSD_StatusType
    {

        private string statusField;

        private System.DateTime timestampField;

        private string versionField;

        /// <remarks/>
        public string Status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }

        /// <remarks/>
        public System.DateTime Timestamp
        {
            get
            {
                return this.timestampField;
            }
            set
            {
                this.timestampField = value;
            }
        }

        /// <remarks/>
        public string Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }
    }

    /// <remarks/>
    [XmlRootAttribute(ElementName = "PN", Namespace = "http://ws.gematik.de/fa/vsdm/pnw/v1.0")]
    public class Pruefungsnachweis
    {
        [XmlElement(ElementName = "TS", Namespace = "http://ws.gematik.de/fa/vsdm/pnw/v1.0")]
        public string TS { get; set; }
        [XmlElement(ElementName = "E", Namespace = "http://ws.gematik.de/fa/vsdm/pnw/v1.0")]
        public string E { get; set; }
        [XmlElement(ElementName = "EC", Namespace = "http://ws.gematik.de/fa/vsdm/pnw/v1.0")]
        public string EC { get; set; }
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
        [XmlAttribute(AttributeName = "CDM_VERSION")]
        public string CDM_VERSION { get; set; }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name = "VSDServicePortBinding", Namespace = "http://ws.gematik.de/conn/vsds/VSDService/v5.2")]
    public class VSDService : System.Web.Services.Protocols.SoapHttpClientProtocol
    {

        private System.Threading.SendOrPostCallback ReadVSDOperationCompleted;

        public VSDService(string endpoint)
        {
            this.Url = endpoint;
        }

        /// <remarks/>
        public event ReadVSDCompletedEventHandler ReadVSDCompleted;

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://ws.gematik.de/conn/vsds/VSDService/v6.0#ReadVSD", ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare, Use = System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: XmlElementAttribute("ReadVSDResponse", Namespace = "http://ws.gematik.de/conn/vsds/VSDService/v5.2")]
        public ReadVSDResponse ReadVSD([XmlElementAttribute("ReadVSD", Namespace = "http://ws.gematik.de/conn/vsds/VSDService/v5.2")] ReadVSD ReadVSD1)
        {
            return (ReadVSDResponse)this.Invoke("ReadVSD", new object[] {
                        ReadVSD1})[0];
        }

        /// <remarks/>
        public System.IAsyncResult BeginReadVSD(ReadVSD ReadVSD1, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("ReadVSD", new object[] {
                        ReadVSD1}, callback, asyncState);
        }

        /// <remarks/>
        public ReadVSDResponse EndReadVSD(System.IAsyncResult asyncResult)
        {
            return (ReadVSDResponse)this.EndInvoke(asyncResult)[0];
        }

        /// <remarks/>
        public void ReadVSDAsync(ReadVSD ReadVSD1)
        {
            this.ReadVSDAsync(ReadVSD1, null);
        }

        /// <remarks/>
        public void ReadVSDAsync(ReadVSD ReadVSD1, object userState)
        {
            if ((this.ReadVSDOperationCompleted == null))
            {
                this.ReadVSDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReadVSDOperationCompleted);
            }
            this.InvokeAsync("ReadVSD", new object[] {
                        ReadVSD1}, this.ReadVSDOperationCompleted, userState);
        }

        private void OnReadVSDOperationCompleted(object arg)
        {
            if ((this.ReadVSDCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReadVSDCompleted(this, new ReadVSDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        public new void CancelAsync(object userState)
        {
            base.CancelAsync(userState);
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    public delegate void ReadVSDCompletedEventHandler(object sender, ReadVSDCompletedEventArgs e);

    /// <remarks/>
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public class ReadVSDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal ReadVSDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public ReadVSDResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((ReadVSDResponse)(this.results[0]));
            }
        }
    }
}
