/*
 * Maintains rows of cfd_conceptos_aduanas, each tied to one concept of one CFD and keyed by
 * id_cfd, id_registro_concepto and id_registro_aduana, and holding a number, a date and a customs
 * text. CFDConceptosAduanas keeps the values in a nested RegistroDatos behind properties. Insertar
 * first assigns the next id_registro_aduana when the current one doesn't parse. Then, like
 * Modificar and Borrar, it runs Validar and executes its SQL in a transaction on the given
 * connection. Consultar loads one row by its full key, and errors come back as a false result with
 * text in MensajesSistema instead of being thrown.
 */
namespace BrameLix.BRL
{
    public class CFDConceptosAduanas
    {
        /// <summary>
        /// Holds one row's column values. The outer class reads and writes its fields, and Registro
        /// exposes it within the assembly.
        /// </summary>
        public class RegistroDatos
        {
            public string             IdCFD;
            public string             IdRegistroConcepto;
            public string             IdRegistroAduana;
            public string             Numero;
            public System.DateTime    Fecha;
            public string             Aduana;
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
                IdCFD               = "";
                IdRegistroConcepto  = "";
                IdRegistroAduana    = "";
                Numero              = "";
                // 1900-01-01 marks a date not yet given. Validar rejects exactly this value, so
                // any real date must differ from it.
                Fecha               = new System.DateTime(1900,1,1);
                Aduana              = "";
                IdUsr               = "";
                // FR and FM start at the current time. The values that get stored come from the
                // clock in Insertar and Modificar, not from these fields.
                FR                  = System.DateTime.Now;
                FM                  = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Owned by this instance; Inicializar resets it in place together with the messages.
        /// </summary>
        private RegistroDatos                 registro;
        private DAL.DAMensajesSistema mensajesSistema;

        // Constructor
        public CFDConceptosAduanas()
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

        public              string    IdRegistroConcepto
        {
            get
            {
                return registro.IdRegistroConcepto;
            }

            set
            {
                registro.IdRegistroConcepto = value;
            }
        }

        public              string    IdRegistroAduana
        {
            get
            {
                return registro.IdRegistroAduana;
            }

            set
            {
                registro.IdRegistroAduana = value;
            }
        }

        public              string    Numero
        {
            get
            {
                return registro.Numero;
            }

            set
            {
                registro.Numero = value;
            }
        }

        public              System.DateTime    Fecha
        {
            get
            {
                return registro.Fecha;
            }

            set
            {
                registro.Fecha = value;
            }
        }

        public              string    Aduana
        {
            get
            {
                return registro.Aduana;
            }

            set
            {
                registro.Aduana = value;
            }
        }

        /// <summary>
        /// IdUsr, FR and FM have no setter; they change only through Registro or when Consultar
        /// reads a stored row.
        /// </summary>
        public              string    IdUsr
        {
            get
            {
                return registro.IdUsr;
            }
        }

        public              System.DateTime    FR
        {
            get
            {
                return registro.FR;
            }
        }

        public              System.DateTime    FM
        {
            get
            {
                return registro.FM;
            }
        }

        /// <summary>
        /// Gives code in this assembly direct access to the record, including IdUsr, FR and FM,
        /// which have no public setter.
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
            bool hayError = false;
            // Messages are reset first. Every check below runs even after an earlier one fails, so
            // a single call can report several problems at once.
            mensajesSistema.Inicializar();
           
            // IdCFD + IdRegistroConcepto
            // -----------------
            try
            {
                // The parent concept must exist: both keys must parse as long and match a row of
                // cfd_conceptos. A parse error lands in the same catch, so a non-numeric key and a
                // missing concept give the same message.
                if( DAL.DAUtileriasSQL.ExisteRegistro( cnx, "cfd_conceptos", 
                    " id_cfd               = " + long.Parse(IdCFD) + 
                    " and id_registro_concepto = " + long.Parse(IdRegistroConcepto)) == false )
                    throw new System.Exception();
            }
            catch
            {
                hayError = true;
                mensajesSistema.RegistrarMensaje("IdCFD+IdRegistroConcepto no existe en la tabla cfd_conceptos");
            }

            // IdRegistroAduana
            // -----------------
            try
            {
                // This only checks that the value parses as an int; it is not looked up. That lets
                // a key with no row yet pass, as Insertar needs.
                int.Parse(IdRegistroAduana);
            }
            catch  
            {
                hayError = true;
                mensajesSistema.RegistrarMensaje("IdRegistroAduana debe ser numérico");
            }

            // Numero
            // -----------------
            if( DAL.DAUtileriasSIS.ObjectToString(Numero).Trim() == "" )
            {
                // A value made only of spaces counts as missing, since " " becomes "" after Trim;
                // the same rule applies to Aduana below.
                hayError = true;
                mensajesSistema.RegistrarMensaje("Debe especificar el Número");
            }

            // Fecha
            // -----------------
            if( Fecha == new System.DateTime(1900,1,1) )
            {
                // Compared with the 1900-01-01 value set by Inicializar, so a record that was
                // never given a date fails here.
                hayError = true;
                mensajesSistema.RegistrarMensaje("Debe especificar la Fecha");
            }

            // Aduana
            // -----------------
            if( DAL.DAUtileriasSIS.ObjectToString(Aduana).Trim() == "" )
            {
                hayError = true;
                mensajesSistema.RegistrarMensaje("Debe especificar la Aduana");
            }

            return !hayError;
        }

        // Insertar
        public bool Insertar( DAL.DAConexion cnx )
        {
            string          cmdSQL;
            bool           iniciado;
            
            iniciado = false;
            
            try
            {
                // An IdRegistroAduana that doesn't parse as an int, such as the empty string left
                // by Inicializar, means a new id must be generated. A value that parses is
                // inserted as given.
                int.Parse(IdRegistroAduana);
            }
            catch
            {
                long idCFD;
                long idRegistroConcepto;

                // The next id is computed only when both parent keys are numeric, and it is asked
                // for within that concept's rows. For example, IdCFD "10" and IdRegistroConcepto
                // "3" give the filter " id_cfd = 10 and id_registro_concepto = 3". Otherwise
                // IdRegistroAduana stays unparseable and Validar below reports it.
                if( long.TryParse(IdCFD, out idCFD) && long.TryParse(IdRegistroConcepto, out idRegistroConcepto) )
                    IdRegistroAduana = DAL.DAUtileriasSQL.ObtenerSiguienteId(cnx, 
                        "id_registro_aduana", "cfd_conceptos_aduanas", 
                        " id_cfd               = " + idCFD + 
                        " and id_registro_concepto = " + idRegistroConcepto).ToString();
            }

            // Validar runs after the id is filled in because it requires a numeric
            // IdRegistroAduana. The id is taken before the transaction below begins.
            if( Validar( cnx, DAL.TipoAfectacionBD.insertar) == false )
                return false;

            try
            {
                // Commit and rollback happen only when BeginTransaction returned true here;
                // otherwise ending the transaction is left to the caller.
                iniciado = cnx.BeginTransaction();

                // The three keys are placed as they stand after Validar. Numero and Aduana go
                // through CadenaParaSQL and Fecha through FechaParaSQL. id_usr comes from the
                // connection's IdUsuario, and f_r and f_m both get the current time rather than FR
                // and FM.
                cmdSQL = " insert into cfd_conceptos_aduanas " +
                        "             (" +
                        "            id_cfd, " + 
                        "            id_registro_concepto, " + 
                        "            id_registro_aduana, " + 
                        "            numero, " + 
                        "            fecha, " + 
                        "            aduana, " + 
                        "            id_usr, " + 
                        "            f_r, " + 
                        "            f_m" + 
                        "             ) " +
                        "      values " +
                        "             ( " + 
                                       IdCFD + ",   " + 
                                       IdRegistroConcepto + ",   " + 
                                       IdRegistroAduana + ",   " + 
                                      DAL.DAUtileriasSQL.CadenaParaSQL(Numero) + ",   " + 
                                      DAL.DAUtileriasSQL.FechaParaSQL(Fecha) + ",   " + 
                                      DAL.DAUtileriasSQL.CadenaParaSQL(Aduana) + ",   " + 
                                      DAL.DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",   " + 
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
                // A failure while building or running the insert rolls back only a transaction
                // begun here and leaves the exception's message for the caller.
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

                // The keys are not updated; they select the row, while numero, fecha, aduana,
                // id_usr and f_m change and f_r keeps the insert time. The affected row count
                // isn't read, so a key with no row still returns true.
                cmdSQL = " update " + 
                        "        cfd_conceptos_aduanas set " + 
                        "        " +          
                        "       numero               = " + DAL.DAUtileriasSQL.CadenaParaSQL(Numero) + ",   " + 
                        "       fecha                = " + DAL.DAUtileriasSQL.FechaParaSQL(Fecha) + ",   " + 
                        "       aduana               = " + DAL.DAUtileriasSQL.CadenaParaSQL(Aduana) + ",   " + 
                        "       id_usr               = " + cnx.IdUsuario + ",   " + 
                        "       f_m                  = " + DAL.DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + " " +
                        " where " + 
                        "       id_cfd               = " + IdCFD + " and " + 
                        "       id_registro_concepto = " + IdRegistroConcepto + " and " + 
                        "       id_registro_aduana   = " + IdRegistroAduana ;
                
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
            
            // Delete runs the full Validar, so Numero, Fecha and Aduana must still be set, for
            // example by calling Consultar first. The delete itself uses only the three keys.
            if(Validar( cnx, DAL.TipoAfectacionBD.borrar ) == false)
                return false;

            try
            {
                iniciado = cnx.BeginTransaction();

                cmdSQL = " delete from  " + 
                        "        cfd_conceptos_aduanas " +  
                        " where " +  
                        "        id_cfd               = " + IdCFD + " and " + 
                        "        id_registro_concepto = " + IdRegistroConcepto + " and " + 
                        "        id_registro_aduana   = " + IdRegistroAduana ;
                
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

                // long.Parse on each key throws for non-numeric text. The catch turns that into a
                // message and a false result before any query runs.
                cmdSQL =    " select  " + 
                            "          t1.* " + 
                            " from  " + 
                            "         cfd_conceptos_aduanas t1 with(nolock) "+ 
                            " where  " +
                            "        id_cfd               = " + long.Parse(IdCFD) + " and " + 
                            "        id_registro_concepto = " + long.Parse(IdRegistroConcepto) + " and " + 
                            "        id_registro_aduana   = " + long.Parse(IdRegistroAduana) + " ";

                System.Data.DataTable c = cnx.CrearDataTable(cmdSQL);

                // The key is unique, so at most one row is expected. With no rows the record keeps
                // its current values and the result is false.
                if( c.Rows.Count == 0 )
                {
                    mensajesSistema.RegistrarMensaje("El registro no existe en la tabla cfd_conceptos_aduanas");
                    return false;
                }

                // With the single expected row this loop runs once; if several rows came back, the
                // last one's values would remain in the record.
                foreach(System.Data.DataRow r in c.Rows)
                {
                    registro.IdCFD              = r["id_cfd"].ToString();
                    registro.IdRegistroConcepto = r["id_registro_concepto"].ToString();
                    registro.IdRegistroAduana   = r["id_registro_aduana"].ToString();
                    registro.Numero             = r["numero"].ToString();
                    // The date casts throw when fecha, f_r or f_m is NULL. The catch then returns
                    // false with the fields above already overwritten.
                    registro.Fecha              = (System.DateTime)r["fecha"];
                    registro.Aduana             = r["aduana"].ToString();
                    registro.IdUsr              = r["id_usr"].ToString();
                    registro.FR                 = (System.DateTime)r["f_r"];
                    registro.FM                 = (System.DateTime)r["f_m"];
                }
                return true;
            }
            catch(System.Exception exc)
            {
                // Messages were reset at the top of this method, so after a false result this
                // message stands alone.
                mensajesSistema.RegistrarMensaje(exc.Message);
                return false;
            }
        }
    }
}
