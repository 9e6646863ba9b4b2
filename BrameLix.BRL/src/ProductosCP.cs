/*
 * Holds one record of string values (dimensions, weight, hazardous-material and packaging fields)
 * in memory, and reads or writes it as a single row of the ProductosCP table keyed by product id
 * and company id. Callers set the public properties, which all read and write the nested
 * RegistroDatos instance, then call Insertar, Modificar, Borrar or Consultar with an open
 * DAConexion. Each database method returns a bool and puts failure text into the shared
 * DAMensajesSistema, which callers read through MensajesSistema. Writes are guarded by a check
 * that the key exists in Productos or ProductosCP. Each write commits or rolls back only when its
 * own BeginTransaction call returned true.
 */
using System;
using System.Data;
using System.Linq;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class ProductosCP
    {

        /// <summary>
        /// Plain holder for one ProductosCP row. Every column, numeric or not, is kept as a string,
        /// so values pass between the properties, the SQL text and DataRow.ToString() without type
        /// conversion.
        /// </summary>
        public class RegistroDatos
        {
            public String id_producto;
            public String id_compania;
            public String BienesTransp;
            public String Longitud;
            public String Ancho;
            public String Altura;
            public String Volumen;
            public String Peso;
            public String UnidadPeso;
            public String MaterialPeligroso;
            public String CveMaterialPeligroso;
            public String DescMaterialPeligroso;
            public String Embalaje;
            public String DescripcionEmbalaje;

            /// <summary>
            /// Fields start as empty strings rather than null. An empty id_producto later makes
            /// Insertar's int.Parse fail, which sends it down the id-generation branch.
            /// </summary>
            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                id_producto = "";
                id_compania = "";
                BienesTransp = "";
                Longitud = "";
                Ancho = "";
                Altura = "";
                Volumen = "";
                Peso = "";
                UnidadPeso = "";
                MaterialPeligroso = "";
                CveMaterialPeligroso = "";
                DescMaterialPeligroso = "";
                Embalaje = "";
                DescripcionEmbalaje = "";
            }
        }

        /// <summary>
        /// The single record behind all public properties. Consultar overwrites it and Inicializar
        /// clears it.
        /// </summary>
        RegistroDatos registro;
        /// <summary>
        /// Cleared at the start of Validar, ValidarCP and Consultar. The write methods call one of
        /// those validations first, so messages left from an earlier call do not carry into a new
        /// write.
        /// </summary>
        DAMensajesSistema mensajesSistema;

        public ProductosCP()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public String id_producto
        {
            get { return registro.id_producto; }
            set { registro.id_producto = value; }
        }

        public String id_compania
        {
            get { return registro.id_compania; }
            set { registro.id_compania = value; }
        }

        public String BienesTransp
        {
            get { return registro.BienesTransp; }
            set { registro.BienesTransp = value; }
        }

        public String Longitud
        {
            get { return registro.Longitud; }
            set { registro.Longitud = value; }
        }

        public String Ancho
        {
            get { return registro.Ancho; }
            set { registro.Ancho = value; }
        }

        public String Altura
        {
            get { return registro.Altura; }
            set { registro.Altura = value; }
        }

        public String Volumen
        {
            get { return registro.Volumen; }
            set { registro.Volumen = value; }
        }

        public String Peso
        {
            get { return registro.Peso; }
            set { registro.Peso = value; }
        }

        public String UnidadPeso
        {
            get { return registro.UnidadPeso; }
            set { registro.UnidadPeso = value; }
        }

        public String MaterialPeligroso
        {
            get { return registro.MaterialPeligroso; }
            set { registro.MaterialPeligroso = value; }
        }

        public String CveMaterialPeligroso
        {
            get { return registro.CveMaterialPeligroso; }
            set { registro.CveMaterialPeligroso = value; }
        }

        public String DescMaterialPeligroso
        {
            get { return registro.DescMaterialPeligroso; }
            set { registro.DescMaterialPeligroso = value; }
        }

        public String Embalaje
        {
            get { return registro.Embalaje; }
            set { registro.Embalaje = value; }
        }

        public String DescripcionEmbalaje
        {
            get { return registro.DescripcionEmbalaje; }
            set { registro.DescripcionEmbalaje = value; }
        }
        /// <summary>
        /// Returns the same RegistroDatos instance, not a copy. Changes made through it are seen by
        /// the properties and by the SQL the methods build.
        /// </summary>
        internal RegistroDatos Registro
        {
            get { return registro; }
        }

        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        /// <summary>
        /// Clears both the record and the messages. Validar, ValidarCP and Consultar clear only the
        /// messages, so a failed Consultar leaves the earlier record values in place.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Returns true when a Productos row exists for the current id_producto and id_compania. A
        /// missing row is turned into an exception, so it and any database error reach the same
        /// catch and produce the same message.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            bool error = false;

            try
            {
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "Productos", "id_producto = " + DAUtileriasSQL.NumeroParaSQL(id_producto) + " and id_compania = " + DAUtileriasSQL.NumeroParaSQL(id_compania)))
                {
                    throw new Exception();
                }
            }
            catch
            {
                error = true;
                mensajesSistema.RegistrarMensaje("El valor de Id Producto debe existir en la tabla Productos");
            }
            return !error;
        }

        /// <summary>
        /// Same check as Validar but against ProductosCP. Modificar uses it to tell whether the row
        /// to update exists yet, and treats false as a signal to insert rather than as an error.
        /// </summary>
        public bool ValidarCP(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            bool error = false;

            try
            {
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "ProductosCP", "id_producto = " + DAUtileriasSQL.NumeroParaSQL(id_producto) + " and id_compania = " + DAUtileriasSQL.NumeroParaSQL(id_compania)))
                {
                    throw new Exception();
                }
            }
            catch
            {
                error = true;
                mensajesSistema.RegistrarMensaje("El valor de Id Producto debe existir en la tabla ProductosCP");
            }
            return !error;
        }

        /// <summary>
        /// Adds a ProductosCP row for the current key. The company id is used as given. The product
        /// id may be filled in first, then Validar requires that product to exist in Productos, and
        /// only then is the insert run.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            String sql;
            bool habilitadaTransaccion = false;

            // A product id that int.Parse rejects, such as the empty string left by Inicializar or
            // a null, is replaced by a value derived from Productos for this company.
            try
            {
                int.Parse(id_producto);
            }
            catch
            {
                // The value from ObtenerSiguienteId is reduced by one, so a return of 42 gives
                // "41". It is written back through the property, so the caller sees the new id
                // after the call even if the insert later fails.
                id_producto = (DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_producto", "productos","id_compania = "+DAUtileriasSQL.NumeroParaSQL(id_compania))).ToString();
                id_producto = (int.Parse(id_producto) - 1).ToString();
            }



            // Validar clears mensajesSistema, so after this point only its own message or the
            // insert's exception text is reported.
            if (!Validar(cnx, TipoAfectacionBD.Insercion))
                return false;

            try
            {
                // Commit and rollback below run only when BeginTransaction returned true. When it
                // returns false, the statement runs and this method ends no transaction.
                habilitadaTransaccion = cnx.BeginTransaction();

                //FormatoSQLTmp Start 

                sql = " insert into ProductosCP ( " +
                "            id_producto, " +
                "            id_compania, " +
                "            BienesTransp, " +
                "            Longitud, " +
                "            Ancho, " +
                "            Altura, " +
                "            Volumen, " +
                "            Peso, " +
                "            UnidadPeso, " +
                " " +
                "            MaterialPeligroso, " +
                "            CveMaterialPeligroso, " +
                "            DescMaterialPeligroso, " +
                "            Embalaje, " +
                "            DescripcionEmbalaje) " +
                "      values(" + DAUtileriasSQL.NumeroParaSQL(id_producto) + ", " +
                "        " + DAUtileriasSQL.NumeroParaSQL(id_compania) + ", " +
                "        " + DAUtileriasSQL.CadenaParaSQL(BienesTransp) + ", " +
                "        " + DAUtileriasSQL.CadenaParaSQL(Longitud) + ", " +
                "        " + DAUtileriasSQL.CadenaParaSQL(Ancho) + ", " +
                "        " + DAUtileriasSQL.CadenaParaSQL(Altura) + ", " +
                "        " + DAUtileriasSQL.CadenaParaSQL(Volumen) + ", " +
                "        " + DAUtileriasSQL.CadenaParaSQL(Peso) + ", " +
                "        " + DAUtileriasSQL.CadenaParaSQL(UnidadPeso) + ", " +
                " " +
                "        " + DAUtileriasSQL.CadenaParaSQL(MaterialPeligroso) + ", " +
                "        " + DAUtileriasSQL.CadenaParaSQL(CveMaterialPeligroso) + ", " +
                "        " + DAUtileriasSQL.CadenaParaSQL(DescMaterialPeligroso) + ", " +
                "        " + DAUtileriasSQL.CadenaParaSQL(Embalaje) + ", " +
                "        " + DAUtileriasSQL.CadenaParaSQL(DescripcionEmbalaje) + ")";

                //FormatoSQLTmp End 

                cnx.DbCommand.CommandText = sql;
                // Text columns go through CadenaParaSQL and the two keys through NumeroParaSQL.
                // This matches the key conditions built in Validar, ValidarCP, Modificar and
                // Borrar.
                cnx.DbCommand.ExecuteNonQuery();

                if (habilitadaTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure in the try block adds the exception text to mensajesSistema and
                // returns false instead of propagating, including errors from BeginTransaction or
                // the insert itself.
                if (habilitadaTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Updates the ProductosCP row for the current key, creating it first when ValidarCP finds
        /// none.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            String sql;
            bool habilitadaTransaccion = false;

            // When no ProductosCP row exists for this product and company, Insertar runs first.
            // If it fails Modificar returns false; otherwise the update below runs afterwards.
            if (!ValidarCP(cnx,TipoAfectacionBD.Modificacion))
            {
                // Insertar opens and closes its own transaction and writes any failure to
                // mensajesSistema. On success the update that follows runs on the newly
                // inserted row.
                if (!Insertar(cnx))
                    return false;
            }

            // ValidarCP's not-found message is cleared again by the Validar call inside Insertar,
            // so it does not remain after a successful insert. If id_producto did not parse,
            // Insertar replaces it, and this update then targets the replaced id.
            try
            {
                habilitadaTransaccion = cnx.BeginTransaction();

                //FormatoSQLTmp Start 

                sql = " update " +
                "  ProductosCP " +
                "  set " +
                "      BienesTransp  = " + DAUtileriasSQL.CadenaParaSQL(BienesTransp) + ", " +
                "           Longitud   = " + DAUtileriasSQL.CadenaParaSQL(Longitud) + ", " +
                "          Ancho       = " + DAUtileriasSQL.CadenaParaSQL(Ancho) + ", " +
                "          Altura         = " + DAUtileriasSQL.CadenaParaSQL(Altura) + ", " +
                "          Volumen  = " + DAUtileriasSQL.CadenaParaSQL(Volumen) + ", " +
                "          Peso         = " + DAUtileriasSQL.CadenaParaSQL(Peso) + ", " +
                "          UnidadPeso         = " + DAUtileriasSQL.CadenaParaSQL(UnidadPeso) + ", " +
                " " +
                "          MaterialPeligroso         = " + DAUtileriasSQL.CadenaParaSQL(MaterialPeligroso) + ", " +
                "          CveMaterialPeligroso         = " + DAUtileriasSQL.CadenaParaSQL(CveMaterialPeligroso) + ", " +
                "          DescMaterialPeligroso       = " + DAUtileriasSQL.CadenaParaSQL(DescMaterialPeligroso) + ", " +
                "          Embalaje         = " + DAUtileriasSQL.CadenaParaSQL(Embalaje) + ", " +
                "          DescripcionEmbalaje         = " + DAUtileriasSQL.CadenaParaSQL(DescripcionEmbalaje) + " " +
                " where " +
                "    id_producto       = " + DAUtileriasSQL.NumeroParaSQL(id_producto) + " " +
                "          and id_compania = " + DAUtileriasSQL.NumeroParaSQL(id_compania);

                //FormatoSQLTmp End 

                cnx.DbCommand.CommandText = sql;
                // The affected-row count returned by ExecuteNonQuery is not read. True means only
                // that the statement ran without an exception.
                cnx.DbCommand.ExecuteNonQuery();

                if (habilitadaTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (habilitadaTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Deletes the ProductosCP row for the current key. The check is against Productos, not
        /// ProductosCP, so a product with no ProductosCP row passes and the delete runs on zero
        /// rows while still returning true.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {
            String sql;
            bool habilitadaTransaccion = false;

            if (!Validar(cnx, TipoAfectacionBD.Eliminacion))
                return false;

            try
            {
                habilitadaTransaccion = cnx.BeginTransaction();

                //FormatoSQLTmp Start 

                sql = " delete from " +
                "  ProductosCP " +
                " where " +
                "    id_producto     = " + DAUtileriasSQL.NumeroParaSQL(id_producto) +
                "        and id_compania = " + DAUtileriasSQL.NumeroParaSQL(id_compania);

                //FormatoSQLTmp End 

                cnx.DbCommand.CommandText = sql;
                // As in Modificar, the row count is not read, and failures are reported through
                // mensajesSistema after a rollback of a transaction this method began.
                cnx.DbCommand.ExecuteNonQuery();

                if (habilitadaTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (habilitadaTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads the ProductosCP row for the given company and product into the record. The key
        /// comes from the arguments, not the current properties, and id_producto and id_compania
        /// are then overwritten from the row.
        /// </summary>
        public bool Consultar(DAConexion cnx, string idCompania, string idProducto)
        {
            mensajesSistema.Inicializar();
            // with(nolock) is a SQL Server table hint that reads without taking shared locks, so
            // the query can see rows from transactions that have not committed.
            try
            {
                //FormatoSQLTmp Start
                
                String sql = " select " +
                "  * " +
                " from " +
                "  ProductosCP with(nolock) " +
                " where " +
                "    id_compania = " + DAUtileriasSQL.NumeroParaSQL(idCompania) + " " +
                "          and id_producto = " + DAUtileriasSQL.NumeroParaSQL(idProducto);
                
                //FormatoSQLTmp End


                DataTable dt = cnx.CrearDataTable(sql);

                

                // Only the first row is used, because the return inside the loop ends the method.
                // DBNull columns become empty strings through ToString().
                foreach (DataRow row in dt.Rows)
                {
                    registro.id_producto = row["id_producto"].ToString();
                    registro.id_compania = row["id_compania"].ToString();
                    registro.BienesTransp = row["BienesTransp"].ToString();
                    registro.Longitud = row["Longitud"].ToString();
                    registro.Ancho = row["Ancho"].ToString();
                    registro.Altura = row["Altura"].ToString();
                    registro.Volumen = row["Volumen"].ToString();
                    registro.Peso = row["Peso"].ToString();
                    registro.UnidadPeso = row["UnidadPeso"].ToString();
                    registro.MaterialPeligroso = row["MaterialPeligroso"].ToString();
                    registro.CveMaterialPeligroso = row["CveMaterialPeligroso"].ToString();
                    registro.DescMaterialPeligroso = row["DescMaterialPeligroso"].ToString();
                    registro.Embalaje = row["Embalaje"].ToString();
                    registro.DescripcionEmbalaje = row["DescripcionEmbalaje"].ToString();


                    return true;
                }

                // Reached only when the query returned no rows. The record keeps whatever values
                // it held before the call.
                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla ProductosCP para Id Compania = " + idCompania + " + Id Producto = " + idProducto);
                return false;
            }
            catch (Exception ex)
            {
                // Query errors also return false with the exception text, including a column named
                // in the loop that the table lacks.
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
    }
}
