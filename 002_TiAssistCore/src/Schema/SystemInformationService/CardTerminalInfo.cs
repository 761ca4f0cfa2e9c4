using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace TiAssist.Core.Schema.SystemInformationService {

    /// <remarks/>
    [SerializableAttribute()]
    [XmlIncludeAttribute(typeof(CardInfoErrType))]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public class CardInfoType {
        
        private string cardHandleField;
        
        private CardTypeType? cardTypeField;
        
        private CardInfoTypeCardVersion cardVersionField;
        
        private string iccsnField;
        
        private string ctIdField;
        
        private string slotIdField;
        
        private System.DateTime insertTimeField;
        
        private string cardHolderNameField;
        
        private string kvnrField;
        
        private System.DateTime certificateExpirationDateField;
        
        private bool certificateExpirationDateFieldSpecified;

        /// <remarks/>
        [XmlElementAttribute(IsNullable=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string CardHandle {
            get {
                return this.cardHandleField;
            }
            set {
                this.cardHandleField = value;
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(IsNullable=true, Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
        public CardTypeType? CardType {
            get {
                return this.cardTypeField;
            }
            set {
                this.cardTypeField = value;
            }
        }
        
        /// <remarks/>
        public CardInfoTypeCardVersion CardVersion {
            get {
                return this.cardVersionField;
            }
            set {
                this.cardVersionField = value;
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(IsNullable=true, Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
        public string Iccsn {
            get {
                return this.iccsnField;
            }
            set {
                this.iccsnField = value;
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(IsNullable=true, Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
        public string CtId {
            get {
                return this.ctIdField;
            }
            set {
                this.ctIdField = value;
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(DataType="integer", IsNullable=true, Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
        public string SlotId {
            get {
                return this.slotIdField;
            }
            set {
                this.slotIdField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime InsertTime {
            get {
                return this.insertTimeField;
            }
            set {
                this.insertTimeField = value;
            }
        }
        
        /// <remarks/>
        public string CardHolderName {
            get {
                return this.cardHolderNameField;
            }
            set {
                this.cardHolderNameField = value;
            }
        }
        
        /// <remarks/>
        public string Kvnr {
            get {
                return this.kvnrField;
            }
            set {
                this.kvnrField = value;
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(DataType="date")]
        public System.DateTime CertificateExpirationDate {
            get {
                return this.certificateExpirationDateField;
            }
            set {
                this.certificateExpirationDateField = value;
            }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool CertificateExpirationDateSpecified {
            get {
                return this.certificateExpirationDateFieldSpecified;
            }
            set {
                this.certificateExpirationDateFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public class CardInfoTypeCardVersion {
        
        private VersionInfoType cOSVersionField;
        
        private VersionInfoType objectSystemVersionField;
        
        private VersionInfoType cardPTPersVersionField;
        
        private VersionInfoType dataStructureVersionField;
        
        private VersionInfoType loggingVersionField;
        
        private VersionInfoType aTRVersionField;
        
        private VersionInfoType gDOVersionField;
        
        private VersionInfoType keyInfoVersionField;

        /// <remarks/>
        public VersionInfoType COSVersion {
            get {
                return this.cOSVersionField;
            }
            set {
                this.cOSVersionField = value;
            }
        }
        
        /// <remarks/>
        public VersionInfoType ObjectSystemVersion {
            get {
                return this.objectSystemVersionField;
            }
            set {
                this.objectSystemVersionField = value;
            }
        }
        
        /// <remarks/>
        public VersionInfoType CardPTPersVersion {
            get {
                return this.cardPTPersVersionField;
            }
            set {
                this.cardPTPersVersionField = value;
            }
        }
        
        /// <remarks/>
        public VersionInfoType DataStructureVersion {
            get {
                return this.dataStructureVersionField;
            }
            set {
                this.dataStructureVersionField = value;
            }
        }
        
        /// <remarks/>
        public VersionInfoType LoggingVersion {
            get {
                return this.loggingVersionField;
            }
            set {
                this.loggingVersionField = value;
            }
        }
        
        /// <remarks/>
        public VersionInfoType ATRVersion {
            get {
                return this.aTRVersionField;
            }
            set {
                this.aTRVersionField = value;
            }
        }
        
        /// <remarks/>
        public VersionInfoType GDOVersion {
            get {
                return this.gDOVersionField;
            }
            set {
                this.gDOVersionField = value;
            }
        }
        
        /// <remarks/>
        public VersionInfoType KeyInfoVersion {
            get {
                return this.keyInfoVersionField;
            }
            set {
                this.keyInfoVersionField = value;
            }
        }
    }
    
    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public class CardInfoErrType : CardInfoType {
        
        private Error errorField;

        /// <remarks/>
        [XmlElementAttribute(Namespace="http://ws.gematik.de/tel/error/v2.0")]
        public Error Error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
    }
    
    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CardTerminalInfo/v8.0")]
    public class CardTerminalInfoType {
        
        private ProductInformation productInformationField;
        
        private string ctIdField;
        
        private string[] workplaceIdsField;
        
        private string nameField;
        
        private string macAddressField;
        
        private CardTerminalInfoTypeIPAddress iPAddressField;
        
        private string slotsField;
        
        private bool iS_PHYSICALField;
        
        private bool connectedField;
        
        /// <remarks/>
        [XmlElementAttribute(IsNullable=true, Namespace="http://ws.gematik.de/int/version/ProductInformation/v1.1")]
        public ProductInformation ProductInformation {
            get {
                return this.productInformationField;
            }
            set {
                this.productInformationField = value;
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(IsNullable=true, Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
        public string CtId {
            get {
                return this.ctIdField;
            }
            set {
                this.ctIdField = value;
            }
        }
        
        /// <remarks/>
        [XmlArrayAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        [XmlArrayItemAttribute("WorkplaceId", IsNullable=false)]
        public string[] WorkplaceIds {
            get {
                return this.workplaceIdsField;
            }
            set {
                this.workplaceIdsField = value;
            }
        }
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string MacAddress {
            get {
                return this.macAddressField;
            }
            set {
                this.macAddressField = value;
            }
        }
        
        /// <remarks/>
        public CardTerminalInfoTypeIPAddress IPAddress {
            get {
                return this.iPAddressField;
            }
            set {
                this.iPAddressField = value;
            }
        }
        
        /// <remarks/>
        [XmlElementAttribute(DataType="nonNegativeInteger")]
        public string Slots {
            get {
                return this.slotsField;
            }
            set {
                this.slotsField = value;
            }
        }
        
        /// <remarks/>
        public bool IS_PHYSICAL {
            get {
                return this.iS_PHYSICALField;
            }
            set {
                this.iS_PHYSICALField = value;
            }
        }
        
        /// <remarks/>
        public bool Connected {
            get {
                return this.connectedField;
            }
            set {
                this.connectedField = value;
            }
        }
    }
    
    /// <remarks/>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/CardTerminalInfo/v8.0")]
    public class CardTerminalInfoTypeIPAddress {
        
        private string iPV4AddressField;
        
        private string iPV6AddressField;

        /// <remarks/>
        public string IPV4Address {
            get {
                return this.iPV4AddressField;
            }
            set {
                this.iPV4AddressField = value;
            }
        }
        
        /// <remarks/>
        public string IPV6Address {
            get {
                return this.iPV6AddressField;
            }
            set {
                this.iPV6AddressField = value;
            }
        }
    }
}
