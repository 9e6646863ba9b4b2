/*
 * Stores an address in ten strings held by a nested RegistroDatos, and the properties read and
 * write those fields directly with no validation. The constructor creates the record and
 * Inicializar returns every field to an empty string, so one object can be reused across
 * addresses. The field set matches the other CPDomicilio classes, though this is its own type.
 */
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CPDomicilioOp
    {
        public class RegistroDatos
        {
            public string Calle;
            public string NumeroExterior;
            public string NumeroInterior;
            public string Colonia;
            public string Localidad;
            public string Referencia;
            public string Municipio;
            public string Estado;
            public string Pais;
            /// <summary>
            /// A string field, so leading zeros and non-digit characters are kept; the same holds
            /// for NumeroExterior and NumeroInterior.
            /// </summary>
            public string CodigoPostal;

            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// Puts "" in all ten fields; the record constructor calls this, so no field starts out
            /// null.
            /// </summary>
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

        #region atributos

		/// <summary>
		/// The constructor creates this once and nothing replaces it, so clearing works field by
		/// field through Inicializar.
		/// </summary>
		private RegistroDatos registro;
        #endregion

        #region propiedades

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
		#endregion

        #region metodos

        public CPDomicilioOp()
        {
            registro = new RegistroDatos();		
        }

        public void Inicializar()
        {
			registro.Inicializar();
        }

        #endregion

    }
}
