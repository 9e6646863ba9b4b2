/*
 * Holds the tax summary of one CFD in memory and keeps it in step with the cfd_impuestos table and
 * its three child tables of withholdings, transfers and other taxes. An inner record holds the
 * values and the public properties read and write it, except the two other-tax totals, which are
 * not stored but summed from the OtrosImpuestos list on each read. Insertar, Modificar and Borrar
 * each call Validar first, then run their SQL inside a transaction and stamp IdCFD onto every
 * child before inserting it. Consultar loads the row and the child lists by IdCFD, and every
 * operation reports problems through the shared DAMensajesSistema object and returns false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CFDImpuestos
    {
        /// <summary>
        /// Plain value holder behind the public properties; the selector fills it directly through
        /// the internal Registro property, including the fields that have no public setter.
        /// </summary>
        public class RegistroDatos
        {
            public String IdCFD;
            public String TotalImpuestosRetenidos;
            public String TotalImpuestosTrasladados;
            public String TotalOtrosImpuestosRetenidos;
            public String TotalOtrosImpuestosTrasladados;
            public List<CFDImpuestosRetenciones> Retenciones;
            public List<CFDImpuestosTraslados> Traslados;
            public List<CFDOtrosImpuestos> OtrosImpuestos;
            public String IdUsr;
            public DateTime FR;
            public DateTime FM;

            /// <summary>
            /// The lists must exist before Inicializar runs, because Inicializar calls Clear on
            /// them and would fail on null lists.
            /// </summary>
            public RegistroDatos()
            {
                Retenciones = new List<CFDImpuestosRetenciones>();
                Traslados = new List<CFDImpuestosTraslados>();
                OtrosImpuestos = new List<CFDOtrosImpuestos>();
                Inicializar();
            }

            /// <summary>
            /// Clears the lists in place rather than replacing them, so any list reference taken
            /// earlier through a property is emptied too; both dates are reset to the current time.
            /// </summary>
            public void Inicializar()
            {
                IdCFD = "";
                TotalImpuestosRetenidos = "";
                TotalImpuestosTrasladados = "";
                TotalOtrosImpuestosRetenidos = "";
                TotalOtrosImpuestosTrasladados = "";
                Retenciones.Clear();
                Traslados.Clear();
                OtrosImpuestos.Clear();
                IdUsr = "";
                FR = DateTime.Now;
                FM = DateTime.Now;
            }
        }

        #region Propiedades
        /// <summary>
        /// Single record instance for the object's lifetime; Inicializar resets it but never
        /// replaces it.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Shared message collector, filled by Validar and by every data operation; callers read it
        /// through MensajesSistema after a false result.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        public CFDImpuestos()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public String IdCFD
        {
            get { return registro.IdCFD; }
            set { registro.IdCFD = value; }
        }

        public String TotalImpuestosRetenidos
        {
            get { return registro.TotalImpuestosRetenidos; }
            set { registro.TotalImpuestosRetenidos = value; }
        }

        public String TotalImpuestosTrasladados
        {
            get { return registro.TotalImpuestosTrasladados; }
            set { registro.TotalImpuestosTrasladados = value; }
        }

        public String TotalOtrosImpuestosTrasladados
        {
            // Sums the Importe of every other-tax entry whose IdTipoImpuesto is 1, with no
            // rounding, so "1.005" and "2" give "3.005". If any matching Importe fails to parse,
            // the whole total becomes "0" rather than a partial sum.
            get
            {
                Decimal total = 0;
                try
                {
                    foreach (CFDOtrosImpuestos ot in OtrosImpuestos)
                    {
                        if (ot.IdTipoImpuesto == 1)
                        {
                            total += Decimal.Parse(ot.Importe);
                        }
                    }
                }
                catch
                {
                    return "0";
                }
                return total.ToString();
            }
        }

        public String TotalOtrosImpuestosRetenidos
        {
            // Sums the entries whose IdTipoImpuesto is 2, each rounded to two decimals first with
            // Decimal.Round's default to-even rule: "1.005" becomes 1.00 and "2.346" becomes 2.35,
            // giving "3.35". Any parse failure returns "0" for the whole total.
            get
            {
                Decimal total = 0;
                try
                {
                    foreach (CFDOtrosImpuestos ot in OtrosImpuestos)
                    {
                        if (ot.IdTipoImpuesto == 2)
                        {
                            total += Decimal.Round(Decimal.Parse(ot.Importe), 2);
                        }
                    }
                }
                catch
                {
                    return "0";
                }
                return total.ToString();
            }
        }

        public List<CFDOtrosImpuestos> OtrosImpuestos
        {
            get { return registro.OtrosImpuestos; }
            set { registro.OtrosImpuestos = value; }
        }

        public List<CFDImpuestosRetenciones> Retenciones
        {
            get { return registro.Retenciones; }
            set { registro.Retenciones = value; }
        }

        public List<CFDImpuestosTraslados> Traslados
        {
            get { return registro.Traslados; }
            set { registro.Traslados = value; }
        }

        /// <summary>
        /// Read-only here; on insert and update the stored id_usr comes from cnx.IdUsuario instead,
        /// so this only reflects what Consultar or the selector loaded.
        /// </summary>
        public String IdUsr
        {
            get { return registro.IdUsr; }
        }

        public DateTime FR
        {
            get { return registro.FR; }
        }

        public DateTime FM
        {
            get { return registro.FM; }
        }

        /// <summary>
        /// Lets the selector in this assembly fill IdUsr, FR and FM, which have no public setters.
        /// </summary>
        internal RegistroDatos Registro
        {
            get { return registro; }
        }

        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        #endregion

        #region Operaciones Genericas
        /// <summary>
        /// Turns an id into a SQL literal: text that parses as Int64 is reformatted, so "0042"
        /// becomes "42", while empty, null or non-numeric text becomes the literal NULL. Because
        /// only digits and a sign can come out, the result is put straight into the WHERE clauses
        /// here and in the selector.
        /// </summary>
        internal static String IdParaSQL(String id)
        {
            Int64 valor;
            if (Int64.TryParse(id, out valor))
            {
                return valor.ToString();
            }
            return "NULL";
        }

        /// <summary>
        /// Resets both the record and the messages so the object can be reused for another CFD.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }


        /// <summary>
        /// Messages are cleared first, so after a call they describe only this validation. The
        /// totals are normalized as a side effect: text that does not parse becomes "0" and is
        /// written back into the property.
        /// </summary>
        public Boolean Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            Boolean errores = false;
            Double d = 0;
            try
            {
                
                // A failure inside ExisteRegistro is caught and reported with the same not-found
                // message as a missing row.
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "cfd", "id_cfd = " + IdParaSQL(IdCFD)))
                {
                    throw new Exception();
                }
            }
            catch
            {
                errores = true;
                mensajesSistema.RegistrarMensaje("IdCFD no existe en la tabla cfd");
            }            
            try
            {
                // Example: "abc" is replaced by "0" and passes, while "-5" parses, is negative and
                // produces the error message.
                if (!Double.TryParse(TotalImpuestosRetenidos, out d))
                {
                    TotalImpuestosRetenidos = "0";
                }
                if (Double.Parse(TotalImpuestosRetenidos) < 0)
                {
                    errores = true;
                    mensajesSistema.RegistrarMensaje("TotalImpuestosRetenidos debe ser mayor o igual que cero");
                }
            }
            catch
            {
                TotalImpuestosRetenidos = "0";
            }
            try
            {
                if (!Double.TryParse(TotalImpuestosTrasladados, out d))
                {
                    TotalImpuestosTrasladados = "0";
                }
                // A negative transferred total is thrown into the catch below, so it and any other
                // failure in this block yield the same error.
                if (Double.Parse(TotalImpuestosTrasladados) < 0)
                {
                    throw new Exception();
                }
            }
            catch
            {
                errores = true;
                mensajesSistema.RegistrarMensaje("TotalImpuestosTraslados debe ser mayor o igual que cero");
            }
            return !errores;
        }

        public Boolean Insertar(DAConexion cnx)
        {
            String cmd;
            Boolean tengoTransaccion = false;

            // Validation failure stops here before any transaction is opened; its messages are
            // already in mensajesSistema.
            if (!Validar(cnx, TipoAfectacionBD.Inserta))
            {
                return false;
            }
            try
            {
                // The returned flag gates the commit and rollback below; when it is false, both
                // are left to whoever already holds the transaction.
                tengoTransaccion = cnx.BeginTransaction();
                // Both other-tax totals are computed from OtrosImpuestos at this moment, and f_r
                // and f_m both get the current time.
                cmd =
 " insert into cfd_impuestos (" +
            "id_cfd," +
            "total_impuestos_retenidos," +
            "total_impuestos_trasladados," +
            "total_otros_impuestos_retenidos, " +
            "total_otros_impuestos_trasladados, " +
            "id_usr," +
            "f_r," +
            "f_m) values(" +
            DAUtileriasSQL.NumeroParaSQL(IdCFD) + ", " +
            DAUtileriasSQL.NumeroParaSQL(TotalImpuestosRetenidos) + ", " +
            DAUtileriasSQL.NumeroParaSQL(TotalImpuestosTrasladados) + ", " +
            DAUtileriasSQL.NumeroParaSQL(TotalOtrosImpuestosRetenidos) + ", " +
            DAUtileriasSQL.NumeroParaSQL(TotalOtrosImpuestosTrasladados) + ", " +
            DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ", " +
            DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ", " +
            DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
                cnx.ExecuteNonQuery(cmd);

                foreach (CFDImpuestosRetenciones ret in Retenciones)
                {
                    // Each child is stamped with this record's IdCFD before its own insert, so a
                    // caller need not set it on the children.
                    ret.IdCFD = IdCFD;
                    if (!ret.Insertar(cnx))
                    {
                        // The child's messages are copied before throwing, so the caller sees both
                        // the child's reason and the summary message registered in the catch.
                        mensajesSistema.AdicionarMensajes(ret.MensajesSistema);
                        throw new Exception("No se pudo actualizar la información en la tabla Retenciones de Impuestos");
                    }
                }
                foreach (CFDImpuestosTraslados tras in Traslados)
                {
                    tras.IdCFD = IdCFD;
                    if (!tras.Insertar(cnx))
                    {
                        mensajesSistema.AdicionarMensajes(tras.MensajesSistema);
                        throw new Exception("No se pudo actualizar la información en la tabla Traslados de Impuestos");
                    }
                }
                foreach (CFDOtrosImpuestos otros in OtrosImpuestos)
                {
                    otros.IdCFD = IdCFD;
                    if (!otros.Insertar(cnx))
                    {
                        mensajesSistema.AdicionarMensajes(otros.MensajesSistema);
                        throw new Exception("No se pudo actualizar la informacion en la tabla Otros Impuestos");
                    }
                }
                if (tengoTransaccion)
                {
                    cnx.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                // Rolls back the summary row and any children already inserted in this call when
                // this method owns the transaction.
                if (tengoTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rewrites the summary row's totals, user and f_m, leaving f_r untouched, then replaces
        /// all child rows with the current in-memory lists inside one transaction.
        /// </summary>
        public Boolean Modificar(DAConexion cnx)
        {
            String cmd;
            Boolean tengoTransaccion = false;

            if (!Validar(cnx, TipoAfectacionBD.Modifica))
            {
                return false;
            }
            try
            {
                tengoTransaccion = cnx.BeginTransaction();
                cmd =
 " update " +
            "  cfd_impuestos set " +
            "     total_impuestos_retenidos   = " + DAUtileriasSQL.NumeroParaSQL(TotalImpuestosRetenidos) + ", " +
            "     total_impuestos_trasladados = " + DAUtileriasSQL.CadenaParaSQL(TotalImpuestosTrasladados) + ", " +
            "     total_otros_impuestos_retenidos   = " + DAUtileriasSQL.NumeroParaSQL(TotalOtrosImpuestosRetenidos) + ", " +
            "     total_otros_impuestos_trasladados = " + DAUtileriasSQL.NumeroParaSQL(TotalOtrosImpuestosTrasladados) + ", " +
            "     id_usr                      = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ", " +
            "     f_m                         = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
            " where " +
            "   id_cfd                      = " + IdParaSQL(IdCFD);
                // An IdCFD that IdParaSQL turns into NULL leaves the WHERE clause as id_cfd =
                // NULL, but Validar has already required the cfd row to exist.
                cnx.ExecuteNonQuery(cmd);

                // Withholding, transfer and other-tax rows are deleted before the lists are re-inserted.
                cmd =
 " delete from " +
            "  cfd_otros_impuestos where " +
            "   id_cfd               = " + IdParaSQL(IdCFD);
                cnx.ExecuteNonQuery(cmd);

                cmd =
 " delete from " +
            "  cfd_impuestos_retenciones where " +
            "   id_cfd               = " + IdParaSQL(IdCFD);
                cnx.ExecuteNonQuery(cmd);

                cmd =
 " delete from " +
            "  cfd_impuestos_traslados where " +
            "   id_cfd               = " + IdParaSQL(IdCFD);
                cnx.ExecuteNonQuery(cmd);

                // Children are inserted from the lists as they are now in memory, so entries
                // removed from a list are gone from the database after commit.
                foreach (CFDImpuestosRetenciones ret in Retenciones)
                {
                    ret.IdCFD = IdCFD;
                    if (!ret.Insertar(cnx))
                    {
                        mensajesSistema.AdicionarMensajes(ret.MensajesSistema);
                        throw new Exception("No se pudo actualizar la información en la tabla Retenciones de Impuestos");
                    }
                }
                foreach (CFDImpuestosTraslados tras in Traslados)
                {
                    tras.IdCFD = IdCFD;
                    if (!tras.Insertar(cnx))
                    {
                        mensajesSistema.AdicionarMensajes(tras.MensajesSistema);
                        throw new Exception("No se pudo actualizar la información en la tabla Traslados de Impuestos");
                    }
                }
                foreach (CFDOtrosImpuestos otros in OtrosImpuestos)
                {
                    otros.IdCFD = IdCFD;
                    if (!otros.Insertar(cnx))
                    {
                        mensajesSistema.AdicionarMensajes(otros.MensajesSistema);
                        throw new Exception("No se pudo actualizar la informacion en la tabla Otros Impuestos");
                    }
                }
                if (tengoTransaccion)
                {
                    cnx.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                if (tengoTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Child rows are deleted before the summary row, which is the order needed if the child
        /// tables reference cfd_impuestos. Other-tax rows are deleted here too.
        /// </summary>
        public Boolean Borrar(DAConexion cnx)
        {
            String cmd;
            Boolean tengoTransaccion = false;

            // Borrar also runs the full Validar, so unparseable totals are normalized and a
            // negative transferred total blocks the delete.
            if (!Validar(cnx, TipoAfectacionBD.Borra))
            {
                return false;
            }
            try
            {
                tengoTransaccion = cnx.BeginTransaction();
                cmd =
 " delete from " +
            "  cfd_impuestos_retenciones where " +
            "   id_cfd               = " + IdParaSQL(IdCFD);
                cnx.ExecuteNonQuery(cmd);

                cmd =
 " delete from " +
            "  cfd_impuestos_traslados where " +
            "   id_cfd               = " + IdParaSQL(IdCFD);
                cnx.ExecuteNonQuery(cmd);
                cmd =
 " delete from " +
            "  cfd_otros_impuestos where " +
            "   id_cfd               = " + IdParaSQL(IdCFD);
                cnx.ExecuteNonQuery(cmd);
                cmd =
 " delete from " +
            "  cfd_impuestos where " +
            "   id_cfd               = " + IdParaSQL(IdCFD);
                cnx.ExecuteNonQuery(cmd);

                if (tengoTransaccion)
                {
                    cnx.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                if (tengoTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads the summary row and its three child lists for IdCFD. When no row matches it still
        /// returns true, with Retenciones emptied and the other fields left as they were.
        /// </summary>
        public Boolean Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            try
            {
                // Only Retenciones is cleared here; Traslados and OtrosImpuestos keep their old
                // contents when no row is found.
                registro.Retenciones.Clear();
                String cmd =
 " select " +
            "  t1.* from " +
            "   cfd_impuestos t1 with(nolock) " +
            " where " +
            "   id_cfd               = " + IdParaSQL(IdCFD);
                DataTable dt = cnx.CrearDataTable(cmd);
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];

                    // The stored other-tax totals are not read, because those properties are
                    // always recomputed from the OtrosImpuestos list loaded below.
                    registro.IdCFD = dr["id_cfd"].ToString();
                    registro.TotalImpuestosRetenidos = dr["total_impuestos_retenidos"].ToString();
                    registro.TotalImpuestosTrasladados = dr["total_impuestos_trasladados"].ToString();
                    registro.IdUsr = dr["id_usr"].ToString();
                    // A NULL date column makes this cast throw, which ends in the catch with a
                    // false result.
                    registro.FR = (DateTime)dr["f_r"];
                    registro.FM = (DateTime)dr["f_m"];

                    // Each child list is replaced with a new list from its selector, so references
                    // to the previous lists no longer reflect the record.
                    registro.Retenciones = new CFDImpuestosRetencionesSelector().ObtenerLista(cnx, registro.IdCFD);
                    registro.Traslados = new CFDImpuestosTrasladosSelector().ObtenerLista(cnx, registro.IdCFD);
                    registro.OtrosImpuestos = new CFDOtrosImpuestosSelector().ObtenerLista(cnx, registro.IdCFD);
                }
                return true;
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        #endregion
    }
}
