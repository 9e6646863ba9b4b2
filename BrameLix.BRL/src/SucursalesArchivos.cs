/*
 * Loads, validates and writes the stored files of one branch (key, certificate, PFX and three RDLC
 * report layouts) in table sucursales_archivos, identified by company id plus branch id. The
 * public properties read and write one inner RegistroDatos, so callers set the key and files first
 * and then call Insertar, Modificar, Borrar or Consultar with an open DAConexion. Each write first
 * runs Validar, which checks that the pair exists in table sucursales. Failures are not thrown:
 * they are recorded in MensajesSistema and the method returns false, so callers must read the
 * messages after a false result.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    /// <summary>
    /// Descripciones de las funciones y propiedades de esta clase en "Diccionario de datos.doc"
    /// </summary>
    public class SucursalesArchivos
    {
        /// <summary>
        /// Plain holder for one row's values; the outer class keeps one instance and its properties
        /// read and write these fields directly.
        /// </summary>
        public class RegistroDatos
        {
            public string   IdCompania              ;
            public string   IdSucursal              ;
            public byte[]   ArchivoKEY              ;
            public byte[]   ArchivoCER              ;
            public byte[]   ArchivoPFX              ;
            public byte[]   ArchivoRdlcV3           ;
            public byte[]   ArchivoRdlcRemision     ;
            public byte[]   ArchivoRdlcV2           ;
            public string   IdUsr                   ;
            public DateTime FR                      ;
            public DateTime FM                      ;

            public RegistroDatos()
            {
                this.Inicializar();
            }

            public void Inicializar ()
            {
                IdCompania              = "";
                IdSucursal              = "";
                ArchivoKEY              = null;
                ArchivoCER              = null;
                ArchivoPFX              = null;
                ArchivoRdlcV3           = null;
                ArchivoRdlcRemision     = null;
                ArchivoRdlcV2           = null;
                IdUsr                   = "";
                // FR and FM keep this placeholder date until Consultar loads real values from the
                // row.
                FR                      = new DateTime(1900, 1, 1);
                FM                      = new DateTime(1900, 1, 1);
            }
        }

        /// <summary>
        /// The single record behind every property; Consultar overwrites it in place and
        /// Inicializar resets it.
        /// </summary>
        private RegistroDatos       registro;
        /// <summary>
        /// Shared message list: Validar and Consultar clear it at the start, so each public
        /// operation reports only its own errors.
        /// </summary>
        private DAMensajesSistema   mensajesSistema;

        public SucursalesArchivos()
        {
            registro        = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public string IdCompania
        {
            get
            {
                return registro.IdCompania;
            }
            set
            {
                registro.IdCompania = value;
            }
        }
        public string IdSucursal
        {
            get
            {
                return registro.IdSucursal;
            }
            set
            {
                registro.IdSucursal = value;
            }
        }
        public byte[] ArchivoKEY
        {
            get
            {
                return registro.ArchivoKEY;
            }
            set
            {
                registro.ArchivoKEY = value;
            }
        }
        public byte[] ArchivoPFX
        {
            get
            {
                return registro.ArchivoPFX;
            }
            set
            {
                registro.ArchivoPFX = value;
            }
        }
        public byte[] ArchivoCER
        {
            get
            {
                return registro.ArchivoCER;
            }
            set
            {
                registro.ArchivoCER = value;
            }
        }
        public byte[] ArchivoRdlcV3
        {
            get
            {
                return registro.ArchivoRdlcV3;
            }
            set
            {
                registro.ArchivoRdlcV3 = value;
            }
        }
        public byte[] ArchivoRdlcRemision
        {
            get
            {
                return registro.ArchivoRdlcRemision;
            }
            set
            {
                registro.ArchivoRdlcRemision = value;
            }
        }
        public byte[] ArchivoRdlcV2
        {
            get
            {
                return registro.ArchivoRdlcV2;
            }
            set
            {
                registro.ArchivoRdlcV2 = value;
            }
        }
        /// <summary>
        /// IdUsr, FR and FM have no setter because only Consultar fills them; Insertar and
        /// Modificar take the user from the connection and the times from the clock instead.
        /// </summary>
        public string IdUsr
        {
            get
            {
                return registro.IdUsr;
            }
        }
        public DateTime FR
        {
            get
            {
                return registro.FR;
            }
        }
        public DateTime FM
        {
            get
            {
                return registro.FM;
            }
        }

        /// <summary>
        /// Exposes the whole record inside the assembly without going through the single-field
        /// properties.
        /// </summary>
        internal RegistroDatos Registro
        {
            get
            {
                return registro;
            }
        }

        /// <summary>
        /// Permite acceder a los mensajes generales de la sesión actual
        /// </summary>
        public DAMensajesSistema MensajesSistema
        {
            get
            {
                return mensajesSistema;
            }
        }

        /// <summary>
        /// Inicializa las variables de la clase
        /// </summary>
        public void Inicializar()
        {
            // Clears both the field values and any messages left from earlier calls.
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Valida las reglas de negocio necesarias antes de ejecutar los métodos de escritura
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <param name="tipoAfectacionBD">Tipo de operación a realizar en la BD</param>
        /// <returns>TRUE si el registro es válido, FALSE en caso contrario</returns>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            // Runs before every write, so messages from a previous operation are discarded here.
            mensajesSistema.Inicializar();
            bool error = false;

            try
            {
                // Both ids are passed through NumeroParaSQL and put into the filter text, for
                // example company 1 and branch 3 gives "id_compania = 1 and id_sucursal = 3", if
                // NumeroParaSQL returns the number unchanged.
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "sucursales", "id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) + " and id_sucursal = " + DAUtileriasSQL.NumeroParaSQL(IdSucursal)))
                {
                    // Sends a missing branch into the same catch as a failed query, so both cases
                    // give the same message and a false result.
                    throw new Exception ();
                }
            }
            catch
            {
                error = true;
                mensajesSistema.RegistrarMensaje("El valor de Id Compañía + Id Sucursal debe existir en la tabla Sucursales");
            }

            return !error;
        }

        /// <summary>
        /// Ejecuta un INSERT en la BD para el registro actual
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <returns>TRUE si el registro fue agregado, FALSE en caso contrario</returns>
        public bool Insertar(DAConexion cnx)
        {
            string SQL;

            bool TrBegun = false;

            // Validar has already cleared the messages and recorded the reason, so returning here
            // leaves that reason for the caller.
            if (!Validar(cnx, TipoAfectacionBD.Insertar))
            {
                return false;
            }

            try
            {
                // Commit and rollback below happen only when this call got true from
                // BeginTransaction; when it is false, this method leaves the transaction state as
                // it was.
                TrBegun = cnx.BeginTransaction();                

                // The values go into the SQL text itself: the files through ByteArrayToString and
                // the ids through NumeroParaSQL. ArchivoRdlcV3 maps to
                // archivo_formato_factura_rdlc, ArchivoRdlcRemision to
                // archivo_formato_remision_rdlc and ArchivoRdlcV2 to formato_factura_v2. f_r and
                // f_m both take the current time, and id_usr comes from the connection.
                SQL = " insert into sucursales_archivos ("+
                      "            id_compania,"+
                      "            id_sucursal,"+
                      "            archivo_KEY,"+
                      "            archivo_CER,"+
                      "            archivo_PFX,"+
                      "            archivo_formato_factura_rdlc,"+
                      "            archivo_formato_remision_rdlc,"+
                      "            formato_factura_v2,"+
                      "            id_usr,"+
                      "            f_r,"+
                      "            f_m) values("+
                      DAUtileriasSQL.NumeroParaSQL (IdCompania) + ","+
                      "        " + DAUtileriasSQL.NumeroParaSQL (IdSucursal) + ", "+
                      "        " + DAUtileriasSQL.ByteArrayToString (ArchivoKEY) + ", "+
                      "        " + DAUtileriasSQL.ByteArrayToString (ArchivoCER) + ", "+
                      "        " + DAUtileriasSQL.ByteArrayToString (ArchivoPFX) + ", "+
                      "        " + DAUtileriasSQL.ByteArrayToString(ArchivoRdlcV3) + ", "+
                      "        " + DAUtileriasSQL.ByteArrayToString(ArchivoRdlcRemision) + ","+
                      "        " + DAUtileriasSQL.ByteArrayToString(ArchivoRdlcV2) + ","+
                      "        " + DAUtileriasSQL.NumeroParaSQL (cnx.IdUsuario) + ","+
                      "        " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + ","+
                      "        " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + ")";                

                // Uses the connection's shared command object, so its CommandText is replaced by
                // every statement run through this connection.
                cnx.DbCommand.CommandText = SQL;
                cnx.DbCommand.ExecuteNonQuery();

                if (TrBegun)
                {
                    cnx.CommitTransaction();                    
                }

                return true;
            }
            catch (Exception e)
            {
                // Rolls back only a transaction this call began, then turns the exception into a
                // message and a false result.
                if (TrBegun)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje (e.Message);

                return false;           
            }
        }

        /// <summary>
        /// Ejecuta un UPDATE en la BD para el registro actual
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <returns>TRUE si el registro fue actualizado, FALSE en caso contrario</returns>
        public bool Modificar(DAConexion cnx)
        {
            string SQL;

            bool TrBegun = false;

            // Validar checks only that the branch exists in sucursales, not that a
            // sucursales_archivos row exists to update.
            if (!Validar(cnx, TipoAfectacionBD.Modificar))
            {
                return false;
            }

            try
            {
                TrBegun = cnx.BeginTransaction();                

                // Overwrites every file column, including with whatever ByteArrayToString gives
                // for a null array. It also changes id_usr and f_m, leaves f_r at its insert time,
                // and never changes the key columns used in the where clause.
                SQL = " update   sucursales_archivos set " +
                      "          archivo_KEY          = " + DAUtileriasSQL.ByteArrayToString(ArchivoKEY) + "," +
                      "          archivo_CER          = " + DAUtileriasSQL.ByteArrayToString(ArchivoCER) + "," +
                      "          archivo_PFX          = " + DAUtileriasSQL.ByteArrayToString(ArchivoPFX) + "," +
                      "          archivo_formato_factura_rdlc" +
                      "\t\t = " + DAUtileriasSQL.ByteArrayToString(ArchivoRdlcV3) + "," +
                      "          archivo_formato_remision_rdlc" +
                      "\t\t = " + DAUtileriasSQL.ByteArrayToString(ArchivoRdlcRemision) + "," +
                      "          formato_factura_v2" +
                      "\t\t = " + DAUtileriasSQL.ByteArrayToString(ArchivoRdlcV2) + "," +
                      "          id_usr               = " + DAUtileriasSQL.NumeroParaSQL (cnx.IdUsuario) + "," +
                      "          f_m                  = " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + 
                      " where    id_compania          = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) + " and " +
                      "          id_sucursal          = " + DAUtileriasSQL.NumeroParaSQL(IdSucursal);

                cnx.DbCommand.CommandText = SQL;
                // The number of affected rows is not checked, so the method returns true when no
                // sucursales_archivos row matched.
                cnx.DbCommand.ExecuteNonQuery();

                if (TrBegun)
                {
                    cnx.CommitTransaction();                    
                }

                return true;
            }
            catch (Exception e)
            {
                if (TrBegun)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(e.Message);
                   
                return false;
            }
        }

        /// <summary>
        /// Ejecuta un DELETE en la BD para el registro actual
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <returns>TRUE si el registro fue borrado, FALSE en caso contrario</returns>
        public bool Borrar(DAConexion cnx)
        {
            string SQL;

            bool TrBegun = false;

            // The branch must still exist in sucursales before its files row can be deleted
            // through this class.
            if (!Validar(cnx, TipoAfectacionBD.Borrar))
            {
                return false;
            }

            try
            {
                TrBegun = cnx.BeginTransaction();                
                                
                // Deletes by the full key, so at most the rows for this company and branch are
                // removed; as in Modificar, no match still returns true.
                SQL = " delete from   sucursales_archivos where  id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) + " and        id_sucursal = " + DAUtileriasSQL.NumeroParaSQL(IdSucursal);

                cnx.DbCommand.CommandText = SQL;
                cnx.DbCommand.ExecuteNonQuery();

                if (TrBegun)
                {
                    cnx.CommitTransaction();                    
                }

                return true;
            }
            catch (Exception e)
            {
                if (TrBegun)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(e.Message);

                return false;
            }
        }

        /// <summary>
        /// Consulta que regresa un registro de la BD basado en su llave primaria
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <returns>TRUE si se encontró el registro, FALSE en caso contrario</returns>
        public bool Consultar(DAConexion cnx)
        {
            // Consultar does not call Validar, so it clears the messages itself.
            mensajesSistema.Inicializar();

            try
            {
                string SQL;
                DataTable dt;

                // Reads with the nolock hint, so the row may reflect changes another transaction
                // has not yet committed.
                SQL = " select   t1.* from     sucursales_archivos t1 with(nolock) " +                      
                      " where    id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) + " and " +
                      "          id_sucursal = " + DAUtileriasSQL.NumeroParaSQL(IdSucursal);

                dt = cnx.CrearDataTable(SQL);

                // If several rows came back, the last one read would be the one kept. With no
                // rows, the record keeps its previous values and only the false result shows the
                // row was not found.
                foreach (DataRow dr in dt.Rows)
                {                                                
                     this.registro.IdCompania               = dr["id_compania"].ToString() ;
                     this.registro.IdSucursal               = dr["id_sucursal"].ToString() ;
                     // A DBNull file column becomes a null array, which matches the null defaults
                     // set by RegistroDatos.Inicializar.
                     this.registro.ArchivoKEY               = dr["archivo_KEY"] == DBNull.Value ? null : (byte []) dr["archivo_KEY"];
                     this.registro.ArchivoCER               = dr["archivo_CER"] == DBNull.Value ? null : (byte[])dr["archivo_CER"];
                     this.registro.ArchivoPFX               = dr["archivo_PFX"] == DBNull.Value ? null : (byte[])dr["archivo_PFX"];
                     this.registro.ArchivoRdlcV3            = dr["archivo_formato_factura_rdlc"] == DBNull.Value ? null : (byte[])dr["archivo_formato_factura_rdlc"];
                     this.registro.ArchivoRdlcRemision      = dr["archivo_formato_remision_rdlc"] == DBNull.Value ? null : (byte[])dr["archivo_formato_remision_rdlc"];
                     this.registro.ArchivoRdlcV2            = dr["formato_factura_v2"] == DBNull.Value ? null : (byte[])dr["formato_factura_v2"];
                     this.registro.IdUsr                    = dr["id_usr"].ToString() ;
                     // f_r and f_m are cast with no DBNull check, so a null date throws; the catch
                     // records the message and returns false, and fields already copied from that
                     // row stay changed.
                     this.registro.FR                       = (DateTime) dr["f_r"];
                     this.registro.FM                       = (DateTime) dr["f_m"];                                                                                                  
                }
                // True only if the query returned at least one row.
                return dt.Rows.Count > 0;
            }
            catch (Exception e)
            {
                this.mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
    }
}
