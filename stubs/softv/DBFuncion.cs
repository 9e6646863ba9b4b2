// Stand-in for the billing program's (softv) helper that runs a procedure without result on its database (NEWSOFTV).
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace softv.BRL
{
    public class DBFuncion
    {
        private readonly List<SqlParameter> parametros = new List<SqlParameter>();

        public void agregarParametro(string nombre, SqlDbType tipo, long? valor)
        {
            parametros.Add(new SqlParameter(nombre, tipo) { Value = (object)valor ?? System.DBNull.Value });
        }

        public void consultaSinRetorno(string procedimiento)
        {
            using (SqlConnection conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["NEWSOFTV"].ConnectionString))
            using (SqlCommand comando = new SqlCommand(procedimiento, conexion))
            {
                comando.CommandType = CommandType.StoredProcedure;
                comando.Parameters.AddRange(parametros.ToArray());
                conexion.Open();
                comando.ExecuteNonQuery();
            }
        }
    }
}
