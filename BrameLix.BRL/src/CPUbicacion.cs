/*
 * Holds one location record belonging to an entry identified by idCP and writes it as a row of
 * cfd_cp_Ubicaciones. Its properties pass through to a private RegistroDatos, and a
 * DAMensajesSistema collects the error texts from validation and insertion. Insertar first calls
 * Validar, which for ADD replaces a non-numeric or empty idUbicacion with the next id looked up
 * for that idCP. Insertar then builds a single insert statement and runs it. It commits when
 * BeginTransaction returned true, and it records the message and returns false if building or
 * running the statement throws. Callers read MensajesSistema after a false result to learn why.
 */
using System;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CPUbicacion
    {
        /// <summary>
        /// Backing store for every data property except MensajesSistema. It is created once and
        /// reset in place by Inicializar.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Shared by Validar and Insertar. Validar clears it at the start of each call, so it only
        /// holds messages from the latest validation onward.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        public CPUbicacion()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        /// <summary>
        /// Numeric key of the row, kept as text and written to column id_ubicacion. It is a
        /// separate field from IDUbicacion below, which differs only in letter case and goes to its
        /// own column.
        /// </summary>
        public string idUbicacion
        {
            get { return registro.idUbicacion; }
            set { registro.idUbicacion = value; }
        }

        public string TipoUbicacion
        {
            get { return registro.TipoUbicacion; }
            set { registro.TipoUbicacion = value; }
        }

        /// <summary>
        /// Free-text value written to column IDUbicacion, separate from the numeric idUbicacion key
        /// despite the near-identical name.
        /// </summary>
        public string IDUbicacion
        {
            get { return registro.IDUbicacion; }
            set { registro.IDUbicacion = value; }
        }

        /// <summary>
        /// Written to column RFCRemDest. Property and column names differ here, just as
        /// NombreRemitenteDestinatario goes to NombreRemDest and TipoUbicacion goes to TipoUbi.
        /// </summary>
        public string RFCRemitenteDestinatario
        {
            get { return registro.RFCRemitenteDestinatario; }
            set { registro.RFCRemitenteDestinatario = value; }
        }

        public string NombreRemitenteDestinatario
        {
            get { return registro.NombreRemitenteDestinatario; }
            set { registro.NombreRemitenteDestinatario = value; }
        }

        public string NumRegIdTrib
        {
            get { return registro.NumRegIdTrib;   }
            set { registro.NumRegIdTrib = value; }
        }

        /// <summary>
        /// When this is exactly empty, Insertar writes SQL null instead of passing it through
        /// CadenaParaSQL.
        /// </summary>
        public string ResidenciaFiscal
        {
            get { return registro.ResidenciaFiscal; }
            set { registro.ResidenciaFiscal = value; }
        }

        public string NumEstacion
        {
            get { return registro.NumEstacion; }
            set { registro.NumEstacion = value; }
        }

        public string NombreEstacion
        {
            get { return registro.NombreEstacion; }
            set { registro.NombreEstacion = value; }
        }

        public string NavegacionTrafico
        {
            get { return registro.NavegacionTrafico; }
            set { registro.NavegacionTrafico = value; }
        }

        /// <summary>
        /// Kept as text and written through CadenaParaSQL as given; this class does no date parsing
        /// or format check.
        /// </summary>
        public string FechaHoraSalidaLlegada
        {
            get { return registro.FechaHoraSalidaLlegada; }
            set { registro.FechaHoraSalidaLlegada = value; }
        }

        public string TipoEstacion
        {
            get { return registro.TipoEstacion; }
            set { registro.TipoEstacion = value; }
        }

        /// <summary>
        /// Insertar stores only values greater than zero; zero or a negative value becomes null in
        /// the row.
        /// </summary>
        public decimal DistanciaRecorrida
        {
            get { return registro.DistanciaRecorrida; }
            set { registro.DistanciaRecorrida = value; }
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

        /// <summary>
        /// Like ResidenciaFiscal, Pais and CodigoPostal are written as null when empty.
        /// </summary>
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


        /// <summary>
        /// Read-only access to the message list, so callers can show why Validar or Insertar
        /// returned false. The instance itself is never replaced.
        /// </summary>
        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }


        /// <summary>
        /// Clears both the data and any pending messages, so the object can be reused for a fresh
        /// record without stale errors.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Checks only idUbicacion. For ADD it may also change the record by assigning a new id;
        /// cnx and idCP are used solely for that lookup. Returns true when no error was recorded.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD, string idCP)
        {
            mensajesSistema.Inicializar();
            // Becomes true only when a non-ADD call has an idUbicacion that does not parse.
            bool esError = false;


            // Validacion del idUbicacion
            try
            {
                // The parsed number is discarded; the call only tests whether idUbicacion parses
                // as an int. The default empty string, null, letters and a value beyond int range
                // such as "3000000000" all throw and land in the catch.
                int.Parse(idUbicacion);
            }
            catch
            {
                // For ADD, a bad or missing id is not an error. For example, a fresh record with
                // an empty idUbicacion gets whatever ObtenerSiguienteId returns for id_ubicacion
                // in cfd_cp_Ubicaciones filtered on id_cp. For any other operation the id must
                // already be numeric.
                if (tipoAfectacionBD == TipoAfectacionBD.ADD)
                {
                    // This lookup runs on cnx before Insertar opens its transaction. An exception
                    // from it is not caught here or in Insertar's try block.
                    idUbicacion = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_ubicacion", "cfd_cp_Ubicaciones", " id_cp = " + DAUtileriasSQL.NumeroParaSQL(idCP)).ToString();
                }
                else
                {
                    esError = true;
                    // This text is what callers see through MensajesSistema.
                    mensajesSistema.RegistrarMensaje("IdUbicacion debe ser numérico");
                }
            }


            if (tipoAfectacionBD == TipoAfectacionBD.DELETE)
                return !esError;


            return !esError;
        }


        /// <summary>
        /// Validates the record, then inserts it as one row under idCP. Returns false in two cases:
        /// when Validar fails, with its messages already recorded, or when building or running the
        /// statement throws.
        /// </summary>
        public bool Insertar(DAConexion cnx, string idCP)
        {
            
            // Validacion de datos
            if (!Validar(cnx, TipoAfectacionBD.ADD, idCP))
                return false;

            string sql;
            // Holds what BeginTransaction returned. The commit and rollback below are issued only
            // when it is true; when it is false, the statement still runs but this method does not
            // end any transaction.
            bool entroEnTransaccion = false;


            try
            {
                // This call sits inside the try, so if beginning the transaction fails,
                // entroEnTransaccion stays false and the catch skips the rollback.
                entroEnTransaccion = cnx.BeginTransaction();


                // Insercion del encabezado
                sql = " insert into cfd_cp_Ubicaciones (" +
                      "              id_cp," +
                      "              id_ubicacion," +
                      "              TipoEstacion," +
                      "              DistanciaRecorrida," + 
                      "              TipoUbi," +
                      "              IDUbicacion," +
                      "              RFCRemDest," +
                      "              NombreRemDest," +
                      "              NumRegIdTrib," +
                      "              ResidenciaFiscal," +
                      "              NumEstacion," +
                      "              NombreEstacion," +
                      "              NavegacionTrafico," +
                      "              FechaHoraSalidaLlegada," +
                      "              Calle," +
                      "              NumeroExterior," +
                      "              NumeroInterior," +
                      "              Colonia," +
                      "              Localidad," +
                      "              Referencia," +
                      "              Municipio," +
                      "              Estado," +
                      "              Pais," +
                      "              CodigoPostal) " + 
                      " values ( " +
                      DAUtileriasSQL.NumeroParaSQL(idCP) + "," +
                      "          " + DAUtileriasSQL.NumeroParaSQL(idUbicacion) + "," +
                      "          " + DAUtileriasSQL.CadenaParaSQL(TipoEstacion) + ", ";

                // Se incluye validación de distancia recorrida
                if (DistanciaRecorrida > 0)
                {
                    // A positive distance is turned into text with ToString and then quoted by
                    // CadenaParaSQL, so it is sent as a text literal. Each branch ends with a
                    // comma to keep the value count equal to the 24 listed columns.
                    sql += "          " + DAUtileriasSQL.CadenaParaSQL((DistanciaRecorrida).ToString()) + ", ";
                }
                else
                {
                    // Zero, which is the reset value, and negative distances both end up as null.
                    sql += "          null, ";
                }

                // Values must stay in the same order as the column list above. The trailing spaces
                // of the last piece are followed directly by the ResidenciaFiscal value or null.
                sql +=    "          " + DAUtileriasSQL.CadenaParaSQL(TipoUbicacion) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(IDUbicacion) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(RFCRemitenteDestinatario) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(NombreRemitenteDestinatario) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(NumRegIdTrib) + "," +
                          "          ";
                // Se incluye validación de dato nulo
                if(ResidenciaFiscal != "")
                {
                    // Only an exactly empty string produces null; whitespace is written as given.
                    sql += DAUtileriasSQL.CadenaParaSQL(ResidenciaFiscal) + ", ";
                }
                else
                {
                    sql += "          null, ";
                }

                // These twelve values go through CadenaParaSQL even when empty, unlike the fields
                // that get a null check.
                sql +=    "          " + DAUtileriasSQL.CadenaParaSQL(NumEstacion) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(NombreEstacion) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(NavegacionTrafico) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(FechaHoraSalidaLlegada) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(Calle) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(Colonia) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(Localidad) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(Referencia) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(Municipio) + "," +
                          "          " + DAUtileriasSQL.CadenaParaSQL(Estado) + ", ";
                // Se incluye validación de dato nulo: Control por la versión.
                if(Pais != "")
                {
                    sql += "          " + DAUtileriasSQL.CadenaParaSQL(Pais) + ", ";
                }
                else
                {
                    sql += "          null, ";
                }
                // CodigoPostal is the last column, so both branches close the values list with a
                // parenthesis instead of a comma.
                if(CodigoPostal != "")
                {
                    sql += "          " + DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + ") ";
                }
                else
                {
                    sql += "          null) ";
                }

                // A database error thrown here skips the commit and goes straight to the catch.
                cnx.ExecuteNonQuery(sql);

                if (entroEnTransaccion)
                    cnx.CommitTransaction();

                // True only means the statement ran without throwing; no affected-row count is
                // checked.
                return true;
            }
            catch (Exception ex)
            {
                // Validar succeeded and had cleared the list, so this exception text becomes the
                // only message.
                mensajesSistema.RegistrarMensaje(ex.Message);
                if (entroEnTransaccion)
                    cnx.RollbackTransaction();
                return false;
            }
        }

        public class RegistroDatos
        {
            /// <summary>
            /// Public fields mirror the properties one for one.
            /// </summary>
            public string idUbicacion;
            public string TipoUbicacion;
            public string IDUbicacion;
            public string RFCRemitenteDestinatario;
            public string NombreRemitenteDestinatario;
            public string NumRegIdTrib;
            public string ResidenciaFiscal;
            public string NumEstacion;
            public string NombreEstacion;    
            public string NavegacionTrafico;
            public string FechaHoraSalidaLlegada;
            public string TipoEstacion;
            public decimal DistanciaRecorrida;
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

            // Constructor
            public RegistroDatos()
            {
                // Resetting from the constructor means no string field starts as null. This
                // matters for the empty checks in Insertar: a null ResidenciaFiscal, Pais or
                // CodigoPostal would not equal the empty string and would not be written as null.
                Inicializar();
            }

            // Métodos

            public void Inicializar()
            {
                // Every text field goes back to empty and DistanciaRecorrida to zero. With these
                // values, Insertar writes null for the distance, ResidenciaFiscal, Pais and
                // CodigoPostal.
                idUbicacion = "";
                TipoUbicacion = "";
                IDUbicacion =  "";
                RFCRemitenteDestinatario =  "";
                NombreRemitenteDestinatario =  "";
                NumRegIdTrib =  "";
                ResidenciaFiscal =  "";
                NumEstacion =  "";
                NombreEstacion =  "";
                NavegacionTrafico =  "";
                FechaHoraSalidaLlegada =  "";
                TipoEstacion =  "";
                DistanciaRecorrida = 0;
                Calle =  "";
                NumeroExterior =  "";
                NumeroInterior =  "";
                Colonia =  "";
                Localidad =  "";
                Referencia =  "";
                Municipio =  "";
                Estado =  "";
                Pais =  "";
                CodigoPostal = "";

            }
        }

    }

}
