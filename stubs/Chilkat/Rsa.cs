// Stand-in for the Chilkat library's Rsa: imports RSA key XML (parsed with BouncyCastle). Its licence is never granted:
// UnlockComponent always returns false, and the locked component signs, verifies, encrypts and decrypts nothing.
using System;
using System.Xml;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;

namespace Chilkat
{
    public class Rsa
    {
        internal RsaKeyParameters Key;

        public string LastErrorText { get; private set; } = "";
        public string EncodingMode { get; set; } = "base64";
        public string Charset { get; set; } = "utf-8";
        /// <summary>
        /// EncodingMode, Charset and LittleEndian are stored, but nothing in this stub reads them.
        /// </summary>
        public bool LittleEndian { get; set; }

        public bool UnlockComponent(string unlockCode)
        {
            LastErrorText = "UnlockComponent:\r\n  Unlock code not valid: this copy has no licence.\r\n  Component is not unlocked.\r\n  Failed.";
            return false;
        }

        public bool ImportPrivateKey(string xml)
        {
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(xml);
                Func<string, BigInteger> campo = n =>
                {
                    XmlNode nodo = doc.DocumentElement[n];
                    return nodo == null ? null : new BigInteger(1, Convert.FromBase64String(nodo.InnerText));
                };
                Key = campo("D") == null ? new RsaKeyParameters(false, campo("Modulus"), campo("Exponent"))
                    : new RsaPrivateCrtKeyParameters(campo("Modulus"), campo("Exponent"), campo("D"), campo("P"), campo("Q"), campo("DP"), campo("DQ"), campo("InverseQ"));
                LastErrorText = "ImportPrivateKey:\r\n  Success.";
                return true;
            }
            catch (Exception ex)
            {
                LastErrorText = "ImportPrivateKey:\r\n  Invalid RSA key XML: " + ex.Message + "\r\n  Failed.";
                return false;
            }
        }

        public string SignStringENC(string text, string hashAlg) { Bloqueado("SignStringENC"); return null; }
        public bool VerifyStringENC(string text, string hashAlg, string encodedSig) { Bloqueado("VerifyStringENC"); return false; }
        public string EncryptStringENC(string text, bool usePrivateKey) { Bloqueado("EncryptStringENC"); return null; }
        public string DecryptStringENC(string encodedText, bool usePrivateKey) { Bloqueado("DecryptStringENC"); return null; }

        private void Bloqueado(string metodo)
        {
            LastErrorText = metodo + ":\r\n  Component is not unlocked (UnlockComponent was refused).\r\n  Failed.";
        }
    }
}
