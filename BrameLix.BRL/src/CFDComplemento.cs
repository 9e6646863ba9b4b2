/*
 * Reads and writes the single cfd_complemento row that belongs to one CFD, keyed by id_cfd, and
 * lists such rows. CFDComplemento keeps the row's values in a nested RegistroDatos and exposes
 * them through properties. Insertar, Modificar and Borrar each call Validar first and then run
 * their SQL inside a transaction on the given connection, while Consultar fills the record from
 * the table. Failures are not thrown to the caller: each of these methods returns false and leaves
 * the reason in MensajesSistema. CFDComplementoSelector builds lists of such objects from one
 * query and fills each object's record directly.
 */
namespace BrameLix.BRL
{
    public class CFDComplemento
    {
        /// <summary>
        /// Holds one row's column values; the outer class and CFDComplementoSelector both read and
        /// write its fields directly.
        /// </summary>
        public class RegistroDatos
        {
            public string             IdCFD;
            public string             XMLComplemento;
            public string             IdUsr;
            public System.DateTime    FR;
            public System.DateTime    FM;
            
            // Constructor
            public RegistroDatos()
            {
                Inicializar();
            }

            // Inicializar
            public void Inicializar()
            {
                IdCFD          = "";
                XMLComplemento = "";
                IdUsr          = "";
                // FR and FM start at the current time rather than a marker value. The f_r and f_m
                // that get stored come from the clock in Insertar and Modificar, not from these
                // fields.
                FR             = System.DateTime.Now;
                FM             = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Owned by this instance. Inicializar resets it in place, and CFDComplementoSelector fills
        /// it through Registro.
        /// </summary>
        private RegistroDatos                 registro;
        /// <summary>
        /// Collects error text from Validar and from the database operations, so callers can read
        /// it through MensajesSistema after a false result.
        /// </summary>
        private DAL.DAMensajesSistema mensajesSistema;

        // Constructor
        public CFDComplemento()
        {
            registro       = new RegistroDatos();
            mensajesSistema = new DAL.DAMensajesSistema();
        }

        // Propiedades
        public              string    IdCFD
        {
            get
            {
                return registro.IdCFD;
            }

            set
            {
                registro.IdCFD = value;
            }
        }

        public              string    XMLComplemento
        {
            get
            {
                return registro.XMLComplemento;
            }

            set
            {
                registro.XMLComplemento = value;
            }
        }

        public              string    IdUsr
        {
            get
            {
                return registro.IdUsr;
            }

            // Code outside this assembly can only read IdUsr, FR and FM; inside the assembly they
            // are filled from stored rows.
            internal set
            {
                registro.IdUsr = value;
            }
        }

        public              System.DateTime    FR
        {
            get
            {
                return registro.FR;
            }

            internal set
            {
                registro.FR = value;
            }
        }

        public              System.DateTime    FM
        {
            get
            {
                return registro.FM;
            }

            internal set
            {
                registro.FM = value;
            }
        }

        /// <summary>
        /// Lets CFDComplementoSelector set each column of a new object directly, including the
        /// fields whose public setters are internal.
        /// </summary>
        internal RegistroDatos                   Registro
        {
            get
            {
                return registro;
            }
        }

        public DAL.DAMensajesSistema MensajesSistema
        {
            get
            {
                return mensajesSistema;
            }
        }

        // Inicializar
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        // Validar
        public bool Validar( DAL.DAConexion cnx, DAL.TipoAfectacionBD tipoAfectacionBD )
        {
            // Messages from earlier calls are reset first, so after a false result MensajesSistema
            // holds only this validation's findings.
            bool hayError = false;
            mensajesSistema.Inicializar();
           
            // IdCFD
            // -----------------
            try
            {
                // IdCFD must parse as a long and must match an id_cfd in table cfd. A parse
                // exception is caught by the same handler, so text such as "abc" and a missing
                // parent both give the one message below. The operation kind passed in does not
                // change what is checked.
                if( DAL.DAUtileriasSQL.ExisteRegistro( cnx, "cfd", "id_cfd = " + long.Parse(IdCFD) ) == false )
                    throw new System.Exception();
            }
            catch
            {
                hayError = true;
                mensajesSistema.RegistrarMensaje("IdCFD no existe en la tabla CFD");
            }

            return !hayError;
        }

        // Insertar
        public bool Insertar( DAL.DAConexion cnx )
        {
            string          cmdSQL;
            bool           iniciado;
            
            iniciado = false;
            
            // Validar runs before the transaction starts, so a failed check returns false without
            // touching the database.
            if( Validar( cnx, DAL.TipoAfectacionBD.insertar) == false )
                return false;

            try
            {
                // BeginTransaction reports whether this call opened a transaction, and only then
                // does this method commit or roll back. When it returns false, ending the
                // transaction is left to the caller.
                iniciado = cnx.BeginTransaction();

                // id_usr comes from the connection's IdUsuario, not from the IdUsr property, and
                // f_r and f_m both get the current time. IdCFD is placed as it stands after
                // Validar found it numeric, and the XML goes through CadenaParaSQL.
                cmdSQL = " insert into cfd_complemento " +
                        "             (" +
                        "            id_cfd, " + 
                        "            xml_complemento, " + 
                        "            id_usr, " + 
                        "            f_r, " + 
                        "            f_m" + 
                        "             ) " +
                        "      values " +
                        "             ( " + 
                                       IdCFD + ",   " + 
                                      DAL.DAUtileriasSQL.CadenaParaSQL(XMLComplemento) + ",   " + 
                                      cnx.IdUsuario + ",   " + 
                                      DAL.DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + ",   " + 
                                      DAL.DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) +
                        ")";

                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();

                if(iniciado == true )
                    cnx.CommitTransaction();
                
                return true;
            }
            catch(System.Exception exc)
            {
                // An exception from building or running the command rolls back only a transaction
                // this call began. Its message becomes the entry the caller reads.
                if(iniciado == true)
                    cnx.RollbackTransaction();

                mensajesSistema.RegistrarMensaje(exc.Message);
                return false;
            }
        }

        // Modificar
        public bool Modificar( DAL.DAConexion cnx )
        {
            string          cmdSQL;
            bool           iniciado;
            
            iniciado = false;
            
            if(Validar( cnx, DAL.TipoAfectacionBD.modificar ) == false)
                return false;

            try
            {
                iniciado = cnx.BeginTransaction();

                // Only xml_complemento, id_usr and f_m change; f_r keeps the insert time, and
                // id_cfd selects the row. The affected row count isn't read, so a key with no
                // stored row updates nothing and still returns true.
                cmdSQL = " update " + 
                        "        cfd_complemento set " + 
                        "        " +          
                        "       xml_complemento  = " + DAL.DAUtileriasSQL.CadenaParaSQL(XMLComplemento) + ",   " + 
                        "       id_usr           = " + cnx.IdUsuario + ",   " + 
                        "       f_m              = " + DAL.DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + " " +
                        " where " + 
                        "       id_cfd           = " + IdCFD  ;
                
                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();

                if(iniciado == true )
                    cnx.CommitTransaction();
                
                return true;
            }
            catch(System.Exception exc)
            {
                if(iniciado == true)
                    cnx.RollbackTransaction();

                mensajesSistema.RegistrarMensaje(exc.Message);
                return false;
            }
        }

        // Borrar
        public bool Borrar( DAL.DAConexion cnx )
        {
            string          cmdSQL;
            bool           iniciado;
            
            iniciado = false;
            
            if(Validar( cnx, DAL.TipoAfectacionBD.borrar ) == false)
                return false;

            try
            {
                iniciado = cnx.BeginTransaction();

                // Validar checks only that the parent CFD exists. Deleting a complemento that was
                // never stored therefore runs the delete, removes nothing and still returns true.
                cmdSQL = " delete from  " + 
                        "        cfd_complemento " +  
                        " where " +  
                        "        id_cfd = " + IdCFD ;
                
                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();

                if(iniciado == true )
                    cnx.CommitTransaction();
                
                return true;
            }
            catch(System.Exception exc)
            {
                if(iniciado == true)
                    cnx.RollbackTransaction();

                mensajesSistema.RegistrarMensaje(exc.Message);
                return false;
            }
        }

        // Consultar
        public bool Consultar( DAL.DAConexion cnx )
        {
            // Inicializar mensajes
            mensajesSistema.Inicializar();

            try
            {
                string cmdSQL;

                // long.Parse turns a non-numeric IdCFD into an exception. The catch below turns
                // that into a message and a false result before any query runs.
                cmdSQL =    " select  " + 
                            "          t1.* " + 
                            " from  " + 
                            "         cfd_complemento t1 with(nolock) "+ 
                            " where  " +
                            "         id_cfd = " + long.Parse(IdCFD);

                System.Data.DataTable c = cnx.CrearDataTable(cmdSQL);

                // When no row matches, the record keeps its current values and the method still
                // returns true. The result alone does not tell a missing row from a found one.
                if (c.Rows.Count>0)
                {
                    System.Data.DataRow r   = c.Rows[0];

                    registro.IdCFD          = r["id_cfd"].ToString();
                    registro.XMLComplemento = r["xml_complemento"].ToString();
                    registro.IdUsr          = r["id_usr"].ToString();
                    // These casts throw if f_r or f_m is NULL. The catch then records the message
                    // and returns false, with the string fields above already overwritten.
                    registro.FR             = (System.DateTime)r["f_r"];
                    registro.FM             = (System.DateTime)r["f_m"];

                }
                return true;
            }
            catch(System.Exception exc)
            {
                mensajesSistema.RegistrarMensaje(exc.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// Builds lists of CFDComplemento objects from cfd_complemento, either all rows or the rows for
    /// one IdCFD, and keeps no state between calls.
    /// </summary>
    public class CFDComplementoSelector
    {
        public CFDComplementoSelector()
        {
        }

        private string SQLBase
        {
            get
            {
                string cmdSQL;
                
                // Base query without a WHERE clause. The filter that ObtenerLista appends refers
                // to the alias t1 defined here.
                cmdSQL = " select  " + 
                        "        t1.id_cfd, " + 
                        "        t1.xml_complemento, " + 
                        "        t1.id_usr, " + 
                        "        t1.f_r, " + 
                        "        t1.f_m " + 
                        " from  " + 
                        "        cfd_complemento t1 with(nolock) ";
                return cmdSQL;
            }
        }
        private System.Collections.Generic.List<CFDComplemento> CargarLista(DAL.DAConexion cnx, string cmdSQL)
        {
            CFDComplemento CFDComplementoBRL;
            System.Collections.Generic.List<CFDComplemento>         lista;

            lista = new System.Collections.Generic.List<CFDComplemento>();

            // The using block disposes the reader once all rows are read or a cast throws.
            // Exceptions are not caught here and reach the caller of ObtenerLista.
            using (System.Data.Common.DbDataReader dr = cnx.CrearDbDataReader(cmdSQL))
            {
                while (dr.Read())
                {
                    // Each row gets its own object with its own MensajesSistema. Values go
                    // straight into Registro without passing through Validar.
                    CFDComplementoBRL = new CFDComplemento();

                    CFDComplementoBRL.Registro.IdCFD =                  dr["id_cfd"].ToString();
                    CFDComplementoBRL.Registro.XMLComplemento =         dr["xml_complemento"].ToString();
                    CFDComplementoBRL.Registro.IdUsr =                  dr["id_usr"].ToString();
                    CFDComplementoBRL.Registro.FR =          (System.DateTime)dr["f_r"];
                    CFDComplementoBRL.Registro.FM =          (System.DateTime)dr["f_m"];
                    
                    lista.Add(CFDComplementoBRL);
                }
            }
            
            return lista;
        }

        // ObtenerLista
        public System.Collections.Generic.List<CFDComplemento> ObtenerLista(DAL.DAConexion cnx)
        {
            // Returns every row of cfd_complemento, or an empty list when the table has none.
            return CargarLista(cnx,  SQLBase);
        }

        // ObtenerLista
        public System.Collections.Generic.List<CFDComplemento> ObtenerLista(DAL.DAConexion cnx, string IdCFD)
        {
            string filtro;

            // long.Parse keeps the filter numeric: IdCFD "42" gives " where t1.id_cfd = 42", while
            // "abc" throws a FormatException to the caller before any query runs.
            filtro =    " where " + 
                        "       t1.id_cfd = " + long.Parse(IdCFD) ;

            return CargarLista(cnx, SQLBase + filtro);
        }
    }

}
