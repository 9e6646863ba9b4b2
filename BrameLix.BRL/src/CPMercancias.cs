/*
 * Keeps the fields of one merchandise record in a nested RegistroDatos, exposes them through
 * pass-through properties, and inserts them as a row of cfd_cp_Mercancia followed by the rows of
 * its three child lists. Insertar first calls Validar, which keeps a numeric idMercancia or, on an
 * insert, asks for the next id among rows with the given idCP and idMerc. That id then keys both
 * the parent row and every child Insertar call. All SQL runs on the caller's DAConexion, and
 * commit or rollback happens only when this method's own BeginTransaction call returned true.
 * Errors raised while inserting are caught, recorded in MensajesSistema and reported as a false
 * return.
 */
using System;
using System.Collections.Generic;

using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CPMercancias
    {
        #region Registro de Datos
        /// <summary>
        /// Field store behind every property. The constructor runs Inicializar, so strings start
        /// empty, numbers start at 0 and the three lists start empty rather than null. Insertar
        /// relies on this when it iterates the lists and when it tests MMaterialPeligroso against
        /// the empty string.
        /// </summary>
        public class RegistroDatos
        {
            /// <summary>
            /// Kept as text so that an empty or non-numeric value can reach Validar, which replaces
            /// it with a generated id when the operation is an insert.
            /// </summary>
            public string idMercancia; // interno
            public string MBienesTransp;
            public string MClaveSTCC;
            public string MDescripcion;
            /// <summary>
            /// Insertar writes this and the other decimal amounts as NULL unless they are greater
            /// than zero, so 0 here means "not given" rather than a stored zero.
            /// </summary>
            public decimal MCantidad;
            public string MClaveUnidad;
            public string MUnidad;
            public string MDimensiones;
            /// <summary>
            /// Free text that Insertar turns into a flag. An empty value becomes NULL, exactly "No"
            /// becomes 0, and any other text becomes 1.
            /// </summary>
            public string MMaterialPeligroso;
            public string MCveMaterialPeligroso;
            public string MEmbalaje;
            public string MDescripEmbalaje;
            public decimal MPesoEnKg;
            /// <summary>
            /// Stored as text and quoted as a string in the insert, unlike the decimal fields, so
            /// the zero-to-NULL rule does not apply to it.
            /// </summary>
            public string MValorMercancia;
            public string MMoneda;
            public string MFraccionArancelaria;
            public string MUUIDComercioExt;
            /// <summary>
            /// Each child list is inserted after the parent row. Every element receives the
            /// parent's idCP and idMerc plus the final idMercancia.
            /// </summary>
            public List<CPPedimentos> MPedimentos;
            public List<CPGuiasIdentificacion> MGuiasIdentificacion;
            public List<CPCantidadTransporta> MCantidadTransporta;

            public string MUnidadPeso;
            public decimal MPesoBruto;
            public decimal MPesoNeto;
            public decimal MPesoTara;
            /// <summary>
            /// The weights follow the positive-or-NULL rule in Insertar. The int piece count
            /// follows the same rule and, when positive, is quoted as text like the decimals.
            /// </summary>
            public int MNumPiezas;

            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// Replaces the lists with new empty instances instead of clearing them. A list
            /// obtained earlier through a property keeps its items, but it is no longer the one
            /// Insertar reads.
            /// </summary>
            public void Inicializar()
            {
                idMercancia = "";
                MBienesTransp = "";
                MClaveSTCC = "";
                MDescripcion = "";
                MCantidad = 0;
                MClaveUnidad = "";
                MUnidad = "";
                MDimensiones = "";
                MMaterialPeligroso = "";
                MCveMaterialPeligroso = "";
                MEmbalaje = "";
                MDescripEmbalaje = "";
                MPesoEnKg = 0;
                MValorMercancia = "";
                MMoneda = "";
                MFraccionArancelaria = "";
                MUUIDComercioExt = "";
                MPedimentos = new List<CPPedimentos>();
                MGuiasIdentificacion = new List<CPGuiasIdentificacion>();
                MCantidadTransporta = new List<CPCantidadTransporta>();

                MUnidadPeso = "";
                MPesoBruto = 0;
                MPesoNeto = 0;
                MPesoTara = 0;
                MNumPiezas = 0;
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// Single backing store for all properties. It is created only in the constructor, and
        /// Inicializar resets it in place.
        /// </summary>
        private CPMercancias.RegistroDatos registro;
        /// <summary>
        /// Message log written by Validar and Insertar and exposed read-only. When a child insert
        /// fails, that child's messages are merged into it.
        /// </summary>
        private DAL.DAMensajesSistema mensajesSistema;
        #endregion

        public CPMercancias()
        {
            registro = new CPMercancias.RegistroDatos();
            mensajesSistema = new BrameLix.DAL.DAMensajesSistema();
        }

        #region Propiedades
        /// <summary>
        /// Each property reads and writes the matching RegistroDatos field directly, with no
        /// trimming or checks. Assigning null therefore replaces the empty-string default.
        /// </summary>
        public string idMercancia
        {
            get
            {
                return registro.idMercancia;
            }
            set
            {
                registro.idMercancia = value;
            }
        }

        public string MBienesTransp
        {
            get
            {
                return registro.MBienesTransp;
            }
            set
            {
                registro.MBienesTransp = value;
            }
        }

        public string MClaveSTCC
        {
            get
            {
                return registro.MClaveSTCC;
            }
            set
            {
                registro.MClaveSTCC = value;
            }
        }

        public string MDescripcion
        {
            get
            {
                return registro.MDescripcion;
            }
            set
            {
                registro.MDescripcion = value;
            }
        }

        public decimal MCantidad
        {
            get
            {
                return registro.MCantidad;
            }
            set
            {
                registro.MCantidad = value;
            }
        }

        public string MClaveUnidad
        {
            get
            {
                return registro.MClaveUnidad;
            }
            set
            {
                registro.MClaveUnidad = value;
            }
        }

        public string MUnidad
        {
            get
            {
                return registro.MUnidad;
            }
            set
            {
                registro.MUnidad = value;
            }
        }

        public string MDimensiones
        {
            get
            {
                return registro.MDimensiones;
            }
            set
            {
                registro.MDimensiones = value;
            }
        }

        public string MMaterialPeligroso
        {
            get
            {
                return registro.MMaterialPeligroso;
            }
            set
            {
                registro.MMaterialPeligroso = value;
            }
        }

        public string MCveMaterialPeligroso
        {
            get
            {
                return registro.MCveMaterialPeligroso;
            }
            set
            {
                registro.MCveMaterialPeligroso = value;
            }
        }

        public string MEmbalaje
        {
            get
            {
                return registro.MEmbalaje;
            }
            set
            {
                registro.MEmbalaje = value;
            }
        }

        public string MDescripEmbalaje
        {
            get
            {
                return registro.MDescripEmbalaje;
            }
            set
            {
                registro.MDescripEmbalaje = value;
            }
        }

        public decimal MPesoEnKg
        {
            get
            {
                return registro.MPesoEnKg;
            }
            set
            {
                registro.MPesoEnKg = value;
            }
        }

        public string MValorMercancia
        {
            get
            {
                return registro.MValorMercancia;
            }
            set
            {
                registro.MValorMercancia = value;
            }
        }

        public string MMoneda
        {
            get
            {
                return registro.MMoneda;
            }
            set
            {
                registro.MMoneda = value;
            }
        }

        public string MFraccionArancelaria
        {
            get
            {
                return registro.MFraccionArancelaria;
            }
            set
            {
                registro.MFraccionArancelaria = value;
            }
        }

        public string MUUIDComercioExt
        {
            get
            {
                return registro.MUUIDComercioExt;
            }
            set
            {
                registro.MUUIDComercioExt = value;
            }
        }

        /// <summary>
        /// List setters keep the caller's list reference, and getters return the live list. Items
        /// added to it after assignment are what Insertar later writes.
        /// </summary>
        public List<CPPedimentos> MPedimentos
        {
            get
            {
                return registro.MPedimentos;
            }
            set
            {
                registro.MPedimentos = value;
            }
        }

        public List<CPGuiasIdentificacion> MGuiasIdentificacion
        {
            get
            {
                return registro.MGuiasIdentificacion;
            }
            set
            {
                registro.MGuiasIdentificacion = value;
            }
        }

        public List<CPCantidadTransporta> MCantidadTransporta
        {
            get
            {
                return registro.MCantidadTransporta;
            }
            set
            {
                registro.MCantidadTransporta = value;
            }
        }

        public string MUnidadPeso
        {
            get
            {
                return registro.MUnidadPeso;
            }
            set
            {
                registro.MUnidadPeso = value;
            }
        }

        public decimal MPesoBruto
        {
            get
            {
                return registro.MPesoBruto;
            }
            set
            {
                registro.MPesoBruto = value;
            }
        }

        public decimal MPesoNeto
        {
            get
            {
                return registro.MPesoNeto;
            }
            set
            {
                registro.MPesoNeto = value;
            }
        }

        public decimal MPesoTara
        {
            get
            {
                return registro.MPesoTara;
            }
            set
            {
                registro.MPesoTara = value;
            }
        }

        public int MNumPiezas
        {
            get
            {
                return registro.MNumPiezas;
            }
            set
            {
                registro.MNumPiezas = value;
            }
        }

        /// <summary>
        /// Read this after Validar or Insertar returns false. Both start by clearing it, through
        /// Validar, so it only holds messages from the latest call.
        /// </summary>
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
        /// Resets data and messages together. Call it before reusing the instance for another
        /// record.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Returns true when idMercancia parses as an Int32 or has just been assigned. The key is
        /// the only field checked. Example: an empty idMercancia with Adicion receives the next id
        /// for the given idCP and idMerc and passes. With any other operation, "abc" sets error,
        /// records a message and yields false.
        /// </summary>
        public bool Validar(DAL.DAConexion cnx, DAL.TipoAfectacionBD tipoAfectacionBD, string idCP, string idMerc) // clave unica // (cambio Defectos F/2)
        {
            // Clearing first makes the log reflect only this validation.
            mensajesSistema.Inicializar();
            Boolean error = false;

            // verifica que el idMercancia sea numérico
            try
            {
                // The parsed number is discarded; the call only tests the text. Empty, null,
                // non-digit text and values beyond the Int32 range all throw and land in the catch
                // below.
                Int32.Parse(this.idMercancia);
            }
            catch
            {
                //Si es una adición asigna un consecutivo, si no manda un error
                if (tipoAfectacionBD == DAL.TipoAfectacionBD.Adicion)
                {
                    // The next id is requested only among rows with the same id_cp and id_merc.
                    // Storing it back into idMercancia is a side effect that Insertar depends on
                    // for the parent row and the child keys.
                    this.idMercancia = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_mercancia", "cfd_cp_Mercancia", " id_cp = "
                        + DAUtileriasSQL.NumeroParaSQL(idCP) + " and id_merc = " + DAUtileriasSQL.NumeroParaSQL(idMerc)).ToString();
                }
                else
                {
                    // Outside an insert there is no way to generate a key, so a non-numeric one is
                    // reported as a failure.
                    error = true;
                    mensajesSistema.RegistrarMensaje("IdMercancia debe ser numérico"); //(cambio Defectos Q/2)
                }
            }

            if (tipoAfectacionBD == DAL.TipoAfectacionBD.Borrado)
            {
                return !error;
            }
            return !error;
        }

        /// <param name="cnx">instancia de conexion abierta con transaccion si es el caso</param>
        public bool Insertar(DAL.DAConexion cnx, string idCP, string idMerc) //(cambio Defectos F/2)
        {
            String sqlQuery;
            // Records whether BeginTransaction reported starting a transaction here. The commit
            // and rollback below run only when it did, which leaves any outer transaction for the
            // caller to finish.
            bool miTransaccion = false;

            // Must run before building the SQL because it may assign idMercancia, which the parent
            // row and every child insert use. A false result returns before any insert is issued,
            // and it runs before this method's BeginTransaction call.
            if (!Validar(cnx, DAL.TipoAfectacionBD.Adicion, idCP, idMerc))
            {
                return false;
            }
            else
            {
                try
                {
                    miTransaccion = cnx.BeginTransaction();

                    // Built by concatenation with 24 columns and 24 values that must stay in the
                    // same order. Every conditional branch below appends exactly one value and its
                    // separator, so editing one list means editing the other in step.
                    sqlQuery = " insert into cfd_cp_Mercancia (" +
                                "              id_cp," +
                                "              id_merc," +
                                "              id_mercancia," +
                                "              BienesTransp, " +
                                "              ClaveSTCC, " +
                                "              Descripcion, " +
                                "              Cantidad, " +
                                "              ClaveUnidad, " +
                                "              Unidad, " +
                                "              Dimensiones, " +
                                "              MaterialPeligroso, " +
                                "              CveMaterialPeligroso, " +
                                "              Embalaje, " +
                                "              DescripEmbalaje, " +
                                "              PesoEnKg, " +
                                "              ValorMercancia, " +
                                "              Moneda, " +
                                "              FraccionArancelaria, " +
                                "              UUIDComercioExt, " +
                                "              UnidadPeso, " +
                                "              PesoBruto, " +
                                "              PesoNeto, " +
                                "              PesoTara, " +
                                "              NumPiezas)" +
                                " values ( " + DAUtileriasSQL.NumeroParaSQL(idCP) + "," +
                                "           " + DAUtileriasSQL.NumeroParaSQL(idMerc) + "," +
                                "           " + DAUtileriasSQL.NumeroParaSQL(this.idMercancia) + "," +
                                "           " + DAUtileriasSQL.CadenaParaSQL(this.MBienesTransp) + "," +
                                "           " + DAUtileriasSQL.CadenaParaSQL(this.MClaveSTCC) + "," +
                                "           " + DAUtileriasSQL.CadenaParaSQL(this.MDescripcion) + ", ";

                    // Example: MCantidad 2.5 is written as the quoted text of 2.5, while 0 or a
                    // negative amount writes NULL.
                    if (this.MCantidad > 0)
                    {
                        sqlQuery = sqlQuery + "          " + DAUtileriasSQL.CadenaParaSQL(this.MCantidad.ToString()) + ", ";
                    }
                    else
                    {
                        sqlQuery = sqlQuery + "          null, ";
                    }
                    sqlQuery = sqlQuery + "          " + DAUtileriasSQL.CadenaParaSQL(this.MClaveUnidad) + "," +
                                "           " + DAUtileriasSQL.CadenaParaSQL(this.MUnidad) + "," +
                                "           " + DAUtileriasSQL.CadenaParaSQL(this.MDimensiones) + ", ";
                    // Example: an empty value gives NULL, "No" gives 0 and "Sí" gives 1. The
                    // comparison is exact, so "no" also gives 1.
                    if (this.MMaterialPeligroso != "")
                    {
                        if (this.MMaterialPeligroso == "No")
                        {
                            sqlQuery = sqlQuery + "          " + 0 + ", ";
                        }
                        else
                        {
                            sqlQuery = sqlQuery + "          " + 1 + ", ";
                        }
                    }
                    else
                    {
                        sqlQuery = sqlQuery + "          null, ";
                    }
                    sqlQuery = sqlQuery + "          " + DAUtileriasSQL.CadenaParaSQL(this.MCveMaterialPeligroso) + "," +
                                "           " + DAUtileriasSQL.CadenaParaSQL(this.MEmbalaje) + "," +
                                "           " + DAUtileriasSQL.CadenaParaSQL(this.MDescripEmbalaje) + ", ";

                    // Same positive-or-NULL rule as MCantidad.
                    if (this.MPesoEnKg > 0)
                    {
                        sqlQuery = sqlQuery + "          " + DAUtileriasSQL.CadenaParaSQL(this.MPesoEnKg.ToString()) + ", ";
                    }
                    else
                    {
                        sqlQuery = sqlQuery + "          null, ";
                    }

                    // MUnidadPeso.ToString() throws if the field was set to null. That exception
                    // is caught below and turns the whole insert into a false return.
                    sqlQuery = sqlQuery + "          " + DAUtileriasSQL.CadenaParaSQL(this.MValorMercancia) + "," +
                                "           " + DAUtileriasSQL.CadenaParaSQL(this.MMoneda) + "," +
                                "           " + DAUtileriasSQL.CadenaParaSQL(this.MFraccionArancelaria) + "," +
                                "           " + DAUtileriasSQL.CadenaParaSQL(this.MUUIDComercioExt) + "," +
                                "           " + DAUtileriasSQL.CadenaParaSQL(this.MUnidadPeso.ToString()) + ", ";

                    // Gross, net and tare weights each follow the positive-or-NULL rule on their
                    // own; no check ties them together.
                    if (this.MPesoBruto > 0)
                    {
                        sqlQuery = sqlQuery + "          " + DAUtileriasSQL.CadenaParaSQL(this.MPesoBruto.ToString()) + ", ";
                    }
                    else
                    {
                        sqlQuery = sqlQuery + "          null, ";
                    }
                    if (this.MPesoNeto > 0)
                    {
                        sqlQuery = sqlQuery + "          " + DAUtileriasSQL.CadenaParaSQL(this.MPesoNeto.ToString()) + ", ";
                    }
                    else
                    {
                        sqlQuery = sqlQuery + "          null, ";
                    }
                    if (this.MPesoTara > 0)
                    {
                        sqlQuery = sqlQuery + "          " + DAUtileriasSQL.CadenaParaSQL(this.MPesoTara.ToString()) + ", ";
                    }
                    else
                    {
                        sqlQuery = sqlQuery + "          null, ";
                    }
                    // The last value closes the VALUES list, so these branches append ")" instead
                    // of a comma. A column added after it must take over the closing parenthesis.
                    if (this.MNumPiezas > 0)
                    {
                        sqlQuery = sqlQuery + "          " + DAUtileriasSQL.CadenaParaSQL(this.MNumPiezas.ToString()) + ") ";
                    }
                    else
                    {
                        sqlQuery = sqlQuery + "          null) ";
                    }

                    // The parent row is written before any child row, and the children run on the
                    // same connection.
                    cnx.ExecuteNonQuery(sqlQuery);

                    // Each child validates and inserts itself with the parent keys. On a false
                    // return its messages are copied here and the throw jumps to the catch, which
                    // skips the remaining children and the commit.
                    foreach (CPPedimentos oPedimentos in this.MPedimentos)
                    {
                        if (!(oPedimentos.Insertar(cnx, idCP, idMerc, idMercancia)))
                        {
                            mensajesSistema.AdicionarMensajes(oPedimentos.MensajesSistema);
                            throw new System.Exception("No se pudo actualizar la información de los Conceptos: " + oPedimentos.MensajesSistema.UltimoMensaje()); //(cambio Defectos R/1)
                        }
                    }
                    // Identification guides follow the pedimentos, with the same
                    // stop-on-first-failure handling.
                    foreach (CPGuiasIdentificacion oGuias in this.MGuiasIdentificacion)
                    {
                        if (!(oGuias.Insertar(cnx, idCP, idMerc, idMercancia)))
                        {
                            mensajesSistema.AdicionarMensajes(oGuias.MensajesSistema);
                            throw new System.Exception("No se pudo actualizar la información de los Conceptos: " + oGuias.MensajesSistema.UltimoMensaje()); //(cambio Defectos R/1)
                        }
                    }
                    // Transported quantities come last. A failure here still rolls back the parent
                    // row and the earlier children when this method owns the transaction.
                    foreach (CPCantidadTransporta oCantT in this.MCantidadTransporta)
                    {
                        if (!(oCantT.Insertar(cnx, idCP, idMerc, idMercancia)))
                        {
                            mensajesSistema.AdicionarMensajes(oCantT.MensajesSistema);
                            throw new System.Exception("No se pudo actualizar la información de los Conceptos: " + oCantT.MensajesSistema.UltimoMensaje()); //(cambio Defectos R/1)
                        }
                    }

                    // Reached only after the parent row and all children succeeded.
                    if (miTransaccion)
                    {
                        cnx.CommitTransaction();
                    }
                    return true;
                }
                catch (Exception e)
                {
                    // The exception text becomes the latest message, after any child messages
                    // merged above.
                    this.mensajesSistema.RegistrarMensaje(e.Message);
                    // When this method did not start the transaction, rows already written are
                    // left for the caller's transaction to handle.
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
