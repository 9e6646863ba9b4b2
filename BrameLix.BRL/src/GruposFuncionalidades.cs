/*
 * Holds one row of grupos_funcionalidades, where a group may point to a parent group through
 * id_grupo_funcionalidad_sup, and reads or writes it through a DAConexion. Writes run Validar
 * first, which resets MensajesSistema, then execute their SQL in a transaction that they commit or
 * roll back themselves. Failures end as a false return plus messages. A blank parent id is the
 * special case: Validar accepts it, the write methods store it as SQL null, and it reads back as
 * an empty string.
 */
using BrameLix.DAL;
using System.Data;
using System;

namespace BrameLix.BRL

{
    public class GruposFuncionalidades
    {
        /// <summary>
        /// Field bag filled either by Consultar or directly by the selector through the internal
        /// Registro property.
        /// </summary>
        public class RegistroDatos
        {
            public string IdGrupoFuncionalidad;
            public string Descripcion;
            /// <summary>
            /// Empty means no parent group; any other value must be the id of an existing group.
            /// </summary>
            public string IdGrupoFuncionalidadSup;
            public string IdUsr;
            public System.DateTime FR;
            public System.DateTime FM;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                IdGrupoFuncionalidad = "";
                Descripcion = "";
                IdGrupoFuncionalidadSup = "";
                IdUsr = "";
                // 1900-01-01 marks dates that have not been loaded.
                FR = new System.DateTime(1900, 1, 1);
                FM = new System.DateTime(1900, 1, 1);
            }
        }

        private RegistroDatos registro;
        /// <summary>
        /// Cleared by Validar and Consultar, and appended to by each failing step.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        public GruposFuncionalidades()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public string IdGrupoFuncionalidad
        {
            get { return registro.IdGrupoFuncionalidad; }
            set { registro.IdGrupoFuncionalidad = value; }
        }

        public string Descripcion
        {
            get { return registro.Descripcion; }
            set { registro.Descripcion = value; }
        }

        public string IdGrupoFuncionalidadSup
        {
            get { return registro.IdGrupoFuncionalidadSup; }
            set { registro.IdGrupoFuncionalidadSup = value; }
        }

        /// <summary>
        /// Set only from database reads; writes take the user from cnx.IdUsuario and the dates from
        /// the clock.
        /// </summary>
        public string IdUsr { get { return registro.IdUsr; } }
        public System.DateTime FR { get { return registro.FR; } }
        public System.DateTime FM { get { return registro.FM; } }

        internal RegistroDatos Registro { get { return registro; } }
        public DAMensajesSistema MensajesSistema { get { return mensajesSistema; } }

        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Collects every failed rule before returning. e_Borrar checks only the id; e_Insertar and
        /// e_Modificar also need a description and, when a parent is given, a parent that exists.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            int aux;
            mensajesSistema.Inicializar();
            bool errores = false;

            try
            {
                aux = int.Parse(IdGrupoFuncionalidad);
            }
            catch
            {
                errores = true;
                mensajesSistema.RegistrarMensaje("Debe especificar Id Grupo Funcionalidad");
            }

            if (tipoAfectacionBD == TipoAfectacionBD.e_Insertar || tipoAfectacionBD == TipoAfectacionBD.e_Modificar)
            {
                if (DAUtileriasSIS.ObjectToString(Descripcion).Trim() == "")
                {
                    errores = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Descripción");
                }

                // The parent is optional: null, "" or whitespace skip the lookup. For example "4"
                // is checked against the table, while "x" fails int.Parse and gets the same
                // message as a missing parent.
                if ((IdGrupoFuncionalidadSup ?? "").Trim() != string.Empty)
                {
                    try
                    {
                        if (!DAUtileriasSQL.ExisteRegistro(cnx, "grupos_funcionalidades",
                                                            "id_grupo_funcionalidad = " + int.Parse(IdGrupoFuncionalidadSup)))
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        errores = true;
                        mensajesSistema.RegistrarMensaje("Id Grupo Funcionalidad Sup no existe en la tabla Grupos Funcionalidades");
                    }
                }
            }

            return !errores;
        }

        public bool Insertar(DAConexion cnx)
        {
            int cantidadDatosAfectados;
            string cmdSQL;
            bool transaccionIniciada = false;

            try
            {
                // An unparsable id is replaced by the text of ObtenerSiguienteId's result before
                // Validar runs; a parsable one such as "8" is used as given. Exceptions from that
                // call are not caught.
                int.Parse(IdGrupoFuncionalidad);
            }
            catch
            {
                IdGrupoFuncionalidad = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_grupo_funcionalidad", "grupos_funcionalidades").ToString();
            }

            if (!Validar(cnx, TipoAfectacionBD.e_Insertar))
                return false;

            try
            {
                // Commit or rollback later happens only if this call reports that it began the
                // transaction.
                transaccionIniciada = cnx.BeginTransaction();

                // A blank parent is written as SQL null; otherwise the text goes in unquoted,
                // which Validar has shown parses as an integer. f_r and f_m both get the current
                // time.
                cmdSQL = " insert into grupos_funcionalidades ( " +
                         "            id_grupo_funcionalidad, " +
                         "            descripcion, " +
                         "            id_grupo_funcionalidad_sup, " +
                         "            id_usr, " +
                         "            f_r, " +
                         "            f_m) values(" + IdGrupoFuncionalidad + "," +
                         "        " + DAUtileriasSQL.CadenaParaSQL(Descripcion) + "," +
                         "        " + ((IdGrupoFuncionalidadSup ?? "").Trim() == "" ? " null " : IdGrupoFuncionalidadSup)+ "," +
                         "        " + cnx.IdUsuario + "," +
                         "        " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + "," +
                         "        " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + ")";

                cnx.DbCommand.CommandText = cmdSQL;
                cantidadDatosAfectados = cnx.DbCommand.ExecuteNonQuery();

                if (transaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (transaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        public bool Modificar(DAConexion cnx)
        {
            int cantidadDatosAfectados;
            string cmdSQL;
            bool transaccionIniciada = false;

            if (!Validar(cnx, TipoAfectacionBD.e_Modificar))
                return false;

            try
            {
                transaccionIniciada = cnx.BeginTransaction();

                // The parent is rewritten the same way as in Insertar, with blank becoming null;
                // f_r is not touched.
                cmdSQL = " update   grupos_funcionalidades set " +
                         "      descripcion            = " + DAUtileriasSQL.CadenaParaSQL(Descripcion) + "," +
                         "      id_grupo_funcionalidad_sup  = " + ((IdGrupoFuncionalidadSup ?? "").Trim() == "" ? " null " : IdGrupoFuncionalidadSup) + "," +
                         "      id_usr                 = " + cnx.IdUsuario + "," +
                         "      f_m                    = " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + " " +
                         " where    id_grupo_funcionalidad = " + IdGrupoFuncionalidad;

                cnx.DbCommand.CommandText = cmdSQL;
                // The affected-row count is not examined, so an id that matches no row still
                // returns true.
                cantidadDatosAfectados = cnx.DbCommand.ExecuteNonQuery();

                if (transaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (transaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Deletion is refused while any group names this one as its parent; only the id has to be
        /// valid.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {
            int cantidadDatosAfectados;
            string cmdSQL;
            bool transaccionIniciada = false;

            if (!Validar(cnx, TipoAfectacionBD.e_Borrar))
                return false;

            try
            {
                transaccionIniciada = cnx.BeginTransaction();

                // The check runs inside the transaction, and its exception is rolled back and
                // reported by the catch below.
                if (DAUtileriasSQL.ExisteRegistro(cnx, "grupos_funcionalidades", "id_grupo_funcionalidad_sup = " + IdGrupoFuncionalidad))
                {
                    throw new Exception("El Grupo de Funcionalidad no puede ser borrada porque tiene informción dependiente en la tabla Grupos Funcionalidades");
                }

                cmdSQL = " delete from   grupos_funcionalidades where  id_grupo_funcionalidad = " + IdGrupoFuncionalidad;

                cnx.DbCommand.CommandText = cmdSQL;
                cantidadDatosAfectados = cnx.DbCommand.ExecuteNonQuery();

                if (transaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (transaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads the group with IdGrupoFuncionalidad. With no matching row the fields stay as they
        /// were and true is returned; a non-numeric id or a NULL date column ends in the catch.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            string cmdSQL;
            DataTable tabla;

            mensajesSistema.Inicializar();

            try
            {
                cmdSQL = " select   t1.* " +
                         "from     grupos_funcionalidades t1 with(nolock) " +
                         "where    id_grupo_funcionalidad = " + int.Parse(IdGrupoFuncionalidad);

                tabla = cnx.CrearDataTable(cmdSQL);
                foreach (DataRow dataRow in tabla.Rows)
                {
                    registro.IdGrupoFuncionalidad = dataRow["id_grupo_funcionalidad"].ToString();
                    registro.Descripcion = dataRow["descripcion"].ToString();
                    // A NULL parent column becomes "" because DBNull.ToString returns an empty
                    // string, so a root group reads back with a blank parent and is written back
                    // as null.
                    registro.IdGrupoFuncionalidadSup = dataRow["id_grupo_funcionalidad_sup"].ToString();
                    registro.IdUsr = dataRow["id_usr"].ToString();
                    registro.FR = (System.DateTime)dataRow["f_r"];
                    registro.FM = (System.DateTime)dataRow["f_m"];
                }

                return true;
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

    }
}
