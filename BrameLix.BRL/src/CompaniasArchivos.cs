/*
 * Keeps one company's certificate files (KEY, CER, PFX) and RDLC report layouts in memory and
 * writes them to, or reads them from, the companias_archivos table, one row per id_compania. The
 * public properties are thin views over a RegistroDatos instance. Consultar fills that instance
 * from the database, and Insertar, Modificar and Borrar build SQL text from it. Each write first
 * calls Validar, which requires the company to exist in companias, and then runs inside a
 * transaction that this method commits or rolls back only when it opened it. Errors are not thrown
 * to the caller: they become text in MensajesSistema and a false return.
 */
using System;
using System.Data;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CompaniasArchivos
    {
        #region Constructor, Variables Privadas y Propiedades de la Entidad
        /// <summary>
        /// Plain field holder behind every public property. Consultar replaces the whole instance
        /// rather than editing it, so a reference taken earlier through Registro keeps the old
        /// values.
        /// </summary>
        public class RegistroDatos
        {
            /// <summary>
            /// Identificador de la compañía
            /// </summary>
            public string IdCompania;
            /// <summary>
            /// Archivo KEY de la compañía
            /// </summary>
            public byte[] ArchivoKEY;
            /// <summary>
            /// Archivo CER de la compañía
            /// </summary>
            public byte[] ArchivoCER;
            /// <summary>
            /// Archivo PFX de la compañía
            /// </summary>
            public byte[] ArchivoPFX;
            /// <summary>
            /// Formato RDLC personalizado a la compañía
            /// </summary>
            public byte[] FormatoRdlcV2;
            /// <summary>
            /// Stored in and read from the archivo_formato_factura_Rdlc column, while FormatoRdlcV2
            /// maps to formato_factura_v2. The field is spelled with a lower-case v, but the outer
            /// property is FormatoRdlcV3.
            /// </summary>
            public byte[] FormatoRdlcv3;
            /// <summary>
            /// Formato RDLC de remision
            /// </summary>
            public byte[] FormatoRdlcRemision;
            /// <summary>
            /// Identificador del usuario que registra los datos
            /// </summary>
            public string IdUsr;
            /// <summary>
            /// Fecha del registro
            /// </summary>
            public DateTime FR;
            /// <summary>
            /// Fecha de la última ocasión en que se editó el registro
            /// </summary>
            public DateTime FM;
            /// <summary>
            /// Constructor del la clase
            /// </summary>
            public RegistroDatos()
            {
                Inicializar();
            }
            /// <summary>
            /// Resets to empty strings and null byte arrays, with FR and FM set to the first day of
            /// 1900. So a freshly built or reset record shows that date until Consultar loads real
            /// timestamps.
            /// </summary>
            public void Inicializar()
            {
                IdCompania = "";
                ArchivoKEY = null;
                ArchivoCER = null;
                ArchivoPFX = null;
                FormatoRdlcV2 = null;
                FormatoRdlcv3 = null;
                FormatoRdlcRemision = null;
                IdUsr = "";
                FR = new DateTime(1900, 1, 1);
                FM = new DateTime(1900, 1, 1);
            }
        }
        /// <summary>
        /// Backing store for all entity properties. Consultar assigns a new object here for each
        /// row it reads.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Collects error text for the caller. Validar, Consultar and Inicializar clear it first.
        /// Insertar, Modificar and Borrar add the exception message when the SQL fails.
        /// </summary>
        private DAMensajesSistema mensajesSistema;        
        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public CompaniasArchivos()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }        
        /// <summary>
        /// Identificador de la compañía
        /// </summary>
        public string IdCompania
        {
            get { return registro.IdCompania; }
            set { registro.IdCompania = value; }
        }        
        /// <summary>
        /// Archivo KEY de la compañía
        /// </summary>
        public byte[] ArchivoKEY
        {
            get { return registro.ArchivoKEY; }
            set { registro.ArchivoKEY = value; }
        }        
        /// <summary>
        /// Archivo CER de la compañía
        /// </summary>
        public byte[] ArchivoCER
        {
            get { return registro.ArchivoCER; }
            set { registro.ArchivoCER = value; }
        }        
        /// <summary>
        /// Archivo PFX de la compañía
        /// </summary>
        public byte[] ArchivoPFX
        {
            get { return registro.ArchivoPFX; }
            set { registro.ArchivoPFX = value; }
        }        
        /// <summary>
        /// Formato RDLC personalizado a la compañía
        /// </summary>
        public byte[] FormatoRdlcV2
        {
            get { return registro.FormatoRdlcV2; }
            set { registro.FormatoRdlcV2 = value; }
        }
        public byte[] FormatoRdlcV3
        {
            get { return registro.FormatoRdlcv3; }
            set { registro.FormatoRdlcv3 = value; }
        }
        /// <summary>
        /// Formato RDLC de remision
        /// </summary>
        public byte[] FormatoRdlcRemision
        {
            get { return registro.FormatoRdlcRemision; }
            set { registro.FormatoRdlcRemision = value; }
        }
        /// <summary>
        /// Identificador del usuario que registra los datos
        /// </summary>
        public string IdUsr
        {
            // Read-only and filled only by Consultar. Insertar and Modificar write cnx.IdUsuario
            // to id_usr, not this value.
            get { return registro.IdUsr; }
        }
        
        /// <summary>
        /// Fecha del registro
        /// </summary>
        public DateTime FR
        {
            // Read-only. Insertar stamps f_r with DateTime.Now at the moment of writing, so this
            // shows 1900 until the row is read back with Consultar.
            get { return registro.FR; }
        }
        
        /// <summary>
        /// Fecha de la última ocasión en que se editó el registro
        /// </summary>
        public DateTime FM
        {
            // Read-only. Insertar and Modificar set f_m to DateTime.Now, so it only reflects the
            // database after a later Consultar.
            get { return registro.FM; }
        }
        /// <summary>
        /// Estructura interna donde se guardan los datos del registro
        /// </summary>
        internal RegistroDatos Registro
        {
            // Returns whatever instance is current. After Consultar reads a row, this is a
            // different object from the one returned before.
            get { return registro; }
        }
        /// <summary>
        /// Instancia del objeto encargado de guardar los mensajes de error o de información
        /// </summary>
        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }
        /// <summary>
        /// M&eacute;todo para reinicializar los valores de las propiedades de la instancia
        /// </summary>
        public void Inicializar()
        {
            // Clears both the entity values and any accumulated messages, so the instance can be
            // reused for another company.
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }
        #endregion            
        #region Manejo de la Entidad
        /// <summary>
        /// Método para validar los datos de la entidad
        /// </summary>
        /// <param name="cnx">Conexión a la Base de Datos</param>
        /// <param name="tipoAfectacionBD">Tipo de la operación ejecutada</param>
        /// <returns>Verdadero si no hay errores en los datos, falso en caso contrario</returns>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            // Clearing here means that, after a failed write, MensajesSistema holds only this
            // validation's message and not leftovers from earlier calls.
            mensajesSistema.Inicializar();
            bool error = false;
            try
            {
                // A false result is turned into an exception so that it lands in the same catch as
                // a failure of the lookup itself. Both cases give the one message below. The check
                // is the same whatever tipoAfectacionBD is.
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "companias", "id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania)))
                {
                    throw new Exception();
                }
            }
            catch
            {
                error = true;
                mensajesSistema.RegistrarMensaje("El valor de Id Compañía debe existir en la tabla Compañías");
            }
            return (!error);
        }        
        /// <summary>
        /// Adds the companias_archivos row for IdCompania. It returns false without touching the
        /// database when Validar fails, and false with the exception text when the insert fails.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            string cmd;
            bool iniciaTransaccion;
            iniciaTransaccion = false;
            if (!Validar(cnx, TipoAfectacionBD.Agregar))
            {
                return false;
            }
            try
            {
                //Si no se inicio una transaccion,  se inicia
                iniciaTransaccion = cnx.BeginTransaction();
                // Column order must match the value order: V2 goes to formato_factura_v2 and V3 to
                // archivo_formato_factura_Rdlc. Both f_r and f_m receive the same current time,
                // and id_usr comes from the connection's user.
                cmd =
                    " insert into companias_archivos ( " +
                    "\t\t\t\tid_compania, " +
                    "\t\t\t\tarchivo_KEY, " +
                    "\t\t\t\tarchivo_CER, " +
                    "\t\t\t\tarchivo_PFX, " +
                    "\t\t\t\tformato_factura_v2, " +
                    "\t\t\t\tarchivo_formato_factura_Rdlc,               archivo_formato_remision_RDLC, " +
                    "\t\t\t\tid_usr, " +
                    "\t\t\t\tf_r, " +
                    "\t\t\t\tf_m)  values(" +
                    "\t" + DAUtileriasSQL.NumeroParaSQL(IdCompania) + "," +
                    "\t\t\t" + DAUtileriasSQL.ByteArrayToString(ArchivoKEY) + ", " +
                    "\t\t\t" + DAUtileriasSQL.ByteArrayToString(ArchivoCER) + ", " +
                    "\t\t\t" + DAUtileriasSQL.ByteArrayToString(ArchivoPFX) + ", " +
                    "\t\t\t" + DAUtileriasSQL.ByteArrayToString(FormatoRdlcV2) + ", " +
                    "\t\t\t" + DAUtileriasSQL.ByteArrayToString(FormatoRdlcV3) + ", " +
                    "\t\t\t" + DAUtileriasSQL.ByteArrayToString(FormatoRdlcRemision) + ", " +
                    "\t\t\t" + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                    "\t\t\t" + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                    "\t\t\t" + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
                cnx.DbCommand.CommandText = cmd;
                cnx.DbCommand.ExecuteNonQuery();
                // Commits only when BeginTransaction reported that this call opened the
                // transaction. A transaction begun by the caller is left for the caller to finish.
                if (iniciaTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception e)
            {
                // Same rule as the commit: a rollback happens only for a transaction opened here.
                // An outer transaction stays open, and the caller sees only the false return and
                // the message.
                if (iniciaTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
        /// <summary>
        /// Every file column is overwritten from the current properties, so load the record with
        /// Consultar first if only one file should change. f_r is left untouched. If no row has
        /// this id_compania, the update affects nothing and the method still returns true.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            string cmd;
            bool iniciaTransaccion;            
            iniciaTransaccion = false;
            if (!Validar(cnx, TipoAfectacionBD.Modificar))
            {
                return false;
            }
            try
            {
                iniciaTransaccion = cnx.BeginTransaction();
                cmd = " update   companias_archivos" +
                    " set      archivo_KEY         = " + DAUtileriasSQL.ByteArrayToString(ArchivoKEY) + "," +
                    "          archivo_CER         = " + DAUtileriasSQL.ByteArrayToString(ArchivoCER) + "," +
                    "          archivo_PFX         = " + DAUtileriasSQL.ByteArrayToString(ArchivoPFX) + "," +
                    "          formato_factura_v2		= " + DAUtileriasSQL.ByteArrayToString(FormatoRdlcV2) + "," +
                    "          archivo_formato_factura_Rdlc		= " + DAUtileriasSQL.ByteArrayToString(FormatoRdlcV3) + "," +
                    "          archivo_formato_remision_RDLC		= " + DAUtileriasSQL.ByteArrayToString(FormatoRdlcRemision)+ "," +
                    "          id_usr              = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +                    
                    "          f_m                 = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                    " where    id_compania         = " + DAUtileriasSQL.NumeroParaSQL(IdCompania);
                cnx.DbCommand.CommandText = cmd;
                cnx.DbCommand.ExecuteNonQuery();
                if (iniciaTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception e)
            {
                //Solo hacemos el RollBack en caso de que el Commit no se haya efectuado
                if (iniciaTransaccion )
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }

        }
        /// <summary>
        /// Validar still demands that the company exist in companias, so rows for a company already
        /// removed from that table cannot be deleted through this method. Every companias_archivos
        /// row for the id is removed.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {
            string cmd;
            bool iniciaTransaccion;

            iniciaTransaccion = false;

            if (!Validar(cnx, TipoAfectacionBD.Borrar))
            {
                return false;
            }
            try
            {
                iniciaTransaccion = cnx.BeginTransaction();
                cmd = " delete from   companias_archivos where  id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania);
                cnx.DbCommand.CommandText = cmd;
                cnx.DbCommand.ExecuteNonQuery();
                if (iniciaTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception e)
            {
                if (iniciaTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
        /// <summary>
        /// Loads the row for IdCompania into a new RegistroDatos. It returns true even when no row
        /// matches, in which case the previous values, including IdCompania, remain.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {

            mensajesSistema.Inicializar();
            try
            {
                string cmdSQL;
                // with(nolock) is the SQL Server hint to read without shared locks, so the result
                // can include uncommitted changes from other connections.
                cmdSQL = " select   t1.* from     companias_archivos t1 with(nolock) " +
                    " where    id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania);
                DataTable registros = cnx.CrearDataTable(cmdSQL);
                // If several rows came back, each replaces the previous one and the last row read
                // wins.
                foreach (DataRow registroActual in registros.Rows)
                {
                    // Null file columns become null arrays. A null f_r or f_m would make the
                    // DateTime cast throw, which the catch turns into a false return with the
                    // message.
                    registro = new RegistroDatos()
                    {
                        IdCompania = registroActual["id_compania"].ToString(),
                        ArchivoKEY = (registroActual["archivo_KEY"] == DBNull.Value) ? null : (byte[])registroActual["archivo_KEY"],
                        ArchivoCER = (registroActual["archivo_CER"] == DBNull.Value) ? null : (byte[])registroActual["archivo_CER"],
                        ArchivoPFX = (registroActual["archivo_PFX"] == DBNull.Value) ? null : (byte[])registroActual["archivo_PFX"],
                        FormatoRdlcV2 = (registroActual["formato_factura_v2"] == DBNull.Value) ? null : (byte[])registroActual["formato_factura_v2"],
                        FormatoRdlcv3 = (registroActual["archivo_formato_factura_Rdlc"] == DBNull.Value) ? null : (byte[])registroActual["archivo_formato_factura_Rdlc"],
                        FormatoRdlcRemision = (registroActual["archivo_formato_remision_RDLC"] == DBNull.Value) ? null : (byte[])registroActual["archivo_formato_remision_RDLC"],                        
                        IdUsr = registroActual["id_usr"].ToString(),
                        FR = (DateTime)registroActual["f_r"],
                        FM = (DateTime)registroActual["f_m"]
                    };
                }
                return true;
            }
            catch (Exception e)
            {
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }        
        #endregion        
    }  
}
