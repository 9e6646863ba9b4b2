/*
 * Keeps one XML template row from the plantillas_xml table in memory, and writes, deletes and
 * reads that row through a DAConexion. Every property reads or writes a field of the nested
 * RegistroDatos. Each operation reports problems by adding text to the shared DAMensajesSistema
 * and returning false instead of throwing. Insertar and both Borrar methods run Validar first and
 * wrap their SQL in a transaction that they commit or roll back only when BeginTransaction
 * returned true. ConsultarPorIdPlantillaXSD loads a row by replacing the record, and
 * PlantillasXMLSelector fills records directly through the internal Registro property.
 */
namespace BrameLix.BRL
{
    using System;
    using System.Data;
    using BrameLix.DAL;

    public class PlantillaXML
    {
        /// <summary>
        /// Holds every value the properties expose. ConsultarPorIdPlantillaXSD swaps in a new
        /// instance, so a reference taken earlier through Registro no longer follows this object
        /// after a lookup.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Collects error texts for the caller. Validar and ConsultarPorIdPlantillaXSD clear it on
        /// entry, so messages from an earlier call are lost once either of them runs.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        //*************************************************************************************************************
        //***     CONSTRUCTORES Y PROPIEDADES DE LA CLASE
        //***
        public PlantillaXML()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public string IdPlantillaXML
        {
            get {return registro.IdPlantillaXML;}
            set {registro.IdPlantillaXML = value;}
        }

        public string IdPlantillaXSDBase
        {
            get { return registro.IdPlantilaXSDBase; }
            set { registro.IdPlantilaXSDBase = value; }
        }

        public string DescripcionXML
        {
            get { return registro.DescripcionXML; }
            set { registro.DescripcionXML = value; }
        }

        public string DescripcionXSD
        {
            get { return registro.DescripcionXSD; }
            set { registro.DescripcionXSD = value; }
        }

        public string CadenaXML
        {
            get { return registro.CadenaXML; }
            set { registro.CadenaXML = value; }
        }

        /// <summary>
        /// IdUsr, FR and FM are read-only and are filled only when a row is loaded. Insertar writes
        /// cnx.IdUsuario and the current time to the table without copying them here.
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
        internal RegistroDatos Registro
        {
            get { return registro; }
        }

        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        //*************************************************************************************************************
        //***     PUBLIC METHODS
        //***
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Checks only the in-memory values: neither the connection nor the operation type is used,
        /// so delete calls face the same rules as inserts. Every failed rule adds its message and
        /// the checks go on, so the caller sees all problems at once. Example: IdPlantillaXML "abc"
        /// with a blank description returns false with two messages.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();

            bool ExisteError = false;

            try
            {
                // The parsed value is thrown away; the call only tests that the id text is an
                // integer, and any parse failure is caught below.
                int.Parse(IdPlantillaXML);
            }
            catch
            {
                ExisteError = true;
                mensajesSistema.RegistrarMensaje("Id Plantilla debe ser numérico");
            }

            if(DescripcionXML.Trim() == String.Empty)
            {
                mensajesSistema.RegistrarMensaje("Debe especificar la descripcion de la Plantilla XML");
                ExisteError = true;
            }
            
            return(!ExisteError);
        } 
        
        /// <summary>
        /// Only Insertar and Modificar are dispatched. Any other TipoAfectacionBD value records the
        /// message and returns false without touching the database.
        /// </summary>
        public bool Aplicar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            switch(tipoAfectacionBD)
            {
                case TipoAfectacionBD.Insertar:
                    return Insertar(cnx);
                case TipoAfectacionBD.Modificar:
                    return Modificar(cnx);
            }

            mensajesSistema.RegistrarMensaje("Error de Programacipón: tipoAfectacionBD debe ser Insertar, Modificar o Borrar");
            return false;
        }
        public bool Insertar(DAConexion cnx)
        {
            string cmdSQL;
            bool   InicioTransaccion = false;

            //*****************************************************************
            // Si se recibe el id de la plantilla no es numerico, entonces debe obtenerse el sig.
            //
            try
            {
                // A non-numeric id, including the empty string left by Inicializar or Modificar,
                // is replaced by a value from ObtenerSiguienteId. The filter limits that lookup to
                // rows with the same id_plantilla_xsd_base, and a null base is sent as "".
                int.Parse(IdPlantillaXML);
            }
            catch
            {
                IdPlantillaXML = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_plantilla_xml", "plantillas_xml", "id_plantilla_xsd_base = " + DAUtileriasSQL.CadenaParaSQL(IdPlantillaXSDBase ?? "")).ToString();
            }

            // Validation runs after the id step, so an empty id alone does not block an insert.
            if(!Validar(cnx, TipoAfectacionBD.Insertar))
                return false;

            try
            {
                // The returned flag gates the commit and rollback below, so those happen only when
                // it is true.
                InicioTransaccion = cnx.BeginTransaction();
               
                // Both f_r and f_m get this process's local clock, not the database server's time.
                // id_usr comes from the connection, not from the IdUsr property.
                cmdSQL = " insert into plantillas_xml (" +
                         "             id_plantilla_xml," +
                         "             id_plantilla_xsd_base," +
                         "             descripcion," +
                         "             cadena_xml," +
                         "             id_usr," + 
                         "             f_r, " +
                         "             f_m " +
                         " ) values ( " +
                         DAUtileriasSQL.NumeroParaSQL(IdPlantillaXML) + ",          " +
                         DAUtileriasSQL.CadenaParaSQL(IdPlantillaXSDBase) + ",           " +
                         DAUtileriasSQL.CadenaParaSQL(DescripcionXML) + ",           " +
                         DAUtileriasSQL.CadenaParaSQL(CadenaXML) + ",          " +
                         DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",          " +
                         DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ",          " +
                         DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + " ) ";

                cnx.ExecuteNonQuery(cmdSQL);

                if(InicioTransaccion)
                    cnx.CommitTransaction();                    

                return true;
            }
            catch(Exception ex)
            {
                if(InicioTransaccion)
                    cnx.RollbackTransaction();

                // The database error text reaches the caller through MensajesSistema instead of
                // being rethrown.
                mensajesSistema.RegistrarMensaje(ex.Message);
                
                return false;
            }
        } 

        /// <summary>
        /// Does not update the existing row. Clearing the id makes Insertar fetch a new id and
        /// insert a separate row with the current values, leaving the old row in place.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            IdPlantillaXML = "";

            return Insertar(cnx);
        }

        public bool BorrarPorIdPlantillaXML(DAConexion cnx)
        {
            string       cmdSQL;
            bool         InicioTransaccion = false;

            // Validar runs here too, so a delete also requires a non-blank DescripcionXML. It also
            // ensures IdPlantillaXML parses as an integer before it is placed unquoted in the SQL.
            if(!Validar(cnx, TipoAfectacionBD.Borrar))
                return false;

            try
            {
                InicioTransaccion = cnx.BeginTransaction();
               
                cmdSQL = " delete plantillas_xml " +
                         " where id_plantilla_xml = " + IdPlantillaXML;
                cnx.ExecuteNonQuery(cmdSQL);

                if(InicioTransaccion)
                    cnx.CommitTransaction();                    

                return true;
            }
            catch(Exception ex)
            {
                if(InicioTransaccion)
                    cnx.RollbackTransaction();

                mensajesSistema.RegistrarMensaje(ex.Message);
                
                return false;
            }
        }

        /// <summary>
        /// Removes every template row that shares the current IdPlantillaXSDBase, whatever its own
        /// id. The id and description must still pass Validar first.
        /// </summary>
        public bool BorrarPorIdPlantillaXSD(DAConexion cnx)
        {
            string       cmdSQL;
            bool         InicioTransaccion = false;

            if(!Validar(cnx, TipoAfectacionBD.Borrar))
                return false;

            try
            {
                InicioTransaccion = cnx.BeginTransaction();
               
                cmdSQL = " delete plantillas_xml " +
                         " where id_plantilla_xsd_base = " + DAUtileriasSQL.CadenaParaSQL(IdPlantillaXSDBase ?? "");
                cnx.ExecuteNonQuery(cmdSQL);

                if(InicioTransaccion)
                    cnx.CommitTransaction();                    

                return true;
            }
            catch(Exception ex)
            {
                if(InicioTransaccion)
                    cnx.RollbackTransaction();

                mensajesSistema.RegistrarMensaje(ex.Message);
                
                return false;
            }
        }
 
        /// <summary>
        /// The arguments, not the properties, select the row, and the IdPlantillaXML parameter
        /// hides the property of the same name inside this method. An empty result is turned into
        /// an exception so that it lands in the same catch, which records the message and returns
        /// false.
        /// </summary>
        public bool ConsultarPorIdPlantillaXSD(DAConexion cnx, string IdPlantillaXML, string IdPlantillaXSD)
        {
            mensajesSistema.Inicializar();
            
            try
            {
                string  cmdSQL;
                DataTable            dt;

                cmdSQL = " select   t1.* from     plantillas_xml t1 with(nolock)";
                         
                cmdSQL += " where    id_plantilla_xml = " + DAUtileriasSQL.CadenaParaSQL(IdPlantillaXML) +
                          " and      id_plantilla_xsd_base = " + DAUtileriasSQL.CadenaParaSQL(IdPlantillaXSD);
                            
                dt = cnx.CrearDataTable(cmdSQL);

                if(dt.Rows.Count == 0)
                    throw new Exception("No se encontraron registros");
                
                foreach(DataRow dr in dt.Rows)
                {
                    // Each row builds a fresh record, so if several rows match, the last one read
                    // is what remains. DescripcionXSD is not in this table and stays empty.
                    registro = new RegistroDatos();
                    registro.IdPlantillaXML = dr["id_plantilla_xml"].ToString(); ;
                    registro.IdPlantilaXSDBase = dr["id_plantilla_xsd_base"].ToString(); 
                    registro.DescripcionXML = dr["descripcion"].ToString();
                    registro.CadenaXML = dr["cadena_xml"].ToString();
                    registro.IdUsr = dr["id_usr"].ToString();
                    // The direct casts throw if f_r or f_m is NULL, and the catch then reports the
                    // lookup as failed.
                    registro.FR = (DateTime) dr["f_r"];
                    registro.FM = (DateTime) dr["f_m"];
                }

                return true;
            }
            catch(Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);  
                return false;
            }
        }    
        /// <summary>
        /// Holds one row's columns plus DescripcionXSD, which only PlantillasXMLSelector fills,
        /// from the joined XSD table.
        /// </summary>
        public class RegistroDatos
        {
            public string    IdPlantillaXML;
            public string    DescripcionXML;
            public string    IdPlantilaXSDBase;
            public string    DescripcionXSD;
            public string    CadenaXML;
            public string    IdUsr;
            public DateTime  FR;
            public DateTime  FM;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                IdPlantillaXML = "";
                DescripcionXSD = "";
                IdPlantilaXSDBase = "";
                DescripcionXML = "";
                CadenaXML = "";
                IdUsr = "";
                // This default stays in place until a row is loaded.
                FR = new DateTime(1900, 1, 1);
                FM = new DateTime(1900, 1, 1);
            }
        }
    }
}
