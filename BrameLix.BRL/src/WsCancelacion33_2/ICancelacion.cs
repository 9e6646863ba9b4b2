namespace BrameLix.BRL.WsCancelacion33_2 {
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WsCancelacion33_2.ICancelacion")]
    public interface ICancelacion {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/CancelarCfdi", ReplyAction="http://tempuri.org/ICancelacion/CancelarCfdiResponse")]
        RespuestaCancelacion CancelarCfdi(string rfcEmisor, string uuid, byte[] archivoCer, byte[] archivoKey, byte[] XML, string claveKey, bool esDemo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/CancelarCfdiMasivo", ReplyAction="http://tempuri.org/ICancelacion/CancelarCfdiMasivoResponse")]
        RespuestaCancelacion CancelarCfdiMasivo(string rfcEmisor, string[] uuid, byte[] archivoCer, byte[] archivoKey, byte[] XML, string claveKey, bool esDemo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacion", ReplyAction="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionResponse")]
        byte[] ObtenerAcuseCancelacion(string rfcEmisor, string uuid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionSAT", ReplyAction="http://tempuri.org/ICancelacion/ObtenerAcuseCancelacionSATResponse")]
        string ObtenerAcuseCancelacionSAT(string uuid, bool esDemo);
    }
}
