/*
 * Creates, prints and emails the fiscal receipt for a payment. GetGraba_Factura_DigitalPago runs
 * the chain in order. A stored procedure confirms the payment has fiscal data, a second names the
 * issuing company and branch, and a third fills the Glo fields with payment and paid-invoice data.
 * Those fields are copied into CFD, CFDPagos and CFDPagosComplemento objects that the CFD library
 * inserts. The new CFD id is then linked to the payment, the receipt is sent, and its PDF is
 * written under a Reportes folder. GetImprimeFacturaFiscalpago and GetEnviaFacturaFiscalpago look
 * up the existing CFD id instead, to rebuild the PDF or resend the receipt.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using System.Xml;
using Newtonsoft.Json;
using System.Threading;
using System.Globalization;
using BrameLix;
using BrameLix.BRL;
using softv.BRL;
using BrameLix.DAL;

namespace ZenviRo.functions
{
    /// <summary>
    /// Per-payment data lives in public instance fields. The lookup methods overwrite them and the
    /// build step reads them, so the lookups must run in the order GetGraba_Factura_DigitalPago
    /// uses before the CFD is assembled. An instance reused for several payments keeps the last
    /// payment's values in any field a later call does not replace.
    /// </summary>
    public class Graba_Factura_DigitalPago
    {
        /// <summary>
        /// Company and branch ids as text, filled by Dime_Aque_Compania_FacturarlePago. A branch
        /// that is empty or "0" makes the emitter be prepared at company level only.
        /// </summary>
        public string locID_Sucursal_Mizart = "";
        public string locID_Compania_Mizart = "";
        /// <summary>
        /// The fields from here through GloMONTOORIGINAL are cleared and refilled by
        /// Usp_Ed_DameDatosFacDigPago. Money values arrive as text already formatted to two
        /// decimals, and the exchange rate to four.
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
        public string GloTIPOFACTOR = "";
        public string GloFORMAPAGO = "";
        public string GloTIPOCAMBIO = "";
        public string GloUSOCFD = "";
        public string GloFECHAVIGENCIA = "";
        public string GloSERIE = "";
        public string GloFOLIO = "";
        public string GloNUMPARCIALIDAD = "";
        public string GloSALDOANTERIOR = "";
        public string GloSALDONUEVO = "";
        public string GloUUIDRel = "";
        public string GloID_CFD = "";
        public string GloMONTOPAGO = "";
        public string GloMONTOORIGINAL = "";
        public DateTime GloFECHAPAGO;
        public string GlonumCtaPago = "";
        public string GloTxtUlt4DigCheque = "";
        /// <summary>
        /// Id of the CFD created by the last successful insert. It is linked to the payment, sent,
        /// and used to fetch the PDF. It is assigned only on the success path of the insert.
        /// </summary>
        public long GloClv_FacturaCFD = 0;

        private Graba_Factura_DigitalMaestro grabaFacMaes = new Graba_Factura_DigitalMaestro();
        /// <summary>
        /// Every SqlConnection opened in this class uses the NEWSOFTV string. The CFD library calls
        /// instead go through a DAConexion opened by the name "HL".
        /// </summary>
        private string ConnectionString = ConfigurationManager.ConnectionStrings["NEWSOFTV"].ConnectionString;
        private string ConnectionString2 = ConfigurationManager.ConnectionStrings["HL"].ConnectionString;
        /// <summary>
        /// Read once when the object is built. A missing key, or text other than true or false,
        /// makes construction throw. The value is copied to EsTimbrePrueba on each new receipt.
        /// </summary>
        private bool TimbrePrueba = bool.Parse(ConfigurationManager.AppSettings["TimbrePrueba"].ToString());
        /// <summary>
        /// Sends a stored CFD by its id. It is used right after creation and by
        /// GetEnviaFacturaFiscalpago.
        /// </summary>
        private EnviarFactura EnviarFactura = new EnviarFactura();

        /// <summary>
        /// Creates the receipt for payment oClv_Factura, or only returns its PDF when one exists.
        /// IdResult is -1 when the payment has no fiscal data, and 0 with "La factura fiscal ya
        /// existe" for an existing receipt. After a successful insert it is the new CFD id. The
        /// incoming oIden is ignored and replaced by the lookup result.
        /// </summary>
        public softv.Entities.ResultEntity GetGraba_Factura_DigitalPago(Nullable<long> oClv_Factura, Nullable<long> oIden)
        {
            softv.Entities.ResultEntity resultado = new softv.Entities.ResultEntity();

            // A value above 0 means BusFacFiscalPago found fiscal data. The same value is later
            // the key passed to PrepararDatosReceptorPorId.
            oIden = BusFacFiscalOledbPago(oClv_Factura);
            if (oIden > 0)
            {
                //2 Recupero las variables Fiscales de Factura de Timbrado
                Dime_Aque_Compania_FacturarlePago(oClv_Factura);
                //3 Guarda Factura en Base De Datos Elvovia
                long Existe = 0;
                // .Value throws if the lookup returns null. A nonzero result is the existing CFD
                // id, which sends control to the PDF-only branch below.
                Existe = grabaFacMaes.SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "P").Value;
                if(Existe == 0)
                {
                    // Must follow Dime_Aque_Compania_FacturarlePago, because Convert.ToInt64 reads
                    // the company id that call stored. If that id came back empty, this throws
                    // FormatException before the try block below can wrap it.
                    Usp_Ed_DameDatosFacDigPago(oClv_Factura, Convert.ToInt64(locID_Compania_Mizart));

                    CFD objComprobanteFiscal = new CFD();
                    Int64 locClv_Pago = 0;
                    locClv_Pago = oIden.Value;

                    // Every CFD library call in this method uses this connection. The plain SQL
                    // steps open their own SqlConnection.
                    DAConexion conexion = new DAConexion("HL", DAVariablesSistema.UsuarioDefault, DAVariablesSistema.ClaveAccesoDefault);
                    try
                    {
                        objComprobanteFiscal = new CFD();
                        objComprobanteFiscal.Inicializar();
                        #region PrepararComprobante
                        objComprobanteFiscal.TipoCFD = CFD.TiposCFD.CFDiPagos;

                        // cfd is the earlier invoice being paid, loaded by the GloID_CFD from the
                        // lookup. Its currency name, exchange rate, series, folio, payment method
                        // and place of issue feed the entries below.
                        CFD cfd = new CFD();
                        cfd.IdCFD = GloID_CFD;
                        cfd.Consultar(conexion);

                        // A branch id is used only when it is non-empty and not "0"; otherwise the
                        // company-level overload prepares the emitter.
                        if (locID_Sucursal_Mizart.Length > 0 && locID_Sucursal_Mizart != "0")
                        {
                            objComprobanteFiscal.PrepararDatosEmisorPorId(conexion, locID_Compania_Mizart, locID_Sucursal_Mizart, true);
                        }
                        else
                        {
                            objComprobanteFiscal.PrepararDatosEmisorPorId(conexion, locID_Compania_Mizart, true);
                        }

                        // The receiver is looked up by the key from BusFacFiscalOledbPago, not by
                        // oClv_Factura.
                        objComprobanteFiscal.PrepararDatosReceptorPorId(conexion, locClv_Pago.ToString(), "1", "0");//1 activo

                        // pago describes the payment itself: the form of payment and currency from
                        // the lookup, and the same GloMONTOPAGO as both MontoPago and
                        // MontoTotalOriginal.
                        CFDPagos pago = new CFDPagos();
                        pago.Descripcion = "Pago";
                        pago.TipoPago = GloFORMAPAGO;

                        pago.idMoneda = GloMONEDA;
                        // The payment's exchange rate is set in two cases only, matched by
                        // substrings of the invoice's currency name. An invoice in "Dolar
                        // americano" paid in USD copies cfd.TipoCambio, and a name containing
                        // "exicano" paid in MXN gets "1.00". Any other pairing leaves TipoCambio
                        // as CFDPagos initialised it.
                        if (cfd.Moneda.Contains("mericano") && GloMONEDA == "USD")
                        {
                            pago.TipoCambio = cfd.TipoCambio;
                        }
                        else if (cfd.Moneda.Contains("exicano") && GloMONEDA == "MXN")
                        {
                            pago.TipoCambio = "1.00";
                        }
                        pago.MontoTotalOriginal = GloMONTOPAGO;
                        pago.FechaTransaccion = GloFECHAPAGO;
                        pago.Version = "2.0";
                        pago.MontoPago = GloMONTOPAGO;

                        // The related-document entry ties this payment to the paid invoice through
                        // the UUID from the lookup and the invoice's own series and folio.
                        CFDPagosComplemento pagoDoc = new CFDPagosComplemento();
                        pagoDoc.IDCFD = cfd.IdCFD;
                        pagoDoc.IdDocumento = GloUUIDRel;
                        pagoDoc.Serie = cfd.Serie;
                        pagoDoc.Folio = cfd.Folio;
                        // Any currency name containing "Peso" maps to MXN. Every other name,
                        // including an empty one, maps to USD, and a null name throws here.
                        if (cfd.Moneda.Contains("Peso"))
                        {
                            pagoDoc.MonedaDR = "MXN";
                        }
                        else
                        {
                            pagoDoc.MonedaDR = "USD";

                        }

                        // TipoCambioDR is set only for this exact pairing, a "Dolar americano"
                        // invoice paid in MXN, using the four-decimal rate from the lookup; for
                        // example, 17.25 arrives as "17.2500".
                        if (cfd.Moneda == "Dolar americano" && GloMONEDA == "MXN")
                        {
                            pagoDoc.TipoCambioDR = GloTIPOCAMBIO;
                        }
                        // The payment method comes from the paid invoice. The balances, instalment
                        // number and amounts come from the Usp_Ed_DameDatosFacDigPago outputs.
                        pagoDoc.MetodoPagoDR = cfd.MetodoDePago;
                        pagoDoc.SaldoAnterior = GloSALDOANTERIOR;
                        pagoDoc.SaldoNuevo = GloSALDONUEVO;
                        pagoDoc.MontoPagoDR = GloMONTOORIGINAL;
                        pagoDoc.NumParcialidad = GloNUMPARCIALIDAD;
                        pagoDoc.MontoOriginal = GloMONTOPAGO;
                        pagoDoc.ObjetoImpDR = "02";
                        pago.DoctoRel.Add(pagoDoc);

                        // Registrar el documento CFD en la base de datos:
                        objComprobanteFiscal.IdCFD = DAUtileriasSQL.ObtenerSiguienteId(conexion, "id_cfd", "cfd").ToString();

                        // Establecer el id del nuevo CFD en la matriz de pagos generados:
                        pago.IdCFDGenerado = objComprobanteFiscal.IdCFD;
                        // Added only after IdCFDGenerado has been set to the id reserved for the
                        // new CFD, so the payment entry and the inserted CFD carry the same id.
                        objComprobanteFiscal.Pagos.Add(pago);

                        objComprobanteFiscal.EsTimbrePrueba = TimbrePrueba;
                        objComprobanteFiscal.Timbrador = CFD.PAC.Finkok;
                        objComprobanteFiscal.Version = GloVERSON;
                        // IdMoneda is "2" only for USD; MXN, an empty code or any other code gives
                        // "1".
                        if (GloMONEDA == "USD")
                            objComprobanteFiscal.IdMoneda = "2";
                        else
                            objComprobanteFiscal.IdMoneda = "1";
                        objComprobanteFiscal.FormaDePago = this.GloFORMAPAGO;
                        // Header subtotal, discount and total are fixed at zero. The paid amounts
                        // travel only in the payment entry and its related document.
                        objComprobanteFiscal.SubTotal = "0.00";
                        objComprobanteFiscal.Descuento = "0.00";
                        objComprobanteFiscal.MotivoDescuento = this.GloMOTIVODESCUENTO;
                        objComprobanteFiscal.Total = "0.00";
                        // The comprobante type from the lookup fills both type properties of the
                        // receipt.
                        objComprobanteFiscal.TipoDeComprobante = this.GloTIPODECOMPROBANTE;
                        objComprobanteFiscal.TipoComprobante33 = this.GloTIPODECOMPROBANTE;
                        objComprobanteFiscal.PagoEnParcialiades = "0";
                        // The place of issue is taken from the paid invoice, not from
                        // GloLUGAREXPEDICION.
                        objComprobanteFiscal.LugarExpedicion = cfd.LugarExpedicion;
                        objComprobanteFiscal.CuentaPago = GlonumCtaPago;
                        objComprobanteFiscal.Moneda = "XXX";
                        objComprobanteFiscal.UsoCFDI = GloUSOCFD;
                        objComprobanteFiscal.EsNotaCredito = "2";

                        // Convertir el pago a objeto JSON
                        string jsonCfdi = Newtonsoft.Json.JsonConvert.SerializeObject(pago);

                        #region agregar XML en complemento
                        // The payment object renders its own XML. Its outer text becomes the
                        // complement template of the receipt, with template id "0".
                        XmlDocument xmlPago = pago.ObtenerXMLCFDi();
                        //XML revisado 
                        objComprobanteFiscal.Complemento.XMLPlantilla = xmlPago.OuterXml;
                        objComprobanteFiscal.Complemento.IdPlantillaXSD = "0";

                        // A single concept line is attached with quantity 1, zero amounts and
                        // taxes, and literal product, unit and tax-object codes.
                        CFDConceptos objConcepto = new CFDConceptos();
                        objConcepto.idClaveProdServ = "84111506";
                        objConcepto.Cantidad = "1";
                        objConcepto.idUnidadMedida = "ACT";
                        objConcepto.Descripcion = "Pago";
                        objConcepto.ValorUnitario = "0";
                        objConcepto.Importe = "0";
                        objConcepto.IVARET_Importe = "0";
                        objConcepto.IVATRAS_Importe = "0";
                        objConcepto.IEPSTRAS_Importe = "0";
                        objConcepto.ISRRET_Importe = "0";
                        objConcepto.Base = "0";
                        objConcepto.ObjetoImp = "02";
                        objComprobanteFiscal.Conceptos.Add(objConcepto);

                        objComprobanteFiscal.Exportacion = "01";
                        // The regime comes from the lookup's @REGIMEN output.
                        objComprobanteFiscal.idRegimen = GloREGIMEN;
                        #endregion

                        #endregion
                        // Error turns true when a failed insert reports at least one message, and
                        // it then blocks the send step below.
                        bool Error = false;
                        string bError = "";
                        //Comprobante REVISADO 
                        string jsonComprobante = Newtonsoft.Json.JsonConvert.SerializeObject(objComprobanteFiscal);

                        #region insertarCFDi
                        try
                        {
                            // When Insertar returns false, each message in MensajesSistema is
                            // logged as its own failure row, with text and context joined by a
                            // space; bError keeps only the last one. Logging problems are not
                            // raised, because Inserta_Tbl_FacturasNoGeneradas returns 0 instead of
                            // throwing.
                            if (!objComprobanteFiscal.Insertar(conexion, true, true, false))
                            {
                                // Registrar los mensajes de error:
                                foreach (DAMensajesSistema.RegistroMensaje mensaje in objComprobanteFiscal.MensajesSistema.ListaMensajes)
                                {
                                    bError = mensaje.TextoMensaje + " " + mensaje.Contexto;
                                    Inserta_Tbl_FacturasNoGeneradas(oClv_Factura, "P", bError);
                                    Error = true;

                                }
                            }
                            else
                            {
                                GloClv_FacturaCFD = 0;
                                // The id reserved before the insert is parsed back to a long and
                                // returned as IdResult. It is then linked to the payment with an
                                // empty series and type "P".
                                GloClv_FacturaCFD = long.Parse(objComprobanteFiscal.IdCFD);
                                resultado.IdResult = GloClv_FacturaCFD;
                                UPS_Inserta_Rel_FacturasCFD(oClv_Factura.Value, GloClv_FacturaCFD, "", "P");
                            }

                        }
                        catch (Exception ex)
                        {
                            // Any exception from the insert, the message loop or the link step is
                            // rewrapped here. The outer catch wraps it again, so the final message
                            // carries both prefixes.
                            throw new Exception("Inserta_Tbl_FacturasNoGeneradas " + ex.Message, ex);
                        }

                        #endregion
                        //Enviamos la factura
                        if (GloClv_FacturaCFD > 0 && !Error)
                        { EnviarFactura.EnvioFactura(GloClv_FacturaCFD); }

                        // Fetches the stored PDF for whatever id GloClv_FacturaCFD now holds. The
                        // fetch runs even when the insert reported messages.
                        using (SqlConnection connection = new SqlConnection(this.ConnectionString))
                        {
                            // Files go to a Reportes folder under the application base directory.
                            // Only the bare file name is handed back in urlReporte.
                            string locRuta = AppDomain.CurrentDomain.BaseDirectory;
                            IDataReader reader = null;
                            try
                            {
                                if (connection.State == ConnectionState.Closed)
                                    connection.Open();
                                SqlCommand cmd = new SqlCommand("EXEC ObtienePDFFacturaFiscal @IdCFD");
                                cmd.Parameters.AddWithValue("@IdCFD", GloClv_FacturaCFD);
                                cmd.CommandTimeout = 0;
                                cmd.Connection = connection;
                                reader = cmd.ExecuteReader();
                                // Each returned row's first column is written to a file with a
                                // fresh GUID name. With several rows urlReporte ends with the last
                                // name, and with none it is never set.
                                while (reader.Read())
                                {
                                    try
                                    {
                                        string nombrearchivo = System.Guid.NewGuid().ToString() + ".pdf";
                                        string archivo = locRuta + "/Reportes/" + nombrearchivo;
                                        // A NULL PDF column fails this cast. It is rethrown as the
                                        // file error and then wrapped again by the enclosing
                                        // catch.
                                        byte[] Imagen = (byte[])reader[0];
                                        System.IO.FileStream fs = new System.IO.FileStream(archivo, System.IO.FileMode.OpenOrCreate);
                                        fs.Write(Imagen, 0, Imagen.Length);
                                        fs.Close();
                                        resultado.urlReporte = nombrearchivo;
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
                                // Runs whether the read succeeded or threw; the connection is
                                // closed first and the reader second.
                                if (connection != null)
                                    connection.Close();
                                if (reader != null)
                                    reader.Close();
                            }
                        }

                        //6 Vacio variable del mensaje
                        GloTxtUlt4DigCheque = "";
                        // Leaves the current thread on es-MX with a dd/MM/yyyy short date pattern.
                        // The decimal.Parse and DateTime.Parse calls in Usp_Ed_DameDatosFacDigPago
                        // use the current culture, so later calls on this thread parse under this
                        // setting.
                        CultureInfo cultureInf = new CultureInfo("es-MX");
                        cultureInf.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                        Thread.CurrentThread.CurrentCulture = cultureInf;
                    }
                    catch (Exception ex)
                    {
                        // Wraps everything from building the CFD through writing the PDF,
                        // including errors already wrapped by the inner catches.
                        throw new Exception("Error GetGraba_Factura_DigitalPago" + ex.Message, ex);
                    }
                }
                else
                {
                    // For an existing receipt, the same PDF fetch runs with Existe as the CFD id.
                    // IdResult 0 is returned here, and urlReporte is filled as well when a PDF row
                    // exists.
                    using (SqlConnection connection = new SqlConnection(this.ConnectionString))
                    {
                        string locRuta = AppDomain.CurrentDomain.BaseDirectory;
                        IDataReader reader = null;
                        try
                        {
                            if (connection.State == ConnectionState.Closed)
                                connection.Open();
                            SqlCommand cmd = new SqlCommand("EXEC ObtienePDFFacturaFiscal @IdCFD");
                            cmd.Parameters.AddWithValue("@IdCFD", Existe);
                            cmd.CommandTimeout = 0;
                            cmd.Connection = connection;
                            reader = cmd.ExecuteReader();
                            while (reader.Read())
                            {
                                try
                                {
                                    string nombrearchivo = System.Guid.NewGuid().ToString() + ".pdf";
                                    string archivo = locRuta + "/Reportes/" + nombrearchivo;
                                    byte[] Imagen = (byte[])reader[0];
                                    System.IO.FileStream fs = new System.IO.FileStream(archivo, System.IO.FileMode.OpenOrCreate);
                                    fs.Write(Imagen, 0, Imagen.Length);
                                    fs.Close();
                                    resultado.urlReporte = nombrearchivo;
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
                            if (reader != null)
                                reader.Close();
                        }
                    }

                    resultado.IdResult = 0;
                    resultado.Message = "La factura fiscal ya existe";
                    return resultado;
                }
            }
            else
            {
                // Reached when BusFacFiscalPago returns 0 or less; nothing is created or fetched.
                resultado.IdResult = -1;
                resultado.Message = "El contrato maestro no tiene datos fiscales";
            }
            return resultado;
        }

        /// <summary>
        /// Inserta en Tabla de Facturas No Generadas si tenian problemas de Timbrado.
        /// </summary>
        public long Inserta_Tbl_FacturasNoGeneradas(Nullable<long> oCLV_FActura, string oTipo, string LocObs)
        {
            // code stays 0 unless ExecuteNonQuery completes. Callers therefore see 0 for any
            // failure, including a failed open, and 1 otherwise.
            long code = 0;
            using (SqlConnection connection = new SqlConnection(this.ConnectionString))
            {
                try
                {
                    connection.Open();
                    SqlCommand cmd = new SqlCommand("Inserta_Tbl_FacturasNoGeneradas");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;
                    cmd.Connection = connection;

                    SqlParameter prmCLV_FActura = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    prmCLV_FActura.Direction = ParameterDirection.Input;
                    prmCLV_FActura.Value = oCLV_FActura;
                    cmd.Parameters.Add(prmCLV_FActura);
                    SqlParameter prmTipo = new SqlParameter("@TipoFact", SqlDbType.VarChar, 10);
                    prmTipo.Direction = ParameterDirection.Input;
                    prmTipo.Value = oTipo;
                    cmd.Parameters.Add(prmTipo);
                    SqlParameter prmObs = new SqlParameter("@Obs", SqlDbType.VarChar, 8000);
                    prmObs.Direction = ParameterDirection.Input;
                    prmObs.Value = LocObs;
                    cmd.Parameters.Add(prmObs);

                    cmd.ExecuteNonQuery();
                    code = 1;
                    connection.Close();
                }
                catch (Exception)
                {
                    
                }

                return code;
            }
        }

        /// <summary>
        /// Asks Dime_Aque_Compania_FacturarlePago which company and branch issue the receipt for a
        /// payment, and stores both as text. Both fields are cleared first, so a failed call leaves
        /// them empty. A NULL output becomes "" through DBNull's ToString, which later makes
        /// Convert.ToInt64 in the creation path throw.
        /// </summary>
        public void Dime_Aque_Compania_FacturarlePago(Nullable<long> oClv_Factura)
        {
            locID_Compania_Mizart = "";
            locID_Sucursal_Mizart = "";


            using (SqlConnection connection = new SqlConnection(this.ConnectionString))
            {

                try
                {
                    if (connection.State == ConnectionState.Closed)
                        connection.Open();
                    SqlCommand cmd = new SqlCommand("Dime_Aque_Compania_FacturarlePago");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;
                    cmd.Connection = connection;

                    // The payment key is sent as @Clv_Pago.
                    SqlParameter prmCLV_FActura = new SqlParameter("@Clv_Pago", SqlDbType.BigInt);
                    prmCLV_FActura.Direction = ParameterDirection.Input;
                    prmCLV_FActura.Value = oClv_Factura;
                    cmd.Parameters.Add(prmCLV_FActura);
                    SqlParameter prmID_Compania_Mizart = new SqlParameter("@ID_Compania_Mizart", SqlDbType.VarChar, 50);
                    prmID_Compania_Mizart.Direction = ParameterDirection.Output;
                    prmID_Compania_Mizart.Value = 0;
                    cmd.Parameters.Add(prmID_Compania_Mizart);
                    SqlParameter prmID_Sucursal_Mizart = new SqlParameter("@ID_Sucursal_Mizart", SqlDbType.VarChar, 50);
                    prmID_Sucursal_Mizart.Direction = ParameterDirection.Output;
                    prmID_Sucursal_Mizart.Value = "";
                    cmd.Parameters.Add(prmID_Sucursal_Mizart);

                    cmd.ExecuteNonQuery();
                    locID_Compania_Mizart = prmID_Compania_Mizart.Value.ToString();
                    locID_Sucursal_Mizart = prmID_Sucursal_Mizart.Value.ToString();
                }
                catch (Exception ex)
                {
                    throw new Exception("Error Dime_Aque_Compania_FacturarleMaestro" + ex.Message, ex);
                }
                finally
                {
                    if (connection != null)
                        connection.Close();
                }
            }
        }

        /// <summary>
        /// Inserta relacion entre factura y factura Digital 
        /// si Tipo = "M" es de contrato maestro y si tipo = "F" es de factura
        /// </summary>
        public void UPS_Inserta_Rel_FacturasCFD(long oCLV_FActura, long oClv_FacturaCFD, string oSerie, string oTipo)
        {
            // This class calls it with type "P" and an empty series after a new payment receipt is
            // inserted. The parameter sizes limit the series to 5 characters and the type to 1.
            using (SqlConnection connection = new SqlConnection(this.ConnectionString))
            {

                try
                {
                    if (connection.State == ConnectionState.Closed)
                        connection.Open();
                    SqlCommand cmd = new SqlCommand("UPS_Inserta_Rel_FacturasCFD");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;
                    cmd.Connection = connection;

                    SqlParameter prmCLV_FActura = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    prmCLV_FActura.Direction = ParameterDirection.Input;
                    prmCLV_FActura.Value = oCLV_FActura;
                    cmd.Parameters.Add(prmCLV_FActura);
                    SqlParameter prmClv_FacturaCFD = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                    prmClv_FacturaCFD.Direction = ParameterDirection.Input;
                    prmClv_FacturaCFD.Value = oClv_FacturaCFD;
                    cmd.Parameters.Add(prmClv_FacturaCFD);
                    SqlParameter prmSerie = new SqlParameter("@Serie", SqlDbType.VarChar, 5);
                    prmSerie.Direction = ParameterDirection.Input;
                    prmSerie.Value = oSerie;
                    cmd.Parameters.Add(prmSerie);
                    SqlParameter prmTipo = new SqlParameter("@tipo", SqlDbType.VarChar, 1);
                    prmTipo.Direction = ParameterDirection.Input;
                    prmTipo.Value = oTipo;
                    cmd.Parameters.Add(prmTipo);

                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new Exception("Error UPS_Inserta_Rel_FacturasCFD" + ex.Message, ex);
                }
                finally
                {
                    if (connection != null)
                        connection.Close();
                }
            }
        }

        public Nullable<long> BusFacFiscalOledbPago(Nullable<long> oClv_Factura)
        {
            long Iden = 0;
            using (SqlConnection connection = new SqlConnection(this.ConnectionString))
            {

                try
                {

                    if (connection.State == ConnectionState.Closed)
                        connection.Open();
                    SqlCommand cmd = new SqlCommand("BusFacFiscalPago");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;
                    cmd.Connection = connection;

                    SqlParameter prmCLV_FActura = new SqlParameter("@Clv_Pago", SqlDbType.BigInt);
                    prmCLV_FActura.Direction = ParameterDirection.Input;
                    prmCLV_FActura.Value = oClv_Factura;
                    cmd.Parameters.Add(prmCLV_FActura);
                    SqlParameter prmIden = new SqlParameter("@ident", SqlDbType.Int);
                    prmIden.Direction = ParameterDirection.Output;
                    prmIden.Value = 0;
                    cmd.Parameters.Add(prmIden);

                    cmd.ExecuteNonQuery();

                    Iden = long.Parse(prmIden.Value.ToString());

                }
                catch (Exception ex)
                {
                    throw new Exception("BusFacFiscalPago " + ex.Message, ex);
                }
                finally
                {
                    if (connection != null)
                        connection.Close();
                }

            }
            return Iden;
        }


        /// <summary>
        /// Fills the Glo fields from one call to Usp_Ed_DameDatosFacDigPago for the payment and
        /// company. Most fields are cleared first. GlonumCtaPago and GloFECHAPAGO are not, and they
        /// keep their earlier values until this call reaches them.
        /// </summary>
        public void Usp_Ed_DameDatosFacDigPago(Nullable<long> oCLV_FActura, Nullable<long> oCompania)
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
            GloSERIE = "";
            GloFOLIO = "";
            GloNUMPARCIALIDAD = "";
            GloSALDOANTERIOR = "";
            GloSALDONUEVO = "";
            GloUUIDRel = "";
            GloID_CFD = "";
            GloMONTOPAGO = "";
            GloMONTOORIGINAL = "";

            using (SqlConnection connection = new SqlConnection(this.ConnectionString))
            {

                try
                {
                    if (connection.State == ConnectionState.Closed)
                        connection.Open();
                    SqlCommand cmd = new SqlCommand("Usp_Ed_DameDatosFacDigPago");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;
                    cmd.Connection = connection;
                    SqlParameter prmClv_Factura = new SqlParameter("@Clv_Pago", SqlDbType.BigInt);
                    prmClv_Factura.Direction = ParameterDirection.Input;
                    prmClv_Factura.Value = oCLV_FActura;
                    cmd.Parameters.Add(prmClv_Factura);
                    SqlParameter prmCOMPANIA = new SqlParameter("@IDCOMPANIA", SqlDbType.BigInt);
                    prmCOMPANIA.Direction = ParameterDirection.Input;
                    prmCOMPANIA.Value = oCompania;
                    cmd.Parameters.Add(prmCOMPANIA);
                    // Every value comes back through an output parameter with a fixed type and
                    // size. @numCtaPago, @TIPOFACTOR, @USOCFD and @SERIE are declared with at most
                    // 4 characters.
                    SqlParameter prmFORMADEPAGO = new SqlParameter("@FORMADEPAGO", SqlDbType.VarChar, 250);
                    prmFORMADEPAGO.Direction = ParameterDirection.Output;
                    prmFORMADEPAGO.Value = "";
                    cmd.Parameters.Add(prmFORMADEPAGO);
                    SqlParameter prmCONDICIONESDEPAGO = new SqlParameter("@CONDICIONESDEPAGO", SqlDbType.VarChar, 250);
                    prmCONDICIONESDEPAGO.Direction = ParameterDirection.Output;
                    prmCONDICIONESDEPAGO.Value = "";
                    cmd.Parameters.Add(prmCONDICIONESDEPAGO);
                    SqlParameter prmMOTIVODESCUENTO = new SqlParameter("@MOTIVODESCUENTO", SqlDbType.VarChar, 250);
                    prmMOTIVODESCUENTO.Direction = ParameterDirection.Output;
                    prmMOTIVODESCUENTO.Value = "";
                    cmd.Parameters.Add(prmMOTIVODESCUENTO);
                    SqlParameter prmMETODODEPAGO = new SqlParameter("@METODODEPAGO", SqlDbType.VarChar, 250);
                    prmMETODODEPAGO.Direction = ParameterDirection.Output;
                    prmMETODODEPAGO.Value = "";
                    cmd.Parameters.Add(prmMETODODEPAGO);
                    SqlParameter prmTIPODECOMPROBANTE = new SqlParameter("@TIPODECOMPROBANTE", SqlDbType.VarChar, 250);
                    prmTIPODECOMPROBANTE.Direction = ParameterDirection.Output;
                    prmTIPODECOMPROBANTE.Value = "";
                    cmd.Parameters.Add(prmTIPODECOMPROBANTE);
                    SqlParameter prmPAGOENPARCIALIDADES = new SqlParameter("@PAGOENPARCIALIDADES", SqlDbType.VarChar, 250);
                    prmPAGOENPARCIALIDADES.Direction = ParameterDirection.Output;
                    prmPAGOENPARCIALIDADES.Value = "";
                    cmd.Parameters.Add(prmPAGOENPARCIALIDADES);
                    SqlParameter prmLUGAREXPEDICION = new SqlParameter("@LUGAREXPEDICION", SqlDbType.VarChar, 250);
                    prmLUGAREXPEDICION.Direction = ParameterDirection.Output;
                    prmLUGAREXPEDICION.Value = "";
                    cmd.Parameters.Add(prmLUGAREXPEDICION);
                    SqlParameter prmREGIMEN = new SqlParameter("@REGIMEN", SqlDbType.VarChar, 400);
                    prmREGIMEN.Direction = ParameterDirection.Output;
                    prmREGIMEN.Value = "";
                    cmd.Parameters.Add(prmREGIMEN);
                    SqlParameter prmMONEDA = new SqlParameter("@MONEDA", SqlDbType.VarChar, 15);
                    prmMONEDA.Direction = ParameterDirection.Output;
                    prmMONEDA.Value = "";
                    cmd.Parameters.Add(prmMONEDA);
                    SqlParameter prmVERSON = new SqlParameter("@VERSON", SqlDbType.VarChar, 15);
                    prmVERSON.Direction = ParameterDirection.Output;
                    prmVERSON.Value = "";
                    cmd.Parameters.Add(prmVERSON);
                    SqlParameter prmCTAPAGO = new SqlParameter("@numCtaPago", SqlDbType.VarChar, 4);
                    prmCTAPAGO.Direction = ParameterDirection.Output;
                    prmCTAPAGO.Value = "";
                    cmd.Parameters.Add(prmCTAPAGO);
                    SqlParameter prmTIPOFACTOR = new SqlParameter("@TIPOFACTOR", SqlDbType.VarChar, 4);
                    prmTIPOFACTOR.Direction = ParameterDirection.Output;
                    prmTIPOFACTOR.Value = "";
                    cmd.Parameters.Add(prmTIPOFACTOR);
                    SqlParameter prmUSOCFD = new SqlParameter("@USOCFD", SqlDbType.VarChar, 4);
                    prmUSOCFD.Direction = ParameterDirection.Output;
                    prmUSOCFD.Value = "";
                    cmd.Parameters.Add(prmUSOCFD);
                    SqlParameter prmFECHAVIGENCIA = new SqlParameter("@FECHAFACTURA", SqlDbType.VarChar, 20);
                    prmFECHAVIGENCIA.Direction = ParameterDirection.Output;
                    prmFECHAVIGENCIA.Value = "";
                    cmd.Parameters.Add(prmFECHAVIGENCIA);
                    SqlParameter prmTIPOCAMBIO = new SqlParameter("@TIPOCAMBIO", SqlDbType.Money);
                    prmTIPOCAMBIO.Direction = ParameterDirection.Output;
                    prmTIPOCAMBIO.Value = "";
                    cmd.Parameters.Add(prmTIPOCAMBIO);
                    SqlParameter prmSERIE = new SqlParameter("@SERIE", SqlDbType.VarChar, 4);
                    prmSERIE.Direction = ParameterDirection.Output;
                    prmSERIE.Value = "";
                    cmd.Parameters.Add(prmSERIE);
                    SqlParameter pFOLIO = new SqlParameter("@FOLIO", SqlDbType.BigInt);
                    pFOLIO.Direction = ParameterDirection.Output;
                    pFOLIO.Value = "";
                    cmd.Parameters.Add(pFOLIO);
                    SqlParameter prmNUMPARCIALIDAD = new SqlParameter("@NUMPARCIALIDAD", SqlDbType.Int);
                    prmNUMPARCIALIDAD.Direction = ParameterDirection.Output;
                    prmNUMPARCIALIDAD.Value = "";
                    cmd.Parameters.Add(prmNUMPARCIALIDAD);
                    SqlParameter prmSALDOANTERIOR = new SqlParameter("@SALDOANTERIOR", SqlDbType.Money);
                    prmSALDOANTERIOR.Direction = ParameterDirection.Output;
                    prmSALDOANTERIOR.Value = "";
                    cmd.Parameters.Add(prmSALDOANTERIOR);
                    SqlParameter prmSALDONUEVO = new SqlParameter("@SALDONUEVO", SqlDbType.Money);
                    prmSALDONUEVO.Direction = ParameterDirection.Output;
                    prmSALDONUEVO.Value = "";
                    cmd.Parameters.Add(prmSALDONUEVO);
                    SqlParameter prmUUIDRel = new SqlParameter("@UUIDRel", SqlDbType.VarChar, 150);
                    prmUUIDRel.Direction = ParameterDirection.Output;
                    prmUUIDRel.Value = "";
                    cmd.Parameters.Add(prmUUIDRel);
                    SqlParameter prmID_CFD = new SqlParameter("@ID_CFD", SqlDbType.BigInt);
                    prmID_CFD.Direction = ParameterDirection.Output;
                    prmID_CFD.Value = "";
                    cmd.Parameters.Add(prmID_CFD);
                    SqlParameter prmMONTOPAGO = new SqlParameter("@MONTOPAGO", SqlDbType.Money);
                    prmMONTOPAGO.Direction = ParameterDirection.Output;
                    prmMONTOPAGO.Value = "";
                    cmd.Parameters.Add(prmMONTOPAGO);
                    SqlParameter prmMONTOORIGINAL = new SqlParameter("@MONTOORIGINAL", SqlDbType.Money);
                    prmMONTOORIGINAL.Direction = ParameterDirection.Output;
                    prmMONTOORIGINAL.Value = "";
                    cmd.Parameters.Add(prmMONTOORIGINAL);
                    SqlParameter prmFECHAPAGO = new SqlParameter("@FechaPago", SqlDbType.DateTime);
                    prmFECHAPAGO.Direction = ParameterDirection.Output;
                    prmFECHAPAGO.Value = "20180605";
                    cmd.Parameters.Add(prmFECHAPAGO);

                    // After execution the outputs are read back in the order below. The first
                    // conversion that fails stops the rest, so every field after it stays empty.
                    cmd.ExecuteNonQuery();
                    // The @FORMADEPAGO output is stored in GloFORMAPAGO, which is the field the
                    // receipt build reads.
                    GloFORMAPAGO = prmFORMADEPAGO.Value.ToString();
                    GloCONDICIONESDEPAGO = prmCONDICIONESDEPAGO.Value.ToString();
                    GloMOTIVODESCUENTO = prmMOTIVODESCUENTO.Value.ToString();
                    GloMETODODEPAGO = prmMETODODEPAGO.Value.ToString();
                    GloTIPODECOMPROBANTE = prmTIPODECOMPROBANTE.Value.ToString();
                    GloPAGOENPARCIALIDADES = prmPAGOENPARCIALIDADES.Value.ToString();
                    GloLUGAREXPEDICION = prmLUGAREXPEDICION.Value.ToString();
                    GloREGIMEN = prmREGIMEN.Value.ToString();
                    GloMONEDA = prmMONEDA.Value.ToString();
                    GloVERSON = prmVERSON.Value.ToString();
                    GlonumCtaPago = prmCTAPAGO.Value.ToString();
                    GloTIPOFACTOR = prmTIPOFACTOR.Value.ToString();
                    GloUSOCFD = prmUSOCFD.Value.ToString();
                    GloFECHAVIGENCIA = prmFECHAVIGENCIA.Value.ToString();
                    // Money outputs are parsed and reformatted: the rate to four decimals, so 17.5
                    // becomes "17.5000", and balances and amounts to two, so 1234.5 becomes
                    // "1234.50". A NULL money output yields "" and makes decimal.Parse throw.
                    GloTIPOCAMBIO = decimal.Parse(prmTIPOCAMBIO.Value.ToString()).ToString("0.0000");
                    GloSERIE = prmSERIE.Value.ToString();
                    GloFOLIO = pFOLIO.Value.ToString();
                    GloNUMPARCIALIDAD = prmNUMPARCIALIDAD.Value.ToString();
                    GloSALDOANTERIOR = decimal.Parse(prmSALDOANTERIOR.Value.ToString()).ToString("0.00");
                    GloSALDONUEVO = decimal.Parse(prmSALDONUEVO.Value.ToString()).ToString("0.00");
                    GloUUIDRel = prmUUIDRel.Value.ToString();
                    GloID_CFD = prmID_CFD.Value.ToString();
                    GloMONTOPAGO = decimal.Parse(prmMONTOPAGO.Value.ToString()).ToString("0.00");
                    GloMONTOORIGINAL = decimal.Parse(prmMONTOORIGINAL.Value.ToString()).ToString("0.00");
                    // Parsed with the thread's current culture, which the creation path switches
                    // to es-MX at the end of a run.
                    GloFECHAPAGO = DateTime.Parse(prmFECHAPAGO.Value.ToString());
                }
                catch (Exception ex)
                {
                    // Errors here carry the same "BusFacFiscalPago" prefix as
                    // BusFacFiscalOledbPago.
                    throw new Exception("BusFacFiscalPago " + ex.Message, ex);
                }
                finally
                {
                    if (connection != null)
                        connection.Close();
                }
            }
        }


        /// <summary>
        /// Rebuilds and returns the PDF of an existing payment receipt. With no receipt it returns
        /// IdResult 0 and a message. Otherwise it reloads the CFD under company "1" and has the
        /// library generate its XML and PDF files. It then writes the stored PDF to a GUID-named
        /// file and sets IdResult 1, the name and a message; these are set only inside the row
        /// loop, so an empty result leaves the entity as constructed.
        /// </summary>
        public softv.Entities.ResultEntity GetImprimeFacturaFiscalpago(Nullable<long> oClv_Factura)
        {
            Nullable<long> ID_CFD = 0;
            softv.Entities.ResultEntity resultado = new softv.Entities.ResultEntity();

            Nullable<long> Existe = grabaFacMaes.SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "P");
            // .Value throws InvalidOperationException when the existence lookup returns null.
            ID_CFD = Existe.Value;

            if (Existe == 0L)
            {
                resultado.IdResult = 0;
                resultado.Message = "La factura no se puede enviar ya que no cuenta con folio fiscal";
                return resultado;
            }
            else
            {
                DAConexion conexion = new DAConexion("HL", DAVariablesSistema.UsuarioDefault, DAVariablesSistema.ClaveAccesoDefault);
                DAUtileriasSQL utilerias = new DAUtileriasSQL();
                CFD comprobanteFiscal = new CFD();
                comprobanteFiscal.IdCFD = ID_CFD.ToString();
                comprobanteFiscal.IdCompania = "1";

                comprobanteFiscal.Consultar(conexion);

                // Runs before the PDF query below, which reads the stored PDF by the same id.
                comprobanteFiscal.GenerarArchivosXMLPDF(conexion, "");

                using (SqlConnection connection = new SqlConnection(this.ConnectionString))
                {
                    string locRuta = AppDomain.CurrentDomain.BaseDirectory;
                    IDataReader reader = null;
                    try
                    {
                        if (connection.State == ConnectionState.Closed)
                            connection.Open();
                        SqlCommand cmd = new SqlCommand("EXEC ObtienePDFFacturaFiscal @IdCFD");
                        cmd.Parameters.AddWithValue("@IdCFD", ID_CFD);
                        cmd.CommandTimeout = 0;
                        cmd.Connection = connection;
                        reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            try
                            {
                                string nombrearchivo = System.Guid.NewGuid().ToString() + ".pdf";
                                string archivo = locRuta + "/Reportes/" + nombrearchivo;
                                byte[] Imagen = (byte[])reader[0];
                                System.IO.FileStream fs = new System.IO.FileStream(archivo, System.IO.FileMode.OpenOrCreate);
                                fs.Write(Imagen, 0, Imagen.Length);
                                fs.Close();
                                resultado.IdResult = 1;
                                resultado.urlReporte = nombrearchivo;
                                resultado.Message = "La factura se imprimio correctamente";
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Error No se pudo generar el archivo " + ex.Message, ex);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error getting data ObtienePDFFacturaFiscal " + ex.Message, ex);
                    }
                    finally
                    {
                        if (connection != null)
                            connection.Close();
                        if (reader != null)
                            reader.Close();
                    }
                }
                return resultado;
            }
        }

        /// <summary>
        /// Re-sends an existing payment receipt by email. Errors are returned as IdResult 0 with
        /// the inner exception's message, or the exception's own when it has none, instead of
        /// being thrown.
        /// </summary>
        public softv.Entities.ResultEntity GetEnviaFacturaFiscalpago(Nullable<long> oClv_Factura)
        {
            softv.Entities.ResultEntity resultado = new softv.Entities.ResultEntity();
            try
            {
                Nullable<long> ID_CFD = 0;
                // Existe is the existing CFD id for the payment with type "P"; 0 ends the method
                // before any send.
                Nullable<long> Existe = grabaFacMaes.SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "P");
                ID_CFD = Existe.Value;
                if (Existe == 0L)
                {
                    resultado.IdResult = 0;
                    resultado.Message = "La factura no se puede enviar ya que no cuenta con folio fiscal";
                    return resultado;
                }
                // Uses the same EnviarFactura instance as the creation path. Any exception it
                // raises lands in the catch below and is returned rather than thrown.
                EnviarFactura.EnvioFactura(ID_CFD);
                resultado.IdResult = 1;
                resultado.Message = "La factura se envió correctamente";
            }
            catch (Exception ex)
            {


                resultado.IdResult = 0;
                resultado.Message = (ex.InnerException ?? ex).Message;
                return resultado;
            }
            return resultado;
        }
    }
}
