/*
 * Holds one row of the tipos_cambio table, identified by currency id and start date, and converts
 * amounts between currencies using the rate in force on a given date. The public properties read
 * and write one shared RegistroDatos instance. Consultar and the two
 * ConsultarPorFactorConversionVigente methods fill that instance from the database, and Insertar,
 * Modificar and Borrar write it back after calling Validar. Failures are mostly reported by
 * returning false and recording text in MensajesSistema, which the operations clear when they
 * start. Modificar and Borrar find the row by FechaDesdeOriginal, so that field has to be loaded
 * before the key date is edited.
 */
using System;
using System.Data ;
using System.Data.Common;

using BrameLix.DAL;
using BrameLix.BRL;

namespace BrameLix.BRL
{
    /// <summary>
    /// This is a mutable entity and one instance can be reused, because each load overwrites every
    /// field of Registro.
    /// </summary>
    public class TiposCambio
    {
        #region Atributos
        /// <summary>
        /// Plain set of fields behind the properties. TiposCambioSelector fills it directly through
        /// the internal Registro property.
        /// </summary>
        public class RegistroDatos
        {
            public string    IdMoneda;
            public DateTime  FechaDesde;
            /// <summary>
            /// The start date as it was loaded from the database. Modificar and Borrar use it in
            /// their where clause, so FechaDesde can be edited without losing track of the row.
            /// </summary>
            public DateTime  FechaDesdeOriginal;
            /// <summary>
            /// Kept as text. Validar parses it with double.Parse, and the SQL statements pass it
            /// through NumeroParaSQL.
            /// </summary>
            public string    FactorConversion;
            public string    IdUsr;
            public DateTime  FR;
            public DateTime  FM;

            public RegistroDatos()
            {
                this.Inicializar();
            }

            /// <summary>
            /// Resets the text fields to empty, FR and FM to 1 January 1900, and FechaDesde to the
            /// current moment. FechaDesdeOriginal is not touched and keeps its previous value.
            /// </summary>
            public void Inicializar() 
            {
                this.IdMoneda = "";
                // Unless the caller sets FechaDesde, Consultar searches using the current moment
                // as the start date.
                this.FechaDesde   = DateTime.Now;
                this.FactorConversion    = "";
                this.IdUsr        = "";
                this.FR           = (new DateTime(1900, 1, 1));
                this.FM           = (new DateTime(1900, 1, 1));
            }
        }
        #endregion

        #region Variables Privadas
        /// <summary>
        /// Every property and method shares this one instance. It is assigned only in the
        /// constructor, so a reference obtained through Registro stays valid.
        /// </summary>
        private RegistroDatos       registro;
        /// <summary>
        /// Collects messages from validation and database failures; callers read it after a method
        /// returns false.
        /// </summary>
        private DAMensajesSistema   mensajesSistema;
        #endregion

        #region Constructores
        public TiposCambio()
        {
            this.registro       = new RegistroDatos();
            this.mensajesSistema= new DAMensajesSistema();
        }
        #endregion
        #region Propiedades

        public string IdMoneda
        {
            get
            {
                return this.registro.IdMoneda;
            }
            set
            {
                this.registro.IdMoneda = value ;
            }
        }

        public DateTime FechaDesde
        {
            get
            {
                return this.registro.FechaDesde;
            }
            set
            {
                this.registro.FechaDesde = value ;
            }
        }

        public DateTime FechaDesdeOriginal
        {
            get
            {
                return this.registro.FechaDesdeOriginal;
            }
            set
            {
                this.registro.FechaDesdeOriginal = value ;
            }
        }

        public string FactorConversion
        {
            get
            {
                return this.registro.FactorConversion;
            }
            set
            {
                this.registro.FactorConversion = value ;
            }
        }

        /// <summary>
        /// IdUsr, FR and FM have no setters and are filled only from database rows. Insertar and
        /// Modificar take the user from the connection instead.
        /// </summary>
        public string IdUsr
        {
            get
            {
                return this.registro.IdUsr;
            }
        }

        public DateTime FR
        {
            get
            {
                return this.registro.FR;
            }
        }

        public DateTime FM
        {
            get
            {
                return this.registro.FM;
            }
        }

        /// <summary>
        /// Internal, so that TiposCambioSelector can fill rows even though IdUsr, FR and FM have no
        /// public setters.
        /// </summary>
        internal RegistroDatos Registro
        {
            get
            {
                return this.registro;
            }
        }
        public DAMensajesSistema MensajesSistema
        {
            get
            {
                return this.mensajesSistema;
            }
        }
        #endregion

        #region Métodos Públicos

        /// <summary>
        /// Clears both the data and the messages, for example before the instance is reused for
        /// another row.
        /// </summary>
        public void Inicializar()
        {
            this.registro.Inicializar();
            this.mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Returns true only when no check failed. Each failure adds its own message, so several
        /// can be reported in one call. The currency must exist in monedas for every operation,
        /// deletes included. Insert also rejects a second rate for the same currency and date, and
        /// both insert and modify require a positive numeric factor.
        /// </summary>
        public Boolean Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            this.mensajesSistema.Inicializar();
            Boolean error = false;

           try
           {
                    // If the lookup itself throws, the catch handles it the same way as a missing
                    // currency: the message is recorded and the check counts as failed.
                    if (!DAUtileriasSQL.ExisteRegistro(cnx, "monedas", "id_moneda = " + DAUtileriasSQL.NumeroParaSQL(this.IdMoneda)))
                    {
                        throw new Exception("Id Moneda debe existir en la tabla de Monedas");
                    }

           }
           catch (Exception ex)
           {
                error = true;
                this.mensajesSistema.RegistrarMensaje(ex.Message);
           }

           if (tipoAfectacionBD == TipoAfectacionBD.TABD_Insertar || tipoAfectacionBD == TipoAfectacionBD.TABD_Modificar)
           {
                    if ( tipoAfectacionBD == TipoAfectacionBD.TABD_Insertar )
                    {
                        // This check runs only on insert, so a modify that moves FechaDesde onto a
                        // date this currency already uses is not checked here.
                        if ( DAUtileriasSQL.ExisteRegistro(cnx, "tipos_cambio", "convert(datetime, fecha_desde,101) = " + DAUtileriasSQL.FechaParaSQL(this.FechaDesde) + " and id_moneda = " + DAUtileriasSQL.NumeroParaSQL(this.IdMoneda)) )
                        {
                            error = true;
                            this.mensajesSistema.RegistrarMensaje("Ya existe un factor de conversion para la fecha: " + this.FechaDesde.Date);
                        }
                    }

                    try
                    {
                        // double.Parse throws for an empty or non-numeric string, and zero or
                        // negative values throw explicitly. So "abc", "" and "0" all land in the
                        // same catch with the same message, while "17" passes.
                        if ( double.Parse(this.FactorConversion) <= 0)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        error = true;
                        this.mensajesSistema.RegistrarMensaje("El factor de conversión debe ser numérico, mayor que cero");
                    }

            }

            // Runs after the checks, whatever their outcome. On insert with id "1" the factor is
            // overwritten with "1.0000", but the value supplied still had to pass the
            // positive-number check above.
            if (tipoAfectacionBD == TipoAfectacionBD.TABD_Insertar)
            {
                if (this.IdMoneda == "1")
                    this.FactorConversion = "1.0000";
            }

            return !error;
        }

        /// <summary>
        /// Validation runs first, and a failure returns false before any transaction is opened.
        /// id_usr comes from the connection's IdUsuario, and f_r and f_m are both stamped with the
        /// current time.
        /// </summary>
        public Boolean Insertar(DAConexion cnx)
        {
            String cmdSQL;
            Boolean inicioTransaccion = false;

            if ( !this.Validar(cnx, TipoAfectacionBD.TABD_Insertar) )
            {
                return false;
            }

            try
            {
                // The commit and rollback below run only when this call's BeginTransaction
                // returned true.
                inicioTransaccion = cnx.BeginTransaction();
                cmdSQL = " insert into tipos_cambio (" +
                          "            id_moneda," +
                          "            fecha_desde," +
                          "            factor_conversion," +
                          "            id_usr," +
                          "            f_r," +
                          "            f_m) " +
                          " values(" + DAUtileriasSQL.NumeroParaSQL(this.IdMoneda) + ", " +
                          "        "  + DAUtileriasSQL.FechaParaSQL(this.FechaDesde) + ", " + 
                          "        " + DAUtileriasSQL.NumeroParaSQL(this.FactorConversion) + ", " +
                          "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ", " +
                          "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ", " +
                          "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

                cnx.ExecuteNonQuery(cmdSQL);
                if (inicioTransaccion) cnx.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {
                // Validar cleared MensajesSistema earlier, so after this the messages hold only
                // this run's exception text.
                if (inicioTransaccion) cnx.RollbackTransaction();
                this.mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Updates the row matched by IdMoneda and FechaDesdeOriginal, so FechaDesdeOriginal must
        /// already be set (Consultar and the selector set it); this also lets the row's start date
        /// move. f_r is left as it is and f_m is set to now. The method returns true whenever the
        /// statement raises no exception.
        /// </summary>
        public Boolean Modificar (DAConexion cnx)
        {
            String cmdSQL;
            Boolean inicioTransaccion = false;

            if (!this.Validar(cnx, TipoAfectacionBD.TABD_Modificar))
            {
                return false;
            }

            try
            {
                inicioTransaccion = cnx.BeginTransaction();
                cmdSQL = " update   tipos_cambio" +
                        " set      fecha_desde       = " + DAUtileriasSQL.FechaParaSQL(this.FechaDesde) +  "," +
                        "          factor_conversion = " + DAUtileriasSQL.NumeroParaSQL(this.FactorConversion) + "," +
                        "          id_usr            = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                        "          f_m               = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                        " where    id_moneda         = " + DAUtileriasSQL.NumeroParaSQL(this.IdMoneda) + " and" +
                        "          fecha_desde       = " + DAUtileriasSQL.FechaParaSQL(this.FechaDesdeOriginal);

                cnx.ExecuteNonQuery(cmdSQL);
                if (inicioTransaccion) cnx.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {
                if (inicioTransaccion) cnx.RollbackTransaction();
                this.mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Deletes by IdMoneda and FechaDesdeOriginal, not by FechaDesde. Validar is called with
        /// TABD_Borrar, so only the currency-existence check applies.
        /// </summary>
        public Boolean Borrar (DAConexion cnx)
        {
            String cmdSQL;
            Boolean inicioTransaccion = false;

            if (!this.Validar(cnx, TipoAfectacionBD.TABD_Borrar))
            {
                return false;
            }

            try
            {
                inicioTransaccion = cnx.BeginTransaction();
                cmdSQL = " delete   tipos_cambio" +
                        " where    id_moneda = " + DAUtileriasSQL.NumeroParaSQL(this.IdMoneda) + " and" +
                        "          fecha_desde = " + DAUtileriasSQL.FechaParaSQL(this.FechaDesdeOriginal);

                cnx.ExecuteNonQuery(cmdSQL);
                if (inicioTransaccion) cnx.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {
                if (inicioTransaccion) cnx.RollbackTransaction();
                this.mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Looks up the exact pair of IdMoneda and FechaDesde that the caller set beforehand. On a
        /// hit, every field, FechaDesdeOriginal included, is overwritten from the first row.
        /// </summary>
        public Boolean Consultar (DAConexion cnx) 
        {
            String cmdSQL;
            DataTable dt;

            this.mensajesSistema.Inicializar ();

            try 
            {
                   // Both parts of the key must be set before the call: IdMoneda passes through
                   // NumeroParaSQL and FechaDesde through FechaParaSQL.
                   cmdSQL = " select   * " +
                            " from     tipos_cambio with(nolock) " +
                            " where    id_moneda   = " + DAUtileriasSQL.NumeroParaSQL(this.IdMoneda) + " and" +
                            "          fecha_desde = " + DAUtileriasSQL.FechaParaSQL(this.FechaDesde);

                   dt = cnx.CrearDataTable(cmdSQL);

                   // The return inside the loop means only the first row is used. Reaching the
                   // code after the loop means no row was found.
                   foreach (DataRow dr in dt.Rows)
                   {
                        this.registro.IdMoneda   = dr["id_moneda"].ToString();
                        this.registro.FechaDesde = (DateTime) dr["fecha_desde"];
                        this.registro.FechaDesdeOriginal = (DateTime) dr["fecha_desde"];
                        this.registro.FactorConversion = dr["factor_conversion"].ToString();
                        this.registro.IdUsr      = dr["id_usr"].ToString();
                        this.registro.FR         = (DateTime) dr["f_r"];
                        this.registro.FM         = (DateTime) dr["f_m"];

                        return true;
                   }

                    mensajesSistema.RegistrarMensaje("No se encontró información en la tabla tipos_cambio para id_moneda = " + this.IdMoneda + " y fecha_desde = " + this.FechaDesde.ToString());
                    return false;
            }
            catch (Exception ex) 
            {
                    mensajesSistema.RegistrarMensaje(ex.Message);
                    return false;
            }
        }

        /// <summary>
        /// Finds the rate in force on fechaVigencia, which is the row with the latest fecha_desde
        /// on or before that date. For example, with rates starting 1 March and 1 June, 15 April
        /// loads the 1 March row, and 15 February finds nothing and returns false. On success the
        /// instance's fields are replaced by that row.
        /// </summary>
        public Boolean ConsultarPorFactorConversionVigente(DAConexion cnx, string idMoneda, DateTime fechaVigencia)
        {
             String cmdSQL;
            DataTable dt;

            this.mensajesSistema.Inicializar ();

            try 
            {
                   cmdSQL = " select   * " +
                            " from     tipos_cambio with(nolock) " +
                            " where    id_moneda   = '" + DAUtileriasSQL.NumeroParaSQL(idMoneda) + "' and" +
                            "          fecha_desde = (select max(fecha_desde) " +
                                        "                         from   tipos_cambio " +
                                        "                         where  fecha_desde <= " + DAUtileriasSQL.FechaParaSQL(fechaVigencia) + 
                                                       "                         and    id_moneda = '" + DAUtileriasSQL.NumeroParaSQL(idMoneda) +"')";

                   dt = cnx.CrearDataTable(cmdSQL);

                   foreach (DataRow dr in dt.Rows)
                   {
                       this.registro.IdMoneda = dr["id_moneda"].ToString();
                       this.registro.FechaDesde = (DateTime)dr["fecha_desde"];
                       this.registro.FechaDesdeOriginal = (DateTime)dr["fecha_desde"];
                       this.registro.FactorConversion = dr["factor_conversion"].ToString();
                       this.registro.IdUsr = dr["id_usr"].ToString();
                       this.registro.FR = (DateTime)dr["f_r"];
                       this.registro.FM = (DateTime)dr["f_m"];

                        return true;
                   }

                    // The date in this message uses the pattern yyyy/MMM/dd, so the month appears
                    // as an abbreviation in the current culture.
                    mensajesSistema.RegistrarMensaje("No se encontró información en la tabla Tipos Cambio para Id Moneda = " + idMoneda  + 
                                                     " vigente a la fecha = " + fechaVigencia.ToString("yyyy/MMM/dd"));
                    return false;
            }
            catch (Exception ex) 
            {
                    mensajesSistema.RegistrarMensaje(ex.Message);
                    return false;
            }
        }

        /// <summary>
        /// Works like ConsultarPorFactorConversionVigente, except that idMoneda is matched against
        /// monedas.codigo rather than the id column. Registro receives the id_moneda of the row
        /// found.
        /// </summary>
        public Boolean ConsultarPorFactorConversionVigente2(DAConexion cnx, string idMoneda, DateTime fechaVigencia)
        {
            string cmdSQL;
            DataTable dt;

            this.mensajesSistema.Inicializar();

            try
            {
                cmdSQL = " select   * " +
                         " from     tipos_cambio with(nolock) " +
                         " where    id_moneda   in (select id_moneda from monedas where codigo = " + DAUtileriasSQL.CadenaParaSQL(idMoneda) + ") and" +
                         "          fecha_desde = (select max(fecha_desde) " +
                                     "                         from   tipos_cambio " +
                                     "                         where  fecha_desde <= " + DAUtileriasSQL.FechaParaSQL(fechaVigencia) +
                                                    "                         and    id_moneda in (select id_moneda from monedas where codigo = " + DAUtileriasSQL.CadenaParaSQL(idMoneda) + "))";

                dt = cnx.CrearDataTable(cmdSQL);

                foreach (DataRow dr in dt.Rows)
                {
                    // Only the first row is used.
                    this.registro.IdMoneda = dr["id_moneda"].ToString();
                    this.registro.FechaDesde = (DateTime)dr["fecha_desde"];
                    this.registro.FechaDesdeOriginal = (DateTime)dr["fecha_desde"];
                    this.registro.FactorConversion = dr["factor_conversion"].ToString();
                    this.registro.IdUsr = dr["id_usr"].ToString();
                    this.registro.FR = (DateTime)dr["f_r"];
                    this.registro.FM = (DateTime)dr["f_m"];

                    return true;
                }

                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla Tipos Cambio para Id Moneda = " + idMoneda +
                                                 " vigente a la fecha = " + fechaVigencia.ToString("yyyy/MMM/dd"));
                return false;
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Converts through the base currency: the source amount is multiplied by its rate to reach
        /// the base, then divided by the destination rate. For example, 100 source units at factor
        /// 20 give 2000 in the base, and a destination factor of 25 then gives 80. Each rate is the
        /// latest one on or before fechaVigencia, and the base is the monedas row with
        /// es_moneda_base = 1. A failure returns false with a message and leaves the result at 0.
        /// </summary>
        public Boolean Convertir(DAConexion cnx, string idMonedaFuente, string idMonedaDestino, DateTime fechaVigencia, decimal cantidadMonedaFuente, out decimal cantidadMonedaDestino)
        {
            string cmdSQL;
            string idMonedaBase;
            decimal factorConversionFuente;
            decimal factorConversionDestino;
            decimal cantidadMonedaBase;

            this.mensajesSistema.Inicializar();

            // An out parameter must be assigned before any return, so every failure reports 0.
            cantidadMonedaDestino = 0;
            // Identical ids return at once without touching the database. This comparison is
            // untrimmed, unlike the later ones.
            if (idMonedaFuente.Equals(idMonedaDestino))
            {
                cantidadMonedaDestino = cantidadMonedaFuente;
                return true;
            }

            cmdSQL = " select   id_moneda " +
                     " from     monedas with(nolock) " +
                     " where    es_moneda_base = 1";

            // An empty or blank result is treated as no base currency found.
            idMonedaBase = DAUtileriasSQL.EjecutarConsultaSQL(cnx, cmdSQL);
            if (idMonedaBase.Trim().Equals(""))
            {
                this.mensajesSistema.RegistrarMensaje("No se pudo encontrar la Moneda Base");
                return false;
            }

            // Moneda Moneda Fuente, conviértala a Base
            if (!idMonedaFuente.Trim().Equals(idMonedaBase.Trim()))
            {
                // The source is not the base, so its rate is fetched. The correlated subquery
                // picks this currency's latest fecha_desde on or before fechaVigencia.
                cmdSQL = " select   t1.factor_conversion " +
                         " from     tipos_cambio t1 with(nolock) " +
                         " where    t1.id_moneda = " + DAUtileriasSQL.NumeroParaSQL(idMonedaFuente) + " and" +
                         "          fecha_desde = (select max(t2.fecha_desde) " +
                         "                         from   tipos_cambio t2 " +
                         "                         where  t2.id_moneda    = t1.id_moneda and" +
                         "                                t2.fecha_desde <= " + DAUtileriasSQL.FechaParaSQL(fechaVigencia) + ")";
                try
                {
                    // Any failure to run the query or to parse its result as a decimal ends in the
                    // catch and a false return.
                    factorConversionFuente = decimal.Parse(DAUtileriasSQL.EjecutarConsultaSQL(cnx, cmdSQL));
                }
                catch
                {
                    this.mensajesSistema.RegistrarMensaje("No se pudo encontrar el Tipo de Campo hacia Moneda Base para la Moneda = " + idMonedaFuente);
                    return false;
                }

                // The rate is applied as base units per one unit of the currency, which the
                // division step for the destination mirrors.
                cantidadMonedaBase = cantidadMonedaFuente * factorConversionFuente;
            }
            else
            {
                cantidadMonedaBase = cantidadMonedaFuente;
            }


            // Moneda Base, conviértala a Moneda Destino
            if (!idMonedaBase.Trim().Equals(idMonedaDestino.Trim()))
            {
                // The destination differs from the base, so its rate divides the base amount.
                cmdSQL = " select   t1.factor_conversion " +
                         " from     tipos_cambio t1 with(nolock) " +
                         " where    t1.id_moneda = " + DAUtileriasSQL.NumeroParaSQL(idMonedaDestino) + " and" +
                         "          fecha_desde = (select max(t2.fecha_desde) " +
                         "                         from   tipos_cambio t2 " +
                         "                         where  t2.id_moneda    = t1.id_moneda and" +
                         "                                t2.fecha_desde <= " + DAUtileriasSQL.FechaParaSQL(fechaVigencia) + ")";
                try
                {
                    factorConversionDestino = decimal.Parse(DAUtileriasSQL.EjecutarConsultaSQL(cnx, cmdSQL));
                }
                catch
                {
                    this.mensajesSistema.RegistrarMensaje("No se pudo encontrar el Tipo de Campo hacia Moneda Base para la Moneda = " + idMonedaDestino);
                    return false;
                }

                // Guards the division below, which would otherwise throw DivideByZeroException on
                // a zero rate.
                if (factorConversionDestino == 0)
                {
                    this.mensajesSistema.RegistrarMensaje("El factor de conversion de la moneda " + idMonedaDestino + " no es válido (debe ser distinot de cero)");
                    return false;            
                }

                // Decimal division with no rounding applied here.
                cantidadMonedaDestino = cantidadMonedaBase / factorConversionDestino;
            }
            else
            {
                cantidadMonedaDestino = cantidadMonedaBase;
            }

            return true;
        }

        /// <summary>
        /// Converts only toward the base. The source rate comes from tipos_cambio through c_Moneda,
        /// where idMonedaFuente is matched against c_Moneda.id_Moneda and mapped to its ID. The
        /// result is the source amount times that rate, for example 50 at factor 18.5 gives 925.
        /// The destination id only decides whether any conversion happens.
        /// </summary>
        public Boolean Convertir2(DAConexion cnx, string idMonedaFuente, string idMonedaDestino, DateTime fechaVigencia, decimal cantidadMonedaFuente, out decimal cantidadMonedaDestino)
        {
            string cmdSQL;
            decimal factorConversionFuente;
            decimal cantidadMonedaBase;

            this.mensajesSistema.Inicializar();

            cantidadMonedaDestino = 0;
            if (idMonedaFuente.Equals(idMonedaDestino))
            {
                cantidadMonedaDestino = cantidadMonedaFuente;
                return true;
            }


            // Moneda Moneda Fuente, conviértala a Base
            if (!idMonedaFuente.Trim().Equals(idMonedaDestino.Trim()))
            {
                cmdSQL = " select   t1.factor_conversion " +
                         " from     tipos_cambio t1 with(nolock) " +
                         " where    t1.id_moneda in ( select ID from c_Moneda where id_Moneda = " + DAUtileriasSQL.CadenaParaSQL(idMonedaFuente) + " ) and" +
                         "          fecha_desde = (select max(t2.fecha_desde) " +
                         "                         from   tipos_cambio t2 " +
                         "                         where  t2.id_moneda    = t1.id_moneda and" +
                         "                                t2.fecha_desde <= " + DAUtileriasSQL.FechaParaSQL(fechaVigencia) + ")";
                try
                {
                    factorConversionFuente = decimal.Parse(DAUtileriasSQL.EjecutarConsultaSQL(cnx, cmdSQL));
                }
                catch
                {
                    this.mensajesSistema.RegistrarMensaje("No se pudo encontrar el Tipo de Campo hacia Moneda Base para la Moneda = " + idMonedaFuente);
                    return false;
                }

                cantidadMonedaBase = cantidadMonedaFuente * factorConversionFuente;
            }
            else
            {
                // Reached only when the ids match after trimming but not before, such as "USD" and
                // "USD ", so the amount passes through unchanged.
                cantidadMonedaBase = cantidadMonedaFuente;
            }

            cantidadMonedaDestino = cantidadMonedaBase;

            return true;
        }

        /// <summary>
        /// Divides by a rate only when the trimmed ids are equal and otherwise returns the amount
        /// unchanged. The rate is TipoCambio when that string is not empty. Otherwise it is the
        /// latest tipos_cambio rate on or before fechaVigencia for the c_Moneda entry whose
        /// id_Moneda is idMonedaFuente. For example, 1000 with TipoCambio "20" gives 50.
        /// </summary>
        public Boolean Convertir3(DAConexion cnx, string idMonedaFuente, string idMonedaDestino, string TipoCambio,  DateTime fechaVigencia, decimal cantidadMonedaFuente, out decimal cantidadMonedaDestino)
        {
            string cmdSQL;
            decimal factorConversionFuente;


            this.mensajesSistema.Inicializar();

            cantidadMonedaDestino = 0;

            if (idMonedaFuente.Trim().Equals(idMonedaDestino.Trim()))
            {
                // The query text is built every time but runs only when TipoCambio is empty.
                cmdSQL = " select   t1.factor_conversion " +
                         " from     tipos_cambio t1 with(nolock) " +
                         " where    t1.id_moneda in ( select ID from c_Moneda where id_Moneda = " + DAUtileriasSQL.CadenaParaSQL(idMonedaFuente) + " ) and" +
                         "          fecha_desde = (select max(t2.fecha_desde) " +
                         "                         from   tipos_cambio t2 " +
                         "                         where  t2.id_moneda    = t1.id_moneda and" +
                         "                                t2.fecha_desde <= " + DAUtileriasSQL.FechaParaSQL(fechaVigencia) + ")";
                try
                {

                    // A null TipoCambio is not equal to "", so decimal.Parse receives null,
                    // throws, and the method returns false.
                    if (TipoCambio != "")
                    {

                        factorConversionFuente = decimal.Parse(TipoCambio);
                    }
                    else
                    {

                        factorConversionFuente = decimal.Parse(DAUtileriasSQL.EjecutarConsultaSQL(cnx, cmdSQL));
                    }
                }
                catch
                {
                    this.mensajesSistema.RegistrarMensaje("No se pudo encontrar el Tipo de Campo hacia Moneda Base para la Moneda = " + idMonedaDestino);
                    return false;
                }

                // Guards the division: a zero rate, whether supplied or read from the table,
                // returns false.
                if (factorConversionFuente == 0)
                {
                    this.mensajesSistema.RegistrarMensaje("El factor de conversion de la moneda " + idMonedaDestino + " no es válido (debe ser distinot de cero)");
                    return false;
                }
                // No rounding is applied to the quotient.
                cantidadMonedaDestino = cantidadMonedaFuente /factorConversionFuente;
            }
            else
            {
                cantidadMonedaDestino = cantidadMonedaFuente;
            }


          

            return true;
        }

        #endregion
    }
}
