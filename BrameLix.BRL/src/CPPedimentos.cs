/*
 * Holds one customs declaration text with its own id and inserts it as a row of cfd_cp_Pedimentos
 * under a parent merchandise. CPMercancias.Insertar calls Insertar for each item of its
 * MPedimentos list, passing idCP, idMerc and the parent idMercancia. Validar keeps a numeric id
 * or, on an insert, fetches the next id among rows with all three parent keys. Commit or rollback
 * happens only when this method's BeginTransaction returned true, and failures come back as false
 * with the cause recorded in MensajesSistema.
 */
using System;

using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CPPedimentos
    {

        #region Registro de Datos
        /// <summary>
        /// Field store. The constructor calls Inicializar, so both fields start as empty strings,
        /// and the empty id makes Validar generate one on insert.
        /// </summary>
        public class RegistroDatos
        {


            /// <summary>
            /// Key within its parent merchandise. It is kept as text so Validar can see an empty
            /// value and assign one.
            /// </summary>
            public string idMercanciaPedimento;
            public string Pedimento;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                idMercanciaPedimento = "";
                Pedimento = "";
            }
        }
        #endregion

        #region Variables
        private CPPedimentos.RegistroDatos registro;
        /// <summary>
        /// Message log that CPMercancias copies into its own log when this object's insert fails.
        /// </summary>
        private DAL.DAMensajesSistema mensajesSistema;
        #endregion

        public CPPedimentos()
        {
            registro = new CPPedimentos.RegistroDatos();
            mensajesSistema = new BrameLix.DAL.DAMensajesSistema();
        }

        #region Propiedades
        public string idMercanciaPedimento
        {
            get
            {
                return registro.idMercanciaPedimento;
            }
            set
            {
                registro.idMercanciaPedimento = value;
            }
        }

        public string Pedimento
        {
            get
            {
                return registro.Pedimento;
            }
            set
            {
                registro.Pedimento = value;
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
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Returns true when idMercanciaPedimento parses as an Int32 or has just been assigned.
        /// Example: an empty id with Adicion and parent keys "1", "2", "3" asks for the next id_Ped
        /// among rows with id_cp 1, id_merc 2 and id_mercancia 3. With any other operation, a
        /// non-numeric id records a message and returns false.
        /// </summary>
        public bool Validar(DAL.DAConexion cnx, DAL.TipoAfectacionBD tipoAfectacionBD, string idCP, string idMerc, string idMercancia) // clave unica // (cambio Defectos F/2)
        {
            mensajesSistema.Inicializar();
            Boolean error = false;

            // verifica que el idMercanciaPedimento sea numérico
            try
            {
                // The parsed value is discarded. Empty, null, non-digit text or values beyond the
                // Int32 range all throw into the catch.
                Int32.Parse(this.idMercanciaPedimento);
            }
            catch
            {
                //Si es una adición asigna un consecutivo, si no manda un error
                if (tipoAfectacionBD == DAL.TipoAfectacionBD.Adicion)
                {
                    // Writing the generated number back into the field is what lets Insertar use
                    // it as id_Ped.
                    this.idMercanciaPedimento = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_Ped", "cfd_cp_Pedimentos", " id_cp = "
                        + DAUtileriasSQL.NumeroParaSQL(idCP) + " and id_merc = " + DAUtileriasSQL.NumeroParaSQL(idMerc) + " and id_mercancia = " + DAUtileriasSQL.NumeroParaSQL(idMercancia)).ToString();
                }
                else
                {
                    // Outside an insert no key can be generated, so a non-numeric id fails
                    // validation.
                    error = true;
                    mensajesSistema.RegistrarMensaje("idPedimento debe ser numérico"); //(cambio Defectos Q/2)
                }
            }

            if (tipoAfectacionBD == DAL.TipoAfectacionBD.Borrado)
            {
                return !error;
            }
            return !error;
        }

        /// <param name="cnx">instancia de conexion abierta con transaccion si es el caso</param>
        public bool Insertar(DAL.DAConexion cnx, string idCP, string idMerc, string idMercancia) //(cambio Defectos F/2)
        {
            String sqlQuery;
            // When called from CPMercancias.Insertar the connection is the parent's. DAConexion
            // decides what BeginTransaction reports, and only a true result makes this method
            // commit or roll back.
            bool miTransaccion = false;

            // Validar runs first because it may assign the id used in the row. A false return
            // reaches CPMercancias, which then aborts its own insert.
            if (!Validar(cnx, DAL.TipoAfectacionBD.Adicion, idCP, idMerc, idMercancia))
            {
                return false;
            }
            else
            {
                try
                {
                    miTransaccion = cnx.BeginTransaction();

                    // The id assigned by Validar is stored together with the three parent
                    // keys and the declaration text.
                    sqlQuery = " insert into cfd_cp_Pedimentos (" +
                                "              id_cp," +
                                "              id_merc," +
                                "              id_mercancia," +
                                "              id_Ped," +
                                "              Pedimento)" +
                                " values ( " + DAUtileriasSQL.NumeroParaSQL(idCP) + "," +
                                "           " + DAUtileriasSQL.NumeroParaSQL(idMerc) + "," +
                                "           " + DAUtileriasSQL.NumeroParaSQL(idMercancia) + "," +
                                "           " + DAUtileriasSQL.NumeroParaSQL(this.idMercanciaPedimento) + "," +
                                "           " + DAUtileriasSQL.CadenaParaSQL(this.Pedimento) + ")";
                    cnx.ExecuteNonQuery(sqlQuery);

                    if (miTransaccion)
                    {
                        cnx.CommitTransaction();
                    }
                    return true;
                }
                catch (Exception e)
                {
                    // This text is what CPMercancias shows through UltimoMensaje when it aborts.
                    this.mensajesSistema.RegistrarMensaje(e.Message);
                    if (miTransaccion)
                    {
                        // Without a transaction of its own this method leaves cleanup to the
                        // caller, which for CPMercancias is its catch block.
                        cnx.RollbackTransaction();
                    }
                    return false;
                }
            }
        }
        #endregion
    }
}
