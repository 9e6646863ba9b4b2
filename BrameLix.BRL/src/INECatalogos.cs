using System;
using System.Xml.Serialization;

namespace BrameLix.BRL
{
    /// <summary>
    /// Catálogos del complemento INE 1.1 (http://www.sat.gob.mx/ine) que usan las clases de INETipos.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.sat.gob.mx/ine")]
    public enum INETipoProceso
    {
        /// <summary>
        /// Without XmlEnum, each member name is the XML text, so renaming a member, accents
        /// included, changes the serialized value.
        /// </summary>
        Ordinario,
        Precampaña,
        Campaña,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.sat.gob.mx/ine")]
    public enum INETipoComite
    {
        /// <summary>
        /// XmlEnum supplies the XML text with its space, which a member name cannot hold.
        /// </summary>
        [System.Xml.Serialization.XmlEnumAttribute("Ejecutivo Nacional")]
        EjecutivoNacional,
        [System.Xml.Serialization.XmlEnumAttribute("Ejecutivo Estatal")]
        EjecutivoEstatal,
        [System.Xml.Serialization.XmlEnumAttribute("Directivo Estatal")]
        DirectivoEstatal,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.sat.gob.mx/ine")]
    public enum INEEntidadAmbito
    {
        Local,
        Federal,
    }

    /// <summary>
    /// Unlike the enums above, this one is not anonymous, so it serializes as the named type
    /// t_ClaveEntidad.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.sat.gob.mx/ine")]
    public enum t_ClaveEntidad
    {
        AGU, BCN, BCS, CAM, CHP, CHH, COA, COL, DIF, DUR, GUA, GRO, HID, JAL, MEX, MIC,
        MOR, NAY, NLE, OAX, PUE, QUE, ROO, SLP, SIN, SON, TAB, TAM, TLA, VER, YUC, ZAC,
    }
}
