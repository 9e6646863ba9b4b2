/*
 * Maps rows of the cfd_impuestos_traslados table, keyed by id_cfd plus id_registro_traslado, to an
 * entity whose properties forward to a nested RegistroDatos holder. Each write method calls
 * Validar with its operation kind before running its SQL. Validar clears MensajesSistema, checks
 * the parent cfd row, may assign the next key on insert, and checks Tasa and Importe. The write
 * then executes on the DAConexion command inside a transaction that is committed or rolled back
 * only if this call began it. Consultar refreshes one entity by key, and the selector class
 * returns lists of freshly built entities.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using BrameLix.DAL;
namespace BrameLix.BRL
{
    public class CFDImpuestosTraslados
    {
        #region ATRIBUTOS
        
        /// <summary>
        /// Backing store for every property. It is replaced only at construction, so its contents
        /// change through Inicializar, Consultar or the setters.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Error texts for the most recent call. Validar and Consultar clear it before checking,
        /// and the write methods add exception messages after that.
        /// </summary>
        private DAMensajesSistema mensajesSistema;
        #endregion

        #region PROPIEDADES
        public String IdCFD
        {
            get { return this.registro.IdCFD; }
            set { this.registro.IdCFD = value; }
        }

        public String IdRegistroTraslado
        {
            get { return this.registro.IdRegistroTraslado; }
            set { this.registro.IdRegistroTraslado = value; }
        }

        public String IdRegistroConcepto
        {
            get { return this.registro.IdRegistroConcepto; }
            set { this.registro.IdRegistroConcepto = value; }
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
        /// Stored in the factorTrasIva column. Insertar and Modificar both quote it as
        /// text.
        /// </summary>
        public String FactorTraslado
        {
            get { return this.registro.FactorTraslado; }
            set { this.registro.FactorTraslado = value; }
        }

        /// <summary>
        /// Settable only inside the assembly. The SQL writes id_usr from cnx.IdUsuario, so changing
        /// this value has no effect on what is stored.
        /// </summary>
        public String IdUsr
        {
            get { return this.registro.IdUsr; }
            internal set { this.registro.IdUsr = value; }
        }

        public String IVATRAS_Importe
        {
            get { return this.registro.IVATRAS_Importe; }
            set { this.registro.IVATRAS_Importe = value; }
        }

        public String IEPSTRAS_Importe
        {
            get { return this.registro.IEPSTRAS_Importe; }
            set { this.registro.IEPSTRAS_Importe = value; }
        }

        public String TasaOCuota
        {
            get { return this.registro.TasaOCuota; }
            set { this.registro.TasaOCuota = value; }
        }

        public String FactorIepsTras
        {
            get { return this.registro.FactorIepsTras; }
            set { this.registro.FactorIepsTras = value; }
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
        /// Lets the selector populate the holder fields directly while reading rows.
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
        /// Creates both helpers once, so the properties can always dereference them.
        /// </summary>
        public CFDImpuestosTraslados()
        {
            this.registro = new RegistroDatos();
            this.mensajesSistema = new DAMensajesSistema();
        }

        /// <summary>
        /// Clears every field back to its default and clears the messages, so an instance can be
        /// reused for another row.
        /// </summary>
        public void Inicializar()
        {
            this.registro.Inicializar();
            this.mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Returns true only if no check failed. All checks run so every problem is reported
        /// together. It may set IdRegistroTraslado on Insert, but unlike the withholding class it
        /// never rewrites Tasa or Importe.
        /// </summary>
        public Boolean Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            this.mensajesSistema.Inicializar();
            Boolean errores = false;
            try
            {
                // An exception while checking and a missing cfd row give the same message.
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
                // Only verifies that the key parses as an Int32; the parsed value is discarded.
                Int32.Parse(this.IdRegistroTraslado);
            }
            catch
            {
                // On Insert an unparsable key, including the "" left by Inicializar, is replaced
                // by the next id for this id_cfd from ObtenerSiguienteId. On Update or Delete the
                // same value is an error.
                if (tipoAfectacionBD == TipoAfectacionBD.Insert)
                {
                    this.IdRegistroTraslado = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_registro_traslado", "cfd_impuestos_traslados", " id_cfd               = " + DAUtileriasSQL.NumeroParaSQL(this.IdCFD)).ToString();
                }
                else
                {
                    errores = true;
                    this.mensajesSistema.RegistrarMensaje("IdRegistroTraslado debe ser numérico");
                }
            }
            // Delete only needs a valid parent and key, so the content checks apply to Insert and
            // Update only.
            if (tipoAfectacionBD == TipoAfectacionBD.Insert || tipoAfectacionBD == TipoAfectacionBD.Update)
            {
                if (DAUtileriasSIS.ObjectToString(Impuesto).Trim() == "")
                {
                    errores = true;
                    this.mensajesSistema.RegistrarMensaje("Debe especificar el Concepto de Impuesto");
                }
                try
                {
                    // Decimal.Parse in the current culture must succeed, so a blank Tasa fails
                    // here. Because Inicializar leaves Tasa as "", it must be set before Insertar
                    // or Modificar. Example: "0.16" passes, while "-1" and "" fail.
                    if (Decimal.Parse(this.Tasa) < 0)
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    errores = true;
                    this.mensajesSistema.RegistrarMensaje("La Tasa debe ser numérico mayor que cero");
                }
                try
                {
                    // Only parsability is checked, so negative amounts are accepted: "-25.50"
                    // passes and "abc" fails.
                    Decimal.Parse(this.Importe);
                }
                catch
                {
                    errores = true;
                    this.mensajesSistema.RegistrarMensaje("El Importe debe ser numérico");
                }
            }
            return !errores;
        }

        /// <summary>
        /// The INSERT uses the key that Validar may have just assigned. A failure during execution
        /// rolls back only a transaction this call began, adds the exception text to
        /// MensajesSistema and returns false.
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

                // The two timestamps come from separate DateTime.Now calls, and id_usr comes from
                // the connection.
                cmdSQL = " insert into cfd_impuestos_traslados ( " +
                         "            id_cfd,                     " +
                         "            id_registro_traslado,       " +
                         "            impuesto,                   " +
                         "            tasa,                       " +
                         "            importe,                    " +
                         "            base,                       " +
                         "            factorTrasIva,              " +
                         "            id_usr,                     " +
                         "            f_r,                        " +
                         "            f_m)                        " +
                         "values(" + DAUtileriasSQL.NumeroParaSQL(this.IdCFD) + ",        " +
                         "       " + DAUtileriasSQL.NumeroParaSQL(this.IdRegistroTraslado) + ",        " +
                         "       " + DAUtileriasSQL.CadenaParaSQL(this.Impuesto) + ",        " +
                         "       " + DAUtileriasSQL.NumeroParaSQL(this.Tasa) + ",        " +
                         "       " + DAUtileriasSQL.NumeroParaSQL(this.Importe) + ",        " +
                         "       " + DAUtileriasSQL.NumeroParaSQL(this.Base) + ",        " +
                         "       " + DAUtileriasSQL.CadenaParaSQL(this.FactorTraslado) + ",         " +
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
        /// Rewrites the content columns, id_usr and f_m, and leaves f_r as first stored. The row
        /// count is not read, so a key that matches nothing still yields true.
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
                cmdSQL = " update   cfd_impuestos_traslados " +
                         "  set      impuesto              = " + DAUtileriasSQL.CadenaParaSQL(this.Impuesto) + ", " +
                         "           tasa                  = " + DAUtileriasSQL.NumeroParaSQL(this.Tasa) + ", " +
                         "           importe               = " + DAUtileriasSQL.NumeroParaSQL(this.Importe) + ", " +
                         "           base                  = " + DAUtileriasSQL.NumeroParaSQL(this.Base) + ", " +
                         "           factorTrasIva         = " + DAUtileriasSQL.CadenaParaSQL(this.FactorTraslado) + ", " +
                         "           id_usr                = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ", " +
                         "           f_m                   = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                         " where    id_cfd                = " + DAUtileriasSQL.NumeroParaSQL(this.IdCFD) + " " +
                         " and          id_registro_traslado  = " + DAUtileriasSQL.NumeroParaSQL(this.IdRegistroTraslado);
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
        /// Removes the row selected by both keys after the reduced Delete validation. A missing row
        /// is not reported.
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
                cmdSQL = " delete from   cfd_impuestos_traslados " +
                         " where  id_cfd                = " + DAUtileriasSQL.NumeroParaSQL(this.IdCFD) + " " +
                         " and        id_registro_traslado  = " + DAUtileriasSQL.NumeroParaSQL(this.IdRegistroTraslado);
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
                // Reads by the current keys. With no matching row the holder is left as it was and
                // the method still returns true. If several rows match, the last one read is kept.
                String cmdSQL = " select   t1.* " +
                                " from     cfd_impuestos_traslados t1 with(nolock) " +
                                " where    id_cfd                = " + DAUtileriasSQL.NumeroParaSQL(this.IdCFD) + " " +
                                " and          id_registro_traslado  = " + DAUtileriasSQL.NumeroParaSQL(this.IdRegistroTraslado);
                DataTable dt = cnx.CrearDataTable(cmdSQL);
                foreach (DataRow registro in dt.Rows)
                {
                    this.registro.IdCFD = registro["id_cfd"].ToString();
                    this.registro.IdRegistroTraslado = registro["id_registro_traslado"].ToString();
                    this.registro.Impuesto = registro["impuesto"].ToString();
                    this.registro.Tasa = registro["tasa"].ToString();
                    this.registro.Importe = registro["importe"].ToString();
                    this.registro.Base = registro["base"].ToString();
                    this.registro.FactorTraslado = registro["factorTrasIva"].ToString();
                    this.registro.IdUsr = registro["id_usr"].ToString();
                    // A NULL date makes the cast throw. The method then returns false, and the
                    // fields already copied from that row stay overwritten.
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
        /// Field holder for one row. Its constructor calls Inicializar so every string starts as ""
        /// rather than null.
        /// </summary>
        public class RegistroDatos
        {
            public String IdCFD;
            public String IdRegistroTraslado;
            public String IdRegistroConcepto;
            public String Impuesto;
            public String Tasa;
            public String Importe;
            public String Base;
            public String FactorTraslado;
            public String IdUsr;
            public DateTime FR;
            public DateTime FM;
            public string IVATRAS_Importe;
            public string IEPSTRAS_Importe;
            public string TasaOCuota;
            public string FactorIepsTras;
            public RegistroDatos()
            {
                this.Inicializar();
            }
            public void Inicializar()
            {
                this.IdCFD = "";
                this.IdRegistroTraslado = "";
                this.Impuesto = "";
                this.Tasa = "";
                this.Importe = "";
                this.Base = "";
                this.FactorTraslado = "";
                this.IdUsr = "";
                // The dates default to the moment of initialization until real values are loaded.
                this.FR = DateTime.Now;
                this.FM = DateTime.Now;
                this.IdRegistroConcepto = "";
                this.IVATRAS_Importe = "";
                this.IEPSTRAS_Importe = "";
                this.TasaOCuota = "";
                this.FactorIepsTras = "";
            }
        }
    }
    /// <summary>
    /// Returns lists of entities read from cfd_impuestos_traslados. There is no validation and no
    /// message collection, so exceptions reach the caller.
    /// </summary>
    public class CFDImpuestosTrasladosSelector
    {
        #region CONSULTAS SQL

        /// <summary>
        /// Obtiene el Cadenamiento base para la operacion Select
        /// </summary>
        private String SQLBase
        {
            get
            {
                // with(nolock) skips shared locks, so uncommitted changes from other transactions
                // may be read.
                String campos = " select   t1.* " +
                                " from     cfd_impuestos_traslados t1 with(nolock) ";
                return campos;
            }
        }

        #endregion

        #region METODOS PRIVADOS

        /// <summary>
        /// One new entity per row, filled only with the keys, impuesto, tasa, importe, id_usr and
        /// the dates. Base, FactorTraslado and the other fields stay "" unless Consultar is later
        /// called on the item.
        /// </summary>
        private List<CFDImpuestosTraslados> CargarLista(DAConexion cnx, String cmdSQL)
        {
            CFDImpuestosTraslados r;
            List<CFDImpuestosTraslados> lista = new List<CFDImpuestosTraslados>();
            DbDataReader dr = cnx.CrearDbDataReader(cmdSQL);
            try
            {
                while (dr.Read())
                {
                    r = new CFDImpuestosTraslados();
                    r.Registro.IdCFD = dr["id_cfd"].ToString();
                    r.Registro.IdRegistroTraslado = dr["id_registro_traslado"].ToString();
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
                // Runs even when a read or cast throws, so the reader is always disposed before
                // the exception leaves the method.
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
        public List<CFDImpuestosTraslados> ObtenerLista(DAConexion cnx)
        {
            return this.CargarLista(cnx, this.SQLBase);
        }

        /// <summary>
        /// Every row of one CFD, in database order, since the select has no order by.
        /// </summary>
        public List<CFDImpuestosTraslados> ObtenerLista(DAConexion cnx, String IdCFD)
        {
            String cmdSQL = this.SQLBase +
                            " where  t1.id_cfd = " + DAUtileriasSQL.NumeroParaSQL(IdCFD);
            return this.CargarLista(cnx, cmdSQL);
        }

        /// <summary>
        /// Filters by both keys and returns an empty list when nothing matches.
        /// </summary>
        public List<CFDImpuestosTraslados> ObtenerLista(DAConexion cnx, String IdCFD, String IdRegistroTraslado)
        {
            String cmdSQL = this.SQLBase +
                            " where  t1.id_cfd             = " + DAUtileriasSQL.NumeroParaSQL(IdCFD) + " " +
                            " and         id_registro_traslado  = " + DAUtileriasSQL.NumeroParaSQL(IdRegistroTraslado);
            return this.CargarLista(cnx, cmdSQL);
        }
        #endregion
    }
}
