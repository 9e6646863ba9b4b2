namespace BrameLix.BRL.WsCancelacionLocal {
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WsCancelacionLocal.ICancelacion")]
    public interface ICancelacion {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/CancelarCfdi", ReplyAction="http://tempuri.org/ICancelacion/CancelarCfdiResponse")]
        RespuestaCancelacion CancelarCfdi(string CSD, string UUID, string Total, string Motivo, string FolioFiscalSustituye, string rfcReceptor, string rfcEmisor, 
                    [System.ServiceModel.MessageParameterAttribute(Name="uuid")] string uuid1, byte[] archivoCer, byte[] archivoKey, byte[] XML, string claveKey, bool esDemo);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/CancelarCfdi", ReplyAction="http://tempuri.org/ICancelacion/CancelarCfdiResponse")]
        System.Threading.Tasks.Task<RespuestaCancelacion> CancelarCfdiAsync(string CSD, string UUID, string Total, string Motivo, string FolioFiscalSustituye, string rfcReceptor, string rfcEmisor, 
                    [System.ServiceModel.MessageParameterAttribute(Name="uuid")] string uuid1, byte[] archivoCer, byte[] archivoKey, byte[] XML, string claveKey, bool esDemo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/CancelarCfdiMasivo", ReplyAction="http://tempuri.org/ICancelacion/CancelarCfdiMasivoResponse")]
        RespuestaCancelacion CancelarCfdiMasivo(string CSD, string UUID, string Total, string Motivo, string FolioFiscalSustituye, string rfcReceptor, string rfcEmisor, 
                    [System.ServiceModel.MessageParameterAttribute(Name="uuid")] string[] uuid1, byte[] archivoCer, byte[] archivoKey, byte[] XML, string claveKey, bool esDemo);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/CancelarCfdiMasivo", ReplyAction="http://tempuri.org/ICancelacion/CancelarCfdiMasivoResponse")]
        System.Threading.Tasks.Task<RespuestaCancelacion> CancelarCfdiMasivoAsync(string CSD, string UUID, string Total, string Motivo, string FolioFiscalSustituye, string rfcReceptor, string rfcEmisor, 
                    [System.ServiceModel.MessageParameterAttribute(Name="uuid")] string[] uuid1, byte[] archivoCer, byte[] archivoKey, byte[] XML, string claveKey, bool esDemo);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/EstatusComprobante", ReplyAction="http://tempuri.org/ICancelacion/EstatusComprobanteResponse")]
        RespuestaCancelacion EstatusComprobante(string oUuid, bool esDemo, byte[] XML);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/EstatusComprobante", ReplyAction="http://tempuri.org/ICancelacion/EstatusComprobanteResponse")]
        System.Threading.Tasks.Task<RespuestaCancelacion> EstatusComprobanteAsync(string oUuid, bool esDemo, byte[] XML);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacion", ReplyAction="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionResponse")]
        byte[] ObtenerAcuseCancelacion(string rfcEmisor, string uuid);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacion", ReplyAction="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionResponse")]
        System.Threading.Tasks.Task<byte[]> ObtenerAcuseCancelacionAsync(string rfcEmisor, string uuid);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionSAT", ReplyAction="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionSATResponse")]
        string ObtenerAcuseCancelacionSAT(string uuid, bool esDemo);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionSAT", ReplyAction="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionSATResponse")]
        System.Threading.Tasks.Task<string> ObtenerAcuseCancelacionSATAsync(string uuid, bool esDemo);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionSAT2", ReplyAction="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionSAT2Response")]
        string ObtenerAcuseCancelacionSAT2(string uuid);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionSAT2", ReplyAction="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionSAT2Response")]
        System.Threading.Tasks.Task<string> ObtenerAcuseCancelacionSAT2Async(string uuid);
    }
}
