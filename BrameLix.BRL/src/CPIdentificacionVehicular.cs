/*
 * Holds a vehicle configuration, plate and model year in a nested record exposed through
 * forwarding properties, with Inicializar restoring empty strings and a zero year.
 */
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CPIdentificacionVehicular
    {
        public class RegistroDatos
        {
            public string ConfigVehicular;
            public string PlacaVM;
            /// <summary>
            /// The model year is an int, so it is 0 after a reset, and assigned values get no range
            /// check.
            /// </summary>
            public int AnioModeloVM;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                ConfigVehicular = "";
                PlacaVM = "";
                AnioModeloVM = 0;
            }
        }

        #region atributos

		private RegistroDatos registro;
        #endregion

        #region propiedades

		public string ConfigVehicular
		{
            get { return registro.ConfigVehicular; }
            set { registro.ConfigVehicular = value; }
		}

		public string PlacaVM
		{
            get { return registro.PlacaVM; }
            set { registro.PlacaVM = value; }
		}

		public int AnioModeloVM
		{
            get { return registro.AnioModeloVM; }
            set { registro.AnioModeloVM = value; }
		}
		#endregion

        #region metodos

        public CPIdentificacionVehicular()
        {
            // Created once here; every property depends on this record existing.
            registro = new RegistroDatos();		
        }

        public void Inicializar()
        {
			registro.Inicializar();
        }

        #endregion

    }
}
