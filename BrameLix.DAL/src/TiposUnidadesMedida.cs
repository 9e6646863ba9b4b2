namespace BrameLix.DAL
{
	/// <summary>
	/// Tipos de unidades de medida
	/// </summary>
	public enum TiposUnidadesMedida
	{
		NoAsignado = 0
	}
}
