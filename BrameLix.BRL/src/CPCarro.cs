using System.Collections.Generic;


namespace BrameLix.BRL
{
    /// <summary>
    /// Clase de Carro.
    /// </summary>
    public class CPCarro
    {
        /// <summary>
        /// Declara Instancia e datos de un (1) registro.
        /// </summary>
        private RegistroDatos registro;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CPCarro()
        {
            // Holder for one rail car and its containers; it has no database access of its own.
            registro = new RegistroDatos();

        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de TipoCarro de la tabla "cfd_cp_Carro".
        /// </summary>
        public string TipoCarro
        {
            get { return registro.TipoCarro; }
            set { registro.TipoCarro = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de MatriculaCarro de la tabla "cfd_cp_Carro".
        /// </summary>
        public string MatriculaCarro
        {
            get { return registro.MatriculaCarro; }
            set { registro.MatriculaCarro = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de GuiaCarro de la tabla "cfd_cp_Carro".
        /// </summary>
        public string GuiaCarro
        {
            get { return registro.GuiaCarro; }
            set { registro.GuiaCarro = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de ToneladasNetasCarro de la tabla "cfd_cp_Carro".
        /// </summary>
        public decimal ToneladasNetasCarro
        {
            get { return registro.ToneladasNetasCarro; }
            set { registro.ToneladasNetasCarro = value; }
        }
        /// <summary>
        /// Obtiene o establece la lista de contenedores del carro.
        /// </summary>
        public List<CPCContenedor> CPCarroContenedor
        {
            // The setter replaces the whole list, and the caller's list is shared rather than
            // copied.
            get { return registro.CPCarroContenedor; }
            set { registro.CPCarroContenedor = value; }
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
            ///Tipo de carro.
            ///</sumariy>
            public string TipoCarro;

            ///<sumariy>
            ///Matrícula del carro.
            ///</sumariy>
            public string MatriculaCarro;

            ///<sumariy>
            ///Guía del carro.
            ///</sumariy>
            public string GuiaCarro;

            ///<sumariy>
            ///Toneladas netas del carro [decimal].
            ///</sumariy>
            public decimal ToneladasNetasCarro;
            ///<sumariy>
            ///Lista de contenedores del carro.
            ///</sumariy>
            public List<CPCContenedor> CPCarroContenedor;

            public RegistroDatos()
            {
                Inicializar();
            }
            public void Inicializar()
            {
                TipoCarro = "";
                MatriculaCarro = "";
                GuiaCarro = "";
                // A tonnage of 0 is the "not set" value.
                ToneladasNetasCarro = 0;
                // Inicializar always builds a new empty list, so CPCarroContenedor is never null
                // after construction and lists handed out earlier are not cleared.
                CPCarroContenedor = new List<CPCContenedor>();

            }
        }
    }
}
