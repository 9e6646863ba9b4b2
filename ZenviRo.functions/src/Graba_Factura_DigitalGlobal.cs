using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Threading;
using System.Web;
using System.Web.UI.WebControls;
using BrameLix.BRL;
using BrameLix.DAL;
using softv.Entities;

namespace ZenviRo.functions
{
    /// <summary>
    /// Builds, reprints or resends the global fiscal invoice for a billing record. Each call keeps
    /// its working data in the public fields below and overwrites them, so one instance must not
    /// serve two calls at the same time.
    /// </summary>
    public class Graba_Factura_DigitalGlobal
    {




        public string locID_Sucursal_Mizart = "";
        public string locID_Compania_Mizart = "";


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
        public long GloClv_FacturaCFD = 0;
        
        public string GloTxtUlt4DigCheque = "";

        public string GlonumCtaPago = "";
        public string GloTIPOFACTOR = "";
        public string GloFORMAPAGO = "";
        public string GloTIPOCAMBIO = "";
        public string GloUSOCFD = "";
        public string GloFECHAVIGENCIA = "";
        public string GloOBSERVACION = "";

        public string GloPERIODICIDAD = "";
        public string GloMESES = "";
        public string GloANIO = "";
        public string GloUUIDSUSTITUCION = "";




        /// <summary>
        /// These settings are read when the object is constructed. A missing key or a value that is
        /// not "true" or "false" makes the constructor throw before any method can run.
        /// </summary>
        public bool SumaSubtotalYIeps = bool.Parse(System.Configuration.ConfigurationManager.AppSettings["SumaSubtotalYIeps"].ToString());

        string ConnectionString = ConfigurationManager.ConnectionStrings["NEWSOFTV"].ConnectionString;
        string ConnectionStringHL = ConfigurationManager.ConnectionStrings["HL"].ConnectionString;

        EnviarFactura EnviarFactura = new EnviarFactura();
        Log log = new Log();

        bool TimbrePrueba = bool.Parse(System.Configuration.ConfigurationManager.AppSettings["TimbrePrueba"].ToString());
        bool AsociadoGlobalFijo = bool.Parse(System.Configuration.ConfigurationManager.AppSettings["AsociadoGlobalFijo"].ToString());


        public ResultEntity GetGraba_Factura_DigitalGlobal(long? oClv_Factura)
        {
            long? LocPersona;
            long Loc1Persona;
            string LocIVAFACTURA;
            string LocSubTotal;
            string LocImporteOtros;
            string LocTotalsinpuntos;
            string LocDescuento;

            string LocTasaIva;
            string LocTasaIeps;
            string LocFecha;

            string LocIeps;
            string LocTotalImpuestos;

            ResultEntity result = new ResultEntity();

            LocPersona = BusFacFiscalOledb(oClv_Factura);

            Dime_Aque_Compania_Facturarle(oClv_Factura);


            long? gLOc1PersonaDigital = 0;
            gLOc1PersonaDigital = SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "G");


            // A zero result means no fiscal invoice of type "G" exists yet, so a new one is built
            // and stamped. Any other value is the id of the existing fiscal invoice, and only its
            // PDF is returned.
            if (gLOc1PersonaDigital == 0)//Normal
            {
                LocIVAFACTURA = ""; LocSubTotal = ""; LocImporteOtros = ""; LocTotalsinpuntos = ""; LocDescuento = ""; LocTasaIva = ""; LocTasaIeps = "";
                LocFecha = "";
                LocTotalImpuestos = "";

                LocIeps = "";

                #region FACTURAS_NORMALES
                using (SqlConnection oConexion4 = new SqlConnection(ConnectionString))
                {
                    IDataReader oReader = null;
                    try
                    {
                        if (oConexion4.State == ConnectionState.Closed) oConexion4.Open();

                        SqlCommand oSqlComman = new SqlCommand("DameFacDig_Parte_1_Global");
                        oSqlComman.CommandType = CommandType.StoredProcedure;
                        oSqlComman.CommandTimeout = 0;
                        oSqlComman.Connection = oConexion4;

                        SqlParameter prm1 = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                        prm1.Direction = ParameterDirection.Input;
                        prm1.Value = oClv_Factura;
                        oSqlComman.Parameters.Add(prm1);

                        SqlParameter prmTotalConPuntos = new SqlParameter("@TotalConPuntos", SqlDbType.Money);
                        prmTotalConPuntos.Direction = ParameterDirection.Output;
                        prmTotalConPuntos.Value = 0;
                        oSqlComman.Parameters.Add(prmTotalConPuntos);

                        SqlParameter prmSubTotal = new SqlParameter("@SubTotal", SqlDbType.Money);
                        prmSubTotal.Direction = ParameterDirection.Output;
                        prmSubTotal.Value = 0;
                        oSqlComman.Parameters.Add(prmSubTotal);

                        SqlParameter prmTotalSinPuntos = new SqlParameter("@TotalSinPuntos", SqlDbType.Money);
                        prmTotalSinPuntos.Direction = ParameterDirection.Output;
                        prmTotalSinPuntos.Value = 0;
                        oSqlComman.Parameters.Add(prmTotalSinPuntos);

                        SqlParameter prmDescuento = new SqlParameter("@Descuento", SqlDbType.Money);
                        prmDescuento.Direction = ParameterDirection.Output;
                        prmDescuento.Value = 0;
                        oSqlComman.Parameters.Add(prmDescuento);


                        SqlParameter prmIva = new SqlParameter("@iva", SqlDbType.Money);
                        prmIva.Direction = ParameterDirection.Output;
                        prmIva.Value = 0;
                        oSqlComman.Parameters.Add(prmIva);

                        SqlParameter prmIeps = new SqlParameter("@ieps", SqlDbType.Money);
                        prmIeps.Direction = ParameterDirection.Output;
                        prmIeps.Value = 0;
                        oSqlComman.Parameters.Add(prmIeps);

                        SqlParameter prmTasaIva = new SqlParameter("@TasaIva", SqlDbType.Money);
                        prmTasaIva.Direction = ParameterDirection.Output;
                        prmTasaIva.Value = 0;
                        oSqlComman.Parameters.Add(prmTasaIva);


                        SqlParameter prmTasaIeps = new SqlParameter("@TasaIeps", SqlDbType.Money);
                        prmTasaIeps.Direction = ParameterDirection.Output;
                        prmTasaIeps.Value = 0;
                        oSqlComman.Parameters.Add(prmTasaIeps);

                        SqlParameter prmFecha = new SqlParameter("@Fecha", SqlDbType.DateTime);
                        prmFecha.Direction = ParameterDirection.Output;
                        prmFecha.Value = 0;
                        oSqlComman.Parameters.Add(prmFecha);



                        SqlParameter prmTotalImpuestos = new SqlParameter("@TotalImpuestos", SqlDbType.Money);
                        prmTotalImpuestos.Direction = ParameterDirection.Output;
                        prmTotalImpuestos.Value = 0;
                        oSqlComman.Parameters.Add(prmTotalImpuestos);


                        oSqlComman.ExecuteNonQuery();

                        

                        LocImporteOtros = decimal.Parse(prmTotalConPuntos.Value.ToString()).ToString("0.00"); //TotalConPuntos
                        LocSubTotal = decimal.Parse(prmSubTotal.Value.ToString()).ToString("0.00");
                        LocTotalsinpuntos = decimal.Parse(prmTotalSinPuntos.Value.ToString()).ToString("0.00");

                        LocDescuento = decimal.Parse(prmDescuento.Value.ToString()).ToString("0.00");
                        LocIVAFACTURA = decimal.Parse(prmIva.Value.ToString()).ToString("0.00");
                        LocIeps = decimal.Parse(prmIeps.Value.ToString()).ToString("0.00");



                        LocTasaIva = decimal.Parse(prmTasaIva.Value.ToString()).ToString("0.00");
                        LocTasaIeps = decimal.Parse(prmTasaIeps.Value.ToString()).ToString("0.00");


                        LocFecha = prmFecha.Value.ToString();

                        LocTotalImpuestos = decimal.Parse(prmTotalImpuestos.Value.ToString()).ToString("0.00");
                    }
                    catch (Exception ex)
                    {
                        log.Llenalog(ex.Source.ToString() + " " + ex.Message);
                        throw new Exception("DameFacDig_Parte_1 " + ex.Message, ex);
                    }
                    finally
                    {
                        if (oConexion4 != null)
                            oConexion4.Close();
                        if (oReader != null)
                            oReader.Close();
                    }
                }

                #endregion

                // This call must come after Dime_Aque_Compania_Facturarle, because that method
                // fills locID_Compania_Mizart. If the company id is empty or not numeric,
                // Int32.Parse throws here, before anything is stamped.
                Usp_Ed_DameDatosFacDig(oClv_Factura, Int32.Parse(locID_Compania_Mizart));



                 

                CFD cFD = new BrameLix.BRL.CFD();
                Loc1Persona = 0;
                // BusFacFiscalOledb always returns a plain long, so this cast cannot fail. When no
                // receiver row is found, the value is 0.
                Loc1Persona = (long)LocPersona;
                DAConexion conexion = new DAConexion("HL", DAVariablesSistema.UsuarioDefault, DAVariablesSistema.ClaveAccesoDefault);

                cFD = new BrameLix.BRL.CFD();
                cFD.Inicializar();


                cFD.TipoCFD = CFD.TiposCFD.Factura;

                // The issuer is loaded at branch level only when a branch id comes back that is
                // neither empty nor "0". Otherwise the company-level data is used.
                if (locID_Sucursal_Mizart.Length > 0 && locID_Sucursal_Mizart != "0")
                {
                    cFD.PrepararDatosEmisorPorId(conexion, locID_Compania_Mizart, locID_Sucursal_Mizart, false);
                }
                else
                {
                    cFD.PrepararDatosEmisorPorId(conexion, locID_Compania_Mizart, false);
                }

                cFD.PrepararDatosReceptorPorId(conexion, Loc1Persona.ToString(), "1", "0");


                cFD.EsTimbrePrueba = TimbrePrueba;
                cFD.Timbrador = CFD.PAC.Facturacion_Moderna;

                cFD.Version = GloVERSON;

                cFD.IdMoneda = "1";


                DateTime LocFecha1;

                // The invoice date comes from the database server, not from this machine's clock,
                // so the stamp time does not depend on where the service runs.
                LocFecha1 = Sp_DAMEFECHADELSERVIDORFACTURADIGITAL();

                cFD.Fecha = LocFecha1;



                cFD.FormaDePago = GloFORMADEPAGO;


                cFD.CondicionesDePago = GloCONDICIONESDEPAGO;


                // The subtotal and discount are sent with six decimals and the total with two. For
                // example, 1234.5 becomes "1234.500000" here and "1234.50" for the total.
                cFD.SubTotal = decimal.Parse(LocSubTotal.ToString()).ToString("0.000000");
                cFD.Descuento = decimal.Parse(LocDescuento.ToString()).ToString("0.000000");
                cFD.MotivoDescuento = GloMOTIVODESCUENTO;

                cFD.Total = decimal.Parse(LocTotalsinpuntos.ToString()).ToString("0.00");


                cFD.MetodoDePago = GloMETODODEPAGO;


                cFD.TipoDeComprobante = GloTIPODECOMPROBANTE;
                cFD.TipoComprobante33 = GloTIPODECOMPROBANTE;

                cFD.PagoEnParcialiades = GloPAGOENPARCIALIDADES;


                cFD.LugarExpedicion = GloLUGAREXPEDICION;



                cFD.CuentaPago = GlonumCtaPago;


                cFD.Moneda = GloMONEDA;


                cFD.UsoCFDI = GloUSOCFD;


                cFD.EsNotaCredito = "0";


                cFD.TipoCambio = GloTIPOCAMBIO;

                cFD.Moneda = GloMONEDA;

                cFD.Comentarios = GloOBSERVACION;

                var cfdRegimenes = new CFDRegimenesFiscales();
                var Loc2Regimen = Sp_DescripcionRegimen(GloREGIMEN);
                cfdRegimenes.IdRegimen = "1";
                cfdRegimenes.IdCFD = "0";
                cfdRegimenes.Regimen = Loc2Regimen;
                cFD.RegimenesFiscales.Add(cfdRegimenes);

                cFD.Impuestos.TotalImpuestosRetenidos = "0.00";

                // The transferred-tax total is the value the stored procedure reports. It is not
                // summed from the traslado lines added below, so both must agree in the database.
                cFD.Impuestos.TotalImpuestosTrasladados = decimal.Parse(LocTotalImpuestos.ToString()).ToString("0.00");



                #region Partes

                using (SqlConnection oConexion = new SqlConnection(ConnectionString))
                {
                    IDataReader oReader = null;
                    try
                    {
                        if (oConexion.State == ConnectionState.Closed) oConexion.Open();

                        string LocALLConIee = "exec DameFacDig_Parte_2_Global " + oClv_Factura.ToString();

                        SqlCommand oSqlComman = new SqlCommand(LocALLConIee);
                        oSqlComman.CommandTimeout = 0;
                        oSqlComman.Connection = oConexion;

                        CFDConceptos cfdConcepto;
                        CFDImpuestosTraslados cfdTraslado;

                        // Each concept reserves two traslado ids: the IVA line takes xIdRegistro
                        // and the IEPS line takes xIdRegistro + 1. The first row uses 1 and 2, the
                        // second row 3 and 4. Ids stay unique even when a row has no IVA or no
                        // IEPS.
                        int xIdRegistro = 1;

                        oReader = oSqlComman.ExecuteReader();
                        while (oReader.Read())
                        {


                            cfdConcepto = new CFDConceptos();

                            cfdConcepto.Cantidad = oReader[0].ToString();
                            cfdConcepto.NumeroIdentificacion = oReader[1].ToString();


                            cfdConcepto.Descripcion = oReader[2].ToString();


                            cfdConcepto.ValorUnitario = decimal.Parse(oReader[3].ToString()).ToString("0.00");
                            cfdConcepto.Importe = decimal.Parse(oReader[4].ToString()).ToString("0.00");


                            cfdConcepto.TrasladarIVA = "1";
                            cfdConcepto.Descuento = "0";

                            cfdConcepto.idClaveProdServ = oReader[5].ToString();


                            cfdConcepto.TipoFactor = oReader[6].ToString();

                            cfdConcepto.TasaIVA = decimal.Parse(oReader[7].ToString()).ToString("0.00");

                            cfdConcepto.IVATRAS_Importe = decimal.Parse(oReader[8].ToString()).ToString("0.000000");


                            cfdConcepto.Base = decimal.Parse(oReader[4].ToString()).ToString("0.00");
                            // Column 11 is the IEPS amount. When it is above zero, the concept
                            // carries IEPS and the IVA base can include it.
                            if (double.Parse(oReader[11].ToString()) > 0)
                            {
                                cfdConcepto.BaseIEPS = decimal.Parse(oReader[4].ToString()).ToString("0.00");
                                // With SumaSubtotalYIeps on, the IVA base is amount plus IEPS. For
                                // example, 100.00 + 8.00 gives "108.0000". With the setting off,
                                // the base is the amount alone, "100.0000". The traslado built at
                                // the IVA step uses the same rule, so the two bases match.
                                cfdConcepto.BaseIVA = decimal.Parse((SumaSubtotalYIeps ? (decimal.Parse(oReader[4].ToString()) + decimal.Parse(oReader[11].ToString())).ToString("0.0000") : decimal.Parse(oReader[4].ToString()).ToString("0.0000"))).ToString("0.0000");

                                cfdConcepto.IEPSTRAS_Importe = decimal.Parse(oReader[11].ToString()).ToString("0.0000");
                                cfdConcepto.TasaIEPS = decimal.Parse(oReader[10].ToString()).ToString("0.00");
                                cfdConcepto.FactorIEPS = oReader[9].ToString();
                                cfdConcepto.TrasladarIEPS = "1";
                            }
                            else
                            {
                                cfdConcepto.BaseIEPS = "0";
                                cfdConcepto.BaseIVA = decimal.Parse(oReader[4].ToString()).ToString("0.0000");

                                cfdConcepto.IEPSTRAS_Importe = "0";
                                cfdConcepto.TrasladarIEPS = "0";
                            }


                            cfdConcepto.idUnidadMedida = oReader[13].ToString();
                            cfdConcepto.UnidadMedida = oReader[12].ToString();

                            cfdConcepto.IVARET_Importe = "0";
                            cfdConcepto.ISRRET_Importe = "0";




                            // A concept whose IVA amount is zero or less adds no IVA traslado
                            // line. Its reserved id is then left unused.
                            if (double.Parse(oReader[8].ToString()) > 0)
                            {
                                cfdTraslado = new CFDImpuestosTraslados();
                                cfdTraslado.IdRegistroTraslado = xIdRegistro.ToString();
                                cfdTraslado.Impuesto = "IVA";
                                cfdTraslado.Importe = decimal.Parse(oReader[8].ToString()).ToString("0.000000");
                                cfdTraslado.Tasa = decimal.Parse(oReader[7].ToString()).ToString("0.00");
                                cfdTraslado.TasaOCuota = GloTIPOFACTOR;
                                cfdTraslado.IEPSTRAS_Importe = "0";
                                cfdTraslado.IVATRAS_Importe = "0";
                                cfdTraslado.Base = decimal.Parse((SumaSubtotalYIeps ? (decimal.Parse(oReader[4].ToString()) + decimal.Parse(oReader[11].ToString())).ToString("0.0000") : decimal.Parse(oReader[4].ToString()).ToString("0.0000"))).ToString("0.0000");
                                cFD.Impuestos.Traslados.Add(cfdTraslado);
                            }

                            if (double.Parse(oReader[11].ToString()) > 0)
                            {
                                cfdTraslado = new CFDImpuestosTraslados();
                                cfdTraslado.IdRegistroTraslado = (xIdRegistro + 1).ToString();
                                cfdTraslado.Impuesto = "IEPS";
                                cfdTraslado.Importe = decimal.Parse(oReader[11].ToString()).ToString("0.0000");
                                cfdTraslado.Tasa = decimal.Parse(oReader[10].ToString()).ToString("0.00");
                                cfdTraslado.TasaOCuota = GloTIPOFACTOR;
                                cfdTraslado.FactorIepsTras = GloTIPOFACTOR;
                                cfdTraslado.IEPSTRAS_Importe = "0";
                                cfdTraslado.IVATRAS_Importe = "0";
                                // The IEPS base is always the plain amount, never amount plus
                                // IEPS, whatever SumaSubtotalYIeps says.
                                cfdTraslado.Base = decimal.Parse(oReader[4].ToString()).ToString("0.00");
                                cFD.Impuestos.Traslados.Add(cfdTraslado);
                            }


                            cfdConcepto.RetenerIVA = "0";
                            cfdConcepto.RetenerISR = "0";

                            cfdConcepto.ObjetoImp = "02";


                            cFD.Conceptos.Add(cfdConcepto);
                            // The id advances by two whether or not traslado lines were added,
                            // which keeps the odd/even pairing for every row.
                            xIdRegistro = xIdRegistro + 2;
                        }
                    }
                    catch (Exception ex2)
                    {
                        log.Llenalog(ex2.Source.ToString() + " " + ex2.Message);
                        throw new Exception("DameFacDig_Parte_2 " + ex2.Message, ex2);
                    }
                    finally
                    {
                        if (oConexion != null)
                            oConexion.Close();
                        if (oReader != null)
                            oReader.Close();
                    }

                }

                #endregion



                string Loc1MsgError;
                string LocEstadoFactura = "";


                Loc1MsgError = "";

                cFD.Exportacion = "01";




                //informacion Factura Global CFDI 3.3
                cFD.idRegimen = GloREGIMEN;
                // These are the global-invoice fields (period, months and year), taken from
                // Usp_Ed_DameDatosFacDigGlobal.
                cFD.Meses = GloMESES;
                cFD.Periodicidad = GloPERIODICIDAD;
                cFD.Anio = GloANIO;



                bool relacionarUUID = false;
                //relacionar facturas CFDI33
                if (GloUUIDSUSTITUCION.Length > 0)
                {
                    relacionarUUID = true;
                    cFD.TipoRelacion = "04";
                    cFD.UUIDRelacionados = GloUUIDSUSTITUCION;
                    cFD.UUIDRel.Add(GloUUIDSUSTITUCION);
                }


                try
                {
                    // When Insertar returns false, only the first system message is stored in
                    // Tbl_FacturasNoGeneradas, and the method returns at once with IdResult 0. No
                    // invoice id is read, no email is sent and no PDF is produced.
                    if (!cFD.Insertar(conexion, true, false, relacionarUUID))
                    {
                        foreach (DAMensajesSistema.RegistroMensaje msg in cFD.MensajesSistema.ListaMensajes)
                        {
                            Loc1MsgError = "";
                            Loc1MsgError = msg.TextoMensaje + " " + msg.Contexto;

                            Inserta_Tbl_FacturasNoGeneradas(oClv_Factura, "G", Loc1MsgError);
                            result.IdResult = 0;
                            LocEstadoFactura = "0";
                            result.Message = "Error al generar la factura fiscal";
                            return result;
                        }
                    }
                }
                catch (Exception ex3)
                {
                    log.Llenalog(ex3.Source.ToString() + " " + ex3.Message);
                    // Any exception from Insertar, or from logging its failure, is logged and
                    // rethrown, so the caller never gets a partial result.
                    throw new Exception("Inserta_Tbl_FacturasNoGeneradas " + ex3.Message, ex3);
                }

                GloClv_FacturaCFD = 0;
                // long.Parse throws if IdCFD is not numeric, which stops the relation insert, the
                // mail and the PDF below.
                GloClv_FacturaCFD = long.Parse(cFD.IdCFD);


                result.IdResult = GloClv_FacturaCFD;

                // This records which fiscal invoice belongs to the billing record. That link is
                // what lets a later call find the invoice and take the reprint branch instead of
                // stamping again.
                UPS_Inserta_Rel_FacturasCFD(oClv_Factura.Value, GloClv_FacturaCFD, "", "G");

                // On this path LocEstadoFactura is never "0", because that value is only set just
                // before the early return. The email therefore goes out whenever a positive id was
                // produced.
                if (GloClv_FacturaCFD > 0 && LocEstadoFactura != "0")
                {
                    EnviarFactura.EnvioFactura(GloClv_FacturaCFD);
                }

                // The XML and PDF must be generated before ObtienePDFFacturaFiscal is queried, or
                // there is no PDF to read.
                cFD.GenerarArchivosXMLPDF(conexion, "");

                using (SqlConnection oConexion3 = new SqlConnection(ConnectionString))
                {
                    string Directorio = System.AppDomain.CurrentDomain.BaseDirectory;
                    IDataReader oReader = null;
                    try
                    {
                        if (oConexion3.State == ConnectionState.Closed) oConexion3.Open();

                        SqlCommand oSqlComman = new SqlCommand("EXEC ObtienePDFFacturaFiscal " + GloClv_FacturaCFD.ToString());
                        oSqlComman.CommandTimeout = 0;
                        oSqlComman.Connection = oConexion3;

                        oReader = oSqlComman.ExecuteReader();
                        // Each returned row is written to a new GUID-named file under Reportes,
                        // and urlReporte keeps the name of the last file written. Errors while
                        // writing a row are swallowed here, so urlReporte can stay unset while the
                        // invoice still counts as stamped.
                        while (oReader.Read())
                        {
                            try
                            {
                                string somefilename = System.Guid.NewGuid().ToString() + ".pdf";
                                string FilePathImage = Directorio + "/Reportes/" + somefilename;
                                byte[] binaryData;
                                binaryData = (byte[])oReader[0];
                                FileStream stream = new FileStream(FilePathImage, FileMode.OpenOrCreate);
                                stream.Write(binaryData, 0, binaryData.Length);
                                stream.Close();

                                result.urlReporte = somefilename;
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
                        if (oConexion3 != null)
                            oConexion3.Close();
                        if (oReader != null)
                            oReader.Close();
                    }
                }

                GloTxtUlt4DigCheque = "";

                //Cambio a la cultura es-MX
                CultureInfo cultura = new CultureInfo("es-MX");
                cultura.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                Thread.CurrentThread.CurrentCulture = cultura;
            }
            else
            {

                // This is the reprint path for an invoice that was already stamped. Unlike the
                // new-invoice path, a failure to write the file is rethrown here.
                using (SqlConnection oConexion3 = new SqlConnection(ConnectionString))
                {
                    string Directorio = System.AppDomain.CurrentDomain.BaseDirectory;
                    IDataReader oReader = null;
                    try
                    {
                        if (oConexion3.State == ConnectionState.Closed) oConexion3.Open();

                        SqlCommand oSqlComman = new SqlCommand("EXEC ObtienePDFFacturaFiscal " + gLOc1PersonaDigital.ToString());
                        oSqlComman.CommandTimeout = 0;
                        oSqlComman.Connection = oConexion3;

                        oReader = oSqlComman.ExecuteReader();
                        while (oReader.Read())
                        {
                            try
                            {
                                string somefilename = System.Guid.NewGuid().ToString() + ".pdf";
                                string FilePathImage = Directorio + "/Reportes/" + somefilename;
                                byte[] binaryData;
                                binaryData = (byte[])oReader[0];
                                FileStream stream = new FileStream(FilePathImage, FileMode.OpenOrCreate);
                                stream.Write(binaryData, 0, binaryData.Length);
                                stream.Close();

                                result.urlReporte = somefilename;
                                result.Message = "La factura fiscal ya existe";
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
                        if (oConexion3 != null)
                            oConexion3.Close();
                        if (oReader != null)
                            oReader.Close();
                    }
                }


            }


            return result;
        }



        /// <summary>
        /// Returns the PDF of the fiscal invoice of the given Tipo. If there is no fiscal id, it
        /// returns IdResult 0 with a message and does nothing else. On success, IdResult is 1 and
        /// urlReporte names a new file under Reportes.
        /// </summary>
        public ResultEntity GetImprimeFacturaFiscal(long? oClv_Factura, string Tipo)
        {

            long? gLOc1PersonaDigital = 0;
            ResultEntity result = new ResultEntity();
            gLOc1PersonaDigital = SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, Tipo);


            if (gLOc1PersonaDigital == 0)
            {
                result.IdResult = 0;
                result.Message = "La factura no se puede imprimir ya que no cuenta con folio fiscal";
                return result;

            }
            else
            {
                using (SqlConnection oConexion3 = new SqlConnection(ConnectionString))
                {
                    string Directorio = System.AppDomain.CurrentDomain.BaseDirectory;
                    IDataReader oReader = null;
                    try
                    {
                        if (oConexion3.State == ConnectionState.Closed) oConexion3.Open();

                        SqlCommand oSqlComman = new SqlCommand("EXEC ObtienePDFFacturaFiscal " + gLOc1PersonaDigital.ToString());
                        oSqlComman.CommandTimeout = 0;
                        oSqlComman.Connection = oConexion3;

                        oReader = oSqlComman.ExecuteReader();
                        while (oReader.Read())
                        {
                            try
                            {
                                string somefilename = System.Guid.NewGuid().ToString() + ".pdf";
                                string FilePathImage = Directorio + "/Reportes/" + somefilename;
                                byte[] binaryData;
                                binaryData = (byte[])oReader[0];
                                FileStream stream = new FileStream(FilePathImage, FileMode.OpenOrCreate);
                                stream.Write(binaryData, 0, binaryData.Length);
                                stream.Close();

                                result.IdResult = 1;
                                result.urlReporte = somefilename;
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
                        if (oConexion3 != null)
                            oConexion3.Close();
                        if (oReader != null)
                            oReader.Close();
                    }
                }

                return result;
            }

        }



        /// <summary>
        /// Resends by email the fiscal invoice of type "N" linked to the billing record. Errors are
        /// returned in the result with IdResult 0 instead of being thrown.
        /// </summary>
        public ResultEntity GetEnviaFacturaFiscal(long? oClv_Factura)
        {
            ResultEntity result = new ResultEntity();
            try
            {

                long? gLOc1PersonaDigital = 0;

                gLOc1PersonaDigital = SP_DIMESIEXISTEFACTURADIGITAL(oClv_Factura, "N");

                if (gLOc1PersonaDigital == 0)
                {
                    result.IdResult = 0;
                    result.Message = "La factura no se puede enviar ya que no cuenta con folio fiscal";
                    return result;

                }
                else
                {
                    EnviarFactura.EnvioFactura(gLOc1PersonaDigital);
                    result.IdResult = 1;
                    result.Message = "La factura se envió correctamente";
                }
            }
            catch (Exception ex)
            {
                result.IdResult = 0;
                result.Message = (ex.InnerException ?? ex).Message;
                return result;
            }


            


            return result;
        }


        /// <summary>
        /// Fills locID_Compania_Mizart and locID_Sucursal_Mizart for the billing record. Both are
        /// cleared first, so a failed call leaves them empty.
        /// </summary>
        public void Dime_Aque_Compania_Facturarle(long? oClv_Factura)
        {
            locID_Compania_Mizart = "";
            locID_Sucursal_Mizart = "";



            using (SqlConnection oConexion4 = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (oConexion4.State == ConnectionState.Closed) oConexion4.Open();


                    SqlCommand oSqlComman = new SqlCommand("Dime_Aque_Compania_FacturarleGlobal");
                    oSqlComman.CommandType = CommandType.StoredProcedure;
                    oSqlComman.CommandTimeout = 0;
                    oSqlComman.Connection = oConexion4;


                    SqlParameter prm1 = new SqlParameter("@Clv_Facturaglobal", SqlDbType.BigInt);
                    prm1.Direction = ParameterDirection.Input;
                    prm1.Value = oClv_Factura;
                    oSqlComman.Parameters.Add(prm1);


                    SqlParameter prmLocID_Compania_Mizart = new SqlParameter("@ID_Compania_Mizart", SqlDbType.VarChar, 50);

                    prmLocID_Compania_Mizart.Direction = ParameterDirection.Output;
                    prmLocID_Compania_Mizart.Value = 0;
                    oSqlComman.Parameters.Add(prmLocID_Compania_Mizart);


                    SqlParameter prmLocID_Sucursal_Mizart = new SqlParameter("@ID_Sucursal_Mizart", SqlDbType.VarChar, 50);
                    prmLocID_Sucursal_Mizart.Direction = ParameterDirection.Output;
                    prmLocID_Sucursal_Mizart.Value = "";
                    oSqlComman.Parameters.Add(prmLocID_Sucursal_Mizart);



                    oSqlComman.ExecuteNonQuery();

                    locID_Compania_Mizart = prmLocID_Compania_Mizart.Value.ToString();
                    locID_Sucursal_Mizart = prmLocID_Sucursal_Mizart.Value.ToString();
                }
                catch (Exception ex)
                {
                    log.Llenalog(ex.Source.ToString() + " " + ex.Message);
                    throw new Exception("Error Dime_Aque_Compania_Facturarle" + ex.Message, ex);
                }
                finally
                {
                    if (oConexion4 != null)
                        oConexion4.Close();
                }
            }
        }


        /// <summary>
        /// Loads the invoice header settings into the Glo fields. Every field is cleared first, so
        /// values from an earlier billing record never carry over. A NULL output value becomes an
        /// empty string through ToString.
        /// </summary>
        public void Usp_Ed_DameDatosFacDig(long? oCLV_FActura, int oCompania)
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

            GloPERIODICIDAD = "";
            GloMESES = "";
            GloANIO = "";
            GloUUIDSUSTITUCION = "";




            using (SqlConnection oConexion4 = new SqlConnection(ConnectionString))
            {
                IDataReader oReader = null;
                try
                {
                    if (oConexion4.State == ConnectionState.Closed) oConexion4.Open();

                    SqlCommand oSqlComman = new SqlCommand("Usp_Ed_DameDatosFacDigGlobal");
                    oSqlComman.CommandType = CommandType.StoredProcedure;
                    oSqlComman.CommandTimeout = 0;
                    oSqlComman.Connection = oConexion4;

                    SqlParameter prm1 = new SqlParameter("@CLV_FACTURA", SqlDbType.BigInt);
                    prm1.Direction = ParameterDirection.Input;
                    prm1.Value = oCLV_FActura;
                    oSqlComman.Parameters.Add(prm1);

                    SqlParameter prmIDCOMPANIA = new SqlParameter("@IDCOMPANIA", SqlDbType.Int);
                    prmIDCOMPANIA.Direction = ParameterDirection.Input;
                    prmIDCOMPANIA.Value = oCompania;
                    oSqlComman.Parameters.Add(prmIDCOMPANIA);

                    SqlParameter prmFORMADEPAGO = new SqlParameter("@FORMADEPAGO", SqlDbType.VarChar, 250);
                    prmFORMADEPAGO.Direction = ParameterDirection.Output;
                    prmFORMADEPAGO.Value = "";
                    oSqlComman.Parameters.Add(prmFORMADEPAGO);

                    SqlParameter prmCONDICIONESDEPAGO = new SqlParameter("@CONDICIONESDEPAGO", SqlDbType.VarChar, 250);
                    prmCONDICIONESDEPAGO.Direction = ParameterDirection.Output;
                    prmCONDICIONESDEPAGO.Value = "";
                    oSqlComman.Parameters.Add(prmCONDICIONESDEPAGO);

                    SqlParameter prmMOTIVODESCUENTO = new SqlParameter("@MOTIVODESCUENTO", SqlDbType.VarChar, 250);
                    prmMOTIVODESCUENTO.Direction = ParameterDirection.Output;
                    prmMOTIVODESCUENTO.Value = "";
                    oSqlComman.Parameters.Add(prmMOTIVODESCUENTO);

                    SqlParameter prmMETODODEPAGO = new SqlParameter("@METODODEPAGO", SqlDbType.VarChar, 250);
                    prmMETODODEPAGO.Direction = ParameterDirection.Output;
                    prmMETODODEPAGO.Value = "";
                    oSqlComman.Parameters.Add(prmMETODODEPAGO);

                    SqlParameter prmTIPODECOMPROBANTE = new SqlParameter("@TIPODECOMPROBANTE", SqlDbType.VarChar, 250);
                    prmTIPODECOMPROBANTE.Direction = ParameterDirection.Output;
                    prmTIPODECOMPROBANTE.Value = "";
                    oSqlComman.Parameters.Add(prmTIPODECOMPROBANTE);

                    SqlParameter prmPAGOENPARCIALIDADES = new SqlParameter("@PAGOENPARCIALIDADES", SqlDbType.VarChar, 250);
                    prmPAGOENPARCIALIDADES.Direction = ParameterDirection.Output;
                    prmPAGOENPARCIALIDADES.Value = "";
                    oSqlComman.Parameters.Add(prmPAGOENPARCIALIDADES);

                    SqlParameter prmLUGAREXPEDICION = new SqlParameter("@LUGAREXPEDICION", SqlDbType.VarChar, 250);
                    prmLUGAREXPEDICION.Direction = ParameterDirection.Output;
                    prmLUGAREXPEDICION.Value = "";
                    oSqlComman.Parameters.Add(prmLUGAREXPEDICION);

                    SqlParameter prmREGIMEN = new SqlParameter("@REGIMEN", SqlDbType.VarChar, 400);
                    prmREGIMEN.Direction = ParameterDirection.Output;
                    prmREGIMEN.Value = "";
                    oSqlComman.Parameters.Add(prmREGIMEN);



                    SqlParameter prmMONEDA = new SqlParameter("@MONEDA", SqlDbType.VarChar, 15);
                    prmMONEDA.Direction = ParameterDirection.Output;
                    prmMONEDA.Value = "";
                    oSqlComman.Parameters.Add(prmMONEDA);

                    SqlParameter prmVERSON = new SqlParameter("@VERSON", SqlDbType.VarChar, 15);
                    prmVERSON.Direction = ParameterDirection.Output;
                    prmVERSON.Value = "";
                    oSqlComman.Parameters.Add(prmVERSON);



                    // These outputs are limited to four characters. Longer values from the
                    // procedure arrive truncated.
                    SqlParameter prmnumCtaPago = new SqlParameter("@numCtaPago", SqlDbType.VarChar, 4);
                    prmnumCtaPago.Direction = ParameterDirection.Output;
                    prmnumCtaPago.Value = "";
                    oSqlComman.Parameters.Add(prmnumCtaPago);

                    SqlParameter prmTIPOFACTOR = new SqlParameter("@TIPOFACTOR", SqlDbType.VarChar, 4);
                    prmTIPOFACTOR.Direction = ParameterDirection.Output;
                    prmTIPOFACTOR.Value = "";
                    oSqlComman.Parameters.Add(prmTIPOFACTOR);

                    SqlParameter prmUSOCFD = new SqlParameter("@USOCFD", SqlDbType.VarChar, 4);
                    prmUSOCFD.Direction = ParameterDirection.Output;
                    prmUSOCFD.Value = "";
                    oSqlComman.Parameters.Add(prmUSOCFD);


                    SqlParameter prmFECHAVIGENCIA = new SqlParameter("@FECHAFACTURA", SqlDbType.VarChar, 20);
                    prmFECHAVIGENCIA.Direction = ParameterDirection.Output;
                    prmFECHAVIGENCIA.Value = "";
                    oSqlComman.Parameters.Add(prmFECHAVIGENCIA);

                    SqlParameter prmTIPOCAMBIO = new SqlParameter("@TIPOCAMBIO", SqlDbType.VarChar, 4);
                    prmTIPOCAMBIO.Direction = ParameterDirection.Output;
                    prmTIPOCAMBIO.Value = "";
                    oSqlComman.Parameters.Add(prmTIPOCAMBIO);

                    SqlParameter prmOBSERVACION = new SqlParameter("@OBSERVACION", SqlDbType.VarChar, 8000);
                    prmOBSERVACION.Direction = ParameterDirection.Output;
                    prmOBSERVACION.Value = "";
                    oSqlComman.Parameters.Add(prmOBSERVACION);


                    SqlParameter prmPeriodicidad = new SqlParameter("@Periodicidad", SqlDbType.VarChar, 8000);
                    prmPeriodicidad.Direction = ParameterDirection.Output;
                    prmPeriodicidad.Value = "";
                    oSqlComman.Parameters.Add(prmPeriodicidad);

                    SqlParameter prmMeses = new SqlParameter("@Meses", SqlDbType.VarChar, 8000);
                    prmMeses.Direction = ParameterDirection.Output;
                    prmMeses.Value = "";
                    oSqlComman.Parameters.Add(prmMeses);

                    SqlParameter prmAnio = new SqlParameter("@Anio", SqlDbType.VarChar, 8000);
                    prmAnio.Direction = ParameterDirection.Output;
                    prmAnio.Value = "";
                    oSqlComman.Parameters.Add(prmAnio);


                    SqlParameter prmUUIDSustitucion = new SqlParameter("@UUIDSustitucion", SqlDbType.VarChar, 8000);
                    prmUUIDSustitucion.Direction = ParameterDirection.Output;
                    prmUUIDSustitucion.Value = "";
                    oSqlComman.Parameters.Add(prmUUIDSustitucion);


                    oSqlComman.ExecuteNonQuery();


                    GloFORMADEPAGO = prmFORMADEPAGO.Value.ToString();
                    GloCONDICIONESDEPAGO = prmCONDICIONESDEPAGO.Value.ToString();
                    GloMOTIVODESCUENTO = prmMOTIVODESCUENTO.Value.ToString();
                    GloMETODODEPAGO = prmMETODODEPAGO.Value.ToString();

                    GloTIPODECOMPROBANTE = prmTIPODECOMPROBANTE.Value.ToString();

                    GloPAGOENPARCIALIDADES = prmPAGOENPARCIALIDADES.Value.ToString();
                    GloLUGAREXPEDICION = prmLUGAREXPEDICION.Value.ToString();

                    GloREGIMEN = prmREGIMEN.Value.ToString();
                    GloMONEDA = prmMONEDA.Value.ToString();
                    GloVERSON = prmVERSON.Value.ToString();
                    GlonumCtaPago = prmnumCtaPago.Value.ToString();
                    GloTIPOFACTOR = prmTIPOFACTOR.Value.ToString();
                    GloUSOCFD = prmUSOCFD.Value.ToString();

                    GloFECHAVIGENCIA = prmFECHAVIGENCIA.Value.ToString();
                    GloTIPOCAMBIO = prmTIPOCAMBIO.Value.ToString();

                    GloOBSERVACION = prmOBSERVACION.Value.ToString();
                    GloPERIODICIDAD = prmPeriodicidad.Value.ToString();
                    GloMESES = prmMeses.Value.ToString();
                    GloANIO = prmAnio.Value.ToString();
                    GloUUIDSUSTITUCION = prmUUIDSustitucion.Value.ToString();

                }
                catch (Exception ex)
                {
                    log.Llenalog(ex.Source.ToString() + " " + ex.Message);
                    throw new Exception("Error Usp_Ed_DameDatosFacDigMaestro " + ex.Message, ex);
                }
                finally
                {
                    if (oConexion4 != null)
                        oConexion4.Close();
                    if (oReader != null)
                        oReader.Close();
                }

            }
        }

        /// <summary>
        /// Links a billing record to its fiscal invoice id. oTipo is a single character, for
        /// example "G" for global invoices, and oSerie holds at most five characters.
        /// </summary>
        public void UPS_Inserta_Rel_FacturasCFD(long oCLV_FActura, long oClv_FacturaCFD, string oSerie, string oTipo)
        {
            using (SqlConnection oConexion4 = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (oConexion4.State == ConnectionState.Closed) oConexion4.Open();


                    SqlCommand oSqlComman = new SqlCommand("UPS_Inserta_Rel_FacturasCFD");
                    oSqlComman.CommandType = CommandType.StoredProcedure;
                    oSqlComman.CommandTimeout = 0;
                    oSqlComman.Connection = oConexion4;

                    SqlParameter prm1 = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    prm1.Direction = ParameterDirection.Input;
                    prm1.Value = oCLV_FActura;
                    oSqlComman.Parameters.Add(prm1);

                    SqlParameter prm2 = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                    prm2.Direction = ParameterDirection.Input;
                    prm2.Value = oClv_FacturaCFD;
                    oSqlComman.Parameters.Add(prm2);


                    SqlParameter prm3 = new SqlParameter("@Serie", SqlDbType.VarChar, 5);
                    prm3.Direction = ParameterDirection.Input;
                    prm3.Value = oSerie;
                    oSqlComman.Parameters.Add(prm3);

                    SqlParameter prm4 = new SqlParameter("@tipo", SqlDbType.VarChar, 1);
                    prm4.Direction = ParameterDirection.Input;
                    prm4.Value = oTipo;
                    oSqlComman.Parameters.Add(prm4);


                   


                    oSqlComman.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    throw new Exception("Error UPS_Inserta_Rel_FacturasCFD" + ex.Message, ex);
                }
                finally
                {
                    if (oConexion4 != null)
                        oConexion4.Close();
                }
            }
        }

        /// <summary>
        /// Returns the receiver id for the invoice, or 0 when no row is found. With
        /// AsociadoGlobalFijo on, it takes the first associate in the HL database with the generic
        /// public RFC. Otherwise it asks BusFacFiscalGlobal for the billing record.
        /// </summary>
        public long? BusFacFiscalOledb(long? oClv_Factura)
        {
            long LocPersona = 0;

            if (AsociadoGlobalFijo)
            {
                using (SqlConnection oConexion4 = new SqlConnection(ConnectionStringHL))
                {
                    try
                    {
                        if (oConexion4.State == ConnectionState.Closed) oConexion4.Open();

                        SqlCommand oSqlComman = new SqlCommand("Select top 1 id_asociado from asociados where RFC ='XAXX010101000' order by id_asociado");
                        oSqlComman.CommandTimeout = 0;
                        oSqlComman.Connection = oConexion4;


                        SqlDataReader oReader = oSqlComman.ExecuteReader();

                        if (oReader.Read()) LocPersona = long.Parse(oReader.GetValue(0).ToString());
                    }
                    catch (Exception ex)
                    {
                        log.Llenalog(ex.Source.ToString() + " " + ex.Message);

                        throw new Exception("BusFacFiscalGlobal " + ex.Message, ex);
                    }
                    finally
                    {
                        if (oConexion4 != null)
                            oConexion4.Close();
                    }
                }
            }
            else
            {
                using (SqlConnection oConexion4 = new SqlConnection(ConnectionString))
                {
                    try
                    {
                        if (oConexion4.State == ConnectionState.Closed) oConexion4.Open();

                        SqlCommand oSqlComman = new SqlCommand("BusFacFiscalGlobal");
                        oSqlComman.CommandType = CommandType.StoredProcedure;
                        oSqlComman.CommandTimeout = 0;
                        oSqlComman.Connection = oConexion4;

                        SqlParameter prmIdFactura1 = new SqlParameter("@IdFactura", SqlDbType.BigInt);
                        prmIdFactura1.Direction = ParameterDirection.Input;
                        prmIdFactura1.Value = oClv_Factura;
                        oSqlComman.Parameters.Add(prmIdFactura1);

                        SqlDataReader oReader = oSqlComman.ExecuteReader();

                        if (oReader.Read()) LocPersona = long.Parse(oReader.GetValue(0).ToString());
                    }
                    catch (Exception ex)
                    {
                        log.Llenalog(ex.Source.ToString() + " " + ex.Message);

                        throw new Exception("BusFacFiscalGlobal " + ex.Message, ex);
                    }
                    finally
                    {
                        if (oConexion4 != null)
                            oConexion4.Close();
                    }
                }

            }


            return LocPersona;
        }

        /// <summary>
        /// Returns the fiscal invoice id linked to the billing record for the given type, or 0 when
        /// there is none. If the output is NULL, long.Parse receives an empty string and throws.
        /// </summary>
        public long? SP_DIMESIEXISTEFACTURADIGITAL(long? oClv_Factura, string oTipoFact)
        {
            long LocPersonaDigital = 0;

            using (SqlConnection oConexion4 = new SqlConnection(ConnectionString))
            {
                try
                {
                    if (oConexion4.State == ConnectionState.Closed) oConexion4.Open();

                    SqlCommand oSqlComman = new SqlCommand("SP_DIMESIEXISTEFACTURADIGITAL");
                    oSqlComman.CommandType = CommandType.StoredProcedure;
                    oSqlComman.CommandTimeout = 0;
                    oSqlComman.Connection = oConexion4;

                    SqlParameter prmIdFactura1 = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    prmIdFactura1.Direction = ParameterDirection.Input;
                    prmIdFactura1.Value = oClv_Factura;
                    oSqlComman.Parameters.Add(prmIdFactura1);

                    SqlParameter prmTipoFact = new SqlParameter("@TipoFact", SqlDbType.VarChar, 10);
                    prmTipoFact.Direction = ParameterDirection.Input;
                    prmTipoFact.Value = oTipoFact;
                    oSqlComman.Parameters.Add(prmTipoFact);

                    SqlParameter prmClv_FacturaCFD = new SqlParameter("@Clv_FacturaCFD", SqlDbType.BigInt);
                    prmClv_FacturaCFD.Direction = ParameterDirection.Output;
                    prmClv_FacturaCFD.Value = 0;
                    oSqlComman.Parameters.Add(prmClv_FacturaCFD);



                    oSqlComman.ExecuteNonQuery();


                    LocPersonaDigital = long.Parse(prmClv_FacturaCFD.Value.ToString());
                }
                catch (Exception ex)
                {
                    throw new Exception("SP_DIMESIEXISTEFACTURADIGITAL " + ex.Message, ex);
                }
                finally
                {
                    if (oConexion4 != null)
                        oConexion4.Close();
                }
                return LocPersonaDigital;
            }

        }

        /// <summary>
        /// Returns 1 when the failure row was inserted and 0 otherwise. Errors are swallowed so
        /// that recording a failure never throws.
        /// </summary>
        public long Inserta_Tbl_FacturasNoGeneradas(long? oCLV_FActura, string oTipo, string LocObs)
        {

            long LocRes = 0;

            using (SqlConnection oConexion4 = new SqlConnection(ConnectionString))
            {
                try
                {
                    oConexion4.Open();

                    SqlCommand oSqlComman = new SqlCommand("Inserta_Tbl_FacturasNoGeneradas");
                    oSqlComman.CommandType = CommandType.StoredProcedure;
                    oSqlComman.CommandTimeout = 0;
                    oSqlComman.Connection = oConexion4;

                    SqlParameter prmClv_Factura = new SqlParameter("@Clv_Factura", SqlDbType.BigInt);
                    prmClv_Factura.Direction = ParameterDirection.Input;
                    prmClv_Factura.Value = oCLV_FActura;
                    oSqlComman.Parameters.Add(prmClv_Factura);

                    SqlParameter prmTipo = new SqlParameter("@TipoFact", SqlDbType.VarChar, 10);
                    prmTipo.Direction = ParameterDirection.Input;
                    prmTipo.Value = oTipo;
                    oSqlComman.Parameters.Add(prmTipo);

                    SqlParameter prmObs = new SqlParameter("@Obs", SqlDbType.VarChar, 8000);
                    prmObs.Direction = ParameterDirection.Input;
                    prmObs.Value = LocObs;
                    oSqlComman.Parameters.Add(prmObs);

                    oSqlComman.ExecuteNonQuery();

                    LocRes = 1;

                    oConexion4.Close();
                    oConexion4.Dispose();
                }
                catch (Exception ex)
                {

                }
                return LocRes;
            }
        }

        /// <summary>
        /// Returns the description for a regime id. Whatever the procedure leaves in the output,
        /// including a NULL that becomes an empty string, is returned as text.
        /// </summary>
        public string Sp_DescripcionRegimen(string oIdRegime)
        {

            string LocDescripcion = "";
            using (SqlConnection oConexion4 = new SqlConnection(ConnectionString))
            {

                try
                {
                    if (oConexion4.State == ConnectionState.Closed) oConexion4.Open();

                    SqlCommand oSqlComman = new SqlCommand("Sp_DescripcionRegimen");
                    oSqlComman.CommandType = CommandType.StoredProcedure;
                    oSqlComman.CommandTimeout = 0;
                    oSqlComman.Connection = oConexion4;

                    SqlParameter prm1 = new SqlParameter("@Id_Regimenfiscal", SqlDbType.VarChar, 50);
                    prm1.Direction = ParameterDirection.Input;
                    prm1.Value = oIdRegime;
                    oSqlComman.Parameters.Add(prm1);

                    SqlParameter prmDescripcion = new SqlParameter("@Descripcion", SqlDbType.VarChar, 250);
                    prmDescripcion.Direction = ParameterDirection.Output;
                    prmDescripcion.Value = 0;
                    oSqlComman.Parameters.Add(prmDescripcion);



                    oSqlComman.ExecuteNonQuery();

                    LocDescripcion = prmDescripcion.Value.ToString();
                }
                catch (Exception ex)
                {
                    throw new Exception("Sp_DescripcionRegimen " + ex.Message, ex);
                }
                finally
                {
                    if (oConexion4 != null)
                        oConexion4.Close();
                }
            }

            return LocDescripcion;
        }

        public DateTime Sp_DAMEFECHADELSERVIDORFACTURADIGITAL()
        {

            DateTime LocFecha;
            using (SqlConnection oConexion4 = new SqlConnection(ConnectionString))
            {

                try
                {
                    if (oConexion4.State == ConnectionState.Closed) oConexion4.Open();

                    SqlCommand oSqlComman = new SqlCommand("DAMEFECHADELSERVIDORFACTURADIGITAL");
                    oSqlComman.CommandType = CommandType.StoredProcedure;
                    oSqlComman.CommandTimeout = 0;
                    oSqlComman.Connection = oConexion4;


                    SqlParameter prmFECHA = new SqlParameter("@FECHA", SqlDbType.DateTime);
                    prmFECHA.Direction = ParameterDirection.Output;
                    prmFECHA.Value = 0;
                    oSqlComman.Parameters.Add(prmFECHA);



                    oSqlComman.ExecuteNonQuery();

                    // DateTime.Parse uses the thread's current culture, which
                    // GetGraba_Factura_DigitalGlobal may have switched to es-MX.
                    LocFecha = DateTime.Parse(prmFECHA.Value.ToString());
                }
                catch (Exception ex)
                {
                    throw new Exception("DAMEFECHADELSERVIDORFACTURADIGITAL " + ex.Message, ex);
                }
                finally
                {
                    if (oConexion4 != null)
                        oConexion4.Close();
                }
            }
            return LocFecha;
        }



















    }
}
