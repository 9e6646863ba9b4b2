namespace BrameLix.BRL
{
    /// <summary>
    /// Tipo de facturación con que Remisiones genera un CFD (se copia a CFD.TipoFacturacion).
    /// </summary>
    public enum TiposFacturacion
    {
    }

    /// <summary>
    /// Tipo de transacción de un CFD.
    /// </summary>
    public enum TiposTransaccion
    {
        Ingreso = 1
    }

    /// <summary>
    /// Tipo de comprobante de un CFD generado desde remisiones.
    /// </summary>
    public enum TiposComprobantes
    {
        Factura = 1,
        NotaCredito = 2
    }
}
