/*
 * Holds one record of the remisiones_estatus table in memory and writes it to, or reads it from,
 * the database through a DAConexion. Callers set IdEstatus and Descripcion through the properties,
 * then call Insertar, Modificar or Borrar; each runs Validar first and then issues one SQL
 * statement. Consultar loads a row by IdEstatus into the held record. Failures are not thrown:
 * they are recorded in mensajesSistema and reported as a false result, so after a false return the
 * caller reads MensajesSistema.
 */
using System;
using System.Collections.Generic;
using System.Data;

using BrameLix.DAL;
namespace BrameLix.BRL
{
    public class RemisionesEstatus
    {
        /// <summary>
        /// Backs every property. Consultar replaces it with a new instance when a row is found, so
        /// a reference taken earlier through RegistroCambio no longer follows the properties.
        /// </summary>
        private RegistroDatos registro;
        private List<RegistroDatos> registros;
        /// <summary>
        /// Validar and Consultar clear it first, so after a call it holds only that operation's
        /// messages.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        public class RegistroDatos
        {
            public String idEstatus;
            public String descripcion;
            public String idUsr;
            /// <summary>
            /// Both default to the current time until Consultar loads f_r and f_m. Insertar and
            /// Modificar write DateTime.Now to the table instead of these values.
            /// </summary>
            public DateTime fR, fM;

            public RegistroDatos()
            {
                Inicializar();
            }
            public void Inicializar()
            {
                idEstatus = "";
                descripcion = "";
                idUsr = "";
                fR = DateTime.Now;
                fM = DateTime.Now;
            }
        }
        public RemisionesEstatus()
        {
            registro = new RegistroDatos();
            registros = new List<RegistroDatos>();
            mensajesSistema = new DAMensajesSistema();
        }
        public string IdEstatus
        {
            get { return registro.idEstatus; }
            set { registro.idEstatus = value; }
        }
        public string Descripcion
        {
            get { return registro.descripcion; }
            set { registro.descripcion = value; }
        }
        /// <summary>
        /// Read-only: the user written to the table comes from cnx.IdUsuario, so only Consultar
        /// fills this value.
        /// </summary>
        public string IdUsuario
        {
            get { return registro.idUsr; }
        }

        public DateTime FR
        {
            get { return registro.fR; }
        }
        public DateTime FM
        {
            get { return registro.fM; }
        }

        public RegistroDatos RegistroCambio
        {
            get { return registro; }
        }
        public List<RegistroDatos> RegistrosCambios
        {
            get { return registros; }
        }
        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        public void Inicializar()
        {
            registro.Inicializar();
            registros.Clear();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Returns true when no rule failed, leaving one message per failure. IdEstatus must parse
        /// as Int32, and for an update the row must also exist. Borrar gets only the numeric check.
        /// Descripcion must not be blank for inserts and updates.
        /// </summary>
        public Boolean Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionDB)
        {
            mensajesSistema.Inicializar();
            Boolean Error = false;
            try
            {                
                // The parsed value is discarded. Only the exception matters, since it sends
                // control to the catch block.
                Int32.Parse(IdEstatus);

                if (tipoAfectacionDB == TipoAfectacionBD.Actualizar)
                {
                    // The id is concatenated into the condition, so this existence check runs only
                    // after the parse has succeeded.
                    if (!DAUtileriasSQL.ExisteRegistro(cnx, "remisiones_estatus", "id_estatus = " + IdEstatus))
                    {
                        Error = true;
                        mensajesSistema.RegistrarMensaje("IdEstatus no existe en la tabla de remisiones_estatus");
                    }
                }
            }
            catch
            {
                // On insert an empty or non-numeric id is not an error: it is replaced by the
                // value ObtenerSiguienteId returns for id_estatus, so callers may leave IdEstatus
                // empty when inserting.
                if (tipoAfectacionDB == TipoAfectacionBD.Insertar)
                {
                    IdEstatus = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_estatus", "remisiones_estatus").ToString();
                }
                else
                {
                    Error = true;
                    mensajesSistema.RegistrarMensaje("IdEstatus debe ser númerico");                    
                }
            }

            if (tipoAfectacionDB == TipoAfectacionBD.Insertar ||
                tipoAfectacionDB == TipoAfectacionBD.Actualizar)
            {
                if (DAUtileriasSIS.ObjectToString(Descripcion).Trim() == "")
                {
                    Error = true;
                    mensajesSistema.RegistrarMensaje("Debe de especificar la descripcion del Estatus");
                }
            }

            return !Error;
        }
        public Boolean Insertar(DAConexion cnx)
        {
            string Consulta;
            Boolean auxTransaccion = false;
            if (!Validar(cnx, TipoAfectacionBD.Insertar))
            {
                return false;
            }
            try
            {
                // Commit and rollback are issued only when this returns true. Otherwise the
                // statement runs without this method ending any transaction.
                auxTransaccion = cnx.BeginTransaction();

                Consulta = " insert into remisiones_estatus " +
                                "(            id_estatus," +
                                "            descripcion," +
                                "            id_usr," +
                                "            f_r," +
                                "            f_m)" +
                            "values( " +
                                        DAUtileriasSQL.NumeroParaSQL(IdEstatus) + "," +
                                "        " + DAUtileriasSQL.CadenaParaSQL(Descripcion) + "," +
                                "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                                "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                                "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
                cnx.ExecuteNonQuery(Consulta);
                if (auxTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception e)
            {
                if (auxTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Changes only descripcion, id_usr and f_m. id_estatus selects the row, and f_r keeps the
        /// time of the insert.
        /// </summary>
        public Boolean Modificar(DAConexion cnx)
        {
            string Consulta;
            Boolean auxTransaccion = false;
            if (!Validar(cnx, TipoAfectacionBD.Actualizar))
            {
                return false;
            }

            try
            {
                auxTransaccion = cnx.BeginTransaction();

                Consulta = " update   remisiones_estatus set" +
                            "        descripcion                       =" + DAUtileriasSQL.CadenaParaSQL(Descripcion) + "," +
                            "            id_usr                            =" + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                            "            f_m                               =" + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "" +
                            " where      id_estatus                        =" + DAUtileriasSQL.NumeroParaSQL(IdEstatus);
                cnx.ExecuteNonQuery(Consulta);
                if (auxTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception e)
            {
                if (auxTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Existence is not checked before the delete. Validation for Borrar only requires a
        /// numeric id.
        /// </summary>
        public Boolean Borrar(DAConexion cnx)
        {
            string Consulta;
            Boolean auxTransaccion = false;
            if (!Validar(cnx, TipoAfectacionBD.Borrar))
            {
                return false;
            }
            try
            {
                auxTransaccion = cnx.BeginTransaction();

                Consulta = " delete from   remisiones_estatus where id_estatus = " + DAUtileriasSQL.NumeroParaSQL(IdEstatus);
                cnx.ExecuteNonQuery(Consulta);

                if (auxTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception e)
            {
                if (auxTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
        /// <summary>
        /// Returns true on the first matching row and false when there is none. Any exception also
        /// gives false and records its message, including a DBNull f_r or f_m failing the DateTime
        /// cast.
        /// </summary>
        public Boolean Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            try
            {
                string Consulta = " select   * " +
                                " from     remisiones_estatus with(nolock) " +
                                " where " +
                                "   id_estatus = " + DAUtileriasSQL.NumeroParaSQL(IdEstatus);

                DataTable dt = cnx.CrearDataTable(Consulta);

                foreach (DataRow row in dt.Rows)
                {
                    // A fresh record replaces the held one, so the properties now report the
                    // loaded values.
                    registro = new RegistroDatos();
                    registro.idEstatus = row["id_estatus"].ToString();
                    registro.descripcion = row["descripcion"].ToString();
                    registro.idUsr = row["id_usr"].ToString();
                    registro.fR = (DateTime)row["f_r"];
                    registro.fM = (DateTime)row["f_m"];
                    return true;
                }
                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla monedas para id_remision = " + IdEstatus);
                return false;
            }
            catch (Exception e)
            {
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
    }
}
