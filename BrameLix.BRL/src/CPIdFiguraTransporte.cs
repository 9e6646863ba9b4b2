/*
 * Stores one transport figure's identification as six strings, TipoFigura through
 * ResidenciaFiscalFigura, in a nested record that the properties read and write directly.
 * Inicializar resets them all to empty strings, and the constructor builds the record so the
 * properties never touch a null reference.
 */
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CPIdFiguraTransporte
    {
        public class RegistroDatos
        {
            public string TipoFigura;
            public string RFCFigura;
            public string NombreFigura;
            public string NumLicencia;
            public string NumRegIdTribFigura;
            public string ResidenciaFiscalFigura;

            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// Blanks all six fields. It is called from the record constructor and again from the
            /// outer Inicializar whenever the object is reused.
            /// </summary>
            public void Inicializar()
            {
                TipoFigura = "";
                RFCFigura = "";
                NombreFigura = "";
                NumLicencia = "";
                NumRegIdTribFigura = "";
                ResidenciaFiscalFigura = "";
            }
        }

        #region atributos

		/// <summary>
		/// The single record owned by this instance, created once. Nothing replaces it, so a reset
		/// happens field by field rather than by allocating a new record.
		/// </summary>
		private RegistroDatos registro;
        #endregion

        #region propiedades

		public string TipoFigura
		{
            get { return registro.TipoFigura; }
            set { registro.TipoFigura = value; }
		}

		public string RFCFigura
		{
            get { return registro.RFCFigura; }
            set { registro.RFCFigura = value; }
		}

		public string NombreFigura
		{
            get { return registro.NombreFigura; }
            set { registro.NombreFigura = value; }
		}

		public string NumLicencia
		{
            get { return registro.NumLicencia; }
            set { registro.NumLicencia = value; }
		}

		public string NumRegIdTribFigura
		{
            get { return registro.NumRegIdTribFigura; }
            set { registro.NumRegIdTribFigura = value; }
		}

		public string ResidenciaFiscalFigura
		{
            get { return registro.ResidenciaFiscalFigura; }
            set { registro.ResidenciaFiscalFigura = value; }
		}
		#endregion

        #region metodos

        public CPIdFiguraTransporte()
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
