/*
 * Re-issues a master invoice as a new digital fiscal document (CFD) that replaces an earlier one,
 * and also prints or sends the CFD already linked to a master invoice.
 * GetGraba_Factura_DigitalMaestro_Refacturacion drives the flow: it checks for a fiscal receiver,
 * finds the issuing company and branch, returns the existing PDF if a CFD already exists, and
 * otherwise reads totals, header data and concept rows into a CFD object. It then inserts the CFD,
 * links it, cancels the replaced invoice, sends the new one and writes its PDF. Each helper opens
 * its own connection, calls one stored procedure and either returns a value or fills the public
 * Glo* and locID_* fields, which the main method reads afterwards. Because those fields live on
 * the instance, two calls on one instance overwrite each other's values. Most helpers rethrow
 * failures wrapped, with the procedure name in the message and the original kept as
 * InnerException.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Globalization;
using softv.BRL;
using softv.Entities;

namespace ZenviRo.functions
{
    public class Graba_Factura_DigitalMaestro_Refacturacion
    {
        /// <summary>
        /// Read once per instance from the NEWSOFTV entry; every helper builds its own
        /// SqlConnection from this string.
        /// </summary>
        private string ConnectionString = ConfigurationManager.ConnectionStrings["NEWSOFTV"].ConnectionString;
        /// <summary>
        /// Parsed when the instance is created, so a missing or non-boolean TimbrePrueba setting
        /// makes construction itself throw. Copied to CFD.EsTimbrePrueba for each new invoice.
        /// </summary>
        private bool TimbrePrueba = bool.Parse(ConfigurationManager.AppSettings["TimbrePrueba"].ToString());
        /// <summary>
        /// Shared by the send step after a new CFD is inserted and by GetEnviaFacturaFiscal; both
        /// pass a CFD key, not a master invoice key.
        /// </summary>
        private EnviarFactura EnviarFactura = new EnviarFactura();
        /// <summary>
        /// Receives the Source and Message of failures caught in the main flow and in several
        /// helpers before they are rethrown.
        /// </summary>
        private Log log = new Log();

        /// <summary>
        /// Filled by Dime_Aque_Compania_FacturarleMaestrotvzac. An empty value or "0" makes the
        /// emitter be prepared without a branch.
        /// </summary>
        public string locID_Sucursal_Mizart = "";
        /// <summary>
        /// Also filled by Dime_Aque_Compania_FacturarleMaestrotvzac. The main method passes it
        /// through int.Parse before reading header data, so an empty or non-numeric value throws
        /// FormatException at that point.
        /// </summary>
        public string locID_Compania_Mizart = "";

        /// <summary>
        /// Header fields are filled from output parameters of Usp_Ed_DameDatosFacDigMaestro and
        /// copied onto the CFD. Each call to Usp_Ed_DameDatosFacDigMaestrotvzac first resets them
        /// to empty.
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
        /// Compared with "USD" to choose CFD.IdMoneda, and also copied as text to CFD.Moneda.
        /// </summary>
        public string GloMONEDA = "";
        public string GloVERSON = "";
        /// <summary>
        /// Key of the CFD inserted by a successful re-issue, parsed from CFD.IdCFD. It drives the
        /// relation insert, the send step and the PDF lookup that follow.
        /// </summary>
        public long GloClv_FacturaCFD = 0;
        /// <summary>
        /// Cleared at the end of the generation branch.
        /// </summary>
        public string GloTxtUlt4DigCheque = "";
        public string GlonumCtaPago = "";
        /// <summary>
        /// Used as TasaOCuota on every tax transfer entry and as FactorIepsTras on IEPS entries.
        /// This is the header value, whatever each row's own TipoFactor column says.
        /// </summary>
        public string GloTIPOFACTOR = "";
        public string GloFORMAPAGO = "";
        public string GloTIPOCAMBIO = "";
        public string GloUSOCFD = "";
        public string GloFECHAVIGENCIA = "";
        /// <summary>
        /// UUID returned for the key passed as Clv_FacturaRefacturacion. It is added to CFD.UUIDRel
        /// and also set as CFD.UUIDRelacionados. A DBNull output becomes an empty string through
        /// ToString.
        /// </summary>
        public string GloUUIDRefacturacion = "";
        /// <summary>
        /// Parsed at construction like TimbrePrueba. When true, a concept's IVA base is its amount
        /// plus its IEPS amount; when false, it is the amount alone.
        /// </summary>
        public bool SumaSubtotalYIeps = bool.Parse(ConfigurationManager.AppSettings["SumaSubtotalYIeps"].ToString());

        /// <summary>
        /// oClv_Factura is the master invoice to issue, and Clv_FacturaRefacturacion is the master
        /// whose invoice is replaced and cancelled. IdResult is -1 when there is no fiscal
        /// receiver, 0 when the library refuses the CFD, and the new CFD key on success. urlReporte
        /// carries the name of the written PDF. On the already-issued path this method sets only
        /// the PDF name and message.
        /// </summary>
        public ResultEntity GetGraba_Factura_DigitalMaestro_Refacturacion(long? oClv_Factura, long? Clv_FacturaRefacturacion)
        {
            ResultEntity r = new ResultEntity();
            long ident = 0;
            string strMensaje = "";
            bool bError = false;

            // BusFacFiscalMaestro yields the receiver id. Zero or less goes straight to the "no
            // fiscal data" result, and nothing else is read.
            ident = (long)BusFacFiscalOledbMaestrotvzac(oClv_Factura);
            if (ident > 0)
            {
                // Must run before the header read, which parses locID_Compania_Mizart, and before
                // the emitter is prepared from both ids.
                Dime_Aque_Compania_FacturarleMaestrotvzac(oClv_Factura);

                long lindigital = 0;
                long linmaestra = 0;
                // A nonzero key means oClv_Factura already has a CFD, and the else branch only
                // writes its PDF. Only this lookup decides which branch runs.
                lindigital = (long)SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "M");
                linmaestra = (long)SP_DIMESIEXISTEFACTURADIGITAL(Clv_FacturaRefacturacion, "M");
                if (lindigital == 0)
                {
                    string locClasificacion = "";
                    string locDescDescuento = "";
                    string locPagoAdelantado = "";
                    string locPuntosGastados = "";
                    string locTipoComprobante = "";
                    string locDescuadre = "";
                    string locClv_Promocion = "";
                    string locPagosFacturacionDetallado = "";
                    string locFecha = "";
                    string tot_impuestosTrasladados = "";
                    SqlConnection cnn = new SqlConnection(ConnectionString);
                    System.Data.IDataReader rd = null;
                    try
                    {
                        if (cnn.State == ConnectionState.Closed) cnn.Open();
                        SqlCommand cmd = new SqlCommand("DameFacDig_Parte_1_Maestro2");
                        cmd.CommandType = CommandType.StoredProcedure;
                        // A CommandTimeout of 0 removes the timeout, so a slow procedure blocks
                        // the call indefinitely. Every command in this class sets it.
                        cmd.CommandTimeout = 0;
                        cmd.Connection = cnn;
                        // With CommandType.StoredProcedure, SqlClient binds parameters by name, so
                        // the order they are added in does not matter.
                        SqlParameter par1 = new SqlParameter("@Clv_FacturaMaestro", SqlDbType.BigInt);
                        par1.Direction = ParameterDirection.Input;
                        par1.Value = oClv_Factura;
                        cmd.Parameters.Add(par1);
                        // The output Money parameters start at 0, and ExecuteNonQuery replaces
                        // them with the procedure's results.
                        SqlParameter par2 = new SqlParameter("@TotalConPuntos", SqlDbType.Money);
                        par2.Direction = ParameterDirection.Output;
                        par2.Value = 0;
                        cmd.Parameters.Add(par2);
                        SqlParameter par3 = new SqlParameter("@SubTotal", SqlDbType.Money);
                        par3.Direction = ParameterDirection.Output;
                        par3.Value = 0;
                        cmd.Parameters.Add(par3);
                        SqlParameter par4 = new SqlParameter("@TotalSinPuntos", SqlDbType.Money);
                        par4.Direction = ParameterDirection.Output;
                        par4.Value = 0;
                        cmd.Parameters.Add(par4);
                        SqlParameter par5 = new SqlParameter("@Descuento", SqlDbType.Money);
                        par5.Direction = ParameterDirection.Output;
                        par5.Value = 0;
                        cmd.Parameters.Add(par5);
                        SqlParameter par6 = new SqlParameter("@iva", SqlDbType.Money);
                        par6.Direction = ParameterDirection.Output;
                        par6.Value = 0;
                        cmd.Parameters.Add(par6);
                        SqlParameter par7 = new SqlParameter("@ieps", SqlDbType.Money);
                        par7.Direction = ParameterDirection.Output;
                        par7.Value = 0;
                        cmd.Parameters.Add(par7);
                        SqlParameter par8 = new SqlParameter("@TasaIva", SqlDbType.Money);
                        par8.Direction = ParameterDirection.Output;
                        par8.Value = 0;
                        cmd.Parameters.Add(par8);
                        SqlParameter par9 = new SqlParameter("@TasaIeps", SqlDbType.Money);
                        par9.Direction = ParameterDirection.Output;
                        par9.Value = 0;
                        cmd.Parameters.Add(par9);
                        SqlParameter par10 = new SqlParameter("@Fecha", SqlDbType.DateTime);
                        par10.Direction = ParameterDirection.Output;
                        par10.Value = 0;
                        cmd.Parameters.Add(par10);
                        SqlParameter par11 = new SqlParameter("@TotalImpuestos", SqlDbType.Money);
                        par11.Direction = ParameterDirection.Output;
                        par11.Value = 0;
                        cmd.Parameters.Add(par11);
                        // A DBNull output turns into "" through ToString. decimal.Parse then
                        // throws, and the catch below wraps that with the procedure name.
                        cmd.ExecuteNonQuery();
                        // Each amount is normalized to two decimals; for example, 1234.5 becomes
                        // "1234.50". The locals map to outputs by position: locDescDescuento holds
                        // @SubTotal, locPagoAdelantado holds @TotalSinPuntos, locPuntosGastados
                        // holds @Descuento, and tot_impuestosTrasladados holds @TotalImpuestos.
                        // These four are the ones copied to the CFD below.
                        locClasificacion = string.Format("{0:0.00}", decimal.Parse(par2.Value.ToString()));
                        locDescDescuento = string.Format("{0:0.00}", decimal.Parse(par3.Value.ToString()));
                        locPagoAdelantado = string.Format("{0:0.00}", decimal.Parse(par4.Value.ToString()));
                        locPuntosGastados = string.Format("{0:0.00}", decimal.Parse(par5.Value.ToString()));
                        locTipoComprobante = string.Format("{0:0.00}", decimal.Parse(par6.Value.ToString()));
                        locDescuadre = string.Format("{0:0.00}", decimal.Parse(par7.Value.ToString()));
                        locClv_Promocion = string.Format("{0:0.00}", decimal.Parse(par8.Value.ToString()));
                        locPagosFacturacionDetallado = string.Format("{0:0.00}", decimal.Parse(par9.Value.ToString()));
                        locFecha = par10.Value.ToString();
                        tot_impuestosTrasladados = string.Format("{0:0.00}", decimal.Parse(par11.Value.ToString()));
                    }
                    catch (Exception ex)
                    {
                        // Logged first, then rethrown with the procedure name so the caller can
                        // tell which step failed.
                        log.Llenalog(ex.Source.ToString() + " " + ex.Message);
                        throw new Exception("DameFacDig_Parte_1_Maestro2 " + ex.Message, ex);
                    }
                    finally
                    {
                        // Runs on success and on failure, so the connection is released before the
                        // next helper opens its own.
                        if (cnn != null) cnn.Close();
                        if (rd != null) rd.Close();
                    }

                    //--Obtiene Datos adicionales de la factura
                    Usp_Ed_DameDatosFacDigMaestrotvzac(oClv_Factura, int.Parse(locID_Compania_Mizart), Clv_FacturaRefacturacion);

                    //--Inicializar CFD
                    BrameLix.BRL.CFD CFD;
                    long lidCliente = 0;
                    // The receiver id from BusFacFiscalMaestro becomes the client id used to
                    // prepare the receptor.
                    lidCliente = (long)ident;
                    // Connection object used by the CFD library, built from the library's default
                    // user and access key. It is passed to every Preparar call and to Insertar.
                    BrameLix.DAL.DAConexion objConexion = new BrameLix.DAL.DAConexion("HL", BrameLix.DAL.DAVariablesSistema.UsuarioDefault, BrameLix.DAL.DAVariablesSistema.ClaveAccesoDefault);

                    CFD = new BrameLix.BRL.CFD();
                    // Inicializar runs before any property is set. The document type is then fixed
                    // to an invoice.
                    CFD.Inicializar();
                    CFD.TipoCFD = BrameLix.BRL.CFD.TiposCFD.Factura;

                    // A branch id is used only when it is non-empty and not "0". For example, "3"
                    // selects the overload that takes a branch, while "" or "0" selects the
                    // company-only overload.
                    if (locID_Sucursal_Mizart.Length > 0 && locID_Sucursal_Mizart != "0")
                    {
                        CFD.PrepararDatosEmisorPorId(objConexion, locID_Compania_Mizart, locID_Sucursal_Mizart, false);
                    }
                    else
                    {
                        CFD.PrepararDatosEmisorPorId(objConexion, locID_Compania_Mizart, false);
                    }

                    // The receptor is looked up by the client id as text. The two trailing
                    // arguments are passed as fixed "1" and "0".
                    CFD.PrepararDatosReceptorPorId(objConexion, lidCliente.ToString(), "1", "0");
                    CFD.EsTimbrePrueba = TimbrePrueba;
                    // Fixes the stamping provider to one enum value of the library.
                    CFD.Timbrador = BrameLix.BRL.CFD.PAC.Finkok;
                    // Comes from the @VERSON output of the header read.
                    CFD.Version = GloVERSON;

                    // The match is exact and case-sensitive: "USD" gives IdMoneda "2", while any
                    // other value, including "" or "usd", gives "1".
                    if (GloMONEDA == "USD")
                    {
                        CFD.IdMoneda = "2";
                    }
                    else
                    {
                        CFD.IdMoneda = "1";
                    }

                    // Header text values are copied unchanged from the header read. SubTotal,
                    // Descuento and Total come from the part-1 outputs @SubTotal, @Descuento and
                    // @TotalSinPuntos.
                    CFD.FormaDePago = GloFORMADEPAGO;
                    CFD.CondicionesDePago = GloCONDICIONESDEPAGO;
                    CFD.SubTotal = locDescDescuento;
                    CFD.Descuento = locPuntosGastados;
                    CFD.MotivoDescuento = GloMOTIVODESCUENTO;
                    CFD.Total = locPagoAdelantado;
                    CFD.MetodoDePago = GloMETODODEPAGO;
                    CFD.TipoDeComprobante = GloTIPODECOMPROBANTE;
                    // The same comprobante value is written to both properties.
                    CFD.TipoComprobante33 = GloTIPODECOMPROBANTE;
                    CFD.PagoEnParcialiades = GloPAGOENPARCIALIDADES;
                    CFD.LugarExpedicion = GloLUGAREXPEDICION;
                    CFD.CuentaPago = GlonumCtaPago;
                    CFD.Moneda = GloMONEDA;

                    // Links the new CFD to the replaced invoice through its UUID, with a fixed
                    // relation type. An empty UUID is still added to the list.
                    CFD.UUIDRel.Add(GloUUIDRefacturacion);
                    CFD.TipoRelacion = "04";
                    CFD.UUIDRelacionados = GloUUIDRefacturacion;

                    CFD.UsoCFDI = GloUSOCFD;
                    // Marks the document as not being a credit note.
                    CFD.EsNotaCredito = "0";
                    CFD.TipoCambio = GloTIPOCAMBIO;

                    // A single regime entry is added with fixed ids "1" and "0". Its text is the
                    // description looked up for GloREGIMEN, not the id itself.
                    BrameLix.BRL.CFDRegimenesFiscales CFDREG = new BrameLix.BRL.CFDRegimenesFiscales();
                    string strregimen = "";
                    strregimen = Sp_DescripcionRegimen(GloREGIMEN);

                    CFDREG.IdRegimen = "1";
                    CFDREG.IdCFD = "0";
                    CFDREG.Regimen = strregimen;

                    CFD.RegimenesFiscales.Add(CFDREG);

                    // Retained taxes are fixed at "0", matching the zero retentions set on each
                    // concept below. The transferred total is the two-decimal @TotalImpuestos.
                    CFD.Impuestos.TotalImpuestosRetenidos = "0";
                    CFD.Impuestos.TotalImpuestosTrasladados = tot_impuestosTrasladados;

                    SqlConnection cnn2 = new SqlConnection(ConnectionString);
                    System.Data.IDataReader rd2 = null;
                    try
                    {
                        if (cnn2.State == ConnectionState.Closed) cnn2.Open();
                        // Plain-text EXEC that takes one parameter. A null oClv_Factura is sent as
                        // DBNull here.
                        string strSQL = "exec DameFacDig_Parte_2_Maestro2 ";
                        SqlCommand cmd = new SqlCommand(strSQL + "@Clv_FacturaMaestro");
                        cmd.CommandTimeout = 0;
                        cmd.Connection = cnn2;
                        SqlParameter parFactura = new SqlParameter("@Clv_FacturaMaestro", SqlDbType.BigInt);
                        parFactura.Value = (object)oClv_Factura ?? DBNull.Value;
                        cmd.Parameters.Add(parFactura);
                        BrameLix.BRL.CFDConceptos oCFDConceptos;
                        BrameLix.BRL.CFDImpuestosTraslados oCFDITraslados;
                        // s numbers the tax transfer entries. Each row reserves two ids, s for IVA
                        // and s+1 for IEPS, then s advances by 2. For example, two rows with both
                        // taxes give IVA "1", IEPS "2", IVA "3", IEPS "4". A row without IEPS
                        // leaves its even id unused.
                        int s = 1;
                        rd2 = cmd.ExecuteReader();
                        while (rd2.Read())
                        {
                            // One concept is made per result row, with columns read by position: 0
                            // quantity, 1 identification number, 2 description, 3 unit value, 4
                            // amount, 5 product/service key, 6 factor type, 7 IVA rate, 8 IVA
                            // amount, 9 IEPS factor, 10 IEPS rate, 11 IEPS amount, 12 unit name,
                            // 13 unit id. Reordering the procedure's columns shifts these values.
                            oCFDConceptos = new BrameLix.BRL.CFDConceptos();
                            oCFDConceptos.Cantidad = rd2[0].ToString();
                            oCFDConceptos.NumeroIdentificacion = rd2[1].ToString();
                            oCFDConceptos.Descripcion = rd2[2].ToString();

                            BrameLix.BRL.CFDConceptos _local1 = oCFDConceptos;
                            // Numeric columns are normalized to two decimals. A DBNull or
                            // non-numeric value makes decimal.Parse throw.
                            _local1.ValorUnitario = string.Format("{0:0.00}", decimal.Parse(rd2[3].ToString()));

                            BrameLix.BRL.CFDConceptos _local2 = oCFDConceptos;
                            _local2.Importe = string.Format("{0:0.00}", decimal.Parse(rd2[4].ToString()));

                            // IVA transfer is switched on for every concept, and the concept-level
                            // discount is always "0".
                            oCFDConceptos.TrasladarIVA = "1";
                            oCFDConceptos.Descuento = "0";
                            oCFDConceptos.idClaveProdServ = rd2[5].ToString();
                            oCFDConceptos.TipoFactor = rd2[6].ToString();
                            
                            BrameLix.BRL.CFDConceptos _local5 = oCFDConceptos;
                            _local5.TasaIVA = string.Format("{0:0.00}", decimal.Parse(rd2[7].ToString()));

                            BrameLix.BRL.CFDConceptos _local7 = oCFDConceptos;
                            _local7.IVATRAS_Importe = string.Format("{0:0.00}", decimal.Parse(rd2[8].ToString()));

                            // A positive IEPS amount in column 11 makes the concept carry IEPS.
                            // Zero or a negative amount takes the else branch.
                            if (double.Parse(rd2[11].ToString()) > 0)
                            {
                                BrameLix.BRL.CFDConceptos _local8 = oCFDConceptos;
                                // The IEPS base is the concept amount from column 4.
                                _local8.BaseIEPS = string.Format("{0:0.00}", decimal.Parse(rd2[4].ToString()));

                                BrameLix.BRL.CFDConceptos _local9 = oCFDConceptos;
                                string loccadena;
                                // For example, an amount of 100.00 with IEPS 8.00 gives BaseIVA
                                // "108.00" when SumaSubtotalYIeps is true and "100.00" when it is
                                // false.
                                if (!SumaSubtotalYIeps)
                                {
                                    // Parsing, printing and parsing again gives the same value as
                                    // a single parse of column 4.
                                    loccadena = string.Format("{0:0.00}", decimal.Parse(decimal.Parse(rd2[4].ToString()).ToString()));
                                }
                                else
                                {
                                    loccadena = string.Format("{0:0.00}", decimal.Parse(decimal.Parse(rd2[4].ToString()).ToString()) + decimal.Parse(rd2[11].ToString()));
                                }
                                _local9.BaseIVA = loccadena;

                                BrameLix.BRL.CFDConceptos _local10 = oCFDConceptos;
                                _local10.IEPSTRAS_Importe = string.Format("{0:0.00}", decimal.Parse(rd2[11].ToString()));

                                BrameLix.BRL.CFDConceptos _local11 = oCFDConceptos;
                                _local11.TasaIEPS = string.Format("{0:0.00}", decimal.Parse(rd2[10].ToString()));

                                // The IEPS factor is copied as raw text, without the two-decimal
                                // formatting.
                                oCFDConceptos.FactorIEPS = rd2[9].ToString();
                                oCFDConceptos.TrasladarIEPS = "1";
                            }
                            else
                            {
                                // Without IEPS, the IEPS base and amount are "0" and the IVA base
                                // is the plain amount.
                                oCFDConceptos.BaseIEPS = "0";
                                BrameLix.BRL.CFDConceptos _local12 = oCFDConceptos;
                                _local12.BaseIVA = string.Format("{0:0.00}", decimal.Parse(rd2[4].ToString()));

                                oCFDConceptos.IEPSTRAS_Importe = "0";
                                oCFDConceptos.TrasladarIEPS = "0";
                            }

                            // Column 13 supplies the unit id and column 12 the unit name.
                            oCFDConceptos.idUnidadMedida = rd2[13].ToString();
                            oCFDConceptos.UnidadMedida = rd2[12].ToString();
                            // Retained IVA and ISR amounts are zero for every concept.
                            oCFDConceptos.IVARET_Importe = "0";
                            oCFDConceptos.ISRRET_Importe = "0";

                            // An IVA transfer entry is added only when the row's IVA amount is
                            // positive, so a row with 0 IVA adds none.
                            if (double.Parse(rd2[8].ToString()) > 0)
                            {
                                oCFDITraslados = new BrameLix.BRL.CFDImpuestosTraslados();
                                oCFDITraslados.IdRegistroTraslado = s.ToString();
                                oCFDITraslados.Impuesto = "IVA";

                                BrameLix.BRL.CFDImpuestosTraslados _local13 = oCFDITraslados;
                                _local13.Importe = string.Format("{0:0.00}", decimal.Parse(rd2[8].ToString()));

                                BrameLix.BRL.CFDImpuestosTraslados _local14 = oCFDITraslados;
                                _local14.Tasa = string.Format("{0:0.00}", decimal.Parse(rd2[7].ToString()));

                                // The rate-or-quota type comes from the header's GloTIPOFACTOR
                                // rather than from column 6.
                                oCFDITraslados.TasaOCuota = GloTIPOFACTOR;
                                oCFDITraslados.IEPSTRAS_Importe = "0";
                                oCFDITraslados.IVATRAS_Importe = "0";
                                // Entries are appended per row and never merged, so two rows with
                                // the same rate produce two separate entries.
                                CFD.Impuestos.Traslados.Add(oCFDITraslados);
                            }

                            // Uses the same positive-IEPS test as the concept above, so a concept
                            // carrying IEPS always has a matching entry here.
                            if (double.Parse(rd2[11].ToString()) > 0)
                            {
                                oCFDITraslados = new BrameLix.BRL.CFDImpuestosTraslados();
                                oCFDITraslados.IdRegistroTraslado = (s + 1).ToString();
                                oCFDITraslados.Impuesto = "IEPS";

                                BrameLix.BRL.CFDImpuestosTraslados _local15 = oCFDITraslados;
                                _local15.Importe = string.Format("{0:0.00}", decimal.Parse(rd2[11].ToString()));

                                BrameLix.BRL.CFDImpuestosTraslados _local16 = oCFDITraslados;
                                _local16.Tasa = string.Format("{0:0.00}", decimal.Parse(rd2[10].ToString()));

                                oCFDITraslados.TasaOCuota = GloTIPOFACTOR;
                                oCFDITraslados.FactorIepsTras = GloTIPOFACTOR;
                                oCFDITraslados.IEPSTRAS_Importe = "0";
                                oCFDITraslados.IVATRAS_Importe = "0";
                                CFD.Impuestos.Traslados.Add(oCFDITraslados);
                            }

                            oCFDConceptos.RetenerIVA = "0";
                            oCFDConceptos.RetenerISR = "0";
                            // The concept is appended after its tax entries. Its position in
                            // CFD.Conceptos follows the row order of the result.
                            CFD.Conceptos.Add(oCFDConceptos);
                            // Advances past the two ids this row reserved, whether or not it used
                            // them.
                            s = s + 2;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while building concepts aborts the whole re-issue. The
                        // earlier invoice is not cancelled on this path.
                        log.Llenalog(ex.Source.ToString() + " " + ex.Message);
                        throw new Exception("DameFacDig_Parte_2_Maestro2 " + ex.Message, ex);
                    }
                    finally
                    {
                        if (cnn2 != null) cnn2.Close();
                        if (rd2 != null) rd2.Close();
                    }

                    // Resets the error state right before insertion, so the send step depends only
                    // on the outcome below.
                    bError = false;
                    strMensaje = "";

                    //--INSERTA FACTURA DIGITAL
                    try
                    {
                        // Insertar persists the CFD through the library, with fixed flag
                        // arguments. False means it was refused and its reasons are in
                        // MensajesSistema.
                        if (!CFD.Insertar(objConexion, true, false, false))
                        {
                            // The return inside the loop ends the method after its first pass, so
                            // only the first message is recorded and returned.
                            foreach (BrameLix.DAL.DAMensajesSistema.RegistroMensaje locMenerror in CFD.MensajesSistema.ListaMensajes)
                            {
                                strMensaje = locMenerror.TextoMensaje + " " + locMenerror.Contexto;
                                // Stores the reason with tipo "M". That helper swallows its own
                                // failures, so the error result below is returned either way.
                                Inserta_Tbl_FacturasNoGeneradas(oClv_Factura, "M", strMensaje);
                                r.IdResult = 0;
                                bError = true;
                                r.Message = "Error al generar la factura fiscal";
                                // Returning here skips the relation, the cancellation of the
                                // replaced invoice, the send step and the PDF.
                                return r;
                            }
                        }
                        else
                        {
                            GloClv_FacturaCFD = 0;
                            // IdCFD is parsed as a long. A non-numeric value throws and reaches
                            // the catch below before anything is linked or cancelled.
                            GloClv_FacturaCFD = long.Parse(CFD.IdCFD);
                            r.IdResult = GloClv_FacturaCFD;
                            // Records the link between the master invoice and the new CFD, with an
                            // empty serie and tipo "M".
                            UPS_Inserta_Rel_FacturasCFD((long)oClv_Factura, GloClv_FacturaCFD, "", "M");
                            // The earlier invoice is cancelled only once the new CFD is inserted.
                            DBFuncion dBFuncion = new DBFuncion();
                            // The replaced master key is first cancelled through
                            // CANCELA_FACTURASMAESTRA_PRINCIPAL, then passed to the CFD-level
                            // cancellation with tipo "M".
                            dBFuncion.agregarParametro("@ClvFacturaMaestro", SqlDbType.BigInt, Clv_FacturaRefacturacion);
                            dBFuncion.consultaSinRetorno("CANCELA_FACTURASMAESTRA_PRINCIPAL");
                            Cancelacion_Factura_CFDMaestro cancelacion_Factura = new Cancelacion_Factura_CFDMaestro();
                            cancelacion_Factura.GetCancelacion_Factura_CFDMaestro(Clv_FacturaRefacturacion, "M", "");
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Llenalog(ex.Source.ToString() + " " + ex.Message);
                        // Exceptions from the insert, the relation and both cancellation calls all
                        // arrive here under this prefix. If the failure comes after the insert,
                        // the new CFD already exists and is already related.
                        throw new Exception("Inserta_Tbl_FacturasNoGeneradas " + ex.Message, ex);
                    }

                    //--ENVIAR
                    if (GloClv_FacturaCFD > 0 && bError == false)
                    {
                        EnviarFactura.EnvioFactura(GloClv_FacturaCFD);
                    }

                    //--IMPRIME PDF
                    SqlConnection cnn3 = new SqlConnection(ConnectionString);
                    // PDFs are written under the application's base directory, in a Reportes
                    // folder that must already exist.
                    string lopath = AppDomain.CurrentDomain.BaseDirectory;
                    System.Data.IDataReader rdPDF = null;
                    try
                    {
                        if (cnn3.State == ConnectionState.Closed) cnn3.Open();
                        // ObtienePDFFacturaFiscal returns rows whose first column holds the PDF
                        // bytes for the given CFD key.
                        SqlCommand cmd = new SqlCommand("EXEC ObtienePDFFacturaFiscal @Clv_FacturaCFD");
                        cmd.CommandTimeout = 0;
                        cmd.Connection = cnn3;
                        SqlParameter parPDF = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                        parPDF.Value = GloClv_FacturaCFD;
                        cmd.Parameters.Add(parPDF);
                        rdPDF = cmd.ExecuteReader();
                        // Each row writes its own file under a fresh GUID name, and urlReporte
                        // keeps the name of the last file written. Zero rows leave urlReporte
                        // unset.
                        while (rdPDF.Read())
                        {
                            try
                            {
                                string sNomFilePDF = Guid.NewGuid().ToString() + ".pdf";
                                string sPathFilePDF = lopath + "/Reportes/" + sNomFilePDF;
                                // The cast to byte[] throws when the column is DBNull. In this
                                // branch that is swallowed together with any write failure.
                                byte[] b = (byte[])rdPDF[0];
                                // OpenOrCreate with a new GUID name always creates a new file. The
                                // stream is closed explicitly after the write.
                                FileStream fs = new FileStream(sPathFilePDF, FileMode.OpenOrCreate);
                                fs.Write(b, 0, b.Length);
                                fs.Close();
                                r.urlReporte = sNomFilePDF;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures opening or running the PDF query surface with this prefix.
                        // Write failures inside the loop are swallowed here, so a missing Reportes
                        // folder still returns the new CFD key, just without urlReporte.
                        throw new Exception("Error getting data ConRelClienteObs " + ex.Message, ex);
                    }
                    finally
                    {
                        if (cnn3 != null) cnn3.Close();
                        if (rdPDF != null) rdPDF.Close();
                    }

                    GloTxtUlt4DigCheque = "";
                    // Sets the current thread's culture to es-MX with a dd/MM/yyyy short date.
                    // This affects later number and date formatting and parsing on the same
                    // thread, and it runs only after a new CFD is generated.
                    CultureInfo ci = new CultureInfo("es-MX");
                    ci.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                    Thread.CurrentThread.CurrentCulture = ci;
                }
                else
                {
                    //--Imprime la factura digital ya existente
                    SqlConnection cnn3 = new SqlConnection(ConnectionString);
                    // Same PDF query as the generation branch, keyed by the existing CFD from
                    // lindigital. Here write failures are rethrown rather than swallowed.
                    string lopath = AppDomain.CurrentDomain.BaseDirectory;
                    System.Data.IDataReader rdPDF = null;
                    try
                    {
                        if (cnn3.State == ConnectionState.Closed) cnn3.Open();
                        SqlCommand cmd = new SqlCommand("EXEC ObtienePDFFacturaFiscal @Clv_FacturaCFD");
                        cmd.CommandTimeout = 0;
                        cmd.Connection = cnn3;
                        SqlParameter parPDF = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                        parPDF.Value = lindigital;
                        cmd.Parameters.Add(parPDF);
                        rdPDF = cmd.ExecuteReader();
                        while (rdPDF.Read())
                        {
                            try
                            {
                                string sNomFilePDF = Guid.NewGuid().ToString() + ".pdf";
                                string sPathFilePDF = lopath + "/Reportes/" + sNomFilePDF;
                                byte[] b = (byte[])rdPDF[0];
                                FileStream fs = new FileStream(sPathFilePDF, FileMode.OpenOrCreate);
                                fs.Write(b, 0, b.Length);
                                fs.Close();
                                r.urlReporte = sNomFilePDF;
                                // Set inside the loop, so the message appears only when at least
                                // one PDF row was written.
                                r.Message = "La factura fiscal ya existe";
                            }
                            catch (Exception ex)
                            {
                                // The outer catch wraps this again, so the final message carries
                                // both prefixes and the file error sits two levels down.
                                throw new Exception("Error No se pudo generar el archivo " + ex.Message, ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Covers failures to open the connection or run the query, as well as the
                        // rethrown file errors above.
                        throw new Exception("Error getting data ConRelClienteObs " + ex.Message, ex);
                    }
                    finally
                    {
                        if (cnn3 != null) cnn3.Close();
                        if (rdPDF != null) rdPDF.Close();
                    }
                }
            }
            else
            {
                // Reached when BusFacFiscalMaestro returns no positive id. No database writes
                // happen on this path.
                r.IdResult = -1;
                r.Message = "El contrato maestro no tiene datos fiscales";
            }
            return r;
        }

        /// <summary>
        /// Writes the PDF of the CFD linked to a master invoice with tipo "M". IdResult is 0 when
        /// there is no CFD and 1 once a file is written.
        /// </summary>
        public ResultEntity GetImprimeFacturaFiscal(long? oClv_Factura)
        {
            long ClvFactura = 0;
            ResultEntity response = new ResultEntity();

            // A key of 0 from the lookup means no digital invoice exists, and the method returns
            // before any file work.
            ClvFactura = (long)SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "M");
            if (ClvFactura == 0)
            {
                response.IdResult = 0;
                response.Message = "La factura no se puede imprimir ya que no cuenta con folio fiscal";
                return response;
            }

            SqlConnection cnn3 = new SqlConnection(ConnectionString);
            string lopath = AppDomain.CurrentDomain.BaseDirectory;
            System.Data.IDataReader rdPDF = null;
            try
            {
                if (cnn3.State == ConnectionState.Closed) cnn3.Open();
                SqlCommand cmd = new SqlCommand("EXEC ObtienePDFFacturaFiscal @Clv_FacturaCFD");
                cmd.CommandTimeout = 0;
                cmd.Connection = cnn3;
                SqlParameter parPDF = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                parPDF.Value = ClvFactura;
                cmd.Parameters.Add(parPDF);
                rdPDF = cmd.ExecuteReader();
                // If the query returns no rows, none of IdResult, urlReporte or Message is set
                // past this point.
                while (rdPDF.Read())
                {
                    try
                    {
                        string sNomFilePDF = Guid.NewGuid().ToString() + ".pdf";
                        string sPathFilePDF = lopath + "/Reportes/" + sNomFilePDF;
                        byte[] b = (byte[])rdPDF[0];
                        FileStream fs = new FileStream(sPathFilePDF, FileMode.OpenOrCreate);
                        fs.Write(b, 0, b.Length);
                        fs.Close();
                        // Set per written row, so with several rows the last file name wins.
                        response.IdResult = 1L;
                        response.urlReporte = sNomFilePDF;
                        response.Message = "La factura se imprimio correctamente";
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error No se pudo generar el archivo " + ex.Message, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // File errors rethrown above are wrapped again here, so the caller sees both
                // prefixes.
                throw new Exception("Error getting data ConRelClienteObs " + ex.Message, ex);
            }
            finally
            {
                if (cnn3 != null) cnn3.Close();
                if (rdPDF != null) rdPDF.Close();
            }

            return response;
        }

        /// <summary>
        /// Sends the CFD linked to a master invoice. Failures inside the try come back as IdResult
        /// 0 with a message instead of propagating.
        /// </summary>
        public ResultEntity GetEnviaFacturaFiscal(long? oClv_Factura)
        {
            ResultEntity response = new ResultEntity();
            try
            {
                long ClvFactura = 0;
                // The lookup uses tipo "M", as the print and re-issue paths do.
                ClvFactura = (long)SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "M");
                if (ClvFactura == 0)
                {
                    response.IdResult = 0;
                    response.Message = "La factura no se puede enviar ya que no cuenta con folio fiscal";
                    return response;
                }
                // Receives the CFD key from the lookup, not the master invoice key.
                EnviarFactura.EnvioFactura(ClvFactura);
                response.IdResult = 1;
                response.Message = "La factura se envió correctamente";
            }
            catch (Exception ex)
            {
                response.IdResult = 0;
                // The message comes from the inner exception, which the helpers in this class
                // attach when they rethrow, or from the exception itself when it has none.
                response.Message = (ex.InnerException ?? ex).Message;
                return response;
            }
            return response;
        }

        /// <summary>
        /// Resets both ids to empty, then fills them from the two VarChar(50) outputs of
        /// Dime_Aque_Compania_FacturarleMaestro. On failure it logs and rethrows, leaving both ids
        /// empty.
        /// </summary>
        public void Dime_Aque_Compania_FacturarleMaestrotvzac(long? oClv_Factura)
        {
            locID_Compania_Mizart = "";
            locID_Sucursal_Mizart = "";
            SqlConnection cnn = new SqlConnection(ConnectionString);
            try
            {
                if (cnn.State == ConnectionState.Closed) cnn.Open();
                SqlCommand cmd = new SqlCommand("Dime_Aque_Compania_FacturarleMaestro");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 0;
                cmd.Connection = cnn;
                SqlParameter par1 = new SqlParameter("@Clv_FacturaMaestro", SqlDbType.BigInt);
                par1.Direction = ParameterDirection.Input;
                par1.Value = oClv_Factura;
                cmd.Parameters.Add(par1);
                SqlParameter par2 = new SqlParameter("@ID_Compania_Mizart", SqlDbType.VarChar, 50);
                par2.Direction = ParameterDirection.Output;
                // The initial value is only a placeholder; the procedure's output replaces it.
                par2.Value = 0;
                cmd.Parameters.Add(par2);
                SqlParameter par3 = new SqlParameter("@ID_Sucursal_Mizart", SqlDbType.VarChar, 50);
                par3.Direction = ParameterDirection.Output;
                par3.Value = "";
                cmd.Parameters.Add(par3);
                cmd.ExecuteNonQuery();
                // A DBNull output becomes "" here, which later makes the company id fail int.Parse
                // and selects the company-only emitter overload.
                locID_Compania_Mizart = par2.Value.ToString();
                locID_Sucursal_Mizart = par3.Value.ToString();
            }
            catch (Exception ex)
            {
                log.Llenalog(ex.Source.ToString() + " " + ex.Message);
                throw new Exception("Error Dime_Aque_Compania_FacturarleMaestro" + ex.Message, ex);
            }
            finally
            {
                if (cnn != null) cnn.Close();
            }
        }

        /// <summary>
        /// Clears every header field, then runs Usp_Ed_DameDatosFacDigMaestro for the invoice, the
        /// company and the replaced master. The caller reads the outputs from the Glo* fields
        /// afterwards.
        /// </summary>
        public void Usp_Ed_DameDatosFacDigMaestrotvzac(long? oCLV_FActura, int oCompania, long? Clv_FacturaMaestroRefacturacion)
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
            // Cleared with the rest, so a CFD built after a failed read never carries the previous
            // call's relation UUID.
            GloUUIDRefacturacion = "";
            SqlConnection cnn = new SqlConnection(ConnectionString);
            System.Data.IDataReader reader = null;
            
            try
            {
                if (cnn.State == ConnectionState.Closed) cnn.Open();
                SqlCommand cmd = new SqlCommand("Usp_Ed_DameDatosFacDigMaestro");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 0;
                cmd.Connection = cnn;
                
                SqlParameter par1 = new SqlParameter("@CLV_FACTURA", SqlDbType.BigInt);
                par1.Direction = ParameterDirection.Input;
                par1.Value = oCLV_FActura;
                cmd.Parameters.Add(par1);
                
                SqlParameter par2 = new SqlParameter("@IDCOMPANIA", SqlDbType.Int);
                par2.Direction = ParameterDirection.Input;
                par2.Value = oCompania;
                cmd.Parameters.Add(par2);
                
                SqlParameter par3 = new SqlParameter("@FORMADEPAGO", SqlDbType.VarChar, 250);
                par3.Direction = ParameterDirection.Output;
                par3.Value = "";
                cmd.Parameters.Add(par3);
                
                SqlParameter par4 = new SqlParameter("@CONDICIONESDEPAGO", SqlDbType.VarChar, 250);
                par4.Direction = ParameterDirection.Output;
                par4.Value = "";
                cmd.Parameters.Add(par4);
                
                SqlParameter par5 = new SqlParameter("@MOTIVODESCUENTO", SqlDbType.VarChar, 250);
                par5.Direction = ParameterDirection.Output;
                par5.Value = "";
                cmd.Parameters.Add(par5);
                
                SqlParameter par6 = new SqlParameter("@METODODEPAGO", SqlDbType.VarChar, 250);
                par6.Direction = ParameterDirection.Output;
                par6.Value = "";
                cmd.Parameters.Add(par6);
                
                SqlParameter par7 = new SqlParameter("@TIPODECOMPROBANTE", SqlDbType.VarChar, 250);
                par7.Direction = ParameterDirection.Output;
                par7.Value = "";
                cmd.Parameters.Add(par7);
                
                SqlParameter par8 = new SqlParameter("@PAGOENPARCIALIDADES", SqlDbType.VarChar, 250);
                par8.Direction = ParameterDirection.Output;
                par8.Value = "";
                cmd.Parameters.Add(par8);
                
                SqlParameter par9 = new SqlParameter("@LUGAREXPEDICION", SqlDbType.VarChar, 250);
                par9.Direction = ParameterDirection.Output;
                par9.Value = "";
                cmd.Parameters.Add(par9);
                
                SqlParameter par10 = new SqlParameter("@REGIMEN", SqlDbType.VarChar, 400);
                par10.Direction = ParameterDirection.Output;
                par10.Value = "";
                cmd.Parameters.Add(par10);
                
                SqlParameter par11 = new SqlParameter("@MONEDA", SqlDbType.VarChar, 15);
                par11.Direction = ParameterDirection.Output;
                par11.Value = "";
                cmd.Parameters.Add(par11);
                
                SqlParameter par12 = new SqlParameter("@VERSON", SqlDbType.VarChar, 15);
                par12.Direction = ParameterDirection.Output;
                par12.Value = "";
                cmd.Parameters.Add(par12);
                
                SqlParameter par13 = new SqlParameter("@numCtaPago", SqlDbType.VarChar, 4);
                par13.Direction = ParameterDirection.Output;
                par13.Value = "";
                cmd.Parameters.Add(par13);
                
                SqlParameter par14 = new SqlParameter("@TIPOFACTOR", SqlDbType.VarChar, 4);
                par14.Direction = ParameterDirection.Output;
                par14.Value = "";
                cmd.Parameters.Add(par14);
                
                SqlParameter par15 = new SqlParameter("@USOCFD", SqlDbType.VarChar, 4);
                par15.Direction = ParameterDirection.Output;
                par15.Value = "";
                cmd.Parameters.Add(par15);
                
                SqlParameter par16 = new SqlParameter("@FECHAFACTURA", SqlDbType.VarChar, 20);
                par16.Direction = ParameterDirection.Output;
                par16.Value = "";
                cmd.Parameters.Add(par16);
                
                SqlParameter par17 = new SqlParameter("@TIPOCAMBIO", SqlDbType.VarChar, 25);
                par17.Direction = ParameterDirection.Output;
                par17.Value = "";
                cmd.Parameters.Add(par17);
                
                // An input placed among the outputs; binding by name keeps its position
                // irrelevant.
                SqlParameter par18 = new SqlParameter("@Clv_FacturaMaestroRefacturacion", SqlDbType.BigInt);
                par18.Direction = ParameterDirection.Input;
                par18.Value = Clv_FacturaMaestroRefacturacion;
                cmd.Parameters.Add(par18);
                
                // Output carrying the UUID of the invoice being replaced, up to 150 characters.
                SqlParameter par19 = new SqlParameter("@UUIDREFACTURACION", SqlDbType.VarChar, 150);
                par19.Direction = ParameterDirection.Output;
                par19.Value = "";
                cmd.Parameters.Add(par19);
                
                cmd.ExecuteNonQuery();
                
                // Each output is converted with ToString, so a DBNull result is stored as an empty
                // string rather than null.
                GloFORMADEPAGO = par3.Value.ToString();
                GloCONDICIONESDEPAGO = par4.Value.ToString();
                GloMOTIVODESCUENTO = par5.Value.ToString();
                GloMETODODEPAGO = par6.Value.ToString();
                GloTIPODECOMPROBANTE = par7.Value.ToString();
                GloPAGOENPARCIALIDADES = par8.Value.ToString();
                GloLUGAREXPEDICION = par9.Value.ToString();
                GloREGIMEN = par10.Value.ToString();
                GloMONEDA = par11.Value.ToString();
                GloVERSON = par12.Value.ToString();
                GlonumCtaPago = par13.Value.ToString();
                GloTIPOFACTOR = par14.Value.ToString();
                GloUSOCFD = par15.Value.ToString();
                // The @FECHAFACTURA output is stored in GloFECHAVIGENCIA.
                GloFECHAVIGENCIA = par16.Value.ToString();
                GloTIPOCAMBIO = par17.Value.ToString();
                GloUUIDRefacturacion = par19.Value.ToString();
            }
            catch (Exception ex)
            {
                log.Llenalog(ex.Source.ToString() + " " + ex.Message);
                throw new Exception("Error Usp_Ed_DameDatosFacDigMaestro " + ex.Message, ex);
            }
            finally
            {
                if (cnn != null) cnn.Close();
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// Inserts the link between a master invoice and its CFD. The main method calls it with an
        /// empty serie and tipo "M", and failures are rethrown without being logged.
        /// </summary>
        public void UPS_Inserta_Rel_FacturasCFD(long oCLV_FActura, long oClv_FacturaCFD, string oSerie, string oTipo)
        {
            SqlConnection cnn5 = new SqlConnection(ConnectionString);
            try
            {
                if (cnn5.State == ConnectionState.Closed) cnn5.Open();
                SqlCommand cmd = new SqlCommand("UPS_Inserta_Rel_FacturasCFD");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 0;
                cmd.Connection = cnn5;
                SqlParameter par1 = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                par1.Direction = ParameterDirection.Input;
                // The @Serie and @tipo parameters are declared with sizes 5 and 1.
                par1.Value = oCLV_FActura;
                cmd.Parameters.Add(par1);
                SqlParameter par2 = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                par2.Direction = ParameterDirection.Input;
                par2.Value = oClv_FacturaCFD;
                cmd.Parameters.Add(par2);
                SqlParameter par3 = new SqlParameter("@Serie", SqlDbType.VarChar, 5);
                par3.Direction = ParameterDirection.Input;
                par3.Value = oSerie;
                cmd.Parameters.Add(par3);
                SqlParameter par4 = new SqlParameter("@tipo", SqlDbType.VarChar, 1);
                par4.Direction = ParameterDirection.Input;
                par4.Value = oTipo;
                cmd.Parameters.Add(par4);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Error UPS_Inserta_Rel_FacturasCFD" + ex.Message, ex);
            }
            finally
            {
                if (cnn5 != null) cnn5.Close();
            }
        }

        public long? BusFacFiscalOledbMaestrotvzac(long? oClv_Factura)
        {
            long ident = 0;
            SqlConnection cnn = new SqlConnection(ConnectionString);
            try
            {
                if (cnn.State == ConnectionState.Closed) cnn.Open();
                SqlCommand cmd = new SqlCommand("BusFacFiscalMaestro");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 0;
                cmd.Connection = cnn;
                SqlParameter par1 = new SqlParameter("@Clv_FacturaMaestro", SqlDbType.BigInt);
                par1.Direction = ParameterDirection.Input;
                par1.Value = oClv_Factura;
                cmd.Parameters.Add(par1);
                SqlParameter par2 = new SqlParameter("@ident", SqlDbType.Int);
                par2.Direction = ParameterDirection.Output;
                par2.Value = 0;
                cmd.Parameters.Add(par2);
                cmd.ExecuteNonQuery();
                // @ident is an Int output. A DBNull result gives "" and long.Parse throws, which
                // is logged and wrapped below.
                ident = long.Parse(par2.Value.ToString());
            }
            catch (Exception ex)
            {
                log.Llenalog(ex.Source.ToString() + " " + ex.Message);
                throw new Exception("BusFacFiscalMaestro " + ex.Message, ex);
            }
            finally
            {
                if (cnn != null) cnn.Close();
            }
            return ident;
        }

        /// <summary>
        /// Returns the CFD key linked to oClv_Factura for the given invoice type. Callers treat 0
        /// as "no digital invoice". Failures are wrapped without being logged.
        /// </summary>
        public long? SP_DIMESIEXISTEFACTURADIGITAL(long? oClv_Factura, string oTipoFact)
        {
            long ClvFacturaCFD = 0;
            SqlConnection cnn = new SqlConnection(ConnectionString);
            try
            {
                if (cnn.State == ConnectionState.Closed) cnn.Open();
                SqlCommand cmd = new SqlCommand("SP_DIMESIEXISTEFACTURADIGITAL");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 0;
                cmd.Connection = cnn;
                SqlParameter par1 = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                par1.Direction = ParameterDirection.Input;
                par1.Value = oClv_Factura;
                cmd.Parameters.Add(par1);
                SqlParameter par2 = new SqlParameter("@TipoFact", SqlDbType.VarChar, 10);
                par2.Direction = ParameterDirection.Input;
                par2.Value = oTipoFact;
                cmd.Parameters.Add(par2);
                SqlParameter par3 = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                par3.Direction = ParameterDirection.Output;
                par3.Value = 0;
                cmd.Parameters.Add(par3);
                cmd.ExecuteNonQuery();
                // Parsed through text, so a DBNull output throws FormatException instead of
                // returning 0.
                ClvFacturaCFD = long.Parse(par3.Value.ToString());
            }
            catch (Exception ex)
            {
                throw new Exception("SP_DIMESIEXISTEFACTURADIGITAL " + ex.Message, ex);
            }
            finally
            {
                if (cnn != null) cnn.Close();
            }
            return ClvFacturaCFD;
        }

        /// <summary>
        /// Records why a CFD was not generated. It returns 1 on success and 0 on any failure,
        /// because the empty catch swallows every exception.
        /// </summary>
        public long Inserta_Tbl_FacturasNoGeneradas(long? oCLV_FActura, string oTipo, string LocObs)
        {
            long Res = 0;
            using (SqlConnection cnn = new SqlConnection(ConnectionString))
            {
                try
                {
                    cnn.Open();
                    SqlCommand cmdInForest = new SqlCommand("Inserta_Tbl_FacturasNoGeneradas");
                    cmdInForest.CommandType = CommandType.StoredProcedure;
                    cmdInForest.CommandTimeout = 0;
                    cmdInForest.Connection = cnn;
                    SqlParameter prmForest1 = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    prmForest1.Direction = ParameterDirection.Input;
                    prmForest1.Value = oCLV_FActura;
                    cmdInForest.Parameters.Add(prmForest1);
                    SqlParameter prmForest2 = new SqlParameter("@TipoFact", SqlDbType.VarChar, 10);
                    prmForest2.Direction = ParameterDirection.Input;
                    prmForest2.Value = oTipo;
                    cmdInForest.Parameters.Add(prmForest2);
                    // The reason text is declared with a size of 8000 characters.
                    SqlParameter prmForest3 = new SqlParameter("@Obs", SqlDbType.VarChar, 8000);
                    prmForest3.Direction = ParameterDirection.Input;
                    prmForest3.Value = LocObs;
                    cmdInForest.Parameters.Add(prmForest3);
                    cmdInForest.ExecuteNonQuery();
                    Res = 1;
                    cnn.Close();
                    cnn.Dispose();
                }
                catch (Exception)
                {
                }
                // The using block disposes the connection on the failure path too, where the
                // explicit Close and Dispose above are skipped.
                return Res;
            }
        }

        /// <summary>
        /// Maps a fiscal regime id to its description text, which becomes the Regimen of the single
        /// regime entry on the CFD.
        /// </summary>
        public string Sp_DescripcionRegimen(string oIdRegime)
        {
            string locDescripcion = "";
            SqlConnection cnn = new SqlConnection(ConnectionString);
            try
            {
                if (cnn.State == ConnectionState.Closed) cnn.Open();
                SqlCommand cmd = new SqlCommand("Sp_DescripcionRegimen");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 0;
                cmd.Connection = cnn;
                SqlParameter par1 = new SqlParameter("@Id_Regimenfiscal", SqlDbType.VarChar, 50);
                par1.Direction = ParameterDirection.Input;
                par1.Value = oIdRegime;
                cmd.Parameters.Add(par1);
                SqlParameter par2 = new SqlParameter("@Descripcion", SqlDbType.VarChar, 250);
                par2.Direction = ParameterDirection.Output;
                // The 0 placeholder is replaced by the procedure's output, and a DBNull result
                // comes back as an empty description.
                par2.Value = 0;
                cmd.Parameters.Add(par2);
                cmd.ExecuteNonQuery();
                locDescripcion = par2.Value.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("Sp_DescripcionRegimen " + ex.Message, ex);
            }
            finally
            {
                if (cnn != null) cnn.Close();
            }
            return locDescripcion;
        }
    }
}
