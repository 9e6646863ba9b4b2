using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Diagnostics;
using BrameLix.DAL;
using BrameLix.BRL.WSBrameLixi;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Net;
using System.IO;

namespace BrameLix.BRL
{
    #region Clase:CertificadosSAT
    /// <summary>
    /// One row of certificados_sat keyed by numero_serie, a list filled by collection queries, and
    /// a bulk load from a pipe-delimited file in Sincronizar.
    /// </summary>
    public class CertificadosSAT
    {
        #region Clase: RegistroDatos

        /// <summary>
        /// IdUsr, FR and FM are not reset by Inicializar, so they keep the values of an earlier
        /// query until the record is replaced.
        /// </summary>
        public class RegistroDatos
        {
            public string NumeroSerie;
            public DateTime FechaInicial;
            public DateTime FechaFinal;
            public string RFC;
            public string Estatus;
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;

            public RegistroDatos()
            {
                this.Inicializar();
            }

            public void Inicializar()
            {
                NumeroSerie = "";
                // Both dates start equal, so a fresh record passes the FechaFinal < FechaInicial
                // check.
                FechaInicial = new DateTime(1900, 1, 1);
                FechaFinal = new DateTime(1900, 1, 1);
                RFC = "";
                Estatus = "";
            }
        }
        #endregion

        #region Atributos de la Clase

        private RegistroDatos registro;
        private List<RegistroDatos> registros;
        private DAMensajesSistema mensajesSistema;
        /// <summary>
        /// Rows waiting for BulkCopy; Sincronizar replaces this with a new empty table on each run.
        /// </summary>
        private DataTable table = new DataTable();
        #endregion

        #region Constructores

        public CertificadosSAT()
        {
            registro = new RegistroDatos();
            registros = new List<RegistroDatos>();
            mensajesSistema = new DAMensajesSistema();
        }

        #endregion


        #region Propiedades


        public string NumeroSerie
        {
            get { return registro.NumeroSerie; }
            set { registro.NumeroSerie = value; }
        }


        public DateTime FechaInicial
        {
            get { return registro.FechaInicial; }
            set { registro.FechaInicial = value; }
        }


        public DateTime FechaFinal
        {
            get { return registro.FechaFinal; }
            set { registro.FechaFinal = value; }
        }


        public string RFC
        {
            get { return registro.RFC; }
            // Normalized on set: spaces and hyphens are removed, then the value is trimmed and
            // upper-cased. Example: " abc-123 " becomes "ABC123". Assigning null throws.
            set { registro.RFC = value.Replace(" ", "").Replace("-", "").Trim().ToUpper(); }
        }


        public string Estatus
        {
            get { return registro.Estatus; }
            set { registro.Estatus = value; }
        }


        /// <summary>
        /// Read-only; filled only from the id_usr column by Consultar.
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
        /// Filled only by collection queries; a single-record query leaves it as it was.
        /// </summary>
        public List<RegistroDatos> Registros
        {
            get { return registros; }
        }


        /// <summary>
        /// After a query this is the last row read, because Consultar replaces the record for every
        /// row.
        /// </summary>
        public RegistroDatos Registro
        {
            get { return registro; }
        }


        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }
        #endregion

        #region Métodos Públicos

        public void Inicializar()
        {
            registro.Inicializar();
            registros.Clear();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// The serial format is checked for every operation, including Borrado; dates and RFC are
        /// checked only on Insercion and Modificacion.
        /// </summary>
        public bool Validar(TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();

            bool esErroneo = false;

            // Anchored at both ends, so the serial must be exactly 20 digits and nothing else; 19
            // or 21 digits fail.
            Regex expresion = new Regex(@"(^\d{20,20}$)");
            if (!expresion.IsMatch(this.NumeroSerie))
            {
                esErroneo = true;
                mensajesSistema.RegistrarMensaje("El número de serie no tiene el formato requerido (#################### 20 dígitos)");
            }
            if (tipoAfectacionBD == TipoAfectacionBD.Insercion || tipoAfectacionBD == TipoAfectacionBD.Modificacion)
            {
                // Equal dates pass; only a FechaFinal earlier than FechaInicial fails.
                if (this.FechaFinal < this.FechaInicial)
                {
                    esErroneo = true;
                    mensajesSistema.RegistrarMensaje("La Fecha Final no puede ser menor que la Fecha Inicial");
                }

                if (!DAUtileriasSIS.RFCEsValido(RFC))
                {
                    esErroneo = true;
                    mensajesSistema.RegistrarMensaje("El RFC no cumple el formato requerido (AAAA######XXX ó AAA######XXX)");
                }
            }

            return (!esErroneo);
        }


        public bool Insertar(DAConexion cnx)
        {
            string cmd;
            bool trActiva = false;

            if (!Validar(TipoAfectacionBD.Insercion))
                return false;

            try
            {
                // Commit and rollback below run only when this call opened the transaction, so a
                // caller's transaction is left for the caller to finish.
                trActiva = cnx.BeginTransaction();
                // f_r and f_m both take the current time on insert; Modificar later updates only
                // f_m, so f_r keeps the creation time.
                cmd = " insert into certificados_sat ("
                       + "            numero_serie,"
                       + "            fecha_inicial,"
                       + "            fecha_final,"
                       + "            rfc,"
                       + "            estatus,"
                       + "            id_usr,"
                       + "            f_r,"
                       + "            f_m"
                       + ") values("
                       + DAUtileriasSQL.CadenaParaSQL(NumeroSerie) + ","
                       + "        " + DAUtileriasSQL.FechaHoraParaSQL(FechaInicial) + ","
                       + "        " + DAUtileriasSQL.FechaHoraParaSQL(FechaFinal) + ","
                       + "        " + DAUtileriasSQL.CadenaParaSQL(RFC) + ","
                       + "        " + DAUtileriasSQL.CadenaParaSQL(Estatus) + ","
                       + "        " + cnx.IdUsuario + ","
                       + "        " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + ","
                       + "        " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now)
                       + ")";
                cnx.DbCommand.CommandText = cmd;
                cnx.DbCommand.ExecuteNonQuery();
                if (trActiva)
                    cnx.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                if (trActiva)
                    cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }


        public bool Modificar(DAConexion cnx)
        {
            string cmd;
            bool trActiva = false;

            if (!Validar(TipoAfectacionBD.Modificacion))
                return false;

            try
            {
                trActiva = cnx.BeginTransaction();
                // numero_serie selects the row and is never changed here. An unknown serial
                // updates no rows and still returns true, since the affected count is not read.
                cmd = " update   certificados_sat "
                    + "     set      fecha_inicial    = " + DAUtileriasSQL.FechaHoraParaSQL(FechaInicial) + ","
                    + "          fecha_final      = " + DAUtileriasSQL.FechaHoraParaSQL(FechaFinal) + ","
                    + "          rfc              = " + DAUtileriasSQL.CadenaParaSQL(RFC) + ","
                    + "          estatus          = " + DAUtileriasSQL.CadenaParaSQL(Estatus) + ","
                    + "          id_usr           = " + cnx.IdUsuario + ","
                    + "          f_m              = " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now)
                    + "   where    numero_serie     = " + DAUtileriasSQL.CadenaParaSQL(NumeroSerie);
                cnx.DbCommand.CommandText = cmd;
                cnx.DbCommand.ExecuteNonQuery();
                if (trActiva)
                    cnx.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                if (trActiva)
                    cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }


        public bool Borrar(DAConexion cnx)
        {
            string cmd;
            bool trActiva = false;

            // Only the serial format is checked before a delete.
            if (!Validar(TipoAfectacionBD.Borrado))
                return false;

            try
            {
                trActiva = cnx.BeginTransaction();
                cmd = " delete from   certificados_sat"
                    + " where  numero_serie = " + DAUtileriasSQL.CadenaParaSQL(NumeroSerie);
                cnx.DbCommand.CommandText = cmd;
                cnx.DbCommand.ExecuteNonQuery();
                if (trActiva)
                    cnx.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                if (trActiva)
                    cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }


        /// <summary>
        /// With consultarColeccion false the query filters by this.NumeroSerie. condiciones is
        /// appended as-is after "where 1 = 1", so it has to begin with " and". Zero rows throws and
        /// yields false with a message naming the RFC and serial.
        /// </summary>
        private bool Consultar(DAConexion cnx, bool consultarColeccion, string condiciones)
        {
            mensajesSistema.Inicializar();

            try
            {
                // with(nolock) reads without shared locks on SQL Server, so rows from uncommitted
                // transactions can be returned.
                string cmd = " select   t1.* "
                           + " from     certificados_sat t1 with(nolock) "
                           + " where    1 = 1";
                if (!consultarColeccion)
                    cmd += " and numero_serie = " + DAUtileriasSQL.CadenaParaSQL(this.NumeroSerie);
                if (condiciones.Trim() != "")
                    cmd += " " + condiciones;
                cmd += " order by numero_serie";

                DataTable cd = cnx.CrearDataTable(cmd);
                if (cd.Rows.Count == 0)
                {
                    throw new Exception("No se encontraron registros en la tabla CertificadosSat para RFC = " + RFC + " Numero de Certificado = " + NumeroSerie);
                }

                if (consultarColeccion)
                    registros.Clear();
                // Each row replaces registro, so after a collection query the properties show the
                // last row in numero_serie order.
                foreach (DataRow dr in cd.Rows)
                {
                    registro = new RegistroDatos();
                    registro.NumeroSerie = dr["numero_serie"].ToString();
                    // Direct casts; a NULL in any date column throws here and ends the query with
                    // false.
                    registro.FechaInicial = (DateTime)dr["fecha_inicial"];
                    registro.FechaFinal = (DateTime)dr["fecha_final"];
                    registro.RFC = dr["rfc"].ToString();
                    registro.Estatus = dr["estatus"].ToString();
                    registro.IdUsr = dr["id_usr"].ToString();
                    registro.FR = (DateTime)dr["f_r"];
                    registro.FM = (DateTime)dr["f_m"];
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
        /// When the setting is "0" the local table is read. Any other value asks the web service
        /// and copies its RFC, serial, status and dates into this object; IdUsr, FR and FM are not
        /// set on that path, and earlier messages are not cleared.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            if (DAVariablesSistema.SincronizarCertificadosPorInternet == "0")
            {
                return Consultar(cnx, false, "");
            }
            else
            {
                bool hayError = false;

                try
                {
                    Debug.WriteLine("Inicia instanciacion de oWs");
                    WSBrameLixiSoapClient oWs = new WSBrameLixiSoapClient();
                    Debug.WriteLine("oWs: " + oWs.ToString());
                    Certificado certificado = oWs.ConsultaCertificado(RFC, NumeroSerie);

                    Debug.WriteLine("RFC: " + this.RFC);
                    Debug.WriteLine("Numero: " + this.NumeroSerie);
                    Debug.WriteLine("Estatus: " + this.Estatus);

                    Debug.WriteLine("FechaInicial: " + this.FechaInicial.ToString());
                    Debug.WriteLine("FechaFinal: " + this.FechaFinal.ToString());

                    // Goes through the RFC setter, so the service's value is normalized too.
                    this.RFC = certificado.RFC;
                    this.NumeroSerie = certificado.NumeroCertificado;
                    this.Estatus = certificado.Estatus;

                    this.FechaInicial = certificado.FechaInicial;
                    this.FechaFinal = certificado.FechaFinal;
                }
                catch (Exception ex)
                {
                    hayError = true;
                    mensajesSistema.RegistrarMensaje(ex.Message);
                    Debug.WriteLine(ex);
                }
                return (!hayError);
            }
        }

        public bool ConsultarColeccion(DAConexion cnx)
        {
            return Consultar(cnx, true, "");
        }


        public bool ConsultarColeccion(DAConexion cnx,
                                       string filtroSerie,
                                       string filtroRFC,
                                       DateTime? filtroFechaInicialDesde,
                                       DateTime? filtroFechaInicialHasta,
                                       DateTime? filtroFechaFinalDesde,
                                       DateTime? filtroFechaFinalHasta,
                                       string filtroEstatus)
        {
            string cond = "";

            // Serial and RFC filters match as substrings, with single quotes doubled; a null
            // filter throws on Trim.
            if (filtroSerie.Trim() != "")
                cond += " and t1.numero_serie like '%" + filtroSerie.Replace("'", "''") + "%'";
            if (filtroRFC.Trim() != "")
                cond += " and t1.rfc like '%" + filtroRFC.Replace("'", "''") + "%'";
            if (filtroFechaInicialDesde != null)
                cond += " and fecha_inicial >= " + DAUtileriasSQL.FechaParaSQL(DateTime.Parse(filtroFechaInicialDesde.ToString()));
            if (filtroFechaInicialHasta != null)
                cond += " and fecha_inicial <= " + DAUtileriasSQL.FechaParaSQL(DateTime.Parse(filtroFechaInicialHasta.ToString()));
            if (filtroFechaFinalDesde != null)
                cond += " and fecha_final >= " + DAUtileriasSQL.FechaParaSQL(DateTime.Parse(filtroFechaFinalDesde.ToString()));
            if (filtroFechaFinalHasta != null)
                cond += " and fecha_final <= " + DAUtileriasSQL.FechaParaSQL(DateTime.Parse(filtroFechaFinalHasta.ToString()));
            // Compared with "" without Trim, so a value of spaces filters for that exact status.
            if (filtroEstatus != "")
                cond += " and estatus = " + DAUtileriasSQL.CadenaParaSQL(filtroEstatus);

            return Consultar(cnx, true, cond);
        }
        #endregion


        /// <summary>
        /// Reads lines of the form serial|start|end|rfc|status. Serials already in the table are
        /// updated one by one through Modificar; new ones are collected in table and bulk-inserted
        /// at the end. A bad line is logged with its number and skipped, and the result reflects
        /// only the bulk copy.
        /// </summary>
        public bool Sincronizar(DAConexion cnx, string nombreArchivoCertificadosSAT, bool esViaFTP, bool eliminarInformacionPrevia)
        {
            FtpWebRequest oRequest = null;
            FtpWebResponse oResponse = null;
            Stream oResponseStream = null;
            StreamReader oSR = null;
            Int32 nLinea;
            string line;
            string[] camposLinea;
            string sql;
            DAMensajesSistema oMensajes = new DAMensajesSistema();


            try
            {
                table = new DataTable();
                InicializarTable();

                // With every row deleted first, no serial exists any more, so every line goes to
                // the bulk copy path.
                if (eliminarInformacionPrevia)
                {
                    sql = " delete from certificados_sat ";
                    cnx.DbCommand.CommandText = sql;
                    cnx.DbCommand.ExecuteNonQuery();
                }

                if (esViaFTP)
                {
                    oRequest = (FtpWebRequest)FtpWebRequest.Create(nombreArchivoCertificadosSAT);
                    oRequest.Method = WebRequestMethods.Ftp.DownloadFile;
                    oResponse = (FtpWebResponse)oRequest.GetResponse();
                    oResponseStream = oResponse.GetResponseStream();
                    oSR = new StreamReader(oResponseStream);
                }
                else
                {
                    oSR = File.OpenText(nombreArchivoCertificadosSAT);
                }

                nLinea = 0;
                while ((line = oSR.ReadLine()) != null)
                {
                    nLinea++;

                    try
                    {
                        // A line with fewer than five fields throws here and is logged by the
                        // per-line catch; fields after the fifth are ignored.
                        camposLinea = line.Split("|".ToCharArray());
                        // Assigned through the properties so the RFC is normalized and Modificar
                        // sees the values of this line.
                        NumeroSerie = camposLinea[0];
                        FechaInicial = DateTime.Parse(camposLinea[1]);
                        FechaFinal = DateTime.Parse(camposLinea[2]);
                        RFC = camposLinea[3];
                        Estatus = camposLinea[4];

                        // Only serials already in the table are found; a serial repeated within
                        // the file but not yet in the table is added to table once per line.
                        if (DAUtileriasSQL.ExisteRegistro(cnx, "certificados_sat", "numero_serie = " + DAUtileriasSQL.CadenaParaSQL(NumeroSerie)))
                        {
                            // Modificar clears mensajesSistema on each call, so its failure
                            // messages are gathered in oMensajes before the next line.
                            if (!Modificar(cnx))
                                oMensajes.AdicionarMensajes(MensajesSistema);
                        }
                        else
                        {
                            // Dates go to text here and are parsed back in AddRow, both in the
                            // current culture.
                            AddRow(NumeroSerie, FechaInicial.ToString(), FechaFinal.ToString(), RFC, Estatus, cnx.IdUsuario);
                        }
                    }
                    catch (Exception ex)
                    {
                        oMensajes.RegistrarMensaje("Número Línea: " + nLinea.ToString() + ", Error: " + ex.Message);
                    }
                }

                // False only when the bulk copy throws; per-line errors do not change the result.
                bool seCopio = true;
                try
                {
                    BulkCopy(cnx);
                }
                catch (Exception ex)
                {
                    seCopio = false;
                    oMensajes.RegistrarMensaje(ex.Message);
                }

                // The gathered messages replace the current ones and are also written to log.txt
                // on the desktop.
                mensajesSistema.Inicializar();
                mensajesSistema.AdicionarMensajes(oMensajes);
                DAUtileriasSIS.CrearArchivoMensajesSistema(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\log.txt", mensajesSistema);


                oSR.Close();
                if (esViaFTP)
                {
                    oResponseStream.Close();
                    oResponse.Close();
                }

                return seCopio;
            }
            catch (Exception ex)
            {
                // Errors while closing are ignored so the original message is what gets reported;
                // oSR can still be null if opening failed.
                try
                {
                    oSR.Close();
                    if (esViaFTP)
                    {
                        oResponseStream.Close();
                        oResponse.Close();
                    }
                }
                catch
                {
                }


                oMensajes.RegistrarMensaje(ex.Message);
                mensajesSistema.Inicializar();
                mensajesSistema.AdicionarMensajes(oMensajes);

                return false;
            }
        }


        /// <summary>
        /// id_usr must parse as an int. SqlDateTime throws for dates before 1753-01-01, and that
        /// exception reaches the per-line catch in Sincronizar.
        /// </summary>
        private void AddRow(string numero_serie, string fecha_inicial, string fecha_final, string rfc, string estatus, string id_usr)
        {
            table.Rows.Add(new object[] {
                                                        numero_serie,
                                                        new SqlDateTime(DateTime.Parse(fecha_inicial)).Value,
                                                        new SqlDateTime(DateTime.Parse(fecha_final)).Value,
                                                        rfc,
                                                        estatus,
                                                        new SqlInt32(int.Parse(id_usr)).Value,
                                                            new SqlDateTime(DateTime.Now).Value,
                                                            new SqlDateTime(DateTime.Now).Value});
        }


        /// <summary>
        /// The column names in table must match these mappings. Rows go in batches of 10000, so
        /// 25000 rows are sent as 10000, 10000 and 5000.
        /// </summary>
        private bool BulkCopy(DAConexion cnx)
        {
            SqlBulkCopy SBC = new SqlBulkCopy((SqlConnection)cnx.DbConnection);
            SBC.DestinationTableName = "certificados_sat";

            SBC.ColumnMappings.Add(new SqlBulkCopyColumnMapping("numero_serie", "numero_serie"));
            SBC.ColumnMappings.Add(new SqlBulkCopyColumnMapping("fecha_inicial", "fecha_inicial"));
            SBC.ColumnMappings.Add(new SqlBulkCopyColumnMapping("fecha_final", "fecha_final"));
            SBC.ColumnMappings.Add(new SqlBulkCopyColumnMapping("rfc", "rfc"));
            SBC.ColumnMappings.Add(new SqlBulkCopyColumnMapping("estatus", "estatus"));
            SBC.ColumnMappings.Add(new SqlBulkCopyColumnMapping("id_usr", "id_usr"));
            SBC.ColumnMappings.Add(new SqlBulkCopyColumnMapping("f_r", "f_r"));
            SBC.ColumnMappings.Add(new SqlBulkCopyColumnMapping("f_m", "f_m"));

            // The timeout is in seconds: 600 is ten minutes for the whole copy.
            SBC.BulkCopyTimeout = 600;

            // Número de registros que se envían al servidor en cada lote
            SBC.BatchSize = 10000;

            SBC.WriteToServer(table);
            SBC.Close();
            return true;
        }


        /// <summary>
        /// The column order here must match the order of the values in AddRow, and no column
        /// accepts nulls.
        /// </summary>
        private void InicializarTable()
        {
            //                 numero_serie,
            DataColumn myDataColumn = new DataColumn();
            myDataColumn.AllowDBNull = false;
            myDataColumn.DataType = typeof(SqlString);
            myDataColumn.ColumnName = "numero_serie";
            table.Columns.Add(myDataColumn);

            //                 fecha_inicial,
            myDataColumn = new DataColumn();
            myDataColumn.AllowDBNull = false;
            myDataColumn.DataType = typeof(SqlDateTime);
            myDataColumn.ColumnName = "fecha_inicial";
            table.Columns.Add(myDataColumn);

            //                 fecha_final,
            myDataColumn = new DataColumn();
            myDataColumn.AllowDBNull = false;
            myDataColumn.DataType = typeof(SqlDateTime);
            myDataColumn.ColumnName = "fecha_final";
            table.Columns.Add(myDataColumn);

            //                 rfc,
            myDataColumn = new DataColumn();
            myDataColumn.AllowDBNull = false;
            myDataColumn.DataType = typeof(SqlString);
            myDataColumn.ColumnName = "rfc";
            table.Columns.Add(myDataColumn);

            //                 estatus,
            myDataColumn = new DataColumn();
            myDataColumn.AllowDBNull = false;
            myDataColumn.DataType = typeof(SqlString);
            myDataColumn.ColumnName = "estatus";
            table.Columns.Add(myDataColumn);

            //                 id_usr,
            myDataColumn = new DataColumn();
            myDataColumn.AllowDBNull = false;
            myDataColumn.DataType = typeof(SqlInt32);
            myDataColumn.ColumnName = "id_usr";
            table.Columns.Add(myDataColumn);

            //                 f_r,
            myDataColumn = new DataColumn();
            myDataColumn.AllowDBNull = false;
            myDataColumn.DataType = typeof(SqlDateTime);
            myDataColumn.ColumnName = "f_r";
            table.Columns.Add(myDataColumn);

            //                 f_m
            myDataColumn = new DataColumn();
            myDataColumn.AllowDBNull = false;
            myDataColumn.DataType = typeof(SqlDateTime);
            myDataColumn.ColumnName = "f_m";
            table.Columns.Add(myDataColumn);
        }
    }
    #endregion
}
