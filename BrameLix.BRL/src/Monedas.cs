using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    /// <summary>
    /// Descripciones de las funciones y propiedades de esta clase en "Diccionario de datos.doc"
    /// </summary>
    public class Monedas
    {
        /// <summary>
        /// Plain field holder behind Monedas. Its constructor calls Inicializar, so a new record
        /// never has null strings or default dates.
        /// </summary>
        public class RegistroDatos
        {
            public string IdMoneda                     ;
            public string Codigo                       ;
            public string Descripcion                  ;
            public string DescripcionCantidadLetra     ;
            public string EsMonedaBase                 ;
            public string Color                        ;
            public string IdUsr                        ;
            public DateTime FR                         ;
            public DateTime FM                         ;

            public RegistroDatos()
            {
                this.Inicializar();
            }

            public void Inicializar ()
            {
                IdMoneda                    = "";
                Codigo                      = "";
                Descripcion                 = "";
                DescripcionCantidadLetra    = "";
                Color                       = "";
                EsMonedaBase                = "";
                IdUsr                       = "";
                // Dates start at 1900-01-01 rather than DateTime.MinValue. They keep that value
                // until Consultar loads a row.
                FR                          = new DateTime(1900, 1, 1);
                FM                          = new DateTime(1900, 1, 1);
            }
        }

        private RegistroDatos       registro;
        private DAMensajesSistema   mensajesSistema;

        public Monedas()
        {
            registro        = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }
      
        public string IdMoneda
        {
            get
            {
                return registro.IdMoneda;
            }
            set
            {
                registro.IdMoneda = value;
            }
        }
        public string Codigo
        {
            get
            {
                return registro.Codigo;
            }
            set
            {
                registro.Codigo = value;
            }
        }
        public string Descripcion
        {
            get
            {
                return registro.Descripcion;
            }
            set
            {
                registro.Descripcion = value;
            }
        }
        public string DescripcionCantidadLetra
        {
            get
            {
                return registro.DescripcionCantidadLetra;
            }
            set
            {
                registro.DescripcionCantidadLetra = value;
            }
        }
        public string EsMonedaBase
        {
            get
            {
                return registro.EsMonedaBase;
            }
            set
            {
                registro.EsMonedaBase = value;
            }
        }
        public string Color
        {
            get
            {
                return registro.Color;
            }
            set
            {
                registro.Color = value;
            }
        }
        /// <summary>
        /// IdUsr, FR and FM have no setter. They change only when a Consultar method loads a row.
        /// Insertar and Modificar write cnx.IdUsuario and DateTime.Now to the table instead of
        /// these values.
        /// </summary>
        public string IdUsr
        {
            get
            {
                return registro.IdUsr;
            }
        }
        public DateTime FR
        {
            get
            {
                return registro.FR;
            }
        }
        public DateTime FM
        {
            get
            {
                return registro.FM;
            }
        }

        /// <summary>
        /// Returns the same instance that the properties read and write, so changes made through it
        /// show up in the properties.
        /// </summary>
        internal RegistroDatos Registro
        {
            get
            {
                return registro;
            }
        }

        /// <summary>
        /// Permite acceder a los mensajes generales de la sesión actual
        /// </summary>
        public DAMensajesSistema MensajesSistema
        {
            get
            {
                return mensajesSistema;
            }
        }

        /// <summary>
        /// Inicializa las variables de la clase
        /// </summary>
        public void Inicializar()
        {
            // Clears both the record and the pending messages.
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Valida las reglas de negocio necesarias antes de ejecutar los métodos de escritura
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <param name="tipoAfectacionBD">Tipo de operación a realizar en la BD</param>
        /// <returns>TRUE si el registro es válido, FALSE en caso contrario</returns>
        public bool Validar (DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            // Messages are cleared first, so after this call they hold only what this validation
            // found. Every rule is checked even after one fails, so all problems are reported
            // together.
            mensajesSistema.Inicializar();
            bool error = false;
            try
            {
                // This check applies to every operation, including Borrar. Null, empty, non-digit
                // or out-of-range text (over 2147483647) makes Parse throw, and the catch turns
                // that into a message.
                Int32.Parse(IdMoneda);
            }
            catch
            {
                error = true;
                mensajesSistema.RegistrarMensaje("Id Moneda debe ser numérico");
            }

            if (tipoAfectacionBD == TipoAfectacionBD.Insertar || tipoAfectacionBD == TipoAfectacionBD.Modificar)
            {
                if (DAUtileriasSIS.ObjectToString(Descripcion).Trim() == string.Empty)
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Descripción");
                }

                if (DAUtileriasSIS.ObjectToString(DescripcionCantidadLetra).Trim() == string.Empty)
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Descripción para cantidades con letra");
                }

                // The match is exact: " 1", "true" or "" all fail.
                if (EsMonedaBase != "0" && EsMonedaBase != "1")
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Es Moneda Base debe ser igual a 0 ó 1");
                }
            }

            return !error;
        }

        /// <summary>
        /// Ejecuta un INSERT en la BD para el registro actual
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <returns>TRUE si el registro fue agregado, FALSE en caso contrario</returns>
        public bool Insertar(DAConexion cnx)
        {
            string SQL;

            bool TrBegun = false;

            try
            {
                // A missing or non-numeric IdMoneda is replaced with the next id before
                // validation. Validar's numeric check then passes for that value.
                Int32.Parse(IdMoneda);
            }
            catch 
            {
                IdMoneda = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_moneda", "monedas").ToString();
            }

            if (!Validar(cnx, TipoAfectacionBD.Insertar))
            {
                return false;
            }

            try
            {
                // Commit and rollback below run only when this call's BeginTransaction returned
                // true. Otherwise the transaction is not ended here.
                TrBegun = cnx.BeginTransaction();

                // Setting a new base currency first clears the flag on every row, in the same
                // transaction. That leaves at most one base currency, and a rollback restores the
                // previous one. The clear must come before the insert, or it would also reset the
                // new row.
                if (EsMonedaBase == "1")
                {
                    SQL = " update   monedas set      es_moneda_base = 0";
                    cnx.ExecuteNonQuery(SQL);                    
                }

                SQL = " insert into monedas ("+
                      "            id_moneda,"+
                      "            codigo,"+
                      "            descripcion,"+
                      "            color,"+
                      "            descripcion_cantidad_letra,"+
                      "            es_moneda_base,"+
                      "            id_usr,"+
                      "            f_r,"+
                      "            f_m) values("+
                      DAUtileriasSQL.NumeroParaSQL (IdMoneda) + ","+
                      "        " + DAUtileriasSQL.CadenaParaSQL (Codigo) + ", "+
                      "        " + DAUtileriasSQL.CadenaParaSQL (Descripcion) + ", "+
                      "        " + DAUtileriasSQL.CadenaParaSQL (Color) + ", "+
                      "        " + DAUtileriasSQL.CadenaParaSQL (DescripcionCantidadLetra) + ","+
                      "        " + DAUtileriasSQL.NumeroParaSQL (EsMonedaBase) + ","+
                      "        " + DAUtileriasSQL.NumeroParaSQL (cnx.IdUsuario) + ","+
                      "        " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + ","+
                      "        " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + ")";                

                cnx.ExecuteNonQuery(SQL);

                if (TrBegun)
                {
                    cnx.CommitTransaction();                    
                }

                return true;
            }
            catch (Exception e)
            {
                if (TrBegun)
                {
                    cnx.RollbackTransaction();
                }

                // Errors never propagate. The exception text becomes a message and the method
                // returns false.
                this.mensajesSistema.RegistrarMensaje (e.Message);

                return false;           
            }
        }

        /// <summary>
        /// Ejecuta un UPDATE en la BD para el registro actual
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <returns>TRUE si el registro fue actualizado, FALSE en caso contrario</returns>
        public bool Modificar(DAConexion cnx)
        {
            string SQL;

            bool TrBegun = false;

            if (!Validar(cnx, TipoAfectacionBD.Modificar))
            {
                return false;
            }

            try
            {
                TrBegun = cnx.BeginTransaction();

                // Same rule as in Insertar: clear every row first, then the updated row sets its
                // own flag back to 1.
                if (EsMonedaBase == "1")
                {
                    SQL = " update   monedas set      es_moneda_base = 0";
                    cnx.ExecuteNonQuery(SQL);                    
                }

                // Only descripcion is trimmed here. f_r is left as it was, while id_usr and f_m
                // are overwritten with the current user and time.
                SQL = " update   monedas set " +
                      "          descripcion                = " + DAUtileriasSQL.CadenaParaSQL (Descripcion.Trim()) + "," +
                      "          codigo                     = " + DAUtileriasSQL.CadenaParaSQL (Codigo) + "," +                      
                      "          color                      = " + DAUtileriasSQL.CadenaParaSQL (Color) + "," +                      
                      "          descripcion_cantidad_letra = " + DAUtileriasSQL.CadenaParaSQL (DescripcionCantidadLetra) + "," +
                      "          es_moneda_base             = " + DAUtileriasSQL.NumeroParaSQL (EsMonedaBase) + "," +       
                      "          id_usr                     = " + DAUtileriasSQL.NumeroParaSQL (cnx.IdUsuario) + "," +
                      "          f_m                        = " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) +                      
                      " where    id_moneda                  = " + DAUtileriasSQL.NumeroParaSQL(IdMoneda);

                // The affected row count is not checked, so true means the statement ran without
                // error, even if no row had this IdMoneda.
                cnx.ExecuteNonQuery(SQL);

                if (TrBegun)
                {
                    cnx.CommitTransaction();                    
                }

                return true;
            }
            catch (Exception e)
            {
                if (TrBegun)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(e.Message);
                   
                return false;
            }
        }

        /// <summary>
        /// Ejecuta un DELETE en la BD para el registro actual
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <returns>TRUE si el registro fue borrado, FALSE en caso contrario</returns>
        public bool Borrar(DAConexion cnx)
        {
            string SQL;

            bool TrBegun = false;

            // For Borrar, Validar checks only that IdMoneda is numeric.
            if (!Validar(cnx, TipoAfectacionBD.Borrar))
            {
                return false;
            }

            try
            {
                TrBegun = cnx.BeginTransaction();

                // Each dependency check throws so the catch rolls back and records the text as the
                // user message. The checks run in order CFD, tipos_cambio, productos, and the
                // first hit stops the delete.
                if (DAUtileriasSQL.ExisteRegistro (cnx, "CFD", "id_moneda = " + IdMoneda))
                {
                    throw new Exception ("La Moneda no puede ser borrada porque tiene información dependiente en la tabla CFD");
                }

                if (DAUtileriasSQL.ExisteRegistro (cnx, "tipos_cambio", "id_moneda = " + IdMoneda))
                {
                    throw new Exception ("La Moneda no puede ser borrada porque tiene información dependiente en la tabla Tipos de Cambio");
                }

                // In productos, only rows whose id_usr equals the current connection's user count
                // as dependents.
                if (DAUtileriasSQL.ExisteRegistro(cnx, "productos", "id_moneda = " + IdMoneda + " and id_usr = " + cnx.IdUsuario))
                {
                    throw new Exception("La Moneda no puede ser borrada porque tiene información dependiente en la tabla Productos");
                }

                SQL = " delete   monedas where    id_moneda = " + DAUtileriasSQL.NumeroParaSQL(IdMoneda);

                cnx.ExecuteNonQuery(SQL);

                if (TrBegun)
                {
                    cnx.CommitTransaction();                    
                }

                return true;
            }
            catch (Exception e)
            {
                if (TrBegun)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(e.Message);

                return false;
            }
        }

        /// <summary>
        /// Consulta que regresa un registro de la BD basado en su llave primaria
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <returns>TRUE si se encontró el registro, FALSE en caso contrario</returns>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();

            try
            {
                string SQL;
                DataTable dt;

                // with(nolock) reads without shared locks in SQL Server, so a row from an
                // uncommitted transaction can be returned.
                SQL = " select   * from     monedas with(nolock) " +
                      " where    id_moneda = " + DAUtileriasSQL.NumeroParaSQL(IdMoneda);

                dt = cnx.CrearDataTable(SQL);

                // Only the first row is used. If nothing matches, the record is left unchanged.
                foreach (DataRow dr in dt.Rows)
                {
                    this.registro.IdMoneda                  = dr["id_moneda"].ToString();
                    this.registro.Codigo                    = dr["codigo"].ToString();
                    this.registro.Descripcion               = dr["descripcion"].ToString();
                    this.registro.Color                     = dr["color"].ToString();
                    this.registro.DescripcionCantidadLetra  = dr["descripcion_cantidad_letra"].ToString();
                    this.registro.EsMonedaBase              = dr["es_moneda_base"].ToString();
                    this.registro.IdUsr                     = dr["id_usr"].ToString();
                    // A NULL f_r or f_m throws here and the method returns false. The fields
                    // assigned on the lines above stay overwritten.
                    this.registro.FR                        = (DateTime)dr["f_r"];
                    this.registro.FM                        = (DateTime)dr["f_m"];

                    return true;
                }

                this.mensajesSistema.RegistrarMensaje("No se encontró información en la tabla monedas para id_moneda = " + IdMoneda);
                return false;
            }
            catch (Exception e)
            {
                this.mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads the first row whose descripcion equals the given text, compared with the database
        /// collation. It overwrites the whole record, IdMoneda included.
        /// </summary>
        public bool Consultar(DAConexion cnx, string descripcion)
        {
            mensajesSistema.Inicializar();

            try
            {
                string SQL;
                DataTable dt;

                SQL = " select   * from     monedas with(nolock) " +
                      " where    descripcion = " + DAUtileriasSQL.CadenaParaSQL(descripcion);

                dt = cnx.CrearDataTable(SQL);

                foreach (DataRow dr in dt.Rows)
                {
                    this.registro.IdMoneda = dr["id_moneda"].ToString();
                    this.registro.Codigo = dr["codigo"].ToString();
                    this.registro.Descripcion = dr["descripcion"].ToString();
                    this.registro.Color = dr["color"].ToString();
                    this.registro.DescripcionCantidadLetra = dr["descripcion_cantidad_letra"].ToString();
                    this.registro.EsMonedaBase = dr["es_moneda_base"].ToString();
                    this.registro.IdUsr = dr["id_usr"].ToString();
                    this.registro.FR = (DateTime)dr["f_r"];
                    this.registro.FM = (DateTime)dr["f_m"];

                    return true;
                }

                this.mensajesSistema.RegistrarMensaje("No se encontró información en la tabla monedas para id_moneda = " + IdMoneda);
                return false;
            }
            catch (Exception e)
            {
                this.mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads the first row flagged es_moneda_base = 1. Insertar and Modificar keep at most one
        /// such row.
        /// </summary>
        public bool ConsultarMonedaBase(DAConexion cnx)
        {
            mensajesSistema.Inicializar();

            try
            {
                string SQL;
                DataTable dt;

                SQL = " select   * from     monedas with(nolock) " +
                      " where    es_moneda_base = 1 ";

                dt = cnx.CrearDataTable(SQL);

                foreach (DataRow dr in dt.Rows)
                {
                    this.registro.IdMoneda = dr["id_moneda"].ToString();
                    this.registro.Codigo = dr["codigo"].ToString();
                    this.registro.Descripcion = dr["descripcion"].ToString();
                    this.registro.Color = dr["color"].ToString();
                    this.registro.DescripcionCantidadLetra = dr["descripcion_cantidad_letra"].ToString();
                    this.registro.EsMonedaBase = dr["es_moneda_base"].ToString();
                    this.registro.IdUsr = dr["id_usr"].ToString();
                    this.registro.FR = (DateTime)dr["f_r"];
                    this.registro.FM = (DateTime)dr["f_m"];

                    return true;
                }

                this.mensajesSistema.RegistrarMensaje("No se pudo encontrar la Moneda Base");
                return false;
            }
            catch (Exception e)
            {
                this.mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
    }
}
