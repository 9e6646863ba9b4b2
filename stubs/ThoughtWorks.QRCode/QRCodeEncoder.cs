// Stand-in for the ThoughtWorks.QRCode library's QRCodeEncoder: encodes text as a QR code image (System.Drawing Bitmap)
// through QRCoder, in byte mode (the only mode the callers use) with the text's bytes in the given encoding, version 0 meaning the smallest that fits.
using System.Drawing;
using System.Text;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { BYTE }

        public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;
        public int QRCodeVersion { get; set; }

        public Bitmap Encode(string content, Encoding encoding)
        {
            bool utf8 = encoding is UTF8Encoding;
            using (var generador = new QRCodeGenerator())
            using (QRCodeData datos = generador.CreateQrCode(content, QRCodeGenerator.ECCLevel.M, utf8, false,
                QRCodeGenerator.EciMode.Default, QRCodeVersion == 0 ? -1 : QRCodeVersion))
            using (var codigo = new QRCoder.QRCode(datos))
                return codigo.GetGraphic(4);
        }
    }
}
