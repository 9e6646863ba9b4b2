/*
 * Keeps one row of asociados_cuentas, an account belonging to an associate, in memory and moves it
 * to and from the database. Callers set the properties, which read and write a single
 * RegistroDatos instance, then call Insertar, Modificar, Borrar, BorrarPorIdAsociado or Consultar
 * with a DAConexion. Except for BorrarPorIdAsociado, each write method clears the message list and
 * runs Validar before it builds and executes a SQL string. It commits or rolls back only when
 * BeginTransaction returned true. Each method returns a bool and leaves any failure reason as text
 * in MensajesSistema for the caller to read.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class AsociadosCuentas
    {
        #region Estructuras

        /// <summary>
        /// Plain holder of the row's column values. The outer class exposes most fields through
        /// properties, and the selector fills them directly through the internal Registro property.
        /// </summary>
        public class RegistroDatos
        {
            public string      IdAsociado;
     	    public string      IdCuenta;
     	    public TiposCuenta TipoCuenta;
            public String      DescripcionTipoCuenta;
            public String      EsCuentaBase;
            public String      Descripcion;
            public String      NumeroCuenta;
     	    public string      IdUsr;
     	    public DateTime    FR;
     	    public DateTime    FM;
            public RegistroDatos()
            { Inicializar(); }
            /// <summary>
            /// Resets every field to an empty string, the Ingreso account type and DateTime's
            /// default value, so a reused object carries nothing from its previous row. The empty
            /// IdCuenta left here is what later makes Insertar generate a new id.
            /// </summary>
            public void Inicializar()
            {
                  IdAsociado = "";
                  IdCuenta = "";
                  TipoCuenta = TiposCuenta.Ingreso;
                  DescripcionTipoCuenta = "";
                  Descripcion = "";
                  EsCuentaBase = "";
                  NumeroCuenta = "";
                  IdUsr = "";
                  FR = new DateTime();
                  FM = new DateTime();
              }
        }
        /// <summary>
        /// Values are stored in tipo_cuenta as integers: Ingreso is 1 and Egreso follows as 2.
        /// Reads cast the column back, so any other stored number yields an enum value with no
        /// named member.
        /// </summary>
        public enum TiposCuenta { Ingreso = 1, Egreso }

        #endregion

        #region Variables Privadas

        /// <summary>
        /// The single record that every public property reads and writes; Inicializar resets it in
        /// place rather than replacing it.
        /// </summary>
        RegistroDatos registro;
        /// <summary>
        /// Accumulates error text. Each method except BorrarPorIdAsociado clears it first, so after
        /// a call it holds only that call's reasons.
        /// </summary>
        DAMensajesSistema mensajesSistema;

        #endregion

        #region Constructor

        public AsociadosCuentas()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        #endregion

        #region Propiedades Publicas
        public string IdAsociado 
        { 
            get { return registro.IdAsociado ; }
            set { registro.IdAsociado  = value; }
        }
        public string IdCuenta 
        { 
            get { return registro.IdCuenta ; }
            set { registro.IdCuenta  = value; }
        }
        public TiposCuenta TipoCuenta 
        { 
            get { return registro.TipoCuenta ; }
            set { registro.TipoCuenta  = value; }
        }
        public string DescripcionTipoCuenta 
        { 
            set { }
        }
        public string Descripcion 
        { 
            get { return registro.Descripcion ; }
            set { registro.Descripcion  = value; }
        }
        public string EsCuentaBase 
        { 
            get { return registro.EsCuentaBase ; }
            set { registro.EsCuentaBase  = value; }
        }
        public string NumeroCuenta 
        { 
            get { return registro.NumeroCuenta ; }
            set { registro.NumeroCuenta  = value; }
        }
        /// <summary>
        /// IdUsr, FR and FM are read-only here: only Consultar or the selector set them. The write
        /// methods store cnx.IdUsuario and the current time instead of these values.
        /// </summary>
        public string IdUsr { get { return registro.IdUsr; } }
        public DateTime FR { get { return registro.FR; } }
        public DateTime FM { get { return registro.FM; } }

        /// <summary>
        /// Internal so the selector in this assembly can fill the fields that have no public
        /// setter.
        /// </summary>
        internal RegistroDatos Registro { get { return registro; } }
        /// <summary>
        /// Callers read the failure reasons here after any method returns false.
        /// </summary>
        public DAMensajesSistema MensajesSistema { get { return mensajesSistema; } }

        #endregion

        #region Metodos Publicos

        /// <summary>
        /// Clears both the record and the messages so the object can be reused for another row.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Runs every check instead of stopping at the first, so the caller gets one message per
        /// broken rule. It clears earlier messages first. The two key checks apply to all
        /// operations, and the field checks apply only to insert and update.
        /// </summary>
        public bool  Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            bool error = false;

            // Any exception from the lookup, for instance one caused by a malformed IdAsociado,
            // takes the same catch path as a missing associate and records the same message.
            try { if (!DAUtileriasSQL.ExisteRegistro(cnx, "asociados", "id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado)))
                   { throw new System.Exception(); 
                   }
                 }
            catch{ error = true
                          ; mensajesSistema.RegistrarMensaje("IdAsociado no existe en la tabla Asociados");}

            // Only needs int.Parse to succeed and discards the parsed value, so "12" passes while
            // "" or "12a" records the message.
            try { int.Parse(IdCuenta);}
            catch{ error = true
                 ; mensajesSistema.RegistrarMensaje("Id cuenta debe ser numérico");}

            // Reglas obligadas para alta y modificacion
            if (tipoAfectacionBD == TipoAfectacionBD.Insercion
                || tipoAfectacionBD == TipoAfectacionBD.Modificacion)
            {
                if (string.IsNullOrEmpty(DAUtileriasSIS.ObjectToString(TipoCuenta))){ error = true
                                                                           ; mensajesSistema.RegistrarMensaje("Debe especificar el Tipo de Cuenta"); }
                // ObjectToString plus Trim means a value made only of spaces counts as missing,
                // the same as an empty one.
                if ((DAUtileriasSIS.ObjectToString(EsCuentaBase).Trim() == "")){ error = true
                                                                                    ; mensajesSistema.RegistrarMensaje("Debe especificar si es una cuenta base"); }
                if ((DAUtileriasSIS.ObjectToString(Descripcion).Trim()
                     == string.Empty))
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Descripción");
                }
                // NumeroCuenta is tested with IsNullOrEmpty and no Trim, unlike EsCuentaBase and
                // Descripcion, so a value of spaces passes here.
                if (string.IsNullOrEmpty(DAUtileriasSIS.ObjectToString(NumeroCuenta))){ error = true
                                                          ; mensajesSistema.RegistrarMensaje("Debe especificar un Numero de Cuenta"); }
            }
            return!error;
        }

        /// <summary>
        /// Inserts the current record as a new row, generating the account id when none was given.
        /// </summary>
        public bool Insertar(DAConexion cnx)        {
            mensajesSistema.Inicializar();
            string cmdSQL;
            bool beginTrans = false;

            // A non-numeric IdCuenta, such as the "" left by Inicializar, is replaced by the next
            // id_cuenta for this associate from ObtenerSiguienteId, while a numeric value is kept
            // as given. This must run before Validar, which would otherwise reject the empty id.
            try { int.Parse(IdCuenta);}
            catch{IdCuenta = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_cuenta", "asociados_cuentas", "id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado)).ToString(); }

            // Validar clears the messages again, so after a failed insert only its findings or the
            // SQL error remain.
            if (!Validar(cnx, TipoAfectacionBD.Insercion)){return false;}
            try
            {
                 // The returned flag decides whether this call later commits or rolls back; when
                 // it is false, this method ends no transaction itself.
                 beginTrans = cnx.BeginTransaction();
                 // f_r and f_m both get the current time, and id_usr comes from the connection
                 // rather than the IdUsr property. The account type is written as its integer,
                 // e.g. Egreso becomes 2.
                 cmdSQL = @"
 insert into asociados_cuentas 
            (            id_asociado,            id_cuenta,            tipo_cuenta,            es_cuenta_base,            descripcion,            numero_cuenta,            id_usr,            f_r,            f_m)
 values(
"                                          + DAUtileriasSQL.NumeroParaSQL(IdAsociado)
+@" ,        " + DAUtileriasSQL.NumeroParaSQL(IdCuenta)
+@" ,        " + ((int)TipoCuenta).ToString()
+@" ,        " + DAUtileriasSQL.CadenaParaSQL(EsCuentaBase)
+@" , 
        " + DAUtileriasSQL.CadenaParaSQL(Descripcion)
+@" , 
        " + DAUtileriasSQL.CadenaParaSQL(NumeroCuenta)
+@" , 
         " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario)
+@" ,        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)
+@" ,        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
                    cnx.ExecuteNonQuery(cmdSQL);
                   if (beginTrans){ cnx.CommitTransaction();}
                   return true;
                 }
            catch (System.Exception e)
                    {
                     // The exception text becomes the only entry in MensajesSistema, since a
                     // passing Validar recorded nothing.
                     if (beginTrans){ cnx.RollbackTransaction();}
                    mensajesSistema.RegistrarMensaje(e.Message);
                    return false;
                 }
        }

        /// <summary>
        /// Updates the row keyed by IdAsociado and IdCuenta, rewriting every column except the keys
        /// and f_r. The affected row count is not checked, so a key with no matching row still
        /// returns true.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            string cmdSQL;
            bool beginTrans = false;

            if (!Validar(cnx, TipoAfectacionBD.Modificacion)){return false;}
            try
            {
                   beginTrans = cnx.BeginTransaction();
                   cmdSQL = @"
 update   asociados_cuentas
     set      tipo_cuenta       = " + ((int)TipoCuenta).ToString()
          +@",          es_cuenta_base    = " + DAUtileriasSQL.CadenaParaSQL(EsCuentaBase)
          +@",          descripcion       = " + DAUtileriasSQL.CadenaParaSQL(Descripcion)
          +@",           numero_cuenta     = " + DAUtileriasSQL.CadenaParaSQL(NumeroCuenta)
          +@",          id_usr            = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario)
          +@",          f_m               = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)
          +@" where    id_asociado       = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado)
          +@" and          id_cuenta         = "+DAUtileriasSQL.NumeroParaSQL(IdCuenta);
                     cnx.ExecuteNonQuery(cmdSQL);
                  if (beginTrans){ cnx.CommitTransaction();}
                  return true;
             }
           catch (System.Exception e)
           {
                 if (beginTrans){ cnx.RollbackTransaction();}
                 mensajesSistema.RegistrarMensaje(e.Message);
                 return false;
            }
        }
        /// <summary>
        /// Deletes one row by both keys. With Borrado, Validar applies only the associate and
        /// numeric-id checks, so the descriptive fields may be empty.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            string cmdSQL;
            bool beginTrans = false;

            if (!Validar(cnx, TipoAfectacionBD.Borrado)){return false;}
            try
            {
                beginTrans = cnx.BeginTransaction();
                cmdSQL = @"
 delete   asociados_cuentas
     where    id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado)
       +@" and          id_cuenta = " + DAUtileriasSQL.NumeroParaSQL(IdCuenta);
                    cnx.ExecuteNonQuery(cmdSQL);
                if (beginTrans){ cnx.CommitTransaction();}
                return true;
            }
           catch (System.Exception e)
           {
                if (beginTrans){ cnx.RollbackTransaction();}
                mensajesSistema.RegistrarMensaje(e.Message);
               return false;
            }
        }
        /// <summary>
        /// Deletes every account of the associate at once, without calling Validar and without
        /// clearing MensajesSistema. Any error message is therefore appended after whatever earlier
        /// calls left there.
        /// </summary>
        public bool BorrarPorIdAsociado(DAConexion cnx)
        {
            string cmdSQL;
            bool beginTrans = false;

            try
            {
                beginTrans = cnx.BeginTransaction();
                cmdSQL = @"
 delete   asociados_cuentas
     where    id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado);
                cnx.ExecuteNonQuery(cmdSQL);
                if (beginTrans){ cnx.CommitTransaction();}
                return true;
            }
           catch (System.Exception e)
           {
                if (beginTrans){ cnx.RollbackTransaction();}
                mensajesSistema.RegistrarMensaje(e.Message);
               return false;
            }
        }

        /// <summary>
        /// Loads the row matching both keys into the record and returns true at the first row. With
        /// no rows it records a not-found message and returns false, and the record keeps its
        /// earlier values.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            try
            {
                string cmdSQL =  @"
 select   *
     from     asociados_cuentas with(nolock)
     where    id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado)
               +@" and           id_cuenta = " + DAUtileriasSQL.NumeroParaSQL(IdCuenta);
                
            DataTable tablaDatos = cnx.CrearDataTable(cmdSQL);
                foreach (DataRow registroDatos in tablaDatos.Rows)
                {
                    registro.IdAsociado =         registroDatos["id_asociado"].ToString();
                    registro.IdCuenta =         registroDatos["id_cuenta"].ToString();
                    // Unboxing to the enum needs the column to arrive as a boxed int; any other
                    // numeric type throws InvalidCastException, which the catch turns into a
                    // message.
                    registro.TipoCuenta =         (TiposCuenta)registroDatos["tipo_cuenta"];
                    // Normalizes the bit column to "1" or "0": a true value prints as "True", and
                    // anything else, including DBNull whose text is empty, becomes "0".
                    registro.EsCuentaBase = (registroDatos["es_cuenta_base"].ToString()=="True" ? "1":"0");
                    registro.Descripcion =         registroDatos["descripcion"].ToString();
                    registro.NumeroCuenta =         registroDatos["numero_cuenta"].ToString();
                    registro.IdUsr =         registroDatos["id_usr"].ToString();
                    // A DBNull f_r or f_m throws on this cast and ends the load through the catch,
                    // with the earlier fields already copied.
                    registro.FR =         (DateTime)registroDatos["f_r"];
                    registro.FM =         (DateTime)registroDatos["f_m"];
                    return true;
                }
                    mensajesSistema.RegistrarMensaje("No se encontró información en la tabla companias cuentas para Id Compania = " + IdAsociado + " + Id Cuenta = " + IdCuenta);
                return false;
            }
            catch (System.Exception e)
            {
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }


        #endregion


    }
}
