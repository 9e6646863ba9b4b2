/*
 * Loads c_Seguros rows into AutotransporteSeguros objects, either all of them or those with a
 * given IdSeg. Both ObtenerLista overloads build a query from SQLBase and pass it to CargarLista.
 * CargarLista fills each object's Registro directly and closes the reader when done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class AutotransporteSegurosSelector
    {
        private string SQLBase
        {
            get
            {
                String tmpSQL;

                tmpSQL = " select   t1.* from     c_Seguros t1 with(nolock) ";
                return tmpSQL;
            }
        }

        /// <summary>
        /// Reads rows through a DbDataReader and disposes it in finally, even when a row fails to
        /// convert. A non-integer TipoSeg makes int.Parse throw out of this method.
        /// </summary>
        private List<AutotransporteSeguros> CargarLista(DAConexion cnx, string cmdSQL)
        {
            AutotransporteSeguros Autotransportes;

            List<AutotransporteSeguros> tmpLista = new List<AutotransporteSeguros>();

            DbDataReader ListaDatos = cnx.CrearDbDataReader(cmdSQL);

            try
            {
                while (ListaDatos.Read())
                {
                    Autotransportes = new AutotransporteSeguros();
                    Autotransportes.Registro.IdSeguro = ListaDatos["IdSeg"].ToString();
                    Autotransportes.Registro.IdTipoSeguro = (AutotransporteSeguros.TipoSeguro)int.Parse(ListaDatos["TipoSeg"].ToString());
                    Autotransportes.Registro.Aseguradora= ListaDatos["Aseg"].ToString();
                    Autotransportes.Registro.Poliza = ListaDatos["Pol"].ToString();
                    Autotransportes.Registro.PrimaSeguro = ListaDatos["PrimaSeg"].ToString();
                    tmpLista.Add(Autotransportes);
                }
            }
            finally
            {
                if (ListaDatos != null)
                {
                    ListaDatos.Dispose();
                }
            }
            return tmpLista;
        }
        public List<AutotransporteSeguros> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }
        public List<AutotransporteSeguros> ObtenerLista(DAConexion cnx, string idSeguro)
        {
            // idSeguro goes in through NumeroParaSQL. SQLBase ends with a space, so the where
            // clause joins without running words together.
            string cmdSQL = SQLBase + " where IdSeg =" + DAUtileriasSQL.NumeroParaSQL(idSeguro);
            return CargarLista(cnx, cmdSQL);
        }
    }
}
