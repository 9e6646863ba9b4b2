/*
 * Builds, stores and sends a fiscal invoice for a master session key by chaining SQL Server stored
 * procedures with the CFD object from BrameLix.BRL. The main generation method first checks that
 * the key has fiscal data and reads the company and sucursal ids. If no invoice is linked to the
 * key yet, it loads totals, header settings and line items into a CFD, inserts it, records the
 * link, sends it and writes its PDF under Reportes; if one is already linked, it only writes that
 * PDF. The helper methods fill public instance fields (the locID_ and Glo fields) that later steps
 * read, so they must run in the order the main method uses, and each call overwrites them.
 * GetImprimeFacturaFiscal and GetEnviaFacturaFiscal reuse the same existence check to reprint or
 * resend an invoice that already exists.
 */
using BrameLix.BRL;
using BrameLix.DAL;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Web;
using softv.Entities;

namespace ZenviRo.functions
{
    /// <summary>
    /// Keeps its working state in public instance fields that the methods write and then read in
    /// sequence. Values from one call stay in those fields until a later call overwrites them.
    /// </summary>
    public class Graba_Factura_DigitalMaestro_Viejo
    {
        #region CLASS LEVEL

        /// <summary>
        /// Read from the NEWSOFTV connection string when the instance is created. Every method
        /// opens its own SqlConnection with it and closes that connection before returning.
        /// </summary>
        private string ConnectionString = ConfigurationManager.ConnectionStrings["NEWSOFTV"].ConnectionString;
        /// <summary>
        /// Receives the source and message of a failure before most of the stored-procedure
        /// wrappers rethrow. Some methods below rethrow without logging.
        /// </summary>
        private Log log = new Log();
        /// <summary>
        /// Parsed with bool.Parse at construction, so a missing or non-boolean TimbrePrueba setting
        /// makes construction throw. The value is copied to EsTimbrePrueba on each generated CFD.
        /// </summary>
        private bool TimbrePrueba = bool.Parse(ConfigurationManager.AppSettings["TimbrePrueba"].ToString());

        // VARIABLES GLOBALES
        public string locID_Sucursal_Mizart = "";
        /// <summary>
        /// Both id fields are filled as strings by Dime_Aque_Compania_FacturarleMaestro. The
        /// company id later goes through int.Parse, and the sucursal id decides which
        /// PrepararDatosEmisorPorId overload runs.
        /// </summary>
        public string locID_Compania_Mizart = "";
        /// <summary>
        /// Together with the other header Glo string fields below, this is cleared and refilled
        /// from Usp_Ed_DameDatosFacDigMaestro output parameters. The main method then copies these
        /// fields into the CFD header, so they always reflect the most recent read.
        /// </summary>
        public string GloFORMADEPAGO = "";
        public string GloCONDICIONESDEPAGO = "";
        public string GloMOTIVODESCUENTO = "";
        public string GloMETODODEPAGO = "";
        public string GloTIPODECOMPROBANTE = "";
        public string GloPAGOENPARCIALIDADES = "";
        public string GloLUGAREXPEDICION = "";
        public string GloREGIMEN = "";
        /// <summary>
        /// Compared with the exact text "USD" to choose IdMoneda "2". Any other value, including
        /// empty, gives "1".
        /// </summary>
        public string GloMONEDA = "";
        public string GloVERSON = "";
        /// <summary>
        /// Set from the id returned by a successful Insertar. It drives the relation record, the
        /// send and the PDF query, and as an instance field it keeps its value between calls.
        /// </summary>
        public Int64 GloClv_FacturaCFD = 0;
        public string GloTxtUlt4DigCheque = "";
        public string GlonumCtaPago = "";
        /// <summary>
        /// Copied into TasaOCuota of every IVA and IEPS traslado, and into FactorIepsTras of IEPS
        /// ones. The line items take their TipoFactor from the reader instead.
        /// </summary>
        public string GloTIPOFACTOR = "";
        public string GloFORMAPAGO = "";
        public string GloTIPOCAMBIO = "";
        public string GloUSOCFD = "";
        public string GloFECHAVIGENCIA = "";
        /// <summary>
        /// No shown method assigns this public field. When a caller sets it to a non-empty value
        /// before generation, the CFD gets a relation to that UUID and Insertar is told the invoice
        /// is a substitute.
        /// </summary>
        public string GloUUIDSUSTITUCION = "";
        /// <summary>
        /// One sender instance serves both the send after a new insert and GetEnviaFacturaFiscal.
        /// </summary>
        private EnviarFactura EnviarFactura = new EnviarFactura();
        /// <summary>
        /// Read with bool.Parse at construction. When true, the IVA base of a line item that
        /// carries IEPS is its importe plus its IEPS amount; when false, it is the importe alone.
        /// </summary>
        public bool SumaSubtotalYIeps = bool.Parse(ConfigurationManager.AppSettings["SumaSubtotalYIeps"].ToString());

        #endregion

        #region GENERACIÓN DE FACTURA FISCAL

        public ResultEntity GetGraba_Factura_DigitalMaestro_Viejo(long? oClv_Factura)
        {
            long? Ident;
            ResultEntity result = new ResultEntity();
            // BusFacFiscalOledbMaestro always returns a non-null value, so this branch depends
            // only on whether @ident came back above zero.
            Ident = BusFacFiscalOledbMaestro(oClv_Factura);
            if (Ident > 0)
            {
                // Must run before Usp_Ed_DameDatosFacDigMaestro, whose call below int.Parse's the
                // company id stored here. An empty or non-numeric id throws FormatException,
                // outside any catch in this method.
                Dime_Aque_Compania_FacturarleMaestro(oClv_Factura);
                long? LoClv_FacturaCFD = 0;
                // A non-zero result means an invoice of type "M" is already linked to this key. A
                // repeated call therefore takes the else branch and only rewrites that invoice's
                // PDF instead of inserting again.
                LoClv_FacturaCFD = SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "M");
                if (LoClv_FacturaCFD == 0)
                {
                    // String forms of the totals from DameFacDig_Parte_1Maestro. They are only
                    // used when the read succeeds, because the catch below rethrows.
                    string locTotal_ConPuntos = "";
                    string locTotal_SinPuntos = "";
                    string locSubTotal = "";
                    string locDescuento = "";
                    string locIVA = "";
                    string locIEPS = "";
                    string locTasaIVA = "";
                    string locTasaIEPS = "";
                    string locFechaCFDI = "";
                    string locTotalImpuestosTrasladados = "";
                    // Each database step opens its own connection inside a using block, so one
                    // step's connection is closed before the next step starts.
                    using (SqlConnection conexion = new SqlConnection(ConnectionString))
                    { IDataReader lector = null;
                        try
                        {
                            if (conexion.State == ConnectionState.Closed) conexion.Open();
                            // DameFacDig_Parte_1Maestro returns every amount through output
                            // parameters, each created with Value 0. CommandTimeout 0 lets the
                            // procedure run without a time limit.
                            SqlCommand CMD = new SqlCommand("DameFacDig_Parte_1Maestro");
                            CMD.CommandType = CommandType.StoredProcedure;
                            CMD.CommandTimeout = 0;
                            CMD.Connection = conexion;
                            SqlParameter PARAMETRO = null;
                            PARAMETRO = new SqlParameter("@Clv_SessionMaestro", SqlDbType.BigInt);
                            PARAMETRO.Direction = ParameterDirection.Input;
                            PARAMETRO.Value = oClv_Factura;
                            CMD.Parameters.Add(PARAMETRO);
                            SqlParameter outTotal_ConPuntos = new SqlParameter("@TotalConPuntos", SqlDbType.Money);
                            outTotal_ConPuntos.Direction = ParameterDirection.Output;
                            outTotal_ConPuntos.Value = 0;
                            CMD.Parameters.Add(outTotal_ConPuntos);
                            SqlParameter outSubTotal = new SqlParameter("@SubTotal", SqlDbType.Money);
                            outSubTotal.Direction = ParameterDirection.Output;
                            outSubTotal.Value = 0;
                            CMD.Parameters.Add(outSubTotal);
                            SqlParameter outTotal_SinPuntos = new SqlParameter("@TotalSinPuntos", SqlDbType.Money);
                            outTotal_SinPuntos.Direction = ParameterDirection.Output;
                            outTotal_SinPuntos.Value = 0;
                            CMD.Parameters.Add(outTotal_SinPuntos);
                            SqlParameter outDescuento = new SqlParameter("@Descuento", SqlDbType.Money);
                            outDescuento.Direction = ParameterDirection.Output;
                            outDescuento.Value = 0;
                            CMD.Parameters.Add(outDescuento);
                            SqlParameter outIVA = new SqlParameter("@iva", SqlDbType.Money);
                            outIVA.Direction = ParameterDirection.Output;
                            outIVA.Value = 0;
                            CMD.Parameters.Add(outIVA);
                            SqlParameter outIEPS = new SqlParameter("@ieps", SqlDbType.Money);
                            outIEPS.Direction = ParameterDirection.Output;
                            outIEPS.Value = 0;
                            CMD.Parameters.Add(outIEPS);
                            SqlParameter outTasaIVA = new SqlParameter("@TasaIva", SqlDbType.Money);
                            outTasaIVA.Direction = ParameterDirection.Output;
                            outTasaIVA.Value = 0;
                            CMD.Parameters.Add(outTasaIVA);
                            SqlParameter outTasaIEPS = new SqlParameter("@TasaIeps", SqlDbType.Money);
                            outTasaIEPS.Direction = ParameterDirection.Output;
                            outTasaIEPS.Value = 0;
                            CMD.Parameters.Add(outTasaIEPS);
                            SqlParameter outFechaCFDI = new SqlParameter("@Fecha", SqlDbType.DateTime);
                            outFechaCFDI.Direction = ParameterDirection.Output;
                            outFechaCFDI.Value = 0;
                            CMD.Parameters.Add(outFechaCFDI);
                            SqlParameter outTotalImpuestos = new SqlParameter("@TotalImpuestos", SqlDbType.Money);
                            outTotalImpuestos.Direction = ParameterDirection.Output;
                            outTotalImpuestos.Value = 0;
                            CMD.Parameters.Add(outTotalImpuestos);
                            // ExecuteNonQuery fills the outputs. Each money value is then parsed
                            // back to decimal and formatted with two decimals: 1234.5 becomes
                            // "1234.50" and 16 becomes "16.00". A NULL output becomes an empty
                            // string, which decimal.Parse rejects, and the catch wraps that error.
                            CMD.ExecuteNonQuery();
                            decimal d = 0;
                            d = decimal.Parse(outTotal_ConPuntos.Value.ToString());
                            locTotal_ConPuntos = d.ToString("0.00");
                            d = decimal.Parse(outSubTotal.Value.ToString());
                            locSubTotal = d.ToString("0.00");
                            d = decimal.Parse(outTotal_SinPuntos.Value.ToString());
                            locTotal_SinPuntos = d.ToString("0.00");
                            d = decimal.Parse(outDescuento.Value.ToString());
                            locDescuento = d.ToString("0.00");
                            d = decimal.Parse(outIVA.Value.ToString());
                            locIVA = d.ToString("0.00");
                            d = decimal.Parse(outIEPS.Value.ToString());
                            locIEPS = d.ToString("0.00");
                            d = decimal.Parse(outTasaIVA.Value.ToString());
                            locTasaIVA = d.ToString("0.00");
                            d = decimal.Parse(outTasaIEPS.Value.ToString());
                            locTasaIEPS = d.ToString("0.00");
                            locFechaCFDI = outFechaCFDI.Value.ToString();
                            d = decimal.Parse(outTotalImpuestos.Value.ToString());
                            locTotalImpuestosTrasladados = d.ToString("0.00");
                        }
                        catch (Exception Error)
                        {
                            // Logs the source and message, then rethrows wrapped with a step name
                            // so the caller sees which step failed. The original exception stays
                            // as InnerException.
                            log.Llenalog(Error.Source.ToString() + " " + Error.Message);
                            throw new System.Exception("DameFacDig_Parte_1_Maestro2 " + Error.Message, Error);
                        }
                        finally
                        {
                            if (conexion != null) conexion.Close();
                            if (lector != null) lector.Close();
                        }
                    }
                    // Loads the header settings into the Glo fields. It must run after the company
                    // lookup and before the CFD properties below are set from those fields.
                    Usp_Ed_DameDatosFacDigMaestro(oClv_Factura, int.Parse(locID_Compania_Mizart));
                    CFD ComprobanteFiscalDigital = new CFD();
                    Int64 LocClave = 0;
                    LocClave = (long)Ident;
                    // This DAConexion is passed to the emisor and receptor preparation and to
                    // Insertar. It is separate from the SqlConnections used for the stored
                    // procedures.
                    DAConexion ConexionCFD = new DAConexion("HL", DAVariablesSistema.UsuarioDefault, DAVariablesSistema.ClaveAccesoDefault);
                    ComprobanteFiscalDigital = new CFD();
                    // Inicializar runs on the new CFD before any data is set, and TipoCFD marks it
                    // as a Factura.
                    ComprobanteFiscalDigital.Inicializar();
                    ComprobanteFiscalDigital.TipoCFD = BrameLix.BRL.CFD.TiposCFD.Factura;
                    // A sucursal id that is empty or "0" selects the company-only overload. Any
                    // other value, such as "3", is passed along with the company id.
                    if (locID_Sucursal_Mizart.Length > 0 && locID_Sucursal_Mizart != "0")
                    {
                        ComprobanteFiscalDigital.PrepararDatosEmisorPorId(ConexionCFD, locID_Compania_Mizart, locID_Sucursal_Mizart, false);
                    }
                    else
                    {
                        ComprobanteFiscalDigital.PrepararDatosEmisorPorId(ConexionCFD, locID_Compania_Mizart, false);
                    }
                    // The receptor is looked up by the ident returned from BusFacFiscalMaestro,
                    // converted to text.
                    ComprobanteFiscalDigital.PrepararDatosReceptorPorId(ConexionCFD, LocClave.ToString(), "1", "0");
                    ComprobanteFiscalDigital.EsTimbrePrueba = TimbrePrueba;
                    ComprobanteFiscalDigital.Timbrador = BrameLix.BRL.CFD.PAC.Intelisis;
                    ComprobanteFiscalDigital.Version = GloVERSON;
                    // Only the exact text "USD" selects "2"; "usd", "MXN" or an empty value all
                    // fall to "1".
                    if (GloMONEDA == "USD")
                    {
                        ComprobanteFiscalDigital.IdMoneda = "2";
                    }
                    else
                    {
                        ComprobanteFiscalDigital.IdMoneda = "1";
                    }
                    ComprobanteFiscalDigital.FormaDePago = GloFORMADEPAGO;
                    ComprobanteFiscalDigital.CondicionesDePago = GloCONDICIONESDEPAGO;
                    // SubTotal and Descuento come from the procedure totals, and Total uses the
                    // @TotalSinPuntos amount.
                    ComprobanteFiscalDigital.SubTotal = locSubTotal;
                    ComprobanteFiscalDigital.Descuento = locDescuento;
                    ComprobanteFiscalDigital.MotivoDescuento = GloMOTIVODESCUENTO;
                    ComprobanteFiscalDigital.Total = locTotal_SinPuntos;
                    ComprobanteFiscalDigital.MetodoDePago = GloMETODODEPAGO;
                    ComprobanteFiscalDigital.TipoDeComprobante = GloTIPODECOMPROBANTE;
                    // The same comprobante type is written to both TipoDeComprobante and
                    // TipoComprobante33.
                    ComprobanteFiscalDigital.TipoComprobante33 = GloTIPODECOMPROBANTE;
                    ComprobanteFiscalDigital.PagoEnParcialiades = GloPAGOENPARCIALIDADES;
                    ComprobanteFiscalDigital.LugarExpedicion = GloLUGAREXPEDICION;
                    // CuentaPago takes GlonumCtaPago, which the procedure's output parameter
                    // limits to four characters.
                    ComprobanteFiscalDigital.CuentaPago = GlonumCtaPago;
                    ComprobanteFiscalDigital.Moneda = GloMONEDA;
                    ComprobanteFiscalDigital.UsoCFDI = GloUSOCFD;
                    // EsNotaCredito is "0" because this path only builds Factura documents.
                    ComprobanteFiscalDigital.EsNotaCredito = "0";
                    ComprobanteFiscalDigital.TipoCambio = GloTIPOCAMBIO;
                    // Control de Regimenes Fiscales
                    CFDRegimenesFiscales R = new CFDRegimenesFiscales();
                    string locDescripcionRegimen = "";
                    // Exactly one regime entry is added. Its text comes from Sp_DescripcionRegimen
                    // for GloREGIMEN, and the same GloREGIMEN id is also set on idRegimen after
                    // the line items are loaded.
                    locDescripcionRegimen = Sp_DescripcionRegimen(GloREGIMEN);
                    R.IdRegimen = "1";
                    R.IdCFD = "0";
                    R.Regimen = locDescripcionRegimen;
                    ComprobanteFiscalDigital.RegimenesFiscales.Add(R);
                    // Totales de Impuesto
                    ComprobanteFiscalDigital.Impuestos.TotalImpuestosRetenidos = "0";
                    // The transferred-tax total comes from @TotalImpuestos, not from summing the
                    // traslados added per line item.
                    ComprobanteFiscalDigital.Impuestos.TotalImpuestosTrasladados = locTotalImpuestosTrasladados;

                    using (SqlConnection conexion = new SqlConnection(ConnectionString))
                    { IDataReader lector=null;
                        try
                        {
                            if (conexion.State == ConnectionState.Closed) conexion.Open();
                            // The procedure runs as a text command with the key appended. A key of
                            // 1507 gives "exec DameFacDig_Parte_2Maestro 1507", and a null key
                            // gives the procedure name with no argument.
                            string LocQuery = "exec DameFacDig_Parte_2Maestro ";
                            SqlCommand CMD = new SqlCommand(LocQuery + oClv_Factura.ToString());
                            CMD.CommandTimeout = 0;
                            CMD.Connection = conexion;
                            BrameLix.BRL.CFDConceptos NewConcepto;
                            BrameLix.BRL.CFDImpuestosTraslados TrasladoIVA;
                            // Consecutivo reserves two traslado ids per line item. The first item
                            // may use 1 for IVA and 2 for IEPS, the second 3 and 4, so ids stay
                            // unique even when an item lacks one of the taxes.
                            int Consecutivo = 1;
                            lector = CMD.ExecuteReader();
                            // Each row is one concept, read by ordinal. Columns 0 to 2 are
                            // quantity, identification and description; 3 and 4 are unit value and
                            // importe; 5 and 6 are product/service key and factor type. Columns 7
                            // and 8 are IVA rate and amount; 9 to 11 are IEPS factor, rate and
                            // amount; 12 and 13 are unit name and unit id. The procedure's column
                            // order must therefore stay as it is.
                            while (lector.Read())
                            {
                                NewConcepto = new BrameLix.BRL.CFDConceptos();
                                NewConcepto.Cantidad = lector[0].ToString();
                                NewConcepto.NumeroIdentificacion = lector[1].ToString();
                                NewConcepto.Descripcion = lector[2].ToString();
                                decimal d = 0;
                                d = decimal.Parse(lector[3].ToString());
                                NewConcepto.ValorUnitario = d.ToString("0.00");
                                d = decimal.Parse(lector[4].ToString());
                                NewConcepto.Importe = d.ToString("0.00");
                                NewConcepto.TrasladarIVA = "1";
                                // The per-item Descuento is always "0"; the discount travels only
                                // in the header Descuento.
                                NewConcepto.Descuento = "0";
                                NewConcepto.idClaveProdServ = lector[5].ToString();
                                NewConcepto.TipoFactor = lector[6].ToString();
                                d = decimal.Parse(lector[7].ToString());
                                NewConcepto.TasaIVA = d.ToString("0.00");
                                d = decimal.Parse(lector[8].ToString());
                                // The IVA amount keeps six decimals, for example 16.5 becomes
                                // "16.500000", while the money values use two.
                                NewConcepto.IVATRAS_Importe = d.ToString("0.000000");
                                d = decimal.Parse(lector[4].ToString());
                                // Base is always the importe. BaseIVA and BaseIEPS below depend on
                                // whether the item carries IEPS.
                                NewConcepto.Base = d.ToString("0.00");
                                // A positive IEPS amount in column 11 turns IEPS on for the item;
                                // zero or a negative value takes the else branch. An empty or
                                // non-numeric cell makes double.Parse throw, and the catch below
                                // wraps the error.
                                if (double.Parse(lector[11].ToString()) > 0)
                                {
                                    d = decimal.Parse(lector[4].ToString());
                                    NewConcepto.BaseIEPS = d.ToString("0.00");
                                    // With SumaSubtotalYIeps true, an importe of 100 and an IEPS
                                    // amount of 8 give BaseIVA "108.0000". With it false, BaseIVA
                                    // is "100.0000".
                                    NewConcepto.BaseIVA = SumaSubtotalYIeps ? (d = decimal.Parse(lector[4].ToString()) + decimal.Parse(lector[11].ToString())).ToString("0.0000") : (d = decimal.Parse(lector[4].ToString())).ToString("0.0000");
                                    d = decimal.Parse(lector[11].ToString());
                                    NewConcepto.IEPSTRAS_Importe = d.ToString("0.0000");
                                    d = decimal.Parse(lector[10].ToString());
                                    NewConcepto.TasaIEPS = d.ToString("0.00");
                                    // FactorIEPS takes column 9 as text, without parsing.
                                    NewConcepto.FactorIEPS = lector[9].ToString();
                                    NewConcepto.TrasladarIEPS = "1";
                                }
                                else
                                {
                                    // Items without IEPS report zero IEPS and use the importe
                                    // alone as the IVA base, whatever SumaSubtotalYIeps says.
                                    NewConcepto.BaseIEPS = "0";
                                    d = decimal.Parse(lector[4].ToString());
                                    NewConcepto.BaseIVA = d.ToString("0.0000");
                                    NewConcepto.IEPSTRAS_Importe = "0";
                                    NewConcepto.TrasladarIEPS = "0";
                                }
                                // Column 13 is the unit id and column 12 the unit name, the
                                // reverse of their order in the row.
                                NewConcepto.idUnidadMedida = lector[13].ToString();
                                NewConcepto.UnidadMedida = lector[12].ToString();
                                NewConcepto.IVARET_Importe = "0";
                                NewConcepto.ISRRET_Importe = "0";
                                // An IVA traslado is added only for a positive IVA amount, so a
                                // zero-IVA item adds a concept but no IVA entry.
                                if (double.Parse(lector[8].ToString()) > 0)
                                {
                                    TrasladoIVA = new BrameLix.BRL.CFDImpuestosTraslados();
                                    TrasladoIVA.IdRegistroTraslado = Consecutivo.ToString();
                                    TrasladoIVA.Impuesto = "IVA";
                                    d = decimal.Parse(lector[8].ToString());
                                    TrasladoIVA.Importe = d.ToString("0.000000");
                                    d = decimal.Parse(lector[7].ToString());
                                    TrasladoIVA.Tasa = d.ToString("0.00");
                                    TrasladoIVA.TasaOCuota = GloTIPOFACTOR;
                                    TrasladoIVA.IEPSTRAS_Importe = "0";
                                    TrasladoIVA.IVATRAS_Importe = "0";
                                    // The traslado base follows the same SumaSubtotalYIeps rule as
                                    // BaseIVA, formatted with four decimals.
                                    TrasladoIVA.Base = SumaSubtotalYIeps ? (d = decimal.Parse(lector[4].ToString()) + decimal.Parse(lector[11].ToString())).ToString("0.0000") : (d = decimal.Parse(lector[4].ToString())).ToString("0.0000");
                                    // Traslados go into one document-wide list. A ten-item invoice
                                    // with IVA on every item ends with ten IVA entries, not one
                                    // combined entry.
                                    ComprobanteFiscalDigital.Impuestos.Traslados.Add(TrasladoIVA);
                                }
                                // The IEPS traslado reuses the TrasladoIVA variable for a new
                                // object and takes Consecutivo + 1 as its id. Its base is the
                                // importe with two decimals, and its amount has four.
                                if (double.Parse(lector[11].ToString()) > 0)
                                {
                                    TrasladoIVA = new BrameLix.BRL.CFDImpuestosTraslados();
                                    TrasladoIVA.IdRegistroTraslado = (Consecutivo + 1).ToString();
                                    TrasladoIVA.Impuesto = "IEPS";
                                    d = decimal.Parse(lector[11].ToString());
                                    TrasladoIVA.Importe = d.ToString("0.0000");
                                    d = decimal.Parse(lector[10].ToString());
                                    TrasladoIVA.Tasa = d.ToString("0.00");
                                    TrasladoIVA.TasaOCuota = GloTIPOFACTOR;
                                    TrasladoIVA.FactorIepsTras = GloTIPOFACTOR;
                                    TrasladoIVA.IEPSTRAS_Importe = "0";
                                    TrasladoIVA.IVATRAS_Importe = "0";
                                    d = decimal.Parse(lector[4].ToString());
                                    TrasladoIVA.Base = d.ToString("0.00");
                                    ComprobanteFiscalDigital.Impuestos.Traslados.Add(TrasladoIVA);
                                }
                                NewConcepto.RetenerIVA = "0";
                                NewConcepto.RetenerISR = "0";
                                // Every concept is marked with ObjetoImp "02" and carries no
                                // retentions.
                                NewConcepto.ObjetoImp = "02";
                                ComprobanteFiscalDigital.Conceptos.Add(NewConcepto);
                                // Advances by two whether or not either traslado was added for
                                // this item.
                                Consecutivo = Consecutivo + 2;
                            }
                        }
                        catch (Exception Error)
                        {
                            log.Llenalog(Error.Source.ToString() + " " + Error.Message);
                            throw new System.Exception("DameFacDig_Parte_2_Maestro2 " + Error.Message, Error);
                        }
                        finally
                        {
                            if (conexion != null) conexion.Close();
                            if (lector != null) lector.Close();
                        }
                    }
                    bool Substitucion = false;
                    string LocMsgHS = "";
                    // Datos de Exportación
                    ComprobanteFiscalDigital.Exportacion = "01";
                    ComprobanteFiscalDigital.idRegimen = GloREGIMEN;
                    bool LocEsSustituto = false;
                    // A non-empty GloUUIDSUSTITUCION adds relation type "04" with that UUID, both
                    // as UUIDRelacionados text and in the UUIDRel list. It also sets the flag that
                    // tells Insertar the invoice substitutes another.
                    if (GloUUIDSUSTITUCION.Length > 0)
                    {
                        LocEsSustituto = true;
                        ComprobanteFiscalDigital.TipoRelacion = "04";
                        ComprobanteFiscalDigital.UUIDRelacionados = GloUUIDSUSTITUCION;
                        ComprobanteFiscalDigital.UUIDRel.Add(GloUUIDSUSTITUCION);
                    }
                    string jsonString = JsonConvert.SerializeObject(ComprobanteFiscalDigital);
                    try
                    {
                        // Insertar receives the DAConexion and the substitute flag; when it
                        // returns false, MensajesSistema holds the reasons. The loop records the
                        // first message with Inserta_Tbl_FacturasNoGeneradas under type "M" and
                        // returns IdResult 0 at once, so the send and PDF steps are skipped.
                        if (!ComprobanteFiscalDigital.Insertar(ConexionCFD, true, false, LocEsSustituto))
                        {
                            foreach (DAMensajesSistema.RegistroMensaje MSGERR in ComprobanteFiscalDigital.MensajesSistema.ListaMensajes)
                            {
                                LocMsgHS = MSGERR.TextoMensaje + " " + MSGERR.Contexto;
                                Inserta_Tbl_FacturasNoGeneradas(oClv_Factura, "M", LocMsgHS);
                                result.IdResult = 0;
                                Substitucion = true;
                                result.Message = "Error al generar la factura fiscal";
                                return result; 
                            }
                        }
                        else
                        {
                            GloClv_FacturaCFD = 0;
                            // IdCFD is text on the CFD and is parsed to Int64. It becomes the
                            // result id and is linked back to the session key with an empty serie
                            // and type "M".
                            GloClv_FacturaCFD = Int64.Parse(ComprobanteFiscalDigital.IdCFD);
                            result.IdResult = GloClv_FacturaCFD;
                            UPS_Inserta_Rel_FacturasCFD((long)oClv_Factura, GloClv_FacturaCFD, "", "M");
                        }
                    }
                    catch (Exception Error)
                    {
                        // An exception from Insertar, the id parse or the relation insert is
                        // logged and rewrapped here. The wrapper text names
                        // Inserta_Tbl_FacturasNoGeneradas whichever of them threw.
                        log.Llenalog(Error.Source.ToString() + " " + Error.Message);
                        throw new System.Exception("Inserta_Tbl_FacturasNoGeneradas " + Error.Message, Error);
                    }
                    // Sending happens only after a successful insert has set a positive id; the
                    // failure path has already returned.
                    if (GloClv_FacturaCFD > 0 && Substitucion == false)
                    {
                        EnviarFactura.EnvioFactura(GloClv_FacturaCFD);
                    }
                    using (SqlConnection conexion = new SqlConnection(ConnectionString))
                    { string ruta = AppDomain.CurrentDomain.BaseDirectory; IDataReader lector = null;
                        try
                        {
                            if (conexion.State == ConnectionState.Closed) conexion.Open();
                            // ObtienePDFFacturaFiscal is called with the new CFD id, and each
                            // row's first column is read as the PDF bytes.
                            SqlCommand CMD = new SqlCommand("EXEC ObtienePDFFacturaFiscal " + GloClv_FacturaCFD.ToString());
                            CMD.CommandTimeout = 0;
                            CMD.Connection = conexion;
                            lector = CMD.ExecuteReader();
                            while (lector.Read())
                            {
                                try
                                {
                                    // Each PDF gets a fresh GUID file name under
                                    // BaseDirectory/Reportes, and FileStream needs that folder to
                                    // exist already. Only the file name goes into urlReporte, so
                                    // when several rows come back, the last one written is the one
                                    // reported.
                                    string NombreInterno = Guid.NewGuid().ToString() + ".pdf";
                                    string path = ruta + "/Reportes/" + NombreInterno;
                                    // The cast needs a binary column; a NULL cell throws
                                    // InvalidCastException. In this path the empty catch skips
                                    // that row and leaves urlReporte as it was.
                                    byte[] oPDF = (byte[])lector[0];
                                    FileStream SW = new FileStream(path, FileMode.OpenOrCreate);
                                    SW.Write(oPDF, 0, oPDF.Length);
                                    SW.Close();
                                    result.urlReporte = NombreInterno;
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        catch (Exception Error)
                        {
                            // Failures outside the per-row write, such as opening the connection
                            // or running the query, are rethrown with this wrapper message.
                            throw new System.Exception("Error getting data ConRelClienteObs " + Error.Message, Error);
                        }
                        finally
                        {
                            if (conexion != null) conexion.Close();
                            if (lector != null) lector.Close();
                        }
                    }
                    // Clears the cheque-digit field, then sets the current thread's culture to
                    // es-MX with a dd/MM/yyyy short date. That culture governs later
                    // culture-dependent formatting and parsing on this thread.
                    GloTxtUlt4DigCheque = "";
                    CultureInfo ci = new CultureInfo("es-MX");
                    ci.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                    System.Threading.Thread.CurrentThread.CurrentCulture = ci;
                }
                else
                {
                    // Writes the PDF of the invoice that already exists, using the id from
                    // SP_DIMESIEXISTEFACTURADIGITAL. IdResult is not assigned in this branch, and
                    // a write failure is rethrown here instead of being skipped.
                    using (SqlConnection conexion = new SqlConnection(ConnectionString))
                    {
                        string ruta = AppDomain.CurrentDomain.BaseDirectory; IDataReader lector = null;
                        try
                        {
                            if (conexion.State == ConnectionState.Closed) conexion.Open();
                            SqlCommand CMD = new SqlCommand("EXEC ObtienePDFFacturaFiscal " + LoClv_FacturaCFD.ToString());
                            CMD.CommandTimeout = 0;
                            CMD.Connection = conexion;
                            lector = CMD.ExecuteReader();
                            while (lector.Read())
                            {
                                try
                                {
                                    string NombreInterno = Guid.NewGuid().ToString() + ".pdf";
                                    string path = ruta + "/Reportes/" + NombreInterno;
                                    byte[] oPDF = (byte[])lector[0];
                                    FileStream SW = new FileStream(path, FileMode.OpenOrCreate);
                                    SW.Write(oPDF, 0, oPDF.Length);
                                    SW.Close();
                                    result.urlReporte = NombreInterno;
                                    // The message tells the caller that nothing new was created.
                                    result.Message = "La factura fiscal ya existe";
                                }
                                catch (Exception Error)
                                {
                                    // The rethrown error is wrapped again by the outer catch, so
                                    // the caller sees two layers of InnerException.
                                    throw new System.Exception("Error No se pudo generar el archivo " + Error.Message, Error);
                                }
                            }
                        }
                        catch (Exception Error)
                        {
                            throw new System.Exception("Error getting data ConRelClienteObs " + Error.Message, Error);
                        }
                        finally
                        {
                            if (conexion != null) conexion.Close();
                            if (lector != null) lector.Close();
                        }
                    }
                }
            }
            else
            {
                // Reached when BusFacFiscalMaestro returns zero or less for @ident.
                result.IdResult = -1;
                result.Message = "El contrato maestro no tiene datos fiscales";
            }
            return result;
        }

        /// <summary>
        /// Reprints an existing invoice. It looks up the CFD id for type "M" and returns IdResult 0
        /// with a message when there is none. Otherwise it writes each PDF row to Reportes and sets
        /// IdResult 1 and the file name in urlReporte. If the query returns no rows, IdResult keeps
        /// the value ResultEntity started with and no file name is set.
        /// </summary>
        public ResultEntity GetImprimeFacturaFiscal(long? oClv_Factura)
        {
            long? ident = 0;
            ResultEntity result = new ResultEntity();
            long? LoClv_FacturaCFD = 0;
            LoClv_FacturaCFD = SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "M");
            // SP_DIMESIEXISTEFACTURADIGITAL always returns a value, so this cast to long never
            // meets null.
            ident = (long)LoClv_FacturaCFD;
            if (ident == 0)
            {
                result.IdResult = 0;
                result.Message = "La factura no se puede imprimir ya que no cuenta con folio fiscal";
                return result;
            }
            else
            {
                using (SqlConnection conexion = new SqlConnection(ConnectionString))
                {
                    string ruta = AppDomain.CurrentDomain.BaseDirectory; IDataReader lector = null;
                    try
                    {
                        if (conexion.State == ConnectionState.Closed) conexion.Open();
                        // The id is appended as text, so 1507 gives "EXEC ObtienePDFFacturaFiscal
                        // 1507".
                        SqlCommand CMD = new SqlCommand("EXEC ObtienePDFFacturaFiscal " + ident.ToString());
                        CMD.CommandTimeout = 0;
                        CMD.Connection = conexion;
                        lector = CMD.ExecuteReader();
                        while (lector.Read())
                        {
                            try
                            {
                                string NombreInterno = Guid.NewGuid().ToString() + ".pdf";
                                string path = ruta + "/Reportes/" + NombreInterno;
                                byte[] oPDF = (byte[])lector[0];
                                FileStream SW = new FileStream(path, FileMode.OpenOrCreate);
                                SW.Write(oPDF, 0, oPDF.Length);
                                SW.Close();
                                result.IdResult = 1;
                                result.urlReporte = NombreInterno;
                                result.Message = "La factura se imprimio correctamente";
                            }
                            catch (Exception Error)
                            {
                                // A failed write is rethrown and then wrapped again by the outer
                                // catch, giving two layers of InnerException.
                                throw new System.Exception("Error No se pudo generar el archivo " + Error.Message, Error);
                            }
                        }
                    }
                    catch (Exception Error)
                    {
                        throw new System.Exception("Error getting data ConRelClienteObs " + Error.Message, Error);
                    }
                    finally
                    {
                        if (conexion != null) conexion.Close();
                        if (lector != null) lector.Close();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Resends an existing invoice through EnviarFactura. Unlike the other entry points, it
        /// catches every exception and returns IdResult 0. The message is the InnerException's when
        /// one exists, which for the wrapped errors above is the underlying cause, and the
        /// exception's own otherwise.
        /// </summary>
        public ResultEntity GetEnviaFacturaFiscal(long? oClv_Factura)
        {
            ResultEntity result = new ResultEntity();
            try
            {
                long? ident = 0;                
                long? LoClv_FacturaCFD = 0;
                LoClv_FacturaCFD = SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "M");
                // SP_DIMESIEXISTEFACTURADIGITAL always returns a value, so this cast never meets
                // null; zero means no invoice.
                ident = (long)LoClv_FacturaCFD;
                if (ident == 0)
                {
                    result.IdResult = 0;
                    result.Message = "La factura no se puede enviar ya que no cuenta con folio fiscal";
                    return result;
                }

                // Called with the same kind of id that the generation path passes after a
                // successful insert.
                EnviarFactura.EnvioFactura(ident);
                result.IdResult = 1;
                result.Message = "La factura se envió correctamente";
            }
            catch (Exception ex)
            {
                result.IdResult = 0;
                result.Message = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                return result;
            }
            return result;
        }

        /// <summary>
        /// Clears both id fields first, so after a failure they are empty instead of holding the
        /// previous call's values. It then fills them from the procedure's two VarChar(50) outputs;
        /// a NULL output becomes an empty string, because DBNull.ToString returns "".
        /// </summary>
        public void Dime_Aque_Compania_FacturarleMaestro(long? oClv_Factura)
        {
            locID_Compania_Mizart = "";
            locID_Sucursal_Mizart = "";
            using (SqlConnection conexion = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (conexion.State == ConnectionState.Closed) conexion.Open();
                    SqlCommand CMD = new SqlCommand("Dime_Aque_Compania_FacturarleMaestro");
                    CMD.CommandType = CommandType.StoredProcedure;
                    CMD.CommandTimeout = 0;
                    CMD.Connection = conexion;
                    SqlParameter PARAMETRO = null;

                    PARAMETRO = new SqlParameter("@Clv_SessionMaestro", SqlDbType.BigInt);
                    PARAMETRO.Direction = ParameterDirection.Input;
                    PARAMETRO.Value = oClv_Factura;
                    CMD.Parameters.Add(PARAMETRO);

                    SqlParameter PRM_ID_Compania_Mizart = new SqlParameter("@ID_Compania_Mizart", SqlDbType.VarChar, 50);
                    PRM_ID_Compania_Mizart.Direction = ParameterDirection.Output;
                    PRM_ID_Compania_Mizart.Value = 0;
                    CMD.Parameters.Add(PRM_ID_Compania_Mizart);

                    SqlParameter PRM_ID_Sucursal_Mizart = new SqlParameter("@ID_Sucursal_Mizart", SqlDbType.VarChar, 50);
                    PRM_ID_Sucursal_Mizart.Direction = ParameterDirection.Output;
                    PRM_ID_Sucursal_Mizart.Value = "";
                    CMD.Parameters.Add(PRM_ID_Sucursal_Mizart);

                    CMD.ExecuteNonQuery();
                    locID_Compania_Mizart = PRM_ID_Compania_Mizart.Value.ToString();
                    locID_Sucursal_Mizart = PRM_ID_Sucursal_Mizart.Value.ToString();
                }
                catch (Exception Error)
                {
                    log.Llenalog(Error.Source.ToString() + " " + Error.Message);
                    throw new System.Exception("Error Dime_Aque_Compania_FacturarleMaestro" + Error.Message, Error);
                }
                finally { if (conexion != null) conexion.Close(); }
            }
        }

        public void Usp_Ed_DameDatosFacDigMaestro(long? oCLV_FActura, int oCompania)
        {
            GloFORMADEPAGO = "";
            GloCONDICIONESDEPAGO = "";
            GloMOTIVODESCUENTO = "";
            GloMETODODEPAGO = "";
            GloTIPODECOMPROBANTE = "";
            GloPAGOENPARCIALIDADES = "";
            GloLUGAREXPEDICION = "";
            GloREGIMEN = "";
            GloMONEDA = "";
            GloVERSON = "";
            GloTIPOFACTOR = "";
            GloFORMAPAGO = "";
            GloTIPOCAMBIO = "";
            GloUSOCFD = "";
            GloFECHAVIGENCIA = "";
            using (SqlConnection conexion = new SqlConnection(ConnectionString))
            { IDataReader lector=null;
                try
                {
                    if (conexion.State == ConnectionState.Closed) conexion.Open();
                    SqlCommand CMD = new SqlCommand("Usp_Ed_DameDatosFacDigMaestro");
                    CMD.CommandType = CommandType.StoredProcedure;
                    CMD.CommandTimeout = 0;
                    CMD.Connection = conexion;

                    SqlParameter PRM_CLV_SESSION = new SqlParameter("@Clv_SessionMaestro", SqlDbType.BigInt);
                    PRM_CLV_SESSION.Direction = ParameterDirection.Input;
                    PRM_CLV_SESSION.Value = oCLV_FActura;
                    CMD.Parameters.Add(PRM_CLV_SESSION);

                    SqlParameter PRM_IDCOMPANIA = new SqlParameter("@IDCOMPANIA", SqlDbType.Int);
                    PRM_IDCOMPANIA.Direction = ParameterDirection.Input;
                    PRM_IDCOMPANIA.Value = oCompania;
                    CMD.Parameters.Add(PRM_IDCOMPANIA);

                    SqlParameter PRM_FORMADEPAGO = new SqlParameter("@FORMADEPAGO", SqlDbType.VarChar, 250);
                    PRM_FORMADEPAGO.Direction = ParameterDirection.Output;
                    PRM_FORMADEPAGO.Value = "";
                    CMD.Parameters.Add(PRM_FORMADEPAGO);

                    SqlParameter PRM_CONDICIONESDEPAGO = new SqlParameter("@CONDICIONESDEPAGO", SqlDbType.VarChar, 250);
                    PRM_CONDICIONESDEPAGO.Direction = ParameterDirection.Output;
                    PRM_CONDICIONESDEPAGO.Value = "";
                    CMD.Parameters.Add(PRM_CONDICIONESDEPAGO);

                    SqlParameter PRM_MOTIVODESCUENTO = new SqlParameter("@MOTIVODESCUENTO", SqlDbType.VarChar, 250);
                    PRM_MOTIVODESCUENTO.Direction = ParameterDirection.Output;
                    PRM_MOTIVODESCUENTO.Value = "";
                    CMD.Parameters.Add(PRM_MOTIVODESCUENTO);

                    SqlParameter PRM_METODODEPAGO = new SqlParameter("@METODODEPAGO", SqlDbType.VarChar, 250);
                    PRM_METODODEPAGO.Direction = ParameterDirection.Output;
                    PRM_METODODEPAGO.Value = "";
                    CMD.Parameters.Add(PRM_METODODEPAGO);

                    SqlParameter PRM_TIPODECOMPROBANTE = new SqlParameter("@TIPODECOMPROBANTE", SqlDbType.VarChar, 250);
                    PRM_TIPODECOMPROBANTE.Direction = ParameterDirection.Output;
                    PRM_TIPODECOMPROBANTE.Value = "";
                    CMD.Parameters.Add(PRM_TIPODECOMPROBANTE);

                    SqlParameter PRM_PAGOENPARCIALIDADES = new SqlParameter("@PAGOENPARCIALIDADES", SqlDbType.VarChar, 250);
                    PRM_PAGOENPARCIALIDADES.Direction = ParameterDirection.Output;
                    PRM_PAGOENPARCIALIDADES.Value = "";
                    CMD.Parameters.Add(PRM_PAGOENPARCIALIDADES);

                    SqlParameter PRM_LUGAREXPEDICION = new SqlParameter("@LUGAREXPEDICION", SqlDbType.VarChar, 250);
                    PRM_LUGAREXPEDICION.Direction = ParameterDirection.Output;
                    PRM_LUGAREXPEDICION.Value = "";
                    CMD.Parameters.Add(PRM_LUGAREXPEDICION);

                    SqlParameter PRM_REGIMEN = new SqlParameter("@REGIMEN", SqlDbType.VarChar, 400);
                    PRM_REGIMEN.Direction = ParameterDirection.Output;
                    PRM_REGIMEN.Value = "";
                    CMD.Parameters.Add(PRM_REGIMEN);

                    SqlParameter PRM_MONEDA = new SqlParameter("@MONEDA", SqlDbType.VarChar, 15);
                    PRM_MONEDA.Direction = ParameterDirection.Output;
                    PRM_MONEDA.Value = "";
                    CMD.Parameters.Add(PRM_MONEDA);

                    SqlParameter PRM_VERSON = new SqlParameter("@VERSON", SqlDbType.VarChar, 15);
                    PRM_VERSON.Direction = ParameterDirection.Output;
                    PRM_VERSON.Value = "";
                    CMD.Parameters.Add(PRM_VERSON);

                    SqlParameter PRM_NUM_CTA_PAGO = new SqlParameter("@numCtaPago", SqlDbType.VarChar, 4);
                    PRM_NUM_CTA_PAGO.Direction = ParameterDirection.Output;
                    PRM_NUM_CTA_PAGO.Value = "";
                    CMD.Parameters.Add(PRM_NUM_CTA_PAGO);

                    SqlParameter PRM_TIPO_FACTOR = new SqlParameter("@TIPOFACTOR", SqlDbType.VarChar, 4);
                    PRM_TIPO_FACTOR.Direction = ParameterDirection.Output;
                    PRM_TIPO_FACTOR.Value = "";
                    CMD.Parameters.Add(PRM_TIPO_FACTOR);

                    SqlParameter PRM_USO_CFD = new SqlParameter("@USOCFD", SqlDbType.VarChar, 4);
                    PRM_USO_CFD.Direction = ParameterDirection.Output;
                    PRM_USO_CFD.Value = "";
                    CMD.Parameters.Add(PRM_USO_CFD);

                    // The @FECHAFACTURA output is stored in GloFECHAVIGENCIA.
                    SqlParameter PRM_FECHAVIGENCIA = new SqlParameter("@FECHAFACTURA", SqlDbType.VarChar, 20);
                    PRM_FECHAVIGENCIA.Direction = ParameterDirection.Output;
                    PRM_FECHAVIGENCIA.Value = "";
                    CMD.Parameters.Add(PRM_FECHAVIGENCIA);

                    SqlParameter PRM_TIPOCAMBIO = new SqlParameter("@TIPOCAMBIO", SqlDbType.VarChar, 25);
                    PRM_TIPOCAMBIO.Direction = ParameterDirection.Output;
                    PRM_TIPOCAMBIO.Value = "";
                    CMD.Parameters.Add(PRM_TIPOCAMBIO);

                    CMD.ExecuteNonQuery();
                    GloFORMADEPAGO = PRM_FORMADEPAGO.Value.ToString();
                    GloCONDICIONESDEPAGO = PRM_CONDICIONESDEPAGO.Value.ToString();
                    GloMOTIVODESCUENTO = PRM_MOTIVODESCUENTO.Value.ToString();
                    GloMETODODEPAGO = PRM_METODODEPAGO.Value.ToString();
                    GloTIPODECOMPROBANTE = PRM_TIPODECOMPROBANTE.Value.ToString();
                    GloPAGOENPARCIALIDADES = PRM_PAGOENPARCIALIDADES.Value.ToString();
                    GloLUGAREXPEDICION = PRM_LUGAREXPEDICION.Value.ToString();
                    GloREGIMEN = PRM_REGIMEN.Value.ToString();
                    GloMONEDA = PRM_MONEDA.Value.ToString();
                    GloVERSON = PRM_VERSON.Value.ToString();
                    GlonumCtaPago = PRM_NUM_CTA_PAGO.Value.ToString();
                    GloTIPOFACTOR = PRM_TIPO_FACTOR.Value.ToString();
                    GloUSOCFD = PRM_USO_CFD.Value.ToString();
                    GloFECHAVIGENCIA = PRM_FECHAVIGENCIA.Value.ToString();
                    GloTIPOCAMBIO = PRM_TIPOCAMBIO.Value.ToString();
                }
                catch (Exception Error)
                {
                    // Logs, then rethrows with the procedure name; the Glo fields keep whatever
                    // was assigned before the failure.
                    log.Llenalog(Error.Source.ToString() + " " + Error.Message);
                    throw new System.Exception("Error Usp_Ed_DameDatosFacDigMaestro " + Error.Message, Error);
                }
                finally
                {
                    if (conexion != null) conexion.Close();
                    if (lector != null) lector.Close();
                }
            }
        }

        /// <summary>
        /// Records the link between the session key and the CFD id, with a serie of up to five
        /// characters and a one-character type. Errors are rethrown with the procedure name but are
        /// not logged here.
        /// </summary>
        public void UPS_Inserta_Rel_FacturasCFD(long oCLV_FActura, long oClv_FacturaCFD, string oSerie, string oTipo)
        {
            using (SqlConnection conexion = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (conexion.State == ConnectionState.Closed) conexion.Open();
                    SqlCommand CMD = new SqlCommand("UPS_Inserta_Rel_FacturasCFD");
                    CMD.CommandType = CommandType.StoredProcedure;
                    CMD.CommandTimeout = 0;
                    CMD.Connection = conexion;

                    SqlParameter PRM_CLV_SESSION = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    PRM_CLV_SESSION.Direction = ParameterDirection.Input;
                    PRM_CLV_SESSION.Value = oCLV_FActura;
                    CMD.Parameters.Add(PRM_CLV_SESSION);

                    SqlParameter PRM_ID_CFD = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                    PRM_ID_CFD.Direction = ParameterDirection.Input;
                    PRM_ID_CFD.Value = oClv_FacturaCFD;
                    CMD.Parameters.Add(PRM_ID_CFD);

                    SqlParameter PRM_SERIE = new SqlParameter("@Serie", SqlDbType.VarChar, 5);
                    PRM_SERIE.Direction = ParameterDirection.Input;
                    PRM_SERIE.Value = oSerie;
                    CMD.Parameters.Add(PRM_SERIE);

                    SqlParameter PRM_TIPO = new SqlParameter("@tipo", SqlDbType.VarChar, 1);
                    PRM_TIPO.Direction = ParameterDirection.Input;
                    PRM_TIPO.Value = oTipo;
                    CMD.Parameters.Add(PRM_TIPO);

                    CMD.ExecuteNonQuery();
                }
                catch (Exception Error)
                {
                    throw new System.Exception("Error UPS_Inserta_Rel_FacturasCFD" + Error.Message, Error);
                }
                finally { if (conexion != null) conexion.Close(); }
            }
        }

        /// <summary>
        /// Asks BusFacFiscalMaestro for the fiscal ident of a session key through an Int output and
        /// returns it widened to long, never null. The main method treats values above zero as
        /// having fiscal data and uses the same number as the receptor id.
        /// </summary>
        public long? BusFacFiscalOledbMaestro(long? oClv_Factura)
        {
            long Ident = 0;
            using (SqlConnection conexion = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (conexion.State == ConnectionState.Closed) conexion.Open();
                    SqlCommand CMD = new SqlCommand("BusFacFiscalMaestro");
                    CMD.CommandType = CommandType.StoredProcedure;
                    CMD.CommandTimeout = 0;
                    CMD.Connection = conexion;

                    SqlParameter PRM_SESSION = new SqlParameter("@Clv_SessionMaestro", SqlDbType.BigInt);
                    PRM_SESSION.Direction = ParameterDirection.Input;
                    PRM_SESSION.Value = oClv_Factura;
                    CMD.Parameters.Add(PRM_SESSION);

                    SqlParameter PARAMETRO = new SqlParameter("@ident", SqlDbType.Int);
                    PARAMETRO.Direction = ParameterDirection.Output;
                    PARAMETRO.Value = 0;
                    CMD.Parameters.Add(PARAMETRO);

                    CMD.ExecuteNonQuery();
                    // A NULL @ident becomes an empty string here, long.Parse throws, and the catch
                    // logs and wraps the error.
                    Ident = long.Parse(PARAMETRO.Value.ToString());
                }
                catch (Exception Error)
                {
                    log.Llenalog(Error.Source.ToString() + " " + Error.Message);
                    throw new System.Exception("BusFacFiscalMaestro " + Error.Message, Error);
                }
                finally { if (conexion != null) conexion.Close(); }
            }
            return Ident;
        }

        public long? SP_DIMESIEXISTEFACTURADIGITAL(long? oClv_Factura, string oTipoFact)
        {
            long LoClv_FacturaCFD = 0;
            using (SqlConnection conexion = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (conexion.State == ConnectionState.Closed) conexion.Open();
                    SqlCommand CMD = new SqlCommand("SP_DIMESIEXISTEFACTURADIGITAL");
                    CMD.CommandType = CommandType.StoredProcedure;
                    CMD.CommandTimeout = 0;
                    CMD.Connection = conexion;

                    SqlParameter PRM_CLV_FACTURA = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    PRM_CLV_FACTURA.Direction = ParameterDirection.Input;
                    PRM_CLV_FACTURA.Value = oClv_Factura;
                    CMD.Parameters.Add(PRM_CLV_FACTURA);

                    SqlParameter PRM_TIPO_FACT = new SqlParameter("@TipoFact", SqlDbType.VarChar, 10);
                    PRM_TIPO_FACT.Direction = ParameterDirection.Input;
                    PRM_TIPO_FACT.Value = oTipoFact;
                    CMD.Parameters.Add(PRM_TIPO_FACT);

                    SqlParameter PRM_CLV_FACTURACFD = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                    PRM_CLV_FACTURACFD.Direction = ParameterDirection.Output;
                    PRM_CLV_FACTURACFD.Value = 0;
                    CMD.Parameters.Add(PRM_CLV_FACTURACFD);

                    CMD.ExecuteNonQuery();
                    LoClv_FacturaCFD = long.Parse(PRM_CLV_FACTURACFD.Value.ToString());
                }
                catch (Exception Error)
                {
                    // Errors are wrapped with the procedure name, without logging.
                    throw new System.Exception("SP_DIMESIEXISTEFACTURADIGITAL " + Error.Message, Error);
                }
                finally { if (conexion != null) conexion.Close(); }
                return (LoClv_FacturaCFD);
            }
        }

        /// <summary>
        /// Stores a failure note of up to 8000 characters for a key and type. It returns 1 when the
        /// procedure ran and 0 when anything threw, because the catch discards the exception.
        /// </summary>
        public long Inserta_Tbl_FacturasNoGeneradas(long? oCLV_FActura, string oTipo, string LocObs)
        {
            int ident = 0;
            using (SqlConnection conexion = new SqlConnection(ConnectionString))
            {
                try
                {
                    // The connection was just created, so it is always closed at this point and is
                    // opened without a state check.
                    conexion.Open();
                    SqlCommand CMD = new SqlCommand("Inserta_Tbl_FacturasNoGeneradas");
                    CMD.CommandType = CommandType.StoredProcedure;
                    CMD.CommandTimeout = 0;
                    CMD.Connection = conexion;
                    SqlParameter PRM_CLV_FACTURA = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    PRM_CLV_FACTURA.Direction = ParameterDirection.Input;
                    PRM_CLV_FACTURA.Value = oCLV_FActura;
                    CMD.Parameters.Add(PRM_CLV_FACTURA);

                    SqlParameter PRM_TIPO_FACTURA = new SqlParameter("@TipoFact", SqlDbType.VarChar, 10);
                    PRM_TIPO_FACTURA.Direction = ParameterDirection.Input;
                    PRM_TIPO_FACTURA.Value = oTipo;
                    CMD.Parameters.Add(PRM_TIPO_FACTURA);

                    SqlParameter PRM_OBS = new SqlParameter("@Obs", SqlDbType.VarChar, 8000);
                    PRM_OBS.Direction = ParameterDirection.Input;
                    PRM_OBS.Value = LocObs;
                    CMD.Parameters.Add(PRM_OBS);

                    CMD.ExecuteNonQuery();
                    ident = 1;
                    conexion.Close();
                    conexion.Dispose();
                }
                catch (Exception)
                {

                }
                return (ident);
            }
        }

        /// <summary>
        /// Returns the regime description for an id, read from a VarChar(250) output. A NULL output
        /// yields an empty string, and errors are wrapped with the procedure name.
        /// </summary>
        public string Sp_DescripcionRegimen(string oIdRegime)
        {
            string oDescripcion = "";
            using (SqlConnection conexion = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (conexion.State == ConnectionState.Closed) conexion.Open();
                    SqlCommand CMD = new SqlCommand("Sp_DescripcionRegimen");
                    CMD.CommandType = CommandType.StoredProcedure;
                    CMD.CommandTimeout = 0;
                    CMD.Connection = conexion;
                    SqlParameter PRM_ID_REGIME = new SqlParameter("@Id_Regimenfiscal", SqlDbType.VarChar, 50);
                    PRM_ID_REGIME.Direction = ParameterDirection.Input;
                    PRM_ID_REGIME.Value = oIdRegime;
                    CMD.Parameters.Add(PRM_ID_REGIME);
                    SqlParameter PRM_DESCRIPCION = new SqlParameter("@Descripcion", SqlDbType.VarChar, 250);
                    PRM_DESCRIPCION.Direction = ParameterDirection.Output;
                    // The 0 is only the starting value; after execution the procedure's value
                    // replaces it.
                    PRM_DESCRIPCION.Value = 0;
                    CMD.Parameters.Add(PRM_DESCRIPCION);

                    CMD.ExecuteNonQuery();
                    oDescripcion = PRM_DESCRIPCION.Value.ToString();
                }
                catch (Exception Error)
                {
                    throw new System.Exception("Sp_DescripcionRegimen " + Error.Message, Error);
                }
                finally { if (conexion != null) conexion.Close(); }
            }
            return oDescripcion;
        }
        #endregion
    }
}
