/*
 * Exercises users and access control against a live database, keyed on company 903. A new user can
 * open a DAConexion with its own credentials, and the user with id 1 ('sa') cannot be deleted.
 * Seguridad's company, branch and functionality checks are false before the grants exist, true
 * after they are added, and false again once the user is suspended. Further tests cover
 * functionality groups and subgroups, contracts, web functionalities, and the portal login in
 * Efac_login, whose password change also changes the application login. Before each test the
 * constructor removes every 'brl_' user with its grants and the company's branches, then recreates
 * branch 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameLix.BRL;
using BrameLix.DAL;
using Xunit;

namespace BrameLix.Tests
{
    // Usuarios, sus compañías, sucursales, funcionalidades y contratos, el acceso (Seguridad), el usuario del portal
    // (Efac_login) con su cambio de clave, y el catálogo de funcionalidades.
    [Collection("BRL")]
    public class BRLUsuariosTests
    {
        /// <summary>
        /// The same number serves as company, contract, web-functionality and client id, so every
        /// setup statement can find and replace its own rows by it.
        /// </summary>
        private const int Cia = 903;

        public BRLUsuariosTests()
        {
            // This call runs before the deletes and before the branch insert that uses the same
            // company id.
            BD.Compania(Cia);
            // Grant tables are cleared before usuarios because their subqueries match nothing once
            // the users are gone. asociados_usuarios is included because the portal test links a
            // user to a client.
            BD.Sql("delete from usuarios_companias where id_usuario in (select id_usuario from usuarios where usuario like 'brl_%')",
                   "delete from usuarios_sucursales where id_compania = " + Cia,
                   "delete from usuarios_funcionalidades where id_usuario in (select id_usuario from usuarios where usuario like 'brl_%')",
                   "delete from usuarios_contratos where id_usuario in (select id_usuario from usuarios where usuario like 'brl_%')",
                   "delete from asociados_usuarios where id_usuario in (select id_usuario from usuarios where usuario like 'brl_%')",
                   "delete from usuarios where usuario like 'brl_%'", "delete from Efac_login.dbo.usuarios where usuario like 'brl_%'",
                   "delete from sucursales where id_compania = " + Cia,
                   "insert into sucursales (id_compania, id_sucursal, nombre, id_usr, f_r, f_m) values (" + Cia + ", 1, 'Matriz', 1, " + BD.Ahora + ", " + BD.Ahora + ")",
                   "delete from funcionalidades where descripcion like 'BRL %'", "delete from grupos_funcionalidades where descripcion like 'BRL %'");
        }

        private static Usuarios Usuario(string usuario, string clave)
        {
            // The name "Usuario <login>" is what the first test reads back through the selector.
            return new Usuarios { Usuario = usuario, ClaveAcceso = clave, Nombre = "Usuario " + usuario, EsAdministrador = "0", EstaSuspendido = "0" };
        }

        [Fact]
        public void UsuarioSeAltaYEntraConSuClave_ElUsuarioSaNoSeBorra()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                Usuarios usuario = Usuario("brl_ana", "Clave.1");
                Assert.True(usuario.Insertar(cnx), usuario.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("Usuario brl_ana", new UsuariosSelector().ObtenerLista(cnx, usuario.IdUsuario).Single().Nombre);
                // Opening the connection with the user's own login and password authenticates as
                // that user, and its IdUsuario matches the inserted one.
                using (DAConexion propia = new DAConexion("HL", "brl_ana", "Clave.1"))
                    Assert.Equal(usuario.IdUsuario, propia.IdUsuario);
                // Assert.Throws needs the exact type, so a wrong password must raise a plain
                // Exception and not a subclass.
                Assert.Throws<Exception>(() => new DAConexion("HL", "brl_ana", "otra"));

                // Only the id is set, and id "1" alone is enough for the delete to be refused as
                // 'sa'.
                Usuarios sa = new Usuarios { IdUsuario = "1" };
                Assert.False(sa.Borrar(cnx));
                Assert.Equal("No se permite borrar el usuario 'sa'", sa.MensajesSistema.UltimoMensaje());
                Assert.True(usuario.Borrar(cnx), usuario.MensajesSistema.ObtenerStringMensajes());
            }
        }

        [Fact]
        public void AccesoPorCompaniaSucursalYFuncionalidad_SeCierraAlSuspender()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                Usuarios usuario = Usuario("brl_beto", "Clave.2");
                Assert.True(usuario.Insertar(cnx), usuario.MensajesSistema.ObtenerStringMensajes());
                string id = usuario.IdUsuario;
                // A new user has no company grant yet, so the check is false.
                Assert.False(Seguridad.ValidarAccesoCompania(cnx, id, Cia.ToString()));

                // The functionality needs an existing group, as the orphan case in the group test
                // shows.
                GruposFuncionalidades grupo = new GruposFuncionalidades { Descripcion = "BRL Ventas" };
                Assert.True(grupo.Insertar(cnx), grupo.MensajesSistema.ObtenerStringMensajes());
                Funcionalidades facturar = new Funcionalidades { Descripcion = "BRL Facturar", IdGrupoFuncionalidad = grupo.IdGrupoFuncionalidad };
                Assert.True(facturar.Insertar(cnx), facturar.MensajesSistema.ObtenerStringMensajes());

                // Branch 1 exists because the constructor recreates it. Company, branch and
                // functionality are granted separately, and each has its own check.
                UsuariosCompanias compania = new UsuariosCompanias { IdUsuario = id, IdCompania = Cia.ToString() };
                UsuariosSucursales sucursal = new UsuariosSucursales { IdUsuario = id, IdCompania = Cia.ToString(), IdSucursal = "1" };
                UsuariosFuncionalidades funcion = new UsuariosFuncionalidades { IdUsuario = id, IdFuncionalidad = facturar.IdFuncionalidad };
                Assert.True(compania.Insertar(cnx), compania.MensajesSistema.ObtenerStringMensajes());
                Assert.True(sucursal.Insertar(cnx), sucursal.MensajesSistema.ObtenerStringMensajes());
                Assert.True(funcion.Insertar(cnx), funcion.MensajesSistema.ObtenerStringMensajes());
                Assert.True(Seguridad.ValidarAccesoCompania(cnx, id, Cia.ToString()));
                Assert.True(Seguridad.ValidarAccesoSucursal(cnx, id, Cia.ToString(), "1"));
                Assert.True(Seguridad.ValidarAccesoFuncionalidad(cnx, id, facturar.IdFuncionalidad));
                // Branch 2 was never created or granted, so only branch 1 passes.
                Assert.False(Seguridad.ValidarAccesoSucursal(cnx, id, Cia.ToString(), "2"));

                // Suspension alone, with all grants still present, turns the company check back to
                // false.
                usuario.EstaSuspendido = "1";
                Assert.True(usuario.Modificar(cnx), usuario.MensajesSistema.ObtenerStringMensajes());
                Assert.False(Seguridad.ValidarAccesoCompania(cnx, id, Cia.ToString()));

                UsuariosCompanias otra = new UsuariosCompanias { IdUsuario = id, IdCompania = "999999" };
                Assert.False(otra.Insertar(cnx));
                Assert.Equal("Id Compañía no existe en la tabla de Compañías", otra.MensajesSistema.UltimoMensaje());
                // Applying an empty list succeeds and leaves the user with no company rows,
                // removing the grant inserted earlier.
                Assert.True(new ContratoCompanias().AplicarMasivo(cnx, id, new List<UsuariosCompanias>()));
                Assert.Equal(0, BD.Cuenta("usuarios_companias", "id_usuario = " + id));
            }
        }

        [Fact]
        public void GruposYFuncionalidades_GrupoConSubgrupoNoSeBorra()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                GruposFuncionalidades grupo = new GruposFuncionalidades { Descripcion = "BRL Catálogos" };
                Assert.True(grupo.Insertar(cnx), grupo.MensajesSistema.ObtenerStringMensajes());
                // IdGrupoFuncionalidadSup makes this a child of the first group, which
                // ObtenerListaHijas then returns.
                GruposFuncionalidades subgrupo = new GruposFuncionalidades { Descripcion = "BRL Clientes", IdGrupoFuncionalidadSup = grupo.IdGrupoFuncionalidad };
                Assert.True(subgrupo.Insertar(cnx), subgrupo.MensajesSistema.ObtenerStringMensajes());
                Funcionalidades alta = new Funcionalidades { Descripcion = "BRL Alta de clientes", IdGrupoFuncionalidad = subgrupo.IdGrupoFuncionalidad };
                Assert.True(alta.Insertar(cnx), alta.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("BRL Alta de clientes", new FuncionalidadesSelector().ObtenerListaPorGrupo(cnx, subgrupo.IdGrupoFuncionalidad).Single().Descripcion);
                Assert.Equal("BRL Clientes", new GruposFuncionalidadesSelector().ObtenerListaHijas(cnx, grupo.IdGrupoFuncionalidad).Single().Descripcion);

                // A group that still has a subgroup cannot be deleted. StartsWith is used because
                // the message continues past this text.
                Assert.False(grupo.Borrar(cnx));
                Assert.StartsWith("El Grupo de Funcionalidad no puede ser borrada", grupo.MensajesSistema.UltimoMensaje());
                // A functionality pointing at group 999999 is refused.
                Funcionalidades huerfana = new Funcionalidades { Descripcion = "BRL Sin grupo", IdGrupoFuncionalidad = "999999" };
                Assert.False(huerfana.Insertar(cnx));
                Assert.Equal("Id Grupo Funcionalidad no existe en la tabla Grupos Funcionalidades", huerfana.MensajesSistema.UltimoMensaje());
            }
        }

        [Fact]
        public void ContratoYFuncionalidadWebDelUsuario_ContratoInexistenteSeRechaza()
        {
            // Contract 903 and web functionality 903 are recreated by plain SQL, since the test
            // only needs those ids to exist.
            BD.Sql("delete from contratos where id_contrato = " + Cia, "insert into contratos (id_contrato) values (" + Cia + ")",
                   "delete from funcionalidades_web where id_funcionalidad = " + Cia, "insert into funcionalidades_web (id_funcionalidad) values (" + Cia + ")");
            using (DAConexion cnx = BD.Cnx())
            {
                Usuarios usuario = Usuario("brl_carla", "Clave.3");
                Assert.True(usuario.Insertar(cnx), usuario.MensajesSistema.ObtenerStringMensajes());
                UsuariosContratos contrato = new UsuariosContratos { IdUsuario = usuario.IdUsuario, IdContrato = Cia.ToString() };
                Assert.True(contrato.Insertar(cnx), contrato.MensajesSistema.ObtenerStringMensajes());
                UsuariosFuncionalidadesWeb web = new UsuariosFuncionalidadesWeb { IdUsuario = usuario.IdUsuario, IdFuncionalidad = Cia.ToString() };
                Assert.True(web.Insertar(cnx), web.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(1, BD.Cuenta("usuarios_contratos", "id_usuario = " + usuario.IdUsuario));
                Assert.Equal(1, BD.Cuenta("usuarios_funcionalidades_web", "id_usuario = " + usuario.IdUsuario));

                // A contract id missing from the contracts table is refused with its own message.
                UsuariosContratos otro = new UsuariosContratos { IdUsuario = usuario.IdUsuario, IdContrato = "999999" };
                Assert.False(otro.Insertar(cnx));
                Assert.Equal("Id Contrato no existe en la tabla de Contratos", otro.MensajesSistema.UltimoMensaje());
            }
        }

        [Fact]
        public void UsuarioDelPortalSeAltaYCambiaSuClave_SinBaseDeDatosSeRechaza()
        {
            // Client 903, in company 903, is inserted directly so that the portal login has a
            // client to link to through AsociadoUsuario.
            BD.Sql("delete from asociados where id_asociado = " + Cia,
                   "insert into asociados (id_asociado, id_compania, razon_social, rfc, id_usr, f_r, f_m) values (" + Cia + ", " + Cia + ", 'Cliente portal', 'XAXX010101000', 1, " + BD.Ahora + ", " + BD.Ahora + ")");
            using (DAConexion cnx = BD.Cnx())
            {
                // The login carries its own password fields, while UsuarioE is the application
                // user that Insertar creates alongside the Efac_login row. IdUsuario then holds
                // the login's id.
                UsuariosLogin login = new UsuariosLogin { BaseDeDatos = "BrameLix", Usuario = "brl_diana", ClaveAcceso = "Clave.4", ClaveAccesoE = "Clave.4", Nombre = "Diana", EstaSuspendido = "0", Email = "diana@prueba.local" };
                login.UsuarioE = Usuario("brl_diana", "Clave.4");
                login.AsociadoUsuario.IdAsociado = Cia.ToString();
                Assert.True(login.Insertar(cnx), login.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(1, BD.Cuenta("Efac_login.dbo.usuarios", "id_usuario = " + login.IdUsuario));

                // Consultar starting from the login id also loads UsuarioE, whose user name is
                // checked next.
                UsuariosLogin cambio = new UsuariosLogin { IdUsuario = login.IdUsuario };
                Assert.True(cambio.Consultar(cnx), cambio.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("brl_diana", cambio.UsuarioE.Usuario);
                // Both passwords are changed before Modificar. Afterwards the application login
                // works with the new one, and the Efac_login row holds it as written.
                cambio.ClaveAccesoE = "Nueva.5";
                cambio.UsuarioE.ClaveAcceso = "Nueva.5";
                Assert.True(cambio.Modificar(cnx), cambio.MensajesSistema.ObtenerStringMensajes());
                using (DAConexion propia = new DAConexion("HL", "brl_diana", "Nueva.5"))
                    Assert.Equal(cambio.UsuarioE.IdUsuario, propia.IdUsuario);
                Assert.Equal("Nueva.5", BD.Valor("select clave_acceso from Efac_login.dbo.usuarios where id_usuario = " + login.IdUsuario));

                // Without BaseDeDatos the insert is refused, and no Efac_login row is created for
                // 'brl_eva'.
                UsuariosLogin sinBase = new UsuariosLogin { Usuario = "brl_eva", ClaveAccesoE = "x", Nombre = "Eva", EstaSuspendido = "0" };
                Assert.False(sinBase.Insertar(cnx));
                Assert.Equal("Debe especificar la base de datos a la cual hace referencia.", sinBase.MensajesSistema.UltimoMensaje());
                Assert.Equal(0, BD.Cuenta("Efac_login.dbo.usuarios", "usuario = 'brl_eva'"));
            }
        }
    }
}
