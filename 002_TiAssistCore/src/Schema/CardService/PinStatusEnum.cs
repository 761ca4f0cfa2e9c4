#pragma warning disable 1591

namespace TiAssist.Core.Schema.CardService {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public enum PinStatusEnum {
        
        /// <remarks/>
        VERIFIED,
        
        /// <remarks/>
        TRANSPORT_PIN,
        
        /// <remarks/>
        EMPTY_PIN,
        
        /// <remarks/>
        BLOCKED,
        
        /// <remarks/>
        VERIFIABLE,
    }
} 

#pragma warning restore 1591
