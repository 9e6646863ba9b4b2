namespace BrameLix.BRL.WSBrameLixi4
{
    using System.Runtime.Serialization;
    using System.ServiceModel;
    
    
    /// <summary>
    /// With IsWrapped=false no extra wrapper element is added, so the body member below becomes the
    /// element directly inside the SOAP Body. Its Name, not this class name, has to match the
    /// operation element the service expects.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbrarCFDiRequest
    {
        /// <summary>
        /// The Name and Namespace here form the request's root element, and changing either breaks
        /// the call. Renaming the field or the class does not alter what goes on the wire.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbrarCFDi", Namespace="http://tempuri.org/", Order=0)]
        public TimbrarCFDiRequestBody Body;
    }
    
    /// <summary>
    /// No Name is set, so the contract name defaults to the class name. Members are read and
    /// written in the tempuri.org namespace.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbrarCFDiRequestBody
    {
        /// <summary>
        /// Element names come from the field names, so rfcEmisor and stringXML must keep their
        /// exact spelling and case. EmitDefaultValue=false drops a null value from the message
        /// instead of sending an empty or nil element.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcEmisor;
        /// <summary>
        /// The XML document travels as string text, so its markup is escaped inside this element
        /// rather than embedded as child nodes.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string stringXML;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbrarCFDiResponse
    {
        /// <summary>
        /// On the reply side, Name and Namespace must match the element the service returns, just
        /// as on the request.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbrarCFDiResponse", Namespace="http://tempuri.org/", Order=0)]
        public TimbrarCFDiResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbrarCFDiResponseBody
    {
        /// <summary>
        /// A null result means the element was absent, while an element with no string children
        /// gives an empty list, so null and empty are different replies.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString TimbrarCFDiResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RecibirCFDiRequest
    {
        /// <summary>
        /// Same fields and order as TimbrarCFDiRequestBody, but under its own element name,
        /// RecibirCFDi.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RecibirCFDi", Namespace="http://tempuri.org/", Order=0)]
        public RecibirCFDiRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class RecibirCFDiRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcEmisor;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string stringXML;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RecibirCFDiResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RecibirCFDiResponse", Namespace="http://tempuri.org/", Order=0)]
        public RecibirCFDiResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class RecibirCFDiResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString RecibirCFDiResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbrarCFDi_SelladoRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbrarCFDi_Sellado", Namespace="http://tempuri.org/", Order=0)]
        public TimbrarCFDi_SelladoRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbrarCFDi_SelladoRequestBody
    {
        /// <summary>
        /// Unlike TimbrarCFDi, this body carries only the XML, with no rfcEmisor element.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string stringXML;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbrarCFDi_SelladoResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbrarCFDi_SelladoResponse", Namespace="http://tempuri.org/", Order=0)]
        public TimbrarCFDi_SelladoResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbrarCFDi_SelladoResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString TimbrarCFDi_SelladoResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubeArchivoZIPRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubeArchivoZIP", Namespace="http://tempuri.org/", Order=0)]
        public SubeArchivoZIPRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class SubeArchivoZIPRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string fileName;
        /// <summary>
        /// The byte array is written as base64 text. A null array is left out, but an empty array
        /// is still sent as an empty element.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public byte[] bytesArchivo;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubeArchivoZIPResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubeArchivoZIPResponse", Namespace="http://tempuri.org/", Order=0)]
        public SubeArchivoZIPResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class SubeArchivoZIPResponseBody
    {
        /// <summary>
        /// This reply is a single string, not an ArrayOfString like the stamping operations return.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string SubeArchivoZIPResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ObtenerAcuseEnvioRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ObtenerAcuseEnvio", Namespace="http://tempuri.org/", Order=0)]
        public ObtenerAcuseEnvioRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ObtenerAcuseEnvioRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcEmisor;
        /// <summary>
        /// The element name here is upper-case UUID, while ConsultaEstatusCFDi sends lower-case
        /// uuid. XML names are case-sensitive, so neither should be changed to match the other.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string UUID;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ObtenerAcuseEnvioResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ObtenerAcuseEnvioResponse", Namespace="http://tempuri.org/", Order=0)]
        public ObtenerAcuseEnvioResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ObtenerAcuseEnvioResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString ObtenerAcuseEnvioResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConsultarTimbreReferenciaRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultarTimbreReferencia", Namespace="http://tempuri.org/", Order=0)]
        public ConsultarTimbreReferenciaRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultarTimbreReferenciaRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcEmisor;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string referencia;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConsultarTimbreReferenciaResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultarTimbreReferenciaResponse", Namespace="http://tempuri.org/", Order=0)]
        public ConsultarTimbreReferenciaResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultarTimbreReferenciaResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString ConsultarTimbreReferenciaResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConsultaFoliosRestantesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultaFoliosRestantes", Namespace="http://tempuri.org/", Order=0)]
        public ConsultaFoliosRestantesRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultaFoliosRestantesRequestBody
    {
        /// <summary>
        /// This operation names the issuer field rfcCompania rather than rfcEmisor. The element
        /// name must stay as written.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcCompania;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConsultaFoliosRestantesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultaFoliosRestantesResponse", Namespace="http://tempuri.org/", Order=0)]
        public ConsultaFoliosRestantesResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultaFoliosRestantesResponseBody
    {
        /// <summary>
        /// The result is a string, so any number in it has to be parsed by the caller.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ConsultaFoliosRestantesResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConsultaEstatusCFDiRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultaEstatusCFDi", Namespace="http://tempuri.org/", Order=0)]
        public ConsultaEstatusCFDiRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultaEstatusCFDiRequestBody
    {
        /// <summary>
        /// Elements are written in Order sequence: uuid first, then the two RFC fields, then Total.
        /// Changing the Order values changes the emitted sequence.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string uuid;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string rfcEmisor;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string rfcReceptor;
        /// <summary>
        /// Total is a string, so the serializer sends it exactly as the caller formats it. No
        /// numeric formatting or culture handling happens here.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string Total;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConsultaEstatusCFDiResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultaEstatusCFDiResponse", Namespace="http://tempuri.org/", Order=0)]
        public ConsultaEstatusCFDiResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultaEstatusCFDiResponseBody
    {
        /// <summary>
        /// The status comes back as one string, not a list.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ConsultaEstatusCFDiResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbraRetencionRequest
    {
        /// <summary>
        /// TimbraRetencion and TimbraRetenciones have the same request and reply shapes but
        /// different element and action names, so they are not interchangeable on the wire.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbraRetencion", Namespace="http://tempuri.org/", Order=0)]
        public TimbraRetencionRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbraRetencionRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcEmisor;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string stringXML;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbraRetencionResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbraRetencionResponse", Namespace="http://tempuri.org/", Order=0)]
        public TimbraRetencionResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbraRetencionResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString TimbraRetencionResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbrarCFDiPruebaRequest
    {
        /// <summary>
        /// This body has the same shape as TimbrarCFDi's, but each operation binds its own element
        /// name here. For that reason body classes are not shared between operations.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbrarCFDiPrueba", Namespace="http://tempuri.org/", Order=0)]
        public TimbrarCFDiPruebaRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbrarCFDiPruebaRequestBody
    {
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
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString TimbrarCFDiPruebaResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class VencimientoFoliosRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="VencimientoFolios", Namespace="http://tempuri.org/", Order=0)]
        public VencimientoFoliosRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class VencimientoFoliosRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcEmisor;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class VencimientoFoliosResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="VencimientoFoliosResponse", Namespace="http://tempuri.org/", Order=0)]
        public VencimientoFoliosResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class VencimientoFoliosResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string VencimientoFoliosResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbrarCFDi_Sellado_PruebasRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbrarCFDi_Sellado_Pruebas", Namespace="http://tempuri.org/", Order=0)]
        public TimbrarCFDi_Sellado_PruebasRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbrarCFDi_Sellado_PruebasRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string stringXML;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbrarCFDi_Sellado_PruebasResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbrarCFDi_Sellado_PruebasResponse", Namespace="http://tempuri.org/", Order=0)]
        public TimbrarCFDi_Sellado_PruebasResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbrarCFDi_Sellado_PruebasResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString TimbrarCFDi_Sellado_PruebasResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RecibirCFDiPruebaRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RecibirCFDiPrueba", Namespace="http://tempuri.org/", Order=0)]
        public RecibirCFDiPruebaRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class RecibirCFDiPruebaRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcEmisor;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string stringXML;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RecibirCFDiPruebaResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RecibirCFDiPruebaResponse", Namespace="http://tempuri.org/", Order=0)]
        public RecibirCFDiPruebaResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class RecibirCFDiPruebaResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString RecibirCFDiPruebaResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConsultaFoliosRestantesPruebaRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultaFoliosRestantesPrueba", Namespace="http://tempuri.org/", Order=0)]
        public ConsultaFoliosRestantesPruebaRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultaFoliosRestantesPruebaRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcCompania;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConsultaFoliosRestantesPruebaResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultaFoliosRestantesPruebaResponse", Namespace="http://tempuri.org/", Order=0)]
        public ConsultaFoliosRestantesPruebaResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultaFoliosRestantesPruebaResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ConsultaFoliosRestantesPruebaResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConsultaEstatusCFDiPruebaRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultaEstatusCFDiPrueba", Namespace="http://tempuri.org/", Order=0)]
        public ConsultaEstatusCFDiPruebaRequestBody Body;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConsultaEstatusCFDiPruebaResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultaEstatusCFDiPruebaResponse", Namespace="http://tempuri.org/", Order=0)]
        public ConsultaEstatusCFDiPruebaResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultaEstatusCFDiPruebaResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ConsultaEstatusCFDiPruebaResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class InsertaPeticionRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="InsertaPeticion", Namespace="http://tempuri.org/", Order=0)]
        public InsertaPeticionRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class InsertaPeticionRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcEmisor;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string stringXML;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class InsertaPeticionResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="InsertaPeticionResponse", Namespace="http://tempuri.org/", Order=0)]
        public InsertaPeticionResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class InsertaPeticionResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString InsertaPeticionResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbrarCFDiPruebasRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbrarCFDiPruebas", Namespace="http://tempuri.org/", Order=0)]
        public TimbrarCFDiPruebasRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbrarCFDiPruebasRequestBody
    {
        /// <summary>
        /// Here rfcEmisor comes last, after idPeticion and llavePeticion, unlike most other bodies
        /// where it comes first. The Order values fix this sequence, so keep them as they are.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string idPeticion;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string llavePeticion;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string rfcEmisor;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbrarCFDiPruebasResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbrarCFDiPruebasResponse", Namespace="http://tempuri.org/", Order=0)]
        public TimbrarCFDiPruebasResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbrarCFDiPruebasResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString TimbrarCFDiPruebasResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbraRetencionesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbraRetenciones", Namespace="http://tempuri.org/", Order=0)]
        public TimbraRetencionesRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbraRetencionesRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcEmisor;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string stringXML;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbraRetencionesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbraRetencionesResponse", Namespace="http://tempuri.org/", Order=0)]
        public TimbraRetencionesResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbraRetencionesResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString TimbraRetencionesResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GuardaCFDiRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GuardaCFDi", Namespace="http://tempuri.org/", Order=0)]
        public GuardaCFDiRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GuardaCFDiRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcEmisor;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string stringXML;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GuardaCFDiResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GuardaCFDiResponse", Namespace="http://tempuri.org/", Order=0)]
        public GuardaCFDiResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class GuardaCFDiResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString GuardaCFDiResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ActualizarCFDiRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ActualizarCFDi", Namespace="http://tempuri.org/", Order=0)]
        public ActualizarCFDiRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ActualizarCFDiRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcEmisor;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string stringXML;
        /// <summary>
        /// idPeticion is third here, after the XML, while in TimbraCFDiGuardado and EstaTimbrado it
        /// directly follows rfcEmisor.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string idPeticion;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ActualizarCFDiResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ActualizarCFDiResponse", Namespace="http://tempuri.org/", Order=0)]
        public ActualizarCFDiResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ActualizarCFDiResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString ActualizarCFDiResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbraCFDiGuardadoRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbraCFDiGuardado", Namespace="http://tempuri.org/", Order=0)]
        public TimbraCFDiGuardadoRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbraCFDiGuardadoRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcEmisor;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string idPeticion;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TimbraCFDiGuardadoResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TimbraCFDiGuardadoResponse", Namespace="http://tempuri.org/", Order=0)]
        public TimbraCFDiGuardadoResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class TimbraCFDiGuardadoResponseBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public ArrayOfString TimbraCFDiGuardadoResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class EstaTimbradoRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="EstaTimbrado", Namespace="http://tempuri.org/", Order=0)]
        public EstaTimbradoRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class EstaTimbradoRequestBody
    {
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfcEmisor;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string idPeticion;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class EstaTimbradoResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="EstaTimbradoResponse", Namespace="http://tempuri.org/", Order=0)]
        public EstaTimbradoResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class EstaTimbradoResponseBody
    {
        /// <summary>
        /// Without EmitDefaultValue=false the bool is always written. When reading, a missing
        /// element leaves it false, which cannot be told apart from a reply that says false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool EstaTimbradoResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ComprobarEstadoServidorRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ComprobarEstadoServidor", Namespace="http://tempuri.org/", Order=0)]
        public ComprobarEstadoServidorRequestBody Body;
    }
    
    /// <summary>
    /// This contract sets no Namespace, so it falls back to one derived from the CLR namespace.
    /// With no members it serializes as an empty element whose name and namespace come from the
    /// body member above. A member added here would land in that derived namespace, not
    /// tempuri.org.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ComprobarEstadoServidorRequestBody
    {
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ComprobarEstadoServidorResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ComprobarEstadoServidorResponse", Namespace="http://tempuri.org/", Order=0)]
        public ComprobarEstadoServidorResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ComprobarEstadoServidorResponseBody
    {
        /// <summary>
        /// The flag is always emitted and reads as false when absent. oMensajes, which follows it,
        /// is omitted when null, and its element name is oMensajes exactly as written.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool ComprobarEstadoServidorResult;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public ArrayOfString oMensajes;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConsultaCertificadoRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultaCertificado", Namespace="http://tempuri.org/", Order=0)]
        public ConsultaCertificadoRequestBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultaCertificadoRequestBody
    {
        /// <summary>
        /// This body uses rfc and numeroCertificado rather than rfcEmisor, and the element names
        /// must match exactly.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string rfc;
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string numeroCertificado;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConsultaCertificadoResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultaCertificadoResponse", Namespace="http://tempuri.org/", Order=0)]
        public ConsultaCertificadoResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultaCertificadoResponseBody
    {
        /// <summary>
        /// The reply is a single Certificado object rather than a list, and it is null when the
        /// element is absent.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public Certificado ConsultaCertificadoResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConsultaFoliosRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultaFolios", Namespace="http://tempuri.org/", Order=0)]
        public ConsultaFoliosRequestBody Body;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConsultaFoliosResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultaFoliosResponse", Namespace="http://tempuri.org/", Order=0)]
        public ConsultaFoliosResponseBody Body;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public class ConsultaFoliosResponseBody
    {
        /// <summary>
        /// The reply is a single Folios object rather than a collection, and it is null when the
        /// element is absent.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public Folios ConsultaFoliosResult;
    }
}
