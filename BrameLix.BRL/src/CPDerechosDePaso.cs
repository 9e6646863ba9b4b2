/*
 * Keeps TipoDerechoDePaso and KilometrajePagado as two strings inside a nested record, with
 * properties forwarding to it and Inicializar clearing both back to empty strings.
 */
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CPDerechosDePaso
    {
        public class RegistroDatos
        {
            public string TipoDerechoDePaso;
            /// <summary>
            /// Kept as text, so no numeric parsing or range check happens here; any string,
            /// including null, is stored exactly as given.
            /// </summary>
            public string KilometrajePagado;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                TipoDerechoDePaso = "";
                KilometrajePagado = "";
            }
        }

        #region atributos

		private RegistroDatos registro;
        #endregion

        #region propiedades

		public string TipoDerechoDePaso
		{
            get { return registro.TipoDerechoDePaso; }
            set { registro.TipoDerechoDePaso = value; }
		}

		public string KilometrajePagado
		{
            get { return registro.KilometrajePagado; }
            set { registro.KilometrajePagado = value; }
		}
		#endregion

        #region metodos

        public CPDerechosDePaso()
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
