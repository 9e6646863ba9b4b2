// Stand-in for the Excel program (Microsoft.Office.Interop.Excel), which cannot run here: only the members
// that the window helpers call. The workbook keeps its cells in memory and SaveAs writes a real .xlsx
// through ClosedXML, whatever format is asked for.
using System.Collections.Generic;
using System.IO;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
	public enum XlFileFormat { xlWorkbookNormal = -4143 }
	public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }

	public class _Application
	{
		public _Application Application { get { return this; } }
		public bool Visible { get; set; }
	}

	public class Application : _Application
	{
		public Workbooks Workbooks { get; } = new Workbooks();
		public void Quit() { }
	}

	public class Workbooks
	{
		public Workbook Add(object template) { return new Workbook(); }
	}

	public class Workbook
	{
		private readonly XLWorkbook libro = new XLWorkbook();
		private readonly Sheets hojas = new Sheets();

		public Workbook() { hojas.Agregar(new Worksheet(libro.AddWorksheet("Hoja1"))); }
		public Sheets Worksheets { get { return hojas; } }
		public Worksheet ActiveSheet { get { return hojas[1]; } }

		public void SaveAs(object filename, object fileFormat, object password, object writeResPassword, object readOnlyRecommended,
			object createBackup, XlSaveAsAccessMode accessMode, object conflictResolution, object addToMru, object textCodepage,
			object textVisualLayout, object local)
		{
			using (FileStream archivo = new FileStream((string)filename, FileMode.Create, FileAccess.Write))
				libro.SaveAs(archivo);
		}

		public void Close(object saveChanges, object filename, object routeWorkbook) { libro.Dispose(); }
	}

	public class Sheets
	{
		private readonly List<Worksheet> lista = new List<Worksheet>();
		internal void Agregar(Worksheet hoja) { lista.Add(hoja); }
		//Las hojas se cuentan desde 1
		public Worksheet this[object indice] { get { return lista[(int)indice - 1]; } }
	}

	public class Worksheet
	{
		internal Worksheet(IXLWorksheet hoja) { Cells = new Range(hoja); }
		public Range Cells { get; }
	}

	public class Range
	{
		private readonly IXLWorksheet hoja;
		internal Range(IXLWorksheet hoja) { this.hoja = hoja; }

		/// <summary>
		/// Cells always read back as text, so numbers stay strings; in Excel, Cells[row, column]
		/// gives a Range.
		/// </summary>
		public object this[object row, object column]
		{
			get { return hoja.Cell((int)row, (int)column).Value.ToString(); }
			set { hoja.Cell((int)row, (int)column).Value = value == null ? "" : value.ToString(); }
		}
	}
}
