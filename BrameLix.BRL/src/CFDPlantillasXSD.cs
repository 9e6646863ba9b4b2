/*
 * Keeps one row of cfd_plantillas_xsd, an XML template text linked to a CFD id and a template id,
 * and moves it to and from the database. Properties read and write one RegistroDatos instance.
 * Insertar, Modificar and Borrar clear the messages and run Validar, then execute a built SQL
 * string through the connection's DbCommand, committing or rolling back when BeginTransaction
 * returned true. Consultar loads a row by both keys, and three typed lookups load by IdCFD joined
 * to plantillas_xsd_asignadas on a tipo_plantilla value. Failures come back as false plus text in
 * MensajesSistema.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CFDPlantillasXSD
    {

        #region Clase RegistroDatos

        public class RegistroDatos
        {
            public string      IdCFD;
     	    public string      IdPlantillaXSD;
     	    public string      XMLPlantilla;
     	    public string      IdUsr;
     	    public DateTime    FR;
     	    public DateTime    FM;
            public RegistroDatos()
            { Inicializar(); }
            public void Inicializar()
            {
                  IdCFD = "";
                  IdPlantillaXSD = "";
                  XMLPlantilla = "";
                  IdUsr = "";
                  // Unlike DateTime's default, both dates start at 1 January 1900, so a record
                  // that was never loaded shows that date.
                  FR = new DateTime(1900, 1, 1);
                  FM = new DateTime(1900, 1, 1);
              }
        }

        #endregion

        #region Variables Privadas

        /// <summary>
        /// The single record behind every property; Inicializar resets it in place.
        /// </summary>
        RegistroDatos registro;
        /// <summary>
        /// Error text of the last call; each public method clears it before working.
        /// </summary>
        DAMensajesSistema mensajesSistema;

        #endregion

        #region Constructor

        public CFDPlantillasXSD()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        #endregion

        #region Propiedades Publicas

        public string IdCFD 
        { 
            get { return registro.IdCFD ; }
            set { registro.IdCFD  = value; }
        }
        public string IdPlantillaXSD 
        { 
            get { return registro.IdPlantillaXSD ; }
            set { registro.IdPlantillaXSD  = value; }
        }
        public string XMLPlantilla 
        { 
            get { return registro.XMLPlantilla ; }
            set { registro.XMLPlantilla  = value; }
        }
        public string IdUsr { get { return registro.IdUsr; } }
        public DateTime FR { get { return registro.FR; } }
        public DateTime FM { get { return registro.FM; } }

        /// <summary>
        /// Internal so other classes in the assembly can fill IdUsr, FR and FM, which have no
        /// public setter.
        /// </summary>
        internal RegistroDatos Registro { get { return registro; } }
        public DAMensajesSistema MensajesSistema { get { return mensajesSistema; } }

        #endregion

        #region Metodos Publicos

        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }
        /// <summary>
        /// Clears earlier messages, then checks that IdCFD exists in CFD and IdPlantillaXSD exists
        /// in plantillas_xsd_asignadas. Both checks always run and each failure records its own
        /// message.
        /// </summary>
        public bool  Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            bool error = false;
            // A lookup that throws, for example on a malformed id, is treated the same as a
            // missing row.
            try{ if (!DAUtileriasSQL.ExisteRegistro(cnx, "CFD", "id_CFD = " + DAUtileriasSQL.NumeroParaSQL(IdCFD))){throw new System.Exception();}}catch{error = true; mensajesSistema.RegistrarMensaje("El valor de Id CFD debe existir en la tabla CFD");}
            try{ if (!DAUtileriasSQL.ExisteRegistro(cnx, "plantillas_xsd_asignadas", "id_plantilla_xsd = " + DAUtileriasSQL.NumeroParaSQL(IdPlantillaXSD))){throw new System.Exception();}}catch{error = true; mensajesSistema.RegistrarMensaje("El valor de Id Plantilla XSD debe existir en la tabla Plantillas XSD Asignadas");}
            return!error;
        }
        /// <summary>
        /// Stores the template text with its XML declaration removed. id_usr comes from the
        /// connection, and both dates get the current time.
        /// </summary>
        public bool Insertar(DAConexion cnx)        {
            mensajesSistema.Inicializar();
            string cmdSQL;
            bool beginTrans = false;
            // Only this exact declaration text is removed. A declaration using single quotes,
            // another encoding name or different letter case is stored unchanged, and Replace
            // removes every occurrence, not only a leading one.
            string xmlBuscar = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            // Runs before the try, so a null XMLPlantilla throws NullReferenceException straight
            // to the caller instead of becoming a message.
            string xml = XMLPlantilla.Replace(xmlBuscar,"");

            if (!Validar(cnx, TipoAfectacionBD.Insercion)){return false;}
            try
            {
                beginTrans = cnx.BeginTransaction();
                cmdSQL = @"
 insert into cfd_plantillas_xsd 
            (            id_cfd,            id_plantilla_xsd,            xml_plantilla,            id_usr,            f_r,            f_m)
 values(
"                             + DAUtileriasSQL.NumeroParaSQL(IdCFD)
+@" ,        " + DAUtileriasSQL.NumeroParaSQL(IdPlantillaXSD)
+@" , 
        " + DAUtileriasSQL.CadenaParaSQL(xml)
+@" , 
         " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario)
+@" ,        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)
+@" ,        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
                // The statement goes through the connection's shared DbCommand. Its CommandText is
                // overwritten on each call, so whatever text it held before is replaced.
                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();
                if (beginTrans){ cnx.CommitTransaction();}
                return true;
            }
            catch (System.Exception e)
            {
                // Rolls back only a transaction this call began. The exception text becomes the
                // sole message, since a passing Validar left none.
                if (beginTrans){ cnx.RollbackTransaction();}
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
        /// <summary>
        /// Replaces the template text, id_usr and f_m of the row with both keys, keeping f_r. The
        /// affected row count is ignored, so an unmatched key still returns true.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            string cmdSQL;
            bool beginTrans = false;

            if (!Validar(cnx, TipoAfectacionBD.Modificacion)){return false;}
            try
            {
                beginTrans = cnx.BeginTransaction();
                // Here the declaration is stripped inside the try, so a null XMLPlantilla is
                // caught, rolled back and reported as a message rather than thrown.
                cmdSQL = @"
 update   cfd_plantillas_xsd
     set      xml_plantilla    = " + DAUtileriasSQL.CadenaParaSQL(XMLPlantilla.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "")) 
       +@",           id_usr           = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario)
       +@",          f_m              = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)
       +@" where    id_CFD           = " + DAUtileriasSQL.NumeroParaSQL(IdCFD)
       +@" and          id_plantilla_xsd = " + DAUtileriasSQL.NumeroParaSQL(IdPlantillaXSD); 
                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();
                if (beginTrans){ cnx.CommitTransaction();}
                return true;
            }
            catch (System.Exception e)
            {
                if (beginTrans){ cnx.RollbackTransaction();}
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
        /// <summary>
        /// Deletes the row identified by both keys after Validar confirms that both parent rows
        /// exist.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            string cmdSQL;
            bool beginTrans = false;

            if (!Validar(cnx, TipoAfectacionBD.Borrado)){return false;}
            try
            {
                beginTrans = cnx.BeginTransaction();
                cmdSQL = @"
 delete from   cfd_plantillas_xsd where  id_cfd           = "
+ DAUtileriasSQL.NumeroParaSQL(IdCFD)
+@" and        id_plantilla_xsd = "
+ DAUtileriasSQL.NumeroParaSQL(IdPlantillaXSD);
                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();
                if (beginTrans){ cnx.CommitTransaction();}
                return true;
            }
            catch (System.Exception e)
            {
                if (beginTrans){ cnx.RollbackTransaction();}
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
        /// <summary>
        /// Copies every returned row into the same record, so the last row wins. It returns true
        /// even when no row matches, leaving the record with its previous values, and returns false
        /// only when the query or a cast throws.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            try
            {
                string cmdSQL =  @" select   t1.* from     cfd_plantillas_xsd t1 with(nolock) " 
                + " where    id_cfd           = " + DAUtileriasSQL.NumeroParaSQL(IdCFD) 
                + @" and          id_plantilla_xsd = " + DAUtileriasSQL.NumeroParaSQL(IdPlantillaXSD);

                DataTable tablaDatos = cnx.CrearDataTable(cmdSQL);
                foreach (DataRow registroDatos in tablaDatos.Rows)
                {
                    registro.IdCFD =         registroDatos["id_cfd"].ToString();
                    registro.IdPlantillaXSD  =         registroDatos["id_plantilla_xsd"].ToString();
                    registro.XMLPlantilla =         registroDatos["xml_plantilla"].ToString();
                    registro.IdUsr =         registroDatos["id_usr"].ToString();
                    // A DBNull date throws InvalidCastException here, and the catch reports it
                    // with the earlier fields already overwritten.
                    registro.FR =         (DateTime)registroDatos["f_r"];
                    registro.FM =         (DateTime)registroDatos["f_m"];
                }
                return true;
            }
            catch (System.Exception e)
            {
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Carga la plantilla marcada con tipo_plantilla = 1 la cual significa que es la addenda
        /// </summary>
        public bool ConsultarAddenda(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            try
            {
                // Joins the templates of IdCFD to their assignments and keeps only tipo_plantilla
                // 1. IdPlantillaXSD is not used as input but is overwritten from the row, and when
                // several rows match, the last one read is loaded.
                string cmdSQL = @" select   t1.* from     cfd_plantillas_xsd t1,          plantillas_xsd_asignadas t2 with(nolock)  where    t1.id_cfd           = " +
                                                DAUtileriasSQL.NumeroParaSQL(IdCFD) +
                                                @" and          t2.id_plantilla_xsd = t1.id_plantilla_xsd and          t2.tipo_plantilla   = 1";

                DataTable tablaDatos = cnx.CrearDataTable(cmdSQL);
                foreach (DataRow registroDatos in tablaDatos.Rows)
                {
                    registro.IdCFD = registroDatos["id_cfd"].ToString();
                    registro.IdPlantillaXSD = registroDatos["id_plantilla_xsd"].ToString();
                    registro.XMLPlantilla = registroDatos["xml_plantilla"].ToString();
                    registro.IdUsr = registroDatos["id_usr"].ToString();
                    registro.FR = (DateTime)registroDatos["f_r"];
                    registro.FM = (DateTime)registroDatos["f_m"];
                }
                return true;
            }
            catch (System.Exception e)
            {
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Carga el complemento marcado con tipo_plantilla = 2 la cual significa que es Complemento
        /// </summary>
        public bool ConsultarComplemento(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            try
            {
                // Same lookup as ConsultarAddenda with tipo_plantilla 2. With no match it still
                // returns true, and the record, including IdPlantillaXSD, is left unchanged.
                string cmdSQL = @" select   t1.* from     cfd_plantillas_xsd t1,          plantillas_xsd_asignadas t2 with(nolock)  where    t1.id_cfd           = " +
                                                DAUtileriasSQL.NumeroParaSQL(IdCFD) +
                                                @" and          t2.id_plantilla_xsd = t1.id_plantilla_xsd and          t2.tipo_plantilla   = 2";

                DataTable tablaDatos = cnx.CrearDataTable(cmdSQL);
                foreach (DataRow registroDatos in tablaDatos.Rows)
                {
                    registro.IdCFD = registroDatos["id_cfd"].ToString();
                    registro.IdPlantillaXSD = registroDatos["id_plantilla_xsd"].ToString();
                    registro.XMLPlantilla = registroDatos["xml_plantilla"].ToString();
                    registro.IdUsr = registroDatos["id_usr"].ToString();
                    registro.FR = (DateTime)registroDatos["f_r"];
                    registro.FM = (DateTime)registroDatos["f_m"];
                }
                return true;
            }
            catch (System.Exception e)
            {
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Carga el complemento que se le agregara al emisor marcada con tipo_plantilla = 4 la cual significa que es Complemento del Emisor
        /// </summary>
        public bool ConsultarComplementoEmisor(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            try
            {
                // Same lookup with tipo_plantilla 4, with the same last-row-wins and no-match
                // behaviour as the other two typed lookups.
                string cmdSQL = @" select   t1.* from     cfd_plantillas_xsd t1,          plantillas_xsd_asignadas t2 with(nolock)  where    t1.id_cfd           = " +
                                                DAUtileriasSQL.NumeroParaSQL(IdCFD) +
                                                @" and          t2.id_plantilla_xsd = t1.id_plantilla_xsd and          t2.tipo_plantilla   = 4";

                DataTable tablaDatos = cnx.CrearDataTable(cmdSQL);
                foreach (DataRow registroDatos in tablaDatos.Rows)
                {
                    registro.IdCFD = registroDatos["id_cfd"].ToString();
                    registro.IdPlantillaXSD = registroDatos["id_plantilla_xsd"].ToString();
                    registro.XMLPlantilla = registroDatos["xml_plantilla"].ToString();
                    registro.IdUsr = registroDatos["id_usr"].ToString();
                    registro.FR = (DateTime)registroDatos["f_r"];
                    registro.FM = (DateTime)registroDatos["f_m"];
                }
                return true;
            }
            catch (System.Exception e)
            {
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        #endregion

    }
}
