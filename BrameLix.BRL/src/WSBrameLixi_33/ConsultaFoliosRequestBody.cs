/*
 * Holds the five string values of a folio query as a data contract in the tempuri.org namespace,
 * which the WCF serializer writes as XML elements in the sequence set by each Order value.
 */
namespace BrameLix.BRL.WSBrameLixi_33
{
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultaFoliosRequestBody
    {
        
        /// <summary>
        /// Because EmitDefaultValue is false, a null field is left out of the XML entirely instead
        /// of being sent as nil, and Order 0 puts this element first.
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
        /// Leaves every field null, so nothing is emitted until the fields are assigned.
        /// </summary>
        public ConsultaFoliosRequestBody()
        {
        }
        
        /// <summary>
        /// Copies each argument unchanged with no checks, so a null argument drops that element.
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
