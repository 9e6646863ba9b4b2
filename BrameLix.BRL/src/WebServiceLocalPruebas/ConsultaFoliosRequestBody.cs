namespace BrameLix.BRL.WebServiceLocalPruebas {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultaFoliosRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfc;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string numeroAprobacion;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string anoAprobacion;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string serie;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string siguienteFolio;
        
        public ConsultaFoliosRequestBody() {
        }
        
        public ConsultaFoliosRequestBody(string rfc, string numeroAprobacion, string anoAprobacion, string serie, string siguienteFolio) {
            this.rfc = rfc;
            this.numeroAprobacion = numeroAprobacion;
            this.anoAprobacion = anoAprobacion;
            this.serie = serie;
            this.siguienteFolio = siguienteFolio;
        }
    }
}
