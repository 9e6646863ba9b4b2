/*
 * Manages remission records: a RegistroDatos instance holds every column plus the child objects
 * (conceptos, emisor, receptor, entrega, impuestos, linked CFDs), and the Remisiones properties
 * read and write straight through to it. Insertar and Modificar first run Validar, which can
 * assign IdRemision, generate ClaveUnica and null a blank IdSucursal. They then write the
 * remisiones row and each child inside one transaction and roll it back on the first failure;
 * Borrar removes the children before the parent row. Consultar loads a row and its children back
 * into the same record. The PrepararDatos methods fill Emisor, Receptor and Entrega from company,
 * branch and associate data, and GeneraCFD/GeneraNotaCredito merge a list of remissions into one
 * CFD, with failures reported through MensajesSistema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BrameLix.DAL;
namespace BrameLix.BRL
{
    /// <summary>
    /// Every public property forwards to the private registro, so a value set through a property,
    /// through Registro or loaded by Consultar lives in one place and is seen by all of them.
    /// </summary>
    public class Remisiones
    {
        //Estructura de datos usada para registrar la información de remisiones
        public class RegistroDatos
        {
            //Información de la tabla remisiones
            public string IdRemision;
            /// <summary>
            /// An empty id means no linked document: Insertar and Modificar write SQL null for "",
            /// and Consultar turns a null column back into "" because DBNull.ToString() returns an
            /// empty string, so the convention survives a save and reload.
            /// </summary>
            public string IdCFDOriginal;
            public string IdNotaCredito;
            public string IdCFD;
            public string IdCompania;
            public string IdSucursal;
            public string IdAsociado;
            public string IdMoneda;
            public string Folio;
            public string ClaveUnica;
            /// <summary>
            /// Flag kept as "0" or "1"; Validar rejects anything else, including the empty default,
            /// so callers must set it before saving. "1" makes Consultar load CFDOriginal and makes
            /// GeneraComprobante refuse the remission unless its original CFD went to the
            /// public-general RFC and CFD has no receptor RFC.
            /// </summary>
            public string EstaFacturado;
            /// <summary>
            /// Same "0"/"1" rule as EstaFacturado; "1" makes Consultar load both CFD and
            /// NotaCredito.
            /// </summary>
            public string GeneroNotaCredito;
            public string MetodoDePago;
            public string CondicionesDePago;
            public String Version;
            public string FormaDePago;
            public string NumeroCuenta;
            public string SubTotal;
            public string Descuento;
            public string MotivoDescuento;
            public string Comentarios;
            public string Total;
            /// <summary>
            /// "0"/"1" flag. When it is not "0", Insertar stores MotivoCancelacion and the current
            /// time as the cancellation date, while Modificar stores FechaCancelacion.
            /// </summary>
            public string EstaCancelado;
            public string MotivoCancelacion;
            public string DescCompania;
            public string DescSucursal;
            public string DescMoneda;
            /// <summary>
            /// Null unless the remission is cancelled; Validar and ModificarEstatusCancelado both
            /// require a value when EstaCancelado is "1".
            /// </summary>
            public DateTime? FechaCancelacion;
            /// <summary>
            /// Status id kept as text; Insertar writes SQL null when it is empty, and
            /// ModificarEstatus replaces it on its own.
            /// </summary>
            public string idEstatus;

            /// <summary>
            /// Linked CFD objects are filled only by Consultar, from IdCFDOriginal, IdCFD and
            /// IdNotaCredito. The save methods here do not write them, and Validar only reads
            /// CFD.Receptor.RFC.
            /// </summary>
            public CFD CFDOriginal;
            public CFD NotaCredito;
            public CFD CFD;

            /// <summary>
            /// Line items. Insertar inserts each one under this IdRemision; Modificar deletes the
            /// stored lines once and reinserts the whole list; GeneraComprobante turns each into a
            /// CFD concept node.
            /// </summary>
            public List<RemisionesConceptos> Conceptos;
            public List<CFDRegimenesFiscales> RegimenesFiscales; //Se usa para registrar los nodos dentro de la version 3.3
            /// <summary>
            /// Loaded by Consultar together with OtrosImpuestosList from the same IdRemision.
            /// </summary>
            public RemisionesOtrosImpuestos OtrosImpuestos;
            public List<RemisionesOtrosImpuestos> OtrosImpuestosList;
            public RemisionesImpuestos Impuestos;
            public RemisionesReceptor Receptor;
            public RemisionesEmisor Emisor;
            public RemisionesDireccionesEntrega Entrega;
            public DateTime? FechaFacturacion;
            /// <summary>
            /// Inicializar sets 1900-01-01, which Validar treats as "no date given" and rejects, so
            /// a real date must be assigned before saving.
            /// </summary>
            public DateTime FechaRemision;
            /// <summary>
            /// Audit values that are read back by Consultar; Insertar and Modificar write the
            /// connection's user and the current time instead of these fields.
            /// </summary>
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;
           
            /// <summary>
            /// Written by Insertar as text and copied onto the CFD by GeneraComprobante from the
            /// instance that does the generating.
            /// </summary>
            public string Periodicidad;
            public string Meses;
            public string Anio;
            /* Datos Fiscales de la Remisión */
            public string Exportacion;
            /// <summary>
            /// Fiscal fields stored by Insertar. GeneraComprobante copies them from each remission
            /// in its list onto this instance, so the last remission's values are the ones that
            /// reach the CFD.
            /// </summary>
            public string idRegimen;
            public string idUsoCFDI;
            public string Moneda;
            public string TipoCambio;
            /// <summary>
            /// Kept only in memory; no query in this class reads or writes it.
            /// </summary>
            public string otrosImpuestosClausula;
           
            
            /// <summary>
            /// Runs Inicializar so a new record starts with no null strings, lists or child
            /// objects.
            /// </summary>
            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// Resets every field. On a live record this also replaces the child objects and lists
            /// with new empty instances, so code still holding references to the old ones keeps the
            /// old data.
            /// </summary>
            public void Inicializar()
            {
                
                IdRemision = "";
                IdCFDOriginal = "";
                IdCFD = "";
                IdNotaCredito = "";
                IdCompania = "";
                IdSucursal = "";
                IdMoneda = "";
                Folio = "";
                ClaveUnica = "";
                // Unlike the other ids it defaults to "0" instead of ""; GenerarClaveUnica looks
                // up this id when no associate was chosen.
                IdAsociado = "0";
                EstaFacturado = "";
                GeneroNotaCredito = "";
                MetodoDePago = "";
                FormaDePago = "";
                CondicionesDePago = "";
                
                idEstatus = "";
                NumeroCuenta = "";
                SubTotal = "";
                Descuento = "";
                MotivoDescuento = "";
                Comentarios = "";
                Total = "";
                Version = "";
                EstaCancelado = "";
                MotivoCancelacion = "";
                DescCompania = "";
                DescMoneda = "";
                DescSucursal ="";
                // Sentinel that Validar compares against to detect a missing remission date.
                FechaRemision = new System.DateTime(1900, 1, 1);
                FechaFacturacion = null;
                FechaCancelacion = null;
                
                Periodicidad="";
                Meses = "";
                Anio = "";

                /* DATOS FISCALES DE LA REMISIÓN */
                Exportacion = "";
                idRegimen = "";
                idUsoCFDI = "";
                Moneda="";
                TipoCambio="";
                /*--------------------------------------*/
                IdUsr = "";
                // FR and FM hold the construction time until Consultar overwrites them with stored
                // values.
                FR = DateTime.Now;
                FM = DateTime.Now;
               
                CFDOriginal = new CFD();
                CFD = new CFD();
                NotaCredito = new CFD();
               
                Entrega = new RemisionesDireccionesEntrega();
                Emisor = new RemisionesEmisor();
               
                Receptor = new RemisionesReceptor();
               
                OtrosImpuestos = new RemisionesOtrosImpuestos();
                Impuestos = new RemisionesImpuestos();
                Conceptos = new List<RemisionesConceptos>();
                OtrosImpuestosList = new List<RemisionesOtrosImpuestos>();
                RegimenesFiscales = new List<CFDRegimenesFiscales>();
                otrosImpuestosClausula = "";

            }
        }

        /// <summary>
        /// Single backing record for all properties; it is created in the constructor and never
        /// replaced, and Consultar only overwrites its fields.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Message log shared by every operation. Most public methods clear it first, and on
        /// failure the messages of child objects are merged into it before the method returns false
        /// or throws.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        /// <summary>
        /// Each property reads or writes the same-named field of registro with no checks on set;
        /// validation happens only in Validar and ModificarEstatusCancelado.
        /// </summary>
        public string IdRemision { get { return registro.IdRemision; } set { registro.IdRemision = value; } }
        public string IdCFDOriginal { get { return registro.IdCFDOriginal; } set { registro.IdCFDOriginal = value; } }
        public string IdNotaCredito { get { return registro.IdNotaCredito; } set { registro.IdNotaCredito = value; } }
        public string IdCFD { get { return registro.IdCFD; } set { registro.IdCFD = value; } }
        public string IdCompania { get { return registro.IdCompania; } set { registro.IdCompania = value; } }
        public string IdSucursal { get { return registro.IdSucursal; } set { registro.IdSucursal = value; } }
        public string IdAsociado { get { return registro.IdAsociado; } set { registro.IdAsociado = value; } }
        public string Version { get { return registro.Version; } set { registro.Version = value; } }
        public string IdMoneda { get { return registro.IdMoneda; } set { registro.IdMoneda = value; } }
        public string Folio { get { return registro.Folio; } set { registro.Folio = value; } }
        public string ClaveUnica { get { return registro.ClaveUnica; } set { registro.ClaveUnica = value; } }
        public string EstaFacturado { get { return registro.EstaFacturado; } set { registro.EstaFacturado = value; } }
        public string GeneroNotaCredito { get { return registro.GeneroNotaCredito; } set { registro.GeneroNotaCredito = value; } }
        public string MetodoDePago { get { return registro.MetodoDePago; } set { registro.MetodoDePago = value; } }
        public string FormaDePago { get { return registro.FormaDePago; } set { registro.FormaDePago = value; } }
        public string CondicionesDePago { get { return registro.CondicionesDePago; } set { registro.CondicionesDePago = value; } }
        public string NumeroCuenta { get { return registro.NumeroCuenta; } set { registro.NumeroCuenta = value; } }
        public string SubTotal { get { return registro.SubTotal; } set { registro.SubTotal = value; } }
        public string Descuento { get { return registro.Descuento; } set { registro.Descuento = value; } }
        public string MotivoDescuento { get { return registro.MotivoDescuento; } set { registro.MotivoDescuento = value; } }
        public string Comentarios { get { return registro.Comentarios; } set { registro.Comentarios = value; } }
        /// <summary>
        /// Read-only because these descriptions come only from the joins to companias, sucursales
        /// and monedas in Consultar.
        /// </summary>
        public string DescCompania { get { return registro.DescCompania; } }
        public string DescSucursal { get { return registro.DescSucursal; } }
        public string DescMoneda { get { return registro.DescMoneda; } }
        public string Total { get { return registro.Total; } set { registro.Total = value; } }
        public string EstaCancelado { get { return registro.EstaCancelado; } set { registro.EstaCancelado = value; } }
        public string MotivoCancelacion { get { return registro.MotivoCancelacion; } set { registro.MotivoCancelacion = value; } }
        public string IdEstatus { get { return registro.idEstatus; } set { registro.idEstatus = value; } }
        public DateTime? FechaFacturacion { get { return registro.FechaFacturacion; } set { registro.FechaFacturacion = value; } }
        public DateTime? FechaCancelacion { get { return registro.FechaCancelacion; } set { registro.FechaCancelacion = value; } }
        public DateTime FechaRemision { get { return registro.FechaRemision; } set { registro.FechaRemision = value; } }
        /// <summary>
        /// Read-only audit values that only Consultar sets.
        /// </summary>
        public string IdUsr { get { return registro.IdUsr; } }
        public DateTime FR { get { return registro.FR; } }
        public DateTime FM { get { return registro.FM; } }
        /* DATOS FISCALES */
        public string idRegimen { get { return registro.idRegimen; } set { registro.idRegimen = value; } }
        public string idUsoCFDI { get { return registro.idUsoCFDI; } set { registro.idUsoCFDI = value; } }
        public string Moneda { get { return registro.Moneda; } set { registro.Moneda = value; } }
        public string TipoCambio { get { return registro.TipoCambio; } set { registro.TipoCambio = value; } }
        public string otrosImpuestosClausula { get { return registro.otrosImpuestosClausula; } set { registro.otrosImpuestosClausula = value; } } //Se agrega en la version 3.3
        /*-----------------*/
        public List<RemisionesConceptos> Conceptos { get { return registro.Conceptos; } set { registro.Conceptos = value; } }

        public List<RemisionesOtrosImpuestos> OtrosImpuestosList { get { return registro.OtrosImpuestosList; } set { registro.OtrosImpuestosList = value; } }
        public List<CFDRegimenesFiscales> RegimenesFiscales { get { return registro.RegimenesFiscales; } set { registro.RegimenesFiscales = value; } } //Se usa para registrar los nodos dentro de la version 3.3

        public DAMensajesSistema MensajesSistema { get { return mensajesSistema; } }
        public CFD CFDOriginal { get { return registro.CFDOriginal; } }
        public CFD NotaCredito { get { return registro.NotaCredito; } }
        public CFD CFD { get { return registro.CFD; } }
        /// <summary>
        /// Exposes the backing record itself, so a change made through it is visible through every
        /// property.
        /// </summary>
        public RegistroDatos Registro { get { return registro;} }

        public RemisionesReceptor Receptor { get { return registro.Receptor; } set { registro.Receptor = value; } }
        public RemisionesEmisor Emisor { get { return registro.Emisor; } set { registro.Emisor = value; } }
        public RemisionesOtrosImpuestos OtrosImpuestos { get { return registro.OtrosImpuestos; } set { registro.OtrosImpuestos = value; } }
        public RemisionesImpuestos Impuestos { get { return registro.Impuestos; } set { registro.Impuestos = value; } }
        public RemisionesDireccionesEntrega Entrega { get { return registro.Entrega; } set { registro.Entrega = value; } }
        public string Periodicidad { get { return registro.Periodicidad; } set { registro.Periodicidad = value; } }
        public string Meses { get { return registro.Meses; } set { registro.Meses = value; } }
        public string Anio { get { return registro.Anio; } set { registro.Anio = value; } }
        public string Exportacion { get { return registro.Exportacion; } set { registro.Exportacion = value; } }

        /// <summary>
        /// Creates an empty record and an empty message log; nothing touches the database here.
        /// </summary>
        public Remisiones()
        {
            registro = new Remisiones.RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        /// <summary>
        /// Checks the record for the given operation and collects every failure in MensajesSistema
        /// instead of stopping at the first; it returns true only when none occurred. It also
        /// changes the record: it can assign IdRemision, generate ClaveUnica and turn a blank
        /// IdSucursal into null. Insertar relies on that last change when it builds its SQL.
        /// Modificar and Borrar run the same general checks, so the record must still have positive
        /// totals and 0/1 flags to be updated or deleted.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            // Clears messages left by earlier calls, so the result reflects only this run.
            mensajesSistema.Inicializar();
            bool esError = false;

            // The RFC comparison sits in a try with an empty catch, so an exception there, for
            // example from a null Emisor RFC, skips the check instead of failing validation.
            try
            {
                if (this.Emisor.RFC.Equals(this.Receptor.RFC))
                {
                    this.mensajesSistema.RegistrarMensaje(
                            "No se puede Facturar." + Environment.NewLine +
                            "El RFC del Emisor debe ser diferente del RFC Receptor");
                    esError = true;
                }
            }
            catch
            {

            }
            //Validar IdRemision (numerico)
            try
            {
                // The parse only tests the format and its value is discarded. On Insert a
                // non-numeric id is replaced with the next id from remisiones; for any other
                // operation it is reported as an error.
                int esNumerico = int.Parse(IdRemision);
            }
            catch
            {
                //Validar si es insert o update; en caso de insert no debería venir especificado el id, en
                //update es el unico caso en el que si debería venir lleno
                if (tipoAfectacionBD == TipoAfectacionBD.Insert)
                {
                    this.IdRemision = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_remision", "remisiones").ToString();
                }
                else
                {
                    esError = true;
                    this.mensajesSistema.RegistrarMensaje("IdRemision debe ser numérico");
                }
            }

            // Only an empty ClaveUnica is generated and then checked here; a key supplied by the
            // caller skips these checks and is tested only for uniqueness on Insert.
            if (this.ClaveUnica == "")
            {
                // GenerarClaveUnica builds the key from IdCompania, IdSucursal, IdAsociado and
                // Folio, so these must be set first. Insertar assigns Folio before it calls
                // Validar, so a generated folio becomes part of the key.
                this.GenerarClaveUnica(cnx);
                try
                {
                    string claveCompania; string claveSucursal; string claveAsociado; string numeroFolio; char caracter; string campo;
                    // A key that is not exactly 20 characters jumps to the catch and is reported
                    // as malformed. Example: a four-digit company key is not shortened by PadLeft,
                    // so the key has 21 characters and gets this message.
                    if (this.ClaveUnica.Length != 20)
                    {
                        throw new Exception();
                    }
                    // Fixed layout of 3+4+7+6 characters: "00100000001234000057" splits into
                    // "001", "0000", "0001234" and "000057".
                    claveCompania = this.ClaveUnica.Substring(0, 3);
                    claveSucursal = this.ClaveUnica.Substring(3, 4);
                    claveAsociado = this.ClaveUnica.Substring(7, 7);
                    numeroFolio = this.ClaveUnica.Substring(14, 6);
                    caracter = '0';
                    // Each part goes through CortarCadena with '0' before the lookups. The company
                    // part is then parsed back to an integer, and any parse failure ends in the
                    // malformed-key message.
                    claveCompania = DAUtileriasSIS.CortarCadena(caracter, claveCompania);
                    claveSucursal = DAUtileriasSIS.CortarCadena(caracter, claveSucursal);
                    claveAsociado = DAUtileriasSIS.CortarCadena(caracter, claveAsociado);
                    numeroFolio = DAUtileriasSIS.CortarCadena(caracter, numeroFolio);
                    claveCompania = int.Parse(claveCompania).ToString();
                    if (!DAUtileriasSQL.ExisteRegistro(cnx, "companias", "clave_compania = " + claveCompania))
                    {
                        esError = true;
                        this.mensajesSistema.RegistrarMensaje("La ClaveCompañia usada en la ClaveUnica no existe: " + claveCompania);
                    }
                    // The company id returned here scopes the branch check, so a branch key is
                    // matched only within the company named by the key.
                    campo = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select id_compania from companias where clave_compania = " + claveCompania);
                    campo = int.Parse(campo).ToString();
                    // When the branch part comes back empty from CortarCadena, the branch check is
                    // skipped.
                    if (claveSucursal != "")
                    {
                        if (!DAUtileriasSQL.ExisteRegistro(cnx, "sucursales", "clave_sucursal = " + DAUtileriasSQL.CadenaParaSQL(claveSucursal)
                                                                             + " and id_compania = " + campo))
                        {
                            esError = true;
                            this.mensajesSistema.RegistrarMensaje("La ClaveSucursal usada en la ClaveUnica no exista para la compañia usada en la ClaveUnica");
                        }
                    }
                    // The associate part is matched with LIKE and '%' on both sides, so any
                    // associate key that contains it passes, not only an exact match.
                    if (!DAUtileriasSQL.ExisteRegistro(cnx, "asociados", "clave_asociado like " + DAUtileriasSQL.CadenaParaSQL("%" + claveAsociado + "%")))
                    {
                        esError = true;
                        this.mensajesSistema.RegistrarMensaje("La ClaveAsociado usada en la ClaveUnica no existe");
                    }
                }
                catch
                {
                    esError = true;
                    this.mensajesSistema.RegistrarMensaje("La ClaveUnica esta mal formada, debe contener \n3 Digitos para el numero de compañia \n4 Digitos para la Clave de Sucursal \n7 Digitos para la Clave del Asociado \n6 Digitos para el numero de Folio");
                }
            }

            // Uniqueness is checked only on Insert, against every stored remission.
            if (tipoAfectacionBD == TipoAfectacionBD.Insert)
            {
                //Validar ClaveUnica (Unico)
                if (DAUtileriasSQL.ExisteRegistro(cnx, "remisiones", "clave_unica = " +
                                        DAUtileriasSQL.CadenaParaSQL(ClaveUnica)))
                {
                    esError = true;
                    mensajesSistema.RegistrarMensaje("La ClaveUnica ya esta asociada con otro documento: " + ClaveUnica);
                }
            }

            //Validar IdCompania (Existe en la tabla Companias)
            try
            {
                // Parsing first sends a non-numeric IdCompania into the same catch as a missing
                // company, so both cases give the same message.
                int.Parse(IdCompania);
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "companias", "id_compania = " + IdCompania))
                {
                    throw new Exception();
                }
            }
            catch
            {
                esError = true;
                mensajesSistema.RegistrarMensaje("IdCompania no existe en la tabla de Compañías: " + IdCompania);
            }
            //Validar IdSucursal: si viene vacío se debe asegurar que Regresa null
            if (DAUtileriasSIS.ObjectToString(IdSucursal).Trim() == "")
            {
                IdSucursal = null;
            }
            else
            {
                //En otro caso: verificar que la Sucursal existe en la tabla sucursales
                try
                {
                    // Both ids must parse as integers and the pair must exist in sucursales; any
                    // failure gives the one combined message.
                    int.Parse(IdCompania);
                    int.Parse(IdSucursal);
                    if (!DAUtileriasSQL.ExisteRegistro(cnx, "sucursales", "id_compania = " + IdCompania
                                                                                            + " and id_sucursal = " + IdSucursal))
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    esError = true;
                    mensajesSistema.RegistrarMensaje("IdCompania + IdSucursal no existen en la tabla de Sucursales");
                }
            }

            //Validar Fecha
            if (this.FechaRemision == new DateTime(1900, 1, 1))
            {
                esError = true;
                mensajesSistema.RegistrarMensaje("Debe especificar la Fecha");
            }

            //Validar Forma de Pago
            if (DAUtileriasSIS.ObjectToString(FormaDePago).Trim() == "")
            {
                esError = true;
                mensajesSistema.RegistrarMensaje("Debe especificar la Forma de Pago");
            }
            //Validar SubTotal: Número mayor que cero Total: Número mayor que cero
            try
            {
                // An empty or non-numeric SubTotal throws in decimal.Parse and lands in the same
                // catch as a zero or negative value. Example: "0.00" and "" both produce this
                // message, while "12.50" passes.
                if (decimal.Parse(SubTotal) <= 0)
                {
                    throw new Exception();
                }
            }
            catch
            {
                esError = true;
                mensajesSistema.RegistrarMensaje("El Sub Total debe ser mayor que cero");
            }
            try
            {
                if (decimal.Parse(Total) <= 0)
                {
                    throw new Exception();
                }
            }
            catch
            {
                esError = true;
                mensajesSistema.RegistrarMensaje("El Total debe ser mayor que cero");
            }

            //Valida EstaCancelado: debe ser cero o uno
            if (DAUtileriasSIS.ObjectToString(EstaCancelado).Trim() != "0" &&
                DAUtileriasSIS.ObjectToString(EstaCancelado).Trim() != "1")
            {
                esError = true;
                mensajesSistema.RegistrarMensaje("ÉstaCancelado debe ser 0 ó 1");
            }

            //Valida GeneroNotaCredito: debe ser cero o uno
            if (DAUtileriasSIS.ObjectToString(GeneroNotaCredito).Trim() != "0" &&
                DAUtileriasSIS.ObjectToString(GeneroNotaCredito).Trim() != "1")
            {
                esError = true;
                mensajesSistema.RegistrarMensaje("GeneroNotaCredito debe ser 0 ó 1");
            }

            //Valida EstaFacturado: debe ser cero o uno
            if (DAUtileriasSIS.ObjectToString(this.EstaFacturado).Trim() != "0" &&
                DAUtileriasSIS.ObjectToString(this.EstaFacturado).Trim() != "1")
            {
                esError = true;
                mensajesSistema.RegistrarMensaje("EstaFacturado debe ser 0 ó 1");
            }

            //Si se trata de una afectación
            if (tipoAfectacionBD == TipoAfectacionBD.Update)
            {
                if (this.EstaFacturado == "1")
                {
                    //Id de la Factura original numerico
                    try
                    {
                        int esNumerico = int.Parse(IdCFDOriginal);
                    }
                    catch
                    {
                        esError = true;
                        this.mensajesSistema.RegistrarMensaje("El IdCFDOriginal debe ser numerico");
                    }
                    //que la Factura que estoy asignando exista
                    if (!DAUtileriasSQL.ExisteRegistro(cnx, "remisiones", "id_remision = " + DAUtileriasSQL.NumeroParaSQL(this.IdRemision)))
                    {
                        esError = true;
                        mensajesSistema.RegistrarMensaje("El IdCFD no existe en la tabla CFD");
                    }
                    if (DAUtileriasSIS.ObjectToString(FechaFacturacion) == "")
                    {
                        esError = true;
                        mensajesSistema.RegistrarMensaje("Debe especificar la fecha de Facturacion");
                    }
                    // The linked CFD's receptor must be empty or equal to the public-general RFC
                    // held in DAVariablesSistema; any other RFC is reported as already invoiced to
                    // that associate.
                    if (CFD.Receptor.RFC != DAVariablesSistema.RFCPublicoGeneralNacional && CFD.Receptor.RFC != "")
                    {
                        esError = true;
                        mensajesSistema.RegistrarMensaje("La remision ya fue facturada a otro asociado : " + CFD.Receptor.RFC);
                    }
                }
            }
            //Si se esta cancelando y no viene la fecha de cancelación

            if (DAUtileriasSIS.ObjectToString(EstaCancelado).Trim() == "1")
            {
                if (FechaCancelacion == null)
                {
                    esError = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Fecha de Cancelación");
                }
            }

            // "-1" counts as no payment method selected; an empty value passes this check.
            if(DAUtileriasSIS.ObjectToString(this.MetodoDePago).Trim() == "-1")
            {
                esError = true;
                mensajesSistema.RegistrarMensaje("Debe especificar el Metodo de Pago");
            }
           
            return !esError;
        }

        /// <summary>
        /// Returns max(folio)+1 from remisiones as text, or 1 when no row matches. It filters on
        /// the IdCompania and IdSucursal properties: company and branch when both parse, company
        /// only when the branch does not parse (empty or null), and it returns "" without any query
        /// when the company is not numeric. Example: stored folios 1 to 41 for company 3, branch 2
        /// give "42".
        /// </summary>
        private string ObtenerSiguienteFolio(DAConexion cnx, string idCompania, string idSucursl)
        {
            string cmd =
    " select case when (max(folio) + 1 is null) then 1              " +
    "              else (max(folio) + 1)         end  " +
    " from   remisiones   " +
    " where  1 = 1 ";

            try
            {
                int.Parse(IdCompania);
                try
                {
                    int.Parse(IdSucursal);
                    cmd += " and id_compania = " + IdCompania +
                        " and id_sucursal = " + IdSucursal;
                    return DAUtileriasSQL.EjecutarConsultaSQL(cnx, cmd);
                }
                catch
                {
                    cmd += " and id_compania = " + IdCompania;
                    return DAUtileriasSQL.EjecutarConsultaSQL(cnx, cmd);
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Fills IdRemision and Folio when they are not numeric, validates, then inserts the
        /// remisiones row and its children in one transaction. A false return leaves the reason in
        /// MensajesSistema. The id and folio assigned before validation stay on the object even if
        /// validation then fails.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            string cmd;
            bool hayTransaccion = false;

            // A non-numeric id, including the empty default, is replaced before Validar runs, so
            // Validar's own fallback for the id is not reached from here.
            try
            {
                int.Parse(IdRemision);
            }
            catch
            {
                IdRemision = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_remision", "remisiones").ToString();
            }

            // Folio must be set before Validar because GenerarClaveUnica pads it into the last six
            // characters of the key; if ObtenerSiguienteFolio returns "", that part becomes
            // "000000".
            try
            {
                int.Parse(Folio);
            }
            catch
            {
                Folio = ObtenerSiguienteFolio(cnx, IdCompania, IdSucursal);
            }

            //Validar
            if (!Validar(cnx, TipoAfectacionBD.Insert))
            {
                return false;
            }
            //Insertar
            try
            {
                // Commit and rollback below run only when BeginTransaction returned true. The
                // command writes enviar_correo as "1", and it uses FechaFacturacion.Value whenever
                // EstaFacturado is not "0". A null FechaFacturacion then throws while the text is
                // being built, which is still inside this try, so the transaction is rolled back.
                hayTransaccion = cnx.BeginTransaction();

                // Empty CFD ids and an empty status are written as SQL null. IdSucursal is tested for null, which
                // Validar sets when the branch is blank.
                cmd =
" insert into remisiones (                 id_remision,                id_cfd_original,                id_nota_credito,                id_cfd,                id_compania,                id_sucursal,                id_asociado,                id_moneda,                folio,                clave_unica,                esta_facturado,                genero_nota_credito,                metodo_de_pago,                forma_de_pago,                condiciones_de_pago,                numero_cuenta,                estatus,                sub_total,                 descuento,                 motivo_descuento,                 comentarios,                 total,                 esta_cancelado ,                 motivo_cancelacion ,                 fecha_cancelacion ,                 fecha_facturacion,                fecha_remision,                enviar_correo,                id_usr,                f_r,                f_m,                 regimen_fiscal,                 id_UsoCFDI,                 Moneda,                 Exportacion,                 Periodicidad,                 Meses,                 Anio,                 tipo_cambio) values (           " +
DAUtileriasSQL.NumeroParaSQL(IdRemision) + " ,           " +
(IdCFDOriginal == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(IdCFDOriginal)) + " ,           " +
(IdNotaCredito == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(IdNotaCredito)) + " ,           " +
(IdCFD == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(IdCFD)) + " ,           " +
DAUtileriasSQL.NumeroParaSQL(IdCompania) + " ,           " +
(IdSucursal == null ? "null" : DAUtileriasSQL.NumeroParaSQL(IdSucursal)) + " ,           " +
DAUtileriasSQL.NumeroParaSQL(IdAsociado) + " ,           " +
DAUtileriasSQL.NumeroParaSQL(IdMoneda) + " ,           " +
DAUtileriasSQL.CadenaParaSQL(Folio) + " ,           " +
DAUtileriasSQL.CadenaParaSQL(ClaveUnica) + " ,           " +
DAUtileriasSQL.CadenaParaSQL(EstaFacturado) + " ,           " +
DAUtileriasSQL.CadenaParaSQL(GeneroNotaCredito) + " ,           " +
DAUtileriasSQL.CadenaParaSQL(MetodoDePago) + " ,           " +
DAUtileriasSQL.CadenaParaSQL(FormaDePago) + " ,           " +
DAUtileriasSQL.CadenaParaSQL(CondicionesDePago) + " ,           " +
DAUtileriasSQL.CadenaParaSQL(NumeroCuenta) + " ,           " +
(IdEstatus == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(IdEstatus)) + " ,           " +
DAUtileriasSQL.NumeroParaSQL(SubTotal) + " ,           " +
DAUtileriasSQL.NumeroParaSQL(Descuento) + " ,           " +
DAUtileriasSQL.CadenaParaSQL(MotivoDescuento) + " ,           " +
DAUtileriasSQL.CadenaParaSQL(Comentarios) + " ,           " +
DAUtileriasSQL.NumeroParaSQL(Total) + " ,           " +
DAUtileriasSQL.CadenaParaSQL(EstaCancelado) + " ,           " +
(EstaCancelado == "0" ? " null " : DAUtileriasSQL.CadenaParaSQL(MotivoCancelacion)) + " ,           " +
(EstaCancelado == "0" ? " null " : DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)) + ",           " +
(EstaFacturado == "0" ? " null " : DAUtileriasSQL.FechaHoraParaSQL(FechaFacturacion.Value)) + ",           " +
DAUtileriasSQL.FechaHoraParaSQL(FechaRemision) + ",           " +
DAUtileriasSQL.CadenaParaSQL("1") + "," +
DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",           " +
DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ",           " +
DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ",           " +
DAUtileriasSQL.CadenaParaSQL(this.idRegimen) + ",           " +
DAUtileriasSQL.CadenaParaSQL(this.idUsoCFDI) + ",           " +
DAUtileriasSQL.CadenaParaSQL(this.Moneda) + ",           " +
DAUtileriasSQL.CadenaParaSQL(this.Exportacion) + ",           " +
DAUtileriasSQL.CadenaParaSQL(this.Periodicidad) + ",           " +
DAUtileriasSQL.CadenaParaSQL(this.Meses) + ",           " +
DAUtileriasSQL.CadenaParaSQL(this.Anio) + ",           " +
DAUtileriasSQL.CadenaParaSQL(this.TipoCambio) + " ) ";

                // The parent row is written first. The children follow in the order conceptos,
                // emisor, receptor, entrega, impuestos, and each is given this IdRemision before
                // its insert.
                cnx.ExecuteNonQuery(cmd);
                //Insertar Conceptos
                foreach (RemisionesConceptos c in this.Conceptos)
                {
                    // Each concept is stamped with the parent id before its own insert. If that
                    // insert fails, its messages are copied here and the throw rolls back the
                    // parent row and every earlier child.
                    c.IdRemision = this.IdRemision;
                    if (!c.Insertar(cnx))
                    {
                        mensajesSistema.AdicionarMensajes(c.MensajesSistema);
                        throw new Exception("No se pudo actualizar la informacion de los conceptos " + Environment.NewLine + c.MensajesSistema.UltimoMensaje());
                    }

                }
                //Insertar Emisor
                this.Emisor.IdRemision = IdRemision;
                if (!this.Emisor.Insertar(cnx))
                {
                    mensajesSistema.AdicionarMensajes(this.Emisor.MensajesSistema);
                    throw new Exception("No se pudo actualizar la informacion del Emisor" + Environment.NewLine + this.Emisor.MensajesSistema.UltimoMensaje());
                }
                //Insertar Receptor
                this.Receptor.IdRemision = IdRemision;
                if (!this.Receptor.Insertar(cnx))
                {
                    mensajesSistema.AdicionarMensajes(this.Receptor.MensajesSistema);
                    throw new Exception("No se pudo actualizar la informacion del Receptor" + Environment.NewLine + this.Receptor.MensajesSistema.UltimoMensaje());
                }
               
                //Insertar Entrega
                this.Entrega.IdRemision = this.IdRemision;
                if (!this.Entrega.Insertar(cnx))
                {
                    mensajesSistema.AdicionarMensajes(this.Entrega.MensajesSistema);
                    throw new Exception("No se pudo actualizar la informacion de Entrega" + Environment.NewLine + this.Entrega.MensajesSistema.UltimoMensaje());
                }
                //Insertar Impuestos
                this.Impuestos.IdRemision = IdRemision;
                if (!this.Impuestos.Insertar(cnx))
                {
                    mensajesSistema.AdicionarMensajes(this.Impuestos.MensajesSistema);
                    throw new Exception("No se pudo actualizar la informacion de los Impuestos" + Environment.NewLine + this.Impuestos.MensajesSistema.UltimoMensaje());
                }
                
                if (hayTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                // Every failure after BeginTransaction ends here, including those thrown for
                // failed child inserts. The transaction is rolled back and the exception text is
                // added after any child messages already merged.
                if (hayTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Validates as an Update, then rewrites the remisiones row and refreshes its children in
        /// one transaction. Unlike Insertar it does not fill IdRemision or Folio, so IdRemision
        /// must already be numeric or Validar fails.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            string cmd;
            bool hayTransaccion = false;
            bool b;
            //Validar
            if (!Validar(cnx, TipoAfectacionBD.Update))
            {
                return false;
            }
            //Actualizar Remisiones

            try
            {
                hayTransaccion = cnx.BeginTransaction();

                // id_usr and f_m record the current user and time, while f_r keeps its stored
                // value. fecha_cancelacion and fecha_facturacion use .Value whenever their flag is
                // not "0", so a null date with a set flag throws here and the transaction rolls
                // back.
                cmd =
@" update
  remisiones
set      id_compania         = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) +
@",           id_cfd_original     = " + (IdCFDOriginal == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(IdCFDOriginal)) +
@",           id_nota_credito     = " + (IdNotaCredito == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(IdNotaCredito)) +
@",           id_cfd              = " + (IdCFD == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(IdCFD)) +
@",           id_sucursal         = " + (IdSucursal == null ? "null" : DAUtileriasSQL.NumeroParaSQL(IdSucursal)) +
@",           id_asociado         = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado) +
@",           id_moneda           = " + DAUtileriasSQL.NumeroParaSQL(IdMoneda) +
@",           folio               = " + DAUtileriasSQL.NumeroParaSQL(Folio) +
@",           clave_unica         = " + DAUtileriasSQL.CadenaParaSQL(ClaveUnica) +
@",           esta_facturado      = " + DAUtileriasSQL.NumeroParaSQL(EstaFacturado) +
@",          genero_nota_credito = " + DAUtileriasSQL.NumeroParaSQL(GeneroNotaCredito) +
@",          metodo_de_pago      = " + DAUtileriasSQL.CadenaParaSQL(MetodoDePago) +
@",           forma_de_pago       = " + DAUtileriasSQL.CadenaParaSQL(FormaDePago) +
@",           condiciones_de_pago = " + DAUtileriasSQL.CadenaParaSQL(CondicionesDePago) +
@",           numero_cuenta       = " + DAUtileriasSQL.CadenaParaSQL(NumeroCuenta) +
@",           estatus             = " + DAUtileriasSQL.NumeroParaSQL(IdEstatus) +
@",          esta_cancelado      = " + DAUtileriasSQL.NumeroParaSQL(EstaCancelado) +
@",           sub_total           = " + DAUtileriasSQL.NumeroParaSQL(SubTotal) +
@",           descuento           = " + DAUtileriasSQL.NumeroParaSQL(Descuento) +
@",           motivo_descuento    = " + DAUtileriasSQL.CadenaParaSQL(MotivoDescuento) +
@",           comentarios         = " + DAUtileriasSQL.CadenaParaSQL(Comentarios) +
@",           total               = " + DAUtileriasSQL.NumeroParaSQL(Total) +
@",           fecha_cancelacion   = " + (EstaCancelado == "0" ? "null" : DAUtileriasSQL.FechaHoraParaSQL(FechaCancelacion.Value)) +
@",          motivo_cancelacion  = " + (DAUtileriasSQL.CadenaParaSQL(MotivoCancelacion)) +
@",          fecha_remision      = " + DAUtileriasSQL.FechaHoraParaSQL(FechaRemision) +
@",          fecha_facturacion   = " + (EstaFacturado == "0" ? "null" : DAUtileriasSQL.FechaHoraParaSQL(FechaFacturacion.Value)) +
@",          id_usr              = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) +
@",           f_m                 = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
@" where    id_remision         = " + DAUtileriasSQL.NumeroParaSQL(IdRemision)  ;

                cnx.ExecuteNonQuery(cmd);


                // b makes the delete run only once, on the first concept: every stored concept of
                // the remission is removed, then each concept in the list is inserted. With an
                // empty list neither step runs and the stored concepts stay as they were.
                b = true;
                //Actualizar Conceptos
                foreach (RemisionesConceptos c in this.Conceptos)
                {
                    c.IdRemision = this.IdRemision;
                    if (b)
                    {
                        if (!c.BorrarPorIdRemision(cnx))
                        {
                            mensajesSistema.AdicionarMensajes(c.MensajesSistema);
                            throw new Exception("No se pudo actualizar la información de los Conceptos" + Environment.NewLine + c.MensajesSistema.UltimoMensaje());
                        }
                        b = false;
                    }
                    if (!c.Insertar(cnx))
                    {
                        mensajesSistema.AdicionarMensajes(c.MensajesSistema);
                        throw new Exception("No se pudo actualizar la información de los Conceptos" + Environment.NewLine + c.MensajesSistema.UltimoMensaje());
                    }

                }

                //Actualizar Emisor
                this.Emisor.IdRemision = IdRemision;
                // Emisor, Receptor, Entrega and Impuestos are updated in place with their own
                // Modificar, not deleted and reinserted like the concepts.
                if (!this.Emisor.Modificar(cnx))
                {
                    mensajesSistema.AdicionarMensajes(this.Emisor.MensajesSistema);
                    throw new Exception("No se pudo actualizar la informacion del Emisor" + Environment.NewLine + this.Emisor.MensajesSistema.UltimoMensaje());
                }
                //Actualizar Receptor
                this.Receptor.IdRemision = IdRemision;
                if (!this.Receptor.Modificar(cnx))
                {
                    mensajesSistema.AdicionarMensajes(this.Receptor.MensajesSistema);
                    throw new Exception("No se pudo actualizar la informacion del Receptor" + Environment.NewLine + this.Receptor.MensajesSistema.UltimoMensaje());
                }
              
                //Actualizar Entrega
                this.Entrega.IdRemision = this.IdRemision;
                if (!this.Entrega.Modificar(cnx))
                {
                    mensajesSistema.AdicionarMensajes(this.Entrega.MensajesSistema);
                    throw new Exception("No se pudo actualizar la informacion de Entrega" + Environment.NewLine + this.Entrega.MensajesSistema.UltimoMensaje());
                }
                //Actualizar Impuestos
                this.Impuestos.IdRemision = IdRemision;
                if (!this.Impuestos.Modificar(cnx))
                {
                    mensajesSistema.AdicionarMensajes(this.Impuestos.MensajesSistema);
                    throw new Exception("No se pudo actualizar la informacion de los Impuestos" + Environment.NewLine + this.Impuestos.MensajesSistema.UltimoMensaje());
                }

                if (hayTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (hayTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Loads the remission whose IdRemision is set, with a branch filter when IdSucursal is
        /// set. Because companias and monedas are inner joins, a row whose company or currency is
        /// missing returns nothing, and the private Consultar still returns true.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            string cmd =
@" select t1.*, 
        t2.razon_social      as 'desc_compania',
        t3.nombre            as 'desc_sucursal',
        t4.descripcion       as 'desc_moneda'
from      remisiones t1 with(nolock) 
    join      companias t2 on t2.id_compania = t1.id_compania
left join sucursales t3 on t3.id_compania = t1.id_compania and t3.id_sucursal = t1.id_sucursal
   join      monedas t4 on t4.id_moneda = t1.id_moneda
where        t1.id_remision = " + DAUtileriasSQL.NumeroParaSQL(IdRemision);

            // With the default "" the branch filter is skipped and the id alone selects the row.
            if (IdSucursal != "")
            {
                cmd += " and t1.id_sucursal = " + DAUtileriasSQL.NumeroParaSQL(this.IdSucursal);
            }

            return Consultar(cnx, cmd);

        }

        /// <summary>
        /// Same query keyed on ClaveUnica instead of the id; IdSucursal plays no part.
        /// </summary>
        public bool ConsultarPorClaveUnica(DAConexion cnx)
        {
            string cmd =
@" select t1.*, 
        t2.razon_social      as 'desc_compania',
        t3.nombre            as 'desc_sucursal',
        t4.descripcion       as 'desc_moneda'
from      remisiones t1 with(nolock) 
    join      companias t2 on t2.id_compania = t1.id_compania
left join sucursales t3 on t3.id_compania = t1.id_compania and t3.id_sucursal = t1.id_sucursal
   join      monedas t4 on t4.id_moneda = t1.id_moneda
where        t1.clave_unica = " + DAUtileriasSQL.CadenaParaSQL(ClaveUnica);
            return Consultar(cnx, cmd);

        }

        /// <summary>
        /// Runs the query, copies each row into registro and then loads the children by IdRemision.
        /// Zero rows leave the record untouched and still return true, so callers must check a
        /// field such as IdRemision to know whether a row was found. With several rows the last one
        /// wins. Exceptions from the query or the child loads become a message and a false return.
        /// </summary>
        private bool Consultar(DAConexion cnx, string cmdSQL)
        {
            mensajesSistema.Inicializar();
            try
            {
                DataTable dt = cnx.CrearDataTable(cmdSQL);
                foreach (DataRow dr in dt.Rows)
                {
                    // Null columns become "" through DBNull.ToString(), which is the empty-id
                    // convention that Insertar and Modificar turn back into SQL null.
                    registro.IdRemision = dr["id_remision"].ToString();
                    registro.IdCFDOriginal = dr["id_cfd_original"].ToString();
                    registro.IdNotaCredito = dr["id_nota_credito"].ToString();
                    registro.IdCFD = dr["id_cfd"].ToString();
                    registro.IdSucursal = dr["id_sucursal"].ToString();
                    registro.IdCompania = dr["id_compania"].ToString();
                    registro.IdAsociado = dr["id_asociado"].ToString();
                    registro.IdMoneda = dr["id_moneda"].ToString();
                    registro.Folio = dr["folio"].ToString();
                    registro.DescCompania = dr["desc_compania"].ToString();
                    registro.DescSucursal = dr["desc_sucursal"].ToString();
                    registro.DescMoneda = dr["desc_moneda"].ToString();
                    registro.ClaveUnica = dr["clave_unica"].ToString();
                    registro.EstaFacturado = dr["esta_facturado"].ToString();
                    registro.GeneroNotaCredito = dr["genero_nota_credito"].ToString();
                    registro.MetodoDePago = dr["metodo_de_pago"].ToString();
                    registro.FormaDePago = dr["forma_de_pago"].ToString();
                    registro.CondicionesDePago = dr["condiciones_de_pago"].ToString();
                    
                    
                    this.registro.NumeroCuenta = dr["numero_cuenta"].ToString();
                    this.registro.idEstatus = dr["estatus"].ToString();
                    this.registro.EstaCancelado = dr["esta_cancelado"].ToString();
                    this.registro.SubTotal = dr["sub_total"].ToString();
                    this.registro.Descuento = dr["descuento"].ToString();
                    this.registro.MotivoDescuento = dr["motivo_descuento"].ToString();
                    registro.Comentarios = dr["comentarios"].ToString();
                    registro.Total = dr["total"].ToString();
                    // The nullable dates keep null for DBNull. fecha_remision, f_r and f_m are
                    // cast directly and throw if the column is null, which sends the method to its
                    // catch.
                    this.registro.FechaCancelacion = dr["fecha_cancelacion"] != DBNull.Value ? (DateTime?)(DateTime)dr["fecha_cancelacion"] : null;
                    registro.MotivoCancelacion = dr["motivo_cancelacion"].ToString();
                    registro.FechaRemision = (DateTime)dr["fecha_remision"];
                    registro.FechaFacturacion = dr["fecha_facturacion"] != DBNull.Value ? (DateTime?)(DateTime)dr["fecha_facturacion"] : null;
                    registro.IdUsr = dr["id_usr"].ToString();
                    registro.FR = (DateTime)dr["f_r"];
                    registro.FM = (DateTime)dr["f_m"];
                    registro.idRegimen = dr["regimen_fiscal"].ToString();
                    registro.idUsoCFDI = dr["id_UsoCFDI"].ToString();
                    registro.Moneda = dr["Moneda"].ToString();
                   
                    registro.TipoCambio = dr["tipo_cambio"].ToString();
                    registro.Exportacion = dr["Exportacion"].ToString();
                    registro.Periodicidad = dr["Periodicidad"].ToString();
                    registro.Meses = dr["Meses"].ToString();
                    registro.Anio = dr["Anio"].ToString();
                    // IdRemision here is the property, which reads registro.IdRemision assigned
                    // just above, so the children are loaded for the row being read.
                    registro.Conceptos = new RemisionesConceptosSelector().ObtenerLista(cnx, IdRemision);

                    registro.OtrosImpuestosList = new RemisionesOtrosImpuestosSelector().ObtenerLista(cnx, registro.IdRemision);


                    // Each child object is reused from registro and filled by its own Consultar.
                    // Their boolean results are ignored, so a child that fails to load keeps
                    // whatever it held before.
                    this.registro.Entrega.IdRemision = IdRemision;
                    this.registro.Entrega.Consultar(cnx);

                    this.registro.Emisor.IdRemision = IdRemision;
                    this.registro.Emisor.Consultar(cnx);

                    this.registro.Receptor.IdRemision = IdRemision;
                    this.registro.Receptor.Consultar(cnx);

                    this.registro.Impuestos.IdRemision = IdRemision;
                    this.registro.Impuestos.Consultar(cnx);

                    this.registro.OtrosImpuestos.IdRemision = IdRemision;
                    this.registro.OtrosImpuestos.Consultar(cnx);

                    // CFDOriginal is loaded only for invoiced remissions, and CFD and NotaCredito
                    // only when a credit note was generated. Otherwise they keep their earlier
                    // contents, which are empty on a fresh object.
                    if (this.EstaFacturado == "1")
                    {
                        this.registro.CFDOriginal.IdCFD = this.registro.IdCFDOriginal;
                        this.registro.CFDOriginal.Consultar(cnx);
                    }
                    if (this.GeneroNotaCredito == "1")
                    {
                        this.registro.CFD.IdCFD = this.registro.IdCFD;
                        this.registro.CFD.Consultar(cnx);
                        this.registro.NotaCredito.IdCFD = this.registro.IdNotaCredito;
                        this.registro.NotaCredito.Consultar(cnx);
                    }
                    
                   
                }
                return true;
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Deletes the children and then the remisiones row in one transaction. It first runs
        /// Validar with the Borrar type, so the in-memory record must pass the general checks
        /// (positive totals, 0/1 flags, existing company); loading it with Consultar first supplies
        /// those values.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {
            string cmd;
            bool hayTransaccion = false;

            //Validar
            if (!Validar(cnx, TipoAfectacionBD.Borrar))
            {
                return false;
            }
            //Borrar
            try
            {
                hayTransaccion = cnx.BeginTransaction();

                //Borrar Conceptos
                RemisionesConceptos concepto = new RemisionesConceptos();
                concepto.IdRemision = this.IdRemision;
                if (!concepto.BorrarPorIdRemision(cnx))
                {
                    throw new Exception("No se pudo actualizar la informacion de los conceptos" + Environment.NewLine + concepto.MensajesSistema.UltimoMensaje());
                }

                //Borrar Emisor
                this.Emisor.IdRemision = IdRemision;
                if (!this.Emisor.Borrar(cnx))
                {
                    mensajesSistema.AdicionarMensajes(this.Emisor.MensajesSistema);
                    throw new Exception("No se pudo actualizar la informacion del Emisor" + Environment.NewLine + this.Emisor.MensajesSistema.UltimoMensaje());
                }
                //Borrar Receptor
                this.Receptor.IdRemision = IdRemision;
                if (!this.Receptor.Borrar(cnx))
                {
                    mensajesSistema.AdicionarMensajes(this.Receptor.MensajesSistema);
                    throw new Exception("No se pudo actualizar la informacion del Receptor" + Environment.NewLine + this.Receptor.MensajesSistema.UltimoMensaje());
                }
              
                //Borrar Entrega
                this.Entrega.IdRemision = this.IdRemision;
                if (!this.Entrega.Borrar(cnx))
                {
                    mensajesSistema.AdicionarMensajes(this.Entrega.MensajesSistema);
                    throw new Exception("No se pudo actualizar la informacion de Entrega" + Environment.NewLine + this.Entrega.MensajesSistema.UltimoMensaje());
                }
                //Borrar Impuestos
                this.Impuestos.IdRemision = IdRemision;
                if (!this.Impuestos.Borrar(cnx))
                {
                    mensajesSistema.AdicionarMensajes(this.Impuestos.MensajesSistema);
                    throw new Exception("No se pudo actualizar la informacion de los Impuestos" + Environment.NewLine + this.Impuestos.MensajesSistema.UltimoMensaje());
                }

                 // The parent row is deleted last, after every dependent row is gone.
                 cmd =
@" delete remisiones  where id_remision = " + DAUtileriasSQL.NumeroParaSQL(IdRemision);
                cnx.ExecuteNonQuery(cmd);

                if (hayTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;

            }
            catch (Exception ex)
            {
                if (hayTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets IdCompania and IdSucursal and copies the company's fiscal address into Emisor. The
        /// expedition fields are blanked, then filled from the branch when idSucursal is not empty.
        /// Unlike the save methods it throws on failure, after putting the lookup's messages into
        /// MensajesSistema.
        /// </summary>
        public void PrepararDatosEmisorPorId(DAConexion cnx, string idCompania, string idSucursal)
        {
            mensajesSistema.Inicializar();

            Companias compania = new Companias();
            this.registro.IdCompania = idCompania;
            this.registro.IdSucursal = idSucursal;
            compania.IdCompania = this.registro.IdCompania;

            if (compania.Consultar(cnx))
            {
                this.Emisor.RFC = compania.RFC;
                this.Emisor.Nombre = compania.RazonSocial;
                this.Emisor.Calle = compania.Calle;
                this.Emisor.NumeroExterior = compania.NumeroExterior;
                this.Emisor.NumeroInterior = compania.NumeroInterior;
                this.Emisor.Colonia = compania.Colonia;
                this.Emisor.Localidad = compania.Localidad;
                this.Emisor.Referencia = compania.Referencia;
                this.Emisor.Municipio = compania.Municipio;
                this.Emisor.Estado = compania.Estado;
                this.Emisor.Pais = compania.Pais;
                this.Emisor.CodigoPostal = compania.CodigoPostal;
                // Blanking these fields keeps an address left by an earlier call for another
                // branch from surviving a call without a branch.
                this.Emisor.CalleExpedicion = "";
                this.Emisor.NumeroExteriorExpedicion = "";
                this.Emisor.NumeroInteriorExpedicion = "";
                this.Emisor.ColoniaExpedicion = "";
                this.Emisor.LocalidadExpedicion = "";
                this.Emisor.ReferenciaExpedicion = "";
                this.Emisor.MunicipioExpedicion = "";
                this.Emisor.EstadoExpedicion = "";
                this.Emisor.PaisExpedicion = "";
                this.Emisor.CodigoPostalExpedicion = "";
            }
            else
            {
                // A failed company lookup copies its messages and throws the last one, so callers
                // get an exception instead of a false return.
                mensajesSistema.AdicionarMensajes(compania.MensajesSistema);
                throw new Exception(mensajesSistema.UltimoMensaje());
            }
            

            // With an empty branch id the expedition address stays blank.
            if (this.registro.IdSucursal != "")
            {
                Sucursales sucursal = new Sucursales();

                sucursal.IdCompania = this.registro.IdCompania;
                sucursal.IdSucursal = this.registro.IdSucursal;
                if (sucursal.Consultar(cnx))
                {
                    this.Emisor.CalleExpedicion = sucursal.Calle;
                    this.Emisor.NumeroExteriorExpedicion = sucursal.NumeroExterior;
                    this.Emisor.NumeroInteriorExpedicion = sucursal.NumeroInterior;
                    this.Emisor.ColoniaExpedicion = sucursal.Colonia;
                    this.Emisor.LocalidadExpedicion = sucursal.Localidad;
                    this.Emisor.ReferenciaExpedicion = sucursal.Referencia;
                    this.Emisor.MunicipioExpedicion = sucursal.Municipio;
                    this.Emisor.EstadoExpedicion = sucursal.Estado;
                    this.Emisor.PaisExpedicion = sucursal.Pais;
                    this.Emisor.CodigoPostalExpedicion = sucursal.CodigoPostal;
                }
                else
                {
                    mensajesSistema.AdicionarMensajes(sucursal.MensajesSistema);
                    throw new Exception(mensajesSistema.UltimoMensaje());
                }
            }
        }

        /// <summary>
        /// Company-only overload: it passes "" so no branch lookup runs and IdSucursal becomes "".
        /// </summary>
        public void PrepararDatosEmisorPorId(DAConexion cnx, string idCompania)
        {
            PrepararDatosEmisorPorId(cnx, idCompania, "");
        }

        /// <summary>
        /// Resolves id_compania by clave_compania and delegates to the company-only overload, so
        /// any branch set before is replaced by "".
        /// </summary>
        public void PrepararDatosEmisorPorClaveCompania(DAConexion cnx, string claveCompania)
        {
            string cmd = " select   id_compania " +
                         " from     companias " +
                         " where    clave_compania = " + DAUtileriasSQL.CadenaParaSQL(claveCompania);
            string idCompania = DAUtileriasSQL.EjecutarConsultaSQL(cnx, cmd);
            PrepararDatosEmisorPorId(cnx, idCompania);

        }

        /// <summary>
        /// Same as the lookup by key, but matched on the company RFC.
        /// </summary>
        public void PrepararDatosEmisorPorRFCCompania(DAConexion cnx, string rfcCompania)
        {
            string cmd = " select   id_compania " +
                         " from     companias " +
                         " where    rfc = " + DAUtileriasSQL.CadenaParaSQL(rfcCompania);
            string idCompania = DAUtileriasSQL.EjecutarConsultaSQL(cnx, cmd);
            PrepararDatosEmisorPorId(cnx, idCompania);

        }

        /// <summary>
        /// Looks up company and branch ids by branch key and delegates with both. The query result
        /// holds the two columns separated by "|"; for "3|2" the company id is "3" and the branch
        /// id "2". An empty result throws before any Split.
        /// </summary>
        public void PrepararDatosEmisorPorClaveSucursal(DAConexion cnx, string claveSucursal)
        {
            string cmd = " select   id_compania, " +
                         "          id_sucursal " +
                         " from     sucursales " +
                         " where    clave_sucursal = " + DAUtileriasSQL.CadenaParaSQL(claveSucursal);
            string compania, sucursal;
            string resultado = DAUtileriasSQL.EjecutarConsultaSQL(cnx, cmd, "|");
            if (DAUtileriasSIS.ObjectToString(resultado).Trim() == "")
            {
                throw new Exception(
                    "No se encontró información en sucursales para clave_sucursal = " + claveSucursal);
            }
            compania = resultado.Split("|".ToCharArray())[0];
            sucursal = resultado.Split("|".ToCharArray())[1];
            PrepararDatosEmisorPorId(cnx, compania, sucursal);
        }

        /// <summary>
        /// Copies the associate's RFC, name, fiscal regime and CFDI use, plus the address
        /// idDireccion, into Receptor, and an address into Entrega. If idDireccionEntrega is empty,
        /// the billing address is also copied to Entrega. Only a failed associate lookup throws;
        /// the address lookups' results are ignored.
        /// </summary>
        public void PrepararDatosReceptorPorId(DAConexion cnx, string idAsociado, string idDireccion, string idDireccionEntrega)
        {
            this.registro.IdAsociado = IdAsociado;
            mensajesSistema.Inicializar();

            Asociados oAsociado = new Asociados();
            AsociadosDirecciones asociadoDir = new AsociadosDirecciones();
            

            // IdAsociado on the record is set from the argument before any lookup, so it changes
            // even when the associate is not found.
            this.registro.IdAsociado = idAsociado;
            oAsociado.IdAsociado = this.registro.IdAsociado;

            asociadoDir.IdAsociado = idAsociado;
            asociadoDir.IdDireccion = idDireccion;

            asociadoDir.Consultar(cnx);

            // Receptor is filled only when the associate exists; the address fields come from
            // whatever the AsociadosDirecciones object holds after its Consultar, found or not.
            if (oAsociado.Consultar(cnx))
            {
                this.Receptor.RFC = oAsociado.RFC;
                this.Receptor.Nombre = oAsociado.RazonSocial;
                this.Receptor.Calle = asociadoDir.Calle;
                this.Receptor.NumeroExterior = asociadoDir.NumeroExterior;
                this.Receptor.NumeroInterior = asociadoDir.NumeroInterior;
                this.Receptor.Colonia = asociadoDir.Colonia;
                this.Receptor.Localidad = asociadoDir.Localidad;
                this.Receptor.Referencia = asociadoDir.Referencia;
                this.Receptor.Municipio = asociadoDir.Municipio;
                this.Receptor.Estado = asociadoDir.Estado;
                this.Receptor.Pais = asociadoDir.Pais;
                this.Receptor.CodigoPostal = asociadoDir.CodigoPostal;
                this.Receptor.RegimenFiscal = oAsociado.RegimenFiscal;
                this.Receptor.UsoCFDI = oAsociado.UsoCFDi;

                // The delivery lookup reuses asociadoDir and overwrites its data, but Receptor has
                // already copied the billing values, so they are kept.
                if (idDireccionEntrega != string.Empty)
                {
                    asociadoDir.IdDireccion = idDireccionEntrega;
                    asociadoDir.Consultar(cnx);

                    this.Entrega.Calle = asociadoDir.Calle;
                    this.Entrega.NumeroExterior = asociadoDir.NumeroExterior;
                    this.Entrega.NumeroInterior = asociadoDir.NumeroInterior;
                    this.Entrega.Colonia = asociadoDir.Colonia;
                    this.Entrega.Localidad = asociadoDir.Localidad;
                    this.Entrega.Referencia = asociadoDir.Referencia;
                    this.Entrega.Municipio = asociadoDir.Municipio;
                    this.Entrega.Estado = asociadoDir.Estado;
                    this.Entrega.Pais = asociadoDir.Pais;
                    this.Entrega.CodigoPostal = asociadoDir.CodigoPostal;
                }
                else
                {
                    this.Entrega.Calle = asociadoDir.Calle;
                    this.Entrega.NumeroExterior = asociadoDir.NumeroExterior;
                    this.Entrega.NumeroInterior = asociadoDir.NumeroInterior;
                    this.Entrega.Colonia = asociadoDir.Colonia;
                    this.Entrega.Localidad = asociadoDir.Localidad;
                    this.Entrega.Referencia = asociadoDir.Referencia;
                    this.Entrega.Municipio = asociadoDir.Municipio;
                    this.Entrega.Estado = asociadoDir.Estado;
                    this.Entrega.Pais = asociadoDir.Pais;
                    this.Entrega.CodigoPostal = asociadoDir.CodigoPostal;
                }
            }
            else
            {
                // A missing associate copies its messages and throws the last one, leaving
                // Receptor and Entrega unchanged.
                mensajesSistema.AdicionarMensajes(oAsociado.MensajesSistema);
                throw new Exception(mensajesSistema.UltimoMensaje());
            }
        }

        /// <summary>
        /// Resolves id_asociado by an exact clave_asociado match and delegates with the same
        /// address ids.
        /// </summary>
        public void PrepararDatosReceptorPorClaveAsociado(DAConexion cnx, string claveAsociado, string idDireccion, string idDireccionEntrega)
        {
            string cmd =
                " select   id_asociado " +
                " from     asociados " +
                " where    clave_asociado = " + DAUtileriasSQL.CadenaParaSQL(claveAsociado);
            string idAsociado = DAUtileriasSQL.EjecutarConsultaSQL(cnx, cmd);
            this.PrepararDatosReceptorPorId(cnx, idAsociado, idDireccion, idDireccionEntrega);

        }

        /// <summary>
        /// Builds one CFD from a list of remissions without saving anything. Totals are summed,
        /// every concept and tax line is copied as a node, and header values (company, branch,
        /// payment, fiscal regime, currency) are taken from each remission in turn, so the last one
        /// wins. Parameters for the last company and branch decide test stamping, PAC and version.
        /// Any exception records a message and returns null, and this instance's fiscal fields are
        /// overwritten as a side effect.
        /// </summary>
        private CFD GeneraComprobante(DAConexion cnx, List<Remisiones> listaRemisiones,
                                        bool esNotaCredito, string idAsociado, string idDireccion, string idDireccionEntrega, TiposFacturacion tipoFacturacion)
        {
            mensajesSistema.Inicializar();
            CFD oCFD;
            CFDConceptos nodoConcepto;
            CFDImpuestosRetenciones nodoRetenciones;
            CFDImpuestosTraslados nodoTraslados;
            Asociados oAsociado;
            Monedas oMoneda;
            List<Remisiones> notas = new List<Remisiones>();


            oCFD = new CFD();
            // Marks the CFD as built from remissions and keeps the source list on it.
            oCFD.esOrigenRemision = true;
            oCFD.listaRemisiones = listaRemisiones;

            decimal subTotalDeFactura = 0.00m;
            decimal ivaTrasladado = 0.00m;
            decimal ivaRetenido = 0.00m;
            decimal totalFactura = 0.00m;
            decimal descuento = 0.00m;
            decimal totalConDescuento = 0.00m;

            String cCompania = "", cSucursal = "", idFormaDePago = "", idMetodoDePago = "", idCondicionesDePago = "", idAsociadoCliente = "";

            try
            {
                oAsociado = new Asociados();
                oMoneda = new Monedas();
               
                foreach (Remisiones r in listaRemisiones)
                {
                    // Sums across remissions; a non-numeric SubTotal, Total or Descuento throws
                    // and the method returns null. Example: Totals of "116.00" and "58.00" give a
                    // CFD Total of "174.00".
                    subTotalDeFactura = subTotalDeFactura + decimal.Parse(r.SubTotal);
                    totalFactura = totalFactura + decimal.Parse(r.Total);
                    descuento = descuento + decimal.Parse(r.Descuento);
                    
                    // oAsociado uses the idAsociado argument for every remission, not each
                    // remission's own IdAsociado.
                    oAsociado.IdAsociado = idAsociado;
                    oMoneda.IdMoneda = r.IdMoneda;
                    cCompania = r.IdCompania;
                    cSucursal = r.IdSucursal;
                    idAsociadoCliente = r.IdAsociado;
                    idFormaDePago = r.FormaDePago;
                    idMetodoDePago = r.MetodoDePago;
                    idCondicionesDePago = r.CondicionesDePago;
                   


                    // Variables fiscales agregadas a la Factura
                    this.idRegimen = r.idRegimen;
                    this.idUsoCFDI = r.idUsoCFDI;
                    this.Moneda = r.Moneda;
                    this.IdMoneda = r.IdMoneda;
                    this.TipoCambio = r.TipoCambio;
                    
                    

                    //Se genera el Nodo de Conceptos
                    foreach (RemisionesConceptos c in r.Conceptos)
                    {
                        nodoConcepto = new CFDConceptos();

                        nodoConcepto.Cantidad = c.Cantidad;
                        // Parentheses are removed from the description: "Caja (12 pzas)" becomes
                        // "Caja 12 pzas".
                        string descripcion = c.Descripcion.Replace("(", "");
                        descripcion = descripcion.Replace(")", "");
                        nodoConcepto.Descripcion = descripcion;
                        nodoConcepto.Descuento = c.Descuento;
                        nodoConcepto.Importe = c.Importe;
                        // Base is Importe minus Descuento: Importe "100.00" with Descuento "10.00"
                        // gives "90.00", since decimal keeps the two-place scale. Both values must
                        // parse as decimals or the generation fails.
                        decimal Descuento = decimal.Parse(c.Descuento);
                        decimal Importe = decimal.Parse(c.Importe);
                        nodoConcepto.Base = (Importe - Descuento).ToString();
                        nodoConcepto.NumeroIdentificacion = c.NumeroIdentificacion;
                        nodoConcepto.ObjetoImp = c.ObjetoImp;
                        nodoConcepto.RetenerISR = c.RetenerISR;
                        nodoConcepto.RetenerIVA = c.RetenerIVA;
                        nodoConcepto.TasaIEPS = c.TasaIEPS;
                        nodoConcepto.TasaIVA = c.TasaIVA;
                        nodoConcepto.IVARET_TasaOCuota = c.TasaIvaRet;
                        nodoConcepto.ISRRET_TasaOCuota = c.TasaIsrRet;
                        nodoConcepto.TrasladarIEPS = c.TrasladarIEPS;
                        nodoConcepto.TrasladarIVA = c.TrasladarIVA;
                        nodoConcepto.UnidadMedida = c.UnidadMedida;
                        nodoConcepto.ValorUnitario = c.ValorUnitario;
                        nodoConcepto.idUnidadMedida = c.IdUnidadMedida;
                        nodoConcepto.idClaveProdServ = c.IdClaveProd;

                        nodoConcepto.TipoFactor = c.TasaOCuota;
                        nodoConcepto.FactorIEPS = c.FactorTrasIeps;
                        nodoConcepto.FactorIVARet = c.FactorRetIva;
                        nodoConcepto.FactorISRRet = c.FactorRetIsr;
                        // These CFD-level factors are overwritten by every concept, so the last
                        // concept of the last remission decides them.
                        oCFD.FactorIva = c.TasaOCuota;
                        oCFD.FactorIeps = c.FactorTrasIeps;

                        // An empty import, or "Exento" as the factor, becomes "0.00" in the node;
                        // otherwise the stored import is copied. IEPS follows the same rule with
                        // FactorTrasIeps.
                        if (c.ImporteIvaTras != "")
                        {
                            if(c.TasaOCuota == "Exento")
                                nodoConcepto.IVATRAS_Importe = "0.00";
                            else
                            nodoConcepto.IVATRAS_Importe = c.ImporteIvaTras;
                        }
                        else{
                            nodoConcepto.IVATRAS_Importe = "0.00";
                        }
                        if (c.ImporteIepsTras != "")
                        {
                            if (c.FactorTrasIeps == "Exento")
                                nodoConcepto.IEPSTRAS_Importe = "0.00";
                            else
                            nodoConcepto.IEPSTRAS_Importe = c.ImporteIepsTras;
                        }
                        else
                        {
                            nodoConcepto.IEPSTRAS_Importe = "0.00";
                        }
                        // Retention imports only turn an empty value into "0.00"; there is no
                        // exempt case for them.
                        if (c.ImporteIvaRet != "")
                        {
                            nodoConcepto.IVARET_Importe = c.ImporteIvaRet;
                        }
                        else
                        {
                            nodoConcepto.IVARET_Importe = "0.00";
                        }
                        if (c.ImporteIsrRet != "")
                        {
                            nodoConcepto.ISRRET_Importe = c.ImporteIsrRet;
                        }
                        else
                        {
                            nodoConcepto.ISRRET_Importe = "0.00";
                        }
                       
                        totalConDescuento = totalConDescuento + (decimal.Parse(c.Descuento));
                        
                        oCFD.Conceptos.Add(nodoConcepto);
                    }
                    //Se genera el Nodo Impuestos Retenidos Totales
                    foreach (RemisionesImpuestosRetenciones ir in r.Impuestos.Retenciones)
                    {
                        nodoRetenciones = new CFDImpuestosRetenciones();
                        nodoRetenciones.Impuesto = ir.Impuesto;
                        nodoRetenciones.Importe = ir.Importe;
                        nodoRetenciones.Tasa = ir.Tasa;
                        nodoRetenciones.IVARET_Importe = "0.00";
                        nodoRetenciones.ISRRET_Importe = "0.00";

                        if (ir.Impuesto == "IVA")
                        {
                            if (ir.Importe != "")
                            {
                                nodoRetenciones.IVARET_Importe = ir.Importe;
                            }
                            else
                            {
                                nodoRetenciones.IVARET_Importe = "0.00";
                            }
                        }
                       

                        if (ir.Impuesto == "ISR")
                        {
                            if (ir.Importe != "")
                            {
                                nodoRetenciones.ISRRET_Importe = ir.Importe;
                            }
                            else
                            {
                                nodoRetenciones.ISRRET_Importe = "0.00";
                            }
                        }

                        
                        ivaRetenido = ivaRetenido + decimal.Parse(ir.Importe);
                        oCFD.Impuestos.Retenciones.Add(nodoRetenciones);
                    }
                    //Se genera el Nodo Impuestos Trasladados Totales
                    foreach (RemisionesImpuestosTraslados it in r.Impuestos.Traslados)
                    {
                        nodoTraslados = new CFDImpuestosTraslados();
                        nodoTraslados.Impuesto = it.Impuesto;
                        nodoTraslados.Importe = it.Importe;
                        nodoTraslados.Tasa = it.Tasa;
                        nodoTraslados.IVATRAS_Importe = "0.00";
                        nodoTraslados.IEPSTRAS_Importe = "0.00";

                        nodoTraslados.TasaOCuota = it.TasaOCuota;
                        nodoTraslados.FactorIepsTras = it.FactorTrasIeps;
                        if (it.Impuesto == "IVA")
                        {
                            if (it.Importe != "")
                            {
                                if (it.TasaOCuota == "Exento")
                                {
                                    nodoTraslados.IVATRAS_Importe = "0.00";
                                    it.Importe = "0.00";
                                    nodoTraslados.Importe = "0.00";
                                }
                                else
                                    nodoTraslados.IVATRAS_Importe = it.Importe;
                            }
                            else
                            {
                                nodoTraslados.IVATRAS_Importe = "0.00";
                            }
                        }

                        if (it.Impuesto == "IEPS")
                        {
                            if (it.Importe != "")
                            {
                                if (it.FactorTrasIeps == "Exento")
                                {
                                    nodoTraslados.IEPSTRAS_Importe = "0.00";
                                    it.Importe = "0.00";
                                    nodoTraslados.Importe = "0.00";
                                }
                                else
                                    nodoTraslados.IEPSTRAS_Importe = it.Importe;
                            }
                            else
                            {
                                nodoTraslados.IEPSTRAS_Importe = "0.00";
                            }
                        }

                        // ivaTrasladado sums IEPS lines as well as IVA lines: IVA 16.00 plus IEPS
                        // 8.00 gives TotalImpuestosTrasladados 24.00.
                        ivaTrasladado = ivaTrasladado + (decimal.Parse(it.Importe));
                        oCFD.Impuestos.Traslados.Add(nodoTraslados);
                    }
                    // The associate is reloaded for each remission, and its regime and CFDI use
                    // are then overwritten from that remission's receptor.
                    oAsociado.Consultar(cnx);

                    oAsociado.RegimenFiscal = r.Receptor.RegimenFiscal;
                    oAsociado.UsoCFDi = r.Receptor.UsoCFDI;

                    //Si alguna remision ya esta facturada no se permite generar de nuevo
                    if (r.EstaFacturado == "1")
                    {
                        // An invoiced remission passes only if its original CFD's receptor was the
                        // public-general RFC and its CFD has no receptor RFC; otherwise the whole
                        // generation stops with the message naming the folio and RFC. The single |
                        // evaluates both sides.
                        if (r.CFDOriginal.Receptor.RFC != DAVariablesSistema.RFCPublicoGeneralNacional | r.CFD.Receptor.RFC != string.Empty)
                        {
                            throw new Exception(string.Format("La remision/ticket {0}, ya se encuentra facturada en el folio {1} del RFC {2}", r.ClaveUnica,r.CFDOriginal.Serie + r.CFDOriginal.Folio, r.CFDOriginal.Receptor.RFC));
                        }
                    }


                }

                //Indica si se genera uan factura de prueba de facturacion electronica.
                string esTimbrePrueba = DAUtileriasSQL.ObtenerParametro(cnx, cCompania, cSucursal, "TimbraPrueba");

                // decimal.ToString keeps the scale of the summed values, so two-place inputs give
                // two-place totals.
                oCFD.Impuestos.TotalImpuestosRetenidos = ivaRetenido.ToString(); //Factura Electronica 3.3
                oCFD.Impuestos.TotalImpuestosTrasladados = ivaTrasladado.ToString(); // Factura Electronica 3.3

                oCFD.TipoTransaccion = TiposTransaccion.Ingreso;
                oCFD.TipoFacturacion = tipoFacturacion;
                oCFD.IdEstatus = "1";
                // Only the parameter value "1" turns on test stamping; anything else, including an
                // empty value, means false.
                oCFD.EsTimbrePrueba = esTimbrePrueba == "1" ? true : false;

                
                // The date comes from the database server, not from the local clock.
                oCFD.Fecha = DAUtileriasSQL.ObtenerFechaServidor(cnx);
                oCFD.idRegimen = this.idRegimen;
                oCFD.UsoCFDI = this.idUsoCFDI;
                oCFD.Moneda = this.Moneda;
                oCFD.IdMoneda = this.IdMoneda;
                oCFD.TipoCambio = this.TipoCambio;
                oCFD.FormaDePago = idFormaDePago;
                oCFD.CondicionesDePago = idCondicionesDePago;
                oCFD.MetodoDePago = idMetodoDePago;
               
                
                oCFD.Descuento = descuento.ToString();
                
                //Folios
                oCFD.EsNotaCredito = (!esNotaCredito) ? "0" : "1";
                oCFD.PagoEnParcialiades = "1";
                
                // esNotaCredito sets both the EsNotaCredito flag and the comprobante type; the
                // rest of the CFD is built the same way for both kinds.
                oCFD.TipoComprobante = (!esNotaCredito) ? TiposComprobantes.Factura : TiposComprobantes.NotaCredito;
                oCFD.SubTotal = subTotalDeFactura.ToString();
                oCFD.Total = totalFactura.ToString();
                // Exportacion, Periodicidad, Meses and Anio come from this instance, not from the
                // remissions in the list.
                oCFD.Exportacion = Exportacion;

                //CFDI 33- Recibos de Nómina 
                oCFD.Periodicidad = Periodicidad;
                oCFD.Meses = Meses;
                oCFD.Anio = Anio;

                // PAC must parse as an integer, or generation stops with its own message.
                String vPAC = DAUtileriasSQL.ObtenerParametro(cnx, cCompania, cSucursal, "PAC");
               
                try
                {
                    int.Parse(vPAC.ToString());
                }
                catch
                {
                    throw new Exception("El Valor del Parametro PAC debe ser numerico");
                }

                // Maps 2 to version "2.2" and 3 to "3.3". Any other number throws with the value,
                // and a non-numeric value throws from int.Parse; both end with a null result.
                String VersionDefault = DAUtileriasSQL.ObtenerParametro(cnx, cCompania, cSucursal, "VersionDefaultCFD");
               
                if (int.Parse(VersionDefault) == 2)
                {
                    oCFD.Version = "2.2";
                }
                else if (int.Parse(VersionDefault) == 3)
                {
                    oCFD.Version = "3.3";
                }
                else
                {
                    throw new Exception("El Valor de VersionDefaultCFD no es valido: " + VersionDefault);
                }

                // The pending balance starts at the full summed total.
                oCFD.SaldoPendiente = totalFactura.ToString();
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                // Null tells GeneraCFD and GeneraNotaCredito that generation failed; the reason is
                // in MensajesSistema.
                oCFD = null;
            }


            return oCFD;
        }

        /// <summary>
        /// Generates an invoice CFD from the list and reports success; oCFD is null on failure,
        /// because the initial new CFD() is replaced by the result.
        /// </summary>
        public bool GeneraCFD(DAConexion cnx, List<Remisiones> listaRemisiones,
                              string idDireccionFacturacion, string idDireccionEntrega, string idAsociado, out CFD oCFD, TiposFacturacion tipoFacturacion)
        {
            oCFD = new CFD();
            oCFD = this.GeneraComprobante(cnx, listaRemisiones, false, idAsociado, idDireccionFacturacion, idDireccionEntrega, tipoFacturacion);
            if (oCFD != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same as GeneraCFD with esNotaCredito set to true, which yields a credit-note
        /// comprobante.
        /// </summary>
        public bool GeneraNotaCredito(DAConexion cnx, List<Remisiones> listaRemisiones,
                                      string idDireccionFacturacion, string idDireccionEntrega, string idAsociado, out CFD oNotaCredito, TiposFacturacion tipoFacturacion)
        {
            oNotaCredito = new CFD();

            oNotaCredito = this.GeneraComprobante(cnx, listaRemisiones, true, idAsociado, idDireccionFacturacion, idDireccionEntrega, tipoFacturacion);
            if (oNotaCredito != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Changes only the cancellation data and status, without the full Validar. It refuses when
        /// the stored row is already cancelled, so a cancelled remission cannot be uncancelled
        /// here. It also refuses when EstaCancelado is not 0/1, or when cancelling without a date
        /// or motive. Setting "0" clears FechaCancelacion and MotivoCancelacion before writing.
        /// </summary>
        public bool ModificarEstatusCancelado(DAConexion cnx, string idEstatus)
        {
            string cmd;
            bool hayTransaccion = false;
            bool b = false;

            mensajesSistema.Inicializar();
            // Reads the stored flag, not the one in memory, so the test reflects the database.
            if (DAUtileriasSQL.ExisteRegistro(cnx, "remisiones", "esta_cancelado = 1 and id_remision = " + DAUtileriasSQL.
                NumeroParaSQL(IdRemision)))
            {
                b = true;
                mensajesSistema.RegistrarMensaje("La remision ya esta cancelada");
            }
            if (DAUtileriasSIS.ObjectToString(EstaCancelado).Trim() != "0" &&
              DAUtileriasSIS.ObjectToString(EstaCancelado).Trim() != "1")
            {
                b = true;
                mensajesSistema.RegistrarMensaje("ÉstaCancelado debe ser 0 ó 1");
            }
            if (DAUtileriasSIS.ObjectToString(EstaCancelado).Trim() == "1")
            {
                if (FechaCancelacion == null)
                {
                    b = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Fecha de Cancelación");
                }
                // Trim needs a non-null motive; the "" default from Inicializar fails with the
                // message instead of throwing.
                if (this.MotivoCancelacion.Trim() == "")
                {
                    b = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Motivo de Cancelación");
                }
            }
            else
            {
                FechaCancelacion = null;
                MotivoCancelacion = "";

            }
            if (b)
            {
                return false;
            }
            //Actualizar
            try
            {
                hayTransaccion = cnx.BeginTransaction();

                // Writes SQL null when FechaCancelacion is null, which the branch above guarantees
                // for "0". The idEstatus argument replaces the status in the same statement.
                cmd =
@" update
  remisiones
set      esta_cancelado      = " + DAUtileriasSQL.NumeroParaSQL(this.EstaCancelado) +
@",           fecha_cancelacion   = " + (FechaCancelacion != null ? DAUtileriasSQL.FechaHoraParaSQL(FechaCancelacion.Value) : "null") +
@",           estatus             = " + DAUtileriasSQL.NumeroParaSQL(idEstatus) +
@",          motivo_cancelacion  = " + (DAUtileriasSQL.CadenaParaSQL(this.MotivoCancelacion)) +
@",           id_usr              = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) +
@",           f_m                 = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
@" where    id_remision         = " + DAUtileriasSQL.NumeroParaSQL(IdRemision);

                cnx.ExecuteNonQuery(cmd);

                if (hayTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (hayTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Updates only estatus, id_usr and f_m for the row matching both IdRemision and
        /// IdCompania. A missing row is reported before any transaction starts.
        /// </summary>
        public bool ModificarEstatus(DAConexion cnx, string idEstatus)
        {
            string cmd;
            bool hayTransaccion = false;
            bool b = false;

            mensajesSistema.Inicializar();
            if (!DAUtileriasSQL.ExisteRegistro(cnx, "remisiones", "id_remision = " + DAUtileriasSQL.NumeroParaSQL(IdRemision) +
                " and id_compania= " + DAUtileriasSQL.NumeroParaSQL(IdCompania)))
            {
                b = true;
                mensajesSistema.RegistrarMensaje("No existe registro");
            }

            if (b)
            {
                return false;
            }
            //Actualizar
            try
            {
                hayTransaccion = cnx.BeginTransaction();

                cmd =
@" update
  remisiones
set      estatus         = " + DAUtileriasSQL.NumeroParaSQL(idEstatus) +
@",           id_usr              = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) +
@",           f_m                 = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
@" where    id_remision              = " + DAUtileriasSQL.NumeroParaSQL(this.IdRemision) +
"and id_compania               = " + DAUtileriasSQL.NumeroParaSQL(this.IdCompania);

                cnx.ExecuteNonQuery(cmd);

                if (hayTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (hayTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Builds ClaveUnica from the company key padded to 3, the branch key padded to 4 ("00"
        /// when there is no branch), the last 7 characters of the associate key padded to 7, and
        /// Folio padded to 6, all upper-cased. Example: company "1", no branch, associate "1234",
        /// folio "57" give "00100000001234000057". Company, branch or folio values longer than
        /// their width are kept whole, so the key grows and Validar reports it as malformed.
        /// </summary>
        private void GenerarClaveUnica(DAConexion cnx)
        {
            string claveCompania = "";
            string claveSucursal = "";
            string claveAsociado = "";
            string numeroFolio = "";
            string cmd = "";
            //SE AGREGA EL FORMATEO DEL STRING AL ASIGNARLE SU VALOR AL 
            //MISMO PARA QUE SIEMPRE TENGA EL MISMO NUMERO DE CARACTERES,
            //POR EJEMPLO: LA COMPAÑIA SIEMPRE SERÁ DE 3 CARACTERES.
            char caracter = '0';
            string sucursalFolio = "";
            cmd = "select clave_compania from companias where id_compania = " + DAUtileriasSQL.CadenaParaSQL(IdCompania);
            claveCompania = DAUtileriasSQL.EjecutarConsultaSQL(cnx, cmd);
            // Both null and empty mean no branch. Validar turns a blank id into null only after
            // this method has run, so "" can still arrive here.
            if (IdSucursal != "" && IdSucursal != null)
            {
                cmd = "select clave_sucursal from sucursales where id_compania = " + DAUtileriasSQL.CadenaParaSQL(IdCompania) + " and id_sucursal = " + DAUtileriasSQL.NumeroParaSQL(IdSucursal);
                claveSucursal = DAUtileriasSQL.EjecutarConsultaSQL(cnx, cmd);
            }
            else
            {
                claveSucursal = "00";
            }
            cmd = "select clave_asociado from asociados where id_asociado = " + DAUtileriasSQL.CadenaParaSQL(IdAsociado);
            claveAsociado = DAUtileriasSQL.EjecutarConsultaSQL(cnx, cmd);
            // PadLeft only adds leading '0's and never shortens a longer value.
            claveCompania = claveCompania.PadLeft(3, caracter);
            claveSucursal = claveSucursal.PadLeft(4, caracter);
            claveAsociado = claveAsociado.PadLeft(7, caracter);
            numeroFolio = registro.Folio.PadLeft(6, caracter);
            // Taking the last 7 characters shortens an associate key longer than 7: "AB12345678"
            // becomes "2345678".
            int comp = claveAsociado.Length;
            sucursalFolio = claveAsociado.Substring(comp - 7, 7);
            // Upper-casing affects any letters in the keys: associate "ab12" becomes "000AB12" in
            // the key.
            this.ClaveUnica = (claveCompania + claveSucursal + sucursalFolio + numeroFolio).ToUpper();
        }

    }
}
