#pragma warning disable 1591

namespace TiAssist.Core.Schema.CertificateSchema {
    using System.Xml.Serialization;
    using Utils;
    using System;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    public delegate void CheckCertificateExpirationCompletedEventHandler(object sender, CheckCertificateExpirationCompletedEventArgs e);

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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    public delegate void ReadCardCertificateCompletedEventHandler(object sender, ReadCardCertificateCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CheckCertificateExpirationCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal CheckCertificateExpirationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ReadCardCertificateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal ReadCardCertificateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CertificateServiceCommon/v2.0")]
    public enum CertRefEnum {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("C.AUT")]
        CAUT,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("C.ENC")]
        CENC,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("C.SIG")]
        CSIG,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("C.QES")]
        CQES,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("C.QES-AC1")]
        CQESAC1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("C.QES-AC2")]
        CQESAC2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("C.QES-AC3")]
        CQESAC3,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/CertificateService/v6.0")]
    public enum VerificationResultType {
        
        /// <remarks/>
        VALID,
        
        /// <remarks/>
        INCONCLUSIVE,
        
        /// <remarks/>
        INVALID,
    }
} 

#pragma warning restore 1591
