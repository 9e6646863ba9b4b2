/*
 * Loads cfd_conceptos_partes rows into CFDConceptosPartes objects and fills each one's Aduanas
 * list with a second query. The overloads filter by id_cfd, then id_registro_concepto, then
 * id_registro_parte, each building SQL text from SQLBase and TextoSQL before calling CargarLista.
 * CFDConceptosSelector uses the two-key overload to fill each concept's Partes.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections.Generic;
using BrameLix.DAL;

namespace BrameLix.BRL 
{
	public class CFDConceptosPartesSelector
	{
		private string SQLBase
		{
			get 
			{
				string SQL =
					" select " +
					"   t1.* " +
					"from " +
					"	cfd_conceptos_partes t1 with(nolock) ";
				return SQL;
			}
		}

		private static string TextoSQL(string valor)
		{
			if (valor == null)
				return "NULL";
			return "'" + valor.Replace("'", "''") + "'";
		}
	
		private List<CFDConceptosPartes> CargarLista(DAConexion cnx, string cmdSQL)
		{
			CFDConceptosPartes item;
			
			List<CFDConceptosPartes> lista = new List<CFDConceptosPartes>();
			// This reader stays open while the per-row Aduanas queries below run on the same
			// connection cnx.
			DbDataReader dr = cnx.CrearDbDataReader(cmdSQL);
			try
			{
				while (dr.Read())
				{
					item = new CFDConceptosPartes();
								
					item.Registro.IdCFD = dr["id_cfd"].ToString();
					item.Registro.IdRegistroConcepto = dr["id_registro_concepto"].ToString();
					item.Registro.IdRegistroParte = dr["id_registro_parte"].ToString();
					// Cantidad, ValorUnitario and Importe are kept as the strings read, with no
					// parsing. A DBNull value becomes an empty string.
					item.Registro.Cantidad = dr["cantidad"].ToString();
					item.Registro.UnidadMedida = dr["unidad_medida"].ToString();
					item.Registro.NumeroIdentificacion = dr["numero_identificacion"].ToString();
					item.Registro.Descripcion = dr["descripcion"].ToString();
					item.Registro.ValorUnitario = dr["valor_unitario"].ToString();
					item.Registro.Importe = dr["importe"].ToString();
					item.Registro.IdUsr = dr["id_usr"].ToString();
					item.Registro.FR = (DateTime)dr["f_r"];
					item.Registro.FM = (DateTime)dr["f_m"];
					
					// Runs one extra query per part row, keyed on the three ids just read from
					// this row, so those ids must be assigned before this call. Three parts mean
					// three more queries.
					item.Registro.Aduanas = new 
						CFDConceptosPartesAduanasSelector().ObtenerLista(cnx, item.Registro.IdCFD, 
						item.Registro.IdRegistroConcepto, 
						item.Registro.IdRegistroParte);

					lista.Add(item);
				}
			}
			finally
			{
				dr.Dispose();
			}
			return lista;
		}
	
		public List<CFDConceptosPartes> ObtenerLista(DAConexion cnx)
		{
		     string SQL = this.SQLBase;
			return CargarLista(cnx, SQL);
		}

		public List<CFDConceptosPartes> ObtenerLista(DAConexion cnx, string IdCFD )
		{
			string SQL = this.SQLBase + "where  t1.id_cfd = " + TextoSQL(IdCFD);
		     return CargarLista(cnx, SQL);
		}
		public List<CFDConceptosPartes> ObtenerLista(DAConexion cnx, string IdCFD, string IdRegistroConcepto )
		{
			// Every column here is qualified with t1. The where text is appended directly after
			// SQLBase's trailing space.
			string SQL = this.SQLBase +
			"where  t1.id_cfd              = " + TextoSQL(IdCFD) + " and " +
			"       t1.id_registro_concepto = " + TextoSQL(IdRegistroConcepto);
		     return CargarLista(cnx, SQL);
		}
		                                   
		public List<CFDConceptosPartes> ObtenerLista(DAConexion cnx, string IdCFD, string IdRegistroConcepto, 
			string IdRegistroParte )
		{
			string SQL = this.SQLBase +
			"where  t1.id_cfd              = " + TextoSQL(IdCFD) + " and " +
			"       t1.id_registro_concepto = " + TextoSQL(IdRegistroConcepto) + " and " +
			"       t1.id_registro_parte    = " + TextoSQL(IdRegistroParte);
		     return CargarLista(cnx, SQL);
		}
	}
}
