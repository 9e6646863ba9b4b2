/*
 * Business object for rows of the c_TipoFigura table. It holds a current RegistroDatos exposed
 * through pass-through properties, a list of records, and a DAMensajesSistema that collects error
 * text. Consultar runs a select and rebuilds RegistroDatos objects from the rows. Insertar,
 * Modificar and Borrar first call Validar, then send one SQL statement inside a transaction begun
 * on the given DAConexion. Failures caught in these methods are reported by returning false, with
 * the reason registered in MensajesSistema. The properties read and write whatever object registro
 * points to at that moment, so a successful Consultar changes what they return.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrameLix.DAL;
namespace BrameLix.BRL
{
    /// <summary>
    /// Objeto de negocios de las figuras.
    /// </summary>
    public class Figuras
    {
        /// <summary>
        /// Enumerador del tipo de figura
        /// </summary>
        public enum TipoFigura
        {
            /// <summary>
            /// Insertar and Modificar write these numeric values to the TipoFigura column, and the
            /// row mapping parses them back, so renumbering a member changes how existing rows are
            /// read.
            /// </summary>
            Operador = 1,
            Propietario = 2,
            Arrendatario = 3,
            Notificado = 4
        }
        /// <summary>
        /// Clase para el registro de datos
        /// </summary>
        public class RegistroDatos
        {
            /// <summary>
            /// Plain public fields with no checks. Every field is a string except IdTipoFigura,
            /// including IdFigura, which Validar requires to parse as an int.
            /// </summary>
            public string IdFigura;
            public TipoFigura IdTipoFigura;
            /// <summary>
            /// Kept alongside the computed outer property. Consultar, Insertar and Modificar copy
            /// the enum name into it, while Inicializar leaves it empty.
            /// </summary>
            public string DescTipoFigura;
            public string Clave;
            public string Nombre;
            public string RFC;
            public string NumeroLicencia;
            public string NumRegIdTrib;
            public string ResidenciaFiscal;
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

            /// <summary>
            /// Constructor
            /// </summary>
            public RegistroDatos()
            {
                // Calls Inicializar so no field of a new record starts as null; the defaults are
                // empty strings and the Operador type.
                Inicializar();
            }

            /// <summary>
            /// Función para inicializar las variables
            /// </summary>
            public void Inicializar()
            {
                IdFigura = "";
                // Without this line the field would hold 0, which names no member of TipoFigura;
                // Operador (1) is used instead.
                IdTipoFigura = TipoFigura.Operador;
                DescTipoFigura = "";
                Clave = "";
                Nombre = "";
                RFC = "";
                NumeroLicencia = "";
                NumRegIdTrib = "";
                ResidenciaFiscal = "";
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
            }
        }

        #region Atributos
        /// <summary>
        /// The current record behind the pass-through properties. Consultar replaces it with a new
        /// object per row, so afterwards it is the last row read and the same object that was added
        /// to registros.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Filled by Consultar. It is emptied only by Inicializar or by a collection query.
        /// </summary>
        private List<RegistroDatos> registros;
        /// <summary>
        /// Receives the messages registered by Validar and by the catch blocks of the database
        /// methods; callers read them through MensajesSistema after a false result.
        /// </summary>
        private DAMensajesSistema mensajesSistema;
        #endregion

        #region Propiedades
        /// <summary>
        /// Representa el Id de la Figura
        /// </summary>
        public string IdFigura
        {
            // This and the other read-write properties forward to the field of the same name on
            // whatever object registro currently points to.
            get { return registro.IdFigura; }
            set { registro.IdFigura = value; }
        }

        /// <summary>
        /// Representa el tipo de figura
        /// </summary>
        public TipoFigura IdTipoFigura
        {
            get { return registro.IdTipoFigura; }
            set { registro.IdTipoFigura = value; }
        }
        /// <summary>
        /// Desripción del Tipo de Figura
        /// </summary>
        public string DescTipoFigura
        {
            // Computed from the current type rather than read from registro.DescTipoFigura, using
            // the enum member name: type 3 gives "Arrendatario", and a value with no member, such
            // as 7, gives "7".
            get { return this.IdTipoFigura.ToString(); }
        }
        /// <summary>
        /// Clave que asigna el cliente al Operador, Cliente, Autotransportista
        /// </summary>
        public string Clave
        {
            get { return registro.Clave; }
            set { registro.Clave = value; }

        }
        /// <summary>
        /// Nombre completo del Operador
        /// </summary>
        public string Nombre
        {
            get { return registro.Nombre; }
            set { registro.Nombre = value; }
        }
        /// <summary>
        /// RFC del Operador
        /// </summary>
        public string RFC
        {
            get { return registro.RFC; }
            set { registro.RFC = value; }
        }
        /// <summary>
        /// Número de licencia del Operador, Cliente, Autotransportista
        /// </summary>
        public string NumeroLicencia
        {
            get { return registro.NumeroLicencia; }
            set { registro.NumeroLicencia = value; }
        }
        /// <summary>
        /// En caso de que sea extranjero o no tenga RFC se asigna el Num Registro identidad Trib, si es de México, se asigna su RFC
        /// </summary>
        public string NumRegIdTrib
        {
            get { return registro.NumRegIdTrib; }
            set { registro.NumRegIdTrib = value; }
        }
        /// <summary>
        /// Clave del país de residencia del operador, solo en caso de ser extranjero
        /// </summary>
        public string ResidenciaFiscal
        {
            get { return registro.ResidenciaFiscal; }
            set { registro.ResidenciaFiscal = value; }
        }
        
        /// <summary>
        /// Calle, domicilio del Operador
        /// </summary>
        public string Calle
        {
            get { return registro.Calle; }
            set { registro.Calle = value; }
        }
        /// <summary>
        /// Número Exterior del Operador
        /// </summary>
        public string NumeroExterior
        {
            get { return registro.NumeroExterior; }
            set { registro.NumeroExterior = value; }
        }
        /// <summary>
        /// Número Interior del Operador
        /// </summary>
        public string NumeroInterior
        {
            get { return registro.NumeroInterior; }
            set { registro.NumeroInterior = value; }
        }
        /// <summary>
        /// Colonia del Operador
        /// </summary>
        public string Colonia
        {
            get { return registro.Colonia; }
            set { registro.Colonia = value; }
        }
        /// <summary>
        /// Localidad del Operador
        /// </summary>
        public string Localidad
        {
            get { return registro.Localidad; }
            set { registro.Localidad = value; }
        }
        /// <summary>
        /// Referencia para identificar el operador
        /// </summary>
        public string Referencia
        {
            get { return registro.Referencia; }
            set { registro.Referencia = value; }
        }
        /// <summary>
        /// Municipio del operador
        /// </summary>
        public string Municipio
        {
            get { return registro.Municipio; }
            set { registro.Municipio = value; }
        }
        /// <summary>
        /// Estado del operado
        /// </summary>
        public string Estado
        {
            get { return registro.Estado; }
            set { registro.Estado = value; }
        }
        /// <summary>
        /// País del operador
        /// </summary>
        public string Pais
        {
            get { return registro.Pais; }
            set { registro.Pais = value; }
        }
        /// <summary>
        /// Código postal del operador
        /// </summary>
        public string CodigoPostal
        {
            get { return registro.CodigoPostal; }
            set { registro.CodigoPostal = value; }
        }

        /// <summary>
        /// Representa la colección de registros
        /// </summary>
        public List<RegistroDatos> Registros
        {
            // Returns the list object itself, so a caller's changes affect the same list that
            // Consultar and Inicializar clear.
            get { return registros; }
        }
        /// <summary>
        /// Representa el registro actual
        /// </summary>
        public RegistroDatos Registro
        {
            // Returns the current record object; FigurasSelector fills new Figuras instances by
            // writing straight into it.
            get { return registro; }
        }
        /// <summary>
        /// Representa los mensajes del sistema
        /// </summary>
        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }


        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public Figuras()
        {
            // Creates the current record, the empty list and the message holder that the other
            // members use without null checks.
            registro = new RegistroDatos();
            registros = new List<RegistroDatos>();
            mensajesSistema = new DAMensajesSistema();
        }
        #endregion

        /// <summary>
        /// Función para inicializar el estado del objeto
        /// </summary>
        public void Inicializar()
        {
            // Resets registro in place rather than replacing it, so a reference obtained earlier
            // from Registro also sees the empty values.
            registro.Inicializar();
            registros.Clear();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Función que valida los datos
        /// </summary>
        /// <param name="cnx">La conexión SQL.</param>
        /// <param name="tipoAfectacionBD">Tipo de afectación en la BD</param>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            // Each check below runs even after an earlier one fails, so every problem is
            // registered in one call; error only records whether any failed.
            bool error = false;
            try
            {
                // int.Parse throws for an empty, non-numeric or out-of-range IdFigura (for example
                // "", "A1" or "3000000000"), and the parsed value is discarded. This check applies
                // to every operation, deletion included.
                int.Parse(IdFigura);
            }
            catch
            {
                error = true;
                mensajesSistema.RegistrarMensaje("IdFigura debe ser numérico");
            }
            // Required-field and RFC checks apply only to inserting and modifying; deleting needs
            // only a numeric id.
            if (tipoAfectacionBD == TipoAfectacionBD.Insertar || tipoAfectacionBD == TipoAfectacionBD.Modificar)
            {
                // A Clave made only of spaces trims to an empty string and is reported as missing;
                // the same holds for Nombre below.
                if (DAUtileriasSIS.ObjectToString(this.Clave).Trim() == "")
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Clave");
                }
                if (DAUtileriasSIS.ObjectToString(this.Nombre).Trim() == "")
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Nombre");
                }
                // The result of DAUtileriasSIS.RFCEsValido alone decides this message;
                // NumRegIdTrib and ResidenciaFiscal are not considered.
                if (DAUtileriasSIS.RFCEsValido(RFC) == false)
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("El RFC no tiene el formato correcto");
                }
            }
            // True means no check failed.
            return !error;
        }

        //--------------------------------------------------------------------------------
        // Función para consultar la posición actual/colección
        // parámetros de entrada: objeto db de la conn
        //                        bool indica si agrega los registros a la colección
        //--------------------------------------------------------------------------------
        /// <summary>
        /// Función para consultar el registro actual
        /// </summary>
        /// <param name="cnx">La conexión SQL.</param>
        /// <returns>Verdadero/Falso lógico</returns>
        private bool Consultar(DAConexion cnx, bool consultarColeccion, string rfc, string clave)
        {
            // Builds a select over c_TipoFigura, maps every returned row to a new RegistroDatos
            // and adds each one to registros. The public overload passes consultarColeccion false
            // with empty rfc and clave, so its query is filtered by IdFigura alone.
            mensajesSistema.Inicializar();
            try
            {
                string cmdSQL;
                cmdSQL = " select   t1.* from     c_TipoFigura t1 with(nolock) ";
                // A single-record lookup always filters by IdFigura. A collection lookup filters
                // by it only when IdFigura is not empty; otherwise it reads the whole table.
                if (consultarColeccion == false)
                {
                    cmdSQL += " where    t1.id_TFigura = " + DAUtileriasSQL.NumeroParaSQL(IdFigura);
                }
                else if (IdFigura != String.Empty)
                {
                    cmdSQL += " where    t1.id_TFigura = " + DAUtileriasSQL.NumeroParaSQL(IdFigura);
                }

                if (rfc != string.Empty)
                {
                    cmdSQL += " where t1.rfc = " + DAUtileriasSQL.CadenaParaSQL(rfc);
                }
                if (clave != string.Empty)
                {
                    cmdSQL += " and   t1.clave = " + DAUtileriasSQL.CadenaParaSQL(clave);
                }
                // When several rows come back, this ordering decides which row is processed last
                // and therefore which one registro holds afterwards.
                cmdSQL += " order by t1.clave, t1.rfc , t1.nombre";
                DataTable dt = cnx.CrearDataTable(cmdSQL);
                // An empty result is turned into an exception so it reaches the same catch as
                // database errors. The message names the IdFigura, the method returns false, and
                // registro is left unchanged.
                if (dt.Rows.Count == 0)
                {
                    throw new Exception("No se encontraron registros para el IdFigura " + IdFigura);
                }
                else
                {
                    if (consultarColeccion == true)
                    {
                        // Only a collection query clears the list; a single-record query appends
                        // its row to whatever registros already holds.
                        registros.Clear();
                    }
                    foreach (DataRow row in dt.Rows)
                    {
                        // Creating a new object per row keeps each list entry distinct and leaves
                        // the last row as the current record.
                        registro = new RegistroDatos();
                        registro.IdFigura = row["id_TFigura"].ToString();
                        registro.Clave = row["Clave"].ToString();
                        // A NULL or non-numeric TipoFigura makes int.Parse throw, so the method
                        // returns false; rows mapped before that one stay in registros.
                        registro.IdTipoFigura = (TipoFigura)int.Parse(row["TipoFigura"].ToString());
                        // this.DescTipoFigura reads registro, which already points at the new
                        // object with its type set just above, so the stored name belongs to this
                        // row: a TipoFigura of 2 stores "Propietario".
                        registro.DescTipoFigura = this.DescTipoFigura;
                        registro.Nombre = row["Nombre"].ToString();
                        registro.RFC = row["RFC"].ToString();
                        registro.NumeroLicencia = row["NumerodeLicencia"].ToString();
                        registro.NumRegIdTrib = row["IdTributario"].ToString();
                        registro.ResidenciaFiscal = row["ResidenciaFiscal"].ToString();
                        registro.Calle = row["Calle"].ToString();
                        registro.NumeroExterior = row["NumeroExterior"].ToString();
                        registro.NumeroInterior = row["NumeroInterior"].ToString();
                        registro.Colonia = row["Colonia"].ToString();
                        registro.Localidad = row["Localidad"].ToString();
                        registro.Referencia = row["Referencia"].ToString();
                        registro.Municipio = row["Municipio"].ToString();
                        registro.Estado = row["Estado"].ToString();
                        registro.Pais = row["Pais"].ToString();
                        registro.CodigoPostal = row["CodigoPostal"].ToString();
                        registros.Add(registro);
                    }
                }
                return true;
            }
            catch (Exception exc)
            {
                // Any failure while building, running or mapping the query is reported only
                // through this message and the false result.
                mensajesSistema.RegistrarMensaje(exc.Message);
                return false;
            }
        }
        /// <summary>
        /// Función para consultar el registro actual
        /// </summary>
        /// <param name="cnx">La conexión SQL.</param>
        /// <returns>Verdadero/Falso lógico</returns>
        public bool Consultar(DAConexion cnx)
        {
            // Single-record lookup by the current IdFigura; on success the properties hold that
            // row's values.
            return Consultar(cnx, false, string.Empty, string.Empty);
        }

        //--------------------------------------------------------------------------------
        // Función para insertar el registro actual en la tabla
        //--------------------------------------------------------------------------------
        /// <summary>
        /// Función para insertar el registro
        /// </summary>
        /// <param name="cnx">La conexión SQL.</param>
        /// <returns>Verdadero/Falso lógico</returns>
        public bool Insertar(DAConexion cnx)
        {
            string cmdSQL;
            bool inTransaccion = false;
            // calcula un nuevo id de figura
            try
            {
                // An IdFigura that does not parse as an int, such as the empty one left by
                // Inicializar, is replaced by the value ObtenerSiguienteId returns for id_TFigura;
                // a numeric IdFigura is kept and inserted as is. That call sits outside the try
                // below, so an exception from it reaches the caller rather than MensajesSistema.
                int.Parse(IdFigura);
            }
            catch
            {
                IdFigura = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_TFigura", "c_TipoFigura").ToString();
            }

            // Validation runs after the id is assigned, so for a generated id only the required
            // fields and the RFC can fail.
            if (!Validar(cnx, TipoAfectacionBD.Insertar))
            {
                return false;
            }
            try
            {
                // The value BeginTransaction returns decides whether this method commits or rolls
                // back; when it is false, neither is called here.
                inTransaccion = cnx.BeginTransaction();
                // The column list and the value list must stay in the same order. TipoFigura goes
                // last as the enum's number passed through CadenaParaSQL, so Notificado becomes
                // "4". The description is not stored, since it is derived from the type.
                cmdSQL = " insert into c_TipoFigura (" +
                        "      id_TFigura, " +
                        "      Clave, " +
                        "      RFC, " +
                        "      Nombre, " +
                        "      NumerodeLicencia, " +
                        "      IdTributario, " +
                        "      ResidenciaFiscal, " +
                        "      Calle, " +
                        "      NumeroExterior, " +
                        "      NumeroInterior, " +
                        "      Colonia, " +
                        "      Localidad, " +
                        "      Referencia, " +
                        "      Municipio, " +
                        "      Estado, " +
                        "      Pais, " +
                        "      CodigoPostal, " +
                        "      TipoFigura " +
                        " ) values(" +
                        DAUtileriasSQL.NumeroParaSQL(IdFigura) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Clave) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(RFC) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Nombre) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(NumeroLicencia) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(NumRegIdTrib) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(ResidenciaFiscal) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Calle) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Colonia) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Localidad) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Referencia) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Municipio) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Estado) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Pais) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + ", " +
                        "        " + DAUtileriasSQL.CadenaParaSQL(((int)IdTipoFigura).ToString()) + ")";


                cnx.ExecuteNonQuery(cmdSQL);
                if (inTransaccion) cnx.CommitTransaction();
                // The description is copied into registro only after the statement succeeds, so a
                // failed insert leaves it as it was.
                registro.DescTipoFigura = this.DescTipoFigura;
                return true;
            }
            catch (Exception exc)
            {
                // Rolls back only when this method began the transaction. An IdFigura generated
                // above stays on the object even when the insert fails.
                if (inTransaccion) cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(exc.Message);
                return false;
            }
        }

        //--------------------------------------------------------------------------------
        // Función para guardar los cambios del registro actual en la tabla
        //--------------------------------------------------------------------------------
        /// <summary>
        /// Función para modificar el registro
        /// </summary>
        /// <param name="cnx">La conexión SQL.</param>
        /// <returns>Verdadero/Falso lógico</returns>
        public bool Modificar(DAConexion cnx)
        {
            string cmdSQL;
            bool inTransaccion = false;
            // Needs an existing numeric IdFigura; unlike Insertar, this method never generates
            // one.
            if (!Validar(cnx, TipoAfectacionBD.Modificar))
            {
                return false;
            }
            try
            {
                inTransaccion = cnx.BeginTransaction();
                // Every column except id_TFigura is overwritten with the current values, so fields
                // left empty are written as empty strings; the row is chosen by IdFigura.
                cmdSQL = " update   c_TipoFigura set " +
                    "      Clave = " + DAUtileriasSQL.CadenaParaSQL(Clave) + ", " +
                    "      RFC = " + DAUtileriasSQL.CadenaParaSQL(RFC) + ", " +
                    "      Nombre = " + DAUtileriasSQL.CadenaParaSQL(Nombre) + ", " +
                    "      NumerodeLicencia = " + DAUtileriasSQL.CadenaParaSQL(NumeroLicencia) + ", " +
                    "      IdTributario = " + DAUtileriasSQL.CadenaParaSQL(NumRegIdTrib) + ", " +
                    "      ResidenciaFiscal = " + DAUtileriasSQL.CadenaParaSQL(ResidenciaFiscal) + ", " +
                    "      Calle = " + DAUtileriasSQL.CadenaParaSQL(Calle) + ", " +
                    "      NumeroExterior = " + DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + ", " +
                    "      NumeroInterior = " + DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + ", " +
                    "      Colonia = " + DAUtileriasSQL.CadenaParaSQL(Colonia) + ", " +
                    "      Localidad = " + DAUtileriasSQL.CadenaParaSQL(Localidad) + ", " +
                    "      Referencia = " + DAUtileriasSQL.CadenaParaSQL(Referencia) + ", " +
                    "      Municipio = " + DAUtileriasSQL.CadenaParaSQL(Municipio) + ", " +
                    "      Estado = " + DAUtileriasSQL.CadenaParaSQL(Estado) + ", " +
                    "      Pais = " + DAUtileriasSQL.CadenaParaSQL(Pais) + ", " +
                    "      CodigoPostal = " + DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + ", " +
                    "      TipoFigura = " + DAUtileriasSQL.CadenaParaSQL(((int)IdTipoFigura).ToString()) +
                    " where    id_TFigura = " + DAUtileriasSQL.NumeroParaSQL(IdFigura);


                cnx.ExecuteNonQuery(cmdSQL);
                if (inTransaccion) cnx.CommitTransaction();
                // As in Insertar, the stored description is refreshed only on success.
                registro.DescTipoFigura = this.DescTipoFigura;
                return true;
            }
            catch (Exception exc)
            {
                if (inTransaccion) cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(exc.Message);
                return false;
            }
        }

        //--------------------------------------------------------------------------------
        // Función para borrar el registro actual
        //--------------------------------------------------------------------------------
        /// <summary>
        /// Función para borrar el registro
        /// </summary>
        /// <param name="cnx">La conexión SQL.</param>
        /// <returns>Verdadero/Falso lógico</returns>
        public bool Borrar(DAConexion cnx)
        {
            string cmdSQL;
            bool inTransaccion = false;
            // For deletion Validar only requires IdFigura to parse as an int; Clave, Nombre and
            // RFC are not checked.
            if (!Validar(cnx, TipoAfectacionBD.Borrar))
            {
                return false;
            }
            try
            {
                inTransaccion = cnx.BeginTransaction();

                // IdFigura is placed in the statement as it stands, after Validar has accepted it
                // as an integer.
                cmdSQL = " delete from   c_TipoFigura where  id_TFigura = " + IdFigura;


                cnx.ExecuteNonQuery(cmdSQL);
                if (inTransaccion) cnx.CommitTransaction();
                return true;
            }
            catch (Exception exc)
            {
                // Failure is handled as in the other operations: rollback only if this method
                // opened the transaction, then the message is registered and false returned.
                if (inTransaccion) cnx.RollbackTransaction();
                mensajesSistema.RegistrarMensaje(exc.Message);
                return false;
            }
        }
    }
}
