// Stamping/folio/certificate stand-in (stubs/pac): a local SOAP 1.1 server on 127.0.0.1 in place of the
// PAC's web services (WSBrameLixi*, TimbradoCFDI, WS_TFD). Usage: mono PacStandIn.exe <port> <datafolder>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace PacStandIn
{
    class Program
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Tempuri = "http://tempuri.org/";
        static readonly XNamespace Fel = "http://www.fel.mx/";

        static void Main(string[] args)
        {
            var timbrador = new Timbrador(args.Length > 1 ? args[1] : ".");
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "18080") + "/");
            listener.Start();
            Console.WriteLine("PacStandIn escuchando en " + listener.Prefixes.First());
            while (true)
            {
                var ctx = listener.GetContext();
                try { Atender(ctx, timbrador); }
                catch (Exception ex) { Console.WriteLine(ex); }
                finally { ctx.Response.Close(); }
            }
        }

        static void Atender(HttpListenerContext ctx, Timbrador timbrador)
        {
            XElement op;
            using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                op = XDocument.Parse(r.ReadToEnd()).Root.Element(Soap + "Body").Elements().First();
            // a path with "Test" is the provider's test environment
            bool prueba = ctx.Request.Url.AbsolutePath.IndexOf("Test", StringComparison.OrdinalIgnoreCase) >= 0;
            string nombre = op.Name.LocalName;
            Console.WriteLine(ctx.Request.Url.AbsolutePath + " " + nombre);
            XElement respuesta;
            try
            {
                respuesta = Despachar(timbrador, op, nombre, prueba);
            }
            catch (FallaSoap f)
            {
                Responder(ctx, 500, new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", f.Message), new XElement("detail")));
                return;
            }
            Responder(ctx, 200, respuesta);
        }

        static string P(XElement op, string nombre) => (string)op.Elements().FirstOrDefault(e => e.Name.LocalName == nombre);

        static XElement Despachar(Timbrador t, XElement op, string nombre, bool prueba)
        {
            switch (nombre)
            {
                case "TimbrarCFDi":
                case "TimbrarCFDiPrueba":
                    return Arreglo(nombre, t.TimbrarCFDi(P(op, "rfcEmisor"), P(op, "stringXML"), P(op, "referencia"), prueba || nombre.EndsWith("Prueba")));
                case "ConsultarTimbreReferencia":
                    return Arreglo(nombre, t.ConsultarTimbreReferencia(P(op, "rfcEmisor"), P(op, "referencia"), prueba));
                case "ConsultaFoliosRestantes":
                case "ConsultaFoliosRestantesPrueba":
                    return Simple(nombre, t.FoliosRestantes(P(op, "rfcCompania"), prueba || nombre.EndsWith("Prueba")).ToString());
                case "ConsultaFolios":
                    return Simple(nombre, t.ConsultaFolios(P(op, "rfc"), P(op, "numeroAprobacion"), P(op, "anoAprobacion"), P(op, "serie")));
                case "ConsultaCertificado":
                    return Simple(nombre, t.ConsultaCertificado(P(op, "rfc"), P(op, "numeroCertificado")));
                case "ConsultarFechaHora":
                    return Simple(nombre, DateTime.Now.ToString("s"));
                case "RequestTimbradoCFD":
                    return t.TimbradoCFD(op);
                case "TimbrarCFD":
                case "TimbrarCFDPrueba":
                    var r = t.TimbrarFEL(P(op, "usuario"), P(op, "password"), P(op, "cadenaXML"), P(op, "referencia"), nombre.EndsWith("Prueba"));
                    return new XElement(Fel + (nombre + "Response"), new XElement(Fel + (nombre + "Result"), r.Select(s => new XElement(Fel + "string", s))));
            }
            throw new FallaSoap("Operación no disponible en el servicio local: " + nombre);
        }

        static XElement Arreglo(string op, string[] valores) =>
            new XElement(Tempuri + (op + "Response"), new XElement(Tempuri + (op + "Result"), valores.Select(s => new XElement(Tempuri + "string", s ?? ""))));

        static XElement Simple(string op, object resultado) =>
            new XElement(Tempuri + (op + "Response"), new XElement(Tempuri + (op + "Result"), resultado));

        static void Responder(HttpListenerContext ctx, int estado, XElement cuerpo)
        {
            var sobre = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName), new XElement(Soap + "Body", cuerpo));
            byte[] datos = new UTF8Encoding(false).GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + sobre.ToString(SaveOptions.DisableFormatting));
            ctx.Response.StatusCode = estado;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = datos.Length;
            ctx.Response.OutputStream.Write(datos, 0, datos.Length);
        }
    }

    class FallaSoap : Exception
    {
        public FallaSoap(string mensaje) : base(mensaje) { }
    }
}
