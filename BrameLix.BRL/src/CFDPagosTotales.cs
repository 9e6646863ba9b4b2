/*
 * Keeps the payment totals for one generated document as strings and writes them to table
 * cfd_pagos_totales. Insertar adds one row and Modificar rewrites the row keyed by
 * Id_cfd_generado. Each method opens a transaction through the caller's DAConexion, runs one SQL
 * statement built from the current property values, and commits; on an exception it rolls back,
 * stores the exception text in mensajesSistema and returns false. Callers set the properties
 * first, then call one of the two methods with an open connection.
 */
using System;
using System.Data.SqlClient;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CFDPagosTotales
    {
        /// <summary>
        /// Backing store for every property. Its fields default to "0" instead of empty strings, so
        /// an unset total is written as a number.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Collects the text of exceptions caught by Insertar and Modificar. Inicializar clears it
        /// along with the record.
        /// </summary>
        private DAMensajesSistema mensajesSistema;
        public CFDPagosTotales()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }
        public String Id_cfd_generado
        {
            get { return registro.Id_cfd_generado; }
            set { registro.Id_cfd_generado = value; }
        }
        public String TotalRetencionesIVA
        {
            get { return registro.TotalRetencionesIVA; }
            set { registro.TotalRetencionesIVA = value; }
        }
        public String TotalRetencionesISR
        {
            get { return registro.TotalRetencionesISR; }
            set { registro.TotalRetencionesISR = value; }
        }
        public String TotalRetencionesIEPS
        {
            get { return registro.TotalRetencionesIEPS; }
            set { registro.TotalRetencionesIEPS = value; }
        }
        public String TotalTrasladosBaseIVA16
        {
            get { return registro.TotalTrasladosBaseIVA16; }
            set { registro.TotalTrasladosBaseIVA16 = value; }
        }
        /// <summary>
        /// The property name says Traslado, but the SQL writes it to column
        /// TotalTrasladosImpuestoIVA16. The 8 and 0 rate variants below follow the same pattern, so
        /// renaming a property does not rename its column.
        /// </summary>
        public String TotalTrasladoImpuestoIVA16
        {
            get { return registro.TotalTrasladoImpuestoIVA16; }
            set { registro.TotalTrasladoImpuestoIVA16 = value; }
        }
        public String TotalTrasladosBaseIVA8
        {
            get { return registro.TotalTrasladosBaseIVA8; }
            set { registro.TotalTrasladosBaseIVA8 = value; }
        }
        public String TotalTrasladoImpuestoIVA8
        {
            get { return registro.TotalTrasladoImpuestoIVA8; }
            set { registro.TotalTrasladoImpuestoIVA8 = value; }
        }
        public String TotalTrasladosBaseIVA0
        {
            get { return registro.TotalTrasladosBaseIVA0; }
            set { registro.TotalTrasladosBaseIVA0 = value; }
        }
        public String TotalTrasladoImpuestoIVA0
        {
            get { return registro.TotalTrasladoImpuestoIVA0; }
            set { registro.TotalTrasladoImpuestoIVA0 = value; }
        }
        public String TotalTrasladosBaseIVAExento
        {
            get { return registro.TotalTrasladosBaseIVAExento; }
            set { registro.TotalTrasladosBaseIVAExento = value; }
        }
        public String MontoTotalPagos
        {
            get { return registro.MontoTotalPagos; }
            set { registro.MontoTotalPagos = value; }
        }
        /// <summary>
        /// Resets every total to "0" and clears the messages, so a reused instance neither carries
        /// old amounts nor keeps errors from a previous call.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }
        public Boolean Validar(DAConexion cnx)
        {
            Boolean errores = false;
            return !errores;
        }
        /// <summary>
        /// Returns true once the insert has run and, if this call opened the transaction, been
        /// committed. Returns false after logging the message of any exception.
        /// </summary>
        public Boolean Insertar(DAConexion cnx)
        {
            String sql;
            // Stays false until BeginTransaction succeeds. If BeginTransaction throws, the catch
            // block therefore skips RollbackTransaction.
            Boolean lTransaccion = false;
            if (!Validar(cnx)) return false;
            try
            {
                lTransaccion = cnx.BeginTransaction();
                // Lists the columns and values in the same order. Adding a total means adding it
                // at matching positions in both lists. Every value, including the key, goes
                // through NumeroParaSQL, so each one is treated as a number.
                sql =
                " insert into cfd_pagos_totales" +
                " (" +
                "  id_cfd_generado," +
                "  TotalRetencionesIVA," +
                "  TotalRetencionesISR," +
                "  TotalRetencionesIEPS," +
                "  TotalTrasladosBaseIVA16," +
                "  TotalTrasladosImpuestoIVA16," +
                "  TotalTrasladosBaseIVA8," +
                "  TotalTrasladosImpuestoIVA8," +
                "  TotalTrasladosBaseIVA0," +
                "  TotalTrasladosImpuestoIVA0," +
                "  TotalTrasladosBaseIVAExento," +
                "  MontoTotalPagos" +
                ") values (" +
                "          " + DAUtileriasSQL.NumeroParaSQL(Id_cfd_generado) + "," +
                "          " + DAUtileriasSQL.NumeroParaSQL(TotalRetencionesIVA) + "," +
                "          " + DAUtileriasSQL.NumeroParaSQL(TotalRetencionesISR) + "," +
                "          " + DAUtileriasSQL.NumeroParaSQL(TotalRetencionesIEPS) + "," +
                "          " + DAUtileriasSQL.NumeroParaSQL(TotalTrasladosBaseIVA16) + "," +
                "          " + DAUtileriasSQL.NumeroParaSQL(TotalTrasladoImpuestoIVA16) + "," +
                "          " + DAUtileriasSQL.NumeroParaSQL(TotalTrasladosBaseIVA8) + "," +
                "          " + DAUtileriasSQL.NumeroParaSQL(TotalTrasladoImpuestoIVA8) + "," +
                "          " + DAUtileriasSQL.NumeroParaSQL(TotalTrasladosBaseIVA0) + "," +
                "          " + DAUtileriasSQL.NumeroParaSQL(TotalTrasladoImpuestoIVA0) + "," +
                "          " + DAUtileriasSQL.NumeroParaSQL(TotalTrasladosBaseIVAExento) + "," +
                "          " + DAUtileriasSQL.NumeroParaSQL(MontoTotalPagos) + ")" +
                " ";
                cnx.ExecuteNonQuery(sql);
                // Commit happens only when BeginTransaction returned true. When it returned false,
                // this method neither commits nor rolls back.
                if (lTransaccion) cnx.CommitTransaction();
                return true;
            }
            catch (Exception e)
            {
                // Uses the same flag as the commit, so only a transaction that this call began is
                // rolled back here.
                if (lTransaccion) cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(e.Message.ToString());
                return false;
            }
        }
        /// <summary>
        /// Overwrites all eleven totals of the row whose id_cfd_generado equals Id_cfd_generado;
        /// the key itself is never changed. If no row matches, the statement affects nothing and
        /// the method still returns true.
        /// </summary>
        public Boolean Modificar(DAConexion cnx)
        {
            String sql;
            Boolean lTransaccion = false;
            if (!Validar(cnx)) return false;
            try
            {
                lTransaccion = cnx.BeginTransaction();
                // The SET list has to name the same columns as the insert. Each property maps to
                // the column of the same position in Insertar.
                sql =
                    " update" +
                    "  cfd_pagos_totales set" +
                    "  TotalRetencionesIVA    = " + DAUtileriasSQL.NumeroParaSQL(TotalRetencionesIVA) + "," +
                    "           TotalRetencionesISR          = " + DAUtileriasSQL.NumeroParaSQL(TotalRetencionesISR) + "," +
                    "           TotalRetencionesIEPS        = " + DAUtileriasSQL.NumeroParaSQL(TotalRetencionesIEPS) + "," +
                    "           TotalTrasladosBaseIVA16      = " + DAUtileriasSQL.NumeroParaSQL(TotalTrasladosBaseIVA16) + "," +
                    "           TotalTrasladosImpuestoIVA16         = " + DAUtileriasSQL.NumeroParaSQL(TotalTrasladoImpuestoIVA16) + "," +
                    "           TotalTrasladosBaseIVA8     = " + DAUtileriasSQL.NumeroParaSQL(TotalTrasladosBaseIVA8) + "," +
                    "           TotalTrasladosImpuestoIVA8      = " + DAUtileriasSQL.NumeroParaSQL(TotalTrasladoImpuestoIVA8) + "," +
                    "           TotalTrasladosBaseIVA0           = " + DAUtileriasSQL.NumeroParaSQL(TotalTrasladosBaseIVA0) + "," +
                    "           TotalTrasladosImpuestoIVA0                    = " + DAUtileriasSQL.NumeroParaSQL(TotalTrasladoImpuestoIVA0) + "," +
                    "           TotalTrasladosBaseIVAExento        = " + DAUtileriasSQL.NumeroParaSQL(TotalTrasladosBaseIVAExento) + "," +
                    "           MontoTotalPagos         = " + DAUtileriasSQL.NumeroParaSQL(MontoTotalPagos) +
                    "  where" +
                    "  id_cfd_generado                 = " + DAUtileriasSQL.NumeroParaSQL(Id_cfd_generado);
                cnx.ExecuteNonQuery(sql);
                if (lTransaccion) cnx.CommitTransaction();
                return true;
            }
            catch (Exception e)
            {
                // Follows the same rule as Insertar: rollback only when this call began the
                // transaction, and the exception text is kept in mensajesSistema.
                if (lTransaccion) cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Public fields with no checks. The constructor runs Inicializar so that every total
        /// starts as "0".
        /// </summary>
        public class RegistroDatos
        {
            public String Id_cfd_generado;
            public String TotalRetencionesIVA;
            public String TotalRetencionesISR;
            public String TotalRetencionesIEPS;
            public String TotalTrasladosBaseIVA16;
            public String TotalTrasladoImpuestoIVA16;
            public String TotalTrasladosBaseIVA8;
            public String TotalTrasladoImpuestoIVA8;
            public String TotalTrasladosBaseIVA0;
            public String TotalTrasladoImpuestoIVA0;
            public String TotalTrasladosBaseIVAExento;
            public String MontoTotalPagos;

            public RegistroDatos()
            {
                Inicializar();
            }
            public void Inicializar()
            {
                // The key also defaults to "0". Calling Modificar without setting it updates the
                // row whose id_cfd_generado is 0, if such a row exists.
                Id_cfd_generado = "0";
                TotalRetencionesIVA = "0";
                TotalRetencionesISR = "0";
                TotalRetencionesIEPS = "0";
                TotalTrasladosBaseIVA16 = "0";
                TotalTrasladoImpuestoIVA16 = "0";
                TotalTrasladosBaseIVA8 = "0";
                TotalTrasladoImpuestoIVA8 = "0";
                TotalTrasladosBaseIVA0 = "0";
                TotalTrasladoImpuestoIVA0 = "0";
                TotalTrasladosBaseIVAExento = "0";
                MontoTotalPagos = "0";
            }
        }
    }
}
