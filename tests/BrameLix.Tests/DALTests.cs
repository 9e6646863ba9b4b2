using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
    public class DALTests
    {
        // A SAT-like CER (DER) and KEY (PKCS#8 encrypted DER) made once as test data.
        private const string ClaveKey = "12345678a";
        /// <summary>
        /// Lazy builds the RSA pair and both files once for the whole class, because 2048-bit
        /// generation is slow.
        /// </summary>
        private static readonly Lazy<Tuple<string, string>> CerKey = new Lazy<Tuple<string, string>>(() =>
        {
            var generador = new RsaKeyPairGenerator();
            generador.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair par = generador.GenerateKeyPair();
            var cert = new X509V3CertificateGenerator();
            cert.SetSerialNumber(new BigInteger("30001000000400002434"));
            cert.SetIssuerDN(new X509Name("CN=AC DE PRUEBAS"));
            cert.SetSubjectDN(new X509Name("CN=EMPRESA DE PRUEBA SA DE CV"));
            // NotBefore is one day back, so the certificate is already valid despite clock or
            // time-zone differences.
            cert.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            cert.SetNotAfter(DateTime.UtcNow.AddYears(4));
            cert.SetPublicKey(par.Public);
            string cer = Path.GetTempFileName(), key = Path.GetTempFileName();
            File.WriteAllBytes(cer, cert.Generate(new Asn1SignatureFactory("SHA256WITHRSA", par.Private)).GetEncoded());
            // The key is PKCS#8-encrypted with ClaveKey. Tests use ClaveKey as the right password
            // and any other value as a wrong one.
            File.WriteAllBytes(key, PrivateKeyFactory.EncryptKey("PBEwithSHA-1and3-keyTripleDES-CBC", ClaveKey.ToCharArray(), new byte[8], 2048, par.Private));
            return Tuple.Create(cer, key);
        });

        [Theory]
        [InlineData(1234.50, "MIL DOSCIENTOS TREINTA Y CUATRO PESOS 50/100 M.N.")]
        [InlineData(21, "VEINTIÚN PESOS 00/100 M.N.")]
        [InlineData(1500.456, "MIL QUINIENTOS PESOS 46/100 M.N.")]
        public void CantidadConLetraComoEnLaFactura(double total, string esperado)
        {
            // ApocoparUnoParteEntera gives "veintiún" for 21. The caller rounds: 1500.456 becomes
            // 1500.46, which is written as "46/100". " M.N." is appended here, not by the
            // converter.
            var letra = new DACantidadConLetra { MascaraSalidaDecimal = "00/100", SeparadorDecimalSalida = "pesos", ApocoparUnoParteEntera = true };
            Assert.Equal(esperado, letra.ToCustomCardinal(Math.Round((decimal)total, 2)).ToUpper() + " M.N.");
        }

        [Fact]
        public void HashesMD5YSHA1EnHexadecimal()
        {
            // These are the well-known digests of "abc", returned in lowercase hex.
            // VerificarMD5Hash also accepts the uppercase form.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", DACriptografia.MD5HashX("abc"));
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", DACriptografia.SH1Hash("abc"));
            Assert.True(DACriptografia.VerificarMD5Hash("abc", "900150983CD24FB0D6963F7D28E17F72"));
            Assert.False(DACriptografia.VerificarMD5Hash("abd", "900150983cd24fb0d6963f7d28e17f72"));
        }

        [Fact]
        public void EncriptaYDesencriptaConLlaveXmlDelContenedor()
        {
            string llave = DACriptografia.GetKeyFromContainer("BrameLixPruebas");
            // The plain text includes "ñ", so the round trip also checks that non-ASCII characters
            // survive.
            string cifrado = DACriptografia.EncriptarEnBase64(llave, "usuario=sa;clave=año2026");
            Assert.NotEqual("usuario=sa;clave=año2026", cifrado);
            Assert.Equal("usuario=sa;clave=año2026", DACriptografia.DesencriptarDeBase64(llave, cifrado));
        }

        [Fact]
        public void CodigoQRDelTimbreSeLeeDeVuelta()
        {
            string timbre = "?re=EPR010101AB1&rr=XAXX010101000&tt=0000001234.500000&id=CF8E612E-4000-4B62-A869-4A71EEAECFDD";
            // The result is image bytes that Bitmap can load. Decoding them as a QR must return
            // exactly the original text.
            byte[] bmp = DACriptografia.CodigoBidimensional(timbre);
            using (var imagen = new Bitmap(new MemoryStream(bmp)))
            {
                var lector = new ZXing.BarcodeReader();
                lector.Options.PossibleFormats = new[] { ZXing.BarcodeFormat.QR_CODE };
                Assert.Equal(timbre, lector.Decode(imagen)?.Text);
            }
        }

        [Fact]
        public void SelloTerminaEnErrorPorqueLaLicenciaDeChilkatSeNiega()
        {
            // DAKey.Key is shared static state. A wrong password fails while opening the KEY. The
            // right password fails later, at encryption, so the two message prefixes tell the
            // stages apart.
            DAKey.Key.FileKey = File.ReadAllBytes(CerKey.Value.Item2);
            DAKey.Key.PasswordKey = "otra";
            Exception ex = Assert.Throws<Exception>(() => DACriptografia.SellarCadenaConMD5("||3.3|A|1||", DACriptografia.MetodoHash.SHA1));
            Assert.StartsWith("No se pudo abrir el archivo KEY", ex.Message);

            DAKey.Key.PasswordKey = ClaveKey;
            ex = Assert.Throws<Exception>(() => DACriptografia.SellarCadenaConMD5("||3.3|A|1||", DACriptografia.MetodoHash.SHA1));
            Assert.StartsWith("No pudo encriptar con el archivo KEY", ex.Message);

            ex = Assert.Throws<Exception>(() => DACriptografia.DesencriptarConArchivoPKCS10("AAAA", CerKey.Value.Item1));
            Assert.Contains("not unlocked", ex.Message);
        }

        [Fact]
        public void GeneraPemDesdeCerYKey()
        {
            string pem = DACriptografia.GenerarArchivoPKCS12(CerKey.Value.Item1, CerKey.Value.Item2, ClaveKey, "pfx123");
            string[] lineas = File.ReadAllLines(pem);
            // The file has exactly a header line, the Base64 body and a footer line. The body
            // joined together equals ObtenerCadenaCertificado.
            Assert.Equal("-----BEGIN CERTIFICATE-----", lineas.First());
            Assert.Equal(DACriptografia.ObtenerCadenaCertificado(CerKey.Value.Item1), string.Concat(lineas.Skip(1).Take(lineas.Length - 2)));
            // A wrong KEY password makes the call throw.
            Assert.Throws<Exception>(() => DACriptografia.GenerarArchivoPKCS12(CerKey.Value.Item1, CerKey.Value.Item2, "mala", "pfx123"));
        }

        [Fact]
        public void EnviaCorreoConAdjuntoAlServidorSMTP()
        {
            string adjunto = Path.Combine(Path.GetTempPath(), "A-1.xml");
            File.WriteAllText(adjunto, "<cfdi:Comprobante Folio=\"1\"/>");
            // The sink writes every received message as an .eml file in its own folder. Single()
            // fails unless the send produced exactly one file.
            using (var sink = new Sink())
            {
                new DAEMail().EnviarEMailSMTP("127.0.0.1", 0, sink.Puerto, "", "", "Factura A-1", "<p>Su factura</p>", "facturas@bramelix.test",
                    new[] { "cliente@bramelix.test" }, new[] { "copia@bramelix.test" }, null, new[] { adjunto });
                string eml = File.ReadAllText(Directory.GetFiles(sink.Carpeta, "*.eml").Single());
                Assert.Contains("Subject: Factura A-1", eml);
                Assert.Contains("cliente@bramelix.test", eml);
                Assert.Contains("name=A-1.xml", eml);
                // The attachment is small enough that its Base64 appears unbroken, so Contains can
                // find it.
                Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(adjunto)), eml);
            }
        }

        [Fact]
        public void ValoresParaSQLSinBaseDeDatos()
        {
            // Quotes are doubled. Null becomes " null " with padding spaces so it can be
            // concatenated. The length cut happens before quoting: "Mario" with 3 gives 'Mar'.
            Assert.Equal("'O''Brien'", DAUtileriasSQL.CadenaParaSQL("O'Brien"));
            Assert.Equal(" null ", DAUtileriasSQL.CadenaParaSQL(null));
            Assert.Equal("'Mar'", DAUtileriasSQL.CadenaParaSQL("Mario", 3));
            Assert.Equal("' '", DAUtileriasSQL.CadenaParaSQLNullToBlank(null));
            // The currency symbol and thousands separators are stripped.
            Assert.Equal("1234.50", DAUtileriasSQL.NumeroParaSQL("$1,234.50"));
            Assert.Equal("0x0AFF", DAUtileriasSQL.ByteArrayToString(new byte[] { 0x0A, 0xFF }));
            Assert.Equal(" null ", DAUtileriasSQL.ByteArrayToString(null));

            // Date formats depend on the session's shared TipoServidorSQL, so it is set before any
            // formatting.
            DAVariablesSesion.Instancia.TipoServidorSQL = TipoServidorSQL.MSSQLServer;
            var fecha = new DateTime(2026, 12, 13, 9, 5, 3, 7);
            Assert.Equal("'20261213 09:05:03.007'", DAUtileriasSQL.FechaHoraParaSQL(fecha));
            Assert.Equal("'20261213'", DAUtileriasSQL.FechaParaSQL(fecha));
            // HoraParaSQL keeps only the time and puts it on a fixed base date.
            Assert.Equal("'19000101 09:05:03.007'", DAUtileriasSQL.HoraParaSQL(fecha));
        }

        [Theory]
        [InlineData("EPR010101AB1", true)]
        [InlineData("gomj850101xy9", true)]
        [InlineData("GOMJ010229XY9", false)]
        [InlineData("GOMJ85010", false)]
        public void ValidaRFC(string rfc, bool valido)
        {
            // Case is ignored. The fourth case is too short. The third has an impossible date in
            // its date digits.
            Assert.Equal(valido, DAUtileriasSIS.RFCEsValido(rfc));
        }

        // Runs the SMTP sink (stubs/smtp) as services.sh does, on a free port and a fresh folder.
        private sealed class Sink : IDisposable
        {
            public readonly string Carpeta = Path.Combine(Path.GetTempPath(), "bramelix-mail-" + Guid.NewGuid().ToString("N"));
            public readonly int Puerto;
            private readonly Process proceso;

            public Sink()
            {
                // Port 0 asks the OS for a free port. The listener is stopped so the sink can bind
                // it.
                var libre = new TcpListener(IPAddress.Loopback, 0);
                libre.Start();
                Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
                libre.Stop();
                proceso = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(SmtpSink.Program).Assembly.Location + "\" " + Puerto + " \"" + Carpeta + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true });
                // The sink's first output line signals that it is ready. Sending before it arrives
                // could hit a closed port.
                proceso.StandardOutput.ReadLine();
            }

            public void Dispose()
            {
                // The process must have exited before the folder is deleted, so nothing is still
                // writing into it.
                proceso.Kill();
                proceso.WaitForExit();
                Directory.Delete(Carpeta, true);
            }
        }
    }
}
