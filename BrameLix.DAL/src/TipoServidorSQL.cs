namespace BrameLix.DAL
{
	/// <summary>
	/// Tipo de servidor de SQL de la conexión
	/// </summary>
	public enum TipoServidorSQL
	{
		Indefinido,
		MSSQLServer,
		Oracle,
		MySQL,
		Access
	}
}
