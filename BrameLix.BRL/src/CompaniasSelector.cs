/*
 * Builds lists of Companias objects from the companias table, copying the columns of each row into
 * one object's record. Every query starts from the same SELECT text, the ObtenerLista overloads
 * add filters, and CargarLista appends the sort by razon_social before reading. The filtered
 * overload limits rows to the user's companies unless Seguridad reports an administrator, then
 * adds optional RFC and name matches.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CompaniasSelector
    {
        #region SQL BASE

        /// <summary>
        /// Shared SELECT of all company columns with no WHERE or ORDER BY, so the overloads and
        /// CargarLista can append them.
        /// </summary>
        string SQLBase
        {
            get
            {
                string cmdSQL = @" select   t1.* from     companias t1 with(nolock) ";
                return cmdSQL;
            }
        }

        #endregion

        #region Seleccion de Informacion

        /// <summary>
        /// Runs the query and turns each row into a Companias. Exceptions from the reader or the
        /// casts are not caught here and reach the caller, and the using block closes the reader
        /// either way.
        /// </summary>
        List<Companias> CargarLista(DAConexion cnx, String cmdSQL)
        {
            Companias registroCompanias;
            List<Companias> lista = new List<Companias>();

            // La lista se carga ordenada por nombre de la compañia
            cmdSQL = cmdSQL + " order by t1.razon_social";

            // Because ORDER BY is appended above, the SQL passed in must end with its FROM or
            // WHERE clause; text that already had an ORDER BY would not form a valid statement.
            using (DbDataReader reader = cnx.CrearDbDataReader(cmdSQL))
            {

                while (reader.Read())
                {
                    registroCompanias = new Companias();
                    registroCompanias.Registro.IdCompania = reader["id_compania"].ToString();
                    registroCompanias.Registro.ClaveCompania = reader["clave_compania"].ToString();
                    registroCompanias.Registro.RazonSocial = reader["razon_social"].ToString();
                    registroCompanias.Registro.RFC = reader["rfc"].ToString();
                    registroCompanias.Registro.Calle = reader["calle"].ToString();
                    registroCompanias.Registro.NumeroExterior = reader["numero_exterior"].ToString();
                    registroCompanias.Registro.NumeroInterior = reader["numero_interior"].ToString();
                    registroCompanias.Registro.EntreCalles = reader["entre_calles"].ToString();
                    registroCompanias.Registro.Colonia = reader["colonia"].ToString();
                    registroCompanias.Registro.Localidad = reader["localidad"].ToString();
                    registroCompanias.Registro.Referencia = reader["referencia"].ToString();
                    registroCompanias.Registro.Municipio = reader["municipio"].ToString();
                    registroCompanias.Registro.Estado = reader["estado"].ToString();
                    registroCompanias.Registro.Pais = reader["pais"].ToString();
                    registroCompanias.Registro.CodigoPostal = reader["codigo_postal"].ToString();
                    registroCompanias.Registro.Telefono = reader["telefono"].ToString();
                    registroCompanias.Registro.Fax = reader["fax"].ToString();
                    registroCompanias.Registro.EMail = reader["email"].ToString();
                    registroCompanias.Registro.NumeroAprobacion = reader["numero_aprobacion"].ToString();
                    registroCompanias.Registro.AnoAprobacion = reader["ano_aprobacion"].ToString();
                    registroCompanias.Registro.NumeroCertificado = reader["numero_certificado"].ToString();
                    registroCompanias.Registro.Serie = reader["serie"].ToString();
                    registroCompanias.Registro.SiguienteFolio = reader["siguiente_folio"].ToString();
                    // The certificate and key columns are copied as text, and ClaveKEY is read
                    // from the password_KEY column.
                    registroCompanias.Registro.KEY = reader["KEY"].ToString();
                    registroCompanias.Registro.ClaveKEY = reader["password_KEY"].ToString();
                    registroCompanias.Registro.CER = reader["CER"].ToString();
                    // The V3 format comes from the formato_factura column and the V2 format from
                    // formato_factura_v2, so property names do not mirror column names one to one.
                    registroCompanias.Registro.FormatoFacturaV3 = reader["formato_factura"].ToString();
                    registroCompanias.Registro.FormatoRemision = reader["formato_remision"].ToString();
                    registroCompanias.Registro.FormatoFacturaV2 = reader["formato_factura_v2"].ToString();
                    registroCompanias.Registro.CuerpoEMailEnvioFacturas = reader["cuerpo_email_envio_facturas"].ToString();

                    registroCompanias.Registro.IdUsr = reader["id_usr"].ToString();
                    // A DBNull in f_r or f_m makes this cast throw and abandons the whole list.
                    registroCompanias.Registro.FR = (DateTime)reader["f_r"];
                    registroCompanias.Registro.FM = (DateTime)reader["f_m"];
                    lista.Add(registroCompanias);
                }
            }
            return lista;
        }

        // Seleccion de todas las compañias
        public List<Companias> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }

        // Seleccion de las compañias que puede accesar el usuario
        public List<Companias> ObtenerLista(DAConexion cnx, String idUsuario, String RFC, String RazonSocial)
        {
            string cmdSQL = SQLBase;
            // Non-administrators see only the companies linked to them in usuarios_companias.
            // Administrators get the always-true where 1 = 1, so the optional filters below can
            // always start with and.
            if (!Seguridad.EsUsuarioAdministrador(cnx, idUsuario))
            {
                cmdSQL = cmdSQL + @" where t1.id_compania in (select id_compania
                                                              from   usuarios_companias
                                                              where  id_usuario = " + DAUtileriasSQL.NumeroParaSQL(idUsuario) + ")";
            }
            else
            {
                cmdSQL += " where 1 = 1 ";
            }
            // A null RFC also passes this test, and ?? turns it into an empty pattern, so like
            // '%%' keeps every row whose RFC is not NULL. An empty string skips the filter and
            // keeps all rows.
            if (RFC != "")
            {
                // Single quotes are doubled for the SQL literal, so an RFC of AB'C becomes like
                // '%AB''C%' and matches any RFC containing AB'C.
                cmdSQL = cmdSQL + " and RFC like '%" + (RFC ?? "").Replace("'", "''") + "%'";
            }
            if (RazonSocial != "")
            {
                // Same containment match on razon_social, with the same null and empty-string
                // behaviour as the RFC filter.
                cmdSQL = cmdSQL + " and razon_social like '%" + (RazonSocial ?? "").Replace("'", "''") + "%'";
            }
            return CargarLista(cnx, cmdSQL);
        }

        #endregion
    }
}
