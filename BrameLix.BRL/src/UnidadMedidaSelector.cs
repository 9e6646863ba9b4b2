/*
 * Loads unit-of-measure rows from the unidades_medida table as a list of UnidadesDeMedida objects.
 * ObtenerLista chooses between the whole table and a single id and appends that filter to the
 * SELECT held by SQLBase. It then hands the text to CargarLista, which reads rows through the
 * caller's connection and fills each object's internal Registro.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;

using BrameLix.DAL;


namespace BrameLix.BRL
{
    public class UnidadMedidaSelector
    {
        private string SQLBase
        {
            get
            {
                string cmdSQL =
                        " select   t1.* from     unidades_medida t1 with(nolock) ";

                return cmdSQL;
            }
        }

        /// <summary>
        /// Builds one new UnidadesDeMedida per row and copies only six columns into it. IdCompania,
        /// TipoUnidadMedida and the other fields keep the defaults set by
        /// RegistroDatos.Inicializar. No rows gives an empty list, not null.
        /// </summary>
        private List<UnidadesDeMedida> CargarLista(DAConexion cnx, string cmdSQL)
        {
            UnidadesDeMedida unidadesDeMedida;
            List<UnidadesDeMedida> listaUnidades = new List<UnidadesDeMedida>();

            using (DbDataReader dr = cnx.CrearDbDataReader(cmdSQL))
            {

                while (dr.Read())
                {
                    unidadesDeMedida = new UnidadesDeMedida();
                    unidadesDeMedida.Registro.IdUnidadMedida = dr["id_unidad_medida"].ToString();
                    unidadesDeMedida.Registro.ClaveUnidad = dr["id_ClaveUnidad"].ToString();
                    unidadesDeMedida.Registro.Nombre = dr["Nombre"].ToString();
                    unidadesDeMedida.Registro.Simbolo = dr["simbolo"].ToString();
                    unidadesDeMedida.Registro.Descripcion = dr["descripcion"].ToString();
                    // The cast is direct, so f_r must hold a date in each row read; otherwise the
                    // exception leaves the method and the using block disposes the reader.
                    unidadesDeMedida.Registro.FR = (System.DateTime)dr["f_r"];
                    listaUnidades.Add(unidadesDeMedida);

                }

            }

            return listaUnidades;
        }

        public List<UnidadesDeMedida> ObtenerLista(DAConexion cnx, string IdUnidadMedida)
        {
            string cmdSQL;

            // "-1" selects every unit; any other value, e.g. "7", becomes "where
            // t1.id_unidad_medida = " plus NumeroParaSQL's rendering of "7".
            if (IdUnidadMedida != "-1")
            {
                cmdSQL = this.SQLBase + " where  t1.id_unidad_medida = " + DAUtileriasSQL.NumeroParaSQL(IdUnidadMedida);
            }
            else
            {
                cmdSQL = this.SQLBase;
            }


            return this.CargarLista(cnx, cmdSQL);

        }
    }
}
