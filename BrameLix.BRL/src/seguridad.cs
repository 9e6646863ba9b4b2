/*
 * Answers access questions about a user through existence checks on the usuarios table and its
 * assignment tables. The three ValidarAcceso methods share one order: a suspended user is refused
 * first even if also an administrator, an administrator is then allowed everything, and anyone
 * else needs a matching assignment row.
 */
using System.Data.Common;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class Seguridad
    {
        /// <summary>
        /// True only when a usuarios row exists with this id and esta_suspendido = 1, so an unknown
        /// id gives false.
        /// </summary>
        public static bool EsUsuarioSuspendido(DAConexion cnx, string idUsuario)
        {
            if (DAUtileriasSQL.ExisteRegistro(cnx, "usuarios", "id_usuario = " + DAUtileriasSQL.NumeroParaSQL(idUsuario) + " and esta_suspendido = 1"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when a usuarios row exists with this id and es_administrador = 1; an unknown
        /// id is treated as not an administrator.
        /// </summary>
        public static bool EsUsuarioAdministrador(DAConexion cnx, string idUsuario)
        {
            if (DAUtileriasSQL.ExisteRegistro(cnx, "usuarios", "id_usuario = " + DAUtileriasSQL.NumeroParaSQL(idUsuario) + " and es_administrador = 1"))
            {
                return true;
            }
            return false;
        }

        public static bool ValidarAccesoCompania(DAConexion cnx, string idUsuario, string idCompania)
        {
            if (EsUsuarioSuspendido(cnx, idUsuario))
            {
                return false;
            }
            else if (EsUsuarioAdministrador(cnx, idUsuario))
            {
                return true;
            }
            else if (DAUtileriasSQL.ExisteRegistro(cnx, "usuarios_companias", "id_usuario = " + DAUtileriasSQL.NumeroParaSQL(idUsuario) + " and id_compania = " + DAUtileriasSQL.NumeroParaSQL(idCompania)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A non-administrator needs a usuarios_sucursales row for the exact company and branch; a
        /// usuarios_companias row for the company alone is not enough here.
        /// </summary>
        public static bool ValidarAccesoSucursal(DAConexion cnx, string idUsuario, string idCompania, string idSucursal)
        {
            if (EsUsuarioSuspendido(cnx, idUsuario))
            {
                return false;
            }
            else if (EsUsuarioAdministrador(cnx, idUsuario))
            {
                return true;
            }
            else if (DAUtileriasSQL.ExisteRegistro(cnx, "usuarios_sucursales",
                   "id_usuario = " + DAUtileriasSQL.NumeroParaSQL(idUsuario) + " and id_compania = " + DAUtileriasSQL.NumeroParaSQL(idCompania) + " and id_sucursal = " + DAUtileriasSQL.NumeroParaSQL(idSucursal)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A non-administrator needs a usuarios_funcionalidades row for the given functionality id.
        /// </summary>
        public static bool ValidarAccesoFuncionalidad(DAConexion cnx, string idUsuario, string idFuncionalidad)
        {
            if (EsUsuarioSuspendido(cnx, idUsuario))
            {
                return false;
            }
            else if (EsUsuarioAdministrador(cnx, idUsuario))
            {
                return true;
            }
            else if (DAUtileriasSQL.ExisteRegistro(cnx, "usuarios_funcionalidades",
                   "id_usuario = " + DAUtileriasSQL.NumeroParaSQL(idUsuario) + " and id_funcionalidad = " + DAUtileriasSQL.NumeroParaSQL(idFuncionalidad)))
            {
                return true;
            }
            return false;
        }
    }
}
