/*
 * Keeps one emitter record, tied to a CFD id, in memory and moves it to and from the cfd_emisor
 * table through an open DAConexion. Every public property reads or writes a private RegistroDatos
 * holder, and the setters are internal, so only code in this assembly fills the record. Insertar,
 * Modificar and Borrar each run Validar first, then build a SQL string from the holder. They run
 * it inside a transaction, which they commit or roll back only when they opened it themselves.
 * Consultar refills the holder from the database, and every failure is reported as a text message
 * in the shared DAMensajesSistema together with a false return.
 */
using System;
using System.Data;
using BrameLix.DAL;
namespace BrameLix.BRL {
  /// <summary>
  /// Clase para manejar la capa de negocios de CFD -> Emisor
  /// </summary>
  public class CFDEmisor {
    /// <summary>
    /// Single store for all field values: the properties read and write it, Inicializar resets it,
    /// and Consultar overwrites it from a table row.
    /// </summary>
    private RegistroDatos registro;
    /// <summary>
    /// Collects validation and database error texts. Validar and Consultar clear it on entry, so
    /// after a false return it holds only that call's messages.
    /// </summary>
    private DAMensajesSistema mensajesSistema;

    /// <summary>
    /// The new holder starts with every string empty and both dates set to the current time, so
    /// IdCFD is empty until a caller sets it.
    /// </summary>
    public CFDEmisor() {
      registro = new RegistroDatos();
      mensajesSistema = new DAMensajesSistema();
    }

    /// <summary>
    /// idCFD 
    /// </summary>
    public string IdCFD {
      // Kept as text, but Validar, Modificar, Borrar and Consultar all run long.Parse on it, so an
      // empty or non-numeric value makes those calls fail.
      get { return registro.IdCFD; }
      internal set { registro.IdCFD = value; }
    }

    /// <summary>
    /// RFC
    /// </summary>
    public string RFC {
      get { return registro.RFC; }
      internal set {
        // Removes every space and hyphen before storing, e.g. "AB-C 12" is stored as "ABC12".
        // Passing null throws a NullReferenceException from Replace.
        registro.RFC = value.Replace(" ", "").Replace("-", "");
      }
    }

    /// <summary>
    /// Nombre 
    /// </summary>
    public string Nombre {
      get { return registro.Nombre; }
      internal set { registro.Nombre = value; }
    }

    /// <summary>
    /// RegimenFiscal
    /// </summary>
    public string RegimenFiscal {
      get { return registro.RegimenFiscal; }
      internal set { registro.RegimenFiscal = value; }
    }

    /// <summary>
    /// Calle
    /// </summary>
    public string Calle {
      get { return registro.Calle; }
      internal set { registro.Calle = value; }
    }


    /// <summary>
    /// NumeroExterior
    /// </summary>
    public string NumeroExterior {
      get { return registro.NumeroExterior; }
      internal set { registro.NumeroExterior = value; }
    }

    /// <summary>
    /// NumeroInterior
    /// </summary>
    public string NumeroInterior {
      get { return registro.NumeroInterior; }
      internal set { registro.NumeroInterior = value; }
    }

    /// <summary>
    /// Colonia
    /// </summary>
    public string Colonia {
      get { return registro.Colonia; }
      internal set { registro.Colonia = value; }
    }

    /// <summary>
    /// Localidad
    /// </summary>
    public string Localidad {
      get { return registro.Localidad; }
      internal set { registro.Localidad = value; }
    }

    /// <summary>
    /// Referencia
    /// </summary>
    public string Referencia {
      get { return registro.Referencia; }
      internal set { registro.Referencia = value; }
    }

    /// <summary>
    /// Municipio
    /// </summary>
    public string Municipio {
      get { return registro.Municipio; }
      internal set { registro.Municipio = value; }
    }

    /// <summary>
    /// Estado
    /// </summary>
    public string Estado {
      get { return registro.Estado; }
      internal set { registro.Estado = value; }
    }

    /// <summary>
    /// Pais
    /// </summary>
    public string Pais {
      get { return registro.Pais; }
      internal set { registro.Pais = value; }
    }

    /// <summary>
    /// CodigoPostal
    /// </summary>
    public string CodigoPostal {
      get { return registro.CodigoPostal; }
      internal set { registro.CodigoPostal = value; }
    }

    /// <summary>
    /// CalleExpedicion
    /// </summary>
    public string CalleExpedicion {
      // The Expedicion properties mirror the address properties above and map to the columns
      // ending in _expedido_en in Insertar, Modificar and Consultar.
      get { return registro.CalleExpedicion; }
      internal set { registro.CalleExpedicion = value; }
    }


    /// <summary>
    /// NumeroExteriorExpedicion
    /// </summary>
    public string NumeroExteriorExpedicion {
      get { return registro.NumeroExteriorExpedicion; }
      internal set { registro.NumeroExteriorExpedicion = value; }
    }

    /// <summary>
    /// NumeroInteriorExpedicion
    /// </summary>
    public string NumeroInteriorExpedicion {
      get { return registro.NumeroInteriorExpedicion; }
      internal set { registro.NumeroInteriorExpedicion = value; }
    }

    /// <summary>
    /// ColoniaExpedicion
    /// </summary>
    public string ColoniaExpedicion {
      get { return registro.ColoniaExpedicion; }
      internal set { registro.ColoniaExpedicion = value; }
    }

    /// <summary>
    /// LocalidadExpedicion
    /// </summary>
    public string LocalidadExpedicion {
      get { return registro.LocalidadExpedicion; }
      internal set { registro.LocalidadExpedicion = value; }
    }

    /// <summary>
    /// ReferenciaExpedicion
    /// </summary>
    public string ReferenciaExpedicion {
      get { return registro.ReferenciaExpedicion; }
      internal set { registro.ReferenciaExpedicion = value; }
    }

    /// <summary>
    /// MunicipioExpedicion
    /// </summary>
    public string MunicipioExpedicion {
      get { return registro.MunicipioExpedicion; }
      internal set { registro.MunicipioExpedicion = value; }
    }

    /// <summary>
    /// EstadoExpedicion
    /// </summary>
    public string EstadoExpedicion {
      get { return registro.EstadoExpedicion; }
      internal set { registro.EstadoExpedicion = value; }
    }

    /// <summary>
    /// PaisExpedicion
    /// </summary>
    public string PaisExpedicion {
      get { return registro.PaisExpedicion; }
      internal set { registro.PaisExpedicion = value; }
    }

    /// <summary>
    /// CodigoPostalExpedicion
    /// </summary>
    public string CodigoPostalExpedicion {
      get { return registro.CodigoPostalExpedicion; }
      internal set { registro.CodigoPostalExpedicion = value; }
    }


    /// <summary>
    /// Id usuario
    /// </summary>
    public string IdUsr {
      // Read-only: only Consultar sets it, from the id_usr column. Insertar and Modificar write
      // cnx.IdUsuario to that column, not this value.
      get { return registro.IdUsr; }
    }

    /// <summary>
    /// Fecha registro
    /// </summary>
    public DateTime FR {
      // Holds the time the holder was initialised until Consultar loads f_r from the row.
      get { return registro.FR; }
    }

    /// <summary>
    /// Fecha modificacion
    /// </summary>
    public DateTime FM {
      get { return registro.FM; }
    }

    /// <summary>
    /// Gives other classes in the assembly direct access to the fields, which skips the space and
    /// hyphen stripping done by the RFC setter.
    /// </summary>
    internal RegistroDatos Registro {
      get { return registro; }
    }

    /// <summary>
    /// Returns the same instance every time, so callers can read the messages left by the last
    /// Validar, Insertar, Modificar, Borrar or Consultar.
    /// </summary>
    public DAMensajesSistema MensajesSistema {
      get { return mensajesSistema; }
    }

    /// <summary>
    /// Inicializar registro y mensajes sistema
    /// </summary>
    public void Inicializar() {
      // After this, IdCFD is empty again, so Validar reports the CFD id as missing until a new one
      // is set.
      registro.Inicializar();
      mensajesSistema.Inicializar();
    }

    /// <summary>
    /// Valida un registro
    /// </summary>
    /// <param name="cnx">conexion abierta</param>
    /// <param name="tipoAfectacionBD">Insertar, modificar o borrar</param>
    /// <returns>True si es válido, false si es inválido</returns>
    public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD) {
      // Clears earlier messages first. Each check below runs even if an earlier one failed, so the
      // caller receives every problem at once.
      mensajesSistema.Inicializar();
      bool error = false;
      /********************* idCFD  *****************************/
      try {
        // Three failures end in the same catch and give the same message: an empty or non-numeric
        // IdCFD (long.Parse throws), an exception from ExisteRegistro, or a lookup that finds no
        // row (explicit throw). For example, IdCFD "" gives a FormatException and records "IdCFD
        // no existe en la tabla CFD".
        if (!DAUtileriasSQL.ExisteRegistro(cnx, "cfd", "id_cfd" + " = " + long.Parse(IdCFD))) {
          throw new Exception();
        }
      } catch {
        error = true;
        mensajesSistema.RegistrarMensaje("IdCFD no existe en la tabla CFD");
      }

      /********************* RFC *****************************/
      if ((tipoAfectacionBD == TipoAfectacionBD.Insertar) || (tipoAfectacionBD == TipoAfectacionBD.Modificar)) {
        if (!DAUtileriasSIS.RFCEsValido(RFC)) {
          error = true;
          mensajesSistema.RegistrarMensaje("El formato del RFC no es válido");
        }
      }
      // True only if neither check set error.
      return !error;
    }

    /// <summary>
    /// Inserta un registro
    /// </summary>
    /// <param name="cnx">Conexion abierta</param>
    /// <returns>True si la insercion fue exitosa, false si hubo un error</returns>
    public bool Insertar(DAConexion cnx) {
      string script;
      bool bTransaccionLocal = false;
      // If validation fails, the method returns before a transaction is opened, and the reasons
      // are already in mensajesSistema.
      if (!Validar(cnx, TipoAfectacionBD.Insertar)) {
        return false;
      }
      try {
        // The commit and rollback below happen only when BeginTransaction returned true. When it
        // returns false, this method leaves any transaction on cnx untouched.
        bTransaccionLocal = cnx.BeginTransaction();

        // The column list and the value list must stay in the same order. IdCFD and cnx.IdUsuario
        // pass through NumeroParaSQL and the text fields through CadenaParaSQL. f_r and f_m each
        // take their own DateTime.Now reading.
        script =
              " insert into cfd_emisor (" +
              "            id_cfd," +
              "            rfc," +
              "            nombre," +
              "            calle," +
              "            numero_exterior," +
              "            numero_interior," +
              "            colonia," +
              "            localidad," +
              "            referencia," +
              "            municipio," +
              "            estado," +
              "            pais," +
              "            codigo_postal," +
              "            calle_expedido_en," +
              "            numero_exterior_expedido_en," +
              "            numero_interior_expedido_en," +
              "            colonia_expedido_en," +
              "            localidad_expedido_en," +
              "            referencia_expedido_en," +
              "            municipio_expedido_en," +
              "            estado_expedido_en," +
              "            pais_expedido_en," +
              "            codigo_postal_expedido_en," +
              "            id_usr," +
              "            f_r," +
              "            f_m) values(" +
              DAUtileriasSQL.NumeroParaSQL(IdCFD) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(RFC) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(Nombre) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(Calle) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(Colonia) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(Localidad) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(Referencia) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(Municipio) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(Estado) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(Pais) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(CalleExpedicion) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(NumeroExteriorExpedicion) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(NumeroInteriorExpedicion) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(ColoniaExpedicion) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(LocalidadExpedicion) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(ReferenciaExpedicion) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(MunicipioExpedicion) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(EstadoExpedicion) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(PaisExpedicion) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(CodigoPostalExpedicion) + "," +
              "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
              "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
              "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

        // Puts the script into the connection's command object and runs it. A database error
        // throws and is handled by the catch below.
        cnx.DbCommand.CommandText = script;
        cnx.DbCommand.ExecuteNonQuery();

        if (bTransaccionLocal) {
          cnx.CommitTransaction();
        }
        return true;
      } catch (Exception ex) {
        if (bTransaccionLocal) {
          cnx.RollbackTransaction();
        }
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Modificar un registro
    /// </summary>
    /// <param name="cnx">Conexion abierta</param>
    /// <returns>True si la modificacion es exitosa, false si hubo un error</returns>
    public bool Modificar(DAConexion cnx) {
      string script;
      bool bTransaccionLocal = false;

      // Validating as Modificar means the RFC format is checked as well as the CFD id.
      if (!Validar(cnx, TipoAfectacionBD.Modificar)) {
        return false;
      }

      try {
        bTransaccionLocal = cnx.BeginTransaction();
        // Overwrites every address column, id_usr and f_m, and leaves id_cfd and f_r as they are.
        // Every cfd_emisor row with this id_cfd receives the new values.
        script =
              " update   cfd_emisor set " +
              "      rfc                          = " + DAUtileriasSQL.CadenaParaSQL(RFC) + "," +
              "      nombre                       = " + DAUtileriasSQL.CadenaParaSQL(Nombre) + "," +
              "      calle                        = " + DAUtileriasSQL.CadenaParaSQL(Calle) + " , " +
              "      numero_exterior              = " + DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + " , " +
              "      numero_interior              = " + DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + " , " +
              "      colonia                      = " + DAUtileriasSQL.CadenaParaSQL(Colonia) + " , " +
              "      localidad                    = " + DAUtileriasSQL.CadenaParaSQL(Localidad) + " , " +
              "      referencia                   = " + DAUtileriasSQL.CadenaParaSQL(Referencia) + " , " +
              "      municipio                    = " + DAUtileriasSQL.CadenaParaSQL(Municipio) + " , " +
              "      estado                       = " + DAUtileriasSQL.CadenaParaSQL(Estado) + " , " +
              "      pais                         = " + DAUtileriasSQL.CadenaParaSQL(Pais) + " , " +
              "      codigo_postal                = " + DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + " , " +
              "      calle_expedido_en            = " + DAUtileriasSQL.CadenaParaSQL(CalleExpedicion) + " , " +
              "      numero_exterior_expedido_en  = " + DAUtileriasSQL.CadenaParaSQL(NumeroExteriorExpedicion) + " , " +
              "      numero_interior_expedido_en  = " + DAUtileriasSQL.CadenaParaSQL(NumeroInteriorExpedicion) + " , " +
              "      colonia_expedido_en          = " + DAUtileriasSQL.CadenaParaSQL(ColoniaExpedicion) + " , " +
              "      localidad_expedido_en        = " + DAUtileriasSQL.CadenaParaSQL(LocalidadExpedicion) + " , " +
              "      referencia_expedido_en       = " + DAUtileriasSQL.CadenaParaSQL(ReferenciaExpedicion) + " , " +
              "      municipio_expedido_en        = " + DAUtileriasSQL.CadenaParaSQL(MunicipioExpedicion) + " , " +
              "      estado_expedido_en           = " + DAUtileriasSQL.CadenaParaSQL(EstadoExpedicion) + " , " +
              "      pais_expedido_en             = " + DAUtileriasSQL.CadenaParaSQL(PaisExpedicion) + " , " +
              "      codigo_postal_expedido_en    = " + DAUtileriasSQL.CadenaParaSQL(CodigoPostalExpedicion) + " , " +
              "      id_usr           = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
              "      f_m              = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
              " where " +
              "      id_cfd           = " + long.Parse(IdCFD);
        // Runs the script through the connection's helper. Exceptions go to the same
        // commit-or-rollback handling as in Insertar.
        cnx.ExecuteNonQuery(script);
        if (bTransaccionLocal) {
          cnx.CommitTransaction();
        }
        return true;
      } catch (Exception ex) {
        if (bTransaccionLocal) {
          cnx.RollbackTransaction();
        }
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Borrar un registro
    /// </summary>
    /// <param name="cnx">Conexion abierta</param>
    /// <returns>True si el borrado fue exitoso, false si huco un error</returns>
    public bool Borrar(DAConexion cnx) {
      string script;
      bool bTransaccionLocal = false;

      // For a delete, Validar checks only that the CFD exists. The RFC is not checked.
      if (!Validar(cnx, TipoAfectacionBD.Borrar)) {
        return false;
      }
      try {
        bTransaccionLocal = cnx.BeginTransaction();

        // Removes every cfd_emisor row with this id_cfd.
        script =
              " delete from   cfd_emisor" +
              " where " +
              "  id_cfd = " + long.Parse(IdCFD);

        cnx.ExecuteNonQuery(script);
        if (bTransaccionLocal) {
          cnx.CommitTransaction();
        }
        return true;
      } catch (Exception ex) {
        if (bTransaccionLocal) {
          cnx.RollbackTransaction();
        }
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Consultar un registro
    /// </summary>
    /// <param name="cnx">Conexion abierta</param>
    /// <returns>True si se realizó exitosamente la consulta, false si hubo un error</returns>
    public bool Consultar(DAConexion cnx) {
      // Clears messages but does not call Validar. An unparsable IdCFD is caught below as an
      // exception.
      mensajesSistema.Inicializar();

      try {
        // with(nolock) is the SQL Server hint that reads without waiting for locks, so the row
        // read may include changes that are not yet committed.
        string script =
              " select " +
              "   t1.* from " +
              "     cfd_emisor t1 with(nolock)" +
              "  where " +
              "    id_cfd = " + long.Parse(IdCFD);

        DataTable dt = cnx.CrearDataTable(script);

        // If no row matches, the holder keeps its current values and the method still returns
        // true. If several rows match, only the first is read.
        if (dt.Rows.Count > 0) {
          DataRow dr = dt.Rows[0];

          // Writes straight into the holder, so the stored RFC is taken as is. A DBNull text
          // column becomes an empty string through ToString.
          registro.IdCFD = dr["id_cfd"].ToString();
          registro.RFC = dr["rfc"].ToString();
          registro.Nombre = dr["nombre"].ToString();
          registro.Calle = dr["calle"].ToString();
          registro.NumeroExterior = dr["numero_exterior"].ToString();
          registro.NumeroInterior = dr["numero_interior"].ToString();
          registro.Colonia = dr["colonia"].ToString();
          registro.Localidad = dr["localidad"].ToString();
          registro.Referencia = dr["referencia"].ToString();
          registro.Municipio = dr["municipio"].ToString();
          registro.Estado = dr["estado"].ToString();
          registro.Pais = dr["pais"].ToString();
          registro.CodigoPostal = dr["codigo_postal"].ToString();
          registro.CalleExpedicion = dr["calle_expedido_en"].ToString();
          registro.NumeroExteriorExpedicion = dr["numero_exterior_expedido_en"].ToString();
          registro.NumeroInteriorExpedicion = dr["numero_interior_expedido_en"].ToString();
          registro.ColoniaExpedicion = dr["colonia_expedido_en"].ToString();
          registro.LocalidadExpedicion = dr["localidad_expedido_en"].ToString();
          registro.ReferenciaExpedicion = dr["referencia_expedido_en"].ToString();
          registro.MunicipioExpedicion = dr["municipio_expedido_en"].ToString();
          registro.EstadoExpedicion = dr["estado_expedido_en"].ToString();
          registro.PaisExpedicion = dr["pais_expedido_en"].ToString();
          registro.CodigoPostalExpedicion = dr["codigo_postal_expedido_en"].ToString();
          registro.IdUsr = dr["id_usr"].ToString();
          // The direct casts throw an InvalidCastException if f_r or f_m is DBNull. The catch
          // turns that into a message and a false return.
          registro.FR = (DateTime)dr["f_r"];
          registro.FM = (DateTime)dr["f_m"];
        }
        return true;
      } catch (Exception ex) {
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// A plain field holder used by the outer class. All values except the two dates are strings,
    /// and the outer class parses them when building SQL.
    /// </summary>
    public class RegistroDatos {
      public string IdCFD;
      public string RFC;
      public string Nombre;
      public string RegimenFiscal;
      public string Calle;
      public string NumeroExterior;
      public string NumeroInterior;
      public string Colonia;
      public string Localidad;
      public string Referencia;
      public string Municipio;
      public string Estado;
      public string Pais;
      public string CodigoPostal;
      public string CalleExpedicion;
      public string NumeroExteriorExpedicion;
      public string NumeroInteriorExpedicion;
      public string ColoniaExpedicion;
      public string LocalidadExpedicion;
      public string ReferenciaExpedicion;
      public string MunicipioExpedicion;
      public string EstadoExpedicion;
      public string PaisExpedicion;
      public string CodigoPostalExpedicion;
      public string IdUsr;
      public DateTime FR;
      public DateTime FM;

      /// <summary>
      /// Calls Inicializar so a new holder never holds null strings.
      /// </summary>
      public RegistroDatos() {
        Inicializar();
      }

      /// <summary>
      /// Sets every string to "" and both dates to the current time, each date from its own
      /// DateTime.Now reading.
      /// </summary>
      public void Inicializar() {
        IdCFD = "";
        RFC = "";
        Nombre = "";
        RegimenFiscal = "";
        Calle = "";
        NumeroExterior = "";
        NumeroInterior = "";
        Colonia = "";
        Localidad = "";
        Referencia = "";
        Municipio = "";
        Estado = "";
        Pais = "";
        CodigoPostal = "";
        CalleExpedicion = "";
        NumeroExteriorExpedicion = "";
        NumeroInteriorExpedicion = "";
        ColoniaExpedicion = "";
        LocalidadExpedicion = "";
        ReferenciaExpedicion = "";
        MunicipioExpedicion = "";
        EstadoExpedicion = "";
        PaisExpedicion = "";
        CodigoPostalExpedicion = "";
        IdUsr = "";
        FR = DateTime.Now;
        FM = DateTime.Now;
      }
    }
  }
}
