/*
 * Drives invoices, payment receipts and remissions against company 950, customer 9501 and currency
 * 95. The constructor deletes child rows before their parents for those ids, then inserts the
 * company, its certificate and encrypted key made with BouncyCastle, the customer and its address,
 * the currency and the payment form. Issuing tests run Insertar until signing fails with the Seal
 * message. They then check the original string and that no rows were kept. A stamped invoice
 * written straight to the tables by GuardarTimbrada is read, rendered to XML and PDF, sent by
 * email to the local SMTP folder, and listed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using BrameLix.BRL;
using BrameLix.DAL;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace BrameLix.Tests
{
    // La factura (CFD): emisión hasta el sello (la licencia de Chilkat no se concede), y una factura timbrada
    // guardada como dato de prueba que se consulta, imprime, envía y lista. También remisiones y recibos de pago.
    [Collection("BRL")]
    public class CFDTests
    {
        /// <summary>
        /// These fixed ids let the cleanup target exactly the rows the tests create. Timbrada is
        /// the id_cfd that GuardarTimbrada inserts.
        /// </summary>
        private const int Cia = 950, Aso = 9501, Mon = 95, Timbrada = 95001;
        /// <summary>
        /// Both RFCs are inserted by the constructor and then looked for inside the generated
        /// original strings and email text.
        /// </summary>
        private const string RfcEmisor = "EKU9003173C9", RfcReceptor = "MOFY900516NL1", Uuid = "5FB2822E-396D-4725-8521-CDC4BDD20CCF";
        /// <summary>
        /// This message means signing failed. Finding it shows that every step before the seal ran,
        /// including building the original string.
        /// </summary>
        private const string Seal = "No pudo encriptar con el archivo KEY";

        // CER y KEY (PKCS#8 cifrado) de la compañía, hechos una vez.
        private static readonly Lazy<byte[][]> CerKey = new Lazy<byte[][]>(() =>
        {
            // A 2048-bit RSA pair is generated once per test run, because Lazy delays it until
            // first use and caches the result.
            var generador = new RsaKeyPairGenerator();
            generador.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair par = generador.GenerateKeyPair();
            var cert = new X509V3CertificateGenerator();
            // The serial number matches numero_certificado in the companias row inserted by the
            // constructor.
            cert.SetSerialNumber(new BigInteger("30001000000400002434"));
            cert.SetIssuerDN(new X509Name("CN=AC DE PRUEBAS"));
            cert.SetSubjectDN(new X509Name("CN=ESCUELA KEMPER URGATE SA DE CV"));
            // The certificate is valid from a day ago until four years ahead, so it is current
            // whenever the tests run.
            cert.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            cert.SetNotAfter(DateTime.UtcNow.AddYears(4));
            cert.SetPublicKey(par.Public);
            // Index 0 is the DER-encoded certificate and index 1 is the PKCS#8 encrypted private
            // key. Its password matches password_KEY in the companias row.
            return new[] { cert.Generate(new Asn1SignatureFactory("SHA256WITHRSA", par.Private)).GetEncoded(),
                PrivateKeyFactory.EncryptKey("PBEwithSHA-1and3-keyTripleDES-CBC", "12345678a".ToCharArray(), new byte[8], 2048, par.Private) };
        });

        /// <summary>
        /// A minimal RDLC layout that declares two datasets and their fields. It is stored as the
        /// company's invoice format and used when the PDF is produced.
        /// </summary>
        private const string Formato = "<Report><DataSets><DataSet Name=\"BrameLixi_cfd\"><Fields><Field Name=\"folio\"><DataField>folio</DataField></Field>" +
            "<Field Name=\"total_con_letra\"><DataField>total_con_letra</DataField></Field></Fields></DataSet>" +
            "<DataSet Name=\"BrameLixi_cfd_conceptos\"><Fields><Field Name=\"descripcion\"><DataField>descripcion</DataField></Field></Fields></DataSet></DataSets></Report>";

        private static void Sql(DAConexion cnx, string sql, params object[] pares)
        {
            using (SqlCommand cmd = new SqlCommand(sql, (SqlConnection)cnx.DbConnection))
            {
                for (int i = 0; i < pares.Length; i += 2)
                    cmd.Parameters.AddWithValue("@" + pares[i], pares[i + 1] ?? DBNull.Value);
                try { cmd.ExecuteNonQuery(); } catch (Exception ex) { throw new Exception(ex.Message + " :: " + sql, ex); }
            }
        }

        public CFDTests()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                // Child tables are cleared through a subquery on cfd, so they must go before cfd
                // itself is deleted below; otherwise the subquery would find no ids.
                foreach (string t in new[] { "cfd_datos_extra", "cfd_emisor", "cfd_receptor", "cfd_direcciones_entrega", "cfd_conceptos", "cfd_impuestos",
                    "cfd_impuestos_traslados", "cfd_regimenes_fiscales", "cfd_datos_timbre", "CFD_archivos", "cfd_pagos" })
                    Sql(cnx, "delete from " + t + " where id_cfd in (select id_cfd from cfd where id_compania = @c)", "c", Cia);
                // The same rule applies to remission children, which are removed before the
                // remisiones rows they refer to.
                foreach (string t in new[] { "remisiones_conceptos", "remisiones_emisor", "remisiones_receptor", "remisiones_direcciones_entrega",
                    "remisiones_impuestos", "remisiones_impuestos_traslados", "remisiones_cambios" })
                    Sql(cnx, "delete from " + t + " where id_remision in (select id_remision from remisiones where id_compania = @c)", "c", Cia);
                foreach (string t in new[] { "cfd", "remisiones", "companias", "companias_archivos", "sucursales", "parametros" })
                    Sql(cnx, "delete from " + t + " where id_compania = @c", "c", Cia);
                Sql(cnx, "delete from asociados where id_asociado = @a", "a", Aso);
                Sql(cnx, "delete from asociados_direcciones where id_asociado = @a", "a", Aso);
                Sql(cnx, "delete from monedas where id_moneda = @m", "m", Mon);
                Sql(cnx, "delete from c_Moneda where ID = @m", "m", Mon);
                // The payment form '01' is deleted and then inserted again at the end, so the
                // insert never collides with an existing row.
                Sql(cnx, "delete from c_formapago where id_formapago = '01'");
                // A single timestamp is shared by every seeded row's f_r and f_m.
                DateTime f = DateTime.Now;
                // Serie 'F', codigo_postal '06000' and the RFC reappear in the original-string
                // assertions. The serial number and password match the certificate and key built
                // above.
                Sql(cnx, "insert into companias (id_compania, clave_compania, razon_social, rfc, calle, numero_exterior, colonia, municipio, estado, pais, codigo_postal," +
                    " serie, numero_certificado, password_KEY, cuerpo_email_envio_facturas, id_usr, f_r, f_m) values (@c, '950', 'ESCUELA KEMPER URGATE', @rfc, 'Reforma', '10'," +
                    " 'Centro', 'Cuauhtémoc', 'CDMX', 'México', '06000', 'F', '30001000000400002434', '12345678a', 'Le enviamos su factura.', 1, @f, @f)", "c", Cia, "rfc", RfcEmisor, "f", f);
                // The KEY, CER and RDLC layout are stored as binary parameters.
                Sql(cnx, "insert into companias_archivos (id_compania, archivo_KEY, archivo_CER, archivo_formato_factura_Rdlc, id_usr, f_r, f_m) values (@c, @k, @cer, @r, 1, @f, @f)",
                    "c", Cia, "k", CerKey.Value[1], "cer", CerKey.Value[0], "r", Encoding.UTF8.GetBytes(Formato), "f", f);
                // Customer regime 616 and use G03 reappear in the invoice's original string.
                Sql(cnx, "insert into asociados (id_asociado, id_tipo_asociado, clave_asociado, razon_social, rfc, regimen_fiscal, uso_cfdi, id_moneda, id_usr, f_r, f_m)" +
                    " values (@a, 1, '9501', 'YOLANDA MORA FUENTES', @rfc, '616', 'G03', @m, 1, @f, @f)", "a", Aso, "rfc", RfcReceptor, "m", Mon, "f", f);
                // Address 1 gives the receptor postal code 72000 and the email address that
                // EnviarEmail writes to.
                Sql(cnx, "insert into asociados_direcciones (id_asociado, id_direccion, tipo_direccion, calle, numero_exterior, colonia, municipio, estado, pais, codigo_postal, email, id_usr, f_r, f_m)" +
                    " values (@a, 1, 1, 'Juárez', '5', 'Centro', 'Puebla', 'Puebla', 'México', '72000', 'cliente950@bramelix.local', 1, @f, @f)", "a", Aso, "f", f);
                Sql(cnx, "insert into monedas (id_moneda, codigo, descripcion, descripcion_cantidad_letra, es_moneda_base, id_usr, f_r, f_m) values (@m, 'MXN', 'Peso mexicano', 'M.N.', 0, 1, @f, @f)", "m", Mon, "f", f);
                // Maps currency id 95 to the code MXN in the c_Moneda catalogue.
                Sql(cnx, "insert into c_Moneda (ID, id_Moneda) values (@m, 'MXN')", "m", Mon);
                Sql(cnx, "insert into c_formapago (id_formapago, descripcion) values ('01', 'Efectivo')");
            }
        }

        // El servidor SMTP local (stubs/smtp, scripts/services.sh) guarda cada correo en .run/mail del repositorio.
        private static string CarpetaCorreos([System.Runtime.CompilerServices.CallerFilePath] string fuente = "")
        {
            // CallerFilePath supplies this source file's path at compile time. Two levels up from
            // tests/BrameLix.Tests is the repository root, and .run/mail sits under it.
            return Path.Combine(Path.GetDirectoryName(fuente), "..", "..", ".run", "mail");
        }

        /// <summary>
        /// Every concept has a unit price of 100.00, so callers pass an importe equal to cantidad ×
        /// 100. The IVA is importe × 0.16 rounded to two decimals: "200.00" gives 32.00.
        /// </summary>
        private static CFDConceptos Concepto(string descripcion, string cantidad, string importe)
        {
            return new CFDConceptos { Cantidad = cantidad, Descripcion = descripcion, ValorUnitario = "100.00", Importe = importe, Descuento = "0",
                idClaveProdServ = "81111500", idUnidadMedida = "E48", UnidadMedida = "Servicio", ObjetoImp = "02", TrasladarIVA = "1", TasaIVA = "16.00",
                TipoFactor = "Tasa", IVATRAS_Importe = (decimal.Parse(importe) * 0.16m).ToString("0.00"), RetenerIVA = "0", RetenerISR = "0", TrasladarIEPS = "0" };
        }

        /// <summary>
        /// Builds an unsaved CFDI 4.0 with two concepts. The subtotal is 100 + 200 = 300, the IVA
        /// is 16 + 32 = 48, and the total is 348, which agree with the tax totals set below.
        /// </summary>
        private static CFD Factura(DAConexion cnx)
        {
            CFD cfd = new CFD();
            // Inicializar runs first. The emitter is then loaded from company 950, and the
            // receptor from customer 9501 at address 1.
            cfd.Inicializar();
            cfd.TipoCFD = CFD.TiposCFD.CFDI;
            cfd.PrepararDatosEmisorPorId(cnx, Cia.ToString(), false);
            cfd.PrepararDatosReceptorPorId(cnx, Aso.ToString(), "1", "0");
            cfd.Timbrador = CFD.PAC.Sisteco;
            cfd.Version = "4.0";
            cfd.IdMoneda = Mon.ToString();
            cfd.FormaDePago = "01";
            cfd.MetodoDePago = "PUE";
            cfd.SubTotal = "300.00";
            cfd.Descuento = "0.00";
            // "348" has no decimals, yet the original string carries 348.00, so amounts are
            // formatted when the string is built.
            cfd.Total = "348";
            cfd.TipoDeComprobante = "I";
            cfd.Moneda = "MXN";
            cfd.UsoCFDI = "G03";
            cfd.idRegimen = "601";
            cfd.Exportacion = "01";
            cfd.EsNotaCredito = "0";
            cfd.Conceptos.Add(Concepto("Colegiatura", "1", "100.00"));
            cfd.Conceptos.Add(Concepto("Inscripción", "2", "200.00"));
            cfd.Impuestos.TotalImpuestosRetenidos = "0.00";
            cfd.Impuestos.TotalImpuestosTrasladados = "48.00";
            cfd.Impuestos.Traslados.Add(new CFDImpuestosTraslados { Impuesto = "IVA", Tasa = "16.00", Importe = "48.00", Base = "300.00", TasaOCuota = "Tasa" });
            return cfd;
        }

        /// <summary>
        /// The invoice reaches the signing step, which fails. The test checks the original string
        /// piece by piece and that neither cfd nor its concepts were kept.
        /// </summary>
        [Fact]
        public void FacturaConDosConceptosEIVALlegaAlSelloYNoGrabaNada()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                CFD cfd = Factura(cnx);

                Assert.False(cfd.Insertar(cnx, true, false, false));

                Assert.Contains(Seal, cfd.MensajesSistema.ObtenerStringMensajes());
                // The original string begins with version 4.0, serie F and folio 1. No cfd rows
                // exist for the company, so the folio is 1.
                Assert.StartsWith("||4.0|F|1|", cfd.Registro.CadenaOriginal);
                Assert.Contains("|348.00|I|01|PUE|06000|" + RfcEmisor + "|ESCUELA KEMPER URGATE|601|" + RfcReceptor + "|YOLANDA MORA FUENTES|72000|616|G03|", cfd.Registro.CadenaOriginal);
                // The string ends with the tax summary: base 300.00, tax 002, factor Tasa, rate
                // 16.00 written as 0.160000, and amount 48.00.
                Assert.EndsWith("|300.00|002|Tasa|0.160000|48.00||", cfd.Registro.CadenaOriginal);
                Assert.Equal(0, BD.Cuenta("cfd", "id_compania = " + Cia));
                // No concept rows remain for the id the failed insert used.
                Assert.Equal(0, BD.Cuenta("cfd_conceptos", "id_cfd = " + cfd.IdCFD));
            }
        }

        /// <summary>
        /// With an empty receptor, validation fails before the original string is built. So no seal
        /// message appears and the string stays empty.
        /// </summary>
        [Fact]
        public void SinRFCDelReceptorSeRechazaAntesDeConstruir()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                CFD cfd = Factura(cnx);
                cfd.Receptor = new CFDReceptor();

                Assert.False(cfd.Insertar(cnx, true, false, false));

                string mensajes = cfd.MensajesSistema.ObtenerStringMensajes();
                Assert.Contains("Debe especificar el RFC del Receptor", mensajes);
                Assert.DoesNotContain(Seal, mensajes);
                Assert.Equal("", cfd.Registro.CadenaOriginal);
                Assert.Equal(0, BD.Cuenta("cfd", "id_compania = " + Cia));
            }
        }

        // Factura timbrada guardada como dato de prueba (detrás de la licencia no se puede emitir una).
        private static void GuardarTimbrada(DAConexion cnx)
        {
            // Writes a stamped invoice, serie F folio 7 for 348, together with its emitter,
            // receptor, concepts, taxes, stamp data and XML file, all in one timestamp.
            DateTime f = DateTime.Now;
            // The stored XML has no stamp element. The later assertion that finds
            // TimbreFiscalDigital therefore shows the regenerated XML takes the stamp from
            // cfd_datos_timbre.
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><cfdi:Comprobante xmlns:cfdi=\"http://www.sat.gob.mx/cfd/4\" Version=\"4.0\" Serie=\"F\" Folio=\"7\"" +
                " Total=\"348.00\" TipoDeComprobante=\"I\" Sello=\"c2VsbG8=\"><cfdi:Emisor Rfc=\"" + RfcEmisor + "\" /><cfdi:Receptor Rfc=\"" + RfcReceptor + "\" /></cfdi:Comprobante>";
            // The invoice is marked stamped and not cancelled, with saldo_pendiente equal to the
            // full 348.
            Sql(cnx, "insert into cfd (id_cfd, tipo_cfd, es_nota_credito, id_compania, id_asociado, id_moneda, version, serie, folio, fecha, cadena_original, sello," +
                " numero_certificado, sub_total, descuento, total, metodo_de_pago, forma_de_pago, tipo_de_comprobante, pago_en_parcialidades, esta_cancelado, esta_timbrado," +
                " saldo_pendiente, timbre_id, lugar_expedicion, regimen_fiscal, id_UsoCFDI, Moneda, Exportacion, id_usr, f_r, f_m) values (@id, 1, 0, @c, @a, @m, '4.0', 'F', 7, @f," +
                " '||4.0|F|7||', 'c2VsbG8=', '30001000000400002434', 300, 0, 348, 'PUE', '01', 'I', 0, 0, 1, 348, 'REF1', '06000', '601', 'G03', 'MXN', '01', 1, @f, @f)",
                "id", Timbrada, "c", Cia, "a", Aso, "m", Mon, "f", f);
            Sql(cnx, "insert into cfd_datos_extra (id_cfd) values (@id)", "id", Timbrada);
            Sql(cnx, "insert into cfd_emisor (id_cfd, rfc, nombre, calle, municipio, estado, pais, codigo_postal, id_usr, f_r, f_m) values (@id, @rfc, 'ESCUELA KEMPER URGATE'," +
                " 'Reforma', 'Cuauhtémoc', 'CDMX', 'México', '06000', 1, @f, @f)", "id", Timbrada, "rfc", RfcEmisor, "f", f);
            Sql(cnx, "insert into cfd_receptor (id_cfd, rfc, nombre, calle, municipio, estado, pais, codigo_postal, regimen_fiscal, UsoCFDI, id_usr, f_r, f_m) values (@id, @rfc," +
                " 'YOLANDA MORA FUENTES', 'Juárez', 'Puebla', 'Puebla', 'México', '72000', '616', 'G03', 1, @f, @f)", "id", Timbrada, "rfc", RfcReceptor, "f", f);
            // For i = 1 and 2, the quantity is i, the amount is 100·i and the IVA is 16·i. This
            // gives 100/16 and 200/32, the same as Factura.
            for (int i = 1; i <= 2; i++)
                Sql(cnx, "insert into cfd_conceptos (id_cfd, id_registro_concepto, cantidad, descripcion, valor_unitario, importe, descuento, trasladar_iva, tasa_iva, importe_ivatras," +
                    " id_ClaveProdServ, id_unidad_medida, ObjetoImp, id_usr, f_r, f_m) values (@id, @i, @i, @d, 100, @imp, 0, 1, 16, @iva, '81111500', 'E48', '02', 1, @f, @f)",
                    "id", Timbrada, "i", i, "d", i == 1 ? "Colegiatura" : "Inscripción", "imp", 100m * i, "iva", 16m * i, "f", f);
            Sql(cnx, "insert into cfd_impuestos (id_cfd, total_impuestos_retenidos, total_impuestos_trasladados, id_usr, f_r, f_m) values (@id, 0, 48, 1, @f, @f)", "id", Timbrada, "f", f);
            Sql(cnx, "insert into cfd_datos_timbre (id_cfd, uuid, sello_sat, fecha_timbrado, version_timbre, imagen_QR, numero_certificado_sat, id_usr, f_r, f_m)" +
                " values (@id, @uuid, 'U2VsbG9TQVQ=', @f, '1.1', @qr, '30001000000500003456', 1, @f, @f)", "id", Timbrada, "uuid", Uuid, "qr", new byte[] { 1, 2, 3 }, "f", f);
            // Only the XML file is stored, so the PDF checked later must be produced by
            // GenerarArchivosXMLPDF.
            Sql(cnx, "insert into CFD_archivos (id_cfd, archivo_XML, id_usr, f_r, f_m) values (@id, @x, 1, @f, @f)", "id", Timbrada, "x", Encoding.UTF8.GetBytes(xml), "f", f);
        }

        /// <summary>
        /// Consultar loads the stamped invoice with its related records. The XML and PDF are then
        /// generated, the email lands in the mail folder, and the invoice is listed by id, first as
        /// an invoice and then as a payment receipt.
        /// </summary>
        [Fact]
        public void FacturaTimbradaSeConsultaImprimeEnviaYLista()
        {
            string correos = CarpetaCorreos();
            using (DAConexion cnx = BD.Cnx())
            {
                GuardarTimbrada(cnx);
                CFD cfd = new CFD();
                cfd.IdCFD = Timbrada.ToString();
                // IdCompania is deliberately wrong. The next assertion shows Consultar replaces it
                // with 950 from the stored row.
                cfd.IdCompania = "1";
                Assert.True(cfd.Consultar(cnx), cfd.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(Cia.ToString(), cfd.IdCompania);
                // Moneda reads back as the currency description from monedas, not the code 'MXN'
                // stored on the cfd row.
                Assert.Equal("Peso mexicano", cfd.Moneda);
                Assert.Equal(RfcReceptor, cfd.Receptor.RFC);
                Assert.Equal(2, cfd.Conceptos.Count);
                Assert.Equal(Uuid, cfd.Timbre.UUID);
                Assert.Equal("06000", cfd.LugarExpedicion);

                cfd.GenerarArchivosXMLPDF(cnx, "");
                CFDArchivos archivos = new CFDArchivos { IdCFD = cfd.IdCFD };
                archivos.Consultar(cnx);
                string xml = Encoding.UTF8.GetString(archivos.ArchivoXML);
                Assert.Contains("tfd:TimbreFiscalDigital", xml);
                Assert.Contains("UUID=\"" + Uuid + "\"", xml);
                // A generated PDF starts with the ASCII signature "%PDF".
                Assert.Equal("%PDF", Encoding.ASCII.GetString(archivos.ArchivoPDF, 0, 4));

                // The window starts one second early to tolerate file timestamp resolution. Only
                // mail written from then on is considered, and exactly one of those files must be
                // addressed to the customer.
                DateTime antes = DateTime.Now.AddSeconds(-1);
                cfd.EnviarEmail(cnx);
                string correo = Directory.GetFiles(correos, "*.eml").Where(a => File.GetLastWriteTime(a) >= antes)
                    .Select(File.ReadAllText).Single(t => t.Contains("cliente950@bramelix.local"));
                // The attachments are named from the emitter RFC, the serie and the folio: F and 7
                // give _F7.
                Assert.Contains(RfcEmisor + "_F7.xml", correo);
                Assert.Contains(RfcEmisor + "_F7.pdf", correo);

                CFD listado = Assert.Single(new CFDSelector().ObtenerLista(cnx, true, true, false, false, false, true, true, Timbrada.ToString(), CFDSelector.TipoAfectacion.Base));
                Assert.Equal(Timbrada.ToString(), listado.IdCFD);
                Assert.Equal(RfcReceptor, listado.Receptor.RFC);

                // Guardada como recibo de pago se lista con la consulta de pagos, que no trae forma de pago ni cadenas.
                Sql(cnx, "update cfd set tipo_cfd = 3 where id_cfd = @id", "id", Timbrada);
                // With tipo_cfd set to 3, the Pagos listing finds the row, and FormaDePago comes
                // back empty.
                CFD pago = Assert.Single(new CFDSelector().ObtenerLista(cnx, false, false, false, false, false, false, false, Timbrada.ToString(), CFDSelector.TipoAfectacion.Pagos));
                Assert.Equal("", pago.FormaDePago);
            }
        }

        /// <summary>
        /// Consultar with no IdCFD returns false. Generating files for an id that has no row throws
        /// instead of returning false.
        /// </summary>
        [Fact]
        public void FacturaSinArchivosNoSeImprime_NiConsultaUnIdVacio()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                CFD cfd = new CFD();
                Assert.False(cfd.Consultar(cnx));
                cfd.IdCFD = "95099";
                Exception ex = Assert.ThrowsAny<Exception>(() => cfd.GenerarArchivosXMLPDF(cnx, ""));
                // The exception message includes the missing id.
                Assert.Contains("No existe el CFD 95099", ex.Message);
            }
        }

        /// <summary>
        /// A receipt paying the stamped invoice's full 348 is built with its payment complement and
        /// reaches signing. The original string must carry the related document, and nothing may be
        /// saved.
        /// </summary>
        [Fact]
        public void ReciboDePagoLlegaAlSelloConSuComplemento()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                GuardarTimbrada(cnx);
                CFD pagada = new CFD();
                pagada.IdCFD = Timbrada.ToString();
                // The stamped invoice is loaded so its serie, folio, payment method and place of
                // issue can be copied into the receipt.
                pagada.Consultar(cnx);

                CFD recibo = new CFD();
                recibo.Inicializar();
                recibo.TipoCFD = CFD.TiposCFD.CFDiPagos;
                recibo.PrepararDatosEmisorPorId(cnx, Cia.ToString(), true);
                recibo.PrepararDatosReceptorPorId(cnx, Aso.ToString(), "1", "0");
                // The whole balance is paid at once: SaldoAnterior 348.00 − MontoPago 348.00 =
                // SaldoNuevo 0.00.
                CFDPagos pago = new CFDPagos { Descripcion = "Pago", TipoPago = "01", idMoneda = "MXN", TipoCambio = "1", MontoTotalOriginal = "348.00",
                    FechaTransaccion = DateTime.Now, Version = "2.0", MontoPago = "348.00" };
                pago.DoctoRel.Add(new CFDPagosComplemento { IDCFD = pagada.IdCFD, IdDocumento = Uuid, Serie = pagada.Serie, Folio = pagada.Folio, MonedaDR = "MXN", TipoCambioDR = "1",
                    MetodoPagoDR = pagada.MetodoDePago, SaldoAnterior = "348.00", SaldoNuevo = "0.00", MontoPagoDR = "348.00", NumParcialidad = "1", MontoOriginal = "348.00", ObjetoImpDR = "01" });
                // The receipt's id is reserved ahead of time so pago.IdCFDGenerado can point to it
                // before Insertar runs.
                recibo.IdCFD = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_cfd", "cfd").ToString();
                pago.IdCFDGenerado = recibo.IdCFD;
                recibo.Pagos.Add(pago);
                recibo.Version = "4.0";
                recibo.IdMoneda = Mon.ToString();
                recibo.SubTotal = "0.00";
                recibo.Total = "0.00";
                // These are the values the CFDI payment rules require: type P, currency XXX, use
                // CP01, and zero subtotal and total.
                recibo.TipoDeComprobante = "P";
                recibo.Moneda = "XXX";
                recibo.UsoCFDI = "CP01";
                recibo.EsNotaCredito = "2";
                recibo.LugarExpedicion = pagada.LugarExpedicion;
                // The payment's complement XML becomes the template that Insertar puts into the
                // receipt.
                recibo.Complemento.XMLPlantilla = pago.ObtenerXMLCFDi().OuterXml;
                recibo.Complemento.IdPlantillaXSD = "0";
                recibo.Conceptos.Add(new CFDConceptos { idClaveProdServ = "84111506", Cantidad = "1", idUnidadMedida = "ACT", Descripcion = "Pago", ValorUnitario = "0", Importe = "0", ObjetoImp = "01" });
                recibo.idRegimen = "601";

                Assert.False(recibo.Insertar(cnx, true, true, false));

                Assert.Contains(Seal, recibo.MensajesSistema.ObtenerStringMensajes());
                // In this part of the string, the subtotal and total appear as "0" without
                // decimals.
                Assert.Contains("|0|XXX|0|P|01|06000|", recibo.Registro.CadenaOriginal);
                Assert.Contains("|CP01|84111506|1|ACT|Pago|0.00|0.00|01|2.0|", recibo.Registro.CadenaOriginal);
                // The string ends with the related document: UUID, folio 7, MXN, equivalence 1,
                // instalment 1, previous balance 348.00, paid 348.00, new balance 0.00, and
                // ObjetoImpDR 01.
                Assert.EndsWith("|" + Uuid + "|7|MXN|1|1|348.00|348.00|0.00|01||", recibo.Registro.CadenaOriginal);
                Assert.Equal(0, BD.Cuenta("cfd_pagos", "id_cfd_generado = " + recibo.IdCFD));
                // One cfd row remains for the company, the stamped invoice, so the receipt was not
                // kept.
                Assert.Equal(1, BD.Cuenta("cfd", "id_compania = " + Cia));
            }
        }

        /// <summary>
        /// Cancelling a payment inside the caller's rolled-back transaction changes nothing, while
        /// cancelling outside one restores the balance. A partial payment stops at the seal, and
        /// payment totals are stored.
        /// </summary>
        [Fact]
        public void PagoCanceladoRestauraElSaldo_ParcialidadLlegaAlSello_TotalesDelPagoPorTasa()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                GuardarTimbrada(cnx);
                // Previous balance 348 − payment 100 = 248, and that is the state before
                // cancelling.
                Sql(cnx, "update cfd set saldo_pendiente = 248 where id_cfd = @id", "id", Timbrada);
                Sql(cnx, "insert into cfd_pagos (id_cfd, id_pago, monto, saldo_anterior, saldo_nuevo, esta_cancelado, id_usr, f_r, f_m) values (@id, 1, 100, 348, 248, 0, 1, @f, @f)",
                    "id", Timbrada, "f", DateTime.Now);
                CFDPagos pago = new CFDPagos { IdCFD = Timbrada.ToString(), IdPago = "1", MontoPago = "100", SaldoAnterior = "348", SaldoNuevo = "248", Descripcion = "Pago duplicado" };
                // The transaction is opened by the test. After the rollback the balance is still
                // 248, so Cancelar works inside the caller's transaction and does not commit on
                // its own.
                cnx.BeginTransaction();
                Assert.True(pago.Cancelar(cnx), pago.MensajesSistema.ObtenerStringMensajes());
                cnx.RollbackTransaction();
                Assert.Equal(248m, decimal.Parse(BD.Valor("select saldo_pendiente from cfd where id_cfd = " + Timbrada)));
                // Without an open transaction the change persists: 248 + 100 = 348, and the
                // payment is flagged as cancelled.
                Assert.True(pago.Cancelar(cnx), pago.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(348m, decimal.Parse(BD.Valor("select saldo_pendiente from cfd where id_cfd = " + Timbrada)));
                Assert.Equal("1", BD.Valor("select esta_cancelado from cfd_pagos where id_cfd = " + Timbrada));
                CFDPagos sinFactura = new CFDPagos { IdCFD = "", IdPago = "1", MontoPago = "100", SaldoAnterior = "348", SaldoNuevo = "248", Descripcion = "x" };
                // An empty IdCFD makes Cancelar return false.
                Assert.False(sinFactura.Cancelar(cnx));

                CFDPagos parcialidad = new CFDPagos { IdCFD = Timbrada.ToString(), MontoPago = "116", TipoPago = "Efectivo", Descripcion = "Parcialidad 1" };
                // The receipt for a partial payment of 116 is built up to signing. The count of
                // one cfd row shows no receipt was kept.
                Assert.False(parcialidad.GenerarPagoParcial(cnx));
                Assert.Contains(Seal, parcialidad.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(1, BD.Cuenta("cfd", "id_compania = " + Cia));

                // The old totals row is deleted first so that Insertar does not collide with a
                // previous run.
                BD.Sql("delete from cfd_pagos_totales where id_cfd_generado = " + Timbrada);
                CFDPagosTotales totales = new CFDPagosTotales { Id_cfd_generado = Timbrada.ToString(), TotalTrasladosBaseIVA0 = "50", MontoTotalPagos = "50" };
                Assert.True(totales.Insertar(cnx));
                Assert.Equal(50m, decimal.Parse(BD.Valor("select TotalTrasladosBaseIVA0 from cfd_pagos_totales where id_cfd_generado = " + Timbrada)));
            }
        }

        /// <summary>
        /// For an exempt IEPS transfer with no rate and no amount, the complement XML keeps the
        /// base and the factor and leaves out the rate.
        /// </summary>
        [Fact]
        public void ComplementoDePagoConIEPSExentoSinTasaNiImporte()
        {
            CFDPagos pago = new CFDPagos { TipoPago = "01", idMoneda = "MXN", TipoCambio = "1", FechaTransaccion = DateTime.Now, Version = "2.0", MontoPago = "100.00" };
            CFDPagosComplemento docto = new CFDPagosComplemento { IdDocumento = Uuid, MonedaDR = "MXN", TipoCambioDR = "1", SaldoAnterior = "100.00", SaldoNuevo = "0.00",
                MontoPagoDR = "100.00", NumParcialidad = "1", ObjetoImpDR = "02" };
            docto.PImp.Add(new CFDPagosComplementoImpuestos { TImp = "Traslado", ImpuestoDR = "003", TipoFactorDR = "Exento", TImpPorcentaje = "Exento", BaseDR = "100.00", TasaOCuotaDR = "", ImporteDR = "" });
            pago.DoctoRel.Add(docto);

            System.Xml.XmlElement traslado = (System.Xml.XmlElement)pago.ObtenerXMLCFDi().GetElementsByTagName("pago20:TrasladoP")[0];
            // BaseP is written with six decimals, so 100.00 becomes 100.000000. TasaOCuotaP is
            // absent, so GetAttribute returns "" and the joined string ends with a bare pipe.
            Assert.Equal("100.000000|003|Exento|", traslado.GetAttribute("BaseP") + "|" + traslado.GetAttribute("ImpuestoP") + "|" + traslado.GetAttribute("TipoFactorP") + "|" + traslado.GetAttribute("TasaOCuotaP"));
        }

        /// <summary>
        /// Builds an unsaved remission: 2 × 100.00 = 200.00, IVA 32.00, total 232.00, status 951.
        /// </summary>
        private static Remisiones Remision(DAConexion cnx)
        {
            Remisiones remision = new Remisiones { EstaCancelado = "0", GeneroNotaCredito = "0", EstaFacturado = "0", FechaRemision = DateTime.Now, IdEstatus = "951",
                MetodoDePago = "PUE", FormaDePago = "01", CondicionesDePago = "Contado", IdMoneda = Mon.ToString(), Moneda = "MXN", TipoCambio = "1", idRegimen = "601",
                idUsoCFDI = "G03", Exportacion = "01", SubTotal = "200.00", Descuento = "0.00", Total = "232.00", MotivoDescuento = "", Comentarios = "" };
            remision.PrepararDatosEmisorPorId(cnx, Cia.ToString());
            remision.PrepararDatosReceptorPorId(cnx, Aso.ToString(), "1", "");
            // Setting these after the receptor has been loaded makes them the values the remission
            // carries.
            remision.Receptor.RegimenFiscal = "616";
            remision.Receptor.UsoCFDI = "G03";
            remision.Conceptos.Add(new RemisionesConceptos { Cantidad = "2", ValorUnitario = "100.00", Importe = "200.00", Descripcion = "Uniforme (talla 10)",
                Descuento = "0", UnidadMedida = "Pieza", IdUnidadMedida = "H87", IdClaveProd = "53102700", TrasladarIVA = "1", TasaIVA = "16", TasaOCuota = "Tasa",
                ImporteIvaTras = "32.00", ImporteIepsTras = "0", ImporteIvaRet = "0", ImporteIsrRet = "0", TrasladarIEPS = "0", RetenerIVA = "0", RetenerISR = "0", TasaIvaRet = "0", TasaIsrRet = "0", ObjetoImp = "02" });
            remision.Impuestos.TotalImpuestosRetenidos = "0.00";
            remision.Impuestos.TotalImpuestosTrasladados = "32.00";
            remision.Impuestos.Traslados.Add(new RemisionesImpuestosTraslados { Impuesto = "IVA", Tasa = "16", Importe = "32.00", TasaOCuota = "Tasa" });
            return remision;
        }

        /// <summary>
        /// The remission is saved and its status-change record is inserted and edited. The status
        /// is changed, and then the remission is cancelled once; a second cancellation is rejected.
        /// </summary>
        [Fact]
        public void RemisionSeGrabaCambiaDeEstatusYSeCancela()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                Remisiones remision = Remision(cnx);
                Assert.True(remision.Insertar(cnx), remision.MensajesSistema.ObtenerStringMensajes());

                RemisionesCambioEstatus cambio = new RemisionesCambioEstatus { IdCompania = Cia.ToString(), IdRemision = remision.IdRemision, IdEstatus = "952", Descripcion = "Cliente canceló" };
                Assert.True(cambio.Insertar(cnx), cambio.MensajesSistema.ObtenerStringMensajes());
                RemisionesCambioEstatus motivo = new RemisionesCambioEstatus { IdCompania = Cia.ToString(), IdRemision = remision.IdRemision };
                Assert.True(motivo.Consultar(cnx), motivo.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("Cliente canceló", motivo.Descripcion);
                cambio.Descripcion = "Pedido duplicado";
                // Modificar updates the description of the same change record. The next Consultar
                // returns the new text.
                Assert.True(cambio.Modificar(cnx), cambio.MensajesSistema.ObtenerStringMensajes());
                Assert.True(motivo.Consultar(cnx), motivo.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("Pedido duplicado", motivo.Descripcion);

                // ModificarEstatus writes the new status, and a fresh read returns 953.
                Assert.True(remision.ModificarEstatus(cnx, "953"), remision.MensajesSistema.ObtenerStringMensajes());
                Remisiones conEstatus = new Remisiones { IdRemision = remision.IdRemision };
                Assert.True(conEstatus.Consultar(cnx), conEstatus.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("953", conEstatus.IdEstatus);

                remision.EstaCancelado = "1";
                remision.FechaCancelacion = DateTime.Now;
                remision.MotivoCancelacion = "Cliente canceló";
                Assert.True(remision.ModificarEstatusCancelado(cnx, "952"), remision.MensajesSistema.ObtenerStringMensajes());
                // The row is already cancelled, so the second call fails with "La remision ya esta
                // cancelada".
                Assert.False(remision.ModificarEstatusCancelado(cnx, "952"));
                Assert.Contains("La remision ya esta cancelada", remision.MensajesSistema.ObtenerStringMensajes());

                Remisiones leida = new Remisiones { IdRemision = remision.IdRemision };
                Assert.True(leida.Consultar(cnx), leida.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("1", leida.EstaCancelado);
                Assert.Equal("952", leida.IdEstatus);
                // The change record was inserted once and then modified, so remisiones_cambios
                // holds a single row.
                Assert.Equal(1, BD.Cuenta("remisiones_cambios", "id_remision = " + remision.IdRemision));
            }
        }

        /// <summary>
        /// Four pipe-delimited lines in a temp file form two remissions of two lines each. Each
        /// remission's totals are the sums of its lines plus 16% IVA.
        /// </summary>
        [Fact]
        public void ImportacionDeRemisionesGrabaCadaNotaConLosTotalesDeSusRenglones()
        {
            string archivo = Path.Combine(Path.GetTempPath(), "remisiones-" + Guid.NewGuid().ToString("N") + ".txt");
            // renglon builds one line from a folio, an amount and a description. Branch S950,
            // customer 9501 and currency 95 are fixed, and the amount appears twice.
            Func<string, string, string, string> renglon = (folio, importe, descripcion) =>
                "950-" + folio + "|" + folio + "||S950||9501|PUE|01|Contado|" + Mon + "|1|" + importe + "|" + importe + "|" + descripcion + "|0|Pieza|U-1|1|16|0|0|0|0";
            // Folio 951: 200 + 100 = 300, IVA 48, total 348. Folio 952: 50 + 30 = 80, IVA 12.80,
            // total 92.80.
            File.WriteAllLines(archivo, new[] { renglon("951", "200.00", "Camisa"), renglon("951", "100.00", "Corbata"), renglon("952", "50.00", "Calcetas"), renglon("952", "30.00", "Pañuelo") });
            using (DAConexion cnx = BD.Cnx())
            {
                // The import refers to branch S950, so that branch must exist first.
                Sql(cnx, "insert into sucursales (id_compania, id_sucursal, clave_sucursal, nombre, id_usr, f_r, f_m) values (@c, 1, 'S950', 'Matriz', 1, @f, @f)", "c", Cia, "f", DateTime.Now);
                RemisionesImportacion importacion = new RemisionesImportacion();
                Assert.True(importacion.ImportarDesdeArchivoPIPE(cnx, archivo));
                string reporte = Path.ChangeExtension(archivo, ".log");
                importacion.GenerarArchivoRegistro(reporte);
                Assert.Contains("Remisiones procesadas: correctamente 2", File.ReadAllText(reporte));
            }
            // The connection above has already been closed. BD.Valor reads the totals on its own
            // connection.
            Assert.Equal("300.00|0.00|348.00", BD.Valor("select concat(cast(sub_total as decimal(18,2)), '|', cast(descuento as decimal(18,2)), '|', cast(total as decimal(18,2))) from remisiones where id_compania = " + Cia + " and folio = 951"));
            Assert.Equal("80.00|0.00|92.80", BD.Valor("select concat(cast(sub_total as decimal(18,2)), '|', cast(descuento as decimal(18,2)), '|', cast(total as decimal(18,2))) from remisiones where id_compania = " + Cia + " and folio = 952"));
        }

        /// <summary>
        /// An invoice is generated from one saved remission and reaches signing without marking the
        /// remission as invoiced. The CFD version is then taken from the company's parameters.
        /// </summary>
        [Fact]
        public void FacturaDeRemisionesLlegaAlSelloSinMarcarlas()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                Remisiones remision = Remision(cnx);
                Assert.True(remision.Insertar(cnx), remision.MensajesSistema.ObtenerStringMensajes());
                Remisiones nota = new Remisiones { IdRemision = remision.IdRemision };
                nota.Consultar(cnx);

                CFD cfd;
                // GeneraCFD builds the invoice from the list of remissions and returns it through
                // the out parameter.
                Assert.True(nota.GeneraCFD(cnx, new List<Remisiones> { nota }, "1", "", Aso.ToString(), out cfd, default(TiposFacturacion)), nota.MensajesSistema.ObtenerStringMensajes());
                cfd.PrepararDatosEmisorPorId(cnx, Cia.ToString(), false);
                cfd.PrepararDatosReceptorPorId(cnx, Aso.ToString(), "1", "");

                Assert.False(cfd.Insertar(cnx, true, false, false));

                Assert.Contains(Seal, cfd.MensajesSistema.ObtenerStringMensajes());
                // No version was set, and with no company parameter the invoice is built as 3.3.
                Assert.StartsWith("||3.3|F|1|", cfd.Registro.CadenaOriginal);
                // The concept text appears as "Uniforme talla 10": the parentheses in "Uniforme
                // (talla 10)" are removed in the original string.
                Assert.Contains("|53102700|2|H87|Pieza|Uniforme talla 10|100.00|200.00|200.00|002|Tasa|0.160000|32.00|", cfd.Registro.CadenaOriginal);
                Assert.Equal(0, BD.Cuenta("cfd", "id_compania = " + Cia));
                // The remission is not flagged esta_facturado, because the invoice insert failed.
                Assert.Equal(0, BD.Cuenta("remisiones", "esta_facturado = 1 and id_remision = " + remision.IdRemision));

                // La versión sale de los parámetros de la compañía de las notas.
                Sql(cnx, "insert into parametros (id_compania, id_sucursal, parametro, valor, id_usr, f_r, f_m) values (@c, 0, 'VersionDefaultCFD', '2', 1, @f, @f)", "c", Cia, "f", DateTime.Now);
                Assert.True(nota.GeneraCFD(cnx, new List<Remisiones> { nota }, "1", "", Aso.ToString(), out cfd, default(TiposFacturacion)), nota.MensajesSistema.ObtenerStringMensajes());
                // With VersionDefaultCFD set to '2' for company 950, the generated invoice has
                // version 2.2.
                Assert.Equal("2.2", cfd.Version);
            }
        }
    }
}
