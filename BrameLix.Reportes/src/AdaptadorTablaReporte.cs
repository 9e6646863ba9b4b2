namespace BrameLix.Reportes
{
    using System.Data;
    using System.Data.SqlClient;

    /// <summary>
    /// Base de los TableAdapters de los DataSets de reportes: GetData(id) ejecuta su consulta con el
    /// parámetro de la llave en la conexión asignada y regresa la tabla tipada llena.
    /// </summary>
    public abstract class AdaptadorTablaReporte<T> where T : DataTable, new()
    {
        private readonly string consulta;
        private readonly string parametro;

        protected AdaptadorTablaReporte(string consulta, string parametro)
        {
            this.consulta = consulta;
            this.parametro = parametro;
        }

        public SqlConnection Connection { get; set; }

        public T GetData(int id)
        {
            T dtDatos = new T();
            using (SqlCommand cmd = new SqlCommand(consulta, Connection))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                cmd.Parameters.AddWithValue(parametro, id);
                da.Fill(dtDatos);
            }
            return dtDatos;
        }
    }
}
