/*
 * Carries five text values (uuid, serie, folio, id_Moneda and MetodoPagoDR) as properties over a
 * private nested RegistroDatos, with no validation. All of them start empty, and Inicializar
 * empties them again on the same inner instance.
 */
namespace BrameLix.BRL
{
    public class FactorajeDT
    {
        private RegistroDatos registro;
     
        public FactorajeDT()
        {
            registro = new RegistroDatos();
        }

        public string uuid
        {
            get { return registro.uuid; }
            set { registro.uuid = value; }
        }

        public string serie
        {
            get { return registro.serie; }
            set { registro.serie = value; }
        }

        public string folio
        {
            get { return registro.folio; }
            set { registro.folio = value; }
        }

        public string id_Moneda
        {
            get { return registro.id_Moneda; }
            set { registro.id_Moneda = value; }
        }

        public string MetodoPagoDR
        {
            get { return registro.MetodoPagoDR; }
            set { registro.MetodoPagoDR = value; }
        }

        public void Inicializar()
        {
            registro.Inicializar();
        }

        public class RegistroDatos
        {
            public string uuid;
            public string serie;
            public string folio;
            public string id_Moneda;
            public string MetodoPagoDR;

            // Constructor
            public RegistroDatos()
            {
                // Ensures a new record holds empty strings rather than null in all five fields.
                // Any new field should be added to Inicializar so it gets the same default.
                Inicializar();
            }

            // Métodos
            public void Inicializar()
            {
               
                uuid = "";
                serie = "";
                folio = "";
                id_Moneda = "";
                MetodoPagoDR = "";

            }

        }
    }
}
