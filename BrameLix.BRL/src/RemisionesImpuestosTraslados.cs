/*
 * Holds one traslado tax line of a remision in memory as text, and reads or writes it in table
 * remisiones_impuestos_traslados through a DAConexion. Callers set the public properties, then
 * call Insertar, Modificar or Borrar. Each of those first runs Validar, which clears the shared
 * MensajesSistema, checks the fields and may fill in IdRegistroTraslado and IdRegistroConcepto
 * before any SQL is built. Consultar works the other way and copies a stored row into the same
 * RegistroDatos that the properties read. Each operation reports failure by returning false and
 * leaving its reasons in MensajesSistema, so callers read that list after a false result.
 */
using System;
using System.Linq;
using BrameLix.DAL;
using System.Data;
using BrameLix.Reportes;
using System.Data.Common;

namespace BrameLix.BRL
{
    /// <summary>
    /// All instance state lives in registro, and the properties below pass straight through to it,
    /// so setting one changes what the next Insertar or Modificar writes.
    /// </summary>
    public class RemisionesImpuestosTraslados
    {
        #region "Declaraciones de Variables"
        #region "Registro"
        /// <summary>
        /// Every value is held as text, even the numeric columns, so numbers are only checked when
        /// Validar parses them and only converted when the SQL text is built.
        /// </summary>
        public class RegistroDatos
        {
            public string       IdRemision;
            public string       IdRegistroTraslado;
            public string       IdRegistroConcepto;
            public string       Impuesto;
            public string       Tasa;
            public string       Importe;
            public string       IdUsr;
            public DateTime     FR;
            public DateTime     FM;
            /// <summary>
            /// Stored in column factorTrasIva rather than a column of the same name; Insertar and
            /// Consultar both use that mapping.
            /// </summary>
            public string       TasaOCuota;
            public string       FactorTrasIeps;


            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// Resets every string to empty and both dates to the clock time, so a freshly reset
            /// record fails Validar on IdRemision until a caller sets it.
            /// </summary>
            public void Inicializar()
            {
                IdRemision = "";
                IdRegistroTraslado = "";
                IdRegistroConcepto = "";
                Impuesto = "";
                Tasa = "";
                Importe = "";
                IdUsr = "";
                // Insertar writes its own DateTime.Now for f_r and f_m, so these clock values only
                // matter until Consultar loads the stored ones.
                FR = DateTime.Now;
                FM = DateTime.Now;
                TasaOCuota = "";
                FactorTrasIeps = "";
            }

        }
        #endregion


        /// <summary>
        /// Backing store shared by all the properties, and by the selector through Registro.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Validar and Consultar clear this list at the start, so it only ever holds the reasons
        /// from the most recent operation.
        /// </summary>
        private DAMensajesSistema mensajesSistema;
        #endregion
        //# FIN SECCIÓN: Declaraciones de Variables

        //== SECCIÓN: Propiedades Públicas

        public RemisionesImpuestosTraslados()
        {
            registro = new RemisionesImpuestosTraslados.RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public string IdRemision
        {
            get
            {
                return registro.IdRemision;
            }
            set
            {
                registro.IdRemision = value;
            }
        }

        public string IdRegistroTraslado
        {
            get
            {
                return registro.IdRegistroTraslado;
            }
            set
            {
                registro.IdRegistroTraslado = value;
            }
        }

        public string IdRegistroConcepto
        {
            get
            {
                return registro.IdRegistroConcepto;
            }
            set
            {
                registro.IdRegistroConcepto = value;
            }
        }

        public string Impuesto
        {
            get
            {
                return registro.Impuesto;
            }
            set
            {
                registro.Impuesto = value;
            }
        }

        public string Tasa
        {
            get
            {
                return registro.Tasa;
            }
            set
            {
                registro.Tasa = value;
            }
        }

        public string Importe
        {
            get
            {
                return registro.Importe;
            }
            set
            {
                registro.Importe = value;
            }
        }

        /// <summary>
        /// The setter is internal, so code outside the assembly only sees values loaded by
        /// Consultar or the selector; Insertar and Modificar write cnx.IdUsuario, not this value.
        /// </summary>
        public string IdUsr
        {
            get
            {
                return registro.IdUsr;
            }
            internal set
            {
                registro.IdUsr = value;
            }
        }

        /// <summary>
        /// Only filled by loading; Insertar stores the clock time in f_r instead of this value.
        /// </summary>
        public DateTime FR
        {
            get
            {
                return registro.FR;
            }
            internal set
            {
                registro.FR = value;
            }
        }

        /// <summary>
        /// Modificar and Insertar write the clock time to f_m, so this value is refreshed only by
        /// reloading the record.
        /// </summary>
        public DateTime FM
        {
            get
            {
                return registro.FM;
            }
            internal set
            {
                registro.FM = value;
            }
        }

        public string TasaOCuota
        {
            get
            {
                return registro.TasaOCuota;
            }
            set
            {
                registro.TasaOCuota = value;
            }
        }

        public string FactorTrasIeps
        {
            get
            {
                return registro.FactorTrasIeps;
            }
            set
            {
                registro.FactorTrasIeps = value;
            }
        }

        /// <summary>
        /// Gives code in this assembly, such as the selector, direct access to the fields, which
        /// skips Validar.
        /// </summary>
        internal RegistroDatos Registro
        {
            get { return registro;}
        }

        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }
        #region Inicializar
        /// <summary>
        /// Clears both the record and the message list, so one instance can be reused for another
        /// line.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }
        #endregion
        //== FIN SECCIÓN: Propiedades Públicas

        #region Validar
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            #region Inicializar Mensajes
            // Every failed check below adds one message and sets error, and all checks run even
            // after the first failure, so the caller sees every problem from one call.
            mensajesSistema.Inicializar();
            #endregion
            #region Validaciones
            bool error = false;

            #region IdRemision
            try
            {
                // long.Parse throws on empty or non-numeric text, and that exception lands in the
                // same catch as a missing row, so "abc" and an absent 999 give the same message;
                // this check runs for every operation, including Eliminacion.
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "remisiones", "id_remision = " + long.Parse(IdRemision)))
                {
                    throw new Exception();
                }

            }
            catch
            {
                error = true;
                mensajesSistema.RegistrarMensaje("IdRemision no existe en la tabla Remisiones");
            }
            #endregion
            #region IdRegistroTraslado

            try
            {
                // Only the format is checked here; on Modificacion and Eliminacion a numeric key
                // is not looked up, so a key with no stored row still passes.
                int.Parse(IdRegistroTraslado);
            }
            catch
            {
                // On Insercion a blank or non-numeric key means one is assigned: Validar writes
                // the next number into the property, so after a successful Insertar the instance
                // holds the new key.
                if (tipoAfectacionBD == TipoAfectacionBD.Insercion)
                {
                    // The next number is scoped to this IdRemision, so numbering starts fresh for
                    // each note. If IdRemision is not numeric, no number is assigned; the
                    // IdRemision check above has already reported the error.
                    long idRemisionNumero;
                    if (long.TryParse(IdRemision, out idRemisionNumero))
                    {
                        IdRegistroTraslado = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_registro_traslado", "remisiones_impuestos_traslados", " id_remision               = " + idRemisionNumero).ToString();
                    }
                }
                else
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("IdRegistroTraslado debe ser numérico");
                }
            }


            #endregion

            // Eliminacion skips these field checks, since Borrar only uses the two keys.
            if (tipoAfectacionBD == TipoAfectacionBD.Insercion || tipoAfectacionBD == TipoAfectacionBD.Modificacion)
            {
                #region IdRegistroConcepto
                // Must run after the IdRegistroTraslado block: on an insert with both keys blank
                // and next traslado number 4, IdRegistroConcepto also becomes "4". Modificar does
                // not write id_registro_concepto, so this copy reaches the table only through
                // Insertar.
                if (DAUtileriasSIS.ObjectToString(IdRegistroConcepto).Trim() == "")
                {
                    IdRegistroConcepto = IdRegistroTraslado;
                }
                #endregion
                #region Impuesto
                if (DAUtileriasSIS.ObjectToString(Impuesto).Trim() == "")
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Concepto de Impuesto");
                }
                #endregion
                #region Tasa
                try
                {
                    // Accepts any decimal at or above zero: "0" and "16.00" pass, while "-1" and
                    // "" fail.
                    if (decimal.Parse(Tasa) < decimal.Zero) throw new Exception();
                }
                catch
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("La Tasa debe ser numérico mayor que cero");
                }
                #endregion
                #region Importe
                try
                {
                    // The parsed value is discarded; only whether it parses matters, and the
                    // original text is what the SQL helpers receive.
                    decimal.Parse(Importe);
                }
                catch
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("El Importe debe ser numérico");
                }
                #endregion
            }
            #endregion

            // True only when none of the checks above set error.
            return (!error);
        }
        #endregion


        #region Inserción
        public bool Insertar(DAConexion cnx)
        {
            #region Variables
            string cmdSQL;
            #endregion
            #region Validar
            bool isTransaccion = false;
            // A failed validation returns here, before any transaction starts, leaving only
            // Validar's messages.
            if (!Validar(cnx, TipoAfectacionBD.Insercion)) { return false; }
            #endregion
            #region Instrucción SQL
            try
            {
                // Commit and rollback happen only when BeginTransaction returned true; when it
                // returns false this method runs the statement without ending any transaction.
                isTransaccion = cnx.BeginTransaction();
                // Values are concatenated into the statement through the DAUtileriasSQL helpers.
                // id_usr takes cnx.IdUsuario, f_r and f_m both take the current time instead of
                // IdUsr, FR and FM, and TasaOCuota goes into column factorTrasIva.
                cmdSQL = " insert into remisiones_impuestos_traslados (" +
                         "            id_remision," +
                         "            id_registro_traslado," +
                         "\t\t\t  id_registro_concepto," +
                         "            impuesto," +
                         "            tasa," +
                         "            importe," +
                         "            id_usr," +
                         "            f_r," +
                         "            f_m," +
                         "             factorTrasIva," +
                         "             factorTrasIeps" +
                         ") values(" +
                         DAUtileriasSQL.NumeroParaSQL(IdRemision) + "," +
                         "        " + DAUtileriasSQL.NumeroParaSQL(IdRegistroTraslado) + "," +
                         "\t\t  " + DAUtileriasSQL.NumeroParaSQL(IdRegistroConcepto) + "," +
                         "        " + DAUtileriasSQL.CadenaParaSQL(Impuesto) + "," +
                         "        " + DAUtileriasSQL.NumeroParaSQL(Tasa) + "," +
                         "        " + DAUtileriasSQL.NumeroParaSQL(Importe) + "," +
                         "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                         "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                         "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                         "         " + DAUtileriasSQL.CadenaParaSQL(TasaOCuota) + "," +
                         "         " + DAUtileriasSQL.CadenaParaSQL(FactorTrasIeps) + ")";

                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();
                if (isTransaccion) { cnx.CommitTransaction(); }
                return true;
            }
            catch (Exception e)
            {
                // If BeginTransaction itself threw, isTransaccion is still false and nothing is
                // rolled back; the exception text is added to the list that Validar left empty.
                if (isTransaccion) { cnx.RollbackTransaction(); }
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
            #endregion
        }
        #endregion


        #region Modificar
        public bool Modificar(DAConexion cnx)
        {
            #region Variables
            string cmdSQL;
            #endregion
            #region Validar
            bool isTransaccion=false;
            if (!Validar(cnx, TipoAfectacionBD.Modificacion)) { return false; }
            #endregion
            #region Instrucción SQL
            try
            {
                isTransaccion = cnx.BeginTransaction();

                // Only impuesto, tasa, importe, id_usr and f_m change; id_registro_concepto,
                // factorTrasIva, factorTrasIeps and f_r keep their stored values whatever the
                // properties hold.
                cmdSQL = " update   remisiones_impuestos_traslados set " +
                         "     impuesto              = " + DAUtileriasSQL.CadenaParaSQL(Impuesto) + "," +
                         "          tasa                  = " + DAUtileriasSQL.NumeroParaSQL(Tasa) + "," +
                         "          importe               = " + DAUtileriasSQL.NumeroParaSQL(Importe) + "," +
                         "          id_usr                = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                         "          f_m                   = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                         " where    id_remision           = " + DAUtileriasSQL.NumeroParaSQL(IdRemision) + " and" +
                         "          id_registro_traslado  = " + DAUtileriasSQL.NumeroParaSQL(IdRegistroTraslado);

                cnx.DbCommand.CommandText = cmdSQL;
                // The affected-row count is not read, so an update that matches no row still
                // returns true.
                cnx.DbCommand.ExecuteNonQuery();
                if (isTransaccion) { cnx.CommitTransaction(); }
                return true;
            }
            catch (Exception e)
            {
                if (isTransaccion) { cnx.RollbackTransaction(); }
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
            #endregion
        }
        #endregion

        #region Borrar
        public bool Borrar(DAConexion cnx)
        {
            #region Variables
            string cmdSQL;
            #endregion
            #region Validar
            bool isTransaccion=false;
            // Eliminacion validation checks only that the remision exists and that
            // IdRegistroTraslado is numeric.
            if (!Validar(cnx, TipoAfectacionBD.Eliminacion)) { return false; }
            #endregion
            #region Instrucción SQL
            try
            {
                isTransaccion = cnx.BeginTransaction();
                cmdSQL = " delete from   remisiones_impuestos_traslados" +
                         " where  id_remision           = " + DAUtileriasSQL.NumeroParaSQL(IdRemision) + " and" +
                         "        id_registro_traslado  = " + DAUtileriasSQL.NumeroParaSQL(IdRegistroTraslado);

                cnx.DbCommand.CommandText = cmdSQL;
                // As in Modificar, a delete that matches no row still returns true.
                cnx.DbCommand.ExecuteNonQuery();
                if (isTransaccion) { cnx.CommitTransaction(); }
                return true;
            }
            catch (Exception e)
            {
                if (isTransaccion) { cnx.RollbackTransaction(); }
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
            #endregion
        }
        #endregion

        #region Consultar
        public bool Consultar(DAConexion cnx)
        {
            #region Inicializar Mensajes
            // Consultar does not call Validar; the keys go straight into the query after the
            // message list is cleared.
            mensajesSistema.Inicializar();
            #endregion
            #region Consultar
            try
            {
                #region SQL
                // with(nolock) is a SQL Server table hint that reads without shared locks, so the
                // result can include uncommitted changes.
                string cmdSQL = " select   t1.* from     remisiones_impuestos_traslados t1 with(nolock) " +
                                " where    id_remision           = " + DAUtileriasSQL.NumeroParaSQL(IdRemision) + " and" +
                                "          id_registro_traslado  = " + DAUtileriasSQL.NumeroParaSQL(IdRegistroTraslado);
                #endregion
                DataTable dtDatos = cnx.CrearDataTable(cmdSQL);
                // If no row matches, the loop is skipped, the fields keep their earlier values and
                // the method still returns true; if several rows match, the last one read wins.
                foreach (DataRow drDatos in dtDatos.Rows)
                {
                    registro.IdRemision  = drDatos["id_remision"].ToString();
                    registro.IdRegistroTraslado = drDatos["id_registro_traslado"].ToString();
                    registro.IdRegistroConcepto = drDatos["id_registro_concepto"].ToString();
                    registro.Impuesto           = drDatos["impuesto"].ToString();
                    registro.Tasa               = drDatos["tasa"].ToString();
                    registro.Importe            = drDatos["importe"].ToString();
                    registro.IdUsr              = drDatos["id_usr"].ToString();
                    // Casting a DBNull to DateTime throws; the catch then returns false after the
                    // fields read earlier in the loop have already been overwritten.
                    registro.FR                 = (DateTime)drDatos["f_r"];
                    registro.FM                 = (DateTime)drDatos["f_m"];
                    // Reads factorTrasIva back into TasaOCuota, the reverse of the mapping in
                    // Insertar.
                    registro.TasaOCuota = drDatos["factorTrasIva"].ToString();
                    registro.FactorTrasIeps = drDatos["factorTrasIeps"].ToString();
                }
                return true;
            }
            catch (Exception e)
            {
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
            #endregion
        }
        #endregion
    }
}
