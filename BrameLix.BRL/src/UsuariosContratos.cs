/*
 * Manages the usuarios_contratos rows that link a user to a contract, checking that both ends
 * exist before writing. Validar looks up the user in usuarios and the contract in contratos
 * through the caller's DAConexion. Insertar and Modificar run Validar first and then send their
 * SQL through cnx.DbCommand, inside a transaction they close only if they opened it. AplicarMasivo
 * uses the same connection to rewrite a user's branch and company links in one transaction,
 * handing each insert to UsuariosCompanias. Results come back as bools, with the reasons kept in
 * MensajesSistema.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using BrameLix.DAL;


namespace BrameLix.BRL
{
    public class UsuariosContratos
    {
        private UsuariosContratos.RegistroDatos registro;
        private DAMensajesSistema mensajesSistema;

        public UsuariosContratos()
        {
            registro = new UsuariosContratos.RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }



        /// <summary>
        /// Both ids are plain strings; bad values are caught in Validar, not here.
        /// </summary>
        public string IdUsuario { get { return registro.IdUsuario; } set { registro.IdUsuario = value; } }
        public string IdContrato { get { return registro.IdContrato; } set { registro.IdContrato = value; } }


        /// <summary>
        /// Read-only here; these change only when Consultar loads a row.
        /// </summary>
        public string IdUsr { get { return registro.IdUsr; } }
        public DateTime FR { get { return registro.FR; } }
        public DateTime FM { get { return registro.FM; } }


        internal UsuariosContratos.RegistroDatos Registro { get { return this.registro; } }
        public DAMensajesSistema MensajesSistema { get { return mensajesSistema; } }

        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Runs the same two lookups whatever tipoAfectacionBD is. A lookup that returns false
        /// reports a missing row, while one that throws is reported as an id that was not given.
        /// Both checks always run, so a single call can record two messages.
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
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "contratos", "id_contrato = " + DAUtileriasSQL.NumeroParaSQL(this.IdContrato)))
                {
                    ERROR = true; this.mensajesSistema.RegistrarMensaje("Id Contrato no existe en la tabla de Contratos");
                }

            }
            catch
            {
                ERROR = true; this.mensajesSistema.RegistrarMensaje("Debe especificar Id Contrato");
            }

            return !ERROR;
        }

        /// <summary>
        /// An existing user-contract pair is accepted silently: nothing is written and the method
        /// still returns true.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            string cmdSQL;
            bool empezar_transaccion = false;

            Usuarios factu = new Usuarios();

            if (!this.Validar(cnx, TipoAfectacionBD.Insertar)) { return false; }

            try
            {

                if (!DAUtileriasSQL.ExisteRegistro(cnx, "usuarios_contratos", " id_usuario = " + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) + " and id_contrato = " + DAUtileriasSQL.NumeroParaSQL(this.IdContrato)))
                {
                    // The transaction starts only after the existence check, so that check runs
                    // outside it. Commit and rollback run only when this call opened it.
                    empezar_transaccion = cnx.BeginTransaction();

                    cmdSQL = " insert into usuarios_contratos " +
                                "(            id_usuario," +
                                "            id_contrato," +
                                "            id_usr," +
                                "            f_r," +
                                "            f_m) values(" + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) + "," +
                                "        " + DAUtileriasSQL.NumeroParaSQL(this.IdContrato) + " ," +
                                "         " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                                "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                                "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

                    // Replaces the text on the connection's shared DbCommand and runs it there.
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

            // Only the audit columns change: id_usr becomes the connection's user and f_m the
            // current time. The pair is the where clause, so it cannot be altered here.
            if (!this.Validar(cnx, TipoAfectacionBD.Modificar)) { return false; }

            try
            {

                empezar_transaccion = cnx.BeginTransaction();

                cmdSQL = " update " +
                         "   usuarios_contratos " +
                         " set " +
                         "       " +
                         "      id_usr         = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                         "      f_m            = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                         " where " +
                         "    id_usuario     = " + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) +
                                 " and          id_contrato    = " + DAUtileriasSQL.NumeroParaSQL(this.IdContrato);

                cnx.DbCommand.CommandText = cmdSQL;
                // The affected-row count is ignored, so a pair with no row still returns true.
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
        /// Replaces all of the user's branch and company links with the given company links,
        /// inside one transaction. Any failed insert rolls back both deletes. The list holds
        /// UsuariosCompanias, so branch rows are removed but not recreated here.
        /// </summary>
        public bool AplicarMasivo(DAConexion cnx, string idUsuario, List<UsuariosCompanias> listaUsuariosCompanias)
        {
            string cmdSQL;
            bool empezar_transaccion = false;

            try
            {

                // Started before the deletes, so the deletes and every insert below share it.
                empezar_transaccion = cnx.BeginTransaction();

                // Branch rows are deleted first, then company rows.
                cmdSQL = " delete " +
                         "   usuarios_sucursales " +
                         " where " +
                         "    id_usuario    = " + DAUtileriasSQL.NumeroParaSQL(idUsuario);

                cnx.ExecuteNonQuery(cmdSQL);

                cmdSQL = " delete from " +
                         "    usuarios_companias " +
                         " where " +
                         "    id_usuario = " + DAUtileriasSQL.NumeroParaSQL(idUsuario);


                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();


                foreach (UsuariosCompanias usuarioCompania in listaUsuariosCompanias)
                {
                    // Each item's user id is overwritten with idUsuario, so the list can be built
                    // without setting it per item.
                    usuarioCompania.IdUsuario = idUsuario;
                    // A failed insert throws with the item's last message. The catch below records
                    // that text in this object's messages, so the caller reads the reason here
                    // rather than from the item.
                    if (!usuarioCompania.Insertar(cnx)) throw new Exception(usuarioCompania.MensajesSistema.UltimoMensaje());
                }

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
        /// Copies every returned row into the record, so with several rows the last one wins. No
        /// match leaves the record unchanged and still returns true. False comes only from an
        /// exception, such as a null f_r or f_m failing its cast.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();

            try
            {
                string cmdSQL = " select " +
                 "   * " +
                 " from " +
                 "    usuarios_contratos with(nolock) " +
                 " where " +
                 "    id_usuario     = " + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) +
                 " and          id_contrato    = " + DAUtileriasSQL.NumeroParaSQL(this.IdContrato);

                DataTable dt = cnx.CrearDataTable(cmdSQL);

                foreach (DataRow dr in dt.Rows)
                {
                    registro.IdUsuario = dr["id_usuario"].ToString();
                    registro.IdContrato = dr["id_contrato"].ToString();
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
        /// Field store behind the outer class's properties.
        /// </summary>
        public class RegistroDatos
        {
            public string IdUsuario;
            public string IdContrato;

            public string IdUsr;
            public DateTime FR;
            public DateTime FM;

            public RegistroDatos()
            {
                this.Inicializar();
            }

            /// <summary>
            /// Sets the ids and IdUsr to empty and both dates to the same fixed sentinel DateTime,
            /// which is what callers see before any Consultar.
            /// </summary>
            public void Inicializar()
            {
                this.IdUsuario = "";
                this.IdContrato = "";
                this.IdUsr = "";
                this.FR = new DateTime(1900, 1, 1);
                this.FM = new DateTime(1900, 1, 1);
            }
        }
        #endregion
    }
}
