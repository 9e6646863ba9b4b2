namespace BrameLix.DAL
{
	/// <summary>
	/// Contenido del archivo KEY y su contraseña con los que se sella el comprobante
	/// </summary>
	public class DAKey
	{
		private static DAKey key = new DAKey();

		public static DAKey Key { get { return key; } }

		public byte[] FileKey { get; set; }
		public string PasswordKey { get; set; }
	}
}
