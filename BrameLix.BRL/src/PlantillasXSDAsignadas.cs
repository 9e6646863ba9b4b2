/*
 * Holds one row of the plantillas_xsd_asignadas table in a nested RegistroDatos, exposes its
 * columns as properties, and writes or reads that row through a DAConexion. Callers fill the
 * properties and call Validar and then Aplicar (or Insertar, Modificar or Borrar directly), or
 * call a Consultar method to load a row back into the same record. Most failures are caught and
 * returned as false, with the text added to mensajesSistema. Assignments are versioned by date: an
 * insert first closes the open assignment of the same owner and type by setting its fecha_hasta,
 * and Modificar is an insert with a new id and the server date. Validation parses the XSD text
 * with XmlSchema and checks that the owner exists in the sucursales, companias or asociados table.
 */
using BrameLix.DAL;
using System;
using System.Data;
using System.IO;
using System.Xml.Schema;

namespace BrameLix.BRL {
    public class PlantillasXSDAsignadas {
        /// <summary>
        /// Backing store for every public property; Inicializar resets it, and the Consultar
        /// methods overwrite it field by field when they find a row.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Collects the messages of the last operation. Validar and the Consultar methods clear it
        /// on entry; Insertar and Borrar clear it indirectly through their Validar call.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        //
        // Métodos Públicos
        //
        public PlantillasXSDAsignadas() {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        /// <summary>
        /// Kept as text. Validar rejects anything int.Parse cannot read, while Insertar first
        /// replaces such a value with the next free id.
        /// </summary>
        public string IdPlantillaXSD { get { return registro.IdPlantillaXSD; } set { registro.IdPlantillaXSD = value; } }
        /// <summary>
        /// Start of validity. Together with IdPlantillaXSD it is the key Consultar searches on, and
        /// Insertar and Borrar compare it against existing rows.
        /// </summary>
        public DateTime FechaDesde { get { return registro.FechaDesde; } set { registro.FechaDesde = value; } }
        public string Descripcion { get { return registro.Descripcion; } set { registro.Descripcion = value; } }
        /// <summary>
        /// Nullable so that Validar can report a missing type. Insertar and Borrar read .Value
        /// inside their try blocks, so a null here there becomes a recorded message and a false
        /// result.
        /// </summary>
        public TiposPlantillasXSD? TipoPlantilla { get { return registro.TipoPlantilla; } set { registro.TipoPlantilla = value; } }
        public string CadenaXSD { get { return registro.CadenaXSD; } set { registro.CadenaXSD = value; } }
        /// <summary>
        /// IdCompania, IdSucursal and IdAsociado are null after Inicializar and "" after a
        /// Consultar finds a database null; all checks treat null and whitespace alike as blank.
        /// </summary>
        public string IdCompania { get { return registro.IdCompania; } set { registro.IdCompania = value; } }
        public string IdSucursal { get { return registro.IdSucursal; } set { registro.IdSucursal = value; } }
        public string IdAsociado { get { return registro.IdAsociado; } set { registro.IdAsociado = value; } }
        public DateTime? FechaHasta { get { return registro.FechaHasta; } set { registro.FechaHasta = value; } }
        /// <summary>
        /// IdUsr, FR and FM are read-only here and are filled only by the Consultar methods;
        /// Insertar writes cnx.IdUsuario and DateTime.Now to those columns instead.
        /// </summary>
        public string IdUsr { get { return registro.IdUsr; } }
        public DateTime FR { get { return registro.FR; } }
        public DateTime FM { get { return registro.FM; } }
        /// <summary>
        /// Lets other classes of the assembly read and change the record directly.
        /// </summary>
        internal RegistroDatos Registro { get { return registro; } }
        public DAMensajesSistema MensajesSistema { get { return mensajesSistema; } }

        /// <summary>
        /// Resets the record to its defaults and clears the messages, so the object can be reused
        /// for a new row.
        /// </summary>
        public void Inicializar() {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Runs every check even after one fails, so a single call reports all problems at once;
        /// true means no error was found. For Borrar only the numeric id is checked, while Insertar
        /// and Modificar also check the description, type, XSD text and owner.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD) {
            bool hayErrores;
            mensajesSistema.Inicializar();
            hayErrores = false;
            try {
                // int.Parse throws on null, empty, non-digit or out-of-range text, e.g. "" or "A1"
                // fail and "12" passes; the value itself is discarded.
                int.Parse(IdPlantillaXSD);
            } catch {
                hayErrores = true;
                mensajesSistema.RegistrarMensaje("Id Plantilla debe ser numérico");
            }
            if (tipoAfectacionBD == TipoAfectacionBD.Insertar || tipoAfectacionBD == TipoAfectacionBD.Modificar) {
                if (DAUtileriasSIS.ObjectToString(Descripcion).Trim() == string.Empty) {
                    hayErrores = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Descripción");
                }
                if (TipoPlantilla == null) {
                    hayErrores = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Tipo de Plantilla");
                }
                // A blank CadenaXSD is also parsed below, where it fails again, so it yields this
                // message plus the parser's one.
                if (DAUtileriasSIS.ObjectToString(CadenaXSD).Trim() == string.Empty) {
                    hayErrores = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Cadena XSD");
                }
                // XmlSchema.Read sends its errors to SchemaValidationHandler instead of throwing,
                // so those only show up as entries in ListaMensajes. The set has no handler
                // attached, so Compile errors arrive as XmlSchemaException in the catch instead.
                try {
                    XmlSchema schema;
                    XmlSchemaSet schemaSet;
                    schema = XmlSchema.Read(new StringReader(CadenaXSD), SchemaValidationHandler);
                    schemaSet = new XmlSchemaSet();
                    schemaSet.Add(schema);
                    schemaSet.Compile();
                    // This count also includes messages from earlier checks in this call, which
                    // only sets hayErrores again.
                    if (mensajesSistema.ListaMensajes.Count > 0) {
                        hayErrores = true;
                    }
                } catch (Exception excepcion) {
                    hayErrores = true;
                    mensajesSistema.RegistrarMensaje(excepcion.Message);
                }
                // Together with the next block this enforces exactly one owner: a company or an
                // associate, never neither and never both.
                if ((IdCompania ?? "").Trim() == "") {
                    if ((IdAsociado ?? "").Trim() == "") {
                        hayErrores = true;
                        mensajesSistema.RegistrarMensaje("Debe especificar la Compañía o el Asociado dueño de la Plantilla");
                    }
                }
                if ((IdCompania ?? "").Trim() != "") {
                    if ((IdAsociado ?? "").Trim() != "") {
                        hayErrores = true;
                        mensajesSistema.RegistrarMensaje("Debe especificar la Compañía o el Asociado dueño de la Plantilla; pero no ambos");
                    }
                }
                // Existence check for the owner: a company with a branch must exist as a pair in
                // sucursales, a company alone in companias, otherwise the associate in asociados.
                // The throw inside each try makes a missing row and a failing query end up the
                // same way, as a message.
                if ((IdCompania ?? "").Trim() != "") {
                    if ((IdSucursal ?? "").Trim() != "") {
                        try {
                            // NumeroParaSQL formats each id for the where clause that
                            // ExisteRegistro is given as text.
                            if (!DAUtileriasSQL.ExisteRegistro(cnx, "sucursales", " id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) + " and id_sucursal = " + DAUtileriasSQL.NumeroParaSQL(IdSucursal))) {
                                throw new Exception("Id Compañía + Id Sucursal deben existir en la tabla Sucursales");
                            }
                        } catch (Exception excepcion) {
                            hayErrores = true;
                            mensajesSistema.RegistrarMensaje(excepcion.Message);
                        }
                    } else {
                        try {
                            if (!DAUtileriasSQL.ExisteRegistro(cnx, "companias", " id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania))) {
                                throw new Exception("Id Compañía debe existir en la tabla Compañías");
                            }
                        } catch (Exception excepcion) {
                            hayErrores = true;
                            mensajesSistema.RegistrarMensaje(excepcion.Message);
                        }
                    }
                } else {
                    try {
                        if (!DAUtileriasSQL.ExisteRegistro(cnx, "asociados", " id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado))) {
                            throw new Exception("Id Asociado debe existir en la tabla de Asociados");
                        }
                    } catch (Exception excepcion) {
                        hayErrores = true;
                        mensajesSistema.RegistrarMensaje(excepcion.Message);
                    }
                }
            }
            return !hayErrores;
        }

        //
        // Métodos de uso interno
        //
        private void SchemaValidationHandler(object sender, ValidationEventArgs args) {
            mensajesSistema.RegistrarMensaje(args.Message);
        }

        //
        // Métodos Públicos
        //
        public bool Aplicar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD) {
            switch (tipoAfectacionBD) {
                case TipoAfectacionBD.Insertar:
                    return Insertar(cnx);
                case TipoAfectacionBD.Modificar:
                    return Modificar(cnx);
                case TipoAfectacionBD.Borrar:
                    return Borrar(cnx);
                default:
                    mensajesSistema.RegistrarMensaje("Error de Programacipón: tipoAfectacionBD debe ser Insertar, Modificar o Borrar");
                    return false;
            }
        }

        /// <summary>
        /// Order matters: assign an id, validate, open the transaction, normalize owners, check for
        /// later referenced versions, close the current open assignment, insert, commit. Any
        /// exception after the transaction starts is rolled back and recorded.
        /// </summary>
        public bool Insertar(DAConexion cnx) {
            string cmd;
            string where;
            bool usarTransaccion;
            try {
                // A non-numeric id, such as the "" left by Inicializar or Modificar, is replaced
                // by ObtenerSiguienteId on id_plantilla_xsd. That call is outside the try, so an
                // error there is not caught by this method.
                int.Parse(IdPlantillaXSD);
            } catch {
                IdPlantillaXSD = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_plantilla_xsd", "plantillas_xsd_asignadas").ToString();
            }
            // Validar clears mensajesSistema, so only its own messages remain when it fails.
            if (!Validar(cnx, TipoAfectacionBD.Insertar)) {
                return false;
            }
            usarTransaccion = false;
            try {
                // Commit and rollback below happen only when this call returned true.
                usarTransaccion = cnx.BeginTransaction();
                // Turns null owners into "" so the SQL builders below can test with plain equality
                // to "".
                IdCompania = (IdCompania ?? "").Trim();
                IdSucursal = (IdSucursal ?? "").Trim();
                IdAsociado = (IdAsociado ?? "").Trim();
                where = " t2.id_cfd            = t1.id_cfd " +
                        "and     t3.id_plantilla_xsd  = t2.id_plantilla_xsd " +
                        "and     t3.tipo_plantilla    = " + ((int)TipoPlantilla.Value).ToString() + " " +
                        "and     t3.fecha_desde      >= " + DAUtileriasSQL.FechaHoraParaSQL(FechaDesde);
                // Refuses the insert when some cfd row, through cfd_plantillas_xsd, uses an
                // assignment of the same type whose fecha_desde is at or after the new FechaDesde.
                // The join does not filter by owner, so such a row of any owner blocks it.
                // Example: new FechaDesde 10:00 and a used assignment of the same type starting
                // 11:00 makes the insert fail.
                if (DAUtileriasSQL.ExisteRegistro(cnx, "cfd t1, cfd_plantillas_xsd t2, plantillas_xsd_asignadas t3", where)) {
                    // Thrown inside the try, so it ends in rollback, a message and false.
                    throw new Exception("No se puede asignar una plantilla con esa fecha de vigencia porque ya existe otra con fecha de vigencia posterior");
                }
                // Closes the currently open assignment of the same owner and type by stamping
                // fecha_hasta with the server time. Blank owners are matched with "is null"
                // because "= null" never matches in SQL; for company 5 alone it reads "id_compania
                // = 5 and id_sucursal is null and id_asociado is null".
                cmd = 
                    " update   plantillas_xsd_asignadas " +
                    " set      fecha_hasta    = " + DAUtileriasSQL.FechaHoraParaSQL(DAUtileriasSQL.ObtenerFechaServidor(cnx)) + " " +
                    " where    id_compania      " + (IdCompania == "" ? " is null " : " = " + DAUtileriasSQL.NumeroParaSQL(IdCompania)) + " " +
                    " and          id_sucursal      " + (IdSucursal == "" ? " is null " : " = " + DAUtileriasSQL.NumeroParaSQL(IdSucursal)) + " " +
                    " and          id_asociado      " + (IdAsociado == "" ? " is null " : " = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado)) + " " +
                    " and          tipo_plantilla = " + ((int)TipoPlantilla.Value).ToString() + " " +
                    " and          fecha_hasta is null";
                cnx.ExecuteNonQuery(cmd);
                // The new row takes FechaHasta from the property, normally null, so it becomes the
                // open assignment; id_usr comes from the connection and f_r and f_m from the local
                // clock, not the server.
                cmd =
                    " insert into plantillas_xsd_asignadas (" +
                    "            id_plantilla_xsd," +
                    "            fecha_desde," +
                    "            descripcion," +
                    "            tipo_plantilla," +
                    "            cadena_xsd," +
                    "            id_compania," +
                    "            id_sucursal," +
                    "            id_asociado," +
                    "            fecha_hasta," +
                    "            id_usr," +
                    "            f_r," +
                    "            f_m) values(" +
                    DAUtileriasSQL.NumeroParaSQL(IdPlantillaXSD) + "," +
                    "        " + DAUtileriasSQL.FechaHoraParaSQL(FechaDesde) + "," +
                    "        " + DAUtileriasSQL.CadenaParaSQL(Descripcion) + ", " +
                    "        " + DAUtileriasSQL.NumeroParaSQL(((int)TipoPlantilla.Value).ToString()) + "," +
                    "        " + DAUtileriasSQL.CadenaParaSQL(CadenaXSD) + "," +
                    "        " + (IdCompania.Trim() == "" ? " null " : DAUtileriasSQL.NumeroParaSQL(IdCompania)) + "," +
                    "        " + (IdSucursal.Trim() == "" ? " null " : DAUtileriasSQL.NumeroParaSQL(IdSucursal)) + "," +
                    "        " + (IdAsociado.Trim() == "" ? " null " : DAUtileriasSQL.NumeroParaSQL(IdAsociado)) + "," +
                    "        " + (FechaHasta == null ? " null " : DAUtileriasSQL.FechaHoraParaSQL((DateTime)FechaHasta)) + "," +
                    "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                    "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                    "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
                cnx.ExecuteNonQuery(cmd);
                if (usarTransaccion) {
                    cnx.CommitTransaction();
                }
                return true;
            } catch (Exception excepcion) {
                if (usarTransaccion) {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(excepcion.Message);
                return false;
            }
        }

        /// <summary>
        /// Does not update in place: clearing the id makes Insertar draw a new one, and FechaDesde
        /// becomes the server time. The edited values become a new version and Insertar closes the
        /// old open one.
        /// </summary>
        public bool Modificar(DAConexion cnx) {
            IdPlantillaXSD = "";
            FechaDesde = DAUtileriasSQL.ObtenerFechaServidor(cnx);
            return Insertar(cnx);
        }

        /// <summary>
        /// Validar checks only the numeric id here. The same referenced-version query then decides
        /// between two outcomes: if a cfd uses a same-type assignment starting at or after
        /// FechaDesde, the rows stay and the open one is closed; otherwise the owner's rows of this
        /// type from FechaDesde on are deleted.
        /// </summary>
        public bool Borrar(DAConexion cnx) {
            string cmd;
            string where;
            bool usarTransaccion;
            if (!Validar(cnx, TipoAfectacionBD.Borrar)) {
                return false;
            }
            usarTransaccion = false;
            try {
                usarTransaccion = cnx.BeginTransaction();
                IdCompania = (IdCompania ?? "").Trim();
                IdSucursal = (IdSucursal ?? "").Trim();
                IdAsociado = (IdAsociado ?? "").Trim();
                where = " t2.id_cfd            = t1.id_cfd " +
                        "and     t3.id_plantilla_xsd  = t2.id_plantilla_xsd " +
                        "and     t3.tipo_plantilla    = " + ((int)TipoPlantilla.Value).ToString() + " " +
                        "and     t3.fecha_desde      >= " + DAUtileriasSQL.FechaHoraParaSQL(FechaDesde);
                // Same join as in Insertar, again not filtered by owner.
                if (DAUtileriasSQL.ExisteRegistro(cnx, "cfd t1, cfd_plantillas_xsd t2, plantillas_xsd_asignadas t3", where)) {
                    cmd =
                        " update   plantillas_xsd_asignadas " +
                        " set      fecha_hasta    = " + DAUtileriasSQL.FechaHoraParaSQL(DAUtileriasSQL.ObtenerFechaServidor(cnx)) + " " +
                        " where    id_compania      " + (IdCompania == "" ? " is null " : " = " + DAUtileriasSQL.NumeroParaSQL(IdCompania)) + " " +
                        " and          id_sucursal      " + (IdSucursal == "" ? " is null " : " = " + DAUtileriasSQL.NumeroParaSQL(IdSucursal)) + " " +
                        " and          id_asociado      " + (IdAsociado == "" ? " is null " : " = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado)) + " " +
                        " and          tipo_plantilla = " + ((int)TipoPlantilla.Value).ToString() + " " +
                        " and          fecha_hasta is null";
                    cnx.ExecuteNonQuery(cmd);
                } else {
                    // The delete is filtered by owner, type and fecha_desde but not by
                    // id_plantilla_xsd, so every version of this owner and type starting at or
                    // after FechaDesde is removed.
                    cmd =
                        " delete   plantillas_xsd_asignadas " +
                        " where    id_compania       " + (IdCompania == "" ? " is null " : " = " + DAUtileriasSQL.NumeroParaSQL(IdCompania)) + " " +
                        " and          id_sucursal       " + (IdSucursal == "" ? " is null " : " = " + DAUtileriasSQL.NumeroParaSQL(IdSucursal)) + " " +
                        " and          id_asociado       " + (IdAsociado == "" ? " is null " : " = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado)) + " " +
                        " and          tipo_plantilla  = " + ((int)TipoPlantilla.Value).ToString() + " " +
                        " and          fecha_desde    >= " + DAUtileriasSQL.FechaHoraParaSQL(FechaDesde);
                    cnx.ExecuteNonQuery(cmd);
                }
                if (usarTransaccion) {
                    cnx.CommitTransaction();
                }
                return true;
            } catch (Exception excepcion) {
                if (usarTransaccion) {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(excepcion.Message);
                return false;
            }
        }
        /// <summary>
        /// Loads the row with this exact id and fecha_desde. with(nolock) reads without taking
        /// shared locks, so uncommitted data can be returned. The loop returns on its first row, so
        /// no row means false with a message.
        /// </summary>
        public bool Consultar(DAConexion cnx) {
            string cmd;
            DataTable dataTable;
            mensajesSistema.Inicializar();
            try {
                cmd =
                    " select   * " +
                    " from     plantillas_xsd_asignadas with(nolock) " +
                    " where    id_plantilla_xsd = " + DAUtileriasSQL.NumeroParaSQL(IdPlantillaXSD) + " " +
                    " and          fecha_desde      = " + DAUtileriasSQL.FechaHoraParaSQL(FechaDesde);
                dataTable = cnx.CrearDataTable(cmd);
                foreach (DataRow fila in dataTable.Rows) {
                    // Fields are assigned one by one, so a cast that throws partway leaves the
                    // record partly overwritten while the method returns false.
                    registro.IdPlantillaXSD = fila["id_plantilla_xsd"].ToString();
                    registro.FechaDesde = (DateTime)fila["fecha_desde"];
                    registro.Descripcion = fila["descripcion"].ToString();
                    // Unboxing into the enum needs the column's stored type to match the enum's
                    // underlying type, otherwise InvalidCastException is caught below.
                    registro.TipoPlantilla = (TiposPlantillasXSD)fila["tipo_plantilla"];
                    registro.CadenaXSD = fila["cadena_xsd"].ToString();
                    // Database nulls in the owner columns become "", and a null fecha_hasta
                    // becomes a null DateTime?.
                    registro.IdCompania = fila["id_compania"].Equals(DBNull.Value) ? "" : fila["id_compania"].ToString();
                    registro.IdSucursal = fila["id_sucursal"].Equals(DBNull.Value) ? "" : fila["id_sucursal"].ToString();
                    registro.IdAsociado = fila["id_asociado"].Equals(DBNull.Value) ? "" : fila["id_asociado"].ToString();
                    registro.FechaHasta = fila["fecha_hasta"].Equals(DBNull.Value) ? null : (DateTime?)fila["fecha_hasta"];
                    registro.IdUsr = fila["id_usr"].ToString();
                    registro.FR = (DateTime)fila["f_r"];
                    registro.FM = (DateTime)fila["f_m"];
                    return true;
                }
                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla Plantillas XSD para Id Plantilla = " + IdPlantillaXSD);
                return false;
            } catch (Exception excepcion) {
                mensajesSistema.RegistrarMensaje(excepcion.Message);
                return false;
            }
        }

        /// <summary>
        /// Looks up by id only. If several rows share the id with different fecha_desde, the first
        /// one the query returns is loaded, and the query has no ORDER BY.
        /// </summary>
        public bool ConsultarParaPlantillaXML(DAConexion cnx) {
            string cmd;
            DataTable dataTable;
            mensajesSistema.Inicializar();
            try {
                cmd =
                    " select   * " +
                    " from     plantillas_xsd_asignadas with(nolock) " +
                    " where    id_plantilla_xsd = " + DAUtileriasSQL.NumeroParaSQL(IdPlantillaXSD);
                dataTable = cnx.CrearDataTable(cmd);
                foreach (DataRow fila in dataTable.Rows) {
                    registro.IdPlantillaXSD = fila["id_plantilla_xsd"].ToString();
                    registro.FechaDesde = (DateTime)fila["fecha_desde"];
                    registro.Descripcion = fila["descripcion"].ToString();
                    registro.TipoPlantilla = (TiposPlantillasXSD)fila["tipo_plantilla"];
                    registro.CadenaXSD = fila["cadena_xsd"].ToString();
                    registro.IdCompania = fila["id_compania"].Equals(DBNull.Value) ? "" : fila["id_compania"].ToString();
                    registro.IdSucursal = fila["id_sucursal"].Equals(DBNull.Value) ? "" : fila["id_sucursal"].ToString();
                    registro.IdAsociado = fila["id_asociado"].Equals(DBNull.Value) ? "" : fila["id_asociado"].ToString();
                    registro.FechaHasta = fila["fecha_hasta"].Equals(DBNull.Value) ? null : (DateTime?)fila["fecha_hasta"];
                    registro.IdUsr = fila["id_usr"].ToString();
                    registro.FR = (DateTime)fila["f_r"];
                    registro.FM = (DateTime)fila["f_m"];
                    return true;
                }
                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla Plantillas XSD para Id Plantilla = " + IdPlantillaXSD);
                return false;
            } catch (Exception excepcion) {
                mensajesSistema.RegistrarMensaje(excepcion.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads the open (fecha_hasta null) company-level assignment of the given type, i.e. one
        /// with no branch; id_asociado is not part of the filter.
        /// </summary>
        public bool ConsultarActualPorCompania(DAConexion cnx, string idCompania, TiposPlantillasXSD tipoPlantillaXSD) {
            string cmd;
            DataTable dataTable;
            mensajesSistema.Inicializar();
            try {
                cmd =
                    " select   * " +
                    " from     plantillas_xsd_asignadas with(nolock) " +
                    " where    id_compania    = " + DAUtileriasSQL.NumeroParaSQL(idCompania) + " " +
                    " and          tipo_plantilla = " + ((int)tipoPlantillaXSD).ToString() + " " +
                    " and          id_sucursal is null " +
                    " and          fecha_hasta is null";
                dataTable = cnx.CrearDataTable(cmd);
                foreach (DataRow fila in dataTable.Rows) {
                    registro.IdPlantillaXSD = fila["id_plantilla_xsd"].ToString();
                    registro.FechaDesde = (DateTime)fila["fecha_desde"];
                    registro.Descripcion = fila["descripcion"].ToString();
                    registro.TipoPlantilla = (TiposPlantillasXSD)fila["tipo_plantilla"];
                    registro.CadenaXSD = fila["cadena_xsd"].ToString();
                    registro.IdCompania = fila["id_compania"].Equals(DBNull.Value) ? "" : fila["id_compania"].ToString();
                    registro.IdSucursal = fila["id_sucursal"].Equals(DBNull.Value) ? "" : fila["id_sucursal"].ToString();
                    registro.IdAsociado = fila["id_asociado"].Equals(DBNull.Value) ? "" : fila["id_asociado"].ToString();
                    registro.FechaHasta = fila["fecha_hasta"].Equals(DBNull.Value) ? null : (DateTime?)fila["fecha_hasta"];
                    registro.IdUsr = fila["id_usr"].ToString();
                    registro.FR = (DateTime)fila["f_r"];
                    registro.FM = (DateTime)fila["f_m"];
                    return true;
                }
                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla Plantillas XSD para Id Plantilla = " + IdPlantillaXSD);
                return false;
            } catch (Exception excepcion) {
                mensajesSistema.RegistrarMensaje(excepcion.Message);
                return false;
            }
        }

        /// <summary>
        /// Same as the company lookup but for one branch: both ids must match and the assignment
        /// must still be open.
        /// </summary>
        public bool ConsultarActualPorSucursal(DAConexion cnx, string idCompania, string idSucursal, TiposPlantillasXSD tipoPlantillaXSD) {
            string cmd;
            DataTable dataTable;
            mensajesSistema.Inicializar();
            try {
                cmd =
                    " select   * " +
                    " from     plantillas_xsd_asignadas with(nolock) " +
                    " where    id_compania    = " + DAUtileriasSQL.NumeroParaSQL(idCompania) + " " +
                    " and          id_sucursal    = " + DAUtileriasSQL.NumeroParaSQL(idSucursal) + " " +
                    " and          tipo_plantilla = " + ((int)tipoPlantillaXSD).ToString() + " " +
                    " and          fecha_hasta is null";
                dataTable = cnx.CrearDataTable(cmd);
                foreach (DataRow fila in dataTable.Rows) {
                    registro.IdPlantillaXSD = fila["id_plantilla_xsd"].ToString();
                    registro.FechaDesde = (DateTime)fila["fecha_desde"];
                    registro.Descripcion = fila["descripcion"].ToString();
                    registro.TipoPlantilla = (TiposPlantillasXSD)fila["tipo_plantilla"];
                    registro.CadenaXSD = fila["cadena_xsd"].ToString();
                    registro.IdCompania = fila["id_compania"].Equals(DBNull.Value) ? "" : fila["id_compania"].ToString();
                    registro.IdSucursal = fila["id_sucursal"].Equals(DBNull.Value) ? "" : fila["id_sucursal"].ToString();
                    registro.IdAsociado = fila["id_asociado"].Equals(DBNull.Value) ? "" : fila["id_asociado"].ToString();
                    registro.FechaHasta = fila["fecha_hasta"].Equals(DBNull.Value) ? null : (DateTime?)fila["fecha_hasta"];
                    registro.IdUsr = fila["id_usr"].ToString();
                    registro.FR = (DateTime)fila["f_r"];
                    registro.FM = (DateTime)fila["f_m"];
                    return true;
                }
                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla Plantillas XSD para Id Plantilla = " + IdPlantillaXSD);
                return false;
            } catch (Exception excepcion) {
                mensajesSistema.RegistrarMensaje(excepcion.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads the open assignment of the given type whose id_asociado matches.
        /// </summary>
        public bool ConsultarActualPorAsociado(DAConexion cnx, string idAsociado, TiposPlantillasXSD tipoPlantillaXSD) {
            string cmd;
            DataTable dataTable;
            mensajesSistema.Inicializar();
            try {
                cmd =
                    " select   * " +
                    " from     plantillas_xsd_asignadas with(nolock) " +
                    " where    id_asociado = " + DAUtileriasSQL.NumeroParaSQL(idAsociado) + " " +
                    " and          tipo_plantilla = " + ((int)tipoPlantillaXSD).ToString() + " " +
                    " and          fecha_hasta is null";
                dataTable = cnx.CrearDataTable(cmd);
                foreach (DataRow fila in dataTable.Rows) {
                    registro.IdPlantillaXSD = fila["id_plantilla_xsd"].ToString();
                    registro.FechaDesde = (DateTime)fila["fecha_desde"];
                    registro.Descripcion = fila["descripcion"].ToString();
                    registro.TipoPlantilla = (TiposPlantillasXSD)fila["tipo_plantilla"];
                    registro.CadenaXSD = fila["cadena_xsd"].ToString();
                    registro.IdCompania = fila["id_compania"].Equals(DBNull.Value) ? "" : fila["id_compania"].ToString();
                    registro.IdSucursal = fila["id_sucursal"].Equals(DBNull.Value) ? "" : fila["id_sucursal"].ToString();
                    registro.IdAsociado = fila["id_asociado"].Equals(DBNull.Value) ? "" : fila["id_asociado"].ToString();
                    registro.FechaHasta = fila["fecha_hasta"].Equals(DBNull.Value) ? null : (DateTime?)fila["fecha_hasta"];
                    registro.IdUsr = fila["id_usr"].ToString();
                    registro.FR = (DateTime)fila["f_r"];
                    registro.FM = (DateTime)fila["f_m"];
                    return true;
                }
                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla Plantillas XSD para Id Plantilla = " + IdPlantillaXSD);
                return false;
            } catch (Exception excepcion) {
                mensajesSistema.RegistrarMensaje(excepcion.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads the company-level assignment valid at fecha: started at or before it, and closed
        /// at or after it or still open. Because an insert closes the old row with a later server
        /// time than a Modificar's FechaDesde, an instant near a change can match two rows, and the
        /// first one returned wins.
        /// </summary>
        public bool ConsultarEnFechaPorCompania(DAConexion cnx, string idCompania, DateTime fecha, TiposPlantillasXSD tipoPlantillaXSD) {
            string cmd;
            DataTable dataTable;
            mensajesSistema.Inicializar();
            try {
                cmd =
                    " select   * " +
                    " from     plantillas_xsd_asignadas with(nolock) " +
                    " where    id_compania    = " + DAUtileriasSQL.NumeroParaSQL(idCompania) + " " +
                    " and          fecha_desde   <= " + DAUtileriasSQL.FechaHoraParaSQL(fecha) + " " +
                    " and         (fecha_hasta   >= " + DAUtileriasSQL.FechaHoraParaSQL(fecha) + " or " +
                    "              fecha_hasta is null) " +
                    " and          tipo_plantilla = " + ((int)tipoPlantillaXSD).ToString() + " " +
                    " and          id_sucursal is null ";
                dataTable = cnx.CrearDataTable(cmd);
                foreach (DataRow fila in dataTable.Rows) {
                    registro.IdPlantillaXSD = fila["id_plantilla_xsd"].ToString();
                    registro.FechaDesde = (DateTime)fila["fecha_desde"];
                    registro.Descripcion = fila["descripcion"].ToString();
                    registro.TipoPlantilla = (TiposPlantillasXSD)fila["tipo_plantilla"];
                    registro.CadenaXSD = fila["cadena_xsd"].ToString();
                    registro.IdCompania = fila["id_compania"].Equals(DBNull.Value) ? "" : fila["id_compania"].ToString();
                    registro.IdSucursal = fila["id_sucursal"].Equals(DBNull.Value) ? "" : fila["id_sucursal"].ToString();
                    registro.IdAsociado = fila["id_asociado"].Equals(DBNull.Value) ? "" : fila["id_asociado"].ToString();
                    registro.FechaHasta = fila["fecha_hasta"].Equals(DBNull.Value) ? null : (DateTime?)fila["fecha_hasta"];
                    registro.IdUsr = fila["id_usr"].ToString();
                    registro.FR = (DateTime)fila["f_r"];
                    registro.FM = (DateTime)fila["f_m"];
                    return true;
                }
                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla Plantillas XSD para Id Plantilla = " + IdPlantillaXSD);
                return false;
            } catch (Exception excepcion) {
                mensajesSistema.RegistrarMensaje(excepcion.Message);
                return false;
            }
        }

        /// <summary>
        /// Plain field holder behind the properties; it has no logic beyond setting defaults.
        /// </summary>
        public class RegistroDatos {
            public string IdPlantillaXSD;
            public DateTime FechaDesde;
            public string Descripcion;
            public TiposPlantillasXSD? TipoPlantilla;
            public string CadenaXSD;
            public string IdCompania;
            public string IdSucursal;
            public string IdAsociado;
            public DateTime? FechaHasta;
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;

            public RegistroDatos() {
                Inicializar();
            }
            /// <summary>
            /// Also called from the constructor, so a new record always starts with these defaults.
            /// </summary>
            public void Inicializar() {
                IdPlantillaXSD = "";
                // Local clock time, so a record inserted without setting FechaDesde starts its
                // validity at creation of the object.
                FechaDesde = DateTime.Now;
                Descripcion = "";
                TipoPlantilla = null;
                CadenaXSD = "";
                // Owners start as null rather than ""; every check in the outer class handles both
                // as blank.
                IdCompania = null;
                IdSucursal = null;
                IdAsociado = null;
                FechaHasta = null;
                IdUsr = "";
                // FR and FM keep this fixed value until a Consultar method loads real ones.
                FR = new DateTime(1900, 1, 1);
                FM = new DateTime(1900, 1, 1);
            }
        }
    }
}
