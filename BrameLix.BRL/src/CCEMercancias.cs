/*
 * Holds six string values in a private RegistroDatos that the properties read and write straight
 * through. The class does no validation, conversion or database work, and Inicializar is its only
 * operation beyond the accessors.
 */
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CCEMercancias
    {
        public class RegistroDatos
        {
            public string NoIdentificacion;
            public string FraccionArancelaria;
            public string CantidadAduana;
            public string UnidadAduana;
            public string ValorUnitarioAduana;
            public string ValorDolares;

            /// <summary>
            /// The constructor blanks all six fields, so a new record starts with empty strings
            /// rather than null.
            /// </summary>
            public RegistroDatos()
            {
                Inicializar();
            }
            public void Inicializar()
            {
                NoIdentificacion = "";
                FraccionArancelaria = "";
                CantidadAduana = "";
                UnidadAduana = "";
                ValorUnitarioAduana = "";
                ValorDolares = "";
            }
        }
        /// <summary>
        /// registro is created here, before any property can be used; the field itself is declared
        /// below the properties.
        /// </summary>
        public CCEMercancias()
        {
            registro = new RegistroDatos();
        }
        public string NoIdentificacion
        {
            get { return registro.NoIdentificacion; }
            set { registro.NoIdentificacion = value; }
        }
        public string FraccionArancelaria
        {
            get { return registro.FraccionArancelaria; }
            set { registro.FraccionArancelaria = value; }
        }
        public string CantidadAduana
        {
            get { return registro.CantidadAduana; }
            set { registro.CantidadAduana = value; }
        }
        public string UnidadAduana
        {
            get { return registro.UnidadAduana; }
            set { registro.UnidadAduana = value; }
        }
        public string ValorUnitarioAduana
        {
            get { return registro.ValorUnitarioAduana; }
            set { registro.ValorUnitarioAduana = value; }
        }
        public string ValorDolares
        {
            get { return registro.ValorDolares; }
            set { registro.ValorDolares = value; }
        }
        private RegistroDatos registro;

        /// <summary>
        /// Sets all six values back to empty strings on the existing record instead of replacing
        /// it, so a reference a caller obtained earlier sees the reset.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
        }
    }
}
