/*
 * Keeps one row of the bitacora_actualizaciones table, keyed by CodigoActualizacion, holding four
 * version numbers, a user id and two timestamps. Insertar, Modificar and Borrar each call Validar
 * first, which returns true only when the record is complete and its existence in the table fits
 * the operation. They then run one command inside a transaction whenever they can open one.
 * Consultar loads the row by code and ConsultarActual loads the row flagged version_actual = 1,
 * both into the same registro the properties expose. Errors become messages in MensajesSistema
 * with a false result.
 */
using System;
using System.Linq;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class BitacoraActualizaciones
    {
        /// <summary>
        /// Inicializar blanks the code and the user id and sets both dates to a fixed early date
        /// used as the empty value. It leaves the four version strings untouched, so on a new
        /// instance they are null.
        /// </summary>
        public class RegistroDatos
        {
            public string CodigoActualizacion;
            public string MajorVersion;
            public string MinorVersion;
            public string RevisionVersion;
            public string BuildVersion;
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;

            public RegistroDatos()
            {
                Inicializar();
            }
            public void Inicializar()
            {
                CodigoActualizacion = "";
                IdUsr = "";
                FR = new DateTime(1900, 1, 1);
                FM = new DateTime(1900, 1, 1);
            }
        }
        private RegistroDatos registro;
        private DAMensajesSistema mensajesSistema;

        public BitacoraActualizaciones()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }
        public string CodigoActualizacion
        {
            get { return registro.CodigoActualizacion; }
            set { registro.CodigoActualizacion = value; }
        }
        public string MajorVersion
        {
            get { return registro.MajorVersion; }
            set { registro.MajorVersion = value; }
        }
        public string MinorVersion
        {
            get { return registro.MinorVersion; }
            set { registro.MinorVersion = value; }
        }
        public string RevisionVersion
        {
            get { return registro.RevisionVersion; }
            set { registro.RevisionVersion = value; }
        }
        public string BuildVersion
        {
            get { return registro.BuildVersion; }
            set { registro.BuildVersion = value; }
        }
        /// <summary>
        /// IdUsr, FR and FM have no setters and are filled only by Consultar and ConsultarActual.
        /// Writes take the user from cnx.IdUsuario and the times from DateTime.Now.
        /// </summary>
        public string IdUsr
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
        /// Visible only inside this assembly, it gives direct access to the IdUsr, FR and FM fields
        /// that the public properties only read.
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
        /// Resets the record the way RegistroDatos.Inicializar does, leaving the version fields as
        /// they were, and clears messages.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            // Validar returns true when no error was found, the opposite sense of
            // AutotransporteSeguros.Validar, so the writers here stop on false. Messages from a
            // previous call are cleared before the checks run.
            mensajesSistema.Inicializar();
            bool hayError = false;

            // Null and empty both fail through ?? "". Whitespace-only text passes, since nothing
            // is trimmed.
            if ((CodigoActualizacion ?? "").ToString() == string.Empty)
            {
                hayError = true;
                MensajesSistema.RegistrarMensaje("Debe especificar el Código de Actualización");
            }
            if ((MajorVersion ?? "").ToString() == string.Empty)
            {
                hayError = true;
                MensajesSistema.RegistrarMensaje("Debe especificar el Código MajorVersion");
            }
            if ((MinorVersion ?? "").ToString() == string.Empty)
            {
                hayError = true;
                MensajesSistema.RegistrarMensaje("Debe especificar el Código MinorVersion");
            }
            if ((RevisionVersion ?? "").ToString() == string.Empty)
            {
                hayError = true;
                MensajesSistema.RegistrarMensaje("Debe especificar el Código RevisionVersion");
            }
            if ((BuildVersion ?? "").ToString() == string.Empty)
            {
                hayError = true;
                MensajesSistema.RegistrarMensaje("Debe especificar el Código BuildVersion");
            }
            // The lookup runs even when the code is empty, and its result applies to every
            // operation: Insercion needs the code to be new, while Modificacion and Borrado need
            // it to exist. Every failed check is recorded, not only the first.
            bool existe = DAUtileriasSQL.ExisteRegistro(cnx, "bitacora_actualizaciones", "codigo_actualizacion = " + DAUtileriasSQL.CadenaParaSQL(CodigoActualizacion));

            if (tipoAfectacionBD == TipoAfectacionBD.Insercion)
            {
                if (existe)
                {
                    hayError = true;
                    mensajesSistema.RegistrarMensaje("El Código de Actualización ya existe en la tabla Bitácora Actualizaciones");
                }
            }
            else
            {
                if (!existe)
                {
                    hayError = true;
                    mensajesSistema.RegistrarMensaje("El Código de Actualización no existe en la tabla Bitácora Actualizaciones");
                }
            }

            return !hayError;
        }

        public bool Insertar(DAConexion cnx)
        {
            string cmdSQL;
            bool TransaccionIniciada = false;

            // Validation runs before and outside the transaction, so the existence check and the
            // insert are separate steps.
            if (!Validar(cnx, TipoAfectacionBD.Insercion))
            {
                return false;
            }

            try
            {
                TransaccionIniciada = cnx.BeginTransaction();

                // The code goes in as a string, and the versions and user id as numbers. f_r and
                // f_m both get the current time, each from its own DateTime.Now call.
                cmdSQL = " insert bitacora_actualizaciones (" +
                    "            codigo_actualizacion," +
                    "            major_version," +
                    "            minor_version," +
                    "            revision_version," +
                    "            build_version," +
                    "            id_usr," +
                    "            f_r," +
                    "            f_m) values(" +
                    DAUtileriasSQL.CadenaParaSQL(CodigoActualizacion) + "," +
                    "        " + DAUtileriasSQL.NumeroParaSQL(MajorVersion) + "," +
                    "        " + DAUtileriasSQL.NumeroParaSQL(MinorVersion) + "," +
                    "        " + DAUtileriasSQL.NumeroParaSQL(RevisionVersion) + "," +
                    "        " + DAUtileriasSQL.NumeroParaSQL(BuildVersion) + "," +
                    "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                    "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                    "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

                cnx.ExecuteNonQuery(cmdSQL);

                // Commit and rollback happen only when this call's BeginTransaction returned true.
                if (TransaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;

            }
            catch (Exception ex)
            {
                // A failing command is rolled back when this call started the transaction, and is
                // reported as a message rather than thrown.
                if (TransaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        public bool Modificar(DAConexion cnx)
        {
            string cmdSQL;
            bool TransaccionIniciada = false;

            if (!Validar(cnx, TipoAfectacionBD.Modificacion))
            {
                return false;
            }

            try
            {
                TransaccionIniciada = cnx.BeginTransaction();

                // The row is matched by code. f_r keeps its first value, while id_usr and f_m are
                // replaced with the current user and time.
                cmdSQL = " update   bitacora_actualizaciones set" +
                    "      id_usr                     = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                    "          major_version              = " + DAUtileriasSQL.NumeroParaSQL(MajorVersion) + "," +
                    "          minor_version              = " + DAUtileriasSQL.NumeroParaSQL(MinorVersion) + "," +
                    "          revision_version           = " + DAUtileriasSQL.NumeroParaSQL(RevisionVersion) + "," +
                    "          build_version              = " + DAUtileriasSQL.NumeroParaSQL(BuildVersion) + "," +
                    "          f_m                        = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                    " where    codigo_actualizacion       = " + DAUtileriasSQL.CadenaParaSQL(CodigoActualizacion);
                cnx.ExecuteNonQuery(cmdSQL);

                if (TransaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (TransaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        public bool Borrar(DAConexion cnx)
        {
            string cmdSQL;
            bool TransaccionIniciada = false;

            // Borrado goes through the same field checks, so all four version values must be set
            // even to delete, and the code must already exist.
            if (!Validar(cnx, TipoAfectacionBD.Borrado))
            {
                return false;
            }

            try
            {
                TransaccionIniciada = cnx.BeginTransaction();

                cmdSQL = " delete   bitacora_actualizaciones where    codigo_actualizacion       = " + DAUtileriasSQL.CadenaParaSQL(CodigoActualizacion);
                cnx.ExecuteNonQuery(cmdSQL);

                if (TransaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (TransaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }

        }
        /// <summary>
        /// Reads the row for the current code into registro and returns true at the first row; with
        /// no row it records a not-found message and returns false. A NULL f_r or f_m fails the
        /// DateTime cast and ends in the catch, with the fields assigned before it already
        /// overwritten.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            try
            {
                string tmpSQL = " select   * from     bitacora_actualizaciones where    codigo_actualizacion = " + DAUtileriasSQL.CadenaParaSQL(CodigoActualizacion);
                System.Data.DataTable tabladatos = cnx.CrearDataTable(tmpSQL);

                foreach (System.Data.DataRow rDatos in tabladatos.Rows)
                {
			        registro.CodigoActualizacion = rDatos["codigo_actualizacion"].ToString(); 
			        registro.MajorVersion = rDatos["major_version"].ToString(); 
			        registro.MinorVersion = rDatos["minor_version"].ToString(); 
			        registro.RevisionVersion = rDatos["revision_version"].ToString(); 
			        registro.BuildVersion = rDatos["build_version"].ToString(); 
			        registro.IdUsr = rDatos["id_usr"].ToString(); 
			        registro.FR = (DateTime)rDatos["f_r"]; 
			        registro.FM = (DateTime)rDatos["f_m"]; 
                    return true;
                }
                this.mensajesSistema.RegistrarMensaje("No se encontró información en la tabla Bitácora Actualizaciones para Código Actualización = " + CodigoActualizacion);
                return false;
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Loads the row whose version_actual is 1 into the same registro, reading under
        /// with(nolock). There is no order by, so if several rows carry the flag, the one loaded is
        /// whichever comes first. The not-found message quotes whatever CodigoActualizacion held
        /// before the call.
        /// </summary>
        public bool ConsultarActual(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            try
            {
                string tmpSQL = " select   * from     bitacora_actualizaciones with(nolock) " +
                    " where    version_actual = 1";
                System.Data.DataTable tabladatos = cnx.CrearDataTable(tmpSQL);

                foreach (System.Data.DataRow rDatos in tabladatos.Rows)
                {
                    registro.CodigoActualizacion = rDatos["codigo_actualizacion"].ToString();
                    registro.MajorVersion = rDatos["major_version"].ToString();
                    registro.MinorVersion = rDatos["minor_version"].ToString();
                    registro.RevisionVersion = rDatos["revision_version"].ToString();
                    registro.BuildVersion = rDatos["build_version"].ToString();
                    registro.IdUsr = rDatos["id_usr"].ToString();
                    registro.FR = (DateTime)rDatos["f_r"];
                    registro.FM = (DateTime)rDatos["f_m"];
                    return true;
                }
                this.mensajesSistema.RegistrarMensaje("No se encontró información en la tabla Bitácora Actualizaciones para Código Actualización = " + CodigoActualizacion);
                return false;
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
    }
}
