/*
 * Represents one retención row of a remision in remisiones_impuestos_retenidos. It validates,
 * inserts, updates, deletes or reads that row by the pair IdRemision and IdRegistroRetencion.
 * Values live as strings in the nested RegistroDatos and are reached through the public
 * properties. Insertar, Modificar and Borrar run Validar first, then execute one statement through
 * cnx.DbCommand, committing only when their own BeginTransaction call returned true.
 * RemisionesImpuestos calls Insertar for each entry of its Retenciones list, and the retenciones
 * selector builds instances by filling Registro directly.
 */
using System;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    /// <summary>
    /// Summary description for Remisiones_impuestos_retenciones.
    /// </summary>
    public class RemisionesImpuestosRetenciones
    {
        private RegistroDatos registro;
        /// <summary>
        /// Holds messages from Validar and from failed statements. RemisionesImpuestos copies them
        /// when an insert here fails.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        public RemisionesImpuestosRetenciones()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public string IdRemision
        {
            get { return registro.IdRemision; }
            set { registro.IdRemision = value; }
        }

        public string IdRegistroRetencion
        {
            get { return registro.IdRegistroRetencion; }
            set { registro.IdRegistroRetencion = value; }
        }

        public string IdRegistroConcepto
        {
            get { return registro.idRegistroConcepto; }
            set { registro.idRegistroConcepto = value; }
        }


        public string Impuesto
        {
            get { return registro.Impuesto; }
            set { registro.Impuesto = value; }
        }

        public string Tasa
        {
            get { return registro.Tasa; }
            set { registro.Tasa = value; }
        }

        public string Importe
        {
            get { return registro.Importe; }
            set { registro.Importe = value; }
        }

        /// <summary>
        /// Setters are internal. Consultar loads the stored value, while inserts and updates take
        /// the user from cnx.IdUsuario.
        /// </summary>
        public string IdUsr
        {
            get { return registro.IdUsr; }
            internal set { registro.IdUsr = value; }
        }

        public DateTime FR
        {
            get { return registro.FR; }
            internal set { registro.FR = value; }
        }

        public DateTime FM
        {
            get { return registro.FM; }
            internal set { registro.FM = value; }
        }

        internal RegistroDatos Registro
        {
            get { return registro; }
        }

        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Checks every rule and collects all failures; ok becomes true on any failure and its
        /// negation is returned. The method may also change the object: on insert it can assign
        /// IdRegistroRetencion, and it turns a blank Tasa or Importe into "0".
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            bool ok = false;
            // Validar IdRemision existente en la tabla remisiones
            try
            {
                // A non-numeric IdRemision throws in long.Parse and shares the catch with a
                // missing row, giving one message.
                if (DAUtileriasSQL.ExisteRegistro(cnx, "remisiones",
                    "id_remision = " + long.Parse(IdRemision)) == false)
                {
                    throw new Exception();
                }
            }
            catch
            { ok = true; mensajesSistema.RegistrarMensaje("IdRemision no existe en la tabla Remisiones"); }

            // Validar IdRegistroRetencion numerico
            try
            {
                // Only the parse matters and the parsed value is discarded. An empty or
                // non-numeric id reaches the catch.
                int.Parse(IdRegistroRetencion);
            }
            catch
            {
                // On insert a missing id is not an error: the next id_registro_retencion is
                // requested from DAUtileriasSQL.ObtenerSiguienteId with a filter on this
                // id_remision. If IdRemision itself does not parse, no id is assigned, and the
                // first check has already recorded the failure.
                if (tipoAfectacionBD == TipoAfectacionBD.Insertar)
                {
                    long idRemisionNumero;
                    if (long.TryParse(IdRemision, out idRemisionNumero))
                    {
                        IdRegistroRetencion =
                            DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_registro_retencion", "remisiones_impuestos_retenidos",
                            "id_remision       = " + idRemisionNumero).ToString();
                    }
                }
                else
                {
                    // Modificar and Borrar need an existing numeric id to address the row.
                    ok = true;
                    mensajesSistema.RegistrarMensaje("IdRegistroRetencion debe ser numérico");
                }
            }

            // Validar Impuesto existente y la validacion depende de TipoAfectacionBD
            if (tipoAfectacionBD == TipoAfectacionBD.Insertar || tipoAfectacionBD == TipoAfectacionBD.Modificar)
            {
                // Impuesto, Tasa and Importe are checked only for insert and update; Borrar skips
                // them. A blank or all-space Impuesto is rejected.
                if (DAUtileriasSIS.ObjectToString(Impuesto).Trim() == "")
                {
                    ok = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Concepto de Impuesto");
                }

                // Validar Tasa numerica mayor que cero
                try
                {
                    // A null or blank Tasa becomes "0" and passes. Otherwise double.Parse must
                    // succeed and give zero or more, so "16" and "0" pass while "-1" or "abc"
                    // record the message.
                    if ((Tasa ?? "").Trim() == String.Empty)
                    {
                        Tasa = "0";
                    }
                    else
                        if (double.Parse(Tasa) < 0)
                    {
                        throw new Exception();
                    }

                }
                catch
                { ok = true; mensajesSistema.RegistrarMensaje("La Tasa debe ser numérico mayor que cero"); }



                // Validar Importe  numerico mayor que cero 
                try
                {
                    // Importe follows the same rule as Tasa: a blank value becomes "0", and a
                    // negative or non-numeric value fails.
                    if ((Importe ?? "").Trim() == String.Empty)
                    {
                        Importe = "0";
                    }
                    else
                       if (double.Parse(Importe) < 0)
                    {
                        throw new Exception();
                    }
                }
                catch
                { ok = true; mensajesSistema.RegistrarMensaje("El Importe debe ser numérico mayor que cero"); }

            }







            return !ok;
        }

        /// <summary>
        /// Inserts one row, including any id that Validar assigned, after validating it as an
        /// insert.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            string cmdSQL;
            bool activarTransaccion = false;

            if (Validar(cnx, TipoAfectacionBD.Insertar) == false)
            {
                return false;
            }

            try
            {

                // Activar atransaccion
                activarTransaccion = cnx.BeginTransaction();

                // Actualizar registro
                cmdSQL = " insert into remisiones_impuestos_retenidos (" +
                        "            id_remision," +
                        "            id_registro_retencion," +
                    "\t\t\t  id_registro_concepto," +
                    "            impuesto," +
                        "            tasa," +
                        "            importe," +
                        "            id_usr," +
                        "            f_r," +
                        "            f_m)" +
                        " values(" +
                        DAUtileriasSQL.NumeroParaSQL(IdRemision) + "," +
                        DAUtileriasSQL.NumeroParaSQL(IdRegistroRetencion) + "," +
                        DAUtileriasSQL.NumeroParaSQL(IdRegistroConcepto) + "," +
                        DAUtileriasSQL.CadenaParaSQL(Impuesto) + "," +
                        DAUtileriasSQL.NumeroParaSQL(Tasa) + "," +
                        DAUtileriasSQL.NumeroParaSQL(Importe) + "," +
                        DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                        DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                        DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

                // Sets the text on cnx.DbCommand and executes it directly instead of going through
                // cnx.ExecuteNonQuery.
                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();

                // Terminar transaccion
                if (activarTransaccion)
                {
                    // When RemisionesImpuestos calls this inside its own transaction, commit and
                    // rollback here depend on what BeginTransaction returned to this call.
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
        /// Updates impuesto, tasa, importe, the user and f_m of the row matching both ids;
        /// id_registro_concepto and f_r keep their stored values. The ExecuteNonQuery result is
        /// ignored, so a key that matches no row still returns true.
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

                // Actualizar Remisiones_impuestos_Retenciones
                cmdSQL = " update   remisiones_impuestos_retenidos " +
                        " set      impuesto              = " + DAUtileriasSQL.CadenaParaSQL(Impuesto) + "," +
                        "          tasa                  = " + DAUtileriasSQL.NumeroParaSQL(Tasa) + "," +
                        "          importe               = " + DAUtileriasSQL.NumeroParaSQL(Importe) + "," +
                        "          id_usr                = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                        "          f_m                   = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                        " where    id_remision           = " + DAUtileriasSQL.NumeroParaSQL(IdRemision) +
                        " and          id_registro_retencion = " + DAUtileriasSQL.NumeroParaSQL(IdRegistroRetencion);

                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();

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
        /// Removes the row addressed by both ids. For a delete, Validar checks only that the
        /// remision exists and that IdRegistroRetencion is numeric.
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

                // Borrar registro
                cmdSQL = " delete from   remisiones_impuestos_retenidos" +
                         " where  id_remision           = " + DAUtileriasSQL.NumeroParaSQL(IdRemision) +
                         " and        id_registro_retencion = " + DAUtileriasSQL.NumeroParaSQL(IdRegistroRetencion);

                cnx.DbCommand.CommandText = cmdSQL;
                cnx.DbCommand.ExecuteNonQuery();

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
        /// Reads the row for both ids into registro. With no match it still returns true and leaves
        /// the fields unchanged. A null f_r or f_m makes the cast throw, which is recorded and
        /// returns false.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();

            try
            {
                string cmdSQL = " select   t1.* from     remisiones_impuestos_retenidos t1 with(nolock) " +
                                 " where    id_remision                = " + DAUtileriasSQL.NumeroParaSQL(IdRemision) +
                                 " and          id_registro_retencion = " + DAUtileriasSQL.NumeroParaSQL(IdRegistroRetencion);
                System.Data.DataTable dt = cnx.CrearDataTable(cmdSQL);
                // Each matching row overwrites the fields, so if several rows came back the last
                // one wins.
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    registro.IdRemision = dr["id_remision"].ToString();
                    registro.IdRegistroRetencion = dr["id_registro_retencion"].ToString();
                    registro.idRegistroConcepto = dr["id_registro_concepto"].ToString();
                    registro.Impuesto = dr["impuesto"].ToString();
                    registro.Tasa = dr["tasa"].ToString();
                    registro.Importe = dr["importe"].ToString();
                    registro.IdUsr = dr["id_usr"].ToString();
                    registro.FR = (DateTime)dr["f_r"];
                    registro.FM = (DateTime)dr["f_m"];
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
        /// Field bag with every value kept as a string; it is reset to empty strings and the
        /// current time.
        /// </summary>
        public class RegistroDatos
        {
            public string IdRemision;
            public string IdRegistroRetencion;
            public string idRegistroConcepto;
            public string Impuesto;
            public string Tasa;
            public string Importe;
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                IdRemision = "";
                IdRegistroRetencion = "";
                idRegistroConcepto = ""; 
                Impuesto = "";
                Tasa = "";
                Importe = "";
                IdUsr = "";
                FR = DateTime.Now;
                FM = DateTime.Now;
            }
        }
    }
}
