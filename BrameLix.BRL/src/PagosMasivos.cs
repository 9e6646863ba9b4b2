/*
 * Data holder for one row of a bulk payment list. A RegistroDatos holds payment, document and
 * balance values, and properties of the same names read and write its fields. There is no database
 * access or validation. Every value, amounts and dates included, is kept as a string, and Check is
 * the only boolean. A new object starts with every string empty and Check false, and Inicializar
 * returns it to that state.
 */
using BrameLix.DAL;

namespace BrameLix.BRL
{
    /// <summary>
    /// Objeto de negocios para el registro de pagos masivos
    /// </summary>
    public class PagosMasivos
    {
        /// <summary>
        /// Estructura de registro
        /// </summary>
        public class RegistroDatos
        {
            /// <summary>
            /// Fields with no checks or conversion. Amounts such as saldoant, MontoPago, SaldoNuevo
            /// and MontoRetenido, the exchange rate and FechaEmision are text, so any code
            /// computing with them has to parse them first.
            /// </summary>
            public string uuid;
            public string Asociado;
            public string RFC;
            public string serie;
            public string folio;
            public string idMoneda;
            public string tipocambio;
            public string metodopago;
            public string parcialidad;
            public string saldoant;
            public string MontoPago;
            public string SaldoNuevo;
            public string id_pago;
            public string id_cfd;
            public string MontoRetenido;
            public string EstatusAP;
            public string FechaEmision;
            /// <summary>
            /// A boolean flag carried with the row, false by default; no method in this class acts
            /// on it.
            /// </summary>
            public bool Check;
            /// <summary>
            /// Constructor
            /// </summary>
            public RegistroDatos()
            {
                // Calls Inicializar so every string starts as "" rather than null.
                Inicializar();
            }

            /// <summary>
            /// Función que inicializa los valores de los campos
            /// </summary>
            public void Inicializar()
            {
                // Assigns every field; the order does not matter because none depends on another.
                // A field added to the record needs a line here too, or it starts as null.
                uuid = "";
                Asociado = "";
                RFC = "";
                serie = "";
                folio = "";
                idMoneda = "";
                tipocambio = "";
                metodopago = "";
                parcialidad = "";
                saldoant = "";
                id_pago = "";
                id_cfd = "";
                MontoRetenido = "";

                SaldoNuevo = "";
                MontoPago = "";

                EstatusAP = "";
                FechaEmision = "";
                Check = false;
            }
        }

        #region Atributos

        /// <summary>
        /// The only state of the object. It is created once in the constructor and never replaced,
        /// and every property below forwards to the field of the same name in it.
        /// </summary>
        private RegistroDatos registro;
        #endregion

        #region Propiedades
        /// <summary>
        /// Representa el uuid del registro
        /// </summary>
        public string uuid
        {
            get { return registro.uuid; }
            set { registro.uuid = value; }
        }

        /// <summary>
        /// Forwards like the other properties; no format check is applied to RFC here.
        /// </summary>
        public string Asociado
        {
            get { return registro.Asociado; }
            set { registro.Asociado = value; }
        }
        public string RFC
        {
            get { return registro.RFC; }
            set { registro.RFC = value; }
        }
        /// <summary>
        /// Serie del comprobante
        /// </summary>
        public string serie
        {
            get { return registro.serie; }
            set { registro.serie = value; }
        }
        /// <summary>
        /// Folio del comprobante
        /// </summary>
        public string folio
        {
            get { return registro.folio; }
            set { registro.folio = value; }
        }
        /// <summary>
        /// Id de la moneda 
        /// </summary>
        public string idMoneda
        {
            get { return registro.idMoneda; }
            set { registro.idMoneda = value; }
        }

        /// <summary>
        /// tipocambio
        /// </summary>
        public string tipocambio
        {
            get { return registro.tipocambio; }
            set { registro.tipocambio = value; }
        }

        /// <summary>
        /// Metodo de Pago del comprobante
        /// </summary>
        public string metodopago
        {
            get { return registro.metodopago; }
            set { registro.metodopago = value; }
        }

        /// <summary>
        /// NoParcialidadesPagadas 
        /// </summary>
        public string parcialidad
        {
            get { return registro.parcialidad; }
            set { registro.parcialidad = value; }
        }

        /// <summary>
        /// Saldo anterior
        /// </summary>
        public string saldoant
        {
            get { return registro.saldoant; }
            set { registro.saldoant = value; }
        }

        /// <summary>
        /// Id del pago
        /// </summary>
        public string id_pago
        {
            get { return registro.id_pago; }
            set { registro.id_pago = value; }
        }

        /// <summary>
        /// Id del comprobante
        /// </summary>
        public string id_cfd
        {
            get { return registro.id_cfd; }
            set { registro.id_cfd = value; }
        }
        /// <summary>
        /// Monto retenido
        /// </summary>
        public string MontoRetenido
        {
            get { return registro.MontoRetenido; }
            set { registro.MontoRetenido = value; }
        }
        /// <summary>
        /// MontoPago
        /// </summary>
        public string MontoPago
        {
            get { return registro.MontoPago; }
            set { registro.MontoPago = value; }
        }
        /// <summary>
        /// SaldoNuevo
        /// </summary>
        public string SaldoNuevo
        {
            get { return registro.SaldoNuevo; }
            set { registro.SaldoNuevo = value; }
        }
        /// <summary>
        /// Estatus Asociacion de pago
        /// </summary>
        public string EstatusAP
        {
            get { return registro.EstatusAP; }
            set { registro.EstatusAP = value; }
        }
        public string FechaEmision
        {
            get { return registro.FechaEmision; }
            set { registro.FechaEmision = value; }
        }
        /// <summary>
        /// Forwards to registro.Check, which is false after construction or Inicializar.
        /// </summary>
        public bool Check
        {
            get { return registro.Check; }
            set { registro.Check = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public PagosMasivos()
        {
            // Creating the record here lets the properties be used at once; they return empty
            // strings and false.
            registro = new RegistroDatos();
        }
        #endregion

        /// <summary>
        /// Función que inicializa los valores de los campos
        /// </summary>
        public void Inicializar()
        {
            // Resets the existing record in place rather than creating a new one.
            registro.Inicializar();
        }
    }
}
