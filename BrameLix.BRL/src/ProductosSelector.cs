/*
 * Reads rows of the productos table into Productos objects, filtered by company, product, text
 * patterns or recent invoice activity. Each public overload builds a SQL string and passes it to
 * CargarLista; all of them start from SQLBase except ObtenerListaInicial. CargarLista walks a data
 * reader, copies the columns into each object's Registro and loads the related unit of measure
 * before adding the object. All queries run on the connection the caller passes, and a filter that
 * matches nothing gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using BrameLix.BRL;
using BrameLix.DAL;

namespace BrameLix.BRL 
{
    /// <summary>
    /// Clase utilizada para obtener una lista del objeto Productos
    /// </summary>
    public class ProductosSelector   
    {
        #region Propiedades Privadas 
        private string SQLBase
        {
            get
            {
                string cmdSQL;

                cmdSQL = " select   t1.* " +
                         " from     productos t1 with(nolock) ";

                return cmdSQL;
            }
        }
        #endregion
        #region Métodos Privados
        /// <summary>
        /// Besides the reader, each row triggers one more query through UnidadMedida.Consultar on
        /// the same connection while the reader is still open, so a list of n products costs n + 1
        /// queries. Text columns are read with ToString, which turns NULL into an empty string. f_r
        /// and f_m are cast to DateTime, and a NULL in either throws.
        /// </summary>
        private List<Productos> CargarLista(DAConexion cnx, string cmdSQL)
        {
            Productos entidadBRL;
            List<Productos> lista;

            lista = new List<Productos>();

            using (DbDataReader dr = cnx.CrearDbDataReader(cmdSQL))
            {
                while (dr.Read())
                {
                    entidadBRL = new Productos();
                    entidadBRL.Registro.IdCompania   = dr["id_compania"].ToString();
                    entidadBRL.Registro.IdProducto   = dr["id_producto"].ToString();
                    entidadBRL.Registro.NumeroIdentificacion    = dr["numero_identificacion"].ToString();
                    entidadBRL.Registro.Descripcion = dr["descripcion"].ToString();
                    entidadBRL.Registro.EsImportado = dr["es_importado"].ToString();
                    entidadBRL.Registro.IdUnidadMedida   = dr["id_unidad_medida"].ToString();
                    entidadBRL.Registro.IdMoneda     = dr["id_moneda"].ToString();
                    entidadBRL.Registro.PrecioLista1 = dr["precio_lista_1"].ToString();
                    entidadBRL.Registro.PrecioLista2 = dr["precio_lista_2"].ToString();
                    entidadBRL.Registro.PrecioLista3 = dr["precio_lista_3"].ToString();
                    entidadBRL.Registro.PrecioLista4 = dr["precio_lista_4"].ToString();
                    entidadBRL.Registro.PrecioLista5 = dr["precio_lista_5"].ToString();
                    entidadBRL.Registro.TransladarIVA = dr["trasladar_iva"].ToString();
                    entidadBRL.Registro.TrasladarIEPS = dr["trasladar_ieps"].ToString();
                    entidadBRL.Registro.PorcentajeIVATrasladado = dr["porcentaje_iva_trasladado"].ToString();
                    entidadBRL.Registro.PorcentajeIEPSTrasladado = dr["porcentaje_ieps_trasladado"].ToString();
                    entidadBRL.Registro.PorcentajeIVARetencion = dr["porcentaje_iva_retencion"].ToString();
                    entidadBRL.Registro.PorcentajeISRRetencion = dr["porcentaje_isr_retencion"].ToString();
                    entidadBRL.Registro.RetenerIVA   = dr["retener_iva"].ToString();
                    entidadBRL.Registro.RetenerISR   = dr["retener_isr"].ToString();
                    entidadBRL.Registro.IdUsr   = dr["id_usr"].ToString();
                    entidadBRL.Registro.FR      = (DateTime) dr["f_r"];
                    entidadBRL.Registro.FM      = (DateTime) dr["f_m"];
                    entidadBRL.Registro.Gasolina = dr["gasolina"].ToString();
                    entidadBRL.Registro.ConstanteIEPS = dr["constante_ieps"].ToString();
                    entidadBRL.Registro.CodigoSat = dr["CodigoSat"].ToString();
                    entidadBRL.Registro.ClaveUnidadSat = dr["ClaveUnidadSat"].ToString();
                    entidadBRL.Registro.tasa_cuota = dr["tasa_cuota"].ToString();
                    entidadBRL.Registro.FactorIEPS = dr["FactorIEPS"].ToString();
                    entidadBRL.Registro.FactorIVARet = dr["FactorIVARet"].ToString();
                    entidadBRL.Registro.FactorISRRet = dr["FactorISRRet"].ToString();

                    // The unit of measure is looked up by company and unit id, so both must be
                    // copied from the columns just read before Consultar runs.
                    entidadBRL.Registro.UnidadMedida.IdUnidadMedida = entidadBRL.Registro.IdUnidadMedida;
                    entidadBRL.Registro.UnidadMedida.IdCompania = entidadBRL.Registro.IdCompania;
                    entidadBRL.Registro.UnidadMedida.Consultar(cnx);

                    lista.Add(entidadBRL);
                }
            }
           
            return lista;
        }
        #endregion
        #region Métodos Públicos
        public List<Productos> ObtenerLista(DAConexion cnx)
        {
            string cmdSQL;

            // There is no where clause, so products of every company are returned.
            cmdSQL = this.SQLBase;

            return this.CargarLista(cnx, cmdSQL);
        }

        public List<Productos> ObtenerLista(DAConexion cnx, string idCompania)
        {
            string cmdSQL;

            cmdSQL = this.SQLBase +
                     " where  t1.id_compania = " + DAUtileriasSQL.NumeroParaSQL(idCompania);

            return this.CargarLista(cnx, cmdSQL);
        }

        public List<Productos> ObtenerLista(DAConexion cnx, string idCompania, string descripcion, string numeroIdentificacion, bool esImportado)
        {
            string cmdSQL;

            cmdSQL = this.SQLBase +
                     " where  t1.id_compania = " + DAUtileriasSQL.NumeroParaSQL(idCompania);
                         
            // An empty string skips this filter. A null is not equal to string.Empty, so it adds
            // the clause, and the pattern becomes just the two wildcards.
            if (descripcion != string.Empty)
            {
                // The surrounding % signs make this a contains match; for example, "tor" matches
                // both "Motor" and "Rotor".
                cmdSQL += " and t1.descripcion like " + DAUtileriasSQL.CadenaParaSQL("%" + descripcion + "%");
            }

            if (numeroIdentificacion != string.Empty)
            {
                cmdSQL += " and numero_identificacion like " + DAUtileriasSQL.CadenaParaSQL("%" + numeroIdentificacion + "%");
            }

            // Only true narrows the result to rows where es_importado is '1'. False adds no
            // condition, so imported and non-imported products both come back.
            if (esImportado)
            {
                cmdSQL += " and t1.es_importado = '1'";
            }

            return this.CargarLista(cnx, cmdSQL);
        }

        public List<Productos> ObtenerLista(DAConexion cnx, string idCompania, string IdProducto)
        {
            string cmdSQL;

            // Both the company id and the product id must match.
            cmdSQL = this.SQLBase +
                     " where  t1.id_compania = " + DAUtileriasSQL.NumeroParaSQL(idCompania) +
                     " and t1.id_producto = " + DAUtileriasSQL.NumeroParaSQL(IdProducto);

             return this.CargarLista(cnx, cmdSQL);
        }


        /// <summary>
        /// Builds its own query instead of using SQLBase. The inner part sums cantidad per
        /// numero_identificacion over cfd_conceptos rows that belong to this company's
        /// non-cancelled cfd rows dated in the current calendar year, taken from the application
        /// server clock. The exists clause is not tied to those rows: it only requires that the
        /// company has at least one cfd with version '4.0', and without one the result is empty. At
        /// most ten identifiers are kept and joined to productos.
        /// </summary>
        public List<Productos> ObtenerListaInicial(DAConexion cnx, string idCompania)
        {
            string cmdSQL;


            // Neither top 10 has an order by, so the database decides which ten identifiers and
            // which ten products come back. Grouping by t1.cantidad as well as by the identifier
            // gives one sum per distinct quantity, and distinct then collapses the repeated
            // identifiers.
            cmdSQL = " Select top 10 * " +
                          " from productos p  " +
                          " Inner join (Select distinct top 10 numero_identificacion " +
                                  "from(select cantidad = sum(t1.cantidad), " +
	                              " numero_identificacion = t1.numero_identificacion " +
                             " From cfd_conceptos t1 with (nolock) " +
                            " Inner join cfd t2 with (nolock) on t1.id_cfd = t2.id_cfd " +
                            " Where t2.id_compania = " + DAUtileriasSQL.NumeroParaSQL(idCompania) + " " +
                                 " and t2.esta_cancelado = 0 " +
                                 " and YEAR(fecha) = " + System.DateTime.Now.Year + " " +
                                 " and exists (Select distinct t3.numero_identificacion, t3.descripcion from cfd_conceptos t3 with (nolock)" +
                                              " Inner join cfd t4 with (nolock) on t3.id_cfd = t4.id_cfd" +
                                              " where t4.id_compania = " + DAUtileriasSQL.NumeroParaSQL(idCompania) + " and t4.version = '4.0')" +
                            " Group by t1.cantidad, t1.numero_identificacion " +
                            ")topventas " +
                            " ) vtas on p.numero_identificacion = vtas.numero_identificacion ";


            return this.CargarLista(cnx, cmdSQL);
        }


        /// <summary>
        /// Every filter here is optional and an empty string skips it. With all four empty, the
        /// where 1 = 1 base returns every product; that base also lets each added condition start
        /// with and.
        /// </summary>
        public List<Productos> ObtenerLista(DAConexion cnx, string Codigo, string Compañia, string Descripcion, string Moneda)
        {
            string cmdSQL;

            cmdSQL = this.SQLBase +
                     " where  1 = 1 ";

            if (Compañia != string.Empty)
                cmdSQL += " and t1.id_compania = " + DAUtileriasSQL.NumeroParaSQL(Compañia);

            if (Codigo != string.Empty)
                cmdSQL += " and t1.numero_identificacion like " + DAUtileriasSQL.CadenaParaSQL("%" + Codigo + "%");
              
            if (Descripcion != string.Empty)
                cmdSQL += " and t1.[descripcion] like " + DAUtileriasSQL.CadenaParaSQL("%" + Descripcion + "%");

            // id_moneda is compared with like and wildcards, so a Moneda of "1" also matches ids
            // such as 10 or 21.
            if (Moneda != string.Empty)
                cmdSQL += " and t1.id_moneda like " + DAUtileriasSQL.CadenaParaSQL("%" + Moneda + "%");


            return this.CargarLista(cnx, cmdSQL);
        }


        #endregion
    }
}
