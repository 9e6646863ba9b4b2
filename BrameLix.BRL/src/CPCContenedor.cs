/*
 * Holds one container's TipoContenedor and two weights in a nested record, and exposes them
 * through properties that read and write that record directly. The constructor builds the record,
 * so the properties never see a null record, and Inicializar can be called at any time to reset
 * every value.
 */
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CPCContenedor
    {
        public class RegistroDatos
        {
            public string TipoContenedor;
            public decimal PesoContenedorVacio;
            public decimal PesoNetoMercancia;

            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// Sets the type to an empty string and both weights to zero. The record's own
            /// constructor also runs this, so a new object starts from the same state.
            /// </summary>
            public void Inicializar()
            {
                TipoContenedor = "";
                PesoContenedorVacio = 0;
                PesoNetoMercancia = 0;
            }
        }

        #region atributos

		private RegistroDatos registro;
        #endregion

        #region propiedades

		public string TipoContenedor
		{
            get { return registro.TipoContenedor; }
            set { registro.TipoContenedor = value; }
		}

		public decimal PesoContenedorVacio
		{
            get { return registro.PesoContenedorVacio; }
            set { registro.PesoContenedorVacio = value; }
		}

		public decimal PesoNetoMercancia
		{
            get { return registro.PesoNetoMercancia; }
            set { registro.PesoNetoMercancia = value; }
		}
		#endregion

        #region metodos

        public CPCContenedor()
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
