namespace BrameLix.BRL.WsBrameLixi_Test4
{
    using System.Runtime.Serialization;
    using System.ServiceModel;
    
    
    /// <summary>
    /// IsWrapped=false makes Body itself the SOAP body element, named after the operation.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbrarCFDiPruebaRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbrarCFDiPrueba", Namespace="http://tempuri.org/", Order=0)]
        public TimbrarCFDiPruebaRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbrarCFDiPruebaRequestBody
    {
        /// <summary>
        /// EmitDefaultValue=false leaves a null field out of the message rather than sending it as
        /// nil. Order keeps rfcEmisor ahead of stringXML.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcEmisor;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string stringXML;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbrarCFDiPruebaResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbrarCFDiPruebaResponse", Namespace="http://tempuri.org/", Order=0)]
        public TimbrarCFDiPruebaResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbrarCFDiPruebaResponseBody
    {
        /// <summary>
        /// Stays null when the response carries no result element.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString TimbrarCFDiPruebaResult;
    }
}
