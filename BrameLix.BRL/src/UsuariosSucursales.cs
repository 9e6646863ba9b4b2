using System;
using System.Data;
using System.Collections.Generic;

using BrameLix.DAL;

namespace BrameLix.BRL
{
  /// <summary>
  /// Business object for one user/company/branch link. All key fields are numeric strings, and each
  /// operation reports failures through MensajesSistema rather than by throwing.
  /// </summary>
  public class UsuariosSucursales
  {
    // Constructor(es)
    public UsuariosSucursales()
    {
      registro = new RegistroDatos();
      mensajesSistema = new DAMensajesSistema();
    }

    // Propiedades
    public string IdUsuario
    {
      get              { return registro.IdUsuario; }
      set              { registro.IdUsuario = value; }
    }
    public string IdCompania
    {
      get              { return registro.IdCompania; }
      set              { registro.IdCompania = value; }
    }
    public string IdSucursal
    {
      get              { return registro.IdSucursal; }
      set              { registro.IdSucursal = value; }
    }
    public string IdUsr
    {
      get              { return registro.IdUsr; }
    }
    /// <summary>
    /// IdUsr, FR and FM are read-only here. They are filled only from the database. Inserts and
    /// updates write the connection's user and the current time.
    /// </summary>
    public DateTime FR
    {
      get              { return registro.FR; }
    }
    public DateTime FM
    {
      get              { return registro.FM; }
    }

    internal RegistroDatos Registro
    {
      get              { return registro; }
    }
    public DAMensajesSistema MensajesSistema
    {
      get              { return mensajesSistema; }
    }

    public class RegistroDatos
    {
      public RegistroDatos()
      {
        Inicializar();
      }

      public void Inicializar()
      {
        IdUsuario = "";
        IdCompania = "";
        IdSucursal = "";
        IdUsr = "";
        // 1900-01-01 stands for an unset date until Consultar loads real values.
        FR = new DateTime(1900, 1, 1);
        FM = new DateTime(1900, 1, 1);
      }

      public string IdUsuario;
      public string IdCompania;
      public string IdSucursal;
      public string IdUsr;
      public DateTime FR;
      public DateTime FM;
    }
    RegistroDatos registro;

    DAMensajesSistema mensajesSistema;

    public void Inicializar()
    {
      registro.Inicializar();
      mensajesSistema.Inicializar();
    }

    /// <summary>
    /// Each check sits in its own try so one bad field doesn't hide the others, and every problem
    /// is collected in a single pass. An empty or non-numeric id makes int.Parse throw, which is
    /// reported as a missing value.
    /// </summary>
    public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
    {
      mensajesSistema.Inicializar();
      bool huboError = false;

      try
      {
        if (!DAUtileriasSQL.ExisteRegistro(cnx, "usuarios", "id_usuario = " + int.Parse(IdUsuario)))
        {
          huboError = true;
          mensajesSistema.RegistrarMensaje("Id Usuario no existe en la tabla Usuarios");
        }
      }
      catch
      {
        huboError = true;
        mensajesSistema.RegistrarMensaje("Debe especificar Id Usuario");
      }

      try
      {
        if (!DAUtileriasSQL.ExisteRegistro(cnx, "companias", "id_compania = " + int.Parse(IdCompania)))
        {
          huboError = true;
          mensajesSistema.RegistrarMensaje("Id Compañía no existe en la tabla de Compañías");
        }
      }
      catch
      {
        huboError = true;
        mensajesSistema.RegistrarMensaje("Debe especificar Id Compañía");
      }

      try
      {
        // The branch key is the company and branch together, so an unusable IdCompania also fails
        // this check and adds a second message.
        if (!DAUtileriasSQL.ExisteRegistro(cnx, "sucursales", "id_compania = " + int.Parse(IdCompania) + " and id_sucursal = " + int.Parse(IdSucursal)))
        {
          huboError = true;
          mensajesSistema.RegistrarMensaje("Id Compañía + Id Sucursal no existen en la tabla de Sucursales");
        }
      }
      catch
      {
        huboError = true;
        mensajesSistema.RegistrarMensaje("Debe especificar Id Compañía + Id Sucursal");
      }

      return !huboError;
    }

    public bool Insertar(DAConexion cnx)
    {
      bool huboCnx = false;
      string sQuery;

      if (!Validar(cnx, TipoAfectacionBD.Insertar)) return false;

      try
      {
        // Validar has already parsed all three ids as integers. If the link already exists,
        // nothing is written and the call still returns true.
        if (!DAUtileriasSQL.ExisteRegistro(cnx, "usuarios_sucursales", "id_usuario = " + IdUsuario + " and id_compania = " + IdCompania + " and id_sucursal = " + IdSucursal))
        {
          // Commit and rollback happen only when BeginTransaction returned true here. Otherwise,
          // finishing the transaction is left to whoever began it.
          huboCnx = cnx.BeginTransaction();

          sQuery = " insert into usuarios_sucursales " +
                   "            (" +
                   "            id_usuario," +
                   "            id_compania," +
                   "            id_sucursal," +
                   "            id_usr," +
                   "            f_r," +
                   "            f_m) values(" +
                   "        " + DAUtileriasSQL.NumeroParaSQL(IdUsuario) + "," +
                   "        " + DAUtileriasSQL.NumeroParaSQL(IdCompania) + "," +
                   "         " + DAUtileriasSQL.NumeroParaSQL(IdSucursal) + "," +
                   "         " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                   "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                   "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
          cnx.DbCommand.CommandText = sQuery;
          cnx.DbCommand.ExecuteNonQuery();

          if (huboCnx) cnx.CommitTransaction();
        }
        return true;
      }
      catch (Exception ex)
      {
        if (huboCnx) cnx.RollbackTransaction();
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }
    }
    public bool Modificar(DAConexion cnx)
    {
      bool huboCnx = false;
      string sQuery;

      if (!Validar(cnx, TipoAfectacionBD.Modificar)) return false;

      try
      {
        huboCnx = cnx.BeginTransaction();

        // Only the audit columns change. The key fields select the row. If no row matches, the
        // call still returns true.
        sQuery = " update   usuarios_sucursales set " +
                 "          id_usr         = " + cnx.IdUsuario + "," +
                 "          f_m            = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                 " where    id_usuario     = " + DAUtileriasSQL.NumeroParaSQL(IdUsuario) +
                 " and          id_compania    = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) +
                 " and          id_sucursal    = " + DAUtileriasSQL.NumeroParaSQL(IdSucursal);
        cnx.DbCommand.CommandText = sQuery;
        cnx.DbCommand.ExecuteNonQuery();

        if (huboCnx) cnx.CommitTransaction();
        return true;
      }
      catch (Exception ex)
      {
        if (huboCnx) cnx.RollbackTransaction();
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }
    }
    public bool Borrar(DAConexion cnx)
    {
      bool huboCnx = false;
      string sQuery;

      if (!Validar(cnx, TipoAfectacionBD.Borrar)) return false;

      try
      {
        huboCnx = cnx.BeginTransaction();

        // If no row matches, the call still returns true.
        sQuery = " delete   usuarios_sucursales where " +
                 "    id_usuario     = " + DAUtileriasSQL.NumeroParaSQL(IdUsuario) +
                 " and          id_compania    = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) +
                 " and          id_sucursal    = " + DAUtileriasSQL.NumeroParaSQL(IdSucursal);
        cnx.DbCommand.CommandText = sQuery;
        cnx.DbCommand.ExecuteNonQuery();

        if (huboCnx) cnx.CommitTransaction();
        return true;
      }
      catch (Exception ex)
      {
        if (huboCnx) cnx.RollbackTransaction();
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Replaces all of one user's links. The deletes and inserts share one transaction, so a failed
    /// insert rolls back the delete as well. An empty list leaves the user with no links.
    /// </summary>
    public bool AplicarMasivo(DAConexion cnx, string idUsuario, List<UsuariosSucursales> listaUsuariosSucursales)
    {
      bool huboCnx = false;
      string sQuery;

      try
      {
        huboCnx = cnx.BeginTransaction();

        sQuery = " delete from     usuarios_sucursales where    id_usuario = " + int.Parse(idUsuario);
        cnx.DbCommand.CommandText = sQuery;
        cnx.DbCommand.ExecuteNonQuery();

        foreach (UsuariosSucursales usuarioSucursal in listaUsuariosSucursales)
        {
          // Every item is forced onto the target user, whatever IdUsuario it carried.
          usuarioSucursal.IdUsuario = idUsuario;
          if (!usuarioSucursal.Insertar(cnx))
          {
            // The item's own message is rethrown so the rollback runs and the text ends up in this
            // object's MensajesSistema.
            throw new Exception(usuarioSucursal.MensajesSistema.UltimoMensaje());
          }
        }

        if (huboCnx) cnx.CommitTransaction();
        return true;
      }
      catch (Exception ex)
      {
        if (huboCnx) cnx.RollbackTransaction();
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// If no row is found, the call returns true and registro keeps its previous values. If several
    /// rows match, the last one wins.
    /// </summary>
    public bool Consultar(DAConexion cnx)
    {
      mensajesSistema.Inicializar();
      try
      {
        string sQuery = " select   * " +
                        "     from     usuarios_sucursales with(nolock) " +
                        " where    id_usuario     = " + DAUtileriasSQL.NumeroParaSQL(IdUsuario) +
                        " and          id_compania    = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) +
                        " and          id_sucursal    = " + DAUtileriasSQL.NumeroParaSQL(IdSucursal);

        DataTable dt = cnx.CrearDataTable(sQuery);
        foreach (DataRow rowTemp in dt.Rows)
        {
          registro.IdUsuario = rowTemp["id_usuario"].ToString();
          registro.IdCompania = rowTemp["id_compania"].ToString();
          registro.IdSucursal = rowTemp["id_sucursal"].ToString();
          registro.IdUsr = rowTemp["id_usr"].ToString();
          // A null date column fails this cast and is reported as an error.
          registro.FR = (DateTime)rowTemp["f_r"];
          registro.FM = (DateTime)rowTemp["f_m"];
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
