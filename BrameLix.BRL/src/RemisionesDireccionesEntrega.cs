/*
 * Holds one delivery address, a row of remisiones_direcciones_entrega keyed by id_remision, and
 * moves it between memory and the database. The nested record keeps the values, and the outer
 * class exposes them through properties whose setters are internal. Validar, Insertar, Modificar,
 * Borrar and Consultar read or write that record over a DAConexion. Insertar, Modificar and Borrar
 * all call Validar first, which clears the shared DAMensajesSistema and adds one message per
 * failed check. Database exceptions are appended to the same list, so after any false result the
 * reasons are read from MensajesSistema.
 */
using System;
using System.Data;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class RemisionesDireccionesEntrega
    {
        /// <summary>
        /// Plain field container behind the outer class's properties. Inicializar resets every
        /// string to empty and both dates to the current local time, so right after construction or
        /// reset no string field is null.
        /// </summary>
        public class RegistroDatos
        {
            public string IdRemmision;
            public string Calle;
            public string NumeroExterior;
            public string NumeroInterior;
            public string Colonia;
            public string Localidad;
            public string Referencia;
            public string Municipio;
            public string Estado;
            public string Pais;
            public string CodigoPostal;
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                IdRemmision = "";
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
                IdUsr = "";
                // These defaults are not what gets stored. Insertar and Modificar write
                // DateTime.Now into f_r and f_m themselves and never read these fields; only
                // Consultar replaces them with stored values.
                FR = DateTime.Now;
                FM = DateTime.Now;
            }
        }

        /// <summary>
        /// One record instance shared by every property and method. Consultar overwrites it in
        /// place, so values set before a query are replaced when a row is found.
        /// </summary>
        private RegistroDatos registro;

        /// <summary>
        /// Message list reused across calls. Validar and Consultar clear it at their start, so it
        /// only holds the outcome of the latest such call plus any exception text appended after
        /// it.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        public RemisionesDireccionesEntrega()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        #region Propiedades Publicas

        /// <summary>
        /// The setters are internal, so only code in this assembly can fill the record; outside
        /// callers can only read. IdRemision is the key in every query and in the existence check
        /// in Validar.
        /// </summary>
        public string IdRemision
        {
            get { return registro.IdRemmision; }
            internal set { registro.IdRemmision = value; }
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
        /// IdUsr, FR and FM have no setter; only Consultar and Inicializar change them. Writes take
        /// the user id from cnx.IdUsuario instead of this value.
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
        /// Gives code in this assembly direct access to the record, bypassing the properties.
        /// </summary>
        internal RegistroDatos Registro
        {
            get { return registro; }
        }

        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        #endregion Propiedades Publicas

        /// <summary>
        /// Resets the record and the messages together; call it before reusing one instance for
        /// another remision.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Returns true only when every check passes. A failed check does not stop the others, so
        /// all messages for one call are collected. Example: for Insertar with an existing
        /// remision, Calle "   " and Pais "", two messages are recorded and the result is false.
        /// The remision check runs for every operation type, including Borrar; the required-field
        /// checks run only for Insertar and Modificar. NumeroExterior, NumeroInterior, Colonia,
        /// Localidad and Referencia may be empty.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            bool error = false;
            
            // Any exception from ExisteRegistro lands in the same catch as a missing row, so both
            // cases produce the same not-found message.
            try
            {
                if (!DAUtileriasSQL.ExisteRegistro(cnx,"remisiones", "id_remision = " + DAUtileriasSQL.NumeroParaSQL(IdRemision)))
                {
                    throw new Exception();
                }
            }
            catch
            {
                error = true;
                mensajesSistema.RegistrarMensaje("IdRemision no existe en la tabla Remisiones");
            }

            if (tipoAfectacionBD == TipoAfectacionBD.Insertar || tipoAfectacionBD == TipoAfectacionBD.Modificar)
            {
                // Trim makes a value of only spaces count as missing.
                if (DAUtileriasSIS.ObjectToString(Calle).Trim() == "")
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Calle");
                }

                if (DAUtileriasSIS.ObjectToString(Municipio).Trim() == "")
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Municipio");
                }

                if (DAUtileriasSIS.ObjectToString(Estado).Trim() == "")
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Estado");
                }

                if (DAUtileriasSIS.ObjectToString(Pais).Trim() == "")
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el País");
                }

                if (DAUtileriasSIS.ObjectToString(CodigoPostal).Trim() == "")
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Código Postal");
                }
            }
            return !(error);
        }

        /// <summary>
        /// If validation fails, the method returns false before touching the database and leaves
        /// the validation messages in MensajesSistema. The existence check therefore runs before
        /// this method's transaction begins. id_usr comes from cnx.IdUsuario, and f_r and f_m both
        /// get the current time rather than the record's values.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            string query;
            bool cnxAbierta = false;

            if (!Validar(cnx, TipoAfectacionBD.Insertar))
            {
                return false;
            }

            try
            {
                // The result decides who finishes the transaction. Only when BeginTransaction
                // returns true does this method commit or roll back; when it returns false, this
                // method does neither and leaves the outcome to the caller.
                cnxAbierta = cnx.BeginTransaction();
                query = " insert into remisiones_direcciones_entrega " +
                        "(             id_remision, " +
                        "             calle, " +
                        "             numero_exterior, " +
                        "             numero_interior, " +
                        "             colonia, " +
                        "             localidad, " +
                        "             referencia, " +
                        "             municipio, " +
                        "             estado, " +
                        "             pais, " +
                        "             codigo_postal, " +
                        "             id_usr, " +
                        "             f_r, " +
                        "             f_m) " +
                        "values(" + DAUtileriasSQL.NumeroParaSQL(IdRemision) + "," +
                        "       " + DAUtileriasSQL.CadenaParaSQL(Calle) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(Colonia) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(Localidad) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(Referencia) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(Municipio) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(Estado) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(Pais) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + ", " +
                        "       " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ", " +
                        "       " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ", " +
                        "       " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

                // Runs through the connection's shared DbCommand, replacing any command text set
                // on it before.
                cnx.DbCommand.CommandText = query;
                cnx.DbCommand.ExecuteNonQuery();

                if (cnxAbierta)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (cnxAbierta)
                {
                    cnx.RollbackTransaction();
                }
                // The exception text is appended after any earlier messages. The in-memory record
                // keeps the values that were being inserted.
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Rewrites every column except id_remision and f_r for the rows with this IdRemision,
        /// taking id_usr and f_m from the connection and the clock. The affected row count is not
        /// checked, so an update that matches no row still returns true.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            string query;
            bool cnxAbierta = false;

            if (!Validar(cnx, TipoAfectacionBD.Modificar))
            {
                return false;
            }

            try
            {
                cnxAbierta = cnx.BeginTransaction();

                query = " update     remisiones_direcciones_entrega " +
                        " set          calle            = " + DAUtileriasSQL.CadenaParaSQL(Calle) + ", " +
                        "           numero_exterior  = " + DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + ", " +
                        "           numero_interior  = " + DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + ", " +
                        "           colonia          = " + DAUtileriasSQL.CadenaParaSQL(Colonia) + ", " +
                        "           localidad        = " + DAUtileriasSQL.CadenaParaSQL(Localidad) + ", " +
                        "           referencia       = " + DAUtileriasSQL.CadenaParaSQL(Referencia) + ", " +
                        "           municipio        = " + DAUtileriasSQL.CadenaParaSQL(Municipio) + ", " +
                        "           estado           = " + DAUtileriasSQL.CadenaParaSQL(Estado) + ", " +
                        "           pais             = " + DAUtileriasSQL.CadenaParaSQL(Pais) + ", " +
                        "           codigo_postal    = " + DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + ", " +
                        "           id_usr           = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ", " +
                        "          f_m              = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + " " +
                        " where    id_remision      = " + DAUtileriasSQL.NumeroParaSQL(IdRemision);

                cnx.DbCommand.CommandText = query;
                cnx.DbCommand.ExecuteNonQuery();

                if (cnxAbierta)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (cnxAbierta)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Validar runs with Borrar, so only the remision existence check applies and empty address
        /// fields do not block the delete. Every row with this IdRemision is deleted, and the
        /// method returns true even if none matched.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {
            string query;
            bool cnxAbierta = false;

            if (!Validar(cnx, TipoAfectacionBD.Borrar))
            {
                return false;
            }

            try
            {
                cnxAbierta = cnx.BeginTransaction();

                query = " delete from     remisiones_direcciones_entrega " +
                        " where      id_remision = " + DAUtileriasSQL.NumeroParaSQL(IdRemision);

                cnx.DbCommand.CommandText = query;
                cnx.DbCommand.ExecuteNonQuery();

                if (cnxAbierta)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (cnxAbierta)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads the first row for IdRemision into the record. If no row exists, the record is left
        /// as it was and the result is still true, so the return value alone does not tell a
        /// missing address from a found one.
        /// </summary>
        public bool Consultar(DAConexion cnx, bool consultarColeccion)
        {
            mensajesSistema.Inicializar();
            
            try
            {
                string query;
                // with(nolock) is a SQL Server table hint that reads without shared locks, so the
                // query can see data that other transactions have not committed.
                query = " select     t1.* " +
                        " from       remisiones_direcciones_entrega t1 with(nolock) " +
                        " where      id_remision = " + DAUtileriasSQL.NumeroParaSQL(IdRemision);

                DataTable dtTemp = cnx.CrearDataTable(query);

                if (dtTemp.Rows.Count > 0)
                {
                    DataRow dtRow = dtTemp.Rows[0];
                    // Fields are assigned one at a time. If a later step throws, such as a date
                    // cast below, the fields already assigned hold the new row's values when false
                    // is returned.
                    registro.IdRemmision = dtRow["id_remision"].ToString();
                    registro.Calle = dtRow["calle"].ToString();
                    registro.NumeroExterior = dtRow["numero_exterior"].ToString();
                    registro.NumeroInterior = dtRow["numero_interior"].ToString();
                    registro.Colonia = dtRow["colonia"].ToString();
                    registro.Localidad = dtRow["localidad"].ToString();
                    registro.Referencia = dtRow["referencia"].ToString();
                    registro.Municipio = dtRow["municipio"].ToString();
                    registro.Estado = dtRow["estado"].ToString();
                    registro.Pais = dtRow["pais"].ToString();
                    registro.CodigoPostal = dtRow["codigo_postal"].ToString();
                    registro.IdUsr = dtRow["id_usr"].ToString();
                    // This is a direct cast, so a NULL (DBNull) in f_r or f_m throws
                    // InvalidCastException. The catch turns it into a message and a false result.
                    registro.FR = (DateTime)dtRow["f_r"];
                    registro.FM = (DateTime)dtRow["f_m"];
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
        /// Single-record form; passes false to the two-argument Consultar.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            return (Consultar(cnx, false));
        }

        /// <summary>
        /// Passes true to the same two-argument Consultar.
        /// </summary>
        public bool ConsultarColeccion(DAConexion cnx)
        {
            return (Consultar(cnx, true));
        }
    }
}
