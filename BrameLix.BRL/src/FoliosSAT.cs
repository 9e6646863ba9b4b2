/*
 * Keeps one row of the folios_sat table in memory, which holds approved folio ranges keyed by RFC,
 * approval number, approval year, series and starting folio. Callers fill the record through the
 * properties, then call Insertar, Modificar, Borrar or one of the Consultar overloads with a
 * DAConexion. Each of those calls runs Validar first or builds SQL straight from the same record,
 * and reports failures through MensajesSistema instead of throwing. Sincronizar reads a
 * pipe-delimited file from disk or FTP. It updates approvals that already exist and stages new
 * rows in an in-memory DataTable, which is then bulk-copied into the table in one pass.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Net;
using System.Data;



using BrameLix.DAL;


namespace BrameLix.BRL
{
	public class FoliosSAT
	{
		// Este tipo abstracto contiene la siguiente informacion :
		// Un registro de la tabla de foliosSAT.




		private RegistroDatos registro;
		/// <summary>
		/// The current record behind every scalar property. Each row read by the private Consultar
		/// replaces it, so after a query it holds the last row returned.
		/// </summary>
		public RegistroDatos Registro
		{
			get { return registro; }
		}

		/// <summary>
		/// Filled only by collection queries; single-record lookups leave it untouched.
		/// </summary>
		private List<RegistroDatos> registros;
		public List<RegistroDatos> Registros
		{
			get { return registros; }
		}


		private DAMensajesSistema mensajesSistema;
		public DAMensajesSistema MensajesSistema
		{
			get { return mensajesSistema; }
		}


		/// <summary>
		/// Staging table for Sincronizar's bulk insert. It starts with no columns, so
		/// InicializarTable must run before AddRow can add rows to it.
		/// </summary>
		private DataTable table = new DataTable();


		public FoliosSAT()
		{
			registro = new RegistroDatos();
			registros = new List<RegistroDatos>();
			mensajesSistema = new DAMensajesSistema();
		}



		public string RFC
		{
			get { return registro.RFC; }
			// The stored value is normalized, for example "abc-010 101" becomes "ABC010101", so
			// keys built from RFC never carry spaces, dashes or lowercase letters.
			set { registro.RFC = value.Replace(" ", "").Replace("-", "").Trim().ToUpper(); }
		}



		public string NumeroAprobacion
		{
			get { return registro.NumeroAprobacion; }
			set { registro.NumeroAprobacion = value; }
		}


		public string AnoAprobacion
		{
			get { return registro.AnoAprobacion; }
			set { registro.AnoAprobacion = value; }
		}




		public string Serie
		{
			get { return registro.Serie; }
			set { registro.Serie = value; }
		}



		public string FolioInicial
		{
			get { return registro.FolioInicial; }
			set { registro.FolioInicial = value; }
		}



		public string FolioFinal
		{
			get { return registro.FolioFinal; }
			set { registro.FolioFinal = value; }
		}



		/// <summary>
		/// IdUsr, FR and FM are read-only here and are only filled from database rows. Insertar and
		/// Modificar write them to the table but do not copy them back into the record.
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




		/// <summary>
		/// Resets the record, the collection and the messages, but not the staging table.
		/// </summary>
		public void Inicializar()
		{
			registro.Inicializar();
			registros.Clear();
			mensajesSistema.Inicializar();
		}



		/// <summary>
		/// Returns true when the record is acceptable. Internally resultado means an error was
		/// found, and every failing check adds its own message instead of stopping at the first
		/// one.
		/// </summary>
		public bool Validar(TipoAfectacionBD tipoAfectacionBD)
		{
			mensajesSistema.Inicializar();

			Boolean resultado = false;


			if (!DAUtileriasSIS.RFCEsValido(RFC))
			{
				resultado = true;
				mensajesSistema.RegistrarMensaje("El RFC no cumple el formato requerido (AAAA######XXX ó AAA######XXX)");
			}


			// int.Parse rejects empty text, decimals such as "12.5" and values outside the Int32
			// range, so any of these produces the message.
			try { int.Parse(NumeroAprobacion); }
			catch { resultado = true; mensajesSistema.RegistrarMensaje("El Número de Aprobación debe ser numérico"); }


			try { int.Parse(AnoAprobacion); }
			catch { resultado = true; mensajesSistema.RegistrarMensaje("El Año de Aprobación debe ser numérico"); }


			try { int.Parse(FolioInicial); }
			catch { resultado = true; mensajesSistema.RegistrarMensaje("Folio Inicial debe ser numérico"); }



			// Deletes skip the FolioFinal checks, because Borrar matches rows without using
			// FolioFinal.
			if (tipoAfectacionBD == TipoAfectacionBD.Insertar || tipoAfectacionBD == TipoAfectacionBD.Modificar)
			{
				try { int.Parse(FolioFinal); }
				catch { resultado = true; mensajesSistema.RegistrarMensaje("El Folio Final debe ser numérico"); }

				// A parse failure here was already reported above, so the empty catch only avoids
				// a duplicate message. Example: FolioInicial "500" with FolioFinal "100" adds the
				// ordering message.
				try
				{
					if (int.Parse(FolioInicial) > int.Parse(FolioFinal))
					{
						resultado = true;
						mensajesSistema.RegistrarMensaje("El Folio Inicial debe ser menor o igual que el Folio Final");
					}
				}
				catch
				{
				}
			}


			return (!resultado);
		}



		/// <summary>
		/// Writes the record as a new row. Both f_r and f_m are set to the current time, and id_usr
		/// is taken from the connection rather than from the record.
		/// </summary>
		public Boolean Insertar(DAConexion cnx)
		{
			String query;
			Boolean seInicioTransaccion = false;



			if (!Validar(TipoAfectacionBD.Insertar)) return false;



			try
			{
				// BeginTransaction reports whether this call opened the transaction. Commit and
				// rollback run only in that case, so a caller that already holds a transaction
				// keeps control of it.
				seInicioTransaccion = cnx.BeginTransaction();

				query =
					" insert into folios_sat " +
					" (" +
					"	rfc, " +
					"	numero_aprobacion, " +
					"	ano_aprobacion, " +
					"	serie, " +
					"	folio_inicial, " +
					"	folio_final, " +
					"	id_usr, " +
					"	f_r, " +
					"	f_m" +
					") values(" +
					DAUtileriasSQL.CadenaParaSQL(RFC) + ", " +
					"	" + DAUtileriasSQL.NumeroParaSQL(NumeroAprobacion) + ", " +
					"	" + DAUtileriasSQL.NumeroParaSQL(AnoAprobacion) + ", " +
					"	" + DAUtileriasSQL.CadenaParaSQL(Serie) + ", " +
					"	" + DAUtileriasSQL.NumeroParaSQL(FolioInicial) + ", " +
					"	" + DAUtileriasSQL.NumeroParaSQL(FolioFinal) + ", " +
					"	" + cnx.IdUsuario + ", " +
					"	" + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ", " +
					"	" + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
					")";

				cnx.DbCommand.CommandText = query;
				cnx.DbCommand.ExecuteNonQuery();

				if (seInicioTransaccion) cnx.CommitTransaction();

				return true;
			}
			catch (Exception error)
			{
				if (seInicioTransaccion) cnx.RollbackTransaction();

				mensajesSistema.RegistrarMensaje(error.Message);

				return false;
			}
		}



		/// <summary>
		/// Only folio_final, id_usr and f_m change. The other four values act as the key, so
		/// editing them redirects the update to a different row.
		/// </summary>
		public Boolean Modificar(DAConexion cnx)
		{
			String query;
			Boolean seInicioTransaccion = false;



			if (!Validar(TipoAfectacionBD.Modificar)) return false;



			try
			{
				seInicioTransaccion = cnx.BeginTransaction();

				query =
					" update " +
					"	folios_sat " +
					" set " +
					"	folio_final       = " + DAUtileriasSQL.NumeroParaSQL(FolioFinal) + ", " +
					"	id_usr            = " + cnx.IdUsuario + ", " +
					"	f_m               = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + " " +
					" where " +
					"	rfc               = " + DAUtileriasSQL.CadenaParaSQL(RFC) + " and " +
					"	numero_aprobacion = " + DAUtileriasSQL.NumeroParaSQL(NumeroAprobacion) + " and " +
					"	ano_aprobacion    = " + DAUtileriasSQL.NumeroParaSQL(AnoAprobacion) + " and " +
					"	serie             = " + DAUtileriasSQL.CadenaParaSQL(Serie) + " and " +
					"	folio_inicial     = " + DAUtileriasSQL.NumeroParaSQL(FolioInicial);

				cnx.DbCommand.CommandText = query;
				// The affected-row count is ignored, so a key that matches no row still returns
				// true.
				cnx.DbCommand.ExecuteNonQuery();

				if (seInicioTransaccion) cnx.CommitTransaction();

				return true;
			}
			catch (Exception error)
			{
				if (seInicioTransaccion) cnx.RollbackTransaction();

				mensajesSistema.RegistrarMensaje(error.Message);

				return false;
			}
		}



		public Boolean Borrar(DAConexion cnx)
		{
			String query;
			Boolean seInicioTransaccion = false;



			// Validation for Borrar checks only the key fields that the delete statement uses.
			if (!Validar(TipoAfectacionBD.Borrar)) return false;




			try
			{
				seInicioTransaccion = cnx.BeginTransaction();

				query =
					" delete from " +
					"	folios_sat " +
					" where " +
					"	rfc               = " + DAUtileriasSQL.CadenaParaSQL(RFC) + " and " +
					"	numero_aprobacion = " + DAUtileriasSQL.NumeroParaSQL(NumeroAprobacion) + " and " +
					"	ano_aprobacion    = " + DAUtileriasSQL.NumeroParaSQL(AnoAprobacion) + " and " +
					"	serie             = " + DAUtileriasSQL.CadenaParaSQL(Serie) + " and " +
					"	folio_inicial     = " + DAUtileriasSQL.NumeroParaSQL(FolioInicial);

				cnx.DbCommand.CommandText = query;
				cnx.DbCommand.ExecuteNonQuery();

				if (seInicioTransaccion) cnx.CommitTransaction();


				return true;
			}
			catch (Exception error)
			{
				if (seInicioTransaccion) cnx.RollbackTransaction();


				mensajesSistema.RegistrarMensaje(error.Message);

				return false;
			}
		}




		/// <summary>
		/// Shared query routine. With consultarColeccion false it looks up the record's own key,
		/// and with true it uses only the extra conditions. Any failure, including an empty result,
		/// becomes a message and a false return.
		/// </summary>
		private Boolean Consultar(
			DAConexion cnx,
			Boolean consultarColeccion,
			String condiciones)
		{
			mensajesSistema.Inicializar();


			try
			{
				String query;
				DataTable dt;


				// The constant "1 = 1" lets every later condition start with " and ". The nolock
				// hint reads without taking shared locks on the table.
				query =

				" select " +
				"	t1.* " +

				" from " +
				"	folios_sat t1 with(nolock) " +

				" where " +
				"	1 = 1";


				if (!consultarColeccion)
				{
					query = query + " and rfc = " + DAUtileriasSQL.CadenaParaSQL(RFC);
					query = query + " and numero_aprobacion = " + DAUtileriasSQL.NumeroParaSQL(NumeroAprobacion);
					query = query + " and ano_aprobacion    = " + DAUtileriasSQL.NumeroParaSQL(AnoAprobacion);
					query = query + " and serie             = " + DAUtileriasSQL.CadenaParaSQL(Serie);


					// The folio_inicial condition is added only when FolioInicial is non-empty.
					// Leaving FolioInicial empty lets one lookup match several starting folios.
					if (FolioInicial != String.Empty)
					{
						query = query + " and folio_inicial     = " + DAUtileriasSQL.NumeroParaSQL(FolioInicial);
					}
				}


				if (condiciones.Trim() != "")
				{
					query = query + " " + condiciones;
				}


				query = query + " order by rfc, numero_aprobacion";


				// The result is checked before registros is cleared, so a query that finds nothing
				// leaves the previous collection in place.
				dt = cnx.CrearDataTable(query);

				if (dt.Rows.Count == 0)
				{
					throw new Exception(
						"No se encontraron registros para el Rfc " + RFC + " con numero de aprobación " + NumeroAprobacion
					);
				}

				if (consultarColeccion) registros.Clear();
				foreach (DataRow r in dt.Rows)
				{
					// Fields are assigned directly, which bypasses the RFC setter's normalization.
					// A null f_r or f_m fails the DateTime cast and sends control to the catch.
					registro = new RegistroDatos();

					registro.RFC = r["rfc"].ToString();
					registro.NumeroAprobacion = r["numero_aprobacion"].ToString();
					registro.AnoAprobacion = r["ano_aprobacion"].ToString();
					registro.Serie = r["serie"].ToString();
					registro.FolioInicial = r["folio_inicial"].ToString();
					registro.FolioFinal = r["folio_final"].ToString();
					registro.IdUsr = r["id_usr"].ToString();
					registro.FR = (DateTime)r["f_r"];
					registro.FM = (DateTime)r["f_m"];

					if (consultarColeccion) registros.Add(registro);
				}


				return true;
			}
			catch (Exception error)
			{
				mensajesSistema.RegistrarMensaje(error.Message);

				return false;
			}
		}



		public Boolean Consultar(DAConexion cnx)
		{
			// When the system variable is "0" the local table is queried. Any other value queries
			// the web service, and the connection is then unused.
			if (DAVariablesSistema.SincronizarFoliosPorInternet == "0")
			{
				return Consultar(cnx, false, "");
			}
			else
			{
				Boolean error = false;

				WSBrameLixi.Folios folios;


				try
				{
					WSBrameLixi.WSBrameLixiSoapClient ws = new WSBrameLixi.WSBrameLixiSoapClient();

					// Unlike the database path, this branch does not clear earlier messages before
					// it adds its own.
					folios = ws.ConsultaFolios(
							RFC,
							NumeroAprobacion,
							AnoAprobacion,
							Serie,
							string.Empty);
					// The service's values overwrite the record through the setters, so RFC is
					// normalized again. IdUsr, FR and FM keep their previous values.
					RFC = folios.RFC;
					NumeroAprobacion = folios.NumeroAprobacion;
					AnoAprobacion = folios.AnoAprobacion;
					Serie = folios.Serie;
					FolioInicial = folios.FolioInicial;
					FolioFinal = folios.FolioFinal;
				}
				catch (Exception eobj)
				{
					error = true;

					mensajesSistema.RegistrarMensaje(eobj.Message);
				}



				return (!error);
			}
		}

		public Boolean ConsultarColeccion(DAConexion cnx)
		{
			return Consultar(cnx, true, "");
		}
		/// <summary>
		/// Blank filters are skipped. RFC and series match as substrings with single quotes
		/// doubled, and the numeric bounds are inclusive. Example: folio filters "100" and "200"
		/// keep only ranges whose start is at least 100 and whose end is at most 200. A null filter
		/// throws at Trim, before Consultar's error handling begins.
		/// </summary>
		public Boolean ConsultarColeccion(
			DAConexion cnx,
			String filtroRFC,
			String filtroNumeroAprobacionInicial,
			String filtroNumeroAprobacionFinal,
			String filtroAnoAprobacionInicial,
			String filtroAnoAprobacionFinal,
			String filtroSerie,
			String filtroFolioInicial,
			String filtroFolioFinal)
		{
			String condiciones = "";


			if (filtroRFC.Trim() != "")
			{
				condiciones = condiciones + " and t1.rfc like '%" + filtroRFC.Replace("'", "''") + "%'";
			}

			if (filtroNumeroAprobacionInicial.Trim() != "")
			{
				condiciones = condiciones + " and t1.numero_aprobacion >= " + NumeroParaCondicion(filtroNumeroAprobacionInicial);
			}

			if (filtroNumeroAprobacionFinal.Trim() != "")
			{
				condiciones = condiciones + " and t1.numero_aprobacion <= " + NumeroParaCondicion(filtroNumeroAprobacionFinal);
			}

			if (filtroAnoAprobacionInicial.Trim() != "")
			{
				condiciones = condiciones + " and t1.ano_aprobacion >= " + NumeroParaCondicion(filtroAnoAprobacionInicial);
			}

			if (filtroAnoAprobacionFinal.Trim() != "")
			{
				condiciones = condiciones + " and t1.ano_aprobacion <= " + NumeroParaCondicion(filtroAnoAprobacionFinal);
			}

			if (filtroSerie.Trim() != "")
			{
				condiciones = condiciones + " and t1.serie like '%" + filtroSerie.Replace("'", "''") + "%'";
			}

			if (filtroFolioInicial.Trim() != "")
			{
				condiciones = condiciones + " and t1.folio_inicial >= " + NumeroParaCondicion(filtroFolioInicial);
			}

			if (filtroFolioFinal.Trim() != "")
			{
				condiciones = condiciones + " and t1.folio_final <= " + NumeroParaCondicion(filtroFolioFinal);
			}



			return Consultar(cnx, true, condiciones);
		}


		private static string NumeroParaCondicion(string valor)
		{
			decimal numero;

			// NumberStyles.Number accepts surrounding whitespace, a sign, thousands separators and
			// a decimal point. Example: " 1,000.50 " becomes 1000.50.
			if (decimal.TryParse(valor.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out numero))
				return numero.ToString(CultureInfo.InvariantCulture);

			// Text that is not numeric, such as "12a", becomes the quoted literal '12a', with any
			// embedded quotes doubled.
			return "'" + valor.Replace("'", "''") + "'";
		}




		/// <summary>
		/// The return value reflects only the final bulk copy. Per-line problems are reported
		/// through MensajesSistema while the method still returns true.
		/// </summary>
		public Boolean Sincronizar(
			DAConexion cnx,
			string nombreArchivoCertificadosSAT,
			Boolean esViaFTP,
			Boolean eliminarInformacionPrevia)
		{
			// Messages are collected here because each Modificar call runs Validar, which clears
			// mensajesSistema. They are copied back into mensajesSistema only at the end.
			DAMensajesSistema msjs = new DAMensajesSistema();



			FtpWebRequest ftpRequest = null;
			FtpWebResponse ftpResponse = null;
			Stream ftpStream = null;
			StreamReader sr = null;


			try
			{
				// Rebuilds the staging table so rows from an earlier run are not copied again.
				this.InicializarTable();


				//Se inicializan los registros de foliosSAT.

				String query;


				query =
					" delete from " +
					"folios_sat";

				// Clearing the table runs outside any transaction opened by this method.
				if (eliminarInformacionPrevia)
				{
					cnx.DbCommand.CommandText = query;
					cnx.DbCommand.ExecuteNonQuery();
				}





				//Accesar el archivo de texto.

				if (esViaFTP)
				{
					// In FTP mode the file name is treated as a URI. Otherwise it is a local path
					// opened as text.
					ftpRequest = (FtpWebRequest)WebRequest.Create(nombreArchivoCertificadosSAT);
					ftpRequest.Method = WebRequestMethods.Ftp.DownloadFile;
					ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
					ftpStream = ftpResponse.GetResponseStream();
					sr = new StreamReader(ftpStream);
				}
				else
				{
					sr = File.OpenText(nombreArchivoCertificadosSAT);
				}





				//Se revisa la información que viene en el archivo.

				int numLineaActual = 0;
				string linea;
				while ((linea = sr.ReadLine()) != null)
				{
					numLineaActual++;

					try
					{
						// Each line needs at least six pipe-separated fields, and any fields past
						// the sixth are ignored. A short line throws an index error, which is
						// reported with its line number.
						string[] datos = linea.Split("|".ToCharArray());

						string rfc = datos[0];
						string numeroAprobacion = datos[1];
						string anoAprobacion = datos[2];
						string serie = datos[3];
						string folioInicial = datos[4];
						string folioFinal = datos[5];


						// Assigning through the properties applies RFC normalization and lets
						// Modificar read these values from the record.
						this.RFC = rfc;
						this.NumeroAprobacion = numeroAprobacion;
						this.AnoAprobacion = anoAprobacion;
						this.Serie = serie;
						this.FolioInicial = folioInicial;
						this.FolioFinal = folioFinal;




						//Sincronizar FOLIOS ACTUALES

						//Si el número de aprobación ya existe se modifica su intervalo de folios aprobado.
						if (DAUtileriasSQL.ExisteRegistro(
							cnx,
							"folios_sat",
							"rfc = " + DAUtileriasSQL.CadenaParaSQL(rfc) + " and numero_aprobacion = " + NumeroParaCondicion(numeroAprobacion)))
						{
							// A failed update copies its messages immediately, before the next
							// line's validation clears them.
							if (!this.Modificar(cnx)) msjs.AdicionarMensajes(MensajesSistema);
						}
						else//--Se da de alta.
						{
							// New approvals are only staged in memory. The existence check queries
							// the database, so a key that appears twice in the file but not in the
							// table is staged twice. Non-numeric fields throw in AddRow's
							// int.Parse and are reported for that line.
							AddRow(RFC, NumeroAprobacion, AnoAprobacion, Serie, FolioInicial, FolioFinal, cnx.IdUsuario);
						}


					}
					catch (Exception error)
					{
						msjs.RegistrarMensaje("Número Línea: " + numLineaActual.ToString() + ", Error: " + error.Message);
					}
				}


				//Proceso Final
				Boolean seCopio = true;
				// The staged rows are written only after the whole file is read, so a bulk-copy
				// failure loses all new rows but keeps the updates already made.
				try { this.BulkCopy(cnx); }
				catch (Exception ex) { seCopio = false; msjs.RegistrarMensaje(ex.Message); }

				this.mensajesSistema.Inicializar();
				this.mensajesSistema.AdicionarMensajes(msjs);
				sr.Close();
				if (esViaFTP)
				{
					ftpStream.Close();
					ftpResponse.Close();
				}


				return seCopio;
			}
			catch (Exception error)
			{
				try
				{
					// If the failure came before the reader was opened, sr is null here, and the
					// close attempt ends in the empty catch.
					sr.Close();
					if (esViaFTP)
					{
						ftpStream.Close();
						ftpResponse.Close();
					}
				}
				catch
				{
				}

				msjs.RegistrarMensaje(error.Message);

				this.mensajesSistema.Inicializar();
				this.mensajesSistema.AdicionarMensajes(msjs);

				return false;
			}
		}


		/// <summary>
		/// Values are positional and must follow the nine-column order built by InicializarTable.
		/// Both timestamps are taken at the moment the row is staged.
		/// </summary>
		private void AddRow(
			string rfc,
			string numero_aprobacion,
			string ano_aprobacion,
			string serie,
			string folio_inicial,
			string folio_final,
			string id_usr)
		{
			table.Rows.Add(new Object[] {
				rfc,
				new SqlInt32(int.Parse(numero_aprobacion)).Value,
				new SqlInt32(int.Parse(ano_aprobacion)).Value,
				serie,
				new SqlInt32(int.Parse(folio_inicial)).Value,
				new SqlInt32(int.Parse(folio_final)).Value,
				new SqlInt32(int.Parse(id_usr)).Value,
				new SqlDateTime(DateTime.Now).Value,
				new SqlDateTime(DateTime.Now).Value });
		}

		private Boolean BulkCopy(
			DAConexion cnx)
		{

			// The cast requires the connection to be a SqlConnection. Columns are mapped by name,
			// so the staging column order does not need to match the database table.
			SqlBulkCopy bulkCopy = new SqlBulkCopy((SqlConnection)cnx.DbConnection);
			bulkCopy.DestinationTableName = "folios_sat";

			bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("rfc", "rfc"));
			bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("numero_aprobacion", "numero_aprobacion"));
			bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("ano_aprobacion", "ano_aprobacion"));
			bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("serie", "serie"));
			bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("folio_inicial", "folio_inicial"));
			bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("folio_final", "folio_final"));
			bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("id_usr", "id_usr"));
			bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("f_r", "f_r"));
			bulkCopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("f_m", "f_m"));

			// Allows up to 600 seconds for the copy and sends rows to the server in batches of
			// 10000. Failures surface as exceptions, so the method returns true whenever it
			// finishes.
			bulkCopy.BulkCopyTimeout = 600;
			bulkCopy.BatchSize = 10000;
			bulkCopy.WriteToServer(table);
			bulkCopy.Close();


			return true;
		}


		private void InicializarTable()
		{
			DataColumn dc;


			// Replaces the previous staging table together with its rows. All nine columns reject
			// nulls, so every staged row must supply every value.
			table = new DataTable();


			dc = new DataColumn();
			dc.AllowDBNull = false;
			dc.DataType = typeof(SqlString);
			dc.ColumnName = "rfc";
			table.Columns.Add(dc);


			dc = new DataColumn();
			dc.AllowDBNull = false;
			dc.DataType = typeof(SqlInt32);
			dc.ColumnName = "numero_aprobacion";
			table.Columns.Add(dc);


			dc = new DataColumn();
			dc.AllowDBNull = false;
			dc.DataType = typeof(SqlInt32);
			dc.ColumnName = "ano_aprobacion";
			table.Columns.Add(dc);


			dc = new DataColumn();
			dc.AllowDBNull = false;
			dc.DataType = typeof(SqlString);
			dc.ColumnName = "serie";
			table.Columns.Add(dc);


			dc = new DataColumn();
			dc.AllowDBNull = false;
			dc.DataType = typeof(SqlInt32);
			dc.ColumnName = "folio_inicial";
			table.Columns.Add(dc);


			dc = new DataColumn();
			dc.AllowDBNull = false;
			dc.DataType = typeof(SqlInt32);
			dc.ColumnName = "folio_final";
			table.Columns.Add(dc);


			dc = new DataColumn();
			dc.AllowDBNull = false;
			dc.DataType = typeof(SqlInt32);
			dc.ColumnName = "id_usr";
			table.Columns.Add(dc);


			dc = new DataColumn();
			dc.AllowDBNull = false;
			dc.DataType = typeof(SqlDateTime);
			dc.ColumnName = "f_r";
			table.Columns.Add(dc);


			dc = new DataColumn();
			dc.AllowDBNull = false;
			dc.DataType = typeof(SqlDateTime);
			dc.ColumnName = "f_m";
			table.Columns.Add(dc);
		}




		/// <summary>
		/// Plain holder for one row's values, with keys and folio numbers kept as text.
		/// </summary>
		public class RegistroDatos
		{
			public RegistroDatos()
			{
				this.Inicializar();
			}


			public string RFC;
			public string NumeroAprobacion;
			public string AnoAprobacion;
			public string Serie;
			public string FolioInicial;
			public string FolioFinal;
			public DateTime FR;
			public DateTime FM;
			public string IdUsr;



			/// <summary>
			/// Sets every text field to empty and both dates to a fixed placeholder, so a fresh
			/// record has no null fields for the property getters to return.
			/// </summary>
			public void Inicializar()
			{
				RFC = "";
				NumeroAprobacion = "";
				AnoAprobacion = "";
				Serie = "";
				FolioInicial = "";
				FolioFinal = "";
				IdUsr = "";
				FR = new DateTime(1900, 1, 1);
				FM = new DateTime(1900, 1, 1);
			}
		}
	}
}
