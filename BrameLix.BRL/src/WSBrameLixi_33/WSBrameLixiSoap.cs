namespace BrameLix.BRL.WSBrameLixi_33
{
    using System;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WSBrameLixi_33.WSBrameLixiSoap")]
    public interface WSBrameLixiSoap
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/TimbrarCFDi", ReplyAction="*")]
        TimbrarCFDiResponse TimbrarCFDi(TimbrarCFDiRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RecibirCFDi", ReplyAction="*")]
        RecibirCFDiResponse RecibirCFDi(RecibirCFDiRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/TimbrarCFDi_Sellado", ReplyAction="*")]
        TimbrarCFDi_SelladoResponse TimbrarCFDi_Sellado(TimbrarCFDi_SelladoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SubeArchivoZIP", ReplyAction="*")]
        SubeArchivoZIPResponse SubeArchivoZIP(SubeArchivoZIPRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ObtenerAcuseEnvio", ReplyAction="*")]
        ObtenerAcuseEnvioResponse ObtenerAcuseEnvio(ObtenerAcuseEnvioRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ConsultarTimbreReferencia", ReplyAction="*")]
        ConsultarTimbreReferenciaResponse ConsultarTimbreReferencia(ConsultarTimbreReferenciaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ConsultaFoliosRestantes", ReplyAction="*")]
        ConsultaFoliosRestantesResponse ConsultaFoliosRestantes(ConsultaFoliosRestantesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ConsultaEstatusCFDi", ReplyAction="*")]
        ConsultaEstatusCFDiResponse ConsultaEstatusCFDi(ConsultaEstatusCFDiRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ConsultarFechaHora", ReplyAction="*")]
        System.DateTime ConsultarFechaHora();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/TimbraRetencion", ReplyAction="*")]
        TimbraRetencionResponse TimbraRetencion(TimbraRetencionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/TimbrarCFDiPrueba", ReplyAction="*")]
        TimbrarCFDiPruebaResponse TimbrarCFDiPrueba(TimbrarCFDiPruebaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/VencimientoFolios", ReplyAction="*")]
        VencimientoFoliosResponse VencimientoFolios(VencimientoFoliosRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/TimbrarCFDi_Sellado_Pruebas", ReplyAction="*")]
        TimbrarCFDi_Sellado_PruebasResponse TimbrarCFDi_Sellado_Pruebas(TimbrarCFDi_Sellado_PruebasRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RecibirCFDiPrueba", ReplyAction="*")]
        RecibirCFDiPruebaResponse RecibirCFDiPrueba(RecibirCFDiPruebaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ConsultaFoliosRestantesPrueba", ReplyAction="*")]
        ConsultaFoliosRestantesPruebaResponse ConsultaFoliosRestantesPrueba(ConsultaFoliosRestantesPruebaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ConsultaEstatusCFDiPrueba", ReplyAction="*")]
        ConsultaEstatusCFDiPruebaResponse ConsultaEstatusCFDiPrueba(ConsultaEstatusCFDiPruebaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/InsertaPeticion", ReplyAction="*")]
        InsertaPeticionResponse InsertaPeticion(InsertaPeticionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/TimbrarCFDiPruebas", ReplyAction="*")]
        TimbrarCFDiPruebasResponse TimbrarCFDiPruebas(TimbrarCFDiPruebasRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/TimbraRetenciones", ReplyAction="*")]
        TimbraRetencionesResponse TimbraRetenciones(TimbraRetencionesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GuardaCFDi", ReplyAction="*")]
        GuardaCFDiResponse GuardaCFDi(GuardaCFDiRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ActualizarCFDi", ReplyAction="*")]
        ActualizarCFDiResponse ActualizarCFDi(ActualizarCFDiRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/TimbraCFDiGuardado", ReplyAction="*")]
        TimbraCFDiGuardadoResponse TimbraCFDiGuardado(TimbraCFDiGuardadoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/EstaTimbrado", ReplyAction="*")]
        EstaTimbradoResponse EstaTimbrado(EstaTimbradoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ComprobarEstadoServidor", ReplyAction="*")]
        ComprobarEstadoServidorResponse ComprobarEstadoServidor(ComprobarEstadoServidorRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ConsultaCertificado", ReplyAction="*")]
        ConsultaCertificadoResponse ConsultaCertificado(ConsultaCertificadoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ConsultaFolios", ReplyAction="*")]
        ConsultaFoliosResponse ConsultaFolios(ConsultaFoliosRequest request);
    }
}
