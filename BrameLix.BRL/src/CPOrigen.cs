/*
 * Holds the origin data of a Carta Porte as plain strings in a nested RegistroDatos, with one
 * pass-through property per field: an internal id, the sender's identification and fiscal
 * residence, and the station and departure details. Nothing here reads the database or validates
 * values. Inicializar returns every field to an empty string so the instance can be reused.
 */
namespace BrameLix.BRL
{
   public class CPOrigen
    {
        #region Registro de Datos
        /// <summary>
        /// Field store behind the properties. The constructor calls Inicializar, so every member
        /// starts as an empty string rather than null.
        /// </summary>
        public class RegistroDatos
        {
            //Identificador interno
            public string IDOrigen;

            //Información del Remitente de la Carta Porte
            public string RFCRemitente; 
            public string NombreRemitente; 
            public string NumRegIdTrib; 
            public string ResidenciaFiscal; 

            //Información del origen de la Carta Porte
            public string NumEstacion;
            public string NombreEstacion;
            public string NavegacionTrafico;
            /// <summary>
            /// Kept as text, and no date parsing or format check happens here, so whatever string
            /// is assigned is exactly what later code receives.
            /// </summary>
            public string FechaHoraSalida;

            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// Resets the fields one by one. A new field must be added here, or it keeps its old
            /// value across resets and starts as null.
            /// </summary>
            public void Inicializar()
            {
                IDOrigen = "";
                RFCRemitente = "";
                NombreRemitente = "";
                NumRegIdTrib = "";
                ResidenciaFiscal = "";
                NumEstacion = "";
                NombreEstacion = "";
                NavegacionTrafico = "";
                FechaHoraSalida = "";
            }
        }
        #endregion

        #region Variables
        private CPOrigen.RegistroDatos registro;
        #endregion


        public CPOrigen()
        {
            registro = new CPOrigen.RegistroDatos();
        }
        #region Propiedades
        /// <summary>
        /// Same direct read and write as the longer properties below, written on one line each.
        /// </summary>
        public string IDOrigen
        {
            get { return registro.IDOrigen; }
            set { registro.IDOrigen = value; }
        }

        public string RFCRemitente
        {
            get
            {
                return registro.RFCRemitente;
            }
            set
            {
                registro.RFCRemitente = value;
            }
        }

        public string NombreRemitente
        {
            get
            {
                return registro.NombreRemitente;
            }
            set
            {
                registro.NombreRemitente = value;
            }
        }

        public string NumRegIdTrib
        {
            get
            {
                return registro.NumRegIdTrib;
            }
            set
            {
                registro.NumRegIdTrib = value;
            }
        }

        public string ResidenciaFiscal
        {
            get
            {
                return registro.ResidenciaFiscal;
            }
            set
            {
                registro.ResidenciaFiscal = value;
            }
        }

        public string NumEstacion
        {
            get
            {
                return registro.NumEstacion;
            }
            set
            {
                registro.NumEstacion = value;
            }
        }

        public string NombreEstacion
        {
            get
            {
                return registro.NombreEstacion;
            }
            set
            {
                registro.NombreEstacion = value;
            }
        }

        public string NavegacionTrafico
        {
            get
            {
                return registro.NavegacionTrafico;
            }
            set
            {
                registro.NavegacionTrafico = value;
            }
        }

        public string FechaHoraSalida
        {
            get
            {
                return registro.FechaHoraSalida;
            }
            set
            {
                registro.FechaHoraSalida = value;
            }
        }

        #endregion

        #region Metodos
        /// <summary>
        /// Clears all fields for reuse. This class keeps no message log, so only the data is reset.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
        }
        #endregion
    }
}
