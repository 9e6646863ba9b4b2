/*
 * Calls tax-stamping web services to stamp a CFDI XML, stores the returned stamp data in the
 * cfd_datos_timbre table and builds a QR image for verification. A caller fills the stamping input
 * through the properties (RFCs, Total, Sello, XML, RefID), then calls one of the Certificacion or
 * Reintento methods; each writes the service's answer back into the same RegistroDatos instance
 * that Insertar, ModificarQR and Consultar read from and write to. Errors are collected in
 * MensajesSistema instead of being thrown, and most validation and stamping methods use an
 * inverted convention where true means a problem was found. The Elvovia paths also leave the
 * stamped XML in xmlDoc so that Insertar saves it in the same transaction as the stamp row.
 */
using System;
using System.Data;
using System.Web.Services.Protocols;
using System.Xml;
using BrameLix.DAL;
using BrameLix.BRL.mx.timbrefiscal.www;
using BrameLix.BRL.mx.fel.www;
using BrameLix.BRL.WSBrameLixi4;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using BrameLix.BRL.WsBrameLixi_Test4;
using BrameLix.BRL.WSBrameLixi_33;

namespace BrameLix.BRL
{
    /// <summary>
    /// Every public property forwards to the single RegistroDatos in registro, so all methods of
    /// one instance share the same stamp state and a second stamp on the same object overwrites the
    /// first.
    /// </summary>
    public class CFDTimbre
    {
        #region Estructuras

        /// <summary>
        /// Estructura interna para representar la lista de mensajes posibles de cancelacion
        /// </summary>
        private struct MensajesCancelacion
        {
            /// <summary>
            /// Filled only by ProcesarRespuestaCancelacion from the first three pipe-separated
            /// parts of a cancellation response.
            /// </summary>
            public string UUID;

            public string Codigo;

            public string Mensaje;
        }

        /// <summary>
        /// Estructura interna para almacenar los datos del timbre fiscal
        /// </summary>
        public class RegistroDatos
        {
            public string IdCFD;

            public string IdCompania;

            public string RFCEmisor;

            public string RFCReceptor;

            public string Serie;

            public string SelloSAT;

            public string UUID;

            public string Version;

            public string RefID;

            public string NumeroCertificadoSAT;

            public byte[] ArchivoXML;

            public byte[] ImagenQR;

            public string CadenaOriginal;

            public string AcuseRecibo;

            public string Total;

            public string Sello;

            public string IdUsr;

            public DateTime FechaTimbrado;

            public DateTime FR;

            public DateTime FM;
            public string StringArchivoXML;
            /// <summary>
            /// Not set by Inicializar, so it starts at the enum default 0, which matches no named
            /// Timbradores value; ValidarPeticion then skips all its checks until a caller assigns
            /// it.
            /// </summary>
            public Timbradores Timbrador;

            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// Total, ImagenQR and Timbrador are not reset here, so Total stays null on a new
            /// record and any Total.Split in this class would fail until the caller sets it.
            /// </summary>
            public void Inicializar()
            {
                IdCFD = "";
                IdCompania = "";
                RFCEmisor = "";
                RFCReceptor = "";
                Serie = "";
                SelloSAT = "";
                UUID = "";
                Version = "";
                Sello = "";
                RefID="";
                StringArchivoXML="";
                CadenaOriginal = "";
                NumeroCertificadoSAT = "";
                AcuseRecibo = "";
                ArchivoXML = null;
                IdUsr = "";
                // 1900-01-01 works as the "not stamped yet" date for a new record.
                FechaTimbrado = new DateTime(1900, 1, 1);
                // FR and FM take the moment of construction; Insertar writes its own DateTime.Now
                // for f_r and f_m instead of these values.
                FR = DateTime.Now;
                FM = DateTime.Now;
            }
        }

        /// <summary>
        /// Representa los timbradores disponibles para certificar documentos digitales
        /// </summary>
        public enum Timbradores
        {
            /// <summary>
            /// The numbers are explicit, so the order of the members does not define their values;
            /// in this class only TimbreFiscal is compared, in ValidarPeticion.
            /// </summary>
            Elvovia = 2,
            TimbreFiscal = 1,
            FEL = 3
        }
        #endregion

        #region Variables
        /// <summary>
        /// Set only by CertificacionElvovia after a successful stamp; while it is non-null, every
        /// later Insertar call on this instance also saves this XML into cfd_archivos.
        /// </summary>
        private XmlDocument xmlDoc;
        /// <summary>
        /// Created once in the constructor and never replaced, so Registro and the properties
        /// always point to the same data.
        /// </summary>
        CFDTimbre.RegistroDatos registro;

        /// <summary>
        /// CertificacionTimbreFiscal replaces this with a new instance, so a reference taken
        /// earlier from MensajesSistema no longer sees messages recorded after that call.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        #endregion

        #region Constructor

        public CFDTimbre()
        {
            registro = new CFDTimbre.RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        #endregion

        #region Propiedades

        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        /// <summary>
        /// Decides which checks ValidarPeticion performs; it is not used to choose the web service,
        /// since each Certificacion method calls its own.
        /// </summary>
        public CFDTimbre.Timbradores Timbrador
        {
            get { return registro.Timbrador; }
            set { registro.Timbrador = value; }
        }


        public string Total
        {
            get { return registro.Total; }
            set { registro.Total = value; }
        }

        public string Sello
        {
            get { return registro.Sello; }
            set { registro.Sello = value; }
        }

        public string IdCFD
        {
            get { return registro.IdCFD; }
            set { registro.IdCFD = value; }
        }

        public string Serie
        {
            get { return registro.Serie; }
            set { registro.Serie = value; }
        }

        public string IdCompania
        {
            get { return registro.IdCompania; }
            set { registro.IdCompania = value; }
        }

        public string RFCEmisor
        {
            get { return registro.RFCEmisor; }
            set { registro.RFCEmisor = value; }
        }

        public string RFCReceptor
        {
            get { return registro.RFCReceptor; }
            set { registro.RFCReceptor = value; }
        }

        public string SelloSAT
        {
            get { return registro.SelloSAT; }
            set { registro.SelloSAT = value; }
        }

        /// <summary>
        /// Numero del certificado del SAT
        /// </summary>
        public string NumeroCertificadoSAT
        {
            get { return registro.NumeroCertificadoSAT; }
            set { registro.NumeroCertificadoSAT = value; }
        }

        /// <summary>
        /// Solo para timbres FEL: Cadena con información para consultar la recepción de la factura en el SAT
        /// </summary>
        public string AcuseRecibo
        {
            get { return registro.AcuseRecibo; }
            set { registro.AcuseRecibo = value; }
        }

        public string UUID
        {
            get { return registro.UUID; }
            set { registro.UUID = value; }
        }

        public string Version
        {
            get { return registro.Version; }
            set { registro.Version = value; }
        }

        public string RefID { get => registro.RefID; set => registro.RefID = value; }
        public string StringArchivoXML { get => registro.StringArchivoXML; set => registro.StringArchivoXML = value; }

        public string CadenaOriginal
        {
            get { return registro.CadenaOriginal; }
            set { registro.CadenaOriginal = value; }
        }

        public byte[] ArchivoXML
        {
            get { return registro.ArchivoXML; }
            set { registro.ArchivoXML = value; }
        }

        public byte[] ImagenQR
        {
            get { return registro.ImagenQR; }
            set { registro.ImagenQR = value; }
        }

        public string IdUsr
        {
            get { return registro.IdUsr; }
            set { registro.IdUsr = value; }
        }

        public DateTime FechaTimbrado
        {
            get { return registro.FechaTimbrado; }
            set { registro.FechaTimbrado = value; }
        }

        public DateTime FR
        {
            get { return registro.FR; }
            set { registro.FR = value; }
        }

        public DateTime FM
        {
            get { return registro.FM; }
            set { registro.FM = value; }
        }

        /// <summary>
        /// Returns the live record rather than a copy, so changes made through it show up in the
        /// properties and in the next Insertar or ModificarQR.
        /// </summary>
        public CFDTimbre.RegistroDatos Registro
        {
            get { return registro; }
        }

        #endregion

        #region Metodos Publicos

        /// <summary>
        /// Inserta los datos del timbre en la base de datos
        /// </summary>
        /// <param name="cnx">Objeto Conexion abierto de la B.D. donde se registrara el CFD</param>
        /// <param name="Sustitucion"></param>
        /// <returns>True si la operacion fue exitosa, de lo contrario false.</returns>
        public bool Insertar(DAConexion cnx, bool Sustitucion)
        {
            // Returns true only when the row, and the XML when xmlDoc is set, were written and the
            // transaction was committed; failures are recorded in MensajesSistema and return
            // false.
            string mySQL;
            bool inTransaction = false;

            // Validar returns true when a required field is missing, which is why true here leads
            // to a false result.
            if (Validar(cnx))
            {
                return false;
            }

            // A QR already built by a stamping method is kept; this block only builds one when
            // none exists.
            if (ImagenQR == null)
            {
                //Verificar si el Sello contiene mas de 8 digitos, SUBSTR los 8 ultimos digitos
                string[] strTotalSplit = new string[2];
                // A total without a '.' gets "000000" as its decimal part, as in ModificarQR.
                strTotalSplit = Total.Split(new char[] { '.' });
                string parteEnt = strTotalSplit[0];
                string parteDec = strTotalSplit.Length > 1 ? strTotalSplit[1] : "";
                parteEnt = parteEnt.PadLeft(18, '0');
                parteDec = parteDec.PadRight(6, '0');
                Total = parteEnt + "." + parteDec;
                // Sello must have at least 8 characters or Substring throws; this runs outside the
                // try blocks, so that exception reaches the caller instead of being recorded.
                // Running it again on an already cut 8-character seal returns the same 8
                // characters.
                int tamañoSello = Sello.Length;
                Sello = Sello.Substring(tamañoSello - 8, 8);

                // The QR text is the SAT verification URL with id, re, rr, tt and fe parameters;
                // for example Total "1234.5" becomes tt=000000000000001234.500000.
                string paramQR = "https://verificacfdi.facturaelectronica.sat.gob.mx/default.aspx" + "?&" +
                   "id=" + UUID + "&re=" + RFCEmisor + "&" + "rr=" + RFCReceptor + "&" +
                   "tt=" + Total + "&" + "fe=" + Sello;

                // A QR failure is only recorded; the insert still goes ahead with whatever
                // ImagenQR holds.
                try
                {
                    ImagenQR = DACriptografia.CodigoBidimensional(paramQR);
                }
#pragma warning disable CS0168
                catch (Exception generaQR)
#pragma warning restore CS0168
                {
                    mensajesSistema.RegistrarMensaje(generaQR.Message.ToString());
                }
            }

            try
            {
                // Commit and rollback below depend on the value BeginTransaction returned, so when
                // it returns false the statements run without this method committing or rolling
                // back.
                inTransaction = cnx.BeginTransaction();

                {
                    // Text values go through CadenaParaSQL and dates through FechaHoraParaSQL;
                    // id_usr comes from the connection user, not from the IdUsr property.
                    mySQL = "insert into cfd_datos_timbre " +
                       "(id_cfd , sello_sat , fecha_timbrado, uuid , version_timbre , id_usr , imagen_QR, cadena_original , numero_certificado_sat , acuse_recibo , f_r, f_m )" +
                       "Values (" +
                       DAUtileriasSQL.CadenaParaSQL(IdCFD) + "," +
                       DAUtileriasSQL.CadenaParaSQL(SelloSAT) + "," +
                       DAUtileriasSQL.FechaHoraParaSQL(FechaTimbrado) + "," +
                       DAUtileriasSQL.CadenaParaSQL(UUID) + "," +
                       DAUtileriasSQL.CadenaParaSQL(Version) + "," +
                       DAUtileriasSQL.CadenaParaSQL(cnx.IdUsuario) + "," +
                       DAUtileriasSQL.ByteArrayToString(ImagenQR) + "," +
                       DAUtileriasSQL.CadenaParaSQL(CadenaOriginal) + " , " +
                       DAUtileriasSQL.CadenaParaSQL(NumeroCertificadoSAT) + " , " +
                       DAUtileriasSQL.CadenaParaSQL(AcuseRecibo) + "," +
                       DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                       DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                       ")";
                }
                cnx.ExecuteNonQuery(mySQL);

                // xmlDoc is only set by the Elvovia stamping paths. There the stamped XML is
                // saved in the same transaction as the stamp row, so a failure in either one rolls
                // both back.
                if (xmlDoc != null)
                {
                    // Consultar on CFDArchivos shows whether an XML row already exists for this
                    // IdCFD, which decides between insert and update.
                    CFDArchivos cfdArch = new CFDArchivos();
                    cfdArch.IdCFD = IdCFD;
                    cfdArch.Consultar(cnx);
                    // New XML rows are encoded with UTF8 here, while updates use
                    // DAUtileriasSIS.GetBytes below.
                    if (cfdArch.ArchivoXML == null)
                    {
                        cfdArch.ArchivoXML = System.Text.Encoding.UTF8.GetBytes(xmlDoc.OuterXml);
                        if (!cfdArch.Insertar(cnx))
                        {
                            throw new Exception("No se pudo guardar el archivo XML: " + cfdArch.MensajesSistema.ObtenerStringMensajes()) ;
                        }
                    }
                    else
                    {
                        // Throwing on a failed save sends control to the catch, which rolls back
                        // the stamp row inserted above as well.
                        cfdArch.ArchivoXML = DAUtileriasSIS.GetBytes(xmlDoc.OuterXml);
                        if (!cfdArch.Modificar(cnx))
                        {
                            throw new Exception("No se pudo guardar el archivo XML: " + cfdArch.MensajesSistema.ObtenerStringMensajes()) ;
                        }
                    }
                }

                if (inTransaction)
                    cnx.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message is recorded; the caller sees false and reads the
                // details from MensajesSistema.
                if (inTransaction)
                    cnx.RollbackTransaction();

                this.MensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Modifica los datos de la imagen QR de un CDI ya timbrado
        /// </summary>
        /// <param name="cnx">Conexion abierta a la base de datos</param>
        /// <returns>True si la operación fue exitosa, de lo contrario false.</returns>
        public bool ModificarQR(DAConexion cnx)
        {
            // Updates only imagen_QR, id_usr and f_m of an existing stamp row, building the QR
            // first if ImagenQR is empty.
            string mySQL;
            bool inTransaction = false;

            // Se verifica los datos del timbre sean validos
            if (Validar(cnx))
                return false;

            //Se verifica que exista la imagen del QR 
            if (ImagenQR == null)
            {
                //Verificar si el Sello contiene mas de 8 digitos, SUBSTR los 8 ultimos digitos
                string[] strTotalSplit = new string[2];
                // Example: Total "1234" has no '.', so strTotalSplit has one element, reading [1]
                // throws and the catch uses "000000", giving "000000000000001234.000000".
                strTotalSplit = Total.Split(new char[] { '.' });
                string parteEnt = strTotalSplit[0].PadLeft(18, '0');
                string parteDec;

                try
                {
                    parteDec = strTotalSplit[1].PadRight(6, '0');
                }
#pragma warning disable CS0168
                catch (Exception exito)
#pragma warning restore CS0168
                {
                    parteDec = "000000";
                }

                Total = parteEnt + "." + parteDec;
                int tamañoSello = Sello.Length;
                // Same 8-character precondition as in Insertar; a shorter Sello throws outside any
                // try.
                Sello = Sello.Substring(tamañoSello - 8, 8);

                string paramQR = "https://verificacfdi.facturaelectronica.sat.gob.mx/default.aspx" + "?&" +
                   "id=" + UUID + "&re=" + RFCEmisor + "&" + "rr=" + RFCReceptor + "&" +
                   "tt=" + Total + "&" + "fe=" + Sello;

                try
                {
                    ImagenQR = DACriptografia.CodigoBidimensional(paramQR);
                }
#pragma warning disable CS0168
                catch (Exception generaQR)
#pragma warning restore CS0168
                {
                    mensajesSistema.RegistrarMensaje(generaQR.Message.ToString());
                }
            }

            // Si que existe CDI con la info resultado del timbre se prepara la sentencia SQL para su modificacion 
            try
            {

                // The transaction wraps a single UPDATE, so rollback only undoes that statement.
                inTransaction = cnx.BeginTransaction();

                // IdCFD goes through NumeroParaSQL here, while Insertar passes it through
                // CadenaParaSQL.
                mySQL = " Update cfd_datos_timbre " +
                         " Set " +
                            " imagen_QR = " + DAUtileriasSQL.ByteArrayToString(ImagenQR) + "," +
                            " id_usr = " + DAUtileriasSQL.CadenaParaSQL(cnx.IdUsuario) + "," +
                            " f_m = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                        " Where id_cfd = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);

                cnx.ExecuteNonQuery(mySQL);



                if (inTransaction)
                    cnx.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {
                if (inTransaction)
                    cnx.RollbackTransaction();

                this.MensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Envia el XML a timbrar al Certificador utilizando el WS del Timbre Fiscal del SAT
        /// </summary>        
        /// <returns>True si la operacion transcurrio sin errores.</returns>
        public bool CertificacionTimbreFiscal(DAConexion cnx)
        {
            // Starts with a new message list, so messages recorded before this call are no longer
            // in MensajesSistema.
            mensajesSistema = new DAMensajesSistema();
            mensajesSistema.Inicializar();
            TimbreFiscalDigital TFD = new TimbreFiscalDigital();
            TimbradoCFDI TFDI = new TimbradoCFDI();

            RequestTimbradoCFDType myRequestTimbradoCFDType = new RequestTimbradoCFDType();

            string password = "";
            string dirTimbre = "";

            // The service URL comes from the "Direccion Timbrador" parameter stored in the
            // database, not from the generated proxy.
            dirTimbre = DAUtileriasSQL.ObtenerParametro(cnx, null, null, "Direccion Timbrador");

            X509Certificate x509;
            byte[] readBytes;
            string direccionArchivo = "";

            // The company's PFX file path is read from companias_archivos and its password from
            // companias; both lookups use IdCompania.
            direccionArchivo = DAUtileriasSQL.ObtenerArchivo(cnx, "companias_archivos", "archivo_PFX", " id_compania = " + DAUtileriasSQL.CadenaParaSQL(IdCompania));
            readBytes = DAUtileriasSIS.ObtenerBytesArchivo(direccionArchivo);

            password = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select password_PFX from companias where id_compania = " + DAUtileriasSQL.CadenaParaSQL(IdCompania));
            // Reading the file and loading the certificate happen before the try, so a missing
            // file or wrong password reaches the caller as an exception instead of a recorded
            // message.
            x509 = new X509Certificate(readBytes, password);

            // The certificate is attached as a client certificate on the SOAP proxy, so the
            // request is authenticated with the company's PFX.
            TFDI.ClientCertificates.Add(x509);
            TFDI.Url = dirTimbre;

            myRequestTimbradoCFDType.InfoBasica = new InfoBasicaType();
            myRequestTimbradoCFDType.InfoBasica.RfcEmisor = RFCEmisor;
            myRequestTimbradoCFDType.InfoBasica.RfcReceptor = RFCReceptor;
            myRequestTimbradoCFDType.InfoBasica.Serie = Serie;
            if (Serie != string.Empty)
                myRequestTimbradoCFDType.InfoBasica.Serie = Serie;

            myRequestTimbradoCFDType.Documento = new DocumentoType();

            // The document version depends on DAConstantes.Fecha: from FechaActualizacion2017 on
            // it is "3.3", from FechaActualizacion2012 up to that date "3.2", and before that
            // "3.0".
            if (DAConstantes.Fecha >= DAConstantes.FechaActualizacion2012 && DAConstantes.Fecha < DAConstantes.FechaActualizacion2017)
                myRequestTimbradoCFDType.Documento.Version = "3.2";
            else if (DAConstantes.Fecha >= DAConstantes.FechaActualizacion2017)
                myRequestTimbradoCFDType.Documento.Version = "3.3";
            else
                myRequestTimbradoCFDType.Documento.Version = "3.0";

            myRequestTimbradoCFDType.Documento.Tipo = DocumentoTypeTipo.XML;
            myRequestTimbradoCFDType.RefID = RefID;

            myRequestTimbradoCFDType.Documento.Archivo = ArchivoXML;

            try
            {
                // On success only the stamp fields are copied into the record; nothing is saved to
                // the database here.
                TimbreFiscalDigital respuestaServicioTFD = TFDI.timbradoCFD(myRequestTimbradoCFDType);
                this.SelloSAT = respuestaServicioTFD.selloSAT;
                this.FechaTimbrado = respuestaServicioTFD.FechaTimbrado;
                this.UUID = respuestaServicioTFD.UUID;
                this.Version = respuestaServicioTFD.version;
                this.NumeroCertificadoSAT = respuestaServicioTFD.noCertificadoSAT;

                return true;
            }
#pragma warning disable CS0168
            catch (Exception ex)
#pragma warning restore CS0168
            {
                // Any service or SOAP error is recorded with the prefix and turned into false.
                mensajesSistema.RegistrarMensaje("El timbrador Respondio : " + ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Realizar un reintento de timbrado
        /// </summary>
        /// <param name="cnx"></param>
        /// <param name="oCFD"></param>
        /// <returns></returns>
        public bool ReintentoTimbreFiscal(DAConexion cnx, CFD oCFD)
        {

            string resultadoDireccionArchivo = "";

            // Reloads the XML to stamp from the file path saved for this CFD in cfd_archivos and
            // copies the CFD's identifiers into this object before validating.
            resultadoDireccionArchivo = DAUtileriasSQL.ObtenerArchivo(cnx, "cfd_archivos", "archivo_XML", "id_cfd = " + DAUtileriasSQL.CadenaParaSQL(oCFD.IdCFD));
            ArchivoXML = DAUtileriasSIS.ObtenerBytesArchivo(resultadoDireccionArchivo);
            IdCompania = oCFD.IdCompania;
            RFCEmisor = oCFD.Emisor.RFC;
            RFCReceptor = oCFD.Receptor.RFC;
            Serie = oCFD.Serie;
            IdCFD = oCFD.IdCFD;
            Total = oCFD.Total;
            RefID = oCFD.RefID;

            // Verificando datos minimos necesarios para el timbrado
            if (ValidarPeticion(cnx))
                return false;

            // On success the stamp is copied to oCFD.Timbre and the XML and PDF files are rebuilt;
            // this path does not call Insertar.
            if (CertificacionTimbreFiscal(cnx)) // Timbrar XML
            {
                oCFD.Timbre.SelloSAT = SelloSAT;
                oCFD.Timbre.FechaTimbrado = FechaTimbrado;
                oCFD.Timbre.UUID = UUID;
                oCFD.Timbre.Version = Version;
                oCFD.Timbre.NumeroCertificadoSAT = NumeroCertificadoSAT;

                oCFD.GenerarArchivosXMLPDF(cnx, oCFD.TipoComprobante33);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Genera la cadena original del timbre fiscal
        /// </summary>
        /// <returns>True si la operación fue exitosa, de lo contrario False</returns>
        public bool ObtenerCodigoBidimensional(string cadenaOriginalTimbre)
        {
            // Turns the given text into the QR image stored in ImagenQR; despite the summary, it
            // does not build any original string.
            try
            {
                ImagenQR = DACriptografia.CodigoBidimensional(cadenaOriginalTimbre);
            }
#pragma warning disable CS0168
            catch (Exception ex)
#pragma warning restore CS0168
            {
                // Returns false on error, but the callers in this class ignore the result, so a
                // failed QR is only visible in MensajesSistema and through a null ImagenQR.
                this.mensajesSistema.RegistrarMensaje(ex.Message);
                Debug.WriteLine("ERROR al generar QR: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Verifica los datos del timbrado
        /// </summary>
        /// <param name="cnx">Conexion de B.D.</param>
        /// <returns>True si los datos necesarios para el timbrado son validos de lo contrario false.</returns>
        private bool ValidarPeticion(DAConexion cnx)
        {
            // Returns true when a problem was found; every failed check is recorded, so one call
            // reports all missing data at once.
            bool bandera = false;
            // For any Timbrador other than TimbreFiscal, including the unset default, no check
            // runs and the result is false.
            if (Timbrador == Timbradores.TimbreFiscal)
            {
                try
                {
                    // Only parseability is checked; "0" or "-5" pass despite the message text.
                    Decimal.Parse(Total);
                }
#pragma warning disable CS0168
                catch
                {
                    mensajesSistema.RegistrarMensaje("El total debe ser numerico entero mayor que cero");
                    bandera = true;
                }

                try
                {
                    // A null ArchivoXML throws here and is caught below, so null and empty give
                    // the same message.
                    if (ArchivoXML.Length == 0)
                    {
                        mensajesSistema.RegistrarMensaje("El ArchivoXML esta vacio");
                        bandera = true;
                    }
                }
                catch
                {
                    mensajesSistema.RegistrarMensaje("El ArchivoXML esta vacio");
                    bandera = true;
                }

                if (RFCEmisor == string.Empty)
                {
                    mensajesSistema.RegistrarMensaje("El 'RFCEmisor' esta vacio");
                    bandera = true;
                }

                if (RFCReceptor == string.Empty)
                {
                    mensajesSistema.RegistrarMensaje("El 'RFCReceptor' esta vacio");
                    bandera = true;
                }
            }

            return bandera;
        }

        #endregion

        #region Metodos Privados

        /// <summary>
        /// Verifica que los datos para el sello digital son suficientes para procesar la orden.
        /// </summary>
        /// <param name="cnx"></param>
        /// <returns></returns>
        private bool Validar(DAConexion cnx)
        {
            // Returns true when any required stamp field is blank, and registers one message per
            // missing field so all of them are reported together.
            bool retorno = false;

            if (BrameLix.DAL.DAUtileriasSIS.ObjectToString(IdCFD).Trim() == "")
            {
                retorno = true;
                this.mensajesSistema.RegistrarMensaje("IdCFD debe ser numerico entero mayor que cero");
            }

            if (BrameLix.DAL.DAUtileriasSIS.ObjectToString(SelloSAT).Trim() == "")
            {
                retorno = true;
                this.mensajesSistema.RegistrarMensaje("No se pudo obtener el SelloSAT");
            }

            if (BrameLix.DAL.DAUtileriasSIS.ObjectToString(FechaTimbrado).Trim() == "")
            {
                retorno = true;
                this.mensajesSistema.RegistrarMensaje("No se pudo obtener la Fecha de certificacion");
            }

            if (BrameLix.DAL.DAUtileriasSIS.ObjectToString(UUID).Trim() == "")
            {
                retorno = true;
                this.mensajesSistema.RegistrarMensaje("Debe especificar el UUID");
            }

            if (BrameLix.DAL.DAUtileriasSIS.ObjectToString(Version).Trim() == "")
            {
                retorno = true;
                this.mensajesSistema.RegistrarMensaje("Debe especificar la version de certificacion");
            }
            // Callers treat true as "invalid" and stop before touching the database.
            return retorno;
        }

        /// <summary>
        /// Consulta los datos de un timbre digital desde el archivo XML del comprobante
        /// </summary>
        /// <param name="cnx">Conexion de B.D.</param>
        /// <returns>True si la operación fue exitosa, de lo contrario false</returns>
        public bool Consultar(DAConexion cnx)
        {
            // Loads the stamp row for IdCFD into the record and returns true only if a row was
            // found and every column was read.
            string mySQL = "";
            DataTable dtconsulta = new DataTable();

            this.mensajesSistema.Inicializar();

            try
            {
                // IdCFD must parse as an int; this also keeps non-numeric text out of the query
                // below, which appends IdCFD without conversion.
                int.Parse(IdCFD);
            }
#pragma warning disable CS0168
            catch
#pragma warning restore CS0168
            {
                this.mensajesSistema.RegistrarMensaje("El idCFD debe ser numerico entero mayor que cero");
                return false;
            }

            try
            {

                // with(nolock) reads without waiting for locks held by other transactions, so a
                // row being written at the same time may be seen.
                mySQL = " select *  from cfd_datos_timbre with(nolock)  where id_cfd = " + IdCFD;
                cnx.LlenarDataTable(mySQL, dtconsulta);

                if (dtconsulta.Rows.Count == 0)
                {
                    this.mensajesSistema.RegistrarMensaje("No se encontraron registros para el idCFD = " + IdCFD);

                    return false;
                }

                // If several rows match, each overwrites the previous values, so the last row
                // returned wins.
                foreach (DataRow cfd in dtconsulta.Rows)
                {
                    registro.FechaTimbrado = (DateTime)cfd["fecha_timbrado"];
                    registro.IdCFD = cfd["id_cfd"].ToString();
                    registro.SelloSAT = cfd["sello_sat"].ToString();
                    registro.UUID = cfd["uuid"].ToString();
                    registro.CadenaOriginal = cfd["cadena_original"].ToString();
                    registro.NumeroCertificadoSAT = cfd["numero_certificado_sat"].ToString();
                    registro.AcuseRecibo = cfd["acuse_recibo"].ToString();
                    registro.Version = cfd["version_timbre"].ToString();
                    // The direct casts throw when a column is DBNull, for example a row with no QR
                    // image; the catch then records the message and returns false.
                    registro.ImagenQR = (byte[])cfd["imagen_QR"];
                    registro.FR = (DateTime)cfd["f_r"];
                    registro.FM = (DateTime)cfd["f_m"];
                }

                return true;
            }
            catch (Exception ex)
            {
                this.mensajesSistema.RegistrarMensaje(ex.Message.ToString());
                return false;
            }
        }

        /// <summary>
        /// Elimina un timbre
        /// </summary>
        /// <param name="cnx">Conexion B.D.</param>
        /// <returns>True si la operación fue exitosa, de lo contrario False</returns>
        public bool Borrar(DAConexion cnx)
        {
            string mySQL = "";

            this.mensajesSistema.Inicializar();

            // Importante: Despues de borrar el CFD se debe ejecutar el reacomodo de los folios de los CFD's.
            mySQL = "delete t1.* from cfd_datos_timbre t1 where id_cfd = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);

            try
            {
                // Runs outside a transaction, so it commits on its own connection state; an error
                // is recorded and returns false.
                cnx.ExecuteNonQuery(mySQL);
            }
            catch (Exception ex)
            {
                this.mensajesSistema.RegistrarMensaje(ex.Message.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Timbra un CFD utilizando el Pac de FEL
        /// </summary>
        /// <param name="cnx"></param>
        /// <param name="usuarioFEL">Usuario del PAC FEL</param>
        /// <param name="claveFEL">Clave del usuario del PAC FEL</param>
        /// <param name="esPrueba">Solo es para pruebas el timbrado se hace en el ambiente de producción no se certifica el mensaje</param>
        /// <returns></returns>
        public bool CertificacionFEL(DAConexion cnx, string usuarioFEL, string claveFEL, bool esPrueba)
        {
            // Returns true when an error occurred and false when the stamp was obtained, the
            // opposite of its summary.
            bool retorno = false;

            if (usuarioFEL == "")
            {
                mensajesSistema.RegistrarMensaje("No se pudo determinar el Usuario para el PAC FEL");
                retorno = true;
            }

            if (claveFEL == "")
            {
                mensajesSistema.RegistrarMensaje("No se pudo determinar la clave  para el PAC FEL");
                retorno = true;
            }
            // The proxy uses its default URL; no certificate is attached, the user and key are
            // passed on each call instead.
            WS_TFD pacFEL = new WS_TFD();

            try
            {
                List<string> result;

                // The test call sends no RefID; the production call passes RefID along with the
                // XML text in StringArchivoXML.
                if (esPrueba)
                {
                    result = new List<string>(pacFEL.TimbrarCFDPrueba(usuarioFEL, claveFEL, StringArchivoXML));
                }
                else
                {
                    result = new List<string>(pacFEL.TimbrarCFD(usuarioFEL, claveFEL, StringArchivoXML, RefID));
                }

                // ObtenerDatosTimbre turns the PAC's string list into a fixed 13-slot array; slot
                // 0 holds either the PAC result text or an exception message.
                string[] respuestaPAC = ObtenerDatosTimbre(result);

                // A non-empty slot 0 is treated as an error and slots 0 to 2 are recorded as
                // separate messages.
                if (respuestaPAC[0] != string.Empty)
                {
                    mensajesSistema.RegistrarMensaje(respuestaPAC[0]);
                    mensajesSistema.RegistrarMensaje(respuestaPAC[1]);
                    mensajesSistema.RegistrarMensaje(respuestaPAC[2]);

                    retorno = true;
                }
                else
                {
                    // Slots used: 4 original string, 5 version, 6 UUID, 7 stamp date, 9 SAT
                    // certificate number, 10 SAT seal, 12 acknowledgement.
                    this.CadenaOriginal = respuestaPAC[4];
                    this.Version = respuestaPAC[5];
                    this.UUID = respuestaPAC[6];
                    // An empty or malformed date in slot 7 throws here and ends in the outer catch
                    // as an error.
                    this.FechaTimbrado = DateTime.Parse(respuestaPAC[7]);
                    this.SelloSAT = respuestaPAC[10];
                    this.IdUsr = cnx.IdUsuario;
                    this.NumeroCertificadoSAT = respuestaPAC[9];
                    this.AcuseRecibo = respuestaPAC[12];

                    // Es necesario dar un formato a la cadena del total, para que sea aceptada en el QR
                    string[] strTotalSplit = Total.Split(new char[] { '.' });

                    string parteEnt = "";
                    string parteDec;


                    try
                    {
                        // FEL pads the integer part to 10 digits, not 18; example "1234.5" becomes
                        // "0000001234.500000". parteEnt is already padded when reading [1] throws,
                        // so "1234" becomes "0000001234.000000".
                        parteEnt = strTotalSplit[0].PadLeft(10, '0');
                        parteDec = strTotalSplit[1].PadRight(6, '0');
                    }
#pragma warning disable CS0168
                    catch (Exception exmch)
#pragma warning restore CS0168
                    {
                        parteDec = "000000";
                    }
                    Total = parteEnt + "." + parteDec;

                    // This QR text holds only the query part with re, rr, tt and id, without the
                    // verification URL or seal fragment used by the other paths.
                    string paramQR = "?" + "re=" + RFCEmisor + "&" +
                        "rr=" + RFCReceptor + "&" +
                        "tt=" + Total + "&" +
                        "id=" + UUID;

                    // Nothing is saved here; the caller must call Insertar to store the stamp and
                    // QR.
                    ObtenerCodigoBidimensional(paramQR);

                    retorno = false;
                }
            }
#pragma warning disable CS0168
            catch (Exception ex)
#pragma warning restore CS0168
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                retorno = true;
            }
            return retorno;
        }

        /// <summary>
        /// Realiza carga cfd
        /// </summary>
        /// <param name="cnx"></param>
        /// <param name="esPrueba"></param>
        /// <returns></returns>
        public bool CertificacionElvovia(DAConexion cnx, bool esPrueba, bool Sustitucion)
        {

            // Returns true on error and false when the stamp was obtained and saved.
            bool retorno = false;
            string mensajeError = "";
            // Validation returns false, meaning "not stamped", without recording anything beyond
            // ValidarPeticion's own messages.
            if (ValidarPeticion(cnx))
                return false;

            try
            {
                // esPrueba chooses the test service proxy; both branches send RFCEmisor and the
                // XML text and read the same answer layout.
                if (esPrueba)
                {
                    WsBrameLixi_Test4.WSBrameLixiSoapClient wsCertificadorTest = new WsBrameLixi_Test4.WSBrameLixiSoapClient();
                    WsBrameLixi_Test4.ArrayOfString certificado = wsCertificadorTest.TimbrarCFDiPrueba(RFCEmisor, StringArchivoXML);

                    // A non-empty first entry means an error; entries are joined line by line up
                    // to the first empty one, so later entries after a gap are not reported.
                    if (certificado[0] != "")
                    {
                        foreach (string texto in certificado)
                        {
                            if (texto != "")
                                mensajeError = mensajeError + texto + System.Environment.NewLine;
                            else
                                break;
                        }
                        mensajesSistema.RegistrarMensaje(mensajeError);

                        retorno = true;
                    }
                    else
                    {
                        // The stamped XML from slot 3 is kept in xmlDoc so Insertar stores it with
                        // the stamp row; invalid XML throws and is reported through the outer
                        // catch.
                        this.xmlDoc = new System.Xml.XmlDocument();
                        this.xmlDoc.LoadXml(certificado[3]);

                        // Slots used: 4 original string, 5 version, 6 UUID, 7 stamp date, 9 SAT
                        // certificate number, 10 SAT seal, 12 acknowledgement.
                        this.CadenaOriginal = certificado[4];
                        this.Version = certificado[5];
                        this.UUID = certificado[6];
                        this.FechaTimbrado = DateTime.Parse(certificado[7]);
                        this.NumeroCertificadoSAT = certificado[9];
                        this.SelloSAT = certificado[10];
                        this.AcuseRecibo = certificado[12];
                        this.IdUsr = cnx.IdUsuario;

                        // Es necesario dar un formato a la cadena del total, para que sea aceptada en el QR
                        string[] strTotalSplit = Total.Split(new char[] { '.' });

                        string parteEnt = strTotalSplit[0];
                        string parteDec;


                        try
                        {
                            parteEnt = strTotalSplit[0].PadLeft(18, '0');
                            parteDec = strTotalSplit[1].PadRight(6, '0');
                        }
#pragma warning disable CS0168
                        catch (Exception exmch)
#pragma warning restore CS0168
                        {
                            parteDec = "000000";
                        }
                        Total = parteEnt + "." + parteDec;

                        // Sello here is the seal set by the caller, not the SAT seal just
                        // received; it must have at least 8 characters, and a shorter one throws
                        // into the outer catch.
                        int tamañoSello = Sello.Length;
                        Sello = Sello.Substring(tamañoSello - 8, 8);

                        string paramQR = "https://verificacfdi.facturaelectronica.sat.gob.mx/default.aspx" + "?&" +
                           "id=" + UUID + "&re=" + RFCEmisor + "&" + "rr=" + RFCReceptor + "&" +
                           "tt=" + Total + "&" + "fe=" + Sello;

                        // When this succeeds ImagenQR is set, so Insertar and ModificarQR skip
                        // rebuilding it; reformatting an already padded total and cut seal would
                        // give the same values anyway.
                        ObtenerCodigoBidimensional(paramQR);
                        // When a row for this IdCFD exists with no QR image, only its QR is
                        // updated; otherwise a new stamp row is inserted.
                        if (!DAUtileriasSQL.ExisteRegistro(cnx, "cfd_datos_timbre", "id_cfd= " + DAUtileriasSQL.NumeroParaSQL(IdCFD) + " and imagen_QR is null "))
                        {
                            if (!Insertar(cnx,Sustitucion))
                                throw new Exception(mensajesSistema.UltimoMensaje());
                        }
                        else {
                            // The QR update is skipped for stamps dated on or before 2014-01-24,
                            // leaving that row without an image.
                            if (FechaTimbrado > new DateTime(2014, 1, 24)) {                                
                                if (!ModificarQR(cnx))
                                    throw new Exception(mensajesSistema.UltimoMensaje());
                            }
                    
                        }
                            
                        retorno = false;
                    }
                }
                else
                {
                    // Production path: unlike the test path it never checks for an existing row
                    // and always inserts.
                    WSBrameLixi4.WSBrameLixiSoapClient wsCertificador = new WSBrameLixi4.WSBrameLixiSoapClient();

                    string b64 = EncodeToBase64(StringArchivoXML);

                    // The unencoded XML text is sent; the Base64 value computed above is not
                    // passed to the service.
                    WSBrameLixi4.ArrayOfString certificado = wsCertificador.TimbrarCFDi(RFCEmisor, StringArchivoXML);
                   
                    if (certificado[0] != "")
                    {
                        foreach (string texto in certificado)
                        {
                            if (texto != "")
                                mensajeError = mensajeError + texto + System.Environment.NewLine;
                            else
                                break;
                        }
                        mensajesSistema.RegistrarMensaje(mensajeError);
                        retorno = true;
                    }
                    else
                    {
                        this.xmlDoc = new System.Xml.XmlDocument();
                        this.xmlDoc.LoadXml(certificado[3]);

                        this.CadenaOriginal = certificado[4];
                        this.Version = certificado[5];
                        this.UUID = certificado[6];
                        this.FechaTimbrado = DateTime.Parse(certificado[7]);
                        this.NumeroCertificadoSAT = certificado[9];
                        this.SelloSAT = certificado[10];
                        this.AcuseRecibo = certificado[12];
                        this.IdUsr = cnx.IdUsuario;

                        // Es necesario dar un formato a la cadena del total, para que sea aceptada en el QR
                        string[] strTotalSplit = Total.Split(new char[] { '.' });

                        string parteEnt = strTotalSplit[0];
                        string parteDec;


                        try
                        {
                            parteEnt = strTotalSplit[0].PadLeft(18, '0');
                            parteDec = strTotalSplit[1].PadRight(6, '0');
                        }
#pragma warning disable CS0168
                        catch (Exception exmch)
#pragma warning restore CS0168
                        {
                            parteDec = "000000";
                        }
                        Total = parteEnt + "." + parteDec;

                        int tamañoSello = Sello.Length;
                        Sello = Sello.Substring(tamañoSello - 8, 8);

                        string paramQR = "https://verificacfdi.facturaelectronica.sat.gob.mx/default.aspx" + "?&" +
                           "id=" + UUID + "&re=" + RFCEmisor + "&" + "rr=" + RFCReceptor + "&" +
                           "tt=" + Total + "&" + "fe=" + Sello;

                        ObtenerCodigoBidimensional(paramQR);
                            // An insert failure is rethrown with the last recorded message and
                            // then recorded again by the catch, so the same text can appear twice.
                            if (!Insertar(cnx,Sustitucion))
                                throw new Exception(mensajesSistema.UltimoMensaje());

                        retorno = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure, including service, XML parsing and database errors, ends here and
                // the method returns true.
                mensajesSistema.RegistrarMensaje(e.Message);
                retorno = true;
            }

            return retorno;
        }

        /// <summary>
        /// Expects "UUID|Codigo|Mensaje"; for example "A|201|Cancelado" gives UUID "A", Codigo
        /// "201" and Mensaje "Cancelado". Fewer than three parts throws when reading the list.
        /// </summary>
        private MensajesCancelacion ProcesarRespuestaCancelacion(string mensajeRespuesta)
        {
            MensajesCancelacion mc = new MensajesCancelacion();
            List<string> mensajes = new List<string>();

            mensajes = new List<string>(mensajeRespuesta.Split('|'));
            mc.UUID = mensajes[0];
            mc.Codigo = mensajes[1];
            mc.Mensaje = mensajes[2];


            return mc;
        }

        //Hace una consulta de timbre por referencia en caso de que la respuesta no este completa
        public bool ReintentoElvovia(DAConexion cnx, bool esPrueba)
        {
            // Like the Certificacion methods, true means failure; it stays true unless the lookup
            // succeeds and Insertar returns true.
            bool retorno = true;
            string mensajeError = "";
            WSBrameLixi_33.ArrayOfString respuesta = new WSBrameLixi_33.ArrayOfString();
            WSBrameLixi_33.WSBrameLixiSoapClient timbrador = new WSBrameLixi_33.WSBrameLixiSoapClient();

            try
            {
                // Looks up an earlier stamp by RefID and RFCEmisor instead of sending the XML
                // again, so RefID must be the one used in the first request.
                respuesta = timbrador.ConsultarTimbreReferencia(RFCEmisor, RefID);

                // A first entry that is neither "true" nor "false" throws FormatException and is
                // recorded by the catch.
                if (bool.Parse(respuesta[0]))
                {
                    // This service uses another layout than the stamping calls: 3 version, 4 UUID,
                    // 5 date, 6 SAT seal, 7 SAT certificate number, 10 original string; the
                    // acknowledgement is not filled.
                    this.Version = respuesta[3];
                    this.UUID = respuesta[4];
                    this.FechaTimbrado = DateTime.Parse(respuesta[5]);
                    this.SelloSAT = respuesta[6];
                    this.NumeroCertificadoSAT = respuesta[7];
                    this.CadenaOriginal = respuesta[10];

                    string[] strTotalSplit = Total.Split(new char[] { '.' });

                    string parteEnt = strTotalSplit[0];
                    string parteDec;

                    try
                    {
                        parteEnt = strTotalSplit[0].PadLeft(18, '0');
                        parteDec = strTotalSplit[1].PadRight(6, '0');
                    }
#pragma warning disable CS0168
                    catch (Exception exmch)
#pragma warning restore CS0168
                    {
                        parteDec = "000000";
                    }
                    Total = parteEnt + "." + parteDec;
                    int tamañoSello = Sello.Length;
                    Sello = Sello.Substring(tamañoSello - 8, 8);
                    string paramQR = "https://verificacfdi.facturaelectronica.sat.gob.mx/default.aspx" + "?&" +
                       "id=" + UUID + "&re=" + RFCEmisor + "&" + "rr=" + RFCReceptor + "&" +
                       "tt=" + Total + "&" + "fe=" + Sello;

                    ObtenerCodigoBidimensional(paramQR);
                    // Stores the recovered stamp with the same padded total and QR rules as the
                    // other paths; a failed insert is reported as a failure.
                    retorno = !Insertar(cnx, false);
                }
                else
                {
                    // All entries, including empty ones, are joined with spaces and thrown so the
                    // catch records them as one message.
                    foreach (string texto in respuesta)
                    {
                        mensajeError = mensajeError + texto + " ";
                    }
                    retorno = true;
                    throw new Exception(mensajeError);
                }
            }
#pragma warning disable CS0168
            catch (Exception e)
#pragma warning restore CS0168
            {
                this.mensajesSistema.RegistrarMensaje(e.Message);
                retorno = true;
            }

            return retorno;
        }

        /// <summary>
        /// Obtiene los datos del timbre a partir del archivo XML proveido por el PAC
        /// </summary>
        /// <param name="respuestaPAC"></param>
        /// <returns></returns>
        private string[] ObtenerDatosTimbre(List<string> respuestaPAC)
        {
            // Always returns 13 slots; 11 is always empty and 12 is set to an empty string even on
            // success.
            string[] retorno = new string[13];
            string resultado = "";
            string errorCode = "";
            string errorMessage = "";
            string cfdTimbrado = "";
            string cadenaORiginal = "";
            string version = "";
            string folioFiscal = "";
            string fechaHoraTimbrado = "";
            string sello_Certifica = "";
            string serie_Certifica = "";
            string informacionSAT = "";
            string selloDigitalSAT = "";

            try
            {
                // Needs at least four entries; a shorter list throws and ends in the catch.
                resultado = respuestaPAC[0];//0
                errorCode = respuestaPAC[1];//1
                errorMessage = respuestaPAC[2];//2
                cfdTimbrado = respuestaPAC[3];//3

                // When the PAC returns no XML, slots 4 to 12 remain empty strings and only the
                // PAC's result, code and message are passed on.
                if (cfdTimbrado != string.Empty)
                {
                    XmlDocument oXMLComprobante = new XmlDocument();
                    oXMLComprobante.LoadXml(cfdTimbrado);

                    foreach (XmlNode oElements in oXMLComprobante.ChildNodes)
                    {
                        // Only a root element named exactly cfdi:Comprobante is read; any other
                        // root leaves the stamp slots empty without an error.
                        if (oElements.Name == "cfdi:Comprobante")
                        {
                            sello_Certifica = oElements.Attributes["sello"].Value;
                            // Missing Complemento, TimbreFiscalDigital or one of its attributes
                            // causes a NullReferenceException, which the catch turns into an error
                            // in slot 0.
                            XmlNode nChildComplemento = oXMLComprobante["cfdi:Comprobante"]["cfdi:Complemento"]["tfd:TimbreFiscalDigital"];
                            version = nChildComplemento.Attributes["version"].Value;
                            folioFiscal = nChildComplemento.Attributes["UUID"].Value;
                            fechaHoraTimbrado = nChildComplemento.Attributes["FechaTimbrado"].Value;
                            selloDigitalSAT = nChildComplemento.Attributes["selloSAT"].Value;
                            serie_Certifica = nChildComplemento.Attributes["noCertificadoSAT"].Value;
                            informacionSAT = string.Empty;
                            // Built as "||version|UUID|date|seal|certificate||", using the
                            // comprobante's own sello and the SAT certificate number.
                            cadenaORiginal = "||" + version + "|" + folioFiscal + "|" + fechaHoraTimbrado + "|" + sello_Certifica + "|" + serie_Certifica + "||";
                        }
                    }
                }

                retorno[0] = resultado; //0
                retorno[1] = errorCode; //1
                retorno[2] = errorMessage;//2
                retorno[3] = cfdTimbrado;//3
                retorno[4] = cadenaORiginal; //4
                retorno[5] = version; //5
                retorno[6] = folioFiscal; //6
                retorno[7] = fechaHoraTimbrado; //7
                retorno[8] = sello_Certifica; //8
                retorno[9] = serie_Certifica; //9
                retorno[10] = selloDigitalSAT; //10
                retorno[11] = string.Empty;  //11
                retorno[12] = informacionSAT; //12
            }
            catch (Exception ex)
            {
                // Slot 0 gets the exception message, so callers that test slot 0 treat this as a
                // PAC error; slots 3 to 12 stay null in this case.
                retorno[0] = ex.Message;
                retorno[1] = ex.InnerException != null ? ex.InnerException.ToString() : string.Empty;
                retorno[2] = ex.Source;
            }

            return retorno;
        }

        /// <summary>
        /// Codifica el texto que se envia como parametro en un texto Base64
        /// </summary>
        /// <param name="strToEnconde">El texto que se quiere codificar en UTF8 a Base64</param>
        /// <returns></returns>
        private string EncodeToBase64(string strToEnconde)
        {
            // Example: "A" gives the UTF-8 byte 0x41 and the Base64 text "QQ==".
            byte[] data = System.Text.Encoding.UTF8.GetBytes(strToEnconde);
            return System.Convert.ToBase64String(data);
        }

        #endregion

    }
}
