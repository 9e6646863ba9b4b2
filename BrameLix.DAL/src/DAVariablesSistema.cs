/*
 * Static lookups that read named connection strings and app settings from the application's
 * configuration file, holding no cached copy of their own, so callers get raw text and must parse
 * or check it themselves.
 */
using System.Configuration;

namespace BrameLix.DAL
{
	/// <summary>
	/// Variables del sistema definidas en el Web.Config / App.config
	/// </summary>
	public class DAVariablesSistema
	{
		/// <summary>
		/// An unknown service name makes the ConnectionStrings indexer return null, so this method
		/// and ConnectionString then throw NullReferenceException instead of returning an empty
		/// value.
		/// </summary>
		public static string ProviderName(string servicio)
		{
			return ConfigurationManager.ConnectionStrings[servicio].ProviderName;
		}

		public static string ConnectionString(string servicio)
		{
			return ConfigurationManager.ConnectionStrings[servicio].ConnectionString;
		}

		/// <summary>
		/// Each property returns the setting as raw text. A missing key gives null, which callers
		/// must handle before parsing, for example CommandTimeOut as a number.
		/// </summary>
		public static string TipoServidorSQL { get { return ConfigurationManager.AppSettings["TipoServidorSQL"]; } }
		public static string CommandTimeOut { get { return ConfigurationManager.AppSettings["CommandTimeOut"]; } }
		public static string RFCPublicoGeneralNacional { get { return ConfigurationManager.AppSettings["RFCPublicoGeneralNacional"]; } }
		public static string RutaArchivosReportesMensuales { get { return ConfigurationManager.AppSettings["RutaArchivosReportesMensuales"]; } }
		public static string SincronizarCertificadosPorInternet { get { return ConfigurationManager.AppSettings["SincronizarCertificadosPorInternet"]; } }
		public static string SincronizarFoliosPorInternet { get { return ConfigurationManager.AppSettings["SincronizarFoliosPorInternet"]; } }
		public static string UsuarioDefault { get { return ConfigurationManager.AppSettings["UsuarioDefault"]; } }
		public static string ClaveAccesoDefault { get { return ConfigurationManager.AppSettings["ClaveAccesoDefault"]; } }
	}
}
