/*
 * Reads cfd_impuestos rows into CFDImpuestos objects, either all rows or the ones for one id_cfd,
 * filling each object's inner record directly and loading its withholding and transfer lists with
 * one extra query each per row.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.Common;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CFDImpuestosSelector
    {
        #region Propiedades

        private String SQLBase
        {
            get
            {
                String cmd =
 " select " +
            "  t1.* from " +
            "   cfd_impuestos t1 with(nolock) ";
                return cmd;
            }
        }

        #endregion
        #region Operaciones Genericas

        /// <summary>
        /// The reader is disposed by the using block even if a column cast throws. Only withholding
        /// and transfer lists are filled; OtrosImpuestos stays the empty constructor list, so the
        /// derived other-tax totals on these objects read "0".
        /// </summary>
        private List<CFDImpuestos> CargarLista(DAConexion cnx, String cmdSQL)
        {
            CFDImpuestos registro;
            List<CFDImpuestos> lista = new List<CFDImpuestos>();
            DbDataReader rd = cnx.CrearDbDataReader(cmdSQL);            
            
            using (rd)
            {
                while (rd.Read())
                {
                    registro = new CFDImpuestos();

                    registro.Registro.IdCFD = rd["id_cfd"].ToString();
                    registro.Registro.TotalImpuestosRetenidos = rd["total_impuestos_retenidos"].ToString();
                    registro.Registro.TotalImpuestosTrasladados = rd["total_impuestos_trasladados"].ToString();
                    registro.Registro.IdUsr = rd["id_usr"].ToString();
                    registro.Registro.FR = (DateTime)rd["f_r"];
                    registro.Registro.FM = (DateTime)rd["f_m"];
                    registro.Registro.Retenciones = new CFDImpuestosRetencionesSelector().ObtenerLista(cnx, registro.Registro.IdCFD);
                    registro.Registro.Traslados = new CFDImpuestosTrasladosSelector().ObtenerLista(cnx, registro.Registro.IdCFD);
                    lista.Add(registro);
                }
            }
            return lista;
        }

        public List<CFDImpuestos> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }

        public List<CFDImpuestos> ObtenerLista(DAConexion cnx, String IdCFD)
        {
            // An id that does not parse as Int64 becomes NULL through IdParaSQL, giving t1.id_cfd
            // = NULL in the filter.
            String cmd = SQLBase + " where  t1.id_cfd = " + CFDImpuestos.IdParaSQL(IdCFD);
            return CargarLista(cnx, cmd);
        }

        #endregion
    }

}
