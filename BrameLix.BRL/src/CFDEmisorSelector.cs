/*
 * Reads cfd_emisor rows into CFDEmisor objects, either all rows or those of one id_cfd.
 * ObtenerLista builds the query by appending an optional where clause to SQLBase, with the id
 * quoted by TextoSQL. CargarLista runs it through the connection's reader and copies each column
 * into item.Registro. It disposes the reader in a finally block even if mapping throws.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections.Generic;
using BrameLix.DAL;

namespace BrameLix.BRL 
{
	public class CFDEmisorSelector
	{
		private string SQLBase
		{
			get 
			{
				string SQL =
					" select " +
					"   t1.* " +
					"from " +
					"	cfd_emisor t1 with(nolock) ";
				return SQL;
			}
		}

		/// <summary>
		/// Escapes a value for the SQL text by doubling apostrophes. A null value is emitted as
		/// NULL without quotes.
		/// </summary>
		private static string TextoSQL(string valor)
		{
			if (valor == null)
				return "NULL";
			return "'" + valor.Replace("'", "''") + "'";
		}
	
		private List<CFDEmisor> CargarLista(DAConexion cnx, string cmdSQL)
		{
			CFDEmisor item;
			
			List<CFDEmisor> lista = new List<CFDEmisor>();
			DbDataReader dr = cnx.CrearDbDataReader(cmdSQL);
			try
			{
				while (dr.Read())
				{
					item = new CFDEmisor();
								
					// Two address blocks are copied: first the plain columns, then the
					// _expedido_en columns into the matching Expedicion properties. A DBNull in
					// any text column becomes an empty string.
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
					item.Registro.CalleExpedicion =
					dr["calle_expedido_en"].ToString();
					item.Registro.NumeroExteriorExpedicion = dr["numero_exterior_expedido_en"].ToString();
					item.Registro.NumeroInteriorExpedicion = dr["numero_interior_expedido_en"].ToString();
					item.Registro.ColoniaExpedicion = dr["colonia_expedido_en"].ToString();
					item.Registro.LocalidadExpedicion = dr["localidad_expedido_en"].ToString();
					item.Registro.ReferenciaExpedicion = dr["referencia_expedido_en"].ToString();
					item.Registro.MunicipioExpedicion = dr["municipio_expedido_en"].ToString();
					item.Registro.EstadoExpedicion = dr["estado_expedido_en"].ToString();
					item.Registro.PaisExpedicion = dr["pais_expedido_en"].ToString();
					item.Registro.CodigoPostalExpedicion = dr["codigo_postal_expedido_en"].ToString();
					item.Registro.IdUsr = dr["id_usr"].ToString();
					// Only f_r and f_m are cast rather than converted with ToString, so these two
					// must be non-null DateTime values or the cast throws.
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
	
		public List<CFDEmisor> ObtenerLista(DAConexion cnx)
		{
		     string SQL = this.SQLBase;
			return CargarLista(cnx, SQL);
		}

		public List<CFDEmisor> ObtenerLista(DAConexion cnx, string IdCFD )
		{
			// The where follows SQLBase's trailing space directly, giving "... t1 with(nolock)
			// where t1.id_cfd = 'value'".
			string SQL = this.SQLBase + "where t1.id_cfd = " + TextoSQL(IdCFD);
		     return CargarLista(cnx, SQL);
		}
	}
}
