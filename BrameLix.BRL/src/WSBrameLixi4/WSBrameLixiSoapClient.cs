namespace BrameLix.BRL.WSBrameLixi4 {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class WSBrameLixiSoapClient : System.ServiceModel.ClientBase<BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap>, BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap {
        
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
        BrameLix.BRL.WSBrameLixi4.TimbrarCFDiResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.TimbrarCFDi(BrameLix.BRL.WSBrameLixi4.TimbrarCFDiRequest request) {
            return base.Channel.TimbrarCFDi(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString TimbrarCFDi(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WSBrameLixi4.TimbrarCFDiRequest inValue = new BrameLix.BRL.WSBrameLixi4.TimbrarCFDiRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.TimbrarCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi4.TimbrarCFDiResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).TimbrarCFDi(inValue);
            return retVal.Body.TimbrarCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.RecibirCFDiResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.RecibirCFDi(BrameLix.BRL.WSBrameLixi4.RecibirCFDiRequest request) {
            return base.Channel.RecibirCFDi(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString RecibirCFDi(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WSBrameLixi4.RecibirCFDiRequest inValue = new BrameLix.BRL.WSBrameLixi4.RecibirCFDiRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.RecibirCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi4.RecibirCFDiResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).RecibirCFDi(inValue);
            return retVal.Body.RecibirCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.TimbrarCFDi_SelladoResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.TimbrarCFDi_Sellado(BrameLix.BRL.WSBrameLixi4.TimbrarCFDi_SelladoRequest request) {
            return base.Channel.TimbrarCFDi_Sellado(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString TimbrarCFDi_Sellado(string stringXML) {
            BrameLix.BRL.WSBrameLixi4.TimbrarCFDi_SelladoRequest inValue = new BrameLix.BRL.WSBrameLixi4.TimbrarCFDi_SelladoRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.TimbrarCFDi_SelladoRequestBody();
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi4.TimbrarCFDi_SelladoResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).TimbrarCFDi_Sellado(inValue);
            return retVal.Body.TimbrarCFDi_SelladoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.SubeArchivoZIPResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.SubeArchivoZIP(BrameLix.BRL.WSBrameLixi4.SubeArchivoZIPRequest request) {
            return base.Channel.SubeArchivoZIP(request);
        }
        
        public string SubeArchivoZIP(string fileName, byte[] bytesArchivo) {
            BrameLix.BRL.WSBrameLixi4.SubeArchivoZIPRequest inValue = new BrameLix.BRL.WSBrameLixi4.SubeArchivoZIPRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.SubeArchivoZIPRequestBody();
            inValue.Body.fileName = fileName;
            inValue.Body.bytesArchivo = bytesArchivo;
            BrameLix.BRL.WSBrameLixi4.SubeArchivoZIPResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).SubeArchivoZIP(inValue);
            return retVal.Body.SubeArchivoZIPResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.ObtenerAcuseEnvioResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.ObtenerAcuseEnvio(BrameLix.BRL.WSBrameLixi4.ObtenerAcuseEnvioRequest request) {
            return base.Channel.ObtenerAcuseEnvio(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString ObtenerAcuseEnvio(string rfcEmisor, string UUID) {
            BrameLix.BRL.WSBrameLixi4.ObtenerAcuseEnvioRequest inValue = new BrameLix.BRL.WSBrameLixi4.ObtenerAcuseEnvioRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.ObtenerAcuseEnvioRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.UUID = UUID;
            BrameLix.BRL.WSBrameLixi4.ObtenerAcuseEnvioResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).ObtenerAcuseEnvio(inValue);
            return retVal.Body.ObtenerAcuseEnvioResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.ConsultarTimbreReferenciaResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.ConsultarTimbreReferencia(BrameLix.BRL.WSBrameLixi4.ConsultarTimbreReferenciaRequest request) {
            return base.Channel.ConsultarTimbreReferencia(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString ConsultarTimbreReferencia(string rfcEmisor, string referencia) {
            BrameLix.BRL.WSBrameLixi4.ConsultarTimbreReferenciaRequest inValue = new BrameLix.BRL.WSBrameLixi4.ConsultarTimbreReferenciaRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.ConsultarTimbreReferenciaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.referencia = referencia;
            BrameLix.BRL.WSBrameLixi4.ConsultarTimbreReferenciaResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).ConsultarTimbreReferencia(inValue);
            return retVal.Body.ConsultarTimbreReferenciaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRestantesResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.ConsultaFoliosRestantes(BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRestantesRequest request) {
            return base.Channel.ConsultaFoliosRestantes(request);
        }
        
        public string ConsultaFoliosRestantes(string rfcCompania) {
            BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRestantesRequest inValue = new BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRestantesRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRestantesRequestBody();
            inValue.Body.rfcCompania = rfcCompania;
            BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRestantesResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).ConsultaFoliosRestantes(inValue);
            return retVal.Body.ConsultaFoliosRestantesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.ConsultaEstatusCFDiResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.ConsultaEstatusCFDi(BrameLix.BRL.WSBrameLixi4.ConsultaEstatusCFDiRequest request) {
            return base.Channel.ConsultaEstatusCFDi(request);
        }
        
        public string ConsultaEstatusCFDi(string uuid, string rfcEmisor, string rfcReceptor, string Total) {
            BrameLix.BRL.WSBrameLixi4.ConsultaEstatusCFDiRequest inValue = new BrameLix.BRL.WSBrameLixi4.ConsultaEstatusCFDiRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.ConsultaEstatusCFDiRequestBody();
            inValue.Body.uuid = uuid;
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.rfcReceptor = rfcReceptor;
            inValue.Body.Total = Total;
            BrameLix.BRL.WSBrameLixi4.ConsultaEstatusCFDiResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).ConsultaEstatusCFDi(inValue);
            return retVal.Body.ConsultaEstatusCFDiResult;
        }
        
        public System.DateTime ConsultarFechaHora() {
            return base.Channel.ConsultarFechaHora();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.TimbraRetencionResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.TimbraRetencion(BrameLix.BRL.WSBrameLixi4.TimbraRetencionRequest request) {
            return base.Channel.TimbraRetencion(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString TimbraRetencion(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WSBrameLixi4.TimbraRetencionRequest inValue = new BrameLix.BRL.WSBrameLixi4.TimbraRetencionRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.TimbraRetencionRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi4.TimbraRetencionResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).TimbraRetencion(inValue);
            return retVal.Body.TimbraRetencionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.TimbrarCFDiPruebaResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.TimbrarCFDiPrueba(BrameLix.BRL.WSBrameLixi4.TimbrarCFDiPruebaRequest request) {
            return base.Channel.TimbrarCFDiPrueba(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString TimbrarCFDiPrueba(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WSBrameLixi4.TimbrarCFDiPruebaRequest inValue = new BrameLix.BRL.WSBrameLixi4.TimbrarCFDiPruebaRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.TimbrarCFDiPruebaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi4.TimbrarCFDiPruebaResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).TimbrarCFDiPrueba(inValue);
            return retVal.Body.TimbrarCFDiPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.VencimientoFoliosResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.VencimientoFolios(BrameLix.BRL.WSBrameLixi4.VencimientoFoliosRequest request) {
            return base.Channel.VencimientoFolios(request);
        }
        
        public string VencimientoFolios(string rfcEmisor) {
            BrameLix.BRL.WSBrameLixi4.VencimientoFoliosRequest inValue = new BrameLix.BRL.WSBrameLixi4.VencimientoFoliosRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.VencimientoFoliosRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            BrameLix.BRL.WSBrameLixi4.VencimientoFoliosResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).VencimientoFolios(inValue);
            return retVal.Body.VencimientoFoliosResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.TimbrarCFDi_Sellado_PruebasResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.TimbrarCFDi_Sellado_Pruebas(BrameLix.BRL.WSBrameLixi4.TimbrarCFDi_Sellado_PruebasRequest request) {
            return base.Channel.TimbrarCFDi_Sellado_Pruebas(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString TimbrarCFDi_Sellado_Pruebas(string stringXML) {
            BrameLix.BRL.WSBrameLixi4.TimbrarCFDi_Sellado_PruebasRequest inValue = new BrameLix.BRL.WSBrameLixi4.TimbrarCFDi_Sellado_PruebasRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.TimbrarCFDi_Sellado_PruebasRequestBody();
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi4.TimbrarCFDi_Sellado_PruebasResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).TimbrarCFDi_Sellado_Pruebas(inValue);
            return retVal.Body.TimbrarCFDi_Sellado_PruebasResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.RecibirCFDiPruebaResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.RecibirCFDiPrueba(BrameLix.BRL.WSBrameLixi4.RecibirCFDiPruebaRequest request) {
            return base.Channel.RecibirCFDiPrueba(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString RecibirCFDiPrueba(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WSBrameLixi4.RecibirCFDiPruebaRequest inValue = new BrameLix.BRL.WSBrameLixi4.RecibirCFDiPruebaRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.RecibirCFDiPruebaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi4.RecibirCFDiPruebaResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).RecibirCFDiPrueba(inValue);
            return retVal.Body.RecibirCFDiPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRestantesPruebaResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.ConsultaFoliosRestantesPrueba(BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRestantesPruebaRequest request) {
            return base.Channel.ConsultaFoliosRestantesPrueba(request);
        }
        
        public string ConsultaFoliosRestantesPrueba(string rfcCompania) {
            BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRestantesPruebaRequest inValue = new BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRestantesPruebaRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRestantesPruebaRequestBody();
            inValue.Body.rfcCompania = rfcCompania;
            BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRestantesPruebaResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).ConsultaFoliosRestantesPrueba(inValue);
            return retVal.Body.ConsultaFoliosRestantesPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.ConsultaEstatusCFDiPruebaResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.ConsultaEstatusCFDiPrueba(BrameLix.BRL.WSBrameLixi4.ConsultaEstatusCFDiPruebaRequest request) {
            return base.Channel.ConsultaEstatusCFDiPrueba(request);
        }
        
        public string ConsultaEstatusCFDiPrueba(string uuid, string rfcEmisor, string rfcReceptor, string Total) {
            BrameLix.BRL.WSBrameLixi4.ConsultaEstatusCFDiPruebaRequest inValue = new BrameLix.BRL.WSBrameLixi4.ConsultaEstatusCFDiPruebaRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.ConsultaEstatusCFDiPruebaRequestBody();
            inValue.Body.uuid = uuid;
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.rfcReceptor = rfcReceptor;
            inValue.Body.Total = Total;
            BrameLix.BRL.WSBrameLixi4.ConsultaEstatusCFDiPruebaResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).ConsultaEstatusCFDiPrueba(inValue);
            return retVal.Body.ConsultaEstatusCFDiPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.InsertaPeticionResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.InsertaPeticion(BrameLix.BRL.WSBrameLixi4.InsertaPeticionRequest request) {
            return base.Channel.InsertaPeticion(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString InsertaPeticion(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WSBrameLixi4.InsertaPeticionRequest inValue = new BrameLix.BRL.WSBrameLixi4.InsertaPeticionRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.InsertaPeticionRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi4.InsertaPeticionResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).InsertaPeticion(inValue);
            return retVal.Body.InsertaPeticionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.TimbrarCFDiPruebasResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.TimbrarCFDiPruebas(BrameLix.BRL.WSBrameLixi4.TimbrarCFDiPruebasRequest request) {
            return base.Channel.TimbrarCFDiPruebas(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString TimbrarCFDiPruebas(string idPeticion, string llavePeticion, string rfcEmisor) {
            BrameLix.BRL.WSBrameLixi4.TimbrarCFDiPruebasRequest inValue = new BrameLix.BRL.WSBrameLixi4.TimbrarCFDiPruebasRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.TimbrarCFDiPruebasRequestBody();
            inValue.Body.idPeticion = idPeticion;
            inValue.Body.llavePeticion = llavePeticion;
            inValue.Body.rfcEmisor = rfcEmisor;
            BrameLix.BRL.WSBrameLixi4.TimbrarCFDiPruebasResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).TimbrarCFDiPruebas(inValue);
            return retVal.Body.TimbrarCFDiPruebasResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.TimbraRetencionesResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.TimbraRetenciones(BrameLix.BRL.WSBrameLixi4.TimbraRetencionesRequest request) {
            return base.Channel.TimbraRetenciones(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString TimbraRetenciones(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WSBrameLixi4.TimbraRetencionesRequest inValue = new BrameLix.BRL.WSBrameLixi4.TimbraRetencionesRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.TimbraRetencionesRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi4.TimbraRetencionesResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).TimbraRetenciones(inValue);
            return retVal.Body.TimbraRetencionesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.GuardaCFDiResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.GuardaCFDi(BrameLix.BRL.WSBrameLixi4.GuardaCFDiRequest request) {
            return base.Channel.GuardaCFDi(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString GuardaCFDi(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WSBrameLixi4.GuardaCFDiRequest inValue = new BrameLix.BRL.WSBrameLixi4.GuardaCFDiRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.GuardaCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WSBrameLixi4.GuardaCFDiResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).GuardaCFDi(inValue);
            return retVal.Body.GuardaCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.ActualizarCFDiResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.ActualizarCFDi(BrameLix.BRL.WSBrameLixi4.ActualizarCFDiRequest request) {
            return base.Channel.ActualizarCFDi(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString ActualizarCFDi(string rfcEmisor, string stringXML, string idPeticion) {
            BrameLix.BRL.WSBrameLixi4.ActualizarCFDiRequest inValue = new BrameLix.BRL.WSBrameLixi4.ActualizarCFDiRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.ActualizarCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            inValue.Body.idPeticion = idPeticion;
            BrameLix.BRL.WSBrameLixi4.ActualizarCFDiResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).ActualizarCFDi(inValue);
            return retVal.Body.ActualizarCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.TimbraCFDiGuardadoResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.TimbraCFDiGuardado(BrameLix.BRL.WSBrameLixi4.TimbraCFDiGuardadoRequest request) {
            return base.Channel.TimbraCFDiGuardado(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.ArrayOfString TimbraCFDiGuardado(string rfcEmisor, string idPeticion) {
            BrameLix.BRL.WSBrameLixi4.TimbraCFDiGuardadoRequest inValue = new BrameLix.BRL.WSBrameLixi4.TimbraCFDiGuardadoRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.TimbraCFDiGuardadoRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.idPeticion = idPeticion;
            BrameLix.BRL.WSBrameLixi4.TimbraCFDiGuardadoResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).TimbraCFDiGuardado(inValue);
            return retVal.Body.TimbraCFDiGuardadoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.EstaTimbradoResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.EstaTimbrado(BrameLix.BRL.WSBrameLixi4.EstaTimbradoRequest request) {
            return base.Channel.EstaTimbrado(request);
        }
        
        public bool EstaTimbrado(string rfcEmisor, string idPeticion) {
            BrameLix.BRL.WSBrameLixi4.EstaTimbradoRequest inValue = new BrameLix.BRL.WSBrameLixi4.EstaTimbradoRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.EstaTimbradoRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.idPeticion = idPeticion;
            BrameLix.BRL.WSBrameLixi4.EstaTimbradoResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).EstaTimbrado(inValue);
            return retVal.Body.EstaTimbradoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.ComprobarEstadoServidorResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.ComprobarEstadoServidor(BrameLix.BRL.WSBrameLixi4.ComprobarEstadoServidorRequest request) {
            return base.Channel.ComprobarEstadoServidor(request);
        }
        
        public bool ComprobarEstadoServidor(out BrameLix.BRL.WSBrameLixi4.ArrayOfString oMensajes) {
            BrameLix.BRL.WSBrameLixi4.ComprobarEstadoServidorRequest inValue = new BrameLix.BRL.WSBrameLixi4.ComprobarEstadoServidorRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.ComprobarEstadoServidorRequestBody();
            BrameLix.BRL.WSBrameLixi4.ComprobarEstadoServidorResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).ComprobarEstadoServidor(inValue);
            oMensajes = retVal.Body.oMensajes;
            return retVal.Body.ComprobarEstadoServidorResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.ConsultaCertificadoResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.ConsultaCertificado(BrameLix.BRL.WSBrameLixi4.ConsultaCertificadoRequest request) {
            return base.Channel.ConsultaCertificado(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.Certificado ConsultaCertificado(string rfc, string numeroCertificado) {
            BrameLix.BRL.WSBrameLixi4.ConsultaCertificadoRequest inValue = new BrameLix.BRL.WSBrameLixi4.ConsultaCertificadoRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.ConsultaCertificadoRequestBody();
            inValue.Body.rfc = rfc;
            inValue.Body.numeroCertificado = numeroCertificado;
            BrameLix.BRL.WSBrameLixi4.ConsultaCertificadoResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).ConsultaCertificado(inValue);
            return retVal.Body.ConsultaCertificadoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WSBrameLixi4.ConsultaFoliosResponse BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap.ConsultaFolios(BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRequest request) {
            return base.Channel.ConsultaFolios(request);
        }
        
        public BrameLix.BRL.WSBrameLixi4.Folios ConsultaFolios(string rfc, string numeroAprobacion, string anoAprobacion, string serie, string siguienteFolio) {
            BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRequest inValue = new BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRequest();
            inValue.Body = new BrameLix.BRL.WSBrameLixi4.ConsultaFoliosRequestBody();
            inValue.Body.rfc = rfc;
            inValue.Body.numeroAprobacion = numeroAprobacion;
            inValue.Body.anoAprobacion = anoAprobacion;
            inValue.Body.serie = serie;
            inValue.Body.siguienteFolio = siguienteFolio;
            BrameLix.BRL.WSBrameLixi4.ConsultaFoliosResponse retVal = ((BrameLix.BRL.WSBrameLixi4.WSBrameLixiSoap)(this)).ConsultaFolios(inValue);
            return retVal.Body.ConsultaFoliosResult;
        }
    }
}
