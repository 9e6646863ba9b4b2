using System;

namespace BrameLix.DAL
{
	/// <summary>
	/// Constantes de uso común en el sistema
	/// </summary>
	public class DAConstantes
	{
		public const string Delimitador = "|";
		public const string IdLocalizacionDefault = "1";
		//Versión 3 = CFDI, el documento relacionado se referencia por su UUID
		public const string VersionCFD = "3";

		//Fechas en que el SAT cambió la versión del comprobante (CFD 2.2/CFDI 3.2 y CFDI 3.3)
		public static readonly DateTime FechaActualizacion2012 = new DateTime(2012, 7, 1);
		public static readonly DateTime FechaActualizacion2017 = new DateTime(2017, 7, 1);

		//Fecha con la que se elige la versión del comprobante
		public static DateTime Fecha { get { return DateTime.Now; } }
	}
}
