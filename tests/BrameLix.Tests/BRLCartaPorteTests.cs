/*
 * Exercises the carta porte business objects against the database shared by the "BRL" test
 * collection: transport figures, vehicles with their insurance policies, and the XML builder for
 * the complement. The constructor deletes rows whose keys or insurer names begin with BRL, so each
 * test starts without rows left by earlier runs. The first two tests insert, read back and list,
 * then check that rejected input leaves no new row behind. The third test builds the complement
 * XML in memory only and needs no connection.
 */
using System;
using System.Linq;
using System.Xml;
using BrameLix.BRL;
using BrameLix.DAL;
using Xunit;

namespace BrameLix.Tests
{
    // Catálogos de carta porte: figuras de transporte, autotransportes y sus seguros; el complemento de carta porte.
    [Collection("BRL")]
    public class BRLCartaPorteTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for every test, so this cleanup runs before
        /// each test.
        /// </summary>
        public BRLCartaPorteTests()
        {
            // Each delete matches a prefix the tests use: 'BRL-' for figure and vehicle keys, and
            // 'BRL Seguros' for the insurer. Only rows written by this class are removed.
            BD.Sql("delete from c_TipoFigura where Clave like 'BRL%'", "delete from c_AutoTransporte where Clave like 'BRL%'",
                   "delete from c_Seguros where Aseg like 'BRL %'");
        }

        /// <summary>
        /// A figure with a well-formed RFC round-trips through Insertar, Consultar and the type
        /// list. A figure with RFC "123" fails format validation before anything is written.
        /// </summary>
        [Fact]
        public void FiguraSeGrabaYSeListaPorTipo_RFCMalFormadoSeRechaza()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                // Insertar fills IdFigura on this object, and the read-back below depends on that.
                Figuras operador = new Figuras { Clave = "BRL-OP1", Nombre = "Juan Pérez", RFC = "PEJJ800101AB1", NumeroLicencia = "LIC123", IdTipoFigura = Figuras.TipoFigura.Operador, CodigoPostal = "72000" };
                Assert.True(operador.Insertar(cnx), operador.MensajesSistema.ObtenerStringMensajes());
                Figuras leida = new Figuras { IdFigura = operador.IdFigura };
                Assert.True(leida.Consultar(cnx), leida.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("LIC123", leida.NumeroLicencia);
                // The list is filtered by figure type. The assertion only checks that this figure
                // is in it, because other Operador rows may already exist.
                Assert.Contains(new FigurasSelector().ObtenerLista(cnx, Figuras.TipoFigura.Operador), f => f.IdFigura == operador.IdFigura);

                Figuras mala = new Figuras { Clave = "BRL-OP2", Nombre = "Sin RFC", RFC = "123", IdTipoFigura = Figuras.TipoFigura.Propietario };
                // Validation fails on the RFC format, so Insertar returns false. UltimoMensaje is
                // the last message that was added.
                Assert.False(mala.Insertar(cnx));
                Assert.Equal("El RFC no tiene el formato correcto", mala.MensajesSistema.UltimoMensaje());
                // A count of zero shows that the format check runs before any write.
                Assert.Equal(0, BD.Cuenta("c_TipoFigura", "Clave = 'BRL-OP2'"));
            }
        }

        /// <summary>
        /// A vehicle and its two policies are saved together and read back. The test then checks
        /// the duplicate-key rule on insert and on update, and that Inicializar clears the policy
        /// list.
        /// </summary>
        [Fact]
        public void AutotransporteConSusSegurosSeGraba_ClaveRepetidaSeRechaza()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                Autotransportes camion = new Autotransportes { PermisoSCT = "TPAF01", NumeroPermisoSCT = "BRL-0001", Clave = "BRL-T1", ConfiguracionVehicular = "C2", Placa = "ABC1234", Año = "2020", Habilitado = "1" };
                camion.Seguros.Add(new AutotransporteSeguros { IdTipoSeguro = AutotransporteSeguros.TipoSeguro.RespCivil, Aseguradora = "BRL Seguros", Poliza = "RC-1", PrimaSeguro = "1500" });
                camion.Seguros.Add(new AutotransporteSeguros { IdTipoSeguro = AutotransporteSeguros.TipoSeguro.Carga, Aseguradora = "BRL Seguros", Poliza = "CA-1", PrimaSeguro = "900" });
                // Insertar writes the vehicle and its policies. The responsabilidad civil policy's
                // id ends up in the idSegRC column, which is read next.
                Assert.True(camion.Insertar(cnx), camion.MensajesSistema.ObtenerStringMensajes());
                string idRC = BD.Valor("select idSegRC from c_AutoTransporte where Clave = 'BRL-T1'");
                // No policy of the type kept in idSegMA was added, so that column reads back as an
                // empty string through BD.Valor.
                Assert.Equal("", BD.Valor("select idSegMA from c_AutoTransporte where Clave = 'BRL-T1'"));
                AutotransporteSeguros seguro = new AutotransporteSeguros { IdSeguro = idRC };
                Assert.True(seguro.Consultar(cnx), seguro.MensajesSistema.ObtenerStringMensajes());
                // The policy stored under idRC has a single record with Poliza RC-1. This shows
                // the RC policy, not the cargo policy, landed in the RC column.
                Assert.Equal("RC-1", seguro.Registros.Single().Poliza);
                Assert.Equal("ABC1234", new AutotransportesSelector().ObtenerLista(cnx, camion.IdAutotransporte).Single().Placa);
                // Búsqueda por permiso con un vehículo ya cargado, y sólo por número de permiso.
                Assert.True(new Autotransportes { IdAutotransporte = camion.IdAutotransporte }.ConsultarPorPermYNum(cnx, "TPAF01", "BRL-0001"));
                // With an empty PermisoSCT, the lookup still finds the vehicle by NumeroPermisoSCT
                // alone.
                Assert.True(new Autotransportes().ConsultarPorPermYNum(cnx, "", "BRL-0001"));

                Autotransportes repetido = new Autotransportes { PermisoSCT = "TPAF01", NumeroPermisoSCT = "BRL-0002", Clave = "BRL-T1", Placa = "XYZ9876", Año = "2021", Habilitado = "1" };
                Assert.False(repetido.Insertar(cnx));
                // The permit number differs from the first vehicle's, but the clave BRL-T1 is
                // repeated, and that is enough to reject the insert.
                Assert.Equal("Ya se registró un Autotransporte con la clave BRL-T1 y Numero Permiso SCT ", repetido.MensajesSistema.UltimoMensaje());
                // Un id ya usado: el vehículo no se guarda, sus pólizas se deshacen y la conexión sigue libre.
                Autotransportes mismoId = new Autotransportes { IdAutotransporte = camion.IdAutotransporte, PermisoSCT = "TPAF01", NumeroPermisoSCT = "BRL-0005", Clave = "BRL-T5", Placa = "XYZ0005", Año = "2021", Habilitado = "1" };
                mismoId.Seguros.Add(new AutotransporteSeguros { IdTipoSeguro = AutotransporteSeguros.TipoSeguro.RespCivil, Aseguradora = "BRL Seguros", Poliza = "RC-5", PrimaSeguro = "100" });
                // The Modificar and Insertar calls that follow use the same cnx. They pass only if
                // this failed insert left nothing pending on it.
                Assert.False(mismoId.Insertar(cnx));

                // Cambios al mismo vehículo, con su clave y con otro permiso y clave; la clave de otro vehículo se rechaza.
                camion.Placa = "ABC9999";
                // Updating with the vehicle's own clave must not trip the duplicate check against
                // its own row.
                Assert.True(camion.Modificar(cnx), camion.MensajesSistema.ObtenerStringMensajes());
                camion.NumeroPermisoSCT = "BRL-0003";
                camion.Clave = "BRL-T3";
                Assert.True(camion.Modificar(cnx), camion.MensajesSistema.ObtenerStringMensajes());
                // concat reads both columns as one value. "ABC9999|BRL-0003" shows that the plate
                // from the first update survived the second update, which changed the permit and
                // clave.
                Assert.Equal("ABC9999|BRL-0003", BD.Valor("select concat(Placa, '|', NumeroPermisoSCT) from c_AutoTransporte where Clave = 'BRL-T3'"));
                Autotransportes otro = new Autotransportes { PermisoSCT = "TPAF01", NumeroPermisoSCT = "BRL-0004", Clave = "BRL-T4", Placa = "XYZ9876", Año = "2021", Habilitado = "1" };
                Assert.True(otro.Insertar(cnx), otro.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(1, BD.Cuenta("c_AutoTransporte", "Clave = 'BRL-T4'"));
                camion.Clave = "BRL-T4";
                // BRL-T4 now belongs to `otro`, so moving camion to that clave is rejected with
                // the same message Insertar gives.
                Assert.False(camion.Modificar(cnx));
                Assert.Equal("Ya se registró un Autotransporte con la clave BRL-T4 y Numero Permiso SCT ", camion.MensajesSistema.UltimoMensaje());
                AutotransporteSeguros inexistente = new AutotransporteSeguros { IdSeguro = "999999" };
                // Consultar returns false for a policy id that has no row, and names that id in
                // the message.
                Assert.False(inexistente.Consultar(cnx));
                Assert.Equal("No se encontraron registros para el IdSeguro 999999", inexistente.MensajesSistema.UltimoMensaje());

                // Tras Inicializar, el vehículo nuevo no lleva las pólizas del anterior.
                camion.Inicializar();
                camion.PermisoSCT = "TPAF01";
                camion.NumeroPermisoSCT = "BRL-0006";
                camion.Clave = "BRL-T6";
                camion.Placa = "XYZ0006";
                Assert.True(camion.Insertar(cnx), camion.MensajesSistema.ObtenerStringMensajes());
                // The new row's idSegRC is empty, so no policy from the previous vehicle was
                // written with it.
                Assert.Equal("", BD.Valor("select idSegRC from c_AutoTransporte where Clave = 'BRL-T6'"));
            }
        }

        /// <summary>
        /// The complement is built with no database connection. The test checks RFC escaping, the
        /// order of child elements, and that no total distance is written when no ubicación gives
        /// one.
        /// </summary>
        [Fact]
        public void ComplementoConservaLosCaracteresDelRFC_UbicacionSinTipoYDistanciaCero()
        {
            CPCartaPorte cartaPorte = new CPCartaPorte { CPVersion = "2.0", CPTranspInternac = "No" };
            cartaPorte.Ubicaciones.Add(new CPUbicacion { TipoUbicacion = "Origen", RFCRemitenteDestinatario = "A&B010101AB1", CodigoPostal = "72000" });
            // This ubicación has neither a TipoUbicacion nor an RFC, only a postal code.
            cartaPorte.Ubicaciones.Add(new CPUbicacion { CodigoPostal = "06000" });

            XmlDocument xml = cartaPorte.ObtenerXMLCFDi();

            // GetAttribute returns the unescaped value. The equality holds only if the builder
            // passes the raw RFC and XmlDocument escapes the ampersand once, rather than storing
            // an already escaped '&amp;'.
            Assert.Equal("A&B010101AB1", ((XmlElement)xml.GetElementsByTagName("cartaporte20:Ubicacion")[0]).GetAttribute("RFCRemitenteDestinatario"));
            // The root's children are exactly these three elements in this order, even though no
            // goods or transport figures were added.
            Assert.Equal(new[] { "Ubicaciones", "Mercancias", "FiguraTransporte" }, xml.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.LocalName));
            // With no distances given, the TotalDistRec attribute is omitted instead of being
            // written as zero.
            Assert.False(xml.DocumentElement.HasAttribute("TotalDistRec"));
        }
    }
}
