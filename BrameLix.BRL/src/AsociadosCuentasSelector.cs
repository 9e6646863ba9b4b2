/*
 * Reads asociados_cuentas rows into a list of AsociadosCuentas objects, one object per row. Each
 * ObtenerLista overload appends its own filter to a shared SELECT text before CargarLista executes
 * it. The file also holds a certificate policy that accepts a certificate only when no problem
 * code is reported.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    internal class AsociadosCuentasSelector
    {
        #region SQL BASE

        /// <summary>
        /// Shared SELECT with no WHERE clause, so each overload can append its own filter.
        /// </summary>
        string SQLBase
        {
            get
            {
                string cmdSQL = @" 
 select   t1.*
  from     asociados_cuentas t1 with(nolock) ";
                return cmdSQL;
            }
        }

        #endregion

        #region Seleccion de Informacion

        // Evalua un reader para extraer la informacion de las cuentas en una lista
        List<AsociadosCuentas> CargarLista(DAConexion cnx, String cmdSQL)
        {
            AsociadosCuentas  registroAsociadosCuentas;
            List<AsociadosCuentas> lista = new List<AsociadosCuentas>();
            // The reader is disposed when the loop ends or a cast throws. Exceptions are not
            // caught here and reach the caller, unlike the entity's own methods, and no ordering
            // is applied.
            using (DbDataReader reader = cnx.CrearDbDataReader(cmdSQL))
            {
                while (reader.Read())
                {
                    registroAsociadosCuentas                = new AsociadosCuentas();
                    registroAsociadosCuentas.Registro.IdAsociado = reader["id_asociado"].ToString();
                    registroAsociadosCuentas.Registro.IdCuenta = reader["id_cuenta"].ToString();
                    registroAsociadosCuentas.Registro.Descripcion = reader["descripcion"].ToString();
                    // Same bit-to-"1"/"0" conversion as AsociadosCuentas.Consultar, so both read
                    // paths give callers the same representation.
                    registroAsociadosCuentas.Registro.EsCuentaBase = (reader["es_cuenta_base"].ToString() == "True" ? "1" : "0");
                    registroAsociadosCuentas.Registro.NumeroCuenta = reader["numero_cuenta"].ToString();
                    // Set through the public property, which writes the same record field; the
                    // unboxing needs tipo_cuenta to arrive as an int.
                    registroAsociadosCuentas.TipoCuenta = (AsociadosCuentas.TiposCuenta)reader["tipo_cuenta"];
                    registroAsociadosCuentas.Registro.IdUsr = reader["id_usr"].ToString();
                    registroAsociadosCuentas.Registro.FR = (DateTime)reader["f_r"];
                    registroAsociadosCuentas.Registro.FM = (DateTime)reader["f_m"];
                    lista.Add(registroAsociadosCuentas);
                }
            }
            return lista;
        }

        // Seleccion de todos
        public List<AsociadosCuentas> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }

        // Seleccion por asociado
        public List<AsociadosCuentas> ObtenerLista(DAConexion cnx, String idAsociado)
        {
            string cmdSQL = SQLBase + " where  t1.id_asociado = " + DAUtileriasSQL.NumeroParaSQL(idAsociado);
            return CargarLista(cnx, cmdSQL);
        }

        // Seleccion por asociado y cuentas
        public List<AsociadosCuentas> ObtenerLista(DAConexion cnx, String idAsociado, String idCuenta)
        {
            // id_cuenta is unqualified, but with a single table in the FROM clause it resolves to
            // t1.
            string cmdSQL = SQLBase + " where  t1.id_asociado = " + DAUtileriasSQL.NumeroParaSQL(idAsociado) + 
                " and         id_cuenta      = " + DAUtileriasSQL.NumeroParaSQL(idCuenta);
            return CargarLista(cnx, cmdSQL);
        }
        #endregion
    }

    public class TrustAllCertificatePolicy : System.Net.ICertificatePolicy
    {
        public TrustAllCertificatePolicy() { }

        public bool CheckValidationResult(System.Net.ServicePoint sp, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Net.WebRequest req, int problem)
        {
            // Success is reported only when problem is zero, so any nonzero problem code makes the
            // check fail.
            return problem == 0;
        }
    }

}
