using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BrameLix.DAL;
using BrameLix.UIL.Sistema;
using ClosedXML.Excel;
using Xunit;

namespace BrameLix.Tests
{
    // Ayudas de ventanas (UIUtileriasUIL) llamadas desde una forma, bajo Xvfb.
    [Collection("UIL")]
    public class UILTests
    {
        // Corre la ventana en su propio hilo STA; cierra los avisos modales (MessageBox) y devuelve sus títulos.
        internal static List<string> EnVentana(Action<Form> accion)
        {
            // The list is filled on the window thread and read only after Join, which orders those
            // accesses.
            var avisos = new List<string>();
            Exception error = null;
            var hilo = new Thread(() =>
            {
                try
                {
                    using (var ventana = new Form())
                    using (var reloj = new System.Windows.Forms.Timer { Interval = 100 })
                    {
                        reloj.Tick += (s, e) =>
                        {
                            // Ticks run while a modal loop pumps messages, which is how a
                            // MessageBox gets closed. The modal forms are copied with ToList
                            // first, because Close changes OpenForms during the loop.
                            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) { avisos.Add(f.Text); f.Close(); }
                        };
                        reloj.Start();
                        ventana.Show();
                        accion(ventana);
                    }
                }
                catch (Exception ex) { error = ex; }
            });
            // WinForms controls and modal dialogs require an STA thread.
            hilo.SetApartmentState(ApartmentState.STA);
            hilo.Start();
            hilo.Join();
            // An exception left unhandled on this thread would end the process. It is kept and
            // rethrown here with its full text, so the test fails instead.
            if (error != null) throw new Exception(error.ToString());
            return avisos;
        }

        /// <summary>
        /// id_cliente is hidden by FormatearGridView, but it must still be exported. Total is
        /// exported as its raw value (1234.5), not in the grid format.
        /// </summary>
        private static DataTable Facturas()
        {
            var tabla = new DataTable();
            tabla.Columns.Add("Folio", typeof(int));
            tabla.Columns.Add("Cliente", typeof(string));
            tabla.Columns.Add("Total", typeof(decimal));
            tabla.Columns.Add("id_cliente", typeof(int));
            tabla.Rows.Add(15, "Abarrotes López", 1234.5m, 7);
            tabla.Rows.Add(16, "Ferretería Sol", 80m, 9);
            return tabla;
        }

        /// <summary>
        /// The first four cells of each used row are read as text; row 0 is the header.
        /// </summary>
        private static string[][] Celdas(string archivo)
        {
            using (var libro = new XLWorkbook(archivo))
                return libro.Worksheet(1).RowsUsed().Select(r => Enumerable.Range(1, 4).Select(c => r.Cell(c).GetString()).ToArray()).ToArray();
        }

        [Fact]
        public void GridFormateadoSeExportaAExcel()
        {
            // A unique name per run keeps parallel or repeated runs from sharing the file.
            string archivo = Path.Combine(Path.GetTempPath(), "uil-grid-" + Guid.NewGuid().ToString("N") + ".xlsx");
            bool exportado = false, idVisible = true;
            string formatoTotal = null;
            List<string> avisos = EnVentana(ventana =>
            {
                var grid = new DataGridView { Dock = DockStyle.Fill };
                ventana.Controls.Add(grid);
                grid.DataSource = Facturas();
                UIUtileriasUIL.FormatearGridView(grid);
                idVisible = grid.Columns["id_cliente"].Visible;
                formatoTotal = grid.Columns["Total"].DefaultCellStyle.Format;
                exportado = UIUtileriasUIL.ExportarGridAExcel(grid, archivo);
            });
            Assert.True(exportado);
            // A successful export shows exactly one modal dialog, titled "Aviso".
            Assert.Equal(new[] { "Aviso" }, avisos);
            Assert.False(idVisible);
            Assert.Equal("##,##0.00", formatoTotal);
            Assert.Equal(new[] {
                new[] { "Folio", "Cliente", "Total", "id_cliente" },
                new[] { "15", "Abarrotes López", "1234.5", "7" },
                new[] { "16", "Ferretería Sol", "80", "9" } }, Celdas(archivo));
        }

        [Fact]
        public void TablaSeExportaAExcel_RutaInvalidaAvisaError()
        {
            string archivo = Path.Combine(Path.GetTempPath(), "uil-tabla-" + Guid.NewGuid().ToString("N") + ".xlsx");
            bool exportado = true, fallido = true;
            List<string> avisos = EnVentana(ventana =>
            {
                exportado = UIUtileriasUIL.ExportarTableExcel(Facturas(), archivo);
                // The folder does not exist, so the export must return false and show an "Error"
                // dialog after the "Aviso" of the first export.
                fallido = UIUtileriasUIL.ExportarTableExcel(Facturas(), "/no-existe/uil/tabla.xlsx");
            });
            Assert.True(exportado);
            Assert.False(fallido);
            Assert.Equal(new[] { "Aviso", "Error" }, avisos);
            Assert.Equal(new[] { "16", "Ferretería Sol", "80", "9" }, Celdas(archivo)[2]);
        }

        [Fact]
        public void LimpiarVentanaVaciaCajasCombosGridsYCasillas()
        {
            string texto = null; int seleccionado = 0, renglones = 0; bool marcada = true;
            EnVentana(ventana =>
            {
                var panel = new Panel { Dock = DockStyle.Fill };
                ventana.Controls.Add(panel);
                var caja = new TextBox { Text = "RFC" };
                var combo = new ComboBox();
                combo.Items.AddRange(new object[] { "Matriz", "Norte" });
                combo.SelectedIndex = 1;
                // Without AllowUserToAddRows = false the new-row placeholder would keep Rows.Count
                // at 1 after clearing.
                var grid = new DataGridView { AllowUserToAddRows = false };
                grid.Columns.Add("Folio", "Folio");
                grid.Rows.Add("15");
                var casilla = new CheckBox { Checked = true };
                // The controls sit inside a panel, so LimpiarVentana has to reach the children of
                // containers.
                panel.Controls.AddRange(new Control[] { caja, combo, grid, casilla });
                UIUtileriasUIL.LimpiarVentana(ventana);
                texto = caja.Text; seleccionado = combo.SelectedIndex; renglones = grid.Rows.Count; marcada = casilla.Checked;
            });
            Assert.Equal("", texto);
            Assert.Equal(-1, seleccionado);
            Assert.Equal(0, renglones);
            Assert.False(marcada);
        }
    }

    // Combos por derechos del usuario y cambio de clave, contra la base (HL y Efac) por el stand-in de SQL Server.
    [Collection("UIL")]
    public class UILBDTests : IDisposable
    {
        private const int Usr = 951, CiaA = 951, CiaB = 952, CiaC = 953;
        private const string Usuario = "uil_usuario", Clave = "uilclave", Correo = "uil@bramelix.test";

        /// <summary>
        /// Dispose runs first to remove rows left by an interrupted run. xUnit builds a new
        /// instance for each test, so this setup and Dispose wrap every test.
        /// </summary>
        public UILBDTests()
        {
            Dispose();
            DateTime ahora = DateTime.Now;
            // The companies are inserted as Alfa, Gama, Beta, yet the combos list them by name.
            foreach (var cia in new[] { Tuple.Create(CiaA, "UIL Alfa"), Tuple.Create(CiaC, "UIL Gama"), Tuple.Create(CiaB, "UIL Beta") })
                Sql("HL", "insert into companias (id_compania, razon_social, id_usr, f_r, f_m) values (@p0, @p1, 1, @p2, @p2)", cia.Item1, cia.Item2, ahora);
            Sql("HL", "insert into sucursales (id_compania, id_sucursal, nombre, id_usr, f_r, f_m) values (@p0, 2, 'UIL Norte', 1, @p1, @p1), (@p0, 1, 'UIL Centro', 1, @p1, @p1)", CiaA, ahora);
            Sql("HL", "insert into usuarios (id_usuario, usuario, clave_acceso, nombre, es_administrador, esta_suspendido, email, id_usr, f_r, f_m) values (@p0, @p1, @p2, 'Usuario UIL', 0, 0, @p3, 1, @p4, @p4)",
                Usr, Usuario, Clave, Correo, ahora);
            // The user gets companies B and A (@p3) but not C, so Gama must not appear in the
            // user's combo.
            Sql("HL", "insert into usuarios_companias (id_usuario, id_compania, id_usr, f_r, f_m) values (@p0, @p1, 1, @p2, @p2), (@p0, @p3, 1, @p2, @p2)", Usr, CiaB, ahora, CiaA);
            // Only branch 2 ("UIL Norte") of company A is assigned, which is all the user's branch
            // combo may show.
            Sql("HL", "insert into usuarios_sucursales (id_usuario, id_compania, id_sucursal, id_usr, f_r, f_m) values (@p0, @p1, 2, 1, @p2, @p2)", Usr, CiaA, ahora);
        }

        public void Dispose()
        {
            foreach (string tabla in new[] { "usuarios_companias", "usuarios_sucursales", "usuarios" })
                Sql("HL", "delete from " + tabla + " where id_usuario = @p0", Usr);
            Sql("HL", "delete from sucursales where id_compania in (@p0, @p1, @p2)", CiaA, CiaB, CiaC);
            Sql("HL", "delete from companias where id_compania in (@p0, @p1, @p2)", CiaA, CiaB, CiaC);
            // The Efac login row is matched by user name because it is created by the password
            // test, not by the constructor.
            Sql("Efac", "delete from usuarios where usuario = @p0", Usuario);
        }

        private static object Sql(string servicio, string cmdSQL, params object[] valores)
        {
            using (var cnx = new DAConexion(servicio, "sa", "sa"))
            using (DbCommand cmd = cnx.DbConnection.CreateCommand())
            {
                cmd.CommandText = cmdSQL;
                for (int i = 0; i < valores.Length; i++)
                {
                    DbParameter parametro = cmd.CreateParameter();
                    parametro.ParameterName = "@p" + i;
                    parametro.Value = valores[i];
                    cmd.Parameters.Add(parametro);
                }
                return cmd.ExecuteScalar();
            }
        }

        // Llena un combo de la ventana con la conexión del usuario y devuelve lo que muestra.
        private static string[] Combo(string usuario, string clave, Action<DAConexion, ComboBox> llenar)
        {
            string[] mostrados = null;
            UILTests.EnVentana(ventana =>
            {
                var combo = new ComboBox();
                ventana.Controls.Add(combo);
                using (var cnx = new DAConexion("HL", usuario, clave))
                    llenar(cnx, combo);
                mostrados = combo.Items.Cast<object>().Select(combo.GetItemText).ToArray();
            });
            return mostrados;
        }

        [Fact]
        public void ComboCompanias_AdministradorVeTodas_UsuarioSoloLasSuyas()
        {
            string[] administrador = Combo("sa", "sa", (cnx, c) => UIUtileriasUIL.InicializarComboBoxCompanias(cnx, c, false, null, true, 0, cnx.IdUsuario));
            Assert.Equal("<SELECCIONE>", administrador[0]);
            // The administrator sees every company in the database, so only the fixture names are
            // compared.
            Assert.Equal(new[] { "UIL Alfa", "UIL Beta", "UIL Gama" }, administrador.Where(t => t.StartsWith("UIL ")));
            Assert.Equal(new[] { "<TODOS>", "UIL Alfa", "UIL Beta" },
                Combo(Usuario, Clave, (cnx, c) => UIUtileriasUIL.InicializarComboBoxCompanias(cnx, c, true, -1, false, null, cnx.IdUsuario)));
        }

        [Fact]
        public void ComboSucursales_AdministradorVeTodas_UsuarioSoloLasAsignadas()
        {
            Assert.Equal(new[] { "<TODOS>", "<SELECCIONE>", "UIL Centro", "UIL Norte" },
                Combo("sa", "sa", (cnx, c) => UIUtileriasUIL.InicializarComboBoxSucursales(cnx, c, true, -1, true, 0, CiaA.ToString(), cnx.IdUsuario)));
            Assert.Equal(new[] { "UIL Norte" },
                Combo(Usuario, Clave, (cnx, c) => UIUtileriasUIL.InicializarComboBoxSucursales(cnx, c, false, null, false, null, CiaA.ToString(), cnx.IdUsuario)));
        }

        [Fact]
        public void ClaveGeneradaSeGuardaEnElLogin_UsuarioInexistenteSeRechaza()
        {
            Sql("Efac", "insert into usuarios (base_de_datos, usuario, clave_acceso, nombre, esta_suspendido, email, id_usr, f_r, f_m) values ('BrameLix', @p0, @p1, 'Usuario UIL', 0, @p2, 1, @p3, @p3)",
                Usuario, Clave, Correo, DateTime.Now);
            string clave;
            using (var cnx = new DAConexion("HL", "sa", "sa"))
                clave = UIUtileriasUIL.GeneraClave(cnx);
            // The generated password is six lowercase hex digits.
            Assert.Matches("^[0-9a-f]{6}$", clave);
            // The fixed expected value pins the encoding, so passwords already stored keep
            // matching.
            Assert.Equal("C12E01F2A13FF5587E1E9E4AEDB8242D", UIUtileriasUIL.EncriptaClave("sa"));
            string guardada = UIUtileriasUIL.EncriptaClave(clave);

            // CambiaClave writes to the Efac login table, and returns false when the user does not
            // exist there.
            Assert.True(UIUtileriasUIL.CambiaClave(guardada, Usuario));
            Assert.Equal(guardada, Sql("Efac", "select clave_acceso from usuarios where usuario = @p0", Usuario));
            Assert.False(UIUtileriasUIL.CambiaClave(guardada, "uil_nadie"));
        }

        [Fact]
        public void CambiaClaveLogin_PideUsuarioYCorreoDelUsuario()
        {
            string guardada = UIUtileriasUIL.EncriptaClave("nueva");
            // A wrong email must leave the HL password as it was (the plain Clave from the
            // constructor).
            Assert.False(UIUtileriasUIL.CambiaClaveLogin(guardada, "otro@bramelix.test", Usuario));
            Assert.Equal(Clave, Sql("HL", "select clave_acceso from usuarios where id_usuario = @p0", Usr));
            Assert.True(UIUtileriasUIL.CambiaClaveLogin(guardada, Correo, Usuario));
            Assert.Equal(guardada, Sql("HL", "select clave_acceso from usuarios where id_usuario = @p0", Usr));
        }
    }
}
