using System;
using System.Linq;
using System.Data;
using BrameLix.DAL;
using System.Data.SqlClient;

namespace BrameLix.BRL
{
    /// <summary>
    /// Clase de Regímenes Fiscales.
    /// </summary>
    public class CFDRegimenesFiscales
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
        public CFDRegimenesFiscales()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de IdCFD de la tabla "cfd_regimenes_Fiscales".
        /// </summary>
        public string  IdCFD 
		{
			get {return registro.IdCFD;}
			set {registro.IdCFD = value;}
		}

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de IdRegimen de la tabla "cfd_regimenes_Fiscales".
        /// </summary>
        public string IdRegimen
        {
            get { return registro.IdRegistroRegimen; }
            set { registro.IdRegistroRegimen = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de Regimen de la tabla "cfd_regimenes_Fiscales".
        /// </summary>
        public string Regimen
        {
            get { return registro.Regimen; }
            set { registro.Regimen = value; }
        }

        /// <summary>
        /// Obtiene el valor de la propiedad de IdUsr de la tabla "cfd_regimenes_Fiscales".
        /// </summary>
        public string IdUsr { get { return registro.IdUsr; } }

        /// <summary>
        /// Obtiene el valor de la propiedad de FR de la tabla "cfd_regimenes_Fiscales".
        /// </summary>
        public DateTime FR { get { return registro.FR; } }

        /// <summary>
        /// Obtiene el valor de la propiedad de FM de la tabla "cfd_regimenes_Fiscales".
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
        /// Realiza operación de Insertar, los datos los toma del objeto, para evitar la
        /// interacción con el usuario
        /// </summary>
        /// <returns></returns>
        public bool Insertar(DAConexion cnx)
        {
            string cmdSQL;
            bool cnxTransaccion = false;
            Int32 test2;

            // A non-numeric IdRegimen, including the empty string left by Inicializar, is replaced
            // by the next id_regimen within this IdCFD. A numeric value is kept as given, so the
            // caller must keep it unique per CFD.
            try { test2 = Int32.Parse(IdRegimen); }
            catch { IdRegimen = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_regimen", "cfd_regimenes_fiscales", "id_cfd = " + DAUtileriasSQL.NumeroParaSQL(IdCFD)).ToString(); }

            try
            {
                // BeginTransaction returns true only when this call opened the transaction. Only
                // then does this method commit or roll back; otherwise an outer caller owns the
                // transaction and its outcome.
                cnxTransaccion = cnx.BeginTransaction();
                cmdSQL  = " insert into cfd_regimenes_fiscales (";
                cmdSQL += "            id_cfd,";
                cmdSQL += "            id_regimen,";
                cmdSQL += "            regimen,";
                cmdSQL += "            id_usr,";
                cmdSQL += "            f_r,";
                cmdSQL += "            f_m)";
                cmdSQL += " values(" + DAUtileriasSQL.NumeroParaSQL(IdCFD) + ",";
                cmdSQL += "        " + DAUtileriasSQL.NumeroParaSQL(IdRegimen) + ",";
                cmdSQL += "        " + DAUtileriasSQL.CadenaParaSQL(Regimen) + ", ";
                // id_usr is taken from the connection's user, not from this object, so the
                // read-only IdUsr property has no effect on writes.
                cmdSQL += "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",";
                // f_r and f_m get the same local time on insert; only Modificar later moves f_m
                // forward.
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
                // Failures are never thrown to the caller. The message is stored in
                // MensajesSistema and the method returns false.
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

            try
            {
                cnxTransaccion = cnx.BeginTransaction();
                cmdSQL  = " update   cfd_regimenes_fiscales set";
                cmdSQL += "          regimen              = " + DAUtileriasSQL.CadenaParaSQL(Regimen) + ",";
                cmdSQL += "          id_usr                = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",";
                cmdSQL += "          f_m                   = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now);
                cmdSQL += " where    id_cfd                = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
                cmdSQL += " and          id_regimen            = " + DAUtileriasSQL.NumeroParaSQL(IdRegimen);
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

            try
            {
                cnxTransaccion = cnx.BeginTransaction();
                cmdSQL  = " delete from   cfd_regimenes_fiscales";
                cmdSQL += " where  id_cfd               = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
                cmdSQL += " and        id_regimen = " + DAUtileriasSQL.NumeroParaSQL(IdRegimen);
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

            try
            {
                cnxTransaccion = cnx.BeginTransaction();
                // Removes every regimen row of IdCFD in one statement; IdRegimen is ignored.
                cmdSQL  = " delete from   cfd_regimenes_fiscales";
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
            // Messages are cleared first, so after this call MensajesSistema holds only this
            // query's error, if any.
            mensajesSistema.Inicializar();
            try
            {
                String cmdSQL;
                DataTable DT;
                cmdSQL  = " select   t1.* ";
                cmdSQL += " from     cfd_regimenes_fiscales t1 with(nolock) ";
                cmdSQL += " where    id_cfd     = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
                cmdSQL += " and          id_regimen = " + DAUtileriasSQL.NumeroParaSQL(IdRegimen);
                DT = cnx.CrearDataTable(cmdSQL);
                // The key is IdCFD plus id_regimen, so at most one row is expected. If no row is
                // found, the fields keep their prior values and the method still returns true.
                foreach (DataRow DR in DT.Rows)
                {
                    registro.IdCFD = DR["id_cfd"].ToString();
                    registro.IdRegistroRegimen = DR["id_regimen"].ToString();
                    registro.Regimen = DR["regimen"].ToString();
                    registro.IdUsr = DR["id_usr"].ToString();
                    // The direct casts throw if f_r or f_m is DBNull; the catch then returns
                    // false.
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
            public string IdRegistroRegimen;

            ///<sumariy>
            ///Descripción [nvarchar] de 255 caracteres.
            ///</sumariy>
            public string Regimen;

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
                IdRegistroRegimen = "";
                Regimen = "";
				IdUsr = "";
				// Dates default to the current time rather than DateTime.MinValue, so an unread
				// record still shows plausible FR and FM values.
				FR = DateTime.Now;
				FM = DateTime.Now;
			}
		}
	}
}
