/*
 * Holds one error log entry with a record text, a message and its creation time. Fecha renders
 * that time as the culture's short date, then unpadded hour, minute and second, then three-digit
 * milliseconds.
 */
using System;
using System.Data.SqlClient;

namespace BrameLix.BRL
{
	/// <summary>
	/// Registra los error ocurridos al ejecutar un metodo en un log.
	/// </summary>
	public class ErrorLogItem
	{
		private DateTime _fecha = DateTime.Now;
		private string _registro = string.Empty;
		private string _mensaje = string.Empty;

		public ErrorLogItem(string registro, string mensaje)
		{
			this._registro = registro;
			this._mensaje = mensaje;
			this._fecha = DateTime.Now;
		}

		public ErrorLogItem() : this(System.String.Empty, System.String.Empty) { }

		public string Fecha
		{
			// For example, 14:05:03.007 renders as "14:5:3.007" after the date.
			get { return _fecha.ToShortDateString() + " " + _fecha.Hour.ToString() + ":" + _fecha.Minute.ToString() + ":" + _fecha.Second.ToString() + "." + _fecha.Millisecond.ToString("000"); }
		}

		public string Registro
		{
			get { return _registro; }
			set { _registro = value; }
		}

		public string Mensaje
		{
			get { return _mensaje; }
			set { _mensaje = value; }
		}
	}
}
