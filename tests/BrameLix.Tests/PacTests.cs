/*
 * These are integration tests for the business layer's calls to the PAC. They cover registering a
 * company, which needs the service to supply its stamp count, and looking up SAT folio ranges and
 * certificates. They also cover stamping an already-sealed invoice with two timbradores, retrying
 * by reference, and storing the QR. Every test works on fixed ids in the shared database, deletes
 * those rows first and then asserts both on the returned objects and on the stored rows. Methods
 * that stamp or retry through CertificacionElvovia and ReintentoElvovia return false on success,
 * while Insertar and CertificacionTimbreFiscal return true on success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrameLix.BRL;
using BrameLix.DAL;
using Xunit;

namespace BrameLix.Tests
{
    // Alta de compañías, folios y certificados contra el sustituto del PAC (stubs/pac en 127.0.0.1:18080).
    [Collection("BRL")]
    public class PacTests
    {
        /// <summary>
        /// Company id shared by every test; the constructor and the helpers delete its rows before
        /// each use, so reruns start from the same state.
        /// </summary>
        private const int Cia = 950;

        /// <summary>
        /// xUnit builds a new instance for each test, so this cleanup runs before every test.
        /// </summary>
        public PacTests()
        {
            // Companias escribe su bitácora en el Escritorio del usuario.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop, Environment.SpecialFolderOption.DoNotVerify));
            // Removes the régimen rows before the company row, and also any company holding the
            // RFC that the first test registers, so its insert cannot collide with a leftover row.
            BD.Sql("delete from regimenes_fiscales where id_compania = " + Cia, "delete from companias where id_compania = " + Cia + " or rfc = 'AAA010101AAA'");
        }

        /// <summary>
        /// Builds a complete company where only the RFC varies, with empty serie, approval and
        /// next-folio fields and a single base régimen.
        /// </summary>
        private static Companias Compania(string rfc)
        {
            return new Companias { IdCompania = Cia.ToString(), RazonSocial = "Compañía del PAC", RFC = rfc, Calle = "Reforma", NumeroExterior = "1",
                Colonia = "Centro", Pais = "México", Estado = "CDMX", Municipio = "Cuauhtémoc", CodigoPostal = "06000", EMail = "pac@bramelix.local",
                NumeroAprobacion = "", AnoAprobacion = "", NumeroCertificado = "30001000000500003416", Serie = "", SiguienteFolio = "",
                KEY = "llave.key", ClaveKEY = "12345678a", CER = "cert.cer", PFX = "cert.pfx", ClavePFX = "12345678a",
                RegimenFiscal = new List<RegimenesFiscales> { new RegimenesFiscales { Regimen = "601", EsRegimenBase = "1" } } };
        }

        /// <summary>
        /// Covers a registration the service accepts, then a read and an update of the saved row,
        /// then a rejected empty RFC.
        /// </summary>
        [Fact]
        public void CompaniaSeInsertaConLosFoliosDelServicio_SinRFCNoSeGraba()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                Companias compania = Compania("AAA010101AAA");
                // The failure message shows the accumulated system messages, so a failed call
                // explains itself.
                Assert.True(compania.Insertar(cnx), compania.MensajesSistema.ObtenerStringMensajes());
                // Insertar fills TimbresTotales from the service; the next assertions check that
                // it is positive and equals the stored timbres_totales column.
                int folios = compania.TimbresTotales;
                Assert.True(folios > 0);
                Assert.Equal(folios.ToString(), BD.Valor("select timbres_totales from companias where id_compania = " + Cia));
                // Guardada sin siguiente folio, se lee y se le cambia la calle.
                Companias leida = new Companias { IdCompania = Cia.ToString() };
                Assert.True(leida.Consultar(cnx), leida.MensajesSistema.ObtenerStringMensajes());
                leida.Calle = "Juárez";
                Assert.True(leida.Modificar(cnx), leida.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("Juárez", BD.Valor("select calle from companias where id_compania = " + Cia));

                // Reuses id 950; the expected failure is the RFC format check, not a duplicate
                // key.
                Companias sinRFC = Compania("");
                Assert.False(sinRFC.Insertar(cnx));
                Assert.Contains("El RFC no tiene el formato correcto", sinRFC.MensajesSistema.ObtenerStringMensajes());
            }
        }

        /// <summary>
        /// An RFC the service does not know yields zero folios, and the insert must leave no row
        /// for id 950.
        /// </summary>
        [Fact]
        public void CompaniaSinContratoConElPACNoSeGraba()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                Companias compania = Compania("BBB010101BBB");
                Assert.False(compania.Insertar(cnx));
                Assert.Contains("Folios: 0", compania.MensajesSistema.ObtenerStringMensajes());
                Assert.Contains("no está registrado", compania.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(0, BD.Cuenta("companias", "id_compania = " + Cia));
            }
        }

        /// <summary>
        /// The approval 12345/2010, series A, is expected to return the range 1 to 500, while
        /// approval 99999 must fail with the "no folios" message.
        /// </summary>
        [Fact]
        public void FoliosYCertificadoSeLlenanDelServicio_AprobacionInexistenteFalla()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                FoliosSAT folios = new FoliosSAT { RFC = "EKU9003173C9", NumeroAprobacion = "12345", AnoAprobacion = "2010", Serie = "A" };
                Assert.True(folios.Consultar(cnx), folios.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("1", folios.FolioInicial);
                Assert.Equal("500", folios.FolioFinal);

                CertificadosSAT certificado = new CertificadosSAT { RFC = "EKU9003173C9", NumeroSerie = "30001000000500003416" };
                Assert.True(certificado.Consultar(cnx), certificado.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("A", certificado.Estatus);
                Assert.Equal(new DateTime(2027, 5, 18, 11, 43, 51), certificado.FechaFinal);

                FoliosSAT otra = new FoliosSAT { RFC = "EKU9003173C9", NumeroAprobacion = "99999", AnoAprobacion = "2010", Serie = "A" };
                Assert.False(otra.Consultar(cnx));
                Assert.Contains("No existen folios aprobados", otra.MensajesSistema.ObtenerStringMensajes());
            }
        }
        // Factura ya sellada (dato de prueba: el sello mismo queda tras la licencia de Chilkat).
        private static CFDTimbre Timbre(int idCFD, string folio, string xml = null)
        {
            // The seal is a Base64 SHA-256 of the folio, so two timbres built with the same folio
            // carry identical Sello and XML.
            string sello = Convert.ToBase64String(new System.Security.Cryptography.SHA256Managed().ComputeHash(System.Text.Encoding.UTF8.GetBytes(folio)));
            // Deletes the stamp, file and invoice rows for the id in that order, then inserts a
            // fresh invoice with total 116 for company 1.
            BD.Sql("delete from cfd_datos_timbre where id_cfd = " + idCFD, "delete from cfd_archivos where id_cfd = " + idCFD, "delete from cfd where id_cfd = " + idCFD,
                "insert into cfd (id_cfd, tipo_cfd, id_compania, id_asociado, id_moneda, serie, folio, fecha, total, id_usr, f_r, f_m) values (" + idCFD +
                ", 1, 1, 1, 1, 'PAC', " + idCFD + ", " + BD.Ahora + ", 116, 1, " + BD.Ahora + ", " + BD.Ahora + ")");
            // Without an explicit xml argument the default CFDI 4.0 embeds the folio and the seal,
            // so the XML is unique per folio while the database folio is the id.
            return new CFDTimbre { IdCFD = idCFD.ToString(), IdCompania = "1", RFCEmisor = "EKU9003173C9", RFCReceptor = "XAXX010101000", Serie = "PAC",
                Total = "116.00", Sello = sello, Timbrador = CFDTimbre.Timbradores.Elvovia,
                StringArchivoXML = xml ?? "<?xml version=\"1.0\" encoding=\"UTF-8\"?><cfdi:Comprobante xmlns:cfdi=\"http://www.sat.gob.mx/cfd/4\" Version=\"4.0\" Serie=\"PAC\" Folio=\"" + folio +
                    "\" Fecha=\"" + DateTime.Now.ToString("s") + "\" Sello=\"" + sello + "\" NoCertificado=\"30001000000500003416\" SubTotal=\"100.00\" Moneda=\"MXN\" Total=\"116.00\" TipoDeComprobante=\"I\">" +
                    "<cfdi:Emisor Rfc=\"EKU9003173C9\" Nombre=\"ESCUELA KEMPER URGATE\" RegimenFiscal=\"601\"/><cfdi:Receptor Rfc=\"XAXX010101000\" Nombre=\"PUBLICO EN GENERAL\" UsoCFDI=\"S01\"/>" +
                    "<cfdi:Conceptos><cfdi:Concepto ClaveProdServ=\"01010101\" Cantidad=\"1\" ClaveUnidad=\"H87\" Descripcion=\"Servicio\" ValorUnitario=\"100.00\" Importe=\"100.00\" ObjetoImp=\"02\"/></cfdi:Conceptos></cfdi:Comprobante>" };
        }

        /// <summary>
        /// Stamps once, then retries under another id with the same folio, then stores a timbre
        /// with an integer total.
        /// </summary>
        [Fact]
        public void FacturaSelladaSeTimbraEnProduccion_ElReintentoLaEncuentraPorReferencia()
        {
            // Uses the clock's ticks as the folio so each run sends the service an XML it has not
            // seen.
            string folio = DateTime.Now.Ticks.ToString();
            using (DAConexion cnx = BD.Cnx())
            {
                CFDTimbre timbre = Timbre(9501, folio);
                Assert.False(timbre.CertificacionElvovia(cnx, false, false), timbre.MensajesSistema.ObtenerStringMensajes());
                // 36 characters is the textual form of a GUID with hyphens, as in 8-4-4-4-12.
                Assert.Equal(36, timbre.UUID.Length);
                Assert.Equal(timbre.UUID, BD.Valor("select uuid from cfd_datos_timbre where id_cfd = 9501"));
                // The stamped XML saved in cfd_archivos must carry the new UUID attribute.
                CFDArchivos archivos = new CFDArchivos { IdCFD = "9501" };
                archivos.Consultar(cnx);
                Assert.Contains("UUID=\"" + timbre.UUID + "\"", System.Text.Encoding.UTF8.GetString(archivos.ArchivoXML));

                CFDTimbre reintento = Timbre(9502, folio);
                // The retry reference is the serie followed by the folio, here "PAC" plus the
                // ticks used in the first stamp.
                reintento.RefID = "PAC" + folio;
                // The retry must find the earlier stamp and copy its UUID and SAT seal onto
                // invoice 9502.
                Assert.False(reintento.ReintentoElvovia(cnx, false), reintento.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(timbre.UUID, reintento.UUID);
                Assert.Equal(timbre.SelloSAT, BD.Valor("select sello_sat from cfd_datos_timbre where id_cfd = 9502"));
                // Un segundo reintento no puede guardar otra vez el timbre, y lo informa.
                Assert.True(reintento.ReintentoElvovia(cnx, false));

                // Un timbre con total entero se guarda con el QR de "116.000000".
                CFDTimbre entero = Timbre(9504, folio);
                // Insertar pads the total to 18 integer digits and 6 decimals: "116" becomes
                // fifteen zeros, 116, a dot and six zeros, 25 characters in all.
                entero.Total = "116";
                // Copies the stamp data from the first call so Insertar can save it without
                // calling the service.
                entero.UUID = timbre.UUID;
                entero.SelloSAT = timbre.SelloSAT;
                entero.FechaTimbrado = DateTime.Now;
                entero.Version = "1.1";
                Assert.True(entero.Insertar(cnx, false), entero.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("000000000000000116.000000", entero.Total);

                // A reference the service does not know must fail with the "no stamp exists"
                // message.
                CFDTimbre sinTimbre = Timbre(9503, folio);
                sinTimbre.RefID = "PAC-NO-EXISTE";
                Assert.True(sinTimbre.ReintentoElvovia(cnx, false));
                Assert.Contains("No existe un timbre", sinTimbre.MensajesSistema.ObtenerStringMensajes());
            }
        }

        /// <summary>
        /// The true second argument is the one this test's name ties to the test environment; a
        /// stamp still lands in cfd_datos_timbre.
        /// </summary>
        [Fact]
        public void FacturaSelladaSeTimbraEnPruebas_XMLRechazadoDevuelveElErrorDelPAC()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                CFDTimbre timbre = Timbre(9504, DateTime.Now.Ticks.ToString());
                Assert.False(timbre.CertificacionElvovia(cnx, true, false), timbre.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(timbre.UUID, BD.Valor("select uuid from cfd_datos_timbre where id_cfd = 9504"));

                // A cut-off Comprobante tag is sent so the service rejects it.
                CFDTimbre rechazado = Timbre(9505, "1", "<cfdi:Comprobante Version=\"4.0\"");
                Assert.True(rechazado.CertificacionElvovia(cnx, true, false));
                // The service's code and text appear on separate lines of the messages, and no
                // stamp row may be written.
                Assert.Contains("301" + Environment.NewLine + "XML mal formado", rechazado.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(0, BD.Cuenta("cfd_datos_timbre", "id_cfd = 9505"));
            }
        }
        [Fact]
        public void TimbreFiscalTimbraConElPFXDeLaCompania_XMLRechazadoEsFallaDelTimbrador()
        {
            // El cliente SOAP (SoapHttpClientProtocol) instala en Mono la configuración de ASP.NET, que sin ensamblado de
            // entrada (el anfitrión de pruebas) sólo ve machine.config: la prueba corre en su propio dominio, como un programa.
            AppDomain dominio = AppDomain.CreateDomain("TimbreFiscal", null, AppDomain.CurrentDomain.SetupInformation);
            // Results come back as strings because they cross the AppDomain boundary.
            string[] r;
            try
            {
                // Runs the stamping inside the new domain; the finally block unloads it even if
                // the callback throws.
                dominio.DoCallBack(TimbrarConTimbreFiscal);
                r = (string[])dominio.GetData("r");
            }
            finally { AppDomain.Unload(dominio); }
            // r[0] is the stamping result, r[1] the UUID, r[2] the Version, r[3] the messages,
            // r[4] and r[5] the result and messages for the rejected XML, and r[6] the QR
            // comparison.
            Assert.True(r[0] == "True", r[3]);
            Assert.Equal(36, r[1].Length);
            Assert.Equal("1.1", r[2]);
            Assert.Equal("False", r[4]);
            Assert.Contains("El timbrador Respondio : 301", r[5]);
            Assert.Equal("True", r[6]);
        }

        /// <summary>
        /// Runs in the child domain, builds a company with a generated PFX, stamps through
        /// CertificacionTimbreFiscal and publishes the results with SetData.
        /// </summary>
        private static void TimbrarConTimbreFiscal()
        {
            // PFX de la compañía (dato de prueba) para el certificado de cliente del servicio.
            var generador = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            // A new 1024-bit RSA key pair is generated each run, so no key file is needed.
            generador.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 1024));
            var par = generador.GenerateKeyPair();
            var cert = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            cert.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.One);
            // Self-signed: issuer and subject are the same CN, which is the emitter's RFC.
            cert.SetIssuerDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=EKU9003173C9"));
            cert.SetSubjectDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=EKU9003173C9"));
            // The validity starts a day back so small clock differences do not make the
            // certificate not yet valid.
            cert.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            cert.SetNotAfter(DateTime.UtcNow.AddYears(1));
            cert.SetPublicKey(par.Public);
            var pfx = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
            pfx.SetKeyEntry("cia", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(par.Private), new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(
                cert.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", par.Private))) });
            var bytes = new MemoryStream();
            // The PKCS#12 password matches the password_PFX value stored in the company row below.
            pfx.Save(bytes, "12345678a".ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());
            BD.Sql("delete from companias_archivos where id_compania = " + Cia, "delete from companias where id_compania = " + Cia,
                "insert into companias (id_compania, clave_compania, razon_social, rfc, password_PFX, id_usr, f_r, f_m) values (" + Cia +
                ", 'PAC', 'Compañía del PAC', 'EKU9003173C9', '12345678a', 1, " + BD.Ahora + ", " + BD.Ahora + ")");
            using (DAConexion cnx = BD.Cnx())
            {
                // Stores the PFX bytes for company 950; the timbre is then pointed at that
                // company.
                new CompaniasArchivos { IdCompania = Cia.ToString(), ArchivoPFX = bytes.ToArray() }.Insertar(cnx);
                CFDTimbre timbre = Timbre(9506, DateTime.Now.Ticks.ToString());
                timbre.IdCompania = Cia.ToString();
                timbre.Timbrador = CFDTimbre.Timbradores.TimbreFiscal;
                // CertificacionTimbreFiscal reads the XML bytes, so the string XML is copied into
                // ArchivoXML.
                timbre.ArchivoXML = System.Text.Encoding.UTF8.GetBytes(timbre.StringArchivoXML);
                bool timbrado = timbre.CertificacionTimbreFiscal(cnx);
                string[] r = { timbrado.ToString(), timbre.UUID, timbre.Version, timbre.MensajesSistema.ObtenerStringMensajes(), "", "", "" };
                // El timbre se guarda con el QR de los datos de verificación.
                string sello = timbre.Sello;
                // r[6] stays empty when Insertar fails, which the parent test reports as a
                // failure.
                if (timbre.Insertar(cnx, false))
                    r[6] = DACriptografia.CodigoBidimensional("https://verificacfdi.facturaelectronica.sat.gob.mx/default.aspx?&id=" + timbre.UUID +
                        "&re=EKU9003173C9&rr=XAXX010101000&tt=000000000000000116.000000&fe=" + sello.Substring(sello.Length - 8)).SequenceEqual(timbre.ImagenQR).ToString();
                // A minimal non-CFDI document, sent on the same object, so that the service
                // answers code 301.
                timbre.ArchivoXML = System.Text.Encoding.UTF8.GetBytes("<factura/>");
                r[4] = timbre.CertificacionTimbreFiscal(cnx).ToString();
                r[5] = timbre.MensajesSistema.ObtenerStringMensajes();
                // Stores the array in this domain's data, where the parent reads it through
                // dominio.GetData.
                AppDomain.CurrentDomain.SetData("r", r);
            }
        }
    }
}
