using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;

namespace BrameLix.DAL
{
	/// <summary>
	/// Clase que contiene utilerías SQL de uso común
	/// </summary>
	public class DAUtileriasSQL
	{
		/// <summary>
		/// Reads only the first row and joins its columns with separador. No separator is added
		/// while the text built so far is blank, so leading empty columns vanish: "", "A", "B"
		/// gives "A|B". No row gives "".
		/// </summary>
		public static string EjecutarConsultaSQL(DAConexion cnx, string cmdSQL, string separador)
		{
			string regresa=""; 

			using (DbDataReader dbReader = cnx.CrearDbDataReader(cmdSQL, CommandBehavior.SingleRow))
			{
				if(dbReader.Read())
				{
					for(int i=0;i<=dbReader.FieldCount-1;i++)
					{
						if(regresa.Trim()!=string.Empty)
						{ regresa+=separador; }

						regresa+=dbReader[i].ToString();
					}
				}
			}

			return regresa;
		}

		public static string EjecutarConsultaSQL(DAConexion cnx, string cmdSQL)
		{
			return EjecutarConsultaSQL(cnx,cmdSQL,DAConstantes.Delimitador);
		}

		/// <summary>
		/// Cuenta el número de registros con las condiciones dadas
		/// </summary>
		public static int NumeroRegistrosExistentes(DAConexion cnx, string tablas, string condiciones)
		{
			// condiciones goes after "where" as ready SQL text, and an empty one counts the whole
			// table. A null condiciones throws.
			string sql=" select count(*) from " + tablas;
			if(condiciones.Trim()!=String.Empty) { sql+=" where " + condiciones; }

			cnx.DbCommand.CommandText=sql;

			return (int)cnx.DbCommand.ExecuteScalar();
		}

		/// <summary>
		/// Verifica si existe el registro con las condiciones dadas
		/// </summary>
		public static bool ExisteRegistro(DAConexion cnx, string tablas, string condiciones)
		{
			return NumeroRegistrosExistentes(cnx,tablas,condiciones)>0;
		}

		public static bool ExisteComplemento(DAConexion cnx, string tablas, string condiciones)
		{
			return NumeroRegistrosExistentes(cnx,tablas,condiciones)>0;
		}

		/// <summary>
		/// Looks up the value from most to least specific: company and branch, then company with
		/// branch 0, then company 0 and branch 0. Non-numeric ids become "0" and fall through to
		/// the broader rows. Throws if no level matches.
		/// </summary>
		public static string ObtenerParametro(DAConexion cnx, string idCompania, string idSucursal, string parametro)
		{
			try
			{
				// int.Parse is only a check. The original text, not the parsed number, goes into
				// the SQL.
				int.Parse(idCompania);
			}
			catch
			{
				idCompania="0";
			}

			try
			{
				int.Parse(idSucursal);
			}
			catch
			{
				idSucursal="0";
			}

			// Se busca paramétro para la compañía y sucursal específicos
			string sql=" select   valor " +
				" from     parametros with (nolock) " +
				" where    id_compania = " + idCompania +
				" and          id_sucursal = " + idSucursal +
				" and          parametro   = " + CadenaParaSQL(parametro);


			using (DbDataReader dbReader=cnx.CrearDbDataReader(sql))
			{
				// Returns on the first row found, so the loop never runs twice.
				while(dbReader.Read())
				{ return dbReader["valor"].ToString(); }
			}

			// Si no se encontró el parámetro buscare para la compañía
			// específica
			sql=" select   valor " +
				" from     parametros with (nolock) " +
				" where    id_compania = " + idCompania +
				" and          id_sucursal = 0 " +
				" and          parametro   = " + CadenaParaSQL(parametro);


			using (DbDataReader dbReader=cnx.CrearDbDataReader(sql))
			{
				while(dbReader.Read())
				{ return dbReader["valor"].ToString(); }
			}

			// Si no se encontró el parámetro buscare para la cural
			sql=" select   valor " +
				" from     parametros with (nolock) " +
				" where    id_compania = 0 " +
				" and          id_sucursal = 0 " +
				" and          parametro   = " + CadenaParaSQL(parametro);


			using (DbDataReader dbReader=cnx.CrearDbDataReader(sql))
			{
				while(dbReader.Read())
				{ return dbReader["valor"].ToString(); }
			}			

			throw new Exception("Parámetro " + parametro + " no fue encontrado");
		}

		/// <summary>
		/// Writes the first row's value to a new temp file and returns its path; the caller owns
		/// the file. A NULL value throws, and so does no row.
		/// </summary>
		public static string ObtenerArchivo(DAConexion cnx, string tabla, string campoArchivo, 
			string condiciones)
		{ 
			string sql=
				" select   " + campoArchivo +
				" from     " + tabla +
				" where    " + condiciones;


			using (DbDataReader dbReader=cnx.CrearDbDataReader(sql))
			{
				while(dbReader.Read())
				{          	
					if(dbReader[campoArchivo]==System.DBNull.Value)
					{ throw new Exception("Se encontró archivo NULL para la siguiente consulta:" + Environment.NewLine + "(" + sql +")"); }

					byte[] msgByte=(byte[]) dbReader[campoArchivo];

					string nomTemporal=Path.GetTempFileName();
					
					// GetTempFileName already created the file empty, so Append writes from the
					// start.
					FileStream file=new FileStream(nomTemporal, FileMode.Append);
					file.Write(msgByte, 0, msgByte.Length);
					file.Close();

					return nomTemporal;
				}
			}

			throw new Exception("No se encontró ningún archivo bajo la tabla " + tabla + " para la siguiente consulta:" + Environment.NewLine + "(" + sql +")");
		}

		/// <summary>
		/// Same lookup as ObtenerArchivo, but it writes to pathArchivo and replaces any file
		/// already there.
		/// </summary>
		public static string ObtenerArchivoWeb(DAConexion cnx, string tabla, string campoArchivo, 
			string condiciones, string pathArchivo)
		{ 
			string sql=
				" select   " + campoArchivo +
				" from     " + tabla +
				" where    " + condiciones;


			using (DbDataReader dbReader = cnx.CrearDbDataReader(sql))
			{
				while(dbReader.Read())
				{          	
					if(dbReader[campoArchivo]==System.DBNull.Value)
					{ throw new Exception("Se encontró archivo NULL para la siguiente consulta:" + Environment.NewLine + "(" + sql +")"); }

					byte[] msgByte=(byte[]) dbReader[campoArchivo];

					FileStream file=new FileStream(pathArchivo, FileMode.Create);
					try
					{
						file.Write(msgByte, 0, msgByte.Length);
						file.Close();
					}
					catch (Exception)
					{
						throw;
					}
					return pathArchivo;
				}
			}

			throw new Exception("No se encontró ningún archivo bajo la tabla " + tabla + " para la siguiente consulta:" + Environment.NewLine + "(" + sql +")");
		}

		#region OBTENCIÓN DE IDS

		/// <summary>
		/// Next id is max + 1: a max of 41 gives 42, and an empty table (NULL max) gives 1.
		/// </summary>
		public static int ObtenerSiguienteId(DAConexion cnx, string campo, string tabla, string condiciones)
		{
			string sql="select max(" + campo + ") from " + tabla;
			if(condiciones.Trim()!=string.Empty)
			{ sql+=" where " + condiciones; }

			cnx.DbCommand.CommandText=sql;

			object id=cnx.DbCommand.ExecuteScalar();
			if(id==System.DBNull.Value)
			{ return 1; }

			// The value goes through text, so any integer column type works. A result above
			// int.MaxValue throws.
			return int.Parse(id.ToString())+1;
		}

		public static int ObtenerSiguienteId(DAConexion cnx, string campo, string tabla)
		{
			return ObtenerSiguienteId(cnx,campo,tabla,"");
		}

		#endregion

		public static DateTime ObtenerFechaServidor(DAConexion cnx)
		{
			string cmdSQL;

			// Only SQL Server is handled; every other server type throws.
			switch(cnx.TipoServidorSQL)
			{
				case TipoServidorSQL.MSSQLServer:
					cmdSQL="select getdate()";
					break;
				case TipoServidorSQL.MySQL:
				case TipoServidorSQL.Access:
				case TipoServidorSQL.Oracle:
					throw new Exception("Funcionalidad no implementada");
				default:
					throw new Exception("valor de tipoServidorSQL inválido");
			}

			cnx.DbCommand.CommandText=cmdSQL;	
			return (DateTime)cnx.DbCommand.ExecuteScalar();
		}
		#region REGION PARA ADAPTAR CADENAS Y FECHAS PARA SQL

		/// <summary>
		/// null becomes an unquoted SQL NULL; O'Brien becomes 'O''Brien'.
		/// </summary>
		public static string CadenaParaSQL(string cadena)
		{
			if(cadena==null)
			{ return " null "; }

			return "'" + cadena.Replace("'","''") + "'"; // Protege la cadena de comillas sencillas sueltas
		}

		/// <summary>
		/// Cuts to longitudMaxima characters before escaping, so quotes and doubled apostrophes can
		/// make the result longer. Unlike the one-argument overload, a null cadena throws here.
		/// </summary>
		public static string CadenaParaSQL(string cadena, int longitudMaxima)
		{
			int long2=longitudMaxima;
			if(longitudMaxima>cadena.Length)
				long2=cadena.Length;

			return CadenaParaSQL(cadena.Substring(0,long2));
		}

		/// <summary>
		/// null becomes a single space rather than SQL NULL.
		/// </summary>
		public static string CadenaParaSQLNullToBlank(string cadena)
		{
			if(cadena==null)
			{ return "' '"; }

			return "'" + cadena.Replace("'","''") + "'"; // Protege la cadena de comillas sencillas sueltas
		}

		/// <summary>
		/// The format follows the session's server type, not the connection's. SQL Server reads
		/// yyyyMMdd the same way under any language setting. The Oracle form drops milliseconds.
		/// </summary>
		public static string FechaHoraParaSQL(DateTime fecha)
		{
			string regresa="";

			switch(DAVariablesSesion.Instancia.TipoServidorSQL)
			{
				case TipoServidorSQL.MSSQLServer:
					regresa="'" + fecha.ToString("yyyyMMdd HH:mm:ss.fff") + "'";
					break;

				case TipoServidorSQL.MySQL:
				case TipoServidorSQL.Access:
				{
					throw new Exception("Funcionadliad no implementada");
				}

				case TipoServidorSQL.Oracle:
				{
					regresa="TO_DATE('" + fecha.ToString("yyyyMMdd HH:mm:ss") + "', 'YYYYMMDD HH24:MI:SS')";
					break;
				}

				default:
				{
					throw new Exception("valor de tipoServidorSQL inválido");
				}
			}

			return regresa;
		}


        public static string FechaParaSQL(DateTime fecha)
		{
			string regresa="";

			switch(DAVariablesSesion.Instancia.TipoServidorSQL)
			{
				case TipoServidorSQL.MSSQLServer:
					regresa="'" + fecha.ToString("yyyyMMdd") + "'";
					break;

				case TipoServidorSQL.MySQL:
				case TipoServidorSQL.Access:
				{
					throw new Exception("Funcionadliad no implementada");
				}

				case TipoServidorSQL.Oracle:
				{
					regresa="TO_DATE('" + fecha.ToString("yyyyMMdd") + "', 'YYYYMMDD')";
					break;
				}

				default:
				{
					throw new Exception("valor de tipoServidorSQL inválido");
				}
			}

			return regresa;
		}

		/// <summary>
		/// The date part is fixed at 19000101, so only the time compares: 14:05:09.123 gives
		/// '19000101 14:05:09.123'.
		/// </summary>
		public static string HoraParaSQL(DateTime fecha)
		{
			string regresa="";

			switch(DAVariablesSesion.Instancia.TipoServidorSQL)
			{
				case TipoServidorSQL.MSSQLServer:
					regresa="'19000101 " + fecha.ToString("HH:mm:ss.fff") + "'";
					break;

				case TipoServidorSQL.MySQL:
				case TipoServidorSQL.Access:
				{
					throw new Exception("Funcionadliad no implementada");
				}

				case TipoServidorSQL.Oracle:
				{
					regresa="TO_DATE('19000101 " + fecha.ToString("HH:mm:ss") + "', 'YYYYMMDD HH24:MI:SS')";
					break;
				}

				default:
				{
					throw new Exception("valor de tipoServidorSQL inválido");
				}
			}

			return regresa;
		}

		/// <summary>
		/// Strips thousands separators and dollar signs, so "$1,234.50" gives "1234.50". Nothing
		/// else is checked.
		/// </summary>
		public static string NumeroParaSQL(string numero)
		{
			return numero.Replace(",","").Replace("$","");
		}
		#endregion

		#region MÉTODOS PARA EL MANEJO DE BYTEARRAYS

		/// <summary>
		/// Builds a hex literal for SQL: {0x0A, 0xFF} gives 0x0AFF. null gives an unquoted NULL.
		/// </summary>
		public static string ByteArrayToString(byte[] byteArray)
		{
			if (byteArray==null)
			{ return " null ";  }

			return "0x"+System.BitConverter.ToString(byteArray).Replace("-",string.Empty);
		}

		#endregion
		/// <summary>
		/// Uses its own connection rather than one passed in, and always disposes it. A null idCFD
		/// matches id_cfd = ''.
		/// </summary>
		public static void ActualizarEstadoTimbre(string idCFD, bool estaTimbrado)
		{
			DAConexion cnx = new DAConexion();
			string cmdSQL = "";
			if (estaTimbrado)
			{
				cmdSQL =" update cfd " +
					"            set esta_timbrado = 1 " +
					" where id_cfd      =  " + CadenaParaSQL(idCFD ?? "");
			}
			else
			{
				cmdSQL = " update cfd " +
					"            set esta_timbrado = 0 " +
					" where id_cfd      =  " + CadenaParaSQL(idCFD ?? "");
			}
			try
			{
				cnx.ExecuteNonQuery(cmdSQL);
			}
			finally
			{
				cnx.Dispose();
			}
		}

		/// <summary>
		/// Days from now until the certificate's end date, negative once that date has passed. An
		/// unknown serial yields NULL, then an empty string, then -1; any other error also gives
		/// -1.
		/// </summary>
		public static int VigenciaCertificadoPorNumero(DAConexion cnx, string numeroCertificado)
		{
			string cmdSQL = " select datediff ( day, " +
				" getdate(), " +
				" ( select fecha_final " +
				"                   from certificados_sat " +
				"                 where numero_serie =  " + CadenaParaSQL(numeroCertificado) + "))";
			
			try
			{   string resultado = EjecutarConsultaSQL(cnx, cmdSQL);
				return int.Parse(resultado);
			}
			catch
			{ return -1; }

		}

		/// <summary>
		/// The serial comes from the company row with this RFC. The same -1 rule as
		/// VigenciaCertificadoPorNumero applies.
		/// </summary>
		public static int VigenciaCertificadoPorRFC(DAConexion cnx, string rfc)
		{
			string cmdSQL = " select numero_certificado from companias where rfc = " + CadenaParaSQL(rfc);
			string noCertificado=EjecutarConsultaSQL(cnx, cmdSQL);

			cmdSQL = " select datediff ( day, " +
				"     getdate(), " +
				" ( select fecha_final " +
				"                   from certificados_sat " +
				"                 where numero_serie =  " + CadenaParaSQL(noCertificado) + "))";
			try
			{
				string resultado = EjecutarConsultaSQL(cnx, cmdSQL);
				return int.Parse(resultado);
			}
			catch
			{
				return -1;
			}

		}

		/// <summary>
		/// Returns the days left, and sets mensaje only at 30 days or fewer. A -1 from a failed
		/// lookup gets the expired message. idCompania must parse as an integer once "," and "$"
		/// are removed, or this throws.
		/// </summary>
		public static int VigenciaCertificado(string idCompania, ref string mensaje)
		{
			int regresa=0;
			using (DAConexion cnx = new DAConexion())
			{
				string RFC=DAUtileriasSQL.EjecutarConsultaSQL(cnx,
					"select rfc from companias where id_compania = " + int.Parse(NumeroParaSQL(idCompania)).ToString());

				regresa=VigenciaCertificadoPorRFC(cnx,RFC);
				if (regresa<=30)
				{
					if (regresa<=0)
					{
						mensaje = " La vigencia del certificado (CSD) se agoto. " + Environment.NewLine +
							" Pongase en contacto con su Administrador";
					}
					else
					{
						mensaje = "El certificado esta por vencerse. Quedan " + regresa +
							" dias restantes";
					}
				}
			}
			return regresa;
		}

		/// <summary>
		/// Remaining folios = folio_final - (siguiente_folio - 1), so 100 and 41 give 60. Any
		/// failure, including a missing row, gives -1.
		/// </summary>
		public static int FoliosRestantes(DAConexion cnx,string numeroAprobacion,
			string rfc,
			string serie)
		{
			try
			{
				string folios;
				string cmdSQL = " select folio_final " +
					" from folios_sat " +
					" where rfc        = " + CadenaParaSQL(rfc) +
					" and numero_aprobacion = " + CadenaParaSQL(numeroAprobacion) ;
				if(serie!=String.Empty) {cmdSQL += " and serie = " + CadenaParaSQL(serie); }
								
				folios = EjecutarConsultaSQL(cnx, cmdSQL);

				cmdSQL = " select siguiente_folio from companias where rfc = " + CadenaParaSQL(rfc);
				string siguiente_folio=EjecutarConsultaSQL(cnx,cmdSQL);
				
				return int.Parse(folios) -(int.Parse(siguiente_folio)-1);
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// Same formula using timbres_totales: 500 and 101 give 400. Any failure gives -1.
		/// </summary>
		public static int TimbresRestantes(DAConexion cnx, string rfc, string serie)
		{

			try
			{
				string timbres;
				string cmdSQL = " select timbres_totales " +
					" from companias " +
					" where rfc        = " + CadenaParaSQL(rfc); 
				if(serie!=String.Empty) 
				{ cmdSQL += " and serie = " + CadenaParaSQL(serie); }
				
				timbres=EjecutarConsultaSQL(cnx,cmdSQL);

				cmdSQL=" select siguiente_folio from companias where rfc = " + CadenaParaSQL(rfc);
				string siguiente_folio=EjecutarConsultaSQL(cnx,cmdSQL);
				
				return int.Parse(timbres)-(int.Parse(siguiente_folio)-1);
			}
			catch
			{
				return -1;
			}
		}
	}
}
