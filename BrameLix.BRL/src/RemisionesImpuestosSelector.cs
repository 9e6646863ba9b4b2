/*
 * Loads lists of RemisionesImpuestos headers from remisiones_impuestos, either for all remisiones
 * or for one IdRemision. CargarLista fills each header's Registro from the reader. For each row it
 * also loads that remision's retenciones and traslados through their selectors, on the same
 * connection, while the outer reader is still open.
 */
using System;
using System.Data.Common;
using BrameLix.DAL;
using System.Collections.Generic;

namespace BrameLix.BRL
{
    /// <summary>
    /// Summary description for Remisiones_impuestosElector.
    /// </summary>
    public class RemisionesImpuestosSelector
    {
        private string SQLBase
        {
            get
            {
                string cmdSQL; 

                cmdSQL = " select  t1.* from    remisiones_impuestos t1 with(nolock) ";
                return cmdSQL;
            }
        }

        private List<RemisionesImpuestos> CargarLista(DAConexion cnx, string cmdSQL)
        {
            RemisionesImpuestos registro;
            List<RemisionesImpuestos> coleccion = new List<RemisionesImpuestos>();
            using (DbDataReader drInterno = cnx.CrearDbDataReader(cmdSQL))
            {
                while (drInterno.Read())
                {
                    registro = new RemisionesImpuestos();
                    registro.Registro.IdRemision = drInterno["id_remision"].ToString();
                    registro.Registro.TotalImpuestosRetenidos = drInterno["total_impuestos_retenidos"].ToString();
                    registro.Registro.TotalImpuestosTrasladados = drInterno["total_impuestos_trasladados"].ToString();
                    // The two otros impuestos fields and the OtrosImpuestos list are not read
                    // here, so they keep the values RegistroDatos starts with. The computed otros
                    // impuestos totals on such an object therefore come from an empty list.
                    registro.Registro.IdUsr = drInterno["id_usr"].ToString();
                    registro.Registro.FR = (DateTime)drInterno["f_r"];
                    registro.Registro.FM = (DateTime)drInterno["f_m"];
                    // Issues one extra query per header row for each of the two lists, while
                    // drInterno is still reading.
                    registro.Registro.Retenciones = new RemisionesImpuestosRetencionesSelector().
                            ObtenerLista(cnx, registro.Registro.IdRemision);
                    registro.Registro.Traslados = new RemisionesImpuestosTrasladosSelector().
                            ObtenerLista(cnx, registro.Registro.IdRemision);

                    coleccion.Add(registro);
                }
            }

            return coleccion;
        }

        public List<RemisionesImpuestos> ObtenerLista(DAConexion cnx)
        {
            string cmdSQL;
            cmdSQL = SQLBase; 
            return CargarLista(cnx, cmdSQL);
        }

        public List<RemisionesImpuestos> ObtenerLista(DAConexion cnx, string IdRemision)
        {
            string cmdSQL;
            // long.Parse throws on a non-numeric IdRemision, and the exception is not caught here.
            cmdSQL = SQLBase + " where  t1.id_remision = " + long.Parse(IdRemision);
            return CargarLista(cnx, cmdSQL);
        }
    }
}
