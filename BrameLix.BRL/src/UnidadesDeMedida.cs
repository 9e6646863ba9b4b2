/*
 * Holds one unit-of-measure record and moves it to and from the unidades_medida table through a
 * caller-supplied DAConexion. The public properties forward to a nested RegistroDatos, while
 * IdUsr, FR and FM change only when Consultar loads a row. Insertar, Modificar and Borrar each
 * call Validar first and build a SQL string with the DAUtileriasSQL formatters. Each runs its
 * statement in a transaction that it commits or rolls back only when its own BeginTransaction call
 * returned true. Results come back as bools, with the reasons kept in MensajesSistema.
 */
using System;
using System.Data;
using System.Data.Common;
using BrameLix.DAL;


namespace BrameLix.BRL
{
    public class UnidadesDeMedida
    {

        /// <summary>
        /// All values live here so that Inicializar can reset them in one call and
        /// UnidadMedidaSelector can fill them through Registro.
        /// </summary>
        private UnidadesDeMedida.RegistroDatos registro;
        private DAMensajesSistema mensajesSistema;

        public UnidadesDeMedida()
        {
            registro = new UnidadesDeMedida.RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public string IdUnidadMedida
        {
            get { return registro.IdUnidadMedida; }
            set { registro.IdUnidadMedida = value; }
        }

        public string Nombre
        {
            get { return registro.Nombre; }
            set { registro.Nombre = value; }
        }

        public string ClaveUnidad { get { return registro.ClaveUnidad; } set { registro.ClaveUnidad = value; } }
        public string IdCompania { get { return registro.IdCompania; } set { registro.IdCompania = value; } }
        public DAL.TiposUnidadesMedida TipoUnidadMedida { get { return registro.TipoUnidadMedida; } set { registro.TipoUnidadMedida = value; } }
        /// <summary>
        /// Read-only text taken from the enum name of TipoUnidadMedida. It does not use
        /// RegistroDatos.DescUnidadMedida.
        /// </summary>
        public string DescUnidadMedida { get { return registro.TipoUnidadMedida.ToString(); } }
        public string Simbolo { get { return registro.Simbolo; } set { registro.Simbolo = value; } }
        public string Descripcion { get { return registro.Descripcion; } set { registro.Descripcion = value; } }
        public string PatronDeMedida { get { return registro.PatronDeMedida; } set { registro.PatronDeMedida = value; } }
        public string Magnitud { get { return registro.Magnitud; } set { registro.Magnitud = value; } }
        /// <summary>
        /// IdUsr, FR and FM have no setters. Insertar and Modificar write the connection's user and
        /// the current time straight into SQL, so these values reflect the stored row only after
        /// Consultar.
        /// </summary>
        public string IdUsr { get { return registro.IdUsr; } }
        public DateTime FR { get { return registro.FR; } }
        public DateTime FM { get { return registro.FM; } }

        /// <summary>
        /// Marked internal so other classes in this assembly, such as UnidadMedidaSelector, can
        /// fill fields that lack public setters, FR among them.
        /// </summary>
        internal UnidadesDeMedida.RegistroDatos Registro { get { return this.registro; } }
        public DAMensajesSistema MensajesSistema { get { return mensajesSistema; } }

        /// <summary>
        /// Clears both the record and the message list, so one object can be reused for a new
        /// record.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Clears earlier messages, then records one message per failed rule and keeps checking, so
        /// the caller sees every problem at once. The id must parse as an int for every operation;
        /// the rules in the block below apply only to inserts and updates. For example, an empty
        /// IdUnidadMedida on an update records both the "debe ser numérico" and the "Debe
        /// especificar un IdUnidadMedida" messages.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();

            bool ERROR = false;

            try { int.Parse(this.IdUnidadMedida); }
            catch { ERROR = true; this.mensajesSistema.RegistrarMensaje("IdUnidadMedida debe ser numérico"); }

            // IdCompania must parse as an int, and Simbolo and Descripcion must be non-blank after
            // trimming. Nombre, ClaveUnidad, PatronDeMedida and Magnitud are not checked.
            if (tipoAfectacionBD == TipoAfectacionBD.Insertar || tipoAfectacionBD == TipoAfectacionBD.Modificar)
            {
                if (DAUtileriasSIS.ObjectToString(this.IdUnidadMedida).Trim() == string.Empty) { ERROR = true; this.mensajesSistema.RegistrarMensaje("Debe especificar un IdUnidadMedida"); }
                try { int.Parse(this.IdCompania); }
                catch { ERROR = true; this.mensajesSistema.RegistrarMensaje("IdCompania debe ser numerico"); }
                if (DAUtileriasSIS.ObjectToString(this.Simbolo).Trim() == string.Empty) { ERROR = true; this.mensajesSistema.RegistrarMensaje("Debe especificar el simbolo"); }
                if (DAUtileriasSIS.ObjectToString(this.Descripcion).Trim() == string.Empty) { ERROR = true; this.mensajesSistema.RegistrarMensaje("Debe especificar la Descripción"); }
                if (DAUtileriasSIS.ObjectToString(this.TipoUnidadMedida).Trim() == string.Empty) { ERROR = true; this.mensajesSistema.RegistrarMensaje("Debe especificar una unidad de medida"); }

            }

            return !ERROR;
        }

        /// <summary>
        /// A non-numeric IdUnidadMedida, such as "" or "abc", is replaced by the next id before
        /// validation. A numeric one, such as "12", is kept as given.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {

            string cmdSQL;
            bool empezar_transaccion = false;

            try
            {
                int.Parse(this.IdUnidadMedida);
            }
            catch
            {
                // The new id is written back through the property, so after a successful insert
                // the caller can read the assigned id from the object.
                this.IdUnidadMedida = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_unidad_medida", "unidades_medida").ToString();
            }

            // Validation runs after the id is assigned, so its numeric check normally passes here
            // and the remaining rules decide.
            if (!this.Validar(cnx, TipoAfectacionBD.Insertar)) { return false; }

            try
            {

                // The flag records whether this call opened the transaction; the commit and
                // rollback below run only when it is true.
                empezar_transaccion = cnx.BeginTransaction();

                // f_r and f_m both take DateTime.Now at the time the string is built. id_usr comes
                // from the connection's user, not from IdUsr.
                cmdSQL = " insert into unidades_medida " +
                            "(            id_unidad_medida," +
                            "            id_compania," +
                            "            Nombre," +
                            "            id_ClaveUnidad," +
                            "            tipo_unidad_medida," +
                            "            simbolo," +
                            "            descripcion," +
                            "            patron_de_medida," +
                            "            magnitud," +
                            "            id_usr," +
                            "            f_r," +
                            "            f_m) values(" + DAUtileriasSQL.NumeroParaSQL(this.IdUnidadMedida) + "," +
                            "        " + DAUtileriasSQL.NumeroParaSQL(this.IdCompania) + " ," +
                            "         " + DAUtileriasSQL.CadenaParaSQL(this.Nombre) + " ," +
                            "         " + DAUtileriasSQL.CadenaParaSQL(this.ClaveUnidad) + " ," +
                            "         " + (int)this.TipoUnidadMedida + " ," +
                            "         " + DAUtileriasSQL.CadenaParaSQL(this.Simbolo) + " ," +
                            "         " + DAUtileriasSQL.CadenaParaSQL(this.Descripcion) + " ," +
                            "         " + DAUtileriasSQL.CadenaParaSQL(this.PatronDeMedida) + " ," +
                            "        " + DAUtileriasSQL.CadenaParaSQL(this.Magnitud) + "," +
                            "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                            "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                            "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";



                cnx.ExecuteNonQuery(cmdSQL);

                if (empezar_transaccion) { cnx.CommitTransaction(); }

                return true;

            }
            catch (Exception ex)
            {
                // Any exception from building or running the statement becomes a message and a
                // false result instead of propagating.
                if (empezar_transaccion) { cnx.RollbackTransaction(); }
                this.mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        public bool Modificar(DAConexion cnx)
        {
            string cmdSQL;
            bool empezar_transaccion = false;

            if (!this.Validar(cnx, TipoAfectacionBD.Modificar)) { return false; }

            try
            {

                empezar_transaccion = cnx.BeginTransaction();

                // Only the listed columns change, and id_usr and f_m are restamped.
                // tipo_unidad_medida, f_r and the id itself stay as stored.
                cmdSQL = " update " +
                         "   unidades_medida " +
                         " set " +
                         "      id_compania          = " + DAUtileriasSQL.NumeroParaSQL(this.IdCompania) + "," +
                         "      Nombre               = " + DAUtileriasSQL.CadenaParaSQL(this.Nombre) + "," +
                         "      id_ClaveUnidad       = " + DAUtileriasSQL.CadenaParaSQL(this.ClaveUnidad) + "," +
                         "      magnitud             = " + DAUtileriasSQL.CadenaParaSQL(this.Magnitud) + "," +
                         "      simbolo              = " + DAUtileriasSQL.CadenaParaSQL(this.Simbolo) + "," +
                         "      descripcion          = " + DAUtileriasSQL.CadenaParaSQL(this.Descripcion) + "," +
                         "      patron_de_medida     = " + DAUtileriasSQL.CadenaParaSQL(this.PatronDeMedida) + "," +
                         "       id_usr               = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                         "      f_m                  = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                         " where " +
                         "    id_unidad_medida     = " + DAUtileriasSQL.NumeroParaSQL(this.IdUnidadMedida);

                // The affected-row count is not read, so an id with no matching row still returns
                // true.
                cnx.ExecuteNonQuery(cmdSQL);


                if (empezar_transaccion) { cnx.CommitTransaction(); }

                return true;
            }
            catch (Exception ex)
            {
                if (empezar_transaccion) { cnx.RollbackTransaction(); }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        public bool Borrar(DAConexion cnx)
        {
            string cmdSQL;
            bool empezar_transaccion = false;

            // With Eliminar, Validar checks only that the id is numeric.
            if (!this.Validar(cnx, TipoAfectacionBD.Eliminar)) { return false; }

            try
            {

                empezar_transaccion = cnx.BeginTransaction();

                // T-SQL accepts delete without from; the where clause limits it to the one id.
                cmdSQL = " delete" +
                         "   unidades_medida " +
                         " where " +
                         "    id_unidad_medida = " + DAUtileriasSQL.NumeroParaSQL(this.IdUnidadMedida);
                cnx.ExecuteNonQuery(cmdSQL);


                if (empezar_transaccion) { cnx.CommitTransaction(); }

                return true;

            }
            catch (Exception ex)
            {
                if (empezar_transaccion) { cnx.RollbackTransaction(); }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reloads the record for the current IdUnidadMedida, including IdUsr, FR and FM. It
        /// returns false with a message both when no row matches and when a read or cast fails.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();

            try
            {
                string cmdSQL = " select " +
                 "   * " +
                 " from " +
                 "    unidades_medida with(nolock) " +
                 " where " +
                 "    id_unidad_medida = " + DAUtileriasSQL.NumeroParaSQL(this.IdUnidadMedida);

                DataTable dt = cnx.CrearDataTable(cmdSQL);

                // Only the first row is used.
                foreach (DataRow dr in dt.Rows)
                {
                    registro.IdUnidadMedida = dr["id_unidad_medida"].ToString();
                    registro.IdCompania = dr["id_compania"].ToString();
                    // A null type becomes NoAsignado. Otherwise the stored integer is cast to the
                    // enum, e.g. 2 becomes the member with value 2.
                    registro.TipoUnidadMedida = dr.IsNull("tipo_unidad_medida") ? DAL.TiposUnidadesMedida.NoAsignado : (DAL.TiposUnidadesMedida)Convert.ToInt32(dr["tipo_unidad_medida"]);
                    registro.PatronDeMedida = dr["patron_de_medida"].ToString();
                    registro.Magnitud = dr["magnitud"].ToString();
                    registro.IdUsr = dr["id_usr"].ToString();
                    // A null f_r keeps whatever FR held before. f_m below is cast directly, so a
                    // null there throws and Consultar returns false with the exception's message.
                    if (!dr.IsNull("f_r")) { registro.FR = Convert.ToDateTime(dr["f_r"]); }
                    registro.ClaveUnidad = dr["id_ClaveUnidad"].ToString();
                    registro.Nombre = dr["Nombre"].ToString();
                    registro.Simbolo = dr["simbolo"].ToString();
                    registro.Descripcion = dr["Descripcion"].ToString();
                    registro.FM = (DateTime)dr["f_m"];
                    return true;
                }

                // Reached only when the query returned no rows, because the loop returns on its
                // first row.
                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla unidades_de_medida para id_unidad_medida = " + this.IdUnidadMedida);
                return false;
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        #region Registro de Datos
        /// <summary>
        /// Plain field container behind the outer class's properties; the outer class never reads
        /// DescUnidadMedida from it.
        /// </summary>
        public class RegistroDatos
        {
            public string IdUnidadMedida;
            public string ClaveUnidad;
            public string Nombre;
            public string IdCompania;

            public DAL.TiposUnidadesMedida TipoUnidadMedida;
            public string DescUnidadMedida;

            public string Simbolo;
            public string Descripcion;

            public string PatronDeMedida;
            public string Magnitud;

            public string IdUsr;
            public DateTime FR;
            public DateTime FM;

            public RegistroDatos()
            {
                this.Inicializar();
            }

            /// <summary>
            /// Resets strings to empty, the type to NoAsignado and both dates to a fixed sentinel
            /// DateTime. That sentinel is what callers see for FR and FM before Consultar fills
            /// them.
            /// </summary>
            public void Inicializar()
            {
                this.IdUnidadMedida = "";
                this.Nombre = "";

                this.ClaveUnidad = "";
                this.IdCompania = "";

                this.TipoUnidadMedida = DAL.TiposUnidadesMedida.NoAsignado;
                this.DescUnidadMedida = "";

                this.Simbolo = "";
                this.Descripcion = "";

                this.Magnitud = "";
                this.PatronDeMedida = "";


                this.IdUsr = "";
                this.FR = new DateTime(1900, 1, 1);
                this.FM = new DateTime(1900, 1, 1);
            }
        }
        #endregion
    }
}
