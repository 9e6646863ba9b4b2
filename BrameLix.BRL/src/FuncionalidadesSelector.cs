/*
 * Builds lists of Funcionalidades objects from the funcionalidades table: all rows, the row with
 * one id, or the rows of one group. Each public method composes a select from SQLBase and hands it
 * to CargarLista, which fills each new object's internal record from a data reader.
 */
using System.Collections.Generic;
using System.Data.Common;
using System;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class FuncionalidadesSelector
    {
        private string SQLBase
        {
            get
            {
                string SQLBase = " select   t1.* " +
                                 "from     funcionalidades t1 with(nolock) ";

                return (SQLBase);
            }
        }

        /// <summary>
        /// Rows come back in whatever order the database returns, because no order by is added. The
        /// reader is disposed in finally, even when a column cast throws.
        /// </summary>
        private List<Funcionalidades> CargarLista(DAConexion cnx, string cmdSQL)
        {
            Funcionalidades registro;
            List<Funcionalidades> lista = new List<Funcionalidades>();

            DbDataReader dr = cnx.CrearDbDataReader(cmdSQL);
            try
            {
                while (dr.Read())
                {
                    registro = new Funcionalidades();
                    registro.Registro.IdFuncionalidad = dr["id_funcionalidad"].ToString();
                    registro.Registro.Descripcion = dr["descripcion"].ToString();
                    registro.Registro.IdGrupoFuncionalidad = dr["id_grupo_funcionalidad"].ToString();
                    registro.Registro.IdUsr = dr["id_usr"].ToString();
                    registro.Registro.FR = (System.DateTime)dr["f_r"];
                    registro.Registro.FM = (System.DateTime)dr["f_m"];

                    lista.Add(registro);
                }
            }
            finally
            {
                if (dr != null)
                    dr.Dispose();
            }
            return lista;
        }

        public List<Funcionalidades> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }

        /// <summary>
        /// int.Parse throws FormatException for a non-numeric id before any query runs, and nothing
        /// here catches it.
        /// </summary>
        public List<Funcionalidades> ObtenerLista(DAConexion cnx, string IdFuncionalidad)
        {
            string cmdSQL = SQLBase +
                            " where  t1.id_funcionalidad = " + int.Parse(IdFuncionalidad);
            return CargarLista(cnx, cmdSQL);
        }

        public List<Funcionalidades> ObtenerListaPorGrupo(DAConexion cnx, string IdGrupoFuncionalidad)
        {
            string cmdSQL = SQLBase +
                            " where t1.id_grupo_funcionalidad = " + int.Parse(IdGrupoFuncionalidad);
            return CargarLista(cnx, cmdSQL);
        }
    }
}
