/*
 * Keeps one company's data in memory, checks it against the database and writes it to the
 * companias table and its dependent tables through a DAConexion. Callers set the properties, which
 * read and write a single RegistroDatos buffer, then call Insertar, Modificar or Borrar. Each of
 * these runs Validar first and only then builds its SQL text inside a transaction, recording any
 * failure in MensajesSistema instead of throwing. Consultar loads one row, or ConsultarColeccion
 * loads all rows into Registros, and TimbresTotales asks a remote web service for the remaining
 * stamp count on each read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BrameLix.DAL;
using System.IO;

namespace BrameLix.BRL
{
  /// <summary>
  /// Holds the current company in registro, the rows from the last collection query in registros,
  /// and the messages of the last validation or failed operation in mensajesSistema; almost every
  /// public property is a direct view onto registro.
  /// </summary>
  public class Companias
  {
    /// <summary>
    /// Esta clase tienen como propósito enmascarar los nombres de los campos de la base de datos.
    /// Se expone una propiedad en la clase Companias por cada campo de la tabla, aunque en el caso
    /// particular de la tabla companias este enmascaramiento sea innecesario por la semantridad del
    /// nombre de los campos, este enmascaramiento sí es necesario para otras tablas.
    /// </summary>
    public class RegistroDatos
    {
      /// <summary>
      /// Every field is kept as text, numeric ones included; Validar parses the numeric ones and
      /// the SQL helpers convert them when the statements are built.
      /// </summary>
      public String IdCompania;
      public String ClaveCompania;
      public String RazonSocial;
      public String RFC;
      public String Calle;
      public String NumeroExterior;
      public String NumeroInterior;
      public String EntreCalles;
      public String Colonia;
      public String Localidad;
      public String Referencia;
      public String Municipio;
      public String Estado;
      public String Pais;
      public String CodigoPostal;
      public String Telefono;
      public String Fax;
      public String EMail;
      public String NumeroAprobacion;
      public String AnoAprobacion;
      public String NumeroCertificado;
      public String Serie;
      public String SiguienteFolio;
      public String KEY;
      public String ClaveKEY;
      public String CER;
      public String PFX;
      public String ClavePFX;
      public String FormatoFacturaV3;
		  public String FormatoRemision;
      public String FormatoFacturaV2;
      public String CuerpoEMailEnvioFacturas;
      public String IdUsr;
      /// <summary>
      /// Child regime rows; Insertar and Modificar stamp each element with the company id before
      /// inserting it.
      /// </summary>
      public List<RegimenesFiscales> RegimenesFiscales;
      /// <summary>
      /// Filled from the f_r and f_m columns by Consultar; Insertar writes DateTime.Now to both
      /// columns, Modificar only to f_m.
      /// </summary>
      public DateTime FR;
      public DateTime FM;
      public String TimbresTotales;


      /// <summary>
      /// Calling Inicializar here means no string field starts out null, which the Trim calls in
      /// Validar and the == "" tests in the SQL builders rely on.
      /// </summary>
      public RegistroDatos()
      {
        Inicializar();
      }

      /// <summary>
      /// Resets every string to empty, both dates to 1 January 1900 and the regime list to a new
      /// empty list.
      /// </summary>
      public void Inicializar()
      {
        IdCompania = "";
        ClaveCompania = "";
        RazonSocial = "";
        RFC = "";
        Calle = "";
        NumeroExterior = "";
        NumeroInterior = "";
        EntreCalles = "";
        Colonia = "";
        Localidad = ""; 
        Referencia = "";
        Municipio = "";
        Estado = "";
        Pais = "";
        CodigoPostal = "";
        Telefono = "";
        Fax = "";
        EMail = "";
        NumeroAprobacion = "";
        AnoAprobacion = "";
        NumeroCertificado = "";
        Serie = "";
        SiguienteFolio = "";
        KEY = "";
        ClaveKEY = "";
        CER = "";
        PFX = "";
        ClavePFX = "";
        FormatoFacturaV3 = "";
        FormatoRemision = "";
        FormatoFacturaV2 = "";
        TimbresTotales = "";
        CuerpoEMailEnvioFacturas = "";
        IdUsr = "";
        // A new list is created rather than clearing the old one, so a list handed in through the
        // RegimenFiscal setter is left as it was.
        RegimenesFiscales = new List<RegimenesFiscales>();
        FR = new DateTime(1900,1,1);
        FM = new DateTime(1900,1,1);
      }

    }

    /// <summary>
    /// Replaced by a fresh instance for every row Consultar reads, so a reference taken earlier
    /// through Registro keeps pointing at the older object.
    /// </summary>
    private RegistroDatos registro;
    /// <summary>
    /// Filled only by ConsultarColeccion; Consultar for a single company leaves it as it was.
    /// </summary>
    private List<RegistroDatos> registros;
    /// <summary>
    /// Cleared at the start of Validar and Consultar, so it only holds the messages of the latest
    /// call.
    /// </summary>
    private DAMensajesSistema mensajesSistema;

    public Companias()
    {
      registro = new RegistroDatos();
      registros = new List<RegistroDatos>();
      mensajesSistema = new DAMensajesSistema();
    }

    public String IdCompania
    {
      get { return registro.IdCompania; }
      set { registro.IdCompania =  value; }
    }

    public String ClaveCompania
    {
      get { return registro.ClaveCompania; }
      set { registro.ClaveCompania =  value; }
    }

    public String RazonSocial
    {
      get { return registro.RazonSocial; }
      set { registro.RazonSocial =  value; }
    }

    /// <summary>
    /// The setter strips spaces and hyphens, trims and upper-cases, so " abc-123456 " is stored as
    /// "ABC123456"; a null value throws. Consultar writes registro.RFC directly, so values loaded
    /// from the database skip this normalisation.
    /// </summary>
    public String RFC
    {
      get { return registro.RFC; }
      set { registro.RFC = value.Replace(" ","").Replace("-","").Trim().ToUpper(); }
    }

    public String Calle
    {
      get { return registro.Calle; }
      set { registro.Calle =  value; }
    }

    public String NumeroExterior
    {
      get { return registro.NumeroExterior; }
      set { registro.NumeroExterior =  value; }
    }

    public String NumeroInterior
    {
      get { return registro.NumeroInterior; }
      set { registro.NumeroInterior = value; }
    }

    public String EntreCalles
    {
      get { return registro.EntreCalles; }
      set { registro.EntreCalles =  value; }
    }

    public String Colonia
    {
      get { return registro.Colonia; }
      set { registro.Colonia =  value; }
    }

    /// <summary>
    /// The setter keeps the caller's list reference, not a copy, so the IdCompania stamping done by
    /// Insertar and Modificar is visible on the caller's objects.
    /// </summary>
    public List<RegimenesFiscales> RegimenFiscal
    {
      get { return registro.RegimenesFiscales; }
      set { registro.RegimenesFiscales = value; }
    }

    public String Localidad
    {
      get { return registro.Localidad; }
      set { registro.Localidad =  value; }
    }

    public String Referencia
    {
      get { return registro.Referencia; }
      set { registro.Referencia =  value; }
    }

    public String Municipio
    {
      get { return registro.Municipio; }
      set { registro.Municipio = value; }
    }

    /// <summary>
    /// Nothing is cached: each read opens its own connection to read the TimbraPrueba parameter for
    /// the current IdCompania and then makes a remote call, and any exception from either step
    /// reaches the caller.
    /// </summary>
    public int TimbresTotales
    {
      get
      {
        bool timbraPrueba = false;

        using (DAConexion cnx = new DAConexion())
        {
          // Only the exact value "1" selects the test service; any other value, including an empty
          // one, selects production.
          timbraPrueba = DAUtileriasSQL.ObtenerParametro(cnx, this.registro.IdCompania, string.Empty, "TimbraPrueba") == "1";
        }

        return ConsultarFoliosRestantes(this.registro.RFC, timbraPrueba);
      }
    }

    public String Estado
    {
      get { return registro.Estado; }
      set { registro.Estado =  value; }
    }

    public String Pais
    {
      get { return registro.Pais; }
      set { registro.Pais =  value; }
    }

    public String CodigoPostal
    {
      get { return registro.CodigoPostal; }
      set { registro.CodigoPostal = value; }
    }

    public String Telefono
    {
      get { return registro.Telefono; }
      set { registro.Telefono =  value; }
    }

    public String Fax
    {
      get { return registro.Fax; }
      set { registro.Fax =  value; }
    }

    public String EMail
    {
      get { return registro.EMail; }
      set { registro.EMail =  value; }
    }

    public String NumeroAprobacion
    {
      get { return registro.NumeroAprobacion; }
      set { registro.NumeroAprobacion =  value; }
    }

    public String AnoAprobacion
    {
      get { return registro.AnoAprobacion; }
      set { registro.AnoAprobacion =  value; }
    }

    public String NumeroCertificado
    {
      get { return registro.NumeroCertificado; }
      set { registro.NumeroCertificado =  value; }
    }

    public String Serie
    {
      get { return registro.Serie; }
      set { registro.Serie = value; }
    }

    public String SiguienteFolio
    {
      get { return registro.SiguienteFolio; }
      set { registro.SiguienteFolio =  value; }
    }

    public String KEY
    {
      get { return registro.KEY; }
      set { registro.KEY =  value; }
    }

    public String ClaveKEY
    {
      get { return registro.ClaveKEY; }
      set { registro.ClaveKEY =  value; }
    }

    public String CER
    {
      get { return registro.CER; }
      set { registro.CER =  value; }
    }

    public String PFX
    {
      get { return registro.PFX; }
      set { registro.PFX =  value; }
    }

    public String ClavePFX
    {
      get { return registro.ClavePFX; }
      set { registro.ClavePFX = value; }
    }

    public String FormatoFacturaV3
    {
      get { return registro.FormatoFacturaV3; }
      set { registro.FormatoFacturaV3 =  value; }
    }

    public String FormatoRemision
    {
      get { return registro.FormatoRemision; }
      set { registro.FormatoRemision =  value; }
    }

    public String FormatoFacturaV2
    {
      get { return registro.FormatoFacturaV2; }
      set { registro.FormatoFacturaV2 =  value; }
    }

    public String CuerpoEMailEnvioFacturas
    {
      get { return registro.CuerpoEMailEnvioFacturas; }
      set { registro.CuerpoEMailEnvioFacturas = value; }
    }

    /// <summary>
    /// Read-only and set only by Consultar; Insertar and Modificar write cnx.IdUsuario to id_usr
    /// instead of this value.
    /// </summary>
    public String IdUsr
    {
      get { return registro.IdUsr; }
    }

    public DateTime FR
    {
      get { return registro.FR; }
    }

    public DateTime FM
    {
      get { return registro.FM; }
    }

    public List<RegistroDatos> Registros
    {
      get { return registros; }
    }

    public RegistroDatos Registro
    {
      get { return registro; }
    }

    public DAMensajesSistema MensajesSistema
    {
      get { return mensajesSistema; }
    }

    /// <summary>
    /// Resets the buffer, empties the collection and clears the messages, so the object can be
    /// reused for another company.
    /// </summary>
    public void Inicializar()
    {
      registro.Inicializar();
      registros.Clear();
      mensajesSistema.Inicializar();
    }

    /// <summary>
    /// Collects every error instead of stopping at the first, then returns true only if none was
    /// found. Borrar only gets the numeric IdCompania check; Insertar also gets the RFC format and
    /// uniqueness checks; Insertar and Modificar both get the required-field, parameter-dependent
    /// and key-file checks.
    /// </summary>
    public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
    {
      mensajesSistema.Inicializar();
      bool hayErrores = false;
      try
      {
        // int.Parse fails on empty, non-numeric or out-of-range text, so "", "abc" and
        // "99999999999" all add this message.
        int.Parse(IdCompania);
      }
      catch
      {
        hayErrores = true;
        mensajesSistema.RegistrarMensaje("IdCompania debe ser numérico");
      }

      if (tipoAfectacionBD==TipoAfectacionBD.Insertar)
      {
        if (!DAUtileriasSIS.RFCEsValido(RFC))
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("El RFC no tiene el formato correcto");
        }

        // The RFC is compared as normalised by the setter, so "abc-123456" and "ABC123456" count
        // as the same value here.
        if (DAUtileriasSQL.ExisteRegistro(cnx,"companias","rfc = " + DAUtileriasSQL.CadenaParaSQL(RFC) ))
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("El RFC ya se encuentra registrado");
        }        
      }

      if (tipoAfectacionBD==TipoAfectacionBD.Insertar || tipoAfectacionBD==TipoAfectacionBD.Modificar)
      {
        // Validation changes the object here: an empty ClaveCompania takes the value of
        // IdCompania, and the SQL built afterwards stores that value.
        if (DAUtileriasSIS.ObjectToString(ClaveCompania).Trim() == "")
        {
          ClaveCompania = IdCompania;
        }

        int idCompaniaNumerico;
        // A non-numeric IdCompania leaves 0 here, so the query below then excludes id 0; for a
        // valid id it excludes the company's own row, which lets a modification keep its existing
        // key.
        int.TryParse(IdCompania, out idCompaniaNumerico);

        if (DAUtileriasSQL.ExisteRegistro(cnx,"companias","clave_compania = " + 
            DAUtileriasSQL.CadenaParaSQL( ClaveCompania ) + " and id_compania != " + idCompaniaNumerico.ToString() ) )
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("La Clave de Compañía ya está asignada a otra Compañia");          
        }
        if (DAUtileriasSIS.ObjectToString(RazonSocial).Trim() == "")
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("Debe especificar la Razón Social");
        }

        if (DAUtileriasSIS.ObjectToString(Calle).Trim() == "")
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("Debe especificar la Calle");
        }

        if (DAUtileriasSIS.ObjectToString(NumeroExterior).Trim() == "")
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("Debe especificar el Número de Exterior");
        }
        
        if (DAUtileriasSIS.ObjectToString(Colonia).Trim() == "")
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("Debe especificar la Colonia");
        }

        if (DAUtileriasSIS.ObjectToString(Pais).Trim() == "")
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("Debe especificar el País");
        }

        if (DAUtileriasSIS.ObjectToString(Estado).Trim() == "")
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("Debe especificar el Estado");
        }

        if (DAUtileriasSIS.ObjectToString(Municipio).Trim() == "")
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("Debe especificar la Municipio");
        }

        if (DAUtileriasSIS.ObjectToString(CodigoPostal).Trim() == "")
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("Debe especificar el Código Postal");
        }

        // An empty address gets only the "required" message; the format check runs only when
        // something was entered.
        if (DAUtileriasSIS.ObjectToString(EMail).Trim() == "")
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("Debe especifcar el Email.");
        }
        else
        {
          if (!DAUtileriasSIS.DireccionEMailEsValida(EMail))
          {
            hayErrores = true;
            mensajesSistema.RegistrarMensaje("Debe ingresar un Email valido");
          }
        }

        // These checks apply only when this company's VersionCFD parameter is exactly "2.2":
        // approval number and year must be integers, and a FoliosSAT record matching year, number,
        // RFC and series must exist.
        if (DAUtileriasSQL.ObtenerParametro(cnx, IdCompania, string.Empty, "VersionCFD") == "2.2")
        {
          try
          {
            int.Parse(NumeroAprobacion);
          }
          catch
          {
            hayErrores = true;
            mensajesSistema.RegistrarMensaje("El Número de Aprobación debe ser Numérico");
          }

          try
          {
            int.Parse(AnoAprobacion);
          }
          catch
          {
            hayErrores = true;
            mensajesSistema.RegistrarMensaje("El Año de Aprobación debe ser Numérico");
          }

          try
          {
            //Verificamos que los folios SAT que se estan cargando en la compañia existan en la base de datos
            FoliosSAT folioSAT = new FoliosSAT();
            folioSAT.AnoAprobacion = AnoAprobacion.Trim();
            folioSAT.NumeroAprobacion = NumeroAprobacion.Trim();
            folioSAT.RFC = RFC.Trim();
            folioSAT.Serie = Serie.Trim();

            // A failed lookup is turned into an exception carrying the lookup's last message, so
            // it ends up in the same catch as any error thrown by the lookup itself.
            if (!folioSAT.Consultar(cnx))
            {
              throw new Exception(folioSAT.MensajesSistema.UltimoMensaje());
            }
          }
          catch (Exception ex)
          {
            hayErrores = true;
            mensajesSistema.RegistrarMensaje(ex.Message);
          }
        }

        // The next folio is optional; an empty value skips the check and is written to the
        // database as null.
        if (SiguienteFolio != "")
        {
          try
          {
            int.Parse(SiguienteFolio);
          }
          catch
          {
            hayErrores = true;
            mensajesSistema.RegistrarMensaje("El 'Siguiente Folio' debe ser Numérico");
          }
        }

        try
        {
          CertificadosSAT certificadoSAT = new CertificadosSAT();
          certificadoSAT.RFC = RFC.Trim();
          certificadoSAT.NumeroSerie = NumeroCertificado.Trim();
        }
        catch (Exception ex)
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje(ex.Message);
        }

        // The key file, its password and the certificate are required for both insert and modify.
        if (DAUtileriasSIS.ObjectToString(KEY).Trim() == "")
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("Debe especificar el KEY");
        }

        if (DAUtileriasSIS.ObjectToString(ClaveKEY).Trim() == "")
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("Debe especificar el Password del Archivo KEY");
        }

        if (DAUtileriasSIS.ObjectToString(CER).Trim() == "")
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("Debe especificar el CER");
        }

        // At least one regime is required, which also means Modificar always reaches its
        // regime-replacement block once validation passes.
        if (this.RegimenFiscal.Count == 0)
        {
          hayErrores = true;
          mensajesSistema.RegistrarMensaje("Debe especificar al menos un regimen fiscal");
        }

        // The PFX file and its password are only required when the company's PAC parameter is "1".
        if (DAUtileriasSQL.ObtenerParametro(cnx, IdCompania, "", "PAC") == "1")
        {
          if (DAUtileriasSQL.ObtenerParametro(cnx, IdCompania, "", "PAC").Equals("1"))
          {
            if (DAUtileriasSIS.ObjectToString(PFX).Trim() == "")
            {
              hayErrores = true;
              mensajesSistema.RegistrarMensaje("Debe especificar el Archivo PFX");
            }

            if (DAUtileriasSIS.ObjectToString(ClavePFX).Trim() == "")
            {
              hayErrores = true;
              mensajesSistema.RegistrarMensaje("Debe especificar la clave del archivo PFX");
            }
          }
        }
      }

      return !hayErrores;
    }

    /// <summary>
    /// Logs the request, asks the test or production service for the remaining stamps of the given
    /// RFC, and parses the reply as an integer. Service errors are logged and rethrown as a new
    /// exception with the message text; a non-numeric reply makes int.Parse throw outside the try,
    /// with nothing logged.
    /// </summary>
    private int ConsultarFoliosRestantes(string rfcCompania, bool timbraPrueba)
    {
      EscribirLog("Entra a la consulta de folios restantes.." + "\n"
                  + "RFC: " + rfcCompania + "; TimbraPrueba: " + timbraPrueba.ToString());

      // Starts at "0", so if the service call itself throws, the rethrown message reads "Folios:
      // 0".
      var foliosRestantes = "0";
      try
      {
        if (timbraPrueba)
        {
          EscribirLog("**** Inicio de consulta de timbres prueba");
          EscribirLog("Consulta los timbres de prueba..");
          var wsTest = new WsBrameLixi_Test33.WSBrameLixiSoapClient();
          foliosRestantes = wsTest.ConsultaFoliosRestantesPrueba(rfcCompania);
          EscribirLog("El servicio respondio: " + foliosRestantes);
          EscribirLog("**** Fin de consulta de timbres prueba");
        }
        else
        {
          EscribirLog("**** Inicio de consulta de timbres produccion");
          EscribirLog("Consulta los timbres de produccion");
          var ws = new WSBrameLixi_33.WSBrameLixiSoapClient();
          foliosRestantes = ws.ConsultaFoliosRestantes(rfcCompania);
          EscribirLog("El servicio respondio: " + foliosRestantes);
          EscribirLog("**** Fin de consulta de timbres produccion");
        }
      }
      catch (Exception ex)
      {
        EscribirLog("ERROR:" + ex.Message);
        EscribirLog("DETALLE ERROR:" + ex.ToString());
        // The new exception carries only the message text; the full detail is in the log written
        // just above.
        throw new Exception("Folios: " + foliosRestantes + "\n" + ex.Message);
      }

      // Only a successful service reply reaches this line.
      return int.Parse(foliosRestantes);
    }

    /// <summary>
    /// Appends one line to logText.log on the current user's desktop, creating the file if it is
    /// missing and opening and closing it on every call. A write failure throws; inside
    /// ConsultarFoliosRestantes that exception is caught and rethrown with the "Folios:" prefix.
    /// </summary>
    private void EscribirLog(string mensaje)
    {
      var sPathFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "logText.log");
      var txtLog = new StreamWriter(sPathFile, true);
      txtLog.WriteLine(mensaje);
      txtLog.Close();
    }

    /// <summary>
    /// Assigns an id when needed, validates, then inserts the company and its regimes in one
    /// transaction; returns false with messages in MensajesSistema on any failure.
    /// </summary>
    public bool Insertar(DAConexion cnx)
    {
      String sentenciaSQL;
      bool enBloque = false;

      //Determinar el id siguiente
      try
      {
        int.Parse(IdCompania);
      }
      catch
      {
        // Runs whenever IdCompania is not an integer, e.g. "" gets the next id from companias, so
        // the numeric check in Validar passes afterwards.
        IdCompania = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_compania","companias").ToString();
      }

      if (!Validar(cnx, TipoAfectacionBD.Insertar))
      {
        return false;
      }

      try
      {
        // Commit and rollback below only run when BeginTransaction returned true; when it returns
        // false, this method leaves any transaction on the connection open.
        enBloque = cnx.BeginTransaction();
        
        // Empty approval number, year and next folio become SQL null. TimbresTotales is an int, so
        // its text is never empty; each of its two reads in this statement calls the web service,
        // and a service failure aborts the insert through the catch below.
        sentenciaSQL = 
        " insert into companias (" +
        "            id_compania," +
        "            clave_compania," +
        "            razon_social," +
        "            RFC," +
        "            calle," +
        "            numero_exterior," +
        "            numero_interior," +
        "            entre_calles," +
        "            colonia," +
        "            localidad," +
        "            referencia," +
        "            municipio," +
        "            estado," +
        "            pais," +
        "            codigo_postal," +
        "            telefono," +
        "            fax," +
        "            email," +
        "            numero_aprobacion," +
        "            ano_aprobacion," +
        "            numero_certificado," +
        "            serie," +
        "            siguiente_folio," +
        "            timbres_totales," +
        "            [KEY]," +
        "            password_KEY," +
        "            pfx," +
        "            password_PFX, " +
        "            CER," +
        "            formato_factura," +
        "            formato_remision," +
        "            formato_factura_v2," +        
        "            cuerpo_email_envio_facturas," +
        "            id_usr," +
        "            f_r," +
        "            f_m) values(" +
        DAUtileriasSQL.NumeroParaSQL(IdCompania) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(ClaveCompania) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(RazonSocial) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(RFC) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(Calle) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(EntreCalles) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(Colonia) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(Localidad) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(Referencia) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(Municipio) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(Estado) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(Pais) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(Telefono) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(Fax) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(EMail) + "," +
        "        " + (NumeroAprobacion == "" ? "null" : DAUtileriasSQL.NumeroParaSQL( NumeroAprobacion )) + ", " +
        "        " + (AnoAprobacion == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(AnoAprobacion)) + ", " +
        "        " + DAUtileriasSQL.CadenaParaSQL(NumeroCertificado) + ", " +
        "        " + DAUtileriasSQL.CadenaParaSQL(Serie) + ", " +
        "        " + (SiguienteFolio == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(SiguienteFolio)) + ", " +
        "        " + (TimbresTotales.ToString() == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(TimbresTotales.ToString())) + ", " +
        "        " + DAUtileriasSQL.CadenaParaSQL(KEY) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(ClaveKEY) + ", " +
        "        " + DAUtileriasSQL.CadenaParaSQL(PFX) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(ClavePFX) + "," +        
        "        " + DAUtileriasSQL.CadenaParaSQL(CER) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(FormatoFacturaV3) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(FormatoRemision) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(FormatoFacturaV2) + "," +
        "        " + DAUtileriasSQL.CadenaParaSQL(CuerpoEMailEnvioFacturas) + "," +        
        "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
        "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
        "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

        // The company row has to exist before its regimes are inserted below with its id.
        cnx.ExecuteNonQuery(sentenciaSQL);

        //Insertamos los registros fiscales
        foreach (RegimenesFiscales registro in this.RegimenFiscal)
        {
          // Each regime takes the company id before its own insert, so a new id assigned above
          // also reaches the child rows; only an exception thrown by a child insert reaches the
          // rollback.
          registro.IdCompania = this.IdCompania;
          registro.Insertar(cnx);
        }

        if (enBloque)
        {
          cnx.CommitTransaction();
        }

        return true;
      }
      catch (Exception ex)
      {
        if (enBloque)
        {
          cnx.RollbackTransaction();
        }
        // The exception message is recorded instead of rethrown, so callers must check the return
        // value and read MensajesSistema.
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Validates for modify, rewrites every stored column of the row except id_compania,
    /// timbres_totales and f_r, then replaces the regimes, all in one transaction.
    /// </summary>
    public bool Modificar(DAConexion cnx)
    {
      String sentenciaSQL;
      bool enBloque = false;

      if (!Validar(cnx, TipoAfectacionBD.Modificar))
      {
        return false;
      }

      try
      {
        enBloque = cnx.BeginTransaction();

        // The row is matched by IdCompania alone; id_usr takes the connection's user and f_m the
        // current time, while f_r keeps its original value.
        sentenciaSQL = 
        " update   companias set " +
        "          clave_compania              = " + DAUtileriasSQL.CadenaParaSQL( ClaveCompania) + "," +
        "          razon_social                = " + DAUtileriasSQL.CadenaParaSQL(RazonSocial) + "," +
        "          rfc                         = " + DAUtileriasSQL.CadenaParaSQL(RFC) + "," +
        "          calle                       = " + DAUtileriasSQL.CadenaParaSQL(Calle) + "," +
        "          numero_exterior             = " + DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + "," +
        "          numero_interior             = " + DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + "," +
        "          entre_calles                = " + DAUtileriasSQL.CadenaParaSQL(EntreCalles) + "," +
        "          colonia                     = " + DAUtileriasSQL.CadenaParaSQL(Colonia) + "," +
        "          localidad                   = " + DAUtileriasSQL.CadenaParaSQL(Localidad) + "," +
        "          referencia                  = " + DAUtileriasSQL.CadenaParaSQL(Referencia) + "," +
        "          municipio                   = " + DAUtileriasSQL.CadenaParaSQL(Municipio) + "," +
        "          estado                      = " + DAUtileriasSQL.CadenaParaSQL(Estado) + "," +
        "          pais                        = " + DAUtileriasSQL.CadenaParaSQL(Pais) + "," +
        "          codigo_postal               = " + DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + "," +
        "          telefono                    = " + DAUtileriasSQL.CadenaParaSQL(Telefono) + "," +
        "          fax                         = " + DAUtileriasSQL.CadenaParaSQL(Fax) + "," +
        "          email                       = " + DAUtileriasSQL.CadenaParaSQL(EMail) + "," +
        "          numero_aprobacion           = " + (NumeroAprobacion.Trim() == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(NumeroAprobacion)) + ", " +
        "          ano_aprobacion              = " + (AnoAprobacion.Trim() == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(AnoAprobacion)) + ", " +
        "          password_PFX                = " + DAUtileriasSQL.CadenaParaSQL(ClavePFX) + "," +
        "          PFX                         = " + DAUtileriasSQL.CadenaParaSQL(PFX) + "," +
        "          numero_certificado          = " + DAUtileriasSQL.CadenaParaSQL(NumeroCertificado) + ", " +
        "          serie                       = " + DAUtileriasSQL.CadenaParaSQL(Serie) + ", " +
        "          siguiente_folio             = " + (SiguienteFolio == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(SiguienteFolio)) + ", " +
        "          [KEY]                       = " + DAUtileriasSQL.CadenaParaSQL(KEY) + "," +
        "          password_KEY                = " + DAUtileriasSQL.CadenaParaSQL(ClaveKEY) + ", " +
        "          CER                         = " + DAUtileriasSQL.CadenaParaSQL(CER) + "," +
        "          formato_factura             = " + DAUtileriasSQL.CadenaParaSQL(FormatoFacturaV3) + "," +
        "          formato_remision            = " + DAUtileriasSQL.CadenaParaSQL(FormatoRemision) + "," +
        "          formato_factura_v2             = " + DAUtileriasSQL.CadenaParaSQL(FormatoFacturaV2) + "," +
        "          cuerpo_email_envio_facturas = " + DAUtileriasSQL.CadenaParaSQL(CuerpoEMailEnvioFacturas) + "," +
        "          id_usr                      = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
        "          f_m                         = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + 
        " where    id_compania                 = " + DAUtileriasSQL.NumeroParaSQL(IdCompania);

        cnx.ExecuteNonQuery(sentenciaSQL);

        if (this.RegimenFiscal.Count > 0)
        {
          //Del modificar de regimones van los insertar y los actualizar combinados debido a que el RFC al momento de
          //hacer un update es la llave primaria, por tanto se cambia la forma en que se actualizan los registros.
          RegimenesFiscales registroBorrar = new RegimenesFiscales();
          registroBorrar.IdCompania = this.IdCompania;
          // Only IdCompania is set on this otherwise empty object, so the delete works from the
          // company id; the list is then inserted in full below.
          registroBorrar.Borrar(cnx,true);


          foreach (RegimenesFiscales registro in this.RegimenFiscal)
          {
            registro.IdCompania = this.IdCompania;
            registro.Insertar(cnx);
          }
        }

        if (enBloque)
        {
          cnx.CommitTransaction();
        }


        return true;
      }
      catch (Exception ex)
      {
        if (enBloque)
        {
          cnx.RollbackTransaction();
        }
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }

    }

    /// <summary>
    /// Validation for delete only checks that IdCompania is an integer, which keeps the id
    /// concatenated into the statements below numeric.
    /// </summary>
    public bool Borrar(DAConexion cnx)
    {
      String sentenciaSQL;
      bool enBloque = false;

      if (!Validar(cnx, TipoAfectacionBD.Borrar))
      {
        return false;
      }

      try
      {
          enBloque = cnx.BeginTransaction();

          // Thrown inside the try, so the transaction is rolled back and the message is recorded
          // like any other failure.
          if (DAUtileriasSQL.ExisteRegistro(cnx, "sucursales", "id_compania = " + IdCompania))
          {
            throw new Exception("La compañía no puede ser borrada porque tiene sucursales dependientes");
          }

          //Borramos los XML-XSD que estan asociados a la compañia en cuestion
          sentenciaSQL = " delete from   plantillas_xsd_asignadas where  id_compania = " + IdCompania;
          // Assigned XSD templates are deleted first, then the company row, then its regimes, all
          // within the same transaction.
          cnx.ExecuteNonQuery(sentenciaSQL);


          sentenciaSQL = " delete from   companias where  id_compania = " + IdCompania;
          cnx.ExecuteNonQuery(sentenciaSQL);

          sentenciaSQL = " delete  from   regimenes_fiscales  where id_compania = " + IdCompania;
          cnx.ExecuteNonQuery(sentenciaSQL);

          if (enBloque)
          {
            cnx.CommitTransaction();
          }

          return true;
      }
      catch (Exception ex)
      {
        if (enBloque)
        {
          cnx.RollbackTransaction();
        }
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }
    }

    /// <summary>
    /// In single mode filters by IdCompania, with a non-numeric value querying id 0; in collection
    /// mode reads all rows ordered by razon_social. An empty result is reported as a failure with
    /// "No se encontraron registros".
    /// </summary>
    private bool Consultar(DAConexion cnx,bool consultarColeccion)
    {
      String sentenciaSQL;
      bool timbraPrueba = false;
      mensajesSistema.Inicializar();

      try
      {
        sentenciaSQL =
        " select   t1.* " +
        " from     companias t1";

        if (!consultarColeccion)
        {
          int idCompaniaNumerico;
          // TryParse leaves 0 for empty or non-numeric text, so such a lookup finds nothing and
          // fails with the empty-result message.
          int.TryParse(this.IdCompania, out idCompaniaNumerico);
          sentenciaSQL = sentenciaSQL + " where    id_compania = " + idCompaniaNumerico.ToString();
        }

        sentenciaSQL += " order by razon_social";        
        DataTable dtRegistros = cnx.CrearDataTable(sentenciaSQL);
        if (dtRegistros.Rows.Count == 0)
        {
          throw new Exception("No se encontraron registros");
        }

        if (consultarColeccion)
        {
          // The old list is cleared only after a non-empty result, so a failed query leaves the
          // previous collection untouched.
          registros.Clear();
        }

        foreach (DataRow dr in dtRegistros.Rows)
        {
          // Every row gets a fresh buffer, so after a collection query registro holds the last
          // row, the last razon_social in sort order.
          registro = new RegistroDatos();
          timbraPrueba = DAUtileriasSQL.ObtenerParametro(cnx, dr["id_compania"].ToString(), string.Empty, "TimbraPrueba") == "1";

          registro.IdCompania = dr["id_compania"].ToString();
          registro.ClaveCompania = dr["clave_compania"].ToString();
          registro.RazonSocial = dr["razon_social"].ToString();
          registro.RFC = dr["rfc"].ToString();
          registro.Calle = dr["calle"].ToString();
          registro.NumeroExterior = dr["numero_exterior"].ToString();
          registro.NumeroInterior = dr["numero_interior"].ToString();
          registro.EntreCalles = dr["entre_calles"].ToString();
          registro.Colonia = dr["colonia"].ToString();
          registro.Localidad = dr["localidad"].ToString();
          registro.Referencia = dr["referencia"].ToString();
          registro.Municipio = dr["municipio"].ToString();
          registro.Estado = dr["estado"].ToString();
          registro.Pais = dr["pais"].ToString();
          registro.CodigoPostal = dr["codigo_postal"].ToString();
          registro.Telefono = dr["telefono"].ToString();
          registro.Fax = dr["fax"].ToString();
          registro.EMail = dr["email"].ToString();
          registro.NumeroAprobacion = dr["numero_aprobacion"].ToString();
          registro.AnoAprobacion = dr["ano_aprobacion"].ToString();
          registro.NumeroCertificado = dr["numero_certificado"].ToString();
          registro.ClavePFX = dr["password_pfx"].ToString();
          registro.PFX = dr["PFX"].ToString();
          registro.Serie = dr["serie"].ToString();
          registro.SiguienteFolio = dr["siguiente_folio"].ToString();
          registro.KEY = dr["KEY"].ToString();
          registro.ClaveKEY = dr["password_KEY"].ToString();
          registro.CER = dr["CER"].ToString();
          registro.FormatoFacturaV3 = dr["formato_factura"].ToString();
          registro.FormatoRemision = dr["formato_remision"].ToString();
          registro.FormatoFacturaV2 = dr["formato_factura_v2"].ToString();
          registro.CuerpoEMailEnvioFacturas = dr["cuerpo_email_envio_facturas"].ToString();
          registro.IdUsr = dr["id_usr"].ToString();
          // A null date column cannot be cast to DateTime; the exception ends the query through
          // the catch below.
          registro.FR = (DateTime)dr["f_r"];
          registro.FM = (DateTime)dr["f_m"];

          //Buscamos los regimenes fiscales
          RegimenFiscalSelector registroRegimenFiscal = new RegimenFiscalSelector();
          // this.IdCompania reads the new registro, whose IdCompania was already set from this
          // row, so every row gets its own regimes.
          registro.RegimenesFiscales = registroRegimenFiscal.ObtenerLista(cnx, this.IdCompania);

          AsociadosCuentasSelector registroAsociadosCuentasSelector = new AsociadosCuentasSelector();

          if (consultarColeccion)
          {
            // The same object stays in registro, so the last row in the list and Registro are the
            // same instance.
            registros.Add(registro);
          }

        }
        return true;
      }
      catch (Exception ex)
      {
        // registro may already hold a partly filled row when a failure happens in the middle of
        // one.
        mensajesSistema.RegistrarMensaje(ex.Message);
        return false;
      }

    }

    /// <summary>
    /// Loads the single company whose id is in IdCompania into Registro and the properties.
    /// </summary>
    public bool Consultar(DAConexion cnx)
    {
      return Consultar(cnx, false);
    }

    /// <summary>
    /// Loads every company into Registros, replacing the previous collection.
    /// </summary>
    public bool ConsultarColeccion(DAConexion cnx)
    {
      return Consultar(cnx,true);
    }

  }
}
