/*
 * Loads, validates and writes one row of the parametros table, keyed by company, branch and
 * parameter name, through a single in-memory RegistroDatos record. Callers set the key and value
 * properties and then call Insertar, Modificar or Borrar. Each of these runs Validar first and
 * builds and executes its SQL on the given DAConexion only when validation passes. Consultar fills
 * the record back from the database. Messages from failed checks and failed statements collect in
 * the shared DAMensajesSistema, where a caller can read why a method returned false.
 */
using System;
using BrameLix.DAL;

namespace BrameLix.BRL
{
  public class Parametros
  {
    /// <summary>
    /// Field holder for one parametros row plus the company and branch names looked up for it. The
    /// Parametros properties read and write these fields, and Consultar fills them from the
    /// database.
    /// </summary>
    public class RegistroDatos
    {
      public string            IdCompania;
      public string            DescCompania;
      public string            IdSucursal;
      public string            DescSucursal;
      public string            Parametro;
      public string            Descripcion;
      public TipoDato          TipoDato;
      public string            Valor;
      public byte[]            Archivo;
      public string            IdUsr;
      public DateTime          FR;
      public DateTime          FM;

      public RegistroDatos()
      {
        Inicializar();
      }

      /// <summary>
      /// Resets every field to a blank default: empty strings, TipoDato.Caracter, no file, and the
      /// fixed placeholder date below for both timestamps.
      /// </summary>
      public void Inicializar()
      {
        IdCompania            = "";
        DescCompania          = "";
        IdSucursal            = "";
        DescSucursal          = "";
        Parametro             = "";
        Descripcion           = "";
        TipoDato              = TipoDato.Caracter;
        Valor                 = "";
        Archivo               = null;
        IdUsr                 = "";
        FR                    = new DateTime(1900, 1, 1);
        FM                    = new DateTime(1900, 1, 1);
      }
    }

    /// <summary>
    /// Backing record for every property; it is replaced only by resetting its fields, never by
    /// assigning a new object.
    /// </summary>
    private RegistroDatos registro;
    /// <summary>
    /// Collects messages from Validar and from failed statements; it is cleared at the start of
    /// Validar and Consultar.
    /// </summary>
    private DAMensajesSistema mensajesSistema;

    public Parametros()
    {
      registro = new RegistroDatos();
      mensajesSistema = new DAMensajesSistema();
    }

    /// <summary>
    /// Ids are kept as strings and parsed as integers only where queries and checks need them.
    /// </summary>
    public string IdCompania
    {
      get                           { return registro.IdCompania; }
      set                           { registro.IdCompania = value;}
    }

    /// <summary>
    /// Queried on every read instead of being taken from the stored DescCompania field. Any
    /// failure, including an IdCompania that int.Parse rejects, returns an empty string instead of
    /// throwing.
    /// </summary>
    public string DescCompania
    {
      get
      {
        try
        {
          using (DAConexion cnx = new DAConexion())
          {
            // The int.Parse round-trip puts only the parsed number into the query, so " 007" is
            // sent as 7.
            return DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select razon_social from companias where id_compania = " + int.Parse(IdCompania).ToString());
          }
        }
        catch
        {
          return "";
        }

      }
    }

    public string IdSucursal
    {
      get                           { return registro.IdSucursal; }
      set                           { registro.IdSucursal = value; }
    }

    /// <summary>
    /// Same live lookup as DescCompania, filtered by both company and branch. Either id failing to
    /// parse returns an empty string.
    /// </summary>
    public string DescSucursal
    {
      get
      {
        try
        {
          using (DAConexion cnx = new DAConexion())
          {
            return DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select nombre from sucursales where id_compania = " + int.Parse(IdCompania).ToString() + " and id_sucursal = " + int.Parse(IdSucursal).ToString());
          }
        }
        catch
        {
          return "";
        }
      }
    }

    public string Parametro
    {
      get                           { return registro.Parametro; }
      set                           { registro.Parametro = value; }
    }

    public string Descripcion
    {
      get                           { return registro.Descripcion; }
      set                           { registro.Descripcion = value; }
    }

    public TipoDato TipoDato
    {
      get                           { return registro.TipoDato; }
      set                           { registro.TipoDato = value; }
    }

    public string Valor
    {
      get                           { return registro.Valor; }
      set                           { registro.Valor = value; }
    }

    public byte[] Archivo
    {
      get                           { return registro.Archivo; }
      set                           { registro.Archivo = value; }
    }

    /// <summary>
    /// IdUsr, FR and FM have no setters. They change only when Consultar reads a row or when code
    /// in this assembly writes through Registro.
    /// </summary>
    public string IdUsr
    {
      get                           { return registro.IdUsr; }
    }

    public DateTime FR
    {
      get                           { return registro.FR; }
    }

    public DateTime FM
    {
      get                           { return registro.FM; }
    }

    /// <summary>
    /// Gives code in the same assembly direct access to the backing record, bypassing the property
    /// layer.
    /// </summary>
    internal RegistroDatos Registro
    {
      get                           { return registro; }
    }

    public DAMensajesSistema MensajesSistema
    {
      get                           { return mensajesSistema; }
    }

    /// <summary>
    /// Clears both the record and the message list, for reuse of the object on another parameter.
    /// </summary>
    public void Inicializar()
    {
      registro.Inicializar();
      mensajesSistema.Inicializar();
    }

    /// <summary>
    /// Returns true only when no check failed. Every check runs and records its own message, so one
    /// call can report several problems at once. The list is cleared first, so messages from an
    /// earlier call do not carry over.
    /// </summary>
    public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
    {
      mensajesSistema.Inicializar();
      bool huboError = false;

      try
      {
        // A company id of 0 is accepted without a lookup. A value that int.Parse rejects, such as
        // an empty string or "abc", lands in the catch and is reported as missing.
        if (int.Parse(IdCompania) != 0)
        {
          if (!DAUtileriasSQL.ExisteRegistro(cnx, "companias", "id_compania = " + IdCompania))
          {
            huboError = true;
            mensajesSistema.RegistrarMensaje("Id Compania no existe en la tabla Compañías");
          }
        }
      }
      catch
      {
        huboError = true;
        mensajesSistema.RegistrarMensaje("Debe especificar Id Compañía");
      }

      try
      {
        // Same rule for the branch: 0 skips the check; otherwise the company and branch pair must
        // exist in sucursales.
        if (int.Parse(IdSucursal) != 0)
        {
          if (!DAUtileriasSQL.ExisteRegistro(cnx, "sucursales", "id_compania = " + int.Parse(IdCompania).ToString() + " and id_sucursal = " + IdSucursal))
          {
            huboError = true;
            mensajesSistema.RegistrarMensaje("Id Compania + Id Sucursal no existen en la tabla Sucursales");
          }
        }
      }
      catch
      {
        huboError = true;
        mensajesSistema.RegistrarMensaje("Debe especificar Id Sucursal");
      }

      // Whitespace-only counts as missing, since the text is trimmed before comparing.
      if (DAUtileriasSIS.ObjectToString(Parametro).Trim() == "")
      {
        huboError = true;
        mensajesSistema.RegistrarMensaje("Debe especificar el Parámetro");
      }

      try
      {
        // The key's presence must match the operation: Insertar requires it to be absent, while
        // Modificar and Borrar require it to be present. Any exception here is reported as a
        // failure to validate instead of propagating.
        if (DAUtileriasSQL.ExisteRegistro(cnx, "parametros", " id_compania = " + int.Parse(IdCompania).ToString() + " and  id_sucursal = " + int.Parse(IdSucursal).ToString() + " and  parametro   = " + DAUtileriasSQL.CadenaParaSQL(Parametro)))
        {
          if (tipoAfectacionBD == TipoAfectacionBD.Insertar)
          {
            huboError = true;
            mensajesSistema.RegistrarMensaje("IdCompania + IdSucursal + Parámetro ya existen en la tabla de parámetros");
          }
        }
        else
        {
          if (tipoAfectacionBD != TipoAfectacionBD.Insertar)
          {
            huboError = true;
            mensajesSistema.RegistrarMensaje("IdCompania + IdSucursal + Parámetro no existen en la tabla de parámetros");
          }
        }
      }
      catch
      {
        huboError = true;
        mensajesSistema.RegistrarMensaje("No se pudo validar la existencia de IdCompania + IdSucursal + Parametro en la tabla de Parámetros");
      }

      // Description and value are checked only for operations that store them; Borrar needs just
      // the key.
      if (tipoAfectacionBD == TipoAfectacionBD.Insertar || tipoAfectacionBD == TipoAfectacionBD.Modificar)
      {
        if (DAUtileriasSIS.ObjectToString(Descripcion).Trim() == "")
        {
          huboError = true;
          mensajesSistema.RegistrarMensaje("Debe especificar la descripción");
        }

        // Valor is always held as a string. Each type is checked by parsing it, and the parsed
        // result is discarded.
        switch (TipoDato)
        {
          case TipoDato.Caracter:
            if (DAUtileriasSIS.ObjectToString(Valor).Trim() == "")
            {
              huboError = true;
              mensajesSistema.RegistrarMensaje("Debe especificar el Valor");
            }
            break;

          // For example, "42" passes, while "4.2" or an empty string fails int.Parse.
          case TipoDato.Entero:
            try
            {
              int xValor;
              xValor = int.Parse(Valor);
            }
            catch
            {
              huboError = true;
              mensajesSistema.RegistrarMensaje("El valor del parámetro debe ser entero");
            }
            break;

          case TipoDato.Flotante:
            try
            {
              double xValor;
              // double.Parse uses the current culture, so whether "1.5" or "1,5" is accepted
              // depends on the thread's culture settings.
              xValor = double.Parse(Valor);
            }
            catch
            {
              huboError = true;
              mensajesSistema.RegistrarMensaje("El valor del parámetro debe ser flotante");
            }
            break;

          case TipoDato.FechaHora:
            try
            {
              DateTime xValor;
              // ParseExact requires this exact pattern with a 24-hour clock and two-digit fields,
              // so a value without seconds fails.
              xValor = DateTime.ParseExact(Valor, "yyyy-MM-dd HH:mm:ss", null); ;
            }
            catch
            {
              huboError = true;
              mensajesSistema.RegistrarMensaje("El valor del parámetro debe ser una fecha con hora con formato YYYY-MM-DD HH:MM:SS");
            }
            break;

          case TipoDato.Fecha:
            try
            {
              DateTime xValor;
              xValor = DateTime.ParseExact(Valor, "yyyy-MM-dd", null);
            }
            catch
            {
              huboError = true;
              mensajesSistema.RegistrarMensaje("El valor del parámetro debe ser una fecha con formato YYYY-MM-DD");
            }
            break;

          case TipoDato.Hora:
            try
            {
              DateTime xValor;
              xValor = DateTime.ParseExact(Valor, "HH:mm:ss", null);
            }
            catch
            {
              huboError = true;
              mensajesSistema.RegistrarMensaje("El valor del parámetro debe ser una hora ocn formato HH:MM:SS");
            }
            break;

          // Only presence is checked; an empty array passes.
          case TipoDato.Archivo:
            if (Archivo == null)
            {
              huboError = true;
              mensajesSistema.RegistrarMensaje("Debe especificar un archivo");
            }
            break;

          // Reached by enum values outside the listed cases, such as an arbitrary number cast to
          // TipoDato.
          default:
            huboError = true;
            mensajesSistema.RegistrarMensaje("Tipo de Dato no reconocido");
            break;
        }
      }
      return !huboError;
    }

    /// <summary>
    /// Returns false without touching the database when validation fails. When the statement
    /// throws, it returns false with the exception text in MensajesSistema.
    /// </summary>
    public bool Insertar(DAConexion cnx)
    {
      string cmdSQL;
      bool tieneTransaccion = false;
      //
      if (!Validar(cnx, TipoAfectacionBD.Insertar))
      {
        return false;
      }
      try
      {
        // Commit and rollback below run only when this call returned true.
        tieneTransaccion = cnx.BeginTransaction();
        //
        cmdSQL = " insert into parametros "
               + " (            id_compania,"
               + "            id_sucursal,"
               + "            parametro,"
               + "            descripcion,"
               + "            tipo_dato,"
               + "            valor,"
               + "            archivo,"
               + "            id_usr,"
               + "            f_r,"
               + "            f_m) "
               + " values("     + DAUtileriasSQL.NumeroParaSQL(IdCompania) + ","
               + "        "     + DAUtileriasSQL.NumeroParaSQL(IdSucursal) + ", "
               + "        "     + DAUtileriasSQL.CadenaParaSQL(Parametro) + ","
               + "        "     + DAUtileriasSQL.CadenaParaSQL(Descripcion) + ","
               + "        "     + TipoDato.ToString("D") + ","
               + "        "     + DAUtileriasSQL.CadenaParaSQL(Valor) + ","
               + "        " + (TipoDato != TipoDato.Archivo ? " null " : DAUtileriasSQL.ByteArrayToString(Archivo)) + ", "
               + "        "     + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ","
               + "        "     + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + ","
               + "        "     + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) + ")";

        // The statement writes enum values by number via ToString("D"). archivo gets SQL null
        // unless the type is Archivo, so bytes set on any other type are not stored. id_usr comes
        // from the connection's user, and f_r and f_m both get the current local time.
        cnx.DbCommand.CommandText = cmdSQL;
        cnx.DbCommand.ExecuteNonQuery();
        //
        if (tieneTransaccion)
        {
          cnx.CommitTransaction();
        }
        return true;
      }
      catch (Exception ex)
      {
        // The exception text is kept so the caller can read it from MensajesSistema after the
        // false return.
        if (tieneTransaccion)
        {
          cnx.RollbackTransaction();
        }
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Updates everything except the three key columns and f_r, which keep their stored values; f_m
    /// is stamped with the current time.
    /// </summary>
    public bool Modificar(DAConexion cnx)
    {
      string cmdSQL;
      bool tieneTransaccion = false;
      //
      if (!Validar(cnx, TipoAfectacionBD.Modificar))
      {
        return false;
      }
      try
      {
        tieneTransaccion = cnx.BeginTransaction();
        //
        cmdSQL = " update "
              + "   parametros "
              + " set "
              + "      descripcion = " + DAUtileriasSQL.CadenaParaSQL(Descripcion) + ","
              + "          tipo_dato   = " + TipoDato.ToString("D") + ","
              + "          valor       = " + DAUtileriasSQL.CadenaParaSQL(Valor) + ","
              + "          archivo     = " + (TipoDato != TipoDato.Archivo ? " null " : DAUtileriasSQL.ByteArrayToString(Archivo)) + ", "
              + "           id_usr      = " + cnx.IdUsuario.ToString() + ","
              + "          f_m         = " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now)     
              + " where "
              + "    id_compania = " + (IdCompania == "" ? "0" : DAUtileriasSQL.NumeroParaSQL(IdCompania)) + " and "
              + "          id_sucursal = " + (IdSucursal == "" ? "0" : DAUtileriasSQL.NumeroParaSQL(IdSucursal)) + " and "
              + "          parametro   = " + DAUtileriasSQL.CadenaParaSQL(Parametro);
        // An empty IdCompania or IdSucursal is written as 0 in the where clause. Validar has
        // already required the matching row to exist.
        cnx.DbCommand.CommandText = cmdSQL;
        cnx.DbCommand.ExecuteNonQuery();
        //
        if (tieneTransaccion)
        {
          cnx.CommitTransaction();
        }
        return true;
      }
      catch (Exception ex)
      {
        if (tieneTransaccion)
        {
          cnx.RollbackTransaction();
        }
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Validates with Borrar, which requires the key to exist but skips the description and value
    /// checks. It then deletes that row with the same transaction and message handling as Insertar.
    /// </summary>
    public bool Borrar(DAConexion cnx)
    {
      string cmdSQL;
      bool tieneTransaccion = false;
      //
      if (!Validar(cnx, TipoAfectacionBD.Borrar))
      {
        return false;
      }
      try
      {
        tieneTransaccion = cnx.BeginTransaction();
        //
        cmdSQL = " delete "
               + "   parametros "
               + " where "
               + "    id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) + " and "
              + "          id_sucursal = " + DAUtileriasSQL.NumeroParaSQL(IdSucursal) + " and "
              + "          parametro   = " + DAUtileriasSQL.CadenaParaSQL(Parametro);
        cnx.DbCommand.CommandText = cmdSQL;
        cnx.DbCommand.ExecuteNonQuery();
        //
        if (tieneTransaccion)
        {
          cnx.CommitTransaction();
        }
        return true;
      }
      catch (Exception ex)
      {
        if (tieneTransaccion)
        {
          cnx.RollbackTransaction();
        }
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Does not call Validar; only an exception makes it return false. Company and branch names are
    /// fetched with one extra query each.
    /// </summary>
    public bool Consultar(DAConexion cnx)
    {
      string cmdSQL;
      mensajesSistema.Inicializar();
      //
      try
      {
        // On SQL Server, with(nolock) reads without taking shared locks.
        cmdSQL = " select   * "
               + " from     parametros with(nolock) "
               + " where "
               + "    id_compania = " + (IdCompania == "" ? "0" : DAUtileriasSQL.NumeroParaSQL(IdCompania)) + " and "
               + "          id_sucursal = " + (IdSucursal == "" ? "0" : DAUtileriasSQL.NumeroParaSQL(IdSucursal)) + " and "
               + "          parametro   = " + DAUtileriasSQL.CadenaParaSQL(Parametro);
        System.Data.DataTable tabla = (System.Data.DataTable)cnx.CrearDataTable(cmdSQL);
        // If no row matches, the loop body never runs: the record keeps its previous values and
        // the method still returns true. If several rows match, the last one wins.
        foreach (System.Data.DataRow reg in tabla.Rows)
        {
          registro.IdCompania = reg["id_compania"].ToString();
          registro.DescCompania = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select razon_social from companias where id_compania = " + registro.IdCompania);
          registro.IdSucursal = reg["id_sucursal"].ToString();
          registro.DescSucursal = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select nombre from sucursales where id_sucursal = " + registro.IdSucursal);
          registro.Parametro = reg["parametro"].ToString();
          registro.Descripcion = reg["descripcion"].ToString();
          // The stored number is cast back to the enum, mirroring the ToString("D") used when
          // writing.
          registro.TipoDato = (TipoDato)reg["tipo_dato"];
          registro.Valor = reg["valor"].ToString();
          // A database null becomes a null array; any other value is taken as the stored bytes.
          registro.Archivo = reg["archivo"] == System.DBNull.Value ? null : (byte[])reg["archivo"];
          registro.IdUsr = reg["id_usr"].ToString();
          registro.FR = (DateTime)reg["f_r"];
          registro.FM = (DateTime)reg["f_m"];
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
