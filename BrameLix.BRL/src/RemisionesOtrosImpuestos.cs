/*
 * Holds one additional tax line of a remision, of type Traslado or Retencion, and reads or writes
 * it in table remisiones_otros_impuestos through a DAConexion. The public properties pass through
 * to a RegistroDatos. Insertar, Modificar and Borrar each run Validar first, which clears
 * MensajesSistema, checks the fields and, on insert, may assign IdRegistroImpuesto. They then send
 * one SQL statement inside a transaction that the method may own. Consultar loads stored rows into
 * the same record. Failures come back as false, with the reasons in MensajesSistema.
 */
using System;
using System.Linq;
using BrameLix.DAL;
using System.Data;
using BrameLix.Reportes;
using System.Data.Common;

namespace BrameLix.BRL
{
    public class RemisionesOtrosImpuestos
    {
        #region "Declaraciones de Variables"
        #region "Registro"
        /// <summary>
        /// Values are held as text, except TipoImpuesto.
        /// </summary>
        public class RegistroDatos
        {
            public string       IdRemision;
            public string       IdRegistro;
            public string       Impuesto;
            public string       Tasa;
            public string       Importe;
            /// <summary>
            /// Inicializar does not set this field, so a new record has the enum default 0, which
            /// is neither Traslado nor Retencion, and a reset keeps the previous type.
            /// </summary>
            public TiposImpuestos TipoImpuesto;
            /// <summary>
            /// Written through NumeroParaSQL, so it is expected to be numeric text; Validar does
            /// not check it.
            /// </summary>
            public string IncluyeIva;
            public string       IdUsr;
            public DateTime     FR;
            public DateTime     FM;
            
            #region Constructor
            public RegistroDatos()
            {
                Inicializar();
            }
            #endregion
            #region Inicializar
            public void Inicializar()
            {
                IdRemision = "";
                IdRegistro = "";
                Impuesto = "";
                Tasa = "";
                Importe = "";
                IncluyeIva = "";
                IdUsr = "";
                FR = DateTime.Now;
                FM = DateTime.Now;
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// These numbers are what Insertar writes to tipo_impuesto and what Consultar casts back.
        /// </summary>
        public enum TiposImpuestos
        {
            Traslado=1,
            Retencion =2
        }

        private RegistroDatos registro;
        private DAMensajesSistema mensajesSistema;
        #endregion
        //# FIN SECCIÓN: Declaraciones de Variables

        //== SECCIÓN: Propiedades Públicas
        #region Constructor
        public RemisionesOtrosImpuestos()
        {
            registro = new RemisionesOtrosImpuestos.RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }
        #endregion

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

        /// <summary>
        /// Exposes RegistroDatos.IdRegistro under a different name; the SQL column is id_registro.
        /// </summary>
        public string IdRegistroImpuesto
        {
            get
            {
                return registro.IdRegistro;
            }
            set
            {
                registro.IdRegistro = value;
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
        /// The setter casts any int without a check, so 7 is stored and later inserted as 7.
        /// </summary>
        public int IdTipoImpuesto
        {
            get
            {
                return (int)registro.TipoImpuesto;
            }
            set
            {
                registro.TipoImpuesto = (RemisionesOtrosImpuestos.TiposImpuestos)value;
            }
        }

        /// <summary>
        /// Enum.ToString gives the member name, "Traslado" or "Retencion", or the bare number for
        /// any other value, such as "0" on a fresh instance.
        /// </summary>
        public string DescripcionTipoImpuesto
        {
            get
            {
                return registro.TipoImpuesto.ToString();
            }
        }

        public string IncluyeIva
        {
            get
            {
                return registro.IncluyeIva;
            }
            set
            {
                registro.IncluyeIva = value;
            }
        }

        #region IdUsr
        /// <summary>
        /// The setter is internal; Insertar and Modificar write cnx.IdUsuario, not this value.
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
        #endregion

        #region FR
        /// <summary>
        /// Insertar stores the clock time in f_r, so this value comes only from loading.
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
        #endregion

        #region FM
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
        #endregion

        /// <summary>
        /// Lets the selector fill fields directly, which skips Validar.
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
        /// Resets the record and the messages, but because RegistroDatos.Inicializar leaves
        /// TipoImpuesto alone, the previous tax type remains.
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
            // Each failed check adds a message and sets error, and later checks still run, so one
            // call reports every problem.
            mensajesSistema.Inicializar();
            #endregion
            #region Validaciones
            bool error = false;

            #region IdRemision
            try
            {
                // A non-numeric IdRemision throws in long.Parse and is reported as a missing
                // remision; this runs for every operation, including Eliminacion.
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
            #region IdRegistro

            try
            {
                // Only the format is checked; on Modificacion and Eliminacion a non-numeric key is
                // an error, while on Insercion it triggers assignment of a new number.
                int.Parse(IdRegistroImpuesto);
            }
            catch
            {
                if (tipoAfectacionBD == TipoAfectacionBD.Insercion)
                {
                    // Numbered per note. A bad IdRemision is already reported above.
                    long idRemision;
                    if (long.TryParse(IdRemision, out idRemision))
                    {
                        // The next id_registro is counted within this remision, and the pair
                        // IdRemision and IdRegistroImpuesto is the key used by Modificar, Borrar
                        // and Consultar.
                        IdRegistroImpuesto = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_registro", "Remisiones_otros_impuestos", 
                            " id_Remision               = " + idRemision).ToString();
                    }
                }
                else
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("IdRegistro debe ser numérico");
                }
            }


            #endregion

            // Only Impuesto, Tasa and Importe are checked; IdTipoImpuesto and IncluyeIva pass
            // through unchecked, and Eliminacion skips this block.
            if (tipoAfectacionBD == TipoAfectacionBD.Insercion || tipoAfectacionBD == TipoAfectacionBD.Modificacion)
            {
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
                    // Any decimal at or above zero passes: "0" and "3.5" pass, while "-2" and "x"
                    // fail.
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
            // A failed validation returns before any transaction begins.
            if (!Validar(cnx, TipoAfectacionBD.Insercion)) { return false; }
            #endregion
            #region Instrucción SQL
            try
            {
                // Commit and rollback run only when BeginTransaction returned true.
                isTransaccion = cnx.BeginTransaction();
                // tipo_impuesto receives IdTipoImpuesto concatenated as a plain integer, without a
                // helper; id_usr takes cnx.IdUsuario, and f_r and f_m take the current time.
                cmdSQL = " insert into remisiones_otros_impuestos (" +
                         "            id_remision," +
                         "            id_registro," +
                         "            tipo_impuesto," +
                         "            impuesto," +
                         "            tasa," +
                         "            importe," +
                         "\t\t\t  incluye_iva," +
                         "            id_usr," +
                         "            f_r," +
                         "            f_m" +
                         ") values(" +
                         DAUtileriasSQL.NumeroParaSQL(IdRemision) + "," +
                         "        " + DAUtileriasSQL.NumeroParaSQL(IdRegistroImpuesto) + "," +
                         "        " + IdTipoImpuesto + "," +
                         "        " + DAUtileriasSQL.CadenaParaSQL(Impuesto) + "," +
                         "        " + DAUtileriasSQL.NumeroParaSQL(Tasa) + "," +
                         "        " + DAUtileriasSQL.NumeroParaSQL(Importe) + "," +
                         "\t\t  " + DAUtileriasSQL.NumeroParaSQL(IncluyeIva) + "," +
                         "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                         "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                         "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();
                if (isTransaccion) { cnx.CommitTransaction(); }
                return true;
            }
            catch (Exception e)
            {
                // If BeginTransaction threw, nothing is rolled back; the exception text becomes
                // the recorded message.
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

                // Changes impuesto, tasa, importe, incluye_iva, id_usr and f_m; tipo_impuesto and
                // f_r keep their stored values.
                cmdSQL = " update   remisiones_otros_impuestos set " +
                         "     impuesto              = " + DAUtileriasSQL.CadenaParaSQL(Impuesto) + "," +
                         "          tasa                  = " + DAUtileriasSQL.NumeroParaSQL(Tasa) + "," +
                         "          importe               = " + DAUtileriasSQL.NumeroParaSQL(Importe) + "," +
                         "\t\t\tincluye_iva \t\t  = " + DAUtileriasSQL.NumeroParaSQL(IncluyeIva) + "," +
                         "          id_usr                = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                         "          f_m                   = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                         " where    id_remision                = " + DAUtileriasSQL.NumeroParaSQL(IdRemision) + " and" +
                         "          id_registro  = " + DAUtileriasSQL.NumeroParaSQL(IdRegistroImpuesto);

                cnx.DbCommand.CommandText = cmdSQL;
                // The affected-row count is ignored, so a key that matches nothing still returns
                // true.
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
            // Eliminacion validation checks only the remision and the numeric form of
            // IdRegistroImpuesto.
            if (!Validar(cnx, TipoAfectacionBD.Eliminacion)) { return false; }
            #endregion
            #region Instrucción SQL
            try
            {
                isTransaccion = cnx.BeginTransaction();
                cmdSQL = " delete from   remisiones_otros_impuestos" +
                         " where  id_remision                = " + DAUtileriasSQL.NumeroParaSQL(IdRemision) + " and" +
                         "        id_registro  = " + DAUtileriasSQL.NumeroParaSQL(IdRegistroImpuesto);

                cnx.DbCommand.CommandText = cmdSQL;
                // A delete that matches no row still returns true.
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
        /// <summary>
        /// Filters on IdRemision, and on IdRegistroImpuesto when it is given. If several records
        /// match, the loop overwrites this instance each time, so the last row returned wins. If
        /// there are no rows, the old values stay and it returns true.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            #region Inicializar Mensajes
            mensajesSistema.Inicializar();
            #endregion
            #region Consultar
            try
            {
                #region SQL
                // Unlike the traslados class, this query has no nolock hint, and Validar is not
                // run before it.
                string cmdSQL = " select   t1.* from     remisiones_otros_impuestos t1" +
                                " where    id_remision                = " + DAUtileriasSQL.NumeroParaSQL(IdRemision);
                // With IdRemision "12" and a blank IdRegistroImpuesto, every line of remision 12
                // is read, and the instance ends up holding the last row, including that row's
                // id_registro.
                if (DAUtileriasSIS.ObjectToString(IdRegistroImpuesto).Trim() != "")
                    cmdSQL += " and      id_registro  = " + DAUtileriasSQL.NumeroParaSQL(IdRegistroImpuesto);
                #endregion
                DataTable dtDatos = cnx.CrearDataTable(cmdSQL);
                foreach (DataRow drDatos in dtDatos.Rows)
                {
                    registro.IdRemision  = drDatos["id_remision"].ToString();
                    registro.IdRegistro = drDatos["id_registro"].ToString();
                    // The cast unboxes the column value, which C# allows only when it is boxed as
                    // an int; any other numeric type throws InvalidCastException and Consultar
                    // returns false.
                    registro.TipoImpuesto = (RemisionesOtrosImpuestos.TiposImpuestos)drDatos["tipo_impuesto"];
                    registro.Impuesto           = drDatos["impuesto"].ToString();
                    registro.Tasa               = drDatos["tasa"].ToString();
                    registro.Importe            = drDatos["importe"].ToString();
                    registro.IncluyeIva         = drDatos["incluye_iva"].ToString();
                    registro.IdUsr              = drDatos["id_usr"].ToString();
                    // A DBNull date throws here after the earlier fields of the row are already
                    // overwritten.
                    registro.FR                 = (DateTime)drDatos["f_r"];
                    registro.FM                 = (DateTime)drDatos["f_m"];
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
