using System;
using System.Data;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class Usuarios
    {
        Usuarios.RegistroDatos registro;
        DAMensajesSistema mensajesSistema;

        //Constructor
        public Usuarios()
        {
            //Registro de datos
            registro = new Usuarios.RegistroDatos();

            //Manejo de mensajes
            mensajesSistema = new DAMensajesSistema();
        }

        // Propiedades
        public string IdUsuario
        {
            get { return registro.IdUsuario; }
            set { registro.IdUsuario = value; }
        }
        public string Usuario
        {
            get { return registro.Usuario; }
            set { registro.Usuario = value; }
        }
        public string ClaveAcceso
        {
            get { return registro.ClaveAcceso; }
            set { registro.ClaveAcceso = value; }
        }
        public string Nombre
        {
            get { return registro.Nombre; }
            set { registro.Nombre = value; }
        }
        public string EsAdministrador
        {
            get { return registro.EsAdministrador; }
            set { registro.EsAdministrador = value; }
        }
        public string EstaSuspendido
        {
            get { return registro.EstaSuspendido; }
            set { registro.EstaSuspendido = value; }
        }
        public string TipoUsuario
        {
            get { return registro.TipoUsuario; }
            set { registro.TipoUsuario = value; }
        }
        public string CambiarPassword
        {
            get { return registro.CambiarPassword; }
            set { registro.CambiarPassword = value; }
        }
        public string Correos
        {
            get { return registro.Correos; }
            set { registro.Correos = value; }
        }
        public bool Descarga
        {
            get { return registro.Descarga; }
            set { registro.Descarga = value; }
        }
        public bool Importa
		{
            get { return registro.Importa; }
            set { registro.Importa = value; }
		}
        public bool CorreoEnviado
        {
            get { return registro.CorreoEnviado; }
            set { registro.CorreoEnviado = value; }
        }
        /// <summary>
        /// IdUsr, FR and FM have no setter; only Consultar fills them.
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
        /// Returns the live record, not a copy.
        /// </summary>
        internal Usuarios.RegistroDatos Registro
        {
            get {return registro;}
        }
        public DAMensajesSistema MensajesSistema
        {
            get {return mensajesSistema;}
        }

        //inicializa la clase 
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        //Valida los datos según la afectación de BD
        public bool Validar(TipoAfectacionBD tipoAfectacionBD)
        {
            // Messages are cleared first, so after this call they hold only this call's errors.
            mensajesSistema.Inicializar();
            bool e = false;
            try
            {
                // IdUsuario must parse as an int for every kind of change, delete included; the
                // other checks apply only to insert and modify.
                int.Parse(this.IdUsuario);
            }
            catch
            {
                e = true;
                mensajesSistema.RegistrarMensaje("Debe especificar IdUsuario");
            }

            //Valida según sea Insert o Update
            if (tipoAfectacionBD == TipoAfectacionBD.TABLA_INSERTAR || tipoAfectacionBD == TipoAfectacionBD.TABLA_MODIFICAR)
            {
                if (DAUtileriasSIS.ObjectToString(Usuario).Trim() == "")
                {
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Usuario");
                }
                if (DAUtileriasSIS.ObjectToString(ClaveAcceso).Trim() == "")
                {
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Clave de Acceso");
                }
                if (DAUtileriasSIS.ObjectToString(Nombre).Trim() == "")
                {
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Nombre");
                }
                // Only the exact strings "0" or "1" pass, with no trimming, because these two
                // values go into the SQL unquoted.
                if (DAUtileriasSIS.ObjectToString(EsAdministrador) != "0" && DAUtileriasSIS.ObjectToString(EsAdministrador) != "1")
                {
                    e = true;
                    mensajesSistema.RegistrarMensaje("El valor de EsAdministrador debe ser 0 ó 1");
                }
                if (DAUtileriasSIS.ObjectToString(EstaSuspendido) != "0" && DAUtileriasSIS.ObjectToString(EstaSuspendido) != "1")
                {
                    e = true;
                    mensajesSistema.RegistrarMensaje("El valor de EstaSuspendido debe ser 0 ó 1");
                }

            } //if TABLA_INSERTAR || TABLA_MODIFICAR
            // True only when no check failed.
            return (!e);

        } //void Validar

        //Inserta datos en la tabla dentro de la transacción
        public bool Insertar(DAConexion cnx)
        {
            bool errorTransaccion = false;

            //Obtiene el siguiente ID_USUARIO
            try
            {
                int anInt = int.Parse(this.IdUsuario);
            }
            catch
            {
                IdUsuario = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_usuario", "usuarios").ToString();
            }

            if (!Validar(TipoAfectacionBD.TABLA_INSERTAR))
                return false;
            // The name is compared in upper case on both sides, so "Ana" and "ANA" count as the
            // same user; this returns false without recording a message.
            if (DAUtileriasSQL.ExisteRegistro(cnx, "usuarios", "UPPER(usuario) = " + DAUtileriasSQL.CadenaParaSQL(Usuario.ToUpper())))
                return false;

            try
            {
                //se hace un INSERT en USUARIOS
                errorTransaccion = cnx.BeginTransaction();
                // id_usr is the connection's user, not the new one, and f_r and f_m both start at
                // the current time.
                string sqlComando =
                    " insert into usuarios (" +
                    "            id_usuario," +
                    "            usuario," +
                    "            clave_acceso," +
                    "            nombre," +
                    "            es_administrador," +
                    "            esta_suspendido," +
                    "            id_usr," +
                    "            f_r," +
                    "            f_m)" +
                    " values(" +
                    IdUsuario + ", " +
                    DAUtileriasSQL.CadenaParaSQL(Usuario) + ", " +
                    DAUtileriasSQL.CadenaParaSQL(ClaveAcceso) + ", " +
                    DAUtileriasSQL.CadenaParaSQL(Nombre) + ", " +
                    EsAdministrador + ", " +
                    EstaSuspendido + ", " +
                    cnx.IdUsuario + ", " +
                    DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)+ ", " +
                    DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + " )";
                cnx.ExecuteNonQuery(sqlComando);

                if (errorTransaccion) cnx.CommitTransaction();
                return true;

            }
            catch (Exception e)
            {
                if (errorTransaccion) cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            } //try catch

        } //void Insertar


        //Modifica datos en la tabla dentro de la transacción
        public bool Modificar(DAConexion cnx)
        {
            bool errorTransaccion = false;
            string sqlComando;

            if (!Validar(TipoAfectacionBD.TABLA_MODIFICAR))
                return false;

            // User 1 is always saved as "sa", administrator and not suspended, whatever the caller
            // set, so that account can't be renamed, demoted or locked out.
            if (this.IdUsuario == "1")
            {
                this.Usuario = "sa";
                this.EsAdministrador = "1";
                this.EstaSuspendido = "0";
            }

            try
            {
                errorTransaccion = cnx.BeginTransaction();
                sqlComando =
                    " update   usuarios set " +
                    "      usuario          = " + DAUtileriasSQL.CadenaParaSQL(Usuario) + ", " +
                    "      clave_acceso     = " + DAUtileriasSQL.CadenaParaSQL(ClaveAcceso) + ", " +
                    "      nombre           = " + DAUtileriasSQL.CadenaParaSQL(Nombre) + ", " +
                    "      es_administrador = " + EsAdministrador + ", " +
                    "      esta_suspendido  = " + EstaSuspendido + ", " +
                    "      id_usr           = " + cnx.IdUsuario + ", " +
                    "      f_m              = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                    " where    id_usuario       = " + IdUsuario;

                // The SQL is run through the connection's own command object, so it goes into the
                // transaction that BeginTransaction opened.
                cnx.DbCommand.CommandText = sqlComando;
                cnx.DbCommand.ExecuteNonQuery();

                if (errorTransaccion) cnx.CommitTransaction();
                return true;

            }
            catch (Exception e)
            {
                if (errorTransaccion) cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            } //try catch

        } //void Modificar


        //Borra datos en la tabla dentro de la transacción
        public bool Borrar(DAConexion cnx)
        {
            bool errorTransaccion = false;
            string sqlComando;

            if (!Validar(TipoAfectacionBD.TABLA_BORRAR))
                return false;

            try
            {
                // Thrown inside the try so the catch records the message and returns false; no
                // transaction has been opened yet, so there is nothing to roll back.
                if (this.IdUsuario == "1")
                {
                    throw new Exception("No se permite borrar el usuario 'sa'");
                }

                errorTransaccion = cnx.BeginTransaction();

                // Rows in the link tables go first and the usuarios row last, so no link row is
                // left pointing at a removed user.
                sqlComando =
                    " delete from   usuarios_funcionalidades " +
                    " where  id_usuario = " + IdUsuario;
                cnx.ExecuteNonQuery(sqlComando);

                sqlComando =
                  " delete from   usuarios_sucursales " +
                  " where  id_usuario = " + IdUsuario;
                cnx.ExecuteNonQuery(sqlComando);

                sqlComando =
                  " delete from   usuarios_companias " +
                  " where  id_usuario = " + IdUsuario;
                cnx.ExecuteNonQuery(sqlComando);

                sqlComando =
                  " delete from   usuarios " +
                  " where  id_usuario = " + IdUsuario;
                cnx.ExecuteNonQuery(sqlComando);

                // Commit and rollback run only when BeginTransaction returned true.
                if (errorTransaccion) cnx.CommitTransaction();
                return true;
            }
            catch (Exception e)
            {
                if (errorTransaccion) cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            } //try catch

        } //void Borrar

        //Consulta de datos
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();

            //prepara sql de consulta
            try
            {
                string sqlComando =
                    " select   t1.* " +
                    " from     usuarios t1 with(nolock) " +
                    " where    id_usuario = " + int.Parse(IdUsuario).ToString() +
                    " order by usuario";

                System.Data.DataTable dt = cnx.CrearDataTable(sqlComando);
                // With no matching row this still returns true and the record keeps its earlier
                // values; with several rows the last one wins.
                foreach (DataRow r in dt.Rows)
                {
                    registro.IdUsuario = r["id_usuario"].ToString();
                    registro.Usuario = r["usuario"].ToString();
                    registro.ClaveAcceso = r["clave_acceso"].ToString();
                    registro.Nombre = r["nombre"].ToString();
                    registro.EsAdministrador = r["es_administrador"].ToString();
                    registro.EstaSuspendido = r["esta_suspendido"].ToString();
                    registro.TipoUsuario = r["tipo_usuario"].ToString();
                    registro.IdUsr = r["id_usr"].ToString();
                    // A null date makes the cast throw; fields already assigned from this row stay
                    // changed.
                    registro.FR = (DateTime)r["f_r"];
                    registro.FM = (DateTime)r["f_m"];
                }
                return (true);

            }
            catch (Exception e)
            {
                mensajesSistema.RegistrarMensaje(e.Message);
                return (false);
            }

        } //void Consultar

        /// <summary>
        /// Plain field holder for one usuarios row; values that go into SQL are kept as strings.
        /// </summary>
        public class RegistroDatos
        {
            //propiedades que representan datos de los campos de la tabla
            public string IdUsuario;
            public string Usuario;
            public string ClaveAcceso;
            public string Nombre;
            public string EsAdministrador;
            public string EstaSuspendido;
            public string TipoUsuario;
            public string CambiarPassword;
            public string Correos;
            public bool Descarga;
            public bool Importa;
            public bool CorreoEnviado;
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;
            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// TipoUsuario and CambiarPassword are not touched here, so they stay null on a new
            /// record and keep their last value after a reset.
            /// </summary>
            public void Inicializar()
            {
                //Inicializa los valores de la tabla, los valores deben ser cadenas
                IdUsuario = "";
                Usuario = "";
                ClaveAcceso = "";
                Nombre = "";
                EsAdministrador = "";
                EstaSuspendido = "";
                Correos = "";
                Descarga = false;
                Importa = false;
                CorreoEnviado = false;
                IdUsr = "";
                // 1900-01-01 marks a date that has not been loaded from the table.
                FR = new DateTime(1900, 1, 1);
                FM = new DateTime(1900, 1, 1);
            }

        } //RegistroDatos

    } //class

} //namespace
