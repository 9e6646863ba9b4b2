namespace BrameLix.BRL.WSBrameLixi_33 {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class WSBrameLixiSoapClient : System.ServiceModel.ClientBase<WSBrameLixiSoap>, WSBrameLixiSoap {
        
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
        TimbrarCFDiResponse WSBrameLixiSoap.TimbrarCFDi(TimbrarCFDiRequest request) {
            return base.Channel.TimbrarCFDi(request);
        }
        
        public ArrayOfString TimbrarCFDi(string rfcEmisor, string stringXML) {
            TimbrarCFDiRequest inValue = new TimbrarCFDiRequest();
            inValue.Body = new TimbrarCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            TimbrarCFDiResponse retVal = ((WSBrameLixiSoap)(this)).TimbrarCFDi(inValue);
            return retVal.Body.TimbrarCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RecibirCFDiResponse WSBrameLixiSoap.RecibirCFDi(RecibirCFDiRequest request) {
            return base.Channel.RecibirCFDi(request);
        }
        
        public ArrayOfString RecibirCFDi(string rfcEmisor, string stringXML) {
            RecibirCFDiRequest inValue = new RecibirCFDiRequest();
            inValue.Body = new RecibirCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            RecibirCFDiResponse retVal = ((WSBrameLixiSoap)(this)).RecibirCFDi(inValue);
            return retVal.Body.RecibirCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TimbrarCFDi_SelladoResponse WSBrameLixiSoap.TimbrarCFDi_Sellado(TimbrarCFDi_SelladoRequest request) {
            return base.Channel.TimbrarCFDi_Sellado(request);
        }
        
        public ArrayOfString TimbrarCFDi_Sellado(string stringXML) {
            TimbrarCFDi_SelladoRequest inValue = new TimbrarCFDi_SelladoRequest();
            inValue.Body = new TimbrarCFDi_SelladoRequestBody();
            inValue.Body.stringXML = stringXML;
            TimbrarCFDi_SelladoResponse retVal = ((WSBrameLixiSoap)(this)).TimbrarCFDi_Sellado(inValue);
            return retVal.Body.TimbrarCFDi_SelladoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SubeArchivoZIPResponse WSBrameLixiSoap.SubeArchivoZIP(SubeArchivoZIPRequest request) {
            return base.Channel.SubeArchivoZIP(request);
        }
        
        public string SubeArchivoZIP(string fileName, byte[] bytesArchivo) {
            SubeArchivoZIPRequest inValue = new SubeArchivoZIPRequest();
            inValue.Body = new SubeArchivoZIPRequestBody();
            inValue.Body.fileName = fileName;
            inValue.Body.bytesArchivo = bytesArchivo;
            SubeArchivoZIPResponse retVal = ((WSBrameLixiSoap)(this)).SubeArchivoZIP(inValue);
            return retVal.Body.SubeArchivoZIPResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ObtenerAcuseEnvioResponse WSBrameLixiSoap.ObtenerAcuseEnvio(ObtenerAcuseEnvioRequest request) {
            return base.Channel.ObtenerAcuseEnvio(request);
        }
        
        public ArrayOfString ObtenerAcuseEnvio(string rfcEmisor, string UUID) {
            ObtenerAcuseEnvioRequest inValue = new ObtenerAcuseEnvioRequest();
            inValue.Body = new ObtenerAcuseEnvioRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.UUID = UUID;
            ObtenerAcuseEnvioResponse retVal = ((WSBrameLixiSoap)(this)).ObtenerAcuseEnvio(inValue);
            return retVal.Body.ObtenerAcuseEnvioResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ConsultarTimbreReferenciaResponse WSBrameLixiSoap.ConsultarTimbreReferencia(ConsultarTimbreReferenciaRequest request) {
            return base.Channel.ConsultarTimbreReferencia(request);
        }
        
        public ArrayOfString ConsultarTimbreReferencia(string rfcEmisor, string referencia) {
            ConsultarTimbreReferenciaRequest inValue = new ConsultarTimbreReferenciaRequest();
            inValue.Body = new ConsultarTimbreReferenciaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.referencia = referencia;
            ConsultarTimbreReferenciaResponse retVal = ((WSBrameLixiSoap)(this)).ConsultarTimbreReferencia(inValue);
            return retVal.Body.ConsultarTimbreReferenciaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ConsultaFoliosRestantesResponse WSBrameLixiSoap.ConsultaFoliosRestantes(ConsultaFoliosRestantesRequest request) {
            return base.Channel.ConsultaFoliosRestantes(request);
        }
        
        public string ConsultaFoliosRestantes(string rfcCompania) {
            ConsultaFoliosRestantesRequest inValue = new ConsultaFoliosRestantesRequest();
            inValue.Body = new ConsultaFoliosRestantesRequestBody();
            inValue.Body.rfcCompania = rfcCompania;
            ConsultaFoliosRestantesResponse retVal = ((WSBrameLixiSoap)(this)).ConsultaFoliosRestantes(inValue);
            return retVal.Body.ConsultaFoliosRestantesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ConsultaEstatusCFDiResponse WSBrameLixiSoap.ConsultaEstatusCFDi(ConsultaEstatusCFDiRequest request) {
            return base.Channel.ConsultaEstatusCFDi(request);
        }
        
        public string ConsultaEstatusCFDi(string uuid, string rfcEmisor, string rfcReceptor, string Total) {
            ConsultaEstatusCFDiRequest inValue = new ConsultaEstatusCFDiRequest();
            inValue.Body = new ConsultaEstatusCFDiRequestBody();
            inValue.Body.uuid = uuid;
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.rfcReceptor = rfcReceptor;
            inValue.Body.Total = Total;
            ConsultaEstatusCFDiResponse retVal = ((WSBrameLixiSoap)(this)).ConsultaEstatusCFDi(inValue);
            return retVal.Body.ConsultaEstatusCFDiResult;
        }
        
        public System.DateTime ConsultarFechaHora() {
            return base.Channel.ConsultarFechaHora();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TimbraRetencionResponse WSBrameLixiSoap.TimbraRetencion(TimbraRetencionRequest request) {
            return base.Channel.TimbraRetencion(request);
        }
        
        public ArrayOfString TimbraRetencion(string rfcEmisor, string stringXML) {
            TimbraRetencionRequest inValue = new TimbraRetencionRequest();
            inValue.Body = new TimbraRetencionRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            TimbraRetencionResponse retVal = ((WSBrameLixiSoap)(this)).TimbraRetencion(inValue);
            return retVal.Body.TimbraRetencionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TimbrarCFDiPruebaResponse WSBrameLixiSoap.TimbrarCFDiPrueba(TimbrarCFDiPruebaRequest request) {
            return base.Channel.TimbrarCFDiPrueba(request);
        }
        
        public ArrayOfString TimbrarCFDiPrueba(string rfcEmisor, string stringXML) {
            TimbrarCFDiPruebaRequest inValue = new TimbrarCFDiPruebaRequest();
            inValue.Body = new TimbrarCFDiPruebaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            TimbrarCFDiPruebaResponse retVal = ((WSBrameLixiSoap)(this)).TimbrarCFDiPrueba(inValue);
            return retVal.Body.TimbrarCFDiPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VencimientoFoliosResponse WSBrameLixiSoap.VencimientoFolios(VencimientoFoliosRequest request) {
            return base.Channel.VencimientoFolios(request);
        }
        
        public string VencimientoFolios(string rfcEmisor) {
            VencimientoFoliosRequest inValue = new VencimientoFoliosRequest();
            inValue.Body = new VencimientoFoliosRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            VencimientoFoliosResponse retVal = ((WSBrameLixiSoap)(this)).VencimientoFolios(inValue);
            return retVal.Body.VencimientoFoliosResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TimbrarCFDi_Sellado_PruebasResponse WSBrameLixiSoap.TimbrarCFDi_Sellado_Pruebas(TimbrarCFDi_Sellado_PruebasRequest request) {
            return base.Channel.TimbrarCFDi_Sellado_Pruebas(request);
        }
        
        public ArrayOfString TimbrarCFDi_Sellado_Pruebas(string stringXML) {
            TimbrarCFDi_Sellado_PruebasRequest inValue = new TimbrarCFDi_Sellado_PruebasRequest();
            inValue.Body = new TimbrarCFDi_Sellado_PruebasRequestBody();
            inValue.Body.stringXML = stringXML;
            TimbrarCFDi_Sellado_PruebasResponse retVal = ((WSBrameLixiSoap)(this)).TimbrarCFDi_Sellado_Pruebas(inValue);
            return retVal.Body.TimbrarCFDi_Sellado_PruebasResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RecibirCFDiPruebaResponse WSBrameLixiSoap.RecibirCFDiPrueba(RecibirCFDiPruebaRequest request) {
            return base.Channel.RecibirCFDiPrueba(request);
        }
        
        public ArrayOfString RecibirCFDiPrueba(string rfcEmisor, string stringXML) {
            RecibirCFDiPruebaRequest inValue = new RecibirCFDiPruebaRequest();
            inValue.Body = new RecibirCFDiPruebaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            RecibirCFDiPruebaResponse retVal = ((WSBrameLixiSoap)(this)).RecibirCFDiPrueba(inValue);
            return retVal.Body.RecibirCFDiPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ConsultaFoliosRestantesPruebaResponse WSBrameLixiSoap.ConsultaFoliosRestantesPrueba(ConsultaFoliosRestantesPruebaRequest request) {
            return base.Channel.ConsultaFoliosRestantesPrueba(request);
        }
        
        public string ConsultaFoliosRestantesPrueba(string rfcCompania) {
            ConsultaFoliosRestantesPruebaRequest inValue = new ConsultaFoliosRestantesPruebaRequest();
            inValue.Body = new ConsultaFoliosRestantesPruebaRequestBody();
            inValue.Body.rfcCompania = rfcCompania;
            ConsultaFoliosRestantesPruebaResponse retVal = ((WSBrameLixiSoap)(this)).ConsultaFoliosRestantesPrueba(inValue);
            return retVal.Body.ConsultaFoliosRestantesPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ConsultaEstatusCFDiPruebaResponse WSBrameLixiSoap.ConsultaEstatusCFDiPrueba(ConsultaEstatusCFDiPruebaRequest request) {
            return base.Channel.ConsultaEstatusCFDiPrueba(request);
        }
        
        public string ConsultaEstatusCFDiPrueba(string uuid, string rfcEmisor, string rfcReceptor, string Total) {
            ConsultaEstatusCFDiPruebaRequest inValue = new ConsultaEstatusCFDiPruebaRequest();
            inValue.Body = new ConsultaEstatusCFDiPruebaRequestBody();
            inValue.Body.uuid = uuid;
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.rfcReceptor = rfcReceptor;
            inValue.Body.Total = Total;
            ConsultaEstatusCFDiPruebaResponse retVal = ((WSBrameLixiSoap)(this)).ConsultaEstatusCFDiPrueba(inValue);
            return retVal.Body.ConsultaEstatusCFDiPruebaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        InsertaPeticionResponse WSBrameLixiSoap.InsertaPeticion(InsertaPeticionRequest request) {
            return base.Channel.InsertaPeticion(request);
        }
        
        public ArrayOfString InsertaPeticion(string rfcEmisor, string stringXML) {
            InsertaPeticionRequest inValue = new InsertaPeticionRequest();
            inValue.Body = new InsertaPeticionRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            InsertaPeticionResponse retVal = ((WSBrameLixiSoap)(this)).InsertaPeticion(inValue);
            return retVal.Body.InsertaPeticionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TimbrarCFDiPruebasResponse WSBrameLixiSoap.TimbrarCFDiPruebas(TimbrarCFDiPruebasRequest request) {
            return base.Channel.TimbrarCFDiPruebas(request);
        }
        
        public ArrayOfString TimbrarCFDiPruebas(string idPeticion, string llavePeticion, string rfcEmisor) {
            TimbrarCFDiPruebasRequest inValue = new TimbrarCFDiPruebasRequest();
            inValue.Body = new TimbrarCFDiPruebasRequestBody();
            inValue.Body.idPeticion = idPeticion;
            inValue.Body.llavePeticion = llavePeticion;
            inValue.Body.rfcEmisor = rfcEmisor;
            TimbrarCFDiPruebasResponse retVal = ((WSBrameLixiSoap)(this)).TimbrarCFDiPruebas(inValue);
            return retVal.Body.TimbrarCFDiPruebasResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TimbraRetencionesResponse WSBrameLixiSoap.TimbraRetenciones(TimbraRetencionesRequest request) {
            return base.Channel.TimbraRetenciones(request);
        }
        
        public ArrayOfString TimbraRetenciones(string rfcEmisor, string stringXML) {
            TimbraRetencionesRequest inValue = new TimbraRetencionesRequest();
            inValue.Body = new TimbraRetencionesRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            TimbraRetencionesResponse retVal = ((WSBrameLixiSoap)(this)).TimbraRetenciones(inValue);
            return retVal.Body.TimbraRetencionesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GuardaCFDiResponse WSBrameLixiSoap.GuardaCFDi(GuardaCFDiRequest request) {
            return base.Channel.GuardaCFDi(request);
        }
        
        public ArrayOfString GuardaCFDi(string rfcEmisor, string stringXML) {
            GuardaCFDiRequest inValue = new GuardaCFDiRequest();
            inValue.Body = new GuardaCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            GuardaCFDiResponse retVal = ((WSBrameLixiSoap)(this)).GuardaCFDi(inValue);
            return retVal.Body.GuardaCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ActualizarCFDiResponse WSBrameLixiSoap.ActualizarCFDi(ActualizarCFDiRequest request) {
            return base.Channel.ActualizarCFDi(request);
        }
        
        public ArrayOfString ActualizarCFDi(string rfcEmisor, string stringXML, string idPeticion) {
            ActualizarCFDiRequest inValue = new ActualizarCFDiRequest();
            inValue.Body = new ActualizarCFDiRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            inValue.Body.idPeticion = idPeticion;
            ActualizarCFDiResponse retVal = ((WSBrameLixiSoap)(this)).ActualizarCFDi(inValue);
            return retVal.Body.ActualizarCFDiResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TimbraCFDiGuardadoResponse WSBrameLixiSoap.TimbraCFDiGuardado(TimbraCFDiGuardadoRequest request) {
            return base.Channel.TimbraCFDiGuardado(request);
        }
        
        public ArrayOfString TimbraCFDiGuardado(string rfcEmisor, string idPeticion) {
            TimbraCFDiGuardadoRequest inValue = new TimbraCFDiGuardadoRequest();
            inValue.Body = new TimbraCFDiGuardadoRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.idPeticion = idPeticion;
            TimbraCFDiGuardadoResponse retVal = ((WSBrameLixiSoap)(this)).TimbraCFDiGuardado(inValue);
            return retVal.Body.TimbraCFDiGuardadoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EstaTimbradoResponse WSBrameLixiSoap.EstaTimbrado(EstaTimbradoRequest request) {
            return base.Channel.EstaTimbrado(request);
        }
        
        public bool EstaTimbrado(string rfcEmisor, string idPeticion) {
            EstaTimbradoRequest inValue = new EstaTimbradoRequest();
            inValue.Body = new EstaTimbradoRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.idPeticion = idPeticion;
            EstaTimbradoResponse retVal = ((WSBrameLixiSoap)(this)).EstaTimbrado(inValue);
            return retVal.Body.EstaTimbradoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ComprobarEstadoServidorResponse WSBrameLixiSoap.ComprobarEstadoServidor(ComprobarEstadoServidorRequest request) {
            return base.Channel.ComprobarEstadoServidor(request);
        }
        
        public bool ComprobarEstadoServidor(out ArrayOfString oMensajes) {
            ComprobarEstadoServidorRequest inValue = new ComprobarEstadoServidorRequest();
            inValue.Body = new ComprobarEstadoServidorRequestBody();
            ComprobarEstadoServidorResponse retVal = ((WSBrameLixiSoap)(this)).ComprobarEstadoServidor(inValue);
            oMensajes = retVal.Body.oMensajes;
            return retVal.Body.ComprobarEstadoServidorResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ConsultaCertificadoResponse WSBrameLixiSoap.ConsultaCertificado(ConsultaCertificadoRequest request) {
            return base.Channel.ConsultaCertificado(request);
        }
        
        public Certificado ConsultaCertificado(string rfc, string numeroCertificado) {
            ConsultaCertificadoRequest inValue = new ConsultaCertificadoRequest();
            inValue.Body = new ConsultaCertificadoRequestBody();
            inValue.Body.rfc = rfc;
            inValue.Body.numeroCertificado = numeroCertificado;
            ConsultaCertificadoResponse retVal = ((WSBrameLixiSoap)(this)).ConsultaCertificado(inValue);
            return retVal.Body.ConsultaCertificadoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ConsultaFoliosResponse WSBrameLixiSoap.ConsultaFolios(ConsultaFoliosRequest request) {
            return base.Channel.ConsultaFolios(request);
        }
        
        public Folios ConsultaFolios(string rfc, string numeroAprobacion, string anoAprobacion, string serie, string siguienteFolio) {
            ConsultaFoliosRequest inValue = new ConsultaFoliosRequest();
            inValue.Body = new ConsultaFoliosRequestBody();
            inValue.Body.rfc = rfc;
            inValue.Body.numeroAprobacion = numeroAprobacion;
            inValue.Body.anoAprobacion = anoAprobacion;
            inValue.Body.serie = serie;
            inValue.Body.siguienteFolio = siguienteFolio;
            ConsultaFoliosResponse retVal = ((WSBrameLixiSoap)(this)).ConsultaFolios(inValue);
            return retVal.Body.ConsultaFoliosResult;
        }
    }
}
