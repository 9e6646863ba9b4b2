/*
 * Manages the usuarios_funcionalidades_web rows that grant a user a web functionality. Validar
 * confirms the user exists in usuarios and the functionality in funcionalidades_web. Insertar,
 * Modificar and Borrar call Validar first, then send SQL through the caller's DAConexion inside a
 * transaction they commit or roll back only if they started it. AplicarMasivo replaces a user's
 * whole set in one transaction by deleting the existing rows and calling Insertar on each list
 * item on the same connection. Results come back as bools, with the reasons kept in
 * MensajesSistema.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using BrameLix.DAL;


namespace BrameLix.BRL
{
    public class UsuariosFuncionalidadesWeb
    {
        private UsuariosFuncionalidadesWeb.RegistroDatos registro;
        private DAMensajesSistema mensajesSistema;

        public UsuariosFuncionalidadesWeb()
        {
            registro = new UsuariosFuncionalidadesWeb.RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }



        /// <summary>
        /// Ids stay as strings; DAUtileriasSQL.NumeroParaSQL formats them when the SQL is built.
        /// </summary>
        public string IdUsuario { get { return registro.IdUsuario; } set { registro.IdUsuario = value; } }
        public string IdFuncionalidad { get { return registro.IdFuncionalidad; } set { registro.IdFuncionalidad = value; } }


        public string IdUsr { get { return registro.IdUsr; } }
        public DateTime FR { get { return registro.FR; } }
        public DateTime FM { get { return registro.FM; } }


        internal UsuariosFuncionalidadesWeb.RegistroDatos Registro { get { return this.registro; } }
        public DAMensajesSistema MensajesSistema { get { return mensajesSistema; } }

        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Runs the same checks for every tipoAfectacionBD. A false lookup records a "no existe"
        /// message and an exception records a "Debe especificar" message. Both checks run, so one
        /// call can leave two messages.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();

            bool ERROR = false;

            try
            {
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "usuarios", "id_usuario = " + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario)))
                {
                    ERROR = true; this.mensajesSistema.RegistrarMensaje("Id Usuario no existe en la tabla Usuarios");
                }

            }
            catch
            {
                ERROR = true; this.mensajesSistema.RegistrarMensaje("Debe especificar Id Usuario");
            }

            try
            {
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "funcionalidades_web", "id_funcionalidad = " + DAUtileriasSQL.NumeroParaSQL(this.IdFuncionalidad)))
                {
                    ERROR = true; this.mensajesSistema.RegistrarMensaje("IdFuncionalidad no existe en la tabla de Funcionalidades");
                }

            }
            catch
            {
                ERROR = true; this.mensajesSistema.RegistrarMensaje("Debe especificar Id Funcionalidad");
            }

            return !ERROR;
        }

        /// <summary>
        /// If the user already has this functionality, nothing is written and true is returned, so
        /// granting it twice does no harm.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            string cmdSQL;
            bool empezar_transaccion = false;

            if (!this.Validar(cnx, TipoAfectacionBD.Insertar)) { return false; }

            try
            {

                // The duplicate check runs before the transaction starts, outside it.
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "usuarios_funcionalidades_web", "id_usuario = " + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) + " and id_funcionalidad = " + DAUtileriasSQL.NumeroParaSQL(this.IdFuncionalidad)))
                {

                    empezar_transaccion = cnx.BeginTransaction();

                    cmdSQL = " insert into usuarios_funcionalidades_web " +
                                "(            id_usuario," +
                                "            id_funcionalidad," +
                                "            id_usr," +
                                "            f_r," +
                                "            f_m) values(" + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) + "," +
                                "        " + DAUtileriasSQL.NumeroParaSQL(this.IdFuncionalidad) + " ," +
                                "         " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                                "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                                "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

                    cnx.DbCommand.CommandText = cmdSQL;
                    cnx.DbCommand.ExecuteNonQuery();


                    if (empezar_transaccion) { cnx.CommitTransaction(); }
                }

                return true;

            }
            catch (Exception ex)
            {
                if (empezar_transaccion) { cnx.RollbackTransaction(); }
                this.mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        public bool Modificar(DAConexion cnx)
        {
            string cmdSQL;
            bool empezar_transaccion = false;

            // Rewrites only id_usr and f_m for the pair.
            if (!this.Validar(cnx, TipoAfectacionBD.Modificar)) { return false; }

            try
            {

                empezar_transaccion = cnx.BeginTransaction();

                cmdSQL = " update " +
                         "   usuarios_funcionalidades_web " +
                         " set " +
                         "       " +
                         "      id_usr         = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                         "      f_m            = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                         " where " +
                         "    id_usuario     = " + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) +
                         " and          id_funcionalidad = " + DAUtileriasSQL.NumeroParaSQL(this.IdFuncionalidad);

                cnx.DbCommand.CommandText = cmdSQL;
                // The affected-row count is not checked, so a pair with no row still returns true.
                cnx.DbCommand.ExecuteNonQuery();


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

            // Validar checks the full pair, so both ids must exist before anything is deleted.
            if (!this.Validar(cnx, TipoAfectacionBD.Eliminar)) { return false; }

            try
            {

                empezar_transaccion = cnx.BeginTransaction();

                cmdSQL = " delete " +
                         "   usuarios_funcionalidades_web " +
                         " where " +
                         "    id_usuario     = " + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario);

                // With an empty IdFuncionalidad the filter is id_usuario alone, which covers every
                // functionality of that user. This branch is taken only if Validar above accepted
                // the empty value.
                if (this.IdFuncionalidad != string.Empty)
                {
                    cmdSQL = cmdSQL + " and          id_funcionalidad = " + DAUtileriasSQL.NumeroParaSQL(this.IdFuncionalidad);
                }

                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();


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
        /// Replaces all of idUsuario's functionalities with the list in one transaction; an empty
        /// list leaves the user with none.
        /// </summary>
        public bool AplicarMasivo(DAConexion cnx, string idUsuario, List<UsuariosFuncionalidadesWeb> listaUsuariosFuncionalidades)
        {
            string cmdSQL;
            bool empezar_transaccion = false;

            try
            {

                empezar_transaccion = cnx.BeginTransaction();

                // The DELETE text is built first but runs only when ExisteRegistro finds rows for
                // the user; a user with no rows skips the statement.
                cmdSQL = " delete from " +
                    "    usuarios_funcionalidades_web " +
                    " where " +
                    "    id_usuario = " + DAUtileriasSQL.NumeroParaSQL(idUsuario);

                if (DAUtileriasSQL.ExisteRegistro(cnx, "usuarios_funcionalidades_web", "id_usuario = " + DAUtileriasSQL.NumeroParaSQL(idUsuario)))
                {
                    cnx.ExecuteNonQuery(cmdSQL);
                }

                foreach (UsuariosFuncionalidadesWeb UsuariosFunc in listaUsuariosFuncionalidades)
                {
                    // idUsuario overrides whatever user id each item carried.
                    UsuariosFunc.IdUsuario = idUsuario;
                    // Insertar validates each item, so a functionality missing from
                    // funcionalidades_web fails the whole batch. That item's last message becomes
                    // the exception text, which the catch below records in this object's messages.
                    if (!UsuariosFunc.Insertar(cnx)) throw new Exception(UsuariosFunc.MensajesSistema.UltimoMensaje());
                }

                if (empezar_transaccion) { cnx.CommitTransaction(); }

                return true;
            }
            catch (Exception ex)
            {
                // The delete above is undone along with any inserts, so on failure the user keeps
                // the previous set.
                if (empezar_transaccion) { cnx.RollbackTransaction(); }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies each matching row into the record, so with several rows the last one wins. No
        /// match returns true with the record unchanged. False comes only from an exception, such
        /// as a null date failing its cast.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();

            try
            {
                string cmdSQL = " select " +
                 "   * " +
                 " from " +
                 "    usuarios_funcionalidades_web with(nolock) " +
                 " where " +
                 "    id_usuario     = " + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) +
                 " and          id_funcionalidad = " + DAUtileriasSQL.NumeroParaSQL(this.IdFuncionalidad);

                DataTable dt = cnx.CrearDataTable(cmdSQL);

                foreach (DataRow dr in dt.Rows)
                {
                    registro.IdUsuario = dr["id_usuario"].ToString();
                    registro.IdFuncionalidad = dr["id_funcionalidad"].ToString();
                    registro.IdUsr = dr["id_usr"].ToString();
                    registro.FR = (System.DateTime)dr["f_r"];
                    registro.FM = (System.DateTime)dr["f_m"];
                }

                return true;
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        #region Registro de Datos
        /// <summary>
        /// Field store behind the properties; the outer class reads and writes its fields directly.
        /// </summary>
        public class RegistroDatos
        {
            public string IdUsuario;
            public string IdFuncionalidad;

            public string IdUsr;
            public DateTime FR;
            public DateTime FM;

            public RegistroDatos()
            {
                this.Inicializar();
            }

            /// <summary>
            /// Empties the ids and IdUsr and sets FR and FM to a fixed sentinel DateTime until
            /// Consultar loads real values.
            /// </summary>
            public void Inicializar()
            {
                this.IdUsuario = "";
                this.IdFuncionalidad = "";
                this.IdUsr = "";
                this.FR = new DateTime(1900, 1, 1);
                this.FM = new DateTime(1900, 1, 1);
            }
        }
        #endregion
    }
}
