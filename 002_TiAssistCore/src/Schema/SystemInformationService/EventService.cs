using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace TiAssist.Core.Schema.SystemInformationService
{

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/EventService/v7.2")]
    public class GetCards
    {

        private ContextType contextField;

        private bool mandantwideField;

        /// <remarks/>
        [XmlElementAttribute(Namespace = "http://ws.gematik.de/conn/ConnectorContext/v2.0")]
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

        /// <remarks/>
        [XmlAttributeAttribute("mandant-wide")]
        public bool mandantwide
        {
            get
            {
                return this.mandantwideField;
            }
            set
            {
                this.mandantwideField = value;
            }
        }
    }

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/EventService/v7.2")]
    public class GetCardsResponse
    {

        private CardInfoType[] cardsField;

        /// <remarks/>
        [XmlArrayAttribute(Namespace = "http://ws.gematik.de/conn/CardService/v8.1")]
        [XmlArrayItemAttribute("Card", IsNullable = false)]
        public CardInfoType[] Cards
        {
            get
            {
                return this.cardsField;
            }
            set
            {
                this.cardsField = value;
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
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace = "http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
    public enum CardTypeType
    {
        EGK,
        [XmlEnumAttribute("HBA-qSig")]
        HBAqSig,
        HBA,
        [XmlEnumAttribute("SMC-B")]
        SMCB,
        [XmlEnumAttribute("HSM-B")]
        HSMB,
        [XmlEnumAttribute("SMC-KT")]
        SMCKT,
        KVK,
        [XmlEnumAttribute("ZOD_2.0")]
        ZOD_20,
        UNKNOWN,
        HBAx,
        [XmlEnumAttribute("SM-B")]
        SMB,
    }

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
    public class VersionInfoType
    {
    }

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://ws.gematik.de/tel/error/v2.0")]
    public class Error
    {
    }

    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://ws.gematik.de/int/version/ProductInformation/v1.1")]
    public class ProductInformation
    {
    }

    /// <remarks/>
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name = "EventServiceBinding", Namespace = "http://ws.gematik.de/conn/EventService/v7.2")]
    public class EventService : System.Web.Services.Protocols.SoapHttpClientProtocol
    {

        public EventService(string endpoint)
        {
            this.Url = endpoint;
        }

        /// <remarks/>
        [SoapDocumentMethodAttribute("http://ws.gematik.de/conn/EventService/v7.2#GetCards", ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare, Use = System.Web.Services.Description.SoapBindingUse.Literal)]
        [return: XmlElementAttribute("GetCardsResponse", Namespace = "http://ws.gematik.de/conn/EventService/v7.2")]
        public GetCardsResponse GetCards([XmlElementAttribute("GetCards", Namespace = "http://ws.gematik.de/conn/EventService/v7.2")] GetCards GetCards1)
        {
            return (GetCardsResponse)this.Invoke("GetCards", new object[] {
                        GetCards1})[0];
        }
    }
}
