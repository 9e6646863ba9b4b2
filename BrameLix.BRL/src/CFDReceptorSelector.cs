/*
 * Reads cfd_receptor rows into CFDReceptor objects, either all of them or those matching one
 * id_cfd. ObtenerLista builds the SQL from SQLBase and a TextoSQL-quoted key. CargarLista maps
 * each row's columns into item.Registro and disposes the reader afterwards.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections.Generic;
using BrameLix.DAL;

namespace BrameLix.BRL 
{
	public class CFDReceptorSelector
	{
		private string SQLBase
		{
			get 
			{
				// Selects all columns with the nolock hint, so rows can be read while other
				// transactions hold locks on them. The trailing space separates it from any
				// appended where.
				string SQL =
					" select " +
					"   t1.* " +
					"from " +
					"	cfd_receptor t1 with(nolock) ";
				return SQL;
			}
		}

		private static string TextoSQL(string valor)
		{
			if (valor == null)
				return "NULL";
			return "'" + valor.Replace("'", "''") + "'";
		}
	
		private List<CFDReceptor> CargarLista(DAConexion cnx, string cmdSQL)
		{
			CFDReceptor item;
			
			List<CFDReceptor> lista = new List<CFDReceptor>();
			DbDataReader dr = cnx.CrearDbDataReader(cmdSQL);
			try
			{
				while (dr.Read())
				{
					item = new CFDReceptor();
								
					// Unlike the emisor mapping, only one address block is read. Text columns go
					// through ToString, so DBNull becomes an empty string, while f_r and f_m must
					// hold dates.
					item.Registro.IdCFD = dr["id_cfd"].ToString();
					item.Registro.RFC = dr["rfc"].ToString();
					item.Registro.Nombre =	dr["nombre"].ToString();
					item.Registro.Calle = dr["calle"].ToString();
					item.Registro.NumeroExterior = dr["numero_exterior"].ToString();
					item.Registro.NumeroInterior = dr["numero_interior"].ToString();
					item.Registro.Colonia = dr["colonia"].ToString();
					item.Registro.Localidad = dr["localidad"].ToString();
					item.Registro.Referencia = dr["referencia"].ToString();
					item.Registro.Municipio = dr["municipio"].ToString();
					item.Registro.Estado = dr["estado"].ToString();
					item.Registro.Pais = dr["pais"].ToString();
					item.Registro.CodigoPostal = dr["codigo_postal"].ToString();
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
	
		public List<CFDReceptor> ObtenerLista(DAConexion cnx)
		{
		     string SQL = this.SQLBase;
			return CargarLista(cnx, SQL);
		}

		public List<CFDReceptor> ObtenerLista(DAConexion cnx, string IdCFD )
		{
			string SQL = this.SQLBase + "where t1.id_cfd = " + TextoSQL(IdCFD);
		     return CargarLista(cnx, SQL);
		}
	}
}
