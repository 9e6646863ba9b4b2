using System;
using System.Data;
using System.Collections.Generic;

using BrameLix.DAL;

namespace BrameLix.BRL
{
  /// <summary>
  /// Business object for one login row in Efac_login.dbo.usuarios. Every property reads or writes
  /// the single RegistroDatos in registro. The data methods report failures through MensajesSistema
  /// and return false instead of throwing.
  /// </summary>
  public class UsuariosLogin
  {
    // Constructor(es)
    public UsuariosLogin()
    {
      // registro must be created here, because every property accessor dereferences it without a
      // null check.
      registro = new RegistroDatos();
      mensajesSistema = new DAMensajesSistema();
    }

    // Propiedades
    public string IdUsuario
    {
      get              { return registro.IdUsuario; }
      set              { registro.IdUsuario = value; }
    }
    public string BaseDeDatos
    {
      get              { return registro.BaseDeDatos; }
      set              { registro.BaseDeDatos = value; }
    }
    public string Usuario
    {
      get              { return registro.Usuario; }
      set              { registro.Usuario = value; }
    }
    public string ClaveAcceso
    {
      get              { return registro.ClaveAcceso; }
      set              { registro.ClaveAcceso = value; }
    }
    public string ClaveAccesoE
    {
      get              { return registro.ClaveAccesoE; }
      set              { registro.ClaveAccesoE = value; }
    }
    public string Nombre
    {
      get              { return registro.Nombre; }
      set              { registro.Nombre = value; }
    }
    public string EstaSuspendido
    {
      get              { return registro.EstaSuspendido; }
      set              { registro.EstaSuspendido = value; }
    }
    public string IdUsr
    {
      get              { return registro.IdUsr; }
    }
    public DateTime FR
    {
      get              { return registro.FR; }
    }
    public DateTime FM
    {
      get              { return registro.FM; }
    }

    public String Email
    {
        get { return registro.Email; }
        set { registro.Email = value; }
    }
    internal RegistroDatos Registro
    {
      get              { return registro; }
    }
    public DAMensajesSistema MensajesSistema
    {
      get              { return mensajesSistema; }
    }

    public Usuarios UsuarioE
    {
        get              { return registro.UsuarioE; }
        set              { registro.UsuarioE = value; }
    }

    public UsuariosCompanias UsuarioCompania
    {
        get              { return registro.UsuarioCompania; }
        set              { registro.UsuarioCompania = value; }
    }

    public AsociadosUsuarios AsociadoUsuario
    {
        get              { return registro.AsociadoUsuario; }
        set              { registro.AsociadoUsuario = value; }
    }

    public UsuariosContratos oUsuariosContratos
    {
        get              { return registro.oUsuariosContratos; }
        set              { registro.oUsuariosContratos = value; }
    }

    /// <summary>
    /// Plain field holder for one usuarios row and its linked child objects. The constructor
    /// creates the children before calling Inicializar, because Inicializar calls Inicializar on
    /// three of them.
    /// </summary>
    public class RegistroDatos
    {
      public RegistroDatos()
      {
        UsuarioE = new Usuarios();
        UsuarioCompania = new UsuariosCompanias();
        AsociadoUsuario = new AsociadosUsuarios();
        oUsuariosContratos = new UsuariosContratos();
        Inicializar();
      }

      public void Inicializar()
      {
        IdUsuario = "";
        BaseDeDatos = "";
        Usuario = "";
        ClaveAcceso = "";
        ClaveAccesoE = "";
        Nombre = "";
        EstaSuspendido = "";
        IdUsr = "";
        // Unset dates default to 1900-01-01. Consultar overwrites them with the stored f_r and
        // f_m.
        FR = new DateTime(1900, 1, 1);
        FM = new DateTime(1900, 1, 1);
        Email = "";

        // oUsuariosContratos is not reset here, so its values survive a call to Inicializar.
        UsuarioE.Inicializar();
        UsuarioCompania.Inicializar();
        AsociadoUsuario.Inicializar();
      }

      public string IdUsuario;
      public string BaseDeDatos;
      public string Usuario;
      public string ClaveAcceso;
      public string ClaveAccesoE;
      public string Nombre;
      public string EstaSuspendido;

      public Usuarios UsuarioE;
      public UsuariosCompanias UsuarioCompania;
      public AsociadosUsuarios AsociadoUsuario;
      public UsuariosContratos oUsuariosContratos;

      public string IdUsr;
      public DateTime FR;
      public DateTime FM;
      public string Email;
    }
    RegistroDatos registro;
    List<RegistroDatos> registros;

    DAMensajesSistema mensajesSistema;

    public void Inicializar()
    {
      registro.Inicializar();
      mensajesSistema.Inicializar();
    }

    /// <summary>
    /// Clears earlier messages and collects every failure instead of stopping at the first.
    /// IdUsuario must parse as an int only for Modificar. Borrar has no other checks, so it always
    /// passes.
    /// </summary>
    public bool Validar(TipoAfectacionBD tipoAfectacionBD)
    {
      mensajesSistema.Inicializar();
      bool huboError = false;

            try
            {
                // int.Parse throws on null, empty, non-numeric or out-of-Int32-range text. The
                // catch turns that into a message only when the operation is Modificar.
                int i = int.Parse(IdUsuario);
            }
            catch
            {
                if (tipoAfectacionBD == TipoAfectacionBD.Modificar)
                {
                    huboError = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar IdUsuario");
                }
            }

            // The password checked is ClaveAccesoE, because that is the value written to
            // clave_acceso. ClaveAcceso is never validated.
            if ((tipoAfectacionBD == TipoAfectacionBD.Insertar) || (tipoAfectacionBD == TipoAfectacionBD.Modificar))
      {
        if (DAUtileriasSIS.ObjectToString(Usuario).Trim() == "")
        {
          huboError = true;
          mensajesSistema.RegistrarMensaje("Debe especificar el Usuario");
        }

        if (DAUtileriasSIS.ObjectToString(BaseDeDatos).Trim() == "")
        {
          huboError = true;
          mensajesSistema.RegistrarMensaje("Debe especificar la base de datos a la cual hace referencia.");
        }

        if (DAUtileriasSIS.ObjectToString(ClaveAccesoE).Trim() == "")
        {
          huboError = true;
          mensajesSistema.RegistrarMensaje("Debe especificar la Clave de Acceso");
        }

        if (DAUtileriasSIS.ObjectToString(Nombre).Trim() == "")
        {
          huboError = true;
          mensajesSistema.RegistrarMensaje("Debe especificar el Nombre");
        }

        // EstaSuspendido is concatenated into the SQL without quotes, so only the exact text "0"
        // or "1" is accepted. No trim is applied, so " 1" fails.
        if ((DAUtileriasSIS.ObjectToString(EstaSuspendido) != "0") && (DAUtileriasSIS.ObjectToString(EstaSuspendido) != "1"))
        {
          huboError = true;
          mensajesSistema.RegistrarMensaje("El valor de EstaSuspendido debe ser 0 ó 1");
        }
      }

      return !huboError;
    }

    /// <summary>
    /// Inserts the login row, then UsuarioE, then the AsociadoUsuario link between the two ids,
    /// then a contract link. Any step that fails throws into the catch, which rolls back the whole
    /// set.
    /// </summary>
    public bool Insertar(DAConexion cnx)
    {
      bool huboCnx = false;
      string sQuery;

      if (!Validar(TipoAfectacionBD.Insertar)) return false;

      // A duplicate user name, compared case-insensitively through UPPER, makes this return false
      // before any transaction starts. No message is registered in that case.
      if (DAUtileriasSQL.ExisteRegistro(cnx, "Efac_Login.dbo.usuarios", "UPPER(usuario) = "  + DAUtileriasSQL.CadenaParaSQL(Usuario.ToUpper()) ))
      {
          return false;
      }

            try
            {
                // Commit and rollback happen here only when this BeginTransaction call returned
                // true. Otherwise the transaction is left to the caller.
                huboCnx = cnx.BeginTransaction();

                sQuery = " insert into Efac_login.dbo.usuarios " +
                         "            (" +
                         "            base_de_datos," +
                         "            usuario," +
                         "            clave_acceso," +
                         "            nombre," +
                         "            esta_suspendido," +
                         "            id_usr," +
			             "			  email, " +
                         "            f_r," +
                         "            f_m)" +
                         " Output Inserted.IdentityCol values(" +
                         "        " + DAUtileriasSQL.CadenaParaSQL(BaseDeDatos) + "," + 
                         "         " + DAUtileriasSQL.CadenaParaSQL(Usuario) + "," +
                         "        " + DAUtileriasSQL.CadenaParaSQL(ClaveAccesoE) + "," +
                         "        " + DAUtileriasSQL.CadenaParaSQL(Nombre) + "," +
                         "        " + EstaSuspendido + "," +
                         "        " + cnx.IdUsuario + "," +
			             "		  " + DAUtileriasSQL.CadenaParaSQL(Email) + "," +
                         "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                         "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
                // The OUTPUT clause returns the new identity. It must be stored in IdUsuario
                // before AsociadoUsuario is filled below. f_r and f_m both receive the current
                // time.
                IdUsuario = cnx.ExecuteScalar(sQuery).ToString();

                if (!UsuarioE.Insertar(cnx))
                {
                    throw new Exception(UsuarioE.MensajesSistema.ObtenerStringMensajes());
                }
                // UsuarioE must be inserted first so that its IdUsuario exists for the link row.
                AsociadoUsuario.IdUsuario = UsuarioE.IdUsuario;
                AsociadoUsuario.IdUsuarioLogin = IdUsuario;
                if (!AsociadoUsuario.Insertar(cnx))
                {
                    throw new Exception(UsuarioE.MensajesSistema.ObtenerStringMensajes());
                }

                // Takes whichever id_contrato the query returns first. With no ORDER BY, the
                // server decides which row that is.
                string idContrato = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "Select top 1 id_contrato from contrato_companias");
                oUsuariosContratos.IdUsuario = UsuarioE.IdUsuario;
                oUsuariosContratos.IdContrato = idContrato; 

                if (!oUsuariosContratos.Insertar(cnx))
                {
                    throw new Exception(oUsuariosContratos.MensajesSistema.ObtenerStringMensajes());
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
    /// Requires a numeric IdUsuario. Only f_m is refreshed and f_r is left untouched. Only UsuarioE
    /// is updated afterwards; the association and contract rows are not changed.
    /// </summary>
    public bool Modificar(DAConexion cnx)
    {
      bool huboCnx = false;
      string sQuery;

      if (!Validar(TipoAfectacionBD.Modificar)) return false;

      // Id 1 always keeps the user name sa and stays unsuspended, whatever the caller set. This
      // runs before the SQL is built so the forced values are the ones written.
      if (IdUsuario == "1")
      {
          Usuario = "sa";
          EstaSuspendido = "0";
      }

            try
            {
                huboCnx = cnx.BeginTransaction();

                sQuery = " update   Efac_login.dbo.usuarios set " +
                         "      usuario          = " + DAUtileriasSQL.CadenaParaSQL(Usuario) + "," +
                         "          base_de_datos    = " + DAUtileriasSQL.CadenaParaSQL(BaseDeDatos) + "," +
                         "           clave_acceso     = " + DAUtileriasSQL.CadenaParaSQL(ClaveAccesoE) + "," +
                         "          nombre           = " + DAUtileriasSQL.CadenaParaSQL(Nombre) + "," +
                         "          esta_suspendido  = " + EstaSuspendido + "," +
                         "          id_usr           = " + cnx.IdUsuario + "," +
                         "          f_m              = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
			             "			email			 = " + DAUtileriasSQL.CadenaParaSQL(Email) + 
                         " where    id_usuario       = " + IdUsuario;
                cnx.ExecuteNonQuery(sQuery);

                // The linked UsuarioE id is looked up through asociados_usuarios, because it
                // differs from the login id.
                UsuarioE.IdUsuario = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "Select id_usuario from asociados_usuarios where id_usuario_login = " + IdUsuario);
                if (!UsuarioE.Modificar(cnx))
                {
                    throw new Exception(UsuarioE.MensajesSistema.ObtenerStringMensajes());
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
    /// Deletes only the usuarios row. The association and contract rows created by Insertar are not
    /// touched here.
    /// </summary>
    public bool Borrar(DAConexion cnx)
    {
      bool huboCnx = false;
      string sQuery;

      if (!Validar(TipoAfectacionBD.Borrar)) return false;

            try
            {
                // The check for id 1 runs before BeginTransaction, so a refusal leaves nothing to
                // roll back. A non-numeric IdUsuario fails at int.Parse inside the try and becomes
                // a message.
                if (IdUsuario == "1") throw new Exception("No se permite borrar el usuario 'sa'");

                huboCnx = cnx.BeginTransaction();

                sQuery = " delete from   Efac_login.dbo.usuarios where  id_usuario = " + int.Parse(IdUsuario);
                   cnx.ExecuteNonQuery(sQuery);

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
    /// Loads one row by id into a fresh RegistroDatos. Only ClaveAccesoE is filled, so ClaveAcceso
    /// comes back empty. If no row matches, registro keeps its previous values.
    /// </summary>
    public bool Consultar(DAConexion cnx)
    {
      mensajesSistema.Inicializar();
            try
            {
                string sQuery = " select   t1.* " +
                                "     from     Efac_login.dbo.usuarios t1 with(nolock) " +
                                " where    id_usuario = " + int.Parse(IdUsuario) + " order by usuario";

                DataTable dt = cnx.CrearDataTable(sQuery);
                foreach (DataRow rowTemp in dt.Rows)
                {
                    // Replacing registro also replaces UsuarioE, UsuarioCompania, AsociadoUsuario
                    // and oUsuariosContratos with new empty instances.
                    registro = new RegistroDatos();

                    registro.IdUsuario = rowTemp["id_usuario"].ToString();
                    registro.BaseDeDatos = rowTemp["base_de_datos"].ToString();
                    registro.Usuario = rowTemp["usuario"].ToString();
                    registro.ClaveAccesoE = rowTemp["clave_acceso"].ToString();
                    registro.Nombre = rowTemp["nombre"].ToString();
                    registro.EstaSuspendido = rowTemp["esta_suspendido"].ToString();
                    registro.IdUsr = rowTemp["id_usr"].ToString();
                    registro.FR = (DateTime)rowTemp["f_r"];
                    registro.FM = (DateTime)rowTemp["f_m"];
                    registro.Email = rowTemp["email"].ToString();
                }
                          
                // IdUsuario now reads from the loaded row, which holds the same id that was
                // queried.
                UsuarioE.IdUsuario = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "Select id_usuario from asociados_usuarios where id_usuario_login = " + IdUsuario);
                if (!UsuarioE.Consultar(cnx))
                {
                    throw new Exception(UsuarioE.MensajesSistema.ObtenerStringMensajes());
                }

                return true;
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
    }

    /// <summary>
    /// Reads the SMTP settings and site URL from parameters and mails the credentials to every
    /// address in correos. The body uses ClaveAcceso, which Consultar never fills, so it must be
    /// set before calling. MensajesSistema is not cleared here.
    /// </summary>
    public bool EnviarCorreo(DAConexion cnx, List<string> correos, string idCompania, string claveSucursal)
    {
        bool huboError = false;
        string serverSMTP, numeroPuedroSMTP, direccionRemitenteEMail, claveAccesoEMail, asuntoEMailUsuario, usarSSL, msgEMail, direccionReceptor, urlTemp;
        string urlPruebas = DAUtileriasSQL.ObtenerParametro(cnx, "", "", "URLPrueba");
        string urlProduccion = DAUtileriasSQL.ObtenerParametro(cnx, "", "", "URLProduccion");
        // A TimbraPrueba value of "1" selects the test URL. Any other value, including empty,
        // selects production.
        if (DAUtileriasSQL.ObtenerParametro(cnx, "", "", "TimbraPrueba") == "1")
            urlTemp = urlPruebas;
        else
            urlTemp = urlProduccion;

        serverSMTP = DAUtileriasSQL.ObtenerParametro(cnx, "", "", "EMailServidorSMTP");
        numeroPuedroSMTP = DAUtileriasSQL.ObtenerParametro(cnx, "", "", "EMailNumeroPuerto");
        direccionRemitenteEMail = DAUtileriasSQL.ObtenerParametro(cnx, "", "", "EMailDireccionRemitente");
        claveAccesoEMail = DAUtileriasSQL.ObtenerParametro(cnx, "", "", "EMailClaveAcceso");
        asuntoEMailUsuario = DAUtileriasSQL.ObtenerParametro(cnx, "", "", "EMailAsuntoUsuario");
        usarSSL = DAUtileriasSQL.ObtenerParametro(cnx, "", "", "UsarSSL");
        msgEMail = " Acaba de ser registrado en " + urlTemp + System.Environment.NewLine + 
            " Su usuario es: " + Usuario + System.Environment.NewLine + 
            " La contraseña es: " + ClaveAcceso + System.Environment.NewLine +
            " De click a la liga para revisar sus comprobantes";

        // The receiver passed to the mailer is the sender's own address. The actual recipients
        // travel separately in correos.
        direccionReceptor = direccionRemitenteEMail;

        // An empty list throws to the caller instead of returning false, so this failure never
        // reaches MensajesSistema.
        if (correos.Count == 0)
        {
            throw new Exception("El correo no fue enviado porque no se encontraron direcciones de correo válidas");
        }

        DAEMail emailClass = new DAEMail();
        try
        {
            // int.Parse of UsarSSL and the port runs inside the try, so a non-numeric setting
            // becomes a message. For example, "587" becomes port 587.
            emailClass.EnviarEMailSMTP(serverSMTP, int.Parse(usarSSL), int.Parse(numeroPuedroSMTP), direccionRemitenteEMail, claveAccesoEMail, asuntoEMailUsuario, msgEMail, direccionReceptor, correos.ToArray(), null, null);
        }
        catch (Exception ex)
        {
            mensajesSistema.RegistrarMensaje(ex.Message);
            huboError = true;
        }

        return !huboError;
    }

  }
}
