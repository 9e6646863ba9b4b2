/*
 * Returns lists of Sucursales rows joined with their company's razon_social: all of them, those of
 * one company, or those a given user may see. SQLBase already ends with the join condition in a
 * where clause, so every filter the public methods add starts with and. CargarLista then appends
 * the order by and copies each reader row into a new Sucursales record. Company and user ids are
 * parsed as long before they go into the SQL.
 */
using System.Collections.Generic;
using System.Data.Common;
using System;
using BrameLix.DAL;
namespace BrameLix.BRL
{
    public class SucursalesSelector
    {
        /// <summary>
        /// The nolock hint follows companias only, so sucursales is read without it.
        /// </summary>
        private string SQLBase
        {
            get
            {
                string SQLBase = " select   t1.*, " +
                                 "          t2.razon_social " +
                                 "from     sucursales t1, " +
                                 "          companias t2 with(nolock) " +
                                 "where    t2.id_compania = t1.id_compania";

                return (SQLBase);
            }
        }

        private List<Sucursales> CargarLista(DAConexion cnx, string cmdSQL)
        {
            Sucursales registro;
            List<Sucursales> lista = new List<Sucursales>();

            // Results are sorted by company name, then branch name, so callers must not add their
            // own order by.
            cmdSQL += " order by t2.razon_social, t1.nombre";

            DbDataReader dr = cnx.CrearDbDataReader(cmdSQL);
            try
            {
                while (dr.Read())
                {
                    registro = new Sucursales();

                    registro.Registro.IdCompania = dr["id_compania"].ToString();
                    registro.Registro.IdSucursal = dr["id_sucursal"].ToString();
                    registro.Registro.ClaveSucursal = dr["clave_sucursal"].ToString();
                    registro.Registro.Nombre = dr["nombre"].ToString();
                    registro.Registro.Calle = dr["calle"].ToString();
                    registro.Registro.NumeroExterior = dr["numero_exterior"].ToString();
                    registro.Registro.NumeroInterior = dr["numero_interior"].ToString();
                    registro.Registro.EntreCalles = dr["entre_calles"].ToString();
                    registro.Registro.Colonia = dr["colonia"].ToString();
                    registro.Registro.Localidad = dr["localidad"].ToString();
                    registro.Registro.Referencia = dr["referencia"].ToString();
                    registro.Registro.Municipio = dr["municipio"].ToString();
                    registro.Registro.Estado = dr["estado"].ToString();
                    registro.Registro.Pais = dr["pais"].ToString();
                    registro.Registro.CodigoPostal = dr["codigo_postal"].ToString();
                    registro.Registro.Telefono = dr["telefono"].ToString();
                    registro.Registro.Fax = dr["fax"].ToString();
                    registro.Registro.NumeroAprobacion = dr["numero_aprobacion"].ToString();
                    registro.Registro.AnoAprobacion = dr["ano_aprobacion"].ToString();
                    registro.Registro.NumeroCertificado = dr["numero_certificado"].ToString();
                    registro.Registro.Serie = dr["serie"].ToString();
                    registro.Registro.SiguienteFolio = dr["siguiente_folio"].ToString();
                    registro.Registro.EMail = dr["email"].ToString();
                    registro.Registro.KEY = dr["KEY"].ToString();
                    registro.Registro.PasswordKEY = dr["password_KEY"].ToString();
                    registro.Registro.CER = dr["CER"].ToString();
                    registro.Registro.FormatoFacturaV2 = dr["formato_factura_v2"].ToString();
                    // FormatoFacturaV3 is read from the formato_factura column, while
                    // FormatoFacturaV2 comes from formato_factura_v2.
                    registro.Registro.FormatoFacturaV3 = dr["formato_factura"].ToString();
                    registro.Registro.FormatoRemision = dr["formato_remision"].ToString();                    
                    registro.Registro.CuerpoEMailEnvioFacturas = dr["cuerpo_email_envio_facturas"].ToString();
                    // razon_social comes from the joined companias row, not from sucursales.
                    registro.Registro.RazonSocial = dr["razon_social"].ToString();
                    registro.Registro.IdUsr = dr["id_usr"].ToString();
                    // A NULL f_r or f_m makes these casts throw, and the finally block still
                    // disposes the reader.
                    registro.Registro.FR = (System.DateTime)dr["f_r"];
                    registro.Registro.FM = (System.DateTime)dr["f_m"];

                    lista.Add(registro);
                }
            }
            finally
            {
                if (dr != null)
                    dr.Dispose();
            }
            return lista;
        }

        public List<Sucursales> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }

        /// <summary>
        /// long.Parse throws for a non-numeric company id before the query is built.
        /// </summary>
        public List<Sucursales> ObtenerLista(DAConexion cnx, string idCompania)
        {
            string cmdSQL = SQLBase +
                            " and t1.id_compania = " + long.Parse(idCompania);
            return CargarLista(cnx, cmdSQL);
        }

        /// <summary>
        /// Administrators get every branch. Any other user, for example id 12, only gets branches
        /// that have a usuarios_sucursales row for user 12 with the same company and branch.
        /// </summary>
        public List<Sucursales> ObtenerListaPermitida(DAConexion cnx, string idUsuario)
        {
            string cmdSQL = SQLBase;

            // The raw string goes to the administrator check; it is parsed with long.Parse only in
            // the non-administrator branch, where a non-numeric id throws.
            if (Seguridad.EsUsuarioAdministrador(cnx, idUsuario) == false)
            {
                cmdSQL += " and exists (select 1 " +
                          "             from   usuarios_sucursales t3 " +
                          "             where  t3.id_usuario  = " + long.Parse(idUsuario) + " and " +
                          "                    t3.id_compania = t1.id_compania and " +
                          "                    t3.id_sucursal = t1.id_sucursal)";
            }

            return CargarLista(cnx, cmdSQL);
        }
    }
}
