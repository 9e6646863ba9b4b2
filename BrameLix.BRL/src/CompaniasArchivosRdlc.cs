/*
 * Manages the report definition files kept per company in companias_archivos_rdlc. One object
 * holds a current row in RegistroDatos, plus a private list that fills only during collection
 * queries. Insertar, Modificar and Borrar validate first, then build SQL from
 * DAUtileriasSQL-formatted values and run it in a transaction when this call starts one. All three
 * public queries go through one private Consultar, which adds filters for company, file id and
 * format version and replaces the current row for each result. In collection mode it also appends
 * each result to the list, which ConsultarPorCompania then wraps in new CompaniasArchivosRdlc
 * objects.
 */
using System;
using System.Data;
using System.Collections.Generic;
using BrameLix.DAL;

namespace BrameLix.BRL 
{
		public class CompaniasArchivosRdlc
		{ 
			private RegistroDatos registro;
			/// <summary>
			/// Filled only by the collection query. Each ConsultarPorCompania call clears it
			/// before adding its rows.
			/// </summary>
			private List<RegistroDatos> registros;
			private DAMensajesSistema mensajesSistema;
			
		public CompaniasArchivosRdlc()
		{
			registro = new RegistroDatos();
			registros = new List<RegistroDatos>();
			mensajesSistema = new DAMensajesSistema();
		}
		#region Propiedades
		public string IdRegistro
		{
				get { return registro.IdRegistro; }
				set { registro.IdRegistro = value; }
		}
		public string IdArchivo
		{
				get { return registro.IdArchivo; }
				set { registro.IdArchivo = value; }
		}
		public string IdTipoArchivo
		{
				get { return registro.IdTipoArchivo; }
				set { registro.IdTipoArchivo = value; }
		}
		public string IdCompania
		{
				get { return registro.IdCompania; }
				set { registro.IdCompania = value; }
		}
		public byte[] Archivo
		{
				get { return registro.Archivo; }
				set { registro.Archivo = value; }
		}
		public string Descripcion
		{
				get { return registro.Descripcion; }
				set { registro.Descripcion = value; }
		}
		/// <summary>
		/// IdUsr, FR and FM have no setters; they change only through a query or Inicializar.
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
		#region Metodos Publicos de Desarrollo
		public void Inicializar()
		{
				registro.Inicializar();
				mensajesSistema.Inicializar();
		}
		public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
		{
				mensajesSistema.Inicializar();
				bool existenErrores = false;
				try
				{
						// The throw routes a missing company into the same catch as a failing
						// ExisteRegistro call; the check below still runs afterwards.
						if (!DAUtileriasSQL.ExisteRegistro(cnx, "companias", "id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania)))
						{
								throw (new Exception());
						}
				}
				catch
				{
						existenErrores = true;
						mensajesSistema.RegistrarMensaje("El valor de IdCompañía debe existir en la tabla Compañías");
				}
				try
				{
						// Only checks that IdTipoArchivo parses as an int, so an empty value, as
						// left by Inicializar, fails. Both checks always run, so both messages can
						// be recorded in one call.
						int.Parse(IdTipoArchivo);
				}
				catch
				{
						existenErrores = true;
						mensajesSistema.RegistrarMensaje("El valor de IdTipoArchivo debe ser 1 o 2");
				}
				return !existenErrores;
		}
		
		public bool Insertar(DAConexion cnx)
		{
				string cmdInsertar;
				bool transaccion = false;
				if (!Validar(cnx, TipoAfectacionBD.Insertar))
				{
						return false;
				}
				try
				{
						// Commit or rollback is issued only when BeginTransaction returned true
						// for this call.
						transaccion = cnx.BeginTransaction();
						// f_r and f_m come from the stored row rather than the clock, so a freshly
						// initialized object writes the placeholder date set by
						// RegistroDatos.Inicializar.
						cmdInsertar = " Insert Into companias_archivos_rdlc ( \t\t\tid_registro,  \t\t    id_archivo, \t\t    id_compania,  \t\t    id_tipo_archivo , \t\t    archivo , \t\t    descripcion , \t\t    id_usr , \t\t    f_r,  \t\t    f_m ) \t Values ( \t" + DAUtileriasSQL.NumeroParaSQL(registro.IdRegistro) + ", \t" + DAUtileriasSQL.NumeroParaSQL(registro.IdArchivo) + ", \t" + DAUtileriasSQL.NumeroParaSQL(registro.IdCompania) + ", \t" + DAUtileriasSQL.NumeroParaSQL(registro.IdTipoArchivo) + " , \t" + DAUtileriasSQL.ByteArrayToString(registro.Archivo) + " , \t" + DAUtileriasSQL.CadenaParaSQL(registro.Descripcion) + " , \t" + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ", \t" + DAUtileriasSQL.FechaHoraParaSQL(registro.FR) + ", \t" + DAUtileriasSQL.FechaHoraParaSQL(registro.FM) + ") ";
						cnx.ExecuteNonQuery(cmdInsertar);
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
						// Targets the row by both id_compania and id_registro; f_m is taken from
						// the stored row, f_r is left unchanged, and the user is written with
						// CadenaParaSQL.
						cmdModificar = " Update\t companias_archivos_rdlc  Set\t\t id_tipo_archivo = " + DAUtileriasSQL.NumeroParaSQL(registro.IdTipoArchivo) + ", \t\t\t archivo = " + DAUtileriasSQL.ByteArrayToString(registro.Archivo) + ", \t\t\t descripcion = " + DAUtileriasSQL.CadenaParaSQL(registro.Descripcion) + ", \t\t\t id_usr = " + DAUtileriasSQL.CadenaParaSQL(cnx.IdUsuario) + ", \t\t\t f_m = " + DAUtileriasSQL.FechaHoraParaSQL(registro.FM) + " Where\tid_compania = " + DAUtileriasSQL.NumeroParaSQL(registro.IdCompania) + "  And\t\tid_registro = " + DAUtileriasSQL.NumeroParaSQL(registro.IdRegistro);
						cnx.ExecuteNonQuery(cmdModificar);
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
						// Deletes by company and id_archivo, so every row with that file id for
						// the company goes, whatever its id_registro.
						cmdBorrar = " delete from   companias_archivos_rdlc where  id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) + " and\t  id_archivo = " + DAUtileriasSQL.NumeroParaSQL(registro.IdArchivo);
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
		private bool Consultar(DAConexion cnx, bool consultarColeccion, string formato, string idCompania)
		{
				mensajesSistema.Inicializar();
				try
				{
						// The 1 = 1 term lets each optional filter below be appended with a
						// leading and.
						string cmdConsultar = " select   t1.* from     companias_archivos_rdlc t1 with(nolock)  where    1 = 1";
						// The idCompania argument only decides whether this filter is added; the
						// value written into the SQL is registro.IdCompania.
						if(!string.IsNullOrEmpty(idCompania))
								cmdConsultar += " and\t\tid_compania = " + DAUtileriasSQL.CadenaParaSQL(registro.IdCompania);
						// This filter comes from the current row, not a parameter, and a query
						// leaves registro.IdArchivo set to the last row's id, so later queries on
						// the same object are narrowed by it.
						if(!string.IsNullOrEmpty(registro.IdArchivo))
								cmdConsultar += " and\t\tid_archivo = " + DAUtileriasSQL.NumeroParaSQL(registro.IdArchivo);
						if(!string.IsNullOrEmpty(formato))
						{
								// Example: "2.0" or "2.2" adds id_tipo_archivo = 1, "3.0", "3.2"
								// or "3.3" adds id_tipo_archivo = 2, and any other non-empty
								// string such as "4.0" throws, which the catch turns into a
								// message and a false return.
								if(formato.Equals("2.2") || formato.Equals("2.0"))
								{
									cmdConsultar += " and\t\tid_tipo_archivo = 1";
								}
								else if(formato.Equals("3.2") || formato.Equals("3.0") || formato.Equals("3.3"))
								{
										cmdConsultar += " and\t\tid_tipo_archivo = 2";
								}
								else
								{
										throw new Exception("No se encontro un formato de versíon compatible");
								}
						}
						DataTable tabla = cnx.CrearDataTable(cmdConsultar);
						foreach (DataRow registroDatos in tabla.Rows)
						{
								// Each row replaces registro with a new instance, so after the
								// loop the object holds the last row returned; with no rows, the
								// earlier row stays.
								registro = new RegistroDatos
								{
											IdCompania = registroDatos["id_compania"].ToString(),
											Archivo = registroDatos["archivo"] == DBNull.Value ? null : (byte[])registroDatos["archivo"],
											Descripcion = registroDatos["descripcion"].ToString(),
											IdArchivo = registroDatos["id_archivo"].ToString(),
											IdTipoArchivo = registroDatos["id_tipo_archivo"].ToString(),
											IdRegistro = registroDatos["id_registro"].ToString(),
											IdUsr = registroDatos["id_usr"].ToString(),
											FR = (DateTime) registroDatos["f_r"],
											FM = (DateTime) registroDatos["f_m"],
											
								};
        			    // Only in collection mode is each instance kept; otherwise each row just
        			    // replaces the previous one.
        			    if (consultarColeccion)
									registros.Add(registro);
						}
						return true;
				}
				catch (Exception ex)
				{
						mensajesSistema.RegistrarMensaje(ex.Message);
						return false;
				}
		}
		/// <summary>
		/// Each result wraps a row from registros. Only rows found by this call are returned.
		/// </summary>
		public List<CompaniasArchivosRdlc> ConsultarPorCompania(DAConexion cnx)
		{
				List<CompaniasArchivosRdlc> listResult = new List<CompaniasArchivosRdlc>();
				CompaniasArchivosRdlc CompaniasRdlcRegistroTmp;
				// Cleared before the query so results from earlier calls are not returned again.
				registros.Clear();
				if(Consultar(cnx, true, string.Empty, registro.IdCompania))
				{
						foreach(RegistroDatos rd in registros)
						{
								CompaniasRdlcRegistroTmp = new CompaniasArchivosRdlc();
								// The wrapper and the list entry share one RegistroDatos instance,
								// so a change made through either is seen by both.
								CompaniasRdlcRegistroTmp.registro = rd;
								listResult.Add(CompaniasRdlcRegistroTmp);
						}
				}
				// When the query fails, the list comes back empty and the reason is in this
				// object's MensajesSistema.
				return listResult;
		}
		public bool Consultar(DAConexion cnx)
		{
				// Loads into this object without touching registros and with no format filter;
				// several matches leave the last one.
				return Consultar(cnx, false, string.Empty, registro.IdCompania);
		}
		public bool ConsultarFormatoCFD(DAConexion cnx, string version)
		{
				// version chooses the id_tipo_archivo filter as mapped in the private Consultar;
				// an empty string applies no version filter.
				return Consultar(cnx, false, version, registro.IdCompania);
		}
		#endregion
		#region Clases Internas
		/// <summary>
		/// Field holder for one row. Inicializar leaves empty ids, a null file and placeholder
		/// dates, so Validar's int.Parse check fails on a fresh instance until IdTipoArchivo is
		/// set.
		/// </summary>
		public class RegistroDatos
		{
				public string IdRegistro;
				public string IdArchivo;
				public string IdCompania;
				public string IdTipoArchivo;
				public byte[] Archivo;
				public string Descripcion;
				public string IdUsr;
				public DateTime FR;
				public DateTime FM;
				public RegistroDatos()
				{
						Inicializar();
				}
				public void Inicializar()
				{
						IdCompania = "";
						IdRegistro = "";
						IdArchivo = "";
						IdTipoArchivo = "";
						Archivo = null;
						Descripcion = "";
						IdUsr = "";
						FR = new DateTime(1900, 1, 1);
						FM = new DateTime(1900, 1, 1);
				}
		}
		#endregion
	}
}
