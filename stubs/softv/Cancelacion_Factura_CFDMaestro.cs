// Stand-in for the billing program's (softv) cancellation of a master bill's invoice: it cancels the bill's link to its
// invoice in NEWSOFTV (procedure Cancela_Rel_FacturasCFD), so the bill counts as not invoiced any more.
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using softv.Entities;

namespace softv.BRL
{
    public class Cancelacion_Factura_CFDMaestro
    {
        public ResultEntity GetCancelacion_Factura_CFDMaestro(long? oClv_FacturaMaestro, string oTipo, string oMotivo)
        {
            ResultEntity result = new ResultEntity();
            using (SqlConnection conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["NEWSOFTV"].ConnectionString))
            using (SqlCommand comando = new SqlCommand("Cancela_Rel_FacturasCFD", conexion))
            {
                comando.CommandType = CommandType.StoredProcedure;
                comando.Parameters.Add("@Clv_Factura", SqlDbType.BigInt).Value = (object)oClv_FacturaMaestro ?? System.DBNull.Value;
                comando.Parameters.Add("@Tipo", SqlDbType.VarChar, 1).Value = oTipo;
                comando.Parameters.Add("@Motivo", SqlDbType.VarChar, 250).Value = oMotivo;
                SqlParameter cfd = comando.Parameters.Add("@Clv_FacturaCFD", SqlDbType.BigInt);
                cfd.Direction = ParameterDirection.Output;
                conexion.Open();
                comando.ExecuteNonQuery();
                result.IdResult = long.Parse(cfd.Value.ToString());
                result.Message = result.IdResult > 0 ? "La factura fiscal se cancelo" : "La factura no cuenta con folio fiscal";
            }
            return result;
        }
    }
}
