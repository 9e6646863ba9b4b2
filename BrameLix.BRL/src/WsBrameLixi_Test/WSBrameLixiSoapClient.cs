namespace BrameLix.BRL.WsBrameLixi_Test {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class WSBrameLixiSoapClient : System.ServiceModel.ClientBase<BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap>, BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap {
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
        BrameLix.BRL.WsBrameLixi_Test.RecibirCFDiResponse BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap.RecibirCFDi(BrameLix.BRL.WsBrameLixi_Test.RecibirCFDiRequest request) {
            return base.Channel.RecibirCFDi(request);
        }
        
        public BrameLix.BRL.WsBrameLixi_Test.ArrayOfString RecibirCFDi(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WsBrameLixi_Test.RecibirCFDiRequest inValue = new BrameLix.BRL.WsBrameLixi_Test.RecibirCFDiRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test.RecibirCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WsBrameLixi_Test.RecibirCFDiResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap)(this)).RecibirCFDi(inValue);
            return retVal.Body.RecibirCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDiResponse BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap.TimbrarCFDi(BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDiRequest request) {
            return base.Channel.TimbrarCFDi(request);
        }
        
        public BrameLix.BRL.WsBrameLixi_Test.ArrayOfString TimbrarCFDi(string rfcEmisor, string stringXML, string referencia) {
            BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDiRequest inValue = new BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDiRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            inValue.Body.referencia = referencia;
            BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDiResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap)(this)).TimbrarCFDi(inValue);
            return retVal.Body.TimbrarCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDi_SelladoResponse BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap.TimbrarCFDi_Sellado(BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDi_SelladoRequest request) {
            return base.Channel.TimbrarCFDi_Sellado(request);
        }
        
        public BrameLix.BRL.WsBrameLixi_Test.ArrayOfString TimbrarCFDi_Sellado(string stringXML) {
            BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDi_SelladoRequest inValue = new BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDi_SelladoRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDi_SelladoRequestBody();
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDi_SelladoResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap)(this)).TimbrarCFDi_Sellado(inValue);
            return retVal.Body.TimbrarCFDi_SelladoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WsBrameLixi_Test.SubeArchivoZIPResponse BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap.SubeArchivoZIP(BrameLix.BRL.WsBrameLixi_Test.SubeArchivoZIPRequest request) {
            return base.Channel.SubeArchivoZIP(request);
        }
        
        public string SubeArchivoZIP(string fileName, byte[] bytesArchivo) {
            BrameLix.BRL.WsBrameLixi_Test.SubeArchivoZIPRequest inValue = new BrameLix.BRL.WsBrameLixi_Test.SubeArchivoZIPRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test.SubeArchivoZIPRequestBody();
            inValue.Body.fileName = fileName;
            inValue.Body.bytesArchivo = bytesArchivo;
            BrameLix.BRL.WsBrameLixi_Test.SubeArchivoZIPResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap)(this)).SubeArchivoZIP(inValue);
            return retVal.Body.SubeArchivoZIPResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WsBrameLixi_Test.ObtenerAcuseEnvioResponse BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap.ObtenerAcuseEnvio(BrameLix.BRL.WsBrameLixi_Test.ObtenerAcuseEnvioRequest request) {
            return base.Channel.ObtenerAcuseEnvio(request);
        }
        
        public BrameLix.BRL.WsBrameLixi_Test.ArrayOfString ObtenerAcuseEnvio(string rfcEmisor, string UUID) {
            BrameLix.BRL.WsBrameLixi_Test.ObtenerAcuseEnvioRequest inValue = new BrameLix.BRL.WsBrameLixi_Test.ObtenerAcuseEnvioRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test.ObtenerAcuseEnvioRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.UUID = UUID;
            BrameLix.BRL.WsBrameLixi_Test.ObtenerAcuseEnvioResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap)(this)).ObtenerAcuseEnvio(inValue);
            return retVal.Body.ObtenerAcuseEnvioResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WsBrameLixi_Test.ConsultarTimbreReferenciaResponse BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap.ConsultarTimbreReferencia(BrameLix.BRL.WsBrameLixi_Test.ConsultarTimbreReferenciaRequest request) {
            return base.Channel.ConsultarTimbreReferencia(request);
        }
        
        public BrameLix.BRL.WsBrameLixi_Test.ArrayOfString ConsultarTimbreReferencia(string rfcEmisor, string referencia) {
            BrameLix.BRL.WsBrameLixi_Test.ConsultarTimbreReferenciaRequest inValue = new BrameLix.BRL.WsBrameLixi_Test.ConsultarTimbreReferenciaRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test.ConsultarTimbreReferenciaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.referencia = referencia;
            BrameLix.BRL.WsBrameLixi_Test.ConsultarTimbreReferenciaResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap)(this)).ConsultarTimbreReferencia(inValue);
            return retVal.Body.ConsultarTimbreReferenciaResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRestantesResponse BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap.ConsultaFoliosRestantes(BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRestantesRequest request) {
            return base.Channel.ConsultaFoliosRestantes(request);
        }
        
        public string ConsultaFoliosRestantes(string rfcCompania) {
            BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRestantesRequest inValue = new BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRestantesRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRestantesRequestBody();
            inValue.Body.rfcCompania = rfcCompania;
            BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRestantesResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap)(this)).ConsultaFoliosRestantes(inValue);
            return retVal.Body.ConsultaFoliosRestantesResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WsBrameLixi_Test.ComprobarEstadoServidorResponse BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap.ComprobarEstadoServidor(BrameLix.BRL.WsBrameLixi_Test.ComprobarEstadoServidorRequest request) {
            return base.Channel.ComprobarEstadoServidor(request);
        }
        
        public bool ComprobarEstadoServidor(out BrameLix.BRL.WsBrameLixi_Test.ArrayOfString oMensajes) {
            BrameLix.BRL.WsBrameLixi_Test.ComprobarEstadoServidorRequest inValue = new BrameLix.BRL.WsBrameLixi_Test.ComprobarEstadoServidorRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test.ComprobarEstadoServidorRequestBody();
            BrameLix.BRL.WsBrameLixi_Test.ComprobarEstadoServidorResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap)(this)).ComprobarEstadoServidor(inValue);
            oMensajes = retVal.Body.oMensajes;
            return retVal.Body.ComprobarEstadoServidorResult;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WsBrameLixi_Test.ConsultaCertificadoResponse BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap.ConsultaCertificado(BrameLix.BRL.WsBrameLixi_Test.ConsultaCertificadoRequest request) {
            return base.Channel.ConsultaCertificado(request);
        }

        public BrameLix.BRL.WsBrameLixi_Test.Certificado ConsultaCertificado(string rfc, string numeroCertificado) {
            BrameLix.BRL.WsBrameLixi_Test.ConsultaCertificadoRequest inValue = new BrameLix.BRL.WsBrameLixi_Test.ConsultaCertificadoRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test.ConsultaCertificadoRequestBody();
            inValue.Body.rfc = rfc;
            inValue.Body.numeroCertificado = numeroCertificado;
            BrameLix.BRL.WsBrameLixi_Test.ConsultaCertificadoResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap)(this)).ConsultaCertificado(inValue);
            return retVal.Body.ConsultaCertificadoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosResponse BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap.ConsultaFolios(BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRequest request) {
            return base.Channel.ConsultaFolios(request);
        }

        public BrameLix.BRL.WsBrameLixi_Test.Folios ConsultaFolios(string rfc, string numeroAprobacion, string anoAprobacion, string serie, string siguienteFolio) {
            BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRequest inValue = new BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRequestBody();
            inValue.Body.rfc = rfc;
            inValue.Body.numeroAprobacion = numeroAprobacion;
            inValue.Body.anoAprobacion = anoAprobacion;
            inValue.Body.serie = serie;
            inValue.Body.siguienteFolio = siguienteFolio;
            BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap)(this)).ConsultaFolios(inValue);
            return retVal.Body.ConsultaFoliosResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDiPruebaResponse BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap.TimbrarCFDiPrueba(BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDiPruebaRequest request) {
            return base.Channel.TimbrarCFDiPrueba(request);
        }
        
        public BrameLix.BRL.WsBrameLixi_Test.ArrayOfString TimbrarCFDiPrueba(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDiPruebaRequest inValue = new BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDiPruebaRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDiPruebaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDiPruebaResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap)(this)).TimbrarCFDiPrueba(inValue);
            return retVal.Body.TimbrarCFDiPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDi_Sellado_PruebasResponse BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap.TimbrarCFDi_Sellado_Pruebas(BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDi_Sellado_PruebasRequest request) {
            return base.Channel.TimbrarCFDi_Sellado_Pruebas(request);
        }
        
        public BrameLix.BRL.WsBrameLixi_Test.ArrayOfString TimbrarCFDi_Sellado_Pruebas(string stringXML) {
            BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDi_Sellado_PruebasRequest inValue = new BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDi_Sellado_PruebasRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDi_Sellado_PruebasRequestBody();
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WsBrameLixi_Test.TimbrarCFDi_Sellado_PruebasResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap)(this)).TimbrarCFDi_Sellado_Pruebas(inValue);
            return retVal.Body.TimbrarCFDi_Sellado_PruebasResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WsBrameLixi_Test.RecibirCFDiPruebaResponse BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap.RecibirCFDiPrueba(BrameLix.BRL.WsBrameLixi_Test.RecibirCFDiPruebaRequest request) {
            return base.Channel.RecibirCFDiPrueba(request);
        }
        
        public BrameLix.BRL.WsBrameLixi_Test.ArrayOfString RecibirCFDiPrueba(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WsBrameLixi_Test.RecibirCFDiPruebaRequest inValue = new BrameLix.BRL.WsBrameLixi_Test.RecibirCFDiPruebaRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test.RecibirCFDiPruebaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WsBrameLixi_Test.RecibirCFDiPruebaResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap)(this)).RecibirCFDiPrueba(inValue);
            return retVal.Body.RecibirCFDiPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRestantesPruebaResponse BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap.ConsultaFoliosRestantesPrueba(BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRestantesPruebaRequest request) {
            return base.Channel.ConsultaFoliosRestantesPrueba(request);
        }
        
        public string ConsultaFoliosRestantesPrueba(string rfcCompania) {
            BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRestantesPruebaRequest inValue = new BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRestantesPruebaRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRestantesPruebaRequestBody();
            inValue.Body.rfcCompania = rfcCompania;
            BrameLix.BRL.WsBrameLixi_Test.ConsultaFoliosRestantesPruebaResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test.WSBrameLixiSoap)(this)).ConsultaFoliosRestantesPrueba(inValue);
            return retVal.Body.ConsultaFoliosRestantesPruebaResult;
        }
    }
}
