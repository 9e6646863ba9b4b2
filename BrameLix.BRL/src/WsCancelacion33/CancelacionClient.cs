namespace BrameLix.BRL.WsCancelacion33
{
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class CancelacionClient : System.ServiceModel.ClientBase<BrameLix.BRL.WsCancelacion33.ICancelacion>, BrameLix.BRL.WsCancelacion33.ICancelacion {
        public CancelacionClient() {
        }
        
        public CancelacionClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public CancelacionClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CancelacionClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CancelacionClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public BrameLix.BRL.WsCancelacion33.RespuestaCancelacion CancelarCfdi(string CSD, string UUID, string Total, string Motivo, string FolioFiscalSustituye, string rfcReceptor, string rfcEmisor, string uuid1, byte[] archivoCer, byte[] archivoKey, byte[] XML, string claveKey, bool esDemo) {
            return base.Channel.CancelarCfdi(CSD, UUID, Total, Motivo, FolioFiscalSustituye, rfcReceptor, rfcEmisor, uuid1, archivoCer, archivoKey, XML, claveKey, esDemo);
        }
        
        public BrameLix.BRL.WsCancelacion33.RespuestaCancelacion CancelarCfdiMasivo(string CSD, string UUID, string Total, string Motivo, string FolioFiscalSustituye, string rfcReceptor, string rfcEmisor, string[] uuid1, byte[] archivoCer, byte[] archivoKey, byte[] XML, string claveKey, bool esDemo) {
            return base.Channel.CancelarCfdiMasivo(CSD, UUID, Total, Motivo, FolioFiscalSustituye, rfcReceptor, rfcEmisor, uuid1, archivoCer, archivoKey, XML, claveKey, esDemo);
        }
        
        public BrameLix.BRL.WsCancelacion33.RespuestaCancelacion EstatusComprobante(string oUuid, bool esDemo, byte[] XML) {
            return base.Channel.EstatusComprobante(oUuid, esDemo, XML);
        }
        
        public byte[] ObtenerAcuseCancelacion(string rfcEmisor, string uuid) {
            return base.Channel.ObtenerAcuseCancelacion(rfcEmisor, uuid);
        }
        
        public string ObtenerAcuseCancelacionSAT(string uuid, bool esDemo) {
            return base.Channel.ObtenerAcuseCancelacionSAT(uuid, esDemo);
        }
        
        public string ObtenerAcuseCancelacionSAT2(string uuid) {
            return base.Channel.ObtenerAcuseCancelacionSAT2(uuid);
        }
    }
}
