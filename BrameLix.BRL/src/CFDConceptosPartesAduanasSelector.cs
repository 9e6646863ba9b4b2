/*
 * Loads cfd_conceptos_partes_aduanas rows into CFDConceptosPartesAduanas objects, narrowing by up
 * to four key columns in the order id_cfd, id_registro_concepto, id_registro_parte,
 * id_registro_aduana. Each overload joins SQLBase to a where clause of TextoSQL-quoted literals
 * and passes the result to CargarLista. CargarLista maps every row and disposes the reader in a
 * finally block. CFDConceptosPartesSelector calls the three-key overload for each part row it
 * reads.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections.Generic;
using BrameLix.DAL;

namespace BrameLix.BRL 
{
	public class CFDConceptosPartesAduanasSelector
	{
		private string SQLBase
		{
			get 
			{
				string SQL =
					" select " +
					"   t1.* " +
					"from " +
					"	cfd_conceptos_partes_aduanas t1 with(nolock) ";
				return SQL;
			}
		}

		/// <summary>
		/// A null key becomes the bare word NULL. Any other value is wrapped in single quotes with
		/// inner quotes doubled, so 12'A becomes '12''A'.
		/// </summary>
		private static string TextoSQL(string valor)
		{
			if (valor == null)
				return "NULL";
			return "'" + valor.Replace("'", "''") + "'";
		}
	
		private List<CFDConceptosPartesAduanas> CargarLista(DAConexion cnx, string cmdSQL)
		{
			CFDConceptosPartesAduanas item;
			
			List<CFDConceptosPartesAduanas> lista = new List<CFDConceptosPartesAduanas>();
			// Rows are read one at a time. If a column is missing or a cast fails, the exception
			// leaves the loop and the finally block still disposes the reader.
			DbDataReader dr = cnx.CrearDbDataReader(cmdSQL);
			try
			{
				while (dr.Read())
				{
					item = new CFDConceptosPartesAduanas();
								
					item.Registro.IdCFD = dr["id_cfd"].ToString();
					item.Registro.IdRegistroConcepto = dr["id_registro_concepto"].ToString();
					item.Registro.IdRegistroParte = dr["id_registro_parte"].ToString();
					item.Registro.IdRegistroAduana = dr["id_registro_aduana"].ToString();
					item.Registro.Numero = dr["numero"].ToString();
					item.Registro.Fecha = (DateTime)dr["fecha"];
					item.Registro.Aduana = dr["aduana"].ToString();
					item.Registro.IdUsr = dr["id_usr"].ToString();
					item.Registro.FR = (DateTime)dr["f_r"];
					item.Registro.FM = (DateTime)dr["f_m"];
					

					lista.Add(item);
				}
			}
			finally
			{
				dr.Dispose();
			}
			return lista;
		}
	
		public List<CFDConceptosPartesAduanas> ObtenerLista(DAConexion cnx)
		{
		     string SQL = this.SQLBase;
			return CargarLista(cnx, SQL);
		}

		public List<CFDConceptosPartesAduanas> ObtenerLista(DAConexion cnx, string IdCFD )
		{
			string SQL = this.SQLBase +
			"where  t1.id_cfd = " + TextoSQL(IdCFD);
		     return CargarLista(cnx, SQL);
		}
		public List<CFDConceptosPartesAduanas> ObtenerLista(DAConexion cnx, string IdCFD, string IdRegistroConcepto )
		{
			string SQL = this.SQLBase +
			"where  t1.id_cfd            = " + TextoSQL(IdCFD) + " and " +
			"        id_registro_concepto = " + TextoSQL(IdRegistroConcepto);
		     return CargarLista(cnx, SQL);
		}
		public List<CFDConceptosPartesAduanas> ObtenerLista(DAConexion cnx, string IdCFD, 
			string IdRegistroConcepto, string IdRegistroParte )
		{
			string SQL = this.SQLBase +
			"where  t1.id_cfd            = " + TextoSQL(IdCFD) + " and " +
			"        id_registro_concepto = " + TextoSQL(IdRegistroConcepto) + " and " +
			"        id_registro_parte    = " + TextoSQL(IdRegistroParte);
		     return CargarLista(cnx, SQL);
		}
		public List<CFDConceptosPartesAduanas> ObtenerLista(DAConexion cnx, string IdCFD, 
			string IdRegistroConcepto, string IdRegistroParte , string IdRegistroAduana)
		{
			// Each added argument adds one more and-ed equality, so this overload keys on all four
			// columns. The string relies on SQLBase ending in a space before where.
			string SQL = this.SQLBase +
			"where  t1.id_cfd            = " + TextoSQL(IdCFD) + " and " +
			"        id_registro_concepto = " + TextoSQL(IdRegistroConcepto) + " and " +
			"        id_registro_parte    = " + TextoSQL(IdRegistroParte) + " and " +
			"       id_registro_aduana   = " + TextoSQL(IdRegistroAduana);
		     return CargarLista(cnx, SQL);
		}
	}
}
