/*
 * Holds five string values as the body of a WCF data-contract request, written in the fixed order
 * set by each member's Order number. Callers either pass all five to the full constructor or set
 * the public fields after using the empty one.
 */
namespace BrameLix.BRL.WsBrameLixi_Test4 {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class ConsultaFoliosRequestBody {
        
        /// <summary>
        /// With EmitDefaultValue=false, a null value is left out of the serialized message instead
        /// of being written as an empty element. The same holds for the four fields below.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfc;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string numeroAprobacion;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string anoAprobacion;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string serie;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string siguienteFolio;
        
        /// <summary>
        /// Leaves all five fields null, so none of them is emitted until it is set.
        /// </summary>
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
