using System;
using System.Data.Common;
using BrameLix.DAL;
using Xunit;

namespace BrameLix.Tests
{
    // La conexión del DAL con la base HL (servidor SQL del stand-in): acceso, parámetros, ids, transacciones y lectores anidados.
    [Collection("BRL")]
    public class ConexionTests
    {
        /// <summary>
        /// Every test logs in as sa/sa on HL. The constructor itself throws on a wrong key, so a
        /// bad login fails at construction, not at the first query.
        /// </summary>
        private static DAConexion Cnx() { return new DAConexion("HL", "sa", "sa"); }

        [Fact]
        public void UsuarioSaEntra_ClaveIncorrectaSeRechaza()
        {
            using (DAConexion cnx = Cnx())
                Assert.Equal("1", cnx.IdUsuario);
            // The same credentials are also accepted for Efac and resolve to the same user id.
            using (DAConexion login = new DAConexion("Efac", "sa", "sa"))
                Assert.Equal("1", login.IdUsuario);
            Exception ex = Assert.Throws<Exception>(() => new DAConexion("HL", "sa", "otra"));
            Assert.Equal("El Usuario o Clave de Acceso proporcionados no son correctos", ex.Message);
        }

        [Fact]
        public void ParametroSinValorDeLaCompaniaTomaElGlobal_ConUnLectorAbierto()
        {
            // The reader stays open while ObtenerParametro runs its own queries on this
            // connection. The read of lector at the end shows those queries leave it usable.
            using (DAConexion cnx = Cnx())
            using (DbDataReader lector = cnx.CrearDbDataReader("select usuario from usuarios with (nolock) where id_usuario = 1"))
            {
                Assert.True(lector.Read());
                // Branch "2" has no value of its own, so the global one comes back. An unknown
                // name throws instead of returning empty.
                Assert.Equal("4.0", DAUtileriasSQL.ObtenerParametro(cnx, "905", "2", "VersionCFD"));
                Exception ex = Assert.Throws<Exception>(() => DAUtileriasSQL.ObtenerParametro(cnx, "905", "0", "NoExiste"));
                Assert.Equal("Parámetro NoExiste no fue encontrado", ex.Message);
                Assert.Equal("sa", lector["usuario"]);
            }
        }

        [Fact]
        public void ConexionPorProveedorYCadenaLlenaTablas()
        {
            using (DAConexion cnx = new DAConexion("System.Data.SqlClient", DAVariablesSistema.ConnectionString("HL")))
            {
                Assert.Equal("sa", cnx.CrearDataTable("select usuario from usuarios where id_usuario = 1").Rows[0]["usuario"]);
                var tabla = new System.Data.DataTable();
                cnx.LlenarDataTable("select id_usuario from usuarios where usuario = 'sa'", tabla);
                Assert.Equal(1, Convert.ToInt32(tabla.Rows[0][0]));
            }
        }

        [Fact]
        public void FechaDelServidorSiguienteIdYExistencia()
        {
            using (DAConexion cnx = Cnx())
            {
                // The server date is compared with the local clock within one minute, so both need
                // the same clock and time zone.
                Assert.InRange(DAUtileriasSQL.ObtenerFechaServidor(cnx), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                Assert.True(DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_usuario", "usuarios") > 1);
                // When the filter matches no rows, the next id is 1.
                Assert.Equal(1, DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_usuario", "usuarios", "usuario = 'nadie'"));
                // The table may be named across databases, and the filter is plain SQL.
                Assert.True(DAUtileriasSQL.ExisteRegistro(cnx, "Efac_login.dbo.usuarios", "UPPER(usuario) = 'SA'"));
                Assert.False(DAUtileriasSQL.ExisteRegistro(cnx, "usuarios", "usuario = 'nadie'"));
            }
        }

        [Fact]
        public void TransaccionDeshechaNoDejaNadaEnNingunaDeLasDosBases()
        {
            using (DAConexion cnx = Cnx())
            {
                string ahora = DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now);
                Assert.True(cnx.BeginTransaction());
                // A second BeginTransaction while one is open returns false; it neither nests nor
                // throws.
                Assert.False(cnx.BeginTransaction());
                cnx.ExecuteNonQuery("insert into Efac_login.dbo.usuarios (base_de_datos, usuario, clave_acceso, nombre, esta_suspendido, id_usr, f_r, f_m) "
                    + "values ('BrameLix', 'con_tx', 'x', 'Con transacción', 0, 1, " + ahora + ", " + ahora + ")");
                cnx.ExecuteNonQuery("insert into parametros (id_compania, id_sucursal, parametro, descripcion, tipo_dato, valor, id_usr, f_r, f_m) "
                    + "values (905, 0, 'ConTx', 'En transacción', 0, '1', 1, " + ahora + ", " + ahora + ")");
                // This runs on the same connection, so it sees the uncommitted row. Matching on
                // f_r = ahora ties it to this run.
                Assert.True(DAUtileriasSQL.ExisteRegistro(cnx, "parametros", "parametro = 'ConTx' and f_r = " + ahora));
                // The Efac_login insert went through this connection, so the rollback undoes both
                // databases.
                cnx.RollbackTransaction();
                Assert.False(DAUtileriasSQL.ExisteRegistro(cnx, "Efac_login.dbo.usuarios", "usuario = 'con_tx'"));
                Assert.False(DAUtileriasSQL.ExisteRegistro(cnx, "parametros", "parametro = 'ConTx'"));
            }
        }
    }
}
