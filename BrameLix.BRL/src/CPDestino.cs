/*
 * Stores the destination fields as nine strings in a nested RegistroDatos and exposes each one
 * through a property that reads and writes that record directly, with no validation or conversion.
 * The constructor creates the record once, and Inicializar clears every field back to an empty
 * string, so one instance can be reused for another destination without allocating a new record.
 */
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CPDestino
    {
        /// <summary>
        /// A plain public-field record. Its own constructor calls Inicializar, so a fresh record
        /// starts with empty strings rather than nulls.
        /// </summary>
        public class RegistroDatos
        {
            public string IDDestino;
            public string RFCDestinatario;
            public string NombreDestinatario;
            public string NumRegIdTrib;
            public string ResidenciaFiscal;
            public string NumEstacion;
            public string NombreEstacion;
            public string NavegacionTrafico;
            /// <summary>
            /// A string, not a DateTime: no date parsing happens here, so any format is kept and
            /// returned exactly as assigned.
            /// </summary>
            public string FechaHoraProgLlegada;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                IDDestino = "";
                RFCDestinatario = "";
                NombreDestinatario = "";
                NumRegIdTrib = "";
                ResidenciaFiscal = "";
                NumEstacion = "";
                NombreEstacion = "";
                NavegacionTrafico = "";
                FechaHoraProgLlegada = "";
            }
        }

        #region atributos

		/// <summary>
		/// Created in the constructor and never replaced, so every property and Inicializar work on
		/// this same record.
		/// </summary>
		private RegistroDatos registro;
        #endregion

        #region propiedades

		public string IDDestino
		{
            get { return registro.IDDestino; }
            set { registro.IDDestino = value; }
		}

		public string RFCDestinatario
		{
            get { return registro.RFCDestinatario; }
            set { registro.RFCDestinatario = value; }
		}

		public string NombreDestinatario
		{
            get { return registro.NombreDestinatario; }
            set { registro.NombreDestinatario = value; }
		}

		public string NumRegIdTrib
		{
            get { return registro.NumRegIdTrib; }
            set { registro.NumRegIdTrib = value; }
		}

		public string ResidenciaFiscal
		{
            get { return registro.ResidenciaFiscal; }
            set { registro.ResidenciaFiscal = value; }
		}

		public string NumEstacion
		{
            get { return registro.NumEstacion; }
            set { registro.NumEstacion = value; }
		}

		public string NombreEstacion
		{
            get { return registro.NombreEstacion; }
            set { registro.NombreEstacion = value; }
		}

		public string NavegacionTrafico
		{
            get { return registro.NavegacionTrafico; }
            set { registro.NavegacionTrafico = value; }
		}

		public string FechaHoraProgLlegada
		{
            get { return registro.FechaHoraProgLlegada; }
            set { registro.FechaHoraProgLlegada = value; }
		}
		#endregion

        #region metodos

        public CPDestino()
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
