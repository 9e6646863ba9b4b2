/*
 * Holds the data of a Carta Porte operator as plain strings in a nested RegistroDatos, with one
 * pass-through property per field: RFC, licence number, name, tax registration number, fiscal
 * residence and a set of address parts prefixed Op. There is no database access and no validation
 * here; the object only carries values between other parts of the program. Inicializar returns
 * every field to an empty string so the same instance can describe another operator.
 */
namespace BrameLix.BRL
{
   public class CPOperador
    {
        #region Registro de Datos
        /// <summary>
        /// Field store behind the properties. The constructor calls Inicializar, so every member
        /// starts as an empty string rather than null.
        /// </summary>
        public class RegistroDatos
        {
            //Información del operador de la Carta Porte
            public string RFCOperador;
            /// <summary>
            /// Licence number is kept as text with no format check, so letters, dashes and leading
            /// zeros are preserved as given.
            /// </summary>
            public string NumLicencia;
            public string NombreOperador;
            public string NumRegIdTribOperador;
            public string ResidenciaFiscalOperador;
            /// <summary>
            /// The Op-prefixed fields are independent address parts. None is required, and none is
            /// checked for format or length.
            /// </summary>
            public string OpCalle;
            public string OpNumeroExterior;
            public string OpNumeroInterior;
            public string OpColonia;
            public string OpLocalidad;
            public string OpReferencia;
            public string OpMunicipio;
            public string OpEstado;
            public string OpPais;
            public string OpCodigoPostal;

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
                RFCOperador = "";
                NumLicencia = "";
                NombreOperador = "";
                NumRegIdTribOperador = "";
                ResidenciaFiscalOperador = "";
                OpCalle = "";
                OpNumeroExterior = "";
                OpNumeroInterior = "";
                OpColonia = "";
                OpLocalidad = "";
                OpReferencia = "";
                OpMunicipio = "";
                OpEstado = "";
                OpPais = "";
                OpCodigoPostal = "";
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// Only state of the class. It is created once in the constructor and reset in place by
        /// Inicializar, so the reference never changes.
        /// </summary>
        private CPOperador.RegistroDatos registro;
        #endregion


        public CPOperador()
        {
            registro = new CPOperador.RegistroDatos();
        }
        #region Propiedades
        /// <summary>
        /// Properties read and write the record field directly. Setters accept any string,
        /// including null, and apply no trimming or case change.
        /// </summary>
        public string RFCOperador
        {
            get
            {
                return registro.RFCOperador;
            }
            set
            {
                registro.RFCOperador = value;
            }
        }

        /// <summary>
        /// Same pass-through pattern. An empty licence number is the default and is not treated as
        /// an error anywhere in this class.
        /// </summary>
        public string NumLicencia
        {
            get
            {
                return registro.NumLicencia;
            }
            set
            {
                registro.NumLicencia = value;
            }
        }

        public string NombreOperador
        {
            get
            {
                return registro.NombreOperador;
            }
            set
            {
                registro.NombreOperador = value;
            }
        }

        public string NumRegIdTribOperador
        {
            get
            {
                return registro.NumRegIdTribOperador;
            }
            set
            {
                registro.NumRegIdTribOperador = value;
            }
        }

        public string ResidenciaFiscalOperador
        {
            get
            {
                return registro.ResidenciaFiscalOperador;
            }
            set
            {
                registro.ResidenciaFiscalOperador = value;
            }
        }

        public string OpCalle
        {
            get
            {
                return registro.OpCalle;
            }
            set
            {
                registro.OpCalle = value;
            }
        }

        public string OpNumeroExterior
        {
            get
            {
                return registro.OpNumeroExterior;
            }
            set
            {
                registro.OpNumeroExterior = value;
            }
        }

        public string OpNumeroInterior
        {
            get
            {
                return registro.OpNumeroInterior;
            }
            set
            {
                registro.OpNumeroInterior = value;
            }
        }

        public string OpColonia
        {
            get
            {
                return registro.OpColonia;
            }
            set
            {
                registro.OpColonia = value;
            }
        }

        public string OpLocalidad
        {
            get
            {
                return registro.OpLocalidad;
            }
            set
            {
                registro.OpLocalidad = value;
            }
        }

        public string OpReferencia
        {
            get
            {
                return registro.OpReferencia;
            }
            set
            {
                registro.OpReferencia = value;
            }
        }

        public string OpMunicipio
        {
            get
            {
                return registro.OpMunicipio;
            }
            set
            {
                registro.OpMunicipio = value;
            }
        }

        public string OpEstado
        {
            get
            {
                return registro.OpEstado;
            }
            set
            {
                registro.OpEstado = value;
            }
        }

        public string OpPais
        {
            get
            {
                return registro.OpPais;
            }
            set
            {
                registro.OpPais = value;
            }
        }

        /// <summary>
        /// Postal code is kept as text, so leading zeros survive.
        /// </summary>
        public string OpCodigoPostal
        {
            get
            {
                return registro.OpCodigoPostal;
            }
            set
            {
                registro.OpCodigoPostal = value;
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
