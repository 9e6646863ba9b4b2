/*
 * Holds the issuer data of one remision, a row of remisiones_emisor keyed by id_remision, and
 * moves it between memory and the database. A row has the RFC, the name and a main address, plus a
 * second address kept in the *_expedido_en columns. The nested record keeps the values behind
 * properties with internal setters. Validar, Insertar, Modificar, Borrar and Consultar work over a
 * DAConexion and share one DAMensajesSistema for error text. Each write validates first, then runs
 * one statement and commits or rolls back only when BeginTransaction returned true; every write
 * and read reports success as a bool.
 */
using BrameLix.DAL;
using System;
using System.Data;

namespace BrameLix.BRL
{
    public class RemisionesEmisor
    {

        /// <summary>
        /// Plain field container behind the outer class's properties. Inicializar sets every string
        /// to empty and both dates to the current local time, so right after construction or reset
        /// no string field is null.
        /// </summary>
        public class RegistroDatos
        {
            public string IdRemision;
            public string RFC;
            public string Nombre;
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
            public string CalleExpedicion;
            public string NumeroExteriorExpedicion;
            public string NumeroInteriorExpedicion;
            public string ColoniaExpedicion;
            public string LocalidadExpedicion;
            public string ReferenciaExpedicion;
            public string MunicipioExpedicion;
            public string EstadoExpedicion;
            public string PaisExpedicion;
            public string CodigoPostalExpedicion;
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;

            public RegistroDatos()
            {
                Inicializar();
            }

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
                CalleExpedicion = "";
                NumeroExteriorExpedicion = "";
                NumeroInteriorExpedicion = "";
                ColoniaExpedicion = "";
                LocalidadExpedicion = "";
                ReferenciaExpedicion = "";
                MunicipioExpedicion = "";
                EstadoExpedicion = "";
                PaisExpedicion = "";
                CodigoPostalExpedicion = "";
                IdUsr = "";
                FR = DateTime.Now;
                // These dates are not what gets stored. Insertar and Modificar write DateTime.Now
                // into f_r and f_m themselves; only Consultar replaces these fields with stored
                // values.
                FM = DateTime.Now;
            }
        }

        /// <summary>
        /// One record shared by all properties and methods. Consultar overwrites it in place when a
        /// row is found.
        /// </summary>
        private RegistroDatos registro;

        /// <summary>
        /// Message list reused across calls. Validar and Consultar clear it first, so after a call
        /// it holds only that call's messages and any exception text added afterwards.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        public RemisionesEmisor()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        #region Propiedades Publicas

        /// <summary>
        /// Key for every query and for the existence check. The setter is internal, so only code in
        /// this assembly can assign it.
        /// </summary>
        public string IdRemision
        {
            get { return registro.IdRemision; }
            internal set { registro.IdRemision = value; }
        }

        /// <summary>
        /// The setter strips every space and hyphen before storing, so "ABC 010203-XY1" becomes
        /// "ABC010203XY1"; Validar checks this compact form and the writes store it. A null value
        /// throws NullReferenceException from Replace. Consultar assigns the field directly, so a
        /// value loaded from the table is kept exactly as stored.
        /// </summary>
        public string RFC
        {
            get { return registro.RFC; }
            internal set { registro.RFC = value.Replace(" ", "").Replace("-", ""); }
        }

        /// <summary>
        /// Name and every address property have no checks in Validar, so an empty value is inserted
        /// or written as it is.
        /// </summary>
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
        /// The Expedicion properties map to the columns ending in _expedido_en, in the same order,
        /// in Insertar, Modificar and Consultar. Renaming one here means changing all three
        /// queries.
        /// </summary>
        public string CalleExpedicion
        {
            get { return registro.CalleExpedicion; }
            internal set { registro.CalleExpedicion = value; }
        }

        public string NumeroExteriorExpedicion
        {
            get { return registro.NumeroExteriorExpedicion; }
            internal set { registro.NumeroExteriorExpedicion = value; }
        }

        public string NumeroInteriorExpedicion
        {
            get { return registro.NumeroInteriorExpedicion; }
            internal set { registro.NumeroInteriorExpedicion = value; }
        }

        public string ColoniaExpedicion
        {
            get { return registro.ColoniaExpedicion; }
            internal set { registro.ColoniaExpedicion = value; }
        }

        public string LocalidadExpedicion
        {
            get { return registro.LocalidadExpedicion; }
            internal set { registro.LocalidadExpedicion = value; }
        }

        public string ReferenciaExpedicion
        {
            get { return registro.ReferenciaExpedicion; }
            internal set { registro.ReferenciaExpedicion = value; }
        }

        public string MunicipioExpedicion
        {
            get { return registro.MunicipioExpedicion; }
            internal set { registro.MunicipioExpedicion = value; }
        }

        public string EstadoExpedicion
        {
            get { return registro.EstadoExpedicion; }
            internal set { registro.EstadoExpedicion = value; }
        }

        public string PaisExpedicion
        {
            get { return registro.PaisExpedicion; }
            internal set { registro.PaisExpedicion = value; }
        }

        public string CodigoPostalExpedicion
        {
            get { return registro.CodigoPostalExpedicion; }
            internal set { registro.CodigoPostalExpedicion = value; }
        }

        /// <summary>
        /// IdUsr, FR and FM have no setter; only Consultar and Inicializar change them. Writes take
        /// the user from cnx.IdUsuario and the times from the clock.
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
        /// Gives code in this assembly direct access to the record. Values written here skip the
        /// RFC setter's stripping of spaces and hyphens.
        /// </summary>
        internal RegistroDatos Registro
        {
            get { return registro; }
        }

        /// <summary>
        /// After a false result from any method, callers read the reasons from here.
        /// </summary>
        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        #endregion Propiedades Publicas

        /// <summary>
        /// Resets both the record and the messages; use it before reusing one instance for another
        /// remision.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Only two checks exist. First, the remision must exist in remisiones, for every operation
        /// type. Second, for Insertar and Modificar only, RFC must pass DAUtileriasSIS.RFCEsValido.
        /// Both checks run even when the first fails, so one call can record two messages. The
        /// result is true only when neither recorded an error.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();

            bool error = false;

            // A missing row is turned into an exception so that it shares the catch with any
            // failure of ExisteRegistro. Both cases give the same not-found message.
            try
            {
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "remisiones", "id_remision = " + DAUtileriasSQL.NumeroParaSQL(IdRemision)))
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
                // RFC has already lost its spaces and hyphens in the setter, unless the record was
                // filled through Registro or Consultar, in which case it is checked as given.
                if (!DAUtileriasSIS.RFCEsValido(RFC))
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("El formato del RFC no es válido");
                }
            }
            return !(error);
        }

        /// <summary>
        /// If validation fails, returns false before any database work and leaves the validation
        /// messages in MensajesSistema. The insert sets id_usr from cnx.IdUsuario and both f_r and
        /// f_m to the current time. A remision that already has an issuer row is not checked here,
        /// so the outcome of a second insert depends on the table's constraints.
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
                // Ownership rule: only when BeginTransaction returns true does this method commit
                // or roll back. When it returns false, the method does neither and leaves the
                // transaction to the caller.
                cnxAbierta = cnx.BeginTransaction();

                // The column list and the values list must keep the same order and count, 26
                // entries each: key, RFC, name, 10 main address fields, 10 expedido_en fields,
                // user and two dates. A column added to one list must be added at the same
                // position in the other.
                query = " insert into remisiones_emisor " +
                        "            (             id_remision, " +
                        "             rfc, " +
                        "             nombre, " +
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
                        "             calle_expedido_en, " +
                        "             numero_exterior_expedido_en, " +
                        "             numero_interior_expedido_en, " +
                        "             colonia_expedido_en, " +
                        "             localidad_expedido_en, " +
                        "             referencia_expedido_en, " +
                        "             municipio_expedido_en, " +
                        "             estado_expedido_en, " +
                        "             pais_expedido_en, " +
                        "             codigo_postal_expedido_en, " +
                        "             id_usr, " +
                        "             f_r, " +
                        "             f_m) " +
                        "values(" + DAUtileriasSQL.NumeroParaSQL(IdRemision) + "," +
                        "       " + DAUtileriasSQL.CadenaParaSQL(RFC) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(Nombre) + ", " +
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
                        "       " + DAUtileriasSQL.CadenaParaSQL(CalleExpedicion) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(NumeroExteriorExpedicion) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(NumeroInteriorExpedicion) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(ColoniaExpedicion) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(LocalidadExpedicion) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(ReferenciaExpedicion) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(MunicipioExpedicion) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(EstadoExpedicion) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(PaisExpedicion) + ", " +
                        "       " + DAUtileriasSQL.CadenaParaSQL(CodigoPostalExpedicion) + ", " +
                        "       " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ", " +
                        "       " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ", " +
                        "       " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

                // Runs through the connection's shared DbCommand and replaces any command text set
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
                // The exception text is appended after any earlier messages; the in-memory record
                // keeps the values that were being inserted.
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Rewrites every column except id_remision and f_r for the rows with this IdRemision, with
        /// id_usr from the connection and f_m from the clock. The affected row count is not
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

                query = " update   remisiones_emisor " +
                        " set      rfc                          = " + DAUtileriasSQL.CadenaParaSQL(RFC) + ", " +
                        "          nombre                       = " + DAUtileriasSQL.CadenaParaSQL(Nombre) + ", " +
                        "          calle                        = " + DAUtileriasSQL.CadenaParaSQL(Calle) + ", " +
                        "           numero_exterior              = " + DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + ", " +
                        "           numero_interior              = " + DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + ", " +
                        "           colonia                      = " + DAUtileriasSQL.CadenaParaSQL(Colonia) + ", " +
                        "           localidad                    = " + DAUtileriasSQL.CadenaParaSQL(Localidad) + ", " +
                        "           referencia                   = " + DAUtileriasSQL.CadenaParaSQL(Referencia) + ", " +
                        "           municipio                    = " + DAUtileriasSQL.CadenaParaSQL(Municipio) + ", " +
                        "           estado                       = " + DAUtileriasSQL.CadenaParaSQL(Estado) + ", " +
                        "           pais                         = " + DAUtileriasSQL.CadenaParaSQL(Pais) + ", " +
                        "           codigo_postal                = " + DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + ", " +
                        "           calle_expedido_en            = " + DAUtileriasSQL.CadenaParaSQL(CalleExpedicion) + ", " +
                        "           numero_exterior_expedido_en  = " + DAUtileriasSQL.CadenaParaSQL(NumeroExteriorExpedicion) + ", " +
                        "           numero_interior_expedido_en  = " + DAUtileriasSQL.CadenaParaSQL(NumeroInteriorExpedicion) + ", " +
                        "           colonia_expedido_en          = " + DAUtileriasSQL.CadenaParaSQL(ColoniaExpedicion) + ", " +
                        "           localidad_expedido_en        = " + DAUtileriasSQL.CadenaParaSQL(LocalidadExpedicion) + ", " +
                        "           referencia_expedido_en       = " + DAUtileriasSQL.CadenaParaSQL(ReferenciaExpedicion) + ", " +
                        "           municipio_expedido_en        = " + DAUtileriasSQL.CadenaParaSQL(MunicipioExpedicion) + ", " +
                        "           estado_expedido_en           = " + DAUtileriasSQL.CadenaParaSQL(EstadoExpedicion) + ", " +
                        "           pais_expedido_en             = " + DAUtileriasSQL.CadenaParaSQL(PaisExpedicion) + ", " +
                        "           codigo_postal_expedido_en    = " + DAUtileriasSQL.CadenaParaSQL(CodigoPostalExpedicion) + ", " +
                        "           id_usr                       = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ", " +
                        "          f_m                          = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + " " +
                        " where    id_remision                  = " + DAUtileriasSQL.NumeroParaSQL(IdRemision);

                // Runs through cnx.ExecuteNonQuery(query) rather than the DbCommand route that
                // Insertar uses. Any value the call returns is not used.
                cnx.ExecuteNonQuery(query);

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
        /// Validar runs with Borrar, so only the remision existence check applies and the RFC is
        /// not examined. Every row with this IdRemision is deleted, and true is returned even when
        /// none matched.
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

                query = " delete from   remisiones_emisor " +
                        " where  id_remision = " + DAUtileriasSQL.NumeroParaSQL(IdRemision);

                // Any exception from the delete, including a constraint failure, goes to the catch
                // and is rolled back there when this method began the transaction.
                cnx.ExecuteNonQuery(query);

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
        /// Loads the first row for IdRemision into the record. If none exists, the record stays as
        /// it was and the result is still true, so callers must check the fields to tell whether a
        /// row was found.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();

            try
            {
                string query;
                // with(nolock) is a SQL Server table hint that reads without shared locks, so the
                // query can see data that other transactions have not committed.
                query = " select     t1.* " +
                        " from       remisiones_emisor t1 with(nolock) " +
                        " where      id_remision = " + DAUtileriasSQL.NumeroParaSQL(IdRemision);

                DataTable dtTemp = cnx.CrearDataTable(query);

                if (dtTemp.Rows.Count > 0)
                {
                    DataRow dtRow = dtTemp.Rows[0];
                    // Assignments happen one by one. If a later step throws, such as a date cast
                    // below, the fields already set keep the new row's values while the method
                    // returns false.
                    registro.IdRemision = dtRow["id_remision"].ToString();
                    // Assigned to the record field directly, not through the RFC property, so the
                    // stored text is kept without stripping.
                    registro.RFC = dtRow["rfc"].ToString();
                    registro.Nombre = dtRow["nombre"].ToString();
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
                    registro.CalleExpedicion = dtRow["calle_expedido_en"].ToString();
                    registro.NumeroExteriorExpedicion = dtRow["numero_exterior_expedido_en"].ToString();
                    registro.NumeroInteriorExpedicion = dtRow["numero_interior_expedido_en"].ToString();
                    registro.ColoniaExpedicion = dtRow["colonia_expedido_en"].ToString();
                    registro.LocalidadExpedicion = dtRow["localidad_expedido_en"].ToString();
                    registro.ReferenciaExpedicion = dtRow["referencia_expedido_en"].ToString();
                    registro.MunicipioExpedicion = dtRow["municipio_expedido_en"].ToString();
                    registro.EstadoExpedicion = dtRow["estado_expedido_en"].ToString();
                    registro.PaisExpedicion = dtRow["pais_expedido_en"].ToString();
                    registro.CodigoPostalExpedicion = dtRow["codigo_postal_expedido_en"].ToString();
                    registro.IdUsr = dtRow["id_usr"].ToString();
                    // A NULL in f_r or f_m makes this cast throw InvalidCastException, which the
                    // catch records as a message before returning false.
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
    }
}
