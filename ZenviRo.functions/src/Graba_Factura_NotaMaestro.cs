using BrameLix.BRL;
using BrameLix.DAL;
using softv.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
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
                var oExisteFiscal = new long?(0);
                // A nonzero value is the id of an already stamped document for this note, so the
                // note is never stamped twice; the else branch only re-extracts its PDF.
                oExisteFiscal = this.grabaFacMaes.SP_DIMESIEXISTEFACTURADIGITAL(oClv_Nota, "T");
                oExisteFiscal = new long?(oExisteFiscal.Value);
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
                    decimal num1;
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
                            sqlParameter1.Value = (object)oClv_Nota;
                            selectCommand.Parameters.Add(sqlParameter1);
                            SqlParameter sqlParameter2 = new SqlParameter("@TotalConPuntos", SqlDbType.Money);
                            sqlParameter2.Direction = ParameterDirection.Output;
                            sqlParameter2.Value = (object)0;
                            selectCommand.Parameters.Add(sqlParameter2);
                            SqlParameter sqlParameter3 = new SqlParameter("@SubTotal", SqlDbType.Money);
                            sqlParameter3.Direction = ParameterDirection.Output;
                            sqlParameter3.Value = (object)0;
                            selectCommand.Parameters.Add(sqlParameter3);
                            SqlParameter sqlParameter4 = new SqlParameter("@TotalSinPuntos", SqlDbType.Money);
                            sqlParameter4.Direction = ParameterDirection.Output;
                            sqlParameter4.Value = (object)0;
                            selectCommand.Parameters.Add(sqlParameter4);
                            SqlParameter sqlParameter5 = new SqlParameter("@Descuento", SqlDbType.Money);
                            sqlParameter5.Direction = ParameterDirection.Output;
                            sqlParameter5.Value = (object)0;
                            selectCommand.Parameters.Add(sqlParameter5);
                            SqlParameter sqlParameter6 = new SqlParameter("@iva", SqlDbType.Money);
                            sqlParameter6.Direction = ParameterDirection.Output;
                            sqlParameter6.Value = (object)0;
                            selectCommand.Parameters.Add(sqlParameter6);
                            SqlParameter sqlParameter7 = new SqlParameter("@ieps", SqlDbType.Money);
                            sqlParameter7.Direction = ParameterDirection.Output;
                            sqlParameter7.Value = (object)0;
                            selectCommand.Parameters.Add(sqlParameter7);
                            SqlParameter sqlParameter8 = new SqlParameter("@TasaIva", SqlDbType.Money);
                            sqlParameter8.Direction = ParameterDirection.Output;
                            sqlParameter8.Value = (object)0;
                            selectCommand.Parameters.Add(sqlParameter8);
                            SqlParameter sqlParameter9 = new SqlParameter("@TasaIeps", SqlDbType.Money);
                            sqlParameter9.Direction = ParameterDirection.Output;
                            sqlParameter9.Value = (object)0;
                            selectCommand.Parameters.Add(sqlParameter9);
                            SqlParameter sqlParameter10 = new SqlParameter("@Fecha", SqlDbType.DateTime);
                            sqlParameter10.Direction = ParameterDirection.Output;
                            sqlParameter10.Value = (object)0;
                            selectCommand.Parameters.Add(sqlParameter10);
                            SqlParameter sqlParameter11 = new SqlParameter("@TotalImpuestos", SqlDbType.Money);
                            sqlParameter11.Direction = ParameterDirection.Output;
                            sqlParameter11.Value = (object)0;
                            selectCommand.Parameters.Add(sqlParameter11);
                            selectCommand.ExecuteNonQuery();
                            // Each money output is reformatted with two decimals, e.g. 1234.5
                            // becomes "1234.50". decimal.Parse uses the thread culture, and a
                            // DBNull output turns into an empty string and throws here.
                            num1 = decimal.Parse(sqlParameter2.Value.ToString());
                            totalConPuntos = num1.ToString("0.00");
                            num1 = decimal.Parse(sqlParameter3.Value.ToString());
                            subTotal = num1.ToString("0.00");
                            num1 = decimal.Parse(sqlParameter4.Value.ToString());
                            totalSinPuntos = num1.ToString("0.00");
                            num1 = decimal.Parse(sqlParameter5.Value.ToString());
                            descuento = num1.ToString("0.00");
                            num1 = decimal.Parse(sqlParameter6.Value.ToString());
                            iva = num1.ToString("0.00");
                            num1 = decimal.Parse(sqlParameter7.Value.ToString());
                            ieps = num1.ToString("0.00");
                            num1 = decimal.Parse(sqlParameter8.Value.ToString());
                            tasaIva = num1.ToString("0.00");
                            num1 = decimal.Parse(sqlParameter9.Value.ToString());
                            tasaIeps = num1.ToString("0.00");
                            fecha = sqlParameter10.Value.ToString();
                            num1 = decimal.Parse(sqlParameter11.Value.ToString());
                            totalImpuestos = num1.ToString("0.00");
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
                    DAConexion dbConnection = new DAConexion("HL", "sa", "sa");
                    CFD cfd1 = new CFD();
                    long? nullable1 = 0;
                    nullable1 = oIden;
                    CFD cfd2 = new CFD();
                    cfd2.Inicializar();
                    cfd2.TipoCFD = new CFD.TiposCFD?(CFD.TiposCFD.CFDI);
                    // A branch id of "" or "0" means no branch, and the emitter is prepared from
                    // the company alone.
                    if (this.locID_Sucursal_Mizart.Length > 0 && this.locID_Sucursal_Mizart != "0")
                        cfd2.PrepararDatosEmisorPorId(dbConnection, this.locID_Compania_Mizart, this.locID_Sucursal_Mizart, false);
                    else
                        cfd2.PrepararDatosEmisorPorId(dbConnection, this.locID_Compania_Mizart, false);
                    // The receptor is looked up by the fiscal identity id returned from
                    // BusFacFiscalOledbMaestroNota, not by the note key.
                    cfd2.PrepararDatosReceptorPorId(dbConnection, nullable1.ToString(), "1", "0");
                    cfd2.EsNotaCredito = "1";
                    cfd2.EsTimbrePrueba = this.TimbrePrueba;
                    cfd2.Timbrador = CFD.PAC.MIZART;
                    cfd2.Version = this.GloVERSON;
                    // Only "USD" maps to currency id 2; every other currency code, including an
                    // empty one, is sent as id 1.
                    if (this.GloMONEDA == "USD")
                        cfd2.IdMoneda = "2";
                    else
                        cfd2.IdMoneda = "1";
                    cfd2.FormaDePago = this.GloFORMADEPAGO;
                    cfd2.CondicionesDePago = this.GloCONDICIONESDEPAGO;
                    cfd2.SubTotal = subTotal;
                    cfd2.Descuento = descuento;
                    cfd2.MotivoDescuento = this.GloMOTIVODESCUENTO;
                    // Total uses the amount without points, not TotalConPuntos, which is read but
                    // not sent.
                    cfd2.Total = totalSinPuntos;
                    cfd2.MetodoDePago = this.GloMETODODEPAGO;
                    cfd2.TipoDeComprobante = GloTIPODECOMPROBANTE;
                    cfd2.TipoComprobante33 = this.GloTIPODECOMPROBANTE;
                    cfd2.PagoEnParcialiades = this.GloPAGOENPARCIALIDADES;
                    cfd2.LugarExpedicion = this.GloLUGAREXPEDICION;
                    cfd2.CuentaPago = this.GlonumCtaPago;
                    cfd2.Moneda = this.GloMONEDA;
                    cfd2.UsoCFDI = this.GloUSOCFD;
                    // Relation type "01" ties this credit note to the UUID from
                    // Usp_Ed_DameDatosFacDigNotaMaestro; that UUID is set both as text and as the
                    // single list entry.
                    cfd2.TipoRelacion = "01";
                    cfd2.UUIDRelacionados = this.GloUUIDRel;
                    cfd2.UUIDRel.Add(this.GloUUIDRel);
                    cfd2.TipoCambio = this.GloTIPOCAMBIO;
                    CFDRegimenesFiscales regimenesFiscales1 = new CFDRegimenesFiscales();
                    var regimenFiscal = this.Sp_DescripcionRegimen(this.GloREGIMEN);
                    // Exactly one regime entry is sent, with its description looked up from the
                    // regime id.
                    regimenesFiscales1.IdRegimen = "1";
                    regimenesFiscales1.IdCFD = "0";
                    regimenesFiscales1.Regimen = regimenFiscal;
                    cfd2.RegimenesFiscales.Add(regimenesFiscales1);
                    cfd2.Impuestos.TotalImpuestosRetenidos = "0";
                    cfd2.Impuestos.TotalImpuestosTrasladados = totalImpuestos;
                    CFDImpuestosTraslados impuestosTraslados1 = new CFDImpuestosTraslados();
                    using (SqlConnection connection2 = new SqlConnection(this.ConnectionString))
                    {
                        SqlDataReader sqlDataReader = (SqlDataReader)null;
                        try
                        {
                            if (connection2.State == ConnectionState.Closed)
                                connection2.Open();
                            var cmdText = "exec DameFacDig_Parte_2NotaMaestro @Clv_Nota";
                            nullable1 = oClv_Nota;
                            var selectCommand = new SqlCommand(cmdText);
                            selectCommand.Parameters.AddWithValue("@Clv_Nota", (object)nullable1 ?? DBNull.Value);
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
                            while (((DbDataReader)sqlDataReader).Read())
                            {
                                cfdConceptos = new CFDConceptos();
                                // Columns are read by position from DameFacDig_Parte_2NotaMaestro:
                                // 0 quantity, 1 id, 2 description, 3 unit value, 4 amount, 5
                                // product key, 6 factor type, 7 IVA rate, 8 IVA amount, 9 IEPS
                                // factor, 10 IEPS rate, 11 IEPS amount, 12 unit name, 13 unit id.
                                // Reordering the procedure's columns breaks this mapping.
                                cfdConceptos.Cantidad = ((IDataRecord)sqlDataReader)[0].ToString();
                                cfdConceptos.NumeroIdentificacion = ((IDataRecord)sqlDataReader)[1].ToString();
                                cfdConceptos.Descripcion = ((IDataRecord)sqlDataReader)[2].ToString();
                                CFDConceptos cfdConceptos1 = cfdConceptos;
                                num1 = decimal.Parse(((IDataRecord)sqlDataReader)[3].ToString());
                                string str = num1.ToString("0.00");
                                cfdConceptos1.ValorUnitario = str;
                                CFDConceptos cfdConceptos2 = cfdConceptos;
                                num1 = decimal.Parse(((IDataRecord)sqlDataReader)[4].ToString());
                                string str11 = num1.ToString("0.00");
                                cfdConceptos2.Importe = str11;
                                cfdConceptos.TrasladarIVA = "1";
                                cfdConceptos.Descuento = "0";
                                cfdConceptos.idClaveProdServ = ((IDataRecord)sqlDataReader)[5].ToString();
                                cfdConceptos.TipoFactor = ((IDataRecord)sqlDataReader)[6].ToString();
                                CFDConceptos cfdConceptos3 = cfdConceptos;
                                num1 = decimal.Parse(((IDataRecord)sqlDataReader)[7].ToString());
                                string str12 = num1.ToString("0.00");
                                cfdConceptos3.TasaIVA = str12;
                                CFDConceptos cfdConceptos4 = cfdConceptos;
                                num1 = decimal.Parse(((IDataRecord)sqlDataReader)[8].ToString());
                                string str13 = num1.ToString("0.00");
                                cfdConceptos4.IVATRAS_Importe = str13;
                                CFDConceptos cfdConceptos5 = cfdConceptos;
                                num1 = decimal.Parse(((IDataRecord)sqlDataReader)[4].ToString());
                                string str14 = num1.ToString("0.00");
                                cfdConceptos5.Base = str14;
                                // IEPS data is filled only when column 11 is positive. Otherwise
                                // IEPS fields are zeroed and the IVA base is just the amount.
                                if (double.Parse(((IDataRecord)sqlDataReader)[11].ToString()) > 0.0)
                                {
                                    CFDConceptos cfdConceptos6 = cfdConceptos;
                                    num1 = decimal.Parse(((IDataRecord)sqlDataReader)[4].ToString());
                                    var str15 = num1.ToString("0.00");
                                    cfdConceptos6.BaseIEPS = str15;
                                    CFDConceptos cfdConceptos7 = cfdConceptos;
                                    string str16;
                                    // With SumaSubtotalYIeps set, the IVA base includes the IEPS
                                    // amount, e.g. amount 100.00 with IEPS 8.00 gives base 108.00;
                                    // without it the base is 100.00.
                                    if (!this.SumaSubtotalYIeps)
                                    {
                                        num1 = decimal.Parse(((IDataRecord)sqlDataReader)[4].ToString());
                                        var num12 = decimal.Parse(num1.ToString());
                                        str16 = num12.ToString("0.00");
                                    }
                                    else
                                    {
                                        var num12 = decimal.Parse(((IDataRecord)sqlDataReader)[4].ToString()) + decimal.Parse(((IDataRecord)sqlDataReader)[11].ToString());
                                        var num13 = decimal.Parse(num12.ToString());
                                        str16 = num13.ToString("0.00");
                                    }
                                    cfdConceptos7.BaseIVA = str16;
                                    CFDConceptos cfdConceptos8 = cfdConceptos;
                                    num1 = decimal.Parse(((IDataRecord)sqlDataReader)[11].ToString());
                                    string str17 = num1.ToString("0.00");
                                    cfdConceptos8.IEPSTRAS_Importe = str17;
                                    CFDConceptos cfdConceptos9 = cfdConceptos;
                                    num1 = decimal.Parse(((IDataRecord)sqlDataReader)[10].ToString());
                                    string str18 = num1.ToString("0.00");
                                    cfdConceptos9.TasaIEPS = str18;
                                    cfdConceptos.FactorIEPS = ((IDataRecord)sqlDataReader)[9].ToString();
                                    cfdConceptos.TrasladarIEPS = "1";
                                }
                                else
                                {
                                    cfdConceptos.BaseIEPS = "0";
                                    CFDConceptos cfdConceptos6 = cfdConceptos;
                                    num1 = decimal.Parse(((IDataRecord)sqlDataReader)[4].ToString());
                                    string str15 = num1.ToString("0.00");
                                    cfdConceptos6.BaseIVA = str15;
                                    cfdConceptos.IEPSTRAS_Importe = "0";
                                    cfdConceptos.TrasladarIEPS = "0";
                                }
                                cfdConceptos.idUnidadMedida = ((IDataRecord)sqlDataReader)[13].ToString();
                                cfdConceptos.UnidadMedida = ((IDataRecord)sqlDataReader)[12].ToString();
                                cfdConceptos.IVARET_Importe = "0";
                                cfdConceptos.ISRRET_Importe = "0";
                                // A transfer record is added only for a positive tax, so lines
                                // with zero IVA or zero IEPS add no record for that tax and leave
                                // a gap in the numbering.
                                if (double.Parse(((IDataRecord)sqlDataReader)[8].ToString()) > 0.0)
                                {
                                    impuestosTraslados1 = new CFDImpuestosTraslados();
                                    impuestosTraslados1.IdRegistroTraslado = num.ToString();
                                    impuestosTraslados1.Impuesto = "IVA";
                                    CFDImpuestosTraslados impuestosTraslados2 = impuestosTraslados1;
                                    num1 = decimal.Parse(((IDataRecord)sqlDataReader)[8].ToString());
                                    string str19 = num1.ToString("0.00");
                                    impuestosTraslados2.Importe = str19;
                                    CFDImpuestosTraslados impuestosTraslados3 = impuestosTraslados1;
                                    num1 = decimal.Parse(((IDataRecord)sqlDataReader)[7].ToString());
                                    string str20 = num1.ToString("0.00");
                                    impuestosTraslados3.Tasa = str20;
                                    impuestosTraslados1.TasaOCuota = this.GloTIPOFACTOR;
                                    impuestosTraslados1.IEPSTRAS_Importe = "0";
                                    impuestosTraslados1.IVATRAS_Importe = "0";
                                    CFDImpuestosTraslados impuestosTraslados4 = impuestosTraslados1;
                                    string str21;
                                    // This must follow the same SumaSubtotalYIeps rule as the
                                    // line's BaseIVA above, or the IVA transfer base and the
                                    // line's IVA base will disagree.
                                    if (!this.SumaSubtotalYIeps)
                                    {
                                        num1 = decimal.Parse(((IDataRecord)sqlDataReader)[4].ToString());
                                        var num12 = decimal.Parse(num1.ToString());
                                        str21 = num12.ToString("0.00");
                                    }
                                    else
                                    {
                                        var num12 = decimal.Parse(((IDataRecord)sqlDataReader)[4].ToString()) + decimal.Parse(((IDataRecord)sqlDataReader)[11].ToString());
                                        var num13 = decimal.Parse(num12.ToString());
                                        str21 = num13.ToString("0.00");
                                    }
                                    impuestosTraslados4.Base = str21;
                                    cfd2.Impuestos.Traslados.Add(impuestosTraslados1);
                                }
                                if (double.Parse(((IDataRecord)sqlDataReader)[11].ToString()) > 0.0)
                                {
                                    impuestosTraslados1 = new CFDImpuestosTraslados();
                                    impuestosTraslados1.IdRegistroTraslado = (num + 1).ToString();
                                    impuestosTraslados1.Impuesto = "IEPS";
                                    CFDImpuestosTraslados impuestosTraslados2 = impuestosTraslados1;
                                    num1 = decimal.Parse(((IDataRecord)sqlDataReader)[11].ToString());
                                    string str19 = num1.ToString("0.00");
                                    impuestosTraslados2.Importe = str19;
                                    CFDImpuestosTraslados impuestosTraslados3 = impuestosTraslados1;
                                    num1 = decimal.Parse(((IDataRecord)sqlDataReader)[10].ToString());
                                    string str20 = num1.ToString("0.00");
                                    impuestosTraslados3.Tasa = str20;
                                    impuestosTraslados1.TasaOCuota = this.GloTIPOFACTOR;
                                    impuestosTraslados1.FactorIepsTras = this.GloTIPOFACTOR;
                                    impuestosTraslados1.IEPSTRAS_Importe = "0";
                                    impuestosTraslados1.IVATRAS_Importe = "0";
                                    CFDImpuestosTraslados impuestosTraslados4 = impuestosTraslados1;
                                    // The IEPS transfer base is always the plain amount, whatever
                                    // SumaSubtotalYIeps says.
                                    num1 = decimal.Parse(((IDataRecord)sqlDataReader)[4].ToString());
                                    string str21 = num1.ToString("0.00");
                                    impuestosTraslados4.Base = str21;
                                    cfd2.Impuestos.Traslados.Add(impuestosTraslados1);
                                }
                                cfdConceptos.RetenerIVA = "0";
                                cfdConceptos.RetenerISR = "0";
                                // Every line is sent with tax object "03" and no retentions,
                                // whatever the source row holds.
                                cfdConceptos.ObjetoImp = "03";
                                cfd2.Conceptos.Add(cfdConceptos);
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
                    var flag = false;
                    string LocObs = "";
                    cfd2.Exportacion = "01";
                    cfd2.idRegimen = this.GloREGIMEN;

                    try
                    {
                        // Insertar stamps and saves the document. On failure, only the first
                        // system message is logged to the failed-invoice table and the call
                        // returns with IdResult 0.
                        if (!cfd2.Insertar(dbConnection, true, false, false))
                        {
                            foreach (DAMensajesSistema.RegistroMensaje mensaje in cfd2.MensajesSistema.ListaMensajes)
                            {
                                LocObs = mensaje.TextoMensaje + " " + mensaje.Contexto;
                                this.Inserta_Tbl_FacturasNoGeneradas(oClv_Nota, "T", LocObs);
                                result.IdResult = new long?(0L);
                                flag = true;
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
                    this.GloClv_FacturaCFD = long.Parse(cfd2.IdCFD);
                    result.IdResult = new long?(this.GloClv_FacturaCFD);
                    // Series is empty and type "T" matches the type used in the existence check,
                    // so that later calls find this document.
                    this.UPS_Inserta_Rel_FacturasCFD(oClv_Nota.Value, this.GloClv_FacturaCFD, "", "T");
                    if (this.GloClv_FacturaCFD > 0L && !flag)
                        enviarFactura.EnvioFactura(new long?(this.GloClv_FacturaCFD));
                    using (SqlConnection connection2 = new SqlConnection(this.ConnectionString))
                    {
                        string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                        SqlDataReader sqlDataReader = (SqlDataReader)null;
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
                            while (((DbDataReader)sqlDataReader).Read())
                            {
                                try
                                {
                                    var fileName = Guid.NewGuid().ToString() + ".pdf";
                                    var str22 = baseDirectory + "/Reportes/" + fileName;
                                    var buffer = (byte[])((IDataRecord)sqlDataReader)[0];
                                    var fileStream = new FileStream(str22, FileMode.OpenOrCreate);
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
                                ((DbDataReader)sqlDataReader).Close();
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
                        SqlDataReader sqlDataReader = (SqlDataReader)null;
                        try
                        {
                            if (connection2.State == ConnectionState.Closed)
                                connection2.Open();
                            SqlCommand selectCommand = new SqlCommand("EXEC ObtienePDFFacturaFiscal @Clv_FacturaCFD");
                            selectCommand.Parameters.AddWithValue("@Clv_FacturaCFD", oExisteFiscal.Value);
                            selectCommand.CommandTimeout = 0;
                            selectCommand.Connection = connection2;
                            sqlDataReader = selectCommand.ExecuteReader();
                            while (((DbDataReader)sqlDataReader).Read())
                            {
                                try
                                {
                                    var fileName = Guid.NewGuid().ToString() + ".pdf";
                                    var str22 = baseDirectory + "/Reportes/" + fileName;
                                    var buffer = (byte[])((IDataRecord)sqlDataReader)[0];
                                    var fileStream = new FileStream(str22, FileMode.OpenOrCreate);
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
                                ((DbDataReader)sqlDataReader).Close();
                        }
                    }
                    // An existing document returns IdResult 0 like a failure; callers tell them
                    // apart by Message and by urlReporte.
                    result.IdResult = new long?(0L);
                    result.Message = "La factura fiscal ya existe";
                    return result;
                }
            }
            else
            {
                result.IdResult = new long?(-1L);
                result.Message = "El contrato maestro no tiene datos fiscales";
            }
            return result;
        }

        public ResultEntity GetImprimeFacturaFiscalNotaMaestro(long? oClv_Nota)
        {
            long? nullable1 = 0;
            ResultEntity result = new ResultEntity();
            var nullable2 = this.grabaFacMaes.SP_DIMESIEXISTEFACTURADIGITAL(oClv_Nota, "T");
            nullable1 = new long?(nullable2.Value);
            var nullable3 = nullable1;
            var num1 = 0L;
            // Only an exact zero means no stamped document; any other id is passed on to fetch its
            // PDF.
            if (nullable3.GetValueOrDefault() == num1 & nullable3.HasValue)
            {
                result.IdResult = new long?(0L);
                result.Message = "La factura no se puede imprimir ya que no cuenta con folio fiscal";
                return result;
            }
            else
            {
                using (SqlConnection connection = new SqlConnection(this.ConnectionString))
                {
                    string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    SqlDataReader sqlDataReader = (SqlDataReader)null;
                    try
                    {
                        if (connection.State == ConnectionState.Closed)
                            connection.Open();
                        var cmdText = "EXEC ObtienePDFFacturaFiscal @Clv_FacturaCFD";
                        nullable3 = nullable1;
                        SqlCommand selectCommand = new SqlCommand(cmdText);
                        selectCommand.Parameters.AddWithValue("@Clv_FacturaCFD", (object)nullable3 ?? DBNull.Value);
                        selectCommand.CommandTimeout = 0;
                        selectCommand.Connection = connection;
                        sqlDataReader = selectCommand.ExecuteReader();
                        // IdResult stays null when the procedure returns no rows, since only a
                        // read row sets it to 1.
                        while (((DbDataReader)sqlDataReader).Read())
                        {
                            try
                            {
                                var fileName = Guid.NewGuid().ToString() + ".pdf";
                                var str = baseDirectory + "/Reportes/" + fileName;
                                var buffer = (byte[])((IDataRecord)sqlDataReader)[0];
                                var fileStream = new FileStream(str, FileMode.OpenOrCreate);
                                fileStream.Write(buffer, 0, buffer.Length);
                                fileStream.Close();
                                result.IdResult = new long?(1L);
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
                            ((DbDataReader)sqlDataReader).Close();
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
                    sqlParameter1.Value = (object)oClv_NOTA;
                    sqlCommand.Parameters.Add(sqlParameter1);
                    SqlParameter sqlParameter2 = new SqlParameter("@ID_Compania_Mizart", SqlDbType.VarChar, 50);
                    sqlParameter2.Direction = ParameterDirection.Output;
                    sqlParameter2.Value = (object)0;
                    sqlCommand.Parameters.Add(sqlParameter2);
                    SqlParameter sqlParameter3 = new SqlParameter("@ID_Sucursal_Mizart", SqlDbType.VarChar, 50);
                    sqlParameter3.Direction = ParameterDirection.Output;
                    sqlParameter3.Value = (object)"";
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
                    sqlParameter1.Value = (object)oCLV_Nota;
                    sqlCommand.Parameters.Add(sqlParameter1);
                    SqlParameter sqlParameter2 = new SqlParameter("@IDCOMPANIA", SqlDbType.Int);
                    sqlParameter2.Direction = ParameterDirection.Input;
                    sqlParameter2.Value = (object)oCompania;
                    sqlCommand.Parameters.Add(sqlParameter2);
                    SqlParameter sqlParameter3 = new SqlParameter("@FORMADEPAGO", SqlDbType.VarChar, 250);
                    sqlParameter3.Direction = ParameterDirection.Output;
                    sqlParameter3.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter3);
                    SqlParameter sqlParameter4 = new SqlParameter("@CONDICIONESDEPAGO", SqlDbType.VarChar, 250);
                    sqlParameter4.Direction = ParameterDirection.Output;
                    sqlParameter4.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter4);
                    SqlParameter sqlParameter5 = new SqlParameter("@MOTIVODESCUENTO", SqlDbType.VarChar, 250);
                    sqlParameter5.Direction = ParameterDirection.Output;
                    sqlParameter5.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter5);
                    SqlParameter sqlParameter6 = new SqlParameter("@METODODEPAGO", SqlDbType.VarChar, 250);
                    sqlParameter6.Direction = ParameterDirection.Output;
                    sqlParameter6.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter6);
                    SqlParameter sqlParameter7 = new SqlParameter("@TIPODECOMPROBANTE", SqlDbType.VarChar, 250);
                    sqlParameter7.Direction = ParameterDirection.Output;
                    sqlParameter7.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter7);
                    SqlParameter sqlParameter8 = new SqlParameter("@PAGOENPARCIALIDADES", SqlDbType.VarChar, 250);
                    sqlParameter8.Direction = ParameterDirection.Output;
                    sqlParameter8.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter8);
                    SqlParameter sqlParameter9 = new SqlParameter("@LUGAREXPEDICION", SqlDbType.VarChar, 250);
                    sqlParameter9.Direction = ParameterDirection.Output;
                    sqlParameter9.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter9);
                    SqlParameter sqlParameter10 = new SqlParameter("@REGIMEN", SqlDbType.VarChar, 400);
                    sqlParameter10.Direction = ParameterDirection.Output;
                    sqlParameter10.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter10);
                    SqlParameter sqlParameter11 = new SqlParameter("@MONEDA", SqlDbType.VarChar, 15);
                    sqlParameter11.Direction = ParameterDirection.Output;
                    sqlParameter11.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter11);
                    SqlParameter sqlParameter12 = new SqlParameter("@VERSON", SqlDbType.VarChar, 15);
                    sqlParameter12.Direction = ParameterDirection.Output;
                    sqlParameter12.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter12);
                    // numCtaPago, TIPOFACTOR, USOCFD and TIPOCAMBIO are limited to 4 characters,
                    // so longer values from the procedure come back truncated.
                    SqlParameter sqlParameter13 = new SqlParameter("@numCtaPago", SqlDbType.VarChar, 4);
                    sqlParameter13.Direction = ParameterDirection.Output;
                    sqlParameter13.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter13);
                    SqlParameter sqlParameter14 = new SqlParameter("@TIPOFACTOR", SqlDbType.VarChar, 4);
                    sqlParameter14.Direction = ParameterDirection.Output;
                    sqlParameter14.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter14);
                    SqlParameter sqlParameter15 = new SqlParameter("@USOCFD", SqlDbType.VarChar, 4);
                    sqlParameter15.Direction = ParameterDirection.Output;
                    sqlParameter15.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter15);
                    SqlParameter sqlParameter16 = new SqlParameter("@FECHAFACTURA", SqlDbType.VarChar, 20);
                    sqlParameter16.Direction = ParameterDirection.Output;
                    sqlParameter16.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter16);
                    SqlParameter sqlParameter17 = new SqlParameter("@TIPOCAMBIO", SqlDbType.VarChar, 4);
                    sqlParameter17.Direction = ParameterDirection.Output;
                    sqlParameter17.Value = (object)"";
                    sqlCommand.Parameters.Add(sqlParameter17);
                    SqlParameter sqlParameter18 = new SqlParameter("@UUIDRel", SqlDbType.VarChar, 150);
                    sqlParameter18.Direction = ParameterDirection.Output;
                    sqlParameter18.Value = (object)"";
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
                    sqlParameter1.Value = (object)oClv_Factura;
                    sqlCommand.Parameters.Add(sqlParameter1);
                    SqlParameter sqlParameter2 = new SqlParameter("@ident", SqlDbType.Int);
                    sqlParameter2.Direction = ParameterDirection.Output;
                    sqlParameter2.Value = (object)0;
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
            return new long?(num);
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
                    sqlParameter1.Value = (object)oCLV_FActura;
                    sqlCommand.Parameters.Add(sqlParameter1);
                    SqlParameter sqlParameter2 = new SqlParameter("@TipoFact", SqlDbType.VarChar, 10);
                    sqlParameter2.Direction = ParameterDirection.Input;
                    sqlParameter2.Value = (object)oTipo;
                    sqlCommand.Parameters.Add(sqlParameter2);
                    // Obs is capped at 8000 characters; longer messages are truncated by the
                    // parameter size.
                    SqlParameter sqlParameter3 = new SqlParameter("@Obs", SqlDbType.VarChar, 8000);
                    sqlParameter3.Direction = ParameterDirection.Input;
                    sqlParameter3.Value = (object)LocObs;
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
                    sqlParameter1.Value = (object)oCLV_FActura;
                    sqlCommand.Parameters.Add(sqlParameter1);
                    SqlParameter sqlParameter2 = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                    sqlParameter2.Direction = ParameterDirection.Input;
                    sqlParameter2.Value = (object)oClv_FacturaCFD;
                    sqlCommand.Parameters.Add(sqlParameter2);
                    SqlParameter sqlParameter3 = new SqlParameter("@Serie", SqlDbType.VarChar, 5);
                    sqlParameter3.Direction = ParameterDirection.Input;
                    sqlParameter3.Value = (object)oSerie;
                    sqlCommand.Parameters.Add(sqlParameter3);
                    // Type is a single character, so only the first character of oTipo is kept.
                    SqlParameter sqlParameter4 = new SqlParameter("@tipo", SqlDbType.VarChar, 1);
                    sqlParameter4.Direction = ParameterDirection.Input;
                    sqlParameter4.Value = (object)oTipo;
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
                var nullable1 = new long?(0L);
                // Uses this class's own existence check, not the one on grabaFacMaes used by the
                // other entry points.
                var nullable2 = this.SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "T");
                nullable1 = new long?(nullable2.Value);
                var nullable3 = nullable1;
                var num = 0L;
                if (nullable3.GetValueOrDefault() == num & nullable3.HasValue)
                {
                    result.IdResult = new long?(0L);
                    result.Message = "La nota de crédito no se puede enviar ya que no cuenta con folio fiscal";
                    return result;
                }
                else
                {
                    // The id passed is the stamped document id, not the note key.
                    this.EnviarFactura.EnvioFactura(nullable1);
                    result.IdResult = new long?(1L);
                    result.Message = "La nota de crédito se envió correctamente";
                }
            }
            catch (Exception ex)
            {
                result.IdResult = new long?(0L);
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
                    sqlParameter1.Value = (object)oClv_Factura;
                    sqlCommand.Parameters.Add(sqlParameter1);
                    SqlParameter sqlParameter2 = new SqlParameter("@TipoFact", SqlDbType.VarChar, 10);
                    sqlParameter2.Direction = ParameterDirection.Input;
                    sqlParameter2.Value = (object)oTipoFact;
                    sqlCommand.Parameters.Add(sqlParameter2);
                    SqlParameter sqlParameter3 = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                    sqlParameter3.Direction = ParameterDirection.Output;
                    sqlParameter3.Value = (object)0;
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
                return new long?(num);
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
                    sqlParameter1.Value = (object)oIdRegime;
                    sqlCommand.Parameters.Add(sqlParameter1);
                    SqlParameter sqlParameter2 = new SqlParameter("@Descripcion", SqlDbType.VarChar, 250);
                    sqlParameter2.Direction = ParameterDirection.Output;
                    // The initial 0 only seeds the output parameter; the procedure's value
                    // replaces it.
                    sqlParameter2.Value = (object)0;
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
