/*
 * Reads rows of cfd_addenda into CFDAddenda objects, either all rows or only those for one id_cfd.
 * Each public ObtenerLista builds a query string from SQLBase plus an optional where clause and
 * hands it to CargarLista, which runs it on the given connection and maps each row.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections.Generic;
using BrameLix.DAL;

namespace BrameLix.BRL 
{
	public class CFDAddendaSelector
	{
		private string SQLBase
		{
			get 
			{
				string SQL =
					" select " +
					"   t1.id_cfd, " +
					"	t1.xml_addenda, " +
					"	t1.id_usr, " + 
					"	t1.f_r, " +
					"	t1.f_m " +
					"from " +
					"	cfd_addenda t1 with(nolock) ";
				return SQL;
			}
		}

		/// <summary>
		/// Turns a value into an SQL literal by doubling single quotes, so it's becomes 'it''s'. A
		/// null argument yields the bare keyword NULL.
		/// </summary>
		private static string TextoSQL(string valor)
		{
			if (valor == null)
				return "NULL";
			return "'" + valor.Replace("'", "''") + "'";
		}
	
		private List<CFDAddenda> CargarLista(DAConexion cnx, string cmdSQL)
		{
			CFDAddenda item;
			
			List<CFDAddenda> lista = new List<CFDAddenda>();
			DbDataReader dr = cnx.CrearDbDataReader(cmdSQL);
			try
			{
				while (dr.Read())
				{
					item = new CFDAddenda();
								
					item.Registro.IdCFD = dr["id_cfd"].ToString();
					item.Registro.XMLAddenda = dr["xml_addenda"].ToString();
					item.Registro.IdUsr = dr["id_usr"].ToString();
					// A DBNull in f_r or f_m makes these casts throw InvalidCastException. The
					// finally block still disposes the reader.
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
	
		public List<CFDAddenda> ObtenerLista(DAConexion cnx)
		{
		     string SQL = this.SQLBase;
			return CargarLista(cnx, SQL);
		}

		public List<CFDAddenda> ObtenerLista(DAConexion cnx, string IdCFD )
		{
			string SQL = this.SQLBase +
				" where " +
			"	t1.id_cfd = " + TextoSQL(IdCFD);
		     return CargarLista(cnx, SQL);
		}
	}
}
