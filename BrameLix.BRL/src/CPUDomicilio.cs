/*
 * Holds an address as ten text values: Calle, NumeroExterior, NumeroInterior, Colonia, Localidad,
 * Referencia, Municipio, Estado, Pais and CodigoPostal. They are exposed as properties that read
 * and write the matching field of a private nested RegistroDatos. All fields start empty,
 * Inicializar clears them again in place, and nothing is validated.
 */
namespace BrameLix.BRL
{
    public class CPUDomicilio
    {
        /// <summary>
        /// Created once in the constructor and kept for the object's lifetime. Every property
        /// passes straight through to it.
        /// </summary>
        private RegistroDatos registro;
     
        public CPUDomicilio()
        {
            registro = new RegistroDatos();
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
        /// Resets all ten fields to empty strings on the existing inner record rather than creating
        /// a new one.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
        }

        public class RegistroDatos
        {
            public string Calle ;
            public string NumeroExterior ;
            public string NumeroInterior ;
            public string Colonia ;
            public string Localidad ;
            public string Referencia ;
            public string Municipio ;
            public string Estado ;
            public string Pais ;
            public string CodigoPostal ;

            // Constructor
            public RegistroDatos()
            {
                // Runs the same reset as Inicializar, so a new record never holds null strings. A
                // field added later must be cleared in Inicializar to get the same default.
                Inicializar();
            }

            // Métodos

            public void Inicializar()
            {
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
    }
}
