namespace BrameLix.DAL
{
  using System;
  using System.Data;
  using System.Data.Common;

  /// <summary>
  /// Clase que contiene la conexion a la BD que usará toda la Aplicación
  /// </summary>
  public class DAConexion: IDisposable
  {
  #region Miembros
    private DbConnection dbCon;
    private DbTransaction dbTrans;
    private DbCommand dbCommand;
    private TipoServidorSQL tipoServidorSQL;
    private string servicio;
    private string usuario;
    private string claveAcceso;
    private string idUsuario;

    private bool disposed = false;
  #endregion
  #region Constructores
    public DAConexion()
    {
      CrearDbConnection();
    }

    public DAConexion(string servicio, string usuario, string claveAcceso)
    {
      CrearDbConnection(servicio, usuario, claveAcceso);
    }

    /// <summary>
    /// Crear una conexion a cualquier base de datos.
    /// Le elimina el parametro idUsuario para que no intente ser validado contra el.
    /// </summary>
    /// <param name="providerName">Nombre invariante del proveedor de datos</param>
    /// <param name="cadenaConexion">Cadena de conexion a la base de datos</param>
    public DAConexion(string providerName, string cadenaConexion)
    {

      DbProviderFactory dpf = DbProviderFactories.GetFactory(providerName);    //Le doy el DbProviderFactories con el cual se va a crear todo
      dbCon = dpf.CreateConnection();    //Creo el DbConnections que se usara en todo el sistema
      dbCon.ConnectionString = cadenaConexion;
      dbCon.Open();
      dbCommand = CrearDbCommand();            //Con toda esta informacion es mas facil crear el objeto dbCommand de una sola vez, asi no lo tendran que hacer todo el sistema    
    }

  #endregion

  #region "Miembros de IDisposable"
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
      if (!this.disposed)
      {
        if (disposing)
        {
          if (dbTrans != null)
            dbTrans.Dispose();

          if (dbCommand != null)
            dbCommand.Dispose();

          if (dbCon != null)
            dbCon.Dispose();
        }
      }

      disposed = true;
    }

    ~DAConexion()
    {
      Dispose(false);
    }
    #endregion
  #region Propiedades Públicas

    public DbConnection DbConnection
    {
      get {
        return dbCon;
      }
    }

    public TipoServidorSQL TipoServidorSQL
    {
      get {
        return tipoServidorSQL;
      }
    }

    public string Servicio
    {
      get {
        return servicio;
      }
    }

    public string IdUsuario
    {
      get {
        return idUsuario;
      }
    }

    public string Usuario
    {
      get {
        return usuario;
      }
    }

    public string ClaveAcceso
    {
      get {
        return claveAcceso;
      }
    }

    public DbCommand DbCommand
    {
      get {
        return dbCommand;
      }
    }

  #endregion
  #region Metodos Públicos en base a un SELECT, UPDATE O INSERT

    /// <summary>
    /// La ejecución del cmd no retorna ningún registro
    /// </summary>
    /// <param name="cmdSQL">Sentencia SQL a ejecutar</param>
    /// <returns>Número de registros afectados</returns>
    public int ExecuteNonQuery(string cmdSQL) {
      dbCommand.CommandText = cmdSQL;
      try {
        return dbCommand.ExecuteNonQuery();
      } catch (Exception ex) {
        throw new Exception("No se pudo ejecutar la consulta." + System.Environment.NewLine + ex.Message + System.Environment.NewLine + cmdSQL);
      }
    }

    /// <summary>
    /// Regresa el primer valor de la columna y el primer
    /// renglón del resultset de la ejecución del cmd
    /// </summary>
    /// <param name="cmdSQL">Sentencia SQL a ejecutar</param>
    /// <returns>Primer valor del resultado</returns>
    public int ExecuteScalar(string cmdSQL) {
      dbCommand.CommandText = cmdSQL;
      object resultado = dbCommand.ExecuteScalar();
      return (resultado == null || resultado == DBNull.Value) ? 0 : Convert.ToInt32(resultado);
    }


    /// <summary>
    /// Realiza la validación del Usuario
    /// </summary>
    /// <param name="usuario">Nombre del usuario</param>
    /// <param name="claveAcceso">Clave de acceso del usuario</param>
    /// <returns>Verdadero si el usuario es válido</returns>
    private bool ValidarUsuario(string usuario, string claveAcceso) {
      string sql = "  select  id_usuario "
         + " from    usuarios "
         + " where   usuario         = " + MarcadorParametro("usuario") + " "
         + " and          clave_acceso    = " + MarcadorParametro("clave_acceso") + " "
         + " and          esta_suspendido = 0";
      string valor;
      using (DbCommand dbCommandValidar = CrearDbCommand()) {
        dbCommandValidar.CommandText = sql;
        AgregarParametro(dbCommandValidar, "usuario", usuario);
        AgregarParametro(dbCommandValidar, "clave_acceso", claveAcceso);
        object resultado = dbCommandValidar.ExecuteScalar();
        valor = (resultado == null || resultado == DBNull.Value) ? null : resultado.ToString();
      }
      if (string.IsNullOrEmpty(valor)) return false;
      idUsuario = valor;
      return true;
    }

    /// <summary>
    /// Regresa el marcador de un parametro segun el tipo de servidor de SQL
    /// </summary>
    private string MarcadorParametro(string nombre) {
      switch (tipoServidorSQL) {
        case TipoServidorSQL.Oracle:
          return ":" + nombre;
        case TipoServidorSQL.Access:
          return "?";
        default:
          return "@" + nombre;
      }
    }

    /// <summary>
    /// Agrega un parametro al comando con el nombre que espera el tipo de servidor de SQL
    /// </summary>
    private void AgregarParametro(DbCommand comando, string nombre, string valor) {
      DbParameter parametro = comando.CreateParameter();
      parametro.ParameterName = tipoServidorSQL == TipoServidorSQL.Oracle ? nombre : "@" + nombre;
      parametro.Value = (object)valor ?? DBNull.Value;
      comando.Parameters.Add(parametro);
    }

    /// <summary>
    /// Crea un objeto de conexión usando la configuración
    /// definida como predeterminada en el Web.Config
    /// y con las credenciales del usuario sesión
    /// </summary>
    private void CrearDbConnection() {
      CrearDbConnection(DAVariablesSesion.Instancia.Servicio, DAVariablesSesion.Instancia.Usuario, DAVariablesSesion.Instancia.ClaveAcceso);
    }

    /// <summary>
    /// Crea un objeto de conexión usando la configuración
    /// definida como predeterminada en el Web.Config y con
    /// las credenciales del usuario proporcionado
    /// </summary>
    private void CrearDbConnection(string servicio, string usuario, string claveAcceso) {
      DbProviderFactory dpf = DbProviderFactories.GetFactory(DAVariablesSistema.ProviderName(servicio));    //Le doy el DbProviderFactories con el cual se va a crear todo
      dbCon = dpf.CreateConnection();    //Creo el DbConnections que se usara en todo el sistema
      dbCon.ConnectionString = DAVariablesSistema.ConnectionString(servicio);

      this.servicio = servicio;
      this.usuario = usuario;
      this.claveAcceso = claveAcceso;

      dbCon.Open();
      dbCommand = CrearDbCommand();            //Con toda esta informacion es mas facil crear el objeto dbCommand de una sola vez, asi no lo tendran que hacer todo el sistema

      //Primero se obtiene el TipoServidorSQL, no hay necesidad de guardarlo en un registro
      try {
        switch (DAVariablesSistema.TipoServidorSQL.ToUpper()) {
            case "MSSQLSERVER":
                tipoServidorSQL = TipoServidorSQL.MSSQLServer;
                break;
            case "ORACLE":
                tipoServidorSQL = TipoServidorSQL.Oracle;
                break;
            case "MYSQL":
                tipoServidorSQL = TipoServidorSQL.MySQL;
                break;
            case "ACCESS":
                tipoServidorSQL = TipoServidorSQL.Access;
                break;
            default:
                dbCon.Dispose();
                throw new Exception("No se pudo detectar el tipo de servidor de SQL");
            }
      } catch (Exception ex) {
        dbCommand.Dispose();
        dbCon.Dispose();
        throw new Exception(ex.Message);
      }

      //Ahora si se valida el usuario
      if (!ValidarUsuario(usuario, claveAcceso)) {
        dbCommand.Dispose();
        dbCon.Dispose();
        throw new Exception("El Usuario o Clave de Acceso proporcionados no son correctos");
      }

      //Ahora que todo esta bien, procedo a llenar todas las variables de acceso
      //Esto es para toda la sesion. Las siguientes son para esta conexion
      DAVariablesSesion.Instancia.Servicio = this.servicio;
      DAVariablesSesion.Instancia.IdUsuario = idUsuario;
      DAVariablesSesion.Instancia.Usuario = this.usuario;
      DAVariablesSesion.Instancia.ClaveAcceso = this.claveAcceso;
      DAVariablesSesion.Instancia.TipoServidorSQL = tipoServidorSQL;
      DAVariablesSesion.Instancia.IdLocalizacion = DAConstantes.IdLocalizacionDefault;
    }

    private DbCommand CrearDbCommand() {
      return CrearDbCommand(0);
    }

    private DbCommand CrearDbCommand(int timeOut) {
      DbCommand dbCommandNuevo;

      if (timeOut > 0) {
        //Utilizar el del parametro
      } else {
        //Utilizar el del web.config
        string ss = DAVariablesSistema.CommandTimeOut;
      }

      dbCommandNuevo = dbCon.CreateCommand();
      dbCommandNuevo.CommandTimeout = timeOut;
      dbCommandNuevo.Transaction = dbTrans;
      return dbCommandNuevo;
    }

    public DbDataReader CrearDbDataReader(string cmdSQL, CommandBehavior commandBehavior)
    {
      DbCommand dbCommandNuevo = CrearDbCommand();
      dbCommandNuevo.CommandText = cmdSQL;
      try {
        return dbCommandNuevo.ExecuteReader(commandBehavior);
      } catch (Exception ex) {
        throw new Exception(ex.Message + System.Environment.NewLine + cmdSQL);
      }
    }

    public DbDataReader CrearDbDataReader(string cmdSQL)
    {
      return CrearDbDataReader(cmdSQL, CommandBehavior.Default);
    }

    private DbDataAdapter CrearDbDataAdapter()
    {
      DbProviderFactory dpf = DbProviderFactories.GetFactory(dbCon);
      DbDataAdapter dbDa = dpf.CreateDataAdapter();
      return dbDa;
    }

    public DataTable CrearDataTable(string cmdSQL)
    {
      DataTable dtTable = new DataTable();
      dbCommand.CommandText = cmdSQL;
      DbDataAdapter da = CrearDbDataAdapter();
      da.SelectCommand = dbCommand;
      try {
        da.Fill(dtTable);
        return dtTable;
      } catch (Exception ex) {
        throw new Exception(ex.Message + System.Environment.NewLine + cmdSQL);
      }
    }

    public void LlenarDataTable(string cmdSQL, DataTable dtTable)
    {
      dtTable.Clear();
      dbCommand.CommandText = cmdSQL;
      DbDataAdapter da = CrearDbDataAdapter();
      da.SelectCommand = dbCommand;
      da.Fill(dtTable);
    }

    public bool BeginTransaction()
    {
      if (dbTrans == null) {
        dbTrans = dbCon.BeginTransaction();
        dbCommand.Transaction = dbTrans;
        return true;
      } 
      return false;
    }
    public void CommitTransaction()
    {
      dbTrans.Commit();
      dbTrans.Dispose();
      dbTrans = null;
      dbCommand.Transaction = null;
    }
    public void RollbackTransaction()
    {
      dbTrans.Rollback();
      dbTrans.Dispose();
      dbTrans = null;
      dbCommand.Transaction = null;
    }
  #endregion

  }

}
