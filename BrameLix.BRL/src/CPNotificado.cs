/*
 * Holds the data of a Carta Porte notified party as plain strings in a nested RegistroDatos, with
 * one pass-through property per field: RFC, name, tax registration number, fiscal residence and a
 * set of address parts. Nothing here touches the database or checks values; the object only
 * carries data for other code to read. Inicializar returns every field to an empty string so an
 * instance can be reused for another notified party.
 */
namespace BrameLix.BRL
{
   public class CPNotificado
    {

        #region Registro de Datos
        /// <summary>
        /// Field store behind the properties. The constructor calls Inicializar, so every member
        /// starts as an empty string and none is null until a caller assigns null.
        /// </summary>
        public class RegistroDatos
        {
            //Información de los notificados de la Carta Porte
            public string RFCNotificado;
            public string NombreNotificado;
            public string NumRegIdTribNotificado;
            public string ResidenciaFiscalNotificado;
            /// <summary>
            /// The No-prefixed fields are independent address parts, with no format or length
            /// checks and no rule that any of them be filled.
            /// </summary>
            public string NoCalle;
            public string NoNumeroExterior;
            public string NoNumeroInterior;
            public string NoColonia;
            public string NoLocalidad;
            public string NoReferencia;
            public string NoMunicipio;
            public string NoEstado;
            public string NoPais;
            public string NoCodigoPostal;

            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// Resets the fields one by one. A field added to the class must also be added here, or
            /// it keeps its old value across resets and starts as null in a new instance.
            /// </summary>
            public void Inicializar()
            {
                RFCNotificado = "";
                NombreNotificado = "";
                NumRegIdTribNotificado = "";
                ResidenciaFiscalNotificado = "";
                NoCalle = "";
                NoNumeroExterior = "";
                NoNumeroInterior = "";
                NoColonia = "";
                NoLocalidad = "";
                NoReferencia = "";
                NoMunicipio = "";
                NoEstado = "";
                NoPais = "";
                NoCodigoPostal = "";
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// Only state of the class. It is created once in the constructor and reset in place by
        /// Inicializar, so the reference never changes.
        /// </summary>
        private CPNotificado.RegistroDatos registro;
        #endregion


        public CPNotificado()
        {
            registro = new CPNotificado.RegistroDatos();
        }

        #region Propiedades
        /// <summary>
        /// Properties read and write the record field directly. Setters accept any string,
        /// including null or text that is not a valid RFC, without normalising case or spaces.
        /// </summary>
        public string RFCNotificado
        {
            get
            {
                return registro.RFCNotificado;
            }
            set
            {
                registro.RFCNotificado = value;
            }
        }

        public string NombreNotificado
        {
            get
            {
                return registro.NombreNotificado;
            }
            set
            {
                registro.NombreNotificado = value;
            }
        }

        public string NumRegIdTribNotificado
        {
            get
            {
                return registro.NumRegIdTribNotificado;
            }
            set
            {
                registro.NumRegIdTribNotificado = value;
            }
        }

        public string ResidenciaFiscalNotificado
        {
            get
            {
                return registro.ResidenciaFiscalNotificado;
            }
            set
            {
                registro.ResidenciaFiscalNotificado = value;
            }
        }

        public string NoCalle
        {
            get
            {
                return registro.NoCalle;
            }
            set
            {
                registro.NoCalle = value;
            }
        }

        public string NoNumeroExterior
        {
            get
            {
                return registro.NoNumeroExterior;
            }
            set
            {
                registro.NoNumeroExterior = value;
            }
        }

        public string NoNumeroInterior
        {
            get
            {
                return registro.NoNumeroInterior;
            }
            set
            {
                registro.NoNumeroInterior = value;
            }
        }

        public string NoColonia
        {
            get
            {
                return registro.NoColonia;
            }
            set
            {
                registro.NoColonia = value;
            }
        }

        public string NoLocalidad
        {
            get
            {
                return registro.NoLocalidad;
            }
            set
            {
                registro.NoLocalidad = value;
            }
        }

        public string NoReferencia
        {
            get
            {
                return registro.NoReferencia;
            }
            set
            {
                registro.NoReferencia = value;
            }
        }

        public string NoMunicipio
        {
            get
            {
                return registro.NoMunicipio;
            }
            set
            {
                registro.NoMunicipio = value;
            }
        }

        public string NoEstado
        {
            get
            {
                return registro.NoEstado;
            }
            set
            {
                registro.NoEstado = value;
            }
        }

        public string NoPais
        {
            get
            {
                return registro.NoPais;
            }
            set
            {
                registro.NoPais = value;
            }
        }

        /// <summary>
        /// As with the other address parts, the postal code is kept as text, so leading zeros
        /// survive.
        /// </summary>
        public string NoCodigoPostal
        {
            get
            {
                return registro.NoCodigoPostal;
            }
            set
            {
                registro.NoCodigoPostal = value;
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
