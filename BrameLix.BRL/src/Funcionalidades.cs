/*
 * Holds one row of the funcionalidades table in memory and moves it to and from the database
 * through a DAConexion. Callers set IdFuncionalidad, Descripcion and IdGrupoFuncionalidad, then
 * call Insertar, Modificar, Borrar or Consultar. Each write first runs Validar, which clears and
 * refills the shared DAMensajesSistema, and then runs its SQL inside a transaction that it commits
 * or rolls back itself. Failures come back as a false return with readable reasons in
 * MensajesSistema, apart from the id lookup in Insertar noted there.
 */
using BrameLix.DAL;
using System.Data;
using System;

namespace BrameLix.BRL
{
    public class Funcionalidades
    {
        /// <summary>
        /// Plain field bag for one row; the selector fills it directly through the internal
        /// Registro property, bypassing the read-only IdUsr, FR and FM properties.
        /// </summary>
        public class RegistroDatos
        {
            public string IdFuncionalidad;
            public string Descripcion;
            public string IdGrupoFuncionalidad;
            public string IdUsr;
            public System.DateTime FR;
            public System.DateTime FM;

            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// Resets every field to an empty string and both dates to 1900-01-01, the values a
            /// record has before Consultar or a selector loads it.
            /// </summary>
            public void Inicializar()
            {
                IdFuncionalidad = "";
                Descripcion = "";
                IdGrupoFuncionalidad = "";
                IdUsr = "";
                FR = new System.DateTime(1900, 1, 1);
                FM = new System.DateTime(1900, 1, 1);
            }
        }

        /// <summary>
        /// Backs all public properties; Consultar overwrites it and the write methods read it to
        /// build their SQL.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Shared message list: Validar and Consultar clear it and every failing step appends to
        /// it, so after a false return it holds the reasons.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        public Funcionalidades()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public string IdFuncionalidad
        {
            get { return registro.IdFuncionalidad; }
            set { registro.IdFuncionalidad = value; }
        }

        public string Descripcion
        {
            get { return registro.Descripcion; }
            set { registro.Descripcion = value; }
        }

        public string IdGrupoFuncionalidad
        {
            get { return registro.IdGrupoFuncionalidad; }
            set { registro.IdGrupoFuncionalidad = value; }
        }

        /// <summary>
        /// Read-only because the write methods take the user from cnx.IdUsuario and the dates from
        /// the clock; these values only change through Consultar or a selector.
        /// </summary>
        public string IdUsr { get { return registro.IdUsr; } }
        public System.DateTime FR { get { return registro.FR; } }
        public System.DateTime FM { get { return registro.FM; } }

        internal RegistroDatos Registro { get { return registro; } }
        public DAMensajesSistema MensajesSistema { get { return mensajesSistema; } }

        /// <summary>
        /// Clears both the row and the messages so the instance can be reused for another record.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Returns true only when no rule failed, and reports every failed rule rather than just
        /// the first. For e_Borrar only the id is checked; e_Insertar and e_Modificar also require
        /// a non-blank description and an existing group.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            int aux;
            // Messages from any earlier call are dropped here, so the list reflects only this
            // validation.
            mensajesSistema.Inicializar();
            bool errores = false;

            try
            {
                // int.Parse rejects null, empty and non-numeric text as well as values outside the
                // int range; for example "12" passes, while "" or "12a" lead to the message below.
                aux = int.Parse(IdFuncionalidad);
            }
            catch
            {
                errores = true;
                mensajesSistema.RegistrarMensaje("Debe especificar Id Funcionalidad");
            }

            if (tipoAfectacionBD == TipoAfectacionBD.e_Insertar || tipoAfectacionBD == TipoAfectacionBD.e_Modificar)
            {
                if (DAUtileriasSIS.ObjectToString(Descripcion).Trim() == "")
                {
                    errores = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Descripción");
                }

                // A non-numeric group id makes int.Parse throw and a missing row throws
                // explicitly, so both cases end in the same message.
                try
                {
                    if (!DAUtileriasSQL.ExisteRegistro(cnx, "grupos_funcionalidades",
                                                        "id_grupo_funcionalidad = " + int.Parse(IdGrupoFuncionalidad)))
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    errores = true;
                    mensajesSistema.RegistrarMensaje("Id Grupo Funcionalidad no existe en la tabla Grupos Funcionalidades");
                }

            }

            return !errores;
        }

        /// <summary>
        /// Returns false either when validation fails or when the insert throws; in both cases the
        /// reasons are in MensajesSistema.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            int cantidadDatosAfectados;
            string cmdSQL;
            bool transaccionIniciada = false;

            // If IdFuncionalidad does not parse, it is replaced before validation by the text of
            // ObtenerSiguienteId's result; "15" is kept as given, while "" is replaced. An
            // exception from ObtenerSiguienteId is not caught here and leaves the method.
            try
            {
                int.Parse(IdFuncionalidad);
            }
            catch
            {
                IdFuncionalidad = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_funcionalidad", "funcionalidades").ToString();
            }

            if (!Validar(cnx, TipoAfectacionBD.e_Insertar))
                return false;

            try
            {
                // The commit and rollback below happen only when this call reports that it began
                // the transaction.
                transaccionIniciada = cnx.BeginTransaction();

                // Both f_r and f_m get the current time, and id_usr comes from the connection's
                // user rather than the IdUsr property. The ids go in unquoted, which relies on
                // Validar having shown that they parse as integers.
                cmdSQL = " insert into funcionalidades ( " +
                         "            id_funcionalidad, " +
                         "            descripcion, " +
                         "            id_grupo_funcionalidad, " +
                         "            id_usr, " +
                         "            f_r, " +
                         "            f_m) values(" + IdFuncionalidad + "," +
                         "        " + DAUtileriasSQL.CadenaParaSQL(Descripcion) + "," +
                         "        " + IdGrupoFuncionalidad + "," +
                         "        " + cnx.IdUsuario + "," +
                         "        " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + "," +
                         "        " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + ")";

                cnx.DbCommand.CommandText = cmdSQL;
                cantidadDatosAfectados = cnx.DbCommand.ExecuteNonQuery();

                if (transaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (transaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Rewrites descripcion, the group, id_usr and f_m for the row with IdFuncionalidad; f_r
        /// keeps its insert value.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            int cantidadDatosAfectados;
            string cmdSQL;
            bool transaccionIniciada = false;

            if (!Validar(cnx, TipoAfectacionBD.e_Modificar))
                return false;

            try
            {
                transaccionIniciada = cnx.BeginTransaction();

                cmdSQL = " update   funcionalidades set " +
                         "      descripcion            = " + DAUtileriasSQL.CadenaParaSQL(Descripcion) + "," +
                         "      id_grupo_funcionalidad = " + IdGrupoFuncionalidad + "," +
                         "      id_usr                 = " + cnx.IdUsuario + "," +
                         "      f_m                    = " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + " " +
                         " where    id_funcionalidad       = " + IdFuncionalidad;

                cnx.DbCommand.CommandText = cmdSQL;
                // The affected-row count is not examined, so an id that matches no row still
                // returns true.
                cantidadDatosAfectados = cnx.DbCommand.ExecuteNonQuery();

                if (transaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (transaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Deleting needs only a numeric id; the row is kept while any usuarios_funcionalidades row
        /// still refers to it.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {
            int cantidadDatosAfectados;
            string cmdSQL;
            bool transaccionIniciada = false;

            if (!Validar(cnx, TipoAfectacionBD.e_Borrar))
                return false;

            try
            {
                transaccionIniciada = cnx.BeginTransaction();

                // The dependency check runs inside the transaction, and its exception is rolled
                // back and turned into the message by the catch below.
                if (DAUtileriasSQL.ExisteRegistro(cnx, "usuarios_funcionalidades", "id_funcionalidad = " + IdFuncionalidad))
                {
                    throw new Exception("La funcionalidad no puede ser borrada porque tiene informción dependiente en la tabla Usuarios Funcionalidades");
                }

                cmdSQL = " delete from   funcionalidades where  id_funcionalidad = " + IdFuncionalidad;

                cnx.DbCommand.CommandText = cmdSQL;
                cantidadDatosAfectados = cnx.DbCommand.ExecuteNonQuery();

                if (transaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (transaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads the row whose id equals IdFuncionalidad into this object. If no row matches, the
        /// fields keep their current values and the method still returns true; a non-numeric id
        /// ends in the catch and returns false.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            string cmdSQL;
            DataTable tabla;

            mensajesSistema.Inicializar();

            try
            {
                cmdSQL = " select   t1.* " +
                         "from     funcionalidades t1 with(nolock) " +
                         "where    id_funcionalidad = " + int.Parse(IdFuncionalidad);

                tabla = cnx.CrearDataTable(cmdSQL);
                foreach (DataRow dataRow in tabla.Rows)
                {
                    registro.IdFuncionalidad = dataRow["id_funcionalidad"].ToString();
                    registro.Descripcion = dataRow["descripcion"].ToString();
                    registro.IdGrupoFuncionalidad = dataRow["id_grupo_funcionalidad"].ToString();
                    registro.IdUsr = dataRow["id_usr"].ToString();
                    // These casts throw when f_r or f_m is NULL in the database, and the catch
                    // reports that as a message.
                    registro.FR = (System.DateTime)dataRow["f_r"];
                    registro.FM = (System.DateTime)dataRow["f_m"];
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
