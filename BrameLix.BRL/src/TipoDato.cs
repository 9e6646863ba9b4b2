namespace BrameLix.BRL
{
    /// <summary>
    /// Tipo de dato de un parámetro. Se guarda como número en parametros.tipo_dato, por lo que
    /// los valores no deben renumerarse.
    /// </summary>
    public enum TipoDato
    {
        Caracter = 0,
        Entero = 1,
        Flotante = 2,
        FechaHora = 3,
        Fecha = 4,
        Hora = 5,
        Archivo = 6
    }
}
