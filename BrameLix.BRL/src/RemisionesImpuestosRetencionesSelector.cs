/*
 * Loads lists of retención objects from remisiones_impuestos_retenidos. It can return all rows,
 * the rows of one remision, or the row for one remision and retención id. Each overload appends a
 * where clause to SQLBase and passes the text to CargarLista. CargarLista reads the result with a
 * data reader and fills each object's Registro directly, so no validation runs.
 */
using System;
using System.Data.Common;
using BrameLix.DAL;
using System.Collections.Generic;

namespace BrameLix.BRL
{
    /// <summary>
    /// Summary description for Remisiones_impuestos_retencionesElector.
    /// </summary>
    public class RemisionesImpuestosRetencionesSelector
    {
        private string SQLBase
        {
            get
            {
                string cmdSQL; 
                cmdSQL = " select   t1.* from     remisiones_impuestos_retenidos t1 with(nolock) ";
                return cmdSQL;
            }
        }

        private List<RemisionesImpuestosRetenciones> CargarLista(DAConexion cnx, string cmdSQL)
        {
            RemisionesImpuestosRetenciones registro;
            List<RemisionesImpuestosRetenciones> coleccion = new List<RemisionesImpuestosRetenciones>();
            // The using block closes the reader even when a column lookup or cast throws. Such
            // exceptions are not caught here and reach the caller.
            using (DbDataReader drInterno = cnx.CrearDbDataReader(cmdSQL))
            {
                while (drInterno.Read())
                {
                    registro = new RemisionesImpuestosRetenciones();
                    registro.Registro.IdRemision = drInterno["id_remision"].ToString();
                    registro.Registro.IdRegistroRetencion = drInterno["id_registro_retencion"].ToString();
                    registro.Registro.idRegistroConcepto = drInterno["id_registro_concepto"].ToString();
                    registro.Registro.Impuesto = drInterno["impuesto"].ToString();
                    registro.Registro.Tasa = drInterno["tasa"].ToString();
                    registro.Registro.Importe = drInterno["importe"].ToString();
                    registro.Registro.IdUsr = drInterno["id_usr"].ToString();
                    // A null f_r or f_m makes this cast throw.
                    registro.Registro.FR = (DateTime)drInterno["f_r"];
                    registro.Registro.FM = (DateTime)drInterno["f_m"];

                    coleccion.Add(registro);
                }
            }

            return coleccion;
        }

        public List<RemisionesImpuestosRetenciones> ObtenerLista(DAConexion cnx)
        {
            string cmdSQL;
            cmdSQL = SQLBase; 
            return CargarLista(cnx, cmdSQL);
        }

        public List<RemisionesImpuestosRetenciones> ObtenerLista(DAConexion cnx, string IdRemision)
        {
            string cmdSQL;
            // long.Parse throws FormatException on a non-numeric IdRemision before any query runs.
            // Callers such as RemisionesImpuestos.Consultar catch it in their own try block.
            cmdSQL = SQLBase + " where  t1.id_remision = " + long.Parse(IdRemision);
            return CargarLista(cnx, cmdSQL);
        }

        public List<RemisionesImpuestosRetenciones> ObtenerLista(DAConexion cnx, string IdRemision, string IdRegistroRetencion)
        {
            string cmdSQL;
            // Both ids must parse as long, or the query is never run.
            cmdSQL = SQLBase +
                " where  t1.id_remision        = " + long.Parse(IdRemision) +
                " and         id_registro_retencion = " + long.Parse(IdRegistroRetencion);
            return CargarLista(cnx, cmdSQL);
        }
    }
}
