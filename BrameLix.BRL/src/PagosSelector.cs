/*
 * Reads payment rows from cfd_pagos and turns each into a CFDPagos object. ObtenerLista builds the
 * query text from SQLBase, adding a CFD filter only when the given id parses as an integer, and
 * passes it to CargarLista, which walks a data reader row by row. Database and cast errors are not
 * caught here and reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameLix.DAL;
using System.Data.Common;

namespace BrameLix.BRL
{
    public class PagosSelector
    {
        #region SQL Principales
        /// <summary>
        /// Common select over every cfd_pagos column, read with SQL Server's nolock hint. Callers
        /// append their own where clause.
        /// </summary>
        private string SQLBase
        {
            get
            {
                string SQL;
                SQL = " Select t0.*  from cfd_pagos t0 with(nolock) ";
                return SQL;
            }
        }
        #endregion

        #region Manejadores de cambios de estatus
        /// <summary>
        /// "where 1 = 1" lets every optional filter be appended with a leading "and".
        /// </summary>
        public List<CFDPagos> ObtenerLista(DAConexion cnx, string idCFD)
        {
            //Preparar el query
            string cmdSql;
            cmdSql = SQLBase + " where 1 = 1 ";
            //Solo se filtra por el CFD si el identificador es un numero
            try
            {
                // int.Parse is only a check. For "15" the clause " and t0.id_cfd = 15" is added.
                // For null, "abc" or a number beyond the int range, it throws, the catch swallows
                // it, and every payment is returned.
                int.Parse(idCFD);
                cmdSql += " and t0.id_cfd = " + idCFD;
            }
            catch
            {
            }
            return CargarLista(cnx, cmdSql);
        }
        #endregion
        #region Manejadores Privados de carga

        /// <summary>
        /// Carga la lista de pagos apartir de su representacion en sql
        /// </summary>
        /// <param name="cnx"></param>
        /// <param name="cmdSQL">SQL de los pagos que incluya todos los campos relacionados</param>
        /// <returns>lista de los pagos encontrados</returns>
        private List<CFDPagos> CargarLista(DAConexion cnx, string cmdSQL)
        {
            // Returns an empty list when no row matches. The reader is disposed by the using block
            // even if a cast throws.
            CFDPagos registroActual;
            List<CFDPagos> resultado = new List<CFDPagos>();
            
            
            using (DbDataReader dataReader = cnx.CrearDbDataReader(cmdSQL))
            {
                while (dataReader.Read())
                {
                    // Registro = { ... } is a nested initializer that fills the Registro object
                    // CFDPagos already created rather than replacing it. Null text columns become
                    // empty strings through DBNull.ToString, and a null fecha_cancelacion becomes
                    // a null DateTime?, but a null fecha_pago, f_m or f_r fails the cast and
                    // throws.
                    registroActual = new CFDPagos
                    {
                        Registro =
                        {
                            IdCFD = dataReader["id_cfd"].ToString(),
                            IdPago = dataReader["id_pago"].ToString(),
                            Descripcion = dataReader["descripcion_de_pago"].ToString(),
                            EstaCancelado = dataReader["esta_cancelado"].ToString(),
                            FechaTransaccion = (DateTime)dataReader["fecha_pago"],
                            FM = (DateTime)dataReader["f_m"],
                            FR = (DateTime)dataReader["f_r"],
                            IdUsr = dataReader["id_usr"].ToString(),
                            MontoPago = dataReader["monto"].ToString(),
                            MotivoCancelacion = dataReader["motivo_cancelacion"].ToString(),
                            NumeroCheque = dataReader["numero_cheque"].ToString(),
                            ReferenciaCheque = dataReader["referencia_cheque"].ToString(),
                            SaldoAnterior = dataReader["saldo_anterior"].ToString(),
                            SaldoNuevo = dataReader["saldo_nuevo"].ToString(),
                            IdCFDGenerado = dataReader["id_cfd_generado"].ToString(),
                            FechaCancelacion = (dataReader["fecha_cancelacion"] == DBNull.Value) ? default(DateTime?) : (DateTime?)dataReader["fecha_cancelacion"],
                        },
                        TipoPago = dataReader["tipo_de_pago"].ToString(),
                    };
                    resultado.Add(registroActual);
                };

            }
            // Rows appear in the order the database returned them, since the query has no order
            // by.
            return resultado;
        }
        #endregion
    }

}
