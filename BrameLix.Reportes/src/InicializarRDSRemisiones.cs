/*
 * Builds the named report data sources for one delivery note in the same way as the CFD builder.
 * It looks up the note's currency, configures an amount-in-words converter, and then fills each
 * typed Remisiones table through a generated TableAdapter on the caller's SQL connection. Every
 * table is keyed by IdRemision. Only the main remisiones table is changed after loading, by
 * filling its total_con_letra column.
 */
using Microsoft.Reporting.WinForms;
using BrameLix.DAL;
using BrameLix.Reportes.RemisionesTableAdapters;
using System;
using System.Collections.Generic;

namespace BrameLix.Reportes
{
    public class InicializarRDSRemisiones
    {
        /// <summary>
        /// cnx.DbConnection must be a SqlConnection for the casts below to succeed; IdRemision is
        /// both concatenated into the currency query and passed to every GetData.
        /// </summary>
        public static List<ReportDataSource> ListaRDS_Remisiones(DAConexion cnx, int IdRemision)
        {
            DACantidadConLetra ObjCantLetraD = new DACantidadConLetra();
            // The currency id comes from the delivery note itself. A note with no currency
            // matches no currency in the lookups in the next two lines.
            string idMoneda = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select id_moneda from remisiones where id_remision = " + IdRemision);
            // Without this guard the query text would end in "id_moneda = " with nothing after it,
            // which SQL Server rejects as a syntax error; "NULL" keeps both lookups valid.
            if (string.IsNullOrWhiteSpace(idMoneda)) idMoneda = "NULL";
            string sep_decimal = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select descripcion from monedas where id_moneda = " + idMoneda);
            string catidad_con_letra = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select descripcion_cantidad_letra from monedas where id_moneda = " + idMoneda);

            // Same three converter settings as the CFD builder, applied before the loop below
            // converts any total.
            ObjCantLetraD.MascaraSalidaDecimal = "00/100";
            ObjCantLetraD.SeparadorDecimalSalida = sep_decimal;
            ObjCantLetraD.ApocoparUnoParteEntera = true;

            List<ReportDataSource> listaRDS = new List<ReportDataSource>();

            #region Remisiones
            remisionesTableAdapter adapt_remisiones = new remisionesTableAdapter();
            adapt_remisiones.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            Remisiones.remisionesDataTable dt_remisiones = adapt_remisiones.GetData(IdRemision);
            foreach (Remisiones.remisionesRow r in dt_remisiones.Rows)
            {
                // Example: a total of 980.456 rounds to 980.46, is worded and upper-cased, and
                // gets a space plus the currency's descripcion_cantidad_letra appended; the row is
                // changed only in memory.
                r.total_con_letra = ObjCantLetraD.ToCustomCardinal(Math.Round(r.total, 2)).ToUpper() + " " + catidad_con_letra;
            }
            listaRDS.Add(new ReportDataSource("Remisiones_remisiones", dt_remisiones));
            #endregion

            #region Remisiones Emisor
            remisiones_emisorTableAdapter adapt_remisiones_emisor = new remisiones_emisorTableAdapter();
            adapt_remisiones_emisor.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            Remisiones.remisiones_emisorDataTable dt_remisiones_emisor = adapt_remisiones_emisor.GetData(IdRemision);
            listaRDS.Add(new ReportDataSource("Remisiones_remisiones_emisor", dt_remisiones_emisor));
            #endregion

            #region Remisiones Receptor
            remisiones_receptorTableAdapter adapt_remisiones_receptor = new remisiones_receptorTableAdapter();
            adapt_remisiones_receptor.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            Remisiones.remisiones_receptorDataTable dt_remisiones_receptor = adapt_remisiones_receptor.GetData(IdRemision);
            listaRDS.Add(new ReportDataSource("Remisiones_remisiones_receptor", dt_remisiones_receptor));
            #endregion

            #region Remisiones Conceptos            
            remisiones_conceptosTableAdapter adapt_remisiones_conceptos = new remisiones_conceptosTableAdapter();
            adapt_remisiones_conceptos.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            Remisiones.remisiones_conceptosDataTable dt_remisiones_conceptos = adapt_remisiones_conceptos.GetData(IdRemision);
            listaRDS.Add(new ReportDataSource("Remisiones_remisiones_conceptos", dt_remisiones_conceptos));
            #endregion

            #region Remisiones Direcciones entrega
            remisiones_direcciones_entregaTableAdapter adapt_remisiones_direcciones_entrega = new remisiones_direcciones_entregaTableAdapter();
            adapt_remisiones_direcciones_entrega.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            Remisiones.remisiones_direcciones_entregaDataTable dt_remisiones_direcciones_entrega = adapt_remisiones_direcciones_entrega.GetData(IdRemision);
            listaRDS.Add(new ReportDataSource("Remisiones_remisiones_direcciones_entrega", dt_remisiones_direcciones_entrega));
            #endregion


            #region Remisiones Otros impuestos
            remisiones_otros_impuestosTableAdapter adap_otrosimp = new remisiones_otros_impuestosTableAdapter();
            adap_otrosimp.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            Remisiones.remisiones_otros_impuestosDataTable dt_otrosimp = adap_otrosimp.GetData(IdRemision);
            // These two dataset names, Remisiones_Otros_Impuestos and Remisiones_Impuestos, use
            // capitalised words unlike the other remisiones names, and the report must match them
            // exactly.
            listaRDS.Add(new ReportDataSource("Remisiones_Otros_Impuestos", dt_otrosimp));
            #endregion

            #region Remisiones Impuestos
            // The variable adapt_otros_impuestos here holds the remisiones_impuestos adapter, not
            // the other-taxes adapter loaded just above.
            remisiones_impuestosTableAdapter adapt_otros_impuestos = new remisiones_impuestosTableAdapter();
            adapt_otros_impuestos.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            Remisiones.remisiones_impuestosDataTable dt_imp = adapt_otros_impuestos.GetData(IdRemision);
            listaRDS.Add(new ReportDataSource("Remisiones_Impuestos", dt_imp));
            #endregion

            // Each region adds its table even when it has no rows, so all seven dataset names are
            // always present.
            return listaRDS;
        }
    }
}
