/*
 * Keeps one row of the asociados_usuarios link table, which ties an associate to a user id and a
 * login user id, and inserts, updates, deletes and reads it through a DAConexion. The public
 * properties read and write the current RegistroDatos. Errors go into the shared DAMensajesSistema
 * instead of being thrown, so callers check the Boolean result and then read MensajesSistema.
 * Insertar and Modificar run Validar first, while Borrar and Consultar do not. Consultar fills
 * Registros and leaves the last row read as the current record.
 */
using System;
using System.Collections.Generic;
using System.Data;

using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class AsociadosUsuarios
    {
        /// <summary>
        /// Current record. Consultar replaces this reference, so a RegistroDatos obtained earlier
        /// from Registro no longer reflects the properties.
        /// </summary>
        private RegistroDatos        registro;
        private List<RegistroDatos>  registros;
        private DAMensajesSistema    mensajesSistema;
        public AsociadosUsuarios()
        {
            registro = new RegistroDatos();
            registros = new List<RegistroDatos>();
            mensajesSistema = new DAMensajesSistema();
        }
        public string IdAsociado
        {
            get { return registro.IdAsociado; }
            set { registro.IdAsociado = value; }
        }
        public string IdUsuario
        {
            get { return registro.IdUsuario; }
            set { registro.IdUsuario = value; }
        }
        public string IdUsuarioLogin
        {
            get { return registro.IdUsuarioLogin; }
            set { registro.IdUsuarioLogin = value; }
        }
        /// <summary>
        /// IdUsr, FR and FM are read-only here and are filled by Consultar. Insertar and Modificar
        /// write id_usr and the dates on their own, from cnx.IdUsuario and the current time.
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
        public List<RegistroDatos> Registros
        {
            get { return registros; }
        }
        public RegistroDatos Registro
        {
            get { return registro; }
        }
        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }
        public class RegistroDatos
        {
            public string      IdAsociado;
            public string      IdUsuario;
            public string      IdUsuarioLogin;
            public string      IdUsr;
            public DateTime    FR;
            public DateTime    FM;
            public RegistroDatos()
            {
                Inicializar();
            }
            /// <summary>
            /// IdUsr is not reset here. On a new record it stays null, and on a reused one it keeps
            /// its old value.
            /// </summary>
            public void Inicializar()
            {
                IdAsociado = "";
                IdUsuario = "";
                IdUsuarioLogin = "";
                FR = DateTime.Now;
                FM = DateTime.Now;
            }
        }
        /// <summary>
        /// Registros is not cleared here, so rows from earlier Consultar calls remain in it.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }
        /// <summary>
        /// resultado turns true once any check fails, and the method returns its negation, so true
        /// means valid. Each failed check adds its own message without stopping, so one call can
        /// report several problems. Messages are not cleared first, so they add to any already
        /// held.
        /// </summary>
        public Boolean Validar(DAConexion         cnx,
                               TipoAfectacionBD   tipoAfectacion)
        {
            Boolean resultado = false;
            try
            {
                // A delete needs none of these checks. The empty test uses Trim, so a value of
                // only spaces counts as empty.
                if ((tipoAfectacion == TipoAfectacionBD.daInsert) || (tipoAfectacion == TipoAfectacionBD.daUpdate))
                {
                    if (DAUtileriasSIS.ObjectToString(IdAsociado).Trim() == String.Empty)
                    {
                        resultado = true;
                        mensajesSistema.RegistrarMensaje("El IdAsociado no puede ir vacio.");
                    }
                    if (DAUtileriasSIS.ObjectToString(IdUsuario).Trim() == String.Empty)
                    {
                        resultado = true;
                        mensajesSistema.RegistrarMensaje("El IdUsuario no puede ir vacio.");
                    }
                    if (DAUtileriasSIS.ObjectToString(IdUsuarioLogin).Trim() == String.Empty)
                    {
                        resultado = true;
                        mensajesSistema.RegistrarMensaje("El IdUsuarioLogin no puede ir vacio.");
                    }
                }
                // Only updates look the three ids up in the database; inserts only check that they
                // are not empty.
                if (tipoAfectacion == TipoAfectacionBD.daUpdate)
                {
                    if (!DAUtileriasSQL.ExisteRegistro(cnx, "Asociados", "id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado)))
                    {
                        resultado = true;
                        mensajesSistema.RegistrarMensaje("No existe el IdAsociado: " + IdAsociado + " en la tabla de asociados.");
                    }
                    if (!DAUtileriasSQL.ExisteRegistro(cnx, "usuarios", "id_usuario = " + DAUtileriasSQL.NumeroParaSQL(IdUsuario)))
                    {
                        resultado = true;
                        mensajesSistema.RegistrarMensaje("No existe el IdUsuario: " + IdUsuario + " en la tabla de usuarios. ");
                    }
                    // The login user is looked up in the usuarios table of the Efac_login
                    // database, not in the local usuarios table.
                    if (!DAUtileriasSQL.ExisteRegistro(cnx, "Efac_login.dbo.usuarios", "id_usuario = " + DAUtileriasSQL.NumeroParaSQL(IdUsuarioLogin)))
                    {
                        resultado = true;
                        mensajesSistema.RegistrarMensaje("No existe el IdUsuarioLogin: " + IdUsuarioLogin + " en la tabla de Efac_Login. ");
                    }
                }
            }
            catch (Exception excep)
            {
                // A failing lookup also makes the record invalid, with the full exception text as
                // the message.
                resultado = true;
                mensajesSistema.RegistrarMensaje(excep.ToString());
            }
            return !resultado;
        }
        public Boolean Insertar(DAConexion cnx)
        {
            String   cmdSQL;
            Boolean  lTransaccion = false;
            if (!Validar(cnx, TipoAfectacionBD.daInsert))
            {
                return false;
            }
            else
            {
                try
                {
                    // Commit and rollback run only when BeginTransaction returned true.
                    lTransaccion = cnx.BeginTransaction();
                    // id_usr comes from the connection's user, and f_r and f_m both get the
                    // current time. The IdUsr, FR and FM properties are not used.
                    cmdSQL = " insert into asociados_usuarios " +
                             "        (" +
                             "            id_asociado," +
                             "            id_usuario," +
                             "			  id_usuario_login," +
                             "            id_usr," +
                             "            f_r," +
                             "            f_m) " +
                             " values(" +
                             DAUtileriasSQL.NumeroParaSQL(IdAsociado) + "," +
                             "        " + DAUtileriasSQL.NumeroParaSQL(IdUsuario) + "," +
                             "		  " + DAUtileriasSQL.NumeroParaSQL(IdUsuarioLogin) + "," +
                             "        " + cnx.IdUsuario + "," +
                             "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                             "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
                    cnx.DbCommand.CommandText = cmdSQL;
                    cnx.DbCommand.ExecuteNonQuery();
                    if (lTransaccion)
                    {
                        cnx.CommitTransaction();
                    }
                    return true;
                }
                catch (Exception excep)
                {
                    if (lTransaccion)
                    {
                        cnx.RollbackTransaction();
                    }
                    mensajesSistema.RegistrarMensaje(excep.Message);
                    return false;
                }
            }
        }
        public Boolean Modificar(DAConexion cnx)
        {
            String   cmdSQL = "";
            Boolean  error = false,
                     transaccion = false;

            if (!Validar(cnx, TipoAfectacionBD.daUpdate))
            {
                return false;
            }
            try
            {
                transaccion = cnx.BeginTransaction();
                // The WHERE clause uses the same IdAsociado and IdUsuario that the SET writes, so
                // those two columns keep their values. In effect the update changes only
                // id_usuario_login, id_usr and f_m of the matching row. If no row matches, nothing
                // changes and the method still returns true.
                cmdSQL = " Update asociados_usuarios " +
                         " Set" +
                         "	id_asociado						    = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado) + " , " +
                         "		id_usuario							= " + DAUtileriasSQL.NumeroParaSQL(IdUsuario) + " , " +
                         "		id_usuario_login				= " + DAUtileriasSQL.NumeroParaSQL(IdUsuarioLogin) + " , " +
                         "		id_usr								= " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + " , " +
                         "		f_m								    = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                         " Where id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado) + " And" +
                         "	id_usuario	= " + DAUtileriasSQL.NumeroParaSQL(IdUsuario);
                cnx.ExecuteNonQuery(cmdSQL);
                if (transaccion)
                {
                    cnx.CommitTransaction();
                }
            }
            catch (Exception excep)
            {
                error = true;
                mensajesSistema.RegistrarMensaje(excep.Message);
                if (transaccion)
                {
                    cnx.RollbackTransaction();
                }
            }
            return !error;
        }
        /// <summary>
        /// Deletes the row keyed by IdAsociado and IdUsuario without calling Validar. Zero matching
        /// rows still counts as success.
        /// </summary>
        public Boolean Borrar(DAConexion cnx)
        {
            String cmdSQL;
            Boolean transaccion = false;
            try
            {
                transaccion = cnx.BeginTransaction();
                cmdSQL = " Delete from asociados_usuarios " +
                         " Where id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado) + " And" +
                         "	id_usuario	= " + DAUtileriasSQL.NumeroParaSQL(IdUsuario);
                cnx.ExecuteNonQuery(cmdSQL);
                if (transaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception excep)
            {
                mensajesSistema.RegistrarMensaje(excep.Message);
                if (transaccion)
                {
                    cnx.RollbackTransaction();
                }
                return false;
            }
        }
        public Boolean Consultar(DAConexion cnx)
        {
            string        cmdSQL;
            DataTable     dtRegistros;

            // Messages are cleared here but Registros is not, so each call appends the rows it
            // finds to those from earlier calls.
            mensajesSistema.Inicializar();
            cmdSQL = " Select * from asociados_usuarios " +
                     " Where id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado) + " And" +
                     "	id_usuario = " + DAUtileriasSQL.NumeroParaSQL(IdUsuario);

            try
            {
                dtRegistros = cnx.CrearDataTable(cmdSQL);
                // With no matching row the loop does nothing, true is still returned, and the
                // current record keeps its previous values. With several rows, the last one
                // becomes the current record.
                foreach (DataRow registro in dtRegistros.Rows)
                {
                    this.registro = new RegistroDatos();
                    this.registro.IdAsociado = registro["id_asociado"].ToString();
                    this.registro.IdUsuario = registro["id_usuario"].ToString();
                    this.registro.IdUsuarioLogin = registro["id_usuario_login"].ToString();
                    this.registro.IdUsr = registro["id_usr"].ToString();
                    this.registro.FR = (DateTime)registro["f_r"];
                    this.registro.FM = (DateTime)registro["f_m"];
                    this.registros.Add(this.registro);
                }
                return true;
            }
            catch (Exception excep)
            {
                this.mensajesSistema.RegistrarMensaje(excep.Message);
                return false;
            }
        }
    }
}
