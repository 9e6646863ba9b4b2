/*
 * Imports delivery notes from a delimited text file into the database inside one transaction, then
 * writes a text log of the run. The three public entry points only choose the separator (tab, pipe
 * or comma) and hand off to Importar. Importar first loads every line into a 23-column DataTable
 * and collects the distinct folios in first-seen order. It then builds one Remisiones per folio,
 * with one concept per line and its taxes and totals, and inserts it. Bad lines and rejected notes
 * are logged and counted without stopping the run, while any other exception rolls back
 * everything. GenerarArchivoRegistro is called afterwards to dump the collected messages and
 * counters to a file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class RemisionesImportacion
    {
        /// <summary>
        /// Collected log of the run: one item per unreadable line, one per folio outcome, and two
        /// more on a fatal failure. It lives on the instance, so repeated imports on one object add
        /// to the same list.
        /// </summary>
        private List<ErrorLogItem> mensajesSistema;
        /// <summary>
        /// Count of notes whose Insertar returned true; reset to zero if the whole import fails.
        /// </summary>
        private int _procesadoCorrectamente;
        /// <summary>
        /// Count of notes whose Insertar returned false; also reset to zero on a fatal failure.
        /// </summary>
        private int _procesadoConError;
        /// <summary>
        /// Lines that could not be split into 23 fields. This counter is not reset on a fatal
        /// failure, unlike the others.
        /// </summary>
        private int _leidosConError;
        /// <summary>
        /// Counts every line read, good or bad, so lines read correctly are this value minus
        /// _leidosConError.
        /// </summary>
        private int _leidosTotal;
                
        public RemisionesImportacion()
        {
            mensajesSistema = new List<ErrorLogItem>();
        }

        public Boolean ImportarDesdeArchivoTAB(DAConexion cnx, string fullPathArchivo)
        {
            // Tab-separated input; the file must still end in .txt or .csv.
            return Importar(cnx, '\t',  fullPathArchivo);
        }

        public Boolean ImportarDesdeArchivoPIPE(DAConexion cnx, string fullPathArchivo)
        {
            return Importar(cnx, '|', fullPathArchivo);
        }

        public Boolean ImportarDesdeArchivoCSV(DAConexion cnx, string fullPathArchivo)
        {
            return Importar(cnx, ',', fullPathArchivo);
        }

        /// <summary>
        /// Returns false only when an exception reaches the outer catch. Notes rejected by Insertar
        /// are logged, but the result is still true and the rest of the batch is committed.
        /// </summary>
        private Boolean Importar(DAConexion cnx, char separador, string fullPathArchivo)
        {
            FileInfo informacionArchivo = null;
            StreamReader sr = null;
            //TABLA DE TRABAJO
            var data = new System.Data.DataTable();
            // Only the first two columns are named, because the Select filter below refers to
            // Folio by name; every other column is reached by position, so the order of these Add
            // calls must match the field order in the file.
            data.Columns.Add(new System.Data.DataColumn("ClaveUnica"));
            data.Columns.Add(new System.Data.DataColumn("Folio"));
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());
            data.Columns.Add(new System.Data.DataColumn());

            DataRow[] ResultadosFoliosRemisiones;
            // Distinct folios in first-seen order; List.Contains makes this a linear search for
            // each line.
            List<string> FoliosRemisiones = new List<string>();

            Remisiones remision;
            RemisionesConceptos concepto;
            RemisionesImpuestosRetenciones retencion;
            RemisionesImpuestosTraslados traslado;

            bool encontroErrores=false;
            string[] campos = null;
            string linea;
            // Running sums for the current folio, recomputed as each of its lines is added.
            decimal Total = 0, Importe = 0, Descuento = 0, ImpuestosTrasladados = 0, ImpuestosRetenidos = 0;
            char sepa = separador;

            try
            {
                // The transaction is opened before the file checks, so a missing file or a wrong
                // extension also ends in the outer catch and a rollback.
                cnx.BeginTransaction();
                informacionArchivo = new System.IO.FileInfo(fullPathArchivo);
                if (!File.Exists(fullPathArchivo))
                {
                    throw new Exception("El archivo " + fullPathArchivo + " No existe");
                }

                // The comparison is exact and case-sensitive, so ".TXT" is rejected. The separator
                // is not tied to the extension: a .csv can be read as tab-separated.
                if (informacionArchivo.Extension != ".txt" && informacionArchivo.Extension != ".csv")
                {
                    throw new Exception("El tipo de archivo " + informacionArchivo.Extension + " no es reconocido por la importacion");        
                }
                sr = new StreamReader(fullPathArchivo);

                // Every line is treated as data, including blank or heading lines, which usually
                // fail the field count and are logged as errors.
                while ((linea = sr.ReadLine()) != null)
                {
                    try
                    {
                        // A line with fewer than 23 fields throws IndexOutOfRangeException while
                        // the arguments to Rows.Add are built, so nothing is added for it. Fields
                        // past the 23rd are ignored, and only trailing spaces are trimmed.
                        campos = linea.Split(sepa);
                        data.Rows.Add(
                            campos[0].TrimEnd(),//      ClaveUnica 
                            campos[1].TrimEnd(),//      Folio 
                            campos[2].TrimEnd(),//      ClaveSucursalEmisor 
                            campos[3].TrimEnd(),//      RFC Emisor 
                            campos[4].TrimEnd(),//      ClaveSucursalReceptor 
                            campos[5].TrimEnd(),//      ClaveAsociadoReceptor 
                            campos[6].TrimEnd(),//      MetodoPago 
                            campos[7].TrimEnd(),//      FormaPago 
                            campos[8].TrimEnd(),//      CondicionesPago 
                            campos[9].TrimEnd(),//      Moneda 
                            campos[10].TrimEnd(),//     Cantidad
                            campos[11].TrimEnd(),//     ValorUnitario
                            campos[12].TrimEnd(),//     Importe
                            campos[13].TrimEnd(),//     Descripcion
                            campos[14].TrimEnd(),//     Descuento
                            campos[15].TrimEnd(),//     um
                            campos[16].TrimEnd(),//     num_ident
                            campos[17].TrimEnd(),//     trasladar_iva
                            campos[18].TrimEnd(),//     tasa_iva
                            campos[19].TrimEnd(),//     trasladar_ieps
                            campos[20].TrimEnd(),//     tasa_ieps
                            campos[21].TrimEnd(),//     retener_iva
                            campos[22].TrimEnd()//      retener_isr
                             );
                        // Lines are grouped by folio in the order each folio first appears.
                        if (!FoliosRemisiones.Contains(campos[1].TrimEnd()))
                        {
                            FoliosRemisiones.Add(campos[1].TrimEnd());                            
                        }
                    }
                    catch (Exception e)
                    {
                        // The line is logged with its text and skipped; reading continues with the
                        // next line.
                        mensajesSistema.Add(new ErrorLogItem(e.Message, "Error al leer el registro: " + linea));
                        _leidosConError++;
                    }                    
                    _leidosTotal++;
                }
                sr.Close();

                for (int i = 0; i < FoliosRemisiones.Count; i++)
                {
                    // Fetches every stored row whose Folio matches the current folio. Each folio
                    // in the list was added right after its row, so this result is never empty.
                    ResultadosFoliosRemisiones = data.Select("Folio = " + DAUtileriasSQL.CadenaParaSQL(FoliosRemisiones[i]));
                    remision = new Remisiones();
                    // The sums are reset for every folio, so a note's totals are those of its own lines.
                    Total = 0;
                    Importe = 0;
                    Descuento = 0;
                    ImpuestosRetenidos = 0;
                    ImpuestosTrasladados = 0;
                    // Header fields are reassigned from every line of the folio, so the last
                    // line's ClaveUnica, payment data, issuer, receiver and currency are the ones
                    // saved. The lookup calls also run once per line.
                    foreach (DataRow result in ResultadosFoliosRemisiones)
                    {
                        remision.EstaCancelado = "0";
                        remision.GeneroNotaCredito = "0";
                        remision.EstaFacturado = "0";
                        remision.FechaRemision = DateTime.Now;
                        remision.IdEstatus = "";
                        remision.ClaveUnica = result[0].ToString();
                        remision.Folio = result[1].ToString();
                        remision.MetodoDePago = result[6].ToString();
                        remision.FormaDePago = result[7].ToString();
                        remision.CondicionesDePago = result[8].ToString();                        
                        
                        //DatosEmisor
                        if (result[3].ToString() == "")
                        {
                            remision.PrepararDatosEmisorPorRFCCompania(cnx, result[2].ToString());
                        }
                        else
                        {
                            remision.PrepararDatosEmisorPorClaveSucursal(cnx, result[3].ToString());
                        }

                        //DatosReceptor
                        remision.PrepararDatosReceptorPorClaveAsociado(cnx, result[5].ToString(),"1","1");
                        
                        //Moneda
                        remision.IdMoneda = result[9].ToString();
                        //CONCEPTOS

                        concepto = new RemisionesConceptos();
                        concepto.Cantidad = result[10].ToString();
                        concepto.ValorUnitario = result[11].ToString();
                        concepto.Importe = result[12].ToString();
                        concepto.Descripcion = result[13].ToString();
                        concepto.PorcentajeDescuento = result[14].ToString();
                        concepto.UnidadMedida = result[15].ToString();
                        concepto.NumeroIdentificacion = result[16].ToString();
                        concepto.TrasladarIVA = result[17].ToString();
                        concepto.TrasladarIEPS = result[19].ToString();
                        concepto.RetenerIVA = result[21].ToString();
                        concepto.RetenerISR = result[22].ToString();
                        // Transfer rates come straight from columns 18 and 20 and are read as
                        // percentages further down.
                        concepto.TasaIVA = result[18].ToString();
                        concepto.TasaIEPS = result[20].ToString();
                        // The line's withheld rates and tax amounts are filled below from the taxes
                        // that apply to it.
                        concepto.TasaIvaRet = concepto.TasaIsrRet = "0";
                        concepto.ImporteIvaTras = concepto.ImporteIepsTras = concepto.ImporteIvaRet = concepto.ImporteIsrRet = "0";

                        //IMPUESTOS TRASLADADOS
                        if(concepto.TrasladarIVA=="1")
                        {
                            traslado = new RemisionesImpuestosTraslados();
                            traslado.Tasa = result[18].ToString();
                            // Example: Importe "250" and Tasa "16" give 250 × 0.16 = 40.00.
                            // decimal.Parse uses the current culture, and a malformed amount or
                            // rate throws here, outside the per-line catch, which aborts and rolls
                            // back the whole file.
                            traslado.Importe = Math.Round(decimal.Parse(concepto.Importe) * (decimal.Parse(traslado.Tasa) / 100), 2).ToString();
                            traslado.Impuesto = "IVA";
                            concepto.ImporteIvaTras = traslado.Importe;
                            remision.Impuestos.Traslados.Add(traslado);
                            ImpuestosTrasladados += decimal.Parse(traslado.Importe);
                        }

                        // IEPS follows the same pattern as IVA, using the rate in column 20.
                        if(concepto.TrasladarIEPS=="1")
                        {
                            traslado = new RemisionesImpuestosTraslados();
                            traslado.Tasa = result[20].ToString();
                            traslado.Importe = Math.Round(decimal.Parse(concepto.Importe) * (decimal.Parse(traslado.Tasa) / 100), 2).ToString();
                            traslado.Impuesto = "IEPS";
                            concepto.ImporteIepsTras = traslado.Importe;
                            remision.Impuestos.Traslados.Add(traslado);
                            ImpuestosTrasladados += decimal.Parse(traslado.Importe);
                        }

                        //IMPUESTOS RETENIDOS
                        if(concepto.RetenerIVA=="1")
                        {
                            retencion = new RemisionesImpuestosRetenciones();
                            // Withholding rates come from stored parameters looked up with
                            // remision.IdCompania and IdSucursal as they stand after the issuer
                            // calls above, so this block must stay after those calls.
                            retencion.Tasa = DAUtileriasSQL.ObtenerParametro(cnx, remision.IdCompania, remision.IdSucursal, "TasaIVARetener");
                            // Example: Importe 100 at a rate of 10.6667 gives 10.6667, which
                            // rounds to 10.67.
                            retencion.Importe = Math.Round(decimal.Parse(concepto.Importe) * (decimal.Parse(retencion.Tasa) / 100), 2).ToString();
                            retencion.Impuesto = "IVA";
                            concepto.TasaIvaRet = retencion.Tasa;
                            concepto.ImporteIvaRet = retencion.Importe;
                            remision.Impuestos.Retenciones.Add(retencion);
                            ImpuestosRetenidos += decimal.Parse(retencion.Importe);
                        }
                        if(concepto.RetenerISR=="1")
                        {
                            retencion = new RemisionesImpuestosRetenciones();
                            // Same as the IVA withholding, using the TasaISRRetener parameter.
                            retencion.Tasa = DAUtileriasSQL.ObtenerParametro(cnx, remision.IdCompania, remision.IdSucursal, "TasaISRRetener");
                            retencion.Importe = Math.Round(decimal.Parse(concepto.Importe) * (decimal.Parse(retencion.Tasa) / 100), 2).ToString();
                            retencion.Impuesto = "ISR";
                            concepto.TasaIsrRet = retencion.Tasa;
                            concepto.ImporteIsrRet = retencion.Importe;
                            remision.Impuestos.Retenciones.Add(retencion);
                            ImpuestosRetenidos += decimal.Parse(retencion.Importe);
                        }

                        //Agregar conceptos a Remision
                        remision.Conceptos.Add(concepto);
                        Importe += decimal.Parse(concepto.Importe);
                        // An empty Descuento counts as zero; any other text must parse as a
                        // decimal or the whole import aborts.
                        Descuento += decimal.Parse(concepto.Descuento == "" ? "0" : concepto.Descuento);
                        // Total comes from the running sums. For a single line: Importe 100,
                        // Descuento 0, IVA 16 and ISR 10 give 106.
                        Total = (Importe - Descuento) + ImpuestosTrasladados - ImpuestosRetenidos;


                        //DatosFiscales
                        remision.Impuestos.TotalImpuestosRetenidos = ImpuestosRetenidos.ToString("N2");
                        remision.Impuestos.TotalImpuestosTrasladados = ImpuestosTrasladados.ToString("N2");
                        remision.Total = Total.ToString("N2");
                        remision.SubTotal = Importe.ToString("N2");
                        remision.Descuento = Descuento.ToString("N2");
                    }
                    //Inserta remision
                    if (!remision.Insertar(cnx))
                    {
                        var Mensaje = "";
                        // The note's own messages are joined with no separator between them.
                        foreach (var msg in remision.MensajesSistema.ListaMensajes) { 
                            Mensaje += msg.TextoMensaje;
                        }
                        mensajesSistema.Add(new ErrorLogItem(FoliosRemisiones[i], Mensaje));
                        _procesadoConError++;
                    }
                    else {
                        mensajesSistema.Add(new ErrorLogItem(FoliosRemisiones[i], "Importado Correctamente"));
                        _procesadoCorrectamente++;
                    }
                }
                // Reached only when nothing escaped, so both the accepted notes and the logged
                // rejections of this run take effect together.
                cnx.CommitTransaction();
            }
            catch (Exception e)
            {
                // Any escaping exception lands here, whether from file checks, number parsing or
                // database calls. Messages already added, including "Importado Correctamente"
                // entries, stay in the list even though their inserts are rolled back.
                encontroErrores = true;
                mensajesSistema.Add(new ErrorLogItem("000000000", "Se produjo un error en la lectura del archivo: \n" + fullPathArchivo + "\n" + "Ningun registor fue procesado, todas las transacciones fueron abortadas."));
                mensajesSistema.Add(new ErrorLogItem("000000000", e.Message));
                // The three counters are zeroed, but _leidosConError keeps its value.
                _leidosTotal = 0;
                _procesadoConError = 0;
                _procesadoCorrectamente = 0;
                // Undoes every insert made since the BeginTransaction call at the start.
                cnx.RollbackTransaction();
            }
            return !encontroErrores;
        }
        
        
        /// <summary>
        /// Writes the collected messages and counters to the given path, replacing any existing
        /// file. It returns true on success; any failure is rethrown as a new exception, so false
        /// is never returned.
        /// </summary>
        public Boolean GenerarArchivoRegistro(string fullPathArchivoResultado)
        {
            Boolean encontroError = false;
            try
                {
                    using (StreamWriter sw = new StreamWriter(fullPathArchivoResultado))
                    {
                        //Log de Ejecución
                        sw.WriteLine(new ErrorLogItem().Fecha + "| PROCESO INICIADO =============== ");
                        foreach (ErrorLogItem item in mensajesSistema)
                        {
                            // Each message is printed as "Folio : Registro - Mensaje", including
                            // entries that hold an unreadable line rather than a folio.
                            sw.WriteLine(item.Fecha + "| Folio : " + item.Registro + " - " + item.Mensaje);
                        }
                        sw.WriteLine();
                        sw.WriteLine(new ErrorLogItem().Fecha + "| !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                        // This WriteLine overload fills {0} with the counter value.
                        sw.WriteLine(new ErrorLogItem().Fecha + "| Registros leidos: {0} ", _leidosTotal);
                        sw.WriteLine(new ErrorLogItem().Fecha + "| Registros leidos con error: {0} ", _leidosConError);
                        // Derived as total minus errors. After a fatal failure the total is zero
                        // while the error count is kept, so three bad lines would show -3 here.
                        sw.WriteLine(new ErrorLogItem().Fecha + "| Registros leidos correctamente: {0} ", _leidosTotal - _leidosConError);
                        // Counts notes attempted, accepted plus rejected, which equals the number
                        // of distinct folios when no fatal error occurred.
                        sw.WriteLine(new ErrorLogItem().Fecha + "| Remisiones procesadas: {0} ", _procesadoConError + _procesadoCorrectamente);
                        sw.WriteLine(new ErrorLogItem().Fecha + "| Remisiones procesadas: con error {0} ", _procesadoConError);
                        sw.WriteLine(new ErrorLogItem().Fecha + "| Remisiones procesadas: correctamente {0} ", _procesadoCorrectamente);
                        sw.WriteLine(new ErrorLogItem().Fecha + "| !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");

                        sw.WriteLine();
                        sw.WriteLine(new ErrorLogItem().Fecha + "| PROCESO TERMINADO ============== ");
                        // Passing '\n' writes that character and then the line terminator, leaving
                        // two line breaks at the end.
                        sw.WriteLine('\n');
                        sw.Close();
                    }
                }
                catch (Exception e)
                {
                    encontroError = true;
                    // Wraps the original message in a new exception, so the caller sees the
                    // failure instead of a false return.
                    throw new Exception("Hubo errores al generar el archivo de salida \n" + e.Message);
                }
            return !encontroError;
                
        }

    }
}
