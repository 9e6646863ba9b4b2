namespace BrameLix.Reportes
{
    using System;
    using System.Data;
    /// <summary>
    /// DataSet tipado del reporte de la remisión (InicializarRDSRemisiones): una tabla por fuente de datos del reporte. Sus columnas son las que
    /// regresa la consulta de su TableAdapter; la primera tabla declara además total y total_con_letra
    /// (esta última sólo en memoria).
    /// </summary>
    public class Remisiones : DataSet
    {
        public class remisionesDataTable : DataTable
        {
            public remisionesDataTable() : base("remisiones")
            {
                this.Columns.Add("total", typeof(decimal));
                this.Columns.Add("total_con_letra", typeof(string));
            }

            protected override Type GetRowType()
            {
                return typeof(remisionesRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new remisionesRow(builder);
            }
        }

        public class remisionesRow : DataRow
        {
            internal remisionesRow(DataRowBuilder builder) : base(builder)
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
        public class remisiones_emisorDataTable : DataTable { public remisiones_emisorDataTable() : base("remisiones_emisor") { } }
        public class remisiones_receptorDataTable : DataTable { public remisiones_receptorDataTable() : base("remisiones_receptor") { } }
        public class remisiones_conceptosDataTable : DataTable { public remisiones_conceptosDataTable() : base("remisiones_conceptos") { } }
        public class remisiones_direcciones_entregaDataTable : DataTable { public remisiones_direcciones_entregaDataTable() : base("remisiones_direcciones_entrega") { } }
        public class remisiones_otros_impuestosDataTable : DataTable { public remisiones_otros_impuestosDataTable() : base("remisiones_otros_impuestos") { } }
        public class remisiones_impuestosDataTable : DataTable { public remisiones_impuestosDataTable() : base("remisiones_impuestos") { } }
    }
}

namespace BrameLix.Reportes.RemisionesTableAdapters
{
    public class remisionesTableAdapter : AdaptadorTablaReporte<Remisiones.remisionesDataTable>
    {
        public remisionesTableAdapter() : base("select * from remisiones where id_remision = @id_remision", "@id_remision") { }
    }
    public class remisiones_emisorTableAdapter : AdaptadorTablaReporte<Remisiones.remisiones_emisorDataTable>
    {
        public remisiones_emisorTableAdapter() : base("select * from remisiones_emisor where id_remision = @id_remision", "@id_remision") { }
    }
    public class remisiones_receptorTableAdapter : AdaptadorTablaReporte<Remisiones.remisiones_receptorDataTable>
    {
        public remisiones_receptorTableAdapter() : base("select * from remisiones_receptor where id_remision = @id_remision", "@id_remision") { }
    }
    public class remisiones_conceptosTableAdapter : AdaptadorTablaReporte<Remisiones.remisiones_conceptosDataTable>
    {
        public remisiones_conceptosTableAdapter() : base("select * from remisiones_conceptos where id_remision = @id_remision order by id_registro_concepto", "@id_remision") { }
    }
    public class remisiones_direcciones_entregaTableAdapter : AdaptadorTablaReporte<Remisiones.remisiones_direcciones_entregaDataTable>
    {
        public remisiones_direcciones_entregaTableAdapter() : base("select * from remisiones_direcciones_entrega where id_remision = @id_remision", "@id_remision") { }
    }
    public class remisiones_otros_impuestosTableAdapter : AdaptadorTablaReporte<Remisiones.remisiones_otros_impuestosDataTable>
    {
        public remisiones_otros_impuestosTableAdapter() : base("select * from remisiones_otros_impuestos where id_remision = @id_remision order by id_registro", "@id_remision") { }
    }
    public class remisiones_impuestosTableAdapter : AdaptadorTablaReporte<Remisiones.remisiones_impuestosDataTable>
    {
        public remisiones_impuestosTableAdapter() : base("select * from remisiones_impuestos where id_remision = @id_remision", "@id_remision") { }
    }
}
