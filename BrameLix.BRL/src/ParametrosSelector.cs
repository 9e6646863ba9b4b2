using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    /// <summary>
    /// Clase usada para seleccionar registros de la tabla parametros
    /// </summary>
    public class ParametrosSelector
    {
        /// <summary>
        /// No where clause. Callers append their own, using the alias t1.
        /// </summary>
        private string SQLBase
        {
            get
            {
                string SQL;

                SQL = " select   t1.* from     parametros t1 with(nolock) ";

                return SQL;
            }
        }

        private List<Parametros> CargarLista(DAConexion cnx, string cmdSQL)
        {
            Parametros                  registro;
            List<Parametros>            Lista = new List<Parametros>();
            // The reader is opened before the try. If opening fails there is nothing to dispose,
            // and the exception reaches the caller.
            System.Data.Common.DbDataReader dr = cnx.CrearDbDataReader(cmdSQL);

            try
            {
                while (dr.Read())
                {
                    // Each row gets its own Parametros, so list items never share a record.
                    registro = new Parametros();

                    registro.Registro.IdCompania    = dr["id_compania"].ToString();
                    registro.Registro.IdSucursal    = dr["id_sucursal"].ToString();
                    registro.Registro.Parametro     = dr["parametro"].ToString();
                    registro.Registro.Descripcion   = dr["descripcion"].ToString();
                    // This unboxing cast only works when the column's boxed type matches the
                    // enum's underlying type exactly. Otherwise it throws InvalidCastException.
                    registro.Registro.TipoDato      = (TipoDato) dr["tipo_dato"];
                    registro.Registro.Valor         = dr["valor"].ToString();
                    // A NULL archivo becomes null instead of an empty array.
                    registro.Registro.Archivo       = dr["archivo"] == DBNull.Value ? null : (byte[]) dr["archivo"];
                    registro.Registro.IdUsr         = dr["id_usr"].ToString();
                    registro.Registro.FR            = (DateTime)dr["f_r"];
                    registro.Registro.FM            = (DateTime)dr["f_m"];

                    Lista.Add(registro);
                }
            }
            finally
            {
                // The finally disposes the reader even when mapping a row throws.
                if (dr != null) dr.Dispose();
            }

            // No rows give an empty list, never null.
            return Lista;
        }

        /// <summary>
        /// Recorre todos los contenidos de la tabla PARAMETROS
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <returns>Lista con los registros encontrados</returns>
        public List<Parametros> ObtenerLista (DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }

        /// <summary>
        /// Obtiene los registros de la tabla PARAMETROS que corresponden a la compañía, sucursal y parámetro indicados en esta función
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <param name="idCompania">Id compañía del parámetro</param>
        /// <param name="idSucursal">Id Sucursal del parámetro</param>
        /// <param name="parametro">Id parámetro</param>
        /// <returns>Lista con los registros encontrados</returns>
        public List<Parametros> ObtenerLista(DAConexion cnx, string idCompania, string idSucursal, string parametro)
        {
            string SQL;

            // All three keys must match. No match returns an empty list.
            SQL = this.SQLBase +
                  " where  t1.id_compania = " + DAUtileriasSQL.NumeroParaSQL(idCompania) + " and "+
                  "        t1.id_sucursal = " + DAUtileriasSQL.NumeroParaSQL(idSucursal) + " and " +
                  "        t1.parametro = "   + DAUtileriasSQL.CadenaParaSQL(parametro);

            return CargarLista(cnx, SQL);
        }
    }
}
