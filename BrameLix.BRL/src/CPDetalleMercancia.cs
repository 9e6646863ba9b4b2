/*
 * Holds one goods detail line in a nested record whose properties forward to it: a weight unit,
 * gross, net and tare weights, and a piece count. Inicializar resets the text to empty and the
 * numbers to zero.
 */
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CPDetalleMercancia
    {
        public class RegistroDatos
        {
            public string UnidadPeso;
            public decimal PesoBruto;
            /// <summary>
            /// The three weights are stored independently; nothing in this class derives one from
            /// the others or checks that they agree.
            /// </summary>
            public decimal PesoNeto;
            public decimal PesoTara;
            /// <summary>
            /// Stored as int, so it is zero after a reset; any value assigned, negative included,
            /// is kept as given.
            /// </summary>
            public int NumPiezas;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                UnidadPeso = "";
                PesoBruto = 0;
                PesoNeto = 0;
                PesoTara = 0;
                NumPiezas = 0;
            }
        }

        #region atributos

		private RegistroDatos registro;
        #endregion

        #region propiedades

		public string UnidadPeso
		{
            get { return registro.UnidadPeso; }
            set { registro.UnidadPeso = value; }
		}

		public decimal PesoBruto
		{
            get { return registro.PesoBruto; }
            set { registro.PesoBruto = value; }
		}

		public decimal PesoNeto
		{
            get { return registro.PesoNeto; }
            set { registro.PesoNeto = value; }
		}

		public decimal PesoTara
		{
            get { return registro.PesoTara; }
            set { registro.PesoTara = value; }
		}

		public int NumPiezas
		{
            get { return registro.NumPiezas; }
            set { registro.NumPiezas = value; }
		}
		#endregion

        #region metodos

        public CPDetalleMercancia()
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
