namespace BrameLix.BRL.WsBrameLixi_Test4 {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultaEstatusCFDiPruebaRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string uuid;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string rfcEmisor;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string rfcReceptor;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string Total;
        
        public ConsultaEstatusCFDiPruebaRequestBody() {
        }
        
        public ConsultaEstatusCFDiPruebaRequestBody(string uuid, string rfcEmisor, string rfcReceptor, string Total) {
            this.uuid = uuid;
            this.rfcEmisor = rfcEmisor;
            this.rfcReceptor = rfcReceptor;
            this.Total = Total;
        }
    }
}
