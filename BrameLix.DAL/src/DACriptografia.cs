namespace BrameLix.DAL
{
	using System;
	using System.Text;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.IO;
    using ThoughtWorks.QRCode.Codec;
    using ThoughtWorks.QRCode.Codec.Util;
    using System.Drawing;
    using System.Drawing.Imaging;
    using Chilkat;
	
	/// <summary>
	/// Clase de utilerías criptograficas al estilo DA
	/// </summary>
	public class DACriptografia
	{
        /// <summary>
        /// In SellarCadenaConMD5 only MD5 is tested; SHA1 and any other value sign with SHA-256.
        /// </summary>
        public enum MetodoHash
        {
            MD5 = 1,
            SHA1 = 2
        }
        /// <summary>
        /// Calcula el MD5 de una cadena.
        /// </summary>
        /// <param name="cadenaOriginal">Cadena original</param>
        /// <returns>Cadena encriptada con MD5</returns>
        public static string MD5HashX(string cadenaOriginal)
        {
            // Returns the digest as lowercase hex. MD5 gives 16 bytes, so the result is always 32
            // characters.
            MD5 hash = MD5.Create();

            // The text is hashed as UTF-8, so "ñ" counts as two bytes; a hash made over another
            // encoding of the same text will not match. A null argument throws here.
            Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(cadenaOriginal);
            Byte[] hashByteCadenaOriginal = hash.ComputeHash(bytes);

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < hashByteCadenaOriginal.Length; i++)
            {
                sb.Append(hashByteCadenaOriginal[i].ToString("x2"));// x2 es hexadecimal en minusculas
            }
            return sb.ToString();
        }
        /// <summary>
        /// Calcula el SHA1 de una cadena.
        /// </summary>
        /// <param name="cadenaOriginal">Cadena original</param>
        /// <returns>Cadena encriptada con SHA1</returns>
        public static string SH1Hash(string cadenaOriginal)
        {
            // Same format as MD5HashX: 20 SHA-1 bytes give 40 lowercase hex characters.
            var hash = SHA1.Create();

            Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(cadenaOriginal);
            Byte[] hashByteCadenaOriginal = hash.ComputeHash(bytes);

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < hashByteCadenaOriginal.Length; i++)
            {
                sb.Append(hashByteCadenaOriginal[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Verifica MD5Hash de una cadena leída contra el MD5 generado
        /// </summary>
        /// <param name="cadenaOriginal">Cadena original</param>
        /// <param name="hashCadenaOriginal">cadena a comparar</param>
        /// <returns>True si las comparaciones de cadenas son correctas</returns>
        public static bool VerificarMD5Hash(string cadenaOriginal, string hashCadenaOriginal)
        {
            // Hash the input.
            string hashInput = MD5HashX(cadenaOriginal);

            // Create a StringComparer an comare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // The comparison ignores case, so an uppercase hex hash stored elsewhere still matches
            // the lowercase output of MD5HashX. A null expected hash compares unequal and returns
            // false.
            if (comparer.Compare(hashInput, hashCadenaOriginal) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Obtiene la cadena de un cerificado para generar el sello
        /// </summary>
        /// <param name="nombreArchivoCER">Nombre del cetificado.</param>
        /// <returns>Cadena del certificado</returns>
        public static string ObtenerCadenaCertificado(string nombreArchivoCER)
        {
            string cadenaCertificado = string.Empty;

            // The argument is a file path. The result is the base64 of the raw DER certificate,
            // and an unreadable file throws CryptographicException.
            X509Certificate2 certificado = new X509Certificate2(nombreArchivoCER);

            //Get the raw data in bytes from the certificate                    
            cadenaCertificado = Convert.ToBase64String(certificado.GetRawCertData());

            return cadenaCertificado;
        }

        /// <summary>
        /// Opens the named CSP container, or creates a new key pair there if none exists.
        /// ToXmlString(true) includes the private parameters.
        /// </summary>
        public static string GetKeyFromContainer(string ContainerName)
        {
            // Create the CspParameters object and set the key container name used to store the RSA key pair.
            CspParameters oConfigConttainer = new CspParameters();
            oConfigConttainer.KeyContainerName = ContainerName;

            // Create a new instance of RSACryptoServiceProvider that accesses the key container.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(oConfigConttainer);

            // Retrieve the XML string for the RSAParameters associated with the key container.
            return rsa.ToXmlString(true);
        }

        /// <summary>
        /// Signs with the key content and password held in DAKey.Key, not a file path. It returns a
        /// base64 signature, with the digest chosen as described on MetodoHash.
        /// </summary>
        public static string SellarCadenaConMD5(string cadenaOriginal, DACriptografia.MetodoHash metodohash)
        {
            string metodoencrypt = "";

            if (metodohash == DACriptografia.MetodoHash.MD5)
            {
                metodoencrypt = "MD5";
            }
            else
            {
                metodoencrypt = "SHA-256";
            }

            PrivateKey privKey = new Chilkat.PrivateKey();
            privKey.LoadPkcs8Encrypted(DAKey.Key.FileKey, DAKey.Key.PasswordKey);
            
            // Success is judged by the word "SUCCESS" in Chilkat's log text, not by a return
            // value.
            if(!privKey.LastErrorText.ToUpper().Contains("SUCCESS"))
            {
                throw new Exception("No se pudo abrir el archivo KEY. Verifique la contraseña en el mantenimiento de Compañías y/o Sucursales. Asegúrese también de que el archivo KEY sea válido");
            }
            Chilkat.Rsa rsa = new Chilkat.Rsa();
            rsa.UnlockComponent("CHILKAT_UNLOCK_CODE_PLACEHOLDER");

            // Imports the private key to the RSA object.
            rsa.ImportPrivateKey(privKey.GetXml());

            // Base64 output, UTF-8 input bytes and big-endian signature bytes; the verifier must
            // use the same three settings or the signature will not match.
            rsa.EncodingMode = "base64";
            rsa.Charset = "utf-8";
            rsa.LittleEndian = false;
            // Now we're going to sign the string.
            string sig1 = rsa.SignStringENC(cadenaOriginal, metodoencrypt);
            // The signature is checked against the same key before it is returned. On failure it
            // is signed once more, and a second failed check throws.
            if (!rsa.VerifyStringENC(cadenaOriginal, metodoencrypt, sig1))
            {
                sig1 = rsa.SignStringENC(cadenaOriginal, metodoencrypt);
                if (!rsa.VerifyStringENC(cadenaOriginal, metodoencrypt, sig1))
                {
                    throw new Exception("No pudo encriptar con el archivo KEY. Verifique la contraseña en el mantenimiento de Compañías y/o Sucursales. Asegúrese también de que el archivo KEY sea válido");
                }
                if (!rsa.VerifyStringENC(cadenaOriginal, metodoencrypt, sig1))
                {
                    throw new Exception(privKey.LastErrorText);                   
                }
            }
            // "sig" contains the encoded digital signature as a string.
            return sig1;
        }
        /// <summary>
        /// Encripto una cadena con un archivo PKCS8 y su contraseña proporcionada
        /// </summary>
        /// <param name="cadenaEncriptar">cadena a encriptar</param>
        /// <param name="nombreArchivoPKCS8">Archivo con la llave</param>
        /// <param name="passwordArchivo">contraseña para acceder a la llave</param>
        /// <returns>Cadena encriptada</returns>
        public static string EncriptarConArchivoPKCS8(string cadenaEncriptar, string nombreArchivoPKCS8, string passwordArchivo)
        {
            // Read the PKCS8-encrypted PEM-encoded RSA private key into a private key object.
            PrivateKey privKey = new PrivateKey();
            // Unlike SellarCadenaConMD5, this reads the key from a PKCS#8 file path.
            privKey.LoadPkcs8EncryptedFile(nombreArchivoPKCS8, passwordArchivo);
            if(!privKey.LastErrorText.ToUpper().Contains("SUCCESS"))
            {
                throw new Exception("No se pudo abrir el archivo KEY. Verifique la contraseña en el mantenimiento de Compañías y/o Sucursales. Asegúrese también de que el archivo KEY sea válido");
            }
            // Get the RSA object from the private key.
            Rsa rsaObjPriv = new Rsa();
            rsaObjPriv.UnlockComponent("CHILKAT_UNLOCK_CODE_PLACEHOLDER");
            
            // Import the private key to the RSA object.
            string keyXml = privKey.GetXml();
            rsaObjPriv.ImportPrivateKey(keyXml);
            // Let's encrypt a string with the private key that we imported.
            // By asking for usePrivateKey=true, an encrypted string using the private key
            // can be decrypted by receiver's public key.

            rsaObjPriv.EncodingMode = "base64";

            string encrypted = rsaObjPriv.EncryptStringENC(cadenaEncriptar, true);

            // A missing "SUCCESS" in the log causes one retry; a second miss throws the same
            // user-facing message.
            if (!rsaObjPriv.LastErrorText.ToUpper().Contains("SUCCESS"))
            {
                    encrypted = rsaObjPriv.EncryptStringENC(cadenaEncriptar, true);
                    if(!rsaObjPriv.LastErrorText.ToUpper().Contains("SUCCESS"))
                    {
                        throw new Exception("No pudo encriptar con el archivo KEY. Verifique la contraseña en el mantenimiento de Compañías y/o Sucursales. Asegúrese también de que el archivo KEY sea válido");
                    }
            }
            return encrypted; 
        }
        /// <summary>
        /// Desencrypto una cadena con un archivo PKCS10 (cer) y su contraseña proporcionada
        /// </summary>
        /// <param name="cadenaEncriptada">cadena a desincriptar</param>
        /// <param name="nombreArchivoPKCS10">Archivo con el CER</param>
        /// <returns>Cadena desincriptada</returns>
        public static string DesencriptarConArchivoPKCS10(string cadenaEncriptada, string nombreArchivoPKCS10)
        {
            // Create a Cert object in memory:
            Cert cert = new Cert();

            // Load the certificate file into the cert object.
            bool success = cert.LoadFromFile(nombreArchivoPKCS10);
            // Throws with Chilkat's full log as the message when the certificate file cannot be
            // loaded.
            if (!cert.LastErrorText.ToUpper().Contains("SUCCESS"))
            {
                throw new System.Exception(cert.LastErrorText);
            }


            // Now let's use RSA to decrypt using the certificate's public key.
            Rsa rsa;
            // Instantiate an RSA object to perform the decryption:
            rsa = new Rsa();
            // Unlock the RSA component.
            success = rsa.UnlockComponent("CHILKAT_UNLOCK_CODE_PLACEHOLDER");
            // Import the key exported from the certificate
            PrivateKey prik = cert.ExportPublicKey();
            // Uses the certificate's public key, the counterpart of the private-key encryption in
            // EncriptarConArchivoPKCS8.
            rsa.ImportPrivateKey(prik.GetXml());
            // Set the encoding for the string passed in to DecryptStringENC:
            rsa.EncodingMode = "base64";

            // Call DecryptStringENC to decrypt and get back a string.
            string decryptedStr = rsa.DecryptStringENC(cadenaEncriptada, false);

            // Decryption failure is detected from the log text and rethrown with that text.
            if (!rsa.LastErrorText.ToUpper().Contains("SUCCESS"))
            {
                throw new System.Exception(rsa.LastErrorText);
            }
            return decryptedStr;
        }
        /// <summary>
        /// xmlLlavePrivada is RSA key XML such as GetKeyFromContainer returns. With PKCS#1 v1.5
        /// padding the input is limited to modulus bytes minus 11, so a 2048-bit key takes at most
        /// 256 - 11 = 245 UTF-8 bytes; longer text throws.
        /// </summary>
        public static string EncriptarEnBase64(string xmlLlavePrivada, string cadenaEncriptar)
        {
            RSACryptoServiceProvider RSACryptoServiceProviderPrivada = new RSACryptoServiceProvider();
            RSACryptoServiceProviderPrivada.FromXmlString(xmlLlavePrivada);
            
            byte[] bCadenaEncriptar = System.Text.Encoding.UTF8.GetBytes(cadenaEncriptar);

            //Encriptar con llave privada.
            byte[] bCadenaEncriptada = RSACryptoServiceProviderPrivada.Encrypt(bCadenaEncriptar, false);
            String base64CadenaEncriptada = Convert.ToBase64String(bCadenaEncriptada);
            return base64CadenaEncriptada;
        }
        /// <summary>
        /// The input must be base64 (FormatException otherwise). Padding must match
        /// EncriptarEnBase64 (false, PKCS#1 v1.5).
        /// </summary>
        public static string  DesencriptarDeBase64(string xmlLlavePublica, string cadenaDesencriptar)
        {
            RSACryptoServiceProvider RSACryptoServiceProviderPublica = new RSACryptoServiceProvider();
            RSACryptoServiceProviderPublica.FromXmlString(xmlLlavePublica);

            //Convertir a Byte la cadena firmada (Originalmente la firma está en Base 64).
            byte[] bCadenaDesencriptar = Convert.FromBase64String(cadenaDesencriptar);

            //Desencriptar con llave pública.
            byte[] bCadenaDesencriptada = RSACryptoServiceProviderPublica.Decrypt(bCadenaDesencriptar, false);
            // Decoded as UTF-8 to mirror the encoding used by EncriptarEnBase64.
            string cadenaDesencriptada = System.Text.Encoding.UTF8.GetString(bCadenaDesencriptada);
            return cadenaDesencriptada;
        }
        /// <summary>
        /// genera codigo de barra bidimencional
        /// </summary>
        /// <param name="cadenaTimbre"></param>
        public static byte[] CodigoBidimensional(string cadenaTimbre)
        {
            //Se ponen los parametros para generar
            QRCodeEncoder qrcodeEncoder = new QRCodeEncoder();
            // Byte mode encodes the UTF-8 bytes of the stamp as they are, non-ASCII included.
            // Version 0 lets the encoder pick the size that fits the data.
            qrcodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
            qrcodeEncoder.QRCodeVersion = 0;
            //Se le pasa la funcion de enconde del la cadena de timbre
            //y se le castea
            Bitmap img = new Bitmap(qrcodeEncoder.Encode(cadenaTimbre, Encoding.UTF8));
            //Se regresa como bytes el objeto de tipo imagen
            return ImageToByte(img, ImageFormat.Bmp);
        }
        /// <summary>
        /// Convierte un objeto de tipo Image en un arreglo de bytes
        /// </summary>
        /// <param name="image">Image</param>
        /// <param name="format">Formato de la imagen</param>
        /// <returns>Arreglo de bytes</returns>
        public static byte[] ImageToByte(Image image, ImageFormat format)
        {
            using (var ms = new MemoryStream())
            {
                image.Save(ms, format);
                // ToArray copies the whole buffer regardless of the stream position.
                return ms.ToArray();
            }
        }
        /// <summary>
        /// Joins a .cer and an encrypted PKCS#8 .key into a PFX in a temp file, reloads it and
        /// returns the path of a PEM temp file. The caller owns the returned file. The PFX temp file
        /// is deleted, and so is the PEM file when the call fails.
        /// </summary>
        public static string GenerarArchivoPKCS12(string filePathArchivoCer,string filePathArchivoKey,string claveKey, string clavePKCS12)
        {
            string filePathPKCS12 = Path.GetTempFileName();
            string filePathArchivoPem = Path.GetTempFileName();
            try
            {
                Chilkat.Cert payerCert = new Chilkat.Cert();

                Chilkat.PrivateKey privKey = new Chilkat.PrivateKey();

                // Load the payer's un-encrypted X509v3 DER certificate.
                if (payerCert.LoadFromFile(filePathArchivoCer))
                {

                    // The key must open with claveKey before it can be attached; otherwise Chilkat's
                    // log is thrown.
                    if (privKey.LoadPkcs8EncryptedFile(filePathArchivoKey, claveKey))
                    {
                        payerCert.SetPrivateKey(privKey);
                    }
                    else
                    {
                        throw new Exception(privKey.LastErrorText);                  
                    }

                    // Save the certificate + private key to a .pfx file
                    // The private key is encrypted with a password we provide..
                    if (!payerCert.ExportToPfxFile(filePathPKCS12, clavePKCS12, true))
                    {
                        // The third argument asks for the certificate chain to be included in the PFX.
                        throw new Exception(payerCert.LastErrorText);
                    }

                    //Load the .pfx containing the key and cert
                    Chilkat.Cert cert = new Chilkat.Cert();
                    cert.LoadPfxFile(filePathPKCS12, clavePKCS12);

                    // Export to a PEM formatted file.
                    if (!cert.ExportCertPemFile(filePathArchivoPem))
                    {
                        throw new Exception("ERROR al exportar el archivo .PEM " +"\r\n" +cert.LastErrorText );                                        
                    }
                    return filePathArchivoPem;

                }
                else
                {
                    throw new Exception("No se pudo cargar el archivo: " + filePathArchivoCer);
                }
            }
            catch
            {
                File.Delete(filePathArchivoPem);
                throw;
            }
            finally
            {
                File.Delete(filePathPKCS12);
            }
        }
    }
}
