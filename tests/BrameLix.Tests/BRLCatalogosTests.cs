using System;
using System.Linq;
using BrameLix.BRL;
using BrameLix.DAL;
using Xunit;

namespace BrameLix.Tests
{
    // Las pruebas de BRL comparten la base HL: corren una a la vez.
    [CollectionDefinition("BRL", DisableParallelization = true)]
    public class BRLColeccion { }

    // Datos de prueba y lecturas de comprobación sobre la base HL (usuario sa del esquema).
    internal static class BD
    {
        /// <summary>
        /// Builds a quoted SQL literal from local time in yyyy-MM-dd HH:mm:ss form, ready to paste
        /// into insert text for the f_r and f_m columns.
        /// </summary>
        internal static string Ahora { get { return "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'"; } }

        /// <summary>
        /// Every call returns a new connection, and each caller disposes its own.
        /// </summary>
        internal static DAConexion Cnx() { return new DAConexion("HL", "sa", "sa"); }

        /// <summary>
        /// The statements run in the given order on one connection.
        /// </summary>
        internal static void Sql(params string[] sentencias)
        {
            using (DAConexion cnx = Cnx())
                foreach (string sql in sentencias) cnx.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// The condition is raw SQL text for the where clause.
        /// </summary>
        internal static int Cuenta(string tabla, string condicion)
        {
            using (DAConexion cnx = Cnx()) return DAUtileriasSQL.NumeroRegistrosExistentes(cnx, tabla, condicion);
        }

        internal static string Valor(string sql)
        {
            using (DAConexion cnx = Cnx()) return DAUtileriasSQL.EjecutarConsultaSQL(cnx, sql);
        }

        // Companias se da de alta con el servicio de timbrado (espera a los proxies): la prueba escribe el renglón.
        internal static void Compania(int id)
        {
            // Inserts only when the row is missing, so each test class can call this from its
            // constructor on every test.
            if (Cuenta("companias", "id_compania = " + id) == 0)
                Sql("insert into companias (id_compania, clave_compania, razon_social, rfc, id_usr, f_r, f_m) values (" + id + ", 'C" + id +
                    "', 'Compañía de prueba " + id + "', 'EKU9003173C9', 1, " + Ahora + ", " + Ahora + ")");
        }
    }

    // Productos (y sus datos de carta porte), unidades, monedas, tipos de cambio, parámetros y bitácora.
    [Collection("BRL")]
    public class BRLCatalogosTests
    {
        /// <summary>
        /// Each test class uses its own company id, so one class's cleanup never removes another
        /// class's rows.
        /// </summary>
        private const int Cia = 902;

        /// <summary>
        /// xUnit builds a new instance per test, so this cleanup runs before every test and the
        /// counts below start from zero.
        /// </summary>
        public BRLCatalogosTests()
        {
            BD.Compania(Cia);
            BD.Sql("delete from productos where id_compania = " + Cia, "delete from ProductosCP where id_compania = " + Cia, "delete from unidades_medida where id_compania = " + Cia,
                   "delete from parametros where id_compania = " + Cia, "delete from bitacora_actualizaciones where codigo_actualizacion like 'PRUEBA%'");
        }

        /// <summary>
        /// A complete, valid product; the tests vary only the code and the description.
        /// </summary>
        private static Productos Producto(string codigo, string descripcion)
        {
            return new Productos { IdCompania = Cia.ToString(), NumeroIdentificacion = codigo, Descripcion = descripcion, IdMoneda = "1", EsImportado = "0",
                PrecioLista1 = "100", PrecioLista2 = "95", PrecioLista3 = "90", PrecioLista4 = "85", PrecioLista5 = "80",
                TransladarIVA = "1", TrasladarIEPS = "0", RetenerIVA = "0", RetenerISR = "0", PorcentajeIVATrasladado = "16",
                CodigoSat = "01010101", ClaveUnidadSat = "H87", ObjetoImp = "02" };
        }

        [Fact]
        public void ProductoConDatosDeCartaPorteSeGrabaYLista_CodigoRepetidoSeRechaza()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                UnidadesDeMedida unidad = new UnidadesDeMedida { IdCompania = Cia.ToString(), Nombre = "Pieza", ClaveUnidad = "H87", Simbolo = "pza", Descripcion = "Pieza" };
                Assert.True(unidad.Insertar(cnx), unidad.MensajesSistema.ObtenerStringMensajes());
                Productos producto = Producto("P-001", "Tornillo");
                // The unit's id is known only after its Insertar, so the unit goes in first.
                producto.IdUnidadMedida = unidad.IdUnidadMedida;
                Assert.True(producto.Insertar(cnx), producto.MensajesSistema.ObtenerStringMensajes());
                Productos productoLeido = new Productos();
                Assert.True(productoLeido.Consultar(cnx, Cia.ToString(), producto.IdProducto), productoLeido.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(unidad.IdUnidadMedida, productoLeido.IdUnidadMedida);
                Assert.Equal("H87", productoLeido.UnidadMedida.ClaveUnidad);
                // No product id is set here; the assertion below expects Insertar to end with the
                // id of the product inserted above.
                ProductosCP cp = new ProductosCP { id_compania = Cia.ToString(), BienesTransp = "31161500", Peso = "0.5", UnidadPeso = "KGM", MaterialPeligroso = "No" };
                Assert.True(cp.Insertar(cnx), cp.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(producto.IdProducto, cp.id_producto);

                // Single also proves the rejected duplicate further down is the only other attempt
                // for this company.
                Assert.Equal("Tornillo", Assert.Single(new ProductosSelector().ObtenerLista(cnx, Cia.ToString())).Descripcion);
                ProductosCP leido = new ProductosCP();
                Assert.True(leido.Consultar(cnx, Cia.ToString(), producto.IdProducto), leido.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("31161500", leido.BienesTransp);

                Productos repetido = Producto("P-001", "Otro");
                // Same code "P-001" in the same company: rejected, and the count stays at 1.
                Assert.False(repetido.Insertar(cnx));
                Assert.Contains("El codigo del producto P-001 ya se encuentra registrado para otro producto", repetido.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal(1, BD.Cuenta("productos", "id_compania = " + Cia));
            }
        }

        [Fact]
        public void UnidadDeMedidaSeGrabaYConsulta_SinSimboloSeRechaza()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                UnidadesDeMedida unidad = new UnidadesDeMedida { IdCompania = Cia.ToString(), Nombre = "Pieza", ClaveUnidad = "H87", Simbolo = "pza", Descripcion = "Pieza" };
                Assert.True(unidad.Insertar(cnx), unidad.MensajesSistema.ObtenerStringMensajes());
                UnidadesDeMedida leida = new UnidadesDeMedida { IdUnidadMedida = unidad.IdUnidadMedida };
                Assert.True(leida.Consultar(cnx), leida.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("H87", leida.ClaveUnidad);
                // Deleting the unit here is what lets the final count be 0.
                Assert.True(leida.Borrar(cnx), leida.MensajesSistema.ObtenerStringMensajes());

                UnidadesDeMedida sinSimbolo = new UnidadesDeMedida { IdCompania = Cia.ToString(), Descripcion = "Caja" };
                Assert.False(sinSimbolo.Insertar(cnx));
                // UltimoMensaje is checked, so the symbol check must be the last message this
                // insert reports.
                Assert.Equal("Debe especificar el simbolo", sinSimbolo.MensajesSistema.UltimoMensaje());
                Assert.Equal(0, BD.Cuenta("unidades_medida", "id_compania = " + Cia));
            }
        }

        [Fact]
        public void SoloHayUnaMonedaBase_SinDescripcionConLetraNoSeGraba()
        {
            // Currencies are not per company, so the test changes the global base currency and
            // keeps the previous one to restore it.
            string baseAnterior = BD.Valor("select id_moneda from monedas where es_moneda_base = 1");
            using (DAConexion cnx = BD.Cnx())
            {
                Monedas pesos = new Monedas { Codigo = "MXN", Descripcion = "Peso de prueba", DescripcionCantidadLetra = "M.N.", EsMonedaBase = "1" };
                Monedas dolares = new Monedas { Codigo = "USD", Descripcion = "Dólar de prueba", DescripcionCantidadLetra = "USD", EsMonedaBase = "1" };
                try
                {
                    Assert.True(pesos.Insertar(cnx), pesos.MensajesSistema.ObtenerStringMensajes());
                    // Both are inserted as base. The count below shows only one keeps the flag,
                    // and the later insert takes it.
                    Assert.True(dolares.Insertar(cnx), dolares.MensajesSistema.ObtenerStringMensajes());
                    Assert.Equal(1, BD.Cuenta("monedas", "es_moneda_base = 1"));
                    Monedas monedaBase = new Monedas();
                    Assert.True(monedaBase.ConsultarMonedaBase(cnx), monedaBase.MensajesSistema.ObtenerStringMensajes());
                    Assert.Equal(dolares.IdMoneda, monedaBase.IdMoneda);
                    // Pesos lost its flag when dollars were inserted as base.
                    Assert.Equal("0", new MonedasSelector().ObtenerLista(cnx, pesos.IdMoneda).Single().EsMonedaBase);

                    // Only DescripcionCantidadLetra is missing.
                    Monedas sinLetra = new Monedas { Codigo = "EUR", Descripcion = "Euro", EsMonedaBase = "0" };
                    Assert.False(sinLetra.Insertar(cnx));
                    Assert.Equal("Debe especificar la Descripción para cantidades con letra", sinLetra.MensajesSistema.UltimoMensaje());
                    Assert.Equal(0, BD.Cuenta("monedas", "codigo = 'EUR' and descripcion = 'Euro'"));
                }
                finally
                {
                    // The cleanup runs even when an assertion fails, so the base currency is
                    // always put back.
                    pesos.Borrar(cnx);
                    dolares.Borrar(cnx);
                    if (baseAnterior != "") cnx.ExecuteNonQuery("update monedas set es_moneda_base = 1 where id_moneda = " + baseAnterior);
                }
            }
        }

        [Fact]
        public void TipoDeCambioVigenteConvierteAMonedaBase_FechaRepetidaSeRechaza()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                // Pesos is inserted only in the branch below and deleted only under the same
                // condition in finally.
                string monedaBase = BD.Valor("select id_moneda from monedas where es_moneda_base = 1");
                Monedas pesos = new Monedas { Codigo = "MXN", Descripcion = "Peso de prueba", DescripcionCantidadLetra = "M.N.", EsMonedaBase = "1" };
                if (monedaBase == "") { Assert.True(pesos.Insertar(cnx), pesos.MensajesSistema.ObtenerStringMensajes()); }
                Monedas dolares = new Monedas { Codigo = "USD", Descripcion = "Dólar de prueba", DescripcionCantidadLetra = "USD", EsMonedaBase = "0" };
                Assert.True(dolares.Insertar(cnx), dolares.MensajesSistema.ObtenerStringMensajes());
                // The lookups at 10 days and 1 day later still find this rate, because FechaDesde
                // starts its validity.
                DateTime fecha = new DateTime(2026, 1, 15);
                try
                {
                    TiposCambio tipo = new TiposCambio { IdMoneda = dolares.IdMoneda, FechaDesde = fecha, FactorConversion = "17.5" };
                    Assert.True(tipo.Insertar(cnx), tipo.MensajesSistema.ObtenerStringMensajes());
                    TiposCambio vigente = new TiposCambio();
                    Assert.True(vigente.ConsultarPorFactorConversionVigente(cnx, dolares.IdMoneda, fecha.AddDays(10)), vigente.MensajesSistema.ObtenerStringMensajes());
                    Assert.Equal(17.5m, decimal.Parse(vigente.FactorConversion));
                    decimal enBase;
                    Assert.True(vigente.Convertir(cnx, dolares.IdMoneda, monedaBase == "" ? pesos.IdMoneda : monedaBase, fecha.AddDays(1), 10m, out enBase),
                                vigente.MensajesSistema.ObtenerStringMensajes());
                    // 10 dollars at a factor of 17.5 give 175 in the base currency.
                    Assert.Equal(175m, enBase);

                    // The same currency and FechaDesde with another factor is rejected, so only
                    // one rate is listed.
                    TiposCambio repetido = new TiposCambio { IdMoneda = dolares.IdMoneda, FechaDesde = fecha, FactorConversion = "18" };
                    Assert.False(repetido.Insertar(cnx));
                    Assert.StartsWith("Ya existe un factor de conversion para la fecha", repetido.MensajesSistema.UltimoMensaje());
                    Assert.Single(new TiposCambioSelector().ObtenerLista(cnx, dolares.IdMoneda));
                }
                finally
                {
                    // The rates are deleted by the dollar's id before the dollar itself.
                    cnx.ExecuteNonQuery("delete from tipos_cambio where id_moneda = " + dolares.IdMoneda);
                    dolares.Borrar(cnx);
                    if (monedaBase == "") pesos.Borrar(cnx);
                }
            }
        }

        [Fact]
        public void ParametroEnteroSeGrabaYLeeConSuTipo_ValorNoEnteroSeRechaza()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                Parametros parametro = new Parametros { IdCompania = Cia.ToString(), IdSucursal = "0", Parametro = "DiasCredito", Descripcion = "Días de crédito", TipoDato = TipoDato.Entero, Valor = "15" };
                Assert.True(parametro.Insertar(cnx), parametro.MensajesSistema.ObtenerStringMensajes());
                Parametros leido = Assert.Single(new ParametrosSelector().ObtenerLista(cnx, Cia.ToString(), "0", "DiasCredito"));
                Assert.Equal(TipoDato.Entero, leido.TipoDato);
                // Branch "3" has no row of its own, yet reading it returns the value stored under
                // branch "0".
                Assert.Equal("15", DAUtileriasSQL.ObtenerParametro(cnx, Cia.ToString(), "3", "DiasCredito"));

                Parametros malo = new Parametros { IdCompania = Cia.ToString(), IdSucursal = "0", Parametro = "Plazo", Descripcion = "Plazo", TipoDato = TipoDato.Entero, Valor = "quince" };
                // "quince" is not an integer, so nothing is stored and the count stays at 1.
                Assert.False(malo.Insertar(cnx));
                Assert.Equal("El valor del parámetro debe ser entero", malo.MensajesSistema.UltimoMensaje());
                Assert.Equal(1, BD.Cuenta("parametros", "id_compania = " + Cia));
            }
        }

        [Fact]
        public void BitacoraDeActualizacionSeRegistraUnaVez_CodigoRepetidoSeRechaza()
        {
            using (DAConexion cnx = BD.Cnx())
            {
                // The PRUEBA prefix is what the constructor's cleanup matches.
                BitacoraActualizaciones bitacora = new BitacoraActualizaciones { CodigoActualizacion = "PRUEBA-4.0.1", MajorVersion = "4", MinorVersion = "0", RevisionVersion = "1", BuildVersion = "12" };
                Assert.True(bitacora.Insertar(cnx), bitacora.MensajesSistema.ObtenerStringMensajes());
                BitacoraActualizaciones leida = new BitacoraActualizaciones { CodigoActualizacion = "PRUEBA-4.0.1" };
                Assert.True(leida.Consultar(cnx), leida.MensajesSistema.ObtenerStringMensajes());
                Assert.Equal("12", leida.BuildVersion);

                // Inserting the same object again hits the unique update code.
                Assert.False(bitacora.Insertar(cnx));
                Assert.Equal("El Código de Actualización ya existe en la tabla Bitácora Actualizaciones", bitacora.MensajesSistema.UltimoMensaje());
            }
        }
    }
}
