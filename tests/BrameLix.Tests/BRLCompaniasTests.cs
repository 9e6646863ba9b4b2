/*
 * Tests company-level records under company 901: branches, the key and certificate files stored
 * per branch and per company, RDLC report layouts, fiscal regimes, and company–contract links. The
 * constructor calls BD.Compania for that id and deletes the rows these tests write, so the first
 * branch and the first regime are numbered 1. Each test does a successful round trip and then a
 * rejected case. Its message and row counts show the rejected case wrote nothing.
 */
using System;
using System.Linq;
using BrameLix.BRL;
using BrameLix.DAL;
using Xunit;

namespace BrameLix.Tests
{
    // Sucursales, sus archivos, los archivos y formatos de la compañía, regímenes fiscales y contratos.
    [Collection("BRL")]
    public class BRLCompaniasTests
    {
        /// <summary>
        /// The same number also serves as the CFD id in the regime test and as the contract id in
        /// the contract test, which keeps their rows apart.
        /// </summary>
        private const int Cia = 901;

        public BRLCompaniasTests()
        {
            BD.Compania(Cia);
            // Every delete is limited to id_compania = 901, so data belonging to other companies
            // is untouched.
            BD.Sql("delete from sucursales where id_compania = " + Cia, "delete from sucursales_archivos where id_compania = " + Cia,
                   "delete from companias_archivos where id_compania = " + Cia, "delete from companias_archivos_rdlc where id_compania = " + Cia,
                   "delete from regimenes_fiscales where id_compania = " + Cia);
        }

        /// <summary>
        /// Fills every required branch field with fixed values and takes only the name from the
        /// caller. This lets a test vary the name alone, including leaving it empty.
        /// </summary>
        private static Sucursales Sucursal(string nombre)
        {
            return new Sucursales { IdCompania = Cia.ToString(), Nombre = nombre, Calle = "Reforma", NumeroExterior = "10", Colonia = "Centro",
                Pais = "México", Estado = "CDMX", Municipio = "Cuauhtémoc", CodigoPostal = "06000", KEY = "llave.key", PasswordKEY = "12345678a", CER = "cert.cer" };
        }

        /// <summary>
        /// A branch is inserted, read, updated and deleted. A branch with no name is rejected and
        /// leaves the table empty.
        /// </summary>
        [Fact]
        public void SucursalSeAltaConsultaYBorra_SinNombreNoSeGraba()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                Sucursales sucursal = Sucursal("Matriz");
                Assert.True(sucursal.Insertar(cnx), sucursal.MensajesSistema.ObtenerStringMensajes());
                // The table was emptied for this company, so the first branch gets IdSucursal "1".
                // ClaveSucursal is the company id, an underscore and the branch id, giving
                // "901_1".
                Assert.Equal("1", sucursal.IdSucursal);
                Assert.Equal(Cia + "_1", sucursal.ClaveSucursal);

                // Consultar finds a branch by company id together with branch id, and both are
                // required here.
                Sucursales leida = new Sucursales { IdCompania = Cia.ToString(), IdSucursal = "1" };
                Assert.True(leida.Consultar(cnx), leida.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("Matriz", leida.Nombre);
                // Sin siguiente folio, como se dio de alta.
                leida.Calle = "Juárez";
                Assert.True(leida.Modificar(cnx), leida.MensajesSistema.ObtenerStringMensajes());
                // The update is checked straight in the table, not through the object.
                Assert.Equal("Juárez", BD.Valor("select calle from sucursales where id_compania = " + Cia + " and id_sucursal = 1"));
                // After Borrar, the company has no branches left, so the count is zero.
                Assert.True(leida.Borrar(cnx), leida.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(0, BD.Cuenta("sucursales", "id_compania = " + Cia));

                Sucursales sinNombre = Sucursal("");
                Assert.False(sinNombre.Insertar(cnx));
                // Contains is used over the full message text, not UltimoMensaje, so the check
                // holds even if other messages follow this one.
                Assert.Contains("Debe especificar la Nombre de la Sucursal", sinNombre.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(0, BD.Cuenta("sucursales", "id_compania = " + Cia));
            }
        }

        /// <summary>
        /// Per-branch files are saved as byte arrays and read back. Insert and read both fail for a
        /// branch that does not exist.
        /// </summary>
        [Fact]
        public void ArchivosDeSucursalSeGuardanYLeen_SucursalInexistenteSeRechaza()
        {
            // Branch 1 is inserted directly with SQL so that the file row has a parent. BD.Ahora
            // is inserted unquoted, so the database evaluates it as an expression.
            BD.Sql("insert into sucursales (id_compania, id_sucursal, nombre, id_usr, f_r, f_m) values (" + Cia + ", 1, 'Matriz', 1, " + BD.Ahora + ", " + BD.Ahora + ")");
            using (DAConexion cnx = BD.Cnx())
            {
                // The byte arrays carry no meaning. The test only checks that they come back
                // unchanged.
                SucursalesArchivos archivos = new SucursalesArchivos { IdCompania = Cia.ToString(), IdSucursal = "1", ArchivoKEY = new byte[] { 1, 2, 3 }, ArchivoCER = new byte[] { 4, 5 },
                    ArchivoPFX = new byte[] { 6 } };
                Assert.True(archivos.Insertar(cnx), archivos.MensajesSistema.ObtenerStringMensajes());
                SucursalesArchivos leidos = new SucursalesArchivos { IdCompania = Cia.ToString(), IdSucursal = "1" };
                Assert.True(leidos.Consultar(cnx), leidos.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(new byte[] { 1, 2, 3 }, leidos.ArchivoKEY);
                Assert.Equal(new byte[] { 6 }, leidos.ArchivoPFX);

                SucursalesArchivos otra = new SucursalesArchivos { IdCompania = Cia.ToString(), IdSucursal = "7" };
                // Branch 7 has no row in sucursales, so the existence check fails.
                Assert.False(otra.Insertar(cnx));
                Assert.Equal("El valor de Id Compañía + Id Sucursal debe existir en la tabla Sucursales", otra.MensajesSistema.UltimoMensaje());
                Assert.False(otra.Consultar(cnx));
                // The count stays at one, the row for branch 1; the failed insert added nothing.
                Assert.Equal(1, BD.Cuenta("sucursales_archivos", "id_compania = " + Cia));
            }
        }

        /// <summary>
        /// Company files are saved and read back. A file left unset reads back as null, and an
        /// unknown company is rejected.
        /// </summary>
        [Fact]
        public void ArchivosDeCompaniaSeGuardanYLeen_CompaniaInexistenteSeRechaza()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                CompaniasArchivos archivos = new CompaniasArchivos { IdCompania = Cia.ToString(), ArchivoCER = new byte[] { 9, 8, 7 } };
                Assert.True(archivos.Insertar(cnx), archivos.MensajesSistema.ObtenerStringMensajes());
                CompaniasArchivos leidos = new CompaniasArchivos { IdCompania = Cia.ToString() };
                Assert.True(leidos.Consultar(cnx), leidos.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(new byte[] { 9, 8, 7 }, leidos.ArchivoCER);
                // Only the CER was set, so the KEY comes back null rather than as an empty array.
                Assert.Null(leidos.ArchivoKEY);

                // Company 999999 is assumed to have no row, so the existence check fails.
                CompaniasArchivos sinCompania = new CompaniasArchivos { IdCompania = "999999" };
                Assert.False(sinCompania.Insertar(cnx));
                Assert.Equal("El valor de Id Compañía debe existir en la tabla Compañías", sinCompania.MensajesSistema.UltimoMensaje());
            }
        }

        /// <summary>
        /// A report layout is stored and listed for the company. A non-numeric file type is
        /// rejected.
        /// </summary>
        [Fact]
        public void FormatoRdlcDeCompaniaSeGuardaYLista_TipoNoNumericoSeRechaza()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                CompaniasArchivosRdlc formato = new CompaniasArchivosRdlc { IdCompania = Cia.ToString(), IdRegistro = "1", IdArchivo = "1", IdTipoArchivo = "1",
                    Archivo = new byte[] { 60, 82, 62 }, Descripcion = "Factura 4.0" };
                Assert.True(formato.Insertar(cnx), formato.MensajesSistema.ObtenerStringMensajes());
                // ConsultarPorCompania returns every layout of the company. Assert.Single also
                // proves there is exactly one.
                var lista = new CompaniasArchivosRdlc { IdCompania = Cia.ToString() }.ConsultarPorCompania(cnx);
                Assert.Equal("Factura 4.0", Assert.Single(lista).Descripcion);

                // "x" is not 1 or 2, so the type check fails before the row is written.
                CompaniasArchivosRdlc sinTipo = new CompaniasArchivosRdlc { IdCompania = Cia.ToString(), IdRegistro = "2", IdTipoArchivo = "x" };
                Assert.False(sinTipo.Insertar(cnx));
                Assert.Equal("El valor de IdTipoArchivo debe ser 1 o 2", sinTipo.MensajesSistema.UltimoMensaje());
                // The count stays at one, the layout saved above.
                Assert.Equal(1, BD.Cuenta("companias_archivos_rdlc", "id_compania = " + Cia));
            }
        }

        /// <summary>
        /// Company regimes are numbered per company and read back. The per-invoice regime table is
        /// checked separately, where the regime is stored as text.
        /// </summary>
        [Fact]
        public void RegimenFiscalSeNumeraPorCompaniaYSeConsulta_SinRegistrosAvisa()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                RegimenesFiscales vacio = new RegimenesFiscales { IdCompania = Cia.ToString(), IdRegimen = "1" };
                // With no rows for the company, Consultar returns false and sets the "No se
                // encontraron registros" message.
                Assert.False(vacio.Consultar(cnx));
                Assert.Equal("No se encontraron registros", vacio.MensajesSistema.UltimoMensaje());

                RegimenesFiscales regimen = new RegimenesFiscales { IdCompania = Cia.ToString(), Regimen = "601 General de Ley Personas Morales", EsRegimenBase = "1" };
                Assert.True(regimen.Insertar(cnx), regimen.MensajesSistema.ObtenerStringMensajes());
                // Insertar assigns IdRegimen as the next number within the company. The table is
                // empty, so that number is "1".
                Assert.Equal("1", regimen.IdRegimen);
                RegimenesFiscales leido = new RegimenesFiscales { IdCompania = Cia.ToString(), IdRegimen = "1" };
                Assert.True(leido.Consultar(cnx), leido.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("1", leido.EsRegimenBase);
                // After Borrar, the count of regimes for the company is zero.
                Assert.True(leido.Borrar(cnx, true), leido.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(0, BD.Cuenta("regimenes_fiscales", "id_compania = " + Cia));

                // El régimen de una factura se guarda como texto, como lo guardan las funciones de ZenviRo.
                BD.Sql("delete from cfd_regimenes_fiscales where id_cfd = " + Cia);
                // Insertar fills deFactura.IdRegimen, which the read-back below uses as its key.
                CFDRegimenesFiscales deFactura = new CFDRegimenesFiscales { IdCFD = Cia.ToString(), Regimen = "Sueldos y Salarios" };
                Assert.True(deFactura.Insertar(cnx), deFactura.MensajesSistema.ObtenerStringMensajes());
                deFactura.Regimen = "Arrendamiento";
                Assert.True(deFactura.Modificar(cnx), deFactura.MensajesSistema.ObtenerStringMensajes());
                CFDRegimenesFiscales leidoDeFactura = new CFDRegimenesFiscales { IdCFD = Cia.ToString(), IdRegimen = deFactura.IdRegimen };
                Assert.True(leidoDeFactura.Consultar(cnx), leidoDeFactura.MensajesSistema.ObtenerStringMensajes());
                // Modificar replaced the text, and the read-back returns the new value.
                Assert.Equal("Arrendamiento", leidoDeFactura.Regimen);
            }
        }

        /// <summary>
        /// A company–contract link is saved when both parents exist. When neither exists, both
        /// errors are reported together.
        /// </summary>
        [Fact]
        public void ContratoDeCompaniaSeGraba_ContratoInexistenteSeRechaza()
        {
            // The link row is deleted before its parent contract, and then contract 901 is
            // recreated so the link insert has a parent to refer to.
            BD.Sql("delete from contrato_companias where id_contrato = " + Cia, "delete from contratos where id_contrato = " + Cia,
                   "insert into contratos (id_contrato) values (" + Cia + ")");
            using (DAConexion cnx = BD.Cnx())
            {
                ContratoCompanias contrato = new ContratoCompanias { IdContrato = Cia.ToString(), IdCompania = Cia.ToString() };
                Assert.True(contrato.Insertar(cnx), contrato.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(1, BD.Cuenta("contrato_companias", "id_contrato = " + Cia + " and id_compania = " + Cia));

                ContratoCompanias otro = new ContratoCompanias { IdContrato = "999999", IdCompania = "999999" };
                Assert.False(otro.Insertar(cnx));
                // Both checks fail, and both messages come back joined by Environment.NewLine.
                // Validation therefore collects every error instead of stopping at the first one.
                Assert.Equal("Id Contrato no existe en la tabla Contratos" + Environment.NewLine + "Id Compania no existe en la tabla de Compania",
                             otro.MensajesSistema.ObtenerStringMensajes());
            }
        }
    }
}
