/*
 * Manages one part line of a concept, keyed by IdCFD, IdRegistroConcepto and IdRegistroParte,
 * together with its list of CFDConceptosPartesAduanas records. Validar checks the parent concept
 * and the part id. It also requires Cantidad, ValorUnitario and Importe to be positive,
 * Descripcion to be non-blank, and Importe to match Cantidad times ValorUnitario; on insert it can
 * generate a missing part id. Insertar, Modificar and Borrar call Validar first and then write the
 * part row and its aduanas rows on the caller's connection. Consultar loads the part and rebuilds
 * the aduanas list through CFDConceptosPartesAduanasSelector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CFDConceptosPartes
    {

        private RegistroDatos registro;
        private BrameLix.DAL.DAMensajesSistema mensajesSistema;


        public CFDConceptosPartes()
        {
            this.registro = new RegistroDatos();
            this.mensajesSistema = new BrameLix.DAL.DAMensajesSistema();
        }


        public System.String IdCFD
        {
            get { return registro.IdCFD; }
            set { registro.IdCFD = value; }
        }
        public System.String IdRegistroConcepto
        {
            get { return registro.IdRegistroConcepto; }
            set { registro.IdRegistroConcepto = value; }
        }
        public System.String IdRegistroParte
        {
            get { return registro.IdRegistroParte; }
            set { registro.IdRegistroParte = value; }
        }
        public System.String Cantidad
        {
            get { return registro.Cantidad; }
            set { registro.Cantidad = value; }
        }
        public System.String UnidadMedida
        {
            get { return registro.UnidadMedida; }
            set { registro.UnidadMedida = value; }
        }
        public System.String NumeroIdentificacion
        {
            get { return registro.NumeroIdentificacion; }
            set { registro.NumeroIdentificacion = value; }
        }
        public System.String Descripcion
        {
            get { return registro.Descripcion; }
            set { registro.Descripcion = value; }
        }
        public System.String ValorUnitario
        {
            get { return registro.ValorUnitario; }
            set { registro.ValorUnitario = value; }
        }
        public System.String Importe
        {
            get { return registro.Importe; }
            set { registro.Importe = value; }
        }
        /// <summary>
        /// The getter hands out the holder's own list, so adding to it changes what Insertar and
        /// Modificar write, and Consultar or Inicializar empty that same list.
        /// </summary>
        public List<CFDConceptosPartesAduanas> Aduanas
        {
            get { return registro.Aduanas; }
            set { registro.Aduanas = value; }
        }
        /// <summary>
        /// IdUsr, FR and FM have no setters; only Consultar fills them, while Insertar and
        /// Modificar write cnx.IdUsuario and the current time instead.
        /// </summary>
        public System.String IdUsr
        {
            get { return this.registro.IdUsr; }
        }
        public System.DateTime FR
        {
            get { return this.registro.FR; }
        }
        public System.DateTime FM
        {
            get { return this.registro.FM; }
        }
        internal RegistroDatos Registro
        {
            get { return this.registro; }
        }
        public BrameLix.DAL.DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        public void Inicializar()
        {
            this.registro.Inicializar();
            this.mensajesSistema.Inicializar();
        }
        /// <summary>
        /// Runs every check and collects a message for each failure instead of stopping at the
        /// first one, then returns true only when none failed. Validar can change the object,
        /// because on insert it may assign IdRegistroParte.
        /// </summary>
        public Boolean Validar(BrameLix.DAL.DAConexion cnx, BrameLix.DAL.TipoAfectacionBD tipoAfectacionBD)
        {
            this.mensajesSistema.Inicializar();
            Boolean conError = false;

            // Validar que existe el registro concepto padre
            try
            {
                Int64.Parse(this.IdCFD);
                Int64.Parse(this.IdRegistroConcepto);

                if (!BrameLix.DAL.DAUtileriasSQL.ExisteRegistro(cnx, "cfd_conceptos", "id_cfd = " + this.IdCFD + " and id_registro_concepto = " + this.IdRegistroConcepto))
                {
                    throw new Exception();
                }
            }
            catch
            {
                conError = true;
                this.mensajesSistema.RegistrarMensaje("IdCFD + IdRegistroConcepto no existen en la tabla cfd_conceptos");
            }

            try
            {
                // IdRegistroParte is parsed as Int32, so a null, empty, non-numeric or too-large
                // value all count as missing.
                Int32.Parse(this.IdRegistroParte);
            }
            catch
            {
                // Only an insert may supply a missing part id. The id is filled with the value
                // ObtenerSiguienteId returns for id_registro_parte within this concept, and only
                // when the parent check passed, since the keys go into that lookup's filter.
                // Example: inserting with IdRegistroParte "" sets it to that returned value, and
                // Insertar then writes it and passes it to the aduanas records. Modificar and
                // Borrar need an existing numeric id.
                if (tipoAfectacionBD == TipoAfectacionBD.Insertar)
                {
                    if (!conError)
                    {
                        this.IdRegistroParte = (DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_registro_parte", "cfd_conceptos_partes", " id_cfd               = " + this.IdCFD + " and id_registro_concepto = " + this.IdRegistroConcepto)).ToString();
                    }
                }
                else
                {
                    conError = true;
                    this.mensajesSistema.RegistrarMensaje("IdRegistroParte debe ser numérico");
                }

            }

            try
            {
                // Zero and negative values are turned into a throw that lands in the same catch as
                // a parse failure, so both cases give one message. Decimal.Parse follows the
                // current culture's number format.
                if (Decimal.Parse(this.Cantidad) <= 0)
                {
                    throw new Exception();
                }

            }
            catch
            {
                conError = true;
                this.mensajesSistema.RegistrarMensaje("Cantidad debe ser numérico, mayor que cero");
            }

            // Only a description that is blank after trimming is rejected; UnidadMedida and
            // NumeroIdentificacion are not checked.
            if (DAUtileriasSIS.ObjectToString(this.Descripcion).Trim() == "")
            {
                conError = true;
                this.mensajesSistema.RegistrarMensaje("Debe especificar la Descripción");
            }

            try
            {
                if (Decimal.Parse(this.ValorUnitario) <= 0)
                {
                    throw new Exception();
                }

            }
            catch
            {
                conError = true;
                this.mensajesSistema.RegistrarMensaje("Valor unitario debe ser numérico, mayor que cero");
            }


            try
            {
                if (Decimal.Parse(this.Importe) <= 0)
                {
                    throw new Exception();
                }

            }
            catch
            {
                conError = true;
                this.mensajesSistema.RegistrarMensaje("Importe debe ser numérico, mayor que cero");
            }


            try
            {
                // Both sides are rounded to one decimal before they are compared, and Math.Round
                // rounds halves to even by default. Example: Cantidad 2 and ValorUnitario 1.125
                // give 2.25, which rounds to 2.2, so an Importe of 2.20 passes while 2.30 fails.
                // If any of the three values does not parse, this check fails too and adds a
                // second message for the same field.
                if (Math.Round(Decimal.Parse(this.Importe),1) != Math.Round(Decimal.Parse(this.Cantidad) * Decimal.Parse(this.ValorUnitario),1))
                {
                    throw new Exception();
                }

            }
            catch
            {
                conError = true;
                this.mensajesSistema.RegistrarMensaje("Importe debe ser igual a Cantidad * ValorUnitario");
            }


            return ! conError;
        }



        /// <summary>
        /// Because Validar runs first, a generated IdRegistroParte is already in place when the
        /// insert text and the aduanas records are built.
        /// </summary>
        public Boolean Insertar(BrameLix.DAL.DAConexion cnx)
        {
            String consultaSQL;
            Boolean iniciaTransaccionSQL = false;


            if (!this.Validar(cnx, TipoAfectacionBD.Insertar))
            {
                return false;
            }

            try
            {
                iniciaTransaccionSQL = cnx.BeginTransaction();

                // Values pass through NumeroParaSQL and CadenaParaSQL. f_r and f_m each take their
                // own DateTime.Now call.
                consultaSQL = " insert into cfd_conceptos_partes (" +
                              "            id_cfd," +
                              "            id_registro_concepto," +
                              "            id_registro_parte," +
                              "            cantidad," +
                              "            unidad_medida," +
                              "            numero_identificacion," +
                              "            descripcion," +
                              "            valor_unitario," +
                              "            importe," +
                              "            id_usr," +
                              "            f_r," +
                              "            f_m) values(" +
                              DAUtileriasSQL.NumeroParaSQL(this.IdCFD) + "," +
                              "        " + DAUtileriasSQL.NumeroParaSQL(this.IdRegistroConcepto) + "," +
                              "        " + DAUtileriasSQL.NumeroParaSQL(this.IdRegistroParte) + "," +
                              "        " + DAUtileriasSQL.NumeroParaSQL(this.Cantidad) + "," +
                              "         " + DAUtileriasSQL.CadenaParaSQL(this.UnidadMedida) + "," +
                              "         " + DAUtileriasSQL.CadenaParaSQL(this.NumeroIdentificacion) + "," +
                              "         " + DAUtileriasSQL.CadenaParaSQL(this.Descripcion) + "," +
                              "         " + DAUtileriasSQL.NumeroParaSQL(this.ValorUnitario) + "," +
                              "         " + DAUtileriasSQL.NumeroParaSQL(this.Importe) + "," +
                              "         " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                              "        " + BrameLix.DAL.DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                              "        " + BrameLix.DAL.DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

                cnx.DbCommand.CommandText = consultaSQL;
                cnx.DbCommand.ExecuteNonQuery();


                // Inside this loop, registro is the aduanas record, not this object's field. Each
                // record gets the part's three keys, including a generated part id, before its own
                // Insertar runs on the same connection.
                foreach (CFDConceptosPartesAduanas registro in this.Aduanas)
                {
                    registro.IdCFD = this.IdCFD;
                    registro.IdRegistroConcepto = this.IdRegistroConcepto;
                    registro.IdRegistroParte = this.IdRegistroParte;

                    if (!registro.Insertar(cnx))
                    {
                        // The record's messages are copied before the throw so the caller sees why
                        // the record failed. The catch below then adds the exception text and,
                        // when this method opened the transaction, rolls back the part row written
                        // above as well.
                        this.mensajesSistema.AdicionarMensajes(registro.MensajesSistema);

                        // Generar error para que se salga de la función
                        throw new Exception("No se pudo actualizar la información en la tabla Aduanas de Partes de Conceptos");
                    }
                }



                if (iniciaTransaccionSQL)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception e)
            {
                if (iniciaTransaccionSQL)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }

        }

        /// <summary>
        /// Treats Aduanas as the full replacement set: the method updates the part row, deletes
        /// every aduanas row for the part and then inserts the list again, so an empty list leaves
        /// the part with none. The row count of the update is not checked.
        /// </summary>
        public Boolean Modificar(BrameLix.DAL.DAConexion cnx)
        {
            String consultaSQL;
            Boolean iniciaTransaccionSQL = false;


            if (!this.Validar(cnx, TipoAfectacionBD.Modificar))
            {
                return false;
            }

            try
            {
                iniciaTransaccionSQL = cnx.BeginTransaction();

                consultaSQL = " update " +
                              "   cfd_conceptos_partes set " +
                              "      cantidad              = " + DAUtileriasSQL.NumeroParaSQL(this.Cantidad) + "," +
                              "          unidad_medida         = " + DAUtileriasSQL.CadenaParaSQL(this.UnidadMedida) + "," +
                              "          numero_identificacion = " + DAUtileriasSQL.CadenaParaSQL(this.NumeroIdentificacion) + "," +
                              "          descripcion           = " + DAUtileriasSQL.CadenaParaSQL(this.Descripcion) + "," +
                              "           valor_unitario        = " + DAUtileriasSQL.NumeroParaSQL(this.ValorUnitario) + "," +
                              "           importe               = " + DAUtileriasSQL.NumeroParaSQL(this.Importe) + "," +
                              "           id_usr                = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                              "          f_m                   = " + BrameLix.DAL.DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + " " +
                              "where    id_cfd                = " + this.IdCFD + " and " +
                              "          id_registro_concepto  = " + this.IdRegistroConcepto + " and " +
                              "          id_registro_parte     = " + this.IdRegistroParte;

                cnx.ExecuteNonQuery(consultaSQL);


                // Deleting before reinserting keeps entries already stored for this part from
                // being written a second time.
                consultaSQL = " delete from " +
                              "   cfd_conceptos_partes_aduanas " +
                              "where  id_cfd               = " + this.IdCFD + " and " +
                              "        id_registro_concepto = " + this.IdRegistroConcepto + " and " +
                              "        id_registro_parte    = " + this.IdRegistroParte;

                cnx.ExecuteNonQuery(consultaSQL);



                foreach (CFDConceptosPartesAduanas registro in this.Aduanas)
                {
                    registro.IdCFD = this.IdCFD;
                    registro.IdRegistroConcepto = this.IdRegistroConcepto;
                    registro.IdRegistroParte = this.IdRegistroParte;

                    if (!registro.Insertar(cnx))
                    {
                        this.mensajesSistema.AdicionarMensajes(registro.MensajesSistema);

                        // Generar error para que se salga de la función
                        throw new Exception("No se pudo actualizar la información en la tabla cfd_conceptos_partes_aduanas");
                    }
                }



                if (iniciaTransaccionSQL)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception e)
            {
                if (iniciaTransaccionSQL)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }

        }

        public Boolean Borrar(BrameLix.DAL.DAConexion cnx)
        {
            String consultaSQL;
            Boolean iniciaTransaccionSQL = false;


            // Runs the full Validar, so the in-memory values must still pass every field check;
            // calling Consultar first fills them from the stored row. Example: an object with only
            // its three keys set fails on Cantidad, Descripcion, ValorUnitario and Importe, and it
            // deletes nothing.
            if (!this.Validar(cnx, TipoAfectacionBD.Borrar))
            {
                return false;
            }

            try
            {
                iniciaTransaccionSQL = cnx.BeginTransaction();

                // Aduanas rows are deleted first so that no row is left holding the keys of a part
                // that no longer exists. Both deletes share the transaction when this method
                // opened one.
                consultaSQL = " delete from " +
                              "   cfd_conceptos_partes_aduanas " +
                              "where  id_cfd               = " + this.IdCFD + " and " +
                              "        id_registro_concepto = " + this.IdRegistroConcepto + " and " +
                              "        id_registro_parte    = " + this.IdRegistroParte;

                cnx.ExecuteNonQuery(consultaSQL);


                consultaSQL = " delete from " +
                              "   cfd_conceptos_partes " +
                              "where  id_cfd               = " + this.IdCFD + " and " +
                              "        id_registro_concepto = " + this.IdRegistroConcepto + " and " +
                              "        id_registro_parte    = " + this.IdRegistroParte;

                cnx.ExecuteNonQuery(consultaSQL);



                if (iniciaTransaccionSQL)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception e)
            {
                if (iniciaTransaccionSQL)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }

        }

        /// <summary>
        /// Reads by key without Validar and without a transaction. All three keys must parse as
        /// Int64 here, while Validar parses the part id as Int32.
        /// </summary>
        public Boolean Consultar(BrameLix.DAL.DAConexion cnx)
        {
            String consultaSQL;

            this.mensajesSistema.Inicializar();


            try
            {
                // Clearing comes before the key checks, so even a failed call leaves Aduanas
                // empty. It empties the same list object a caller may have taken from the Aduanas
                // getter.
                registro.Aduanas.Clear();

                Int64.Parse(this.IdCFD);
                Int64.Parse(this.IdRegistroConcepto);
                Int64.Parse(this.IdRegistroParte);

                consultaSQL = " select " +
                              "   t1.* " +
                              "from " +
                              "   cfd_conceptos_partes t1 with(nolock) " +
                              "where " +
                              "   id_cfd               = " + this.IdCFD + " and " +
                              "   id_registro_concepto = " + this.IdRegistroConcepto + " and " +
                              "   id_registro_parte    = " + this.IdRegistroParte;

                System.Data.DataTable dtCFDConceptosPartes = cnx.CrearDataTable(consultaSQL);

                // When no row matches, the fields keep their previous values, except Aduanas,
                // which stays empty, and the method still returns true. A DBNull f_r or f_m makes
                // the cast throw after the text fields were overwritten.
                foreach (System.Data.DataRow r in dtCFDConceptosPartes.Rows)
                {
                    this.registro.IdCFD = r["id_cfd"].ToString();
                    this.registro.IdRegistroConcepto = r["id_registro_concepto"].ToString();
                    this.registro.IdRegistroParte = r["id_registro_parte"].ToString();
                    this.registro.Cantidad = r["cantidad"].ToString();
                    this.registro.UnidadMedida = r["unidad_medida"].ToString();
                    this.registro.NumeroIdentificacion = r["numero_identificacion"].ToString();
                    this.registro.Descripcion = r["descripcion"].ToString();
                    this.registro.ValorUnitario = r["valor_unitario"].ToString();
                    this.registro.Importe = r["importe"].ToString();

                    this.registro.IdUsr = r["id_usr"].ToString();
                    this.registro.FR = (System.DateTime)r["f_r"];
                    this.registro.FM = (System.DateTime)r["f_m"];

                    // The selector supplies a new list keyed by the values just read, so the list
                    // cleared above is no longer the one the object holds.
                    this.registro.Aduanas = (new CFDConceptosPartesAduanasSelector()).ObtenerLista(cnx, registro.IdCFD, registro.IdRegistroConcepto, registro.IdRegistroParte);
                }

                return true;
            }
            catch (Exception e)
            {
                this.mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }

        }



        /// <summary>
        /// Field holder behind the outer class's properties. Every string starts empty, so an unset
        /// key fails the numeric parses in Validar and Consultar.
        /// </summary>
        public class RegistroDatos
        {
            public System.String IdCFD;
            public System.String IdRegistroConcepto;
            public System.String IdRegistroParte;
            public System.String Cantidad;
            public System.String UnidadMedida;
            public System.String NumeroIdentificacion;
            public System.String Descripcion;
            public System.String ValorUnitario;
            public System.String Importe;
            public List<CFDConceptosPartesAduanas> Aduanas;
            public System.String IdUsr;
            public System.DateTime FR;
            public System.DateTime FM;

            public RegistroDatos()
            {
                // The list must exist before Inicializar runs, because Inicializar calls Clear on
                // it and a null list would throw.
                Aduanas = new List<CFDConceptosPartesAduanas>();
                this.Inicializar();
            }
            public void Inicializar()
            {
                this.IdCFD = "";
                this.IdRegistroConcepto = "";
                this.IdRegistroParte = "";
                this.Cantidad = "";
                this.UnidadMedida = "";
                this.NumeroIdentificacion = "";
                this.Descripcion = "";
                this.ValorUnitario = "";
                this.Importe = "";
                // Clear empties the existing list instead of making a new one, so any reference to
                // it taken earlier is emptied too.
                this.Aduanas.Clear();
                this.IdUsr = "";
                this.FR = DateTime.Now;
                this.FM = DateTime.Now;
            }


        }

    }
}
