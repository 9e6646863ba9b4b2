/*
 * Reads stamp data from cfd_datos_timbre joined to cfd and turns it into CFDTimbre objects or a
 * uuid-to-id map. The list methods share SQLBase, whose always-true where lets them append
 * conditions that begin with And. CargarLista then reads each row through a DbDataReader into the
 * object's Registro. IdToUuid is static and runs its own query through CrearDataTable. Errors are
 * not caught here, except for the id type fallback.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CFDTimbreSelector
    {
        private string SQLBase
        {
            get
            {
                string Consulta;
                Consulta  = "  select ";
                Consulta += "      t1.* , t2.folio ";
                Consulta += "  from ";
                Consulta += "      cfd_datos_timbre t1 with(nolock) ";
                Consulta += "  join cfd t2 ";
                Consulta += "  on t2.id_cfd = t1.id_cfd";
                // The always-true condition lets callers add filters as plain And clauses without
                // checking whether a where already exists.
                Consulta += "  where 1 = 1 ";

                return Consulta;
            }
        }

        public static Dictionary<string, object> IdToUuid(DAConexion cnx, string[] listaIdCfd)
        {
            
            string cmdSql = $@" Select
	                t1.id_cfd, t1.uuid
                From
	                cfd_datos_timbre t1 with(nolock)
                Where
	                t1.id_cfd in ( ";
                // Each id is formatted by NumeroParaSQL; the element at the last position closes
                // the list and the others add a comma, so ["5","7"] gives "in ( 5 , 7 ) ".
                listaIdCfd.ToList().ForEach(oX => cmdSql += listaIdCfd.ToList().IndexOf(oX) == listaIdCfd.ToList().Count-1 ? DAUtileriasSQL.NumeroParaSQL(oX) + " ) " : DAUtileriasSQL.NumeroParaSQL(oX) + " , ");

            DataTable dt = cnx.CrearDataTable(cmdSql);
            Dictionary<string, object> ret;
            try
            {
                             // Maps each uuid to its id_cfd boxed as object; Field<int> throws
                             // when the column holds 64-bit values, and the catch then rebuilds
                             // the map with Int64. A repeated uuid also makes ToDictionary throw.
                             ret = dt.AsEnumerable().ToDictionary(row => row.Field<string>("uuid").ToString(), row => (object)row.Field<int>("id_cfd"));
            }
            catch {
                ret = dt.AsEnumerable().ToDictionary(row => row.Field<string>("uuid").ToString(), row => (object)row.Field<Int64>("id_cfd"));
            }
            return ret;
        }

        /// <summary>
        /// Carga lita para la busqueda especificada.
        /// </summary>
        /// <param name="cmdSQL"></param>
        /// <returns></returns>
        private List<CFDTimbre> CargarLista(DAConexion cnx, string cmdSQL)
        {   
            List<CFDTimbre> rootList = new List<CFDTimbre>();
            CFDTimbre refObj;
            // The reader is disposed even if a cast throws; imagen_QR must hold bytes and the
            // dates must be non-null for the casts to succeed.
            using (DbDataReader dr = cnx.CrearDbDataReader(cmdSQL))
            {
                while (dr.Read())
                {
                    refObj = new CFDTimbre();
						refObj.Registro.IdCFD  =   dr["id_cfd"].ToString();
						refObj.Registro.FechaTimbrado  =   (DateTime)dr["fecha_timbrado"];
						refObj.Registro.SelloSAT  =   dr["sello_sat"].ToString();
						refObj.Registro.UUID  =   dr["uuid"].ToString();
						refObj.Registro.CadenaOriginal  =   dr["cadena_original"].ToString();
						refObj.Registro.NumeroCertificadoSAT  =   dr["numero_certificado_sat"].ToString();
						refObj.Registro.AcuseRecibo  =   dr["acuse_recibo"].ToString();
						refObj.Registro.Version  =   dr["version_timbre"].ToString();
						refObj.Registro.Total  =   dr["total"].ToString();
						refObj.Registro.ImagenQR  =   (byte[])dr["imagen_QR"];
						refObj.Registro.IdUsr  =   dr["id_usr"].ToString();
						refObj.Registro.FR     =   (DateTime)dr["f_r"];
						refObj.Registro.FM     =   (DateTime)dr["f_m"];
                    rootList.Add(refObj);
                }
            }

            return rootList;
        }

        /// <summary>
        /// Consulta todos los datos de timbre.
        /// </summary>
        /// <returns></returns>
        public List<CFDTimbre> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }

        public List<CFDTimbre> ObtenerLista(DAConexion cnx, string[] listaIdCfd) {
            string cmdSQL;
                   cmdSQL  = SQLBase;
                   cmdSQL += " And t1.id_cfd in(";
                // o counts the ids already written, so a comma goes before every id but the first;
                // ["3","9"] yields "in(3, 9)".
                int o = 0; 
                foreach(var idCfd in listaIdCfd){
                        if (o > 0)
                    {
                        cmdSQL += ", ";
                    }
                cmdSQL += DAUtileriasSQL.NumeroParaSQL(idCfd);
                o++;
                }
                cmdSQL += ")";
            return CargarLista(cnx, cmdSQL);
        }
    }
}
