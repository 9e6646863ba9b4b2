namespace BrameLix.BRL.WSCancelacion {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class CancelacionClient : System.ServiceModel.ClientBase<BrameLix.BRL.WSCancelacion.ICancelacion>, BrameLix.BRL.WSCancelacion.ICancelacion {
        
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

        public BrameLix.BRL.WSCancelacion.RespuestaCancelacion CancelarCfdi(string rfcEmisor, string uuid, byte[] archivoCer, byte[] archivoKey, string claveKey, bool esDemo) {
            return base.Channel.CancelarCfdi(rfcEmisor, uuid, archivoCer, archivoKey, claveKey, esDemo);
        }
        
        public BrameLix.BRL.WSCancelacion.RespuestaCancelacion CancelarCfdiMasivo(string rfcEmisor, string[] uuid, byte[] archivoCer, byte[] archivoKey, string claveKey, bool esDemo) {
            return base.Channel.CancelarCfdiMasivo(rfcEmisor, uuid, archivoCer, archivoKey, claveKey, esDemo);
        }
        
        public byte[] ObtenerAcuseCancelacion(string rfcEmisor, string uuid) {
            return base.Channel.ObtenerAcuseCancelacion(rfcEmisor, uuid);
        }
        
        public string ObtenerAcuseCancelacionSAT(string uuid, bool esDemo) {
            return base.Channel.ObtenerAcuseCancelacionSAT(uuid, esDemo);
        }
    }
}
