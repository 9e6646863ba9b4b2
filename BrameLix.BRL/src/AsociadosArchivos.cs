/*
 * Reads and writes the certificate file stored for an asociado in asociados_archivos. The values
 * of one row live in a nested RegistroDatos, and error text is collected in a DAMensajesSistema.
 * Callers set IdAsociado, and ArchivoCER for writes, then call Insertar, Modificar, Borrar or
 * Consultar with a DAConexion. Each write first runs Validar, which clears earlier messages and
 * requires the asociado to exist in asociados. Each write then concatenates
 * DAUtileriasSQL-formatted values into SQL text, runs it, and reports failure as false plus a
 * recorded message.
 */
using System;
using System.Data;
using BrameLix.DAL;
namespace BrameLix.BRL
{
		public class AsociadosArchivos
		{ 
				#region Propiedades
				private RegistroDatos registro;
				private DAMensajesSistema mensajesSistema;
				public AsociadosArchivos()
				{
						registro = new RegistroDatos();
						mensajesSistema = new DAMensajesSistema();
				}
				#region Propiedades
				public string IdAsociado
				{
						get { return registro.IdAsociado; }
						set { registro.IdAsociado = value; }
				}
				public byte[] ArchivoCER
				{
						get { return registro.ArchivoCER; }
						set { registro.ArchivoCER = value; }
				}
				/// <summary>
				/// Read-only here and filled only by Consultar; inserts and updates write
				/// cnx.IdUsuario instead.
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
				/// Resets the row to its defaults and clears messages, so the object can be reused
				/// for another asociado.
				/// </summary>
				public void Inicializar()
				{
						registro.Inicializar();
						mensajesSistema.Inicializar();
				}
				public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
				{
						// Clearing here means messages from any earlier call are lost as soon as a
						// write or a validation starts.
						mensajesSistema.Inicializar();
						bool existenErrores = false;
						try
						{
								// The throw sends a missing asociado into the same catch that
								// handles a failing ExisteRegistro call, so both end as the same
								// single message.
								if (!DAUtileriasSQL.ExisteRegistro(cnx, "asociados", "id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado)))
								{
										throw (new Exception());
								}
						}
						catch
						{
								existenErrores = true;
								mensajesSistema.RegistrarMensaje("El valor de Id Asociado debe existir en la tabla Asociados");
						}
						return !existenErrores;
				}
				public bool Insertar(DAConexion cnx)
				{
						string cmdInsertar;
						// Commit and rollback below run only when BeginTransaction returned true
						// for this call; when it returns false, no commit or rollback happens
						// here.
						bool transaccion = false;
						if (!Validar(cnx, TipoAfectacionBD.Insertar))
						{
								return false;
						}
						try
						{
								transaccion = cnx.BeginTransaction();
								// Both f_r and f_m get the current local time, and the user column
								// comes from the connection rather than from IdUsr.
								cmdInsertar = " insert into asociados_archivos (            id_asociado,            archivo_CER,            id_usr,            f_r,            f_m) values(" + DAUtileriasSQL.NumeroParaSQL(IdAsociado) + ",        " + DAUtileriasSQL.ByteArrayToString(ArchivoCER) + ",         " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ",        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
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
								// Only archivo_CER, id_usr and f_m change, so f_r keeps its insert
								// time; every row with this id_asociado is updated.
								cmdModificar = " update   asociados_archivos set      archivo_CER                  = " + DAUtileriasSQL.ByteArrayToString(ArchivoCER) + ",           id_usr                       = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",          f_m                          = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + " where    id_asociado                  = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado);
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
								cmdBorrar = " delete from   asociados_archivos where  id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado);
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
								// with(nolock) is a SQL Server table hint that reads without
								// shared locks, so rows from uncommitted transactions can be
								// returned.
								string cmdConsultar = " select   t1.* from     asociados_archivos t1 with(nolock)  where    id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado);
								DataTable tabla = cnx.CrearDataTable(cmdConsultar);
								// When no row matches, the loop does nothing and the method still
								// returns true with the earlier values kept; with several rows,
								// the last one wins.
								foreach (DataRow registroDatos in tabla.Rows)
								{
										registro.IdAsociado = registroDatos["id_asociado"].ToString();
										registro.ArchivoCER = registroDatos["archivo_CER"] == DBNull.Value ? null : (byte[])registroDatos["archivo_CER"];
										registro.IdUsr = registroDatos["id_usr"].ToString();
										// A null f_r or f_m makes the cast throw, and the catch
										// returns false, but the fields assigned before the
										// failing one stay overwritten.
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
				/// Field holder for one asociados_archivos row; the constructor runs Inicializar,
				/// so a new instance starts with empty strings, a null file and a fixed placeholder
				/// date in FR and FM.
				/// </summary>
				public class RegistroDatos
				{
						public string IdAsociado;
						public byte[] ArchivoCER;
						public string IdUsr;
						public DateTime FR;
						public DateTime FM;
						public RegistroDatos()
						{
								Inicializar();
						}
						public void Inicializar()
						{
								IdAsociado = "";
								ArchivoCER = null;
								IdUsr = "";
								FR = new DateTime(1900, 1, 1);
								FM = new DateTime(1900, 1, 1);
						}
				}
				#endregion
		}
}
