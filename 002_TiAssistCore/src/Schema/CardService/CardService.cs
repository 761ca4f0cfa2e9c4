#pragma warning disable 1591

namespace TiAssist.Core.Schema.CardService {
    using System.Xml.Serialization;
    using Utils;
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    public delegate void VerifyPinCompletedEventHandler(object sender, VerifyPinCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    public delegate void ChangePinCompletedEventHandler(object sender, ChangePinCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    public delegate void GetPinStatusCompletedEventHandler(object sender, GetPinStatusCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    public delegate void UnblockPinCompletedEventHandler(object sender, UnblockPinCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
    public enum PinResultEnum {
        
        /// <remarks/>
        ERROR,
        
        /// <remarks/>
        OK,
        
        /// <remarks/>
        REJECTED,
        
        /// <remarks/>
        WASBLOCKED,
        
        /// <remarks/>
        NOWBLOCKED,
        
        /// <remarks/>
        TRANSPORT_PIN,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
    public enum StatusResult {
        
        /// <remarks/>
        OK,
        
        /// <remarks/>
        Warning,
    }
} 

#pragma warning restore 1591
