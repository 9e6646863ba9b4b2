/*
 * Imports asociados from a text file whose lines hold fields separated by '|'. IniciarImportacion
 * first processes the file, then writes a results report. Each non-blank line is validated, its
 * RFC normalized and looked up, and the asociado is inserted, updated or skipped depending on the
 * chosen action. An inserted or updated asociado gets its fiscal address from the line. Counters
 * and the error log are instance state that ProcesarArchivo resets and GenerarReporteResultados
 * reads, so the two must run in that order; every database step opens its own DAConexion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class AsociadosImportacion
    {
        // Constantes para los defaults
        private const string ARCHIVO_CSV_DEFAULT = @"c:\archivo.csv";
        private const string EXTENSION_OMISION = "csv";
        private const string FILTRO =
            "Comma-Separated Values (*.csv)|*.csv|Archivo de Texto (*.txt)|*.txt|Todos(*.*)|*.*";

        // configuración
        private const char SEPARADOR = '|';

        // acciones
        private const int ACCION_NO_ACCION = 0;
        /// <summary>
        /// Only ACCION_ACTUALIZAR is tested; any other value passed to IniciarImportacion,
        /// including ACCION_IGNORAR or 0, skips lines whose RFC already exists.
        /// </summary>
        private const int ACCION_ACTUALIZAR = 1;
        private const int ACCION_IGNORAR = 2;

        // layout de la línea a importar
        private const int CAMPOS_LINEA = 17;
        /// <summary>
        /// Positions 0 to 16 are required, which is why CAMPOS_LINEA is 17: a line needs at least
        /// 16 separators. Positions 17 and 18 are optional extras after them.
        /// </summary>
        private const int POS_TIPO_ASOCIADO = 0;
        private const int POS_RAZON_SOCIAL = 1;
        private const int POS_RFC = 2;
        private const int POS_CALLE = 3;
        private const int POS_NUM_EXTERIOR = 4;
        private const int POS_NUM_INTERIOR = 5;
        private const int POS_ENTRE_CALLES = 6;
        private const int POS_COLONIA = 7;
        private const int POS_LOCALIDAD = 8;
        private const int POS_REFERENCIA = 9;
        private const int POS_MUNICIPIO = 10;
        private const int POS_ENTIDAD = 11;
        private const int POS_PAIS = 12;
        private const int POS_CODIGO_POSTAL = 13;
        private const int POS_TELEFONO = 14;
        private const int POS_FAX = 15;
        private const int POS_EMAIL = 16;
        /// <summary>
        /// Read only when the line has at least 18 fields, with POS_ID_ADDENDA serving as that
        /// length threshold; position 18 itself is never read.
        /// </summary>
        private const int POS_PRECIO_LISTA = 17;
        private const int POS_ID_ADDENDA = 18;

        // propiedades
        public string PathReporteResultados
        {
            // Empty when the parameterless constructor was used, which makes report generation
            // fail.
            get { return pathReporteResultados; }
        }

        public string ReporteResultados
        {
            // Receives the full path of the written report file, not its text, because
            // GenerarReporteResultados hands back the path through its out parameter.
            get { return reporteResultados; }
        }
        
        // log de errores
        List<ErrorLogItem> errorLog = new List<ErrorLogItem>();

        // contadores
        int registrosLeidos = 0;
        /// <summary>
        /// Each non-blank line increments exactly one of registrosOk, registrosIgnorados or
        /// registrosError, so together they equal registrosLeidos.
        /// </summary>
        int registrosOk = 0;
        int registrosIgnorados = 0;
        int registrosError = 0;
        string pathReporteResultados = string.Empty;
        string reporteResultados = string.Empty;

        // constructor
        public AsociadosImportacion(string pathReporte)
        {
            pathReporteResultados = pathReporte ;            
        }

        public AsociadosImportacion() : this (string.Empty)
        {
        }

        // iniciar la importación
        public void IniciarImportacion(string nombreArchivo,
            int accionSiRFCExiste)
        {
            // If the file cannot be opened the exception reaches the caller and no report is
            // written; if the report path is invalid, the lines have already been saved to the
            // database before the exception.
            ProcesarArchivo(nombreArchivo, accionSiRFCExiste);
            GenerarReporteResultados(out this.reporteResultados);
        }

        // rutinas privadas

        // obtener los campos de la línea
        private string[] ObtenerCamposLinea(string linea)
        {
            // No quoting or escaping: a '|' inside a value shifts every later field.
            return linea.Split(SEPARADOR);
        }

        // verificar si existe el RFC
        private bool ExisteRFC(string rfc)
        {
            // Table name and condition for ExisteRegistro; the RFC is already normalized by
            // ProcesarLinea, so the match is against the uppercase form without spaces or hyphens.
            string step = "asociados";
            string condicion = "rfc = " + DAUtileriasSQL.CadenaParaSQL(rfc);

            using (DAConexion cnx = new DAConexion())
            {
                return DAUtileriasSQL.ExisteRegistro(cnx,
                    step,
                    condicion);
            }
        }

        // insertar un registro nuevo
        private string InsertarRegistro(string[] camposLinea)
        {
            using (DAConexion cnx = new DAConexion())
            {
                Asociados asociado = new Asociados();

                // int.Parse accepts the surrounding spaces that ProcesarLinea's trimmed type check
                // also allowed, e.g. " 2 ".
                asociado.IdTipoAsociado = (Asociados.TipoAsociado)int.Parse(camposLinea[POS_TIPO_ASOCIADO]);
                asociado.RazonSocial = camposLinea[POS_RAZON_SOCIAL];
                asociado.RFC = camposLinea[POS_RFC];

                // With exactly 17 fields PrecioLista becomes empty on insert; with 18 or more it
                // takes field 17.
                if (camposLinea.Length >= POS_ID_ADDENDA)
                {
                    asociado.PrecioLista = camposLinea[POS_PRECIO_LISTA];
                }
                else
                {
                    asociado.PrecioLista = "";
                }
                LlenarDireccion(asociado, camposLinea);

                // On failure the Asociados object's last message is returned and becomes the
                // line's error.
                if (asociado.Insertar(cnx))
                {
                    return "";
                }
                else
                {
                    return asociado.MensajesSistema.UltimoMensaje();
                }

            }
        }

        // llenar la dirección fiscal del asociado con los campos de la línea
        private void LlenarDireccion(Asociados asociado, string[] camposLinea)
        {
            // Only the first fiscal address is touched; if the asociado has none, a new one is
            // added, and its ids are not set here.
            AsociadosDirecciones direccion = asociado.Direcciones.Find(d => d.IdTipoDireccion == AsociadosDirecciones.TipoDireccion.Fiscal);
            if (direccion == null)
            {
                direccion = new AsociadosDirecciones();
                direccion.IdTipoDireccion = AsociadosDirecciones.TipoDireccion.Fiscal;
                asociado.Direcciones.Add(direccion);
            }
            direccion.Calle = camposLinea[POS_CALLE];
            direccion.NumeroExterior = camposLinea[POS_NUM_EXTERIOR];
            direccion.NumeroInterior = camposLinea[POS_NUM_INTERIOR];
            direccion.EntreCalles = camposLinea[POS_ENTRE_CALLES];
            direccion.Colonia = camposLinea[POS_COLONIA];
            direccion.Localidad = camposLinea[POS_LOCALIDAD];
            direccion.Referencia = camposLinea[POS_REFERENCIA];
            direccion.Municipio = camposLinea[POS_MUNICIPIO];
            direccion.Estado = camposLinea[POS_ENTIDAD];
            direccion.Pais = camposLinea[POS_PAIS];
            direccion.CodigoPostal = camposLinea[POS_CODIGO_POSTAL];
            direccion.Telefono = camposLinea[POS_TELEFONO];
            direccion.Fax = camposLinea[POS_FAX];
            direccion.EMail = camposLinea[POS_EMAIL];
        }

        // obtener el asociado de un RFC
        private string ObtenerIdAsociado(string rfc)
        {
            string sql;

            sql = "select id_asociado from asociados where rfc = "
                + DAUtileriasSQL.CadenaParaSQL(rfc);

            using (DAConexion cnx = new DAConexion())
            {
                string idAsociado;

                idAsociado = DAUtileriasSQL.EjecutarConsultaSQL(cnx, sql);
                
                // No matching row yields "0", which ActualizarRegistro then uses for Consultar and
                // Modificar.
                if (idAsociado == string.Empty)
                {
                    idAsociado = "0";
                }

                return idAsociado;
            }
        }

        // actualizar un registro
        private string ActualizarRegistro(string[] camposLinea)
        {
            using (DAConexion cnx = new DAConexion())
            {
                Asociados asociado = new Asociados();
                string idAsociado;

                // Looked up through a separate connection from the one opened here.
                idAsociado = ObtenerIdAsociado(camposLinea[POS_RFC]);

                asociado.IdAsociado = idAsociado;
                // The result of Consultar is not checked; the line's outcome depends only on
                // Modificar.
                asociado.Consultar(cnx);
                LlenarDireccion(asociado, camposLinea);

                asociado.IdTipoAsociado = (Asociados.TipoAsociado)int.Parse(camposLinea[POS_TIPO_ASOCIADO]);
                asociado.RazonSocial = camposLinea[POS_RAZON_SOCIAL];
                asociado.RFC = camposLinea[POS_RFC];
                
                // campos opcionales
                if (camposLinea.Length >= POS_ID_ADDENDA)
                {
                    asociado.PrecioLista = camposLinea[POS_PRECIO_LISTA];
                }

                if (asociado.Modificar(cnx))
                {
                    return "";
                }
                else
                {
                    return asociado.MensajesSistema.UltimoMensaje();
                }
            }
        }

        // procesar cada línea recibida
        private void ProcesarLinea(string linea, int accion)
        {
            string[] camposLinea;
            string resultado;
             
            // leemos los campos de la línea
            camposLinea = ObtenerCamposLinea(linea);
                
            // tener el número mínimo de campos
            if (camposLinea.Length >= CAMPOS_LINEA)
            {
                // Any exception inside, thrown here or coming from the insert and update helpers,
                // counts the line as an error with its message. The RFC is normalized first, e.g.
                // " abc-123 " becomes "ABC123".
                try
                {
                    // formatear el RFC
                    camposLinea[POS_RFC] = camposLinea[POS_RFC].Replace(" ", "").Replace("-", "").Trim().ToUpper();

                    // validaciones tipo de asociado
                    if (camposLinea[POS_TIPO_ASOCIADO].Trim() != "1"
                        && camposLinea[POS_TIPO_ASOCIADO].Trim() != "2"
                        && camposLinea[POS_TIPO_ASOCIADO].Trim() != "3")
                    {
                        throw new Exception("El tipo de asociado debe ser 1 (Cliente), 2 (Proveedor) ó 3 (Ambos)");
                    }

                    string rfc = camposLinea[POS_RFC];
                    // Each line does its own existence check, so a repeated RFC later in the same
                    // file finds the row inserted by the earlier line.
                    bool existeRFC = ExisteRFC(rfc);
               
                    if (existeRFC)
                    {
                        if (accion == ACCION_ACTUALIZAR)
                        {
                            resultado = ActualizarRegistro(camposLinea);
                            
                            if (resultado.Trim() != "")
                            {
                                throw new Exception(resultado);
                            }
                            else
                            {
                                registrosOk++;
                            }
                        }
                        else
                        {
                            registrosIgnorados++;
                            // Ignored lines are also added to the error log, so they appear in the
                            // report's error detail.
                            errorLog.Add(new ErrorLogItem(linea, "Ignorado por ya existir el RFC"));
                        }
                    }
                    else
                    {
                        resultado = InsertarRegistro(camposLinea);
                        if (resultado.Trim() != "")
                        {
                            throw new Exception(resultado);
                        }
                        else
                        {
                            registrosOk++;
                        }
                    }
                }
                catch(Exception ex)
                {
                    registrosError++;
                    errorLog.Add(new ErrorLogItem(linea, ex.Message));
                }
            }
            else
            {
                registrosError++;
                // Lines with fewer than 17 fields are counted as errors without touching the
                // database.
                errorLog.Add(new ErrorLogItem(linea, "El Número de campos no corresponde"));
            }
        }

        // proceso del archivo
        private void ProcesarArchivo(string nombreArchivo, int accionSiRFCExiste)
        {
            using (StreamReader sr = File.OpenText(nombreArchivo))
            {
                // inicializamos las estructuras
                errorLog.Clear();
                // Reset only after the file opened, so a failed open leaves the previous run's
                // counts.
                registrosLeidos = 0;
                registrosOk = 0;
                registrosIgnorados = 0;
                registrosError = 0;

                // leemos línea por línea
                string linea = string.Empty;                
                // Blank or whitespace-only lines are neither counted nor logged.
                while ((linea = sr.ReadLine()) != null)
                {
                    // ignoramos las lineas vacías
                    if (linea.Trim() != "")
                    {
                        registrosLeidos++;
                        ProcesarLinea(linea, accionSiRFCExiste);
                    }
                }
            }
        }

        // obtener el path donde guardaremos el resultado
        private string ObtenerPathReporteResultados()
        {
            StringBuilder sb;
            string fecha;

            // Checked only here, after the whole file has been imported.
            if (pathReporteResultados.Trim() == string.Empty)
            {
                throw new Exception("El path del reporte de resultados no es válido");
            }

            if (!Directory.Exists(pathReporteResultados))
            {
               throw new Exception("El path del reporte de resultados no existe");
            }

            sb = new StringBuilder(pathReporteResultados);
            // Produces the folder, a backslash and importacion_ followed by the local time as
            // yyyyMMdd_HHmmss and .txt; two runs in the same second get the same name and the
            // later write overwrites the file.
            sb.Append("\\");
            sb.Append("importacion_");
            fecha = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            sb.Append(fecha);
            sb.Append(".txt");

            return sb.ToString();
        }

        // generar el reporte de resultados
        private void GenerarReporteResultados(out string pathReporteSalida)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("El proceso de importación de Asociados ha terminado. Los resultados fueron los siguientes");
            sb.AppendLine();
            // Counts are padded to three digits, e.g. 5 prints as 005 while 1234 keeps all four.
            sb.AppendFormat("- {0} registros fueron leídos." , registrosLeidos.ToString("000"));
            sb.AppendLine();
            sb.AppendFormat("- {0} registros fueron procesados satisfactoriamente.", registrosOk.ToString("000"));
            sb.AppendLine();
            sb.AppendFormat("- {0} registros fueron ignorados por ya existir el RFC.", registrosIgnorados.ToString("000"));
            sb.AppendLine();
            sb.AppendFormat("- {0} registros fueron procesados con error.", registrosError.ToString("000"));
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine("Detalle de errores:");
            sb.AppendLine();

            // Each entry is the original line, then its message, then a blank line.
            foreach (ErrorLogItem item in errorLog)
            {
                sb.AppendLine(item.Registro);
                sb.AppendLine(item.Mensaje);
                sb.AppendLine();
            }

            // The report text is complete before the path is validated, so an invalid path
            // discards it.
            pathReporteSalida = ObtenerPathReporteResultados();

            // guardarlo en el disco duro
            using (StreamWriter sw = new StreamWriter(pathReporteSalida))
            {
                sw.Write(sb.ToString());
                sw.Close();
            }
        }
    }
}
