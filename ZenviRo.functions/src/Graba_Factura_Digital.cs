/*
 * Creates, prints and emails digital tax invoices for a billing record identified by Clv_Factura.
 * It pulls data from stored procedures on the NEWSOFTV database and hands it to the BrameLix CFD
 * object for insertion. GetGraba_Factura_Digital drives the creation path: it checks for fiscal
 * data and resolves the issuing company, then either exports the stored PDF of an existing CFD or
 * builds header, concepts and transferred taxes, inserts the CFD, links it to the billing record,
 * emails it and writes its PDF under Reportes. Most helpers wrap one stored procedure and return
 * its output or store it in the public loc and Glo fields, so Dime_Aque_Compania_Facturarle and
 * Usp_Ed_DameDatosFacDig must run before the CFD is filled.
 */
using BrameLix.BRL;
using BrameLix.DAL;
using Newtonsoft.Json;
using softv.Entities;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Threading;


namespace ZenviRo.functions
{
    /// <summary>
    /// State lives in public instance fields that each creation run overwrites, so two concurrent
    /// calls on the same instance would overwrite each other's company, branch and header values.
    /// </summary>
    public class Graba_Factura_Digital
    {
        /// <summary>
        /// Some helpers write the exception source and message here before rethrowing; the PDF
        /// export blocks and several small lookups rethrow without logging.
        /// </summary>
        ZenviRo.functions.Log log = new ZenviRo.functions.Log();
        /// <summary>
        /// Company and branch ids as text, filled by Dime_Aque_Compania_Facturarle. The company id
        /// later goes through int.Parse for Usp_Ed_DameDatosFacDig, so it must be numeric. The
        /// branch id decides which emitter overload runs: empty or "0" means the company alone.
        /// </summary>
        public string locID_Sucursal_Mizart = "";
        public string locID_Compania_Mizart = "";

        /// <summary>
        /// Header values returned by Usp_Ed_DameDatosFacDig. They are cleared at the start of each
        /// call of that method and copied into the CFD during creation. GloTIPOFACTOR reaches
        /// several places: both CFD factor fields and the TasaOCuota and FactorTraslado of every
        /// transfer entry.
        /// </summary>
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
        /// <summary>
        /// Id of the CFD being worked on. It is set from SP_DIMESIEXISTEFACTURADIGITAL when a CFD
        /// already exists, or from cFD.IdCFD after insertion, and is then used as the key for
        /// ObtienePDFFacturaFiscal.
        /// </summary>
        public long GloClv_FacturaCFD = 0;
        public string GloTxtUlt4DigCheque = "";
        public string GlonumCtaPago = "";
        public string GloTIPOFACTOR = "";
        public string GloFORMAPAGO = "";
        public string GloTIPOCAMBIO = "";
        public string GloUSOCFD = "";
        public string GloFECHAVIGENCIA = "";
        public string GloUUIDSUSTITUCION = "";
        /// <summary>
        /// Read once when the instance is built. When true, the IVA base of a concept with IEPS is
        /// importe plus the IEPS amount instead of importe alone. The setting must exist and parse
        /// as a bool, otherwise constructing the class throws.
        /// </summary>
        public bool SumaSubtotalYIeps = bool.Parse(ConfigurationManager.AppSettings["SumaSubtotalYIeps"].ToString());



        /// <summary>
        /// Every helper opens its own SqlConnection from this string and closes it before
        /// returning, so no SqlConnection is shared between steps.
        /// </summary>
        string ConnectionString = ConfigurationManager.ConnectionStrings["NEWSOFTV"].ConnectionString;

        /// <summary>
        /// Sends a stored CFD by id. It is used right after a new CFD is inserted and by
        /// GetEnviaFacturaFiscal.
        /// </summary>
        private EnviarFactura EnviarFactura = new EnviarFactura();
        /// <summary>
        /// Copied into cFD.EsTimbrePrueba for every new CFD. The same construction rule applies as
        /// for SumaSubtotalYIeps.
        /// </summary>
        private bool TimbrePrueba = bool.Parse(ConfigurationManager.AppSettings["TimbrePrueba"].ToString());

        /// <summary>
        /// The result takes one of three shapes. IdResult is -1 when BusFacFiscal finds no fiscal
        /// data, and 0 with an error message when Insertar fails. Otherwise urlReporte holds the
        /// PDF file name, with IdResult set to the new CFD id, or with an existing-invoice message
        /// when a CFD already existed. Failures in the SQL helpers are thrown, not returned.
        /// </summary>
        public ResultEntity GetGraba_Factura_Digital(long? oClv_Factura)
        {
            long? ReturneBusFacFiscal;
            var result = new ResultEntity();
            // A positive value both confirms that the billing record has fiscal data and serves as
            // the receptor id passed to PrepararDatosReceptorPorId further down.
            ReturneBusFacFiscal = BusFacFiscalOledb(oClv_Factura);
            if (ReturneBusFacFiscal > 0)
            {
                // Runs before anything else so that locID_Compania_Mizart and
                // locID_Sucursal_Mizart are ready for Usp_Ed_DameDatosFacDig and the emitter
                // lookup.
                Dime_Aque_Compania_Facturarle(oClv_Factura);
                long? ReturnSP_DIMESIEXISTEFACTURADIGITAL = 0;
                // The type "N" matches the one passed to UPS_Inserta_Rel_FacturasCFD when a newly
                // created CFD is linked below.
                ReturnSP_DIMESIEXISTEFACTURADIGITAL = SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "N");
                if (ReturnSP_DIMESIEXISTEFACTURADIGITAL > 0)
                {
                    // Kept in the shared field because the existing-invoice branch reads the PDF
                    // by GloClv_FacturaCFD rather than by a local.
                    GloClv_FacturaCFD = (long)ReturnSP_DIMESIEXISTEFACTURADIGITAL;
                }
                // Zero means no CFD is linked yet, so a new one is built. Any other value goes to
                // the else branch, which only exports the stored PDF.
                if (ReturnSP_DIMESIEXISTEFACTURADIGITAL == 0)
                {
                    // Text holders for the Parte_1 outputs, each rewritten as a two-decimal
                    // string. SubTotalCobrado, SubTotalPorCobrar, Descuento and TotalImpuestosT
                    // are parsed again when the CFD header is filled.
                    string Anticipo = "0";
                    string SubTotalCobrado = "0";
                    string SubTotalPorCobrar = "0";
                    string Descuento = "0";
                    string iva = "0";
                    string ieps = "0";
                    string TasaIva = "0";
                    string TasaIeps = "0";
                    string Fecha = "";
                    string TotalImpuestosT = "0";

                    using (SqlConnection connection = new SqlConnection(ConnectionString))
                    {
                        IDataReader reader = null;
                        try
                        {
                            if (connection.State == ConnectionState.Closed) connection.Open();
                            // Totals for the whole billing record come back only through output
                            // parameters. The procedure runs with ExecuteNonQuery and no result
                            // set is read.
                            SqlCommand command = new SqlCommand("DameFacDig_Parte_1");
                            command.CommandType = System.Data.CommandType.StoredProcedure;
                            // A timeout of 0 lets the command wait without limit; every command in
                            // this class uses it.
                            command.CommandTimeout = 0;
                            command.Connection = connection;
                            SqlParameter Clv_Factura = new SqlParameter("@Clv_Factura", System.Data.SqlDbType.BigInt);
                            Clv_Factura.Direction = ParameterDirection.Input;
                            Clv_Factura.Value = oClv_Factura;
                            command.Parameters.Add(Clv_Factura);


                            // @TotalConPuntos is kept in Anticipo. @SubTotal becomes the CFD
                            // subtotal, and @TotalSinPuntos becomes its total and pending balance.
                            SqlParameter Anticipo_B = new SqlParameter("@TotalConPuntos", System.Data.SqlDbType.Money);
                            Anticipo_B.Direction = ParameterDirection.Output;
                            Anticipo_B.Value = 0;
                            command.Parameters.Add(Anticipo_B);


                            SqlParameter SubTotalCobrado_B = new SqlParameter("@SubTotal", System.Data.SqlDbType.Money);
                            SubTotalCobrado_B.Direction = ParameterDirection.Output;
                            SubTotalCobrado_B.Value = 0;
                            command.Parameters.Add(SubTotalCobrado_B);

                            SqlParameter SubTotalPorCobrar_B = new SqlParameter("@TotalSinPuntos", System.Data.SqlDbType.Money);
                            SubTotalPorCobrar_B.Direction = ParameterDirection.Output;
                            SubTotalPorCobrar_B.Value = 0;
                            command.Parameters.Add(SubTotalPorCobrar_B);

                            SqlParameter Descuento_B = new SqlParameter("@Descuento", System.Data.SqlDbType.Money);
                            Descuento_B.Direction = ParameterDirection.Output;
                            Descuento_B.Value = 0;
                            command.Parameters.Add(Descuento_B);


                            SqlParameter iva_B = new SqlParameter("@iva", System.Data.SqlDbType.Money);
                            iva_B.Direction = ParameterDirection.Output;
                            iva_B.Value = 0;
                            command.Parameters.Add(iva_B);

                            SqlParameter ieps_B = new SqlParameter("@ieps", System.Data.SqlDbType.Money);
                            ieps_B.Direction = ParameterDirection.Output;
                            ieps_B.Value = 0;
                            command.Parameters.Add(ieps_B);

                            SqlParameter TasaIva_B = new SqlParameter("@TasaIva", System.Data.SqlDbType.Money);
                            TasaIva_B.Direction = ParameterDirection.Output;
                            TasaIva_B.Value = 0;
                            command.Parameters.Add(TasaIva_B);

                            SqlParameter TasaIeps_B = new SqlParameter("@TasaIeps", System.Data.SqlDbType.Money);
                            TasaIeps_B.Direction = ParameterDirection.Output;
                            TasaIeps_B.Value = 0;
                            command.Parameters.Add(TasaIeps_B);

                            SqlParameter Fecha_B = new SqlParameter("@Fecha", System.Data.SqlDbType.DateTime);
                            Fecha_B.Direction = ParameterDirection.Output;
                            Fecha_B.Value = 0;
                            command.Parameters.Add(Fecha_B);

                            SqlParameter TotalImpuestosT_B = new SqlParameter("@TotalImpuestos", System.Data.SqlDbType.Money);
                            TotalImpuestosT_B.Direction = ParameterDirection.Output;
                            TotalImpuestosT_B.Value = 0;
                            command.Parameters.Add(TotalImpuestosT_B);

                            command.ExecuteNonQuery();

                            // Each Money output is turned to text and parsed back as decimal, both
                            // with the thread's current culture, then fixed to two decimals; for
                            // example 1234.5 becomes "1234.50". A database null cannot be parsed,
                            // so it lands in the catch and is rethrown with the procedure name.
                            Anticipo = decimal.Parse(Anticipo_B.Value.ToString()).ToString("0.00");
                            SubTotalCobrado = decimal.Parse(SubTotalCobrado_B.Value.ToString()).ToString("0.00");
                            SubTotalPorCobrar = decimal.Parse(SubTotalPorCobrar_B.Value.ToString()).ToString("0.00");
                            Descuento = decimal.Parse(Descuento_B.Value.ToString()).ToString("0.00"); 
                            iva = decimal.Parse(iva_B.Value.ToString()).ToString("0.00");
                            ieps = decimal.Parse(ieps_B.Value.ToString()).ToString("0.00");
                            TasaIva = decimal.Parse(TasaIva_B.Value.ToString()).ToString("0.00");
                            TasaIeps = decimal.Parse(TasaIeps_B.Value.ToString()).ToString("0.00"); ;
                            // The date is kept as text in whatever form the current culture gives
                            // it.
                            Fecha = Fecha_B.Value.ToString();
                            TotalImpuestosT = decimal.Parse(TotalImpuestosT_B.Value.ToString()).ToString("0.00");

                        }
                        catch (Exception e)
                        {
                            // The error is logged, then rethrown with the procedure name in front
                            // so the caller can tell which step failed. The original exception
                            // stays as InnerException.
                            log.Llenalog(e.Source.ToString() + " " + e.Message);
                            throw new Exception("DameFacDig_Parte_1 " + e.Message, e);
                        }
                        finally
                        {
                            // Runs whether the procedure succeeded or threw, so the connection is
                            // closed before the rethrown exception leaves the method.
                            if (connection != null) connection.Close();
                            if (reader != null) reader.Close();

                        }
                    }
                    // Needs locID_Compania_Mizart as a number. int.Parse throws on empty or
                    // non-numeric text, which stops the run before any CFD is built.
                    Usp_Ed_DameDatosFacDig(oClv_Factura, int.Parse(locID_Compania_Mizart));
                    CFD cFD = new CFD();
                    long LongClvFisCal = 0;
                    // The BusFacFiscal result is known to be positive here and is reused as the
                    // receptor id.
                    LongClvFisCal = (long)ReturneBusFacFiscal;
                    // The same DAConexion is used for emitter and receptor lookup, for Insertar,
                    // and for the returned IdCFD, so all of them act on one BrameLix connection.
                    DAConexion conexion = new DAConexion("HL", DAVariablesSistema.UsuarioDefault, DAVariablesSistema.ClaveAccesoDefault);
                    cFD = new CFD();
                    // Inicializar runs on the fresh CFD before its type, emitter, receptor and
                    // header values are set.
                    cFD.Inicializar();
                    cFD.TipoCFD = CFD.TiposCFD.Factura;
                    // A branch id other than empty or "0" selects the overload that also takes the
                    // branch; otherwise the emitter is resolved from the company alone.
                    if(locID_Sucursal_Mizart.Length>0 && locID_Sucursal_Mizart !="0")
                    {
                        cFD.PrepararDatosEmisorPorId(conexion, locID_Compania_Mizart, locID_Sucursal_Mizart, false);
                    }
                    else
                    {
                        cFD.PrepararDatosEmisorPorId(conexion, locID_Compania_Mizart, false);
                    }
                    // The receptor is found by the fiscal id from BusFacFiscal, with the other two
                    // arguments fixed.
                    cFD.PrepararDatosReceptorPorId(conexion, LongClvFisCal.ToString(), "1", "0");
                    cFD.EsTimbrePrueba = TimbrePrueba;
                    cFD.Timbrador = CFD.PAC.finkok;
                    cFD.Version = GloVERSON;
                    cFD.IdMoneda = "1";
                    // The invoice date comes from the database through
                    // DAMEFECHADELSERVIDORFACTURADIGITAL rather than from this machine's clock.
                    var Ret_Sp_DAMEFECHADELSERVIDORFACTURADIGITAL = Sp_DAMEFECHADELSERVIDORFACTURADIGITAL();
                    cFD.Fecha = Ret_Sp_DAMEFECHADELSERVIDORFACTURADIGITAL;
                    cFD.FormaDePago = GloFORMADEPAGO;
                    cFD.CondicionesDePago = GloCONDICIONESDEPAGO;
                    // SubTotal and Descuento are written with six decimals, Total and
                    // SaldoPendiente with two. For example a subtotal of "1234.50" becomes
                    // "1234.500000", and a @TotalSinPuntos of "1432.02" fills both Total and
                    // SaldoPendiente as "1432.02".
                    cFD.SubTotal = decimal.Parse(SubTotalCobrado).ToString("0.000000");
                    cFD.Descuento = decimal.Parse(Descuento).ToString("0.000000");
                    cFD.MotivoDescuento = GloMOTIVODESCUENTO;
                    cFD.Total = decimal.Parse(SubTotalPorCobrar).ToString("0.00");
                    cFD.SaldoPendiente = decimal.Parse(SubTotalPorCobrar).ToString("0.00");
                    cFD.MetodoDePago = GloMETODODEPAGO;
                    // The same comprobante type from Usp_Ed_DameDatosFacDig fills both
                    // TipoDeComprobante and TipoComprobante33.
                    cFD.TipoDeComprobante = GloTIPODECOMPROBANTE;
                    cFD.TipoComprobante33 = GloTIPODECOMPROBANTE;
                    cFD.PagoEnParcialiades = GloPAGOENPARCIALIDADES;
                    cFD.LugarExpedicion = GloLUGAREXPEDICION;
                    cFD.CuentaPago = GlonumCtaPago;
                    cFD.Moneda = GloMONEDA;
                    cFD.UsoCFDI = GloUSOCFD;
                    cFD.EsNotaCredito = "0";
                    cFD.TipoCambio = GloTIPOCAMBIO;
                    // One factor value from Usp_Ed_DameDatosFacDig is used for both IEPS and IVA.
                    cFD.FactorIeps = GloTIPOFACTOR;
                    cFD.FactorIva = GloTIPOFACTOR;

                    // A single regime entry is attached, with fixed ids and the description looked
                    // up from GloREGIMEN. The raw regime id is set separately, later, through
                    // cFD.idRegimen.
                    var regimen1 = new CFDRegimenesFiscales();

                    var DescrRegimen = Sp_DescripcionRegimen(GloREGIMEN);

                    regimen1.IdRegimen = "1";
                    regimen1.IdCFD = "0";
                    regimen1.Regimen = DescrRegimen.ToString();
                    cFD.RegimenesFiscales.Add(regimen1);

                    // Retained taxes are set to zero. Transferred taxes take the Parte_1 total
                    // rather than a sum of the transfer entries added below.
                    cFD.Impuestos.TotalImpuestosRetenidos = "0.00";
                    cFD.Impuestos.TotalImpuestosTrasladados = decimal.Parse(TotalImpuestosT).ToString("0.00");


                    using (SqlConnection connection = new SqlConnection(ConnectionString))
                    {
                        IDataReader reader = null;
                        try
                        {
                            if (connection.State == ConnectionState.Closed) connection.Open();
                            // Parte_2 returns one row per concept, read by column position: 0
                            // quantity, 1 identification number, 2 description, 3 unit value, 4
                            // importe, 5 product key, 6 factor type, 7 IVA rate, 8 IVA amount, 9
                            // IEPS factor, 10 IEPS rate, 11 IEPS amount, 12 unit name and 13 unit
                            // id. The procedure's column order must therefore stay the same.
                            SqlCommand command = new SqlCommand("exec DameFacDig_Parte_2 @Clv_Factura");
                            // A null invoice key is sent as DBNull instead of failing the call.
                            command.Parameters.AddWithValue("@Clv_Factura", (object)oClv_Factura ?? DBNull.Value);
                            command.CommandTimeout = 0;
                            command.Connection = connection;
                            CFDConceptos concepto;
                            CFDImpuestosTraslados Traslado;
                            // i numbers the transfer entries across concepts, with two ids kept
                            // per concept: IVA takes i and IEPS takes i+1.
                            int i = 1;
                            reader = command.ExecuteReader();
                            while (reader.Read())
                            {
                                // A new concept object per row. It is added to cFD.Conceptos only
                                // after its taxes and transfers are set.
                                concepto = new CFDConceptos();
                                concepto.Cantidad = reader[0].ToString();
                                concepto.NumeroIdentificacion = reader[1].ToString();
                                concepto.Descripcion = reader[2].ToString();
                                concepto.ValorUnitario = decimal.Parse(reader[3].ToString()).ToString("0.00");
                                concepto.Importe = decimal.Parse(reader[4].ToString()).ToString("0.00");
                                // Every concept is marked to transfer IVA with no concept-level
                                // discount, even when column 8 is zero and no IVA transfer is
                                // added.
                                concepto.TrasladarIVA = "1";
                                concepto.Descuento = "0";
                                concepto.idClaveProdServ = reader[5].ToString();
                                concepto.TipoFactor = reader[6].ToString();
                                concepto.TasaIVA = decimal.Parse(reader[7].ToString()).ToString("0.00");
                                // The IVA amount keeps six decimals, matching the importe of the
                                // IVA transfer built below.
                                concepto.IVATRAS_Importe = decimal.Parse(reader[8].ToString()).ToString("0.000000");
                                concepto.Base = decimal.Parse(reader[4].ToString()).ToString("0.00");

                                // A positive IEPS amount in column 11 switches the concept to
                                // carry IEPS. double.Parse is used only for this comparison; the
                                // stored values come from decimal.Parse.
                                if (double.Parse(reader[11].ToString()) > 0)
                                {
                                    concepto.BaseIEPS = decimal.Parse(reader[4].ToString()).ToString("0.00");
                                    // With SumaSubtotalYIeps false the IVA base is the importe
                                    // alone; with it true the IEPS amount is added first. For an
                                    // importe of 100.00 and IEPS of 8.00 this gives "100.0000" or
                                    // "108.0000".
                                    concepto.BaseIVA = SumaSubtotalYIeps == false
                                            ? decimal.Parse(decimal.Parse(reader[4].ToString()).ToString()).ToString("0.0000")
                                            : decimal.Parse((decimal.Parse(reader[4].ToString()) + decimal.Parse(reader[11].ToString())).ToString()).ToString("0.0000");

                                    // The IEPS amount keeps four decimals while its rate keeps
                                    // two.
                                    concepto.IEPSTRAS_Importe = decimal.Parse(reader[11].ToString()).ToString("0.0000");
                                    concepto.TasaIEPS = decimal.Parse(reader[10].ToString()).ToString("0.00");
                                    concepto.FactorIEPS = reader[9].ToString();
                                    concepto.TrasladarIEPS = "1";
                                }
                                else
                                {
                                    // Without IEPS the IEPS fields are zero and the IVA base is
                                    // simply the importe at four decimals.
                                    concepto.BaseIEPS = "0";
                                    concepto.BaseIVA = decimal.Parse(reader[4].ToString()).ToString("0.0000");
                                    concepto.IEPSTRAS_Importe = "0";
                                    concepto.TrasladarIEPS = "0";

                                }


                                // The unit id comes from column 13 and the unit name from column
                                // 12, the reverse of their order in the row.
                                concepto.idUnidadMedida = reader[13].ToString();
                                concepto.UnidadMedida = reader[12].ToString();
                                // No retained amounts are set on any concept.
                                concepto.IVARET_Importe = "0";
                                concepto.ISRRET_Importe = "0";

                                //Para el nodo CFDI:TRASLADO
                                if (double.Parse(reader[8].ToString()) > 0)
                                {
                                    // An IVA transfer is added only when the concept's IVA amount
                                    // in column 8 is positive. Its amount keeps six decimals, and
                                    // its base follows the same SumaSubtotalYIeps rule as
                                    // concepto.BaseIVA.
                                    Traslado = new CFDImpuestosTraslados();
                                    Traslado.IdRegistroTraslado = i.ToString();
                                    Traslado.Impuesto = "IVA";
                                    Traslado.Importe = decimal.Parse(reader[8].ToString()).ToString("0.000000");
                                    Traslado.Tasa = decimal.Parse(reader[7].ToString()).ToString("0.00");
                                    Traslado.TasaOCuota = GloTIPOFACTOR;
                                    // The per-tax importe fields inside this transfer are set to
                                    // "0", while the IEPS transfer below sets them to empty text.
                                    Traslado.IEPSTRAS_Importe = "0";
                                    Traslado.IVATRAS_Importe = "0";
                                    Traslado.Base = SumaSubtotalYIeps == false
                                        ? decimal.Parse(decimal.Parse(reader[4].ToString()).ToString()).ToString("0.0000")
                                        : decimal.Parse((decimal.Parse(reader[4].ToString()) + decimal.Parse(reader[11].ToString())).ToString()).ToString("0.0000");
                                    Traslado.FactorTraslado = GloTIPOFACTOR;
                                    cFD.Impuestos.Traslados.Add(Traslado);
                                }
                                // An IEPS transfer is added when column 11 is positive, with a
                                // four-decimal amount.
                                if (double.Parse(reader[11].ToString()) > 0)
                                {
                                    Traslado = new CFDImpuestosTraslados();
                                    // Takes the second id of the pair. On the first row i is 1, so
                                    // IVA gets 1 and IEPS gets 2; on the second row i is 3, giving
                                    // 3 and 4. A concept without IEPS leaves its second id unused.
                                    Traslado.IdRegistroTraslado = (i + 1).ToString();
                                    Traslado.Impuesto = "IEPS";
                                    Traslado.Importe = decimal.Parse(reader[11].ToString()).ToString("0.0000");
                                    Traslado.Tasa = decimal.Parse(reader[10].ToString()).ToString("0.00");
                                    Traslado.TasaOCuota = GloTIPOFACTOR;
                                    Traslado.FactorTraslado = GloTIPOFACTOR;
                                    Traslado.FactorIepsTras = GloTIPOFACTOR;
                                    Traslado.IEPSTRAS_Importe = "";
                                    Traslado.IVATRAS_Importe = "";
                                    // The IEPS base is the importe at two decimals, never
                                    // including the IEPS amount, whatever SumaSubtotalYIeps holds.
                                    Traslado.Base = decimal.Parse(reader[4].ToString()).ToString("0.00");
                                    cFD.Impuestos.Traslados.Add(Traslado);
                                }

                                // Retention flags are off for every concept and ObjetoImp is
                                // fixed.
                                concepto.RetenerIVA = "0";
                                concepto.RetenerISR = "0";
                                concepto.ObjetoImp = "02";

                                cFD.Conceptos.Add(concepto);
                                // Advances by two so the next concept's pair of ids does not
                                // overlap this one.
                                i = i + 2;
                            }

                        }
                        catch (Exception e)
                        {
                            log.Llenalog(e.Source.ToString() + " " + e.Message);
                            throw new Exception("DameFacDig_Parte_2 " + e.Message, e);
                        }
                        finally
                        {
                            if (connection != null) connection.Close();
                            if (reader != null) reader.Close();
                        }
                    }

                    bool SalioMalo = false;
                    string MsgError = "";

                    // Exportacion is fixed. The regime id from Usp_Ed_DameDatosFacDig is set next
                    // to the description added earlier.
                    cFD.Exportacion = "01";
                    cFD.idRegimen = GloREGIMEN;
                    bool EsSustitucion = false;
                    // A non-empty substitution UUID marks the CFD as a substitution. The relation
                    // type, the related UUID text and the UUIDRel list are all set, and
                    // EsSustitucion is passed on to Insertar.
                    if (GloUUIDSUSTITUCION.Length > 0)
                    {
                        EsSustitucion = true;
                        cFD.TipoRelacion = "04";
                        cFD.UUIDRelacionados = GloUUIDSUSTITUCION;
                        cFD.UUIDRel.Add(GloUUIDSUSTITUCION);
                    }
                    
                    String json = JsonConvert.SerializeObject(cFD);

                    try
                    {
                        // A false return from Insertar is handled as a failure through
                        // cFD.MensajesSistema.
                        if (!cFD.Insertar(conexion, true, false, EsSustitucion))
                        {
                            foreach (DAMensajesSistema.RegistroMensaje Mensaje in cFD.MensajesSistema.ListaMensajes)
                            {
                                // Only the first message is used. It is saved with type "N" by
                                // Inserta_Tbl_FacturasNoGeneradas, and the method returns IdResult
                                // 0 at once, leaving no link, email or PDF for this invoice.
                                MsgError = Mensaje.TextoMensaje + " " + Mensaje.Contexto;
                                Inserta_Tbl_FacturasNoGeneradas(oClv_Factura, "N", MsgError);
                                result.IdResult = 0;
                                SalioMalo = true;
                                result.Message = "Error al generar la factura fiscal";
                                return result;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception thrown while inserting is logged and rethrown with this
                        // prefix.
                        log.Llenalog(ex.Source.ToString() + " " + ex.Message);
                        throw new Exception("Inserta_Tbl_FacturasNoGeneradas " + ex.Message, ex);
                    }
                    GloClv_FacturaCFD = 0;
                    // The id assigned during insertion arrives as text and becomes both the shared
                    // GloClv_FacturaCFD and the result's IdResult.
                    GloClv_FacturaCFD = long.Parse(cFD.IdCFD);
                    result.IdResult = GloClv_FacturaCFD;
                    // Links the billing record to the new CFD with an empty serie and type "N".
                    // The cast requires oClv_Factura to have a value.
                    UPS_Inserta_Rel_FacturasCFD((long)oClv_Factura, GloClv_FacturaCFD, "", "N");
                    if (GloClv_FacturaCFD > 0 && SalioMalo == false)
                    {
                        // The email goes out only after the link is stored, and only for a
                        // positive id.
                        EnviarFactura.EnvioFactura(GloClv_FacturaCFD);
                    }

                    using (SqlConnection connection = new SqlConnection(ConnectionString))
                    {
                        // PDFs are written as GUID-named files in a Reportes folder under the
                        // application base directory. That folder must already exist, because
                        // FileStream does not create directories.
                        string root = System.AppDomain.CurrentDomain.BaseDirectory;
                        IDataReader reader = null;


                        try
                        {
                            if (connection.State == ConnectionState.Closed) connection.Open();
                            // The same procedure serves both branches and GetImprimeFacturaFiscal;
                            // here it is keyed by the id just inserted.
                            SqlCommand command = new SqlCommand("EXEC ObtienePDFFacturaFiscal @Clv_FacturaCFD");
                            command.Parameters.AddWithValue("@Clv_FacturaCFD", GloClv_FacturaCFD);
                            command.CommandTimeout = 0;
                            command.Connection = connection;
                            reader = command.ExecuteReader();
                            // Each row holds PDF bytes in column 0 and gets its own file.
                            // urlReporte keeps the name of the last file written, without the
                            // folder.
                            while (reader.Read())
                            {
                                // In this branch a failure on one file is caught and the loop
                                // moves on to the next row, so urlReporte may remain unset.
                                try
                                {
                                    // A fresh GUID name for each row keeps the files of different
                                    // rows and calls apart.
                                    var filenam = Guid.NewGuid().ToString() + ".pdf";
                                    var filename = root + "/Reportes/" + filenam;
                                    // The cast to byte[] requires column 0 to hold binary data.
                                    byte[] PDF = (byte[])reader[0];
                                    var fs = new FileStream(filename, FileMode.OpenOrCreate);
                                    fs.Write(PDF, 0, PDF.Length);
                                    fs.Close();
                                    result.urlReporte = filenam;
                                }
                                catch (Exception IncE)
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
                            if (connection != null) connection.Close();
                            if (reader != null) reader.Close();
                        }
                    }

                    // Clears the check-digit field, then makes es-MX with a dd/MM/yyyy short date
                    // the current thread culture. That culture stays in place after the method
                    // returns, so later decimal and date parsing and formatting on this thread,
                    // including the next call's, use it.
                    GloTxtUlt4DigCheque = "";
                    CultureInfo culture = new CultureInfo("es-MX");
                    culture.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                    Thread.CurrentThread.CurrentCulture = culture;
                }
                else 
                {
                    // An invoice that already has a CFD is not rebuilt. Only its stored PDF is
                    // exported, keyed by the GloClv_FacturaCFD set near the start of this call.
                    using (SqlConnection connection = new SqlConnection(ConnectionString))
                    {
                        string root = System.AppDomain.CurrentDomain.BaseDirectory;
                        IDataReader reader = null;


                        try
                        {
                            if (connection.State == ConnectionState.Closed) connection.Open();
                            SqlCommand command = new SqlCommand("EXEC ObtienePDFFacturaFiscal @Clv_FacturaCFD");
                            command.Parameters.AddWithValue("@Clv_FacturaCFD", GloClv_FacturaCFD);
                            command.CommandTimeout = 0;
                            command.Connection = connection;
                            reader = command.ExecuteReader();
                            while (reader.Read())
                            {
                                try
                                {
                                    var filenam = Guid.NewGuid().ToString() + ".pdf";
                                    var filename = root + "/Reportes/" + filenam;
                                    byte[] PDF = (byte[])reader[0];
                                    var fs = new FileStream(filename, FileMode.OpenOrCreate);
                                    fs.Write(PDF, 0, PDF.Length);
                                    fs.Close();
                                    result.urlReporte = filenam;

                                    // The existing-invoice message is set only when a PDF row was
                                    // written.
                                    result.Message = "La factura fiscal ya existe";
                                }
                                catch (Exception IncE)
                                {
                                    // Unlike in the new-invoice branch, a failure writing the file
                                    // here is rethrown, and the outer catch wraps it once more.
                                    throw new Exception("Error No se pudo generar el archivo " + IncE.Message, IncE);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Error getting data ConRelClienteObs " + ex.Message, ex);
                        }
                        finally
                        {
                            if (connection != null) connection.Close();
                            if (reader != null) reader.Close();
                        }
                    }
                }
            
            }
            else
            {
                // With no fiscal data nothing is queried or built beyond BusFacFiscal, and -1
                // tells the caller why.
                result.IdResult = -1;
                result.Message = "El contrato no tiene datos fiscales";
            }
                return result;
        }
        /// <summary>
        /// This regenerates the XML and PDF in BrameLix for an existing stamped invoice, then
        /// exports the PDF to Reportes. Tipo picks which kind of link to look up. A zero id returns
        /// -1 without touching BrameLix.
        /// </summary>
        public ResultEntity GetImprimeFacturaFiscal(long? oClv_Factura, string Tipo)
        {
            long? locIdCfd = 0;
            var result = new ResultEntity();
            // Tipo goes straight to SP_DIMESIEXISTEFACTURADIGITAL, so this lookup is not limited
            // to the "N" type used on creation.
            locIdCfd = SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, Tipo);
            if (locIdCfd == 0)
            {
                result.IdResult = -1;
                result.Message = "La factura no se puede imprimir ya que no cuenta con folio fiscal";
                return result;
            }

            // A new BrameLix connection object with the default system user, used for Consultar
            // and for generating the files.
            var conexion = new DAConexion("HL", DAVariablesSistema.UsuarioDefault, DAVariablesSistema.ClaveAccesoDefault);
            DAUtileriasSQL u = new DAUtileriasSQL();
            CFD locCFD = new CFD();

            // IdCFD and IdCompania are set before Consultar, which runs before
            // GenerarArchivosXMLPDF, all on the same conexion.
            locCFD.IdCFD = locIdCfd.ToString();
            locCFD.IdCompania = "1";
            locCFD.Consultar(conexion);
            locCFD.GenerarArchivosXMLPDF(conexion, "");
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                string root = System.AppDomain.CurrentDomain.BaseDirectory;
                IDataReader reader = null;


                try
                {
                    if (connection.State == ConnectionState.Closed) connection.Open();
                    SqlCommand command = new SqlCommand("EXEC ObtienePDFFacturaFiscal @Clv_FacturaCFD");
                    // The id is non-zero here; the DBNull fallback applies only to a null value.
                    command.Parameters.AddWithValue("@Clv_FacturaCFD", (object)locIdCfd ?? DBNull.Value);
                    command.CommandTimeout = 0;
                    command.Connection = connection;
                    reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        try
                        {
                            var filenam = Guid.NewGuid().ToString() + ".pdf";
                            var filename = root + "/Reportes/" + filenam;
                            byte[] PDF = (byte[])reader[0];
                            var fs = new FileStream(filename, FileMode.OpenOrCreate);
                            fs.Write(PDF, 0, PDF.Length);
                            fs.Close();
                            // IdResult 1 and the success message are set for each row written. If
                            // the procedure returns no row, the result keeps the values a new
                            // ResultEntity starts with.
                            result.IdResult = 1;
                            result.urlReporte = filenam;
                            result.Message = "La factura se imprimio correctamente";

                        }
                        catch (Exception IncE)
                        {
                            throw new Exception("Error No se pudo generar el archivo " + IncE.Message, IncE);
                        }
                    }

                }
                catch (Exception ex)
                {
                    throw new Exception("Error getting data ConRelClienteObs " + ex.Message, ex);
                }
                finally
                {
                    if (connection != null) connection.Close();
                    if (reader != null) reader.Close();
                }
            }
            return result;
           
         }
        /// <summary>
        /// This resends an existing type "N" invoice by email. Errors are returned as IdResult 0
        /// with the inner exception's message, or the exception's own when it has none, not
        /// thrown.
        /// </summary>
        public ResultEntity GetEnviaFacturaFiscal(long? oClv_Factura)
        {
            var result = new ResultEntity();
            try
            {
                long? locIdCfd = 0;
                // Type "N" is the one used when GetGraba_Factura_Digital creates and links CFDs.
                locIdCfd = SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "N");
                if (locIdCfd == 0)
                {
                    result.IdResult = 0;
                    result.Message = "La factura no se puede enviar ya que no cuenta con folio fiscal";
                    return result;
                }

                // Only the CFD id is needed to send; nothing is regenerated or written to disk.
                EnviarFactura.EnvioFactura(locIdCfd);
                result.IdResult = 1;
                result.Message = "La factura se envió correctamente";
            }
            catch (Exception ex)
            {
                result.IdResult = 0;
                // For an error wrapped by one of the helpers, this returns the original message
                // without the step prefix.
                result.Message = (ex.InnerException ?? ex).Message;
                return result;
            }
            return result;
        }

        public void Dime_Aque_Compania_Facturarle(long? oClv_Factura)
        {
            // Both fields are cleared first, so if the procedure fails they stay empty instead of
            // keeping an earlier invoice's ids.
            locID_Compania_Mizart = "";
            locID_Sucursal_Mizart = "";
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (connection.State == ConnectionState.Closed) connection.Open();
                    SqlCommand command = new SqlCommand("Dime_Aque_Compania_Facturarle");
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.CommandTimeout = 0;
                    command.Connection = connection;
                    SqlParameter Clv_Factura = new SqlParameter("@Clv_Factura", System.Data.SqlDbType.BigInt);
                    Clv_Factura.Direction = ParameterDirection.Input;
                    Clv_Factura.Value = oClv_Factura;
                    command.Parameters.Add(Clv_Factura);
                    // Both outputs are declared as VarChar(50) and read back with ToString, so a
                    // database null becomes empty text.
                    SqlParameter ID_Compania_Mizart = new SqlParameter("@ID_Compania_Mizart", System.Data.SqlDbType.VarChar, 50);
                    ID_Compania_Mizart.Direction = ParameterDirection.Output;
                    ID_Compania_Mizart.Value = 0;
                    command.Parameters.Add(ID_Compania_Mizart);
                    SqlParameter ID_Sucursal_Mizart = new SqlParameter("@ID_Sucursal_Mizart", System.Data.SqlDbType.VarChar, 50);
                    ID_Sucursal_Mizart.Direction = ParameterDirection.Output;
                    ID_Sucursal_Mizart.Value = "";
                    command.Parameters.Add(ID_Sucursal_Mizart);
                    command.ExecuteNonQuery();
                    // These values feed the int.Parse for Usp_Ed_DameDatosFacDig and the choice of
                    // emitter overload in GetGraba_Factura_Digital.
                    locID_Compania_Mizart = ID_Compania_Mizart.Value.ToString();
                    locID_Sucursal_Mizart = ID_Sucursal_Mizart.Value.ToString();
                }
                catch (Exception e)
                {
                    log.Llenalog(e.Source.ToString() + " " + e.Message);
                    throw new Exception("Error Dime_Aque_Compania_Facturarle" + e.Message, e);
                }
                finally
                {
                    if (connection != null) connection.Close();

                }
            }
        }
        public void Usp_Ed_DameDatosFacDig(long? oCLV_FActura, int oCompania)
        {
            // Every Glo field is cleared first, so values from an earlier invoice on this instance
            // cannot carry into the next CFD; on failure they remain empty.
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
            GloUUIDSUSTITUCION = "";

            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                IDataReader reader = null;
                try
                {
                    if (connection.State == ConnectionState.Closed) connection.Open();
                    SqlCommand command = new SqlCommand("Usp_Ed_DameDatosFacDig");
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.CommandTimeout = 0;
                    command.Connection = connection;

                    // @CLV_FACTURA and @IDCOMPANIA are the only inputs. The rest are outputs, read
                    // after ExecuteNonQuery.
                    SqlParameter Clv_Factura = new SqlParameter("@CLV_FACTURA", System.Data.SqlDbType.BigInt);
                    Clv_Factura.Direction = ParameterDirection.Input;
                    Clv_Factura.Value = oCLV_FActura;
                    command.Parameters.Add(Clv_Factura);

                    SqlParameter IDCOMPANIA = new SqlParameter("@IDCOMPANIA", System.Data.SqlDbType.Int);
                    IDCOMPANIA.Direction = ParameterDirection.Input;
                    IDCOMPANIA.Value = oCompania;
                    command.Parameters.Add(IDCOMPANIA);

                    SqlParameter c_FORMADEPAGO = new SqlParameter("@FORMADEPAGO", System.Data.SqlDbType.VarChar, 250);
                    c_FORMADEPAGO.Direction = ParameterDirection.Output;
                    c_FORMADEPAGO.Value = "";
                    command.Parameters.Add(c_FORMADEPAGO);


                    SqlParameter CONDICIONESDEPAGO = new SqlParameter("@CONDICIONESDEPAGO", System.Data.SqlDbType.VarChar, 250);
                    CONDICIONESDEPAGO.Direction = ParameterDirection.Output;
                    CONDICIONESDEPAGO.Value = "";
                    command.Parameters.Add(CONDICIONESDEPAGO);


                    SqlParameter MOTIVODESCUENTO = new SqlParameter("@MOTIVODESCUENTO", System.Data.SqlDbType.VarChar, 250);
                    MOTIVODESCUENTO.Direction = ParameterDirection.Output;
                    MOTIVODESCUENTO.Value = "";
                    command.Parameters.Add(MOTIVODESCUENTO);


                    SqlParameter METODODEPAGO = new SqlParameter("@METODODEPAGO", System.Data.SqlDbType.VarChar, 250);
                    METODODEPAGO.Direction = ParameterDirection.Output;
                    METODODEPAGO.Value = "";
                    command.Parameters.Add(METODODEPAGO);


                    SqlParameter TIPODECOMPROBANTE = new SqlParameter("@TIPODECOMPROBANTE", System.Data.SqlDbType.VarChar, 250);
                    TIPODECOMPROBANTE.Direction = ParameterDirection.Output;
                    TIPODECOMPROBANTE.Value = "";
                    command.Parameters.Add(TIPODECOMPROBANTE);

                    SqlParameter PAGOENPARCIALIDADES = new SqlParameter("@PAGOENPARCIALIDADES", System.Data.SqlDbType.VarChar, 250);
                    PAGOENPARCIALIDADES.Direction = ParameterDirection.Output;
                    PAGOENPARCIALIDADES.Value = "";
                    command.Parameters.Add(PAGOENPARCIALIDADES);

                    SqlParameter LUGAREXPEDICION = new SqlParameter("@LUGAREXPEDICION", System.Data.SqlDbType.VarChar, 250);
                    LUGAREXPEDICION.Direction = ParameterDirection.Output;
                    LUGAREXPEDICION.Value = "";
                    command.Parameters.Add(LUGAREXPEDICION);

                    SqlParameter REGIMEN = new SqlParameter("@REGIMEN", System.Data.SqlDbType.VarChar, 400);
                    REGIMEN.Direction = ParameterDirection.Output;
                    REGIMEN.Value = "";
                    command.Parameters.Add(REGIMEN);

                    SqlParameter MONEDA = new SqlParameter("@MONEDA", System.Data.SqlDbType.VarChar, 15);
                    MONEDA.Direction = ParameterDirection.Output;
                    MONEDA.Value = "";
                    command.Parameters.Add(MONEDA);

                    SqlParameter VERSON = new SqlParameter("@VERSON", System.Data.SqlDbType.VarChar, 15);
                    VERSON.Direction = ParameterDirection.Output;
                    VERSON.Value = "";
                    command.Parameters.Add(VERSON);

                    SqlParameter numCtaPago = new SqlParameter("@numCtaPago", System.Data.SqlDbType.VarChar, 4);
                    numCtaPago.Direction = ParameterDirection.Output;
                    numCtaPago.Value = "";
                    command.Parameters.Add(numCtaPago);


                    SqlParameter TIPOFACTOR = new SqlParameter("@TIPOFACTOR", System.Data.SqlDbType.VarChar, 4);
                    TIPOFACTOR.Direction = ParameterDirection.Output;
                    TIPOFACTOR.Value = "";
                    command.Parameters.Add(TIPOFACTOR);



                    SqlParameter USOCFD = new SqlParameter("@USOCFD", System.Data.SqlDbType.VarChar, 4);
                    USOCFD.Direction = ParameterDirection.Output;
                    USOCFD.Value = "";
                    command.Parameters.Add(USOCFD);

                    // The @FECHAFACTURA output is stored in GloFECHAVIGENCIA.
                    SqlParameter FECHAVIGENCIA = new SqlParameter("@FECHAFACTURA", System.Data.SqlDbType.VarChar, 20);
                    FECHAVIGENCIA.Direction = ParameterDirection.Output;
                    FECHAVIGENCIA.Value = "";
                    command.Parameters.Add(FECHAVIGENCIA);

                    SqlParameter TIPOCAMBIO = new SqlParameter("@TIPOCAMBIO", System.Data.SqlDbType.VarChar, 4);
                    TIPOCAMBIO.Direction = ParameterDirection.Output;
                    TIPOCAMBIO.Value = "";
                    command.Parameters.Add(TIPOCAMBIO);

                    // The substitution UUID is declared with room for 8000 characters, the largest
                    // of these outputs.
                    SqlParameter UUIDSUSTITUCION = new SqlParameter("@UUIDSustitucion", System.Data.SqlDbType.VarChar, 8000);
                    UUIDSUSTITUCION.Direction = ParameterDirection.Output;
                    UUIDSUSTITUCION.Value = "";
                    command.Parameters.Add(UUIDSUSTITUCION);


                    command.ExecuteNonQuery();

                    // Each output is copied into its Glo field with ToString, so a database null
                    // becomes empty text, which for GloUUIDSUSTITUCION means no substitution.
                    GloFORMADEPAGO = c_FORMADEPAGO.Value.ToString();
                    GloCONDICIONESDEPAGO = CONDICIONESDEPAGO.Value.ToString();
                    GloMOTIVODESCUENTO = MOTIVODESCUENTO.Value.ToString();
                    GloMETODODEPAGO = METODODEPAGO.Value.ToString();
                    GloTIPODECOMPROBANTE = TIPODECOMPROBANTE.Value.ToString();
                    GloPAGOENPARCIALIDADES = PAGOENPARCIALIDADES.Value.ToString();
                    GloLUGAREXPEDICION = LUGAREXPEDICION.Value.ToString();
                    GloREGIMEN = REGIMEN.Value.ToString();
                    GloMONEDA = MONEDA.Value.ToString();
                    GloVERSON = VERSON.Value.ToString();
                    GlonumCtaPago = numCtaPago.Value.ToString();
                    GloTIPOFACTOR = TIPOFACTOR.Value.ToString();
                    GloUSOCFD = USOCFD.Value.ToString();
                    GloFECHAVIGENCIA = FECHAVIGENCIA.Value.ToString();
                    GloTIPOCAMBIO = TIPOCAMBIO.Value.ToString();
                    GloUUIDSUSTITUCION = UUIDSUSTITUCION.Value.ToString();
                }
                catch (Exception e)
                {
                    log.Llenalog(e.Source.ToString() + " " + e.Message);
                    throw new Exception("Error Usp_Ed_DameDatosFacDig " + e.Message, e);
                }
                finally
                {
                    if (connection != null) connection.Close();
                    if (reader != null) reader.Close();

                }
            }
        }
        /// <summary>
        /// Records which CFD belongs to a billing record; the creation path calls it with an empty
        /// serie and type "N". Errors are rethrown with the procedure name and are not logged.
        /// </summary>
        public void UPS_Inserta_Rel_FacturasCFD(long oCLV_FActura, long oClv_FacturaCFD, String oSerie, String oTipo)
        {

            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (connection.State == ConnectionState.Closed) connection.Open();
                    SqlCommand command = new SqlCommand("UPS_Inserta_Rel_FacturasCFD");
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.CommandTimeout = 0;
                    command.Connection = connection;

                    SqlParameter Clv_Factura = new SqlParameter("@Clv_Factura", System.Data.SqlDbType.BigInt);
                    Clv_Factura.Direction = ParameterDirection.Input;
                    Clv_Factura.Value = oCLV_FActura;
                    command.Parameters.Add(Clv_Factura);

                    SqlParameter Clv_FacturaCFD = new SqlParameter("@Clv_FacturaCFD", System.Data.SqlDbType.BigInt);
                    Clv_FacturaCFD.Direction = ParameterDirection.Input;
                    Clv_FacturaCFD.Value = oClv_FacturaCFD;
                    command.Parameters.Add(Clv_FacturaCFD);


                    // @Serie holds up to 5 characters and @tipo a single character.
                    SqlParameter Serie = new SqlParameter("@Serie", System.Data.SqlDbType.VarChar, 5);
                    Serie.Direction = ParameterDirection.Input;
                    Serie.Value = oSerie;
                    command.Parameters.Add(Serie);

                    SqlParameter tipo = new SqlParameter("@tipo", System.Data.SqlDbType.VarChar, 1);
                    tipo.Direction = ParameterDirection.Input;
                    tipo.Value = oTipo;
                    command.Parameters.Add(tipo);


                    command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    throw new Exception("Error UPS_Inserta_Rel_FacturasCFD" + e.Message, e);
                }
                finally
                {
                    if (connection != null) connection.Close();
                }
            }
        }
        public long? BusFacFiscalOledb(long? oClv_Factura)
        {
            long ReturnBusFacFiscal = 0;
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (connection.State == ConnectionState.Closed) connection.Open();
                    SqlCommand command = new SqlCommand("BusFacFiscal");
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.CommandTimeout = 0;
                    command.Connection = connection;
                    SqlParameter Clv_Factura = new SqlParameter("@Clv_Factura", System.Data.SqlDbType.BigInt);
                    Clv_Factura.Direction = ParameterDirection.Input;
                    Clv_Factura.Value = oClv_Factura;
                    command.Parameters.Add(Clv_Factura);
                    // @ident is an Int, widened to long on return.
                    SqlParameter ident = new SqlParameter("@ident", System.Data.SqlDbType.Int);
                    ident.Direction = ParameterDirection.Output;
                    ident.Value = 0;
                    command.Parameters.Add(ident);
                    command.ExecuteNonQuery();
                    ReturnBusFacFiscal = long.Parse(ident.Value.ToString());
                }
                catch (Exception e)
                {
                    log.Llenalog(e.Source.ToString() + " " + e.Message);
                    throw new Exception("BusFacFiscal " + e.Message, e);
                }
                finally { if (connection != null) connection.Close(); }
            }
            return ReturnBusFacFiscal;
        }
        /// <summary>
        /// Returns the CFD id linked to a billing record for the given type, or 0. Every caller
        /// compares the result with 0 to decide whether a CFD exists.
        /// </summary>
        public long? SP_DIMESIEXISTEFACTURADIGITAL(long? oClv_Factura, String oTipoFact)
        {
            long ReturnSP_DIMESIEXISTEFACTURADIGITAL = 0;
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (connection.State == ConnectionState.Closed) connection.Open();
                    SqlCommand command = new SqlCommand("SP_DIMESIEXISTEFACTURADIGITAL");
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.CommandTimeout = 0;
                    command.Connection = connection;
                    SqlParameter Clv_Factura = new SqlParameter("@Clv_Factura", System.Data.SqlDbType.BigInt);
                    Clv_Factura.Direction = ParameterDirection.Input;
                    Clv_Factura.Value = oClv_Factura;
                    command.Parameters.Add(Clv_Factura);
                    SqlParameter TipoFact = new SqlParameter("@TipoFact", System.Data.SqlDbType.VarChar, 10);
                    TipoFact.Direction = ParameterDirection.Input;
                    TipoFact.Value = oTipoFact;
                    command.Parameters.Add(TipoFact);
                    SqlParameter ident = new SqlParameter("@Clv_FacturaCFD", System.Data.SqlDbType.BigInt);
                    ident.Direction = ParameterDirection.Output;
                    ident.Value = 0;
                    command.Parameters.Add(ident);
                    command.ExecuteNonQuery();
                    ReturnSP_DIMESIEXISTEFACTURADIGITAL = long.Parse(ident.Value.ToString());
                }
                catch (Exception e)
                {
                    throw new Exception("SP_DIMESIEXISTEFACTURADIGITAL " + e.Message, e);
                }
                finally
                {
                    if (connection != null) connection.Close();
                }
                // The return sits inside the using block, so the connection is disposed after the
                // value is produced.
                return ReturnSP_DIMESIEXISTEFACTURADIGITAL;
            }
        }
        /// <summary>
        /// Records a failed CFD together with its message. Returns 1 on success and 0 when anything
        /// fails, because the exception is caught and not rethrown. The creation path does not read
        /// the result.
        /// </summary>
        public long Inserta_Tbl_FacturasNoGeneradas(long? oCLV_FActura, String oTipo, String LocObs)
        {
            long Result = 0;
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                try
                {
                    connection.Open();
                    SqlCommand command = new SqlCommand("Inserta_Tbl_FacturasNoGeneradas");
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.CommandTimeout = 0;
                    command.Connection = connection;
                    SqlParameter Clv_Factura = new SqlParameter("@Clv_Factura", System.Data.SqlDbType.BigInt);
                    Clv_Factura.Direction = ParameterDirection.Input;
                    Clv_Factura.Value = oCLV_FActura;
                    command.Parameters.Add(Clv_Factura);
                    SqlParameter TipoFact = new SqlParameter("@TipoFact", System.Data.SqlDbType.VarChar, 10);
                    TipoFact.Direction = ParameterDirection.Input;
                    TipoFact.Value = oTipo;
                    command.Parameters.Add(TipoFact);
                    SqlParameter Obs = new SqlParameter("@Obs", System.Data.SqlDbType.VarChar, 8000);
                    Obs.Direction = ParameterDirection.Input;
                    Obs.Value = LocObs;
                    command.Parameters.Add(Obs);
                    command.ExecuteNonQuery();
                    // Result becomes 1 only once ExecuteNonQuery has returned without error.
                    Result = 1;
                    connection.Close();
                    connection.Dispose();
                }
                catch (Exception ex)
                {
                }
                return Result;
            }
        }
        /// <summary>
        /// Turns a regime id into its description through an output parameter of up to 250
        /// characters. The text becomes the Regimen of the single CFDRegimenesFiscales entry.
        /// </summary>
        public string Sp_DescripcionRegimen(String oIdRegime)
        {
            string ReturnDescripcion = "";
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (connection.State == ConnectionState.Closed) connection.Open();
                    SqlCommand command = new SqlCommand("Sp_DescripcionRegimen");
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.CommandTimeout = 0;
                    command.Connection = connection;
                    SqlParameter Id_Regimenfiscal = new SqlParameter("@Id_Regimenfiscal", System.Data.SqlDbType.VarChar, 50);
                    Id_Regimenfiscal.Direction = ParameterDirection.Input;
                    Id_Regimenfiscal.Value = oIdRegime;
                    command.Parameters.Add(Id_Regimenfiscal);
                    SqlParameter Descripcion = new SqlParameter("@Descripcion", System.Data.SqlDbType.VarChar, 250);
                    Descripcion.Direction = ParameterDirection.Output;
                    Descripcion.Value = 0;
                    command.Parameters.Add(Descripcion);
                    command.ExecuteNonQuery();
                    ReturnDescripcion = Descripcion.Value.ToString();
                }
                catch (Exception e)
                {
                    throw new Exception("Sp_DescripcionRegimen " + e.Message, e);
                }
                finally
                {
                    if (connection != null) connection.Close();
                }
            }
            return ReturnDescripcion;
        }
        /// <summary>
        /// Reads a DateTime output from the database and parses it back from its current-culture
        /// text form.
        /// </summary>
        public DateTime Sp_DAMEFECHADELSERVIDORFACTURADIGITAL()
        {
            DateTime ReturnGetDAMEFECHADELSERVIDORFAC;
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (connection.State == ConnectionState.Closed) connection.Open();
                    SqlCommand command = new SqlCommand("DAMEFECHADELSERVIDORFACTURADIGITAL");
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.CommandTimeout = 0;
                    command.Connection = connection;
                    SqlParameter FECHA = new SqlParameter("@FECHA", System.Data.SqlDbType.DateTime);
                    FECHA.Direction = ParameterDirection.Output;
                    FECHA.Value = 0;
                    command.Parameters.Add(FECHA);
                    command.ExecuteNonQuery();
                    // The value is turned to text and parsed back with the same thread culture, so
                    // the round trip keeps the date. After a creation run sets es-MX, both sides
                    // use dd/MM/yyyy for the date part. A null output cannot be parsed and is
                    // rethrown with the procedure name.
                    ReturnGetDAMEFECHADELSERVIDORFAC = DateTime.Parse(FECHA.Value.ToString());
                }
                catch (Exception e)
                {
                    throw new Exception("DAMEFECHADELSERVIDORFACTURADIGITAL " + e.Message, e);
                }
                finally
                {
                    if (connection != null) connection.Close();
                }
            }
            return ReturnGetDAMEFECHADELSERVIDORFAC;
        }
    }
}
