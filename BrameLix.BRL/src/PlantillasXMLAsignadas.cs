/*
 * Manages which XML template is assigned to an owner for a given template type, where the owner is
 * a company with an optional branch or an associate. History is kept through the
 * fecha_desde/fecha_hasta range in plantillas_xml_asignadas, and the row whose fecha_hasta is NULL
 * is the current one. Properties read and write the nested RegistroDatos, and failures return
 * false with text added to DAMensajesSistema. Insertar closes the owner's current assignment and
 * adds the new one, and Borrar closes it and deletes those starting on or after FechaDesde. The
 * Consultar methods copy the first matching row into the record.
 */
namespace BrameLix.BRL
{
    using System;
    using System.Data;
    using BrameLix.DAL;

    public class PlantillasXMLAsignadas
    {
        /// <summary>
        /// A single shared record. The Consultar methods overwrite its fields in place and leave
        /// tipoPlantilla as it was, since no query reads tipo_plantilla into it.
        /// </summary>
        private RegistroDatos registro;
        private DAMensajesSistema mensajesSistema;

        //*************************************************************************************************************
        //***     CONSTRUCTORES Y PROPIEDADES DE LA CLASE
        //***
        public PlantillasXMLAsignadas()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public string IdPlantillaXSDBase
        {
            get {return registro.IdPlantillaXSDBase;}
            set {registro.IdPlantillaXSDBase = value;}
        }

        public string IdPlantillaXML
        {
            get { return registro.IdPlantillaXML; }
            set { registro.IdPlantillaXML = value; }
        }

        public DateTime FechaDesde
        {
            get { return registro.FechaDesde; }
            set { registro.FechaDesde = value; }
        }

        public string CadenaXML
        {
            get { return registro.CadenaXML; }
            set { registro.CadenaXML = value; }
        }

        /// <summary>
        /// Insertar and Borrar take the template type as an argument and never read this property,
        /// so setting it does not change what is written.
        /// </summary>
        public TiposPlantillasXML tipoPlantilla
        {
            get { return registro.tipoPlantilla; }
            set { registro.tipoPlantilla = value; }
        }

        public string Descripcion
        {
            get { return registro.Descripcion; }
            set { registro.Descripcion = value; }
        }

        public string IdCompania
        {
            get { return registro.IdCompania; }
            set { registro.IdCompania = value; }
        }

        public string IdSucursal
        {
            get { return registro.IdSucursal; }
            set { registro.IdSucursal = value; }
        }

        public string IdAsociado
        {
            get { return registro.IdAsociado; }
            set { registro.IdAsociado = value; }
        }

        /// <summary>
        /// NULL in the database, and null here, marks an assignment that is still current. Insertar
        /// normally writes it as NULL so that the new row becomes the current one.
        /// </summary>
        public DateTime? FechaHasta
        {
            get { return registro.FechaHasta; }
            set { registro.FechaHasta = value; }
        }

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
        /// All checks run and add their messages instead of stopping at the first failure. For
        /// Insertar or Modificar the owner must be exactly one of company or associate, with null
        /// and whitespace both counted as missing. For any other operation only the associate's
        /// existence is checked. Example: IdCompania "7" with IdAsociado "3" gives the "pero no
        /// ambos" message, plus another if company 7 is absent from companias.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();

            bool ExisteError = false;

            try
            {
                // Only tests that the id text is an integer; the parsed value is thrown away.
                int.Parse(IdPlantillaXML);
            }
            catch
            {
                ExisteError = true;
                mensajesSistema.RegistrarMensaje("Id Plantilla debe ser numérico");
            }

            if(tipoAfectacionBD == TipoAfectacionBD.Insertar || 
               tipoAfectacionBD == TipoAfectacionBD.Modificar)
            { 
                if(DAUtileriasSIS.ObjectToString(CadenaXML).Trim() == String.Empty)
                {
                    ExisteError = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Cadena XML");
                }

                if((IdCompania ?? "").Trim() == "")
                {
                    if((IdAsociado ?? "").Trim() == "")
                    {
                        ExisteError = true;
                        mensajesSistema.RegistrarMensaje("Debe especificar la Compañía o el Asociado dueño de la Plantilla");
                    }
                }

                if((IdCompania ?? "").Trim() != "")
                {
                    if((IdAsociado ?? "").Trim() != "")
                    {
                        ExisteError = true;
                        mensajesSistema.RegistrarMensaje("Debe especificar la Compañía o el Asociado dueño de la Plantilla; pero no ambos");
                    }
                }

                // The existence lookup sits in its own try, so a database error during the check
                // is reported as a validation message instead of escaping Validar.
                if((IdCompania ?? "").Trim() != "")
                {
                    try
                    {
                        if(!DAUtileriasSQL.ExisteRegistro(cnx, "companias", " id_compania = " + DAUtileriasSQL.CadenaParaSQL(IdCompania)))
                        {
                            throw new Exception("Id Compañía debe existir en la tabla Compañías");
                        }
                    }
                    catch(Exception ex)
                    {
                        ExisteError = true;
                        mensajesSistema.RegistrarMensaje(ex.Message);
                    }
                }
            }
            else
            {
                // Any operation other than Insertar or Modificar requires IdAsociado to match a
                // row in asociados, even when the record holds a company instead.
                try
                {
                    if(!DAUtileriasSQL.ExisteRegistro(cnx, "asociados", " id_asociado = " + DAUtileriasSQL.CadenaParaSQL(IdAsociado)))
                    {
                        throw new Exception("Id Asociado debe existir en la tabla de Asociados");
                    }
                }
                catch(Exception ex)
                {
                    ExisteError = true;
                    mensajesSistema.RegistrarMensaje(ex.Message);
                }
            }
            
            return(!ExisteError);
        } 
        
        /// <summary>
        /// Only Insertar and Borrar are dispatched; Modificar and any other value record the
        /// message and return false. The tipoPlantillaXML argument, not the tipoPlantilla property,
        /// chooses which type of assignment is changed.
        /// </summary>
        public bool Aplicar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD, TiposPlantillasXML tipoPlantillaXML)
        {
            switch(tipoAfectacionBD)
            {
                case TipoAfectacionBD.Insertar:
                    return Insertar(cnx, tipoPlantillaXML);
                case TipoAfectacionBD.Borrar:
                    return Borrar(cnx, tipoPlantillaXML);
            }

            mensajesSistema.RegistrarMensaje("Error de Programacipón: tipoAfectacionBD debe ser Insertar, Modificar o Borrar");
            return false;
        }
        public bool Insertar(DAConexion cnx, TiposPlantillasXML tipoPlantillaXML)
        {
            string     cmdSQL;
            // The enum's integer value is what tipo_plantilla stores and filters on.
            int        TP = (int)tipoPlantillaXML;
            bool       InicioTransaccion = false;

            //*****************************************************************
            // Si se recibe el id de la plantilla no es numerico, entonces debe obtenerse el sig.
            //
            try
            {
                // A non-numeric id is replaced by a value from ObtenerSiguienteId for
                // plantillas_xml_asignadas, limited to rows with the same id_plantilla_xsd_base.
                int.Parse(IdPlantillaXML);
            }
            catch
            {
                IdPlantillaXML = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_plantilla_xml", "plantillas_xml_asignadas", "id_plantilla_xsd_base = " + DAUtileriasSQL.CadenaParaSQL(IdPlantillaXSDBase)).ToString();
            }

            // Validation comes after the id is filled in, so an empty id alone does not stop an
            // insert.
            if(!Validar(cnx, TipoAfectacionBD.Insertar))
                return false;

            try
            {
                InicioTransaccion = cnx.BeginTransaction();

                // Null or padded owner ids become trimmed strings and are written back to the
                // record, so after this call they read as "" rather than null. An empty value then
                // selects IS NULL in the update filter and a NULL column in the insert.
                IdCompania = (IdCompania ?? "").Trim();
                IdSucursal = (IdSucursal ?? "").Trim(); 
                IdAsociado = (IdAsociado ?? "").Trim();

                // Closes the owner's current assignment of this type by setting its fecha_hasta to
                // the server's time. Example: company "5" with no branch or associate and type
                // value 2 matches rows where id_compania equals 5, id_sucursal and id_asociado are
                // NULL, tipo_plantilla is 2 and fecha_hasta is NULL. The close and the insert sit
                // in the same try, so a failure in either leads to the rollback when
                // InicioTransaccion is true.
                cmdSQL = " update   plantillas_xml_asignadas " +
                         " set      fecha_hasta    = "    + DAUtileriasSQL.FechaHoraParaSQL(DAUtileriasSQL.ObtenerFechaServidor(cnx)) +
                         " where    id_compania      " + (IdCompania == "" ? " is null " : " = " + DAUtileriasSQL.CadenaParaSQL(IdCompania)) +
                         " and          id_sucursal      " + (IdSucursal == "" ? " is null " : " = " + DAUtileriasSQL.CadenaParaSQL(IdSucursal)) +
                         " and          id_asociado      " + (IdAsociado == "" ? " is null " : " = " + DAUtileriasSQL.CadenaParaSQL(IdAsociado)) +
                         " and          tipo_plantilla = " + TP.ToString()+
                         " and          fecha_hasta is null";

                cnx.ExecuteNonQuery(cmdSQL);

                // FechaDesde comes from the record, which holds the time Inicializar ran unless it
                // was set. f_r and f_m use this process's clock while the close above uses the
                // server's, so the three times can differ. Empty owner ids become NULL columns.
                cmdSQL = " insert into plantillas_xml_asignadas (" +
                         "            id_plantilla_xsd_base," +
                         "            id_plantilla_xml," +
                         "            tipo_plantilla, " + 
                         "            fecha_desde, " +
                         "            cadena_xml," +
                         "            id_compania," +
                         "            id_sucursal," +
                         "            id_asociado," + 
                         "            fecha_hasta," +
                         "            id_usr," +
                         "            f_r," +
                         "            f_m) values(" + 
                                      DAUtileriasSQL.NumeroParaSQL(IdPlantillaXSDBase) + ",        " +
                                      DAUtileriasSQL.NumeroParaSQL(IdPlantillaXML) + ",        " + 
                                      DAUtileriasSQL.NumeroParaSQL(TP.ToString()) + ",        " + 
                                      DAUtileriasSQL.FechaHoraParaSQL(FechaDesde) + ",        " + 
                                      DAUtileriasSQL.CadenaParaSQL(CadenaXML) + ",        " +
                                      (IdCompania.Trim() == "" ? " null " : DAUtileriasSQL.NumeroParaSQL(IdCompania)) + ",        " +
                                      (IdSucursal.Trim() == "" ? " null " : DAUtileriasSQL.NumeroParaSQL(IdSucursal)) + ",        " +
                                      (IdAsociado.Trim() == "" ? " null " : DAUtileriasSQL.NumeroParaSQL(IdAsociado)) + ",        " +
                                      (!FechaHasta.HasValue ? " null " : DAUtileriasSQL.FechaHoraParaSQL(FechaHasta.Value)) + ",        " +
                                      DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",        " +
                                      DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ",        " +
                                      DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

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
        /// Does not call Validar. It first closes the owner's current assignment of the given type,
        /// then deletes that owner's rows of the type whose fecha_desde is on or after FechaDesde.
        /// Afterwards no current assignment remains for that owner and type. Example: with rows
        /// starting at T1 &lt; FechaDesde &lt;= T2, the T2 row is deleted and the T1 row is kept,
        /// with fecha_hasta set to the server time if it was current.
        /// </summary>
        public bool Borrar(DAConexion cnx, TiposPlantillasXML tipoPlantilla)
        {
            string     cmdSQL;
            bool       InicioTransaccion = false;
            int        TP = (int)tipoPlantilla;           

            try
            {
                InicioTransaccion = cnx.BeginTransaction();

                IdCompania = (IdCompania ?? "").Trim();
                IdSucursal = (IdSucursal ?? "").Trim(); 
                IdAsociado = (IdAsociado ?? "").Trim();

                cmdSQL = " update   plantillas_xml_asignadas " +
                         " set      fecha_hasta    = "    + DAUtileriasSQL.FechaHoraParaSQL(DAUtileriasSQL.ObtenerFechaServidor(cnx)) +
                         " where    id_compania      " + (IdCompania == "" ? " is null " : " = " + DAUtileriasSQL.CadenaParaSQL(IdCompania)) +
                         " and          id_sucursal      " + (IdSucursal == "" ? " is null " : " = " + DAUtileriasSQL.CadenaParaSQL(IdSucursal)) +
                         " and          id_asociado      " + (IdAsociado == "" ? " is null " : " = " + DAUtileriasSQL.CadenaParaSQL(IdAsociado)) +
                         " and          tipo_plantilla = '" + TP + "' " +
                         " and          fecha_hasta is null";

                cnx.ExecuteNonQuery(cmdSQL);

                cmdSQL = " delete   plantillas_xml_asignadas " +
                         " where    id_compania       " + (IdCompania == "" ? " is null " : " = " + DAUtileriasSQL.CadenaParaSQL(IdCompania)) +
                         " and          id_sucursal       " + (IdSucursal == "" ? " is null " : " = " + DAUtileriasSQL.CadenaParaSQL(IdSucursal)) +
                         " and          id_asociado       " + (IdAsociado == "" ? " is null " : " = " + DAUtileriasSQL.CadenaParaSQL(IdAsociado)) +
                         " and          tipo_plantilla = '"   + TP + "' " +
                         " and          fecha_desde    >= "   + DAUtileriasSQL.FechaHoraParaSQL(FechaDesde);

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
        /// Looks up one assignment by IdPlantillaXML, IdPlantillaXSDBase and an exact FechaDesde,
        /// joining plantillas_xml on the XSD base alone to get a description. Only the first
        /// returned row is copied into the existing record, and the query sets no order when the
        /// join yields several rows. No rows records a not-found message and returns false; a
        /// database or cast error is recorded the same way.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            
            try
            {
                string  cmdSQL;
                DataTable            dt;

                cmdSQL = " select     t1.*, t2.descripcion         " +
                         " from       plantillas_xml_asignadas t1 with(nolock)  " +
                         " inner join plantillas_xml t2            " +
                         " on         t1.id_plantilla_xsd_base  = t2.id_plantilla_xsd_base  " +
                         " where      t1.id_plantilla_xml       = " + DAUtileriasSQL.NumeroParaSQL(IdPlantillaXML) +
                         " and             t1.id_plantilla_xsd_base  = " + DAUtileriasSQL.NumeroParaSQL(IdPlantillaXSDBase) +
                         " and             fecha_desde               = " + DAUtileriasSQL.FechaHoraParaSQL(FechaDesde);
                            
                dt = cnx.CrearDataTable(cmdSQL);
                
                foreach(DataRow dr in dt.Rows)
                {
                    registro.IdPlantillaXSDBase = dr["id_plantilla_xsd_base"].ToString();
                    registro.IdPlantillaXML = dr["id_plantilla_xml"].ToString();
                    registro.FechaDesde = (DateTime) dr["fecha_desde"];
                    registro.Descripcion = dr["descripcion"].ToString();
                    registro.CadenaXML = dr["cadena_xml"].ToString();
                    // DBNull owner ids become "" rather than null, so a loaded record looks like
                    // one already normalized by Insertar.
                    registro.IdCompania = dr["id_compania"].Equals(DBNull.Value) ? "" : dr["id_compania"].ToString();
                    registro.IdSucursal = dr["id_sucursal"].Equals(DBNull.Value) ? "" : dr["id_sucursal"].ToString();
                    registro.IdAsociado = dr["id_asociado"].Equals(DBNull.Value) ? "" : dr["id_asociado"].ToString();
                    // The cast to DateTime? gives both branches of the conditional the same type,
                    // so a NULL column yields null.
                    registro.FechaHasta = dr["fecha_hasta"].Equals(DBNull.Value) ? null : (DateTime?) dr["fecha_hasta"];
                    registro.IdUsr = dr["id_usr"].ToString();
                    registro.FR = (DateTime) dr["f_r"];
                    registro.FM = (DateTime) dr["f_m"];
                    // Returning inside the loop stops after the first row.
                    return true;
                }
 
                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla Plantillas XML para Id Plantilla = " + IdPlantillaXML + " con Plantilla XSD " + IdPlantillaXSDBase);  

                return false;
            }
            catch(Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);  
                return false;
            }
        }    
           
        /// <summary>
        /// Finds the company's current assignment (fecha_hasta NULL) of the given type, using the
        /// idCompania argument rather than the IdCompania property. The first row found is copied
        /// into the record. The not-found message quotes IdPlantillaXSDBase as it stood before the
        /// call.
        /// </summary>
        public bool ConsultarActualPorCompania(DAConexion cnx, string idCompania, TiposPlantillasXML tipoPlantillaXML)
        {
            string cmdSQL;
            DataTable           dt;
            int                 TP = (int)tipoPlantillaXML;

            mensajesSistema.Inicializar();
            
            try
            {
                // The type number passes through CadenaParaSQL, so it is compared as a string
                // literal.
                cmdSQL = " select     t1.*, t2.descripcion         " +
                         " from       plantillas_xml_asignadas t1 with(nolock)  " +
                         " inner join plantillas_xml t2            " +
                         " on         t1.id_plantilla_xsd_base = t2.id_plantilla_xsd_base  " +
                         " where      id_compania = " + DAUtileriasSQL.CadenaParaSQL(idCompania) +
                         " and        fecha_hasta is null          " +
                         " and        tipo_plantilla = "    + DAUtileriasSQL.CadenaParaSQL(TP.ToString());

                dt = cnx.CrearDataTable(cmdSQL);
                            
                foreach(DataRow dr in dt.Rows)
                {
                    registro.IdPlantillaXSDBase = dr["id_plantilla_xsd_base"].ToString();
                    registro.IdPlantillaXML = dr["id_plantilla_xml"].ToString();
                    registro.Descripcion = dr["descripcion"].ToString();
                    registro.FechaDesde = (DateTime) dr["fecha_desde"];
                    registro.CadenaXML = dr["cadena_xml"].ToString();
                    registro.IdCompania = dr["id_compania"].Equals(DBNull.Value) ? "" : dr["id_compania"].ToString();
                    registro.IdSucursal = dr["id_sucursal"].Equals(DBNull.Value) ? "" : dr["id_sucursal"].ToString();
                    registro.IdAsociado = dr["id_asociado"].Equals(DBNull.Value) ? "" : dr["id_asociado"].ToString();
                    registro.FechaHasta = dr["fecha_hasta"].Equals(DBNull.Value) ? null : (DateTime?) dr["fecha_hasta"];
                    registro.IdUsr = dr["id_usr"].ToString();
                    registro.FR = (DateTime) dr["f_r"];
                    registro.FM = (DateTime) dr["f_m"];
                    return true;
                }
 
                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla Plantillas XML para Id Plantilla = " + IdPlantillaXSDBase);  

                return false;
            }
            catch(Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);  
                return false;
            }
        }   

        /// <summary>
        /// Finds the associate's current assignment without filtering by template type, so when
        /// several types are current the first row returned wins. A null idAsociado throws at
        /// ToString inside the try and is reported as a failed lookup.
        /// </summary>
        public bool ConsultarActualPorAsociado(DAConexion cnx, string idAsociado)
        {
            mensajesSistema.Inicializar();
            
            try
            {
                string  cmdSQL;
                DataTable            dt;

                cmdSQL = " select      t1.*, t2.descripcion         " +
                         " from        plantillas_xml_asignadas t1 with(nolock)  " +
                         " inner join  plantillas_xml t2            " +
                         " on          t1.id_plantilla_xsd_base = t2.id_plantilla_xsd_base  " +
                         " where       id_asociado =  " + DAUtileriasSQL.CadenaParaSQL(idAsociado.ToString()) +
                         " and         fecha_hasta is null " ;                

                dt = cnx.CrearDataTable(cmdSQL);
                            
                foreach(DataRow dr in dt.Rows)
                {
                    registro.IdPlantillaXSDBase = dr["id_plantilla_xsd_base"].ToString();
                    registro.IdPlantillaXML = dr["id_plantilla_xml"].ToString();
                    registro.Descripcion = dr["descripcion"].ToString();
                    registro.FechaDesde = (DateTime) dr["fecha_desde"];
                    registro.CadenaXML = dr["cadena_xml"].ToString();
                    registro.IdCompania = dr["id_compania"].Equals(DBNull.Value) ? "" : dr["id_compania"].ToString();
                    registro.IdSucursal = dr["id_sucursal"].Equals(DBNull.Value) ? "" : dr["id_sucursal"].ToString();
                    registro.IdAsociado = dr["id_asociado"].Equals(DBNull.Value) ? "" : dr["id_asociado"].ToString();
                    registro.FechaHasta = dr["fecha_hasta"].Equals(DBNull.Value) ? null : (DateTime?) dr["fecha_hasta"];
                    registro.IdUsr = dr["id_usr"].ToString();
                    registro.FR = (DateTime) dr["f_r"];
                    registro.FM = (DateTime) dr["f_m"];
                    return true;
                }
 
                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla Plantillas XML para Id Plantilla = " + IdPlantillaXML);  

                return false;
            }
            catch(Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);  
                return false;
            }
        }   

        /// <summary>
        /// One row of plantillas_xml_asignadas plus Descripcion, which comes from the joined
        /// plantillas_xml table.
        /// </summary>
        public class RegistroDatos
        {
            public string    IdPlantillaXSDBase;
            public string    IdPlantillaXML;
            public string    Descripcion;
            public DateTime  FechaDesde;
            public TiposPlantillasXML  tipoPlantilla;           
            public string    CadenaXML;
            public string    IdCompania;
            public string    IdSucursal;
            public string    IdAsociado;
            public DateTime? FechaHasta;
            public string    IdUsr;
            public DateTime  FR;
            public DateTime  FM;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                IdPlantillaXSDBase = "";
                IdPlantillaXML = "";
                Descripcion = "";
                // FechaDesde defaults to the moment the record is initialized. An insert without
                // an explicit date therefore starts the assignment at that time, by this process's
                // clock.
                FechaDesde = DateTime.Now;
                tipoPlantilla = TiposPlantillasXML.Ingresos;
                CadenaXML = "";
                // Owner ids start as null rather than ""; Validar and Insertar treat both the same
                // through ?? "".
                IdCompania = null;
                IdSucursal = null;
                IdAsociado = null;
                // null leaves a newly inserted assignment open-ended.
                FechaHasta = null;
                IdUsr = "";
                FR = new DateTime(1900, 1, 1);
                FM = new DateTime(1900, 1, 1);
            }
        }
    }
}
