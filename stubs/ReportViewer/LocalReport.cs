// Stand-in for the report renderer (Microsoft.Reporting.WinForms.LocalReport). It does not lay out the report
// definition: Render("PDF") checks the definition's data sets and parameters against what was supplied and writes,
// through PDFsharp, a plain PDF listing the parameters and, per data set, the rows of its data source (declared fields).
namespace Microsoft.Reporting.WinForms
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using PdfSharp.Drawing;
    using PdfSharp.Fonts;
    using PdfSharp.Pdf;

    public class LocalReport
    {
        private const int AnchoLinea = 100;
        private string definicion;
        private readonly List<ReportParameter> parametros = new List<ReportParameter>();

        public LocalReport()
        {
            DataSources = new ReportDataSourceCollection();
        }

        public string ReportPath { get; set; }

        public string DisplayName { get; set; }

        public ReportDataSourceCollection DataSources { get; private set; }

        public void LoadReportDefinition(Stream report)
        {
            LoadReportDefinition(new StreamReader(report));
        }

        public void LoadReportDefinition(TextReader report)
        {
            definicion = report.ReadToEnd();
        }

        public void SetParameters(ReportParameter parameter)
        {
            SetParameters(new[] { parameter });
        }

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (ReportParameter p in parameters)
            {
                parametros.RemoveAll(x => x.Name == p.Name);
                parametros.Add(p);
            }
        }

        public byte[] Render(string format)
        {
            string mimeType, encoding, extension;
            string[] streams;
            Warning[] warnings;
            return Render(format, null, out mimeType, out encoding, out extension, out streams, out warnings);
        }

        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding, out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            // Only PDF renders; the real LocalReport also renders to Excel, Word and image
            // formats.
            if (!string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Rendering format '" + format + "' is not supported; only PDF.");
            if (definicion == null && string.IsNullOrEmpty(ReportPath))
                throw new InvalidOperationException("The report definition for report '" + DisplayName + "' has not been specified.");

            XDocument doc = XDocument.Parse(definicion ?? File.ReadAllText(ReportPath));
            List<string> lineas = new List<string> { "Report: " + (DisplayName ?? Path.GetFileNameWithoutExtension(ReportPath ?? "")) };

            HashSet<string> declarados = new HashSet<string>(Elementos(doc.Root, "ReportParameter").Select(e => (string)e.Attribute("Name")));
            // An undefined parameter fails only here, at render time and as
            // InvalidOperationException; the real LocalReport rejects it in SetParameters with its
            // own exception type.
            foreach (ReportParameter p in parametros)
            {
                if (!declarados.Contains(p.Name))
                    throw new InvalidOperationException("An attempt was made to set a report parameter '" + p.Name + "' that is not defined in this report.");
                lineas.Add(p.Name + " = " + p.Value);
            }

            List<XElement> dataSets = Elementos(doc.Root, "DataSet").ToList();
            if (dataSets.Count == 0)
            {
                foreach (ReportDataSource rds in DataSources)
                    Listar(lineas, rds.Name, rds.Value as DataTable, null);
            }
            foreach (XElement ds in dataSets)
            {
                string nombre = (string)ds.Attribute("Name");
                ReportDataSource rds = DataSources.FirstOrDefault(x => x.Name == nombre);
                if (rds == null)
                    throw new InvalidOperationException("A data source instance has not been supplied for the data source '" + nombre + "'.");
                List<string> campos = Elementos(ds, "Field").Select(f => Elementos(f, "DataField").Select(d => d.Value).FirstOrDefault() ?? (string)f.Attribute("Name")).ToList();
                Listar(lineas, nombre, rds.Value as DataTable, campos);
            }

            mimeType = "application/pdf";
            encoding = null;
            fileNameExtension = "pdf";
            streams = new string[0];
            // deviceInfo is ignored and no warnings are ever reported.
            warnings = new Warning[0];
            return EscribirPdf(lineas);
        }

        private static IEnumerable<XElement> Elementos(XElement padre, string nombre)
        {
            return padre.Descendants().Where(e => e.Name.LocalName == nombre);
        }

        private static void Listar(List<string> lineas, string nombre, DataTable tabla, List<string> campos)
        {
            int filas = tabla == null ? 0 : tabla.Rows.Count;
            lineas.Add("");
            lineas.Add("[" + nombre + "] " + filas + " row(s)");
            for (int i = 0; i < filas; i++)
            {
                DataRow r = tabla.Rows[i];
                lineas.Add("  #" + (i + 1));
                foreach (string c in campos ?? tabla.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToList())
                {
                    object v = tabla.Columns.Contains(c) ? r[c] : "(no such column)";
                    byte[] bytes = v as byte[];
                    string texto = bytes != null ? "(" + bytes.Length + " bytes)" : Convert.ToString(v).Replace("\r", "").Replace("\n", " ");
                    string linea = "    " + c + ": " + texto;
                    for (int k = 0; k < linea.Length; k += AnchoLinea)
                        lineas.Add((k == 0 ? "" : "      ") + linea.Substring(k, Math.Min(AnchoLinea, linea.Length - k)));
                }
            }
        }

        private static byte[] EscribirPdf(List<string> lineas)
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new FuenteMonoespaciada();
            XFont fuente = new XFont("Mono", 8);
            using (PdfDocument pdf = new PdfDocument())
            {
                PdfPage pagina = null;
                XGraphics g = null;
                double y = 0;
                foreach (string linea in lineas)
                {
                    if (g == null || y > pagina.Height.Point - 40)
                    {
                        if (g != null)
                            g.Dispose();
                        pagina = pdf.AddPage();
                        g = XGraphics.FromPdfPage(pagina);
                        y = 40;
                    }
                    g.DrawString(linea, fuente, XBrushes.Black, 30, y);
                    y += 10;
                }
                g.Dispose();
                using (MemoryStream ms = new MemoryStream())
                {
                    pdf.Save(ms);
                    return ms.ToArray();
                }
            }
        }

        // Every family resolves to one monospaced TrueType font found on the machine.
        private class FuenteMonoespaciada : IFontResolver
        {
            private static readonly string[] Rutas =
            {
                "/usr/share/fonts/truetype/dejavu/DejaVuSansMono.ttf",
                "/usr/share/fonts/TTF/DejaVuSansMono.ttf",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "cour.ttf"),
            };

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new FontResolverInfo("Mono");
            }

            public byte[] GetFont(string faceName)
            {
                string ruta = Rutas.FirstOrDefault(File.Exists);
                if (ruta == null)
                    throw new FileNotFoundException("No monospaced font found (install fonts-dejavu-core): " + string.Join(", ", Rutas));
                return File.ReadAllBytes(ruta);
            }
        }
    }
}
