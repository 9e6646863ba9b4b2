/*
 * Returns lists of GruposFuncionalidades: all groups, one group by id, or the direct children of a
 * parent, where a blank parent means the top-level groups. Each public method builds a filtered
 * select from SQLBase. CargarLista then appends the ordering and maps each reader row into a new
 * object's record.
 */
using System.Collections.Generic;
using System.Data.Common;
using System;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class GruposFuncionalidadesSelector
    {
        private string SQLBase
        {
            get
            {
                string SQLBase = " select   t1.* " +
                                 "from     grupos_funcionalidades t1 with(nolock) ";

                return (SQLBase);
            }
        }

        private List<GruposFuncionalidades> CargarLista(DAConexion cnx, string cmdSQL)
        {
            GruposFuncionalidades registro;
            List<GruposFuncionalidades> lista = new List<GruposFuncionalidades>();

            // Ordering is added here, so callers must pass SQL without an order by clause; every
            // list comes back sorted by description.
            cmdSQL += " order by t1.descripcion";

            DbDataReader dr = cnx.CrearDbDataReader(cmdSQL);
            try
            {
                while (dr.Read())
                {
                    registro = new GruposFuncionalidades();

                    registro.Registro.IdGrupoFuncionalidad = dr["id_grupo_funcionalidad"].ToString();
                    registro.Registro.Descripcion = dr["descripcion"].ToString();
                    registro.Registro.IdGrupoFuncionalidadSup = dr["id_grupo_funcionalidad_sup"].ToString();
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

        public List<GruposFuncionalidades> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }

        public List<GruposFuncionalidades> ObtenerLista(DAConexion cnx, string IdGrupoFuncionalidad)
        {
            string cmdSQL = SQLBase +
                            " where  t1.id_grupo_funcionalidad = " + int.Parse(IdGrupoFuncionalidad);
            return CargarLista(cnx, cmdSQL);
        }

        /// <summary>
        /// Blank input selects groups whose parent column is null, and "3" selects the groups whose
        /// parent is 3. A non-numeric value throws from int.Parse before any query runs.
        /// </summary>
        public List<GruposFuncionalidades> ObtenerListaHijas(DAConexion cnx, string IdGrupoFuncionalidadSup)
        {
            string cmdSQL;

            if ((IdGrupoFuncionalidadSup ?? "").Trim() == string.Empty)
            {
                cmdSQL = SQLBase +
                       " where t1.id_grupo_funcionalidad_sup is null";
            }
            else
            {
                cmdSQL = SQLBase +
                            " where t1.id_grupo_funcionalidad_sup = " + int.Parse(IdGrupoFuncionalidadSup);
            }

            return CargarLista(cnx, cmdSQL);
        }

    }
}
