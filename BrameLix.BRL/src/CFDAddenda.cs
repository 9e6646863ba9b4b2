using System;
using System.Data;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    #region Clase:CFDAddenda
    public class CFDAddenda
    {
        #region Clase: RegistroDatos

        public class RegistroDatos
        {
            public string IdCFD;
            public string XMLAddenda;
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;

            public RegistroDatos()
            {
                this.Inicializar();
            }

            /// <summary>
            /// The dates reset to the current time rather than to an empty value, so a new record
            /// always carries a usable date.
            /// </summary>
            public void Inicializar()
            {
                IdCFD = "";
                XMLAddenda = "";
                IdUsr = "";
                FR = System.DateTime.Now;
                FM = System.DateTime.Now;
            }
        }
        #endregion

        #region Atributos de la Clase

        private RegistroDatos registro;
        private DAMensajesSistema mensajesSistema;
        #endregion

        #region Constructores

        public CFDAddenda()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        #endregion


        #region Propiedades


        public string IdCFD
        {
            get { return registro.IdCFD; }
            set { registro.IdCFD = value; }
        }


        public string XMLAddenda
        {
            get { return registro.XMLAddenda; }
            set { registro.XMLAddenda = value; }
        }


        /// <summary>
        /// Outside the assembly IdUsr, FR and FM are read-only, because only stored rows or
        /// internal code should set them.
        /// </summary>
        public string IdUsr
        {
            get { return registro.IdUsr; }
            internal set { registro.IdUsr = value; }
        }


        public DateTime FR
        {
            get { return registro.FR; }
            internal set { registro.FR = value; }
        }


        public DateTime FM
        {
            get { return registro.FM; }
            internal set { registro.FM = value; }
        }


        internal RegistroDatos Registro
        {
            get { return registro; }
        }


        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }
        #endregion

        #region Métodos Públicos

        /// <summary>
        /// This clears both the data and the pending messages.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            // The messages are cleared first, so after Insertar, Modificar or Borrar they hold
            // only what that call reported.
            mensajesSistema.Inicializar();

            bool esErroneo = false;

            try
            {
                // A failed lookup and a missing row end in the same message, so the message does
                // not tell them apart.
                if(!DAUtileriasSQL.ExisteRegistro(cnx, "cfd", "id_cfd = " + DAUtileriasSQL.CadenaParaSQL(IdCFD)))
                {
                    throw new Exception();
                }
            }
            catch
            {
                esErroneo = true;
                mensajesSistema.RegistrarMensaje("IdCFD no existe en la tabla CFD");
            }

            return (!esErroneo);
        }


        public bool Insertar(DAConexion cnx)
        {
            string cmd;
            bool trActiva = false;

            // Validation runs before any transaction is opened, so a missing CFD never starts one.
            if (!Validar(cnx, TipoAfectacionBD.Insercion))
                return false;

            try
            {
                trActiva = cnx.BeginTransaction();
                // id_usr comes from cnx.IdUsuario, not from the IdUsr property, and f_r and f_m
                // both get the current time. These values are not copied back into registro, so
                // call Consultar to read them.
                cmd = " insert into cfd_addenda ("
                       + "            id_cfd,"
                       + "            xml_addenda,"
                       + "            id_usr,"
                       + "            f_r,"
                       + "            f_m"
                       + ") values("
                       + "        " + DAUtileriasSQL.CadenaParaSQL(IdCFD) + ","
                       + "        " + DAUtileriasSQL.CadenaParaSQL(XMLAddenda) + ","
                       + "        " + cnx.IdUsuario + ","
                       + "        " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + ","
                       + "        " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now)
                       + ")";
                cnx.DbCommand.CommandText = cmd;
                cnx.DbCommand.ExecuteNonQuery();
                // Commit and rollback run only when BeginTransaction returned true, so a false
                // result leaves the transaction to whoever holds it.
                if (trActiva)
                    cnx.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                if (trActiva)
                    cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }


        public bool Modificar(DAConexion cnx)
        {
            string cmd;
            bool trActiva = false;

            if (!Validar(cnx, TipoAfectacionBD.Modificacion))
                return false;

            try
            {
                trActiva = cnx.BeginTransaction();
                // Only xml_addenda, id_usr and f_m change. f_r keeps the value written at insert.
                cmd = " update   cfd_addenda "
                    + "     set      xml_addenda      = " + DAUtileriasSQL.CadenaParaSQL(XMLAddenda) + ","

                    + "          id_usr           = " + cnx.IdUsuario + ","
                    + "          f_m              = " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now)
                    + "   where    id_cfd           = " + DAUtileriasSQL.CadenaParaSQL(IdCFD);
                cnx.DbCommand.CommandText = cmd;
                cnx.DbCommand.ExecuteNonQuery();
                if (trActiva)
                    cnx.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                if (trActiva)
                    cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }


        public bool Borrar(DAConexion cnx)
        {
            string cmd;
            bool trActiva = false;

            if (!Validar(cnx, TipoAfectacionBD.Borrado))
                return false;

            try
            {
                trActiva = cnx.BeginTransaction();
                cmd = " delete from   cfd_addenda"
                    + " where  id_cfd = " + DAUtileriasSQL.CadenaParaSQL(IdCFD);
                cnx.DbCommand.CommandText = cmd;
                cnx.DbCommand.ExecuteNonQuery();
                if (trActiva)
                    cnx.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                if (trActiva)
                    cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }


        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();

            try
            {
                string cmd = " select   t1.* "
                           + " from     cfd_addenda t1 with(nolock) "
                           + " where    id_cfd = " + DAUtileriasSQL.CadenaParaSQL(IdCFD);

                DataTable cd = cnx.CrearDataTable(cmd);

                // When no row matches, registro keeps its previous values and the method still
                // returns true.
                if (cd.Rows.Count > 0)
                {
                    DataRow dr = cd.Rows[0];
                    registro.IdCFD = dr["id_cfd"].ToString();
                    registro.XMLAddenda = dr["xml_addenda"].ToString();
                    registro.IdUsr = dr["id_usr"].ToString();
                    // A null date throws here and is reported as false. IdCFD, XMLAddenda and
                    // IdUsr have already been overwritten by then.
                    registro.FR = (DateTime)dr["f_r"];
                    registro.FM = (DateTime)dr["f_m"];
                }

                return true;
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        #endregion

    }
    #endregion
}
