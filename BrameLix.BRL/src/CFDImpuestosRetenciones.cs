/*
 * Maps rows of the cfd_impuestos_retenciones table, keyed by id_cfd plus id_registro_retencion, to
 * an entity whose public properties read and write a nested RegistroDatos holder. Insertar,
 * Modificar and Borrar each call Validar first with their operation kind. Validar clears
 * MensajesSistema, checks that the parent cfd row exists, may assign a new key and may rewrite
 * blank amounts. Each method then builds SQL text and runs it on the shared DAConexion command
 * inside a transaction it may own. Failures are reported by returning false and leaving messages
 * in MensajesSistema. The selector class builds select statements and turns reader rows into new
 * entities.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using BrameLix.DAL;
namespace BrameLix.BRL
{    
    public class CFDImpuestosRetenciones
    {
        #region ATRIBUTOS

        /// <summary>
        /// Holds every column value; the properties only forward to it, so Inicializar or Consultar
        /// changing this object changes what every property returns.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Collects error texts. Validar and Consultar clear it first and each failing step
        /// appends, so after a false result it holds only that call's messages.
        /// </summary>
        private DAMensajesSistema mensajesSistema;
        #endregion

        #region PROPIEDADES
        public String IdCFD
        {
            get { return this.registro.IdCFD; }
            set { this.registro.IdCFD = value; }
        }

        public String IdRegistroRetencion
        {
            get { return this.registro.IdRegistroRetencion; }
            set { this.registro.IdRegistroRetencion = value; }
        }

        public String IdRegistroConcepto
        {
            get { return this.registro.idRegistroConcepto; }
            set { this.registro.idRegistroConcepto = value; }
        }

        public String Impuesto
        {
            get { return this.registro.Impuesto; }
            set { this.registro.Impuesto = value; }
        }
        public String Tasa
        {
            get { return this.registro.Tasa; }
            set { this.registro.Tasa = value; }
        }
        public String Importe
        {
            get { return this.registro.Importe; }
            set { this.registro.Importe = value; }
        }
        public String Base
        {
            get { return this.registro.Base; }
            set { this.registro.Base = value; }
        }

        /// <summary>
        /// Stored in the factorRetIva column. Insertar and Modificar both quote it as
        /// text.
        /// </summary>
        public String FactorRetencion
        {
            get { return this.registro.FactorRetencion; }
            set { this.registro.FactorRetencion = value; }
        }

        public string FactorIVARet
        {
            get { return this.registro.FactorIVARet; }
            set { registro.FactorIVARet = value; }
        }

        public string FactorISRRet
        {
            get { return this.registro.FactorISRRet; }
            set { this.registro.FactorISRRet = value; }
        }

        public String IVARET_Importe
        {
            get { return this.registro.IVARET_Importe; }
            set { this.registro.IVARET_Importe = value; }
        }

        public string ISRRET_Importe
        {
            get { return this.registro.ISRRET_Importe; }
            set { this.registro.ISRRET_Importe = value; }
        }

        /// <summary>
        /// IdUsr, FR and FM can only be set inside this assembly. Insertar and Modificar do not
        /// read them: id_usr comes from cnx.IdUsuario and the dates from DateTime.Now.
        /// </summary>
        public String IdUsr
        {
            get { return this.registro.IdUsr; }
            internal set { this.registro.IdUsr = value; }
        }
        public DateTime FR
        {
            get { return this.registro.FR; }
            internal set { this.registro.FR = value; }
        }
        public DateTime FM
        {
            get { return this.registro.FM; }
            internal set { this.registro.FM = value; }
        }

        /// <summary>
        /// Gives the selector in this assembly direct access to the field holder when it fills
        /// entities from reader rows.
        /// </summary>
        internal RegistroDatos Registro
        {
            get { return this.registro; }
        }
        public DAMensajesSistema MensajesSistema
        {
            get { return this.mensajesSistema; }
        }
        #endregion

        /// <summary>
        /// Both helpers are assigned only here, so Registro and MensajesSistema are non-null for
        /// the object's whole life.
        /// </summary>
        public CFDImpuestosRetenciones()
        {
            this.registro = new RegistroDatos();
            this.mensajesSistema = new DAMensajesSistema();
        }

        /// <summary>
        /// Resets the fields to empty strings and the current time and clears messages, so one
        /// instance can be reused for another row.
        /// </summary>
        public void Inicializar()
        {
            this.registro.Inicializar();
            this.mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Returns true only when no check failed. Every check runs even after an earlier one
        /// fails, so all messages are gathered in one pass. It also changes state: on Insert it may
        /// assign IdRegistroRetencion, and on Insert or Update it replaces a blank Tasa or Importe
        /// with "0", so Insertar and Modificar build their SQL from the adjusted values.
        /// </summary>
        public Boolean Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            this.mensajesSistema.Inicializar();
            Boolean errores = false;
            try
            {
                // Any exception from the lookup lands in the same catch as a missing row, so a
                // failed query also shows up as the "no existe" message.
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "cfd", "id_cfd = " + DAUtileriasSQL.NumeroParaSQL(this.IdCFD)))
                {
                    throw new Exception();
                }
            }
            catch
            {
                errores = true;
                this.mensajesSistema.RegistrarMensaje("IdCFD no existe en la tabla CFD");
            }

            try
            {
                // Only checks that the key parses as an Int32, and the parsed value is discarded.
                // Null, "" or "abc" all throw and reach the catch.
                Int32.Parse(this.IdRegistroRetencion);
            }
            catch
            {
                // On Insert a non-numeric key means "assign one", using the next id that
                // ObtenerSiguienteId gives within this id_cfd. Example: "" on Insert is replaced
                // and no error is raised; the same "" on Update or Delete is an error.
                if (tipoAfectacionBD == TipoAfectacionBD.Insert)
                {
                    this.IdRegistroRetencion = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_registro_retencion", "cfd_impuestos_retenciones", " id_cfd               = " + DAUtileriasSQL.NumeroParaSQL(this.IdCFD)).ToString();
                }
                else
                {
                    errores = true;
                    this.mensajesSistema.RegistrarMensaje("IdRegistroRetencion debe ser numérico");
                }
            }
            // Delete skips the content checks below, because it only needs the parent CFD and a
            // numeric key.
            if (tipoAfectacionBD == TipoAfectacionBD.Insert || tipoAfectacionBD == TipoAfectacionBD.Update)
            {
                if (DAUtileriasSIS.ObjectToString(Impuesto).Trim() == "")
                {
                    errores = true;
                    this.mensajesSistema.RegistrarMensaje("Debe especificar el Concepto de Impuesto");
                }
                try
                {
                    // A null or whitespace Tasa is accepted and rewritten to "0", so the SQL
                    // always receives a number. Any other text must parse with Double.Parse in the
                    // current culture and must not be negative: "-0.5" fails, while "0" and "16"
                    // pass.
                    if ((this.Tasa ?? "").Trim() == string.Empty)
                    {
                        this.Tasa = "0";
                    }
                    else
                    {
                        if (Double.Parse(this.Tasa) < 0)
                        {
                            throw new Exception();
                        }
                    }
                }
                catch
                {
                    errores = true;
                    this.mensajesSistema.RegistrarMensaje("La Tasa debe ser numérico mayor que cero");
                }
                try
                {
                    // Same rule as Tasa: blank becomes "0", and unparsable or negative text fails.
                    if ((this.Importe ?? "").Trim() == string.Empty)
                    {
                        this.Importe = "0";
                    }
                    else
                    {
                        if (Double.Parse(this.Importe) < 0)
                        {
                            throw new Exception();
                        }
                    }
                }
                catch
                {
                    errores = true;
                    this.mensajesSistema.RegistrarMensaje("El Importe debe ser numérico mayor que cero");
                }
            }
            return !errores;
        }

        /// <summary>
        /// Commit and rollback happen only when BeginTransaction returned true for this call. Any
        /// exception during the insert is caught, its message is added to MensajesSistema and false
        /// is returned instead of rethrowing.
        /// </summary>
        public Boolean Insertar(DAConexion cnx)
        {
            String cmdSQL;
            Boolean auxTransaccion = false;
            if (!this.Validar(cnx, TipoAfectacionBD.Insert))
            {
                return false;
            }
            try
            {
                auxTransaccion = cnx.BeginTransaction();

                // f_r and f_m are each stamped with a separate DateTime.Now call, and id_usr is
                // taken from the connection rather than from the IdUsr property.
                cmdSQL = " insert into cfd_impuestos_retenciones ( " +
                         "            id_cfd,                      " +
                         "            id_registro_retencion,       " +
                         "            impuesto,                    " +
                         "            tasa,                        " +
                         "            importe,                     " +
                         "            base,                        " +
                         "            factorRetIva,                " +
                         "            id_usr,                      " +
                         "            f_r,                         " +
                         "            f_m)                         " +
                         "values(" + DAUtileriasSQL.NumeroParaSQL(this.IdCFD) + ",        " +
                         "       " + DAUtileriasSQL.NumeroParaSQL(this.IdRegistroRetencion) + ",        " +
                         "       " + DAUtileriasSQL.CadenaParaSQL(this.Impuesto) + ",        " +
                         "       " + DAUtileriasSQL.NumeroParaSQL(this.Tasa) + ",        " +
                         "       " + DAUtileriasSQL.NumeroParaSQL(this.Importe) + ",        " +
                         "       " + DAUtileriasSQL.NumeroParaSQL(this.Base) + ",        " +
                         "       " + DAUtileriasSQL.CadenaParaSQL(this.FactorRetencion) + ",         " +
                         "       " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ",        " +
                         "       " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ",        " +
                         "       " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();
                if (auxTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (auxTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                this.mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }            
        }

        /// <summary>
        /// Updates the row that matches id_cfd and id_registro_retencion. It refreshes id_usr and
        /// f_m and leaves f_r untouched. The affected-row count from ExecuteNonQuery is ignored, so
        /// an update that matches no row still returns true.
        /// </summary>
        public Boolean Modificar(DAConexion cnx)
        {
            String cmdSQL;
            Boolean auxTransaccion = false;
            if (!this.Validar(cnx, TipoAfectacionBD.Update))
            {
                return false;
            }
            try
            {
                auxTransaccion = cnx.BeginTransaction();
                cmdSQL = " update   cfd_impuestos_retenciones " +
                         "  set      impuesto              = " + DAUtileriasSQL.CadenaParaSQL(this.Impuesto) + ", " +
                         "           tasa                  = " + DAUtileriasSQL.NumeroParaSQL(this.Tasa) + ", " +
                         "           importe               = " + DAUtileriasSQL.NumeroParaSQL(this.Importe) + ", " +
                         "           base                  = " + DAUtileriasSQL.NumeroParaSQL(this.Base) + ", " +
                         "           factorRetIva         = " + DAUtileriasSQL.CadenaParaSQL(this.FactorRetencion) + ", " +
                         "           id_usr                = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ", " +
                         "           f_m                   = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                         " where    id_cfd                = " + DAUtileriasSQL.NumeroParaSQL(this.IdCFD) + " " +
                         " and          id_registro_retencion = " + DAUtileriasSQL.NumeroParaSQL(this.IdRegistroRetencion);
                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();
                if (auxTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (auxTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                this.mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Validar with Delete only checks that the CFD exists and that the key is numeric.
        /// Deleting a row that does not exist still returns true, because the row count is not
        /// checked.
        /// </summary>
        public Boolean Borrar(DAConexion cnx)
        {
            String cmdSQL;
            Boolean auxTransaccion = false;
            if (!this.Validar(cnx, TipoAfectacionBD.Delete))
            {
                return false;
            }
            try
            {
                auxTransaccion = cnx.BeginTransaction();
                cmdSQL = " delete from   cfd_impuestos_retenciones " +
                         " where  id_cfd                = " + DAUtileriasSQL.NumeroParaSQL(this.IdCFD) + " " +
                         " and        id_registro_retencion = " + DAUtileriasSQL.NumeroParaSQL(this.IdRegistroRetencion);
                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();
                if (auxTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (auxTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                this.mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Consulta el registro.
        /// </summary>
        /// <param name="cnx">La conexión.</param>
        public Boolean Consultar(DAConexion cnx)
        {
            this.mensajesSistema.Inicializar();
            try
            {
                // Looks up the row by the current IdCFD and IdRegistroRetencion. With no matching
                // row nothing is copied and true is still returned, so the fields keep their
                // previous values. If several rows match, the last one read wins.
                String cmdSQL = " select   t1.* " +
                                " from     cfd_impuestos_retenciones t1 with(nolock) " +
                                " where    id_cfd                = " + DAUtileriasSQL.NumeroParaSQL(this.IdCFD) + " " +
                                " and          id_registro_retencion = " + DAUtileriasSQL.NumeroParaSQL(this.IdRegistroRetencion);
                DataTable dt = cnx.CrearDataTable(cmdSQL);
                foreach (DataRow registro in dt.Rows)
                {
                    this.registro.IdCFD = registro["id_cfd"].ToString();
                    this.registro.IdRegistroRetencion = registro["id_registro_retencion"].ToString();
                    this.registro.Impuesto = registro["impuesto"].ToString();
                    this.registro.Tasa = registro["tasa"].ToString();
                    this.registro.Importe = registro["importe"].ToString();
                    this.registro.Base = registro["base"].ToString();
                    this.registro.FactorRetencion = registro["factorRetIva"].ToString();
                    this.registro.IdUsr = registro["id_usr"].ToString();
                    // The casts throw if f_r or f_m holds NULL. In that case the method returns
                    // false, but the fields already copied from that row keep their new values.
                    this.registro.FR = (DateTime)registro["f_r"];
                    this.registro.FM = (DateTime)registro["f_m"];
                }
                return true;
            }
            catch (Exception ex)
            {
                this.mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        

        /// <summary>
        /// Plain field holder behind the entity. The constructor calls Inicializar so that no
        /// string field starts as null, which the Trim calls in Validar depend on.
        /// </summary>
        public class RegistroDatos
        {
            public String IdCFD;
            public String IdRegistroRetencion;
            public String idRegistroConcepto;
            public String Impuesto;
            public String Tasa;
            public String Importe;
            public String Base;
            public String FactorRetencion;
            public String IdUsr;
            public DateTime FR;
            public DateTime FM;
            public string FactorIVARet;
            public string FactorISRRet;
            public string IVARET_Importe;
            public string ISRRET_Importe;

            public RegistroDatos()
            {
                this.Inicializar();
            }
            public void Inicializar()
            {
                this.IdCFD = "";
                this.IdRegistroRetencion = "";
                this.idRegistroConcepto = "";
                this.Impuesto = "";
                this.Tasa = "";
                this.Importe = "";
                this.Base = "";
                this.FactorRetencion = "";
                this.IdUsr = "";
                // FR and FM hold the time of initialization until Consultar or the selector
                // overwrites them with database values.
                this.FR = DateTime.Now;
                this.FM = DateTime.Now;
                this.FactorIVARet = "";
                this.FactorISRRet = "";
                this.IVARET_Importe = "";
                this.ISRRET_Importe = "";
            }
        }
    }
    
    /// <summary>
    /// Loads lists of entities from cfd_impuestos_retenciones without the entity's validation or
    /// messages. Database and cast exceptions propagate to the caller.
    /// </summary>
    public class CFDImpuestosRetencionesSelector
    {
        #region CONSULTAS SQL

        /// <summary>
        /// Obtiene el Cadenamiento base para la operacion Select
        /// </summary>
        private String SQLBase
        {
            get
            {
                // with(nolock) reads without shared locks, so rows from uncommitted transactions
                // of other connections can appear in the results.
                String campos = " select   t1.* " +
                                " from     cfd_impuestos_retenciones t1 with(nolock) ";
                return campos;
            }
        }

        #endregion

        #region METODOS PRIVADOS
        
        /// <summary>
        /// Creates one new entity per row. Only the keys, impuesto, tasa, importe, id_usr and the
        /// two dates are copied. Base, FactorRetencion and the other fields keep the empty-string
        /// defaults from the constructor until Consultar is called on that item.
        /// </summary>
        private List<CFDImpuestosRetenciones> CargarLista(DAConexion cnx, String cmdSQL)
        {
            CFDImpuestosRetenciones r;
            List<CFDImpuestosRetenciones> lista = new List<CFDImpuestosRetenciones>();
            DbDataReader dr = cnx.CrearDbDataReader(cmdSQL);
            try
            {
                while (dr.Read())
                {
                    r = new CFDImpuestosRetenciones();
                    r.Registro.IdCFD = dr["id_cfd"].ToString();
                    r.Registro.IdRegistroRetencion = dr["id_registro_retencion"].ToString();
                    r.Registro.Impuesto = dr["impuesto"].ToString();
                    r.Registro.Tasa = dr["tasa"].ToString();
                    r.Registro.Importe = dr["importe"].ToString();
                    r.Registro.IdUsr = dr["id_usr"].ToString();
                    r.Registro.FR = (DateTime)dr["f_r"];
                    r.Registro.FM = (DateTime)dr["f_m"];
                    lista.Add(r);
                }
            }
            finally
            {
                // Disposes the reader whether the loop finishes or a cast throws. The exception
                // itself is not caught here.
                if (dr != null) dr.Dispose();
            }
            return lista;
        }

        #endregion

        #region METODOS

        /// <summary>
        /// Obtiene la lista de todos los registros
        /// </summary>
        /// <param name="cnx">La conexion.</param>
        public List<CFDImpuestosRetenciones> ObtenerLista(DAConexion cnx)
        {
            return this.CargarLista(cnx, this.SQLBase);
        }

        /// <summary>
        /// Returns every row for one CFD. No order by is given, so the list order is whatever the
        /// database returns.
        /// </summary>
        public List<CFDImpuestosRetenciones> ObtenerLista(DAConexion cnx, String IdCFD)
        {
            String cmdSQL = this.SQLBase +
                            " where  t1.id_cfd = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
            return this.CargarLista(cnx, cmdSQL);
        }

        /// <summary>
        /// Filters by both keys. When no row matches, the result is an empty list, never null.
        /// </summary>
        public List<CFDImpuestosRetenciones> ObtenerLista(DAConexion cnx, String IdCFD, String IdRegistroRetencion)
        {
            String cmdSQL = this.SQLBase +
                            " where  t1.id_cfd             = " + DAUtileriasSQL.NumeroParaSQL(IdCFD) + " " +
                            " and         id_registro_retencion = " + DAUtileriasSQL.NumeroParaSQL(IdRegistroRetencion);
            return this.CargarLista(cnx, cmdSQL);
        }
        #endregion
    }
}
