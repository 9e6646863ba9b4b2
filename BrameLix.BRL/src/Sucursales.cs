using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    /// <summary>
    /// Business object for a branch of a company, keyed by IdCompania plus IdSucursal. It keeps one
    /// current record and a list filled by ConsultarColeccion. It also holds the branch's KEY, CER
    /// and PFX data and their passwords as text.
    /// </summary>
    public class Sucursales
    {
        /// <summary>
        /// Consultar replaces this with a new object for every row, so a reference taken earlier
        /// through Registro no longer follows the properties.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Only ConsultarColeccion fills this and Inicializar clears it. Consultar leaves it
        /// untouched.
        /// </summary>
        private List<RegistroDatos> registros;
        private DAMensajesSistema mensajesSistema;

        public Sucursales()
        {
            registro = new RegistroDatos();
            registros = new List<RegistroDatos>();
            mensajesSistema = new DAMensajesSistema();
        }

        public string IdCompania
        {
            get { return registro.IdCompania; }
            set { registro.IdCompania = value; }
        }

        public string IdSucursal
        {
            get { return registro.IdSucursal; }
            set { registro.IdSucursal = value; }
        }

        public string ClaveSucursal
        {
            get { return registro.ClaveSucursal; }
            set { registro.ClaveSucursal = value; }
        }

        public string Nombre
        {
            get { return registro.Nombre; }
            set { registro.Nombre = value; }
        }

        public string Calle
        {
            get { return registro.Calle; }
            set { registro.Calle = value; }
        }

        public string NumeroExterior
        {
            get { return registro.NumeroExterior; }
            set { registro.NumeroExterior = value; }
        }

        public string NumeroInterior
        {
            get { return registro.NumeroInterior; }
            set { registro.NumeroInterior = value; }
        }

        public string EntreCalles
        {
            get { return registro.EntreCalles; }
            set { registro.EntreCalles = value; }
        }

        public string Colonia
        {
            get { return registro.Colonia; }
            set { registro.Colonia = value; }
        }

        public string Localidad
        {
            get { return registro.Localidad; }
            set { registro.Localidad = value; }
        }

        public string Referencia
        {
            get { return registro.Referencia; }
            set { registro.Referencia = value; }
        }

        public string Municipio
        {
            get { return registro.Municipio; }
            set { registro.Municipio = value; }
        }

        public string Estado
        {
            get { return registro.Estado; }
            set { registro.Estado = value; }
        }

        public string Pais
        {
            get { return registro.Pais; }
            set { registro.Pais = value; }
        }

        public string CodigoPostal
        {
            get { return registro.CodigoPostal; }
            set { registro.CodigoPostal = value; }
        }

        public string Telefono
        {
            get { return registro.Telefono; }
            set { registro.Telefono = value; }
        }

        public string Fax
        {
            get { return registro.Fax; }
            set { registro.Fax = value; }
        }

        public string EMail
        {
            get { return registro.EMail; }
            set { registro.EMail = value; }
        }

        public string NumeroAprobacion
        {
            get { return registro.NumeroAprobacion; }
            set { registro.NumeroAprobacion = value; }
        }

        public string AnoAprobacion
        {
            get { return registro.AnoAprobacion; }
            set { registro.AnoAprobacion = value; }
        }
        
        public string NumeroCertificado
        {
            get { return registro.NumeroCertificado; }
            set { registro.NumeroCertificado = value; }
        }
            
        public string Serie
        {
            get { return registro.Serie; }
            set { registro.Serie = value; }
        }

        /// <summary>
        /// An empty value is stored as null on insert and update. Any other value must parse as an
        /// int.
        /// </summary>
        public string SiguienteFolio
        {
            get { return registro.SiguienteFolio; }
            set { registro.SiguienteFolio = value; }
        }

        public string KEY
        {
            get { return registro.KEY; }
            set { registro.KEY = value; }
        }

        public string PasswordKEY
        {
            get { return registro.PasswordKEY; }
            set { registro.PasswordKEY = value; }
        }

        public string CER
        {
            get { return registro.CER; }
            set { registro.CER = value; }
        }

        /// <summary>
        /// Empty is stored as null. On update, an empty PFX also writes null to password_PFX.
        /// </summary>
        public string PFX
        {
            get { return registro.PFX; }
            set { registro.PFX = value; }
        }

        public string PasswordPFX
        {
            get { return registro.PasswordPFX; }
            set { registro.PasswordPFX = value; }
        }

        /// <summary>
        /// Stored in column formato_factura_v2.
        /// </summary>
        public string FormatoFacturaV2
        {
            get { return registro.FormatoFacturaV2; }
            set { registro.FormatoFacturaV2 = value; }
        }

        /// <summary>
        /// Stored in column formato_factura.
        /// </summary>
        public string FormatoFacturaV3
        {
            get { return registro.FormatoFacturaV3; }
            set { registro.FormatoFacturaV3 = value; }
        }

        public string FormatoRemision
        {
            get { return registro.FormatoRemision; }
            set { registro.FormatoRemision = value; }
        }
                
        public string CuerpoEMailEnvioFacturas
        {
            get { return registro.CuerpoEMailEnvioFacturas; }
            set { registro.CuerpoEMailEnvioFacturas = value; }
        }

        /// <summary>
        /// Read-only here. Insertar, Modificar and Consultar fill it from companias.
        /// </summary>
        public string RazonSocial
        {
            get { return registro.RazonSocial; }
        }
         
        /// <summary>
        /// IdUsr, FR and FM are read-only and change only through Consultar. After Insertar or
        /// Modificar they still hold the values from before the write.
        /// </summary>
        public string IdUsr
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

        /// <summary>
        /// Exposes the live record. After Consultar it is a different object from the one returned
        /// before.
        /// </summary>
        public RegistroDatos Registro
        {
          get { return registro; }
        }

        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }


        /// <summary>
        /// Also empties the list, which Consultar never does.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            registros.Clear();
            mensajesSistema.Inicializar();            
        }
        
        /// <summary>
        /// Runs every check, collects all messages, and returns false if any check failed. For
        /// Insercion it may fill IdSucursal and ClaveSucursal. The company check comes first
        /// because idCompania and rfc feed the later queries. If that check fails, idCompania stays
        /// 0 and rfc stays empty for the rest of the method.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            bool noSePasaronValidacion;
            string rfc = "";
            int idCompania = 0;
            int idSucursal = 0;
            
            mensajesSistema.Inicializar();            
            noSePasaronValidacion = false;

            try
            {                
                idCompania = int.Parse(IdCompania);
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "companias", "id_compania = " + idCompania.ToString()))
                    throw new Exception();


                // The company's rfc is needed later to match a folio range in folios_sat.
                rfc = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select rfc from companias where id_compania = " + idCompania.ToString());             
            }
            catch
            {
                noSePasaronValidacion = true;                
                mensajesSistema.RegistrarMensaje("IdCompania debe existir en la tabla de Compañías");                       
            }

            // On insert a numeric IdSucursal is kept and is not checked against existing rows
            // here. On Modificacion the pair must exist. On Eliminacion only the numeric form is
            // checked.
            try
            {
                idSucursal = int.Parse(IdSucursal);

                if (tipoAfectacionBD == TipoAfectacionBD.Modificacion)
                    if (!DAUtileriasSQL.ExisteRegistro(cnx, "sucursales", "id_compania = " + idCompania.ToString() + " and " +
                                                                          "id_sucursal = " + idSucursal.ToString()))
                    {
                        noSePasaronValidacion = true;
                        mensajesSistema.RegistrarMensaje("IdCompania + IdSucursal no existe en la tabla de Sucursales");                       
                    }
            }
            catch
            {
                if (tipoAfectacionBD == TipoAfectacionBD.Insercion)
                {
                    // Numbered within the company. The property is set first so ClaveSucursal
                    // below can be built from it. If the company check failed, idCompania is 0 and
                    // that value is used as the filter.
                    IdSucursal = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_sucursal", "sucursales", "id_compania = " + idCompania.ToString()).ToString();
                    idSucursal = int.Parse(IdSucursal);
                }
                else
                {
                    noSePasaronValidacion = true;                    
                    mensajesSistema.RegistrarMensaje("IdSucursal debe ser numérico");                       
                }
            }
            
            if ((tipoAfectacionBD == TipoAfectacionBD.Insercion) || (tipoAfectacionBD == TipoAfectacionBD.Modificacion))
            {
                // This default key is built after IdSucursal may have been assigned above. For
                // example, IdCompania "3" and IdSucursal "7" give "3_7". A generated key still
                // goes through the uniqueness check below.
                if (DAUtileriasSIS.ObjectToString(ClaveSucursal).Trim() == "")
                    ClaveSucursal = IdCompania + "_" + IdSucursal;
                // Rows of this same branch are excluded, so saving a branch with its unchanged key
                // does not clash with itself.
                if (DAUtileriasSQL.ExisteRegistro(cnx, "sucursales", "clave_sucursal = " + DAUtileriasSQL.CadenaParaSQL(ClaveSucursal)  + " and " +
                                                                     "(id_compania != " + idCompania.ToString() + " or id_sucursal != " + idSucursal.ToString() + ")"))
                {
                    noSePasaronValidacion = true;
                    mensajesSistema.RegistrarMensaje("La Clave de Sucursal ya está asignada a otra sucursal");                                           
                }

                if (DAUtileriasSIS.ObjectToString(Nombre).Trim() == "")
                {
                    noSePasaronValidacion = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Nombre de la Sucursal");                       
                }

                if (DAUtileriasSIS.ObjectToString(Calle).Trim() == "")
                {
                    noSePasaronValidacion = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Calle");
                }
                    
                if (DAUtileriasSIS.ObjectToString(NumeroExterior).Trim() == "")
                {
                    noSePasaronValidacion = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Número de Exterior");                       
                }

                if (DAUtileriasSIS.ObjectToString(Colonia).Trim() == "")
                {
                    noSePasaronValidacion = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Colonia");
                }
                    
  
                if (DAUtileriasSIS.ObjectToString(Pais).Trim() == "")
                {
                    noSePasaronValidacion = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Pais");                       
                }

                if (DAUtileriasSIS.ObjectToString(Estado).Trim() == "")
                {
                    noSePasaronValidacion = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Estado");                       
                }

                if (DAUtileriasSIS.ObjectToString(Municipio).Trim() == "")
                {
                    noSePasaronValidacion = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Ciudad");                       
                }

                if (DAUtileriasSIS.ObjectToString(CodigoPostal).Trim() == "")
                {
                    noSePasaronValidacion = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Código Postal");
                }


                // The approval number, year and folio range are checked only when this company and
                // branch's VersionDefaultCFD parameter equals "2". Otherwise those fields can stay
                // empty and are then stored as null.
                if (DAUtileriasSQL.ObtenerParametro(cnx, idCompania.ToString(), idSucursal.ToString(), "VersionDefaultCFD") == "2")
                {
                    try
                    {
                       int.Parse(NumeroAprobacion);
                    }
                    catch
                    {
                        noSePasaronValidacion = true;
                        mensajesSistema.RegistrarMensaje("El Número de Aprobación debe ser Numérico");                       
                    }

                    try
                    {
                        int.Parse(AnoAprobacion);
                    }
                    catch
                    {
                        noSePasaronValidacion = true;                    
                        mensajesSistema.RegistrarMensaje("El Año de Aprobación debe ser Numérico");
                    }

                    try
                    {
                        // SiguienteFolio must fall between folio_inicial and folio_final of a
                        // folios_sat row with the same rfc, approval number, year and series. A
                        // non-numeric or empty SiguienteFolio makes int.Parse throw inside this
                        // try, so its exception message is recorded instead of the range message.
                        if (!DAUtileriasSQL.ExisteRegistro(cnx,
                                                    "folios_sat",
                                                    "rfc               = " + DAUtileriasSQL.CadenaParaSQL(rfc)                             + " and " +
                                                    "numero_aprobacion = " + DAUtileriasSQL.NumeroParaSQL(NumeroAprobacion)                + " and " +
                                                    "ano_aprobacion    = " + DAUtileriasSQL.NumeroParaSQL(AnoAprobacion)                   + " and " +
                                                    "serie             = " + DAUtileriasSQL.CadenaParaSQL(Serie)                           + " and " +
                                                    int.Parse(SiguienteFolio).ToString()  + " between folio_inicial and folio_final"))
                        {
                            throw new Exception("No se encontró un registro en Folios SAT para RFC = " + rfc +
                                                                                              ", NumeroAprobacion = " + NumeroAprobacion +
                                                                                              ", Año Aprobacion = " + AnoAprobacion +
                                                                                              ", Serie = " + Serie +
                                                                                              ",  Folio Inicial <= " + SiguienteFolio + 
                                                                                              " <= Folio Final");
                        } 
                    }
                    catch (Exception ex)
                    {
                        noSePasaronValidacion = true;                        
                        mensajesSistema.RegistrarMensaje(ex.Message);
                    }
                }
                else
                {
                    if (DAUtileriasSQL.ObtenerParametro(cnx, idCompania.ToString(), idSucursal.ToString(), "PAC") == "1")
                    {
                    }
                }
                
                // Outside the version "2" checks, an empty SiguienteFolio is allowed and is stored
                // as null.
                if (SiguienteFolio != "")
                {
                    try
                    {
                       int.Parse(SiguienteFolio);
                    }
                    catch
                    {
                        noSePasaronValidacion = true;                        
                        mensajesSistema.RegistrarMensaje("El 'Siguiente Folio' debe ser Numérico");                       
                    }
                }

                try
                {
                }
                catch(Exception ex)
                {
                    noSePasaronValidacion = true;                    
                    mensajesSistema.RegistrarMensaje(ex.Message);                
                }
                
                // KEY, its password and CER are required on every insert and update. PFX and its
                // password are optional.
                if (DAUtileriasSIS.ObjectToString(KEY).Trim() == "")
                {
                    noSePasaronValidacion = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el KEY");                       
                }

                if (DAUtileriasSIS.ObjectToString(PasswordKEY).Trim() == "")
                {
                    noSePasaronValidacion = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Password del Archivo KEY");
                }

                if (DAUtileriasSIS.ObjectToString(CER).Trim() == "")
                {
                    noSePasaronValidacion = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el CER");                       
                }
            }

            return !noSePasaronValidacion;
        }
        /// <summary>
        /// Validar may assign IdSucursal and ClaveSucursal before the insert. A validation or
        /// database failure returns false, with the messages stored.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            string sql;
            bool pudoInsertar = false;

            
            if (!Validar(cnx, TipoAfectacionBD.Insercion))
                return false;

            try
            {
                // Commit and rollback run only when BeginTransaction returned true in this call.
                pudoInsertar = cnx.BeginTransaction();

                // An empty approval number, year, SiguienteFolio, PFX or PasswordPFX becomes null
                // instead of going through the number or string helpers. FormatoFacturaV3 goes to
                // formato_factura, and id_usr comes from cnx.IdUsuario.
                sql = " insert into sucursales " +
                          "(" +
                          "            id_compania," +
                          "            id_sucursal," +
                          "            clave_sucursal," +
                          "            nombre," +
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
                          "            [KEY]," +
                          "            password_KEY," +
                          "            CER," +
                          "            pfx, " +
                          "            password_PFX ," +                          
                          
                          "            formato_factura," +
                          "            formato_remision," +
                          "            formato_factura_v2," +
                          "            cuerpo_email_envio_facturas," +
                          "            id_usr," +
                          "            f_r," +
                          "            f_m" +

                          ") values(" +
                                    DAUtileriasSQL.NumeroParaSQL(IdCompania) + "," +
                                    DAUtileriasSQL.NumeroParaSQL(IdSucursal) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(ClaveSucursal) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(Nombre) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(Calle) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + "," +                                    
                                    DAUtileriasSQL.CadenaParaSQL(EntreCalles) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(Colonia) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(Localidad) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(Referencia) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(Municipio) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(Estado) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(Pais) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(Telefono) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(Fax) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(EMail) + "," +
                                    (NumeroAprobacion == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(NumeroAprobacion)) + "," +
                                    (AnoAprobacion == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(AnoAprobacion)) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(NumeroCertificado) + "," +                                    
                                    DAUtileriasSQL.CadenaParaSQL(Serie) + "," +                                    
                                    (SiguienteFolio == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(SiguienteFolio)) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(KEY) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(PasswordKEY) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(CER) + "," +
                                    (PFX == "" ? "null" : DAUtileriasSQL.CadenaParaSQL(PFX)) + "," +
                                    (PasswordPFX == "" ? "null" : DAUtileriasSQL.CadenaParaSQL(PasswordPFX)) + "," +
                                    
                                    DAUtileriasSQL.CadenaParaSQL(FormatoFacturaV3)  + "," +
                                    DAUtileriasSQL.CadenaParaSQL(FormatoRemision) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(FormatoFacturaV2) + "," +
                                    DAUtileriasSQL.CadenaParaSQL(CuerpoEMailEnvioFacturas) + "," +
                                    DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                                    DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                                    DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";


                cnx.ExecuteNonQuery(sql);

                // This read is inside the same try. If it fails, false is returned and the insert
                // is rolled back when this call opened the transaction.
                registro.RazonSocial = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select razon_social from companias where id_compania = " + int.Parse(IdCompania).ToString());


                if (pudoInsertar)
                    cnx.CommitTransaction();

                return true;
            }
            catch (Exception er)
            {
                if (pudoInsertar)
                    cnx.RollbackTransaction();

                mensajesSistema.RegistrarMensaje(er.Message);
                return false;
            }

        }
        /// <summary>
        /// The key columns and f_r are not changed. Validar checks that the branch already exists.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            string sql;
            bool pudoCambiar = false;
            
            if (!Validar(cnx, TipoAfectacionBD.Modificacion))
                return false;            
            
            try
            {
                pudoCambiar = cnx.BeginTransaction();


                // password_PFX is written as null whenever PFX is empty, whatever PasswordPFX
                // holds.
                sql =

                      " update   sucursales " +
                      " set      clave_sucursal              = " + DAUtileriasSQL.CadenaParaSQL(ClaveSucursal) + "," +
                      "          nombre                      = " + DAUtileriasSQL.CadenaParaSQL(Nombre) + "," +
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
                      "          numero_aprobacion           = " + (NumeroAprobacion == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(NumeroAprobacion)) + "," +
                      "          ano_aprobacion              = " + (AnoAprobacion == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(AnoAprobacion)) + "," +
                      "          numero_certificado          = " + DAUtileriasSQL.CadenaParaSQL(NumeroCertificado) + "," +                                                                  
                      "          serie                       = " + DAUtileriasSQL.CadenaParaSQL(Serie) + "," +                                    
                      "          siguiente_folio             = " + (SiguienteFolio == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(SiguienteFolio)) + "," +                      
                      "          [KEY]                       = " + DAUtileriasSQL.CadenaParaSQL(KEY) + "," +
                      "          password_KEY                = " + DAUtileriasSQL.CadenaParaSQL(PasswordKEY) + "," +                                                                        
                      "          PFX                         = " + (PFX == "" ? "null" : DAUtileriasSQL.CadenaParaSQL(PFX)) + "," +
                      "          password_PFX                = " + (PFX == "" ? "null" : DAUtileriasSQL.CadenaParaSQL(PasswordPFX)) + "," +
                      "          CER                         = " + DAUtileriasSQL.CadenaParaSQL(CER) + "," +
                                        
                     
                      "          formato_factura             = " + DAUtileriasSQL.CadenaParaSQL(FormatoFacturaV3) + "," +
                      "          formato_Remision            = " + DAUtileriasSQL.CadenaParaSQL(FormatoRemision) + "," +
                      "          formato_factura_v2          = " + DAUtileriasSQL.CadenaParaSQL(FormatoFacturaV2) + "," + 
                      "          cuerpo_email_envio_facturas = " + DAUtileriasSQL.CadenaParaSQL(CuerpoEMailEnvioFacturas) + "," + 
                      "          id_usr                      = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                      "          f_m                         = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + 

                      " where    id_compania                 = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) + " and " +
                      "          id_sucursal                 = " + DAUtileriasSQL.NumeroParaSQL(IdSucursal);

                cnx.ExecuteNonQuery(sql);

                registro.RazonSocial = DAUtileriasSQL.EjecutarConsultaSQL(cnx, "select razon_social from companias where id_compania = " + int.Parse(IdCompania).ToString());

                if (pudoCambiar)
                    cnx.CommitTransaction();

                return true;
            }
            catch (Exception er)
            {
                if (pudoCambiar)
                    cnx.RollbackTransaction();

                mensajesSistema.RegistrarMensaje(er.Message);
                return false;
            }
        }
        /// <summary>
        /// Validar checks only that the company exists and that IdSucursal is numeric. Deleting a
        /// branch that is not there raises no error and returns true.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {
            string sql;
            bool pudoEliminar = false;

            if (!Validar(cnx, TipoAfectacionBD.Eliminacion))
                return false;

            try
            {
                pudoEliminar = cnx.BeginTransaction();

                sql = " delete from   sucursales " +
                      " where  id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) + " and " + 
                      "        id_sucursal = " + int.Parse(IdSucursal).ToString();

                cnx.ExecuteNonQuery(sql);

                if (pudoEliminar)
                    cnx.CommitTransaction();

                return true;
            }
            catch (Exception er)
            {
                if (pudoEliminar)
                    cnx.RollbackTransaction();

                mensajesSistema.RegistrarMensaje(er.Message);
                return false;
            }
        }
        /// <summary>
        /// With consultarColeccion false, this loads the branch named by IdCompania and IdSucursal
        /// into the current record, and non-numeric keys throw and return false. With true, it
        /// loads every branch of every company into Registros, ordered by razon_social then nombre,
        /// and the current record ends as the last row. No rows counts as a failure.
        /// </summary>
        private bool Consultar(DAConexion cnx, bool consultarColeccion)
        {
            DataTable tablaDatos;            
            string sql;

            mensajesSistema.Inicializar();            
            
            try
            {
                // with(nolock) is a SQL Server hint. companias is read without waiting on locks,
                // so uncommitted company data can be seen.
                sql = 

                      " select   t1.*, " +
                      "          t2.razon_social " +
                      " from     sucursales t1, " +
                      "          companias t2 with(nolock) " +
                      " where    t2.id_compania = t1.id_compania";

                if (!consultarColeccion)
                {
                    sql += " and t1.id_compania = " + int.Parse(IdCompania).ToString() + 
                           " and     t1.id_sucursal = " + int.Parse(IdSucursal).ToString();
                }

                sql += " order by razon_social, nombre";

                tablaDatos = cnx.CrearDataTable(sql);
                if (tablaDatos.Rows.Count == 0)
                    throw new Exception("No se encontraron registros");

                // The list is cleared only after rows are found, so a query with no rows leaves
                // the previous list. A failure inside the loop leaves the list partly filled.
                if (consultarColeccion)
                    registros.Clear();

                foreach (DataRow fila in tablaDatos.Rows)
                {
                    // A new object per row keeps the list entries distinct. Reusing one object
                    // would make every entry the same.
                    registro = new RegistroDatos();

                    registro.IdCompania = fila["id_compania"].ToString();
                    registro.IdSucursal = fila["id_sucursal"].ToString();
                    registro.ClaveSucursal = fila["clave_sucursal"].ToString();
                    registro.Nombre = fila["nombre"].ToString();
                    registro.Calle = fila["calle"].ToString();
                    registro.NumeroExterior = fila["numero_exterior"].ToString();
                    registro.NumeroInterior = fila["numero_interior"].ToString();
                    registro.EntreCalles = fila["entre_calles"].ToString();
                    registro.Colonia = fila["colonia"].ToString();
                    registro.Localidad = fila["localidad"].ToString();
                    registro.Referencia = fila["referencia"].ToString();
                    registro.Municipio = fila["municipio"].ToString();
                    registro.Estado = fila["estado"].ToString();
                    registro.Pais = fila["pais"].ToString();
                    registro.CodigoPostal = fila["codigo_postal"].ToString();
                    registro.Telefono = fila["telefono"].ToString();
                    registro.Fax = fila["fax"].ToString();
                    registro.NumeroAprobacion = fila["numero_aprobacion"].ToString();
                    registro.AnoAprobacion = fila["ano_aprobacion"].ToString();
                    registro.NumeroCertificado = fila["numero_certificado"].ToString();
                    registro.Serie = fila["serie"].ToString();
                    registro.SiguienteFolio = fila["siguiente_folio"].ToString();
                    registro.EMail = fila["email"].ToString();
                    registro.KEY = fila["KEY"].ToString();
                    registro.PasswordKEY = fila["password_KEY"].ToString();
                    registro.CER = fila["CER"].ToString();

                    registro.PasswordPFX = fila["password_PFX"].ToString();
                    registro.PFX = fila["pfx"].ToString();
                    registro.FormatoFacturaV3 = fila["formato_factura"].ToString();
                    registro.FormatoRemision = fila["formato_remision"].ToString();
                    registro.FormatoFacturaV2 = fila["formato_factura_v2"].ToString();
                    registro.CuerpoEMailEnvioFacturas = fila["cuerpo_email_envio_facturas"].ToString();

                    registro.RazonSocial = fila["razon_social"].ToString();                    
                    registro.IdUsr = fila["id_usr"].ToString();
                    // Convert.ToDateTime throws on a database null, which makes the call return
                    // false.
                    registro.FR = Convert.ToDateTime(fila["f_r"]);
                    registro.FM = Convert.ToDateTime(fila["f_m"]);

                    if (consultarColeccion)
                        registros.Add(registro);
                }

                return true;
            }
            catch (Exception er)
            {
                mensajesSistema.RegistrarMensaje(er.Message);               
                return false;
            }
        }
        public bool Consultar(DAConexion cnx)
        {
            return Consultar(cnx, false);   // --DAConexion--, --consultarColeccion--
        }
        public bool ConsultarColeccion(DAConexion cnx)
        {
            return Consultar(cnx, true);   // --DAConexion--, --consultarColeccion--
        }

        /// <summary>
        /// Plain field holder for one branch. Numbers are kept as text, and empty text means the
        /// value was not given.
        /// </summary>
        public class RegistroDatos
        {            
            public string IdCompania;
            public string IdSucursal;            
            public string ClaveSucursal;            
            public string Nombre;
            public string Calle;
            public string NumeroExterior;
            public string NumeroInterior;
            public string EntreCalles;
            public string Colonia;
            public string Localidad;
            public string Referencia;
            public string Municipio;
            public string Estado;
            public string Pais;
            public string CodigoPostal;
            public string Telefono;
            public string Fax;
            public string EMail;            
            public string NumeroAprobacion;            
            public string AnoAprobacion;            
            public string NumeroCertificado;            
            public string Serie;            
            public string SiguienteFolio;            
            public string KEY;            
            public string PasswordKEY;            
            public string CER;            
            public string FormatoFacturaV3;
            public string FormatoRemision;
            public string FormatoFacturaV2;
            public string CuerpoEMailEnvioFacturas;
            public string RazonSocial;
            public string IdUsr;            
            public DateTime FR;            
            public DateTime FM;
            public string PFX;
            public string PasswordPFX;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                // Nombre is not assigned here, so it is null on a new instance and keeps its old
                // value on reset.
                IdCompania = "";
                IdSucursal = "";
                ClaveSucursal = "";
                RazonSocial = "";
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
                PasswordKEY = "";
                CER = "";                
                FormatoFacturaV2 = "";
                FormatoFacturaV3 = "";
                FormatoRemision = "";
                CuerpoEMailEnvioFacturas = "";
                RazonSocial = "";                
                IdUsr = "";
                // Placeholder dates until Consultar loads the row.
                FR = new DateTime(1900, 1, 1);
                FM = new DateTime(1900, 1, 1);
                PFX = "";
                PasswordPFX = "";
            }
        }
    }
}
