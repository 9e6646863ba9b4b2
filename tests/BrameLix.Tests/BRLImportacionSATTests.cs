using System.Transactions;
using System;
using System.IO;
using System.Linq;
using BrameLix.BRL;
using BrameLix.DAL;
using Xunit;

namespace BrameLix.Tests
{
    // Lecturas anidadas en una conexión (MARS) e importación de certificados y folios del SAT por SqlBulkCopy dentro de una transacción
    // de System.Transactions que el rollback deshace; en la transacción propia de DAConexion SqlClient rechaza la copia.
    [Collection("BRL")]
    public class BRLImportacionSATTests
    {
        /// <summary>
        /// A second RFC lets the tests check whether earlier folios survive an import or come back
        /// after a rollback.
        /// </summary>
        private const string RFC = "SAT990101AB1", RFCPrevio = "SAT980101AB1";

        public BRLImportacionSATTests()
        {
            // Only the two remission ids inserted by the test are cleared.
            foreach (string tabla in new[] { "remisiones_impuestos", "remisiones_impuestos_retenidos", "remisiones_impuestos_traslados" })
                BD.Sql("delete from " + tabla + " where id_remision in (990001, 990002)");
            BD.Sql("delete from folios_sat where rfc in ('" + RFC + "', '" + RFCPrevio + "')", "delete from certificados_sat where rfc = '" + RFC + "'");
        }

        private static void FolioPrevio()
        {
            using (DAConexion cnx = BD.Cnx())
                Insertar(cnx, "folios_sat", "rfc, numero_aprobacion, ano_aprobacion, serie, folio_inicial, folio_final", RFCPrevio, 123, 2023, "Z", 1, 50);
        }

        private static void Insertar(DAConexion cnx, string tabla, string columnas, params object[] valores)
        {
            using (var cmd = cnx.DbConnection.CreateCommand())
            {
                cmd.CommandText = "insert into " + tabla + " (" + columnas + ", id_usr, f_r, f_m) values (" +
                    string.Join(", ", valores.Select((v, i) => "@p" + i)) + ", 1, @ahora, @ahora)";
                // One extra pass beyond the values adds @ahora, which both date columns share.
                for (int i = 0; i <= valores.Length; i++)
                {
                    var p = cmd.CreateParameter();
                    p.ParameterName = i < valores.Length ? "@p" + i : "@ahora";
                    p.Value = i < valores.Length ? valores[i] : DateTime.Now;
                    cmd.Parameters.Add(p);
                }
                cmd.ExecuteNonQuery();
            }
        }

        private static string Archivo(params string[] lineas)
        {
            // The same temp file is overwritten on every call, which works because the collection
            // runs these tests one at a time.
            string ruta = Path.Combine(Path.GetTempPath(), "BRLImportacionSAT.txt");
            File.WriteAllLines(ruta, lineas);
            return ruta;
        }

        [Fact]
        public void ImpuestosDeRemisionesCarganRetencionesYTrasladosPorRenglonConElLectorAbierto()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                Insertar(cnx, "remisiones_impuestos", "id_remision, total_impuestos_retenidos, total_impuestos_trasladados", 990001, 10m, 16m);
                Insertar(cnx, "remisiones_impuestos", "id_remision, total_impuestos_retenidos, total_impuestos_trasladados", 990002, 0m, 24m);
                Insertar(cnx, "remisiones_impuestos_retenidos", "id_remision, id_registro_retencion, impuesto, tasa, importe", 990001, 1, "ISR", 10m, 10m);
                Insertar(cnx, "remisiones_impuestos_traslados", "id_remision, id_registro_traslado, impuesto, tasa, importe", 990001, 1, "IVA", 16m, 16m);
                Insertar(cnx, "remisiones_impuestos_traslados", "id_remision, id_registro_traslado, impuesto, tasa, importe", 990002, 1, "IVA", 16m, 16m);
                Insertar(cnx, "remisiones_impuestos_traslados", "id_remision, id_registro_traslado, impuesto, tasa, importe", 990002, 2, "IEPS", 8m, 8m);

                // The filter keeps only the test's remissions, and ordering by id puts 990001
                // first.
                var lista = new RemisionesImpuestosSelector().ObtenerLista(cnx).Where(r => r.IdRemision.StartsWith("99000")).OrderBy(r => r.IdRemision).ToList();

                Assert.Equal(2, lista.Count);
                Assert.Equal("ISR", lista[0].Retenciones.Single().Impuesto);
                Assert.Equal("IVA", lista[0].Traslados.Single().Impuesto);
                Assert.Empty(lista[1].Retenciones);
                // The taxes come back in the order of their record numbers: IVA (1), then IEPS
                // (2).
                Assert.Equal(new[] { "IVA", "IEPS" }, lista[1].Traslados.Select(t => t.Impuesto));
            }
        }

        [Fact]
        public void CertificadosSeImportanEnLaTransaccionYElRollbackLosQuita_LineaMalFormadaSeReporta()
        {
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            string archivo = Archivo("00001000000990000001|2024-01-15 00:00:00|2028-01-15 00:00:00|" + RFC + "|A",
                                     "00001000000990000002|2024-02-01 00:00:00|2028-02-01 00:00:00|" + RFC + "|A",
                                     "00001000000990000003|no es fecha|2028-02-01 00:00:00|" + RFC + "|A");
            // The scope is created before the connection so that a connection opened in it
            // enlists. It is disposed without Complete, so everything rolls back.
            TransactionScope transaccion = new TransactionScope();
            using (DAConexion cnx = BD.Cnx())
            using (transaccion)
            {
                CertificadosSAT certificados = new CertificadosSAT();
                Assert.True(certificados.Sincronizar(cnx, archivo, false, false), certificados.MensajesSistema.ObtenerStringMensajes());
                Assert.StartsWith("Número Línea: 3, Error: ", Assert.Single(certificados.MensajesSistema.ListaMensajes).TextoMensaje);

                CertificadosSAT leidos = new CertificadosSAT();
                Assert.True(leidos.ConsultarColeccion(cnx, "", RFC, null, null, null, null, ""), leidos.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(new[] { "00001000000990000001", "00001000000990000002" }, leidos.Registros.Select(r => r.NumeroSerie));
                Assert.Equal(new DateTime(2028, 2, 1), leidos.Registros[1].FechaFinal);
            }
            // Checked after the scope is disposed, so the certificates loaded above are gone.
            Assert.Equal(0, BD.Cuenta("certificados_sat", "rfc = '" + RFC + "'"));
        }

        [Fact]
        public void FoliosReemplazanLosPreviosEnLaTransaccionYElRollbackLosRestaura()
        {
            FolioPrevio();
            string archivo = Archivo(RFC + "|990001|2024|A|1|500", RFC + "|990002|2024|B|1|100");
            TransactionScope transaccion = new TransactionScope();
            using (DAConexion cnx = BD.Cnx())
            using (transaccion)
            {
                FoliosSAT folios = new FoliosSAT();
                // The last argument set to true removes the previous folios first, as the test
                // name says, and that removal rolls back too.
                Assert.True(folios.Sincronizar(cnx, archivo, false, true), folios.MensajesSistema.ObtenerStringMensajes());
                Assert.Empty(folios.MensajesSistema.ListaMensajes);

                FoliosSAT leidos = new FoliosSAT();
                Assert.True(leidos.ConsultarColeccion(cnx), leidos.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(new[] { "A 1-500", "B 1-100" }, leidos.Registros.Select(r => r.Serie + " " + r.FolioInicial + "-" + r.FolioFinal));
            }
            Assert.Equal(0, BD.Cuenta("folios_sat", "rfc = '" + RFC + "'"));
            // The earlier folio is back because its removal was part of the rolled-back scope.
            Assert.Equal(1, BD.Cuenta("folios_sat", "rfc = '" + RFCPrevio + "'"));
        }

        [Fact]
        public void SinEliminarLaInformacionPreviaLosFoliosPreviosSeConservan()
        {
            FolioPrevio();
            TransactionScope transaccion = new TransactionScope();
            using (DAConexion cnx = BD.Cnx())
            using (transaccion)
            {
                FoliosSAT folios = new FoliosSAT();
                Assert.True(folios.Sincronizar(cnx, Archivo(RFC + "|990001|2024|A|1|500"), false, false), folios.MensajesSistema.ObtenerStringMensajes());
                // Counted on the same connection inside the scope, before the rollback.
                Assert.Equal(1, DAUtileriasSQL.NumeroRegistrosExistentes(cnx, "folios_sat", "rfc = '" + RFCPrevio + "'"));
            }
        }

        // SqlClient no deja a SqlBulkCopy sin transacción propia en una conexión con transacción local: la importación lo reporta, no carga nada y devuelve false.
        [Fact]
        public void EnTransaccionDeLaConexionLaCopiaMasivaSeRechazaYElRollbackRestauraLosFolios()
        {
            FolioPrevio();
            using (DAConexion cnx = BD.Cnx())
            {
                Assert.True(cnx.BeginTransaction());
                FoliosSAT folios = new FoliosSAT();
                Assert.False(folios.Sincronizar(cnx, Archivo(RFC + "|990001|2024|A|1|500"), false, true));
                Assert.Equal("Unexpected existing transaction.", folios.MensajesSistema.UltimoMensaje());
                // "1 = 1" counts the whole table: the previous rows were already removed in the
                // local transaction when the copy failed.
                Assert.Equal(0, DAUtileriasSQL.NumeroRegistrosExistentes(cnx, "folios_sat", "1 = 1"));
                cnx.RollbackTransaction();
                Assert.Equal(1, DAUtileriasSQL.NumeroRegistrosExistentes(cnx, "folios_sat", "rfc = '" + RFCPrevio + "'"));
            }
        }
    }
}
