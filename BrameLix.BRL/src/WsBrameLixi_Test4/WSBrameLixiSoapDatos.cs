namespace BrameLix.BRL.WsBrameLixi_Test4
{
    /// <summary>
    /// Serializes as elements named "string" in the service namespace, matching the service's
    /// ArrayOfString.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ArrayOfString", Namespace="http://tempuri.org/", ItemName="string")]
    public class ArrayOfString : System.Collections.Generic.List<string>
    {
    }
}
