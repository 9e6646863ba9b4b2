namespace BrameLix.BRL.WebServiceLocalPruebas {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class WSBrameLixiSoapClient : System.ServiceModel.ClientBase<BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap>, BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap {
        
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
        BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.TimbrarCFDi(BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiRequest request) {
            return base.Channel.TimbrarCFDi(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString TimbrarCFDi(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).TimbrarCFDi(inValue);
            return retVal.Body.TimbrarCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.RecibirCFDiResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.RecibirCFDi(BrameLix.BRL.WebServiceLocalPruebas.RecibirCFDiRequest request) {
            return base.Channel.RecibirCFDi(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString RecibirCFDi(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WebServiceLocalPruebas.RecibirCFDiRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.RecibirCFDiRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.RecibirCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WebServiceLocalPruebas.RecibirCFDiResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).RecibirCFDi(inValue);
            return retVal.Body.RecibirCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDi_SelladoResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.TimbrarCFDi_Sellado(BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDi_SelladoRequest request) {
            return base.Channel.TimbrarCFDi_Sellado(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString TimbrarCFDi_Sellado(string stringXML) {
            BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDi_SelladoRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDi_SelladoRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDi_SelladoRequestBody();
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDi_SelladoResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).TimbrarCFDi_Sellado(inValue);
            return retVal.Body.TimbrarCFDi_SelladoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.SubeArchivoZIPResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.SubeArchivoZIP(BrameLix.BRL.WebServiceLocalPruebas.SubeArchivoZIPRequest request) {
            return base.Channel.SubeArchivoZIP(request);
        }
        
        public string SubeArchivoZIP(string fileName, byte[] bytesArchivo) {
            BrameLix.BRL.WebServiceLocalPruebas.SubeArchivoZIPRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.SubeArchivoZIPRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.SubeArchivoZIPRequestBody();
            inValue.Body.fileName = fileName;
            inValue.Body.bytesArchivo = bytesArchivo;
            BrameLix.BRL.WebServiceLocalPruebas.SubeArchivoZIPResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).SubeArchivoZIP(inValue);
            return retVal.Body.SubeArchivoZIPResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.ObtenerAcuseEnvioResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.ObtenerAcuseEnvio(BrameLix.BRL.WebServiceLocalPruebas.ObtenerAcuseEnvioRequest request) {
            return base.Channel.ObtenerAcuseEnvio(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString ObtenerAcuseEnvio(string rfcEmisor, string UUID) {
            BrameLix.BRL.WebServiceLocalPruebas.ObtenerAcuseEnvioRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.ObtenerAcuseEnvioRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.ObtenerAcuseEnvioRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.UUID = UUID;
            BrameLix.BRL.WebServiceLocalPruebas.ObtenerAcuseEnvioResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).ObtenerAcuseEnvio(inValue);
            return retVal.Body.ObtenerAcuseEnvioResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.ConsultarTimbreReferenciaResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.ConsultarTimbreReferencia(BrameLix.BRL.WebServiceLocalPruebas.ConsultarTimbreReferenciaRequest request) {
            return base.Channel.ConsultarTimbreReferencia(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString ConsultarTimbreReferencia(string rfcEmisor, string referencia) {
            BrameLix.BRL.WebServiceLocalPruebas.ConsultarTimbreReferenciaRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.ConsultarTimbreReferenciaRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.ConsultarTimbreReferenciaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.referencia = referencia;
            BrameLix.BRL.WebServiceLocalPruebas.ConsultarTimbreReferenciaResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).ConsultarTimbreReferencia(inValue);
            return retVal.Body.ConsultarTimbreReferenciaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRestantesResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.ConsultaFoliosRestantes(BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRestantesRequest request) {
            return base.Channel.ConsultaFoliosRestantes(request);
        }
        
        public string ConsultaFoliosRestantes(string rfcCompania) {
            BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRestantesRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRestantesRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRestantesRequestBody();
            inValue.Body.rfcCompania = rfcCompania;
            BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRestantesResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).ConsultaFoliosRestantes(inValue);
            return retVal.Body.ConsultaFoliosRestantesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.ConsultaEstatusCFDiResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.ConsultaEstatusCFDi(BrameLix.BRL.WebServiceLocalPruebas.ConsultaEstatusCFDiRequest request) {
            return base.Channel.ConsultaEstatusCFDi(request);
        }
        
        public string ConsultaEstatusCFDi(string uuid, string rfcEmisor, string rfcReceptor, string Total) {
            BrameLix.BRL.WebServiceLocalPruebas.ConsultaEstatusCFDiRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.ConsultaEstatusCFDiRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.ConsultaEstatusCFDiRequestBody();
            inValue.Body.uuid = uuid;
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.rfcReceptor = rfcReceptor;
            inValue.Body.Total = Total;
            BrameLix.BRL.WebServiceLocalPruebas.ConsultaEstatusCFDiResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).ConsultaEstatusCFDi(inValue);
            return retVal.Body.ConsultaEstatusCFDiResult;
        }
        
        public System.DateTime ConsultarFechaHora() {
            return base.Channel.ConsultarFechaHora();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.TimbraRetencionResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.TimbraRetencion(BrameLix.BRL.WebServiceLocalPruebas.TimbraRetencionRequest request) {
            return base.Channel.TimbraRetencion(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString TimbraRetencion(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WebServiceLocalPruebas.TimbraRetencionRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.TimbraRetencionRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.TimbraRetencionRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WebServiceLocalPruebas.TimbraRetencionResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).TimbraRetencion(inValue);
            return retVal.Body.TimbraRetencionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiPruebaResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.TimbrarCFDiPrueba(BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiPruebaRequest request) {
            return base.Channel.TimbrarCFDiPrueba(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString TimbrarCFDiPrueba(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiPruebaRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiPruebaRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiPruebaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiPruebaResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).TimbrarCFDiPrueba(inValue);
            return retVal.Body.TimbrarCFDiPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.VencimientoFoliosResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.VencimientoFolios(BrameLix.BRL.WebServiceLocalPruebas.VencimientoFoliosRequest request) {
            return base.Channel.VencimientoFolios(request);
        }
        
        public string VencimientoFolios(string rfcEmisor) {
            BrameLix.BRL.WebServiceLocalPruebas.VencimientoFoliosRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.VencimientoFoliosRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.VencimientoFoliosRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            BrameLix.BRL.WebServiceLocalPruebas.VencimientoFoliosResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).VencimientoFolios(inValue);
            return retVal.Body.VencimientoFoliosResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDi_Sellado_PruebasResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.TimbrarCFDi_Sellado_Pruebas(BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDi_Sellado_PruebasRequest request) {
            return base.Channel.TimbrarCFDi_Sellado_Pruebas(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString TimbrarCFDi_Sellado_Pruebas(string stringXML) {
            BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDi_Sellado_PruebasRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDi_Sellado_PruebasRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDi_Sellado_PruebasRequestBody();
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDi_Sellado_PruebasResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).TimbrarCFDi_Sellado_Pruebas(inValue);
            return retVal.Body.TimbrarCFDi_Sellado_PruebasResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.RecibirCFDiPruebaResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.RecibirCFDiPrueba(BrameLix.BRL.WebServiceLocalPruebas.RecibirCFDiPruebaRequest request) {
            return base.Channel.RecibirCFDiPrueba(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString RecibirCFDiPrueba(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WebServiceLocalPruebas.RecibirCFDiPruebaRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.RecibirCFDiPruebaRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.RecibirCFDiPruebaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WebServiceLocalPruebas.RecibirCFDiPruebaResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).RecibirCFDiPrueba(inValue);
            return retVal.Body.RecibirCFDiPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRestantesPruebaResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.ConsultaFoliosRestantesPrueba(BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRestantesPruebaRequest request) {
            return base.Channel.ConsultaFoliosRestantesPrueba(request);
        }
        
        public string ConsultaFoliosRestantesPrueba(string rfcCompania) {
            BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRestantesPruebaRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRestantesPruebaRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRestantesPruebaRequestBody();
            inValue.Body.rfcCompania = rfcCompania;
            BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRestantesPruebaResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).ConsultaFoliosRestantesPrueba(inValue);
            return retVal.Body.ConsultaFoliosRestantesPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.ConsultaEstatusCFDiPruebaResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.ConsultaEstatusCFDiPrueba(BrameLix.BRL.WebServiceLocalPruebas.ConsultaEstatusCFDiPruebaRequest request) {
            return base.Channel.ConsultaEstatusCFDiPrueba(request);
        }
        
        public string ConsultaEstatusCFDiPrueba(string uuid, string rfcEmisor, string rfcReceptor, string Total) {
            BrameLix.BRL.WebServiceLocalPruebas.ConsultaEstatusCFDiPruebaRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.ConsultaEstatusCFDiPruebaRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.ConsultaEstatusCFDiPruebaRequestBody();
            inValue.Body.uuid = uuid;
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.rfcReceptor = rfcReceptor;
            inValue.Body.Total = Total;
            BrameLix.BRL.WebServiceLocalPruebas.ConsultaEstatusCFDiPruebaResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).ConsultaEstatusCFDiPrueba(inValue);
            return retVal.Body.ConsultaEstatusCFDiPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.InsertaPeticionResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.InsertaPeticion(BrameLix.BRL.WebServiceLocalPruebas.InsertaPeticionRequest request) {
            return base.Channel.InsertaPeticion(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString InsertaPeticion(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WebServiceLocalPruebas.InsertaPeticionRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.InsertaPeticionRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.InsertaPeticionRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WebServiceLocalPruebas.InsertaPeticionResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).InsertaPeticion(inValue);
            return retVal.Body.InsertaPeticionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiPruebasResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.TimbrarCFDiPruebas(BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiPruebasRequest request) {
            return base.Channel.TimbrarCFDiPruebas(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString TimbrarCFDiPruebas(string idPeticion, string llavePeticion, string rfcEmisor) {
            BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiPruebasRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiPruebasRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiPruebasRequestBody();
            inValue.Body.idPeticion = idPeticion;
            inValue.Body.llavePeticion = llavePeticion;
            inValue.Body.rfcEmisor = rfcEmisor;
            BrameLix.BRL.WebServiceLocalPruebas.TimbrarCFDiPruebasResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).TimbrarCFDiPruebas(inValue);
            return retVal.Body.TimbrarCFDiPruebasResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.TimbraRetencionesResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.TimbraRetenciones(BrameLix.BRL.WebServiceLocalPruebas.TimbraRetencionesRequest request) {
            return base.Channel.TimbraRetenciones(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString TimbraRetenciones(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WebServiceLocalPruebas.TimbraRetencionesRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.TimbraRetencionesRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.TimbraRetencionesRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WebServiceLocalPruebas.TimbraRetencionesResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).TimbraRetenciones(inValue);
            return retVal.Body.TimbraRetencionesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.GuardaCFDiResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.GuardaCFDi(BrameLix.BRL.WebServiceLocalPruebas.GuardaCFDiRequest request) {
            return base.Channel.GuardaCFDi(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString GuardaCFDi(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WebServiceLocalPruebas.GuardaCFDiRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.GuardaCFDiRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.GuardaCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WebServiceLocalPruebas.GuardaCFDiResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).GuardaCFDi(inValue);
            return retVal.Body.GuardaCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.ActualizarCFDiResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.ActualizarCFDi(BrameLix.BRL.WebServiceLocalPruebas.ActualizarCFDiRequest request) {
            return base.Channel.ActualizarCFDi(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString ActualizarCFDi(string rfcEmisor, string stringXML, string idPeticion) {
            BrameLix.BRL.WebServiceLocalPruebas.ActualizarCFDiRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.ActualizarCFDiRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.ActualizarCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            inValue.Body.idPeticion = idPeticion;
            BrameLix.BRL.WebServiceLocalPruebas.ActualizarCFDiResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).ActualizarCFDi(inValue);
            return retVal.Body.ActualizarCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.TimbraCFDiGuardadoResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.TimbraCFDiGuardado(BrameLix.BRL.WebServiceLocalPruebas.TimbraCFDiGuardadoRequest request) {
            return base.Channel.TimbraCFDiGuardado(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString TimbraCFDiGuardado(string rfcEmisor, string idPeticion) {
            BrameLix.BRL.WebServiceLocalPruebas.TimbraCFDiGuardadoRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.TimbraCFDiGuardadoRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.TimbraCFDiGuardadoRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.idPeticion = idPeticion;
            BrameLix.BRL.WebServiceLocalPruebas.TimbraCFDiGuardadoResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).TimbraCFDiGuardado(inValue);
            return retVal.Body.TimbraCFDiGuardadoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.EstaTimbradoResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.EstaTimbrado(BrameLix.BRL.WebServiceLocalPruebas.EstaTimbradoRequest request) {
            return base.Channel.EstaTimbrado(request);
        }
        
        public bool EstaTimbrado(string rfcEmisor, string idPeticion) {
            BrameLix.BRL.WebServiceLocalPruebas.EstaTimbradoRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.EstaTimbradoRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.EstaTimbradoRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.idPeticion = idPeticion;
            BrameLix.BRL.WebServiceLocalPruebas.EstaTimbradoResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).EstaTimbrado(inValue);
            return retVal.Body.EstaTimbradoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.ComprobarEstadoServidorResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.ComprobarEstadoServidor(BrameLix.BRL.WebServiceLocalPruebas.ComprobarEstadoServidorRequest request) {
            return base.Channel.ComprobarEstadoServidor(request);
        }
        
        public bool ComprobarEstadoServidor(out BrameLix.BRL.WebServiceLocalPruebas.ArrayOfString oMensajes) {
            BrameLix.BRL.WebServiceLocalPruebas.ComprobarEstadoServidorRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.ComprobarEstadoServidorRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.ComprobarEstadoServidorRequestBody();
            BrameLix.BRL.WebServiceLocalPruebas.ComprobarEstadoServidorResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).ComprobarEstadoServidor(inValue);
            oMensajes = retVal.Body.oMensajes;
            return retVal.Body.ComprobarEstadoServidorResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.ConsultaCertificadoResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.ConsultaCertificado(BrameLix.BRL.WebServiceLocalPruebas.ConsultaCertificadoRequest request) {
            return base.Channel.ConsultaCertificado(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.Certificado ConsultaCertificado(string rfc, string numeroCertificado) {
            BrameLix.BRL.WebServiceLocalPruebas.ConsultaCertificadoRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.ConsultaCertificadoRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.ConsultaCertificadoRequestBody();
            inValue.Body.rfc = rfc;
            inValue.Body.numeroCertificado = numeroCertificado;
            BrameLix.BRL.WebServiceLocalPruebas.ConsultaCertificadoResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).ConsultaCertificado(inValue);
            return retVal.Body.ConsultaCertificadoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosResponse BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap.ConsultaFolios(BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRequest request) {
            return base.Channel.ConsultaFolios(request);
        }
        
        public BrameLix.BRL.WebServiceLocalPruebas.Folios ConsultaFolios(string rfc, string numeroAprobacion, string anoAprobacion, string serie, string siguienteFolio) {
            BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRequest inValue = new BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRequest();
            inValue.Body = new BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosRequestBody();
            inValue.Body.rfc = rfc;
            inValue.Body.numeroAprobacion = numeroAprobacion;
            inValue.Body.anoAprobacion = anoAprobacion;
            inValue.Body.serie = serie;
            inValue.Body.siguienteFolio = siguienteFolio;
            BrameLix.BRL.WebServiceLocalPruebas.ConsultaFoliosResponse retVal = ((BrameLix.BRL.WebServiceLocalPruebas.WSBrameLixiSoap)(this)).ConsultaFolios(inValue);
            return retVal.Body.ConsultaFoliosResult;
        }
    }
}
