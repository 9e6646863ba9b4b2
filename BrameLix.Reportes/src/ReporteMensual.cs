/*
 * Writes a monthly pipe-delimited text report of one company's issued and cancelled fiscal
 * documents within a date range. GenerarReporteMensual looks up the company's RFC to name the
 * output file, then reads the main document query through the caller's connection. For each row it
 * queries customs data and the exchange rate through a second connection opened with the same
 * credentials, and writes one line. Errors never reach the caller as exceptions: they are logged
 * in the shared DAMensajesSistema, which Inicializar creates or resets, and the method returns
 * false.
 */
namespace BrameLix.Reportes
{
    using System;
    using System.Data.Common;
    using System.IO;

    using BrameLix.DAL;

    #region ReporteMensual

    public class ReporteMensual
    {
        #region Miembros

        /// <summary>
        /// Holds the messages of the last run; GenerarReporteMensual resets it on entry and records
        /// the exception text here before returning false.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        #endregion

        #region Constructores

        /// <summary>
        /// Calling Inicializar here makes mensajesSistema non-null before any report runs.
        /// </summary>
        public ReporteMensual()
        {
            this.Inicializar();
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// Read-only access so callers can read the logged error after GenerarReporteMensual
        /// returns false.
        /// </summary>
        public DAMensajesSistema MensajesSistema
        {
            get
            {
                return this.mensajesSistema;
            }
        }

        #endregion

        #region Métodos Públicos

        /// <summary>
        /// Creates the message holder on the first call and only resets it on later calls, so the
        /// property keeps returning the same instance.
        /// </summary>
        public void Inicializar()
        {
            if (this.mensajesSistema == null)
            {
                this.mensajesSistema = new DAMensajesSistema();
            }
            else
            {
                this.mensajesSistema.Inicializar();
            }
        }

        #endregion

        #region Métodos Privados

        /// <summary>
        /// Trims a field and turns any pipe into a space, so a value cannot add a column to the
        /// pipe-delimited line.
        /// </summary>
        private string FormatoRP(string cadena)
        {
            return cadena.Trim().Replace("|", " ");
        }

        /// <summary>
        /// Returns true when the file is fully written; on any failure it logs the message and
        /// returns false, possibly leaving a partly written file at nombreArchivoResultado.
        /// </summary>
        public bool GenerarReporteMensual(DAConexion cnx, string idCompania, DateTime fechaInicial, DateTime fechaFinal, out string nombreArchivoResultado, bool reporteComplementario)
        {
            string rfcVendedor;
            string Cadena;
            string consulta;
            string folioPedimento, fechaPedimento, aduana;
            string factorConversion;
            StreamWriter sw = null;

            // The main reader keeps cnx busy for the whole loop, so the per-document customs and
            // exchange-rate queries run on this second connection instead.
            DAConexion cnx2 = new DAConexion(cnx.Servicio, cnx.Usuario, cnx.ClaveAcceso);

            this.mensajesSistema.Inicializar();

            // Assigned before anything can fail so the out parameter is set even on the earliest
            // error; once the name is built, the caller gets the path even when the method fails.
            nombreArchivoResultado = "";

            try
            {
                rfcVendedor = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select rfc from companias where id_compania = " + DAUtileriasSQL.CadenaParaSQL(idCompania));
                // An unknown company returns an empty RFC; that is turned into an exception so it
                // is logged like any other failure.
                if (rfcVendedor.Trim() == "")
                {
                    throw new Exception("No se pudo encontrar la información de la Compañía con Id Compania = " + idCompania);
                }

                // The name is path\1 + RFC + month and year of fechaFinal, with a trailing 2 for
                // the complementary report; for example, RFC ABC010101XYZ and fechaFinal in March
                // 2024 give 1ABC010101XYZ032024.txt, or 1ABC010101XYZ0320242.txt.
                if (reporteComplementario)
                {
                    nombreArchivoResultado = DAVariablesSistema.RutaArchivosReportesMensuales.Trim() + "\\" + "1" + rfcVendedor.Trim() + fechaFinal.ToString("MMyyyy") + "2" + ".txt";

                }
                else
                {
                    nombreArchivoResultado = DAVariablesSistema.RutaArchivosReportesMensuales.Trim() + "\\" + "1" + rfcVendedor.Trim() + fechaFinal.ToString("MMyyyy") + ".txt";
                }

                // An earlier report of the same month and kind is removed, so the new file starts
                // empty.
                if (File.Exists(nombreArchivoResultado))
                {
                    File.Delete(nombreArchivoResultado);
                }

                //Consulta Principal
                consulta = " select   t1.id_cfd,                                                                                             t1.es_nota_credito,                                                                                    t2.rfc as rfc_receptor,                                                                                t1.id_moneda,                                                                                          t1.serie,                                                                                              t1.folio,                                                                                              t1.ano_aprobacion,                                                                                     t1.numero_aprobacion,                                                                                  fecha =  Case  When t1.esta_cancelado = 1                                                                                  and t1.fecha_cancelacion > " + DAUtileriasSQL.FechaHoraParaSQL(fechaFinal) + "                         Then t1.fecha                                                                                          Else case when t1.esta_cancelado = 0                                                                             then t1.fecha                                                                                          else t1.fecha_Cancelacion                                           \t\t\t                         end                                                                                          End ,                                                                                   t1.total,                                                                                             (select  isnull(sum(importe), 0)                                                                        from      cfd_impuestos_traslados                                                                      where     id_cfd = t1.id_cfd and                                                                                 impuesto = 'IVA') as monto_iva,                                                                                                                                                                     esta_cancelado = case when t1.esta_cancelado = 1                                                                             and t1.fecha_cancelacion > " + DAUtileriasSQL.FechaHoraParaSQL(fechaFinal) + "                                then '0'                                                               \t\t                          else case when t1.esta_cancelado = 1                                                                             and fecha_cancelacion < " + DAUtileriasSQL.FechaHoraParaSQL(fechaFinal) + "                                     then '1'                                                          \t\t                               else '0'                                                          \t\t\t                           end                                                               \t\t\t\t\t\t          end,                                                                             t1.fecha_cancelacion                                                                          from     cfd t1,                                                                                                cfd_receptor t2                                                                               where    t1.id_compania =   " + DAUtileriasSQL.CadenaParaSQL(idCompania) + " and           t1.tipo_cfd    in    (1 , 3) and                                                                       t1.version\t   in    ('2.0' , '2.2')  and                                                              t1.fecha      >=   " + DAUtileriasSQL.FechaHoraParaSQL(fechaInicial) + " and           t1.fecha      <=   " + DAUtileriasSQL.FechaHoraParaSQL(fechaFinal) + " and           t2.id_cfd      = t1.id_cfd                                                                                                                                                                           union                                                                                                                                                                                                         select   t1.id_cfd,                                                                                             t1.es_nota_credito,                                                                                    t2.rfc as rfc_receptor,                                                                                t1.id_moneda,                                                                                          t1.serie,                                                                                              t1.folio,                                                                                              t1.ano_aprobacion,                                                                                     t1.numero_aprobacion,                                                                                                                                                                                         fecha =  Case  When t1.esta_cancelado = 1                                                                             Then t1.fecha_cancelacion                                                                              Else t1.fecha                                                                                          End ,                                                                                   t1.total,                                                                                             (select  isnull(sum(importe), 0)                                                                        from    cfd_impuestos_traslados                                                                        where   id_cfd = t1.id_cfd and                                                                                 impuesto = 'IVA') as monto_iva,                                                                t1.esta_cancelado,                                                                                     t1.fecha_cancelacion                                                                          from     cfd t1,                                                                                                cfd_receptor t2                                                                               where    t1.id_compania       =  " + DAUtileriasSQL.CadenaParaSQL(idCompania) + " and           t1.tipo_cfd          in (1,3)     and                                                                  t1.version\t\t\t in ( '2.0', '2.2' )    and                                                        t1.fecha_cancelacion >=  " + DAUtileriasSQL.FechaHoraParaSQL(fechaInicial) + " and           t1.fecha_cancelacion <=  " + DAUtileriasSQL.FechaHoraParaSQL(fechaFinal) + " and           t2.id_cfd            =   t1.id_cfd                                                           ";

                // The query is a union of two selects over tipo_cfd 1 or 3 and versions 2.0 or
                // 2.2. The first takes documents dated in the range. It reports them as not
                // cancelled, with their issue date, when the cancellation falls after fechaFinal,
                // and as cancelled when it falls before. The second takes documents whose
                // cancellation date is in the range, dated on that cancellation. monto_iva is the
                // summed IVA transfers, 0 when there are none.
                DbDataReader reader = cnx.CrearDbDataReader(consulta);
                try
                {
                    // The writer is created after the query succeeds, so a failed query leaves no
                    // file, since the old one was already deleted.
                    sw = new StreamWriter(nombreArchivoResultado);

                    folioPedimento = "";
                    fechaPedimento = "";
                    aduana = "";

                    while (reader.Read())
                    {
                        //Consulta de Aduanas
                        consulta = " select   numero,          fecha,          aduana from     cfd_conceptos_aduanas where    id_cfd = " + reader["id_cfd"].ToString() + " order    by fecha asc";
                        // The using disposes reader2 before the next document's customs query
                        // opens on cnx2.
                        using (DbDataReader reader2 = cnx2.CrearDbDataReader(consulta))
                        {
                            // The lists are cleared for every document so customs data never
                            // carries over to a document that has none, which gets three empty
                            // fields.
                            folioPedimento = "";
                            fechaPedimento = "";
                            aduana = "";
                                while (reader2.Read())
                                {
                                    // The three lists are comma-joined in step, one entry per
                                    // customs row ordered by date. The check uses fechaPedimento,
                                    // which every row fills, so each following row gets its
                                    // commas.
                                    if (fechaPedimento.Trim() != "")
                                    {
                                        folioPedimento += ",";
                                        fechaPedimento += ",";
                                        aduana += ",";
                                    }

                                try
                                {
                                    // Pedimento numbers are zero-padded to 14 digits, for example
                                    // "123" becomes "00000000000123".
                                    folioPedimento += long.Parse(reader2["numero"].ToString().Trim()).ToString("00000000000000");
                                }
                                catch
                                {
                                    // A non-numeric number leaves the folio list as it was, so
                                    // that row adds only the separator already appended.
                                    folioPedimento = folioPedimento ?? "";
                                }
                                // The column is cast straight to DateTime, so a null date throws
                                // and fails the whole report.
                                fechaPedimento += ((DateTime)reader2["fecha"]).ToString("dd/MM/yyyy").Trim();
                                    aduana += reader2["aduana"].ToString().Trim();
                                }
                        }                         
                        //el using se encarga del cerrado y liberación de recursos

                        // Obtener Tipo de Cambio                        
                        consulta = " select   factor_conversion from     tipos_cambio where    id_moneda   = " + reader["id_moneda"].ToString() + " and          fecha_desde = (select    max(fecha_desde)                         from      tipos_cambio                         where     id_moneda    = " + reader["id_moneda"].ToString() + " and                                   fecha_desde <= " + DAUtileriasSQL.FechaParaSQL((DateTime)reader["fecha"]) + ")";

                        factorConversion = null;

                        // The rate is the one with the latest fecha_desde on or before the
                        // reported date, which for cancelled rows is the cancellation date; for
                        // example, rates from 1 and 15 March and a date of 20 March select the 15
                        // March rate.
                        factorConversion = DAUtileriasSQL.EjecutarConsultaSQL(cnx2, consulta);                      

                        try
                        {
                            // A missing rate comes back as non-numeric text; one document without
                            // a rate aborts the whole report with a message naming the currency
                            // and date.
                            decimal.Parse(factorConversion);
                        }
                        catch
                        {
                            throw new Exception("No se pudo encontrar un factor de conversión para la moneda " + reader["id_moneda"].ToString() + " con fecha " + reader["fecha"].ToString() + ". Revise la información existente en la tabla de Tipos de Cambio");
                        }

                        Cadena = "|" + this.FormatoRP(reader["rfc_receptor"].ToString()).ToUpper() + "|" + this.FormatoRP(reader["serie"].ToString()) + "|" + this.FormatoRP(reader["folio"].ToString()) + "|" + this.FormatoRP(reader["ano_aprobacion"].ToString()) + this.FormatoRP(reader["numero_aprobacion"].ToString()) + "|" + ((DateTime)reader["fecha"]).ToString("dd/MM/yyyy HH:mm:ss") + "|" + (decimal.Parse(reader["total"].ToString()) * decimal.Parse(factorConversion)).ToString("0.00") + "|" + (decimal.Parse(reader["monto_iva"].ToString()) * decimal.Parse(factorConversion)).ToString("0.00") + "|" + (reader["esta_cancelado"].ToString().Trim() == "1" ? "0" : "1") + "|" + (reader["es_nota_credito"].ToString() == "1" ? "E" : "I") + "|" + folioPedimento + "|" + fechaPedimento + "|" + aduana + "|";

                        sw.WriteLine(Cadena);
                    }

                    sw.Close();
                }
                finally
                {
                    // Disposed on success and on failure; the catch below handles the writer and
                    // cnx2 but not the reader.
                    reader?.Dispose();
                }
            }
            catch (Exception ex)
            {
                // sw is still null when the error happens before the file is opened, for example
                // when the RFC lookup fails.
                if (sw != null)
                {
                    sw.Close();
                }
                cnx2.Dispose();
                // Only the message text is kept; the exception itself is not rethrown.
                this.mensajesSistema.RegistrarMensaje(ex.Message.ToString());
                return false;
            }
            // Success path: closes the writer again and releases the second connection, which the
            // caller's cnx does not own.
            sw.Close();
            cnx2.Dispose();

            return true;
        }
        #endregion
    }
    #endregion
}
