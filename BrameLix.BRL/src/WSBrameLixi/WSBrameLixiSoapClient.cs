namespace BrameLix.BRL.WSBrameLixi {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class WSBrameLixiSoapClient : System.ServiceModel.ClientBase<BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap>, BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap {
        
        public WSBrameLixiSoapClient() {
        }
        
        public WSBrameLixiSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public WSBrameLixiSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WSBrameLixiSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WSBrameLixiSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi.RecibirCFDiResponse BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap.RecibirCFDi(BrameLix.BRL.WSBrameLixi.RecibirCFDiRequest request) {
            return base.Channel.RecibirCFDi(request);
        }
        
        public BrameLix.BRL.WSBrameLixi.ArrayOfString RecibirCFDi(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WSBrameLixi.RecibirCFDiRequest inValue = new BrameLix.BRL.WSBrameLixi.RecibirCFDiRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi.RecibirCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi.RecibirCFDiResponse retVal = ((BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap)(this)).RecibirCFDi(inValue);
            return retVal.Body.RecibirCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi.TimbrarCFDiResponse BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap.TimbrarCFDi(BrameLix.BRL.WSBrameLixi.TimbrarCFDiRequest request) {
            return base.Channel.TimbrarCFDi(request);
        }
        
        public BrameLix.BRL.WSBrameLixi.ArrayOfString TimbrarCFDi(string rfcEmisor, string stringXML, string referencia) {
            BrameLix.BRL.WSBrameLixi.TimbrarCFDiRequest inValue = new BrameLix.BRL.WSBrameLixi.TimbrarCFDiRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi.TimbrarCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            inValue.Body.referencia = referencia;
            BrameLix.BRL.WSBrameLixi.TimbrarCFDiResponse retVal = ((BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap)(this)).TimbrarCFDi(inValue);
            return retVal.Body.TimbrarCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi.TimbrarCFDi_SelladoResponse BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap.TimbrarCFDi_Sellado(BrameLix.BRL.WSBrameLixi.TimbrarCFDi_SelladoRequest request) {
            return base.Channel.TimbrarCFDi_Sellado(request);
        }
        
        public BrameLix.BRL.WSBrameLixi.ArrayOfString TimbrarCFDi_Sellado(string stringXML) {
            BrameLix.BRL.WSBrameLixi.TimbrarCFDi_SelladoRequest inValue = new BrameLix.BRL.WSBrameLixi.TimbrarCFDi_SelladoRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi.TimbrarCFDi_SelladoRequestBody();
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi.TimbrarCFDi_SelladoResponse retVal = ((BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap)(this)).TimbrarCFDi_Sellado(inValue);
            return retVal.Body.TimbrarCFDi_SelladoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi.SubeArchivoZIPResponse BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap.SubeArchivoZIP(BrameLix.BRL.WSBrameLixi.SubeArchivoZIPRequest request) {
            return base.Channel.SubeArchivoZIP(request);
        }
        
        public string SubeArchivoZIP(string fileName, byte[] bytesArchivo) {
            BrameLix.BRL.WSBrameLixi.SubeArchivoZIPRequest inValue = new BrameLix.BRL.WSBrameLixi.SubeArchivoZIPRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi.SubeArchivoZIPRequestBody();
            inValue.Body.fileName = fileName;
            inValue.Body.bytesArchivo = bytesArchivo;
            BrameLix.BRL.WSBrameLixi.SubeArchivoZIPResponse retVal = ((BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap)(this)).SubeArchivoZIP(inValue);
            return retVal.Body.SubeArchivoZIPResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi.ObtenerAcuseEnvioResponse BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap.ObtenerAcuseEnvio(BrameLix.BRL.WSBrameLixi.ObtenerAcuseEnvioRequest request) {
            return base.Channel.ObtenerAcuseEnvio(request);
        }
        
        public BrameLix.BRL.WSBrameLixi.ArrayOfString ObtenerAcuseEnvio(string rfcEmisor, string UUID) {
            BrameLix.BRL.WSBrameLixi.ObtenerAcuseEnvioRequest inValue = new BrameLix.BRL.WSBrameLixi.ObtenerAcuseEnvioRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi.ObtenerAcuseEnvioRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.UUID = UUID;
            BrameLix.BRL.WSBrameLixi.ObtenerAcuseEnvioResponse retVal = ((BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap)(this)).ObtenerAcuseEnvio(inValue);
            return retVal.Body.ObtenerAcuseEnvioResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi.ConsultarTimbreReferenciaResponse BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap.ConsultarTimbreReferencia(BrameLix.BRL.WSBrameLixi.ConsultarTimbreReferenciaRequest request) {
            return base.Channel.ConsultarTimbreReferencia(request);
        }
        
        public BrameLix.BRL.WSBrameLixi.ArrayOfString ConsultarTimbreReferencia(string rfcEmisor, string referencia) {
            BrameLix.BRL.WSBrameLixi.ConsultarTimbreReferenciaRequest inValue = new BrameLix.BRL.WSBrameLixi.ConsultarTimbreReferenciaRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi.ConsultarTimbreReferenciaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.referencia = referencia;
            BrameLix.BRL.WSBrameLixi.ConsultarTimbreReferenciaResponse retVal = ((BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap)(this)).ConsultarTimbreReferencia(inValue);
            return retVal.Body.ConsultarTimbreReferenciaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi.ConsultaFoliosRestantesResponse BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap.ConsultaFoliosRestantes(BrameLix.BRL.WSBrameLixi.ConsultaFoliosRestantesRequest request) {
            return base.Channel.ConsultaFoliosRestantes(request);
        }
        
        public string ConsultaFoliosRestantes(string rfcCompania) {
            BrameLix.BRL.WSBrameLixi.ConsultaFoliosRestantesRequest inValue = new BrameLix.BRL.WSBrameLixi.ConsultaFoliosRestantesRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi.ConsultaFoliosRestantesRequestBody();
            inValue.Body.rfcCompania = rfcCompania;
            BrameLix.BRL.WSBrameLixi.ConsultaFoliosRestantesResponse retVal = ((BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap)(this)).ConsultaFoliosRestantes(inValue);
            return retVal.Body.ConsultaFoliosRestantesResult;
        }
        
        public System.DateTime ConsultarFechaHora() {
            return base.Channel.ConsultarFechaHora();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi.ComprobarEstadoServidorResponse BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap.ComprobarEstadoServidor(BrameLix.BRL.WSBrameLixi.ComprobarEstadoServidorRequest request) {
            return base.Channel.ComprobarEstadoServidor(request);
        }
        
        public bool ComprobarEstadoServidor(out BrameLix.BRL.WSBrameLixi.ArrayOfString oMensajes) {
            BrameLix.BRL.WSBrameLixi.ComprobarEstadoServidorRequest inValue = new BrameLix.BRL.WSBrameLixi.ComprobarEstadoServidorRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi.ComprobarEstadoServidorRequestBody();
            BrameLix.BRL.WSBrameLixi.ComprobarEstadoServidorResponse retVal = ((BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap)(this)).ComprobarEstadoServidor(inValue);
            oMensajes = retVal.Body.oMensajes;
            return retVal.Body.ComprobarEstadoServidorResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi.ConsultaCertificadoResponse BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap.ConsultaCertificado(BrameLix.BRL.WSBrameLixi.ConsultaCertificadoRequest request) {
            return base.Channel.ConsultaCertificado(request);
        }
        
        public BrameLix.BRL.WSBrameLixi.Certificado ConsultaCertificado(string rfc, string numeroCertificado) {
            BrameLix.BRL.WSBrameLixi.ConsultaCertificadoRequest inValue = new BrameLix.BRL.WSBrameLixi.ConsultaCertificadoRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi.ConsultaCertificadoRequestBody();
            inValue.Body.rfc = rfc;
            inValue.Body.numeroCertificado = numeroCertificado;
            BrameLix.BRL.WSBrameLixi.ConsultaCertificadoResponse retVal = ((BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap)(this)).ConsultaCertificado(inValue);
            return retVal.Body.ConsultaCertificadoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi.ConsultaFoliosResponse BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap.ConsultaFolios(BrameLix.BRL.WSBrameLixi.ConsultaFoliosRequest request) {
            return base.Channel.ConsultaFolios(request);
        }
        
        public BrameLix.BRL.WSBrameLixi.Folios ConsultaFolios(string rfc, string numeroAprobacion, string anoAprobacion, string serie, string siguienteFolio) {
            BrameLix.BRL.WSBrameLixi.ConsultaFoliosRequest inValue = new BrameLix.BRL.WSBrameLixi.ConsultaFoliosRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi.ConsultaFoliosRequestBody();
            inValue.Body.rfc = rfc;
            inValue.Body.numeroAprobacion = numeroAprobacion;
            inValue.Body.anoAprobacion = anoAprobacion;
            inValue.Body.serie = serie;
            inValue.Body.siguienteFolio = siguienteFolio;
            BrameLix.BRL.WSBrameLixi.ConsultaFoliosResponse retVal = ((BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap)(this)).ConsultaFolios(inValue);
            return retVal.Body.ConsultaFoliosResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi.TimbrarCFDiPruebaResponse BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap.TimbrarCFDiPrueba(BrameLix.BRL.WSBrameLixi.TimbrarCFDiPruebaRequest request) {
            return base.Channel.TimbrarCFDiPrueba(request);
        }
        
        public BrameLix.BRL.WSBrameLixi.ArrayOfString TimbrarCFDiPrueba(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WSBrameLixi.TimbrarCFDiPruebaRequest inValue = new BrameLix.BRL.WSBrameLixi.TimbrarCFDiPruebaRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi.TimbrarCFDiPruebaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi.TimbrarCFDiPruebaResponse retVal = ((BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap)(this)).TimbrarCFDiPrueba(inValue);
            return retVal.Body.TimbrarCFDiPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi.TimbrarCFDi_Sellado_PruebasResponse BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap.TimbrarCFDi_Sellado_Pruebas(BrameLix.BRL.WSBrameLixi.TimbrarCFDi_Sellado_PruebasRequest request) {
            return base.Channel.TimbrarCFDi_Sellado_Pruebas(request);
        }
        
        public BrameLix.BRL.WSBrameLixi.ArrayOfString TimbrarCFDi_Sellado_Pruebas(string stringXML) {
            BrameLix.BRL.WSBrameLixi.TimbrarCFDi_Sellado_PruebasRequest inValue = new BrameLix.BRL.WSBrameLixi.TimbrarCFDi_Sellado_PruebasRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi.TimbrarCFDi_Sellado_PruebasRequestBody();
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi.TimbrarCFDi_Sellado_PruebasResponse retVal = ((BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap)(this)).TimbrarCFDi_Sellado_Pruebas(inValue);
            return retVal.Body.TimbrarCFDi_Sellado_PruebasResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi.RecibirCFDiPruebaResponse BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap.RecibirCFDiPrueba(BrameLix.BRL.WSBrameLixi.RecibirCFDiPruebaRequest request) {
            return base.Channel.RecibirCFDiPrueba(request);
        }
        
        public BrameLix.BRL.WSBrameLixi.ArrayOfString RecibirCFDiPrueba(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WSBrameLixi.RecibirCFDiPruebaRequest inValue = new BrameLix.BRL.WSBrameLixi.RecibirCFDiPruebaRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi.RecibirCFDiPruebaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi.RecibirCFDiPruebaResponse retVal = ((BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap)(this)).RecibirCFDiPrueba(inValue);
            return retVal.Body.RecibirCFDiPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi.ConsultaFoliosRestantesPruebaResponse BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap.ConsultaFoliosRestantesPrueba(BrameLix.BRL.WSBrameLixi.ConsultaFoliosRestantesPruebaRequest request) {
            return base.Channel.ConsultaFoliosRestantesPrueba(request);
        }
        
        public string ConsultaFoliosRestantesPrueba(string rfcCompania) {
            BrameLix.BRL.WSBrameLixi.ConsultaFoliosRestantesPruebaRequest inValue = new BrameLix.BRL.WSBrameLixi.ConsultaFoliosRestantesPruebaRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi.ConsultaFoliosRestantesPruebaRequestBody();
            inValue.Body.rfcCompania = rfcCompania;
            BrameLix.BRL.WSBrameLixi.ConsultaFoliosRestantesPruebaResponse retVal = ((BrameLix.BRL.WSBrameLixi.WSBrameLixiSoap)(this)).ConsultaFoliosRestantesPrueba(inValue);
            return retVal.Body.ConsultaFoliosRestantesPruebaResult;
        }
    }
}
