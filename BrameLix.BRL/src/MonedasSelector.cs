/*
 * Reads rows of the monedas table into Monedas objects. Each public overload builds a SELECT from
 * SQLBase plus a where clause and passes it to CargarLista. CargarLista runs the query on the
 * connection the caller supplies and copies each row's columns into the Registro of a new object.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using BrameLix.BRL;
using BrameLix.DAL;

namespace BrameLix.BRL 
{
    /// <summary>
    /// Clase utilizada para obtener una lista del objeto Monedas
    /// </summary>
    public class MonedasSelector   
    {
        #region Propiedades Privadas 
        private string SQLBase
        {
            get
            {
                string cmdSQL;

                cmdSQL = " select   t1.* " +
                         " from     monedas t1 with(nolock) ";

                return cmdSQL;
            }
        }
        #endregion
        #region Métodos Privados
        /// <summary>
        /// Text columns go through ToString, so a NULL there becomes an empty string. f_r and f_m
        /// are cast straight to DateTime, so a NULL in either throws. The using block closes the
        /// reader in both cases.
        /// </summary>
        private List<Monedas> CargarLista(DAConexion cnx, string cmdSQL)
        {
            Monedas entidadBRL;
            List<Monedas> lista;

            lista = new List<Monedas>();

            using (DbDataReader dr = cnx.CrearDbDataReader(cmdSQL))
            {
                while (dr.Read())
                {
                    entidadBRL = new Monedas();
                    entidadBRL.Registro.IdMoneda    = dr["id_moneda"].ToString();
                    entidadBRL.Registro.Descripcion = dr["descripcion"].ToString();
                    entidadBRL.Registro.Codigo      = dr["codigo"].ToString();
                    entidadBRL.Registro.Color       = dr["color"].ToString();
                    entidadBRL.Registro.DescripcionCantidadLetra = dr["descripcion_cantidad_letra"].ToString();
                    entidadBRL.Registro.EsMonedaBase = dr["es_moneda_base"].ToString();
                    entidadBRL.Registro.IdUsr       = dr["id_usr"].ToString();
                    entidadBRL.Registro.FR          = (DateTime) dr["f_r"];
                    entidadBRL.Registro.FM          = (DateTime) dr["f_m"];             
           
                    lista.Add(entidadBRL);
                }
            }

            return lista;
        }

       
        #endregion
        #region Métodos Públicos
        public List<Monedas> ObtenerLista(DAConexion cnx)
        {
            string cmdSQL;

            cmdSQL = this.SQLBase ;
            // The always-true condition adds no filter, so this overload returns every row of
            // monedas.
            cmdSQL += " where 1 = 1" ;

            return this.CargarLista(cnx, cmdSQL);
        }

        public List<Monedas> ObtenerLista(DAConexion cnx, string IdMoneda)
        {
            string cmdSQL;

            // IdMoneda passes through NumeroParaSQL before it goes into the where clause. An id
            // with no matching row gives an empty list, not null.
            cmdSQL = this.SQLBase +
                     " where  t1.id_moneda = " + DAUtileriasSQL.NumeroParaSQL(IdMoneda);

            return this.CargarLista(cnx, cmdSQL);
        }
        #endregion
    }
}
