/*
 * Sends one invoice by its id and reports the outcome as 1 or 0. It builds a connection object and
 * a CFD instance keyed by the id with company "1", then calls Consultar, GenerarArchivosXMLPDF and
 * EnviarEmail in that order. Any exception skips the remaining steps and is written to the daily
 * log through Log.
 */
using BrameLix.BRL;
using BrameLix.DAL;
using System;
using System.Configuration;
using System.Data.SqlClient;

namespace ZenviRo.functions
{
    public class EnviarFactura
    {
        private dbhandler db = new dbhandler();
        private Log log = new Log();

        private string ConnectionString = ConfigurationManager.ConnectionStrings["NEWSOFTV"].ConnectionString;

        public int? EnvioFactura(long? oClv_Factura)
        {
            int Resultado = 0;
            try
            {
                string htmlDecoded = "";
                string formatJSON = "";
                string versionCFD = "";

                DAConexion Conexion = new DAConexion("HL", DAVariablesSistema.UsuarioDefault, DAVariablesSistema.ClaveAccesoDefault);
                DAUtileriasSQL Utileria = new DAUtileriasSQL();
                CFD Factura = new CFD();
                string vRuta = "";

                // A null id becomes an empty string here, because Nullable<long>.ToString returns
                // empty when there is no value.
                Factura.IdCFD = oClv_Factura.ToString();
                Factura.IdCompania = "1";
                Factura.Consultar(Conexion);
                Factura.GenerarArchivosXMLPDF(Conexion, vRuta);
                Factura.EnviarEmail(Conexion);
                // Reached only when all three calls returned without throwing, so any failure
                // leaves the result at 0.
                Resultado = 1;
            }
            catch (Exception ex)
            {
                log.Llenalog(ex.Source.ToString() + " " + ex.Message.ToString());
            }
            return Resultado;
        }
    }
}
