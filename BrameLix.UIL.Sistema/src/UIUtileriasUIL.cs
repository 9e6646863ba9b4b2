using BrameLix.DAL;
using BrameLix.BRL;
using System;
using System.Reflection;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Configuration;
using Excel = Microsoft.Office.Interop.Excel;
using System.Security.Cryptography;
using System.Threading;
using System.Globalization;

namespace BrameLix.UIL.Sistema
{
    /// <summary>
    /// Shared WinForms helpers for filling combo boxes from SQL, clearing and formatting forms and
    /// grids, Excel export and access keys.
    /// </summary>
    public class UIUtileriasUIL
    {
        public static void InicializarComboBox(DAConexion cnx, 
                                               Object cbo, 
                                               bool generarItemTodos, 
                                               object valorItemTodos,
                                               bool generarItemSeleccioneUno,
                                               object valorItemSeleccioneUno,
                                               string cmdSQL)
        {
            // Only ComboBox and DataGridViewComboBoxColumn are accepted. Anything else throws
            // before the query runs.
            if (!(cbo is ComboBox) && !(cbo is DataGridViewComboBoxColumn))
                throw new Exception("UtileriasWinUI.InizializarComboBox: El tipo de objeto debe ser ComboBox o GridViewComboBox");
            // The old source is cleared first so the member names set below are not checked
            // against the columns of the previous table.
            if (cbo is ComboBox)
                ((ComboBox)cbo).DataSource = null;
            else if (cbo is DataGridViewComboBoxColumn)
                ((DataGridViewComboBoxColumn)cbo).DataSource = null;
            DataTable dtComboBox = cnx.CrearDataTable(cmdSQL);
             if (generarItemSeleccioneUno)
            {
                DataRow row = dtComboBox.NewRow();
                // The value must fit the type of the query's first column, or the assignment
                // throws.
                row[0] = valorItemSeleccioneUno;
                row[1] = "<SELECCIONE>";
                dtComboBox.Rows.InsertAt(row, 0);
             }
            if (generarItemTodos)
            {
                DataRow row = dtComboBox.NewRow();
                row[0] = valorItemTodos;
                row[1] = "<TODOS>";
                dtComboBox.Rows.InsertAt(row, 0);
            }
            // The query must return the value in its first column and the display text in its
            // second. DataSource is assigned last, after both members are set.
            if (cbo is ComboBox)
            {
                ((ComboBox)cbo).ValueMember = dtComboBox.Columns[0].ColumnName;
                ((ComboBox)cbo).DisplayMember = dtComboBox.Columns[1].ColumnName;
                ((ComboBox)cbo).DataSource = dtComboBox;
             }
                else if (cbo is DataGridViewComboBoxColumn)
                {
                     ((DataGridViewComboBoxColumn)cbo).ValueMember = dtComboBox.Columns[0].ColumnName;
                     ((DataGridViewComboBoxColumn)cbo).DisplayMember = dtComboBox.Columns[1].ColumnName;
                     ((DataGridViewComboBoxColumn)cbo).DataSource = dtComboBox;
                }
        }
        public static void InicializarComboBoxCompanias(DAConexion cnx,
                                                       Object cbo,
                                                       bool generarItemTodos,
                                                       object valorItemTodos,
                                                       bool generarItemSeleccioneUno,
                                                       object valorItemSeleccioneUno,
                                                       string idUsuario)
            {
            string cmdSQL;
            // Administrator status is decided by the connection's user, cnx.IdUsuario. idUsuario
            // only filters the list in the non-administrator branch.
            if (Seguridad.EsUsuarioAdministrador(cnx, cnx.IdUsuario))
            {
                cmdSQL = " select   id_compania,          razon_social" +
                         " from     companias" +
                         " order by razon_social";

            }
            else
            {
                cmdSQL = " select   id_compania,          razon_social" +
                         " from     companias" +
                         " where    id_compania in (select  id_compania " +
                         "                          from    usuarios_companias " +
                         "                          where   id_usuario = " + DAUtileriasSQL.CadenaParaSQL(idUsuario) + ")" +
                         " order by razon_social";

            }
            InicializarComboBox(cnx, cbo, generarItemTodos, valorItemTodos,
                                generarItemSeleccioneUno, valorItemSeleccioneUno,
                                cmdSQL);
        }
        static public void InicializarComboBoxSucursales(DAConexion cnx,
                                                       Object cbo,
                                                       bool generarItemTodos,
                                                       object valorItemTodos,
                                                       bool generarItemSeleccioneUno,
                                                       object valorItemSeleccioneUno,
                                                       string idCompania,
                                                       string idUsuario)
        {
            string cmdSQL;
            if (Seguridad.EsUsuarioAdministrador(cnx, cnx.IdUsuario))
            {
                // Administrators see every branch of the company. Others see only the branches
                // linked to them for that same company in usuarios_sucursales.
                cmdSQL = " select   id_sucursal,          nombre" +
                        " from     sucursales" +
                        " where    id_compania = " + DAUtileriasSQL.CadenaParaSQL(idCompania) +
                        " order by nombre";
            }
            else
            {
                cmdSQL = " select   t1.id_sucursal,          t1.nombre" +
                         " from     sucursales t1" +
                        " where    t1.id_compania = " + DAUtileriasSQL.CadenaParaSQL(idCompania) +
                        "          and" +
                        "          exists (select  1" +
                        "                  from    usuarios_sucursales t2" +
                        "                  where   t2.id_usuario  = " + DAUtileriasSQL.CadenaParaSQL(idUsuario) +
                        "                          and" +
                        "                          t2.id_compania = " + DAUtileriasSQL.CadenaParaSQL(idCompania) +
                        "                          and" +
                        "                          t2.id_sucursal = t1.id_sucursal)" +
                        " order by nombre";
            }
            InicializarComboBox(cnx, cbo, generarItemTodos, valorItemTodos,
                                generarItemSeleccioneUno, valorItemSeleccioneUno,
                                cmdSQL);
        }
        /// <summary>
        /// Clears a control tree, children first. Types are compared exactly, so controls derived
        /// from TextBox, ComboBox, DataGridView or CheckBox are left unchanged. A ComboBox keeps
        /// its items; only the selection is removed.
        /// </summary>
        static public void LimpiarVentana(Control ventana)
        {
            foreach (Control ctrl in ventana.Controls)
                LimpiarVentana(ctrl);

            if (ventana.GetType() == typeof(TextBox))
                ((TextBox)ventana).Text = "";
            else if (ventana.GetType() == typeof(ComboBox))
                ((ComboBox)ventana).SelectedIndex = -1;
            else if (ventana.GetType() == typeof(DataGridView))
                ((DataGridView)ventana).Rows.Clear();
            else if (ventana.GetType() == typeof(CheckBox ))
                ((CheckBox )ventana).Checked = false ;
            }

        /// <summary>
        /// Only columns that exist when this runs are formatted, so bind the data first. The grid
        /// is disabled during the changes and enabled again at the end.
        /// </summary>
        public static void FormatearGridView(DataGridView dtaGrid)
        {

            dtaGrid.Enabled = false;
            dtaGrid.AllowUserToAddRows = false;
            dtaGrid.AllowUserToDeleteRows = false;
            dtaGrid.AllowUserToOrderColumns = true;
            dtaGrid.AllowUserToResizeColumns = true;
            dtaGrid.AllowUserToResizeRows = false;
            dtaGrid.EditMode = DataGridViewEditMode.EditProgrammatically;
            dtaGrid.MultiSelect = true;
            dtaGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dtaGrid.ColumnHeadersVisible = true;
            dtaGrid.RowHeadersVisible = true;
            dtaGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dtaGrid.AutoGenerateColumns = true;

            DataGridViewCellStyle oStyle = new DataGridViewCellStyle();            
            oStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

            // Any column whose name contains "#" or "_" is hidden, for example id_compania.
            dtaGrid.Columns.Cast<DataGridViewColumn>().Where(oCol => (oCol.Name.Contains("#") || oCol.Name.Contains("_") || oCol.Name.Contains("_MN"))).ToList().ForEach(oCol => oCol.Visible = false);
            // The filter reads ValueType on every column, so each column must have one when this
            // runs.
            dtaGrid.Columns.Cast<DataGridViewColumn>().Where(oCol => oCol.ValueType.ToString() == "System.String").ToList().ForEach(oCol => oCol.DefaultCellStyle.ApplyStyle(oStyle));

            // ApplyStyle copies the values at call time, so reusing oStyle for the next type
            // leaves earlier columns unchanged. Strings got only the left alignment because Format
            // was still unset.
            oStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            // Example: 1234567.891 shows as 1,234,567.89 under a culture that groups with commas.
            oStyle.Format = "##,##0.00";
            dtaGrid.Columns.Cast<DataGridViewColumn>().Where(oCol => oCol.ValueType.ToString() == "System.Double" || oCol.ValueType.ToString() == "System.Decimal").ToList().ForEach(oCol => oCol.DefaultCellStyle.ApplyStyle(oStyle));

            oStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            // This replaces the decimal format, so 1234567 shows as 1,234,567. Int64 columns match
            // none of these filters and keep the default style.
            oStyle.Format = "##,##0";
            dtaGrid.Columns.Cast<DataGridViewColumn>().Where(oCol => oCol.ValueType.ToString() == "System.Int32" || oCol.ValueType.ToString() == "System.Int16").ToList().ForEach(oCol => oCol.DefaultCellStyle.ApplyStyle(oStyle));

            oStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            oStyle.Format = "dd/MM/yyyy - HH:mm:ss tt";
            dtaGrid.Columns.Cast<DataGridViewColumn>().Where(oCol => oCol.ValueType.ToString() == "System.DateTime").ToList().ForEach(oCol => oCol.DefaultCellStyle.ApplyStyle(oStyle));



            dtaGrid.Enabled = true;
        }

        /// <summary>
        /// Call this from a grid's MouseUp; only the right button acts.
        /// </summary>
        public static void DataGridView_MouseUp(DataGridView dgvGrid, System.Windows.Forms.MouseEventArgs e, ContextMenuStrip contextMenu)
        {

            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // The selection is cleared first. A right click on a row leaves only that row
                // selected, and a click on empty area leaves nothing selected.
                dgvGrid.ClearSelection();
                DataGridView.HitTestInfo hti = dgvGrid.HitTest(e.X, e.Y);

                // Clicks on column headers or other areas show no menu.
                if (hti.Type == DataGridViewHitTestType.Cell || hti.Type == DataGridViewHitTestType.RowHeader)
                {
                    dgvGrid.Rows[hti.RowIndex].Selected = true;

                    foreach (DataGridViewCell oCell in dgvGrid.Rows[hti.RowIndex].Cells)
                    {
                        if (oCell.Visible)
                        {
                            // Setting CurrentCell to a hidden cell throws, so the first visible
                            // cell of the row is used. This skips the columns hidden by
                            // FormatearGridView.
                            dgvGrid.CurrentCell = oCell;
                            break;
                        }
                    }

                    contextMenu.Show(dgvGrid, new System.Drawing.Point(e.X, e.Y));

                }
                else if (hti.Type == DataGridViewHitTestType.None)
                {
                    contextMenu.Show(dgvGrid, new System.Drawing.Point(e.X, e.Y));
                }
            }
        }

        public static void DataGridView_KeyUp(DataGridView dgvGrid, KeyEventArgs e, ContextMenuStrip contextMenu)
        {
            // Keys.Apps is the keyboard context-menu key. It is turned into a synthetic right
            // click on the current cell, so both paths share the same selection and menu logic.
            if (e.KeyValue == (int)Keys.Apps)
            {
                try
                {
                    // With no current cell or row this line throws, and the empty catch ignores
                    // the key.
                    System.Drawing.Rectangle oRec = dgvGrid.GetCellDisplayRectangle(dgvGrid.CurrentCell.ColumnIndex, dgvGrid.CurrentRow.Index, true);
                    // The click point is the center of the visible part of the cell: a rectangle
                    // at X=100 with Width=60 gives x=130.
                    DataGridView_MouseUp(dgvGrid, new MouseEventArgs(MouseButtons.Right, 1, oRec.X + (oRec.Width / 2), oRec.Y + (oRec.Height / 2), 0), contextMenu);
                }
                catch
                {
                }

            }
        }
        
        /// <summary>
        /// Exports all grid rows and columns to archivoDestino through Excel interop on the UI
        /// thread, so Excel must be installed. A progress window shows while it runs.
        /// </summary>
        public static bool ExportarGridAExcel(DataGridView gridView, string archivoDestino)
        {
            //Empezamos codificar los metodos para PRogress Bar Incializando
            //Creacion del formulario para la barra de progreso
            System.Windows.Forms.Form frmProgreso = new System.Windows.Forms.Form();
            frmProgreso.Text = "Exportando..."; ;
            frmProgreso.Width = 500;
            frmProgreso.Height = 100;
            frmProgreso.StartPosition = FormStartPosition.CenterScreen;
            frmProgreso.FormBorderStyle = FormBorderStyle.Fixed3D;
            frmProgreso.Focus();
            frmProgreso.AutoSize = false;
            frmProgreso.ShowIcon = false;
            frmProgreso.ShowInTaskbar = false;
            frmProgreso.MaximizeBox = false;
            frmProgreso.MinimizeBox = false;
            // With no control box the user cannot close the progress window. It is closed only by
            // the code below, on success or on error.
            frmProgreso.ControlBox = false;
            //Creacion del ProgressBar
            System.Windows.Forms.ProgressBar prgBar = new System.Windows.Forms.ProgressBar();
            prgBar.Width = frmProgreso.Width - 80;
            prgBar.Left = (frmProgreso.Width - prgBar.Width) / 2;
            prgBar.Top = (frmProgreso.Height / 2) - prgBar.Height;
            prgBar.Style = ProgressBarStyle.Blocks;
            frmProgreso.Controls.Add(prgBar);
            //Visualizacion del formulario
            frmProgreso.Show();
            //Poner en formato Ingles el Excel
            var prevCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Excel interop is known to reject calls under some non-English cultures. The thread
            // runs under en-US while Excel is driven, and the previous culture is restored in
            // finally.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
             
            var oApp = new Excel.Application();
            if (oApp != null)
            {
                try
                {
                    //Crea el libro de Excel
                    var oWorkBook = oApp.Workbooks.Add(Type.Missing);
                    Excel.Worksheet oWorkSheet = oWorkBook.Worksheets[1];
                    //Ciclo para tomar los datos del DataTable y Mapearlos al Excel
                    int totalCol = gridView.ColumnCount;
                    // RowCount includes the new-row placeholder when AllowUserToAddRows is on.
                    // FormatearGridView turns it off.
                    int indexRow = gridView.RowCount;
                    //Indexamos los valores Minimo y Maximo para el Progress Bar
                    //max value = number of rows in table; min value = 0
                    prgBar.Minimum = 0;
                    prgBar.Maximum = indexRow;
                    //Cada que el progress actualice sera el valor automatico que aumentara de la barra de progreso
                    prgBar.Step = 1; 
                    // Every column is exported, hidden ones included. The header is the column
                    // Name, not its HeaderText.
                    for (int j = 0; j < totalCol; j++)
                    {
                        string nombre = gridView.Columns[j].Name.ToString();
                        //Registra el nombre de las columnas
                        oWorkSheet.Cells[1, j + 1] = gridView.Columns[j].Name.ToString();
                    }
                    for (int x = 0; x < indexRow; x++)
                    {
                        for (int y = 0; y < totalCol; y++)
                        {
                            // Excel cells are 1-based and row 1 holds the headers, so grid row 0,
                            // column 0 lands in cell [2,1]. Values keep their own type.
                            oWorkSheet.Cells[x + 2, y + 1] = gridView.Rows[x].Cells[y].Value;
                        }
                        //En cada ciclo se Imprime el progresbar
                        prgBar.PerformStep();
                        //Con el frmProgreso.Refresh el form se actualiza en cada ciclo. Sin este metodo el form marca que no responde.
                        frmProgreso.Refresh();
                    }
                    oApp.Application.Visible = false;
                    //Guarda el archivo en la ruta indicada
                    oWorkBook.SaveAs(archivoDestino, Excel.XlFileFormat.xlWorkbookNormal, null, null, null, null, Excel.XlSaveAsAccessMode.xlExclusive, null, null, null, null, null);
                    oWorkBook.Close(true, null, null);
                    oApp.Quit();
                    //Cierre el frmProgreso
                    frmProgreso.Close();
                    //Message after completion                        
                    MessageBox.Show("El Archivo fue generado correctamente en la siguiente ruta:" + System.Environment.NewLine + archivoDestino, "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // The method returns true only after the file is saved and Excel has quit.
                    // Errors are shown to the user and reported as false instead of being thrown.
                    return true;
                }
                catch (Exception ex)
                {
                    frmProgreso.Close();
                    MessageBox.Show(ex.Message.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = prevCulture;
                }
            }
            return false;
        }

        /// <summary>
        /// Follows the same steps as ExportarGridAExcel.
        /// </summary>
        public static bool ExportarGridAExcel2(DataGridView gridView, string archivoDestino)
        {
            //Empezamos codificar los metodos para PRogress Bar Incializando
            //Creacion del formulario para la barra de progreso
            System.Windows.Forms.Form frmProgreso = new System.Windows.Forms.Form();
            frmProgreso.Text = "Exportando..."; ;
            frmProgreso.Width = 500;
            frmProgreso.Height = 100;
            frmProgreso.StartPosition = FormStartPosition.CenterScreen;
            frmProgreso.FormBorderStyle = FormBorderStyle.Fixed3D;
            frmProgreso.Focus();
            frmProgreso.AutoSize = false;
            frmProgreso.ShowIcon = false;
            frmProgreso.ShowInTaskbar = false;
            frmProgreso.MaximizeBox = false;
            frmProgreso.MinimizeBox = false;
            frmProgreso.ControlBox = false;
            //Creacion del ProgressBar
            System.Windows.Forms.ProgressBar prgBar = new System.Windows.Forms.ProgressBar();
            prgBar.Width = frmProgreso.Width - 80;
            prgBar.Left = (frmProgreso.Width - prgBar.Width) / 2;
            prgBar.Top = (frmProgreso.Height / 2) - prgBar.Height;
            prgBar.Style = ProgressBarStyle.Blocks;
            frmProgreso.Controls.Add(prgBar);
            //Visualizacion del formulario
            frmProgreso.Show();
            //Poner en formato Ingles el Excel
            var prevCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            var oApp = new Excel.Application();
            if (oApp != null)
            {
                try
                {
                    //Crea el libro de Excel
                    var oWorkBook = oApp.Workbooks.Add(Type.Missing);
                    Excel.Worksheet oWorkSheet = oWorkBook.Worksheets[1];
                    //Ciclo para tomar los datos del DataTable y Mapearlos al Excel
                    int totalCol = gridView.ColumnCount;
                    int indexRow = gridView.RowCount;
                    //Indexamos los valores Minimo y Maximo para el Progress Bar
                    //max value = number of rows in table; min value = 0
                    prgBar.Minimum = 0;
                    prgBar.Maximum = indexRow;
                    //Cada que el progress actualice sera el valor automatico que aumentara de la barra de progreso
                    prgBar.Step = 1;
                    for (int j = 0; j < totalCol; j++)
                    {
                        string nombre = gridView.Columns[j].Name.ToString();
                        //Registra el nombre de las columnas
                        oWorkSheet.Cells[1, j + 1] = gridView.Columns[j].Name.ToString();
                    }
                    for (int x = 0; x < indexRow; x++)
                    {
                        for (int y = 0; y < totalCol; y++)
                        {
                            oWorkSheet.Cells[x + 2, y + 1] = gridView.Rows[x].Cells[y].Value;
                        }
                        //En cada ciclo se Imprime el progresbar
                        prgBar.PerformStep();
                        //Con el frmProgreso.Refresh el form se actualiza en cada ciclo. Sin este metodo el form marca que no responde.
                        frmProgreso.Refresh();
                    }
                    oApp.Application.Visible = false;
                    //Guarda el archivo en la ruta indicada
                    oWorkBook.SaveAs(archivoDestino, Excel.XlFileFormat.xlWorkbookNormal, null, null, null, null, Excel.XlSaveAsAccessMode.xlExclusive, null, null, null, null, null);
                    oWorkBook.Close(true, null, null);
                    oApp.Quit();
                    //Cierre el frmProgreso
                    frmProgreso.Close();
                    //Message after completion                        
                    MessageBox.Show("El Archivo fue generado correctamente en la siguiente ruta:" + System.Environment.NewLine + archivoDestino, "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return true;
                }
                catch (Exception ex)
                {
                    frmProgreso.Close();
                    MessageBox.Show(ex.Message.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = prevCulture;
                }
            }
            return false;
        }

        /// <summary>
        /// Exports a DataTable to archivoDestino the same way, writing every value as text.
        /// </summary>
        public static bool ExportarTableExcel(DataTable dataTable, string archivoDestino)
        {
            //Empezamos codificar los metodos para PRogress Bar Incializando

            //Creacion del formulario para la barra de progreso
            System.Windows.Forms.Form frmProgreso = new System.Windows.Forms.Form();
            frmProgreso.Text = "Exportando..."; ;
            frmProgreso.Width = 500;
            frmProgreso.Height = 100;
            frmProgreso.StartPosition = FormStartPosition.CenterScreen;
            frmProgreso.FormBorderStyle = FormBorderStyle.Fixed3D;
            frmProgreso.Focus();
            frmProgreso.AutoSize = false;
            frmProgreso.ShowIcon = false;
            frmProgreso.ShowInTaskbar = false;
            frmProgreso.MaximizeBox = false;
            frmProgreso.MinimizeBox = false;
            frmProgreso.ControlBox = false;

            //Creacion del ProgressBar
            System.Windows.Forms.ProgressBar prgBar = new System.Windows.Forms.ProgressBar();
            prgBar.Width = frmProgreso.Width - 80;
            prgBar.Left = (frmProgreso.Width - prgBar.Width) / 2;
            prgBar.Top = (frmProgreso.Height / 2) - prgBar.Height;
            prgBar.Style = ProgressBarStyle.Blocks;
            frmProgreso.Controls.Add(prgBar);

            //Visualizacion del formulario
            frmProgreso.Show();

            //Poner en formato Ingles el Excel

            var prevCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
             
            var oApp = new Excel.Application();
            // Here only the creation of the Excel application runs under en-US. The previous
            // culture is back before any workbook call.
            System.Threading.Thread.CurrentThread.CurrentCulture = prevCulture;

                try
                {
                    //Crea el libro de Excel
                    var oWorkBook = oApp.Workbooks.Add(true);
                    Excel.Worksheet  oWorkSheet = oWorkBook.ActiveSheet;

                    //Ciclo para tomar los datos del DataTable y Mapearlos al Excel

                    int totalCol = dataTable.Columns.Count;
                    int indexRow = dataTable.Rows.Count;

                    //Indexamos los valores Minimo y Maximo para el Progress Bar
                    //max value = number of rows in table; min value = 0
                    prgBar.Minimum = 0;
                    // This is the row count of the table itself, so there is no placeholder row to
                    // exclude.
                    prgBar.Maximum = indexRow;
                    //Cada que el progress actualice sera el valor automatico que aumentara de la barra de progreso
                    prgBar.Step = 1;

                    for (int j = 0; j <= totalCol - 1; j++)
                    {
                        //Registra el nombre de las columnas
                        oWorkSheet.Cells[1, j + 1] = dataTable.Columns[j].ColumnName.ToString();
                    }

                    for (int x = 0; x < indexRow; x++)
                    {
                        for (int y = 0; y < totalCol; y++)
                        {
                            // ToString writes every value as text, so numbers and dates arrive as
                            // strings and DBNull as an empty string.
                            oWorkSheet.Cells[x + 2, y + 1] = dataTable.Rows[x][y].ToString();
                        }
                        
                        //En cada ciclo se Imprime el progresbar
                        prgBar.PerformStep();
                        //Con el frmProgreso.Refresh el form se actualiza en cada ciclo. Sin este metodo el form marca que no responde.
                        frmProgreso.Refresh();
                    }

                    oApp.Application.Visible = false;
                    //Guarda el archivo en la ruta indicada
                    oWorkBook.SaveAs(archivoDestino, Excel.XlFileFormat.xlWorkbookNormal, null, null, null, null, Excel.XlSaveAsAccessMode.xlExclusive, null, null, null, null, null);
                    oWorkBook.Close(true, null, null);
                    oApp.Quit();

                //Cierre el frmProgreso
                frmProgreso.Close();

                    //Message after completion                        
                    MessageBox.Show("El Archivo fue generado correctamente en la siguiente ruta:" + System.Environment.NewLine + archivoDestino, "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return true;

                }
                catch (Exception ex)
                {
                    frmProgreso.Close();
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
        }
        #region "Cambiar Clave"
        /// <summary>
        /// Returns a new six-character access key whose hash is not yet present in clave_acceso.
        /// </summary>
        public static string GeneraClave(DAConexion cnx)
        {
            string claveAcceso = "";
            string claveEncriptada = "";
            bool generaClave = true;

            while (generaClave)
            {
                // A GUID without dashes is 32 hex characters, and keeping the first 32 - 26 = 6
                // gives a six-character key made of 0-9 and a-f.
                claveAcceso = System.Guid.NewGuid().ToString().Replace("-", "");
                int size = claveAcceso.Length;
                claveAcceso = claveAcceso.Substring(0, size - 26);

                claveEncriptada = EncriptaClave(claveAcceso);

                // Uniqueness is checked on the hashed form, since that is what clave_acceso holds.
                // The loop repeats until no user row has it.
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "Efac_Login.dbo.Usuarios", "clave_acceso = " + DAUtileriasSQL.CadenaParaSQL(claveEncriptada)))
                {
                    generaClave = false;
                }
                else
                {
                    generaClave = true;
                }
            }
            // The plain key is returned, not the hash that was checked.
            return claveAcceso;
        }

         public static string EncriptaClave( string clave)
        {

            byte[] encBytes, encryptBytes;
            MD5 encryptMD5 = new MD5CryptoServiceProvider();
            // Encoding.Default depends on the machine, so non-ASCII characters can hash
            // differently between systems. ASCII keys such as those from GeneraClave are not
            // affected.
            encBytes = Encoding.Default.GetBytes(clave);

            encryptBytes = encryptMD5.ComputeHash(encBytes);
            StringBuilder strBuilder = new StringBuilder();

            for (int i = 0; i < encryptBytes.Length; i++)
            {
                strBuilder.Append(encryptBytes[i].ToString("x2"));
            }

            // The 16-byte MD5 hash becomes 32 hex digits, upper-cased here, so stored values
            // compare as uppercase.
            clave = strBuilder.ToString().ToUpper();

            return clave;
        }

        /// <summary>
        /// Sets clave_acceso for the user matching usuario and email. Returns true when the row
        /// existed and the update did not fail.
        /// </summary>
        public static bool CambiaClaveLogin(string claveEncriptada, string email, string usuario)
        {
            bool tran = false;
            bool error = false;
            DAConexion cnx;
            string cmdSQL;

            
            // Connects with the default server and credentials from appSettings, not with a
            // caller's connection.
            string servidor = ConfigurationManager.AppSettings["ServicioDefault"];
            string usuarioBDCambioClave = ConfigurationManager.AppSettings["UsuarioDefault"];
            string PwdBDCambioClave = ConfigurationManager.AppSettings["ClaveAccesoDefault"];

            using (cnx = new DAConexion(servidor, usuarioBDCambioClave, PwdBDCambioClave))
            {

                // The update runs only when a row matches both usuario and email. Otherwise the
                // method returns false without writing.
                if (DAUtileriasSQL.ExisteRegistro(cnx, "usuarios", "usuario = " + DAUtileriasSQL.CadenaParaSQL(usuario) + " and " +
                                                                                    " email = " + DAUtileriasSQL.CadenaParaSQL(email)))
                {

                    try
                    {

                        tran = cnx.BeginTransaction();

                        // claveEncriptada is stored exactly as given; no hashing is done here.
                        cmdSQL = " Update usuarios set clave_acceso= " + DAUtileriasSQL.CadenaParaSQL(claveEncriptada) + 
                                 " where usuario = " + DAUtileriasSQL.CadenaParaSQL(usuario) + " and email = " + DAUtileriasSQL.CadenaParaSQL(email);

                        cnx.DbCommand.CommandText = cmdSQL;
                        cnx.DbCommand.ExecuteNonQuery();

                        // When BeginTransaction returns false the update still runs, just without
                        // a commit or rollback step.
                        if (tran)
                        {
                            cnx.CommitTransaction();
                        }

                    }

                    catch (Exception)
                    {
                        if (tran)
                        {
                            cnx.RollbackTransaction();
                        }
                        // Any failure in the update is reported only as a false result. The
                        // exception itself is not passed on.
                        error = true;
                    }

                }
                else
                {
                    error = true;
                }
            }
            cnx.Dispose();

            return !error;
        }

        /// <summary>
        /// Sets clave_acceso for the user matching usuario. Returns true when the row existed and
        /// the update did not fail.
        /// </summary>
        public static bool CambiaClave(string claveEncriptada, string usuario)
        {
            bool tran = false;
            bool error = false;
            DAConexion cnx;
            string cmdSQL;

            // Uses the ServidorEfac, UsuarioEfac and ClaveSQLEfac settings. The user is matched by
            // usuario alone.
            string servidorEfac = ConfigurationManager.AppSettings["ServidorEfac"];
            string usuarioEfac = ConfigurationManager.AppSettings["UsuarioEfac"];
            string ClaveEfac = ConfigurationManager.AppSettings["ClaveSQLEfac"];

                                                                                                                           
            using (cnx = new DAConexion(servidorEfac, usuarioEfac, ClaveEfac))         
            {

                if (DAUtileriasSQL.ExisteRegistro(cnx, "usuarios", "usuario = " + DAUtileriasSQL.CadenaParaSQL(usuario)))
                {

                    try
                    {

                        tran = cnx.BeginTransaction();

                        cmdSQL = " Update usuarios set clave_acceso= " + DAUtileriasSQL.CadenaParaSQL(claveEncriptada) +
                                 " where usuario = " + DAUtileriasSQL.CadenaParaSQL(usuario);

                        cnx.DbCommand.CommandText = cmdSQL;
                        cnx.DbCommand.ExecuteNonQuery();

                        if (tran)
                        {
                            cnx.CommitTransaction();
                        }

                    }

                    catch (Exception)
                    {
                        if (tran)
                        {
                            cnx.RollbackTransaction();
                        }
                        error = true;
                    }

                }
                else
                {
                    error = true;
                }
            }
            cnx.Dispose();

            return !error;
        }
        #endregion
    }
}
