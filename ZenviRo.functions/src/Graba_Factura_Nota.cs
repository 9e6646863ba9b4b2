/*
 * Builds a fiscal document for a note, flagged through EsNotaCredito, stamps it through the CFD
 * object, stores its link to the note, sends it and writes its PDF under the Reportes folder; if a
 * document already exists, only the PDF is written. GetGraba_Factura_Nota drives the flow:
 * BusFacFiscalOledbNota finds the receptor id, Dime_Aque_Compania_FacturarleNOTA sets the company
 * and branch, the existence check decides the branch, and Usp_Ed_DameDatosFacDigNota fills the
 * Glo* settings before the CFD object is filled. The helpers pass results back through instance
 * fields rather than return values, so they must run in that order. Calls on one instance
 * overwrite each other's values. Each database helper opens and closes its own connection.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using System.Web;
using System.IO;
using System.Globalization;
using System.Threading;
using System.Web.Script.Serialization;
using softv.Entities;
using System.Runtime.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using BrameLix.DAL;
using BrameLix.BRL;


namespace ZenviRo.functions
{
    /// <summary>
    /// Holds the per-call state that the helpers write and GetGraba_Factura_Nota reads: the company
    /// and branch ids, the Glo* document settings and the resulting document id. The two
    /// configuration flags are parsed once, when an instance is constructed.
    /// </summary>
    public class Graba_Factura_Nota
    {
        /// <summary>
        /// Read when the instance is created. Every helper opens its own SqlConnection with this
        /// string. The stamping library connection is built separately and does not use it.
        /// </summary>
        private string ConnectionString = ConfigurationManager.ConnectionStrings["NEWSOFTV"].ConnectionString;
        /// <summary>
        /// Used only for the existence check. A nonzero result is treated as the id of the document
        /// already stored for the note, and 0 as none.
        /// </summary>
        private Graba_Factura_Digital grabaFacMaes = new Graba_Factura_Digital();
        /// <summary>
        /// Filled by Dime_Aque_Compania_FacturarleNOTA. A branch id that is empty or "0" makes the
        /// emitter be prepared from the company id alone.
        /// </summary>
        public string locID_Sucursal_Mizart = "";
        /// <summary>
        /// Must hold a number, because GetGraba_Factura_Nota passes Int64.Parse of it to
        /// Usp_Ed_DameDatosFacDigNota. An empty value, from a DBNull output, throws FormatException
        /// before any document is built.
        /// </summary>
        public string locID_Compania_Mizart = "";
        /// <summary>
        /// Set to the new or the existing document id. It keys the relation insert, the sending
        /// step and the PDF lookup.
        /// </summary>
        public long GloClv_FacturaCFD = 0;
        /// <summary>
        /// These string fields, through GloANIO, are refilled from output parameters by
        /// Usp_Ed_DameDatosFacDigNota and copied onto the CFD object when a new document is built.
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
        /// Copied into TasaOCuota of every IVA and IEPS transfer, and into FactorIepsTras for IEPS,
        /// instead of the per-row factor column.
        /// </summary>
        public string GloTIPOFACTOR = "";
        public string GloFORMAPAGO = "";
        public string GloTIPOCAMBIO = "";
        public string GloUSOCFD = "";
        public string GloFECHAVIGENCIA = "";
        /// <summary>
        /// Sent twice: as the UUIDRelacionados string and as the single entry added to the UUIDRel
        /// list.
        /// </summary>
        public string GloUUIDRel = "";
        public string GlonumCtaPago = "";
        public string GloPERIODICIDAD = "";
        public string GloMESES = "";
        public string GloANIO = "";
        /// <summary>
        /// Chooses the IVA base when a concept carries IEPS. When true, the base is Importe plus
        /// the IEPS amount, so 100 + 8 gives 108.000000. When false, it is Importe alone,
        /// 100.000000. bool.Parse accepts only "True" or "False" in any letter case, so any other
        /// setting value makes construction throw.
        /// </summary>
        public bool SumaSubtotalYIeps = bool.Parse(ConfigurationManager.AppSettings["SumaSubtotalYIeps"].ToString());
        /// <summary>
        /// Copied into CFDServ.EsTimbrePrueba for every new document.
        /// </summary>
        bool TimbrePrueba = bool.Parse(ConfigurationManager.AppSettings["TimbrePrueba"].ToString());

        #region GeneraFactura

        /// <summary>
        /// Returns a ResultEntity. IdResult is -1 when the receptor lookup gives 0 or less. It is 0
        /// when a document already exists or when Insertar reports messages. Otherwise it holds the
        /// new document id. urlReporte holds the file name of the PDF written under Reportes. The
        /// oIden argument is overwritten by the lookup before it is read.
        /// </summary>
        public ResultEntity GetGraba_Factura_Nota(long? oClv_Nota, long? oIden)
        {
            // Starts empty. Each branch below sets IdResult and, where it applies, Message and
            // urlReporte.
            ResultEntity result = new ResultEntity();
            // BusFacFiscalOledbNota returns the id the procedure yields. A positive value is later
            // passed as the receptor id to PrepararDatosReceptorPorId.
            oIden = BusFacFiscalOledbNota(oClv_Nota);
            // Created up front, but used only after a new document has been inserted.
            EnviarFactura clsEnviarFactura = new EnviarFactura();
            //Revisar si ya tiene que facturarse
            if (oIden > 0)
            {
                // Runs before the existence check, Usp_Ed_DameDatosFacDigNota and the emitter
                // setup, because the latter two read the company and branch fields this call sets.
                Dime_Aque_Compania_FacturarleNOTA(oClv_Nota);
                long? resExis = 0;
                // The same "O" type is passed later to the failure log and to the relation insert.
                resExis = grabaFacMaes.SP_DIMESIEXISTEFACTURADIGITAL(oClv_Nota, "O");
                // Zero means no document exists yet, so the full build runs. Any other value is
                // used as the existing document id in the else branch.
                if (resExis == 0)
                {
                    //Obtención de datos de los productos a facturar del contrato
                    String Sp_ImporteTotalConPuntos = "";
                    String Sp_SubTotal = "";
                    String Sp_TotalSinPuntos = "";
                    String Sp_Descuento = "";
                    String Sp_Iva = "";               
                    String Sp_Ieps = "";
                    String Sp_TasaIva = "";
                    String Sp_TasaIeps = "";
                    String Sp_Fecha = "";
                    String Sp_TotalImpuestos = "";

                    // Part 1 returns the note totals only as output parameters. The command
                    // therefore runs with ExecuteNonQuery, and the values are read after it
                    // returns.
                    using (SqlConnection conn = new SqlConnection(ConnectionString))
                    {
                        try
                        {
                            // The connection was just created, so its state is Closed and Open
                            // runs. The same guard appears in every helper.
                            if (conn.State == ConnectionState.Closed) conn.Open();
                            var cmd = new SqlCommand("DameFacDig_Parte_1Nota", conn);
                            cmd.CommandType = CommandType.StoredProcedure;
                            // A timeout of 0 lets the command wait with no limit. Every command in
                            // this class sets it.
                            cmd.CommandTimeout = 0;

                            SqlParameter param = new SqlParameter("@Clv_Nota", SqlDbType.BigInt);
                            param.Direction = ParameterDirection.Input;
                            param.Value = oClv_Nota;
                            cmd.Parameters.Add(param);

                            SqlParameter param1 = new SqlParameter("@TotalConPuntos", SqlDbType.Money);
                            param1.Direction = ParameterDirection.Output;
                            param1.Value = 0;
                            cmd.Parameters.Add(param1);

                            SqlParameter param2 = new SqlParameter("@SubTotal", SqlDbType.Money);
                            param2.Direction = ParameterDirection.Output;
                            param2.Value = 0;
                            cmd.Parameters.Add(param2);

                            SqlParameter param3 = new SqlParameter("@TotalSinPuntos", SqlDbType.Money);
                            param3.Direction = ParameterDirection.Output;
                            param3.Value = 0;
                            cmd.Parameters.Add(param3);

                            SqlParameter param4 = new SqlParameter("@Descuento", SqlDbType.Money);
                            param4.Direction = ParameterDirection.Output;
                            param4.Value = 0;
                            cmd.Parameters.Add(param4);

                            SqlParameter param5 = new SqlParameter("@iva", SqlDbType.Money);
                            param5.Direction = ParameterDirection.Output;
                            param5.Value = 0;
                            cmd.Parameters.Add(param5);

                            SqlParameter param6 = new SqlParameter("@ieps", SqlDbType.Money);
                            param6.Direction = ParameterDirection.Output;
                            param6.Value = 0;
                            cmd.Parameters.Add(param6);

                            SqlParameter param7 = new SqlParameter("@TasaIva", SqlDbType.Money);
                            param7.Direction = ParameterDirection.Output;
                            param7.Value = 0;
                            cmd.Parameters.Add(param7);

                            SqlParameter param8 = new SqlParameter("@TasaIeps", SqlDbType.Money);
                            param8.Direction = ParameterDirection.Output;
                            param8.Value = 0;
                            cmd.Parameters.Add(param8);

                            // @Fecha is a DateTime output. It is read back with ToString, so its
                            // text follows the thread's current culture.
                            SqlParameter param9 = new SqlParameter("@Fecha", SqlDbType.DateTime);
                            param9.Direction = ParameterDirection.Output;
                            param9.Value = 0;
                            cmd.Parameters.Add(param9);

                            SqlParameter param10 = new SqlParameter("@TotalImpuestos", SqlDbType.Money);
                            param10.Direction = ParameterDirection.Output;
                            param10.Value = 0;
                            cmd.Parameters.Add(param10);

                            // Output values exist only after this call returns. Reading them
                            // earlier would give the initial values.
                            cmd.ExecuteNonQuery();

                            // Each money output is reparsed and formatted with two decimals, so
                            // 1234.5 becomes "1234.50". decimal.Parse uses the current culture. A
                            // DBNull output turns into an empty string, which makes Parse throw,
                            // and the catch wraps the error with the procedure name.
                            Sp_ImporteTotalConPuntos = decimal.Parse(param1.Value.ToString()).ToString("0.00");
                            Sp_SubTotal = decimal.Parse(param2.Value.ToString()).ToString("0.00");
                            //El total debe ser con impuestos
                            Sp_TotalSinPuntos = decimal.Parse(param3.Value.ToString()).ToString("0.00"); //Ok para Total
                            Sp_Descuento = decimal.Parse(param4.Value.ToString()).ToString("0.00");
                            Sp_Iva = decimal.Parse(param5.Value.ToString()).ToString("0.00");
                            Sp_Ieps = decimal.Parse(param6.Value.ToString()).ToString("0.00");
                            Sp_TasaIva = decimal.Parse(param7.Value.ToString()).ToString("0.00");
                            Sp_TasaIeps = decimal.Parse(param8.Value.ToString()).ToString("0.00");
                            Sp_Fecha = param9.Value.ToString();
                            Sp_TotalImpuestos = decimal.Parse(param10.Value.ToString()).ToString("0.00");
                        }
                        catch (System.Exception ex)
                        {
                            // Keeps the caught exception as InnerException. The prefix names the
                            // procedure that failed.
                            throw new System.Exception("Error getting data DameFacDig_Parte_1Nota " + ex.Message, ex);
                        }
                        finally
                        {
                            if (conn != null) conn.Close();

                        }
                    }

                    //Obtenemos la compañía a la que se le facturará el contrato
                    Usp_Ed_DameDatosFacDigNota(oClv_Nota.Value, Int64.Parse(locID_Compania_Mizart));

                    //Generamos la  factura Fiscal y si es no generada,mandar Fatal Error a la pantalla
                    DAConexion DAconexionCFD;
                    // The library connection is built from the HL service and the configured default
                    // user rather than from ConnectionString.
                    DAconexionCFD = new DAConexion("HL", DAVariablesSistema.UsuarioDefault, DAVariablesSistema.ClaveAccesoDefault);
                    CFD CFDServ = new CFD();

                    // The receptor id is the positive value from BusFacFiscalOledbNota, passed as
                    // a string to PrepararDatosReceptorPorId.
                    long? ClvUnicaCliente = 0;
                    ClvUnicaCliente = oIden;

                    CFDServ = new CFD();
                    // Inicializar is called on the fresh object before any property or list on it
                    // is filled.
                    CFDServ.Inicializar();

                    CFDServ.TipoCFD = CFD.TiposCFD.FacturaFiscal;
                    // A branch id other than empty or "0" selects the overload that takes both
                    // company and branch. Otherwise only the company id is used.
                    if (locID_Sucursal_Mizart.Length > 0 && locID_Sucursal_Mizart != "0")
                    {
                        // Emitter and receptor are both read through DAconexionCFD, not through
                        // ConnectionString.
                        CFDServ.PrepararDatosEmisorPorId(DAconexionCFD, locID_Compania_Mizart, locID_Sucursal_Mizart, false);
                    }
                    else
                    {
                        CFDServ.PrepararDatosEmisorPorId(DAconexionCFD, locID_Compania_Mizart, false);
                    }
                    CFDServ.PrepararDatosReceptorPorId(DAconexionCFD, ClvUnicaCliente.ToString(), "1", "0");
                    CFDServ.EsNotaCredito = "1";
                    CFDServ.EsTimbrePrueba = TimbrePrueba;
                    CFDServ.Timbrador = CFD.PAC.Facturacion_Digital;
                    CFDServ.Version = GloVERSON;
                    CFDServ.IdMoneda = "1";
                    CFDServ.FormaDePago = GloFORMADEPAGO;
                    CFDServ.CondicionesDePago = GloCONDICIONESDEPAGO;
                    // SubTotal, Descuento and Total take the two-decimal strings from part 1.
                    // Total uses the @TotalSinPuntos output.
                    CFDServ.SubTotal = Sp_SubTotal.ToString();
                    CFDServ.Descuento = Sp_Descuento.ToString();
                    CFDServ.MotivoDescuento = GloMOTIVODESCUENTO;
                    CFDServ.Total = Sp_TotalSinPuntos.ToString();
                    CFDServ.MetodoDePago = GloMETODODEPAGO;
                    CFDServ.TipoDeComprobante = GloTIPODECOMPROBANTE;
                    CFDServ.TipoComprobante33 = GloTIPODECOMPROBANTE;
                    CFDServ.PagoEnParcialiades = GloPAGOENPARCIALIDADES;
                    CFDServ.LugarExpedicion = GloLUGAREXPEDICION;
                    CFDServ.CuentaPago = GlonumCtaPago;
                    CFDServ.Moneda = GloMONEDA;
                    CFDServ.UsoCFDI = GloUSOCFD;
                    // The relation type is fixed in code. The related UUID comes from
                    // Usp_Ed_DameDatosFacDigNota.
                    CFDServ.TipoRelacion = "01";
                    CFDServ.UUIDRelacionados = GloUUIDRel;
                    // UUIDRel gets exactly one entry per document, even when GloUUIDRel is empty.
                    CFDServ.UUIDRel.Add(GloUUIDRel);
                    CFDServ.TipoCambio = GloTIPOCAMBIO;
                    //Method for add RegimenesFiscales
                    CFDRegimenesFiscales CFDRegimenes = new CFDRegimenesFiscales();
                    // Turns the regime id from Usp_Ed_DameDatosFacDigNota into its description.
                    // The document carries both: the description in this regime entry, and the id
                    // through idRegimen before Insertar.
                    String Regimen = Sp_DescripcionRegimen(GloREGIMEN);
                    CFDRegimenes.IdRegimen = "1";
                    CFDRegimenes.IdCFD = "0";
                    CFDRegimenes.Regimen = Regimen;
                    // Only one regime entry is added, with the fixed ids "1" and "0".
                    CFDServ.RegimenesFiscales.Add(CFDRegimenes);

                    //Method for add Impuestos
                    CFDServ.Impuestos.TotalImpuestosRetenidos = "0";
                    // Retained taxes are "0". The transferred total is the @TotalImpuestos value
                    // from part 1, not a sum of the transfer records added below.
                    CFDServ.Impuestos.TotalImpuestosTrasladados = Sp_TotalImpuestos.ToString();
                    CFDImpuestosTraslados CFDTraslados = new CFDImpuestosTraslados();

                    //Agrego los Conceptos de una nota
                    using (SqlConnection conn = new SqlConnection(ConnectionString))
                    {
                        IDataReader reader = null;
                        try
                        {
                            if (conn.State == ConnectionState.Closed) conn.Open();
                            // The note key is appended to the exec text rather than sent as a
                            // SqlParameter.
                            String consulta = "exec DameFacDig_Parte_2Nota ";
                            consulta = consulta + oClv_Nota;
                            SqlCommand cmd = new SqlCommand(consulta);
                            cmd.CommandTimeout = 0;
                            cmd.Connection = conn;

                            CFDConceptos CFDConceptos;

                            // i numbers the transfer records. Each concept reserves two ids, i for
                            // IVA and i + 1 for IEPS, and i then grows by 2. With three concepts
                            // the ids are 1/2, 3/4 and 5/6, even when a concept adds no transfer.
                            int i = 1;
                            // Rows are read in order, and each becomes one concept with up to two
                            // transfer records. No rows means a document with no concepts.
                            reader = cmd.ExecuteReader();
                            while (reader.Read())
                            {
                                CFDConceptos = new CFDConceptos();
                                CFDConceptos.Cantidad = reader[0].ToString();
                                CFDConceptos.NumeroIdentificacion = reader[1].ToString();
                                CFDConceptos.Descripcion = reader[2].ToString();
                                // Unit value and Importe are rounded to two decimals, while the
                                // IVA amount and Base keep six. For example, 33.3333 becomes
                                // "33.33" and "33.333300".
                                CFDConceptos.ValorUnitario = decimal.Parse(reader[3].ToString()).ToString("0.00");
                                CFDConceptos.Importe = decimal.Parse(reader[4].ToString()).ToString("0.00");
                                CFDConceptos.TrasladarIVA = "1";
                                // The per-concept discount is "0". Any discount reaches the
                                // document only through the Descuento total from part 1.
                                CFDConceptos.Descuento = "0";
                                CFDConceptos.idClaveProdServ = reader[5].ToString();
                                CFDConceptos.TipoFactor = reader[6].ToString();
                                CFDConceptos.TasaIVA = decimal.Parse(reader[7].ToString()).ToString("0.00");
                                // IVATRAS_Importe keeps six decimals, so 16 becomes "16.000000".
                                // TasaIVA keeps two.
                                CFDConceptos.IVATRAS_Importe = decimal.Parse(reader[8].ToString()).ToString("0.000000");
                                CFDConceptos.Base = decimal.Parse(reader[4].ToString()).ToString("0.000000");
                                //Verificar si existe Ieps 
                                if (double.Parse(reader[11].ToString()) > 0)
                                {
                                    // BaseIEPS is Importe with two decimals, while BaseIVA uses
                                    // six.
                                    CFDConceptos.BaseIEPS = decimal.Parse(reader[4].ToString()).ToString("0.00");
                                    // BaseIVA follows SumaSubtotalYIeps. With Importe 100 and IEPS
                                    // 8, it is "108.000000" when the flag is true and "100.000000"
                                    // when it is false.
                                    CFDConceptos.BaseIVA = !SumaSubtotalYIeps ? decimal.Parse(decimal.Parse(reader[4].ToString()).ToString()).ToString("0.000000") : (decimal.Parse(reader[4].ToString()) + decimal.Parse(reader[11].ToString())).ToString("0.000000");
                                    CFDConceptos.IEPSTRAS_Importe = decimal.Parse(reader[11].ToString()).ToString("0.00");
                                    CFDConceptos.TasaIEPS = decimal.Parse(reader[10].ToString()).ToString("0.00");
                                    // The concept's IEPS factor comes from column 9, while the
                                    // IEPS transfer record below uses GloTIPOFACTOR.
                                    CFDConceptos.FactorIEPS = reader[9].ToString();
                                    CFDConceptos.TrasladarIEPS = "1";
                                }
                                else
                                {
                                    CFDConceptos.BaseIEPS = "0";
                                    // Without IEPS, the IVA base is plain Importe whatever
                                    // SumaSubtotalYIeps says, since there is no amount to add.
                                    CFDConceptos.BaseIVA = decimal.Parse(reader[4].ToString()).ToString("0.000000");
                                    CFDConceptos.IEPSTRAS_Importe = "0";
                                    CFDConceptos.TrasladarIEPS = "0";
                                }
                                // Column 13 is the unit id and column 12 the unit name, read in
                                // reverse column order.
                                CFDConceptos.idUnidadMedida = reader[13].ToString();
                                CFDConceptos.UnidadMedida = reader[12].ToString();
                                // Retained IVA and ISR amounts are "0" for every concept.
                                CFDConceptos.IVARET_Importe = "0";
                                CFDConceptos.ISRRET_Importe = "0";

                                //Method for add Impuestos
                                if (double.Parse(reader[8].ToString()) > 0)
                                {
                                    CFDTraslados = new CFDImpuestosTraslados();
                                    CFDTraslados.IdRegistroTraslado = i.ToString();
                                    CFDTraslados.Impuesto = "IVA";
                                    CFDTraslados.Importe = decimal.Parse(reader[8].ToString()).ToString("0.000000");
                                    CFDTraslados.Tasa = decimal.Parse(reader[7].ToString()).ToString("0.00");
                                    CFDTraslados.TasaOCuota = GloTIPOFACTOR;
                                    CFDTraslados.IEPSTRAS_Importe = "0";
                                    CFDTraslados.IVATRAS_Importe = "0";
                                    // Uses the same SumaSubtotalYIeps rule as BaseIVA on the
                                    // concept, so the two bases match for each row.
                                    CFDTraslados.Base = !SumaSubtotalYIeps ? decimal.Parse(decimal.Parse(reader[4].ToString()).ToString()).ToString("0.000000") : (decimal.Parse(reader[4].ToString()) + decimal.Parse(reader[11].ToString())).ToString("0.000000");
                                    CFDServ.Impuestos.Traslados.Add(CFDTraslados);
                                }
                                // The IEPS transfer takes id i + 1. Its base is the plain Importe,
                                // with six decimals, whatever the flag says.
                                if (double.Parse(reader[11].ToString()) > 0)
                                {
                                    CFDTraslados = new CFDImpuestosTraslados();
                                    CFDTraslados.IdRegistroTraslado = (i + 1).ToString();
                                    CFDTraslados.Impuesto = "IEPS";
                                    CFDTraslados.Importe = decimal.Parse(reader[11].ToString()).ToString("0.000000");
                                    CFDTraslados.Tasa = decimal.Parse(reader[10].ToString()).ToString("0.00");
                                    CFDTraslados.TasaOCuota = GloTIPOFACTOR;
                                    CFDTraslados.FactorIepsTras = GloTIPOFACTOR;
                                    CFDTraslados.IEPSTRAS_Importe = "0";
                                    CFDTraslados.IVATRAS_Importe = "0";
                                    CFDTraslados.Base = decimal.Parse(reader[4].ToString()).ToString("0.000000");
                                    CFDServ.Impuestos.Traslados.Add(CFDTraslados);
                                }
                                CFDConceptos.RetenerIVA = "0";
                                CFDConceptos.RetenerISR = "0";
                                // Every concept is added with IVA transfer "1", retentions "0" and
                                // the ObjetoImp code fixed in code.
                                CFDConceptos.ObjetoImp = "03";
                                CFDServ.Conceptos.Add(CFDConceptos);
                                // Advances by two so the next concept's IVA and IEPS ids follow
                                // the pair just used.
                                i = i + 2;

                            }
                        }
                        catch (System.Exception ex)
                        {
                            throw new System.Exception("Error getting data ConRelClienteObs " + ex.Message, ex);
                        }
                        finally
                        {
                            if (conn != null) conn.Close();

                        }
                    }
                    bool blnError = false;
                    string strMsgError;
                    strMsgError = "";
                    // Exportacion, the regime id and the periodicity, months and year fields are
                    // set last, so the object is complete when Insertar runs.
                    CFDServ.Exportacion = "01";
                    CFDServ.idRegimen = GloREGIMEN;

                    CFDServ.Meses = GloMESES;
                    CFDServ.Periodicidad = GloPERIODICIDAD;

                    CFDServ.Anio = GloANIO;
                    try
                    {
                        // A false return from Insertar is the failure signal, with the reasons in
                        // MensajesSistema. The loop returns on its first message, so only that
                        // message is logged and the result comes back with IdResult 0.
                        if (!CFDServ.Insertar(DAconexionCFD, true, false, false))
                        {
                            foreach (DAMensajesSistema.RegistroMensaje Mensaje in CFDServ.MensajesSistema.ListaMensajes)
                            {
                                strMsgError = Mensaje.TextoMensaje + " " + Mensaje.Contexto;
                                // Inserta_Tbl_FacturasNoGeneradas swallows its own errors, so a
                                // failed log write does not stop the error result from being
                                // returned.
                                Inserta_Tbl_FacturasNoGeneradas(oClv_Nota, "O", strMsgError);
                                result.IdResult = 0;
                                blnError = true;
                                result.Message = "Error al generar la factura fiscal";
                                return result;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Wraps exceptions thrown by Insertar. The early return above is not an
                        // exception and passes through unchanged.
                        throw new Exception(" ERROR DameFacDig_Parte_2Nota " + ex.Message, ex);
                    }
                    //Enviar el PDF de la factura a la pantalla del cliente
                    GloClv_FacturaCFD = 0;
                    // IdCFD is a string on the CFD object and is parsed to long. The id becomes
                    // IdResult and the key for the relation, sending and PDF steps.
                    GloClv_FacturaCFD = Int64.Parse(CFDServ.IdCFD);
                    result.IdResult = GloClv_FacturaCFD;
                    // The link between the note and the stamped document is stored right after the
                    // stamp, before the sending and PDF steps, with an empty series and type "O".
                    UPS_Inserta_Rel_FacturasCFD(oClv_Nota.Value, GloClv_FacturaCFD, "", "O");
                    // EnvioFactura runs only when the parsed id is positive.
                    if (GloClv_FacturaCFD > 0 && !blnError)
                    {
                        clsEnviarFactura.EnvioFactura(GloClv_FacturaCFD);
                    }

                    // ObtienePDFFacturaFiscal returns the PDF bytes in column 0. Each row is
                    // written to a new file under BaseDirectory/Reportes, and urlReporte keeps the
                    // name of the last file written. If no row comes back, urlReporte stays unset.
                    using (SqlConnection conn = new SqlConnection(ConnectionString))
                    {
                        var url = AppDomain.CurrentDomain.BaseDirectory;
                        
                        IDataReader reader = null;
                        try
                        {
                            if (conn.State == ConnectionState.Closed) conn.Open();
                            SqlCommand cmd = new SqlCommand("EXEC ObtienePDFFacturaFiscal " + GloClv_FacturaCFD.ToString());
                            cmd.CommandTimeout = 0;
                            cmd.Connection = conn;

                            reader = cmd.ExecuteReader();
                            while (reader.Read())
                            {
                                try
                                {
                                    // A fresh GUID name per row makes OpenOrCreate create a new
                                    // file each time, so earlier PDFs are not overwritten.
                                    // FileStream does not create folders, so a missing Reportes
                                    // folder makes the write throw. Here the empty catch drops
                                    // that error.
                                    string ruta = Guid.NewGuid().ToString() + ".pdf";
                                    string filePath = url + "/Reportes/" + ruta;

                                    // Column 0 is cast directly to byte[]. A DBNull value fails
                                    // the cast, and the inner catch skips that row.
                                    byte[] fileContent = (byte[])reader[0];
                                    FileStream oFileStream = new FileStream(filePath, FileMode.OpenOrCreate);
                                    oFileStream.Write(fileContent, 0, fileContent.Length);
                                    oFileStream.Close();

                                    // Only the file name is returned, not the full path. The
                                    // caller joins it with the Reportes location.
                                    result.urlReporte = ruta;
                                }
                                catch (System.Exception ex)
                                {

                                }
                            }

                        }
                        catch (System.Exception ex)
                        {
                            throw new System.Exception("Error getting data ConRelClienteObs " + ex.Message, ex);
                        }
                        finally
                        {
                            if (conn != null) conn.Close();
                            if (reader != null) reader.Close();
                        }
                    }

                    //Se modifica la cultura de SISTEMA
                    CultureInfo newCulture = new CultureInfo("es-MX"); //And you get the new date separator
                    // The culture is set after the PDF step and stays on this thread after the
                    // method returns. Later decimal and date parsing on the thread, including the
                    // next call to this method, uses es-MX with a dd/MM/yyyy short date.
                    newCulture.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                    Thread.CurrentThread.CurrentCulture = newCulture; //And All is done.
                }
                else
                {
                    //Se puede mandar a imprimir, ya fue facturada
                    using (SqlConnection conn = new SqlConnection(ConnectionString))
                    {
                        // In this branch no document is built. Only the stored PDF is fetched, for
                        // the id found by the existence check.
                        var url = AppDomain.CurrentDomain.BaseDirectory;                      
                        IDataReader reader = null;
                        try
                        {
                            if (conn.State == ConnectionState.Closed)
                            {
                                conn.Open();
                            }                               
                            // GloClv_FacturaCFD is taken from the existing document found above.
                            GloClv_FacturaCFD = resExis.Value;
                            // Uses the existing document id rather than a newly inserted one.
                            SqlCommand cmd = new SqlCommand("EXEC ObtienePDFFacturaFiscal " + GloClv_FacturaCFD.ToString());
                            cmd.CommandTimeout = 0;
                            cmd.Connection = conn;

                            reader = cmd.ExecuteReader();
                            while (reader.Read())
                            {
                                try
                                {
                                    string ruta = Guid.NewGuid().ToString() + ".pdf";
                                    string filePath = url + "/Reportes/" + ruta;

                                    byte[] fileContent = (byte[])reader[0];
                                    FileStream oFileStream = new FileStream(filePath, FileMode.OpenOrCreate);
                                    oFileStream.Write(fileContent, 0, fileContent.Length);
                                    oFileStream.Close();

                                    result.urlReporte = ruta;
                                }
                                catch (Exception ex)
                                {
                                    // Unlike the new-document branch, a failed file write is
                                    // rethrown here and then wrapped again by the outer catch, so
                                    // the caller sees both messages.
                                    throw new Exception("Error No se pudo generar el archivo " + ex.Message, ex);
                                }
                            }

                        }
                        catch (System.Exception ex)
                        {
                            throw new System.Exception("Error getting data ConRelClienteObs " + ex.Message, ex);
                        }
                        finally
                        {
                            if (conn != null) conn.Close();
                            if (reader != null) reader.Close();
                        }
                    }

                    // IdResult 0 with this message marks an existing document. A stamping failure
                    // also returns 0, but with a different message.
                    result.IdResult = 0;
                    result.Message = "La factura fiscal ya existe";
                    return result;

                }
            }
            else
            {
                // Returned when the receptor lookup gives 0 or less. No document is built and no
                // PDF is written.
                result.IdResult = -1;
                result.Message = "El contrato  no tiene datos fiscales";
            }
            return result;
        }

        /// <summary>
        /// Resets both fields to empty before the call, so a thrown error leaves them empty rather
        /// than holding values from an earlier note. The procedure returns the company and branch
        /// ids as VarChar(50) output parameters.
        /// </summary>
        public void Dime_Aque_Compania_FacturarleNOTA(long? oClv_NOTA)
        {
            locID_Compania_Mizart = "";
            locID_Sucursal_Mizart = "";
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {

                try
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    var cmd = new SqlCommand("Dime_Aque_Compania_FacturarleNOTA");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;
                    cmd.Connection = conn;

                    SqlParameter param3 = new SqlParameter("@Clv_NOTA", SqlDbType.BigInt);
                    param3.Direction = ParameterDirection.Input;
                    param3.Value = oClv_NOTA;
                    cmd.Parameters.Add(param3);

                    SqlParameter param = new SqlParameter("@ID_Compania_Mizart", SqlDbType.VarChar, 50);
                    param.Direction = ParameterDirection.Output;
                    param.Value = 0;
                    cmd.Parameters.Add(param);

                    SqlParameter param2 = new SqlParameter("@ID_Sucursal_Mizart", SqlDbType.VarChar, 50);
                    param2.Direction = ParameterDirection.Output;
                    param2.Value = "";
                    cmd.Parameters.Add(param2);

                    cmd.ExecuteNonQuery();
                    // A DBNull output becomes an empty string through ToString. The company id
                    // then fails to parse in GetGraba_Factura_Nota, and an empty branch counts as
                    // absent.
                    locID_Compania_Mizart = param.Value.ToString();
                    locID_Sucursal_Mizart = param2.Value.ToString();

                }
                catch (System.Exception ex)
                {
                    throw new System.Exception("Error Dime_Aque_Compania_FacturarleNOTA" + ex.Message, ex);

                }
                finally
                {
                    if (conn != null) conn.Close();
                }
            }
        }


        /// <summary>
        /// Clears the Glo fields, runs the procedure with the note and company ids, and copies its
        /// nineteen output parameters back into the fields. GetGraba_Factura_Nota reads these
        /// fields afterwards, so this must run before the CFD object is filled.
        /// </summary>
        public void Usp_Ed_DameDatosFacDigNota(long oCLV_Nota, long oCompania)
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
            GloUUIDRel = "";
            GloPERIODICIDAD = "";
            GloMESES = "";
            GloANIO = "";
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    var cmd = new SqlCommand("Usp_Ed_DameDatosFacDigNota", conn);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;

                    SqlParameter param1 = new SqlParameter("@CLV_NOTA", SqlDbType.BigInt);
                    param1.Direction = ParameterDirection.Input;
                    param1.Value = oCLV_Nota;
                    cmd.Parameters.Add(param1);

                    // @IDCOMPANIA is declared Int while the argument is a long, so a company id
                    // outside the Int range fails when the command runs.
                    SqlParameter param = new SqlParameter("@IDCOMPANIA", SqlDbType.Int);
                    param.Direction = ParameterDirection.Input;
                    param.Value = oCompania;
                    cmd.Parameters.Add(param);

                    SqlParameter param2 = new SqlParameter("@FORMADEPAGO", SqlDbType.VarChar, 250);
                    param2.Direction = ParameterDirection.Output;
                    param2.Value = "";
                    cmd.Parameters.Add(param2);

                    SqlParameter param3 = new SqlParameter("@CONDICIONESDEPAGO", SqlDbType.VarChar, 250);
                    param3.Direction = ParameterDirection.Output;
                    param3.Value = "";
                    cmd.Parameters.Add(param3);

                    SqlParameter param4 = new SqlParameter("@MOTIVODESCUENTO", SqlDbType.VarChar, 250);
                    param4.Direction = ParameterDirection.Output;
                    param4.Value = "";
                    cmd.Parameters.Add(param4);

                    SqlParameter param5 = new SqlParameter("@METODODEPAGO", SqlDbType.VarChar, 250);
                    param5.Direction = ParameterDirection.Output;
                    param5.Value = "";
                    cmd.Parameters.Add(param5);

                    SqlParameter param6 = new SqlParameter("@TIPODECOMPROBANTE", SqlDbType.VarChar, 50);
                    param6.Direction = ParameterDirection.Output;
                    param6.Value = "";
                    cmd.Parameters.Add(param6);

                    SqlParameter param7 = new SqlParameter("@PAGOENPARCIALIDADES", SqlDbType.VarChar, 50);
                    param7.Direction = ParameterDirection.Output;
                    param7.Value = "";
                    cmd.Parameters.Add(param7);

                    SqlParameter param8 = new SqlParameter("@LUGAREXPEDICION", SqlDbType.VarChar, 250);
                    param8.Direction = ParameterDirection.Output;
                    param8.Value = "";
                    cmd.Parameters.Add(param8);

                    SqlParameter param9 = new SqlParameter("@REGIMEN", SqlDbType.VarChar, 400);
                    param9.Direction = ParameterDirection.Output;
                    param9.Value = "";
                    cmd.Parameters.Add(param9);

                    SqlParameter param10 = new SqlParameter("@MONEDA", SqlDbType.VarChar, 15);
                    param10.Direction = ParameterDirection.Output;
                    param10.Value = "";
                    cmd.Parameters.Add(param10);

                    SqlParameter param11 = new SqlParameter("@VERSON", SqlDbType.VarChar, 15);
                    param11.Direction = ParameterDirection.Output;
                    param11.Value = "";
                    cmd.Parameters.Add(param11);

                    // @numCtaPago holds at most four characters.
                    SqlParameter param12 = new SqlParameter("@numCtaPago", SqlDbType.VarChar, 4);
                    param12.Direction = ParameterDirection.Output;
                    param12.Value = "";
                    cmd.Parameters.Add(param12);

                    SqlParameter param13 = new SqlParameter("@TipoFactor", SqlDbType.VarChar, 15);
                    param13.Direction = ParameterDirection.Output;
                    param13.Value = "";
                    cmd.Parameters.Add(param13);

                    SqlParameter param14 = new SqlParameter("@USOCFD", SqlDbType.VarChar, 15);
                    param14.Direction = ParameterDirection.Output;
                    param14.Value = "";
                    cmd.Parameters.Add(param14);

                    // The @FECHAFACTURA output is stored in GloFECHAVIGENCIA.
                    SqlParameter param15 = new SqlParameter("@FECHAFACTURA", SqlDbType.VarChar, 15);
                    param15.Direction = ParameterDirection.Output;
                    param15.Value = "";
                    cmd.Parameters.Add(param15);

                    // @TIPOCAMBIO is an Int output, so GloTIPOCAMBIO holds the integer as text,
                    // with no decimals.
                    SqlParameter param16 = new SqlParameter("@TIPOCAMBIO", SqlDbType.Int, 4);
                    param16.Direction = ParameterDirection.Output;
                    param16.Value = "";
                    cmd.Parameters.Add(param16);

                    SqlParameter param17 = new SqlParameter("@UUIDRel", SqlDbType.VarChar, 150);
                    param17.Direction = ParameterDirection.Output;
                    param17.Value = "";
                    cmd.Parameters.Add(param17);

                    // Periodicity, months and year come back as VarChar(8000) and are copied
                    // unchanged onto the CFD object.
                    SqlParameter param18 = new SqlParameter("@Periodicidad", SqlDbType.VarChar, 8000);
                    param18.Direction = ParameterDirection.Output;
                    param18.Value = "";
                    cmd.Parameters.Add(param18);

                    SqlParameter param19 = new SqlParameter("@Meses", SqlDbType.VarChar, 8000);
                    param19.Direction = ParameterDirection.Output;
                    param19.Value = "";
                    cmd.Parameters.Add(param19);

                    SqlParameter param20 = new SqlParameter("@Anio", SqlDbType.VarChar, 8000);
                    param20.Direction = ParameterDirection.Output;
                    param20.Value = "";
                    cmd.Parameters.Add(param20);
                    // Output values are read only after ExecuteNonQuery returns. Any DBNull among
                    // them becomes an empty string.
                    cmd.ExecuteNonQuery();
                    GloFORMADEPAGO = param2.Value.ToString();
                    GloCONDICIONESDEPAGO = param3.Value.ToString();
                    GloMOTIVODESCUENTO = param4.Value.ToString();
                    GloMETODODEPAGO = param5.Value.ToString();
                    GloTIPODECOMPROBANTE = param6.Value.ToString();
                    GloPAGOENPARCIALIDADES = param7.Value.ToString();
                    GloLUGAREXPEDICION = param8.Value.ToString();
                    GloREGIMEN = param9.Value.ToString();
                    GloMONEDA = param10.Value.ToString();
                    GloVERSON = param11.Value.ToString();
                    GlonumCtaPago = param12.Value.ToString();
                    GloTIPOFACTOR = param13.Value.ToString();
                    GloUSOCFD = param14.Value.ToString();
                    GloFECHAVIGENCIA = param15.Value.ToString();
                    GloTIPOCAMBIO = param16.Value.ToString();
                    GloUUIDRel = param17.Value.ToString();

                    GloPERIODICIDAD = param18.Value.ToString();
                    GloMESES = param19.Value.ToString();
                    GloANIO = param20.Value.ToString();

                }
                catch (System.Exception ex)
                {
                    throw new System.Exception("Error getting data Usp_Ed_DameDatosFacDigNota " + ex.Message, ex);

                }
                finally
                {
                    if (conn != null) conn.Close();
                }
            }
        }

        public long? BusFacFiscalOledbNota(long? oClv_Factura)
        {
            Int64 Locident = 0;
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {

                try
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    var cmd = new SqlCommand("BusFacFiscalNota");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;
                    cmd.Connection = conn;


                    SqlParameter param1 = new SqlParameter("@CLV_NOTA", SqlDbType.BigInt);
                    param1.Direction = ParameterDirection.Input;
                    param1.Value = oClv_Factura;
                    cmd.Parameters.Add(param1);

                    SqlParameter param = new SqlParameter("@ident", SqlDbType.Int);
                    param.Direction = ParameterDirection.Output;
                    param.Value = 0;
                    cmd.Parameters.Add(param);

                    cmd.ExecuteNonQuery();
                    // The Int output is read as text and parsed, so its range is that of a SQL
                    // int. A DBNull value fails Int64.Parse and is rethrown wrapped.
                    Locident = Int64.Parse(param.Value.ToString());

                }
                catch (System.Exception ex)
                {
                    throw new System.Exception("BusFacFiscalMaestroNota " + ex.Message, ex);

                }
                finally
                {
                    if (conn != null) conn.Close();
                }
            }
            // Returned exactly as the procedure yields it. GetGraba_Factura_Nota treats 0 or less
            // as missing fiscal data.
            return Locident;
        }

        /// <summary>
        /// Logs a failed attempt with its note key, type and message text. Returns 1 when the
        /// procedure ran and 0 when anything threw. The exception is discarded, so callers see only
        /// the 0.
        /// </summary>
        public Int64 Inserta_Tbl_FacturasNoGeneradas(long? oCLV_FActura, string oTipo, String LocObs)
        {
            Int64 Valor = 0;
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {

                try
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    var cmd = new SqlCommand("Inserta_Tbl_FacturasNoGeneradas");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;
                    cmd.Connection = conn;

                    SqlParameter param = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    param.Direction = ParameterDirection.Input;
                    param.Value = oCLV_FActura;
                    cmd.Parameters.Add(param);

                    SqlParameter param1 = new SqlParameter("@TipoFact", SqlDbType.VarChar, 10);
                    param1.Direction = ParameterDirection.Input;
                    param1.Value = oTipo;
                    cmd.Parameters.Add(param1);

                    SqlParameter param2 = new SqlParameter("@Obs", SqlDbType.VarChar, 8000);
                    param2.Direction = ParameterDirection.Input;
                    param2.Value = LocObs;
                    cmd.Parameters.Add(param2);

                    cmd.ExecuteNonQuery();

                    // Reached only after ExecuteNonQuery returns without throwing.
                    Valor = 1;
                }

                catch (System.Exception ex)
                {
                }
                return Valor;
            }
        }

        /// <summary>
        /// Stores the link between a note key and a document id. Unlike the failure log, it
        /// rethrows errors wrapped, so the caller stops.
        /// </summary>
        public void UPS_Inserta_Rel_FacturasCFD(long oCLV_FActura, Int64 oClv_FacturaCFD, string oSerie, string oTipo)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {

                try
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    var cmd = new SqlCommand("UPS_Inserta_Rel_FacturasCFD");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;
                    cmd.Connection = conn;

                    SqlParameter param = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    param.Direction = ParameterDirection.Input;
                    param.Value = oCLV_FActura;
                    cmd.Parameters.Add(param);

                    SqlParameter param1 = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                    param1.Direction = ParameterDirection.Input;
                    param1.Value = oClv_FacturaCFD;
                    cmd.Parameters.Add(param1);

                    // @Serie takes at most five characters and @tipo at most one, matching the ""
                    // and "O" passed by GetGraba_Factura_Nota.
                    SqlParameter param2 = new SqlParameter("@Serie", SqlDbType.VarChar, 5);
                    param2.Direction = ParameterDirection.Input;
                    param2.Value = oSerie;
                    cmd.Parameters.Add(param2);

                    SqlParameter param3 = new SqlParameter("@tipo", SqlDbType.VarChar, 1);
                    param3.Direction = ParameterDirection.Input;
                    param3.Value = oTipo;
                    cmd.Parameters.Add(param3);


                    cmd.ExecuteNonQuery();
                }
                catch (System.Exception ex)
                {
                    throw new System.Exception("Error UPS_Inserta_Rel_FacturasCFD" + ex.Message, ex);
                }
                finally
                {
                    if (conn != null) conn.Close();
                }
            }
        }

        /// <summary>
        /// Looks up the description for a regime id through an output parameter. A DBNull result
        /// comes back as an empty string, and GetGraba_Factura_Nota still places it in the regime
        /// entry.
        /// </summary>
        public string Sp_DescripcionRegimen(string oIdRegime)
        {
            string OutPut = "";
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {

                try
                {

                    if (conn.State == ConnectionState.Closed) conn.Open();
                    var cmd = new SqlCommand("Sp_DescripcionRegimen");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;
                    cmd.Connection = conn;

                    SqlParameter param = new SqlParameter("@Id_Regimenfiscal", SqlDbType.VarChar, 50);
                    param.Direction = ParameterDirection.Input;
                    param.Value = oIdRegime;
                    cmd.Parameters.Add(param);

                    SqlParameter param1 = new SqlParameter("@Descripcion", SqlDbType.VarChar, 250);
                    param1.Direction = ParameterDirection.Output;
                    param1.Value = 0;
                    cmd.Parameters.Add(param1);

                    cmd.ExecuteNonQuery();
                    OutPut = param1.Value.ToString();

                }
                catch (System.Exception ex)
                {
                    throw new System.Exception("Sp_DescripcionRegimen " + ex.Message, ex);

                }
                finally
                {
                    if (conn != null) conn.Close();
                }
            }
            return OutPut;
        }
        #endregion
    }
}
