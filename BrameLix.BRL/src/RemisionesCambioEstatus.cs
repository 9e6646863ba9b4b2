/*
 * Manages rows of remisiones_cambios, each holding an id_estatus and a descripcion_cambio for one
 * remision of one company, numbered by numero_transaccion within that remision. The flat
 * properties read and write the current RegistroDatos. Insertar, Modificar and Borrar each call
 * Validar first with the matching TipoAfectacionBD and touch the database only if it passes.
 * Validar can fill in IdRegistro and NumeroTransaccion for inserts, so before Insertar the record
 * needs IdCompania, IdRemision, IdEstatus and Descripcion. Errors are collected in MensajesSistema
 * and reported as false instead of thrown, except a failed id lookup at the start of Insertar.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Collections.Generic;
using BrameLix.DAL;

namespace BrameLix.BRL
{

    public class RemisionesCambioEstatus
    {
        #region Declaracion de Variables

        /// <summary>
        /// Current record. Consultar replaces it with a new instance for each row, so a reference
        /// taken earlier from RegistroCambio does not follow later reads.
        /// </summary>
        private RegistroDatos                   registro;
        /// <summary>
        /// Both query modes add to this list, but only ConsultarColeccion clears it first.
        /// </summary>
        private List<RegistroDatos>             registros;
        private DAMensajesSistema                  mensajesSistema;
        
        #endregion
	
	    #region Constructores
        
        public RemisionesCambioEstatus()
        {
            registro = new RegistroDatos();
            registros = new List<RegistroDatos>();
            mensajesSistema = new DAMensajesSistema();
        }

        #endregion

        #region Propiedades
        #region Informacion para acceso a la base de datos
        public string IdRegistro
        {
            get
            {
                return this.registro.idRegistro;
            }
            set
            {
                this.registro.idRegistro = value;
            }
        }
        public string IdCompania
        {
            get
            {
                return this.registro.idCompania;
            }
            set
            {
                this.registro.idCompania = value;
            }
        }
        public string IdRemision
        {
            get
            {
                return this.registro.idRemision;
            }
            set
            {
                this.registro.idRemision = value;
            }
        }
        public string NumeroTransaccion
        {
            get
            {
                return this.registro.numeroTransaccion;
            }
            set
            {
                this.registro.numeroTransaccion = value;
            }
        }
        public string IdEstatus
        {
            get
            {
                return this.registro.idEstatus;
            }
            set
            {
                this.registro.idEstatus = value;
            }
        }
        public string Descripcion
        {
            get
            {
                return this.registro.descripcion;
            }
            set
            {
                this.registro.descripcion = value;
            }
        }        
        /// <summary>
        /// IdUsuario, FR and FM have no setters and change only when Consultar loads a row.
        /// Insertar and Modificar take the user from the connection.
        /// </summary>
        public string IdUsuario
        {
            get
            {
                return this.registro.idUsr;
            }
        
        }
        public DateTime FR
        {
            get
            {
                return this.registro.fR;
            }
        }
        public DateTime FM
        {
            get
            {
                return this.registro.fM;
            }
        }
        #endregion

        #region Propiedades (Registros para llenar la capa logica)

        public RegistroDatos RegistroCambio
        {
            get
            {
                return this.registro;
            }
        }

        public List<RegistroDatos> RegistrosCambios
        {
            get
            {
                return registros;
            }
        }

        #endregion

        #region Mensajes del Sistema

        public DAMensajesSistema MensajesSistema
        {
            get
            {
                return mensajesSistema;
            }
        }
        #endregion
        #endregion

        #region Metodos

        #region Inicializar

        /// <summary>
        /// Resets the record fields, empties the list and clears messages, keeping the same object
        /// instances.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            registros.Clear();
            mensajesSistema.Inicializar();
        }

        #endregion

        #region Validar

        /// <summary>
        /// Checks every rule and records one message for each failure instead of stopping at the
        /// first. It returns true only when nothing failed. Earlier messages are cleared at the
        /// start. On Insercion it also has side effects: it may assign IdRegistro and
        /// NumeroTransaccion.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionDB)
        {
            this.mensajesSistema.Inicializar();
            bool    mensajeError = false;


            #region Validacion de la compania
            try
            {
                // Because int.Parse sits inside the try, a non-numeric IdCompania and a company
                // missing from companias produce the same message. This check runs for every
                // TipoAfectacionBD, Borrado included.
                if (!DAUtileriasSQL.ExisteRegistro(cnx,"companias","id_compania = " + int.Parse(this.IdCompania).ToString()))
                {
                    throw new Exception();
                }
            }
            catch
            {
                mensajeError = true;
                this.mensajesSistema.RegistrarMensaje("IdCompania debe existir en la tabla de Companias");
            }
            #endregion

            #region Validacion del IdRegistro
            try
            {
                // A non-numeric IdRegistro goes to the catch, where an insert gets a generated id
                // and every other type is rejected. On Borrado a numeric id is not checked against
                // the table.
                int.Parse(this.IdRegistro);
                if(tipoAfectacionDB == TipoAfectacionBD.Modificacion){
                    if (!DAUtileriasSQL.ExisteRegistro(cnx,"remisiones_cambios","id_registro = " + this.IdRegistro))
                    {   
                        mensajeError = true;
                        this.mensajesSistema.RegistrarMensaje("El IdRegistro debe ser númerico");
                    }
                }
            }
            catch
            {   
                if(tipoAfectacionDB == TipoAfectacionBD.Insercion){
                    // Insertar fills a non-numeric IdRegistro before it calls Validar. Through
                    // Insertar, this branch therefore runs only if the id Insertar assigned still
                    // fails to parse.
                    this.IdRegistro = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_registro", "remisiones_estatus").ToString();
                }
                else{
                    mensajeError = true;
                    this.mensajesSistema.RegistrarMensaje("IdRegistro debe ser numerico");
                }
            }


            #endregion

            #region Validacion del IdRemision
            try
            {
                // Like the company check, this runs for every operation type: IdRemision must
                // parse as an integer and exist in remisiones.
                if (!DAUtileriasSQL.ExisteRegistro(cnx,"remisiones","id_remision = " + int.Parse(IdRemision).ToString()))
                {
                    throw new Exception();
                }
            }
            catch
            {
                mensajeError = true;
                this.mensajesSistema.RegistrarMensaje("El IdRemision debe existir en la tabla remisiones_cambios");
            }
            #endregion

            #region Validacion del NumeroTransaccion
            try
            {
                // Same pattern as the IdRegistro block: a numeric value passes, and for
                // Modificacion the following check tests whether id_registro exists.
                int.Parse(this.NumeroTransaccion);
                if(tipoAfectacionDB == TipoAfectacionBD.Modificacion){
                    if (!DAUtileriasSQL.ExisteRegistro(cnx,"remisiones_cambios","id_registro = " + this.IdRegistro))
                    {   
                        mensajeError = true;
                        this.mensajesSistema.RegistrarMensaje("El numero de transaccion debe ser númerico");
                    }
                }
            }
            catch
            {   
                if(tipoAfectacionDB == TipoAfectacionBD.Insercion){
                    // Transaction numbers are scoped to the remision. For example, on Insercion
                    // with NumeroTransaccion set to "abc", int.Parse throws, and the number comes
                    // from ObtenerSiguienteId over numero_transaccion filtered by id_remision =
                    // IdRemision.
                    this.NumeroTransaccion = DAUtileriasSQL.ObtenerSiguienteId(cnx, "numero_transaccion", "remisiones_cambios", 
                        "id_remision= " + DAUtileriasSQL.NumeroParaSQL(this.IdRemision)).ToString();
                }
                else{
                    mensajeError = true;
                    this.mensajesSistema.RegistrarMensaje("NumeroTransaccion debe ser numerico");
                }
            }
            #endregion

            #region Validacion de datos vacios
            // Only inserts and updates require these fields; Borrado skips this block. A blank
            // IdCompania or IdRemision has already failed the parse checks above, so one blank id
            // can produce two messages.
            if ((tipoAfectacionDB == TipoAfectacionBD.Insercion)||(tipoAfectacionDB == TipoAfectacionBD.Modificacion))
            {

                if (DAUtileriasSIS.ObjectToString(this.IdCompania).Trim() == "")
                {
                    mensajeError = true;
                    this.mensajesSistema.RegistrarMensaje("Debe especificar el id de la compania");
                }

                if (DAUtileriasSIS.ObjectToString(this.IdRemision).Trim() == "")
                {
                    mensajeError = true;
                    this.mensajesSistema.RegistrarMensaje("Debe especificar el Id de remision");
                }

                if (DAUtileriasSIS.ObjectToString(this.IdEstatus).Trim() == "")
                {
                    mensajeError = true;
                    this.mensajesSistema.RegistrarMensaje("Debe especificar el Id del Estatus");
                }

                if (DAUtileriasSIS.ObjectToString(this.Descripcion).Trim() == "")
                {
                    mensajeError = true;
                    this.mensajesSistema.RegistrarMensaje("Debe de especificar la razon del cambio de estatus");
                }
            }
            #endregion
            return !mensajeError;
        }
        #endregion
        
        #region Insertar

        /// <summary>
        /// Makes sure IdRegistro is numeric, validates as Insercion, then writes one row inside a
        /// transaction. Returns false with messages recorded if validation or the insert fails.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {

            string  sql;
            bool    transacionAbierta = false;

            try
            {
                // As in Validar, the parse only tests the value and its result is discarded.
                int.Parse(this.IdRegistro);
            }
            catch
            {
                // This runs outside any try block, so an exception from the lookup reaches the
                // caller. It also runs before Validar, so Validar normally skips its own insert
                // branch for IdRegistro.
                this.IdRegistro = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_registro", "remisiones_cambios").ToString();
            }           
            
            // When validation fails, no transaction is opened and the messages Validar recorded
            // stay in MensajesSistema.
            if (!this.Validar(cnx, TipoAfectacionBD.Insercion))
            {
                return false;
            }

            try
            {                    
                // The commit and the rollback below run only when BeginTransaction returned true.
                transacionAbierta = cnx.BeginTransaction();
                // Columns and values are matched by position, so a new column must be added to
                // both lists at the same place. Both timestamps take the current local time.
                sql = " insert into remisiones_cambios ("            
                    + "            id_registro,"            
                    + "            id_compania,"            
                    + "            id_remision,"            
                    + "            numero_transaccion,"            
                    + "            id_estatus,"            
                    + "            descripcion_cambio,"            
                    + "            id_usr,"            
                    + "            f_r,"            
                    + "            f_m"
                    + ")values( "
                    + DAUtileriasSQL.NumeroParaSQL(this.IdRegistro)             
                    + ",        " + DAUtileriasSQL.NumeroParaSQL(this.IdCompania) 
                    + ",        " + DAUtileriasSQL.NumeroParaSQL(this.IdRemision)            
                    + ",        " + DAUtileriasSQL.NumeroParaSQL(this.NumeroTransaccion)            
                    + ",        " + DAUtileriasSQL.NumeroParaSQL(this.IdEstatus)            
                    + ",        " + DAUtileriasSQL.CadenaParaSQL(this.Descripcion) 
                    + ",        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario)        
                    + ",        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)          
                    + ",        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)          
                    + ")";


                cnx.ExecuteNonQuery(sql);
                
                if (transacionAbierta)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (transacionAbierta)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        #endregion 

        #region Modificar

        /// <summary>
        /// The row is found by IdRegistro, which Validar requires to exist. Every editable column
        /// is rewritten and f_m is refreshed, while f_r keeps its insert time.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {

            string  sql;
            bool    transacionAbierta = false;

            if (!this.Validar(cnx, TipoAfectacionBD.Modificacion))
            {
                return false;
            }

            try
            {                    
                // The commit and the rollback run only when BeginTransaction returned true.
                transacionAbierta = cnx.BeginTransaction();
                // Here id_estatus is quoted as text, while Insertar writes a numeric id_estatus.
                sql = " update   remisiones_cambios set"
                    + "        id_remision                       =" + DAUtileriasSQL.NumeroParaSQL(this.IdRemision) 
                    + ",            id_compania                       =" + DAUtileriasSQL.NumeroParaSQL(this.IdCompania)            
                    + ",            numero_transaccion                =" + DAUtileriasSQL.NumeroParaSQL(this.NumeroTransaccion)            
                    + ",            id_estatus                        =" + DAUtileriasSQL.CadenaParaSQL(this.IdEstatus) 
                    + ",            descripcion_cambio                =" + DAUtileriasSQL.CadenaParaSQL(this.Descripcion)  
                    + ",            id_usr                            =" + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario)                      
                    + ",            f_m                               =" + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)        
                    + " where      id_registro                       =" + DAUtileriasSQL.NumeroParaSQL(this.IdRegistro);
                cnx.ExecuteNonQuery(sql);
                
                if (transacionAbierta)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (transacionAbierta)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        #endregion 

        #region Borrar

        /// <summary>
        /// Validates as Borrado, which checks the company, the remision and that IdRegistro is
        /// numeric, but skips the blank-field checks.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {

            string  sql;
            bool    transacionAbierta = false;

            if (!this.Validar(cnx, TipoAfectacionBD.Borrado))
            {
                return false;
            }

            try
            {                    
                transacionAbierta = cnx.BeginTransaction();
                // IdRegistro is appended as entered. Validar has already required it to parse as
                // an integer, so only text that int.Parse accepts reaches this point.
                sql = " delete from   remisiones_cambios where  id_registro = " + this.IdRegistro;
                cnx.ExecuteNonQuery(sql);
                
                if (transacionAbierta)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (transacionAbierta)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        #endregion 

        #region Consultar

        /// <summary>
        /// Has no access modifier, so it is private; callers use Consultar or ConsultarColeccion.
        /// The join with companias returns only changes whose company exists there.
        /// </summary>
        bool Consultar(DAConexion cnx, bool consultarColeccion)
        {
            this.mensajesSistema.Inicializar();

            try
            {                    
                string  sql = " select   t1.*," 
                            + "           t2.id_compania "
                            + " from     remisiones_cambios  t1,"
                            + "           companias t2 with(nolock) " 
                            + " where    t2.id_compania = t1.id_compania";

                if (!consultarColeccion)
                {
                    // Example: IdCompania "2" and IdRemision "15" add "and t1.id_compania = 2 and
                    // t1.id_remision = 15", which returns every transaction of that remision.
                    sql += " and t1.id_compania = " + int.Parse(IdCompania).ToString() + " and  t1.id_remision = " + int.Parse(IdRemision).ToString();
                }
                sql += " order by t1.id_compania, t1.id_remision , t1.numero_transaccion";

               

                DataTable dataTable = cnx.CrearDataTable(sql);

                // No rows becomes an exception, which the catch records along with both ids before
                // returning false. Registros is left as it was.
                if (dataTable.Rows.Count == 0)
                {
                    throw new Exception("No se encontraron registros para el IdRemision " + this.IdRemision
                    + " con la compania " + this.IdCompania);
                }


                if (consultarColeccion)
                {
                    registros.Clear();
                }

                foreach (DataRow row in dataTable.Rows)
                {
                    // Each row gets a new object. After the loop, registro holds the row that
                    // comes last in the ordering, which in single mode is the last
                    // numero_transaccion of the remision.
                    this.registro = new RegistroDatos();

                        this.registro.idRegistro = row["id_registro"].ToString();               
                            this.registro.idCompania = row["id_compania"].ToString();              
                            this.registro.idRemision = row["id_remision"].ToString();               
                            this.registro.numeroTransaccion = row[ "numero_transaccion"].ToString();               
                            this.registro.idEstatus = row[ "id_estatus"].ToString();               
                            this.registro.descripcion = row[ "descripcion_cambio"].ToString();                
                            this.registro.idUsr = row[ "id_usr"].ToString();               
                            // These casts throw when f_r or f_m is null, and the catch turns that
                            // into a recorded message and false.
                            this.registro.fR = (DateTime) row["f_r"];               
                            this.registro.fM = (DateTime) row["f_m"];

                    

                    // Rows are added in both modes. In single mode the list is not cleared first,
                    // so repeated Consultar calls append to what the list already holds.
                    registros.Add(registro);
                }

                return true;
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        public bool Consultar(DAConexion cnx)
        {
            return Consultar(cnx, false);
        }
        
        public bool ConsultarColeccion(DAConexion cnx)
        {
            return Consultar(cnx, true);
        }
        
        #endregion
        
        #region Estructura Principal

        /// <summary>
        /// Plain holder of public, unvalidated fields, read and written by the entity's properties,
        /// Validar and Consultar.
        /// </summary>
        public class RegistroDatos
        {

            #region Declaracion de Variables
            public string   idRegistro;
            public string       idCompania;
            public string       idRemision;
            public string       numeroTransaccion;
            public string       idEstatus;
            public string       descripcion;
            public string   idUsr;
            public DateTime fR;
            public DateTime fM;
            #endregion
            #region Constructor

            public RegistroDatos()
            {
                Inicializar();
            }

            #endregion
            #region Metodos

            /// <summary>
            /// Every string is set to empty text and both timestamps to the current time. The
            /// constructor calls this, so the fields of a new record are not null.
            /// </summary>
            public void Inicializar() 
            {
                idRegistro = ""; 
                idCompania = ""; 
                idRemision = ""; 
                numeroTransaccion = ""; 
                idEstatus = ""; 
                descripcion = ""; 
                idUsr = ""; 
                fR = DateTime.Now; 
                fM = DateTime.Now; 
            }

            #endregion

        }

        #endregion

        #endregion

    }
}
