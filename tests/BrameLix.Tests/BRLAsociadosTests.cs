/*
 * Exercises the client business objects against a live database. A client with a fiscal address
 * and a bank account is inserted, read back by id, found by selector and by key, and then deleted
 * together with its child rows. A malformed RFC is refused. A second test stores a CER file and a
 * portal user for a client, and checks that references to a nonexistent client, user or login are
 * refused with specific messages. A third test writes a pipe-delimited file, runs the import, and
 * checks both the updated client and the result report. xUnit builds a new instance for each test,
 * so the constructor's cleanup runs before every one of them.
 */
using System;
using System.IO;
using System.Linq;
using BrameLix.BRL;
using BrameLix.DAL;
using Xunit;

namespace BrameLix.Tests
{
    // Clientes con direcciones, cuentas, archivo CER y usuario del portal, y la importación de clientes desde texto.
    [Collection("BRL")]
    public class BRLAsociadosTests
    {
        public BRLAsociadosTests()
        {
            // The child tables are cleared first because each one is filtered through the parent's
            // 'BRL %' names, and those subqueries would match nothing once the asociados rows are
            // gone. The 'brl_portal' login lives in the Efac_login database and is inserted by the
            // second test, so it is removed here as well.
            BD.Sql("delete from asociados_direcciones where id_asociado in (select id_asociado from asociados where razon_social like 'BRL %')",
                   "delete from asociados_cuentas where id_asociado in (select id_asociado from asociados where razon_social like 'BRL %')",
                   "delete from asociados_archivos where id_asociado in (select id_asociado from asociados where razon_social like 'BRL %')",
                   "delete from asociados_usuarios where id_asociado in (select id_asociado from asociados where razon_social like 'BRL %')",
                   "delete from asociados where razon_social like 'BRL %'", "delete from Efac_login.dbo.usuarios where usuario = 'brl_portal'");
        }

        /// <summary>
        /// Fills the required fields with fixed currency, payment, tax-regime and CFDI-use values,
        /// so callers only supply a name and an RFC. Names must begin with "BRL " or the
        /// constructor cleanup will not find them.
        /// </summary>
        private static Asociados Cliente(string razonSocial, string rfc)
        {
            return new Asociados { RazonSocial = razonSocial, RFC = rfc, IdMoneda = "1", TiempoPago = "30", PeriodoPago = "Dias", RegimenFiscal = "601", UsoCFDi = "G03" };
        }

        [Fact]
        public void ClienteConDireccionYCuentaSeGrabaYConsulta_RFCMalFormadoSeRechaza()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                Asociados cliente = Cliente("BRL Abarrotes del Centro", "AAC850101AB1");
                cliente.Direcciones.Add(new AsociadosDirecciones { IdTipoDireccion = AsociadosDirecciones.TipoDireccion.Fiscal, Calle = "Hidalgo", NumeroExterior = "5",
                    Colonia = "Centro", Municipio = "Puebla", Estado = "Puebla", Pais = "MEX", CodigoPostal = "72000" });
                cliente.Cuentas.Add(new AsociadosCuentas { TipoCuenta = AsociadosCuentas.TiposCuenta.Ingreso, EsCuentaBase = "1", Descripcion = "Banco", NumeroCuenta = "0123456789" });
                // Passing the accumulated system messages as the assertion text makes a failed
                // insert show the reason it was refused.
                Assert.True(cliente.Insertar(cnx), cliente.MensajesSistema.ObtenerStringMensajes());

                // A fresh object holding only the generated id guarantees that the checked values
                // come from the database and not from the inserted instance.
                Asociados leido = new Asociados { IdAsociado = cliente.IdAsociado };
                Assert.True(leido.Consultar(cnx), leido.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(cliente.IdAsociado, leido.ClaveAsociado);
                Assert.Equal("72000", leido.Direcciones.Single().CodigoPostal);
                Assert.Equal("0123456789", leido.Cuentas.Single().NumeroCuenta);
                // Exactly one match is expected for the name fragment, which holds only because
                // the cleanup removes clients from earlier runs.
                Assert.Single(new AsociadosSelector().ObtenerLista(cnx, "BRL Abarrotes", "", ""));
                Asociados porClave = new Asociados();
                // The lookup uses an empty RFC and the id as the key, and still finds the client.
                Assert.True(porClave.ConsultarPorClaveyRFC(cnx, "", cliente.IdAsociado), porClave.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(cliente.IdAsociado, porClave.IdAsociado);

                // "XYZ-123" fails the RFC format check, and the count below confirms that the
                // refused insert wrote no row.
                Asociados malo = Cliente("BRL RFC malo", "XYZ-123");
                Assert.False(malo.Insertar(cnx));
                Assert.Equal("El RFC no tiene el formato correcto", malo.MensajesSistema.UltimoMensaje());
                Assert.Equal(0, BD.Cuenta("asociados", "razon_social = 'BRL RFC malo'"));

                // Deleting the parent also removes its addresses and accounts, as the two counts
                // show.
                Assert.True(leido.Borrar(cnx), leido.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(0, BD.Cuenta("asociados_direcciones", "id_asociado = " + cliente.IdAsociado));
                Assert.Equal(0, BD.Cuenta("asociados_cuentas", "id_asociado = " + cliente.IdAsociado));
            }
        }

        [Fact]
        public void ArchivoYUsuarioDelCliente_ClienteInexistenteSeRechaza()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                Asociados cliente = Cliente("BRL Ferretería", "FER900215XY1");
                Assert.True(cliente.Insertar(cnx), cliente.MensajesSistema.ObtenerStringMensajes());
                // The three bytes are arbitrary; the test only checks that they come back byte for
                // byte.
                AsociadosArchivos archivo = new AsociadosArchivos { IdAsociado = cliente.IdAsociado, ArchivoCER = new byte[] { 48, 130, 1 } };
                Assert.True(archivo.Insertar(cnx), archivo.MensajesSistema.ObtenerStringMensajes());
                AsociadosArchivos leido = new AsociadosArchivos { IdAsociado = cliente.IdAsociado };
                Assert.True(leido.Consultar(cnx), leido.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(new byte[] { 48, 130, 1 }, leido.ArchivoCER);
                // Id "1" is the same user that the user tests treat as the undeletable 'sa'.
                AsociadosUsuarios usuario = new AsociadosUsuarios { IdAsociado = cliente.IdAsociado, IdUsuario = "1", IdUsuarioLogin = "1" };
                Assert.True(usuario.Insertar(cnx), usuario.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(1, BD.Cuenta("asociados_usuarios", "id_asociado = " + cliente.IdAsociado));
                // The login row is written directly into Efac_login so that Modificar can point
                // IdUsuarioLogin at a real id. BD.Ahora fills both timestamps.
                BD.Sql("insert into Efac_login.dbo.usuarios (base_de_datos, usuario, clave_acceso, nombre, esta_suspendido, id_usr, f_r, f_m) values ('BrameLix', 'brl_portal', 'x', 'Portal', 0, 1, " + BD.Ahora + ", " + BD.Ahora + ")");
                usuario.IdUsuarioLogin = BD.Valor("select id_usuario from Efac_login.dbo.usuarios where usuario = 'brl_portal'");
                Assert.True(usuario.Modificar(cnx), usuario.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(usuario.IdUsuarioLogin, BD.Valor("select id_usuario_login from asociados_usuarios where id_asociado = " + cliente.IdAsociado));
                // An unknown IdUsuario is refused with a message that names the id and ends in a
                // trailing space.
                AsociadosUsuarios sinUsuario = new AsociadosUsuarios { IdAsociado = cliente.IdAsociado, IdUsuario = "999999", IdUsuarioLogin = usuario.IdUsuarioLogin };
                Assert.False(sinUsuario.Modificar(cnx));
                Assert.Equal("No existe el IdUsuario: 999999 en la tabla de usuarios. ", sinUsuario.MensajesSistema.UltimoMensaje());
                // An unknown login id is also refused, and the stored id_usuario_login keeps the
                // value from the earlier successful Modificar.
                Assert.False(new AsociadosUsuarios { IdAsociado = cliente.IdAsociado, IdUsuario = "1", IdUsuarioLogin = "999999" }.Modificar(cnx));
                Assert.Equal(usuario.IdUsuarioLogin, BD.Valor("select id_usuario_login from asociados_usuarios where id_asociado = " + cliente.IdAsociado));

                // Each child class checks the parent client itself, and each reports it in its own
                // wording, as the two expected messages show.
                AsociadosArchivos huerfano = new AsociadosArchivos { IdAsociado = "999999", ArchivoCER = new byte[] { 1 } };
                Assert.False(huerfano.Insertar(cnx));
                Assert.Equal("El valor de Id Asociado debe existir en la tabla Asociados", huerfano.MensajesSistema.UltimoMensaje());
                AsociadosCuentas sinCliente = new AsociadosCuentas { IdAsociado = "999999", TipoCuenta = AsociadosCuentas.TiposCuenta.Egreso, EsCuentaBase = "0", Descripcion = "x", NumeroCuenta = "1" };
                Assert.False(sinCliente.Insertar(cnx));
                Assert.Equal("IdAsociado no existe en la tabla Asociados", sinCliente.MensajesSistema.UltimoMensaje());
            }
        }

        [Fact]
        public void ImportacionActualizaElClienteDelRFC_LineaIncompletaSeReporta()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                // The client is created in its own connection scope, which is closed before the
                // import runs; the import is given only a file and a folder.
                Asociados cliente = Cliente("BRL Nombre anterior", "IMP850101AB1");
                Assert.True(cliente.Insertar(cnx), cliente.MensajesSistema.ObtenerStringMensajes());
            }
            string archivo = Path.GetTempFileName();
            // The first line has 17 fields and writes its RFC with hyphens, yet it is expected to
            // end up under the plain RFC with the new name. The second line has only 3 fields.
            File.WriteAllLines(archivo, new[] {
                "1|BRL Nombre nuevo|IMP-850101-AB1|Juárez|1||||||Puebla|Puebla|MEX|72000|||",
                "1|BRL Incompleto|INC850101AB1" });
            // The report goes under the temp folder; its path is read from ReporteResultados and
            // the file is deleted at the end.
            AsociadosImportacion importacion = new AsociadosImportacion(Path.GetTempPath());
            importacion.IniciarImportacion(archivo, 1);

            Assert.Equal("BRL Nombre nuevo", BD.Valor("select razon_social from asociados where rfc = 'IMP850101AB1'"));
            string reporte = File.ReadAllText(importacion.ReporteResultados);
            // Successes are counted with three digits, so the one good line gives "001".
            Assert.Contains("- 001 registros fueron procesados satisfactoriamente.", reporte);
            // The street, state and postal code all come from the first line of the file.
            Assert.Equal("Juárez|Puebla|72000", BD.Valor("select concat(calle, '|', estado, '|', codigo_postal) from asociados_direcciones d join asociados a on a.id_asociado = d.id_asociado where a.rfc = 'IMP850101AB1'"));
            // The short line is listed in the report instead of stopping the import, since the
            // good line was still saved.
            Assert.Contains("El Número de campos no corresponde", reporte);
            File.Delete(importacion.ReporteResultados);
        }
    }
}
