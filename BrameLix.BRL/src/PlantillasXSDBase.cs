using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Data;
using System.Collections.Generic;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    /// <summary>
    /// Obtiene listas de registros de la tabla PLANTILLAS_XSD_BASE.
    /// </summary>
    public class PlantillasXSDBaseSelector
    {
        private String SQLBase
        {
            get
            {
                // with(nolock) reads without shared locks, so rows from uncommitted transactions
                // can appear in the result.
                string sqlBase =  " select " +
                                  "   t1.* " +
                                  " from " +
                                  "   plantillas_xsd_base t1 with(nolock) ";
                return sqlBase;
            }
        }

        /// <summary>
        /// Fills a new list from the reader and closes the reader when done. An empty result gives
        /// an empty list, not null.
        /// </summary>
        private List<PlantillasXSDBase> CargarLista(DAConexion cnx, String cmdSQL)
        {
            PlantillasXSDBase registro;

            List<PlantillasXSDBase> lista = new List<PlantillasXSDBase>();

            using (System.Data.Common.DbDataReader dataReader = cnx.CrearDbDataReader(cmdSQL)) 
            {
                while (dataReader.Read())
                {
                    registro = new PlantillasXSDBase();

                    registro.Registro.IdPlantillaXSDBase = dataReader["id_plantilla_xsd_base"].ToString();                     
                    registro.Registro.Descripcion = dataReader["descripcion"].ToString();
                    // Casts the stored integer straight to the enum; a null column makes this
                    // throw and the whole list is lost.
                    registro.Registro.TipoPlantilla = (TiposPlantillasXSD)dataReader["tipo_plantilla"];
                    registro.Registro.CadenaXSD = dataReader["cadena_xsd"].ToString();
                    registro.Registro.IdUsr = dataReader["id_usr"].ToString();
                    // f_r and f_m must not be null, or the cast throws.
                    registro.Registro.FR = (DateTime)dataReader["f_r"];
                    registro.Registro.FM = (DateTime)dataReader["f_m"];
                    lista.Add(registro);
                }
            }

            return lista;

        }

        public List<PlantillasXSDBase> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }

        public List<PlantillasXSDBase> ObtenerLista(DAConexion cnx, String IdPlantillaXSDBase)
        {
            string cmdSQL = this.SQLBase + " where " + 
                             " t1.id_plantilla_xsd_base = " + DAUtileriasSQL.NumeroParaSQL(IdPlantillaXSDBase);
            return CargarLista(cnx, cmdSQL);
        }

        public List<PlantillasXSDBase> ObtenerLista(DAConexion cnx, TiposPlantillasXSD tipoPlantillaXSD)
        {
            string cmdSQL = this.SQLBase + " where " +
                             " t1.tipo_plantilla = " + ((int)tipoPlantillaXSD).ToString();
            return CargarLista(cnx, cmdSQL);
        }

    }

    /// <summary>
    /// Clase que encapsula al registro de la tabla PLANTILLAS_XSD_BASE.
    /// </summary>
    public class PlantillasXSDBase
    {
        private RegistroDatos registro;
        private DAMensajesSistema mensajesSistema;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PlantillasXSDBase()
        {
            // Both members are created here so properties and MensajesSistema are never null on a
            // new object.
            this.registro = new RegistroDatos();
            this.mensajesSistema = new DAMensajesSistema();
        }

/// <summary>
        /// Id de la Plantilla XSD
        /// </summary>
        public String IdPlantillaXSDBase
        {
            get { return this.registro.IdPlantillaXSDBase; }
            set { this.registro.IdPlantillaXSDBase = value; }
        }

        /// <summary>
        /// Descripción de la Plantilla
        /// </summary>
        public String Descripcion
        {
            get { return this.registro.Descripcion; }
            set { this.registro.Descripcion = value; }
        }

        /// <summary>
        /// Enumerador del tipo de Plantilla
        /// </summary>
        public TiposPlantillasXSD? TipoPlantilla
        {
            get { return this.registro.TipoPlantilla; }
            set { this.registro.TipoPlantilla = value; }
        }

        /// <summary>
        /// Lista de Plantillas XML
        /// </summary>
        public List<PlantillaXML> PlantillasXML
        {
            get { return this.registro.PlantillasXML; }
            set { this.registro.PlantillasXML = value; }
        }

        /// <summary>
        /// Cadena XSD
        /// </summary>
        public String CadenaXSD
        {
            get { return this.registro.CadenaXSD; }
            set { this.registro.CadenaXSD = value; }
        }

        /// <summary>
        /// Id del usuario que hizo la última actualización a este registro
        /// </summary>
        public String IdUsr
        {
            // IdUsr, FR and FM are read-only here; they come from the database or from the initial
            // values and are set by Insertar and Modificar on the database side only.
            get { return this.registro.IdUsr; }
        }

        /// <summary>
        /// Fecha original de alta del registro.
        /// </summary>
        public DateTime FR
        {
            get { return this.registro.FR; }
        }

        /// <summary>
        /// Fecha de última modificación del registro.
        /// </summary>
        public DateTime FM
        {
            get { return this.registro.FM; }
        }

        /// <summary>
        /// Submiembro que contiene los datos de la tabla.
        /// </summary>
        internal RegistroDatos Registro
        {
            get { return this.registro; }
        }

        /// <summary>
        /// Objeto con la lista de errores que ocurrieron al ejecutar un método de esta clase.
        /// </summary>
        public DAMensajesSistema MensajesSistema
        {
            get { return this.mensajesSistema; }
        }

        /// <summary>
        /// Inicializa los datos del registro, para el caso en que el objeto vaya a utilizarse para un alta.
        /// </summary> 
        public void Inicializar()
        {
            // Also clears the messages, so an object reused for a new insert carries no errors
            // from a previous operation.
            this.registro.Inicializar();
            this.mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Valida la información del registro, antes de ejecutar operaciones de base de datos.
        /// </summary>
        /// <param name="cnx">Conexión a la base de datos.</param> 
        /// <param name="tipoAfectacionBD">Enumeración que describe el tipo de operación que se realizará sobre la base de datos.</param> 
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            // Collects every failure instead of returning at the first one, so the caller receives
            // all messages together in MensajesSistema.
            bool tieneErrores = false;

            // Clears messages from earlier calls so the count check further down only sees this
            // validation.
            this.mensajesSistema.Inicializar();

            try
            {
                // Runs for every operation, including Borrar, so a delete with a non-numeric id
                // stops here before touching the database. The parsed value is discarded; only
                // success or failure matters.
                int _id_ = Int32.Parse(this.IdPlantillaXSDBase);
            }
            catch
            {
                tieneErrores = true;
                this.mensajesSistema.RegistrarMensaje("Id Plantilla debe ser numérico");
            }

            // Borrar skips the field and schema checks: only the numeric id is required to delete.
            if ((tipoAfectacionBD == TipoAfectacionBD.Insertar) || (tipoAfectacionBD == TipoAfectacionBD.Modificar))
            {
                if (DAUtileriasSIS.ObjectToString(this.Descripcion).Trim() == String.Empty)
                {
                    tieneErrores = true;
                    this.mensajesSistema.RegistrarMensaje("Debe especificar la Descripción");
                }

                if (this.TipoPlantilla == null)
                {
                    tieneErrores = true;
                    this.mensajesSistema.RegistrarMensaje("Debe especificar el Tipo de Plantilla");
                }

                if (DAUtileriasSIS.ObjectToString(this.CadenaXSD).Trim() == String.Empty)
                {
                    tieneErrores = true;
                    this.mensajesSistema.RegistrarMensaje("Debe especificar la Cadena XSD");
                }

                // Runs even when the empty-text check above has already failed: an empty or blank
                // CadenaXSD then also gets a parse error from XmlSchema.Read, so the caller sees
                // two messages for one missing field.
                try
                {
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    // XmlSchema.Read reports problems to SchemaValidationHandler instead of
                    // throwing, and Compile on the set does the same through the set's own event,
                    // so errors can arrive either as messages in the list or as an exception
                    // caught below.
                    XmlSchema schema = XmlSchema.Read(XmlReader.Create(new StringReader(this.CadenaXSD), readerSettings), SchemaValidationHandler);
                    XmlSchemaSet schemaSet = new XmlSchemaSet();
                    schemaSet.Add(schema);
                    schemaSet.Compile();

                    // The count covers every message registered since Validar started, including
                    // the empty-field messages above, not only schema errors. This only sets
                    // tieneErrores again; it never clears it.
                    if (mensajesSistema.ListaMensajes.Count > 0)
                    {
                        tieneErrores = true;
                    }

                }
                catch (Exception exception)
                {
                    tieneErrores = true;
                    this.mensajesSistema.RegistrarMensaje(exception.Message);
                }

            }

            return !tieneErrores;

        }

        /// <summary>
        /// Responde al evento de error en la validación de la cadena XSD
        /// </summary>
        /// <param name="sender">Elemento que disparó el evento.</param>
        /// <param name="args">Argumentos del evento.</param>
        private void SchemaValidationHandler(object sender, ValidationEventArgs args)
        {
            // Adds the message to the same list Validar inspects after compiling, which is how
            // warnings and errors from reading make validation fail.
            this.mensajesSistema.RegistrarMensaje(args.Message);
        }

        /// <summary>
        /// Inserta el registro en la tabla PLANTILLAS_XSD_BASE
        /// </summary> 
        /// <param name="cnx">Conexión a la base de datos.</param>
        public bool Insertar(DAConexion cnx)
        {
            string sql;
            bool transaccionIniciada = false;

            //Si el ID no es numérico...
            try
            {
                // A non-numeric or empty id means the record is new, so a fresh id is taken as the
                // current maximum plus one before validation. A numeric id is kept as is, and the
                // insert then fails if it already exists.
                int _id_ = Int32.Parse(this.IdPlantillaXSDBase);
            }
            catch
            {
                //...asignar ID con el valor máximo existente más 1
                this.IdPlantillaXSDBase = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_plantilla_xsd_base", "plantillas_xsd_base").ToString();
            }


            //Validar la operación que se va a realizar
            if (!this.Validar(cnx, TipoAfectacionBD.Insertar))
            {
                return false;
            }

            try
            {
                // BeginTransaction returns whether this call opened the transaction. Commit and
                // rollback run only in that case, so when the caller already holds an open
                // transaction, the caller decides its outcome.
                transaccionIniciada = cnx.BeginTransaction();

                sql = " insert into plantillas_xsd_base " +
                      " (         " +
                      "    id_plantilla_xsd_base,         " +
                      "    descripcion,         " +
                      "    tipo_plantilla,         " +
                      "    cadena_xsd,         " +
                      "    id_usr,         " +
                      "    f_r,         " +
                      "    f_m) " +
                      " values( " +
                    DAUtileriasSQL.NumeroParaSQL(this.IdPlantillaXSDBase) + ",         " +
                    DAUtileriasSQL.CadenaParaSQL(this.Descripcion) + ",          " +
                    DAUtileriasSQL.NumeroParaSQL(((int)this.TipoPlantilla.Value).ToString()) + ",         " +
                    DAUtileriasSQL.CadenaParaSQL(this.CadenaXSD) + ",         " +
                    DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",         " +
                    DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ",         " +
                    DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

                cnx.ExecuteNonQuery(sql);

                if (transaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;

            }
            catch (Exception exception)
            {
                if (transaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(exception.Message);

                return false;
            }

        }

        /// <summary>
        /// Modifica el registro en la tabla PLANTILLAS_XSD_BASE
        /// </summary> 
        /// <param name="cnx">Conexión a la base de datos.</param>
        public bool Modificar(DAConexion cnx)
        {
            string sql;
            bool transaccionIniciada = false;

            //Validar la operación que se va a realizar
            if (!this.Validar(cnx, TipoAfectacionBD.Modificar))
            {
                return false;
            }

            try
            {
                transaccionIniciada = cnx.BeginTransaction();

                // The where clause only uses the id, so an id that does not exist updates no rows,
                // and the method still returns true.
                sql = " update " +
                      "   plantillas_xsd_base " +
                      " set " +
                      "    descripcion           = " + DAUtileriasSQL.CadenaParaSQL(this.Descripcion) + ",   " +
                      "    tipo_plantilla        = " + DAUtileriasSQL.NumeroParaSQL(((int)this.TipoPlantilla.Value).ToString()) + ",   " +
                      "    cadena_xsd            = " + DAUtileriasSQL.CadenaParaSQL(this.CadenaXSD) + ",  " +
                      "    id_usr                = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",   " +
                      "    f_m                   = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + 
                      " where " +
                      "    id_plantilla_xsd_base = " + DAUtileriasSQL.NumeroParaSQL(this.IdPlantillaXSDBase);

                cnx.ExecuteNonQuery(sql);

                if (transaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception exception)
            {
                if (transaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(exception.Message);

                return false;
            }

        }

        /// <summary>
        /// Borra un registro de la tabla PLANTILLAS_XSD_BASE
        /// </summary> 
        /// <param name="cnx">Conexión a la base de datos.</param> 
        public bool Borrar(DAConexion cnx)
        {
            string sql;
            bool transaccionIniciada = false;

            //Validar la operación que se va a realizar
            if (!this.Validar(cnx, TipoAfectacionBD.Borrar))
            {
                return false;
            }

            try
            {
                transaccionIniciada = cnx.BeginTransaction();

                // As with Modificar, deleting an id that is not present still reports success.
                sql = " delete " +
                      "   plantillas_xsd_base " +
                      " where " +
                      "    id_plantilla_xsd_base = " + DAUtileriasSQL.NumeroParaSQL(this.IdPlantillaXSDBase);

                cnx.ExecuteNonQuery(sql);

                if (transaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception exception)
            {
                if (transaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(exception.Message);

                return false;
            }

        }

        /// <summary>
        /// Consulta un registro de la tabla PLANTILLAS_XSD_BASE.
        /// </summary> 
        /// <param name="cnx">Conexión a la base de datos.</param> 
        public bool Consultar(DAConexion cnx)
        {
            string sql;
            DataTable dataTable;

            this.mensajesSistema.Inicializar();

            try
            {
                sql = " select " +
                      "   * " +
                      " from " +
                      "   plantillas_xsd_base with(nolock) " +
                      " where  " +
                      "   id_plantilla_xsd_base = " + DAUtileriasSQL.NumeroParaSQL(this.IdPlantillaXSDBase);


                // Any failure while reading or casting a column, for example a null f_r, is caught
                // below and reported as a message with false.
                dataTable = cnx.CrearDataTable(sql);

                // The loop reads at most the first row and returns; an empty result falls through
                // to the not-found message.
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    this.registro.IdPlantillaXSDBase = dataRow["id_plantilla_xsd_base"].ToString();
                    this.registro.Descripcion = dataRow["descripcion"].ToString();
                    this.registro.TipoPlantilla = (TiposPlantillasXSD)dataRow["tipo_plantilla"];
                    this.registro.CadenaXSD = dataRow["cadena_xsd"].ToString();
                    this.registro.IdUsr = dataRow["id_usr"].ToString();
                    this.registro.FR = (DateTime)dataRow["f_r"];
                    this.registro.FM = (DateTime)dataRow["f_m"];

                    return true;
                }

                this.mensajesSistema.RegistrarMensaje("No se encontró información en la tabla Plantillas XSD para Id Plantilla = " + this.IdPlantillaXSDBase);

                return false;
            }
            catch (Exception exception)
            {
                this.mensajesSistema.RegistrarMensaje(exception.Message);

                return false;
            }

        }

        /// <summary>
        /// Proporciona los atributos para la clase PLANTILLAS_XSD_BASE.
        /// </summary>
        public class RegistroDatos
        {

            /// <summary>
            /// Id de la Plantilla 
            /// </summary>
            public String IdPlantillaXSDBase;

            /// <summary>
            /// Descripción de la Plantilla
            /// </summary>
            public String Descripcion;

            /// <summary>
            /// Enumerador del tipo de Plantilla
            /// </summary>
            public TiposPlantillasXSD? TipoPlantilla;

            /// <summary>
            /// Lista de Plantillas XML
            /// </summary>
            public List<PlantillaXML> PlantillasXML;

            /// <summary>
            /// Cadena XSD 
            /// </summary>
            public String CadenaXSD;

            /// <summary>
            /// Id del usuario que hizo la última actualización a este registro
            /// </summary>
            public String IdUsr;

            /// <summary>
            /// Fecha original de alta del registro.
            /// </summary>
            public DateTime FR;

            /// <summary>
            /// Fecha de última modificación del registro.
            /// </summary>
            public DateTime FM;

            /// <summary>
            /// Constructor.
            /// </summary>
            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// Inicializa los datos del registro, para el caso en que el objeto vaya a utilizarse para un alta.
            /// </summary> 
            public void Inicializar()
            {
                this.IdPlantillaXSDBase = "";
                this.Descripcion = "";
                this.TipoPlantilla = null;
                this.CadenaXSD = "";
                this.IdUsr = "";
                // Placeholder dates so the non-nullable fields hold a value before the record is
                // loaded or saved.
                this.FR = new DateTime(1900, 1, 1);
                this.FM = new DateTime(1900, 1, 1);
                // Starts empty; the selector and Consultar never fill this list.
                this.PlantillasXML = new List<PlantillaXML>();
            }

        }

    }
}
