/*
 * Builds SELECT statements over the asociados table and turns the rows into lists of Asociados
 * objects. Each public ObtenerLista overload adds its own WHERE clause to the shared base query
 * and passes the text to CargarLista. CargarLista reads the rows through the connection's data
 * reader. For each row it also loads that associate's addresses with a further query on the same
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class AsociadosSelector
    {
        private string SQLBase
        {
            get {
                // Base query with no WHERE clause. The overloads append " where ..." to it, so it
                // must stay free of filters and ordering.
                string cmdSQL = " select " +
                                "   t1.* " +
                                " from " +
                                "   asociados t1 with(nolock) ";
                return cmdSQL;
            }
        }
        private List<Asociados> CargarLista(DAConexion cnx,
                                            string     cmdSQL)
        {
            Asociados registro;
            List<Asociados> lista = new List<Asociados>();
            // The reader stays open for the whole loop, and the address lookup inside the loop
            // sends another query through the same cnx for every row. The connection must
            // therefore accept that query while this reader is still open.
            DbDataReader dtRegistros = cnx.CrearDbDataReader(cmdSQL);
            try
            {
                while (dtRegistros.Read())
                {
                    registro = new Asociados();
                    registro.Registro.IdAsociado = dtRegistros["id_asociado"].ToString();
                    registro.Registro.ClaveAsociado = dtRegistros["clave_asociado"].ToString();
                    registro.Registro.CondicionesDePago = dtRegistros["condiciones_de_pago"].ToString();
                    // These values are cast straight from the column. A NULL or a value of another
                    // type in id_tipo_asociado, f_r or f_m throws, and the finally block still
                    // disposes the reader.
                    registro.Registro.IdTipoAsociado = (Asociados.TipoAsociado)dtRegistros["id_tipo_asociado"];
                    registro.Registro.RazonSocial = dtRegistros["razon_social"].ToString();
                    registro.Registro.RFC = dtRegistros["rfc"].ToString();
                    registro.Registro.IdMoneda = dtRegistros["id_moneda"].ToString();
                    registro.Registro.TiempoPago = dtRegistros["tiempo_de_pago"].ToString();
                    registro.Registro.PeriodoPago = dtRegistros["periodo_de_pago"].ToString();
                    registro.Registro.NumeroCuenta = dtRegistros["numero_cuenta"].ToString();
                    registro.Registro.MetodoDePago = dtRegistros["metodo_de_pago"].ToString();
                    registro.Registro.FormaPago = dtRegistros["forma_pago"].ToString();
                    registro.Registro.CER = dtRegistros["CER"].ToString();
                    registro.Registro.PrecioLista = dtRegistros["precio_lista"].ToString();
                    registro.Registro.IdUsr = dtRegistros["id_usr"].ToString();
                    registro.Registro.FR = (DateTime)dtRegistros["f_r"];
                    registro.Registro.FM = (DateTime)dtRegistros["f_m"];
                    registro.Registro.Direcciones = new AsociadosDireccionesSelector().ObtenerLista(cnx, registro.Registro.IdAsociado);
                    lista.Add(registro);
                }
            }
            finally
            {
                if (dtRegistros != null)
                    dtRegistros.Dispose();
            }
            return lista;
        }
        public List<Asociados> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }
        public List<Asociados> ObtenerLista(DAConexion cnx,
                                            string     idCompania)
        {
            string cmdSQL = SQLBase +
                            " where " +
                            "  t1.id_compania = " + DAUtileriasSQL.NumeroParaSQL(idCompania);
            return CargarLista(cnx, cmdSQL);
        }
        public List<Asociados> ObtenerLista(DAConexion cnx,
                                            string     razonSocial,
                                            string     rfc,
                                            string     claveAsociado)
        {
            // "1 = 1" lets each optional filter start with " and"; with all three arguments empty
            // the query returns every row. Each non-empty value is matched as a substring, e.g.
            // rfc "ABC" becomes like '%ABC%'.
            string cmdSQL = SQLBase +
                            " where  1 = 1 ";
            // Only string.Empty skips a filter. A null argument is not equal to it, so it is
            // concatenated into the pattern as "%%".
            if (razonSocial != string.Empty)
            {
                cmdSQL = cmdSQL + " and t1.razon_social like " + DAUtileriasSQL.CadenaParaSQL("%" + razonSocial + "%");
            }
            if (rfc != string.Empty)
            {
                cmdSQL = cmdSQL + " and t1.rfc like " + DAUtileriasSQL.CadenaParaSQL("%" + rfc + "%");
            }
            if (claveAsociado != string.Empty)
            {
                cmdSQL = cmdSQL + " and t1.clave_asociado like " + DAUtileriasSQL.CadenaParaSQL("%" + claveAsociado + "%");
            }
            return CargarLista(cnx, cmdSQL);
        }

        public List<Asociados> ObtenerLista(DAConexion cnx,
                                            Asociados.TipoAsociado tipoAsociado)
        {
            // The enum is written as its integer value, e.g. a member whose value is 2 produces
            // "where t1.id_tipo_asociado = 2".
            string cmdSQL = SQLBase +
                            " where t1.id_tipo_asociado = " + ((int)tipoAsociado).ToString();
            return CargarLista(cnx, cmdSQL);
        }
    }
}
