/*
 * Builds a fiscal invoice for a master invoice key, stores it through the BrameLix library, sends
 * it and writes its PDF under the Reportes folder, taking every input from stored procedures.
 * GetGraba_Factura_DigitalMaestrotvzac drives the flow: it resolves a receiver id, checks whether
 * a digital invoice already exists, and if not fills company ids and header fields, reads totals
 * and line items, and assembles and inserts the CFD object. The helper methods hand their results
 * back through public fields of the instance instead of return values, so each must run before the
 * code that reads those fields. GetImprimeFacturaFiscal and GetEnviaFacturaFiscal reuse the
 * existence check to reprint or resend an invoice already stored.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using softv.Entities;
using System.Configuration;
using BrameLix.BRL;
using BrameLix.DAL;
using System.Globalization;
using System.Threading;
using Newtonsoft.Json;


namespace ZenviRo.functions
{
    /// <summary>
    /// Holds configuration read once per instance and the header values shared between the helper
    /// calls and the main invoice method. Because those values live in instance fields that each
    /// call overwrites, one instance carries the state of whichever invoice it processed last.
    /// </summary>
    public class Graba_Factura_DigitalMaestro
    {

        /// <summary>
        /// Read when the instance is created; if the NEWSOFTV entry is absent, the indexer returns
        /// null and reading ConnectionString throws, so construction fails before any method runs.
        /// </summary>
        string ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["NEWSOFTV"].ConnectionString;

        /// <summary>
        /// Boolean.Parse accepts only "True" or "False" in any letter case; any other text, or a
        /// missing key, makes construction throw. The value is copied onto each new CFD as
        /// EsTimbrePrueba.
        /// </summary>
        bool TimbrePrueba = Boolean.Parse(System.Configuration.ConfigurationManager.AppSettings["TimbrePrueba"].ToString());
        /// <summary>
        /// Used after a successful insert in GetGraba_Factura_DigitalMaestrotvzac and by
        /// GetEnviaFacturaFiscal, both passing the stored invoice id.
        /// </summary>
        private EnviarFactura EnviarFactura = new EnviarFactura();
        /// <summary>
        /// Receives the source and message of errors from the query helpers before they are
        /// rethrown; not every helper logs.
        /// </summary>
        private Log log = new Log();

        /// <summary>
        /// Company and branch ids, both filled by Dime_Aque_Compania_FacturarleMaestrotvzac. The
        /// branch id picks the emitter overload, and the company id is later parsed with
        /// Int32.Parse, so it must hold digits by then.
        /// </summary>
        public string locID_Sucursal_Mizart = "";
        public string locID_Compania_Mizart = "";
        /// <summary>
        /// The Glo* header fields are cleared and refilled by Usp_Ed_DameDatosFacDigMaestrotvzac
        /// from its output parameters, then copied onto the CFD; they must be loaded before the CFD
        /// properties are set.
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
        /// Id of the invoice stored by the library, set only in the success branch after Insertar;
        /// the send step and the PDF query for a new invoice both read it.
        /// </summary>
        public long GloClv_FacturaCFD = 0;
        /// <summary>
        /// Cleared at the end of each new-invoice run.
        /// </summary>
        public string GloTxtUlt4DigCheque = "";
        public string GlonumCtaPago = "";
        public string GloTIPOFACTOR = "";
        public string GloFORMAPAGO = "";
        public string GloTIPOCAMBIO = "";
        public string GloUSOCFD = "";
        public string GloFECHAVIGENCIA = "";
        public string GloUUIDSUSTITUCION = "";
        /// <summary>
        /// Read once at construction; Boolean.Parse throws for text other than true or false. When
        /// true, the IVA base of a line is its amount plus its IEPS amount; for amount 100.00 and
        /// IEPS 8.00 the base becomes "108.00", and when false it stays "100.00".
        /// </summary>
        public Boolean SumaSubtotalYIeps = Boolean.Parse(System.Configuration.ConfigurationManager.AppSettings["SumaSubtotalYIeps"].ToString());


        #region Metodos
        /// <summary>
        /// Returns IdResult -1 when no receiver is found, 0 with a message when the library rejects
        /// the invoice, or the new invoice id on success; for an invoice that already exists only
        /// urlReporte and Message are set. Whatever oIden holds on entry is replaced on the next
        /// line, so callers cannot supply it.
        /// </summary>
        public ResultEntity GetGraba_Factura_DigitalMaestrotvzac(long? oClv_Factura, long? oIden)
        {
            ResultEntity result = new ResultEntity();
            // A positive id from BusFacFiscalMaestro is the receiver passed to
            // PrepararDatosReceptorPorId; zero or less takes the -1 branch at the end.
            oIden = BusFacFiscalOledbMaestrotvzac(oClv_Factura);
            if (oIden > 0)
            {
                // Must run before Usp_Ed_DameDatosFacDigMaestrotvzac, whose company argument is
                // parsed from the field this call fills.
                Dime_Aque_Compania_FacturarleMaestrotvzac(oClv_Factura);
                long? oClv_FacturaCFD = 0;
                // Type "M" is used for every lookup and record in this class; a result of 0 means
                // no digital invoice exists yet, anything else is the stored id and leads to the
                // PDF-only branch.
                oClv_FacturaCFD = SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "M");
                if (oClv_FacturaCFD == 0)
                {
                    // Totals arrive as money outputs and are kept as text with two decimals, the
                    // form the CFD properties take.
                    string LocTotalConPuntos = "";
                    string LocSubTotal = "";
                    string LocTotalSinPuntos = "";
                    string LocDescuentoFac = "";
                    string LocIva = "";
                    string LocIeps = "";
                    string LocTasaIVA = "";
                    string LocTasaIeps = "";
                    string LocFecha = "";
                    string LocTotalImpuestos = "";

                    // First query: header totals, taxes and rates for the master invoice, returned
                    // only through output parameters.
                    using (var conexionDigital = new SqlConnection(ConnectionString))
                    {
                        IDataReader lector = null;
                        try
                        {
                            if (conexionDigital.State == ConnectionState.Closed)
                                conexionDigital.Open();
                            var comando = new SqlCommand("DameFacDig_Parte_1_Maestro2");
                            comando.CommandType = CommandType.StoredProcedure;
                            // A CommandTimeout of 0 means the command waits without limit; every
                            // query in this class uses it.
                            comando.CommandTimeout = 0;
                            comando.Connection = conexionDigital;

                            var parametro = new SqlParameter("@Clv_FacturaMaestro", SqlDbType.BigInt);
                            parametro.Direction = ParameterDirection.Input;
                            parametro.Value = oClv_Factura;
                            comando.Parameters.Add(parametro);

                            // Each output is created with Direction Output, so the procedure's
                            // values replace these initial zeros once ExecuteNonQuery returns.
                            var parametro1 = new SqlParameter("@TotalConPuntos", SqlDbType.Money);
                            parametro1.Direction = ParameterDirection.Output;
                            parametro1.Value = 0;
                            comando.Parameters.Add(parametro1);

                            var parametro2 = new SqlParameter("@SubTotal", SqlDbType.Money);
                            parametro2.Direction = ParameterDirection.Output;
                            parametro2.Value = 0;
                            comando.Parameters.Add(parametro2);

                            var parametro3 = new SqlParameter("@TotalSinPuntos", SqlDbType.Money);
                            parametro3.Direction = ParameterDirection.Output;
                            parametro3.Value = 0;
                            comando.Parameters.Add(parametro3);

                            var parametro4 = new SqlParameter("@Descuento", SqlDbType.Money);
                            parametro4.Direction = ParameterDirection.Output;
                            parametro4.Value = 0;
                            comando.Parameters.Add(parametro4);

                            var parametro5 = new SqlParameter("@iva", SqlDbType.Money);
                            parametro5.Direction = ParameterDirection.Output;
                            parametro5.Value = 0;
                            comando.Parameters.Add(parametro5);

                            var parametro6 = new SqlParameter("@ieps", SqlDbType.Money);
                            parametro6.Direction = ParameterDirection.Output;
                            parametro6.Value = 0;
                            comando.Parameters.Add(parametro6);

                            var parametro7 = new SqlParameter("@TasaIva", SqlDbType.Money);
                            parametro7.Direction = ParameterDirection.Output;
                            parametro7.Value = 0;
                            comando.Parameters.Add(parametro7);

                            var parametro8 = new SqlParameter("@TasaIeps", SqlDbType.Money);
                            parametro8.Direction = ParameterDirection.Output;
                            parametro8.Value = 0;
                            comando.Parameters.Add(parametro8);

                            var parametro9 = new SqlParameter("@Fecha", SqlDbType.DateTime);
                            parametro9.Direction = ParameterDirection.Output;
                            parametro9.Value = 0;
                            comando.Parameters.Add(parametro9);

                            var parametro10 = new SqlParameter("@TotalImpuestos", SqlDbType.Money);
                            parametro10.Direction = ParameterDirection.Output;
                            parametro10.Value = 0;
                            comando.Parameters.Add(parametro10);

                            // Output parameter values are only available after the command
                            // completes, so the parsing below must follow this call.
                            comando.ExecuteNonQuery();

                            // Each value goes through ToString and decimal.Parse with the current
                            // culture, then is formatted "0.00", so 1234.5 becomes "1234.50". A
                            // NULL output turns into an empty string, which decimal.Parse rejects;
                            // that error is caught below and rethrown.
                            LocTotalConPuntos = decimal.Parse(parametro1.Value.ToString()).ToString("0.00");
                            LocSubTotal = decimal.Parse(parametro2.Value.ToString()).ToString("0.00");
                            LocTotalSinPuntos = decimal.Parse(parametro3.Value.ToString()).ToString("0.00");
                            LocDescuentoFac = decimal.Parse(parametro4.Value.ToString()).ToString("0.00");
                            LocIva = decimal.Parse(parametro5.Value.ToString()).ToString("0.00");
                            LocIeps = decimal.Parse(parametro6.Value.ToString()).ToString("0.00");
                            LocTasaIVA = decimal.Parse(parametro7.Value.ToString()).ToString("0.00");
                            LocTasaIeps = decimal.Parse(parametro8.Value.ToString()).ToString("0.00");
                            LocFecha = parametro9.Value.ToString();
                            LocTotalImpuestos = decimal.Parse(parametro10.Value.ToString()).ToString("0.00");


                        }
                        catch (Exception e)
                        {
                            // Logs the error, then rethrows it wrapped with the procedure name, so
                            // callers get the original exception as InnerException.
                            log.Llenalog(e.Source.ToString() + " " + e.Message);
                            throw new Exception("DameFacDig_Parte_1_Maestro2 " + e.Message, e);

                        }
                        finally
                        {
                            // Closes the connection explicitly; the using block disposes it
                            // afterwards as well.
                            if (conexionDigital != null)
                                conexionDigital.Close();
                            if (lector != null)
                                lector.Close();
                        }
                    }
                    // Sits outside any try, so an empty or non-numeric company id makes
                    // Int32.Parse throw straight to the caller. Its results fill the Glo* fields
                    // that the CFD setup below reads.
                    Usp_Ed_DameDatosFacDigMaestrotvzac(oClv_Factura, Int32.Parse(locID_Compania_Mizart));
                    CFD newCFD = new CFD();

                    // The receiver id found by BusFacFiscalMaestro, passed as text to
                    // PrepararDatosReceptorPorId.
                    var oContrato = oIden;



                    // Library connection handed to the emitter and receiver lookups and to
                    // Insertar; it is separate from the ADO.NET connections opened in this class.
                    var conexion = new DAConexion("HL", DAVariablesSistema.UsuarioDefault, DAVariablesSistema.ClaveAccesoDefault);



                    // A fresh CFD is created and Inicializar is called before any property is
                    // assigned; then the type is set to CFDI.
                    newCFD = new CFD();
                    newCFD.Inicializar();
                    newCFD.TipoCFD = CFD.TiposCFD.CFDI;

                    // A branch id such as "12" uses the overload that takes company and branch; an
                    // empty id or "0" uses the company-only overload.
                    if (locID_Sucursal_Mizart.Length > 0 && locID_Sucursal_Mizart != "0")
                    {
                        newCFD.PrepararDatosEmisorPorId(conexion, locID_Compania_Mizart, locID_Sucursal_Mizart, false);
                    }
                    else
                    {
                        newCFD.PrepararDatosEmisorPorId(conexion, locID_Compania_Mizart, false);
                    }
                    // The receiver lookup takes the contract id plus the fixed arguments "1" and
                    // "0".
                    newCFD.PrepararDatosReceptorPorId(conexion, oContrato.ToString(), "1", "0"); //Contrato del cliente
                    newCFD.EsTimbrePrueba = TimbrePrueba;
                    newCFD.Timbrador = CFD.PAC.Sisteco;
                    newCFD.Version = GloVERSON;
                    // Only the exact text "USD" maps to IdMoneda "2"; any other currency,
                    // including an empty one, maps to "1".
                    if (GloMONEDA == "USD") { newCFD.IdMoneda = "2"; } else { newCFD.IdMoneda = "1"; }
                    newCFD.FormaDePago = GloFORMADEPAGO;
                    newCFD.CondicionesDePago = GloCONDICIONESDEPAGO;
                    // SubTotal, Descuento and Total come from the first query; Total uses the
                    // amount without points, not LocTotalConPuntos.
                    newCFD.SubTotal = LocSubTotal;
                    newCFD.Descuento = LocDescuentoFac;
                    newCFD.MotivoDescuento = GloMOTIVODESCUENTO;
                    newCFD.Total = LocTotalSinPuntos;
                    newCFD.MetodoDePago = GloMETODODEPAGO;
                    newCFD.TipoDeComprobante = GloTIPODECOMPROBANTE;
                    // The same comprobante type is written into both TipoDeComprobante and
                    // TipoComprobante33.
                    newCFD.TipoComprobante33 = GloTIPODECOMPROBANTE;
                    newCFD.PagoEnParcialiades = GloPAGOENPARCIALIDADES;
                    newCFD.LugarExpedicion = GloLUGAREXPEDICION;
                    newCFD.CuentaPago = GlonumCtaPago;
                    newCFD.Moneda = GloMONEDA;
                    newCFD.UsoCFDI = GloUSOCFD;
                    newCFD.EsNotaCredito = "0";
                    newCFD.TipoCambio = GloTIPOCAMBIO;

                    // Exactly one regime entry is added, with fixed ids "1" and "0" and the
                    // description looked up from GloREGIMEN.
                    CFDRegimenesFiscales oCFDRegimenesFiscales = new CFDRegimenesFiscales();

                    // Opens its own connection to turn the regime code into its description; an
                    // unknown code comes back as an empty string.
                    string Regimen = Sp_DescripcionRegimen(GloREGIMEN);

                    oCFDRegimenesFiscales.IdRegimen = "1";
                    oCFDRegimenesFiscales.IdCFD = "0";
                    oCFDRegimenesFiscales.Regimen = Regimen;
                    newCFD.RegimenesFiscales.Add(oCFDRegimenesFiscales);

                    // No retained taxes are declared; the transferred total is the one returned by
                    // the first query.
                    newCFD.Impuestos.TotalImpuestosRetenidos = "0";
                    newCFD.Impuestos.TotalImpuestosTrasladados = LocTotalImpuestos;
                    // Second query: one row per line item, each becoming a concept plus up to two
                    // transferred-tax entries.
                    using (var conexionDigital = new SqlConnection(ConnectionString))
                    {
                        IDataReader lector = null;
                        try
                        {
                            if (conexionDigital.State == ConnectionState.Closed)
                                conexionDigital.Open();
                            // Sent as a text batch with EXEC rather than as
                            // CommandType.StoredProcedure; the parameter still binds by name.
                            var comando = new SqlCommand("exec DameFacDig_Parte_2_Maestro2 @Clv_FacturaMaestro");
                            comando.CommandTimeout = 0;
                            comando.Connection = conexionDigital;

                            var parametroFactura = new SqlParameter("@Clv_FacturaMaestro", SqlDbType.BigInt);
                            parametroFactura.Direction = ParameterDirection.Input;
                            // Boxing a null long? gives null, so a missing key is sent as DBNull
                            // instead of being left unset.
                            parametroFactura.Value = (object)oClv_Factura ?? DBNull.Value;
                            comando.Parameters.Add(parametroFactura);

                            BrameLix.BRL.CFDConceptos oCFDConceptos;
                            BrameLix.BRL.CFDImpuestosTraslados objCFDImpuestosTraslados;
                            // Each row reserves two transfer ids, Con for IVA and Con + 1 for
                            // IEPS, and the counter then steps by 2; rows one, two and three get
                            // 1/2, 3/4 and 5/6. An id is simply skipped when that tax is absent.
                            int Con = 1;
                            lector = comando.ExecuteReader();
                            while (lector.Read())
                            {
                                oCFDConceptos = new BrameLix.BRL.CFDConceptos();

                                // Columns are read by position: 0 quantity, 1 id, 2 description, 3
                                // unit value, 4 amount, 5 product key, 6 factor type, 7 IVA rate,
                                // 8 IVA amount, 9 IEPS factor, 10 IEPS rate, 11 IEPS amount, 12
                                // unit name, 13 unit id. Reordering the procedure's columns
                                // changes every mapping here.
                                oCFDConceptos.Cantidad = lector[0].ToString();
                                oCFDConceptos.NumeroIdentificacion = lector[1].ToString();
                                oCFDConceptos.Descripcion = lector[2].ToString();
                                // Numeric columns pass through decimal.Parse and "0.00", so NULL
                                // or non-numeric text throws and ends the loop through the catch
                                // below.
                                oCFDConceptos.ValorUnitario = decimal.Parse(lector[3].ToString()).ToString("0.00");
                                oCFDConceptos.Importe = decimal.Parse(lector[4].ToString()).ToString("0.00");
                                oCFDConceptos.TrasladarIVA = "1";
                                oCFDConceptos.Descuento = "0";
                                oCFDConceptos.idClaveProdServ = lector[5].ToString();
                                oCFDConceptos.TipoFactor = lector[6].ToString();
                                oCFDConceptos.TasaIVA = decimal.Parse(lector[7].ToString()).ToString("0.00");
                                oCFDConceptos.IVATRAS_Importe = decimal.Parse(lector[8].ToString()).ToString("0.00");
                                // The line base is the amount column itself.
                                oCFDConceptos.Base = decimal.Parse(lector[4].ToString()).ToString("0.00");//Subtotal por concepto

                                // A positive IEPS amount in column 11 marks the line as carrying
                                // IEPS; the text is parsed as double only for this comparison.
                                if (double.Parse(lector[11].ToString()) > 0)
                                {
                                    oCFDConceptos.BaseIEPS = decimal.Parse(lector[4].ToString()).ToString("0.00");
                                    // The double negation reads as "flag false": then the IVA base
                                    // is the amount alone, otherwise amount plus IEPS, for example
                                    // 100.00 + 8.00 = "108.00".
                                    oCFDConceptos.BaseIVA = !SumaSubtotalYIeps == true ? decimal.Parse(decimal.Parse(lector[4].ToString()).ToString()).ToString("0.00") : decimal.Parse((decimal.Parse(lector[4].ToString()) + decimal.Parse(lector[11].ToString())).ToString()).ToString("0.00");
                                    oCFDConceptos.IEPSTRAS_Importe = decimal.Parse(lector[11].ToString()).ToString("0.00");
                                    oCFDConceptos.TasaIEPS = decimal.Parse(lector[10].ToString()).ToString("0.00");
                                    oCFDConceptos.FactorIEPS = lector[9].ToString();
                                    oCFDConceptos.TrasladarIEPS = "1";

                                }
                                else
                                {
                                    // Without IEPS the IEPS fields are zeroed and the IVA base is
                                    // the plain amount, whatever the flag says.
                                    oCFDConceptos.BaseIEPS = "0";
                                    oCFDConceptos.BaseIVA = decimal.Parse(lector[4].ToString()).ToString("0.00");
                                    oCFDConceptos.IEPSTRAS_Importe = "0";
                                    oCFDConceptos.TrasladarIEPS = "0";


                                }
                                // Note the order: the unit id comes from column 13 and the unit
                                // name from column 12.
                                oCFDConceptos.idUnidadMedida = lector[13].ToString();
                                oCFDConceptos.UnidadMedida = lector[12].ToString();



                                // Line-level retentions are always zero, matching the header's
                                // zero retained total.
                                oCFDConceptos.IVARET_Importe = "0";
                                oCFDConceptos.ISRRET_Importe = "0";



                                // An IVA transfer entry is added only when the line's IVA amount
                                // is above zero, so zero-IVA lines still become concepts but add
                                // no IVA entry.
                                if (double.Parse(lector[8].ToString()) > 0)//iva
                                {

                                    objCFDImpuestosTraslados = new BrameLix.BRL.CFDImpuestosTraslados();
                                    objCFDImpuestosTraslados.IdRegistroTraslado = Con.ToString();
                                    objCFDImpuestosTraslados.Impuesto = "IVA";
                                    objCFDImpuestosTraslados.Importe = decimal.Parse(lector[8].ToString()).ToString("0.00");
                                    objCFDImpuestosTraslados.Tasa = decimal.Parse(lector[7].ToString()).ToString("0.00");
                                    // TasaOCuota takes the header factor type from the Glo*
                                    // fields, not the row's own factor column.
                                    objCFDImpuestosTraslados.TasaOCuota = GloTIPOFACTOR;
                                    objCFDImpuestosTraslados.IEPSTRAS_Importe = "0";
                                    objCFDImpuestosTraslados.IVATRAS_Importe = "0";
                                    // Uses the same base rule as the concept's BaseIVA, so both
                                    // stay equal for a given line.
                                    objCFDImpuestosTraslados.Base = !SumaSubtotalYIeps == true ? decimal.Parse(decimal.Parse(lector[4].ToString()).ToString()).ToString("0.00") : decimal.Parse((decimal.Parse(lector[4].ToString()) + decimal.Parse(lector[11].ToString())).ToString()).ToString("0.00");
                                    newCFD.Impuestos.Traslados.Add(objCFDImpuestosTraslados);

                                }
                                // The IEPS entry gets id Con + 1, its rate from column 10 and its
                                // amount from column 11.
                                if (double.Parse(lector[11].ToString()) > 0)//ieps
                                {

                                    objCFDImpuestosTraslados = new BrameLix.BRL.CFDImpuestosTraslados();
                                    objCFDImpuestosTraslados.IdRegistroTraslado = (Con + 1).ToString();
                                    objCFDImpuestosTraslados.Impuesto = "IEPS";
                                    objCFDImpuestosTraslados.Importe = decimal.Parse(lector[11].ToString()).ToString("0.00");
                                    objCFDImpuestosTraslados.Tasa = decimal.Parse(lector[10].ToString()).ToString("0.00");
                                    objCFDImpuestosTraslados.TasaOCuota = GloTIPOFACTOR;
                                    objCFDImpuestosTraslados.FactorIepsTras = GloTIPOFACTOR;
                                    objCFDImpuestosTraslados.IEPSTRAS_Importe = "0";
                                    objCFDImpuestosTraslados.IVATRAS_Importe = "0";
                                    // The IEPS base is the plain amount, not amount plus IEPS.
                                    objCFDImpuestosTraslados.Base = decimal.Parse(lector[4].ToString()).ToString("0.00");
                                    newCFD.Impuestos.Traslados.Add(objCFDImpuestosTraslados);
                                }


                                oCFDConceptos.RetenerIVA = "0";
                                oCFDConceptos.RetenerISR = "0";
                                // Every concept is marked with ObjetoImp "02" and no retentions.
                                oCFDConceptos.ObjetoImp = "02";

                                newCFD.Conceptos.Add(oCFDConceptos);
                                // Advances past both reserved ids, whether or not either tax entry
                                // was added.
                                Con = Con + 2;
                            }
                        }
                        catch (Exception e)
                        {
                            log.Llenalog(e.Source.ToString() + " " + e.Message);
                            // Wrapped with the procedure name; the finally closes the connection
                            // and the reader whether or not a row failed.
                            throw new Exception("DameFacDig_Parte_2_Maestro2 " + e.Message, e);
                        }
                        finally
                        {
                            if (conexionDigital != null)
                                conexionDigital.Close();
                            if (lector != null)
                                lector.Close();
                        }
                    }
                    // Set to true only when Insertar reports failure; the send step below checks
                    // it.
                    var ValidacionesFactura = false;

                    var StrError = "";
                    // Exportacion is always "01" here.
                    newCFD.Exportacion = "01";

                    // The regime code goes into idRegimen, while the description was already added
                    // through RegimenesFiscales.
                    newCFD.idRegimen = GloREGIMEN;

                    var EsSustitucion = false;
                    // A non-empty UUID from the header query turns the invoice into a
                    // substitution: TipoRelacion "04", and the UUID is put both in
                    // UUIDRelacionados and in the UUIDRel list.
                    if (GloUUIDSUSTITUCION.Length > 0)
                    {
                        EsSustitucion = true;
                        newCFD.TipoRelacion = "04";
                        newCFD.UUIDRelacionados = GloUUIDSUSTITUCION;
                        newCFD.UUIDRel.Add(GloUUIDSUSTITUCION);
                    }
                    var jsonCFD = JsonConvert.SerializeObject(newCFD);
                    try
                    {
                        // Insertar gets the library connection, the fixed flags true and false,
                        // and the substitution flag; a false return means the library's reasons
                        // are in MensajesSistema.ListaMensajes.
                        if (!newCFD.Insertar(conexion, true, false, EsSustitucion))
                        {
                            // The return inside the loop means only the first message is recorded,
                            // tagged "M", before the method leaves with IdResult 0.
                            foreach (var mensaje in newCFD.MensajesSistema.ListaMensajes)
                            {//Aqui guarda los errores
                                StrError = mensaje.TextoMensaje + " " + mensaje.Contexto;
                                Inserta_Tbl_FacturasNoGeneradas(oClv_Factura, "M", StrError);
                                result.IdResult = 0;
                                ValidacionesFactura = true;
                                result.Message = "Error al generar la factura fiscal";
                                return result;
                            }
                        }
                        else
                        {//Aqui guarda factura exitosa
                            // IdCFD is parsed as long; the link record is written with an empty
                            // serie and type "M".
                            GloClv_FacturaCFD = 0;
                            GloClv_FacturaCFD = long.Parse(newCFD.IdCFD);
                            result.IdResult = GloClv_FacturaCFD;
                            UPS_Inserta_Rel_FacturasCFD((long)oClv_Factura, GloClv_FacturaCFD, "", "M");
                        }
                    }
                    catch (Exception e)
                    {
                        log.Llenalog(e.Source.ToString() + " " + e.Message);
                        // Any exception from Insertar, the id parse or the link insert is logged
                        // and rethrown under this label.
                        throw new Exception("Inserta_Tbl_FacturasNoGeneradas " + e.Message, e);

                    }
                    // The invoice is sent only when a positive id was stored and the library did
                    // not reject it.
                    if (GloClv_FacturaCFD > 0 && !ValidacionesFactura)
                    {
                        this.EnviarFactura.EnvioFactura(GloClv_FacturaCFD);
                    }
                    // Fetches the stored PDF for the new invoice and writes it under the
                    // application folder.
                    using (var conexionReporte = new SqlConnection(ConnectionString))
                    {
                        // Files go to the Reportes folder under the application base directory;
                        // FileStream cannot create that folder.
                        string exactPath = AppDomain.CurrentDomain.BaseDirectory;
                        IDataReader lector = null;
                        try
                        {

                            if (conexionReporte.State == ConnectionState.Closed)
                                conexionReporte.Open();
                            // Uses the id just stored in GloClv_FacturaCFD, not the earlier
                            // existence check, which was 0 on this branch.
                            var comando = new SqlCommand("EXEC ObtienePDFFacturaFiscal @Clv_FacturaCFD");
                            comando.CommandTimeout = 0;
                            comando.Connection = conexionReporte;

                            var parametroFacturaCFD = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                            parametroFacturaCFD.Direction = ParameterDirection.Input;
                            parametroFacturaCFD.Value = GloClv_FacturaCFD;
                            comando.Parameters.Add(parametroFacturaCFD);

                            lector = comando.ExecuteReader();
                            while (lector.Read())
                            {
                                try
                                {
                                    // A new GUID per row keeps concurrent calls from writing the
                                    // same file; if several rows come back, urlReporte ends with
                                    // the last name.
                                    string fileName = Guid.NewGuid().ToString() + ".pdf";
                                    string dir = exactPath + "/Reportes/" + fileName;
                                    // Column 0 must be varbinary; a NULL value fails the byte[]
                                    // cast. On this branch the empty catch discards any file
                                    // error, so urlReporte stays unset while the stored invoice
                                    // remains.
                                    byte[] bytes = (byte[])lector[0];
                                    // OpenOrCreate on a fresh GUID name always creates a new file.
                                    System.IO.FileStream fsNewFile = new System.IO.FileStream(dir, System.IO.FileMode.OpenOrCreate);
                                    fsNewFile.Write(bytes, 0, bytes.Length);
                                    fsNewFile.Close();
                                    result.urlReporte = fileName;

                                }
                                catch (Exception)
                                {
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            // Errors from the query or the reader are rethrown under this label.
                            throw new Exception("Error getting data ConRelClienteObs " + e.Message, e);
                        }
                        finally
                        {
                            if (conexionReporte != null)
                                conexionReporte.Close();
                            if (lector != null)
                                lector.Close();
                        }
                    }


                    // Clears the cheque field after the invoice is stored.
                    GloTxtUlt4DigCheque = "";

                    // Sets es-MX with a dd/MM/yyyy short date on the current thread; this affects
                    // later culture-dependent parsing and formatting on this thread, including the
                    // decimal.Parse calls of the next invoice handled there.
                    CultureInfo culture = new CultureInfo("es-MX");
                    culture.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                    Thread.CurrentThread.CurrentCulture = culture;
                }
                else
                {
                    // The invoice already exists: only its PDF is written, and IdResult keeps
                    // whatever value ResultEntity starts with.
                    using (var conexion = new SqlConnection(ConnectionString))
                    {
                        string exactPath = AppDomain.CurrentDomain.BaseDirectory;
                        IDataReader lector = null;
                        try
                        {

                            if (conexion.State == ConnectionState.Closed)
                                conexion.Open();
                            var comando = new SqlCommand("EXEC ObtienePDFFacturaFiscal @Clv_FacturaCFD");
                            comando.CommandTimeout = 0;
                            comando.Connection = conexion;

                            var parametroFacturaCFD = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                            parametroFacturaCFD.Direction = ParameterDirection.Input;
                            // The key is the id returned by the existence check, which is non-zero
                            // on this branch.
                            parametroFacturaCFD.Value = (object)oClv_FacturaCFD ?? DBNull.Value;
                            comando.Parameters.Add(parametroFacturaCFD);

                            lector = comando.ExecuteReader();
                            while (lector.Read())
                            {
                                try
                                {
                                    string fileName = Guid.NewGuid().ToString() + ".pdf";
                                    string dir = exactPath + "/Reportes/" + fileName;
                                    byte[] bytes = (byte[])lector[0];
                                    System.IO.FileStream fsNewFile = new System.IO.FileStream(dir, System.IO.FileMode.OpenOrCreate);
                                    fsNewFile.Write(bytes, 0, bytes.Length);
                                    fsNewFile.Close();
                                    result.urlReporte = fileName;
                                    result.Message = "La factura fiscal ya existe";

                                }
                                catch (Exception ex)
                                {
                                    // Unlike the new-invoice branch, a file error is rethrown here
                                    // and then wrapped a second time by the outer catch.
                                    throw new Exception("Error No se pudo generar el archivo " + ex.Message, ex);
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            throw new Exception("Error getting data ConRelClienteObs " + e.Message, e);
                        }
                        finally
                        {
                            if (conexion != null)
                                conexion.Close();
                            if (lector != null)
                                lector.Close();
                        }
                    }
                }
            }
            else
            {
                // Reached when BusFacFiscalMaestro returns 0 or less.
                result.IdResult = -1;
                result.Message = "El contrato maestro no tiene datos fiscales";
            }
            return result;
        }

        /// <summary>
        /// Reprints an existing invoice: IdResult 0 when none exists; 1 and a file name for each
        /// PDF row written. If the procedure returns no rows, IdResult and Message keep their
        /// initial values.
        /// </summary>
        public ResultEntity GetImprimeFacturaFiscal(long? oClv_Factura)
        {
            long? oClv_FacturaCFD = 0;
            ResultEntity result = new ResultEntity();
            // The same "M" existence check as the main method; 0 means no stored invoice.
            oClv_FacturaCFD = SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "M");
            if (oClv_FacturaCFD == 0)
            {
                result.IdResult = 0;
                result.Message = "La factura no se puede imprimir ya que no cuenta con folio fiscal";
                return result;
            }
            else
            {
                using (var conexion = new SqlConnection(ConnectionString))
                {
                    string exactPath = AppDomain.CurrentDomain.BaseDirectory;
                    IDataReader lector = null;
                    try
                    {

                        if (conexion.State == ConnectionState.Closed)
                            conexion.Open();
                        var comando = new SqlCommand("EXEC ObtienePDFFacturaFiscal @Clv_FacturaCFD");
                        comando.CommandTimeout = 0;
                        comando.Connection = conexion;

                        var parametroFacturaCFD = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                        parametroFacturaCFD.Direction = ParameterDirection.Input;
                        parametroFacturaCFD.Value = (object)oClv_FacturaCFD ?? DBNull.Value;
                        comando.Parameters.Add(parametroFacturaCFD);

                        lector = comando.ExecuteReader();
                        while (lector.Read())
                        {
                            try
                            {
                                string fileName = Guid.NewGuid().ToString() + ".pdf";
                                string dir = exactPath + "/Reportes/" + fileName;
                                byte[] bytes = (byte[])lector[0];
                                System.IO.FileStream fsNewFile = new System.IO.FileStream(dir, System.IO.FileMode.OpenOrCreate);
                                fsNewFile.Write(bytes, 0, bytes.Length);
                                fsNewFile.Close();
                                result.IdResult = 1;
                                result.urlReporte = fileName;
                                result.Message = "La factura se imprimio correctamente";

                            }
                            catch (Exception ex)
                            {
                                // File errors are wrapped here and again by the outer catch, so
                                // callers see two wrapping levels.
                                throw new Exception("Error No se pudo generar el archivo " + ex.Message, ex);
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        throw new Exception("Error getting data ConRelClienteObs " + e.Message, e);
                    }
                    finally
                    {
                        if (conexion != null)
                            conexion.Close();
                        if (lector != null)
                            lector.Close();
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Resends a stored invoice and turns any failure into IdResult 0 with a message instead of
        /// an exception.
        /// </summary>
        public ResultEntity GetEnviaFacturaFiscal(long? oClv_Factura)
        {
            ResultEntity result = new ResultEntity();
            try
            {
                long? oClv_FacturaCFD = 0;
                // A lookup error is wrapped by the helper, so the catch below reports the
                // procedure's own message through InnerException.
                oClv_FacturaCFD = SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "M");
                if (oClv_FacturaCFD == 0)
                {
                    result.IdResult = 0;
                    result.Message = "La factura no se puede enviar ya que no cuenta con folio fiscal";
                    return result;
                }
                // Sends by the stored invoice id returned from the check, not by the master key.
                this.EnviarFactura.EnvioFactura(oClv_FacturaCFD);
                result.IdResult = 1;
                result.Message = "La factura se envió correctamente";
            }
            catch (Exception e)
            {
                result.IdResult = 0;
                // Shows the first inner message when there is one, else the outer message; deeper
                // levels are not unwrapped.
                result.Message = e.InnerException != null ? e.InnerException.Message : e.Message;
                return result;
            }
            return result;
        }


        /// <summary>
        /// Clears both ids first, then fills them from the procedure's output parameters. The
        /// company id must end up numeric because the main method parses it.
        /// </summary>
        public void Dime_Aque_Compania_FacturarleMaestrotvzac(long? oClv_Factura)
        {
            locID_Compania_Mizart = "";
            locID_Sucursal_Mizart = "";

            using (var conexion = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (conexion.State == ConnectionState.Closed)
                        conexion.Open();
                    var comando = new SqlCommand("Dime_Aque_Compania_FacturarleMaestro");
                    comando.CommandType = CommandType.StoredProcedure;
                    comando.CommandTimeout = 0;
                    comando.Connection = conexion;

                    var parametro = new SqlParameter("@Clv_FacturaMaestro", SqlDbType.BigInt);
                    parametro.Direction = ParameterDirection.Input;
                    parametro.Value = oClv_Factura;
                    comando.Parameters.Add(parametro);

                    // Both outputs are VarChar(50) and are read back as text.
                    var parametro2 = new SqlParameter("@ID_Compania_Mizart", SqlDbType.VarChar, 50);
                    parametro2.Direction = ParameterDirection.Output;
                    parametro2.Value = 0;
                    comando.Parameters.Add(parametro2);

                    var parametro3 = new SqlParameter("@ID_Sucursal_Mizart", SqlDbType.VarChar, 50);
                    parametro3.Direction = ParameterDirection.Output;
                    parametro3.Value = "";
                    comando.Parameters.Add(parametro3);

                    comando.ExecuteNonQuery();
                    // A NULL output turns into an empty string through DBNull.ToString, which
                    // later fails Int32.Parse and selects the company-only emitter overload.
                    locID_Compania_Mizart = parametro2.Value.ToString();
                    locID_Sucursal_Mizart = parametro3.Value.ToString();
                }
                catch (Exception e)
                {
                    log.Llenalog(e.Source.ToString() + " " + e.Message);
                    throw new Exception("Error Dime_Aque_Compania_FacturarleMaestro" + e.Message, e);
                }
                finally
                {
                    if (conexion != null)
                        conexion.Close();
                }
            }
        }

        /// <summary>
        /// Clears every header field, then refills all sixteen from one call's outputs, so no value
        /// from an earlier invoice survives a successful call. The company argument is the one
        /// parsed from the company id field.
        /// </summary>
        public void Usp_Ed_DameDatosFacDigMaestrotvzac(long? oCLV_FActura, int oCompania)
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
            GloUUIDSUSTITUCION = "";
            using (var conexion = new SqlConnection(ConnectionString))
            {
                IDataReader lector = null;
                try
                {
                    if (conexion.State == ConnectionState.Closed)
                        conexion.Open();
                    var comando = new SqlCommand("Usp_Ed_DameDatosFacDigMaestro");
                    comando.CommandType = CommandType.StoredProcedure;
                    comando.CommandTimeout = 0;
                    comando.Connection = conexion;


                    var parametro = new SqlParameter("@CLV_FACTURA", SqlDbType.BigInt);
                    parametro.Direction = ParameterDirection.Input;
                    parametro.Value = oCLV_FActura;
                    comando.Parameters.Add(parametro);

                    var parametroCompania = new SqlParameter("@IDCOMPANIA", SqlDbType.Int);
                    parametroCompania.Direction = ParameterDirection.Input;
                    parametroCompania.Value = oCompania;
                    comando.Parameters.Add(parametroCompania);

                    // Output sizes set the maximum length accepted back from the procedure, for
                    // example 4 characters for numCtaPago, TIPOFACTOR and USOCFD, and 36 for the
                    // substitution UUID.
                    var parametro1 = new SqlParameter("@FORMADEPAGO", SqlDbType.VarChar, 250);
                    parametro1.Direction = ParameterDirection.Output;
                    parametro1.Value = "";
                    comando.Parameters.Add(parametro1);

                    var parametro2 = new SqlParameter("@CONDICIONESDEPAGO", SqlDbType.VarChar, 250);
                    parametro2.Direction = ParameterDirection.Output;
                    parametro2.Value = "";
                    comando.Parameters.Add(parametro2);

                    var parametro3 = new SqlParameter("@MOTIVODESCUENTO", SqlDbType.VarChar, 250);
                    parametro3.Direction = ParameterDirection.Output;
                    parametro3.Value = "";
                    comando.Parameters.Add(parametro3);

                    var parametro4 = new SqlParameter("@METODODEPAGO", SqlDbType.VarChar, 250);
                    parametro4.Direction = ParameterDirection.Output;
                    parametro4.Value = "";
                    comando.Parameters.Add(parametro4);

                    var paramtro5 = new SqlParameter("@TIPODECOMPROBANTE", SqlDbType.VarChar, 250);
                    paramtro5.Direction = ParameterDirection.Output;
                    paramtro5.Value = "";
                    comando.Parameters.Add(paramtro5);

                    var paramtro6 = new SqlParameter("@PAGOENPARCIALIDADES", SqlDbType.VarChar, 250);
                    paramtro6.Direction = ParameterDirection.Output;
                    paramtro6.Value = "";
                    comando.Parameters.Add(paramtro6);

                    var paramtro7 = new SqlParameter("@LUGAREXPEDICION", SqlDbType.VarChar, 250);
                    paramtro7.Direction = ParameterDirection.Output;
                    paramtro7.Value = "";
                    comando.Parameters.Add(paramtro7);

                    var paramtro8 = new SqlParameter("@REGIMEN", SqlDbType.VarChar, 400);
                    paramtro8.Direction = ParameterDirection.Output;
                    paramtro8.Value = "";
                    comando.Parameters.Add(paramtro8);

                    var paramtro9 = new SqlParameter("@MONEDA", SqlDbType.VarChar, 15);
                    paramtro9.Direction = ParameterDirection.Output;
                    paramtro9.Value = "";
                    comando.Parameters.Add(paramtro9);

                    var paramtro10 = new SqlParameter("@VERSON", SqlDbType.VarChar, 15);
                    paramtro10.Direction = ParameterDirection.Output;
                    paramtro10.Value = "";
                    comando.Parameters.Add(paramtro10);

                    var paramtro11 = new SqlParameter("@numCtaPago", SqlDbType.VarChar, 4);
                    paramtro11.Direction = ParameterDirection.Output;
                    paramtro11.Value = "";
                    comando.Parameters.Add(paramtro11);

                    var paramtro12 = new SqlParameter("@TIPOFACTOR", SqlDbType.VarChar, 4);
                    paramtro12.Direction = ParameterDirection.Output;
                    paramtro12.Value = "";
                    comando.Parameters.Add(paramtro12);

                    var paramtro13 = new SqlParameter("@USOCFD", SqlDbType.VarChar, 4);
                    paramtro13.Direction = ParameterDirection.Output;
                    paramtro13.Value = "";
                    comando.Parameters.Add(paramtro13);

                    var paramtro14 = new SqlParameter("@FECHAFACTURA", SqlDbType.VarChar, 20);
                    paramtro14.Direction = ParameterDirection.Output;
                    paramtro14.Value = "";
                    comando.Parameters.Add(paramtro14);

                    var paramtro15 = new SqlParameter("@TIPOCAMBIO", SqlDbType.VarChar, 25);
                    paramtro15.Direction = ParameterDirection.Output;
                    paramtro15.Value = "";
                    comando.Parameters.Add(paramtro15);

                    var paramtro16 = new SqlParameter("@UUIDSustitucion", SqlDbType.VarChar, 36);
                    paramtro16.Direction = ParameterDirection.Output;
                    paramtro16.Value = "";
                    comando.Parameters.Add(paramtro16);

                    // The outputs are read only after the command completes; NULL outputs become
                    // empty strings.
                    comando.ExecuteNonQuery();

                    GloFORMADEPAGO = parametro1.Value.ToString();
                    GloCONDICIONESDEPAGO = parametro2.Value.ToString();
                    GloMOTIVODESCUENTO = parametro3.Value.ToString();
                    GloMETODODEPAGO = parametro4.Value.ToString();
                    GloTIPODECOMPROBANTE = paramtro5.Value.ToString();
                    GloPAGOENPARCIALIDADES = paramtro6.Value.ToString();
                    GloLUGAREXPEDICION = paramtro7.Value.ToString();
                    GloREGIMEN = paramtro8.Value.ToString();
                    GloMONEDA = paramtro9.Value.ToString();
                    GloVERSON = paramtro10.Value.ToString();
                    GlonumCtaPago = paramtro11.Value.ToString();
                    GloTIPOFACTOR = paramtro12.Value.ToString();
                    GloUSOCFD = paramtro13.Value.ToString();
                    // The output named FECHAFACTURA is stored in GloFECHAVIGENCIA.
                    GloFECHAVIGENCIA = paramtro14.Value.ToString();
                    GloTIPOCAMBIO = paramtro15.Value.ToString();
                    // A non-empty value here makes the main method build a substitution with
                    // relation type "04".
                    GloUUIDSUSTITUCION = paramtro16.Value.ToString();
                }
                catch (Exception e)
                {
                    log.Llenalog(e.Source.ToString() + " " + e.Message);
                    throw new Exception("Error Usp_Ed_DameDatosFacDigMaestro " + e.Message, e);
                }
                finally
                {
                    if (conexion != null)
                        conexion.Close();
                    if (lector != null)
                        lector.Close();
                }
            }
        }

        /// <summary>
        /// Records the link between a master invoice key and its stored invoice id, with a serie of
        /// up to 5 characters and a one-character type. Errors are rethrown wrapped and are not
        /// logged.
        /// </summary>
        public void UPS_Inserta_Rel_FacturasCFD(long oCLV_FActura, long oClv_FacturaCFD, string oSerie, string oTipo)
        {
            using (var conexion = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (conexion.State == ConnectionState.Closed)
                        conexion.Open();
                    var comando = new SqlCommand("UPS_Inserta_Rel_FacturasCFD");
                    comando.CommandType = CommandType.StoredProcedure;
                    comando.CommandTimeout = 0;
                    comando.Connection = conexion;

                    var parametroFactura = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    parametroFactura.Direction = ParameterDirection.Input;
                    parametroFactura.Value = oCLV_FActura;
                    comando.Parameters.Add(parametroFactura);

                    var parametroFacturaCFD = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                    parametroFacturaCFD.Direction = ParameterDirection.Input;
                    parametroFacturaCFD.Value = oClv_FacturaCFD;
                    comando.Parameters.Add(parametroFacturaCFD);

                    var parametroSerie = new SqlParameter("@Serie", SqlDbType.VarChar, 5);
                    parametroSerie.Direction = ParameterDirection.Input;
                    parametroSerie.Value = oSerie;
                    comando.Parameters.Add(parametroSerie);

                    var parametroTipo = new SqlParameter("@tipo", SqlDbType.VarChar, 1);
                    parametroTipo.Direction = ParameterDirection.Input;
                    parametroTipo.Value = oTipo;
                    comando.Parameters.Add(parametroTipo);

                    comando.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    throw new Exception("Error UPS_Inserta_Rel_FacturasCFD" + e.Message, e);
                }
                finally
                {
                    if (conexion != null)
                        conexion.Close();
                }
            }
        }

        /// <summary>
        /// Returns the receiver id the procedure finds for a master invoice; 0 or less means none,
        /// and the result is never null.
        /// </summary>
        public long? BusFacFiscalOledbMaestrotvzac(long? oClv_Factura)
        {
            long oident;
            oident = 0;
            using (var conexion = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (conexion.State == ConnectionState.Closed)
                        conexion.Open();
                    var comando = new SqlCommand("BusFacFiscalMaestro");
                    comando.CommandType = CommandType.StoredProcedure;
                    comando.CommandTimeout = 0;
                    comando.Connection = conexion;
                    var parametroFactura = new SqlParameter("@Clv_FacturaMaestro", SqlDbType.BigInt);
                    parametroFactura.Direction = ParameterDirection.Input;
                    parametroFactura.Value = oClv_Factura;
                    comando.Parameters.Add(parametroFactura);
                    // The procedure fills @ident as an int, which is then widened to long; a NULL
                    // output becomes empty text and long.Parse throws.
                    var parametroident = new SqlParameter("@ident", SqlDbType.Int);
                    parametroident.Direction = ParameterDirection.Output;
                    parametroident.Value = 0;
                    comando.Parameters.Add(parametroident);
                    comando.ExecuteNonQuery();
                    oident = long.Parse(parametroident.Value.ToString());
                }
                catch (Exception e)
                {
                    log.Llenalog(e.Source.ToString() + " " + e.Message);
                    throw new Exception("BusFacFiscalMaestro " + e.Message, e);
                }
                finally
                {
                    if (conexion != null)
                        conexion.Close();
                }
            }
            return oident;
        }

        /// <summary>
        /// Returns the stored digital invoice id for a key and type, or 0 when none exists; a NULL
        /// output makes long.Parse throw, wrapped with the procedure name.
        /// </summary>
        public long? SP_DIMESIEXISTEFACTURADIGITAL(long? oClv_Factura, string oTipoFact)
        {
            long intFac;
            intFac = 0;
            using (var conexion = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (conexion.State == ConnectionState.Closed)
                        conexion.Open();
                    var comando = new SqlCommand("SP_DIMESIEXISTEFACTURADIGITAL");
                    comando.CommandType = CommandType.StoredProcedure;
                    comando.CommandTimeout = 0;
                    comando.Connection = conexion;
                    var parametroFactura = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    parametroFactura.Direction = ParameterDirection.Input;
                    parametroFactura.Value = oClv_Factura;
                    comando.Parameters.Add(parametroFactura);
                    var parametroTipoFact = new SqlParameter("@TipoFact", SqlDbType.VarChar, 10);
                    parametroTipoFact.Direction = ParameterDirection.Input;
                    parametroTipoFact.Value = oTipoFact;
                    comando.Parameters.Add(parametroTipoFact);
                    var parametro = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                    parametro.Direction = ParameterDirection.Output;
                    parametro.Value = 0;
                    comando.Parameters.Add(parametro);
                    comando.ExecuteNonQuery();
                    intFac = long.Parse(parametro.Value.ToString());

                }
                catch (Exception e)
                {
                    throw new Exception("SP_DIMESIEXISTEFACTURADIGITAL " + e.Message, e);
                }
                finally
                {
                    if (conexion != null)
                        conexion.Close();
                }
                // Returned inside the using block, after the finally has closed the connection.
                return intFac;
            }
        }

        /// <summary>
        /// Writes a not-generated record with the reason text, up to 8000 characters. Returns 1 on
        /// success and 0 on any error, since the catch discards exceptions; the main method does
        /// not read the result.
        /// </summary>
        public long Inserta_Tbl_FacturasNoGeneradas(long? oCLV_FActura, string oTipo, string LocObs)
        {
            long intFac = 0;
            using (var conexion = new SqlConnection(ConnectionString))
            {
                try
                {
                    conexion.Open();
                    var comando = new SqlCommand("Inserta_Tbl_FacturasNoGeneradas");
                    comando.CommandType = CommandType.StoredProcedure;
                    comando.CommandTimeout = 0;
                    comando.Connection = conexion;

                    var parametroFactura = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    parametroFactura.Direction = ParameterDirection.Input;
                    parametroFactura.Value = oCLV_FActura;
                    comando.Parameters.Add(parametroFactura);

                    var parametroTipoFact = new SqlParameter("@TipoFact", SqlDbType.VarChar, 10);
                    parametroTipoFact.Direction = ParameterDirection.Input;
                    parametroTipoFact.Value = oTipo;
                    comando.Parameters.Add(parametroTipoFact);

                    var parametroObs = new SqlParameter("@Obs", SqlDbType.VarChar, 8000);
                    parametroObs.Direction = ParameterDirection.Input;
                    parametroObs.Value = LocObs;
                    comando.Parameters.Add(parametroObs);

                    comando.ExecuteNonQuery();

                    intFac = 1;
                    // The connection is closed and disposed here, and the using block disposes it
                    // again, which Dispose permits.
                    conexion.Close();
                    conexion.Dispose();

                }
                catch (Exception)
                {

                }
                return intFac;
            }
        }

        /// <summary>
        /// Looks up the description of a regime code through an output parameter; NULL comes back
        /// as an empty string, and other errors are rethrown wrapped with the procedure name.
        /// </summary>
        public string Sp_DescripcionRegimen(string oIdRegime)
        {
            string descRegimen = "";
            using (var conexion = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (conexion.State == ConnectionState.Closed)
                        conexion.Open();
                    var comando = new SqlCommand("Sp_DescripcionRegimen");
                    comando.CommandType = CommandType.StoredProcedure;
                    comando.CommandTimeout = 0;
                    comando.Connection = conexion;
                    var parametroIdRegime = new SqlParameter("@Id_Regimenfiscal", SqlDbType.VarChar, 50);
                    parametroIdRegime.Direction = ParameterDirection.Input;
                    parametroIdRegime.Value = oIdRegime;
                    comando.Parameters.Add(parametroIdRegime);
                    // The description output holds up to 250 characters; the initial 0 is replaced
                    // when the procedure sets it.
                    var parametroDesc = new SqlParameter("@Descripcion", SqlDbType.VarChar, 250);
                    parametroDesc.Direction = ParameterDirection.Output;
                    parametroDesc.Value = 0;
                    comando.Parameters.Add(parametroDesc);
                    comando.ExecuteNonQuery();
                    descRegimen = parametroDesc.Value.ToString();

                }
                catch (Exception e)
                {
                    throw new Exception("Sp_DescripcionRegimen " + e.Message, e);
                }
                finally
                {
                    if (conexion != null)
                        conexion.Close();
                }
            }
            return descRegimen;
        }
        #endregion

    }

}
