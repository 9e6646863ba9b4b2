/*
 * Reads tipos_cambio rows into TiposCambio objects, optionally filtered by currency, by exact
 * start date or by a start-date range. Each overload appends its where clause to SQLBase.
 * CargarLista then adds the ordering and fills each object's internal Registro. The objects come
 * back with FechaDesdeOriginal set, ready for Modificar or Borrar.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using BrameLix.BRL;
using BrameLix.DAL;

namespace BrameLix.BRL 
{
    /// <summary>
    /// Clase utilizada para obtener una lista del objeto TiposCambio
    /// </summary>
    public class TiposCambioSelector   
    {
        #region Propiedades Privadas 
        private string SQLBase
        {
            get
            {
                string cmdSQL;

                cmdSQL = " select   t1.* " +
                         " from     tipos_cambio t1 with(nolock) ";

                return cmdSQL;
            }
        }
        #endregion
        #region Métodos Privados
        /// <summary>
        /// Appends order by to the incoming text, so callers must pass a statement without its own
        /// order by; rows come back newest start date first. FechaDesdeOriginal copies fecha_desde
        /// so that a later Modificar or Borrar finds the same row. A NULL in any of the three date
        /// columns throws on the cast.
        /// </summary>
        private List<TiposCambio> CargarLista(DAConexion cnx, string cmdSQL)
        {
            TiposCambio entidadBRL;
            List<TiposCambio> lista;

            lista = new List<TiposCambio>();
            cmdSQL += " order by t1.fecha_desde desc";

            using (DbDataReader dr = cnx.CrearDbDataReader(cmdSQL))
            {
                while (dr.Read())
                {
                    entidadBRL = new TiposCambio();

                    entidadBRL.Registro.IdMoneda   = dr["id_moneda"].ToString();
                    entidadBRL.Registro.FechaDesde = (DateTime) dr["fecha_desde"];
                    entidadBRL.Registro.FechaDesdeOriginal = (DateTime) dr["fecha_desde"];
                    entidadBRL.Registro.FactorConversion = dr["factor_conversion"].ToString();
                    entidadBRL.Registro.IdUsr      = dr["id_usr"].ToString();
                    entidadBRL.Registro.FR         = (DateTime) dr["f_r"];
                    entidadBRL.Registro.FM         = (DateTime) dr["f_m"];             
           
                    lista.Add(entidadBRL);
                }
            }

            return lista;
        }
        #endregion
        #region Métodos Públicos
        public List<TiposCambio> ObtenerLista(DAConexion cnx)
        {
            string cmdSQL;

            // No filter, so rates for every currency are returned, newest first.
            cmdSQL = this.SQLBase;

            return this.CargarLista(cnx, cmdSQL);
        }

        public List<TiposCambio> ObtenerLista(DAConexion cnx, string IdMoneda)
        {
            string cmdSQL;

            cmdSQL = this.SQLBase +
                     " where  t1.id_moneda = " + DAUtileriasSQL.NumeroParaSQL(IdMoneda);

            return this.CargarLista(cnx, cmdSQL);
        }

        public List<TiposCambio> ObtenerLista(DAConexion cnx, string IdMoneda, DateTime fechaDesde)
        {
            string cmdSQL;

            // Matches one currency on one exact start date, which normally yields zero or one
            // entries.
            cmdSQL = this.SQLBase +
                     " where  t1.id_moneda = " + DAUtileriasSQL.NumeroParaSQL(IdMoneda) +
                     " and        fecha_desde  = " + DAUtileriasSQL.FechaParaSQL(fechaDesde);

            return this.CargarLista(cnx, cmdSQL);
        }

        public List<TiposCambio> ObtenerLista(DAConexion cnx, string IdMoneda, DateTime fechaDesde, DateTime fechaHasta)
        {
            string cmdSQL;

            // between includes both ends, so rates that start exactly on fechaDesde or on
            // fechaHasta are returned.
            cmdSQL = this.SQLBase +
                     " where  t1.id_moneda = " + DAUtileriasSQL.NumeroParaSQL(IdMoneda) +
                     " and        fecha_desde  between " + DAUtileriasSQL.FechaParaSQL(fechaDesde) + " and " + DAUtileriasSQL.FechaParaSQL(fechaHasta);

            return this.CargarLista(cnx, cmdSQL);
        }
        #endregion
    }
}
