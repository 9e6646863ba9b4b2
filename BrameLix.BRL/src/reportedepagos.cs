/*
 * Holds one row of a payment report: invoice data, payment document data and a boolean Check, with
 * every other value kept as a string. Each property reads and writes the same-named field of a
 * single private RegistroDatos, and nothing here touches the database or converts values, so dates
 * and amounts arrive and leave as text in whatever format the code filling them used.
 */
namespace BrameLix.BRL
{
    public class ReporteDePagos
    {
        /// <summary>
        /// The only state of the class; every property forwards to it, so Inicializar clears all
        /// properties at once.
        /// </summary>
        RegistroDatos registro;

        /// <summary>
        /// A new instance starts with every string "" and Check false.
        /// </summary>
        public ReporteDePagos()
        {
            this.registro = new RegistroDatos();
        }

        /// <summary>
        /// Check is the only non-string value and is reset to false by Inicializar.
        /// </summary>
        public bool Check
        {
            get { return this.registro.Check; }
            set { this.registro.Check = value; }
        }

        public string RFC
        {
            get { return this.registro.RFC; }
            set { this.registro.RFC = value; }
        }

        public string ClaveAp
        {
            get { return this.registro.ClaveAp; }
            set { this.registro.ClaveAp = value; }
        }

        public string EstatusAp
        {
            get { return this.registro.EstatusAp; }
            set { this.registro.EstatusAp = value; }
        }

        public string RegimenFiscal
        {
            get { return this.registro.RegimenFiscal; }
            set { this.registro.RegimenFiscal = value; }
        }

        /// <summary>
        /// FechaFactura, like FechaCP below, is text rather than DateTime, so no parsing or date
        /// comparison happens in this class.
        /// </summary>
        public string FechaFactura
        {
            get { return this.registro.FechaFactura; }
            set { this.registro.FechaFactura = value; }
        }

        public string SerieFactura
        {
            get { return this.registro.SerieFactura; }
            set { this.registro.SerieFactura = value; }
        }

        public string FolioFactura
        {
            get { return this.registro.FolioFactura; }
            set { this.registro.FolioFactura = value; }
        }

        /// <summary>
        /// Amounts such as TotalFactura, SaldoAnterior, Importe, SaldoPendiente and TotalPago are
        /// strings, so no arithmetic or rounding happens here and any relation between them is left
        /// to the code that fills them.
        /// </summary>
        public string TotalFactura
        {
            get { return this.registro.TotalFactura; }
            set { this.registro.TotalFactura = value; }
        }

        public string EstatusFactura
        {
            get { return this.registro.EstatusFactura; }
            set { this.registro.EstatusFactura = value; }
        }

        public string UUID
        {
            get { return this.registro.UUID; }
            set { this.registro.UUID = value; }
        }

        public string UUIDPago
        {
            get { return this.registro.UUIDPago; }
            set { this.registro.UUIDPago = value; }
        }

        public string FormaPago
        {
            get { return this.registro.FormaPago; }
            set { this.registro.FormaPago = value; }
        }

        public string MetodoPago
        {
            get { return this.registro.MetodoPago; }
            set { this.registro.MetodoPago = value; }
        }

        public string UsoCFDi
        {
            get { return this.registro.UsoCFDi; }
            set { this.registro.UsoCFDi = value; }
        }

        public string NoParcialidad
        {
            get { return this.registro.NoParcialidad; }
            set { this.registro.NoParcialidad = value; }
        }

        public string FechaCP
        {
            get { return this.registro.FechaCP; }
            set { this.registro.FechaCP = value; }
        }

        public string SaldoAnterior
        {
            get { return this.registro.SaldoAnterior; }
            set { this.registro.SaldoAnterior = value; }
        }

        public string Importe
        {
            get { return this.registro.Importe; }
            set { this.registro.Importe = value; }
        }

        public string SaldoPendiente
        {
            get { return this.registro.SaldoPendiente; }
            set { this.registro.SaldoPendiente = value; }
        }

        public string idCFD
        {
            get { return this.registro.idCFD; }
            set { this.registro.idCFD = value; }
        }

        public string idCFDGenerado
        {
            get { return this.registro.idCFDGenerado; }
            set { this.registro.idCFDGenerado = value; }
        }

        public string SeriePago
        {
            get { return this.registro.SeriePago; }
            set { this.registro.SeriePago = value; }
        }

        public string FolioPago
        {
            get { return this.registro.FolioPago; }
            set { this.registro.FolioPago = value; }
        }

        public string RFCPago
        {
            get { return this.registro.RFCPago; }
            set { this.registro.RFCPago = value; }
        }

        public string TotalPago
        {
            get { return this.registro.TotalPago; }
            set { this.registro.TotalPago = value; }
        }

        public string Nombre
        {
            get { return this.registro.Nombre; }
            set { this.registro.Nombre = value; }
        }

        /// <summary>
        /// Clears the row back to its initial state so the object can be reused for another row.
        /// </summary>
        public void Inicializar()
        {
            this.registro.Inicializar();
        }

        /// <summary>
        /// Field holder behind the properties; since the properties add no rules, setting a field
        /// here or through its property has the same effect.
        /// </summary>
        public class RegistroDatos
        {
            #region "Variables Miembro"

            public bool Check;
            public string RFC;
            public string ClaveAp;
            public string EstatusAp;
            public string RegimenFiscal;
            public string FechaFactura;
            public string SerieFactura;
            public string FolioFactura;
            public string TotalFactura;
            public string EstatusFactura;
            public string UUID;
            public string UUIDPago;
            public string FormaPago;
            public string MetodoPago;
            public string UsoCFDi;
            public string NoParcialidad;
            public string FechaCP;
            public string SaldoAnterior;
            public string Importe;
            public string SaldoPendiente;
            public string idCFD;
            public string idCFDGenerado;
            public string SeriePago;
            public string FolioPago;
            public string RFCPago;
            public string TotalPago;
            public string Nombre;

            #endregion

            #region "Constructor"

            public RegistroDatos()
            {
                this.Inicializar();
            }

            /// <summary>
            /// Sets every string to "" rather than null, so a freshly reset row never yields null
            /// from its properties, and sets Check to false.
            /// </summary>
            public void Inicializar()
            {
                this.Check = false;
                this.RFC = "";
                this.ClaveAp = "";
                this.EstatusAp = "";
                this.RegimenFiscal = "";
                this.FechaFactura = "";
                this.SerieFactura = "";
                this.FolioFactura = "";
                this.TotalFactura = "";
                this.EstatusFactura = "";
                this.UUID = "";
                this.UUIDPago = "";
                this.FormaPago = "";
                this.MetodoPago = "";
                this.UsoCFDi = "";
                this.NoParcialidad = "";
                this.FechaCP = "";
                this.SaldoAnterior = "";
                this.Importe = "";
                this.SaldoPendiente = "";
                this.idCFD = "";
                this.idCFDGenerado = "";
                this.SeriePago = "";
                this.FolioPago = "";
                this.RFCPago = "";
                this.TotalPago = "";
                this.Nombre = "";
            }
            #endregion
        }

    }
}
