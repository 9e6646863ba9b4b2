/*
 * Keeps the tax summary of one remision together with its three detail lists (retenciones,
 * traslados and otros impuestos), and validates, writes and reads them as a unit. Each public
 * property reads or writes the nested RegistroDatos, which holds every value as a string.
 * Insertar, Modificar and Borrar call Validar first and then run their SQL inside a transaction on
 * the DAConexion. Before calling a detail object's own Insertar, they copy IdRemision onto it.
 * Consultar reloads the header and then replaces the three lists through the detail selectors.
 * Insertar, Modificar, Borrar and Consultar catch errors, record the message in MensajesSistema
 * and return false.
 */
using BrameLix.DAL;
using System;
using System.Collections.Generic;
using System.Data;

namespace BrameLix.BRL
{
    /// <summary>
    /// Summary description for Remisiones_impuestos.
    /// </summary>
    public class RemisionesImpuestos
    {
        /// <summary>
        /// Holds every persisted value, and the properties below are views onto it. The selector
        /// classes can therefore fill an instance through Registro without going through the
        /// setters.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Collects validation and database messages. Validar and Consultar reset it, while
        /// Insertar, Modificar and Borrar append to whatever Validar left.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        /// <summary>
        /// Creates both members up front so no property or method meets a null field; the detail
        /// lists start empty.
        /// </summary>
        public RemisionesImpuestos()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public string IdRemision
        {
            get { return registro.IdRemision; }
            set { registro.IdRemision = value; }
        }

        /// <summary>
        /// Sums Importe over the otros impuestos whose IdTipoImpuesto is 1, parsing each with
        /// decimal.Parse in the current culture. For example, "10.50" and "4.25" give "14.75". With
        /// no type-1 entries the result is 0.0M formatted by ToString, while any entry that fails
        /// to parse, or a null list, makes the whole total "0". It is recomputed on each read and
        /// has no setter, so Insertar and Modificar store whatever the list holds at that moment.
        /// </summary>
        public string TotalOtrosImpuestosTrasladados
        {
            get
            {
                decimal importe = 0.0M;
                try
                {
                    foreach (var regOtroImpuesto in this.OtrosImpuestos)
                    {
                        if (regOtroImpuesto.IdTipoImpuesto == 1)
                        {
                            importe += decimal.Parse(regOtroImpuesto.Importe);
                        }
                    }
                }
                catch
                {
                    return "0";
                }
                return importe.ToString();
            }
        }
        /// <summary>
        /// Same walk as the traslados total, but for IdTipoImpuesto 2, and each importe is rounded
        /// to two decimals with Math.Round before it is added. For example, "3.456" and "1.2" give
        /// 3.46 + 1.2 = "4.66". A parse failure anywhere returns "0" rather than a partial sum.
        /// </summary>
        public string TotalOtrosImpuestosRetenidos
        {
            get
            {
                decimal iporte = 0;
                try
                {

                    foreach (var regOtroImpuesto in this.OtrosImpuestos)
                    {
                        if (regOtroImpuesto.IdTipoImpuesto == 2)
                        {
                            iporte += Math.Round(decimal.Parse(regOtroImpuesto.Importe), 2);
                        }
                    }
                }
                catch
                {
                    return "0";
                }
                return iporte.ToString();
            }
        }

        /// <summary>
        /// The list object is shared with registro. Consultar replaces it with a new list, so
        /// references taken before a Consultar call no longer follow this instance.
        /// </summary>
        public List<RemisionesOtrosImpuestos> OtrosImpuestos
        {
            get { return registro.OtrosImpuestos; }
            set { registro.OtrosImpuestos = value; }
        }

        /// <summary>
        /// Stored as text. Validar resets it to "0" when it does not parse as a decimal, and
        /// rejects it when it is negative.
        /// </summary>
        public string TotalImpuestosRetenidos
        {
            get { return registro.TotalImpuestosRetenidos; }
            set { registro.TotalImpuestosRetenidos = value; }
        }

        /// <summary>
        /// Stored as text. Validar rejects it when it is negative or does not parse as a decimal.
        /// </summary>
        public string TotalImpuestosTrasladados
        {
            get { return registro.TotalImpuestosTrasladados; }
            set { registro.TotalImpuestosTrasladados = value; }
        }



        /// <summary>
        /// Insertar and Modificar copy this IdRemision onto each entry and insert it; Consultar
        /// loads the list from RemisionesImpuestosRetencionesSelector.
        /// </summary>
        public List<RemisionesImpuestosRetenciones> Retenciones
        {
            get { return registro.Retenciones; }
            set { registro.Retenciones = value; }
        }

        /// <summary>
        /// Handled like Retenciones, but loaded through RemisionesImpuestosTrasladosSelector.
        /// </summary>
        public List<RemisionesImpuestosTraslados> Traslados
        {
            get { return registro.Traslados; }
            set { registro.Traslados = value; }
        }

        /// <summary>
        /// Read-only here; it is filled by Consultar or by the selector through Registro. Insertar
        /// and Modificar write cnx.IdUsuario to the database instead of this value.
        /// </summary>
        public string IdUsr
        {
            get { return registro.IdUsr; }
        }

        /// <summary>
        /// Starts as DateTime.Now from RegistroDatos and is replaced by f_r when the header is
        /// read. Insertar stores the current time rather than this value.
        /// </summary>
        public DateTime FR
        {
            get { return registro.FR; }
        }

        public DateTime FM
        {
            get { return registro.FM; }
        }

        /// <summary>
        /// Lets the selector classes in this assembly fill the record directly, bypassing the
        /// setters and Validar.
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
        /// Clears all values and empties the detail lists, and drops any recorded messages, so the
        /// object can be reused for another remision.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Runs every check instead of stopping at the first failure, so MensajesSistema can end up
        /// with several messages. ok becomes true whenever a check fails, and the method returns
        /// its negation.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            bool ok = false;
            // Validar IdRemision
            try
            {
                // A non-numeric IdRemision makes long.Parse throw, and a missing row is turned
                // into an exception. Both land in the same catch and report the same message.
                if (DAUtileriasSQL.ExisteRegistro(cnx, "remisiones",
                    "id_remision = " + long.Parse(IdRemision)) == false)
                {
                    throw new Exception();
                }
            }
            catch
            { ok = true; mensajesSistema.RegistrarMensaje("IdRemision no existe en la tabla Remisiones"); }

            // Validar TotalImpuestosRetenidos numerico 
            try
            {
                // An unparseable total is not an error here: the catch below overwrites it with
                // "0", so an empty string is stored as zero. Only a negative value is reported.
                if (decimal.Parse(TotalImpuestosRetenidos) < 0)
                {
                    ok = true;
                    mensajesSistema.RegistrarMensaje("TotalImpuestosRetenidos debe ser mayor o igual que cero");
                }
            }
            catch
            {
                TotalImpuestosRetenidos = "0";
            }

            // Validar TotalImpuestosTrasladados 
            try
            {
                // Unlike the retenidos total, a value that does not parse shares the catch with
                // the negative case and is reported. An empty TotalImpuestosTrasladados therefore
                // fails validation.
                if (decimal.Parse(TotalImpuestosTrasladados) < 0)
                {
                    throw new Exception();
                }
            }
            catch
            { ok = true; mensajesSistema.RegistrarMensaje("TotalImpuestosTraslados debe ser mayor o igual que cero"); }

            return !ok;
        }

        /// <summary>
        /// Writes the header row and then every detail row in one transaction. If any detail insert
        /// fails, its messages are copied here and everything written so far is rolled back.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            string cmdSQL;
            bool activarTransaccion = false;

            // A validation failure returns before any transaction is opened, so nothing is
            // written.
            if (Validar(cnx, TipoAfectacionBD.Insertar) == false)
            {
                return false;
            }

            try
            {

                // Activar atransaccion
                activarTransaccion = cnx.BeginTransaction();

                // Actualizar cabezero Remisiones_impuestos
                cmdSQL = " insert into remisiones_impuestos (" +
                    "            id_remision," +
                    "            total_impuestos_retenidos," +
                    "            total_impuestos_trasladados," +
                    "            total_otros_impuestos_retenidos, " +
                    "            total_otros_impuestos_trasladados, " +
                    "            id_usr," +
                    "            f_r," +
                    "            f_m)" +
                    " values(" +
                    DAUtileriasSQL.NumeroParaSQL(IdRemision) + "," +
                    DAUtileriasSQL.NumeroParaSQL(TotalImpuestosRetenidos) + "," +
                    DAUtileriasSQL.NumeroParaSQL(TotalImpuestosTrasladados) + "," +
                    DAUtileriasSQL.NumeroParaSQL(TotalOtrosImpuestosRetenidos) + "," +
                    DAUtileriasSQL.NumeroParaSQL(TotalOtrosImpuestosTrasladados) + "," +
                    DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                    DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                    DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
                // The header row is written before any detail row. Its two otros impuestos totals
                // are computed from OtrosImpuestos at this moment, and f_r and f_m both receive
                // the current time.
                cnx.ExecuteNonQuery(cmdSQL);
                // Actualizar detalle retenciones de impuestos
                foreach (RemisionesImpuestosRetenciones registroRetencion in Retenciones)
                {
                    // Overwrites the detail's own IdRemision, so every detail row is stored under
                    // this header whatever the caller set on it.
                    registroRetencion.IdRemision = IdRemision;
                    // The detail's Insertar runs its own Validar and its own BeginTransaction,
                    // commit and rollback on the same connection.
                    if (registroRetencion.Insertar(cnx) == false)
                    {
                        // The detail's messages are copied before throwing, so the caller sees why
                        // it failed as well as the generic text added in the catch.
                        this.mensajesSistema.AdicionarMensajes(registroRetencion.MensajesSistema);
                        throw new Exception
                            ("No se pudo actualizar la información en la tabla Retenciones de Impuestos");
                    }
                }
                // Actualizar detalle traslados de  impuestos
                foreach (RemisionesImpuestosTraslados registroTraslado in Traslados)
                {
                    registroTraslado.IdRemision = IdRemision;
                    if (registroTraslado.Insertar(cnx) == false)
                    {
                        this.mensajesSistema.AdicionarMensajes(registroTraslado.MensajesSistema);
                        throw new Exception
                            ("No se pudo actualizar la información en la tabla Traslados de Impuestos");
                    }
                }
                // Actualizar detalle Otros Impuestos
                foreach (RemisionesOtrosImpuestos regOtroImpuesto in OtrosImpuestos)
                {
                    // Otros impuestos get the same IdRemision copy as retenciones and traslados
                    // before being inserted.
                    regOtroImpuesto.IdRemision = IdRemision;
                    if (regOtroImpuesto.Insertar(cnx) == false)
                    {
                        this.mensajesSistema.AdicionarMensajes(regOtroImpuesto.MensajesSistema);
                        throw new Exception("No se pudo actualizar la informacion en la tabla Otros Impuestos");
                    }
                }

                // Terminar transaccion
                if (activarTransaccion)
                {
                    // Commits only when BeginTransaction returned true to this call.
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception e)
            {

                // Rollback follows the same rule as the commit. The exception text is then added
                // after any detail messages already copied.
                if (activarTransaccion)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Replaces the stored data for the remision in one transaction. It updates the header,
        /// deletes every existing detail row in all three tables, and inserts the current lists
        /// again. Detail rows left out of the lists are gone after a successful call.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            string cmdSQL;
            bool activarTransaccion = false;

            if (Validar(cnx, TipoAfectacionBD.Modificar) == false)
            {
                return false;
            }

            try
            {

                // Activar atransaccion
                activarTransaccion = cnx.BeginTransaction();

                // Actualizar cabezero Remisiones_impuestos
                cmdSQL = " update   remisiones_impuestos set     " +
                    "      total_impuestos_retenidos   = " + DAUtileriasSQL.NumeroParaSQL(TotalImpuestosRetenidos) + "," +
                    "      total_impuestos_trasladados = " + DAUtileriasSQL.CadenaParaSQL(TotalImpuestosTrasladados) + "," +
                    "      total_otros_impuestos_retenidos   = " + DAUtileriasSQL.NumeroParaSQL(TotalOtrosImpuestosRetenidos) + "," +
                    "      total_otros_impuestos_trasladados = " + DAUtileriasSQL.NumeroParaSQL(TotalOtrosImpuestosTrasladados) + "," +
                    "      id_usr                      = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                    "      f_m                         = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                    " where    id_remision                 = " + IdRemision;
                // The where clause uses IdRemision as given. Validar has already required it to
                // parse as a long and to exist in remisiones.
                cnx.ExecuteNonQuery(cmdSQL);

                // Borrar Retenciones anteriores
                cmdSQL = " delete from   remisiones_impuestos_retenidos" +
                    " where  id_remision               = " + IdRemision;
                cnx.ExecuteNonQuery(cmdSQL);
                // Borrar Traslados anteriores
                cmdSQL = " delete from   remisiones_impuestos_traslados" +
                    " where  id_remision              = " + IdRemision;
                cnx.ExecuteNonQuery(cmdSQL);

                // Borrar  Otros Impuestos anteriores
                cmdSQL = " delete from   remisiones_otros_impuestos" +
                                    " where  id_remision              = " + IdRemision;
                // All three detail tables are emptied for this remision before reinsertion, so the
                // rows written below are the only ones left.
                cnx.ExecuteNonQuery(cmdSQL);


                // Actualizar detalle retenciones de impuestos
                foreach (RemisionesImpuestosRetenciones registroRetencion in Retenciones)
                {
                    registroRetencion.IdRemision = IdRemision;
                    if (registroRetencion.Insertar(cnx) == false)
                    {
                        this.mensajesSistema.AdicionarMensajes(registroRetencion.MensajesSistema);
                        // Unlike Insertar, the thrown text also carries the last detail message,
                        // obtained through UltimoMensaje.
                        throw new Exception
                            ("No se pudo actualizar la información en la tabla Retenciones de Impuestos: " + this.mensajesSistema.UltimoMensaje());
                    }
                }
                // Actualizar detalle traslados de  impuestos
                foreach (RemisionesImpuestosTraslados registroTraslado in Traslados)
                {
                    registroTraslado.IdRemision = IdRemision;
                    if (registroTraslado.Insertar(cnx) == false)
                    {
                        this.mensajesSistema.AdicionarMensajes(registroTraslado.MensajesSistema);
                        throw new Exception
                            ("No se pudo actualizar la información en la tabla Traslados de Impuestos: " + this.mensajesSistema.UltimoMensaje());
                    }
                }
                // Actualizar Detalle Otos Impuestos
                foreach (RemisionesOtrosImpuestos regOtroImpuesto in OtrosImpuestos)
                {
                    // Otros impuestos are reinserted last. When this call opened the transaction,
                    // a failure here also rolls back the header update and the deletes above.
                    regOtroImpuesto.IdRemision = IdRemision;
                    if (regOtroImpuesto.Insertar(cnx) == false)
                    {
                        this.mensajesSistema.AdicionarMensajes(regOtroImpuesto.MensajesSistema);
                        throw new Exception("No se pudo actualizar la informacion en la tabla Otros Impuestos");
                    }
                }
                // Terminar transaccion
                if (activarTransaccion)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception e)
            {
                if (activarTransaccion)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Deletes the three detail tables for the remision and then the header, in one
        /// transaction. Validar still runs first, so a remision missing from remisiones, or a
        /// negative or unparseable TotalImpuestosTrasladados, blocks the delete.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {
            string cmdSQL;
            bool activarTransaccion = false;

            if (Validar(cnx, TipoAfectacionBD.Borrar) == false)
            {
                return false;
            }

            try
            {
                // Activar transaccion
                activarTransaccion = cnx.BeginTransaction();

                // Borrar Retenciones 
                cmdSQL = " delete from   remisiones_impuestos_retenidos" +
                    " where  id_remision               = " + IdRemision;
                cnx.ExecuteNonQuery(cmdSQL);
                // Borrar Traslados
                cmdSQL = " delete from   remisiones_impuestos_traslados" +
                    " where  id_remision              = " + IdRemision;
                cnx.ExecuteNonQuery(cmdSQL);
                // Borrar Otros Impuestos
                cmdSQL = " delete from   remisiones_otros_impuestos" +
                    " where  id_remision              = " + IdRemision;
                cnx.ExecuteNonQuery(cmdSQL);

                // Borrar Cabezero
                cmdSQL = " delete from   remisiones_impuestos" +
                     " where  id_remision              = " + IdRemision;
                // The header row is removed last, after all of its detail rows.
                cnx.ExecuteNonQuery(cmdSQL);


                // Terminar transaccion
                if (activarTransaccion)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception e)
            {
                if (activarTransaccion)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Reloads the header and its three detail lists by IdRemision. If no header row exists, it
        /// returns true and leaves the current values in place, except Retenciones, which is
        /// cleared first.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            DataRow dr;
            string cmdSQL;
            DataTable dt;
            mensajesSistema.Inicializar();

            try
            {
                registro.Retenciones.Clear();

                // Consultar cabezero Remisiones_impuestos
                cmdSQL = " select   t1.* from     remisiones_impuestos t1 with(nolock) " +
                    " where    id_remision          = " + long.Parse(IdRemision);
                // long.Parse throws on a non-numeric IdRemision, and the catch turns that into a
                // message and false.
                dt = cnx.CrearDataTable(cmdSQL);
                if (dt.Rows.Count > 0)
                {
                    // Only the first returned row is used.
                    dr = dt.Rows[0];
                    registro.IdRemision = dr["id_remision"].ToString();
                    registro.TotalImpuestosRetenidos = dr["total_impuestos_retenidos"].ToString();
                    registro.TotalImpuestosTrasladados = dr["total_impuestos_trasladados"].ToString();
                    registro.TotalOtrosImpuestosRetenidos = dr["total_otros_impuestos_retenidos"].ToString();
                    registro.TotalOtrosImpuestosTrasladados = dr["total_otros_impuestos_trasladados"].ToString();
                    registro.IdUsr = dr["id_usr"].ToString();
                    // The cast throws if f_r or f_m is null in the database. The load then ends
                    // with false, after the header fields above were already overwritten.
                    registro.FR = (DateTime)dr["f_r"];
                    registro.FM = (DateTime)dr["f_m"];

                    // Consultar detalle de Retenciones de Impuestos
                    registro.Retenciones = new RemisionesImpuestosRetencionesSelector().
                        ObtenerLista(cnx, registro.IdRemision);
                    // Consultar detalle de Traslados de Impuestos
                    registro.Traslados = new RemisionesImpuestosTrasladosSelector().
                        ObtenerLista(cnx, registro.IdRemision);
                    // Each detail list is replaced by a new list from its selector rather than
                    // filled in place.
                    registro.OtrosImpuestos = new RemisionesOtrosImpuestosSelector().ObtenerLista(cnx, registro.IdRemision);


                }

                return true;
            }
            catch (Exception e)
            {
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Plain field bag behind the class. Amounts are kept as strings and are parsed only in
        /// Validar and in the computed totals.
        /// </summary>
        public class RegistroDatos
        {
            public string IdRemision;
            public string TotalImpuestosRetenidos;
            public string TotalImpuestosTrasladados;
            /// <summary>
            /// Filled by Consultar from the header row. The public TotalOtrosImpuestos properties
            /// do not read these fields; they recompute from OtrosImpuestos.
            /// </summary>
            public string TotalOtrosImpuestosRetenidos;
            public string TotalOtrosImpuestosTrasladados;

            public List<RemisionesImpuestosRetenciones> Retenciones;
            public List<RemisionesImpuestosTraslados> Traslados;
            public List<RemisionesOtrosImpuestos> OtrosImpuestos;
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;

            /// <summary>
            /// The lists must exist before Inicializar runs, because Inicializar calls Clear on
            /// them.
            /// </summary>
            public RegistroDatos()
            {
                Retenciones = new List<RemisionesImpuestosRetenciones>();
                Traslados = new List<RemisionesImpuestosTraslados>();
                OtrosImpuestos = new List<RemisionesOtrosImpuestos>();
                Inicializar();
            }

            /// <summary>
            /// Empties the lists in place instead of replacing them, so list references held by
            /// callers are emptied too. Both dates go back to the current time.
            /// </summary>
            public void Inicializar()
            {
                IdRemision = "";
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
    }
}
