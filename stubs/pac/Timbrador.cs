// Stamping/folio/certificate stand-in (stubs/pac): the work behind the operations. It checks the CFDI it is
// given, adds a TimbreFiscalDigital (fresh UUID and date, the invoice's own seal, a SAT seal signed with the
// stand-in's key), keeps every stamp in <datafolder>/timbres.xml and answers folios and certificates from its
// store almacen.xml (contracted emitters, certificates, approved folios, FEL users).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace PacStandIn
{
    class Timbrador
    {
        static readonly XNamespace Tfd = "http://www.sat.gob.mx/TimbreFiscalDigital";
        static readonly XNamespace Tempuri = "http://tempuri.org/";
        readonly string rutaTimbres;
        readonly XDocument almacen, timbres;
        /// <summary>
        /// The SAT seal is signed with this key, made once and kept in llave.xml. It is not signed
        /// with a SAT certificate, so stamps from here do not verify against SAT's public
        /// certificates.
        /// </summary>
        readonly RSACryptoServiceProvider llave = new RSACryptoServiceProvider(2048);
        readonly object candado = new object();

        public Timbrador(string carpeta)
        {
            Directory.CreateDirectory(carpeta);
            almacen = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "almacen.xml"));
            rutaTimbres = Path.Combine(carpeta, "timbres.xml");
            timbres = File.Exists(rutaTimbres) ? XDocument.Load(rutaTimbres) : new XDocument(new XElement("timbres"));
            string rutaLlave = Path.Combine(carpeta, "llave.xml");
            if (File.Exists(rutaLlave)) llave.FromXmlString(File.ReadAllText(rutaLlave));
            else File.WriteAllText(rutaLlave, llave.ToXmlString(true));
        }

        XElement Pac => almacen.Root.Element("pac");

        XElement Emisor(string rfc) => almacen.Root.Elements("emisor").FirstOrDefault(e => (string)e.Attribute("rfc") == rfc);

        static string Atributo(XElement e, string nombre) =>
            (string)e?.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, nombre, StringComparison.OrdinalIgnoreCase));

        /// <summary>Stamps the CFDI; returns the stored stamp, or null and the error (code, message).</summary>
        XElement Timbrar(string rfcEmisor, string xml, string referencia, bool prueba, bool tfd10, out string[] error)
        {
            error = null;
            XDocument doc;
            try { doc = XDocument.Parse(xml ?? ""); }
            catch (XmlException ex) { error = new[] { "301", "XML mal formado: " + ex.Message }; return null; }
            XElement cfdi = doc.Root;
            XNamespace ns = cfdi.Name.Namespace;
            if (cfdi.Name.LocalName != "Comprobante" || !ns.NamespaceName.StartsWith("http://www.sat.gob.mx/cfd/"))
            { error = new[] { "301", "XML mal formado: el documento no es un Comprobante CFDI" }; return null; }
            string sello = Atributo(cfdi, "Sello");
            // Only checks that the seal is non-empty base64, so any such value passes. A real PAC
            // also verifies the seal against the emitter's certificate and the original string.
            try { if (string.IsNullOrEmpty(sello)) throw new FormatException(); Convert.FromBase64String(sello); }
            catch (FormatException) { error = new[] { "302", "Sello mal formado o inválido" }; return null; }
            if (string.IsNullOrEmpty(Atributo(cfdi, "NoCertificado")))
            { error = new[] { "304", "El comprobante no indica el número de certificado del emisor" }; return null; }
            string rfc = Atributo(cfdi.Element(ns + "Emisor"), "Rfc");
            if (rfcEmisor != null && rfcEmisor != rfc)
            { error = new[] { "303", "El RFC del emisor (" + rfc + ") no corresponde al solicitante (" + rfcEmisor + ")" }; return null; }
            XElement complemento = cfdi.Element(ns + "Complemento");
            if (complemento != null && complemento.Element(Tfd + "TimbreFiscalDigital") != null)
            { error = new[] { "307", "El comprobante ya contiene un timbre fiscal" }; return null; }

            lock (candado)
            {
                if (Emisor(rfc) == null) { error = new[] { "401", "El RFC " + rfc + " no está registrado en el servicio de timbrado" }; return null; }
                if (FoliosRestantes(rfc, prueba) <= 0) { error = new[] { "402", "El RFC " + rfc + " no tiene folios disponibles" }; return null; }

                string version = tfd10 || Atributo(cfdi, "Version") == "3.2" ? "1.0" : "1.1";
                string uuid = Guid.NewGuid().ToString().ToUpper();
                string fecha = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                string noCertificado = (string)Pac.Attribute("noCertificado");
                string cadena = version == "1.0"
                    ? "||1.0|" + uuid + "|" + fecha + "|" + sello + "|" + noCertificado + "||"
                    : "||1.1|" + uuid + "|" + fecha + "|" + (string)Pac.Attribute("rfc") + "|" + sello + "|" + noCertificado + "||";
                string selloSAT = Convert.ToBase64String(llave.SignData(Encoding.UTF8.GetBytes(cadena), "SHA256"));
                XElement timbre = version == "1.0"
                    ? new XElement(Tfd + "TimbreFiscalDigital", new XAttribute(XNamespace.Xmlns + "tfd", Tfd), new XAttribute("version", version),
                        new XAttribute("UUID", uuid), new XAttribute("FechaTimbrado", fecha), new XAttribute("selloCFD", sello),
                        new XAttribute("noCertificadoSAT", noCertificado), new XAttribute("selloSAT", selloSAT))
                    : new XElement(Tfd + "TimbreFiscalDigital", new XAttribute(XNamespace.Xmlns + "tfd", Tfd), new XAttribute("Version", version),
                        new XAttribute("UUID", uuid), new XAttribute("FechaTimbrado", fecha), new XAttribute("RfcProvCertif", (string)Pac.Attribute("rfc")),
                        new XAttribute("SelloCFD", sello), new XAttribute("NoCertificadoSAT", noCertificado), new XAttribute("SelloSAT", selloSAT));
                if (complemento == null)
                {
                    complemento = new XElement(ns + "Complemento");
                    XElement addenda = cfdi.Element(ns + "Addenda");
                    if (addenda != null) addenda.AddBeforeSelf(complemento); else cfdi.Add(complemento);
                }
                complemento.Add(timbre);
                string acuse = new XElement("Acuse", new XAttribute("Fecha", fecha), new XAttribute("RfcEmisor", rfc), new XAttribute("UUID", uuid),
                    new XAttribute("NoCertificadoSAT", noCertificado), new XAttribute("Estatus", "Recibido")).ToString(SaveOptions.DisableFormatting);
                var registro = new XElement("timbre", new XAttribute("rfc", rfc), new XAttribute("uuid", uuid), new XAttribute("fecha", fecha),
                    new XAttribute("referencia", referencia ?? ""), new XAttribute("serie", Atributo(cfdi, "Serie") ?? ""),
                    new XAttribute("folio", Atributo(cfdi, "Folio") ?? ""), new XAttribute("prueba", prueba), new XAttribute("version", version),
                    new XAttribute("selloCFD", sello), new XAttribute("selloSAT", selloSAT), new XAttribute("noCertificadoSAT", noCertificado),
                    new XAttribute("cadena", cadena), new XAttribute("acuse", acuse),
                    (doc.Declaration != null ? doc.Declaration.ToString() : "") + cfdi.ToString(SaveOptions.DisableFormatting));
                timbres.Root.Add(registro);
                timbres.Save(rutaTimbres);
                return registro;
            }
        }

        public string[] TimbrarCFDi(string rfcEmisor, string xml, string referencia, bool prueba)
        {
            XElement t = Timbrar(rfcEmisor, xml, referencia, prueba, false, out string[] error);
            if (t == null) return new[] { error[0], error[1], "" };
            return new[] { "", "", "", t.Value, (string)t.Attribute("cadena"), (string)t.Attribute("version"), (string)t.Attribute("uuid"),
                (string)t.Attribute("fecha"), (string)t.Attribute("selloCFD"), (string)t.Attribute("noCertificadoSAT"),
                (string)t.Attribute("selloSAT"), "", (string)t.Attribute("acuse") };
        }

        /// <summary>A stamp of the emitter is found by the reference it was sent with, its UUID, or its Serie+Folio / Folio.</summary>
        public string[] ConsultarTimbreReferencia(string rfcEmisor, string referencia, bool prueba)
        {
            XElement t;
            lock (candado)
                t = timbres.Root.Elements("timbre").LastOrDefault(e => (string)e.Attribute("rfc") == rfcEmisor && (bool)e.Attribute("prueba") == prueba
                    && !string.IsNullOrEmpty(referencia) && new[] { (string)e.Attribute("referencia"), (string)e.Attribute("uuid"),
                        (string)e.Attribute("serie") + (string)e.Attribute("folio"), (string)e.Attribute("folio") }.Contains(referencia));
            if (t == null) return new[] { "False", "No existe un timbre con la referencia " + referencia + " para el RFC " + rfcEmisor };
            return new[] { "True", "", "", (string)t.Attribute("version"), (string)t.Attribute("uuid"), (string)t.Attribute("fecha"),
                (string)t.Attribute("selloSAT"), (string)t.Attribute("noCertificadoSAT"), (string)t.Attribute("selloCFD"), t.Value, (string)t.Attribute("cadena") };
        }

        public int FoliosRestantes(string rfc, bool prueba)
        {
            lock (candado)
            {
                XElement emisor = Emisor(rfc);
                if (emisor == null) throw new FallaSoap("El RFC " + rfc + " no está registrado en el servicio de timbrado");
                return (int)emisor.Attribute(prueba ? "foliosPrueba" : "folios")
                    - timbres.Root.Elements("timbre").Count(e => (string)e.Attribute("rfc") == rfc && (bool)e.Attribute("prueba") == prueba);
            }
        }

        public XElement[] ConsultaFolios(string rfc, string numeroAprobacion, string anoAprobacion, string serie)
        {
            XElement f = almacen.Root.Elements("folios").FirstOrDefault(e => (string)e.Attribute("rfc") == rfc
                && (string)e.Attribute("numeroAprobacion") == numeroAprobacion && (string)e.Attribute("anoAprobacion") == anoAprobacion
                && (string)e.Attribute("serie") == (serie ?? ""));
            if (f == null) throw new FallaSoap("No existen folios aprobados " + numeroAprobacion + "/" + anoAprobacion + " serie '" + serie + "' para el RFC " + rfc);
            return new[] { "RFC", "NumeroAprobacion", "AnoAprobacion", "Serie", "FolioInicial", "FolioFinal" }
                .Select(n => new XElement(Tempuri + n, (string)f.Attribute(n == "RFC" ? "rfc" : char.ToLower(n[0]) + n.Substring(1)))).ToArray();
        }

        public XElement[] ConsultaCertificado(string rfc, string numeroCertificado)
        {
            XElement c = almacen.Root.Elements("certificado").FirstOrDefault(e => (string)e.Attribute("rfc") == rfc && (string)e.Attribute("numero") == numeroCertificado);
            if (c == null) throw new FallaSoap("El certificado " + numeroCertificado + " no está registrado para el RFC " + rfc);
            DateTime fin = (DateTime)c.Attribute("fechaFinal");
            return new[] { new XElement(Tempuri + "RFC", rfc), new XElement(Tempuri + "NumeroCertificado", numeroCertificado),
                new XElement(Tempuri + "Estatus", fin < DateTime.Now ? "C" : (string)c.Attribute("estatus")),
                new XElement(Tempuri + "FechaInicial", (DateTime)c.Attribute("fechaInicial")), new XElement(Tempuri + "FechaFinal", fin) };
        }

        /// <summary>TimbradoCFDI.timbradoCFD: the CFDI travels base64 in Documento/Archivo; errors are SOAP faults.</summary>
        public XElement TimbradoCFD(XElement peticion)
        {
            XNamespace ns = peticion.Name.Namespace;
            string xml = Encoding.UTF8.GetString(Convert.FromBase64String((string)peticion.Element(ns + "Documento").Element(ns + "Archivo") ?? ""));
            XElement t = Timbrar((string)peticion.Element(ns + "InfoBasica").Attribute("RfcEmisor"), xml, (string)peticion.Attribute("RefID"), false, false, out string[] error);
            if (t == null) throw new FallaSoap(error[0] + " " + error[1]);
            return new XElement(Tfd + "TimbreFiscalDigital", new XAttribute("version", (string)t.Attribute("version")), new XAttribute("UUID", (string)t.Attribute("uuid")),
                new XAttribute("FechaTimbrado", (string)t.Attribute("fecha")), new XAttribute("selloSAT", (string)t.Attribute("selloSAT")),
                new XAttribute("noCertificadoSAT", (string)t.Attribute("noCertificadoSAT")));
        }

        /// <summary>WS_TFD.TimbrarCFD(Prueba): the user must be one of the store's; answers [error, code, message, stamped XML (TFD 1.0)].</summary>
        public string[] TimbrarFEL(string usuario, string clave, string xml, string referencia, bool prueba)
        {
            if (!almacen.Root.Elements("usuarioFEL").Any(e => (string)e.Attribute("usuario") == usuario && (string)e.Attribute("clave") == clave))
                return new[] { "Usuario o contraseña incorrectos", "401", "El usuario " + usuario + " no está autorizado", "" };
            XElement t = Timbrar(null, xml, referencia, prueba, true, out string[] error);
            return t == null ? new[] { error[1], error[0], error[1], "" } : new[] { "", "", "", t.Value };
        }
    }
}
