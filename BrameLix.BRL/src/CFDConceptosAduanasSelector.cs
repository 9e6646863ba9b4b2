/*
 * Loads cfd_conceptos_aduanas rows into CFDConceptosAduanas objects, filtered by zero, one, two or
 * three key columns. Every ObtenerLista overload appends a where clause to SQLBase, quoting each
 * key with TextoSQL, and passes the text to CargarLista. CargarLista reads the rows through a
 * reader from the connection and disposes it when done. CFDConceptosSelector calls the two-key
 * overload once for each concept it loads.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections.Generic;
using BrameLix.DAL;

namespace BrameLix.BRL 
{
	public class CFDConceptosAduanasSelector
	{
		private string SQLBase
		{
			get 
			{
				// The SQL Server nolock hint reads without shared locks, so uncommitted rows can
				// appear. The trailing space lets the overloads append "where" directly.
				string SQL =
					" select " +
					"   t1.* " +
					"from " +
					"	cfd_conceptos_aduanas t1 with(nolock) ";
				return SQL;
			}
		}

		private static string TextoSQL(string valor)
		{
			if (valor == null)
				return "NULL";
			return "'" + valor.Replace("'", "''") + "'";
		}
	
		private List<CFDConceptosAduanas> CargarLista(DAConexion cnx, string cmdSQL)
		{
			CFDConceptosAduanas item;
			
			List<CFDConceptosAduanas> lista = new List<CFDConceptosAduanas>();
			DbDataReader dr = cnx.CrearDbDataReader(cmdSQL);
			try
			{
				while (dr.Read())
				{
					item = new CFDConceptosAduanas();
								
					// ToString turns a DBNull column into an empty string. The DateTime casts for
					// fecha, f_r and f_m throw on DBNull.
					item.Registro.IdCFD = dr["id_cfd"].ToString();
					item.Registro.IdRegistroConcepto = dr["id_registro_concepto"].ToString();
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
	
		public List<CFDConceptosAduanas> ObtenerLista(DAConexion cnx)
		{
		     string SQL = this.SQLBase;
			return CargarLista(cnx, SQL);
		}

		public List<CFDConceptosAduanas> ObtenerLista(DAConexion cnx, string IdCFD )
		{
			string SQL = this.SQLBase + "where  t1.id_cfd = " + TextoSQL(IdCFD);
		     return CargarLista(cnx, SQL);
		}
		public List<CFDConceptosAduanas> ObtenerLista(DAConexion cnx, string IdCFD, string IdRegistroConcepto )
		{
			// id_registro_concepto is left unqualified. With only one table in the from clause, it
			// still resolves to t1.
			string SQL = this.SQLBase +
			"where  t1.id_cfd            = " + TextoSQL(IdCFD) + " and " +
			"        id_registro_concepto = " + TextoSQL(IdRegistroConcepto);
		     return CargarLista(cnx, SQL);
		}
		public List<CFDConceptosAduanas> ObtenerLista(DAConexion cnx, string IdCFD, string IdRegistroConcepto, 
			string IdRegistroAduana )
		{
			string SQL = this.SQLBase +
			"where  t1.id_cfd            = " + TextoSQL(IdCFD) + " and " +
			"        id_registro_concepto = " + TextoSQL(IdRegistroConcepto) + " and " +
			"        id_registro_aduana   = " + TextoSQL(IdRegistroAduana);
		     return CargarLista(cnx, SQL);
		}
	}
}
