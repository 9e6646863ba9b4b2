/*
 * Keeps the receiver data of one document in an in-memory record and stores it in table
 * cfd_receptor, with one row per id_cfd. Validar checks that the parent document exists in table
 * cfd and, for inserts and updates, that the RFC format is valid and the required address fields
 * are filled. Insertar, Modificar and Borrar each call Validar first, then run one SQL statement
 * inside a transaction opened through the caller's DAConexion. Consultar loads the row back into
 * the record. Every method that fails records its reasons in mensajesSistema, which callers read
 * through MensajesSistema after a false return.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CFDReceptor
    {
        /// <summary>
        /// The record behind every property. Consultar writes to its fields directly, so values
        /// loaded from the table skip the setter logic, such as the RFC clean-up.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Gathers validation and exception messages. Validar and Consultar clear it on entry, so
        /// after one of them it only holds that call's messages.
        /// </summary>
        private DAMensajesSistema mensajesSistema;
        public CFDReceptor()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }
        /// <summary>
        /// Most setters are internal, so only code in this assembly can fill the receiver data.
        /// RegimenFiscal and UsoCFDI are the only public setters.
        /// </summary>
        public String IdCFD
        {
            get { return registro.IdCFD; }
            internal set { registro.IdCFD = value; }
        }
        public String RFC
        {
            get { return registro.RFC; }
            // Strips every space and hyphen before storing, so "AB-12 3" is stored as "AB123".
            // Assigning null throws NullReferenceException, because Replace is called on the
            // value.
            internal set { registro.RFC = value.Replace(" ", "").Replace("-", ""); }
        }
        public String Nombre
        {
            get { return registro.Nombre; }
            internal set { registro.Nombre = value; }
        }
        public String Calle
        {
            get { return registro.Calle; }
            internal set { registro.Calle = value; }
        }
        public String NumeroExterior
        {
            get { return registro.NumeroExterior; }
            internal set { registro.NumeroExterior = value; }
        }
        public String NumeroInterior
        {
            get { return registro.NumeroInterior; }
            internal set { registro.NumeroInterior = value; }
        }
        public String Colonia
        {
            get { return registro.Colonia; }
            internal set { registro.Colonia = value; }
        }
        public String Localidad
        {
            get { return registro.Localidad; }
            internal set { registro.Localidad = value; }
        }
        public String Referencia
        {
            get { return registro.Referencia; }
            internal set { registro.Referencia = value; }
        }
        public String Municipio
        {
            get { return registro.Municipio; }
            internal set { registro.Municipio = value; }
        }
        public String Estado
        {
            get { return registro.Estado; }
            internal set { registro.Estado = value; }
        }
        public String Pais
        {
            get { return registro.Pais; }
            internal set { registro.Pais = value; }
        }
        public String CodigoPostal
        {
            get { return registro.CodigoPostal; }
            internal set { registro.CodigoPostal = value; }
        }

        public String ResidenciaFiscal
        {
            get { return registro.ResidenciaFiscal; }
            internal set { registro.ResidenciaFiscal = value; }
        }

        public String NumRegTrib
        {
            get { return registro.NumRegTrib; }
            internal set { registro.NumRegTrib = value; }
        }

        public String RegimenFiscal
        {
            get { return registro.RegimenFiscal; }
            set { registro.RegimenFiscal = value; }
        }
        public String UsoCFDI
        {
            get { return registro.UsoCFDI; }
            set { registro.UsoCFDI = value; }
        }
        /// <summary>
        /// IdUsr, FR and FM have no setter. They hold defaults until Consultar fills them from
        /// id_usr, f_r and f_m.
        /// </summary>
        public String IdUsr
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
        /// Hands the live record to code in this assembly, which can then change any field,
        /// including IdUsr, FR and FM, without going through the property setters.
        /// </summary>
        internal RegistroDatos Registro
        {
            get { return registro; }
        }
        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }
        /// <summary>
        /// Resets the record to empty strings and the current time, and clears the messages.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }
        /// <summary>
        /// Returns true only when no check failed. Every failing check adds its own message instead
        /// of stopping at the first error, so the caller sees all the problems at once.
        /// </summary>
        public Boolean Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            // Clears old messages so the result only reflects this validation. Insertar and the
            // other writers then add their exception text after it.
            mensajesSistema.Inicializar();
            Boolean errores = false;
            try
            {
                // Builds the condition from IdCFD as a number. The parent check runs for every
                // operation type, Borrar included.
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "cfd", "id_cfd = " + DAUtileriasSQL.NumeroParaSQL(IdCFD)))
                {
                    // Sends a missing parent row into the catch block. An exception thrown by
                    // ExisteRegistro itself ends there too, so both cases produce the same
                    // message.
                    throw new Exception();
                }
            }
            catch
            {
                errores = true;
                mensajesSistema.RegistrarMensaje("IdCFD no existe en la tabla CFD");
            }

            // Field checks apply only to Insertar and Modificar. Borrar needs nothing more than
            // the parent row.
            if (tipoAfectacionBD == TipoAfectacionBD.Insertar || tipoAfectacionBD == TipoAfectacionBD.Modificar)
            {
                // The RFC is checked after the setter has removed spaces and hyphens.
                if (!DAUtileriasSIS.RFCEsValido(RFC))
                {
                    errores = true;
                    mensajesSistema.RegistrarMensaje("El formato del RFC no es válido");
                }
                // A value that is only whitespace counts as missing, because of Trim. Number
                // fields, colonia, localidad, referencia, regimen fiscal, UsoCFDI, residencia
                // fiscal and the tax registration number are not checked.
                if (DAUtileriasSIS.ObjectToString(Nombre).Trim() == "")
                {
                    errores = true;
                    mensajesSistema.RegistrarMensaje("Debe especifiar el Nombre");
                }
                if (DAUtileriasSIS.ObjectToString(Calle).Trim() == "")
                {
                    errores = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Calle");
                }
                if (DAUtileriasSIS.ObjectToString(Municipio).Trim() == "")
                {
                    errores = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Municipio");
                }
                if (DAUtileriasSIS.ObjectToString(Estado).Trim() == "")
                {
                    errores = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Estado");
                }
                if (DAUtileriasSIS.ObjectToString(Pais).Trim() == "")
                {
                    errores = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el País");
                }
                if (DAUtileriasSIS.ObjectToString(CodigoPostal).Trim() == "")
                {
                    errores = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Código Postal");
                }
            }
            return !errores;
        }
        /// <summary>
        /// Validates for insert first; if validation fails, no transaction is opened and the
        /// messages from Validar stay in place. Returns true once the row is written and, when this
        /// call opened the transaction, committed.
        /// </summary>
        public Boolean Insertar(DAConexion cnx)
        {
            String sql;
            Boolean lTransaccion = false;
            if (!Validar(cnx, TipoAfectacionBD.Insertar)) return false;
            try
            {
                // Holds false until BeginTransaction returns. An exception thrown before then
                // therefore skips rollback.
                lTransaccion = cnx.BeginTransaction();
                // The column list and the value list must stay in the same order. Text fields go
                // through CadenaParaSQL, while the key and the user id go through NumeroParaSQL.
                // id_usr comes from the connection, not from the record.
                sql =
                " insert into cfd_receptor" +
                " (" +
                "            id_cfd," +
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
                "            regimen_fiscal," +
                "            UsoCFDI," +
                "            residencia_fiscal," +
                "            num_reg_tributario," +
                "            id_usr," +
                "            f_r," +
                "            f_m) values(" +
                "" + DAUtileriasSQL.NumeroParaSQL(IdCFD) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(RFC) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(Nombre) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(Calle) + "," +
                "        " +
                        " " + DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(Colonia) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(Localidad) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(Referencia) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(Municipio) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(Estado) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(Pais) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(RegimenFiscal) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(UsoCFDI) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(ResidenciaFiscal) + "," +
                "        " + DAUtileriasSQL.CadenaParaSQL(NumRegTrib) + "," +
                "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
                // Runs the statement on the connection's own command object instead of
                // cnx.ExecuteNonQuery, which CFDPagosTotales uses.
                cnx.DbCommand.CommandText = sql;
                cnx.DbCommand.ExecuteNonQuery();
                // Commits only when BeginTransaction returned true. Otherwise commit and rollback
                // are both left out here.
                if (lTransaccion) cnx.CommitTransaction();
                return true;
            }
            catch (Exception e)
            {
                // Rolls back only a transaction begun by this call. The exception text is appended
                // after any messages Validar left.
                if (lTransaccion) cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
        /// <summary>
        /// Rewrites every receiver column of the row whose id_cfd equals IdCFD, and stamps id_usr
        /// with the connection's user and f_m with the current time. f_r is left unchanged. If no
        /// row matches, nothing changes and the method still returns true.
        /// </summary>
        public Boolean Modificar(DAConexion cnx)
        {
            String sql;
            Boolean lTransaccion = false;
            if (!Validar(cnx, TipoAfectacionBD.Modificar)) return false;
            try
            {
                lTransaccion = cnx.BeginTransaction();
                // The SET list covers the same columns as the insert except id_cfd and f_r. Keep
                // it in step with Insertar when columns are added.
                sql =
                    " update" +
                    "  cfd_receptor set" +
                    "  rfc              = " + DAUtileriasSQL.CadenaParaSQL(RFC) + "," +
                    "          nombre           = " + DAUtileriasSQL.CadenaParaSQL(Nombre) + "," +
                    "          calle            = " + DAUtileriasSQL.CadenaParaSQL(Calle) + "," +
                    "           numero_exterior  = " + DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + "," +
                    "           numero_interior  = " + DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + "," +
                    "           colonia          = " + DAUtileriasSQL.CadenaParaSQL(Colonia) + "," +
                    "           localidad        = " + DAUtileriasSQL.CadenaParaSQL(Localidad) + "," +
                    "           referencia       = " + DAUtileriasSQL.CadenaParaSQL(Referencia) + "," +
                    "           municipio        = " + DAUtileriasSQL.CadenaParaSQL(Municipio) + "," +
                    "           estado           = " + DAUtileriasSQL.CadenaParaSQL(Estado) + "," +
                    "           pais             = " + DAUtileriasSQL.CadenaParaSQL(Pais) + "," +
                    "           codigo_postal    = " + DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + "," +
                    "           regimen_fiscal   = " + DAUtileriasSQL.CadenaParaSQL(RegimenFiscal) + "," +
                    "           UsoCFDI          = " + DAUtileriasSQL.CadenaParaSQL(UsoCFDI) + "," +
                    "           residencia_fiscal = " + DAUtileriasSQL.CadenaParaSQL(ResidenciaFiscal) + "," +
                    "           num_reg_tributario = " + DAUtileriasSQL.CadenaParaSQL(NumRegTrib) + "," +
                    "           id_usr           = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                    "          f_m              = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + " where" +
                    "           id_cfd           = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
                cnx.DbCommand.CommandText = sql;
                cnx.DbCommand.ExecuteNonQuery();
                if (lTransaccion) cnx.CommitTransaction();
                return true;
            }
            catch (Exception e)
            {
                if (lTransaccion) cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
        /// <summary>
        /// Validates with TipoAfectacionBD.Borrar, so only the parent row in cfd must exist. Then
        /// it deletes every cfd_receptor row with this id_cfd.
        /// </summary>
        public Boolean Borrar(DAConexion cnx)
        {
            String sql;
            Boolean lTransaccion = false;
            if (!Validar(cnx, TipoAfectacionBD.Borrar)) return false;
            try
            {
                lTransaccion = cnx.BeginTransaction();
                sql =
                    " delete from" +
                    "  cfd_receptor where" +
                    "  id_cfd = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
                cnx.DbCommand.CommandText = sql;
                cnx.DbCommand.ExecuteNonQuery();
                if (lTransaccion) cnx.CommitTransaction();
                return true;
            }
            catch (Exception e)
            {
                if (lTransaccion) cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
        /// <summary>
        /// Loads the first row for IdCFD into the record and returns true. When no row exists it
        /// also returns true but leaves the record unchanged, so callers cannot tell "not found"
        /// from "found" by the return value. The consultarColeccion argument does not change the
        /// query.
        /// </summary>
        public Boolean Consultar(DAConexion cnx, Boolean consultarColeccion)
        {
            mensajesSistema.Inicializar();
            try
            {
                // The with(nolock) table hint lets SQL Server read without shared locks, so the
                // row can reflect changes that have not been committed yet.
                String sql =
                    " select" +
                    "  t1.* from" +
                    "  cfd_receptor t1 with(nolock) " +
                    " where" +
                    "  id_cfd = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
                DataTable tabla = cnx.CrearDataTable(sql);
                if (tabla.Rows.Count > 0)
                {
                    // Only the first row is read. If more than one row has this id_cfd, the others
                    // are ignored.
                    DataRow registroTemp = tabla.Rows[0];
                    registro.IdCFD = registroTemp["id_cfd"].ToString();
                    registro.RFC = registroTemp["rfc"].ToString();
                    registro.Nombre = registroTemp["nombre"].ToString();
                    registro.Calle = registroTemp["calle"].ToString();
                    registro.NumeroExterior = registroTemp["numero_exterior"].ToString();
                    registro.NumeroInterior = registroTemp["numero_interior"].ToString();
                    registro.Colonia = registroTemp["colonia"].ToString();
                    registro.Localidad = registroTemp["localidad"].ToString();
                    registro.Referencia = registroTemp["referencia"].ToString();
                    registro.Municipio = registroTemp["municipio"].ToString();
                    registro.Estado = registroTemp["estado"].ToString();
                    registro.Pais = registroTemp["pais"].ToString();
                    registro.CodigoPostal = registroTemp["codigo_postal"].ToString();
                    registro.RegimenFiscal = registroTemp["regimen_fiscal"].ToString();
                    registro.UsoCFDI = registroTemp["UsoCFDI"].ToString();
                    registro.ResidenciaFiscal = registroTemp["residencia_fiscal"].ToString();
                    registro.NumRegTrib = registroTemp["num_reg_tributario"].ToString();
                    registro.IdUsr = registroTemp["id_usr"].ToString();
                    // The casts throw if f_r or f_m is DBNull. The catch then returns false, but
                    // the text fields assigned above keep their new values.
                    registro.FR = (DateTime)registroTemp["f_r"];
                    registro.FM = (DateTime)registroTemp["f_m"];

                }
                return true;
            }
            catch (Exception e)
            {
                // Returns false with the exception text. The record may be partly overwritten by
                // the time this runs.
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
        public Boolean Consultar(DAConexion cnx)
        {
            return Consultar(cnx, false);
        }
        public Boolean ConsultarColeccion(DAConexion cnx)
        {
            return Consultar(cnx, true);
        }

        /// <summary>
        /// Public fields with no checks. The constructor runs Inicializar, so text fields start as
        /// empty strings and the two dates start at the current time.
        /// </summary>
        public class RegistroDatos
        {
            public String IdCFD;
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
            public String ResidenciaFiscal;
            public String NumRegTrib;
            public String RegimenFiscal;
            public String UsoCFDI;
            public String IdUsr;
            public DateTime FR;
            public DateTime FM;

            public RegistroDatos()
            {
                Inicializar();
            }
            public void Inicializar()
            {
                IdCFD = "";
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
                ResidenciaFiscal = "";
                NumRegTrib = "";
                RegimenFiscal = "";
                UsoCFDI = "";
                IdUsr = "";
                // FR and FM start at the moment of construction or reset, so they show the time
                // the object was created until Consultar replaces them with f_r and f_m.
                FR = DateTime.Now;
                FM = DateTime.Now;
            }
        }
    }
}
