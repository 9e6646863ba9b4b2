/*
 * Keeps one factoring payment record and moves it to and from the cfd_factoraje table through an
 * open DAConexion. The record is keyed by a CFD id plus a sequence number within that CFD. Public
 * read/write properties go to a private RegistroDatos holder. Validar checks that the CFD exists
 * and that the amounts parse, and on insert it assigns the next sequence number when none parses.
 * Insertar, Modificar and Borrar call Validar first, then build SQL and run it in a transaction
 * they finish only if they began it. Failures become text in DAMensajesSistema and a false return.
 */
using System;
using System.Data;
using BrameLix.DAL;
namespace BrameLix.BRL {
  /// <summary>
  /// Clase para manejar la capa de negocios de CFD -> Factoraje
  /// </summary>
  public class CFDFactoraje {
    /// <summary>
    /// Single store for the field values, written by the property setters, by Validar (the
    /// generated IdRegistroFactoraje) and by Consultar.
    /// </summary>
    private RegistroDatos registro;
    /// <summary>
    /// Cleared by Validar and Consultar on entry, then filled with validation and database error
    /// texts.
    /// </summary>
    private DAMensajesSistema mensajesSistema;

    public CFDFactoraje() {
      registro = new RegistroDatos();
      mensajesSistema = new DAMensajesSistema();
    }

    /// <summary>
    /// IdCFD
    /// </summary>
    public string IdCFD {
      get { return registro.IdCFD; }
      // Unlike CFDEmisor, these setters are public, so any caller can fill the record.
      set { registro.IdCFD = value; }
    }

    /// <summary>
    /// IdRegistroFactoraje
    /// </summary>
    public string IdRegistroFactoraje {
      // The second part of the key. On insert, Validar replaces a value that does not parse with
      // the next free number for the CFD.
      get { return registro.IdRegistroFactoraje; }
      set { registro.IdRegistroFactoraje = value; }
    }

    /// <summary>
    /// UUID
    /// </summary>
    public string UUID {
      get { return registro.UUID; }
      set { registro.UUID = value; }
    }

    /// <summary>
    /// Monto
    /// </summary>
    public string Monto {
      get { return registro.Monto; }
      set { registro.Monto = value; }
    }

    /// <summary>
    /// SaldoAnterior
    /// </summary>
    public string SaldoAnterior {
      get { return registro.SaldoAnterior; }
      set { registro.SaldoAnterior = value; }
    }

    /// <summary>
    /// ImportePagado
    /// </summary>
    public string ImportePagado {
      get { return registro.ImportePagado; }
      set { registro.ImportePagado = value; }
    }

    /// <summary>
    /// SaldoNuevo
    /// </summary>
    public string SaldoNuevo {
      get { return registro.SaldoNuevo; }
      set { registro.SaldoNuevo = value; }
    }

    /// <summary>
    /// MonedaP
    /// </summary>
    public string MonedaP {
      // MonedaP and FormaPagoP are stored in the moneda and forma_pago columns.
      get { return registro.MonedaP; }
      set { registro.MonedaP = value; }
    }

    /// <summary>
    /// TipoCambioDR
    /// </summary>
    public string TipoCambioDR {
      get { return registro.TipoCambioDR; }
      set { registro.TipoCambioDR = value; }
    }

    /// <summary>
    /// FormaPagoP
    /// </summary>
    public string FormaPagoP {
      get { return registro.FormaPagoP; }
      set { registro.FormaPagoP = value; }
    }

    /// <summary>
    /// Serie
    /// </summary>
    public string Serie {
      get { return registro.Serie; }
      set { registro.Serie = value; }
    }
    /// <summary>
    /// Folio
    /// </summary>
    public string Folio {
      get { return registro.Folio; }
      set { registro.Folio = value; }
    }

    /// <summary>
    /// Fecha registro
    /// </summary>
    public DateTime FR {
      get { return registro.FR; }
    }

    /// <summary>
    /// Fecha modificacion
    /// </summary>
    public DateTime FM {
      get { return registro.FM; }
    }

    internal RegistroDatos Registro {
      get { return registro; }
    }

    public DAMensajesSistema MensajesSistema {
      get { return mensajesSistema; }
    }

    /// <summary>
    /// Inicializar registro y mensajes sistema
    /// </summary>
    public void Inicializar() {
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
      // Clears earlier messages. Each check below runs regardless of earlier failures.
      mensajesSistema.Inicializar();
      bool error = false;
      /********************* idCFD *****************************/
      try {
        // A non-numeric IdCFD, an exception from ExisteRegistro or a missing CFD row all end in
        // the same catch and give the same message.
        if (!DAUtileriasSQL.ExisteRegistro(cnx, "cfd", "id_cfd" + " = " + long.Parse(IdCFD))) {
          throw new Exception();
        }
      } catch {
        error = true;
        mensajesSistema.RegistrarMensaje("IdCFD no existen en la tabla cfd");
      }

      /******************** IdRegistroFactoraje ********************/
      try {
        // The parsed value is thrown away. This is only a check that the text is an int, and an
        // empty, non-numeric or out-of-range value throws.
        int.Parse(IdRegistroFactoraje);
      } catch {
        // Only an insert may generate a new number. Modify and delete need an existing one, so a
        // bad value there is an error.
        if (tipoAfectacionBD == TipoAfectacionBD.Insertar) {
          long idCfdSiguiente;
          // TryParse avoids a second exception when IdCFD is bad. In that case no number is
          // assigned here, but the IdCFD check above has already set error.
          if (long.TryParse(IdCFD, out idCfdSiguiente)) {
            // The next id is taken within the rows of the same id_cfd, so numbering restarts for
            // each CFD. It is written back through the property, so Insertar uses it.
            IdRegistroFactoraje = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_registro_factoraje", "cfd_factoraje",
                " id_cfd               = " + idCfdSiguiente).ToString();
          }
        } else {
          error = true;
          mensajesSistema.RegistrarMensaje("IdRegistroConcepto debe ser numérico");
        }
      }

      /******************* Monto ****************************/
      try {
        // Parsed with the current culture. Zero, negatives and non-numeric text all end in the
        // catch, e.g. "0" and "-5" fail just as "abc" does.
        if (decimal.Parse(Monto) <= 0M) {
          throw new Exception();
        }
      } catch {
        error = true;
        mensajesSistema.RegistrarMensaje("Cantidad debe ser numérico, mayor que cero");
      }

      /******************* SaldoAnterior ****************************/
      try {
        // Only a successful decimal.Parse is required for this field and the two below, so zero or
        // a negative value passes.
        decimal.Parse(SaldoAnterior);
      } catch {
        error = true;
        mensajesSistema.RegistrarMensaje("El Saldo Anterior debe ser numérico, mayor que cero");
      }

      /******************* ImportePagado ****************************/
      try {
        decimal.Parse(ImportePagado);
      } catch {
        error = true;
        mensajesSistema.RegistrarMensaje("Importe Pagado debe ser numérico, mayor que cero");
      }

      /******************* SaldoNuevo ****************************/
      try {
        decimal.Parse(SaldoNuevo);
      } catch {
        error = true;
        mensajesSistema.RegistrarMensaje("Saldo Nuevo debe ser numérico, mayor que cero");
      }
      // True only if no check set error.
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
      // Must come before the script is built, because on insert Validar may fill
      // IdRegistroFactoraje.
      if (!Validar(cnx, TipoAfectacionBD.Insertar)) {
        return false;
      }
      try {
        // Commit and rollback happen only when BeginTransaction returned true.
        bTransaccionLocal = cnx.BeginTransaction();

        // The column list and the value list must stay in the same order. The key and amount
        // fields pass through NumeroParaSQL, and UUID, moneda and forma_pago through
        // CadenaParaSQL.
        script =
              " insert into cfd_factoraje (" +
              "            id_cfd," +
              "            id_registro_factoraje," +
              "            uuid," +
              "            monto," +
              "            saldo_anterior," +
              "            importe_pagado," +
              "            saldo_nuevo," +
              "            moneda," +
              "            forma_pago," +
              "            id_usr," +
              "            f_r," +
              "            f_m) values(" +
              DAUtileriasSQL.NumeroParaSQL(IdCFD) + "," +
              "        " + DAUtileriasSQL.NumeroParaSQL(IdRegistroFactoraje) + "," +
              "        " + DAUtileriasSQL.CadenaParaSQL(UUID) + "," +
              "        " + DAUtileriasSQL.NumeroParaSQL(Monto) + " , " +
              "        " + DAUtileriasSQL.NumeroParaSQL(SaldoAnterior) + " , " +
              "        " + DAUtileriasSQL.NumeroParaSQL(ImportePagado) + " , " +
              "        " + DAUtileriasSQL.NumeroParaSQL(SaldoNuevo) + " , " +
              "        " + DAUtileriasSQL.CadenaParaSQL(MonedaP) + " , " +
              "        " + DAUtileriasSQL.CadenaParaSQL(FormaPagoP) + " , " +
              "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
              "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
              "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

        cnx.ExecuteNonQuery(script);

        if (bTransaccionLocal) {
          cnx.CommitTransaction();
        }
        return true;
      } catch (Exception ex) {
        // Any exception rolls back a transaction opened here, records its text and returns false.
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

      // On modify, IdRegistroFactoraje must already parse as an int, or validation fails.
      if (!Validar(cnx, TipoAfectacionBD.Modificar)) {
        return false;
      }

      try {
        bTransaccionLocal = cnx.BeginTransaction();
        // Overwrites the value columns, id_usr and f_m. The key columns and f_r stay unchanged,
        // and the row is matched on both key parts.
        script =
              " update   cfd_factoraje set " +
              "      uuid                  = " + DAUtileriasSQL.CadenaParaSQL(UUID) + "," +
              "      monto                 = " + DAUtileriasSQL.CadenaParaSQL(Monto) + " , " +
              "      saldo_anterior        = " + DAUtileriasSQL.CadenaParaSQL(SaldoAnterior) + " , " +
              "      importe_pagado        = " + DAUtileriasSQL.CadenaParaSQL(ImportePagado) + " , " +
              "      saldo_nuevo           = " + DAUtileriasSQL.CadenaParaSQL(SaldoNuevo) + " , " +
              "      moneda                = " + DAUtileriasSQL.CadenaParaSQL(MonedaP) + " , " +
              "      forma_pago            = " + DAUtileriasSQL.CadenaParaSQL(FormaPagoP) + " , " +
              "      id_usr                = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
              "      f_m                   = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +

              " where " +
              "      id_cfd                = " + long.Parse(IdCFD) + " and " +
              "      id_registro_factoraje  = " + int.Parse(IdRegistroFactoraje);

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

      // Even for a delete, Validar requires Monto above zero and all three balances to parse, so
      // the record must hold valid amounts, for example after Consultar.
      if (!Validar(cnx, TipoAfectacionBD.Borrar)) {
        return false;
      }
      try {
        bTransaccionLocal = cnx.BeginTransaction();

        // Removes the row matching both key parts. A non-numeric key part throws and is reported
        // through the catch.
        script =
              " delete from   cfd_factoraje" +
              " where " +
              "  id_cfd               = " + long.Parse(IdCFD) + " and" +
              "        id_registro_factoraje = " + int.Parse(IdRegistroFactoraje);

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
      // Clears messages without calling Validar. Key parsing errors are caught below.
      mensajesSistema.Inicializar();

      try {
        // Both key parts are parsed here, so an empty IdRegistroFactoraje makes the query fail and
        // return false.
        string script =
              " select " +
              "   t1.* from " +
              "     cfd_factoraje t1 with(nolock)" +
              "  where " +
              "    id_cfd               = " + long.Parse(IdCFD) + " and " +
              "    id_registro_factoraje = " + int.Parse(IdRegistroFactoraje);

        DataTable dt = cnx.CrearDataTable(script);

        // No matching row leaves the holder unchanged and still returns true. If several rows
        // matched, the last one's values would remain.
        foreach (DataRow dr in dt.Rows) {
          registro.IdCFD = dr["id_cfd"].ToString();
          registro.IdRegistroFactoraje = dr["id_registro_factoraje"].ToString();
          registro.UUID = dr["uuid"].ToString();
          registro.Monto = dr["monto"].ToString();
          registro.SaldoAnterior = dr["saldo_anterior"].ToString();
          registro.ImportePagado = dr["importe_pagado"].ToString();
          registro.SaldoNuevo = dr["saldo_nuevo"].ToString();
          registro.MonedaP = dr["moneda"].ToString();
          registro.FormaPagoP = dr["forma_pago"].ToString();
          // The casts throw if f_r or f_m is DBNull, and the catch turns that into a false return.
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
    /// A plain field holder: the key, amounts and other values are kept as strings and parsed by
    /// the outer class when needed.
    /// </summary>
    public class RegistroDatos {
      public string IdCFD;
      public string IdRegistroFactoraje;
      public string UUID;
      public string Monto;
      public string SaldoAnterior;
      public string ImportePagado;
      public string SaldoNuevo;
      public string MonedaP;
      public string TipoCambioDR;
      public string FormaPagoP;
      public string Serie;
      public string Folio;
      public DateTime FR;
      public DateTime FM;

      public RegistroDatos() {
        Inicializar();
      }

      /// <summary>
      /// Resets every string to "" and both dates to the current time.
      /// </summary>
      public void Inicializar() {
        IdCFD = "";
        IdRegistroFactoraje = "";
        UUID = "";
        Monto = "";
        SaldoAnterior = "";
        ImportePagado = "";
        SaldoNuevo = "";
        MonedaP = "";
        TipoCambioDR = "";
        FormaPagoP = "";
        Serie = "";
        Folio = "";
        FR = DateTime.Now;
        FM = DateTime.Now;
      }
    }
  }
}
