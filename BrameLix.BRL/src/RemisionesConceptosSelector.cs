using System;
using System.Collections.Generic;
using BrameLix.DAL;
namespace BrameLix.BRL
{
    /// <summary>
    /// Loads lists of RemisionesConceptos. It reads the same columns as Consultar, including the
    /// non-nolock-safe f_r and f_m.
    /// </summary>
    public class RemisionesConceptosSelector
    {
        /// <summary>
        /// Every query starts from this SELECT. The filters are appended as a trailing where
        /// clause, so this string must not contain one.
        /// </summary>
        private string SQLBase
        {
            get
            {
                string cmdSQL;
                cmdSQL = " select   t1.* " +
                         " from     remisiones_conceptos t1 with(nolock) ";
                return cmdSQL;
            }
        }

        /// <summary>
        /// Returns an empty list when no rows match. A NULL f_r or f_m throws out of this method,
        /// and the rows already read are discarded. The reader is disposed by the using block even
        /// when a cast fails.
        /// </summary>
        private List<RemisionesConceptos> CargarLista(DAConexion cnx,
                                                     string cmdSQL)
        {
            List<RemisionesConceptos> listaCompleta = new List<RemisionesConceptos>();
            using(System.Data.Common.DbDataReader dr = cnx.CrearDbDataReader(cmdSQL))
            {
                while(dr.Read())
                {
                    RemisionesConceptos datoObtenido = new RemisionesConceptos();
                    datoObtenido.Registro.IdRemision             = dr["id_remision"].ToString();
                    datoObtenido.Registro.IdRegistroConcepto     = dr["id_registro_concepto"].ToString();
                    datoObtenido.Registro.Cantidad               = dr["cantidad"].ToString();
                    datoObtenido.Registro.UnidadMedida           = dr["unidad_medida"].ToString();
                    datoObtenido.Registro.NumeroIdentificacion   = dr["numero_identificacion"].ToString();
                    datoObtenido.Registro.Descripcion            = dr["descripcion"].ToString();
                    datoObtenido.Registro.PrecioUnitario         = dr["precio_unitario"].ToString();
                    datoObtenido.Registro.Importe                = dr["importe"].ToString();
                    datoObtenido.Registro.TrasladarIVA           = dr["trasladar_IVA"].ToString();
                    datoObtenido.Registro.TrasladarIEPS          = dr["trasladar_IEPS"].ToString();
                    datoObtenido.Registro.CantidadEntregada      = dr["cantidad_entregada"].ToString();
                    datoObtenido.Registro.PorcentajeDescuento    = dr["porcentaje_descuento"].ToString();
                    datoObtenido.Registro.Descuento              = dr["descuento"].ToString();
                    datoObtenido.Registro.Observaciones          = dr["observaciones"].ToString();
                    datoObtenido.Registro.RetenerIVA             = dr["retener_IVA"].ToString();

                    // Setting values through the public properties here has the same effect as
                    // setting them through Registro, since the properties only forward to it.
                    datoObtenido.TasaIEPS                        = dr["tasa_ieps"].ToString();
                    datoObtenido.TasaIVA                         = dr["tasa_iva"].ToString();
                    datoObtenido.TasaIsrRet                      = dr["tasa_isr_ret"].ToString();
                    datoObtenido.TasaIvaRet                      = dr["tasa_iva_ret"].ToString();

                    datoObtenido.Registro.RetenerISR             = dr["retener_ISR"].ToString();
                    datoObtenido.Registro.EsGasolina             = dr["es_gasolina"].ToString() == "1" ? true: false;
                    datoObtenido.Registro.IdUsr                  = dr["id_usr"].ToString();
                    datoObtenido.Registro.FR                     = (DateTime)dr["f_r"];
                    datoObtenido.Registro.FM                     = (DateTime)dr["f_m"];
                    datoObtenido.IdUnidadMedida                  = dr["Id_UnidadMedida"].ToString();
                    datoObtenido.IdClaveProd                     = dr["Id_ClaveProd"].ToString();
                    // TasaOCuota comes from factorTrasIva, as in Consultar.
                    datoObtenido.TasaOCuota                      = dr["factorTrasIva"].ToString();
                    datoObtenido.FactorTrasIeps                  = dr["factorTrasIeps"].ToString();
                    datoObtenido.FactorRetIva                    = dr["factorRetIva"].ToString();
                    datoObtenido.FactorRetIsr                    = dr["factorRetIsr"].ToString();
                    datoObtenido.ImporteIvaTras                  = dr["importe_ivatras"].ToString();
                    datoObtenido.ImporteIepsTras                 = dr["importe_iepstras"].ToString();
                    datoObtenido.ImporteIvaRet                   = dr["importe_ivaret"].ToString();
                    datoObtenido.ImporteIsrRet                   = dr["importe_isrret"].ToString();
                    datoObtenido.ObjetoImp                       = dr["ObjetoImp"].ToString();

                    listaCompleta.Add(datoObtenido);
                }
            }
            return listaCompleta;
        }

        /// <summary>
        /// With no filter, this loads every concept of every remisión.
        /// </summary>
        public List<RemisionesConceptos> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }

        /// <summary>
        /// All concept lines of one remisión.
        /// </summary>
        public List<RemisionesConceptos> ObtenerLista(DAConexion cnx, string IdRemision)
        {
            string cmdSQL = SQLBase + " where  t1.id_remision = " + DAUtileriasSQL.CadenaParaSQL(IdRemision);

            return CargarLista(cnx, cmdSQL);
        }

        public List<RemisionesConceptos> ObtenerLista(DAConexion cnx, string IdRemision, string IdRegistroConcepto)
        {
            string cmdSQL = SQLBase + " where  t1.id_remision       = " + DAUtileriasSQL.CadenaParaSQL(IdRemision) + " and " + 
                                      "         id_registro_concepto = " + DAUtileriasSQL.CadenaParaSQL(IdRegistroConcepto);

            return CargarLista(cnx, cmdSQL);
        }
    }
}
