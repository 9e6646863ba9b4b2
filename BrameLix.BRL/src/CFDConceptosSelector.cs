/*
 * Loads cfd_conceptos rows into CFDConceptos objects and builds each concept's whole tree: tax
 * fields with fallbacks between two column sets, computed bases, its Aduanas and Partes lists, and
 * its Complemento. CargarLista maps one row at a time and, before moving on, runs the nested
 * selectors and Complemento.Consultar on the same connection. The outer reader therefore stays
 * open during those queries. The ObtenerLista overloads differ only in the where clause appended
 * to SQLBase.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections.Generic;
using BrameLix.DAL;

namespace BrameLix.BRL 
{
	public class CFDConceptosSelector
	{
		private string SQLBase
		{
			get 
			{
				string SQL =
					" select " +
					"   t1.* " +
					"from " +
					"	cfd_conceptos t1 with(nolock) ";
				return SQL;
			}
		}

		private static string TextoSQL(string valor)
		{
			if (valor == null)
				return "NULL";
			return "'" + valor.Replace("'", "''") + "'";
		}
	
		private List<CFDConceptos> CargarLista(DAConexion cnx, string cmdSQL)
		{
			CFDConceptos item;
			
			List<CFDConceptos> lista = new List<CFDConceptos>();
			DbDataReader dr = cnx.CrearDbDataReader(cmdSQL);
			try
			{
				while (dr.Read())
				{
					item = new CFDConceptos();
								
					item.Registro.IdCFD = dr["id_cfd"].ToString();
					item.Registro.IdRegistroConcepto = dr["id_registro_concepto"].ToString();
					item.Registro.Cantidad = dr["cantidad"].ToString();
					item.Registro.UnidadMedida = dr["unidad_medida"].ToString();
					item.Registro.NumeroIdentificacion = dr["numero_identificacion"].ToString();
					item.Registro.Descripcion = dr["descripcion"].ToString();
					item.Registro.ValorUnitario = dr["valor_unitario"].ToString();
					item.Registro.Importe = dr["importe"].ToString();
					item.Registro.TrasladarIVA = dr["trasladar_IVA"].ToString();
					item.Registro.TrasladarIEPS = dr["trasladar_IEPS"].ToString();
					item.Registro.PorcentajeDescuento = dr["porcentaje_descuento"].ToString();
					item.Registro.Descuento = dr["descuento"].ToString();
					item.Registro.Observaciones = dr["observaciones"].ToString();
					item.Registro.RetenerIVA = dr["retener_IVA"].ToString();
					// Each of these pairs uses the first column and falls back to the second only
					// when the first is DBNull. If both are DBNull, the result is an empty string.
					item.TasaIEPS = dr["IEPSTRAS_TasaOCuota"] != DBNull.Value ? dr["IEPSTRAS_TasaOCuota"].ToString() : dr["tasa_ieps"].ToString();
					item.TasaIVA = dr["IVATRAS_TasaOCuota"] != DBNull.Value ? dr["IVATRAS_TasaOCuota"].ToString() : dr["tasa_iva"].ToString();
                    item.IVARET_TasaOCuota = dr["TasaIvaRet"].ToString();
					item.Registro.RetenerISR = dr["retener_ISR"].ToString();					
					item.Registro.CuentaPredial = dr["cuenta_predial"].ToString();
					item.Registro.IdUsr = dr["id_usr"].ToString();
					item.Registro.FR = (DateTime)dr["f_r"];
					item.Registro.FM = (DateTime)dr["f_m"];
					item.idUnidadMedida = dr["id_Unidad_Medida"] != DBNull.Value ? dr["id_Unidad_Medida"].ToString() : dr["unidad_medida"].ToString();
					item.idClaveProdServ = dr["id_ClaveProdServ"] != DBNull.Value ? dr["id_ClaveProdServ"].ToString() : dr["ClaveProdServ"].ToString();
					// Base, BaseIVA and BaseIEPS all get importe minus descuento, parsed with the
					// current culture, so importe 100.00 and descuento 15.50 give 84.50.
					// decimal.Parse throws on an empty string, so a DBNull in either column stops
					// the load.
					item.Base = (decimal.Parse(dr["importe"].ToString()) - decimal.Parse(dr["descuento"].ToString())).ToString();
					item.BaseIVA = (decimal.Parse(dr["importe"].ToString()) - decimal.Parse(dr["descuento"].ToString())).ToString();
					item.BaseIEPS = (decimal.Parse(dr["importe"].ToString()) - decimal.Parse(dr["descuento"].ToString())).ToString();
					item.TipoFactor = dr["factorTrasIVA"] != DBNull.Value ? dr["factorTrasIVA"].ToString() : dr["IVATRAS_TipoFactor"].ToString();
					item.FactorIEPS = dr["factorTrasIeps"] != DBNull.Value ? dr["factorTrasIeps"].ToString() : dr["IEPSTRAS_TipoFactor"].ToString();
					item.FactorIVARet = dr["factorRetIva"] != DBNull.Value ? dr["factorRetIva"].ToString() : dr["IVARET_TipoFactor"].ToString();
					item.FactorISRRet = dr["factorRetIsr"] != DBNull.Value ? dr["factorRetIsr"].ToString() : dr["ISRRET_TipoFactor"].ToString();
					// Tax amounts fall back from the importe_ columns to the _Importe columns.
					// They are copied as read and not recomputed from Base and the rate.
					item.IVATRAS_Importe = dr["importe_ivatras"] != DBNull.Value ? dr["importe_ivatras"].ToString() : dr["IVATRAS_Importe"].ToString();
					item.IEPSTRAS_Importe = dr["importe_iepstras"] != DBNull.Value ? dr["importe_iepstras"].ToString() : dr["IEPSTRAS_Importe"].ToString();
					item.IVARET_Importe = dr["importe_ivaret"] != DBNull.Value ? dr["importe_ivaret"].ToString() : dr["IVARET_Importe"].ToString();
					item.ISRRET_Importe = dr["importe_isrret"] != DBNull.Value ? dr["importe_isrret"].ToString() : dr["ISRRET_Importe"].ToString();
                	item.ObjetoImp = dr["ObjetoImp"].ToString();

					// Each concept runs one query for its aduanas and one for its parts, and each
					// part then queries its own aduanas. For example, 3 concepts with 2 parts each
					// run 1 + 3×2 + 6 = 13 selects, plus the Consultar calls.
					item.Registro.Aduanas = new 
						CFDConceptosAduanasSelector().ObtenerLista(cnx, item.Registro.IdCFD, item.Registro.IdRegistroConcepto);

					item.Registro.Partes = new 
						CFDConceptosPartesSelector().ObtenerLista(cnx, item.Registro.IdCFD, item.Registro.IdRegistroConcepto);
					

					// Both keys are set on Complemento before Consultar(cnx) is called on it. The
					// item is added to the list only after Consultar returns.
					item.Registro.Complemento.IdCFD = item.Registro.IdCFD;
					item.Registro.Complemento.IdRegistroConcepto = item.IdRegistroConcepto;
					item.Registro.Complemento.Consultar(cnx);
					lista.Add(item);
				}
			}
			finally
			{
				dr.Dispose();
			}
			return lista;
		}
	
		public List<CFDConceptos> ObtenerLista(DAConexion cnx)
		{
		     string SQL = this.SQLBase;
			return CargarLista(cnx, SQL);
		}

		public List<CFDConceptos> ObtenerLista(DAConexion cnx, string IdCFD )
		{
			string SQL = this.SQLBase +
			"where  t1.id_cfd = " + TextoSQL(IdCFD);
		     return CargarLista(cnx, SQL);
		}
		public List<CFDConceptos> ObtenerLista(DAConexion cnx, string IdCFD, string IdRegistroConcepto )
		{
			// id_registro_concepto is unqualified, but it resolves to t1 because only one table is
			// queried.
			string SQL = this.SQLBase +
			"where  t1.id_cfd            = " + TextoSQL(IdCFD) + " and " +
			"        id_registro_concepto = " + TextoSQL(IdRegistroConcepto);
		     return CargarLista(cnx, SQL);
		}
	}
}
