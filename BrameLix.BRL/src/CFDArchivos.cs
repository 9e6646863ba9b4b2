/*
 * Stores and loads the XML and PDF files kept for a CFD in CFD_archivos. One RegistroDatos holds
 * the row currently being worked on, and a DAMensajesSistema gathers error text. Callers set IdCFD
 * and the file properties, then call Insertar, Modificar, Borrar or Consultar with a DAConexion.
 * Every write first calls Validar, which resets the messages and requires IdCFD to exist in CFD. A
 * write then builds its SQL by concatenating DAUtileriasSQL-formatted values and runs it in a
 * transaction when this call could start one. Failures come back as false with the exception text
 * recorded, not as exceptions.
 */
using System;
using System.Data;
using BrameLix.DAL;
namespace BrameLix.BRL
{
		public class CFDArchivos
		{ 
				#region Propiedades
				/// <summary>
				/// Current row; the properties below are views onto its fields, and Consultar
				/// overwrites it in place.
				/// </summary>
				private RegistroDatos registro;
				private DAMensajesSistema mensajesSistema;
				public CFDArchivos()
				{
						registro = new RegistroDatos();
						mensajesSistema = new DAMensajesSistema();
				}
				#region Propiedades
				public string IdCFD
				{
						get { return registro.IdCFD; }
						set { registro.IdCFD = value; }
				}
				public byte[] ArchivoXML
				{
						get { return registro.ArchivoXML; }
						set { registro.ArchivoXML = value; }
				}
				public byte[] ArchivoPDF
				{
						get { return registro.ArchivoPDF; }
						set { registro.ArchivoPDF = value; }
				}
				/// <summary>
				/// No setter: IdUsr, FR and FM change only through Consultar or Inicializar, while
				/// writes take the user from the connection and times from the clock.
				/// </summary>
				public string IdUsr
				{
						get { return registro.IdUsr; }
				}
				public DateTime FR
				{
						get { return registro.FR; }
				}
				public DateTime FM
				{
						get { return registro.FM; }
				}
				internal RegistroDatos Registro
				{
						get { return registro; }
				}
				public DAMensajesSistema MensajesSistema
				{
						get { return mensajesSistema; }
				}
				#endregion
				#endregion
				#region Metodos Publicos de Desarrollo
				/// <summary>
				/// Restores the row defaults and empties the message list so the same object can
				/// handle another CFD.
				/// </summary>
				public void Inicializar()
				{
						registro.Inicializar();
						mensajesSistema.Inicializar();
				}
				public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
				{
						// Messages from a previous operation are discarded here, so callers must
						// read MensajesSistema before the next call.
						mensajesSistema.Inicializar();
						bool existenErrores = false;
						try
						{
								// A missing CFD is turned into an exception so that it and any
								// error from ExisteRegistro share one catch and one message.
								if (!DAUtileriasSQL.ExisteRegistro(cnx, "CFD", "id_CFD = " + DAUtileriasSQL.NumeroParaSQL(IdCFD)))
								{
										throw (new Exception());
								}
						}
						catch
						{
								existenErrores = true;
								mensajesSistema.RegistrarMensaje("El valor de Id CFD debe existir en la tabla CFD");
						}
						return !existenErrores;
				}
				public bool Insertar(DAConexion cnx)
				{
						string cmdInsertar;
						// Stays false unless BeginTransaction reports a transaction started here,
						// and only then are commit or rollback issued.
						bool transaccion = false;
						if (!Validar(cnx, TipoAfectacionBD.Insertar))
						{
								return false;
						}
						try
						{
								transaccion = cnx.BeginTransaction();
								// ArchivoPDF is passed straight to ByteArrayToString here, unlike
								// in Modificar; f_r and f_m both receive the current time.
								cmdInsertar = " insert into CFD_archivos (            id_cfd,            archivo_XML,            archivo_PDF,            id_usr,            f_r,            f_m) values(" + DAUtileriasSQL.NumeroParaSQL(IdCFD) + ",        " + DAUtileriasSQL.ByteArrayToString(ArchivoXML) + ",         " + DAUtileriasSQL.ByteArrayToString(ArchivoPDF) + ",         " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ",        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
								cnx.DbCommand.CommandText = cmdInsertar;
								cnx.DbCommand.ExecuteNonQuery();
								if (transaccion)
								{
										cnx.CommitTransaction();
								}
								return true;
						}
						catch (Exception ex)
						{
								if (transaccion)
								{
										cnx.RollbackTransaction();
								}
								mensajesSistema.RegistrarMensaje(ex.Message);
								return false;
						}
				}
				public bool Modificar(DAConexion cnx)
				{
						string cmdModificar;
						bool transaccion = false;
						if (!Validar(cnx, TipoAfectacionBD.Actualizar))
						{
								return false;
						}
						try
						{
								transaccion = cnx.BeginTransaction();
								// A null ArchivoPDF is written as SQL null, while a non-null one
								// is formatted by ByteArrayToString; f_r is not touched, and every
								// row for this id_CFD is updated.
								cmdModificar = " update   CFD_archivos set      archivo_XML  = " + DAUtileriasSQL.ByteArrayToString(ArchivoXML) + ",           archivo_PDF  = " + (ArchivoPDF == null? " null ": DAUtileriasSQL.ByteArrayToString(ArchivoPDF)) + ",           id_usr       = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",          f_m          = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + " where    id_CFD       = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
								cnx.DbCommand.CommandText = cmdModificar;
								cnx.DbCommand.ExecuteNonQuery();
								if (transaccion)
								{
										cnx.CommitTransaction();
								}
								return true;
						}
						catch (Exception ex)
						{
								if (transaccion)
								{
										cnx.RollbackTransaction();
								}
								mensajesSistema.RegistrarMensaje(ex.Message);
								return false;
						}
				}
				public bool Borrar(DAConexion cnx)
				{
						string cmdBorrar;
						bool transaccion = false;
						if (!Validar(cnx, TipoAfectacionBD.Borrar))
						{
								return false;
						}
						try
						{
								transaccion = cnx.BeginTransaction();
								// Deletes every CFD_archivos row for the CFD, after Validar has
								// confirmed that the CFD itself exists.
								cmdBorrar = " delete from   CFD_archivos where  id_cfd = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
								cnx.DbCommand.CommandText = cmdBorrar;
								cnx.DbCommand.ExecuteNonQuery();
								if (transaccion)
								{
										cnx.CommitTransaction();
								}
								return true;
						}
						catch (Exception ex)
						{
								if (transaccion)
								{
										cnx.RollbackTransaction();
								}
								mensajesSistema.RegistrarMensaje(ex.Message);
								return false;
						}
				}
				public bool Consultar(DAConexion cnx)
				{
						mensajesSistema.Inicializar();
						try
						{
								// The nolock hint lets the read skip shared locks in SQL Server,
								// at the cost of possibly seeing uncommitted data.
								string cmdConsultar = " select   t1.* from     CFD_archivos t1 with(nolock)  where    id_cfd = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
								DataTable tabla = cnx.CrearDataTable(cmdConsultar);
								// No match leaves the current values as they were and still
								// returns true; if several rows match, the last row's values
								// remain.
								foreach (DataRow registroDatos in tabla.Rows)
								{
										registro.IdCFD = registroDatos["id_cfd"].ToString();
										registro.ArchivoXML = registroDatos["archivo_XML"] == DBNull.Value ? null : (byte[])registroDatos["archivo_XML"];
										// DBNull in either file column becomes a null array rather
										// than an exception.
										registro.ArchivoPDF = registroDatos["archivo_PDF"] == DBNull.Value ? null : (byte[])registroDatos["archivo_PDF"];
										registro.IdUsr = registroDatos["id_usr"].ToString();
										// A null date column throws on this cast; the catch
										// records the message and returns false, with the fields
										// already assigned left changed.
										registro.FR = (DateTime) registroDatos["f_r"];
										registro.FM = (DateTime) registroDatos["f_m"];
								}
								return true;
						}
						catch (Exception ex)
						{
								mensajesSistema.RegistrarMensaje(ex.Message);
								return false;
						}
				}
				#endregion
				#region Clases Internas
				/// <summary>
				/// Holds one CFD_archivos row; construction calls Inicializar, leaving empty ids,
				/// null files and a fixed placeholder date in both date fields.
				/// </summary>
				public class RegistroDatos
				{
						public string IdCFD;
						public byte[] ArchivoXML;
						public byte[] ArchivoPDF;
						public string IdUsr;
						public DateTime FR;
						public DateTime FM;
						public RegistroDatos()
						{
								Inicializar();
						}
						public void Inicializar()
						{
								IdCFD = "";
								ArchivoXML = null;
								ArchivoPDF = null;
								IdUsr = "";
								FR = new DateTime(1900, 1, 1);
								FM = new DateTime(1900, 1, 1);
						}
				}
				#endregion
		}
}
