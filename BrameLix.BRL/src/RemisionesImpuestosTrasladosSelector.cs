/*
 * Builds lists of RemisionesImpuestosTraslados from rows of remisiones_impuestos_traslados. Each
 * ObtenerLista overload appends a where clause to SQLBase and passes the text to CargarLista,
 * which creates and fills one object per row through its internal Registro. These objects are not
 * checked by Validar, and their MensajesSistema start empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameLix.DAL;
using System.Data.Common;

namespace BrameLix.BRL
{
    public class RemisionesImpuestosTrasladosSelector
    {
        #region "Declaraciones de Procedimientos"
        #region "Pribados"
        private string SQLBase
        {
            get
            {
                string cmdSQL;

                // This is the same query and with(nolock) hint that Consultar uses, so the columns
                // match what CargarLista reads.
                cmdSQL = " select   t1.* from     remisiones_impuestos_traslados t1 with(nolock) ";

                return cmdSQL;
            }
        }


        private List<RemisionesImpuestosTraslados> CargarLista(DAConexion cnx, string cmdSQL)
        {
            RemisionesImpuestosTraslados registro;
            List<RemisionesImpuestosTraslados> listaRetorno = new List<RemisionesImpuestosTraslados>();

            // The using block disposes the reader when the loop ends or a cast throws; exceptions
            // are not caught here and reach the caller.
            using (DbDataReader drDatos = cnx.CrearDbDataReader(cmdSQL))
            {
                while (drDatos.Read())
                {
                    registro = new RemisionesImpuestosTraslados();
                    registro.Registro.IdRemision = drDatos["id_remision"].ToString();
                    registro.Registro.IdRegistroTraslado = drDatos["id_registro_traslado"].ToString();
                    registro.Registro.IdRegistroConcepto = drDatos["id_registro_concepto"].ToString();
                    registro.Registro.Impuesto = drDatos["impuesto"].ToString();
                    registro.Registro.Tasa = drDatos["tasa"].ToString();
                    registro.Registro.Importe = drDatos["importe"].ToString();
                    registro.Registro.IdUsr = drDatos["id_usr"].ToString();
                    // A DBNull date throws InvalidCastException, so one such row makes the whole
                    // call fail.
                    registro.Registro.FR = (DateTime)drDatos["f_r"];
                    registro.Registro.FM = (DateTime)drDatos["f_m"];
                    registro.Registro.TasaOCuota = drDatos["factorTrasIva"].ToString();
                    registro.Registro.FactorTrasIeps = drDatos["factorTrasIeps"].ToString();
                    listaRetorno.Add(registro);
                }
            }

            return listaRetorno;
        }
        #endregion
        #endregion

        #region "Métodos"
        public List<RemisionesImpuestosTraslados> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }

        public List<RemisionesImpuestosTraslados> ObtenerLista(DAConexion cnx, string IdRemision)
        {
            // long.Parse throws FormatException on non-numeric text before any query runs; for
            // "12" the filter becomes "where t1.id_remision = 12".
            string cmdSQL = SQLBase +
                            " where  t1.id_remision = " + long.Parse(IdRemision);

            return CargarLista(cnx, cmdSQL);
        }

        public List<RemisionesImpuestosTraslados> ObtenerLista(DAConexion cnx, string IdRemision, string IdRegistroTraslado)
        {
            // Both keys must parse; "12" and "3" filter on remision 12 and traslado 3, and the
            // result is still a list, which is empty when nothing matches.
            string cmdSQL = SQLBase +
                            " where  t1.id_remision             = " + long.Parse(IdRemision) + " and" +
                            "         id_registro_traslado  = " + long.Parse(IdRegistroTraslado);

            return CargarLista(cnx, cmdSQL);
        }
        #endregion
    }
}
