/*
 * Holds one record of twenty-one values behind get/set properties: sixteen text fields such as
 * PermSCT, Matricula and NumViaje, the integer AnioEmbarcacion, and the decimals
 * UnidadesDeArqBruto, Eslora, Manga and Calado. Every property reads and writes the matching field
 * of a private nested RegistroDatos instance, so the outer object stores nothing itself. A new
 * record starts with every text field empty and every number at zero, and Inicializar returns it
 * to that state in place. No property checks, trims or converts what it is given.
 */
namespace BrameLix.BRL
{
    public class CPTransporteMaritimo
    {
        /// <summary>
        /// The single backing store for all properties. It is created once in the constructor and
        /// never reassigned, so a reset clears its fields rather than swapping in a new instance.
        /// </summary>
        private RegistroDatos registro;


        public CPTransporteMaritimo()
        {
            // Creating the record here means every property can be read straight away: a fresh
            // object returns empty text and zero numbers rather than null.
            registro = new RegistroDatos();
        }

        public string PermSCT
        {
            get { return registro.PermSCT; }
            set { registro.PermSCT = value; }
        }

        public string NumPermisoSCT
        {
            get { return registro.NumPermisoSCT; }
            set { registro.NumPermisoSCT = value; }
        }

        public string NombreAseg
        {
            get { return registro.NombreAseg; }
            set { registro.NombreAseg = value; }
        }

        public string NumPolizaSeguro
        {
            get { return registro.NumPolizaSeguro; }
            set { registro.NumPolizaSeguro = value; }
        }

        public string TipoEmbarcacion
        {
            get { return registro.TipoEmbarcacion; }
            set { registro.TipoEmbarcacion = value; }
        }

        public string Matricula
        {
            get { return registro.Matricula; }
            set { registro.Matricula = value; }
        }

        public string NumeroOMI
        {
            get { return registro.NumeroOMI; }
            set { registro.NumeroOMI = value; }
        }

        /// <summary>
        /// A plain integer with no range check. Zero is also the reset value, so a caller cannot
        /// tell an unset year from an explicit 0.
        /// </summary>
        public int AnioEmbarcacion
        {
            get { return registro.AnioEmbarcacion; }
            set { registro.AnioEmbarcacion = value; }
        }

        public string NombreEmbarc
        {
            get { return registro.NombreEmbarc; }
            set { registro.NombreEmbarc = value; }
        }

        public string NacionalidadEmbarc
        {
            get { return registro.NacionalidadEmbarc; }
            set { registro.NacionalidadEmbarc = value; }
        }

        /// <summary>
        /// Like Eslora, Manga and Calado, this decimal is stored exactly as given, with no check on
        /// sign or scale, and reads zero after a reset.
        /// </summary>
        public decimal UnidadesDeArqBruto
        {
            get { return registro.UnidadesDeArqBruto; }
            set { registro.UnidadesDeArqBruto = value; }
        }

        public string TipoCarga
        {
            get { return registro.TipoCarga; }
            set { registro.TipoCarga = value; }
        }

        public string NumCertITC
        {
            get { return registro.NumCertITC; }
            set { registro.NumCertITC = value; }
        }

        public decimal Eslora
        {
            get { return registro.Eslora; }
            set { registro.Eslora = value; }
        }

        public decimal Manga
        {
            get { return registro.Manga; }
            set { registro.Manga = value; }
        }

        public decimal Calado
        {
            get { return registro.Calado; }
            set { registro.Calado = value; }
        }

        public string LineaNaviera
        {
            get { return registro.LineaNaviera; }
            set { registro.LineaNaviera = value; }
        }

        public string NombreAgenteNaviero
        {
            get { return registro.NombreAgenteNaviero;   }
            set { registro.NombreAgenteNaviero = value; }
        }

        public string NumAutorizacionNaviero
        {
            get { return registro.NumAutorizacionNaviero; }
            set { registro.NumAutorizacionNaviero = value; }
        }

        public string NumViaje
        {
            get { return registro.NumViaje; }
            set { registro.NumViaje = value; }
        }

        public string NumConocEmbarc
        {
            get { return registro.NumConocEmbarc; }
            set { registro.NumConocEmbarc = value; }
        }


        /// <summary>
        /// Delegates to RegistroDatos.Inicializar, which clears the existing inner record. The same
        /// instance is kept, so nothing else needs to be reconnected.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
        }

        /// <summary>
        /// Public nested record with public fields. Each outer property maps to exactly one of
        /// these fields.
        /// </summary>
        public class RegistroDatos
        {
            public string PermSCT;
            public string NumPermisoSCT;
            public string NombreAseg;
            public string NumPolizaSeguro;
            public string TipoEmbarcacion;
            public string Matricula;
            public string NumeroOMI;
            public int AnioEmbarcacion;
            public string NombreEmbarc;
            public string NacionalidadEmbarc;
            public decimal UnidadesDeArqBruto;
            public string TipoCarga;
            public string NumCertITC;
            public decimal Eslora;
            public decimal Manga;
            public decimal Calado;
            public string LineaNaviera;
            public string NombreAgenteNaviero;
            public string NumAutorizacionNaviero;
            public string NumViaje;
            public string NumConocEmbarc;

            // Constructor
            public RegistroDatos()
            {
                // Running the reset from the constructor means no string field ever starts as
                // null. It also keeps the initial values and the reset values defined in one
                // place.
                Inicializar();
            }

            // Métodos

            public void Inicializar()
            {
                // Sets all sixteen text fields to empty strings and AnioEmbarcacion,
                // UnidadesDeArqBruto, Eslora, Manga and Calado to zero. A field added to the class
                // must also be added here; otherwise it keeps its old value across resets, and a
                // new string field would start as null.
                PermSCT = "";
                NumPermisoSCT = "";
                NombreAseg = "";
                NumPolizaSeguro = "";
                TipoEmbarcacion = "";
                Matricula = "";
                NumeroOMI = "";
                AnioEmbarcacion = 0;
                NombreEmbarc = "";
                NacionalidadEmbarc = "";
                UnidadesDeArqBruto = 0;
                TipoCarga = "";
                NumCertITC = "";
                Eslora = 0;
                Manga = 0;
                Calado = 0;
                LineaNaviera = "";
                NombreAgenteNaviero =  "";
                NumAutorizacionNaviero = "";
                NumViaje = "";
                NumConocEmbarc = "";


            }
        }
    }
}
