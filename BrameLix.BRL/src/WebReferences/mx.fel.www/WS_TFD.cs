namespace BrameLix.BRL.mx.fel.www {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.42000")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Web.Services.WebServiceBindingAttribute(Name="WS_TFDSoap", Namespace="http://www.fel.mx/")]
    public partial class WS_TFD : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        // Dirección del servicio tomada del .config (clave BrameLix_BRL_mx_fel_www_WS_TFD)
        public WS_TFD() {
            this.Url = System.Configuration.ConfigurationManager.AppSettings["BrameLix_BRL_mx_fel_www_WS_TFD"];
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.fel.mx/TimbrarCFD", RequestNamespace="http://www.fel.mx/", ResponseNamespace="http://www.fel.mx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] TimbrarCFD(string usuario, string password, string cadenaXML, string referencia) {
            object[] results = this.Invoke("TimbrarCFD", new object[] {
                        usuario,
                        password,
                        cadenaXML,
                        referencia});
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.fel.mx/TimbrarCFDPrueba", RequestNamespace="http://www.fel.mx/", ResponseNamespace="http://www.fel.mx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] TimbrarCFDPrueba(string usuario, string password, string cadenaXML) {
            object[] results = this.Invoke("TimbrarCFDPrueba", new object[] {
                        usuario,
                        password,
                        cadenaXML});
            return ((string[])(results[0]));
        }
    }
}
