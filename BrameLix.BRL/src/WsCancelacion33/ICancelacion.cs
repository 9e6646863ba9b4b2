namespace BrameLix.BRL.WsCancelacion33 {
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WsCancelacion33.ICancelacion")]
    public interface ICancelacion {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/CancelarCfdi", ReplyAction="http://tempuri.org/ICancelacion/CancelarCfdiResponse")]
        RespuestaCancelacion CancelarCfdi(string CSD, string UUID, string Total, string Motivo, string FolioFiscalSustituye, string rfcReceptor, string rfcEmisor, 
                    [System.ServiceModel.MessageParameterAttribute(Name="uuid")] string uuid1, byte[] archivoCer, byte[] archivoKey, byte[] XML, string claveKey, bool esDemo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/CancelarCfdiMasivo", ReplyAction="http://tempuri.org/ICancelacion/CancelarCfdiMasivoResponse")]
        RespuestaCancelacion CancelarCfdiMasivo(string CSD, string UUID, string Total, string Motivo, string FolioFiscalSustituye, string rfcReceptor, string rfcEmisor, 
                    [System.ServiceModel.MessageParameterAttribute(Name="uuid")] string[] uuid1, byte[] archivoCer, byte[] archivoKey, byte[] XML, string claveKey, bool esDemo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/EstatusComprobante", ReplyAction="http://tempuri.org/ICancelacion/EstatusComprobanteResponse")]
        RespuestaCancelacion EstatusComprobante(string oUuid, bool esDemo, byte[] XML);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacion", ReplyAction="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionResponse")]
        byte[] ObtenerAcuseCancelacion(string rfcEmisor, string uuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionSAT", ReplyAction="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionSATResponse")]
        string ObtenerAcuseCancelacionSAT(string uuid, bool esDemo);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionSAT2", ReplyAction="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionSAT2Response")]
        string ObtenerAcuseCancelacionSAT2(string uuid);
    }
}
