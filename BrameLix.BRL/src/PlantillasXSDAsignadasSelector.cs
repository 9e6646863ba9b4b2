/*
 * Builds SELECT statements over plantillas_xsd_asignadas and turns each result row into a
 * PlantillasXSDAsignadas object. Each public ObtenerLista overload starts from the shared SQLBase
 * text and may add its own where and order by clauses. It then hands the statement to CargarLista,
 * which runs it on the caller's DAConexion and copies the columns into the new object's Registro.
 * The selector keeps no state of its own, so one instance can serve any number of calls.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;


using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class PlantillasXSDAsignadasSelector
    {
        #region Atributos privados

        #endregion Atributos privados
        #region Constructors

        #endregion Constructors
        #region Propiedades
        /// <summary>
        /// The base query that every overload extends; it ends without a where clause, so callers
        /// append " where ..." straight after it.
        /// </summary>
        private string SQLBase
        {
            get {
                string cmdSQL = " select"
                            + "   t1.* "
                            + " from "
                            + "     plantillas_xsd_asignadas t1 with(nolock) ";
                
                return cmdSQL; 
            }
        }

        #endregion Propiedades
        #region Metodos publicos
        /// <summary>
        /// Runs cmdSQL through the caller's connection and maps each row in read order. With no
        /// matching rows the result is an empty list, never null. Exceptions from the query or the
        /// mapping are not caught here and reach the caller.
        /// </summary>
        private List<PlantillasXSDAsignadas> CargarLista(DAConexion cnx, string cmdSQL)
        {
            PlantillasXSDAsignadas obj;

            List<PlantillasXSDAsignadas> lstPlantillasXSDAsignadas = new List<PlantillasXSDAsignadas>();

            DbDataReader dr = cnx.CrearDbDataReader(cmdSQL);
            try
            {
                while (dr.Read())
                {
                    
                    obj = new PlantillasXSDAsignadas();

                    obj.Registro.IdPlantillaXSD = dr["id_plantilla_xsd"].ToString();

                    // A direct cast, so fecha_desde, f_r and f_m must be non-null; DBNull in any
                    // of them throws InvalidCastException, while ToString on a DBNull text column
                    // just yields an empty string.
                    obj.Registro.FechaDesde = (DateTime)dr["fecha_desde"];

                    obj.Registro.Descripcion = dr["descripcion"].ToString();

                    obj.Registro.TipoPlantilla = (TiposPlantillasXSD)dr["tipo_plantilla"];

                    obj.Registro.CadenaXSD = dr["cadena_xsd"].ToString();

                    obj.Registro.IdCompania = dr["id_compania"].ToString();

                    obj.Registro.IdSucursal = dr["id_sucursal"].ToString();

                    obj.Registro.IdAsociado = dr["id_asociado"].ToString();

                    // fecha_hasta is the one nullable date: DBNull maps to a null DateTime?
                    // instead of throwing.
                    obj.Registro.FechaHasta = dr["fecha_hasta"].Equals(DBNull.Value) ? (DateTime?)null : (DateTime)dr["fecha_hasta"];

                    obj.Registro.IdUsr = dr["id_usr"].ToString();
                    
                    obj.Registro.FR = (DateTime)dr["f_r"];

                    obj.Registro.FM = (DateTime)dr["f_m"];

                    lstPlantillasXSDAsignadas.Add(obj);
                }
            }
            finally
            {
                // Runs even when mapping a row throws, so the reader is released before the
                // exception leaves the method.
                if (dr != null)
                {
                    dr.Dispose();
                }
            }

            return lstPlantillasXSDAsignadas;
        }

        public List<PlantillasXSDAsignadas> ObtenerLista(DAConexion cnx)
        {
            return this.CargarLista(cnx, this.SQLBase);
        }
        
        /// <summary>
        /// Looks up assignments by template id and exact fecha_desde; no order by is added, so row
        /// order is whatever the database returns.
        /// </summary>
        public List<PlantillasXSDAsignadas> ObtenerLista(DAConexion cnx, string IdPlantillaXSD, DateTime fechaDesde)
        {
            string cmdSQL = this.SQLBase
                + " where "
                + "  t1.id_plantilla_xsd = " + DAUtileriasSQL.NumeroParaSQL(IdPlantillaXSD) 
                + " and "        
                + "  t1.fecha_desde      = " + DAUtileriasSQL.FechaHoraParaSQL(fechaDesde); 
                
            return this.CargarLista(cnx, cmdSQL);
        }

        /// <summary>
        /// Filters by company and, when idSucursal holds non-blank text, by branch too; an
        /// idSucursal of null or "  " returns every branch of the company. Rows come newest
        /// fecha_desde first.
        /// </summary>
        public List<PlantillasXSDAsignadas> ObtenerLista(DAConexion cnx, string idCompania, string idSucursal)
        {
            string cmdSQL = this.SQLBase
                + " where "
                + "  t1.id_compania = " + DAUtileriasSQL.NumeroParaSQL(idCompania);

            if (idSucursal != null && idSucursal.Trim() != "")
            {
                cmdSQL += " and t1.id_sucursal = " + DAUtileriasSQL.NumeroParaSQL(idSucursal);
            }

            cmdSQL += " order by t1.fecha_desde desc";

            return this.CargarLista(cnx, cmdSQL);
        }

        /// <summary>
        /// Same newest-first ordering as the company overload, filtered only by associate id.
        /// </summary>
        public List<PlantillasXSDAsignadas> ObtenerLista(DAConexion cnx, string idAsociado)
        {
            string cmdSQL = this.SQLBase
                + " where "
                + "  t1.id_asociado = " + DAUtileriasSQL.NumeroParaSQL(idAsociado);

            cmdSQL += " order by t1.fecha_desde desc";

            return this.CargarLista(cnx, cmdSQL);
        }
        #endregion Metodos publicos
    }
}
