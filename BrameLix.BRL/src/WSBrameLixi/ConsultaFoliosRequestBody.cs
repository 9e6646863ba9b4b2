/*
 * Holds the five string values of a SOAP request body, which the WCF data contract serializer
 * writes as elements in the namespace given below, following the Order numbers 0 to 4.
 */
namespace BrameLix.BRL.WSBrameLixi
{
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultaFoliosRequestBody
    {
        
        /// <summary>
        /// With EmitDefaultValue false, a field left null is omitted from the XML rather than
        /// written as an empty or nil element, and the same applies to all five fields.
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
        /// Leaves every field null, so the body serializes with no elements until fields are
        /// assigned.
        /// </summary>
        public ConsultaFoliosRequestBody()
        {
        }
        
        /// <summary>
        /// Parameters arrive in the same sequence as the serialization Order values.
        /// </summary>
        public ConsultaFoliosRequestBody(string rfc, string numeroAprobacion, string anoAprobacion, string serie, string siguienteFolio)
        {
            this.rfc = rfc;
            this.numeroAprobacion = numeroAprobacion;
            this.anoAprobacion = anoAprobacion;
            this.serie = serie;
            this.siguienteFolio = siguienteFolio;
        }
    }
}
