namespace BrameLix.BRL.mx.timbrefiscal.www {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.42000")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Web.Services.WebServiceBindingAttribute(Name="TimbradoCFDISoap", Namespace="http://www.timbrefiscal.mx/TimbradoCFD")]
    public partial class TimbradoCFDI : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.timbrefiscal.mx/TimbradoCFD/timbradoCFD", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("TimbreFiscalDigital", Namespace="http://www.sat.gob.mx/TimbreFiscalDigital")]
        public TimbreFiscalDigital timbradoCFD([System.Xml.Serialization.XmlElementAttribute("RequestTimbradoCFD", Namespace="http://www.timbrefiscal.mx/TimbradoCFD")] RequestTimbradoCFDType RequestTimbradoCFD) {
            object[] results = this.Invoke("timbradoCFD", new object[] {
                        RequestTimbradoCFD});
            return ((TimbreFiscalDigital)(results[0]));
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.timbrefiscal.mx/TimbradoCFD")]
    public partial class RequestTimbradoCFDType {
        
        public InfoBasicaType InfoBasica { get; set; }
        
        public DocumentoType Documento { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RefID { get; set; }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.timbrefiscal.mx/TimbradoCFD")]
    public partial class InfoBasicaType {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RfcEmisor { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RfcReceptor { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Serie { get; set; }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.timbrefiscal.mx/TimbradoCFD")]
    public partial class DocumentoType {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] Archivo { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DocumentoTypeTipo Tipo { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version { get; set; }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.timbrefiscal.mx/TimbradoCFD")]
    public enum DocumentoTypeTipo {
        
        XML,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.sat.gob.mx/TimbreFiscalDigital")]
    public partial class TimbreFiscalDigital {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string UUID { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime FechaTimbrado { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string selloSAT { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string noCertificadoSAT { get; set; }
    }
}
