// Stand-in for the Chilkat library's PrivateKey: loads a PKCS#8 encrypted RSA key (DER or PEM) through BouncyCastle
// and gives it as RSA key XML; LastErrorText is the call's log and ends in "Success." when the call worked.
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.IO.Pem;

namespace Chilkat
{
    public class PrivateKey
    {
        internal RsaKeyParameters Key;

        public string LastErrorText { get; internal set; } = "";

        public bool LoadPkcs8Encrypted(byte[] data, string password)
        {
            try
            {
                if (data == null || data.Length == 0) throw new ArgumentException("No key data.");
                if (data[0] == (byte)'-') data = new PemReader(new StringReader(Encoding.ASCII.GetString(data))).ReadPemObject().Content;
                AsymmetricKeyParameter llave = PrivateKeyFactory.DecryptKey((password ?? "").ToCharArray(), data);
                // Only RSA keys load; Chilkat's PrivateKey also accepts other key types.
                Key = llave as RsaPrivateCrtKeyParameters ?? throw new InvalidDataException("The key is not an RSA key.");
                LastErrorText = "LoadPkcs8Encrypted:\r\n  Success.";
                return true;
            }
            catch (Exception ex)
            {
                Key = null;
                LastErrorText = "LoadPkcs8Encrypted:\r\n  Failed to decrypt PKCS8 private key: " + ex.Message + "\r\n  Failed.";
                return false;
            }
        }

        public bool LoadPkcs8EncryptedFile(string path, string password)
        {
            byte[] data;
            try { data = File.ReadAllBytes(path); }
            catch (Exception ex) { LastErrorText = "LoadPkcs8EncryptedFile:\r\n  " + ex.Message + "\r\n  Failed."; return false; }
            return LoadPkcs8Encrypted(data, password);
        }

        public string GetXml()
        {
            if (Key == null) { LastErrorText = "GetXml:\r\n  No key loaded.\r\n  Failed."; return ""; }
            var sb = new StringBuilder("<RSAKeyValue>");
            Action<string, Org.BouncyCastle.Math.BigInteger> campo = (n, v) =>
                sb.Append("<" + n + ">" + Convert.ToBase64String(v.ToByteArrayUnsigned()) + "</" + n + ">");
            var k = Key as RsaPrivateCrtKeyParameters;
            campo("Modulus", Key.Modulus);
            campo("Exponent", k != null ? k.PublicExponent : Key.Exponent);
            if (k != null) { campo("P", k.P); campo("Q", k.Q); campo("DP", k.DP); campo("DQ", k.DQ); campo("InverseQ", k.QInv); campo("D", k.Exponent); }
            LastErrorText = "GetXml:\r\n  Success.";
            return sb.Append("</RSAKeyValue>").ToString();
        }
    }
}
