/*
 * Represents one row of regimenes_fiscales plus a list of rows, and inserts, deletes and reads
 * that table through a DAConexion. The flat properties read and write the current RegistroDatos,
 * so callers set the ids and fields first and then call Insertar, Borrar or Consultar. Exceptions
 * inside those methods' try blocks are caught: their text goes to MensajesSistema and the method
 * returns false. Reads replace the current record object instead of editing it in place.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Collections.Generic;
using BrameLix.DAL;

namespace BrameLix.BRL
{

    public class RegimenesFiscales
    {
        #region Declaracion de Variables
        
        /// <summary>
        /// Current record. Consultar puts a new instance here for each row, so a reference taken
        /// earlier through Registro stops following the entity.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Filled only by ConsultarColeccion; single-record reads leave it unchanged.
        /// </summary>
        private List<RegistroDatos> registros;
        private DAMensajesSistema mensajesSistema;
        
        #endregion
        
        #region Constructores
        
        public RegimenesFiscales()
        {
            registro = new RegistroDatos();
            registros = new List<RegistroDatos>();
            mensajesSistema = new DAMensajesSistema();
        }
        
        #endregion
        
        #region Propiedades
        
        #region Informacion General
        
        public string IdRegimen
        {
            get{ return registro.IdRegimen; }
            set{ registro.IdRegimen = value; }
        }
        
        public string IdCompania
        {
            get{ return registro.IdCompania; }
            set{ registro.IdCompania = value; }
        }
        
        public string Regimen
        {
            get{ return registro.Regimen; }
            set{ registro.Regimen = value; }
        }
        
        public string EsRegimenBase
        {
            get{ return registro.EsRegimenBase; }
            set{ registro.EsRegimenBase = value; }
        }
        
        /// <summary>
        /// IdUsr, FR and FM have no setters. They are set only when a row is loaded, and Insertar
        /// takes the user from the connection, not from this value.
        /// </summary>
        public string IdUsr
        {
            get{ return registro.IdUsr; }
        }
        
        public DateTime FR
        {
            get{ return registro.FR; }
        }
        
        public DateTime FM
        {
            get{ return registro.FM; }
        }
        
        #endregion
        
        #region Registros
        
        public List<RegistroDatos> Registros
        {
            get{ return registros; }
        }
        
        public RegistroDatos Registro
        {
            get{ return registro; }
        }
        
        #endregion
        
        #region Mensajes del Sistema
        
        public DAMensajesSistema MensajesSistema
        {
            get{ return mensajesSistema; }
        }
        
        #endregion
        
        #endregion
        
        #region Metodos
        
        #region Inicializar
        
        /// <summary>
        /// Resets the record fields, empties the list and clears recorded messages, keeping the
        /// same object instances.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            registros.Clear();
            mensajesSistema.Inicializar();
        }
        
        #endregion

        #region Insertar
        
        /// <summary>
        /// Gives IdRegimen a value if it has none usable, then writes one row inside a transaction.
        /// Returns true on success, or false with the exception text in MensajesSistema.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {

            string  sql;
            bool    transacionAbierta = false;

            try
            {
                // The parse only tests whether IdRegimen is already an integer; its result is
                // discarded.
                int.Parse(this.IdRegimen);
            }
            catch
            {
                // This runs outside the try below, so an exception from the id lookup reaches the
                // caller instead of being recorded. The lookup is limited to the current company's
                // rows, so regime ids are numbered within each company.
                this.IdRegimen = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_regimen", "regimenes_fiscales", "id_compania = " + DAUtileriasSQL.CadenaParaSQL(this.IdCompania)).ToString();
            }

            try
            {   
                // The commit and the rollback below run only when BeginTransaction returned true.
                transacionAbierta = cnx.BeginTransaction();
                // EsRegimenBase is written as a number, which fits the "1"/"0" form the readers
                // produce. The user id comes from the connection, and both timestamps come from
                // the local clock at this moment.
                sql = " insert into regimenes_fiscales ("            
                    + "            id_regimen,"            
                    + "            id_compania, "            
                    + "            regimen,"            
                    + "            es_regimen_base,"            
                    + "            id_usr,"            
                    + "            f_r,"            
                    + "            f_m"
                    + ") values("
                    + DAUtileriasSQL.NumeroParaSQL(this.IdRegimen)
                    + ",        " + DAUtileriasSQL.NumeroParaSQL(this.IdCompania)
                    + ",        " + DAUtileriasSQL.CadenaParaSQL(this.Regimen)
                    + ",        " + DAUtileriasSQL.NumeroParaSQL(this.EsRegimenBase)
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

        #region Borrar
        
        /// <summary>
        /// When borrarColeccion is true, every regime of IdCompania is deleted; when it is false,
        /// only the row matching IdCompania and IdRegimen is deleted.
        /// </summary>
        public bool Borrar(DAConexion cnx, bool borrarColeccion)
        {

            string  sql;
            bool    transacionAbierta = false;

            try
            {                    
                // The transaction opens before the ids are parsed. A non-numeric id therefore
                // lands in the catch, which rolls back and records the parse error text.
                transacionAbierta = cnx.BeginTransaction();
                if(borrarColeccion){
                sql = " delete " 
                    + " from   regimenes_fiscales "
                    + " where  id_compania = " + int.Parse(IdCompania).ToString();
                } else {
                    sql = " delete " 
                    + " from   regimenes_fiscales "
                    + " where  id_compania = " + int.Parse(IdCompania).ToString()
                    + " and    id_regimen  = " + int.Parse(IdRegimen).ToString();
                }
                cnx.ExecuteNonQuery(sql);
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
        /// Example: with consultarColeccion false, IdCompania "3" and IdRegimen "5", the query ends
        /// with "where id_compania = 3 and id_regimen = 5 order by id_regimen, id_compania". With
        /// true, the whole table is read.
        /// </summary>
        public bool Consultar(DAConexion cnx, bool consultarColeccion)
        {
            // Messages are cleared first, so MensajesSistema afterwards holds only what this call
            // recorded.
            mensajesSistema.Inicializar();
            
            try
            {                    
                string  sql = " select   t1.* "
                            + " from     regimenes_fiscales t1 with(nolock) ";

                if (!consultarColeccion)
                {
                    sql  = sql + " where    id_compania = " + int.Parse(this.IdCompania).ToString() + " and "
                               + "      id_regimen = " + int.Parse(this.IdRegimen).ToString();
                }
                sql += " order by id_regimen, id_compania ";

                DataTable dt = cnx.CrearDataTable(sql);

                // An empty result is turned into an exception so it follows the same
                // false-plus-message path. Registros has not been cleared at that point, so an
                // earlier collection survives a read that finds nothing.
                if (dt.Rows.Count == 0)
                {
                    throw new Exception("No se encontraron registros");
                }

                if (consultarColeccion)
                {
                    registros.Clear();
                }

                foreach (DataRow row in dt.Rows)
                {
                    // Each row gets a fresh object, and after the loop registro holds the last row
                    // in query order. In collection mode that is the same object as the last list
                    // element, so property setters then change that element.
                    registro = new RegistroDatos();
                    registro.IdCompania = row[ "id_compania"].ToString();
                    registro.Regimen = row[ "regimen"].ToString();
                    // Same "True" to "1", else "0" mapping as the selector, so records from both
                    // sources compare alike.
                    registro.EsRegimenBase = row["es_regimen_base"].ToString() == "True" ? "1" : "0";
                    registro.IdRegimen = row[ "id_regimen"].ToString();    
                    registro.IdUsr = row[ "id_usr"].ToString();    
                    registro.FR = (DateTime) row["f_r"];    
                    registro.FM = (DateTime) row["f_m"];    
                
                    if (consultarColeccion)
                    {
                        registros.Add(registro);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Single-record read. IdCompania and IdRegimen must parse as integers, and Registros is
        /// left untouched.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            return Consultar(cnx, false);
        }
        
        /// <summary>
        /// Loads every row of the table whatever the current ids are, ordered by id_regimen and
        /// then id_compania.
        /// </summary>
        public bool ConsultarColeccion(DAConexion cnx)
        {
            return Consultar(cnx, true);
        }
        
        #endregion
        
        #region Estructura Principal
        
        /// <summary>
        /// Plain holder of public, unvalidated fields, used by the entity's properties, by its list
        /// and by RegimenFiscalSelector.
        /// </summary>
        public class RegistroDatos
        {
            
            #region Declaracion de Variables
            
            public string   IdCFD;
            public string   IdRegimen;
            public string   IdCompania;
            public string   EsRegimenBase;
            public string   Regimen;
            public string   IdUsr;
            public DateTime FR;
            public DateTime FM;
            
            #endregion
            
            #region Constructor
            
            public RegistroDatos()
            {
                this.Inicializar();
            }
            
            #endregion
            
            #region Metodos
            
            /// <summary>
            /// Every string is set to empty text and both timestamps to the current time. The
            /// constructor calls this, so the fields of a new record are not null.
            /// </summary>
            public void Inicializar()
            {
                IdRegimen = "";
                IdCFD = "";
                IdCompania = "";
                Regimen = "";
                EsRegimenBase = "";
                IdUsr = "";
                FR = DateTime.Now;
                FM = DateTime.Now;
            }
            
            #endregion
            
        }
        
        #endregion
        
        #endregion
        
    }
    

}
