/*
 * Builds read-only queries over the regimenes_fiscales table and turns each result row into a
 * RegimenesFiscales entity. Every public ObtenerLista overload starts from the same unfiltered
 * select, may append a company filter or a company-and-regime filter, and passes the text to
 * CargarLista, which reads the rows through the caller's DAConexion.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using BrameLix.DAL;


namespace BrameLix.BRL
{
    public class RegimenFiscalSelector
    {
        #region Propiedades
        
        /// <summary>
        /// Shared select with a nolock hint. The overloads append their where clauses straight
        /// after it, so it must keep ending at the from clause.
        /// </summary>
        private string SQLBase
        {
            get
            {
                string  sql = " select   t1.* " 
                            + " from     regimenes_fiscales t1 with(nolock) ";
                return  sql;
            }
        }  
        #endregion
        
        #region Metodos
        
        /// <summary>
        /// Only each entity's Registro is filled; its Registros list stays empty. The using block
        /// disposes the reader even when a cast below throws, and that exception then reaches the
        /// caller with no partial list returned.
        /// </summary>
        private List<RegimenesFiscales> CargarLista(DAConexion cnx, string cmdSQL)
        {
            RegimenesFiscales        entidad;
            List<RegimenesFiscales>  lista = new List<RegimenesFiscales>();
            
            using (DbDataReader dr = cnx.CrearDbDataReader(cmdSQL)) 
            { 
                
                while (dr.Read())
                {   
                    entidad = new RegimenesFiscales();
                    entidad.Registro.IdCompania = dr[ "id_compania"].ToString();
                    entidad.Registro.IdRegimen = dr[ "id_regimen"].ToString();
                    entidad.Registro.Regimen = dr[ "regimen"].ToString();
                    // A value whose text is "True", as a true Boolean prints, becomes "1";
                    // anything else, including a null column, becomes "0".
                    entidad.Registro.EsRegimenBase = dr["es_regimen_base"].ToString() == "True" ? "1" : "0";
                    entidad.Registro.IdUsr = dr[ "id_usr"].ToString();
                    // These casts throw InvalidCastException when f_r or f_m is null in the
                    // database, which aborts the whole list.
                    entidad.Registro.FR = (DateTime) dr["f_r"];
                    entidad.Registro.FM = (DateTime) dr["f_m"];
                    lista.Add(entidad);
                }
            }
            return lista;
        }
        public List<RegimenesFiscales> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, this.SQLBase);
        }

        public List<RegimenesFiscales> ObtenerLista(DAConexion cnx, string idCompania)
        {
            // The id is parsed and printed again, so "007" becomes "7" in the SQL. A non-numeric
            // or null id throws to the caller before any query runs.
            string sql = this.SQLBase 
                       + " where  t1.id_compania = " + int.Parse(idCompania).ToString();
                       
            return CargarLista(cnx, sql);
        }

        public List<RegimenesFiscales> ObtenerLista(DAConexion cnx, string idCompania, string idRegimen)
        {
            // Same rule as the company-only overload, applied to both ids. For example, ids "3"
            // and "5" give "where t1.id_compania = 3 and id_regimen = 5".
            string sql = this.SQLBase
                        + " where  t1.id_compania = " + int.Parse(idCompania).ToString() 
                        + " and       " + "       id_regimen      = " + int.Parse(idRegimen).ToString();

            return CargarLista(cnx, sql);
        }
        #endregion

    }
}
