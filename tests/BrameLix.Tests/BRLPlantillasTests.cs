using System;
using System.Linq;
using BrameLix.BRL;
using BrameLix.DAL;
using Xunit;

namespace BrameLix.Tests
{
    // Plantillas XSD base y sus plantillas XML, y su asignación vigente a una compañía.
    [Collection("BRL")]
    public class BRLPlantillasTests
    {
        /// <summary>
        /// Its own company id keeps this class's cleanup apart from the other test classes.
        /// </summary>
        private const int Cia = 904;
        /// <summary>
        /// A minimal schema with one Pedido element and a required Numero attribute; the invalid
        /// case swaps in an undefined type.
        /// </summary>
        private const string Xsd = "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" targetNamespace=\"http://prueba.local/pedido\" elementFormDefault=\"qualified\">" +
                                   "<xs:element name=\"Pedido\"><xs:complexType><xs:attribute name=\"Numero\" type=\"xs:string\" use=\"required\"/></xs:complexType></xs:element></xs:schema>";

        public BRLPlantillasTests()
        {
            BD.Compania(Cia);
            // The templates are not per company, so they are cleared by the "BRL " prefix that
            // every description in this class starts with.
            BD.Sql("delete from plantillas_xml where descripcion like 'BRL %'", "delete from plantillas_xsd_base where descripcion like 'BRL %'",
                   "delete from plantillas_xml_asignadas where id_compania = " + Cia, "delete from plantillas_xsd_asignadas where id_compania = " + Cia);
        }

        [Fact]
        public void PlantillaXSDBaseConSuPlantillaXML_XSDInvalidoSeRechaza()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                PlantillasXSDBase xsd = new PlantillasXSDBase { Descripcion = "BRL Addenda pedido", TipoPlantilla = TiposPlantillasXSD.Addenda, CadenaXSD = Xsd };
                Assert.True(xsd.Insertar(cnx), xsd.MensajesSistema.ObtenerStringMensajes());
                PlantillasXSDBase leida = new PlantillasXSDBase { IdPlantillaXSDBase = xsd.IdPlantillaXSDBase };
                Assert.True(leida.Consultar(cnx), leida.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(TiposPlantillasXSD.Addenda, leida.TipoPlantilla);
                Assert.Contains(new PlantillasXSDBaseSelector().ObtenerLista(cnx, TiposPlantillasXSD.Addenda), p => p.IdPlantillaXSDBase == xsd.IdPlantillaXSDBase);

                PlantillaXML xml = new PlantillaXML { IdPlantillaXSDBase = xsd.IdPlantillaXSDBase, DescripcionXML = "BRL Pedido", CadenaXML = "<Pedido Numero=\"\"/>" };
                Assert.True(xml.Aplicar(cnx, TipoAfectacionBD.Insertar), xml.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("BRL Pedido", new PlantillasXMLSelector().ObtenerLista(cnx, xsd.IdPlantillaXSDBase).Single().DescripcionXML);
                PlantillaXML sinDescripcion = new PlantillaXML { IdPlantillaXSDBase = xsd.IdPlantillaXSDBase, CadenaXML = "<Pedido/>" };
                Assert.False(sinDescripcion.Insertar(cnx));
                Assert.Equal("Debe especificar la descripcion de la Plantilla XML", sinDescripcion.MensajesSistema.UltimoMensaje());
                // Deletes only this XML template; the next call deletes every XML template of the
                // XSD.
                Assert.True(xml.BorrarPorIdPlantillaXML(cnx), xml.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(0, BD.Cuenta("plantillas_xml", "id_plantilla_xsd_base = " + xsd.IdPlantillaXSDBase));
                Assert.True(xml.Insertar(cnx), xml.MensajesSistema.ObtenerStringMensajes());
                Assert.True(xml.BorrarPorIdPlantillaXSD(cnx), xml.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(0, BD.Cuenta("plantillas_xml", "id_plantilla_xsd_base = " + xsd.IdPlantillaXSDBase));

                // xs:noexiste is not a defined type, so the schema cannot be used and no row is
                // written.
                PlantillasXSDBase invalida = new PlantillasXSDBase { Descripcion = "BRL Inválida", TipoPlantilla = TiposPlantillasXSD.Complemento, CadenaXSD = Xsd.Replace("xs:string", "xs:noexiste") };
                Assert.False(invalida.Insertar(cnx));
                Assert.NotEmpty(invalida.MensajesSistema.ListaMensajes);
                Assert.Equal(0, BD.Cuenta("plantillas_xsd_base", "descripcion = 'BRL Inválida'"));
            }
        }

        [Fact]
        public void AsignarOtraPlantillaXMLCierraLaAnterior_CompaniaYAsociadoALaVezSeRechaza()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                PlantillasXSDBase xsd = new PlantillasXSDBase { Descripcion = "BRL Base ingresos", TipoPlantilla = TiposPlantillasXSD.Addenda, CadenaXSD = Xsd };
                Assert.True(xsd.Insertar(cnx), xsd.MensajesSistema.ObtenerStringMensajes());
                // The assigned template takes its description from this XML template, as the check
                // on porLlave shows.
                Assert.True(new PlantillaXML { IdPlantillaXSDBase = xsd.IdPlantillaXSDBase, DescripcionXML = "BRL Ingresos", CadenaXML = "<Pedido/>" }.Insertar(cnx));

                PlantillasXMLAsignadas primera = new PlantillasXMLAsignadas { IdPlantillaXSDBase = xsd.IdPlantillaXSDBase, IdCompania = Cia.ToString(), CadenaXML = "<Pedido Numero=\"1\"/>", FechaDesde = DateTime.Today };
                Assert.True(primera.Aplicar(cnx, TipoAfectacionBD.Insertar, TiposPlantillasXML.Ingresos), primera.MensajesSistema.ObtenerStringMensajes());
                PlantillasXMLAsignadas segunda = new PlantillasXMLAsignadas { IdPlantillaXSDBase = xsd.IdPlantillaXSDBase, IdCompania = Cia.ToString(), CadenaXML = "<Pedido Numero=\"2\"/>", FechaDesde = DateTime.Today };
                // Same company, type and start date: the second assignment closes the first, so
                // only one row stays open.
                Assert.True(segunda.Insertar(cnx, TiposPlantillasXML.Ingresos), segunda.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(1, BD.Cuenta("plantillas_xml_asignadas", "id_compania = " + Cia + " and fecha_hasta is null"));
                PlantillasXMLAsignadas actual = new PlantillasXMLAsignadas();
                Assert.True(actual.ConsultarActualPorCompania(cnx, Cia.ToString(), TiposPlantillasXML.Ingresos), actual.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("<Pedido Numero=\"2\"/>", actual.CadenaXML);
                // The closed assignment can still be read by its key.
                PlantillasXMLAsignadas porLlave = new PlantillasXMLAsignadas { IdPlantillaXML = primera.IdPlantillaXML, IdPlantillaXSDBase = xsd.IdPlantillaXSDBase, FechaDesde = DateTime.Today };
                Assert.True(porLlave.Consultar(cnx), porLlave.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("<Pedido Numero=\"1\"/>", porLlave.CadenaXML);
                Assert.Equal("BRL Ingresos", porLlave.Descripcion);

                PlantillasXMLAsignadas ambos = new PlantillasXMLAsignadas { IdPlantillaXSDBase = xsd.IdPlantillaXSDBase, IdCompania = Cia.ToString(), IdAsociado = "1", CadenaXML = "<Pedido/>" };
                // Both a company and an associate is rejected, so the total stays at the two rows
                // above.
                Assert.False(ambos.Insertar(cnx, TiposPlantillasXML.Ingresos));
                Assert.Contains("Debe especificar la Compañía o el Asociado dueño de la Plantilla; pero no ambos", ambos.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(2, BD.Cuenta("plantillas_xml_asignadas", "id_compania = " + Cia));
            }
        }

        [Fact]
        public void PlantillaXSDAsignadaALaCompaniaEsLaVigente_SinCompaniaNiAsociadoSeRechaza()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                // The earlier assignment starts 30 days ago and the later one today, so a date 20
                // days ago falls under the earlier one.
                PlantillasXSDAsignadas anterior = new PlantillasXSDAsignadas { Descripcion = "Complemento 1", TipoPlantilla = TiposPlantillasXSD.Complemento, CadenaXSD = Xsd, IdCompania = Cia.ToString(), FechaDesde = DateTime.Today.AddDays(-30) };
                Assert.True(anterior.Aplicar(cnx, TipoAfectacionBD.Insertar), anterior.MensajesSistema.ObtenerStringMensajes());
                PlantillasXSDAsignadas vigente = new PlantillasXSDAsignadas { Descripcion = "Complemento 2", TipoPlantilla = TiposPlantillasXSD.Complemento, CadenaXSD = Xsd, IdCompania = Cia.ToString(), FechaDesde = DateTime.Today };
                Assert.True(vigente.Insertar(cnx), vigente.MensajesSistema.ObtenerStringMensajes());

                PlantillasXSDAsignadas actual = new PlantillasXSDAsignadas();
                Assert.True(actual.ConsultarActualPorCompania(cnx, Cia.ToString(), TiposPlantillasXSD.Complemento), actual.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("Complemento 2", actual.Descripcion);
                Assert.Equal(TiposPlantillasXSD.Complemento, actual.TipoPlantilla);
                PlantillasXSDAsignadas hace20Dias = new PlantillasXSDAsignadas();
                Assert.True(hace20Dias.ConsultarEnFechaPorCompania(cnx, Cia.ToString(), DateTime.Today.AddDays(-20), TiposPlantillasXSD.Complemento),
                            hace20Dias.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("Complemento 1", hace20Dias.Descripcion);
                // The earlier assignment stays listed after the later one takes over.
                Assert.Equal(2, new PlantillasXSDAsignadasSelector().ObtenerLista(cnx, Cia.ToString(), "").Count);

                // Neither a company nor an associate is given.
                PlantillasXSDAsignadas sinDueno = new PlantillasXSDAsignadas { Descripcion = "Sin dueño", TipoPlantilla = TiposPlantillasXSD.Addenda, CadenaXSD = Xsd };
                Assert.False(sinDueno.Insertar(cnx));
                Assert.Contains("Debe especificar la Compañía o el Asociado dueño de la Plantilla", sinDueno.MensajesSistema.ObtenerStringMensajes());
            }
        }
    }
}
