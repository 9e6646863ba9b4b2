using System;
using System.Linq;
using System.Data;
using BrameLix.DAL;
using System.Data.SqlClient;

namespace BrameLix.BRL
{
    /// <summary>
    /// Clase de UUID relacionados de todos los cfds.
    /// </summary>
    public class CFDUUIDRelacionados
    {
        /// <summary>
        /// Declara Instancia e datos de un (1) registro.
        /// </summary>
		private RegistroDatos registro;

        /// <summary>
        /// Declara variable para mensajes del sistema.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CFDUUIDRelacionados()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de IdCFD de la tabla "cfd_uuid_relacionados".
        /// </summary>
        public string  IdCFD 
		{
			get {return registro.IdCFD;}
			set {registro.IdCFD = value;}
		}

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de IdRegistro de la tabla "cfd_uuid_relacionados".
        /// </summary>
        public string IdRegistro
        {
            get { return registro.IdRegistro; }
            set { registro.IdRegistro = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de TipoRelacion de la tabla "cfd_uuid_relacionados".
        /// </summary>
        public string TipoRelacion
        {
            get { return registro.TipoRelacion; }
            set { registro.TipoRelacion = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de UUID de la tabla "cfd_uuid_relacionados".
        /// </summary>
        public string UUID
        {
            get { return registro.UUID; }
            set { registro.UUID = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de Monto.
        /// </summary>
        public string Monto
        {
            get { return registro.Monto; }
            set { registro.Monto = value; }
        }

        /// <summary>
        /// Obtiene el valor de la propiedad de IdUsr de la tabla "cfd_uuid_relacionados".
        /// </summary>
        public string IdUsr { get { return registro.IdUsr; } }

        /// <summary>
        /// Obtiene el valor de la propiedad de FR de la tabla "cfd_uuid_relacionados".
        /// </summary>
        public DateTime FR { get { return registro.FR; } }

        /// <summary>
        /// Obtiene el valor de la propiedad de FM de la tabla "cfd_uuid_relacionados".
        /// </summary>
        public DateTime FM { get { return registro.FM; } }

        /// <summary>
        /// Obtiene el valor la info de lste registro
        /// </summary>
        internal RegistroDatos Registro { get { return registro; } }

        /// <summary>
        /// Obtiene el llamada a la clase de mensajes del sistema
        /// </summary>
        public DAMensajesSistema MensajesSistema { get { return mensajesSistema; } }

        /// <summary>
        /// Inicializa el objeto.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Función que revisa que los valores a almacenar en el objeto sean válidos 
        /// :para la operación definiada por el parámetro de TipoAfectacionBD.
        /// </summary>
        /// <returns></returns>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            bool Errores = false;
            // Validar checks only that IdCFD exists in cfd; tipoAfectacionBD is ignored. Any
            // exception from the lookup is reported as the same missing-IdCFD message.
            try { if (!DAUtileriasSQL.ExisteRegistro(cnx, "cfd", "id_cfd = " + DAUtileriasSQL.NumeroParaSQL(IdCFD))) throw new Exception(); }
            catch
            {
                Errores = true;
                mensajesSistema.RegistrarMensaje("IdCFD no existen en la tabla cfd");
                return false;
            }
            return (!Errores);
        }

        /// <summary>
        /// Realiza operación de Insertar, los datos los toma del objeto, para evitar la
        /// interacción con el usuario
        /// </summary>
        /// <returns></returns>
        public bool Insertar(DAConexion cnx)
        {
            string cmdSQL;
            bool cnxTransaccion = false;

            // Validation runs before the transaction opens, so a failed check returns false with
            // nothing to roll back.
            if (!this.Validar(cnx, TipoAfectacionBD.Insert)) return false;

            try
            {
                cnxTransaccion = cnx.BeginTransaction();
                cmdSQL  = " insert into cfd_uuid_relacionados (";
                cmdSQL += "            id_cfd,";
                // Monto is not written, and IdRegistro is left to the database.
                cmdSQL += "            TipoRelacion,";
                cmdSQL += "            UUID,";
                cmdSQL += "            id_usr,";
                cmdSQL += "            f_r,";
                cmdSQL += "            f_m)";
                cmdSQL += " values(" + DAUtileriasSQL.NumeroParaSQL(IdCFD) + ",";
                // TipoRelacion goes through NumeroParaSQL, so it must be a numeric value.
                cmdSQL += "        " + DAUtileriasSQL.NumeroParaSQL(TipoRelacion) + ",";
                cmdSQL += "        " + DAUtileriasSQL.CadenaParaSQL(UUID) + ", ";
                cmdSQL += "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",";
                cmdSQL += "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ",";
                cmdSQL += "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

                cnx.ExecuteNonQuery(cmdSQL);
                if (cnxTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception Excp)
            {
                if (cnxTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(Excp.Message);
                return false;
            }
        }

        /// <summary>
        /// Realiza operación de Modificar, los datos los toma del objeto, para evitar la
        /// interacción con el usuario.
        /// </summary>
        /// <returns></returns>
        public bool Modificar(DAConexion cnx)
        {
            string cmdSQL;
            bool cnxTransaccion = false;

            if (!this.Validar(cnx, TipoAfectacionBD.Modificar)) return false;

            try
            {
                cnxTransaccion = cnx.BeginTransaction();
                cmdSQL  = " update   cfd_uuid_relacionados set";
                cmdSQL += "          TipoRelacion              = " + DAUtileriasSQL.NumeroParaSQL(TipoRelacion) + ",";
                cmdSQL += "          UUID                = " + DAUtileriasSQL.CadenaParaSQL(UUID) + ",";
                cmdSQL += "          id_usr                = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",";
                cmdSQL += "          f_m                   = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now);
                cmdSQL += " where    id_cfd                = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
                // The row is found by id_cfd plus IdRegistro; an empty IdRegistro updates nothing
                // and still returns true.
                cmdSQL += " and          IdRegistro            = " + DAUtileriasSQL.NumeroParaSQL(IdRegistro);
                cnx.ExecuteNonQuery(cmdSQL);
                if (cnxTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception Excp)
            {
                if (cnxTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(Excp.Message);
                return false;
            }
        }

        /// <summary>
        /// Realiza operación de Borrar, los datos los toma del objeto, para evitar la
        /// interacción con el usuario.
        /// </summary>
        /// <returns></returns>
        public bool Borrar(DAConexion cnx)
        {
            string cmdSQL;
            bool cnxTransaccion = false;

            if (!this.Validar(cnx, TipoAfectacionBD.Borrar)) return false;

            try
            {
                cnxTransaccion = cnx.BeginTransaction();
                cmdSQL  = " delete from   cfd_uuid_relacionados";
                cmdSQL += " where  id_cfd               = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
                cmdSQL += " and        IdRegistro = " + DAUtileriasSQL.NumeroParaSQL(IdRegistro);
                cnx.ExecuteNonQuery(cmdSQL);
                if (cnxTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception Excp)
            {
                if (cnxTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(Excp.Message);
                return false;
            }
        }

        /// <summary>
        /// Borra tados los registros de un cfd especifico.
        /// </summary>
        public bool BorrarPorIdCFD(DAConexion cnx)
        {
            string cmdSQL;
            bool cnxTransaccion = false;

            // Even a bulk delete needs IdCFD to exist in cfd first; if the cfd row is gone, this
            // method returns false and leaves the related rows in place.
            if (!this.Validar(cnx, TipoAfectacionBD.Borrar)) return false;

            try
            {
                cnxTransaccion = cnx.BeginTransaction();
                cmdSQL  = " delete from   cfd_uuid_relacionados";
                // Removes all related UUID rows of IdCFD at once; IdRegistro is ignored.
                cmdSQL += " where  id_cfd               = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
                cnx.ExecuteNonQuery(cmdSQL);
                if (cnxTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception Excp)
            {
                if (cnxTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(Excp.Message);
                return false;
            }
        }

        /// <summary>
        /// Realiza la consulta de un (1) registro
        /// </summary>
        /// <returns></returns>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            try
            {
                String cmdSQL;
                DataTable DT;
                cmdSQL  = " select   t1.* ";
                cmdSQL += " from     cfd_uuid_relacionados t1 with(nolock) ";
                cmdSQL += " where    id_cfd     = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
                cmdSQL += " and          IdRegistro = " + DAUtileriasSQL.NumeroParaSQL(IdRegistro);
                DT = cnx.CrearDataTable(cmdSQL);
                // Monto is not loaded from the row and keeps its previous value.
                foreach (DataRow DR in DT.Rows)
                {
                    registro.IdCFD = DR["id_cfd"].ToString();
                    registro.IdRegistro = DR["IdRegistro"].ToString();
                    registro.TipoRelacion = DR["TipoRelacion"].ToString();
                    registro.UUID = DR["UUID"].ToString();
                    registro.IdUsr = DR["id_usr"].ToString();
                    registro.FR = (DateTime)DR["f_r"];
                    registro.FM = (DateTime)DR["f_m"];
                }
                return true;
            }
            catch (Exception Excp)
            {
                mensajesSistema.RegistrarMensaje(Excp.Message);
                return false;
            }
        }

        /// <summary>
        /// Clase para guardar datos del registro.
        /// </summary>
		public class RegistroDatos
		{
            ///<sumariy>
            ///(obligatorio) [int]
            ///</sumariy>
			public string IdCFD;

            ///<sumariy>
            ///(obligatorio) [int] Id del registro.
            ///</sumariy>
            public string IdRegistro;

            ///<sumariy>
            ///(obligatorio) Tipo de relación.
            ///</sumariy>
            public string TipoRelacion;

            ///<sumariy>
            ///(obligatorio) UUID relacionado.
            ///</sumariy>
            public string UUID;

            ///<sumariy>
            ///Monto relacionado.
            ///</sumariy>
            public string Monto;

            ///<sumariy>
            ///Indica el Id de usuario [nvarchar] de 20 caracteres.
            ///</sumariy>
			public string IdUsr;

            ///<sumariy>
            ///Indica la fecha y hora [datetime] de creación.
            ///</sumariy>
			public DateTime FR;

            ///<sumariy>
            ///Fecha y hora [datetime] de modificacion.
            ///</sumariy>
			public DateTime FM;

            /// <summary>
            /// Contructor de la clase de registro.
            /// </summary>
            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// Inicialización del registro.
            /// </summary>
            public void Inicializar()
			{
                IdCFD = "";
                IdRegistro = "";
                TipoRelacion = "";
                UUID = "";
                // Monto starts empty like the other text fields, so callers need not check it for
                // null.
                Monto = "";
				IdUsr = "";
				FR = DateTime.Now;
				FM = DateTime.Now;
			}
		}
	}
}
