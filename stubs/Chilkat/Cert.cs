// Stand-in for the Chilkat library's Cert: loads an X.509 certificate (DER or PEM) or a PFX, attaches a private key,
// writes PFX and PEM files and hands out the public key, all through BouncyCastle. LastErrorText ends in "Success." on success.
using System;
using System.IO;
using System.Linq;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Chilkat
{
    public class Cert
    {
        private X509Certificate certificado;
        private RsaPrivateCrtKeyParameters llavePrivada;

        public string LastErrorText { get; private set; } = "";

        public bool LoadFromFile(string path)
        {
            return Ejecutar("LoadFromFile", () =>
            {
                certificado = new X509CertificateParser().ReadCertificate(File.ReadAllBytes(path));
                if (certificado == null) throw new InvalidDataException("No certificate found in " + path);
            });
        }

        public bool LoadPfxFile(string path, string password)
        {
            return Ejecutar("LoadPfxFile", () =>
            {
                Pkcs12Store almacen = new Pkcs12StoreBuilder().Build();
                using (var archivo = File.OpenRead(path))
                    almacen.Load(archivo, (password ?? "").ToCharArray());
                string alias = almacen.Aliases.Cast<string>().First(a => almacen.IsKeyEntry(a) || almacen.IsCertificateEntry(a));
                certificado = almacen.GetCertificate(alias).Certificate;
                llavePrivada = almacen.IsKeyEntry(alias) ? almacen.GetKey(alias).Key as RsaPrivateCrtKeyParameters : null;
            });
        }

        public bool SetPrivateKey(PrivateKey privKey)
        {
            return Ejecutar("SetPrivateKey", () =>
            {
                var llave = privKey.Key as RsaPrivateCrtKeyParameters;
                if (certificado == null || llave == null) throw new InvalidOperationException("A certificate and a loaded private key are needed.");
                if (!llave.Modulus.Equals(((RsaKeyParameters)certificado.GetPublicKey()).Modulus))
                    throw new InvalidDataException("The private key does not match the certificate's public key.");
                llavePrivada = llave;
            });
        }

        /// <summary>
        /// includeChain is ignored, so the PFX holds only this certificate; Chilkat adds the issuer
        /// chain when it is true.
        /// </summary>
        public bool ExportToPfxFile(string path, string password, bool includeChain)
        {
            return Ejecutar("ExportToPfxFile", () =>
            {
                if (certificado == null || llavePrivada == null) throw new InvalidOperationException("The certificate has no private key.");
                var almacen = new Pkcs12StoreBuilder().Build();
                var entrada = new X509CertificateEntry(certificado);
                almacen.SetKeyEntry("cert", new AsymmetricKeyEntry(llavePrivada), new[] { entrada });
                using (var archivo = File.Create(path))
                    almacen.Save(archivo, (password ?? "").ToCharArray(), new SecureRandom());
            });
        }

        public bool ExportCertPemFile(string path)
        {
            return Ejecutar("ExportCertPemFile", () =>
            {
                if (certificado == null) throw new InvalidOperationException("No certificate loaded.");
                using (var escritor = new StreamWriter(path))
                    new PemWriter(escritor).WriteObject(certificado);
            });
        }

        /// <summary>
        /// Never returns null and gives a PrivateKey holding only the public key, where Chilkat's
        /// Cert returns a PublicKey, or null on failure.
        /// </summary>
        public PrivateKey ExportPublicKey()
        {
            var llave = new PrivateKey();
            if (Ejecutar("ExportPublicKey", () => llave.Key = (RsaKeyParameters)certificado.GetPublicKey()))
                llave.LastErrorText = LastErrorText;
            return llave;
        }

        private bool Ejecutar(string metodo, Action accion)
        {
            try
            {
                accion();
                LastErrorText = metodo + ":\r\n  Success.";
                return true;
            }
            catch (Exception ex)
            {
                LastErrorText = metodo + ":\r\n  " + ex.Message + "\r\n  Failed.";
                return false;
            }
        }
    }
}
