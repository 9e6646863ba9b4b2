/*
 * Manages rows in usuarios_funcionalidades, each granting one functionality to one user, with
 * validation, insert, update, delete, bulk replacement and lookup. The key pair sits in the nested
 * RegistroDatos record behind the properties, and failures are reported through a
 * DAMensajesSistema instead of exceptions. The write methods run Validar first, then send SQL
 * built from the record through the caller's DAConexion. Each writer commits or rolls back only
 * when its own BeginTransaction returned true. AplicarMasivo clears every functionality of a user
 * and then calls Insertar on each list item.
 */
using System;
using System.Collections.Generic;
using System.Data;

using BrameLix.DAL;

using BrameLix.BRL;

namespace BrameLix.BRL
{
    public class UsuariosFuncionalidades
    {
        #region Clase miembro privada
        /// <summary>
        /// One row's fields; the constructor calls Inicializar so every string starts as "" rather
        /// than null.
        /// </summary>
        public class RegistroDatos
        {
            public string IdUsuario;

            public string IdFuncionalidad;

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

                this.IdFuncionalidad = "";

                this.IdUsr = "";
                
                // f_r and f_m both reset to the same fixed DateTime built here rather than to
                // default(DateTime).
                this.FR = new DateTime(1900, 1, 1);
                
                this.FM = new DateTime(1900, 1, 1);
            }
        }
        #endregion Clase miembro privada
        #region Atributos privados
        /// <summary>
        /// Built in the constructor and reset in place by Inicializar, so the object returned by
        /// Registro is always this same instance.
        /// </summary>
        private RegistroDatos registro;
        
        private DAMensajesSistema mensajesSistema;
        #endregion Atributos privados
        #region Constructors
        public UsuariosFuncionalidades()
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
        public string IdFuncionalidad
        {
            get
            {
                return this.registro.IdFuncionalidad;
            }
            set
            {
                this.registro.IdFuncionalidad = value;
            }
        }
        /// <summary>
        /// Read-only to callers; only Consultar or same-assembly code through Registro sets IdUsr,
        /// FR and FM.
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
        /// Internal access point for code in this assembly that fills the record from query
        /// results, including the fields that have no public setter.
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
        /// Clears record and messages together; Validar and Consultar clear only the messages.
        /// </summary>
        public void Inicializar()
        {
            this.registro.Inicializar();

            this.mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Confirms that IdUsuario is in usuarios and IdFuncionalidad is in funcionalidades, after
        /// clearing earlier messages. Both checks always run, so one call can report two errors. An
        /// exception inside either check is reported as that field not having been given, not as
        /// the exception text.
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
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "funcionalidades", "id_funcionalidad = " + DAUtileriasSQL.NumeroParaSQL(this.IdFuncionalidad)))
                {
                    error = true;

                    this.mensajesSistema.RegistrarMensaje("Id Transacción no existe en la tabla de Funcionalidades");
                }
            }
            catch
            {
                error = true;

                this.mensajesSistema.RegistrarMensaje("Debe especificar Id Transacción");
            }

            // True only when neither check set error.
            return !error; 
        }

        /// <summary>
        /// Adds the grant once Validar passes. If the same user and functionality pair already
        /// exists, nothing is inserted and true is returned. id_usr is taken from the connection's
        /// user, and f_r and f_m both receive the current time.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            string cmdSQL;

            bool tran = false;
            

            if (!this.Validar(cnx, TipoAfectacionBD.Insertar))
                return false;
            
            try
            {
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "usuarios_funcionalidades", 
                    "id_usuario = " + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario)
                    + " and id_funcionalidad = " + DAUtileriasSQL.NumeroParaSQL(this.IdFuncionalidad)) ) 
                { 
                
                    // tran is true only when this call opened the transaction; the commit and the
                    // rollback below run only in that case.
                    tran = cnx.BeginTransaction();

                    cmdSQL = " insert into usuarios_funcionalidades ("
                        + "            id_usuario," 
                        + "            id_funcionalidad," 
                        + "            id_usr," 
                        + "            f_r," 
                        + "            f_m)" 
                        + " values("
                        + "" + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) + ","
                        + "        " + DAUtileriasSQL.NumeroParaSQL(this.IdFuncionalidad) + ","         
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
                // Only a transaction begun here is rolled back; the exception text is recorded and
                // false is returned.
                if (tran)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(exp.Message);

                return false;
            }
        }

        /// <summary>
        /// Rewrites only id_usr and f_m for the matching user and functionality. Zero matched rows
        /// is not detected, so the method still returns true.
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

                cmdSQL = " update   usuarios_funcionalidades"
                    + " set "
                    + "      id_usr         = "  + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ","
                    + "      f_m            = "  + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)
                    + " where"
                    + "      id_usuario     = "  + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) 
                    + " and" 
                    + "      id_funcionalidad = "  + DAUtileriasSQL.NumeroParaSQL(this.IdFuncionalidad);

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
        /// Deletes the single grant for this user and functionality; unlike the company link, no
        /// other table is touched first.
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

            	cmdSQL = " delete from     usuarios_funcionalidades"
                      + " where"
                      + "      id_usuario     = "  + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) 
                      + " and" 
                      + "      id_funcionalidad = "  + DAUtileriasSQL.NumeroParaSQL(this.IdFuncionalidad);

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
        /// Replaces every functionality of idUsuario with the given list. It deletes all of the
        /// user's rows, then inserts each item after setting that item's IdUsuario. An empty list
        /// leaves the user with no functionalities. Validar is not called on this object itself.
        /// </summary>
        public bool AplicarMasivo(DAConexion cnx, string idUsuario, List<UsuariosFuncionalidades> listaUsuariosFuncionalidades)
        {
            string cmdSQL;

            bool tran = false;

            try
            {
                tran = cnx.BeginTransaction();

                cmdSQL = " delete from     usuarios_funcionalidades"
                      + " where"
                      + "      id_usuario     = " + DAUtileriasSQL.NumeroParaSQL(idUsuario);

                cnx.DbCommand.CommandText = cmdSQL;

                cnx.DbCommand.ExecuteNonQuery();

                // Each item's Insertar runs its own validation and duplicate check on the shared
                // connection. The first failure throws that item's last message, so the catch
                // below undoes the delete and earlier inserts when tran is true and records the
                // text here.
                foreach (UsuariosFuncionalidades objUsuariosFuncionalidades in listaUsuariosFuncionalidades)
                {
                    objUsuariosFuncionalidades.IdUsuario = idUsuario;

                    if (!objUsuariosFuncionalidades.Insertar(cnx))
                    {
                        throw new Exception(objUsuariosFuncionalidades.MensajesSistema.UltimoMensaje());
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
        /// Fills registro from the row matching IdUsuario and IdFuncionalidad. No match leaves the
        /// record as it was and still returns true, so callers must compare the fields to spot a
        /// miss.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            this.mensajesSistema.Inicializar();

            try
            {
                string cmdSQL = " select"
                    + "   *"
                    + " from "
                    + "     usuarios_funcionalidades with(nolock) "
                    + " where"
                    + "      id_usuario     = " + DAUtileriasSQL.NumeroParaSQL(this.IdUsuario) 
                    + " and"
                    + "      id_funcionalidad = "  + DAUtileriasSQL.NumeroParaSQL(this.IdFuncionalidad);

                DataTable dt = cnx.CrearDataTable(cmdSQL);
                
                // Should several rows match, each one overwrites the record and the last one read
                // is kept.
                foreach (DataRow dr in dt.Rows)
                {
                    this.registro.IdUsuario = dr["id_usuario"].ToString();
                    
                    this.registro.IdFuncionalidad = dr["id_funcionalidad"].ToString();

                    this.registro.IdUsr = dr["id_usr"].ToString();
                    
                    this.registro.FR = (DateTime)dr["f_r"];
                    
                    this.registro.FM = (DateTime)dr["f_m"];
                }

                return true;
            }
            catch (Exception exp)
            {
                // Query errors and cast failures, such as DBNull in f_r or f_m, become a message
                // and a false result.
                this.mensajesSistema.RegistrarMensaje(exp.Message);

                return false;
            }
        }
        #endregion Metodos publicos
        #region Metodos privados

        #endregion Metodos privados
    }
}
