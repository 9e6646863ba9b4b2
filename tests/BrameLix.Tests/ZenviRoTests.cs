using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using BrameLix.BRL;
using BrameLix.DAL;
using softv.Entities;
using Xunit;
using ZenviRo.functions;

namespace BrameLix.Tests
{
    // ZenviRo.functions called as their host (the billing program) calls them, on the demo bills of the billing stand-in
    // (stubs/softv/newsoftv_demo.sql) and its stamped test invoices behind the licence (stubs/softv/newsoftv_demo_bramelix.sql).
    [Collection("BRL")]
    public class ZenviRoTests
    {
        /// <summary>
        /// Every emission here is expected to stop at the sealing step, which records an
        /// observation starting with this text.
        /// </summary>
        private const string Sello = "No pudo encriptar con el archivo KEY";
        private static readonly string Reportes = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reportes");

        /// <summary>
        /// xUnit builds a new instance for each test, so the Reportes folder exists before any test
        /// writes or checks a PDF in it.
        /// </summary>
        public ZenviRoTests() { Directory.CreateDirectory(Reportes); }

        private static string NoGenerada(long clave, string tipo)
        {
            using (var cn = new SqlConnection(ConfigurationManager.ConnectionStrings["NEWSOFTV"].ConnectionString))
            using (var cmd = new SqlCommand("select Obs from Tbl_FacturasNoGeneradas where Clv_Factura = " + clave + " and TipoFact = '" + tipo + "' order by Id desc", cn))
            {
                cn.Open();
                return cmd.ExecuteScalar() as string;
            }
        }

        /// <summary>
        /// This packs the arguments into the object[] row that MemberData passes to a theory.
        /// </summary>
        private static object[] Caso(params object[] datos) { return datos; }

        public static IEnumerable<object[]> Emisiones()
        {
            // Each case holds the invoice key, the TipoFact letter used in
            // Tbl_FacturasNoGeneradas, the expected IdResult and the call to run.
            yield return Caso(1L, "N", 0L, (Func<ResultEntity>)(() => new Graba_Factura_Digital().GetGraba_Factura_Digital(1)));
            yield return Caso(3L, "G", 0L, (Func<ResultEntity>)(() => new Graba_Factura_DigitalGlobal().GetGraba_Factura_DigitalGlobal(3)));
            yield return Caso(4L, "M", 0L, (Func<ResultEntity>)(() => new Graba_Factura_DigitalMaestro().GetGraba_Factura_DigitalMaestrotvzac(4, 0)));
            yield return Caso(4L, "M", 0L, (Func<ResultEntity>)(() => new Graba_Factura_DigitalMaestro_Viejo().GetGraba_Factura_DigitalMaestro_Viejo(4)));
            yield return Caso(1L, "O", 0L, (Func<ResultEntity>)(() => new Graba_Factura_Nota().GetGraba_Factura_Nota(1, 0)));
            yield return Caso(3L, "T", 0L, (Func<ResultEntity>)(() => new Graba_Factura_NotaMaestro().GetGraba_Factura_NotaMaestro(3, 0)));
            // The payment receipt (pesos on a dollar invoice) records the failure but leaves the result empty.
            yield return Caso(1L, "P", null, (Func<ResultEntity>)(() => new Graba_Factura_DigitalPago().GetGraba_Factura_DigitalPago(1, 0)));
        }

        [Theory, MemberData(nameof(Emisiones))]
        public void EmisionLlegaAlSelloYRegistraElErrorDeLaLicencia(long clave, string tipo, long? idResult, Func<ResultEntity> emitir)
        {
            ResultEntity r = emitir();

            Assert.Equal(idResult, r.IdResult);
            // A message is expected only when there is an IdResult. The payment case leaves both
            // null.
            Assert.Equal(idResult == null ? null : "Error al generar la factura fiscal", r.Message);
            Assert.StartsWith(Sello, NoGenerada(clave, tipo));
        }

        [Fact]
        public void RefacturacionLlegaAlSelloYSinFacturaNuevaNoCancelaLaMaestraAnterior()
        {
            var maestro = new Graba_Factura_DigitalMaestro();
            // Invoice 9 is first related to stamped master 5. After a refacturación that produces
            // no new invoice, the assertion below requires that relation to remain.
            maestro.UPS_Inserta_Rel_FacturasCFD(9, 5, "A", "M");
            Assert.Equal(5, maestro.SP_DIMESIEXISTEFACTURADIGITAL(9, "M"));

            ResultEntity r = new Graba_Factura_DigitalMaestro_Refacturacion().GetGraba_Factura_DigitalMaestro_Refacturacion(4, 9);

            Assert.Equal(0, r.IdResult);
            Assert.StartsWith(Sello, NoGenerada(4, "M"));
            Assert.Equal(5, maestro.SP_DIMESIEXISTEFACTURADIGITAL(9, "M"));
        }

        [Fact]
        public void NotaYaTimbradaDevuelveElPdfDeSuPropioDocumento()
        {
            // This marks note 1 as already stamped. The finally block removes the row so that the
            // emission case (1, "O") still reaches the seal when it runs after this test.
            new Graba_Factura_DigitalMaestro().UPS_Inserta_Rel_FacturasCFD(1, 2, "", "O");
            try
            {
                ResultEntity r = new Graba_Factura_Nota().GetGraba_Factura_Nota(1, 0);

                Assert.Equal("La factura fiscal ya existe", r.Message);
                // The ?? "" turns a null url into the Reportes folder itself, which File.Exists
                // reports as false, so the assertion fails instead of Path.Combine throwing.
                Assert.True(File.Exists(Path.Combine(Reportes, r.urlReporte ?? "")));
            }
            finally
            {
                using (var cn = new SqlConnection(ConfigurationManager.ConnectionStrings["NEWSOFTV"].ConnectionString))
                using (var cmd = new SqlCommand("delete from Rel_FacturasCFD where Clv_Factura = 1 and Tipo = 'O'", cn))
                {
                    cn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void FacturaSinDatosFiscalesDevuelveMenosUno()
        {
            ResultEntity r = new Graba_Factura_Digital().GetGraba_Factura_Digital(2);

            Assert.Equal(-1, r.IdResult);
            Assert.Equal("El contrato no tiene datos fiscales", r.Message);
        }

        [Fact]
        public void FacturasTimbradasDeLaDemostracionSeConsultanConSusConceptos()
        {
            // Ids 1 to 6 are the stamped demo invoices. Each must load with exactly one concept.
            using (var cnx = new DAConexion("HL", "sa", "sa"))
                for (int id = 1; id <= 6; id++)
                {
                    CFD cfd = new CFD();
                    cfd.IdCFD = id.ToString();
                    Assert.True(cfd.Consultar(cnx), cfd.MensajesSistema.ObtenerStringMensajes());
                    Assert.Single(cfd.Conceptos);
                    Assert.Equal("64000", cfd.LugarExpedicion);
                }
        }

        public static IEnumerable<object[]> Impresiones()
        {
            yield return Caso((Func<ResultEntity>)(() => new Graba_Factura_Digital().GetImprimeFacturaFiscal(6, "N")));
            yield return Caso((Func<ResultEntity>)(() => new Graba_Factura_DigitalGlobal().GetImprimeFacturaFiscal(6, "N")));
            yield return Caso((Func<ResultEntity>)(() => new Graba_Factura_DigitalMaestro().GetImprimeFacturaFiscal(5)));
            yield return Caso((Func<ResultEntity>)(() => new Graba_Factura_DigitalMaestro_Viejo().GetImprimeFacturaFiscal(5)));
            yield return Caso((Func<ResultEntity>)(() => new Graba_Factura_DigitalMaestro_Refacturacion().GetImprimeFacturaFiscal(5)));
            yield return Caso((Func<ResultEntity>)(() => new Graba_Factura_DigitalPago().GetImprimeFacturaFiscalpago(2)));
            yield return Caso((Func<ResultEntity>)(() => new Graba_Factura_NotaMaestro().GetImprimeFacturaFiscalNotaMaestro(2)));
        }

        [Theory, MemberData(nameof(Impresiones))]
        public void ImpresionDejaElPdfEnReportes(Func<ResultEntity> imprimir)
        {
            ResultEntity r = imprimir();

            Assert.Equal(1, r.IdResult);
            Assert.Equal("La factura se imprimio correctamente", r.Message);
            // Only the first four bytes are checked, and they must be the PDF header.
            Assert.Equal("%PDF", new string(File.ReadAllBytes(Path.Combine(Reportes, r.urlReporte)).Take(4).Select(b => (char)b).ToArray()));
        }

        public static IEnumerable<object[]> Envios()
        {
            yield return Caso("A1", (Func<ResultEntity>)(() => new Graba_Factura_Digital().GetEnviaFacturaFiscal(6)));
            yield return Caso("A1", (Func<ResultEntity>)(() => new Graba_Factura_DigitalGlobal().GetEnviaFacturaFiscal(6)));
            yield return Caso("A4", (Func<ResultEntity>)(() => new Graba_Factura_DigitalMaestro().GetEnviaFacturaFiscal(5)));
            yield return Caso("A4", (Func<ResultEntity>)(() => new Graba_Factura_DigitalMaestro_Viejo().GetEnviaFacturaFiscal(5)));
            yield return Caso("A4", (Func<ResultEntity>)(() => new Graba_Factura_DigitalMaestro_Refacturacion().GetEnviaFacturaFiscal(5)));
            yield return Caso("A3", (Func<ResultEntity>)(() => new Graba_Factura_DigitalPago().GetEnviaFacturaFiscalpago(2)));
            yield return Caso("A2", (Func<ResultEntity>)(() => new Graba_Factura_NotaMaestro().GetEnviaNotaCreditoMaestro(2)));
        }

        [Theory, MemberData(nameof(Envios))]
        public void EnvioDejaElCorreoConXmlYPdf(string serieFolio, Func<ResultEntity> enviar)
        {
            // One second is subtracted so that a mail written in the same second the call starts
            // still passes the LastWriteTime filter below.
            DateTime inicio = DateTime.Now.AddSeconds(-1);
            DirectoryInfo raiz = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(raiz.FullName, ".run", "mail"))) raiz = raiz.Parent;

            ResultEntity r = enviar();

            Assert.Equal(1, r.IdResult);
            // The mail folder keeps messages from earlier runs and other cases, so a message
            // counts only if it is newer than inicio and its subject carries this series and
            // folio.
            string correo = new DirectoryInfo(Path.Combine(raiz.FullName, ".run", "mail")).GetFiles("*.eml").Where(f => f.LastWriteTime >= inicio)
                .Select(f => File.ReadAllText(f.FullName)).FirstOrDefault(t => t.Contains("Comprobante Fiscal Digital " + serieFolio + " de CABLE DEL NORTE"));
            Assert.NotNull(correo);
            Assert.Contains("xochitl.casas@correo.local", correo);
            Assert.Contains("CNO010101AB1_" + serieFolio + ".pdf", correo);
        }
    }
}
