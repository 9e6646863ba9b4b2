/*
 * Manages user-to-company link rows in usuarios_companias: validation, insert, update, delete,
 * bulk replacement and lookup. Key values live in the nested RegistroDatos record, read and
 * written through the properties, and errors are collected in a DAMensajesSistema that callers
 * read after a method returns false. Insertar, Modificar and Borrar first call Validar, which
 * clears earlier messages. They then build SQL from the record, run it on the caller's DAConexion,
 * and commit or roll back only a transaction they opened themselves. AplicarMasivo wipes a user's
 * existing links and reuses Insertar for each list item.
 */
using System;
using System.Collections.Generic;
using System.Data;

using BrameLix.DAL;

using BrameLix.BRL;

namespace BrameLix.BRL
{
    public class UsuariosCompanias
    {
        #region Clase miembro privada
        /// <summary>
        /// Plain field holder for one row; the constructor goes through Inicializar so no string
        /// field starts out null.
        /// </summary>
        public class RegistroDatos
        {
            public string IdUsuario;

            public string IdCompania;

            public string IdUsr;

            public DateTime FR;

            public DateTime FM ;

            public RegistroDatos()
            {
                this.Inicializar();
            }

            public void Inicializar()
            {
                this.IdUsuario = "";

                this.IdCompania = "";

                this.IdUsr = "";
                
                // Both audit dates reset to the same fixed DateTime built here rather than to
                // default(DateTime).
                this.FR = new DateTime(1900, 1, 1);
                
                this.FM = new DateTime(1900, 1, 1);
            }
        }
        #endregion Clase miembro privada
        #region Atributos privados
        /// <summary>
        /// Created once in the constructor and reused; Inicializar resets it in place instead of
        /// replacing it, so references obtained through Registro stay valid.
        /// </summary>
        private RegistroDatos registro;
        
        private DAMensajesSistema mensajesSistema;
        #endregion Atributos privados
        #region Constructors
        public UsuariosCompanias()
        {
             this.registro        = new RegistroDatos();
             this.mensajesSistema = new DAMensajesSistema();
        }
        #endregion Constructors
        #region Propiedades
        public string IdUsuario
        {
            get
            {
                return this.registro.IdUsuario;
            }
            set
            {
                this.registro.IdUsuario = value;
            }
        }
        public string IdCompania
        {
            get
            {
                return this.registro.IdCompania;
            }
            set
            {
                this.registro.IdCompania = value;
            }
        }
        /// <summary>
        /// IdUsr, FR and FM have no setters: they are filled from the database by Consultar or by
        /// same-assembly code through Registro.
        /// </summary>
        public string IdUsr
        {
            get
            {
                return this.registro.IdUsr;
            }
        }
        public DateTime FR
        {
            get
            {
                return this.registro.FR;
            }
        }
        public DateTime FM
        {
            get
            {
                return this.registro.FM;
            }
        }
        /// <summary>
        /// Internal so code in this assembly can fill the read-only fields directly, the way
        /// PlantillasXSDAsignadasSelector fills its objects' Registro.
        /// </summary>
        internal RegistroDatos Registro
        {
            get
            {
                return this.registro;
            }
        }

        public DAMensajesSistema MensajesSistema
        {
            get
            {
                return this.mensajesSistema;
            }
        }
        #endregion Propiedades
        #region Metodos publicos
        /// <summary>
        /// Resets both the record and the messages; Validar and Consultar reset only the messages
        /// and leave the record alone.
        /// </summary>
        public void Inicializar()
        {
            this.registro.Inicializar();

            this.mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Checks that IdUsuario exists in usuarios and IdCompania in companias, after clearing
        /// earlier messages. The two checks run independently, so both problems can be reported in
        /// one call. Any exception while building or running a check is recorded as that field not
        /// having been given.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            this.mensajesSistema.Inicializar();
            
            bool error = false;
            
            try
            {
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "usuarios", "id_usuario = " + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario)))
                {
                    error = true;

                    this.mensajesSistema.RegistrarMensaje("Id Usuario no existe en la tabla Usuarios");
                }
            }
            catch
            {
                error = true;
                
                this.mensajesSistema.RegistrarMensaje("Debe especificar Id Usuario");
            }

            try
            {
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "companias", "id_compania = " + DAUtileriasSQL.NumeroParaSQL(this.IdCompania)))
                {
                    error = true;

                    this.mensajesSistema.RegistrarMensaje("Id Compañía no existe en la tabla de Compañías");
                }
            }
            catch
            {
                error = true;

                this.mensajesSistema.RegistrarMensaje("Debe especificar Id Compañía");
            }

            // True only when neither check set error.
            return !error; 
        }

        /// <summary>
        /// Adds the link once Validar passes. An existing row with the same user and company counts
        /// as success: nothing is written and true is returned. id_usr comes from the connection's
        /// user, not from this object, and f_r and f_m both get the current time.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            string cmdSQL;

            bool tran = false;
            
            Usuarios obj = new Usuarios();

            if (!this.Validar(cnx, TipoAfectacionBD.Insertar))
                return false;
            
            try
            {
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "usuarios_companias", 
                    " id_usuario = " + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario)
                    + " and id_compania = " + DAUtileriasSQL.NumeroParaSQL(this.IdCompania)) ) 
                { 
                
                    // tran is true only when this call opened the transaction; the commit and the
                    // rollback below run only in that case.
                    tran = cnx.BeginTransaction();

                    cmdSQL = " insert into usuarios_companias ("
                        + "            id_usuario," 
                        + "            id_compania," 
                        + "            id_usr," 
                        + "            f_r," 
                        + "            f_m)" 
                        + " values("
                        + "" + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) + ","
                        + "        " + DAUtileriasSQL.NumeroParaSQL(this.IdCompania) + ","         
                        + "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ","
                        + "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ","
                        + "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)
                        + ")";

                    cnx.DbCommand.CommandText = cmdSQL;

                    cnx.DbCommand.ExecuteNonQuery();

                    if (tran)
                    {
                        cnx.CommitTransaction();
                    }
                }
                
                return true;

            }
            catch (Exception exp)
            {
                // Rolls back only a transaction opened here; the exception text becomes the latest
                // message and false is returned.
                if (tran)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(exp.Message);

                return false;
            }
        }

        /// <summary>
        /// Changes only the audit columns id_usr and f_m of the row matched by user and company.
        /// The affected-row count is not checked, so a missing row still gives true.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            string cmdSQL;
            
            bool tran = false;

            if (!this.Validar(cnx, TipoAfectacionBD.Modificar))
                return false;
            
            try
            {
                tran = cnx.BeginTransaction();

                cmdSQL = " update   usuarios_companias"
                    + " set "
                    + "      id_usr         = "  + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ","
                    + "      f_m            = "  + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)
                    + " where"
                    + "      id_usuario     = "  + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) 
                    + " and" 
                    + "      id_compania    = "  + DAUtileriasSQL.NumeroParaSQL(this.IdCompania);

                cnx.DbCommand.CommandText = cmdSQL;

                cnx.DbCommand.ExecuteNonQuery();

                if (tran)
                {
                    cnx.CommitTransaction();
                }

                return true;


            }
            catch (Exception exp)
            {
                if (tran)
                {
                    cnx.RollbackTransaction();
                }
                
                this.mensajesSistema.RegistrarMensaje(exp.Message);

                return false;
            }
        }

        /// <summary>
        /// Deletes the user's usuarios_sucursales rows for this company before the link row itself.
        /// Both deletes share one transaction when tran is true, so a failure on the second also
        /// undoes the first.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {
            string cmdSQL;
            
            bool tran = false;

            if (!this.Validar(cnx, TipoAfectacionBD.Borrar))
                return false;

            try
            {
            	tran = cnx.BeginTransaction();

                cmdSQL = " delete   usuarios_sucursales"
                      + " where"
                      + "      id_usuario    = "  + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario)
                      + " and"
                      + "      id_compania   = "  + DAUtileriasSQL.NumeroParaSQL(this.IdCompania);

                cnx.ExecuteNonQuery(cmdSQL);

            	cmdSQL = " delete from     usuarios_companias"
                      + " where"
                      + "      id_usuario     = "  + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) 
                      + " and" 
                      + "      id_compania    = "  + DAUtileriasSQL.NumeroParaSQL(this.IdCompania);

                cnx.ExecuteNonQuery(cmdSQL);
                
                if (tran)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception exp)
            {
                if (tran)
                {
                    cnx.RollbackTransaction();
                }
                this.mensajesSistema.RegistrarMensaje(exp.Message);

                return false;
            }
        }

        /// <summary>
        /// Replaces all company links of idUsuario with the given list. It deletes the user's
        /// branch rows and company rows, then inserts each item after overwriting that item's
        /// IdUsuario. An empty list leaves the user with no companies. Validar is not called on
        /// this object itself.
        /// </summary>
        public bool AplicarMasivo(DAConexion cnx, string idUsuario, List<UsuariosCompanias> listaUsuariosCompanias)
        {
            string cmdSQL;

            bool tran = false;

            try
            {
                tran = cnx.BeginTransaction();

                cmdSQL = " delete   usuarios_sucursales"
                      + " where"
                      + "      id_usuario    = " + DAUtileriasSQL.NumeroParaSQL(idUsuario);

                cnx.ExecuteNonQuery(cmdSQL);

                cmdSQL = " delete from     usuarios_companias"
                      + " where"
                      + "      id_usuario     = " + DAUtileriasSQL.NumeroParaSQL(idUsuario);

                cnx.DbCommand.CommandText = cmdSQL;

                cnx.DbCommand.ExecuteNonQuery();

                // Each Insertar runs its own Validar and duplicate check on the same connection.
                // On the first failure its last message is thrown, so the catch below rolls back
                // this method's transaction and copies the text into this object's messages.
                foreach (UsuariosCompanias objUsuariosCompanias in listaUsuariosCompanias)
                {
                    objUsuariosCompanias.IdUsuario = idUsuario;

                    if (!objUsuariosCompanias.Insertar(cnx))
                    {
                        throw new Exception(objUsuariosCompanias.MensajesSistema.UltimoMensaje());
                    }
                }

                if (tran)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception exp)
            {

                if (tran)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(exp.Message);

                return false;
            }

        }

        /// <summary>
        /// Loads the row matching IdUsuario and IdCompania into registro. With no match the record
        /// keeps its current values and true is still returned, so the result alone does not tell a
        /// miss from a hit.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            this.mensajesSistema.Inicializar();

            try
            {
                string cmdSQL = " select"
                    + "   *"
                    + " from "
                    + "     usuarios_companias with(nolock) "
                    + " where"
                    + "      id_usuario     = " + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) 
                    + " and"
                    + "      id_compania    = "  + DAUtileriasSQL.NumeroParaSQL(this.IdCompania);

                DataTable dt = cnx.CrearDataTable(cmdSQL);
                
                // If several rows came back, the last one read would overwrite the earlier ones.
                foreach (DataRow dr in dt.Rows)
                {
                    this.registro.IdUsuario = dr["id_usuario"].ToString();
                    
                    this.registro.IdCompania = dr["id_compania"].ToString();

                    this.registro.IdUsr = dr["id_usr"].ToString();
                    
                    this.registro.FR = (DateTime)dr["f_r"];
                    
                    this.registro.FM = (DateTime)dr["f_m"];
                }

                return true;
            }
            catch (Exception exp)
            {
                // Query or cast failures, such as DBNull in f_r or f_m, end up here as a message
                // and false.
                this.mensajesSistema.RegistrarMensaje(exp.Message);

                return false;
            }
        }
        #endregion Metodos publicos
        #region Metodos privados

        #endregion Metodos privados
    }
}
