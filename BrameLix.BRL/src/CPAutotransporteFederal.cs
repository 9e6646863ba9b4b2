namespace BrameLix.BRL
{
    /// <summary>
    /// Clase de AutotransporteFederal.
    /// </summary>
    public class CPAutotransporteFederal
    {
        /// <summary>
        /// Declara Instancia e datos de un (1) registro.
        /// </summary>
		private RegistroDatos registro;
        /// <summary>
        /// Constructor.
        /// </summary>
        public CPAutotransporteFederal()
        {
            // Holder for a federal trucking permit and insurance; it has no database access of its
            // own.
            registro = new RegistroDatos();
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de PermSCT de la tabla "cfd_cp_autotransportefederal".
        /// </summary>
        public string PermSCT
        {
            get { return registro.PermSCT; }
            set { registro.PermSCT = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de NumPermisoS de la tabla "cfd_cp_autotransportefederal".
        /// </summary>
        public string NumPermisoS
        {
            get { return registro.NumPermisoS; }
            set { registro.NumPermisoS = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de NombreAseg de la tabla "cfd_cp_autotransportefederal".
        /// </summary>
        public string NombreAseg
        {
            get { return registro.NombreAseg; }
            set { registro.NombreAseg = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de NumPolizaSeguro de la tabla "cfd_cp_autotransportefederal".
        /// </summary>
        public string NumPolizaSeguro
        {
            get { return registro.NumPolizaSeguro; }
            set { registro.NumPolizaSeguro = value; }
        }
       
        /// <summary>
        /// Resets the permit and insurance fields to empty strings.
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
            ///Tipo de permiso SCT.
            ///</sumariy>
			public string PermSCT;

            ///<sumariy>
            ///Número de permiso.
            ///</sumariy>
            public string NumPermisoS;

            ///<sumariy>
            ///Nombre de la aseguradora.
            ///</sumariy>
            public string NombreAseg;

            ///<sumariy>
            ///Número de póliza de seguro.
            ///</sumariy>
            public string NumPolizaSeguro;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
			{
                // Empty strings, not null, are the "not set" value for every field.
                PermSCT = "";
                NumPermisoS = "";
				NombreAseg = "";
				NumPolizaSeguro = "";
			}
		}
	}
}
