using BrameLix.BRL;
using BrameLix.DAL;
using softv.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Threading;

namespace ZenviRo.functions
{
    /// <summary>
    /// Issues, reprints and resends credit notes for master accounts. Public Glo* and loc* fields
    /// hold per-call state filled by the lookup methods, so one instance must not serve two notes
    /// at once.
    /// </summary>
    public class Graba_Factura_NotaMaestro
    {

        private string ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["NEWSOFTV"].ConnectionString;

        private Graba_Factura_DigitalMaestro grabaFacMaes = new Graba_Factura_DigitalMaestro();

        public string locID_Sucursal_Mizart = "";
        public string locID_Compania_Mizart = "";
        public long GloClv_FacturaCFD = 0;
        public string GloFORMADEPAGO = "";
        public string GloCONDICIONESDEPAGO = "";
        public string GloMOTIVODESCUENTO = "";
        public string GloMETODODEPAGO = "";
        public string GloTIPODECOMPROBANTE = "";
        public string GloPAGOENPARCIALIDADES = "";
        public string GloLUGAREXPEDICION = "";
        public string GloREGIMEN = "";
        public string GloMONEDA = "";
        public string GloVERSON = "";
        public string GloTIPOFACTOR = "";
        public string GloFORMAPAGO = "";
        public string GloTIPOCAMBIO = "";
        public string GloUSOCFD = "";
        public string GloFECHAVIGENCIA = "";
        public string GloUUIDRel = "";
        public string GlonumCtaPago = "";
        public bool SumaSubtotalYIeps = bool.Parse(System.Configuration.ConfigurationManager.AppSettings["SumaSubtotalYIeps"].ToString());
        private bool TimbrePrueba = bool.Parse(System.Configuration.ConfigurationManager.AppSettings["TimbrePrueba"].ToString());
        private EnviarFactura EnviarFactura = new EnviarFactura();
        Log log = new Log();

        public ResultEntity GetGraba_Factura_NotaMaestro(long? oClv_Nota, long? oIden)
        {
            var result = new ResultEntity();

            // The incoming oIden is always overwritten here, so callers' value is ignored. A
            // result of zero or less means the account has no fiscal data and the method returns
            // -1 without touching the certifier.
            oIden = BusFacFiscalOledbMaestroNota(oClv_Nota);
            EnviarFactura enviarFactura = new EnviarFactura();
            if (oIden > 0)
            {
                // Must run before Usp_Ed_DameDatosFacDigNotaMaestro, which parses
                // locID_Compania_Mizart with long.Parse; an empty or non-numeric company id throws
                // there.
                Dime_Aque_Compania_FacturarleNOTAMaestro(oClv_Nota);
                // A nonzero value is the id of an already stamped document for this note, so the
                // note is never stamped twice; the else branch only re-extracts its PDF.
                long oExisteFiscal = this.grabaFacMaes.SP_DIMESIEXISTEFACTURADIGITAL(oClv_Nota, "T").Value;
                if (oExisteFiscal == 0)
                {
                    string totalConPuntos = "";
                    string subTotal = "";
                    string totalSinPuntos = "";
                    string descuento = "";
                    string iva = "";
                    string ieps = "";
                    string tasaIva = "";
                    string tasaIeps = "";
                    string fecha = "";
                    string totalImpuestos = "";
                    using (SqlConnection connection1 = new SqlConnection(this.ConnectionString))
                    {
                        try
                        {
                            if (connection1.State == ConnectionState.Closed)
                                connection1.Open();
                            SqlCommand selectCommand = new SqlCommand("DameFacDig_Parte_1NotaMaestro", connection1);
                            selectCommand.CommandType = CommandType.StoredProcedure;
                            selectCommand.CommandTimeout = 0;
                            SqlParameter sqlParameter1 = new SqlParameter("@Clv_Nota", SqlDbType.BigInt);
                            sqlParameter1.Direction = ParameterDirection.Input;
                            sqlParameter1.Value = oClv_Nota;
                            selectCommand.Parameters.Add(sqlParameter1);
                            SqlParameter sqlParameter2 = new SqlParameter("@TotalConPuntos", SqlDbType.Money);
                            sqlParameter2.Direction = ParameterDirection.Output;
                            sqlParameter2.Value = 0;
                            selectCommand.Parameters.Add(sqlParameter2);
                            SqlParameter sqlParameter3 = new SqlParameter("@SubTotal", SqlDbType.Money);
                            sqlParameter3.Direction = ParameterDirection.Output;
                            sqlParameter3.Value = 0;
                            selectCommand.Parameters.Add(sqlParameter3);
                            SqlParameter sqlParameter4 = new SqlParameter("@TotalSinPuntos", SqlDbType.Money);
                            sqlParameter4.Direction = ParameterDirection.Output;
                            sqlParameter4.Value = 0;
                            selectCommand.Parameters.Add(sqlParameter4);
                            SqlParameter sqlParameter5 = new SqlParameter("@Descuento", SqlDbType.Money);
                            sqlParameter5.Direction = ParameterDirection.Output;
                            sqlParameter5.Value = 0;
                            selectCommand.Parameters.Add(sqlParameter5);
                            SqlParameter sqlParameter6 = new SqlParameter("@iva", SqlDbType.Money);
                            sqlParameter6.Direction = ParameterDirection.Output;
                            sqlParameter6.Value = 0;
                            selectCommand.Parameters.Add(sqlParameter6);
                            SqlParameter sqlParameter7 = new SqlParameter("@ieps", SqlDbType.Money);
                            sqlParameter7.Direction = ParameterDirection.Output;
                            sqlParameter7.Value = 0;
                            selectCommand.Parameters.Add(sqlParameter7);
                            SqlParameter sqlParameter8 = new SqlParameter("@TasaIva", SqlDbType.Money);
                            sqlParameter8.Direction = ParameterDirection.Output;
                            sqlParameter8.Value = 0;
                            selectCommand.Parameters.Add(sqlParameter8);
                            SqlParameter sqlParameter9 = new SqlParameter("@TasaIeps", SqlDbType.Money);
                            sqlParameter9.Direction = ParameterDirection.Output;
                            sqlParameter9.Value = 0;
                            selectCommand.Parameters.Add(sqlParameter9);
                            SqlParameter sqlParameter10 = new SqlParameter("@Fecha", SqlDbType.DateTime);
                            sqlParameter10.Direction = ParameterDirection.Output;
                            sqlParameter10.Value = 0;
                            selectCommand.Parameters.Add(sqlParameter10);
                            SqlParameter sqlParameter11 = new SqlParameter("@TotalImpuestos", SqlDbType.Money);
                            sqlParameter11.Direction = ParameterDirection.Output;
                            sqlParameter11.Value = 0;
                            selectCommand.Parameters.Add(sqlParameter11);
                            selectCommand.ExecuteNonQuery();
                            // Each money output is reformatted with two decimals, e.g. 1234.5
                            // becomes "1234.50". decimal.Parse uses the thread culture, and a
                            // DBNull output turns into an empty string and throws here.
                            totalConPuntos = decimal.Parse(sqlParameter2.Value.ToString()).ToString("0.00");
                            subTotal = decimal.Parse(sqlParameter3.Value.ToString()).ToString("0.00");
                            totalSinPuntos = decimal.Parse(sqlParameter4.Value.ToString()).ToString("0.00");
                            descuento = decimal.Parse(sqlParameter5.Value.ToString()).ToString("0.00");
                            iva = decimal.Parse(sqlParameter6.Value.ToString()).ToString("0.00");
                            ieps = decimal.Parse(sqlParameter7.Value.ToString()).ToString("0.00");
                            tasaIva = decimal.Parse(sqlParameter8.Value.ToString()).ToString("0.00");
                            tasaIeps = decimal.Parse(sqlParameter9.Value.ToString()).ToString("0.00");
                            fecha = sqlParameter10.Value.ToString();
                            totalImpuestos = decimal.Parse(sqlParameter11.Value.ToString()).ToString("0.00");
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Error getting data DameFacDig_Parte_1NotaMaestro " + ex.Message, ex);
                        }
                        finally
                        {
                            if (connection1 != null)
                                connection1.Close();
                        }
                    }
                    // Fills the Glo* fields used below; they are reset to empty first, so a failed
                    // lookup never leaves values from a previous note.
                    this.Usp_Ed_DameDatosFacDigNotaMaestro(oClv_Nota.Value, long.Parse(this.locID_Compania_Mizart));
                    DAConexion dbConnection = new DAConexion("HL", DAVariablesSistema.UsuarioDefault, DAVariablesSistema.ClaveAccesoDefault);
                    CFD cfd = new CFD();
                    cfd.Inicializar();
                    cfd.TipoCFD = CFD.TiposCFD.CFDI;
                    // A branch id of "" or "0" means no branch, and the emitter is prepared from
                    // the company alone.
                    if (this.locID_Sucursal_Mizart.Length > 0 && this.locID_Sucursal_Mizart != "0")
                        cfd.PrepararDatosEmisorPorId(dbConnection, this.locID_Compania_Mizart, this.locID_Sucursal_Mizart, false);
                    else
                        cfd.PrepararDatosEmisorPorId(dbConnection, this.locID_Compania_Mizart, false);
                    // The receptor is looked up by the fiscal identity id returned from
                    // BusFacFiscalOledbMaestroNota, not by the note key.
                    cfd.PrepararDatosReceptorPorId(dbConnection, oIden.ToString(), "1", "0");
                    cfd.EsNotaCredito = "1";
                    cfd.EsTimbrePrueba = this.TimbrePrueba;
                    cfd.Timbrador = CFD.PAC.MIZART;
                    cfd.Version = this.GloVERSON;
                    // Only "USD" maps to currency id 2; every other currency code, including an
                    // empty one, is sent as id 1.
                    if (this.GloMONEDA == "USD")
                        cfd.IdMoneda = "2";
                    else
                        cfd.IdMoneda = "1";
                    cfd.FormaDePago = this.GloFORMADEPAGO;
                    cfd.CondicionesDePago = this.GloCONDICIONESDEPAGO;
                    cfd.SubTotal = subTotal;
                    cfd.Descuento = descuento;
                    cfd.MotivoDescuento = this.GloMOTIVODESCUENTO;
                    // Total uses the amount without points, not TotalConPuntos, which is read but
                    // not sent.
                    cfd.Total = totalSinPuntos;
                    cfd.MetodoDePago = this.GloMETODODEPAGO;
                    cfd.TipoDeComprobante = GloTIPODECOMPROBANTE;
                    cfd.TipoComprobante33 = this.GloTIPODECOMPROBANTE;
                    cfd.PagoEnParcialiades = this.GloPAGOENPARCIALIDADES;
                    cfd.LugarExpedicion = this.GloLUGAREXPEDICION;
                    cfd.CuentaPago = this.GlonumCtaPago;
                    cfd.Moneda = this.GloMONEDA;
                    cfd.UsoCFDI = this.GloUSOCFD;
                    // Relation type "01" ties this credit note to the UUID from
                    // Usp_Ed_DameDatosFacDigNotaMaestro; that UUID is set both as text and as the
                    // single list entry.
                    cfd.TipoRelacion = "01";
                    cfd.UUIDRelacionados = this.GloUUIDRel;
                    cfd.UUIDRel.Add(this.GloUUIDRel);
                    cfd.TipoCambio = this.GloTIPOCAMBIO;
                    CFDRegimenesFiscales regimenesFiscales = new CFDRegimenesFiscales();
                    var regimenFiscal = this.Sp_DescripcionRegimen(this.GloREGIMEN);
                    // Exactly one regime entry is sent, with its description looked up from the
                    // regime id.
                    regimenesFiscales.IdRegimen = "1";
                    regimenesFiscales.IdCFD = "0";
                    regimenesFiscales.Regimen = regimenFiscal;
                    cfd.RegimenesFiscales.Add(regimenesFiscales);
                    cfd.Impuestos.TotalImpuestosRetenidos = "0";
                    cfd.Impuestos.TotalImpuestosTrasladados = totalImpuestos;
                    CFDImpuestosTraslados impuestosTraslados = new CFDImpuestosTraslados();
                    using (SqlConnection connection2 = new SqlConnection(this.ConnectionString))
                    {
                        SqlDataReader sqlDataReader = null;
                        try
                        {
                            if (connection2.State == ConnectionState.Closed)
                                connection2.Open();
                            var cmdText = "exec DameFacDig_Parte_2NotaMaestro @Clv_Nota";
                            var selectCommand = new SqlCommand(cmdText);
                            selectCommand.Parameters.AddWithValue("@Clv_Nota", (object)oClv_Nota ?? DBNull.Value);
                            selectCommand.CommandTimeout = 0;
                            selectCommand.Connection = connection2;
                            int num;
                            var cfdConceptos = default(CFDConceptos);
                            // num numbers tax transfer records. Each line item reserves two ids,
                            // num for IVA and num+1 for IEPS, and then advances by 2, so ids stay
                            // unique across lines, e.g. line 1 uses 1 and 2 and line 2 uses 3 and
                            // 4.
                            num = 1;
                            sqlDataReader = selectCommand.ExecuteReader();
                            while (sqlDataReader.Read())
                            {
                                cfdConceptos = new CFDConceptos();
                                // Columns are read by position from DameFacDig_Parte_2NotaMaestro:
                                // 0 quantity, 1 id, 2 description, 3 unit value, 4 amount, 5
                                // product key, 6 factor type, 7 IVA rate, 8 IVA amount, 9 IEPS
                                // factor, 10 IEPS rate, 11 IEPS amount, 12 unit name, 13 unit id.
                                // Reordering the procedure's columns breaks this mapping.
                                cfdConceptos.Cantidad = sqlDataReader[0].ToString();
                                cfdConceptos.NumeroIdentificacion = sqlDataReader[1].ToString();
                                cfdConceptos.Descripcion = sqlDataReader[2].ToString();
                                cfdConceptos.ValorUnitario = decimal.Parse(sqlDataReader[3].ToString()).ToString("0.00");
                                cfdConceptos.Importe = decimal.Parse(sqlDataReader[4].ToString()).ToString("0.00");
                                cfdConceptos.TrasladarIVA = "1";
                                cfdConceptos.Descuento = "0";
                                cfdConceptos.idClaveProdServ = sqlDataReader[5].ToString();
                                cfdConceptos.TipoFactor = sqlDataReader[6].ToString();
                                cfdConceptos.TasaIVA = decimal.Parse(sqlDataReader[7].ToString()).ToString("0.00");
                                cfdConceptos.IVATRAS_Importe = decimal.Parse(sqlDataReader[8].ToString()).ToString("0.00");
                                cfdConceptos.Base = decimal.Parse(sqlDataReader[4].ToString()).ToString("0.00");
                                // IEPS data is filled only when column 11 is positive. Otherwise
                                // IEPS fields are zeroed and the IVA base is just the amount.
                                if (double.Parse(sqlDataReader[11].ToString()) > 0.0)
                                {
                                    cfdConceptos.BaseIEPS = decimal.Parse(sqlDataReader[4].ToString()).ToString("0.00");
                                    // With SumaSubtotalYIeps set, the IVA base includes the IEPS
                                    // amount, e.g. amount 100.00 with IEPS 8.00 gives base 108.00;
                                    // without it the base is 100.00.
                                    if (!this.SumaSubtotalYIeps)
                                    {
                                        cfdConceptos.BaseIVA = decimal.Parse(sqlDataReader[4].ToString()).ToString("0.00");
                                    }
                                    else
                                    {
                                        cfdConceptos.BaseIVA = (decimal.Parse(sqlDataReader[4].ToString()) + decimal.Parse(sqlDataReader[11].ToString())).ToString("0.00");
                                    }
                                    cfdConceptos.IEPSTRAS_Importe = decimal.Parse(sqlDataReader[11].ToString()).ToString("0.00");
                                    cfdConceptos.TasaIEPS = decimal.Parse(sqlDataReader[10].ToString()).ToString("0.00");
                                    cfdConceptos.FactorIEPS = sqlDataReader[9].ToString();
                                    cfdConceptos.TrasladarIEPS = "1";
                                }
                                else
                                {
                                    cfdConceptos.BaseIEPS = "0";
                                    cfdConceptos.BaseIVA = decimal.Parse(sqlDataReader[4].ToString()).ToString("0.00");
                                    cfdConceptos.IEPSTRAS_Importe = "0";
                                    cfdConceptos.TrasladarIEPS = "0";
                                }
                                cfdConceptos.idUnidadMedida = sqlDataReader[13].ToString();
                                cfdConceptos.UnidadMedida = sqlDataReader[12].ToString();
                                cfdConceptos.IVARET_Importe = "0";
                                cfdConceptos.ISRRET_Importe = "0";
                                // A transfer record is added only for a positive tax, so lines
                                // with zero IVA or zero IEPS add no record for that tax and leave
                                // a gap in the numbering.
                                if (double.Parse(sqlDataReader[8].ToString()) > 0.0)
                                {
                                    impuestosTraslados = new CFDImpuestosTraslados();
                                    impuestosTraslados.IdRegistroTraslado = num.ToString();
                                    impuestosTraslados.Impuesto = "IVA";
                                    impuestosTraslados.Importe = decimal.Parse(sqlDataReader[8].ToString()).ToString("0.00");
                                    impuestosTraslados.Tasa = decimal.Parse(sqlDataReader[7].ToString()).ToString("0.00");
                                    impuestosTraslados.TasaOCuota = this.GloTIPOFACTOR;
                                    impuestosTraslados.IEPSTRAS_Importe = "0";
                                    impuestosTraslados.IVATRAS_Importe = "0";
                                    // This must follow the same SumaSubtotalYIeps rule as the
                                    // line's BaseIVA above, or the IVA transfer base and the
                                    // line's IVA base will disagree.
                                    if (!this.SumaSubtotalYIeps)
                                    {
                                        impuestosTraslados.Base = decimal.Parse(sqlDataReader[4].ToString()).ToString("0.00");
                                    }
                                    else
                                    {
                                        impuestosTraslados.Base = (decimal.Parse(sqlDataReader[4].ToString()) + decimal.Parse(sqlDataReader[11].ToString())).ToString("0.00");
                                    }
                                    cfd.Impuestos.Traslados.Add(impuestosTraslados);
                                }
                                if (double.Parse(sqlDataReader[11].ToString()) > 0.0)
                                {
                                    impuestosTraslados = new CFDImpuestosTraslados();
                                    impuestosTraslados.IdRegistroTraslado = (num + 1).ToString();
                                    impuestosTraslados.Impuesto = "IEPS";
                                    impuestosTraslados.Importe = decimal.Parse(sqlDataReader[11].ToString()).ToString("0.00");
                                    impuestosTraslados.Tasa = decimal.Parse(sqlDataReader[10].ToString()).ToString("0.00");
                                    impuestosTraslados.TasaOCuota = this.GloTIPOFACTOR;
                                    impuestosTraslados.FactorIepsTras = this.GloTIPOFACTOR;
                                    impuestosTraslados.IEPSTRAS_Importe = "0";
                                    impuestosTraslados.IVATRAS_Importe = "0";
                                    // The IEPS transfer base is always the plain amount, whatever
                                    // SumaSubtotalYIeps says.
                                    impuestosTraslados.Base = decimal.Parse(sqlDataReader[4].ToString()).ToString("0.00");
                                    cfd.Impuestos.Traslados.Add(impuestosTraslados);
                                }
                                cfdConceptos.RetenerIVA = "0";
                                cfdConceptos.RetenerISR = "0";
                                // Every line is sent with tax object "03" and no retentions,
                                // whatever the source row holds.
                                cfdConceptos.ObjetoImp = "03";
                                cfd.Conceptos.Add(cfdConceptos);
                                num += 2;
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Error getting data ConRelClienteObs " + ex.Message, ex);
                        }
                        finally
                        {
                            if (connection2 != null)
                                connection2.Close();
                        }
                    }
                    var blnError = false;
                    string LocObs = "";
                    cfd.Exportacion = "01";
                    cfd.idRegimen = this.GloREGIMEN;

                    try
                    {
                        // Insertar stamps and saves the document. On failure, only the first
                        // system message is logged to the failed-invoice table and the call
                        // returns with IdResult 0.
                        if (!cfd.Insertar(dbConnection, true, false, false))
                        {
                            foreach (DAMensajesSistema.RegistroMensaje mensaje in cfd.MensajesSistema.ListaMensajes)
                            {
                                LocObs = mensaje.TextoMensaje + " " + mensaje.Contexto;
                                this.Inserta_Tbl_FacturasNoGeneradas(oClv_Nota, "T", LocObs);
                                result.IdResult = 0;
                                blnError = true;
                                result.Message = "Error al generar la factura fiscal";
                                return result;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(" ERROR DameFacDig_Parte_2NotaMaestro " + ex.Message, ex);
                    }
                    this.GloClv_FacturaCFD = 0L;
                    // IdCFD must parse as a number, or the exception leaves the stamped document
                    // without its note link.
                    this.GloClv_FacturaCFD = long.Parse(cfd.IdCFD);
                    result.IdResult = this.GloClv_FacturaCFD;
                    // Series is empty and type "T" matches the type used in the existence check,
                    // so that later calls find this document.
                    this.UPS_Inserta_Rel_FacturasCFD(oClv_Nota.Value, this.GloClv_FacturaCFD, "", "T");
                    if (this.GloClv_FacturaCFD > 0L && !blnError)
                        enviarFactura.EnvioFactura(this.GloClv_FacturaCFD);
                    using (SqlConnection connection2 = new SqlConnection(this.ConnectionString))
                    {
                        string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                        SqlDataReader sqlDataReader = null;
                        try
                        {
                            if (connection2.State == ConnectionState.Closed)
                                connection2.Open();
                            SqlCommand selectCommand = new SqlCommand("EXEC ObtienePDFFacturaFiscal @Clv_FacturaCFD");
                            selectCommand.Parameters.AddWithValue("@Clv_FacturaCFD", this.GloClv_FacturaCFD);
                            selectCommand.CommandTimeout = 0;
                            selectCommand.Connection = connection2;
                            sqlDataReader = selectCommand.ExecuteReader();
                            // Each row gets a new GUID file name and overwrites urlReporte, so
                            // only the last row's file is returned. Write errors in this branch
                            // are swallowed, leaving urlReporte unset.
                            while (sqlDataReader.Read())
                            {
                                try
                                {
                                    var fileName = Guid.NewGuid().ToString() + ".pdf";
                                    var filePath = baseDirectory + "/Reportes/" + fileName;
                                    var buffer = (byte[])sqlDataReader[0];
                                    var fileStream = new FileStream(filePath, FileMode.OpenOrCreate);
                                    fileStream.Write(buffer, 0, buffer.Length);
                                    fileStream.Close();
                                    result.urlReporte = fileName;
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Error getting data ConRelClienteObs " + ex.Message, ex);
                        }
                        finally
                        {
                            if (connection2 != null)
                                connection2.Close();
                            if (sqlDataReader != null)
                                sqlDataReader.Close();
                        }
                    }
                    // Changes the culture of the whole current thread to es-MX with day-first
                    // short dates, affecting later parsing on this thread, including the decimal
                    // parses above.
                    var cultureInfo = new CultureInfo("es-MX");
                    cultureInfo.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                    Thread.CurrentThread.CurrentCulture = cultureInfo;
                }
                else
                {
                    using (SqlConnection connection2 = new SqlConnection(this.ConnectionString))
                    {
                        string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                        SqlDataReader sqlDataReader = null;
                        try
                        {
                            if (connection2.State == ConnectionState.Closed)
                                connection2.Open();
                            SqlCommand selectCommand = new SqlCommand("EXEC ObtienePDFFacturaFiscal @Clv_FacturaCFD");
                            selectCommand.Parameters.AddWithValue("@Clv_FacturaCFD", oExisteFiscal);
                            selectCommand.CommandTimeout = 0;
                            selectCommand.Connection = connection2;
                            sqlDataReader = selectCommand.ExecuteReader();
                            while (sqlDataReader.Read())
                            {
                                try
                                {
                                    var fileName = Guid.NewGuid().ToString() + ".pdf";
                                    var filePath = baseDirectory + "/Reportes/" + fileName;
                                    var buffer = (byte[])sqlDataReader[0];
                                    var fileStream = new FileStream(filePath, FileMode.OpenOrCreate);
                                    fileStream.Write(buffer, 0, buffer.Length);
                                    fileStream.Close();
                                    result.urlReporte = fileName;
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error No se pudo generar el archivo " + ex.Message, ex);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Error getting data ConRelClienteObs " + ex.Message, ex);
                        }
                        finally
                        {
                            if (connection2 != null)
                                connection2.Close();
                            if (sqlDataReader != null)
                                sqlDataReader.Close();
                        }
                    }
                    // An existing document returns IdResult 0 like a failure; callers tell them
                    // apart by Message and by urlReporte.
                    result.IdResult = 0;
                    result.Message = "La factura fiscal ya existe";
                    return result;
                }
            }
            else
            {
                result.IdResult = -1;
                result.Message = "El contrato maestro no tiene datos fiscales";
            }
            return result;
        }

        public ResultEntity GetImprimeFacturaFiscalNotaMaestro(long? oClv_Nota)
        {
            ResultEntity result = new ResultEntity();
            long idCfd = this.grabaFacMaes.SP_DIMESIEXISTEFACTURADIGITAL(oClv_Nota, "T").Value;
            // Only an exact zero means no stamped document; any other id is passed on to fetch its
            // PDF.
            if (idCfd == 0)
            {
                result.IdResult = 0;
                result.Message = "La factura no se puede imprimir ya que no cuenta con folio fiscal";
                return result;
            }
            else
            {
                using (SqlConnection connection = new SqlConnection(this.ConnectionString))
                {
                    string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    SqlDataReader sqlDataReader = null;
                    try
                    {
                        if (connection.State == ConnectionState.Closed)
                            connection.Open();
                        var cmdText = "EXEC ObtienePDFFacturaFiscal @Clv_FacturaCFD";
                        SqlCommand selectCommand = new SqlCommand(cmdText);
                        selectCommand.Parameters.AddWithValue("@Clv_FacturaCFD", idCfd);
                        selectCommand.CommandTimeout = 0;
                        selectCommand.Connection = connection;
                        sqlDataReader = selectCommand.ExecuteReader();
                        // IdResult stays null when the procedure returns no rows, since only a
                        // read row sets it to 1.
                        while (sqlDataReader.Read())
                        {
                            try
                            {
                                var fileName = Guid.NewGuid().ToString() + ".pdf";
                                var str = baseDirectory + "/Reportes/" + fileName;
                                var buffer = (byte[])sqlDataReader[0];
                                var fileStream = new FileStream(str, FileMode.OpenOrCreate);
                                fileStream.Write(buffer, 0, buffer.Length);
                                fileStream.Close();
                                result.IdResult = 1;
                                result.urlReporte = fileName;
                                result.Message = "La factura se imprimio correctamente";
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Error No se pudo generar el archivo " + ex.Message, ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error getting data ConRelClienteObs " + ex.Message, ex);
                    }
                    finally
                    {
                        if (connection != null)
                            connection.Close();
                        if (sqlDataReader != null)
                            sqlDataReader.Close();
                    }
                }

                return result;
            }
        }

        public void Dime_Aque_Compania_FacturarleNOTAMaestro(long? oClv_NOTA)
        {
            // Cleared first so that a failed lookup leaves empty ids instead of those of a
            // previous note.
            this.locID_Compania_Mizart = "";
            this.locID_Sucursal_Mizart = "";
            using (SqlConnection sqlConnection = new SqlConnection(this.ConnectionString))
            {
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                        sqlConnection.Open();
                    SqlCommand sqlCommand = new SqlCommand("Dime_Aque_Compania_FacturarleNOTAMaestro");
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.CommandTimeout = 0;
                    sqlCommand.Connection = sqlConnection;
                    SqlParameter sqlParameter1 = new SqlParameter("@Clv_NOTA", SqlDbType.BigInt);
                    sqlParameter1.Direction = ParameterDirection.Input;
                    sqlParameter1.Value = oClv_NOTA;
                    sqlCommand.Parameters.Add(sqlParameter1);
                    SqlParameter sqlParameter2 = new SqlParameter("@ID_Compania_Mizart", SqlDbType.VarChar, 50);
                    sqlParameter2.Direction = ParameterDirection.Output;
                    sqlParameter2.Value = 0;
                    sqlCommand.Parameters.Add(sqlParameter2);
                    SqlParameter sqlParameter3 = new SqlParameter("@ID_Sucursal_Mizart", SqlDbType.VarChar, 50);
                    sqlParameter3.Direction = ParameterDirection.Output;
                    sqlParameter3.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter3);
                    sqlCommand.ExecuteNonQuery();
                    this.locID_Compania_Mizart = sqlParameter2.Value.ToString();
                    this.locID_Sucursal_Mizart = sqlParameter3.Value.ToString();
                }
                catch (Exception ex)
                {
                    throw new Exception("Error Dime_Aque_Compania_FacturarleNOTAMaestro" + ex.Message, ex);
                }
                finally
                {
                    if (sqlConnection != null)
                        sqlConnection.Close();
                }
            }
        }

        public void Usp_Ed_DameDatosFacDigNotaMaestro(long oCLV_Nota, long oCompania)
        {
            this.GloFORMADEPAGO = "";
            this.GloCONDICIONESDEPAGO = "";
            this.GloMOTIVODESCUENTO = "";
            this.GloMETODODEPAGO = "";
            this.GloTIPODECOMPROBANTE = "";
            this.GloPAGOENPARCIALIDADES = "";
            this.GloLUGAREXPEDICION = "";
            this.GloREGIMEN = "";
            this.GloMONEDA = "";
            this.GloVERSON = "";
            this.GloTIPOFACTOR = "";
            this.GloFORMAPAGO = "";
            this.GloTIPOCAMBIO = "";
            this.GloUSOCFD = "";
            this.GloFECHAVIGENCIA = "";
            this.GloUUIDRel = "";
            using (SqlConnection sqlConnection = new SqlConnection(this.ConnectionString))
            {
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                        sqlConnection.Open();
                    SqlCommand sqlCommand = new SqlCommand("Usp_Ed_DameDatosFacDigNotaMaestro", sqlConnection);
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.CommandTimeout = 0;
                    SqlParameter sqlParameter1 = new SqlParameter("@CLV_NOTA", SqlDbType.BigInt);
                    sqlParameter1.Direction = ParameterDirection.Input;
                    sqlParameter1.Value = oCLV_Nota;
                    sqlCommand.Parameters.Add(sqlParameter1);
                    SqlParameter sqlParameter2 = new SqlParameter("@IDCOMPANIA", SqlDbType.Int);
                    sqlParameter2.Direction = ParameterDirection.Input;
                    sqlParameter2.Value = oCompania;
                    sqlCommand.Parameters.Add(sqlParameter2);
                    SqlParameter sqlParameter3 = new SqlParameter("@FORMADEPAGO", SqlDbType.VarChar, 250);
                    sqlParameter3.Direction = ParameterDirection.Output;
                    sqlParameter3.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter3);
                    SqlParameter sqlParameter4 = new SqlParameter("@CONDICIONESDEPAGO", SqlDbType.VarChar, 250);
                    sqlParameter4.Direction = ParameterDirection.Output;
                    sqlParameter4.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter4);
                    SqlParameter sqlParameter5 = new SqlParameter("@MOTIVODESCUENTO", SqlDbType.VarChar, 250);
                    sqlParameter5.Direction = ParameterDirection.Output;
                    sqlParameter5.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter5);
                    SqlParameter sqlParameter6 = new SqlParameter("@METODODEPAGO", SqlDbType.VarChar, 250);
                    sqlParameter6.Direction = ParameterDirection.Output;
                    sqlParameter6.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter6);
                    SqlParameter sqlParameter7 = new SqlParameter("@TIPODECOMPROBANTE", SqlDbType.VarChar, 250);
                    sqlParameter7.Direction = ParameterDirection.Output;
                    sqlParameter7.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter7);
                    SqlParameter sqlParameter8 = new SqlParameter("@PAGOENPARCIALIDADES", SqlDbType.VarChar, 250);
                    sqlParameter8.Direction = ParameterDirection.Output;
                    sqlParameter8.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter8);
                    SqlParameter sqlParameter9 = new SqlParameter("@LUGAREXPEDICION", SqlDbType.VarChar, 250);
                    sqlParameter9.Direction = ParameterDirection.Output;
                    sqlParameter9.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter9);
                    SqlParameter sqlParameter10 = new SqlParameter("@REGIMEN", SqlDbType.VarChar, 400);
                    sqlParameter10.Direction = ParameterDirection.Output;
                    sqlParameter10.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter10);
                    SqlParameter sqlParameter11 = new SqlParameter("@MONEDA", SqlDbType.VarChar, 15);
                    sqlParameter11.Direction = ParameterDirection.Output;
                    sqlParameter11.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter11);
                    SqlParameter sqlParameter12 = new SqlParameter("@VERSON", SqlDbType.VarChar, 15);
                    sqlParameter12.Direction = ParameterDirection.Output;
                    sqlParameter12.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter12);
                    // numCtaPago, TIPOFACTOR, USOCFD and TIPOCAMBIO are limited to 4 characters,
                    // so longer values from the procedure come back truncated.
                    SqlParameter sqlParameter13 = new SqlParameter("@numCtaPago", SqlDbType.VarChar, 4);
                    sqlParameter13.Direction = ParameterDirection.Output;
                    sqlParameter13.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter13);
                    SqlParameter sqlParameter14 = new SqlParameter("@TIPOFACTOR", SqlDbType.VarChar, 4);
                    sqlParameter14.Direction = ParameterDirection.Output;
                    sqlParameter14.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter14);
                    SqlParameter sqlParameter15 = new SqlParameter("@USOCFD", SqlDbType.VarChar, 4);
                    sqlParameter15.Direction = ParameterDirection.Output;
                    sqlParameter15.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter15);
                    SqlParameter sqlParameter16 = new SqlParameter("@FECHAFACTURA", SqlDbType.VarChar, 20);
                    sqlParameter16.Direction = ParameterDirection.Output;
                    sqlParameter16.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter16);
                    SqlParameter sqlParameter17 = new SqlParameter("@TIPOCAMBIO", SqlDbType.VarChar, 4);
                    sqlParameter17.Direction = ParameterDirection.Output;
                    sqlParameter17.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter17);
                    SqlParameter sqlParameter18 = new SqlParameter("@UUIDRel", SqlDbType.VarChar, 150);
                    sqlParameter18.Direction = ParameterDirection.Output;
                    sqlParameter18.Value = "";
                    sqlCommand.Parameters.Add(sqlParameter18);
                    sqlCommand.ExecuteNonQuery();
                    this.GloFORMADEPAGO = sqlParameter3.Value.ToString();
                    this.GloCONDICIONESDEPAGO = sqlParameter4.Value.ToString();
                    this.GloMOTIVODESCUENTO = sqlParameter5.Value.ToString();
                    this.GloMETODODEPAGO = sqlParameter6.Value.ToString();
                    this.GloTIPODECOMPROBANTE = sqlParameter7.Value.ToString();
                    this.GloPAGOENPARCIALIDADES = sqlParameter8.Value.ToString();
                    this.GloLUGAREXPEDICION = sqlParameter9.Value.ToString();
                    this.GloREGIMEN = sqlParameter10.Value.ToString();
                    this.GloMONEDA = sqlParameter11.Value.ToString();
                    this.GloVERSON = sqlParameter12.Value.ToString();
                    this.GlonumCtaPago = sqlParameter13.Value.ToString();
                    this.GloTIPOFACTOR = sqlParameter14.Value.ToString();
                    this.GloUSOCFD = sqlParameter15.Value.ToString();
                    // FECHAFACTURA is stored in GloFECHAVIGENCIA.
                    this.GloFECHAVIGENCIA = sqlParameter16.Value.ToString();
                    this.GloTIPOCAMBIO = sqlParameter17.Value.ToString();
                    this.GloUUIDRel = sqlParameter18.Value.ToString();
                }
                catch (Exception ex)
                {
                    throw new Exception("Error getting data Usp_Ed_DameDatosFacDigNotaMaestro " + ex.Message, ex);
                }
                finally
                {
                    if (sqlConnection != null)
                        sqlConnection.Close();
                }
            }
        }

        public long? BusFacFiscalOledbMaestroNota(long? oClv_Factura)
        {
            var num = 0L;
            using (SqlConnection sqlConnection = new SqlConnection(this.ConnectionString))
            {
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                        sqlConnection.Open();
                    SqlCommand sqlCommand = new SqlCommand("BusFacFiscalMaestroNota");
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.CommandTimeout = 0;
                    sqlCommand.Connection = sqlConnection;
                    SqlParameter sqlParameter1 = new SqlParameter("@CLV_NOTA", SqlDbType.BigInt);
                    sqlParameter1.Direction = ParameterDirection.Input;
                    sqlParameter1.Value = oClv_Factura;
                    sqlCommand.Parameters.Add(sqlParameter1);
                    SqlParameter sqlParameter2 = new SqlParameter("@ident", SqlDbType.Int);
                    sqlParameter2.Direction = ParameterDirection.Output;
                    sqlParameter2.Value = 0;
                    sqlCommand.Parameters.Add(sqlParameter2);
                    sqlCommand.ExecuteNonQuery();
                    // The output is an Int widened to long; a DBNull output becomes an empty
                    // string and makes long.Parse throw.
                    num = long.Parse(sqlParameter2.Value.ToString());
                }
                catch (Exception ex)
                {
                    throw new Exception("BusFacFiscalMaestroNota " + ex.Message, ex);
                }
                finally
                {
                    if (sqlConnection != null)
                        sqlConnection.Close();
                }
            }
            return num;
        }

        /// <summary>
        /// Returns 1 when the row was written and 0 on any error, which is swallowed so that
        /// logging never breaks the caller's failure path.
        /// </summary>
        public long Inserta_Tbl_FacturasNoGeneradas(
          long? oCLV_FActura,
          string oTipo,
          string LocObs)
        {
            var num = 0L;
            using (SqlConnection sqlConnection = new SqlConnection(this.ConnectionString))
            {
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                        sqlConnection.Open();
                    SqlCommand sqlCommand = new SqlCommand("Inserta_Tbl_FacturasNoGeneradas");
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.CommandTimeout = 0;
                    sqlCommand.Connection = sqlConnection;
                    SqlParameter sqlParameter1 = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    sqlParameter1.Direction = ParameterDirection.Input;
                    sqlParameter1.Value = oCLV_FActura;
                    sqlCommand.Parameters.Add(sqlParameter1);
                    SqlParameter sqlParameter2 = new SqlParameter("@TipoFact", SqlDbType.VarChar, 10);
                    sqlParameter2.Direction = ParameterDirection.Input;
                    sqlParameter2.Value = oTipo;
                    sqlCommand.Parameters.Add(sqlParameter2);
                    // Obs is capped at 8000 characters; longer messages are truncated by the
                    // parameter size.
                    SqlParameter sqlParameter3 = new SqlParameter("@Obs", SqlDbType.VarChar, 8000);
                    sqlParameter3.Direction = ParameterDirection.Input;
                    sqlParameter3.Value = LocObs;
                    sqlCommand.Parameters.Add(sqlParameter3);
                    sqlCommand.ExecuteNonQuery();
                    num = 1L;
                }
                catch (Exception ex)
                {
                }
                return num;
            }
        }

        public void UPS_Inserta_Rel_FacturasCFD(
          long oCLV_FActura,
          long oClv_FacturaCFD,
          string oSerie,
          string oTipo)
        {
            using (SqlConnection sqlConnection = new SqlConnection(this.ConnectionString))
            {
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                        sqlConnection.Open();
                    SqlCommand sqlCommand = new SqlCommand("UPS_Inserta_Rel_FacturasCFD");
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.CommandTimeout = 0;
                    sqlCommand.Connection = sqlConnection;
                    SqlParameter sqlParameter1 = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    sqlParameter1.Direction = ParameterDirection.Input;
                    sqlParameter1.Value = oCLV_FActura;
                    sqlCommand.Parameters.Add(sqlParameter1);
                    SqlParameter sqlParameter2 = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                    sqlParameter2.Direction = ParameterDirection.Input;
                    sqlParameter2.Value = oClv_FacturaCFD;
                    sqlCommand.Parameters.Add(sqlParameter2);
                    SqlParameter sqlParameter3 = new SqlParameter("@Serie", SqlDbType.VarChar, 5);
                    sqlParameter3.Direction = ParameterDirection.Input;
                    sqlParameter3.Value = oSerie;
                    sqlCommand.Parameters.Add(sqlParameter3);
                    // Type is a single character, so only the first character of oTipo is kept.
                    SqlParameter sqlParameter4 = new SqlParameter("@tipo", SqlDbType.VarChar, 1);
                    sqlParameter4.Direction = ParameterDirection.Input;
                    sqlParameter4.Value = oTipo;
                    sqlCommand.Parameters.Add(sqlParameter4);
                    sqlCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new Exception("Error UPS_Inserta_Rel_FacturasCFD" + ex.Message, ex);
                }
                finally
                {
                    if (sqlConnection != null)
                        sqlConnection.Close();
                }
            }
        }

        public ResultEntity GetEnviaNotaCreditoMaestro(long? oClv_Factura)
        {
            var result = new ResultEntity();
            try
            {
                // Uses this class's own existence check, not the one on grabaFacMaes used by the
                // other entry points.
                long idCfd = this.SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "T").Value;
                if (idCfd == 0)
                {
                    result.IdResult = 0;
                    result.Message = "La nota de crédito no se puede enviar ya que no cuenta con folio fiscal";
                    return result;
                }
                else
                {
                    // The id passed is the stamped document id, not the note key.
                    this.EnviarFactura.EnvioFactura(idCfd);
                    result.IdResult = 1;
                    result.Message = "La nota de crédito se envió correctamente";
                }
            }
            catch (Exception ex)
            {
                result.IdResult = 0;
                // The inner exception's message is returned. Exceptions with no inner exception,
                // such as those raised directly by EnvioFactura, return their own message.
                result.Message = (ex.InnerException ?? ex).Message;
                return result;
            }
            return result;
        }

        public long? SP_DIMESIEXISTEFACTURADIGITAL(long? oClv_Factura, string oTipoFact)
        {
            var num = 0L;
            using (SqlConnection sqlConnection = new SqlConnection(this.ConnectionString))
            {
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                        sqlConnection.Open();
                    SqlCommand sqlCommand = new SqlCommand("SP_DIMESIEXISTEFACTURADIGITAL");
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.CommandTimeout = 0;
                    sqlCommand.Connection = sqlConnection;
                    SqlParameter sqlParameter1 = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    sqlParameter1.Direction = ParameterDirection.Input;
                    sqlParameter1.Value = oClv_Factura;
                    sqlCommand.Parameters.Add(sqlParameter1);
                    SqlParameter sqlParameter2 = new SqlParameter("@TipoFact", SqlDbType.VarChar, 10);
                    sqlParameter2.Direction = ParameterDirection.Input;
                    sqlParameter2.Value = oTipoFact;
                    sqlCommand.Parameters.Add(sqlParameter2);
                    SqlParameter sqlParameter3 = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                    sqlParameter3.Direction = ParameterDirection.Output;
                    sqlParameter3.Value = 0;
                    sqlCommand.Parameters.Add(sqlParameter3);
                    sqlCommand.ExecuteNonQuery();
                    // Zero means no stamped document exists for this key and type. A DBNull output
                    // makes long.Parse throw.
                    num = long.Parse(sqlParameter3.Value.ToString());
                }
                catch (Exception ex)
                {
                    throw new Exception("SP_DIMESIEXISTEFACTURADIGITAL " + ex.Message, ex);
                }
                finally
                {
                    if (sqlConnection != null)
                        sqlConnection.Close();
                }
                return num;
            }
        }

        public string Sp_DescripcionRegimen(string oIdRegime)
        {
            var str = "";
            using (SqlConnection sqlConnection = new SqlConnection(this.ConnectionString))
            {
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                        sqlConnection.Open();
                    SqlCommand sqlCommand = new SqlCommand("Sp_DescripcionRegimen");
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.CommandTimeout = 0;
                    sqlCommand.Connection = sqlConnection;
                    SqlParameter sqlParameter1 = new SqlParameter("@Id_Regimenfiscal", SqlDbType.VarChar, 50);
                    sqlParameter1.Direction = ParameterDirection.Input;
                    sqlParameter1.Value = oIdRegime;
                    sqlCommand.Parameters.Add(sqlParameter1);
                    SqlParameter sqlParameter2 = new SqlParameter("@Descripcion", SqlDbType.VarChar, 250);
                    sqlParameter2.Direction = ParameterDirection.Output;
                    // The initial 0 only seeds the output parameter; the procedure's value
                    // replaces it.
                    sqlParameter2.Value = 0;
                    sqlCommand.Parameters.Add(sqlParameter2);
                    sqlCommand.ExecuteNonQuery();
                    str = sqlParameter2.Value.ToString();
                }
                catch (Exception ex)
                {
                    throw new Exception("Sp_DescripcionRegimen " + ex.Message, ex);
                }
                finally
                {
                    if (sqlConnection != null)
                        sqlConnection.Close();
                }
            }
            return str;
        }
    }
}
