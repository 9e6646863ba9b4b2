namespace BrameLix.BRL
{
    /// <summary>
    /// Tipo de plantilla XSD asignada. Se guarda como número en plantillas_xsd_asignadas.tipo_plantilla
    /// (1 = Addenda, 2 = Complemento, 4 = Complemento del Emisor, según CFDPlantillasXSD).
    /// </summary>
    public enum TiposPlantillasXSD
    {
        Addenda = 1,
        Complemento = 2,
        ComplementoEmisor = 4
    }

    /// <summary>
    /// Tipo de plantilla XML asignada. Se guarda como número en plantillas_xml_asignadas.tipo_plantilla.
    /// </summary>
    public enum TiposPlantillasXML
    {
        Ingresos = 1
    }
}
