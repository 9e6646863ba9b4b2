/*
 * Builds lists of RemisionesOtrosImpuestos for code in this assembly only, since the class is
 * internal. Each ObtenerLista overload adds a where clause to SQLBase, and CargarLista turns every
 * row into a new object filled through Registro, which skips Validar. No exceptions are caught
 * here, so parse, cast and database errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameLix.DAL;
using System.Data.Common;

namespace BrameLix.BRL
{
    internal class RemisionesOtrosImpuestosSelector
    {
        #region "Declaraciones de Procedimientos"
        #region "Pribados"
        private string SQLBase
        {
            get
            {
                string cmdSQL;

                // The query has no lock hint, unlike the traslados selector, and matches the
                // columns that CargarLista reads.
                cmdSQL = " select   t1.* from     remisiones_otros_impuestos t1";

                return cmdSQL;
            }
        }


        private List<RemisionesOtrosImpuestos> CargarLista(DAConexion cnx, string cmdSQL)
        {
            RemisionesOtrosImpuestos registro;
            List<RemisionesOtrosImpuestos> listaRetorno = new List<RemisionesOtrosImpuestos>();

            // The reader is disposed when the loop ends or when a cast throws.
            using (DbDataReader drDatos = cnx.CrearDbDataReader(cmdSQL))
            {
                while (drDatos.Read())
                {
                    registro = new RemisionesOtrosImpuestos();
                    registro.Registro.IdRemision = drDatos["id_remision"].ToString();
                    registro.Registro.IdRegistro = drDatos["id_registro"].ToString();
                    // The same unboxing rule as in Consultar applies: tipo_impuesto must arrive
                    // boxed as an int, or the cast throws.
                    registro.Registro.TipoImpuesto = (RemisionesOtrosImpuestos.TiposImpuestos) drDatos["tipo_impuesto"];
                    registro.Registro.Impuesto = drDatos["impuesto"].ToString();
                    registro.Registro.Tasa = drDatos["tasa"].ToString();
                    registro.Registro.Importe = drDatos["importe"].ToString();
                    registro.Registro.IdUsr = drDatos["id_usr"].ToString();
                    registro.Registro.IncluyeIva = drDatos["incluye_iva"].ToString();
                    registro.Registro.FR = (DateTime)drDatos["f_r"];
                    registro.Registro.FM = (DateTime)drDatos["f_m"];
                    listaRetorno.Add(registro);
                }
            }

            return listaRetorno;
        }
        #endregion
        #endregion

        #region "Métodos"
        public List<RemisionesOtrosImpuestos> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }

        public List<RemisionesOtrosImpuestos> ObtenerLista(DAConexion cnx, string IdRemision)
        {
            // A non-numeric IdRemision throws FormatException before any query runs; for "12" the
            // filter is "where t1.id_remision = 12".
            string cmdSQL = SQLBase +
                            " where  t1.id_remision = " + long.Parse(IdRemision);

            return CargarLista(cnx, cmdSQL);
        }

        public List<RemisionesOtrosImpuestos> ObtenerLista(DAConexion cnx, string IdRemision, string IdRegistroTraslado)
        {
            string cmdSQL = SQLBase +
                            " where  t1.id_remision             = " + long.Parse(IdRemision) + " and" +
                            "         id_registro  = " + long.Parse(IdRegistroTraslado);

            return CargarLista(cnx, cmdSQL);
        }
        #endregion
    }
}
