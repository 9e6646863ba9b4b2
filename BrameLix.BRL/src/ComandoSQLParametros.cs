using System;
using System.Data;
using System.Data.Common;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    /// <summary>
    /// Ejecuta en el comando de la conexión (y su transacción) una instrucción con parámetros
    /// @nombre; los parámetros se dan por pares nombre, valor (null = DBNull).
    /// </summary>
    internal static class ComandoSQLParametros
    {
        /// <summary>
        /// Reads parametros as name, value pairs, so an odd count throws IndexOutOfRangeException
        /// on the last name. The command is the connection's own, so it is shared with other calls.
        /// </summary>
        private static DbCommand Preparar(DAConexion cnx, string cmdSQL, object[] parametros)
        {
            DbCommand cmd = cnx.DbCommand;
            cmd.CommandText = cmdSQL;
            // Clearing first keeps parameters from an earlier statement on the shared command out
            // of this one.
            cmd.Parameters.Clear();
            for (int i = 0; i < parametros.Length; i += 2)
            {
                DbParameter parametro = cmd.CreateParameter();
                // Callers pass names without the "@"; passing "@id" would produce "@@id".
                parametro.ParameterName = "@" + parametros[i];
                parametro.Value = parametros[i + 1] ?? DBNull.Value;
                cmd.Parameters.Add(parametro);
            }
            return cmd;
        }

        internal static int EjecutarNoConsulta(DAConexion cnx, string cmdSQL, params object[] parametros)
        {
            DbCommand cmd = Preparar(cnx, cmdSQL, parametros);
            try
            {
                return cmd.ExecuteNonQuery();
            }
            finally
            {
                // Clearing after execution, even when it throws, leaves the shared command without
                // parameters for the next caller.
                cmd.Parameters.Clear();
            }
        }

        internal static DataTable CrearDataTable(DAConexion cnx, string cmdSQL, params object[] parametros)
        {
            DbCommand cmd = Preparar(cnx, cmdSQL, parametros);
            DataTable dtDatos = new DataTable();
            try
            {
                // The reader is disposed before the finally clears the parameters, so the table is
                // fully loaded by then.
                using (DbDataReader drDatos = cmd.ExecuteReader())
                {
                    dtDatos.Load(drDatos);
                }
                return dtDatos;
            }
            finally
            {
                cmd.Parameters.Clear();
            }
        }
    }
}
