/*
 * Loads fiscal regime rows into lists of CFDRegimenesFiscales objects, reading the table without
 * locks. Each ObtenerLista overload starts from the SQLBase text, adds a where clause for the cfd
 * id and, in one overload, the regime id, then hands the text to CargarLista. CargarLista reads
 * the rows through a DbDataReader and copies the columns straight into each object's Registro.
 * Errors are not caught here, so they reach the caller instead of MensajesSistema.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Data.SqlClient;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    internal class CFDRegimenesFiscalesSelector
    {
        private string SQLBase 
        {
            get
            {
                string Consulta;
                Consulta  = " select   t1.*";
                Consulta += " from     cfd_regimenes_fiscales t1 with(nolock) ";
                return Consulta;
            }
        }

        /// <summary>
        /// Carga lita para la busqueda especificada.
        /// </summary>
        /// <param name="cmdSQL"></param>
        /// <returns></returns>
        private List<CFDRegimenesFiscales> CargarLista(DAConexion cnx, string cmdSQL)
        {   
            List<CFDRegimenesFiscales> rootList = new List<CFDRegimenesFiscales>();
            CFDRegimenesFiscales refObj;
            // The using block disposes the reader even when a cast throws; a row whose f_r or f_m
            // is null fails the DateTime cast and the exception leaves the method.
            using (DbDataReader dr = cnx.CrearDbDataReader(cmdSQL))
            {
                while (dr.Read())
                {
                    refObj = new CFDRegimenesFiscales();
						refObj.Registro.IdCFD  =   dr["id_cfd"].ToString();
						refObj.Registro.IdRegistroRegimen  =   dr["id_regimen"].ToString();
						refObj.Registro.Regimen  =   dr["regimen"].ToString();
						refObj.Registro.IdUsr  =   dr["id_usr"].ToString();
						refObj.Registro.FR     =   (DateTime)dr["f_r"];
						refObj.Registro.FM     =   (DateTime)dr["f_m"];
                    rootList.Add(refObj);
                }
            }

            return rootList;
        }

        /// <summary>
        /// Consulta todos los regímenes fiscales.
        /// </summary>
        /// <returns></returns>
        public List<CFDRegimenesFiscales> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }

        public List<CFDRegimenesFiscales> ObtenerLista(DAConexion cnx, string idCFD)
        {
            string cmdSQL  = SQLBase;
            // The id is formatted by NumeroParaSQL and appended to the SQL text; no matching rows
            // gives an empty list.
            cmdSQL += " where t1.id_cfd = " + DAUtileriasSQL.NumeroParaSQL(idCFD);
            return CargarLista(cnx, cmdSQL);
        }

        /// <summary>
        /// Narrows the query to one cfd and regime pair, but the result is still a list.
        /// </summary>
        public List<CFDRegimenesFiscales> ObtenerLista(DAConexion cnx, string idCFD, string idRegimen)
        {
            string cmdSQL  = SQLBase;
            cmdSQL += " where  t1.id_cfd = " + DAUtileriasSQL.NumeroParaSQL(idCFD);
            cmdSQL += " and         t1.id_regimen      = " + DAUtileriasSQL.NumeroParaSQL(idRegimen);
            return CargarLista(cnx, cmdSQL);
        }
    }
}
