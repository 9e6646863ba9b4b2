namespace BrameLix.Reportes
{
    using System;
    using System.Data;
    /// <summary>
    /// DataSet tipado del reporte de la factura (InicializadorRDS): una tabla por fuente de datos del reporte. Sus columnas son las que
    /// regresa la consulta de su TableAdapter; la primera tabla declara además total y total_con_letra
    /// (esta última sólo en memoria).
    /// </summary>
    public class BrameLixi : DataSet
    {
        public class cfdDataTable : DataTable
        {
            public cfdDataTable() : base("cfd")
            {
                this.Columns.Add("total", typeof(decimal));
                this.Columns.Add("total_con_letra", typeof(string));
            }

            protected override Type GetRowType()
            {
                return typeof(cfdRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new cfdRow(builder);
            }
        }

        public class cfdRow : DataRow
        {
            internal cfdRow(DataRowBuilder builder) : base(builder)
            {
            }

            public decimal total
            {
                get { return (decimal)this["total"]; }
                set { this["total"] = value; }
            }

            public string total_con_letra
            {
                get { return this["total_con_letra"] as string; }
                set { this["total_con_letra"] = value; }
            }
        }
        public class cfd_emisorDataTable : DataTable { public cfd_emisorDataTable() : base("cfd_emisor") { } }
        public class DataTable1DataTable : DataTable { public DataTable1DataTable() : base("DataTable1") { } }
        public class asociadosDataTable : DataTable { public asociadosDataTable() : base("asociados") { } }
        public class asociados_direccionesDataTable : DataTable { public asociados_direccionesDataTable() : base("asociados_direcciones") { } }
        public class DataTable2DataTable : DataTable { public DataTable2DataTable() : base("DataTable2") { } }
        public class DataTable3DataTable : DataTable { public DataTable3DataTable() : base("DataTable3") { } }
        public class monedasDataTable : DataTable { public monedasDataTable() : base("monedas") { } }
        public class c_UsoCFDIDataTable : DataTable { public c_UsoCFDIDataTable() : base("c_UsoCFDI") { } }
        public class c_Metodos_pagoDataTable : DataTable { public c_Metodos_pagoDataTable() : base("c_Metodos_pago") { } }
        public class c_FormaPagoDataTable : DataTable { public c_FormaPagoDataTable() : base("c_FormaPago") { } }
        public class c_RegimenFiscalDataTable : DataTable { public c_RegimenFiscalDataTable() : base("c_RegimenFiscal") { } }
        public class cfd_receptorDataTable : DataTable { public cfd_receptorDataTable() : base("cfd_receptor") { } }
        public class cfd_conceptosDataTable : DataTable { public cfd_conceptosDataTable() : base("cfd_conceptos") { } }
        public class cfd_datos_timbreDataTable : DataTable { public cfd_datos_timbreDataTable() : base("cfd_datos_timbre") { } }
        public class cfd_datos_extraDataTable : DataTable { public cfd_datos_extraDataTable() : base("cfd_datos_extra") { } }
        public class cfd_regimenes_fiscalesDataTable : DataTable { public cfd_regimenes_fiscalesDataTable() : base("cfd_regimenes_fiscales") { } }
        public class cfd_direcciones_entregaDataTable : DataTable { public cfd_direcciones_entregaDataTable() : base("cfd_direcciones_entrega") { } }
        public class CFD_CCEDataTable : DataTable { public CFD_CCEDataTable() : base("CFD_CCE") { } }
        public class CFD_CCE_MercanciaDataTable : DataTable { public CFD_CCE_MercanciaDataTable() : base("CFD_CCE_Mercancia") { } }
        public class CCE_DescripcionDataTable : DataTable { public CCE_DescripcionDataTable() : base("CCE_Descripcion") { } }
        public class cfd_otros_impuestosDataTable : DataTable { public cfd_otros_impuestosDataTable() : base("cfd_otros_impuestos") { } }
        public class cfd_factorajeDataTable : DataTable { public cfd_factorajeDataTable() : base("cfd_factoraje") { } }
        public class cfd_plantillas_xsdDataTable : DataTable { public cfd_plantillas_xsdDataTable() : base("cfd_plantillas_xsd") { } }
        public class CFD_archivosDataTable : DataTable { public CFD_archivosDataTable() : base("CFD_archivos") { } }
        public class cfd_cp_CartaPorteDataTable : DataTable { public cfd_cp_CartaPorteDataTable() : base("cfd_cp_CartaPorte") { } }
        public class cfd_cp_UbicacionesDataTable : DataTable { public cfd_cp_UbicacionesDataTable() : base("cfd_cp_Ubicaciones") { } }
        public class cfd_cp_MercanciasDataTable : DataTable { public cfd_cp_MercanciasDataTable() : base("cfd_cp_Mercancias") { } }
        public class cfd_cp_TipoFiguraDataTable : DataTable { public cfd_cp_TipoFiguraDataTable() : base("cfd_cp_TipoFigura") { } }
        public class cfd_cp_MercanciaDataTable : DataTable { public cfd_cp_MercanciaDataTable() : base("cfd_cp_Mercancia") { } }
        public class cfd_cp_CantidadTransportaDataTable : DataTable { public cfd_cp_CantidadTransportaDataTable() : base("cfd_cp_CantidadTransporta") { } }
        public class cfd_cp_GuiaIdentDataTable : DataTable { public cfd_cp_GuiaIdentDataTable() : base("cfd_cp_GuiaIdent") { } }
        public class cfd_cp_PedimentosDataTable : DataTable { public cfd_cp_PedimentosDataTable() : base("cfd_cp_Pedimentos") { } }
        public class cfd_cp_AutotransporteDataTable : DataTable { public cfd_cp_AutotransporteDataTable() : base("cfd_cp_Autotransporte") { } }
        public class cfd_cp_RemolquesDataTable : DataTable { public cfd_cp_RemolquesDataTable() : base("cfd_cp_Remolques") { } }
        public class cfd_cp_ParteTranspDataTable : DataTable { public cfd_cp_ParteTranspDataTable() : base("cfd_cp_ParteTransp") { } }
        public class cfd_impuestos_trasladosDataTable : DataTable { public cfd_impuestos_trasladosDataTable() : base("cfd_impuestos_traslados") { } }
        public class cfd_impuestos_retencionesDataTable : DataTable { public cfd_impuestos_retencionesDataTable() : base("cfd_impuestos_retenciones") { } }
    }
}

namespace BrameLix.Reportes.BrameLixiTableAdapters
{
    public class cfdTableAdapter : AdaptadorTablaReporte<BrameLixi.cfdDataTable>
    {
        public cfdTableAdapter() : base("select * from cfd where id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class cfd_emisorTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_emisorDataTable>
    {
        public cfd_emisorTableAdapter() : base("select * from cfd_emisor where id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class DataTable1TableAdapter : AdaptadorTablaReporte<BrameLixi.DataTable1DataTable>
    {
        public DataTable1TableAdapter() : base("select t1.*, t2.serie, t2.folio, t2.total as total_documento, t3.uuid from cfd_pagos t1 inner join cfd t2 on t2.id_cfd = t1.id_cfd left join cfd_datos_timbre t3 on t3.id_cfd = t1.id_cfd where t1.id_cfd_generado = @id_cfd order by t1.id_cfd, t1.id_pago", "@id_cfd") { }
    }
    public class asociadosTableAdapter : AdaptadorTablaReporte<BrameLixi.asociadosDataTable>
    {
        public asociadosTableAdapter() : base("select t1.* from asociados t1 inner join cfd t2 on t2.id_asociado = t1.id_asociado where t2.id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class asociados_direccionesTableAdapter : AdaptadorTablaReporte<BrameLixi.asociados_direccionesDataTable>
    {
        public asociados_direccionesTableAdapter() : base("select t1.* from asociados_direcciones t1 inner join cfd t2 on t2.id_asociado = t1.id_asociado where t2.id_cfd = @id_cfd order by t1.id_direccion", "@id_cfd") { }
    }
    public class DataTable2TableAdapter : AdaptadorTablaReporte<BrameLixi.DataTable2DataTable>
    {
        public DataTable2TableAdapter() : base("select t1.id_cfd, t1.id_registro_concepto, t1.numero_identificacion, t1.descripcion, t3.CodigoSat, t3.ClaveUnidadSat, t3.es_importado from cfd_conceptos t1 inner join cfd t2 on t2.id_cfd = t1.id_cfd left join productos t3 on t3.id_compania = t2.id_compania and t3.numero_identificacion = t1.numero_identificacion where t1.id_cfd = @id_cfd order by t1.id_registro_concepto", "@id_cfd") { }
    }
    public class DataTable3TableAdapter : AdaptadorTablaReporte<BrameLixi.DataTable3DataTable>
    {
        public DataTable3TableAdapter() : base("select * from cfd_conceptos_aduanas where id_cfd = @id_cfd order by id_registro_concepto, id_registro_aduana", "@id_cfd") { }
    }
    public class monedasTableAdapter : AdaptadorTablaReporte<BrameLixi.monedasDataTable>
    {
        public monedasTableAdapter() : base("select t1.* from monedas t1 inner join cfd t2 on t2.id_moneda = t1.id_moneda where t2.id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class c_UsoCFDITableAdapter : AdaptadorTablaReporte<BrameLixi.c_UsoCFDIDataTable>
    {
        public c_UsoCFDITableAdapter() : base("select t1.* from c_UsoCFDI t1 inner join cfd_receptor t2 on t2.UsoCFDI = t1.id_UsoCFDI where t2.id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class c_Metodos_pagoTableAdapter : AdaptadorTablaReporte<BrameLixi.c_Metodos_pagoDataTable>
    {
        public c_Metodos_pagoTableAdapter() : base("select t1.* from CFD_Metodos_Pago t1 inner join cfd t2 on t2.metodo_de_pago = t1.clave where t2.id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class c_FormaPagoTableAdapter : AdaptadorTablaReporte<BrameLixi.c_FormaPagoDataTable>
    {
        public c_FormaPagoTableAdapter() : base("select t1.* from c_formapago t1 inner join cfd t2 on t2.forma_de_pago = t1.id_formapago where t2.id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class c_RegimenFiscalTableAdapter : AdaptadorTablaReporte<BrameLixi.c_RegimenFiscalDataTable>
    {
        public c_RegimenFiscalTableAdapter() : base("select t1.* from c_RegimenFiscal t1 inner join cfd_receptor t2 on t2.regimen_fiscal = t1.id_RegimenFiscal where t2.id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class cfd_receptorTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_receptorDataTable>
    {
        public cfd_receptorTableAdapter() : base("select * from cfd_receptor where id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class cfd_conceptosTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_conceptosDataTable>
    {
        public cfd_conceptosTableAdapter() : base("select * from cfd_conceptos where id_cfd = @id_cfd order by id_registro_concepto", "@id_cfd") { }
    }
    public class cfd_datos_timbreTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_datos_timbreDataTable>
    {
        public cfd_datos_timbreTableAdapter() : base("select * from cfd_datos_timbre where id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class cfd_datos_extraTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_datos_extraDataTable>
    {
        public cfd_datos_extraTableAdapter() : base("select * from cfd_datos_extra where id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class cfd_regimenes_fiscalesTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_regimenes_fiscalesDataTable>
    {
        public cfd_regimenes_fiscalesTableAdapter() : base("select * from cfd_regimenes_fiscales where id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class cfd_direcciones_entregaTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_direcciones_entregaDataTable>
    {
        public cfd_direcciones_entregaTableAdapter() : base("select * from cfd_direcciones_entrega where id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class CFD_CCETableAdapter : AdaptadorTablaReporte<BrameLixi.CFD_CCEDataTable>
    {
        public CFD_CCETableAdapter() : base("select * from CFD_CCE where id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class CFD_CCE_MercanciaTableAdapter : AdaptadorTablaReporte<BrameLixi.CFD_CCE_MercanciaDataTable>
    {
        public CFD_CCE_MercanciaTableAdapter() : base("select * from CFD_CCE_Mercancia where id_cfd = @id_cfd order by id_registro", "@id_cfd") { }
    }
    public class CCE_DescripcionTableAdapter : AdaptadorTablaReporte<BrameLixi.CCE_DescripcionDataTable>
    {
        public CCE_DescripcionTableAdapter() : base("select * from CCE_Descripcion where id_cfd = @id_cfd order by id_registro, id_descripcion", "@id_cfd") { }
    }
    public class cfd_otros_impuestosTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_otros_impuestosDataTable>
    {
        public cfd_otros_impuestosTableAdapter() : base("select * from cfd_otros_impuestos where id_cfd = @id_cfd order by id_registro", "@id_cfd") { }
    }
    public class cfd_factorajeTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_factorajeDataTable>
    {
        public cfd_factorajeTableAdapter() : base("select * from cfd_factoraje where id_cfd = @id_cfd order by id_registro_factoraje", "@id_cfd") { }
    }
    public class cfd_plantillas_xsdTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_plantillas_xsdDataTable>
    {
        public cfd_plantillas_xsdTableAdapter() : base("select * from cfd_plantillas_xsd where id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class CFD_archivosTableAdapter : AdaptadorTablaReporte<BrameLixi.CFD_archivosDataTable>
    {
        public CFD_archivosTableAdapter() : base("select * from CFD_archivos where id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class cfd_cp_CartaPorteTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_cp_CartaPorteDataTable>
    {
        public cfd_cp_CartaPorteTableAdapter() : base("select * from cfd_cp_CartaPorte where id_cfd = @id_cfd", "@id_cfd") { }
    }
    public class cfd_cp_UbicacionesTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_cp_UbicacionesDataTable>
    {
        public cfd_cp_UbicacionesTableAdapter() : base("select * from cfd_cp_Ubicaciones where id_cp = @id_cp order by id_ubicacion", "@id_cp") { }
    }
    public class cfd_cp_MercanciasTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_cp_MercanciasDataTable>
    {
        public cfd_cp_MercanciasTableAdapter() : base("select * from cfd_cp_Mercancias where id_cp = @id_cp", "@id_cp") { }
    }
    public class cfd_cp_TipoFiguraTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_cp_TipoFiguraDataTable>
    {
        public cfd_cp_TipoFiguraTableAdapter() : base("select * from cfd_cp_TipoFigura where id_cp = @id_cp order by id_TFigura", "@id_cp") { }
    }
    public class cfd_cp_MercanciaTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_cp_MercanciaDataTable>
    {
        public cfd_cp_MercanciaTableAdapter() : base("select * from cfd_cp_Mercancia where id_cp = @id_cp order by id_merc, id_mercancia", "@id_cp") { }
    }
    public class cfd_cp_CantidadTransportaTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_cp_CantidadTransportaDataTable>
    {
        public cfd_cp_CantidadTransportaTableAdapter() : base("select * from cfd_cp_CantidadTransporta where id_cp = @id_cp order by id_merc, id_mercancia, id_CantTransp", "@id_cp") { }
    }
    public class cfd_cp_GuiaIdentTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_cp_GuiaIdentDataTable>
    {
        public cfd_cp_GuiaIdentTableAdapter() : base("select * from cfd_cp_GuiaIdent where id_cp = @id_cp order by id_merc, id_mercancia, id_GuiaIdent", "@id_cp") { }
    }
    public class cfd_cp_PedimentosTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_cp_PedimentosDataTable>
    {
        public cfd_cp_PedimentosTableAdapter() : base("select * from cfd_cp_Pedimentos where id_cp = @id_cp order by id_merc, id_mercancia, id_Ped", "@id_cp") { }
    }
    public class cfd_cp_AutotransporteTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_cp_AutotransporteDataTable>
    {
        public cfd_cp_AutotransporteTableAdapter() : base("select * from cfd_cp_Autotransporte where id_cp = @id_cp", "@id_cp") { }
    }
    public class cfd_cp_RemolquesTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_cp_RemolquesDataTable>
    {
        public cfd_cp_RemolquesTableAdapter() : base("select * from cfd_cp_Remolques where id_cp = @id_cp", "@id_cp") { }
    }
    public class cfd_cp_ParteTranspTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_cp_ParteTranspDataTable>
    {
        public cfd_cp_ParteTranspTableAdapter() : base("select * from cfd_cp_ParteTransp where id_cp = @id_cp order by id_TFigura, id_ParteTransp", "@id_cp") { }
    }
    public class cfd_impuestos_trasladosTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_impuestos_trasladosDataTable>
    {
        public cfd_impuestos_trasladosTableAdapter() : base("select * from cfd_impuestos_traslados where id_cfd = @id_cfd order by id_registro_traslado", "@id_cfd") { }
    }
    public class cfd_impuestos_retencionesTableAdapter : AdaptadorTablaReporte<BrameLixi.cfd_impuestos_retencionesDataTable>
    {
        public cfd_impuestos_retencionesTableAdapter() : base("select * from cfd_impuestos_retenciones where id_cfd = @id_cfd order by id_registro_retencion", "@id_cfd") { }
    }
}
