/*
 * Builds the named report data sources that a ReportViewer local report needs to render one CFD.
 * ListaRDS_CFD first runs three scalar queries to find the CFD's currency and its related carta
 * porte id. It then fills one typed table after another through generated TableAdapters, all
 * pointed at the caller's SQL connection. Most tables are loaded by the CFD id, while the ten
 * carta porte detail tables are loaded by the carta porte id found at the start. Each table is
 * wrapped in a ReportDataSource whose name must match a dataset in the report definition, and the
 * filled list is returned.
 */
using Microsoft.Reporting.WinForms;
using BrameLix.DAL;
using BrameLix.Reportes.BrameLixiTableAdapters;
using System;
using System.Collections.Generic;

namespace BrameLix.Reportes
{
    public class InicializadorRDS
    {
        /// <summary>
        /// cnx serves both the scalar queries and, through DbConnection, the connection every
        /// adapter uses; it must wrap a SqlConnection or each cast below throws
        /// InvalidCastException. idCFD is concatenated into the SQL text and also passed to
        /// GetData, so the same value keys every CFD-level table.
        /// </summary>
        public static List<ReportDataSource> ListaRDS_CFD(DAConexion cnx, int idCFD)
        {
            // One converter instance is configured once and reused for every row of the cfd table
            // below.
            DACantidadConLetra ObjCantLetraD = new DACantidadConLetra();
            // The currency id comes back as text and is pasted into the next two queries, so those
            // two can only run after this one returns.
            string idMoneda = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select id_moneda from cfd where id_cfd = " + idCFD);
            // The currency's descripcion value is what gets handed to the converter as
            // SeparadorDecimalSalida a few lines down.
            string sep_decimal = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select descripcion from monedas where id_moneda = " + idMoneda);
            // This descripcion_cantidad_letra text is appended after the worded total of each cfd
            // row.
            string catidad_con_letra = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select descripcion_cantidad_letra from monedas where id_moneda = " + idMoneda);


            // Read up front because the ten carta porte detail tables further down are keyed by
            // this id rather than by idCFD.
            string idCartaPorte = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select id_cp from cfd_cp_CartaPorte where id_cfd = " + idCFD);

            // All three converter settings must be in place before the cfd loop calls
            // ToCustomCardinal, since that call works with them.
            ObjCantLetraD.MascaraSalidaDecimal = "00/100";
            ObjCantLetraD.SeparadorDecimalSalida = sep_decimal;
            ObjCantLetraD.ApocoparUnoParteEntera = true;

            // Report data sources collect here in the order the regions below add them.
            List<ReportDataSource> listaRDS = new List<ReportDataSource>();

            #region CFD
            cfdTableAdapter adapt_cfd = new cfdTableAdapter();
            // Every adapter in this method receives the same connection object from cnx in this
            // way; none of them creates its own.
            adapt_cfd.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfdDataTable dt_cfd = adapt_cfd.GetData(idCFD);
            // total_con_letra is set in memory on each loaded row; nothing in this method writes
            // it back to the database, so the value exists only for the report.
            foreach (BrameLixi.cfdRow r in dt_cfd.Rows)
            {
                // Worked example: a total of 1234.567 is rounded to 1234.57, turned into words by
                // ToCustomCardinal with the settings above, upper-cased, and then a space and the
                // currency's descripcion_cantidad_letra text are appended.
                r.total_con_letra = ObjCantLetraD.ToCustomCardinal(Math.Round(r.total, 2)).ToUpper() + " " + catidad_con_letra;
            }
            // Each name given to ReportDataSource must equal a dataset name in the report
            // definition; renaming one here without changing the report leaves that dataset with
            // no data source supplied.
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd", dt_cfd));
            #endregion

            #region cfd_emisor
            cfd_emisorTableAdapter adapt_cfd_emisor = new cfd_emisorTableAdapter();
            adapt_cfd_emisor.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_emisorDataTable dt_cfd_emisor = adapt_cfd_emisor.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_emisor", dt_cfd_emisor));
            #endregion

            #region pagos
            DataTable1TableAdapter adapt_pagos = new DataTable1TableAdapter();
            adapt_pagos.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            // The generic DataTable1 adapter provides the payment rows and is published as
            // BrameLixi_Pagos.
            BrameLixi.DataTable1DataTable dt_pagos = adapt_pagos.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_Pagos", dt_pagos));
            #endregion

            #region asociados
            asociadosTableAdapter adapt_asociadoss = new asociadosTableAdapter();
            adapt_asociadoss.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.asociadosDataTable dt_asociados = adapt_asociadoss.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_asociados", dt_asociados));
            #endregion

            #region asociados_direcciones 
            asociados_direccionesTableAdapter adapt_asociados_direccioness = new asociados_direccionesTableAdapter();
            adapt_asociados_direccioness.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.asociados_direccionesDataTable dt_asociados_direccioness = adapt_asociados_direccioness.GetData(idCFD);
            // Published under the shorter name BrameLixi_asociados_dir rather than the table's own
            // name.
            listaRDS.Add(new ReportDataSource("BrameLixi_asociados_dir", dt_asociados_direccioness));
            #endregion 

            #region cfd_Productos 

            // The generic DataTable2 adapter is published as BrameLixi_productos.
            DataTable2TableAdapter adapt_cfd_Productos = new DataTable2TableAdapter();
            adapt_cfd_Productos.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.DataTable2DataTable dt_cfd_Productos = adapt_cfd_Productos.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_productos", dt_cfd_Productos));
            #endregion

            #region aduanas  
            // Likewise the generic DataTable3 adapter is published as BrameLixi_aduanas.
            DataTable3TableAdapter adapt_Aduanass = new DataTable3TableAdapter();
            adapt_Aduanass.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.DataTable3DataTable dt_Aduanass = adapt_Aduanass.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_aduanas", dt_Aduanass));
            #endregion

            #region monedas
            monedasTableAdapter adap_monedas = new monedasTableAdapter();
            adap_monedas.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            // The currency table is fetched by idCFD, like the other CFD-level tables, not by the
            // idMoneda read earlier, and it is published with a c_ prefix.
            BrameLixi.monedasDataTable dt_monedas = adap_monedas.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_c_monedas", dt_monedas));
            #endregion 

            #region c_UsoCFDI
            c_UsoCFDITableAdapter adap_UsoCFDI = new c_UsoCFDITableAdapter();
            adap_UsoCFDI.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.c_UsoCFDIDataTable dt_UsoCFDI = adap_UsoCFDI.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_c_UsoCFDI", dt_UsoCFDI));
            #endregion

            #region Metodos_pago
            c_Metodos_pagoTableAdapter adap_Metodos_pago = new c_Metodos_pagoTableAdapter();
            adap_Metodos_pago.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.c_Metodos_pagoDataTable dt_Metodos_pago = adap_Metodos_pago.GetData(idCFD);
            // The c_Metodos_pago table is published as BrameLixi_cfd_metodo_pago, so here the
            // dataset name does not follow the adapter name.
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_metodo_pago", dt_Metodos_pago));
            #endregion

            #region c_FormaPago
            c_FormaPagoTableAdapter adap_FormaPago = new c_FormaPagoTableAdapter();
            adap_FormaPago.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.c_FormaPagoDataTable dt_FormaPago = adap_FormaPago.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_c_FormaPago", dt_FormaPago));
            #endregion

            #region c_RegimenFiscal
            c_RegimenFiscalTableAdapter adap_RegimenFiscal = new c_RegimenFiscalTableAdapter();
            adap_RegimenFiscal.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.c_RegimenFiscalDataTable dt_RegimenFiscal = adap_RegimenFiscal.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_c_RegimenFiscal", dt_RegimenFiscal));
            #endregion

            #region cfd_receptor
            cfd_receptorTableAdapter adap_receptor = new cfd_receptorTableAdapter();
            adap_receptor.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_receptorDataTable dt_receptor = adap_receptor.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_receptor", dt_receptor));
            #endregion

            #region cfd_conceptos
            cfd_conceptosTableAdapter adap_conceptos = new cfd_conceptosTableAdapter();
            adap_conceptos.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_conceptosDataTable dt_conceptos = adap_conceptos.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_conceptos", dt_conceptos));
            #endregion

            #region Datos_timbre
            cfd_datos_timbreTableAdapter adap_datos_timbre = new cfd_datos_timbreTableAdapter();
            adap_datos_timbre.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_datos_timbreDataTable dt_datos_timbre = adap_datos_timbre.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_datos_timbre", dt_datos_timbre));
            #endregion

            #region DatosExtra
            cfd_datos_extraTableAdapter adap_datos_extra = new cfd_datos_extraTableAdapter();
            adap_datos_extra.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_datos_extraDataTable dt_datos_extra = adap_datos_extra.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_datos_extra", dt_datos_extra));
            #endregion

            #region RegimenFiscales
            cfd_regimenes_fiscalesTableAdapter adap_regimenes = new cfd_regimenes_fiscalesTableAdapter();
            adap_regimenes.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_regimenes_fiscalesDataTable dt_regimenes = adap_regimenes.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_regimenes_fiscales", dt_regimenes));
            #endregion

            #region DataDireccionesEntrega
            cfd_direcciones_entregaTableAdapter adapt_direcciones_entrega = new cfd_direcciones_entregaTableAdapter();
            adapt_direcciones_entrega.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_direcciones_entregaDataTable dt_direcciones_entrega = adapt_direcciones_entrega.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_direcciones_entrega", dt_direcciones_entrega));
            #endregion

            #region CFD CCE
            CFD_CCETableAdapter adapt_cfd_cce = new CFD_CCETableAdapter();
            adapt_cfd_cce.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.CFD_CCEDataTable dt_cfd_cce = adapt_cfd_cce.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_cce", dt_cfd_cce));
            #endregion

            #region CFD CCE Mercancia
            CFD_CCE_MercanciaTableAdapter adapt_cfd_cce_mercancia = new CFD_CCE_MercanciaTableAdapter();
            adapt_cfd_cce_mercancia.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.CFD_CCE_MercanciaDataTable dt_cfd_cce_mercancia = adapt_cfd_cce_mercancia.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_cce_mercancia", dt_cfd_cce_mercancia));
            #endregion

            #region CCE Descripcion
            CCE_DescripcionTableAdapter adapt_cce_descripcion = new CCE_DescripcionTableAdapter();
            adapt_cce_descripcion.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.CCE_DescripcionDataTable dt_cce_descripcion = adapt_cce_descripcion.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cce_descripcion", dt_cce_descripcion));
            #endregion

            #region cfd_otros_impuestos
            cfd_otros_impuestosTableAdapter adap_otros_impuestos = new cfd_otros_impuestosTableAdapter();
            adap_otros_impuestos.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_otros_impuestosDataTable dt_otros_impuestos = adap_otros_impuestos.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_otros_impuestos", dt_otros_impuestos));
            #endregion

            #region cfd_factoraje
            cfd_factorajeTableAdapter adap_factoraje = new cfd_factorajeTableAdapter();
            adap_factoraje.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_factorajeDataTable dt_factoraje = adap_factoraje.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_factoraje", dt_factoraje));
            #endregion

            #region cfd_plantillas_xsd
            cfd_plantillas_xsdTableAdapter adap_plantilla = new cfd_plantillas_xsdTableAdapter();
            adap_plantilla.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_plantillas_xsdDataTable dt_plantilla = adap_plantilla.GetData(idCFD);
            // Published as BrameLixi_cfd_plantilla, without the _xsd ending of its table.
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_plantilla", dt_plantilla));
            #endregion

            #region CFD_archivos
            CFD_archivosTableAdapter adap_cfd_archivos = new CFD_archivosTableAdapter();
            adap_cfd_archivos.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.CFD_archivosDataTable dt_cfd_archivos = adap_cfd_archivos.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_archivos", dt_cfd_archivos));
            #endregion

            #region cfd_cp_CartaPorte
            cfd_cp_CartaPorteTableAdapter adap_cfd_cp_CartaPorte = new cfd_cp_CartaPorteTableAdapter();
            adap_cfd_cp_CartaPorte.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            // The carta porte header table is still keyed by idCFD; only the detail tables after
            // it use idCartaPorte.
            BrameLixi.cfd_cp_CartaPorteDataTable dt_cfd_cp_CartaPorte = adap_cfd_cp_CartaPorte.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_cp_CartaPorte", dt_cfd_cp_CartaPorte));
            #endregion

            #region cfd_cp_Ubicaciones
            // An empty result from the scalar query is replaced with "0" so that int.Parse below,
            // which throws FormatException on an empty string, receives a number; any other
            // non-numeric text would still make it throw.
            if (idCartaPorte == "")
            {
                idCartaPorte = "0";
            }
            cfd_cp_UbicacionesTableAdapter adap_cfd_cp_Ubicaciones = new cfd_cp_UbicacionesTableAdapter();
            adap_cfd_cp_Ubicaciones.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            // idCartaPorte is parsed again for each of the ten detail adapters; the single guard
            // above runs before the first parse and covers them all.
            BrameLixi.cfd_cp_UbicacionesDataTable dt_cfd_cp_Ubicaciones = adap_cfd_cp_Ubicaciones.GetData(int.Parse(idCartaPorte));
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_cp_Ubicaciones", dt_cfd_cp_Ubicaciones));
            #endregion

            #region cfd_cp_Mercancias
            cfd_cp_MercanciasTableAdapter adap_cfd_cp_Mercancias = new cfd_cp_MercanciasTableAdapter();
            adap_cfd_cp_Mercancias.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_cp_MercanciasDataTable dt_cfd_cp_Mercancias = adap_cfd_cp_Mercancias.GetData(int.Parse(idCartaPorte));
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_cp_Mercancias", dt_cfd_cp_Mercancias));
            #endregion

            #region cfd_cp_TipoFigura
            cfd_cp_TipoFiguraTableAdapter adap_cfd_cp_TipoFigura = new cfd_cp_TipoFiguraTableAdapter();
            adap_cfd_cp_TipoFigura.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_cp_TipoFiguraDataTable dt_cfd_cp_TipoFigura = adap_cfd_cp_TipoFigura.GetData(int.Parse(idCartaPorte));
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_cp_TipoFigura", dt_cfd_cp_TipoFigura));
            #endregion

            #region cfd_cp_Mercancia
            cfd_cp_MercanciaTableAdapter adap_cfd_cp_Mercancia = new cfd_cp_MercanciaTableAdapter();
            adap_cfd_cp_Mercancia.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_cp_MercanciaDataTable dt_cfd_cp_Mercancia = adap_cfd_cp_Mercancia.GetData(int.Parse(idCartaPorte));
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_cp_Mercancia", dt_cfd_cp_Mercancia));
            #endregion

            #region cfd_cp_CantidadTransporta
            cfd_cp_CantidadTransportaTableAdapter adap_cfd_cp_CantidadTransporta = new cfd_cp_CantidadTransportaTableAdapter();
            adap_cfd_cp_CantidadTransporta.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_cp_CantidadTransportaDataTable dt_cfd_cp_CantidadTransporta = adap_cfd_cp_CantidadTransporta.GetData(int.Parse(idCartaPorte));
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_cp_CantidadTransporta", dt_cfd_cp_CantidadTransporta));
            #endregion

            #region cfd_cp_GuiaIdent
            cfd_cp_GuiaIdentTableAdapter adap_cfd_cp_GuiaIdent = new cfd_cp_GuiaIdentTableAdapter();
            adap_cfd_cp_GuiaIdent.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_cp_GuiaIdentDataTable dt_cfd_cp_GuiaIdent = adap_cfd_cp_GuiaIdent.GetData(int.Parse(idCartaPorte));
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_cp_GuiaIdent", dt_cfd_cp_GuiaIdent));
            #endregion

            #region cfd_cp_Pedimentos
            cfd_cp_PedimentosTableAdapter adap_cfd_cp_Pedimentos = new cfd_cp_PedimentosTableAdapter();
            adap_cfd_cp_Pedimentos.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_cp_PedimentosDataTable dt_cfd_cp_Pedimentos = adap_cfd_cp_Pedimentos.GetData(int.Parse(idCartaPorte));
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_cp_Pedimentos", dt_cfd_cp_Pedimentos));
            #endregion

            #region cfd_cp_Autotransporte
            cfd_cp_AutotransporteTableAdapter adap_cfd_cp_Autotransporte = new cfd_cp_AutotransporteTableAdapter();
            adap_cfd_cp_Autotransporte.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_cp_AutotransporteDataTable dt_cfd_cp_Autotransporte = adap_cfd_cp_Autotransporte.GetData(int.Parse(idCartaPorte));
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_cp_Autotransporte", dt_cfd_cp_Autotransporte));
            #endregion

            #region cfd_cp_Remolques
            cfd_cp_RemolquesTableAdapter adap_cfd_cp_Remolques = new cfd_cp_RemolquesTableAdapter();
            adap_cfd_cp_Remolques.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_cp_RemolquesDataTable dt_cfd_cp_Remolques = adap_cfd_cp_Remolques.GetData(int.Parse(idCartaPorte));
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_cp_Remolques", dt_cfd_cp_Remolques));
            #endregion

            #region cfd_cp_ParteTransp
            cfd_cp_ParteTranspTableAdapter adap_cfd_cp_ParteTransp = new cfd_cp_ParteTranspTableAdapter();
            adap_cfd_cp_ParteTransp.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_cp_ParteTranspDataTable dt_cfd_cp_ParteTransp = adap_cfd_cp_ParteTransp.GetData(int.Parse(idCartaPorte));
            // The dataset name is shortened to BrameLixi_cfd_cp_Parte, unlike the table it carries.
            // The report must use this exact name.
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_cp_Parte", dt_cfd_cp_ParteTransp));
            #endregion

            #region cfd_impuestos_traslados
            cfd_impuestos_trasladosTableAdapter adap_cfd_impuestos_traslados = new cfd_impuestos_trasladosTableAdapter();
            adap_cfd_impuestos_traslados.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            // The two tax tables at the end go back to idCFD as their key.
            BrameLixi.cfd_impuestos_trasladosDataTable dt_cfd_impuestos_traslados = adap_cfd_impuestos_traslados.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_impuestos_traslados", dt_cfd_impuestos_traslados));
            #endregion

            #region cfd_impuestos_retenciones
            cfd_impuestos_retencionesTableAdapter adap_cfd_impuestos_retenciones = new cfd_impuestos_retencionesTableAdapter();
            adap_cfd_impuestos_retenciones.Connection = (System.Data.SqlClient.SqlConnection)cnx.DbConnection;
            BrameLixi.cfd_impuestos_retencionesDataTable dt_cfd_impuestos_retenciones = adap_cfd_impuestos_retenciones.GetData(idCFD);
            listaRDS.Add(new ReportDataSource("BrameLixi_cfd_impuestos_retenciones", dt_cfd_impuestos_retenciones));
            #endregion



            // Every region adds its table unconditionally, so each dataset name is present in the
            // list even when its table holds no rows.
            return listaRDS;
        }
    }
}
