using System;
using System.Collections.Generic;
using BrameLix.DAL;
using System.Data;

namespace BrameLix.BRL
{
    /// <summary>
    /// Lee la lista de otros impuestos de un CFD (tabla cfd_otros_impuestos).
    /// </summary>
    internal class CFDOtrosImpuestosSelector
    {
        #region "Métodos"
        /// <summary>
        /// Returns one entry per row, in the order the database yields them. An idCFD that is not a
        /// whole number throws before the query runs. No rows give an empty list.
        /// </summary>
        public List<CFDOtrosImpuestos> ObtenerLista(DAConexion cnx, string idCFD)
        {
            CFDOtrosImpuestos registro;
            List<CFDOtrosImpuestos> listaRetorno = new List<CFDOtrosImpuestos>();
            DataTable dtDatos = ComandoSQLParametros.CrearDataTable(cnx,
                " select   t1.* from     cfd_otros_impuestos t1 where  t1.id_cfd = @id_cfd", "id_cfd", long.Parse(idCFD));

            foreach (DataRow drDatos in dtDatos.Rows)
            {
                registro = new CFDOtrosImpuestos();
                registro.Registro.IdCFD = drDatos["id_cfd"].ToString();
                registro.Registro.IdRegistro = drDatos["id_registro"].ToString();
                // Only tipo_impuesto is converted, and a null there throws. Null text columns
                // become "" through ToString.
                registro.Registro.IdTipoImpuesto = Convert.ToInt32(drDatos["tipo_impuesto"]);
                registro.Registro.Impuesto = drDatos["impuesto"].ToString();
                registro.Registro.Tasa = drDatos["tasa"].ToString();
                registro.Registro.Importe = drDatos["importe"].ToString();
                listaRetorno.Add(registro);
            }

            return listaRetorno;
        }
        #endregion
    }
}
