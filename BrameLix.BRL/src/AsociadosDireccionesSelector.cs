/*
 * Builds read-only queries on asociados_direcciones and turns every returned row into its own
 * AsociadosDirecciones, filled through its Registro. The three ObtenerLista overloads differ only
 * in the where clause appended to SQLBase: none, by asociado, or by asociado and address. Unlike
 * AsociadosDirecciones.Consultar, nothing is caught here, and an empty result gives an empty list
 * rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class AsociadosDireccionesSelector
    {
        #region Rutinas privadas

        private string SQLBase
        {
            get
            {
                string cmdSQL;

                // Same with(nolock) read as AsociadosDirecciones.Consultar but without ordering,
                // so the list order is whatever the database returns.
                cmdSQL =
                    " select   t1.* from     asociados_direcciones t1 with(nolock) ";
                        
                return cmdSQL;
            }
        }

        // Método para cargar la lista de direcciones
        private List<AsociadosDirecciones> CargarLista(DAConexion cnx, string cmdSQL)
        {
            AsociadosDirecciones dato;
            List<AsociadosDirecciones> lista = new List<AsociadosDirecciones>();
            DbDataReader dr;

            dr = cnx.CrearDbDataReader(cmdSQL);

            // The using block disposes the reader even if a cast below throws; the exception then
            // reaches the caller.
            using (dr)
            {
                while (dr.Read())
                {
                    // Each row gets a separate object with its own empty Registros list and
                    // messages; the record's DescTipoDireccion field stays null, but the object's
                    // DescTipoDireccion property computes it.
                    dato = new AsociadosDirecciones();
                    dato.Registro.IdAsociado = dr["id_asociado"].ToString();
                    dato.Registro.IdDireccion = dr["id_direccion"].ToString();
                    // Unboxing to the enum needs the column as a boxed Int32, the same rule as in
                    // AsociadosDirecciones.Consultar.
                    dato.Registro.IdTipoDireccion = (AsociadosDirecciones.TipoDireccion)dr["tipo_direccion"];
                    dato.Registro.Calle = dr["calle"].ToString();
                    dato.Registro.NumeroExterior = dr["numero_exterior"].ToString();
                    dato.Registro.NumeroInterior = dr["numero_interior"].ToString();
                    dato.Registro.EntreCalles = dr["entre_calles"].ToString();
                    dato.Registro.Colonia = dr["colonia"].ToString();
                    dato.Registro.Localidad = dr["localidad"].ToString();
                    dato.Registro.Referencia = dr["referencia"].ToString();
                    dato.Registro.Municipio = dr["municipio"].ToString();
                    dato.Registro.Estado = dr["estado"].ToString();
                    dato.Registro.Pais = dr["pais"].ToString();
                    dato.Registro.CodigoPostal = dr["codigo_postal"].ToString();
                    dato.Registro.Telefono = dr["telefono"].ToString();
                    dato.Registro.Fax = dr["fax"].ToString();
                    dato.Registro.EMail = dr["email"].ToString();
                    dato.Registro.IdUsr = dr["id_usr"].ToString();
                    dato.Registro.FR = (DateTime)dr["f_r"];
                    dato.Registro.FM = (DateTime)dr["f_m"];
                    dato.Registro.ResidenciaFiscal = dr["residencia_fiscal"].ToString();
                    dato.Registro.NumRegTrib = dr["num_reg_tributario"].ToString();
                    lista.Add(dato);
                }
            }

            return lista;
        }

        #endregion

        #region Métodos para obtener la lista de datos

        /// <summary>
        /// No filter: returns every address of every asociado.
        /// </summary>
        public List<AsociadosDirecciones> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }
       
        public List<AsociadosDirecciones> ObtenerLista(DAConexion cnx, string IdAsociado)
        {
            string cmdSQL;

            cmdSQL = SQLBase +
                     " where  t1.id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado);

            return CargarLista(cnx, cmdSQL);
        }

        public List<AsociadosDirecciones> ObtenerLista(DAConexion cnx, string idAsociado
            , string idDireccion)
        {
            string cmdSQL;

            cmdSQL = SQLBase +
                     " where  t1.id_asociado           = " + DAUtileriasSQL.NumeroParaSQL(idAsociado) +
                     " and         id_direccion = " + DAUtileriasSQL.NumeroParaSQL(idDireccion);

            return CargarLista(cnx, cmdSQL);
        }
        
        #endregion
    }
}
