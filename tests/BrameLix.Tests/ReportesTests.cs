using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using BrameLix.DAL;
using BrameLix.Reportes;
using Microsoft.Reporting.WinForms;
using Xunit;

namespace BrameLix.Tests
{
    /// <summary>
    /// Tests for the report data sources and the monthly report, run against the HL database. Each
    /// test deletes its fixture rows before inserting them, so a rerun starts from the same state.
    /// </summary>
    public class ReportesTests
    {
        /// <summary>
        /// Expected data source names in order. Assert.Equal compares sequences, so reordering the
        /// list built by ListaRDS_CFD fails both CFD tests. The same list is expected whether or
        /// not the invoice has a Carta Porte.
        /// </summary>
        private static readonly string[] NombresCFD =
        {
            "BrameLixi_cfd", "BrameLixi_cfd_emisor", "BrameLixi_Pagos", "BrameLixi_asociados", "BrameLixi_asociados_dir",
            "BrameLixi_productos", "BrameLixi_aduanas", "BrameLixi_c_monedas", "BrameLixi_c_UsoCFDI", "BrameLixi_cfd_metodo_pago",
            "BrameLixi_c_FormaPago", "BrameLixi_c_RegimenFiscal", "BrameLixi_cfd_receptor", "BrameLixi_cfd_conceptos",
            "BrameLixi_cfd_datos_timbre", "BrameLixi_cfd_datos_extra", "BrameLixi_cfd_regimenes_fiscales",
            "BrameLixi_cfd_direcciones_entrega", "BrameLixi_cfd_cce", "BrameLixi_cfd_cce_mercancia", "BrameLixi_cce_descripcion",
            "BrameLixi_cfd_otros_impuestos", "BrameLixi_cfd_factoraje", "BrameLixi_cfd_plantilla", "BrameLixi_cfd_archivos",
            "BrameLixi_cfd_cp_CartaPorte", "BrameLixi_cfd_cp_Ubicaciones", "BrameLixi_cfd_cp_Mercancias", "BrameLixi_cfd_cp_TipoFigura",
            "BrameLixi_cfd_cp_Mercancia", "BrameLixi_cfd_cp_CantidadTransporta", "BrameLixi_cfd_cp_GuiaIdent", "BrameLixi_cfd_cp_Pedimentos",
            "BrameLixi_cfd_cp_Autotransporte", "BrameLixi_cfd_cp_Remolques", "BrameLixi_cfd_cp_Parte",
            "BrameLixi_cfd_impuestos_traslados", "BrameLixi_cfd_impuestos_retenciones",
        };

        /// <summary>
        /// pares alternates parameter name (without "@") and value, so its length must be even. An
        /// odd length throws on pares[i + 1]. Null values are sent as DBNull.Value because
        /// SqlClient treats a parameter whose value is null as not supplied.
        /// </summary>
        private static void Sql(DAConexion cnx, string sql, params object[] pares)
        {
            // The cast requires the DAConexion to wrap a SqlConnection.
            using (SqlCommand cmd = new SqlCommand(sql, (SqlConnection)cnx.DbConnection))
            {
                for (int i = 0; i < pares.Length; i += 2)
                    cmd.Parameters.AddWithValue("@" + pares[i], pares[i + 1] ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
        }

        private static DataTable Tabla(List<ReportDataSource> lista, string nombre)
        {
            // Single throws if the name is missing or repeated, so each lookup also checks that
            // the name is unique.
            return (DataTable)lista.Single(r => r.Name == nombre).Value;
        }

        // Moneda y cliente de prueba.
        private static void MonedaYCliente(DAConexion cnx)
        {
            // The ids 9701 are fixed, so each row is deleted first to keep the insert from hitting
            // a duplicate on reruns. 'PESOS' and 'M.N.' reappear in the expected total_con_letra
            // texts.
            Sql(cnx, "delete from monedas where id_moneda = 9701");
            Sql(cnx, "insert into monedas (id_moneda, codigo, descripcion, descripcion_cantidad_letra, es_moneda_base, id_usr, f_r, f_m) values (9701, 'MXN', 'PESOS', 'M.N.', 1, 1, @f, @f)", "f", DateTime.Now);
            Sql(cnx, "delete from asociados where id_asociado = 9701");
            Sql(cnx, "insert into asociados (id_asociado, razon_social, rfc, id_usr, f_r, f_m) values (9701, 'CLIENTE DE PRUEBA', 'AAA010101AAA', 1, @f, @f)", "f", DateTime.Now);
        }

        // Factura de prueba con receptor, dos conceptos y su IVA.
        private static void Factura(DAConexion cnx, int idCFD, decimal total)
        {
            MonedaYCliente(cnx);
            // cfd_cp_CartaPorte is cleared with the rest so an invoice id can be rebuilt with or
            // without a Carta Porte.
            foreach (string t in new[] { "cfd", "cfd_receptor", "cfd_conceptos", "cfd_impuestos_traslados", "cfd_cp_CartaPorte" })
                Sql(cnx, "delete from " + t + " where id_cfd = @id", "id", idCFD);
            // The description of this usage code is checked in the data source
            // BrameLixi_c_UsoCFDI.
            Sql(cnx, "delete from c_UsoCFDI where id_UsoCFDI = 'T97'");
            Sql(cnx, "insert into c_UsoCFDI (id_UsoCFDI, descripcion) values ('T97', 'Gastos en general')");
            Sql(cnx, "insert into cfd (id_cfd, tipo_cfd, es_nota_credito, id_compania, id_asociado, id_moneda, version, serie, folio, fecha, total, id_usr, f_r, f_m) values (@id, 1, 0, 9701, 9701, 9701, '4.0', 'A', @id, @f, @total, 1, @f, @f)",
                "id", idCFD, "f", DateTime.Now, "total", total);
            Sql(cnx, "insert into cfd_receptor (id_cfd, rfc, nombre, UsoCFDI, id_usr, f_r, f_m) values (@id, 'AAA010101AAA', 'CLIENTE DE PRUEBA', 'T97', 1, @f, @f)", "id", idCFD, "f", DateTime.Now);
            // Two concepts of 655.82 give 1311.64; 16% IVA of that is 209.86 after rounding, and
            // together they make 1521.50.
            for (int i = 1; i <= 2; i++)
                Sql(cnx, "insert into cfd_conceptos (id_cfd, id_registro_concepto, cantidad, descripcion, importe, id_usr, f_r, f_m) values (@id, @i, 1, 'Producto', 655.82, 1, @f, @f)", "id", idCFD, "i", i, "f", DateTime.Now);
            Sql(cnx, "insert into cfd_impuestos_traslados (id_cfd, id_registro_traslado, impuesto, tasa, importe, id_usr, f_r, f_m) values (@id, 1, 'IVA', 16, 209.86, 1, @f, @f)", "id", idCFD, "f", DateTime.Now);
        }

        [Fact]
        public void FuentesDeDatosDeLaFacturaConCartaPorte()
        {
            using (DAConexion cnx = new DAConexion("HL", "sa", "sa"))
            {
                // The total 1521.504 is expected as "... VEINTIÚN PESOS 50/100", so the amount in
                // words uses two decimals.
                Factura(cnx, 970101, 1521.504m);
                // Inserted after Factura, because Factura deletes the Carta Porte of this id.
                Sql(cnx, "insert into cfd_cp_CartaPorte (id_cp, id_cfd, Version, TranspInternac) values (970101, 970101, 2.0, 'No')");
                // Ubicaciones hang from id_cp, not id_cfd, so Factura does not clear them.
                Sql(cnx, "delete from cfd_cp_Ubicaciones where id_cp = 970101");
                Sql(cnx, "insert into cfd_cp_Ubicaciones (id_cp, id_ubicacion, TipoUbi, RFCRemDest) values (970101, 1, 'Origen', 'AAA010101AAA'), (970101, 2, 'Destino', 'AAA010101AAA')");

                List<ReportDataSource> lista = InicializadorRDS.ListaRDS_CFD(cnx, 970101);

                Assert.Equal(NombresCFD, lista.Select(r => r.Name));
                Assert.Equal("MIL QUINIENTOS VEINTIÚN PESOS 50/100 M.N.", Tabla(lista, "BrameLixi_cfd").Rows[0]["total_con_letra"]);
                Assert.Equal("Gastos en general", Tabla(lista, "BrameLixi_c_UsoCFDI").Rows[0]["descripcion"]);
                Assert.Equal("PESOS", Tabla(lista, "BrameLixi_c_monedas").Rows[0]["descripcion"]);
                Assert.Equal(2, Tabla(lista, "BrameLixi_cfd_conceptos").Rows.Count);
                Assert.Equal(2, Tabla(lista, "BrameLixi_cfd_cp_Ubicaciones").Rows.Count);
            }
        }

        [Fact]
        public void SinCartaPorteSusTablasVanVacias()
        {
            using (DAConexion cnx = new DAConexion("HL", "sa", "sa"))
            {
                // No Carta Porte is inserted here. The cp data sources must still be in the list,
                // each with zero rows.
                Factura(cnx, 970102, 21m);

                List<ReportDataSource> lista = InicializadorRDS.ListaRDS_CFD(cnx, 970102);

                Assert.Equal(NombresCFD, lista.Select(r => r.Name));
                Assert.Equal(1, Tabla(lista, "BrameLixi_cfd_impuestos_traslados").Rows.Count);
                // The prefix matches only the Carta Porte sources; BrameLixi_cfd_cce and the
                // others do not start with it.
                Assert.All(lista.Where(r => r.Name.StartsWith("BrameLixi_cfd_cp_")), r => Assert.Equal(0, ((DataTable)r.Value).Rows.Count));
            }
        }

        [Fact]
        public void FuentesDeDatosDeLaRemision()
        {
            using (DAConexion cnx = new DAConexion("HL", "sa", "sa"))
            {
                MonedaYCliente(cnx);
                foreach (string t in new[] { "remisiones", "remisiones_receptor", "remisiones_conceptos" })
                    Sql(cnx, "delete from " + t + " where id_remision = 970201");
                // A total of 99.999 must read "CIEN PESOS 00/100", so rounding to cents carries
                // into the whole pesos.
                Sql(cnx, "insert into remisiones (id_remision, id_compania, id_asociado, id_moneda, folio, total, fecha_remision, id_usr, f_r, f_m) values (970201, 9701, 9701, 9701, 1, 99.999, @f, 1, @f, @f)", "f", DateTime.Now);
                Sql(cnx, "insert into remisiones_receptor (id_remision, rfc, nombre, id_usr, f_r, f_m) values (970201, 'AAA010101AAA', 'CLIENTE DE PRUEBA', 1, @f, @f)", "f", DateTime.Now);
                Sql(cnx, "insert into remisiones_conceptos (id_remision, id_registro_concepto, descripcion, cantidad, importe, id_usr, f_r, f_m) values (970201, 1, 'Producto', 1, 86.2, 1, @f, @f)", "f", DateTime.Now);

                List<ReportDataSource> lista = InicializarRDSRemisiones.ListaRDS_Remisiones(cnx, 970201);

                // Remission sources use the "Remisiones_" prefix and their own casing
                // ("Otros_Impuestos"), unlike the CFD names.
                Assert.Equal(new[] { "Remisiones_remisiones", "Remisiones_remisiones_emisor", "Remisiones_remisiones_receptor", "Remisiones_remisiones_conceptos",
                    "Remisiones_remisiones_direcciones_entrega", "Remisiones_Otros_Impuestos", "Remisiones_Impuestos" }, lista.Select(r => r.Name));
                Assert.Equal("CIEN PESOS 00/100 M.N.", Tabla(lista, "Remisiones_remisiones").Rows[0]["total_con_letra"]);
                Assert.Equal("AAA010101AAA", Tabla(lista, "Remisiones_remisiones_receptor").Rows[0]["rfc"]);
                Assert.Equal(1, Tabla(lista, "Remisiones_remisiones_conceptos").Rows.Count);
            }
        }

        [Fact]
        public void ReporteMensualDeFacturas22Y20()
        {
            using (DAConexion cnx = new DAConexion("HL", "sa", "sa"))
            {
                DateTime f = DateTime.Now;
                // Child rows go before cfd, and cfd before companias, so no row is left pointing
                // at a deleted parent.
                Sql(cnx, "delete from cfd_receptor where id_cfd between 970301 and 970304");
                Sql(cnx, "delete from cfd_impuestos_traslados where id_cfd between 970301 and 970304");
                Sql(cnx, "delete from cfd_conceptos_aduanas where id_cfd between 970301 and 970304");
                Sql(cnx, "delete from cfd where id_compania = 9702");
                Sql(cnx, "delete from companias where id_compania = 9702");
                Sql(cnx, "delete from tipos_cambio where id_moneda in (9701, 9702)");
                Sql(cnx, "delete from monedas where id_moneda = 9702");
                Sql(cnx, "insert into companias (id_compania, razon_social, rfc, id_usr, f_r, f_m) values (9702, 'EMISORA', 'EMI010101AB1', 1, @f, @f)", "f", f);
                Sql(cnx, "insert into monedas (id_moneda, codigo, descripcion, descripcion_cantidad_letra, es_moneda_base, id_usr, f_r, f_m) values (9702, 'USD', 'DOLARES', 'USD', 0, 1, @f, @f)", "f", f);
                // USD changes from 17 to 17.5 on 2026-03-01. Invoice 970301 (USD 100 on
                // 2026-03-05) is expected at 1750.00 with IVA 280.00, so both amounts use the
                // latest rate dated on or before the invoice.
                Sql(cnx, "insert into tipos_cambio (id_moneda, fecha_desde, factor_conversion, id_usr, f_r, f_m) values (9701, '2026-01-01', 1, 1, @f, @f), (9702, '2026-01-01', 17, 1, @f, @f), (9702, '2026-03-01', 17.5, 1, @f, @f)", "f", f);
                object[,] facturas =
                {
                    // id, version, tipo, nota de crédito, serie, año, aprobación, fecha, total, moneda, cancelado, fecha de cancelación, rfc
                    { 970301, "2.2", 1, 0, "A", 2010, 123, new DateTime(2026, 3, 5, 10, 0, 0), 100m, 9702, 0, null, "aaa010101aaa" },
                    { 970302, "2.0", 3, 1, "B", 2009, 456, new DateTime(2026, 3, 10, 12, 0, 0), 100m, 9701, 1, new DateTime(2026, 3, 20, 12, 0, 0), "BBB010101BBB" },
                    { 970303, "3.3", 1, 0, "C", 2010, 123, new DateTime(2026, 3, 6, 9, 0, 0), 50m, 9701, 0, null, "CCC010101CCC" },
                    { 970304, "2.2", 1, 0, "C", 2010, 123, new DateTime(2026, 3, 7, 9, 0, 0), 200m, 9701, 1, new DateTime(2026, 4, 2, 9, 0, 0), "CCC010101CCC" },
                };
                for (int i = 0; i < facturas.GetLength(0); i++)
                {
                    Sql(cnx, "insert into cfd (id_cfd, version, tipo_cfd, es_nota_credito, serie, folio, ano_aprobacion, numero_aprobacion, fecha, total, id_moneda, esta_cancelado, fecha_cancelacion, id_compania, id_asociado, id_usr, f_r, f_m)" +
                        " values (@id, @v, @t, @nc, @s, @folio, @ano, @num, @fecha, @total, @m, @c, @fc, 9702, 9701, 1, @f, @f)",
                        "id", facturas[i, 0], "v", facturas[i, 1], "t", facturas[i, 2], "nc", facturas[i, 3], "s", facturas[i, 4], "folio", 11 + i, "ano", facturas[i, 5],
                        "num", facturas[i, 6], "fecha", facturas[i, 7], "total", facturas[i, 8], "m", facturas[i, 9], "c", facturas[i, 10], "fc", facturas[i, 11], "f", f);
                    Sql(cnx, "insert into cfd_receptor (id_cfd, rfc, id_usr, f_r, f_m) values (@id, @rfc, 1, @f, @f)", "id", facturas[i, 0], "rfc", facturas[i, 12], "f", f);
                }
                Sql(cnx, "insert into cfd_impuestos_traslados (id_cfd, id_registro_traslado, impuesto, tasa, importe, id_usr, f_r, f_m) values (970301, 1, 'IVA', 16, 16, 1, @f, @f), (970302, 1, 'IVA', 16, 16, 1, @f, @f), (970302, 2, 'IEPS', 8, 8, 1, @f, @f)", "f", f);
                // The customs entries are inserted out of date order. The report lists them by
                // date (123 on 03-01 before 4567 on 03-02), each number padded with zeros to 14
                // digits.
                Sql(cnx, "insert into cfd_conceptos_aduanas (id_cfd, id_registro_concepto, id_registro_aduana, numero, fecha, aduana, id_usr, f_r, f_m) values (970301, 1, 1, '4567', '2026-03-02', 'MANZANILLO', 1, @f, @f), (970301, 1, 2, '123', '2026-03-01', 'VERACRUZ', 1, @f, @f)", "f", f);

                System.IO.Directory.CreateDirectory(DAVariablesSistema.RutaArchivosReportesMensuales);
                ReporteMensual reporte = new ReporteMensual();
                string archivo;
                // The system messages are passed as the assertion text, so a failure shows why the
                // report was not generated.
                Assert.True(reporte.GenerarReporteMensual(cnx, "9702", new DateTime(2026, 3, 1), new DateTime(2026, 3, 31, 23, 59, 59), out archivo, false), reporte.MensajesSistema.ObtenerStringMensajes());

                // The file name ends with the company RFC followed by the month and year of the
                // period (032026).
                Assert.EndsWith("1EMI010101AB1032026.txt", archivo);
                Assert.Equal(new[]
                {
                    "|AAA010101AAA|A|11|2010123|05/03/2026 10:00:00|1750.00|280.00|1|I|00000000000123,00000000004567|01/03/2026,02/03/2026|VERACRUZ,MANZANILLO|",
                    "|BBB010101BBB|B|12|2009456|20/03/2026 12:00:00|100.00|16.00|0|E||||",
                    "|CCC010101CCC|C|14|2010123|07/03/2026 09:00:00|200.00|0.00|1|I||||",
                }, File.ReadAllLines(archivo).OrderBy(l => l));
            }
        }

        [Fact]
        public void ReporteMensualDeCompaniaInexistente()
        {
            using (DAConexion cnx = new DAConexion("HL", "sa", "sa"))
            {
                ReporteMensual reporte = new ReporteMensual();
                string archivo;

                // An unknown company makes the method return false, leave archivo as "" and record
                // the message checked below.
                Assert.False(reporte.GenerarReporteMensual(cnx, "979999", new DateTime(2026, 3, 1), new DateTime(2026, 3, 31), out archivo, false));
                Assert.Equal("No se pudo encontrar la información de la Compañía con Id Compania = 979999", reporte.MensajesSistema.UltimoMensaje());
                Assert.Equal("", archivo);
            }
        }
    }
}
