/*
 * Manages the contrato_companias link rows that tie a contract to a company, keyed by the pair
 * IdContrato and IdCompania, plus a bulk replacement of a user's company assignments. Properties
 * read and write a RegistroDatos holder, and Validar checks that both keys exist in their parent
 * tables before Insertar or Modificar build their SQL. Writes open a transaction through the
 * connection and commit or roll back only when they opened it themselves. Failures are reported as
 * false plus text in MensajesSistema rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class ContratoCompanias
    {
        #region Constructor, Variables Privadas y Propiedades de la Entidad
        /// <summary>
        /// Field holder for one contract-company link. IdContrato and IdCompania are strings that
        /// are converted by DAUtileriasSQL.NumeroParaSQL when used in SQL.
        /// </summary>
        public class RegistroDatos
        {
            /// <summary>
            /// Identificador del contrato
            /// </summary>
            public string IdContrato;
            /// <summary>
            /// Identificador de la compañía
            /// </summary>
            public string IdCompania;
            /// <summary>
            /// Fecha de registro
            /// </summary>
            public DateTime FR;
            /// <summary>
            /// Fecha de modificación
            /// </summary>
            public DateTime FM;
            /// <summary>
            /// Constructor del la clase
            /// </summary>
            public RegistroDatos()
            {
                Inicializar();
            }
            public void Inicializar()
            {
                IdContrato = "";
                IdCompania = "";
                FR = new DateTime(1900, 1, 1);
                FM = new DateTime(1900, 1, 1);
            }
        }
        private RegistroDatos registro;
        private DAMensajesSistema mensajesSistema;
        
        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public ContratoCompanias()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }        
        /// <summary>
        /// Identificador del contrato
        /// </summary>
        public string IdContrato
        {
            get { return registro.IdContrato; }
            set { registro.IdContrato = value; }
        }        
        /// <summary>
        /// Identificador de la compañía
        /// </summary>
        public string IdCompania
        {
            get { return registro.IdCompania; }
            set { registro.IdCompania = value; }
        }        
        /// <summary>
        /// Read-only and filled only by Consultar. Insertar writes its own DateTime.Now to f_r.
        /// </summary>
        public DateTime FR
        {
            get { return registro.FR; }
        }        
        /// <summary>
        /// Read-only. The database value is set to DateTime.Now by Insertar and Modificar and shows
        /// here after Consultar.
        /// </summary>
        public DateTime FM
        {
            get { return registro.FM; }
        }
        /// <summary>
        /// Estructura interna donde se guardan los datos del registro
        /// </summary>
        internal RegistroDatos Registro
        {
            get { return registro; }
        }
        /// <summary>
        /// Instancia del objeto encargado de guardar los mensajes de error o de información
        /// </summary>
        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }              
        /// <summary>
        /// M&eacute;todo para reinicializar los valores de las propiedades de la instancia
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }
        #endregion
        #region Manejo de la Entidad
        /// <summary>
        /// Runs both checks independently and collects every message, so a call where neither key
        /// is found returns false with two messages, one for the contract and one for the company.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            bool error = false;
            try
            {
                // A clean false result reports a missing contract. Any exception from building or
                // running the lookup goes to the catch and is reported as an unspecified contract
                // instead.
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "contratos", "id_contrato = " + DAUtileriasSQL.NumeroParaSQL(IdContrato)))
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Id Contrato no existe en la tabla Contratos");
                }
            }
            catch
            {
                error = true;
                mensajesSistema.RegistrarMensaje("Debe especificar Id Contrato");
            }
            try
            {
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "companias", "id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania)))
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Id Compania no existe en la tabla de Compania");
                }
            }
            catch
            {
                error = true;
                mensajesSistema.RegistrarMensaje("Debe especificar Id Compania");
            }
            return (!error);
        }
        /// <summary>
        /// Inserts the link row with both timestamps set to now. If validation fails, nothing is
        /// sent to the database.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            string cmd;
            bool iniciaTransaccion;
            iniciaTransaccion = false;
            Usuarios usuario = new Usuarios();
            if (!Validar(cnx, TipoAfectacionBD.Agregar))
            {
                return false;
            }
            try
            {
                //Si no se inicio una transaccion,  se inicia
                 if(  !DAUtileriasSQL.ExisteRegistro(cnx, "usuarios_contratos", " id_contrato = " + DAUtileriasSQL.NumeroParaSQL(IdContrato) + " and id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania)))
                    iniciaTransaccion = cnx.BeginTransaction();
                // iniciaTransaccion becomes true only when usuarios_contratos has no row for this
                // contract and company. Otherwise it stays false, and the insert below runs with
                // neither a commit nor a rollback issued by this method.
                cmd =
                    " insert into contrato_companias (" +
                    "            id_contrato," +
                    "            id_compania," +
                    "            f_r," +
                    "            f_m) values(" + DAUtileriasSQL.NumeroParaSQL(IdContrato) + "," +
                    "        " + DAUtileriasSQL.NumeroParaSQL(IdCompania) + "," +
                    "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                    "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
                
                cnx.DbCommand.CommandText = cmd;
                cnx.DbCommand.ExecuteNonQuery();
                if (iniciaTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception e)
            {
                if (iniciaTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
        /// <summary>
        /// The only column changed is f_m, so this just touches the link row's modification time.
        /// If the pair has no row, zero rows are affected and true is still returned.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            string cmd;
            bool iniciaTransaccion;

            iniciaTransaccion = false;
            if (!Validar(cnx, TipoAfectacionBD.Modificar))
            {
                return false;
            }
            try
            {
                iniciaTransaccion = cnx.BeginTransaction();
                cmd = " update   contrato_companias" +
                    " set      f_m            = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                        " where    id_contrato    = " + DAUtileriasSQL.NumeroParaSQL(IdContrato) +
                        " and      id_compania    = " + DAUtileriasSQL.NumeroParaSQL(IdCompania);
                
                cnx.DbCommand.CommandText = cmd;
                cnx.DbCommand.ExecuteNonQuery();
                if (iniciaTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception e)
            {
                //Solo hacemos el RollBack en caso de que el Commit no se haya efectuado
                if (iniciaTransaccion )
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }

        }
        /// <summary>
        /// Replaces all company and branch assignments of idUsuario with the given list in one
        /// transaction. It does not call Validar and does not clear MensajesSistema first, so
        /// earlier messages remain.
        /// </summary>
        public bool AplicarMasivo(DAConexion cnx, string idUsuario, List<UsuariosCompanias> listaUsuariosCompanias)
        {
            string cmd;
            bool iniciaTransaccion;

            iniciaTransaccion = false;
            try
            {
                iniciaTransaccion = cnx.BeginTransaction();
                // Branch assignments are removed first and company assignments second, both for
                // this user only. Both statements run on the same connection and transaction. An
                // empty list therefore leaves the user with no assignments at all.
                cmd = " delete   usuarios_sucursales where    id_usuario    = " + DAUtileriasSQL.NumeroParaSQL(idUsuario);
                cnx.ExecuteNonQuery(cmd);
                cmd = " delete from     usuarios_companias where    id_usuario = " + DAUtileriasSQL.NumeroParaSQL(idUsuario);
                cnx.DbCommand.CommandText = cmd;
                cnx.DbCommand.ExecuteNonQuery();
                // Each item is forced onto idUsuario, whatever user it carried. The first item
                // whose Insertar returns false stops the loop and throws its last message, which
                // sends control to the catch and undoes the deletes if the transaction was opened
                // here.
                foreach (UsuariosCompanias usuariosComp in listaUsuariosCompanias)
                {
                    usuariosComp.IdUsuario = idUsuario;
                    if (!usuariosComp.Insertar(cnx))
                    {
                        throw new Exception(usuariosComp.MensajesSistema.UltimoMensaje());
                    }
                }
                if (iniciaTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception e)
            {
                //Solo hacemos el RollBack en caso de que el Commit no se haya efectuado
                if (iniciaTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }

        }
        /// <summary>
        /// Reads the link row for the pair into the existing holder, overwriting its fields in
        /// place. When nothing matches, the fields keep their previous values and true is still
        /// returned.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            try
            {
                string cmdSQL;
                cmdSQL = " select   * from     contrato_companias with(nolock) " +
                    " where    id_contrato     = " + DAUtileriasSQL.NumeroParaSQL(IdContrato) +
                    " and          id_compania    = " + DAUtileriasSQL.NumeroParaSQL(IdCompania);

                DataTable registros = cnx.CrearDataTable(cmdSQL);
                // With a composite key at most one row is expected. If more came back, the last
                // one read would win.
                foreach (DataRow registroActual in registros.Rows)
                {
                    registro.IdContrato = registroActual["id_contrato"].ToString();
                    registro.IdCompania = registroActual["id_compania"].ToString();
                    registro.FR = (DateTime)registroActual["f_r"];
                    registro.FM = (DateTime)registroActual["f_m"];
                }
                return true;
            }
            catch (Exception e)
            {
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }        
        #endregion
    }
}
