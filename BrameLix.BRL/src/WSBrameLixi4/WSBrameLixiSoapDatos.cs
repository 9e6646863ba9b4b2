namespace BrameLix.BRL.WSBrameLixi4
{
    /// <summary>
    /// Each entry is written as a string element inside ArrayOfString. Both names are fixed here,
    /// so renaming the class leaves the wire format unchanged.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ArrayOfString", Namespace="http://tempuri.org/", ItemName="string")]
    public class ArrayOfString : System.Collections.Generic.List<string>
    {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="Folios", Namespace="http://tempuri.org/")]
    public class Folios
    {
        /// <summary>
        /// Every Folios field is a string with EmitDefaultValue=false, so an omitted field reads as
        /// null, not empty.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string RFC;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string NumeroAprobacion;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string AnoAprobacion;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string Serie;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string FolioInicial;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string FolioFinal;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="Certificado", Namespace="http://tempuri.org/")]
    public class Certificado
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string RFC;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string NumeroCertificado;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string Estatus;
        /// <summary>
        /// FechaInicial and FechaFinal lack EmitDefaultValue=false, so they are always sent. If a
        /// reply omits one, it stays DateTime.MinValue.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public System.DateTime FechaInicial;
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public System.DateTime FechaFinal;
    }
}
