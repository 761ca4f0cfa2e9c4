#pragma warning disable 1591

namespace TiAssist.Core.Schema.CardService {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public class GetPinStatus {

        private string cardHandleField;

        private string pinTypField;

        private ContextType contextField;

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string CardHandle {
            get {
                return this.cardHandleField;
            }
            set {
                this.cardHandleField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
        public string PinTyp {
            get {
                return this.pinTypField;
            }
            set {
                this.pinTypField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context {
            get {
                return this.contextField;
            }
            set {
                this.contextField = value;
            }
        }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public class VerifyPin {

        private string cardHandleField;

        private string pinTypField;

        private ContextType contextField;

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string CardHandle {
            get {
                return this.cardHandleField;
            }
            set {
                this.cardHandleField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
        public string PinTyp {
            get {
                return this.pinTypField;
            }
            set {
                this.pinTypField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context {
            get {
                return this.contextField;
            }
            set {
                this.contextField = value;
            }
        }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public class UnblockPin {

        private string cardHandleField;

        private string pinTypField;

        private ContextType contextField;

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string CardHandle {
            get {
                return this.cardHandleField;
            }
            set {
                this.cardHandleField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
        public string PinTyp {
            get {
                return this.pinTypField;
            }
            set {
                this.pinTypField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context {
            get {
                return this.contextField;
            }
            set {
                this.contextField = value;
            }
        }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public class ChangePin {

        private string cardHandleField;

        private string pinTypField;

        private ContextType contextField;

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string CardHandle {
            get {
                return this.cardHandleField;
            }
            set {
                this.cardHandleField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
        public string PinTyp {
            get {
                return this.pinTypField;
            }
            set {
                this.pinTypField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context {
            get {
                return this.contextField;
            }
            set {
                this.contextField = value;
            }
        }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
    public class ContextType {

        private string mandantIdField;

        private string clientSystemIdField;

        private string workplaceIdField;

        /// <remarks/>
        [XmlElementAttribute(IsNullable=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string MandantId {
            get {
                return this.mandantIdField;
            }
            set {
                this.mandantIdField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(IsNullable=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string ClientSystemId {
            get {
                return this.clientSystemIdField;
            }
            set {
                this.clientSystemIdField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute(IsNullable=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string WorkplaceId {
            get {
                return this.workplaceIdField;
            }
            set {
                this.workplaceIdField = value;
            }
        }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
    public class Status {

        private StatusResult resultField;

        /// <remarks/>
        public StatusResult Result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
            }
        }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public class GetPinStatusResponse {

        private Status statusField;

        private PinStatusEnum pinStatusField;

        private int leftTriesField;

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }

        /// <remarks/>
        public PinStatusEnum PinStatus {
            get {
                return this.pinStatusField;
            }
            set {
                this.pinStatusField = value;
            }
        }

        /// <remarks/>
        public int LeftTries {
            get {
                return this.leftTriesField;
            }
            set {
                this.leftTriesField = value;
            }
        }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
    public class PinResponseType {

        private Status statusField;

        private PinResultEnum pinResultField;

        private int leftTriesField;

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }

        /// <remarks/>
        public PinResultEnum PinResult {
            get {
                return this.pinResultField;
            }
            set {
                this.pinResultField = value;
            }
        }

        /// <remarks/>
        public int LeftTries {
            get {
                return this.leftTriesField;
            }
            set {
                this.leftTriesField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="CardServiceBinding", Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public class CardService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        public CardService(string endpoint) {
            this.Url = endpoint;
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CardService/v8.1#GetPinStatus", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare, Use=System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: XmlElementAttribute("GetPinStatusResponse", Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
        public GetPinStatusResponse GetPinStatus([XmlElementAttribute("GetPinStatus", Namespace="http://ws.gematik.de/conn/CardService/v8.1")] GetPinStatus GetPinStatus1) {
            return ((GetPinStatusResponse)(this.Invoke("GetPinStatus", new object[] {
                        GetPinStatus1})[0]));
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CardService/v8.1#VerifyPin", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare, Use=System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: XmlElementAttribute("VerifyPinResponse", Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
        public PinResponseType VerifyPin([XmlElementAttribute("VerifyPin", Namespace="http://ws.gematik.de/conn/CardService/v8.1")] VerifyPin VerifyPin1) {
            return ((PinResponseType)(this.Invoke("VerifyPin", new object[] {
                        VerifyPin1})[0]));
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CardService/v8.1#UnblockPin", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare, Use=System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: XmlElementAttribute("UnblockPinResponse", Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
        public PinResponseType UnblockPin([XmlElementAttribute("UnblockPin", Namespace="http://ws.gematik.de/conn/CardService/v8.1")] UnblockPin UnblockPin1) {
            return ((PinResponseType)(this.Invoke("UnblockPin", new object[] {
                        UnblockPin1})[0]));
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CardService/v8.1#ChangePin", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare, Use=System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: XmlElementAttribute("ChangePinResponse", Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
        public PinResponseType ChangePin([XmlElementAttribute("ChangePin", Namespace="http://ws.gematik.de/conn/CardService/v8.1")] ChangePin ChangePin1) {
            return ((PinResponseType)(this.Invoke("ChangePin", new object[] {
                        ChangePin1})[0]));
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public class ChangePinCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal ChangePinCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <remarks/>
        public PinResponseType Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((PinResponseType)(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public class GetPinStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal GetPinStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <remarks/>
        public GetPinStatusResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetPinStatusResponse)(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public class UnblockPinCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal UnblockPinCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <remarks/>
        public PinResponseType Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((PinResponseType)(this.results[0]));
            }
        }
    }
}

#pragma warning restore 1591
