/*
 * Holds one transport-part entry, a text value with its own idParte, and inserts it as a row of
 * cfd_cp_ParteTransp. Insertar calls Validar first, which keeps a numeric idParte or, on an
 * insert, fetches the next id among rows with the same id_cp and id_TFigura. It then writes the
 * row on the caller's DAConexion. Commit or rollback happens only when this method's
 * BeginTransaction returned true, and failures are recorded in MensajesSistema with a false
 * return.
 */
using System;

using BrameLix.DAL;


namespace BrameLix.BRL
{
    public class CPPartesTransporte
    {

        #region Registro de Datos
        /// <summary>
        /// Field store. The constructor calls Inicializar, so all three fields start as empty
        /// strings, and an empty idParte makes Validar generate one on insert.
        /// </summary>
        public class RegistroDatos
        {


            public string idParte;
            public string idTipoFiguraPT;
            public string ParteTransporte;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                idParte = "";
                idTipoFiguraPT = "";
                ParteTransporte = "";
            }
        }
        #endregion

        #region Variables
        private CPPartesTransporte.RegistroDatos registro;
        /// <summary>
        /// Message log cleared by each Validar call, so after a false return from Insertar it holds
        /// only that call's messages.
        /// </summary>
        private DAL.DAMensajesSistema mensajesSistema;
        #endregion

        public CPPartesTransporte()
        {
            registro = new CPPartesTransporte.RegistroDatos();
            mensajesSistema = new BrameLix.DAL.DAMensajesSistema();
        }

        #region Propiedades
        public string idParte
        {
            get
            {
                return registro.idParte;
            }
            set
            {
                registro.idParte = value;
            }
        }

        public string idTipoFiguraPT
        {
            get
            {
                return registro.idTipoFiguraPT;
            }
            set
            {
                registro.idTipoFiguraPT = value;
            }
        }

        public string ParteTransporte
        {
            get
            {
                return registro.ParteTransporte;
            }
            set
            {
                registro.ParteTransporte = value;
            }
        }

         public DAL.DAMensajesSistema MensajesSistema
        {
            get
            {
                return mensajesSistema;
            }
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Resets data and messages together before reuse.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Returns true when idParte parses as an Int32 or has just been assigned. Example: an
        /// empty idParte with Adicion receives the next id for the given idCP and idTipoFigura and
        /// passes. With any other operation, "x1" records a message and returns false.
        /// </summary>
        public bool Validar(DAL.DAConexion cnx, DAL.TipoAfectacionBD tipoAfectacionBD, string idCP, string idTipoFigura) // clave unica // (cambio Defectos F/2)
        {
            mensajesSistema.Inicializar();
            Boolean error = false;

            // verifica que el idParte sea numérico
            try
            {
                // The parsed value is discarded. Empty, null, non-digit text or values beyond the
                // Int32 range all throw into the catch.
                Int32.Parse(this.idParte);
            }
            catch
            {
                //Si es una adición asigna un consecutivo, si no manda un error
                if (tipoAfectacionBD == DAL.TipoAfectacionBD.Adicion)
                {
                    // Writing the generated number back into idParte is what lets Insertar use it
                    // in the row.
                    this.idParte = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_ParteTransp", "cfd_cp_ParteTransp", " id_cp = "
                        + DAUtileriasSQL.NumeroParaSQL(idCP) + " and id_TFigura = " + DAUtileriasSQL.NumeroParaSQL(idTipoFigura)).ToString();
                }
                else
                {
                    // Outside an insert no key can be generated, so a non-numeric idParte fails
                    // validation.
                    error = true;
                    mensajesSistema.RegistrarMensaje("idTipoFigura debe ser numérico"); //(cambio Defectos Q/2)
                }
            }

            if (tipoAfectacionBD == DAL.TipoAfectacionBD.Borrado)
            {
                return !error;
            }
            return !error;
        }

        /// <param name="cnx">instancia de conexion abierta con transaccion si es el caso</param>
        public bool Insertar(DAL.DAConexion cnx, string idCP, string idTipoFigura) //(cambio Defectos F/2)
        {
            String sqlQuery;
            // True only when BeginTransaction reported starting a transaction here. Only then does
            // this method commit or roll back, and otherwise the caller finishes the transaction.
            bool miTransaccion = false;

            // Runs before any insert so that idParte is numeric when the SQL is built. A false
            // result skips the transaction entirely.
            if (!Validar(cnx, DAL.TipoAfectacionBD.Adicion, idCP, idTipoFigura))
            {
                return false;
            }
            else
            {
                try
                {
                    miTransaccion = cnx.BeginTransaction();

                    // idParte, assigned by Validar when needed, is written together with idCP and
                    // idTipoFigura.
                    sqlQuery = " insert into cfd_cp_ParteTransp (" +
                                "              id_cp," +
                                "              id_TFigura," +
                                "              id_ParteTransp," +
                                "              parteTransporte)" +
                                " values ( " + DAUtileriasSQL.NumeroParaSQL(idCP) + "," +
                                "           " + DAUtileriasSQL.NumeroParaSQL(idTipoFigura) + "," +
                                "           " + DAUtileriasSQL.NumeroParaSQL(this.idParte) + "," +
                                "           " + DAUtileriasSQL.CadenaParaSQL(this.ParteTransporte) + ")";
                    // This is the only statement this method issues.
                    cnx.ExecuteNonQuery(sqlQuery);

                    if (miTransaccion)
                    {
                        cnx.CommitTransaction();
                    }
                    return true;
                }
                catch (Exception e)
                {
                    // Exception text becomes the message the caller reads after the false return.
                    this.mensajesSistema.RegistrarMensaje(e.Message);
                    if (miTransaccion)
                    {
                        cnx.RollbackTransaction();
                    }
                    return false;
                }
            }
        }
        #endregion
    }
}
