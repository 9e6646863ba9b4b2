/*
 * Holds the receiver data of one remision, the name and address block tied to an id_remision, and
 * moves it between the object and the remisiones_receptor table. Every property reads and writes
 * one RegistroDatos instance, so the public properties, the internal Registro accessor and the
 * database methods all share that single record. Insertar, Modificar and Borrar each run Validar
 * first and build SQL only when it passes, while Consultar fills the record from the row with the
 * current IdRemision. Caught failures are recorded in MensajesSistema and signalled by a false
 * return rather than rethrown, so callers read the messages after a false result.
 */
using System;
using Registra = System.Data.Common;
using System.Data;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class RemisionesReceptor
    {
        #region "Variables Miembro"

        /// <summary>
        /// Backing record for every field property; Inicializar resets it and Consultar overwrites
        /// it from the database.
        /// </summary>
        RegistroDatos registro;

        /// <summary>
        /// Collects validation and database error messages; Validar and Consultar clear it when
        /// they start, while Insertar, Modificar and Borrar clear it only through their call to
        /// Validar.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        #endregion

        #region "Constructores"

        /// <summary>
        /// Starts with an empty record, whose strings are all "" and whose dates are the current
        /// time, and with an empty message list.
        /// </summary>
        public RemisionesReceptor()
        {
            registro = new RegistroDatos();

            mensajesSistema = new DAMensajesSistema();
        }

        #endregion

        #region "Campos"
        /// <summary>
        /// Most setters are internal, so code outside this assembly can read these fields but not
        /// assign them; RegimenFiscal and UsoCFDI below are the exceptions with public setters.
        /// </summary>
        public string IdRemision
        {
            get { return registro.IdRemision; }

            // IdRemision is the key for every query in this class and always goes through
            // NumeroParaSQL, so it is written into the SQL as a number.
            internal set { registro.IdRemision = value; }
        }

        public string RFC
        {
            get { return registro.RFC; }

            // Spaces and hyphens are removed before storing, e.g. "AB C-12" is kept as "ABC12", so
            // Validar and the SQL both see the compact form; a null value throws here at Replace.
            internal set { registro.RFC = value.Replace(" ", "").Replace("-", ""); }
        }

        public string Nombre
        {
            get { return registro.Nombre; }

            internal set { registro.Nombre = value; }
        }

        public string Calle
        {
            get { return registro.Calle; }

            internal set { registro.Calle = value; }
        }

        public string NumeroExterior
        {
            get { return registro.NumeroExterior; }

            internal set { registro.NumeroExterior = value; }
        }

        public string NumeroInterior
        {
            get { return registro.NumeroInterior; }

            internal set { registro.NumeroInterior = value; }
        }

        public string Colonia
        {
            get { return registro.Colonia; }

            internal set { registro.Colonia = value; }
        }

        public string Localidad
        {
            get { return registro.Localidad; }

            internal set { registro.Localidad = value; }
        }

        public string Referencia
        {
            get { return registro.Referencia; }

            internal set { registro.Referencia = value; }
        }

        public string Municipio
        {
            get { return registro.Municipio; }

            internal set { registro.Municipio = value; }
        }

        public string Estado
        {
            get { return registro.Estado; }

            internal set { registro.Estado = value; }
        }

        public string Pais
        {
            get { return registro.Pais; }

            internal set { registro.Pais = value; }
        }

        public string CodigoPostal
        {
            get { return registro.CodigoPostal; }

            internal set { registro.CodigoPostal = value; }
        }

        /// <summary>
        /// Public setter, unlike the address fields, so this value can be assigned from outside the
        /// assembly.
        /// </summary>
        public string RegimenFiscal
        {
            get { return registro.RegimenFiscal; }

            set { registro.RegimenFiscal = value; }
        }

        public string UsoCFDI
        {
            get { return registro.UsoCFDI; }

            set { registro.UsoCFDI = value; }
        }

        /// <summary>
        /// IdUsr, FR and FM have no setters: they change only through Inicializar or Consultar, and
        /// Insertar and Modificar write the connection's user and the current time to the table
        /// instead of these values.
        /// </summary>
        public string IdUsr
        {
            get { return registro.IdUsr; }
        }

        public DateTime FR
        {
            get { return registro.FR; }
        }

        public DateTime FM
        {
            get { return registro.FM; }
        }

        /// <summary>
        /// Gives code in this assembly direct access to the record fields, which skips the RFC
        /// cleanup done by the property setter.
        /// </summary>
        internal RegistroDatos Registro
        {
            get { return registro; }
        }


        #endregion

        #region "Propiedades"

        /// <summary>
        /// Lets callers read why the last Validar, Insertar, Modificar, Borrar or Consultar
        /// returned false.
        /// </summary>
        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }


        #endregion

        #region "Metodos Publicos"

        /// <summary>
        /// Resets both the record and the messages so the same object can be reused for another
        /// remision.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();

            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Returns true only when no check failed; each failing check adds its own message instead
        /// of stopping, so one call can report several problems at once.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            // Se inicializa la variable de mensajes

            mensajesSistema.Inicializar();

            // Se crea variable bandera de error

            bool e = false;

            // A missing remisiones row and any exception from the lookup both end in the catch
            // below, so either case produces the same "does not exist" message.
            try
            {
                // Se verifica que el IdRemision exista en la tabla de Remisiones
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "remisiones", "id_remision = " + DAUtileriasSQL.NumeroParaSQL(this.IdRemision)))
                {
                    throw new SystemException();
                }
            }
            catch
            {
                e = true;

                mensajesSistema.RegistrarMensaje("IdRemision no existe en la tabla Remisiones");
            }

            // Se realizan las validaciones en caso de que el tipo de afectacion a la BD
            // sea alta o modificacion

            if (tipoAfectacionBD == TipoAfectacionBD.Alta || tipoAfectacionBD == TipoAfectacionBD.Modificacion)
            {
                // Se verifica que el formato del RFC sea valido

                if (!DAUtileriasSIS.RFCEsValido(this.RFC))
                {
                    // The RFC must pass RFCEsValido in the compact form left by the property
                    // setter, without spaces or hyphens.
                    e = true;

                    mensajesSistema.RegistrarMensaje("El formato del RFC no es válido");
                }

                // Se verifica el campo Nombre

                if (DAUtileriasSIS.ObjectToString(this.Nombre).Trim() == "")
                {
                    // Nombre, Calle, Municipio, Estado, Pais, CodigoPostal, RegimenFiscal and
                    // UsoCFDI are required, and a value of only whitespace counts as missing;
                    // NumeroExterior, NumeroInterior, Colonia, Localidad and Referencia are not
                    // checked and may stay empty.
                    e = true;

                    mensajesSistema.RegistrarMensaje("Debe especifiar el Nombre");
                }

                // Se verifica el campo Calle

                if (DAUtileriasSIS.ObjectToString(this.Calle).Trim() == "")
                {
                    e = true;

                    mensajesSistema.RegistrarMensaje("Debe especificar la Calle");
                }

                // Se verifica el campo Municipio 

                if (DAUtileriasSIS.ObjectToString(this.Municipio).Trim() == "")
                {
                    e = true;

                    mensajesSistema.RegistrarMensaje("Debe especificar el Municipio");
                }

                // Se verifica el campo Estado

                if (DAUtileriasSIS.ObjectToString(this.Estado).Trim() == "")
                {
                    e = true;

                    mensajesSistema.RegistrarMensaje("Debe especificar el Estado");
                }

                // Se verifica el campos Pais

                if (DAUtileriasSIS.ObjectToString(this.Pais).Trim() == "")
                {
                    e = true;

                    mensajesSistema.RegistrarMensaje("Debe especificar el País");
                }

                // Se verifica el Codigo Postal

                if (DAUtileriasSIS.ObjectToString(this.CodigoPostal).Trim() == "")
                {
                    e = true;

                    mensajesSistema.RegistrarMensaje("Debe especificar el Código Postal");
                }

                // Se verifica el RegimenFiscal

                if (DAUtileriasSIS.ObjectToString(this.RegimenFiscal).Trim() == "")
                {
                    e = true;

                    mensajesSistema.RegistrarMensaje("Debe especificar el Régimen Fiscal");
                }

                // Se verifica el Uso del CFDI

                if (DAUtileriasSIS.ObjectToString(this.UsoCFDI).Trim() == "")
                {
                    e = true;

                    mensajesSistema.RegistrarMensaje("Debe especificar el Uso CFDI");
                }
            }

            // For Baja only the existence check applies, so e reflects just that test; for Alta
            // and Modificacion it is true when any of the nine field checks or the existence check
            // failed.
            return !e;
        }

        /// <summary>
        /// Validates as Alta, then inserts one row inside a transaction; returns false with
        /// messages when validation or the insert fails.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            // Se declaran variables

            string sql;

            // Records whether this call opened the transaction; commit and rollback below are
            // issued only when BeginTransaction returned true here, and otherwise neither is
            // issued by this method.
            bool TransaccionIniciada = false;

            // Se ejecuta Rutina de Validacion e falla

            if (!Validar(cnx, TipoAfectacionBD.Alta))
            {
                return false;
            }

            // Se ejecuta el comando sql

            try
            {
                TransaccionIniciada = cnx.BeginTransaction();

                // id_usr comes from the connection's IdUsuario, and f_r and f_m are both set from
                // DateTime.Now, so the record's own IdUsr, FR and FM are never written.
                sql = " insert into remisiones_receptor " +
                      " (" +
                      "            id_remision," +
                      "            rfc," +
                      "            nombre," +
                      "            calle," +
                      "            numero_exterior," +
                      "            numero_interior," +
                      "            colonia," +
                      "            localidad," +
                      "            referencia," +
                      "            municipio," +
                      "            estado," +
                      "            pais," +
                      "            codigo_postal," +
                      "            regimen_fiscal, " +
                      "            uso_cfdi, " +
                      "            id_usr," +
                      "            f_r," +
                      "            f_m" +
                      " ) values(" +
                      DAUtileriasSQL.NumeroParaSQL(this.IdRemision) + ", " +
                      "        " + DAUtileriasSQL.CadenaParaSQL(this.RFC) + ", " +
                      "        " + DAUtileriasSQL.CadenaParaSQL(this.Nombre) + ", " +
                      "        " + DAUtileriasSQL.CadenaParaSQL(this.Calle) + ", " +
                      "        " + DAUtileriasSQL.CadenaParaSQL(this.NumeroExterior) + ", " +
                      "        " + DAUtileriasSQL.CadenaParaSQL(this.NumeroInterior) + ", " +
                      "        " + DAUtileriasSQL.CadenaParaSQL(this.Colonia) + ", " +
                      "        " + DAUtileriasSQL.CadenaParaSQL(this.Localidad) + ", " +
                      "        " + DAUtileriasSQL.CadenaParaSQL(this.Referencia) + ", " +
                      "        " + DAUtileriasSQL.CadenaParaSQL(this.Municipio) + ", " +
                      "        " + DAUtileriasSQL.CadenaParaSQL(this.Estado) + ", " +
                      "        " + DAUtileriasSQL.CadenaParaSQL(this.Pais) + ", " +
                      "        " + DAUtileriasSQL.CadenaParaSQL(this.CodigoPostal) + ", " +
                      "        " + DAUtileriasSQL.CadenaParaSQL(this.RegimenFiscal) + ", " +
                      "        " + DAUtileriasSQL.CadenaParaSQL(this.UsoCFDI) + ", " +
                      "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ", " +
                      "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ", " +
                      "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                      ")";

                // The statement runs on the connection's shared DbCommand, whose CommandText is
                // replaced for each call.
                cnx.DbCommand.CommandText = sql;

                cnx.DbCommand.ExecuteNonQuery();

                if (TransaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                // On any exception the transaction opened by this call is rolled back and the
                // exception text becomes a system message.
                if (TransaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }

                mensajesSistema.RegistrarMensaje(ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Validates as Modificacion and rewrites every receptor column of the row matching
        /// IdRemision; f_r is not in the set list, so the creation stamp stays, while id_usr and
        /// f_m take the current user and time.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            // Se declaran variables

            string sql;

            bool TransaccionIniciada = false;

            // Se ejecuta Rutina de Validacion e falla

            if (!Validar(cnx, TipoAfectacionBD.Modificacion))
            {
                return false;
            }

            // Se ejecuta el comando sql
            try
            {
                TransaccionIniciada = cnx.BeginTransaction();

                sql = " update " +
                      "   remisiones_receptor set " +
                      "      rfc              = " + DAUtileriasSQL.CadenaParaSQL(this.RFC) + ", " +
                      "      nombre           = " + DAUtileriasSQL.CadenaParaSQL(this.Nombre) + ", " +
                      "      calle            = " + DAUtileriasSQL.CadenaParaSQL(this.Calle) + ", " +
                      "      numero_exterior  = " + DAUtileriasSQL.CadenaParaSQL(this.NumeroExterior) + ", " +
                      "      numero_interior  = " + DAUtileriasSQL.CadenaParaSQL(this.NumeroInterior) + ", " +
                      "      colonia          = " + DAUtileriasSQL.CadenaParaSQL(this.Colonia) + ", " +
                      "      localidad        = " + DAUtileriasSQL.CadenaParaSQL(this.Localidad) + ", " +
                      "      referencia       = " + DAUtileriasSQL.CadenaParaSQL(this.Referencia) + ", " +
                      "      municipio        = " + DAUtileriasSQL.CadenaParaSQL(this.Municipio) + ", " +
                      "      estado           = " + DAUtileriasSQL.CadenaParaSQL(this.Estado) + ", " +
                      "      pais             = " + DAUtileriasSQL.CadenaParaSQL(this.Pais) + ", " +
                      "      codigo_postal    = " + DAUtileriasSQL.CadenaParaSQL(this.CodigoPostal) + ", " +
                      "      regimen_fiscal   = " + DAUtileriasSQL.CadenaParaSQL(this.RegimenFiscal) + ", " +
                      "      uso_cfdi         = " + DAUtileriasSQL.CadenaParaSQL(this.UsoCFDI) + ", " +
                      "      id_usr           = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ", " +
                      "      f_m              = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + " " +
                      " where " +
                      "      id_remision      = " + DAUtileriasSQL.NumeroParaSQL(this.IdRemision);

                cnx.DbCommand.CommandText = sql;

                cnx.DbCommand.ExecuteNonQuery();

                if (TransaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                // Returns true whenever no exception was raised, which includes an update whose
                // where clause matched no row.
                return true;
            }
            catch (Exception ex)
            {
                if (TransaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }

                mensajesSistema.RegistrarMensaje(ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Validates as Baja, which only requires the remision to exist in remisiones, then deletes
        /// the receptor row for IdRemision; it also returns true when no receptor row was there to
        /// delete.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {
            // Se declaran variables

            string sql;

            bool TransaccionIniciada = false;

            // Se ejecuta Rutina de Validacion e falla

            if (!Validar(cnx, TipoAfectacionBD.Baja))
            {
                return false;
            }

            // Se ejecuta el comando sql
            try
            {
                TransaccionIniciada = cnx.BeginTransaction();

                sql = " delete from " +
                      "   remisiones_receptor " +
                      " where " +
                      "   id_remision = " + DAUtileriasSQL.NumeroParaSQL(this.IdRemision);

                cnx.DbCommand.CommandText = sql;

                cnx.DbCommand.ExecuteNonQuery();

                if (TransaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (TransaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }

                mensajesSistema.RegistrarMensaje(ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Loads the receptor row for IdRemision into the record and returns true when the query
        /// runs, whether or not a row was found; with no row the record keeps the values it already
        /// had, so only a prior Inicializar makes a missing row show as empty fields.
        /// </summary>
        public bool Consultar(DAConexion cnx, bool consultarColeccion)
        {
            // Se inicializa la variable de mensajes
            mensajesSistema.Inicializar();

            // Se realiza la consulta
            try
            {
                // Se prepara el comando sql
                string sql;

                // with(nolock) is the SQL Server hint that reads without shared locks, so the row
                // read may include changes not yet committed.
                sql = " select  " +
                      "   t1.* " +
                      " from " +
                      "   remisiones_receptor t1 with(nolock) " +
                      " where " +
                      "   id_remision = " + DAUtileriasSQL.NumeroParaSQL(this.IdRemision);
                      // y saca los datos y los pone... en el registro
                DataTable tbl = cnx.CrearDataTable(sql);

                // Only the first returned row is copied into the record.
                if (tbl.Rows.Count > 0)
                {
                    DataRow dr = tbl.Rows[0];
                    // Values go straight into the record fields, so RFC is stored as read, without
                    // the setter's cleanup, and a null column becomes "" through ToString on
                    // DBNull.
                    registro.IdRemision     = dr["id_remision"].ToString();
                    registro.RFC            = dr["rfc"].ToString();
                    registro.Nombre         = dr["nombre"].ToString();
                    registro.Calle          = dr["calle"].ToString();
                    registro.NumeroExterior = dr["numero_exterior"].ToString();
                    registro.NumeroInterior = dr["numero_interior"].ToString();
                    registro.Colonia        = dr["colonia"].ToString();
                    registro.Localidad      = dr["localidad"].ToString();
                    registro.Referencia     = dr["referencia"].ToString();
                    registro.Municipio      = dr["municipio"].ToString();
                    registro.Estado         = dr["estado"].ToString();
                    registro.Pais           = dr["pais"].ToString();
                    registro.CodigoPostal   = dr["codigo_postal"].ToString();
                    registro.RegimenFiscal  = dr["regimen_fiscal"].ToString();
                    registro.UsoCFDI        = dr["uso_cfdi"].ToString();
                    registro.IdUsr          = dr["id_usr"].ToString();
                    // f_r and f_m are cast directly, so a null in either column raises
                    // InvalidCastException, which the catch turns into a message and a false
                    // result after the string fields were already overwritten.
                    registro.FR             = (DateTime)dr["f_r"];
                    registro.FM             = (DateTime)dr["f_m"];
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
        /// Calls the main overload with consultarColeccion set to false.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            return Consultar(cnx, false);
        }

        /// <summary>
        /// Calls the main overload with consultarColeccion set to true.
        /// </summary>
        public bool ConsultarColeccion(DAConexion cnx)
        {
            return Consultar(cnx, true);
        }

        #endregion

        #region "Clase Interna: RegisroDatos"

        /// <summary>
        /// Plain holder of one receptor row, mirrored column by column by the outer properties; its
        /// public fields carry no validation or cleanup of their own.
        /// </summary>
        public class RegistroDatos
        {
            #region "Variables Miembro"

            public String IdRemision;
            public String RFC;
            public String Nombre;
            public String Calle;
            public String NumeroExterior;
            public String NumeroInterior;
            public String Colonia;
            public String Localidad;
            public String Referencia;
            public String Municipio;
            public String Estado;
            public String Pais;
            public String CodigoPostal;
            public String RegimenFiscal;
            public String UsoCFDI;
            public String IdUsr;
            public DateTime FR;
            public DateTime FM;

            #endregion

            #region "Constructores"
            public RegistroDatos()
            {
                Inicializar();
            }
            #endregion

            #region "Metodos"
            /// <summary>
            /// Sets every string to "" and both dates to the current time rather than
            /// DateTime.MinValue, so FR and FM of an unloaded record show the moment of the reset.
            /// </summary>
            public void Inicializar()
            {
                IdRemision = "";
                RFC = "";
                Nombre = "";
                Calle = "";
                NumeroExterior = "";
                NumeroInterior = "";
                Colonia = "";
                Localidad = "";
                Referencia = "";
                Municipio = "";
                Estado = "";
                Pais = "";
                CodigoPostal = "";
                RegimenFiscal = "";
                UsoCFDI = "";
                IdUsr = "";
                FR = System.DateTime.Now;
                FM = System.DateTime.Now;
            }
            #endregion
        }
        #endregion
    }
}
