namespace BrameLix.BRL
{
    /// <summary>
    /// Clase de Arrendatario.
    /// </summary>
    public class CPArrendatario
    {
        /// <summary>
        /// Declara Instancia e datos de un (1) registro.
        /// </summary>
        private RegistroDatos registro;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CPArrendatario()
        {
            // Data holder for the lessee of a waybill; it has no database access of its own.
            registro = new RegistroDatos();
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de RFCArrendatario de la tabla "cfd_cp_arrendatario".
        /// </summary>
        public string RFCArrendatario
        {
            get { return registro.RFCArrendatario; }
            set { registro.RFCArrendatario = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de NombreArrendatario de la tabla "cfd_cp_arrendatario".
        /// </summary>
        public string NombreArrendatario
        {
            get { return registro.NombreArrendatario; }
            set { registro.NombreArrendatario = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de NumRegIdTribArrendatario de la tabla "cfd_cp_arrendatario".
        /// </summary>
        public string NumRegIdTribArrendatario
        {
            get { return registro.NumRegIdTribArrendatario; }
            set { registro.NumRegIdTribArrendatario = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de ResidenciaFiscalArrendatario de la tabla "cfd_cp_arrendatario".
        /// </summary>
        public string ResidenciaFiscalArrendatario
        {
            get { return registro.ResidenciaFiscalArrendatario; }
            set { registro.ResidenciaFiscalArrendatario = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de ArCalle de la tabla "cfd_cp_arrendatario".
        /// </summary>
        public string ArCalle
        {
            get { return registro.ArCalle; }
            set { registro.ArCalle = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de ArNumeroExterior de la tabla "cfd_cp_arrendatario".
        /// </summary>
        public string ArNumeroExterior
        {
            get { return registro.ArNumeroExterior; }
            set { registro.ArNumeroExterior = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de ArNumeroInterior de la tabla "cfd_cp_arrendatario".
        /// </summary>
        public string ArNumeroInterior
        {
            get { return registro.ArNumeroInterior; }
            set { registro.ArNumeroInterior = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de ArColonia de la tabla "cfd_cp_arrendatario".
        /// </summary>
        public string ArColonia
        {
            get { return registro.ArColonia; }
            set { registro.ArColonia = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de ArLocalidad de la tabla "cfd_cp_arrendatario".
        /// </summary>
        public string ArLocalidad
        {
            get { return registro.ArLocalidad; }
            set { registro.ArLocalidad = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de ArReferencia de la tabla "cfd_cp_arrendatario".
        /// </summary>
        public string ArReferencia
        {
            get { return registro.ArReferencia; }
            set { registro.ArReferencia = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de ArMunicipio de la tabla "cfd_cp_arrendatario".
        /// </summary>
        public string ArMunicipio
        {
            get { return registro.ArMunicipio; }
            set { registro.ArMunicipio = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de ArEstado de la tabla "cfd_cp_arrendatario".
        /// </summary>
        public string ArEstado
        {
            get { return registro.ArEstado; }
            set { registro.ArEstado = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de ArPais de la tabla "cfd_cp_arrendatario".
        /// </summary>
        public string ArPais
        {
            get { return registro.ArPais; }
            set { registro.ArPais = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de ArCodigoPostal de la tabla "cfd_cp_arrendatario".
        /// </summary>
        public string ArCodigoPostal
        {
            get { return registro.ArCodigoPostal; }
            set { registro.ArCodigoPostal = value; }
        }

        /// <summary>
        /// Inicializa el objeto.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
        }

        /// <summary>
        /// Clase para guardar datos del registro.
        /// </summary>
        public class RegistroDatos
        {
            ///<sumariy>
            ///RFC del arrendatario.
            ///</sumariy>
            public string RFCArrendatario;

            ///<sumariy>
            ///Nombre del arrendatario.
            ///</sumariy>
            public string NombreArrendatario;

            ///<sumariy>
            ///Número de registro de identificación tributaria del arrendatario.
            ///</sumariy>
            public string NumRegIdTribArrendatario;

            ///<sumariy>
            ///Residencia fiscal del arrendatario.
            ///</sumariy>
            public string ResidenciaFiscalArrendatario;

            ///<sumariy>
            ///Calle del domicilio.
            ///</sumariy>
            public string ArCalle;

            ///<sumariy>
            ///Número exterior del domicilio.
            ///</sumariy>
            public string ArNumeroExterior;

            ///<sumariy>
            ///Número interior del domicilio.
            ///</sumariy>
            public string ArNumeroInterior;

            ///<sumariy>
            ///Colonia del domicilio.
            ///</sumariy>
            public string ArColonia;

            ///<sumariy>
            ///Localidad del domicilio.
            ///</sumariy>
            public string ArLocalidad;

            ///<sumariy>
            ///Referencia del domicilio.
            ///</sumariy>
            public string ArReferencia;

            ///<sumariy>
            ///Municipio del domicilio.
            ///</sumariy>
            public string ArMunicipio;

            ///<sumariy>
            ///Estado del domicilio.
            ///</sumariy>
            public string ArEstado;

            ///<sumariy>
            ///País del domicilio.
            ///</sumariy>
            public string ArPais;

            ///<sumariy>
            ///Código postal del domicilio.
            ///</sumariy>
            public string ArCodigoPostal;
            /// <summary>
            /// Every field starts as an empty string, never null, so callers can concatenate or
            /// compare without checking for null.
            /// </summary>
            public RegistroDatos()
            {
                Inicializar();
            }
            public void Inicializar()
            {
                // Inicializar resets all fields to empty, so one instance can be reused for
                // another lessee.
                RFCArrendatario = "";
                NombreArrendatario = "";
                NumRegIdTribArrendatario = "";
                ResidenciaFiscalArrendatario = "";
                ArCalle = "";
                ArNumeroExterior = "";
                ArNumeroInterior = "";
                ArColonia = "";
                ArLocalidad = "";
                ArReferencia = "";
                ArMunicipio = "";
                ArEstado = "";
                ArPais = "";
                ArCodigoPostal = "";
            }
        }
    }
}
