/*
 * Builds lists of Usuarios objects from the usuarios table. Both ObtenerLista overloads start from
 * one base query and pass it to CargarLista, which maps each row onto a new object.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using BrameLix.DAL;

namespace BrameLix.BRL
{
  public class UsuariosSelector
  {
    /// <summary>
    /// Base select for every list. It excludes the id in the not-in clause and already ends in a
    /// where clause, so filters can be appended with "and".
    /// </summary>
    private string SQLBase
    {
      get
      {
        string cmdSQL;
        cmdSQL  = "";
        cmdSQL += " select   t1.* ";
        cmdSQL += " from     usuarios t1 with(nolock) ";
        cmdSQL += " where    id_usuario not in (99999)";
        return cmdSQL;
      }
    }

    /// <summary>
    /// Reads rows with a data reader that the using block disposes, copying each column into the
    /// Registro of a new Usuarios. An empty result gives an empty list.
    /// </summary>
    private List<Usuarios> CargarLista(DAConexion cnx, string cmdSQL)
    {
      Usuarios registro;
      List<Usuarios> lista = new List<Usuarios>();
      //
      using (DbDataReader rsRegistros = cnx.CrearDbDataReader(cmdSQL))
      {
        while (rsRegistros.Read())
        {
          registro                           = new Usuarios();
          registro.Registro.IdUsuario        = rsRegistros["id_usuario"].ToString();
          registro.Registro.Usuario          = rsRegistros["usuario"].ToString();
          registro.Registro.ClaveAcceso      = rsRegistros["clave_acceso"].ToString();
          registro.Registro.Nombre           = rsRegistros["nombre"].ToString();
          registro.Registro.EsAdministrador  = rsRegistros["es_administrador"].ToString();
          registro.Registro.EstaSuspendido   = rsRegistros["esta_suspendido"].ToString();
          registro.Registro.IdUsr            = rsRegistros["id_usr"].ToString();
          registro.Registro.FR               = (DateTime)rsRegistros["f_r"];
          registro.Registro.FM               = (DateTime)rsRegistros["f_m"];
          lista.Add(registro);
        }
      }
      return lista;
    }

    public List<Usuarios> ObtenerLista(DAConexion cnx)
    {
      return CargarLista(cnx, SQLBase);
    }

    public List<Usuarios> ObtenerLista(DAConexion cnx, string IdUsuario)
    {
      string cmdSQL;
      // long.Parse throws on an empty or non-numeric id before any query runs, and only the parsed
      // number reaches the SQL.
      cmdSQL = SQLBase + " and  t1.id_usuario = " + long.Parse(IdUsuario).ToString();
      return CargarLista(cnx, cmdSQL);
    }
  }
}
