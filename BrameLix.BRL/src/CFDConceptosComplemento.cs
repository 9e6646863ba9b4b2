/*
 * Keeps one complement XML text per concept, keyed by IdCFD and IdRegistroConcepto, and moves it
 * between a RegistroDatos holder and the cfd_conceptos_complemento table. The properties read and
 * write the holder. Consultar fills the holder from the table. Insertar, Modificar and Borrar
 * first call Validar, which confirms that the parent row exists in cfd_conceptos, and then each
 * runs one SQL statement on the caller's connection. The data methods do not throw to the caller:
 * they return false and leave the reason in MensajesSistema, so callers check the Boolean and then
 * read the messages.
 */
using System;
using System.Linq;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CFDConceptosComplemento
    {

        /// <summary>
        /// Holds every field value, and the public properties are thin views over it, so calling
        /// Inicializar on it resets them all at once.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Collects the messages written by Validar and the data methods; callers read it through
        /// MensajesSistema after a false return.
        /// </summary>
        private BrameLix.DAL.DAMensajesSistema mensajesSistema;


        public CFDConceptosComplemento()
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
        public System.String XMLComplemento
        {
            get { return registro.XMLComplemento; }
            set { registro.XMLComplemento = value; }
        }
        /// <summary>
        /// IdUsr, FR and FM can be set only inside the assembly. Consultar fills them from the
        /// table, while Insertar and Modificar write cnx.IdUsuario and the current time instead of
        /// these values.
        /// </summary>
        public System.String IdUsr
        {
            get { return this.registro.IdUsr; }
            internal set { this.registro.IdUsr = value; }
        }
        public System.DateTime FR
        {
            get { return this.registro.FR; }
            internal set { this.registro.FR = value; }
        }
        public System.DateTime FM
        {
            get { return this.registro.FM; }
            internal set { this.registro.FM = value; }
        }
        internal RegistroDatos Registro
        {
            get { return this.registro; }
        }
        public BrameLix.DAL.DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        /// <summary>
        /// Resets both the field values and the messages; FR and FM go back to the current time,
        /// not to a fixed empty date.
        /// </summary>
        public void Inicializar()
        {
            this.registro.Inicializar();
            this.mensajesSistema.Inicializar();
        }
        /// <summary>
        /// Returns true only when both keys parse as Int64 and a cfd_conceptos row with them
        /// exists. A null, empty, non-numeric or out-of-range key throws inside the try, and a
        /// missing parent is turned into a throw, so every case ends in the same catch with one
        /// message. Example: IdCFD "12" with IdRegistroConcepto "x" fails at the second parse and
        /// never reaches the database.
        /// </summary>
        public Boolean Validar(BrameLix.DAL.DAConexion cnx, BrameLix.DAL.TipoAfectacionBD tipoAfectacionBD)
        {
            // Inicializar runs on the messages first, so after a false return the list carries
            // this validation's reason rather than leftovers from an earlier call.
            this.mensajesSistema.Inicializar();
            Boolean conError = false;

            // Validar que existe el registro concepto padre
            try
            {
                // The parsed values are discarded; the parse only proves that the keys are numbers
                // before they are joined into the filter text below and into the statements of the
                // data methods.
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

            return ! conError;
        }



        /// <summary>
        /// Validation runs before any transaction is opened, so a rejected record causes no
        /// database write. The id fields go into the statement as their raw text, which Validar has
        /// already shown to parse as Int64.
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
                // The Boolean from BeginTransaction decides the ending: this method commits or
                // rolls back only when it is true.
                iniciaTransaccionSQL = cnx.BeginTransaction();

                // id_usr comes from cnx.IdUsuario, not from the IdUsr property. f_r and f_m each
                // take their own DateTime.Now call, so the two stored times can differ by a tiny
                // amount.
                consultaSQL = " insert into cfd_conceptos_complemento (" +
                              "            id_cfd," +
                              "            id_registro_concepto," +
                              "            xml_complemento," +
                              "            id_usr," +
                              "            f_r," +
                              "            f_m) values(" +
                              this.IdCFD + "," +
                              "        " + this.IdRegistroConcepto + "," +
                              "        " + BrameLix.DAL.DAUtileriasSQL.CadenaParaSQL(this.XMLComplemento) + "," +
                              "        " + cnx.IdUsuario.ToString() + "," +
                              "        " + BrameLix.DAL.DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                              "        " + BrameLix.DAL.DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

                cnx.DbCommand.CommandText = consultaSQL;
                cnx.DbCommand.ExecuteNonQuery();


                if (iniciaTransaccionSQL)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception e)
            {
                // Any exception from the statement or the commit rolls back only a transaction
                // opened here, and its text is reported as a message.
                if (iniciaTransaccionSQL)
                {
                    cnx.RollbackTransaction();
                }

                this.mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }

        }

        /// <summary>
        /// Rewrites xml_complemento, id_usr and f_m for the keyed row and leaves f_r as stored. The
        /// row count from ExecuteNonQuery is not checked, so the method returns true even when no
        /// complement row matches the keys.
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
                              "   cfd_conceptos_complemento set " +
                              "      xml_complemento      = " + BrameLix.DAL.DAUtileriasSQL.CadenaParaSQL(this.XMLComplemento) + "," +
                              "          id_usr               = " + cnx.IdUsuario.ToString() + "," +
                              "          f_m                  = " + BrameLix.DAL.DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + " " +
                              "where    id_cfd               = " + this.IdCFD + " and " +
                              "          id_registro_concepto = " + this.IdRegistroConcepto;

                cnx.DbCommand.CommandText = consultaSQL;
                cnx.DbCommand.ExecuteNonQuery();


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
        /// Removes only the complement row. Because Validar still requires the parent concept to
        /// exist, this method does not remove a complement whose cfd_conceptos row is gone.
        /// </summary>
        public Boolean Borrar(BrameLix.DAL.DAConexion cnx)
        {
            String consultaSQL;
            Boolean iniciaTransaccionSQL = false;


            if (!this.Validar(cnx, TipoAfectacionBD.Borrar))
            {
                return false;
            }

            try
            {
                iniciaTransaccionSQL = cnx.BeginTransaction();

                consultaSQL = " delete from " +
                              "   cfd_conceptos_complemento " +
                              "where  id_cfd               = " + this.IdCFD + " and " +
                              "        id_registro_concepto = " + this.IdRegistroConcepto;

                cnx.DbCommand.CommandText = consultaSQL;
                cnx.DbCommand.ExecuteNonQuery();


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
        /// Reads by key without calling Validar and without opening a transaction; the two parses
        /// reject non-numeric keys before the query text is built.
        /// </summary>
        public Boolean Consultar(BrameLix.DAL.DAConexion cnx)
        {
            String consultaSQL;

            this.mensajesSistema.Inicializar();


            try
            {
                Int64.Parse(this.IdCFD);
                Int64.Parse(this.IdRegistroConcepto);

                consultaSQL = " select " +
                              "   t1.* " +
                              "from " +
                              "   cfd_conceptos_complemento t1 with(nolock) " +
                              "where " +
                              "   id_cfd               = " + this.IdCFD + " and " +
                              "   id_registro_concepto = " + this.IdRegistroConcepto;

                System.Data.DataTable dtCFDConceptosComplemento = cnx.CrearDataTable(consultaSQL);

                // When no row matches, the loop body never runs: the fields keep whatever they
                // held and the method still returns true. If f_r or f_m is DBNull, the cast throws
                // after the text fields were already overwritten, and the method returns false.
                foreach (System.Data.DataRow r in dtCFDConceptosComplemento.Rows)
                {
                    this.registro.IdCFD = r["id_cfd"].ToString();
                    this.registro.IdRegistroConcepto = r["id_registro_concepto"].ToString();
                    this.registro.XMLComplemento = r["xml_complemento"].ToString();

                    this.registro.IdUsr = r["id_usr"].ToString();
                    this.registro.FR = (System.DateTime)r["f_r"];
                    this.registro.FM = (System.DateTime)r["f_m"];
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
        /// key fails Int64.Parse in Validar and in Consultar.
        /// </summary>
        public class RegistroDatos
        {
            public System.String IdCFD;
            public System.String IdRegistroConcepto;
            public System.String XMLComplemento;
            public System.String IdUsr;
            public System.DateTime FR;
            public System.DateTime FM;

            public RegistroDatos()
            {
                this.Inicializar();
            }
            public void Inicializar()
            {
                this.IdCFD = "";
                this.IdRegistroConcepto = "";
                this.XMLComplemento = "";
                this.IdUsr = "";
                this.FR = DateTime.Now;
                this.FM = DateTime.Now;
            }


        }

    }
}
