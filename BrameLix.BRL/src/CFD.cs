using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using BrameLix.DAL;
using BrameLix.Reportes;
using Microsoft.Reporting.WinForms;

namespace BrameLix.BRL
{
    /// <summary>
    /// Comprobante Fiscal Digital (factura, nota de crédito o recibo de pago): se registra, sella y
    /// timbra con Insertar, se carga con Consultar, y sus archivos XML y PDF se generan y se envían
    /// por correo.
    /// </summary>
    public class CFD
    {
        #region Tipos
        /// <summary>
        /// Tipo de CFD guardado en cfd.tipo_cfd (int). Factura, FacturaFiscal y CFDI son el mismo
        /// comprobante de ingreso/egreso (1); Pago es la factura de parcialidad de
        /// CFDPagos.GenerarPagoParcial (3) y CFDiPagos el recibo con complemento de pagos (4).
        /// </summary>
        public enum TiposCFD
        {
            /// <summary>
            /// Factura, FacturaFiscal and CFDI share value 1, so a switch cannot use two of them as
            /// separate cases.
            /// </summary>
            Factura = 1,
            FacturaFiscal = 1,
            CFDI = 1,
            Pago = 3,
            CFDiPagos = 4
        }

        /// <summary>
        /// Proveedor de timbrado. TimbreFiscal y Elvovia tienen los números del parámetro "PAC"; los
        /// demás no tienen implementación en CFDTimbre, y con ellos se timbra con el PAC que la
        /// compañía tiene en el parámetro "PAC".
        /// </summary>
        public enum PAC
        {
            TimbreFiscal = 1,
            Elvovia = 2,
            Facturacion_Moderna = 4,
            Sisteco = 5,
            Finkok = 6,
            finkok = 7,
            Intelisis = 8,
            Facturacion_Digital = 9,
            MIZART = 10
        }

        //Estructura de datos usada para registrar la información del CFD
        public class RegistroDatos
        {
            //Información de la tabla cfd
            public string IdCFD;
            public string EsNotaCredito;
            public string IdCompania;
            public string DescCompania;
            public string IdSucursal;
            public string DescSucursal;
            public string IdAsociado;
            public string DescAsociado;
            public TiposCFD? TipoCFD;
            public string IdMoneda;
            public string IdEstatus;
            public string Version;
            public string Serie;
            public string Folio;
            public DateTime Fecha;
            public string CadenaOriginal;
            public string Sello;
            public string NumeroAprobacion;
            public string AnoAprobacion;
            public string TipoCambio;
            public string Descuento;
            public string Moneda;
            public string FormaDePago;
            public string NumeroCertificado;
            public string Certificado;
            public string CondicionesDePago;
            public string SubTotal;
            public string MotivoDescuento;
            public string Total;
            public string MetodoDePago;
            public string TipoDeComprobante;
            public string TipoComprobante33;
            public string EstaCancelado;
            public string CuentaPago;
            public string PagoEnParcialidades;
            public string RefID;
            public string cadena1;
            public string cadena2;
            public string cadena3;
            public string cadena4;
            public string cadena5;
            public string MontoPago;
            public string EstatusCancelado;
            public DateTime? FechaVencimiento;
            public string SaldoPendiente;
            public DateTime? FechaCancelacion;
            public string MotivoCancelacion;
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;
            /* Datos fiscales del comprobante */
            public string LugarExpedicion;
            public string UsoCFDI;
            public string idRegimen;
            public string Exportacion;
            public string Periodicidad;
            public string Meses;
            public string Anio;
            public string FactorIva;
            public string FactorIeps;
            public string Comentarios;
            public string TipoRelacion;
            public string UUIDRelacionados;
            public List<string> UUIDRel;
            /* Documento original de una parcialidad (CFDI 3.2) */
            public string FolioOriginal;
            public string SerieOriginal;
            public string MontoOriginal;
            public DateTime FechaFolioOriginal;
            /* Timbrado y origen */
            public PAC Timbrador;
            public bool EsTimbrePrueba;
            public bool EsDocumentoPago;
            public TiposComprobantes TipoComprobante;
            public TiposTransaccion TipoTransaccion;
            public TiposFacturacion TipoFacturacion;
            public bool esOrigenRemision;
            public List<Remisiones> listaRemisiones;
            /* Nodos del comprobante */
            public CFDEmisor Emisor;
            public CFDReceptor Receptor;
            public CFDDireccionEntrega Entrega;
            public CFDImpuestos Impuestos;
            public CFDTimbre Timbre;
            public CFDPlantillasXSD Complemento;
            public CFDPlantillasXSD ComplementoEmisor;
            public CFDAddenda Addenda;
            public List<CFDConceptos> Conceptos;
            public List<CFDRegimenesFiscales> RegimenesFiscales;
            public List<CFDPagos> Pagos;

            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// Strings become empty, Fecha becomes 1 Jan 1900 ("not set": Insertar then takes the
            /// server date) and every child object and list is replaced with a new empty one.
            /// </summary>
            public void Inicializar()
            {
                IdCFD = ""; EsNotaCredito = ""; IdCompania = ""; DescCompania = ""; IdSucursal = ""; DescSucursal = "";
                IdAsociado = ""; DescAsociado = ""; TipoCFD = null; IdMoneda = ""; IdEstatus = ""; Version = ""; Serie = "";
                Folio = ""; CadenaOriginal = ""; Sello = ""; NumeroAprobacion = ""; AnoAprobacion = ""; TipoCambio = "";
                Descuento = ""; Moneda = ""; FormaDePago = ""; NumeroCertificado = ""; Certificado = ""; CondicionesDePago = "";
                SubTotal = ""; MotivoDescuento = ""; Total = ""; MetodoDePago = ""; TipoDeComprobante = ""; TipoComprobante33 = "";
                EstaCancelado = "0"; CuentaPago = ""; PagoEnParcialidades = ""; RefID = ""; cadena1 = ""; cadena2 = "";
                cadena3 = ""; cadena4 = ""; cadena5 = ""; MontoPago = ""; EstatusCancelado = ""; SaldoPendiente = "";
                MotivoCancelacion = ""; IdUsr = ""; LugarExpedicion = ""; UsoCFDI = ""; idRegimen = ""; Exportacion = "";
                Periodicidad = ""; Meses = ""; Anio = ""; FactorIva = ""; FactorIeps = ""; Comentarios = ""; TipoRelacion = "";
                UUIDRelacionados = ""; FolioOriginal = ""; SerieOriginal = ""; MontoOriginal = "";
                Fecha = new DateTime(1900, 1, 1);
                FechaFolioOriginal = new DateTime(1900, 1, 1);
                FechaVencimiento = null;
                FechaCancelacion = null;
                // Placeholders until Consultar; Insertar writes its own current time to f_r and
                // f_m.
                FR = DateTime.Now;
                FM = DateTime.Now;
                // 0 is no named PAC, so Timbrar uses the company's "PAC" parameter.
                Timbrador = 0;
                EsTimbrePrueba = false;
                EsDocumentoPago = false;
                esOrigenRemision = false;
                listaRemisiones = new List<Remisiones>();
                UUIDRel = new List<string>();
                Emisor = new CFDEmisor();
                Receptor = new CFDReceptor();
                Entrega = new CFDDireccionEntrega();
                Impuestos = new CFDImpuestos();
                Timbre = new CFDTimbre();
                Complemento = new CFDPlantillasXSD();
                ComplementoEmisor = new CFDPlantillasXSD();
                Addenda = new CFDAddenda();
                Conceptos = new List<CFDConceptos>();
                RegimenesFiscales = new List<CFDRegimenesFiscales>();
                Pagos = new List<CFDPagos>();
            }
        }
        #endregion

        #region Propiedades
        /// <summary>
        /// All state lives in this record; CFDSelector fills it through Registro.
        /// </summary>
        private RegistroDatos registro;
        private DAMensajesSistema mensajesSistema;
        /// <summary>
        /// Invariant culture keeps "." as the decimal separator in the XML and in parsing, whatever
        /// the machine's regional settings. 1234.5 with "0.00" is "1234.50".
        /// </summary>
        private static readonly CultureInfo ci = CultureInfo.InvariantCulture;

        public string IdCFD { get { return registro.IdCFD; } set { registro.IdCFD = value; } }
        public string IdCompania { get { return registro.IdCompania; } set { registro.IdCompania = value; } }
        public string IdSucursal { get { return registro.IdSucursal; } }
        public string IdAsociado { get { return registro.IdAsociado; } set { registro.IdAsociado = value; } }
        public string IdMoneda { get { return registro.IdMoneda; } set { registro.IdMoneda = value; } }
        public string IdEstatus { get { return registro.IdEstatus; } set { registro.IdEstatus = value; } }
        public TiposCFD? TipoCFD { get { return registro.TipoCFD; } set { registro.TipoCFD = value; } }
        public string Version { get { return registro.Version; } set { registro.Version = value; } }
        public string Serie { get { return registro.Serie; } }
        public string Folio { get { return registro.Folio; } }
        public string RefID { get { return registro.RefID; } }
        public DateTime Fecha { get { return registro.Fecha; } set { registro.Fecha = value; } }
        public string Sello { get { return registro.Sello; } set { registro.Sello = value; } }
        public string SubTotal { get { return registro.SubTotal; } set { registro.SubTotal = value; } }
        public string Descuento { get { return registro.Descuento; } set { registro.Descuento = value; } }
        public string MotivoDescuento { get { return registro.MotivoDescuento; } set { registro.MotivoDescuento = value; } }
        public string Total { get { return registro.Total; } set { registro.Total = value; } }
        public string SaldoPendiente { get { return registro.SaldoPendiente; } set { registro.SaldoPendiente = value; } }
        public string FormaDePago { get { return registro.FormaDePago; } set { registro.FormaDePago = value; } }
        public string MetodoDePago { get { return registro.MetodoDePago; } set { registro.MetodoDePago = value; } }
        public string CondicionesDePago { get { return registro.CondicionesDePago; } set { registro.CondicionesDePago = value; } }
        public string CuentaPago { get { return registro.CuentaPago; } set { registro.CuentaPago = value; } }
        public string PagoEnParcialiades { get { return registro.PagoEnParcialidades; } set { registro.PagoEnParcialidades = value; } }
        /// <summary>
        /// SAT code when written by a builder ("MXN"); the currency description after Consultar.
        /// </summary>
        public string Moneda { get { return registro.Moneda; } set { registro.Moneda = value; } }
        public string TipoCambio { get { return registro.TipoCambio; } set { registro.TipoCambio = value; } }
        public PAC Timbrador { get { return registro.Timbrador; } set { registro.Timbrador = value; } }
        public bool EsTimbrePrueba { get { return registro.EsTimbrePrueba; } set { registro.EsTimbrePrueba = value; } }
        public string TipoDeComprobante { get { return registro.TipoDeComprobante; } set { registro.TipoDeComprobante = value; } }
        public string TipoComprobante33 { get { return registro.TipoComprobante33; } set { registro.TipoComprobante33 = value; } }
        public TiposComprobantes TipoComprobante { get { return registro.TipoComprobante; } set { registro.TipoComprobante = value; } }
        public TiposTransaccion TipoTransaccion { get { return registro.TipoTransaccion; } set { registro.TipoTransaccion = value; } }
        public TiposFacturacion TipoFacturacion { get { return registro.TipoFacturacion; } set { registro.TipoFacturacion = value; } }
        public string LugarExpedicion { get { return registro.LugarExpedicion; } set { registro.LugarExpedicion = value; } }
        public string UsoCFDI { get { return registro.UsoCFDI; } set { registro.UsoCFDI = value; } }
        public string idRegimen { get { return registro.idRegimen; } set { registro.idRegimen = value; } }
        public List<CFDRegimenesFiscales> RegimenesFiscales { get { return registro.RegimenesFiscales; } set { registro.RegimenesFiscales = value; } }
        public string Exportacion { get { return registro.Exportacion; } set { registro.Exportacion = value; } }
        public string Periodicidad { get { return registro.Periodicidad; } set { registro.Periodicidad = value; } }
        public string Meses { get { return registro.Meses; } set { registro.Meses = value; } }
        public string Anio { get { return registro.Anio; } set { registro.Anio = value; } }
        public string FactorIva { get { return registro.FactorIva; } set { registro.FactorIva = value; } }
        public string FactorIeps { get { return registro.FactorIeps; } set { registro.FactorIeps = value; } }
        public string EsNotaCredito { get { return registro.EsNotaCredito; } set { registro.EsNotaCredito = value; } }
        public string Comentarios { get { return registro.Comentarios; } set { registro.Comentarios = value; } }
        public string TipoRelacion { get { return registro.TipoRelacion; } set { registro.TipoRelacion = value; } }
        public string UUIDRelacionados { get { return registro.UUIDRelacionados; } set { registro.UUIDRelacionados = value; } }
        public List<string> UUIDRel { get { return registro.UUIDRel; } }
        /// <summary>
        /// Set-only: the notes are updated by Insertar and are not part of the comprobante (nor of
        /// its JSON).
        /// </summary>
        public bool esOrigenRemision { set { registro.esOrigenRemision = value; } }
        /// <summary>
        /// Null becomes an empty list, so ActualizarRemisiones can always iterate it.
        /// </summary>
        public List<Remisiones> listaRemisiones { set { registro.listaRemisiones = value ?? new List<Remisiones>(); } }
        public string FolioOriginal { get { return registro.FolioOriginal; } set { registro.FolioOriginal = value; } }
        public string SerieOriginal { get { return registro.SerieOriginal; } set { registro.SerieOriginal = value; } }
        public string MontoOriginal { get { return registro.MontoOriginal; } set { registro.MontoOriginal = value; } }
        public DateTime FechaFolioOriginal { get { return registro.FechaFolioOriginal; } set { registro.FechaFolioOriginal = value; } }
        public CFDEmisor Emisor { get { return registro.Emisor; } }
        public CFDReceptor Receptor { get { return registro.Receptor; } set { registro.Receptor = value; } }
        public CFDDireccionEntrega Entrega { get { return registro.Entrega; } set { registro.Entrega = value; } }
        public CFDImpuestos Impuestos { get { return registro.Impuestos; } }
        public List<CFDConceptos> Conceptos { get { return registro.Conceptos; } }
        public CFDPlantillasXSD Complemento { get { return registro.Complemento; } }
        public List<CFDPagos> Pagos { get { return registro.Pagos; } }
        public CFDTimbre Timbre { get { return registro.Timbre; } }
        public DAMensajesSistema MensajesSistema { get { return mensajesSistema; } }
        public RegistroDatos Registro { get { return registro; } }
        #endregion

        #region Metodos
        public CFD()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Loads one CFD by IdCFD alone (whatever IdCompania holds) with its nodes, as CFDSelector
        /// loads a row: Moneda and FormaDePago hold descriptions. An empty or unknown id returns false
        /// with a message and leaves the defaults.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            int id;
            // A non-numeric or empty IdCFD fails before any query.
            if (!int.TryParse(IdCFD, out id))
            {
                mensajesSistema.RegistrarMensaje("IdCFD debe ser numérico");
                return false;
            }
            try
            {
                DataTable dt = ComandoSQLParametros.CrearDataTable(cnx,
@" select t1.*, t2.razon_social as desc_compania, t3.nombre as desc_sucursal, t4.razon_social as desc_asociado,
        t6.descripcion as desc_moneda, t7.cadena1, t7.cadena2, t7.cadena3, t7.cadena4, t7.cadena5,
        isnull((select sum(monto) from cfd_pagos where id_cfd_generado = t1.id_cfd), 0) as MontoPago,
        (select descripcion from c_formapago where id_formapago = t1.forma_de_pago) as FormaPago
 from      cfd t1
      join companias t2 on t2.id_compania = t1.id_compania
 left join sucursales t3 on t3.id_compania = t1.id_compania and t3.id_sucursal = t1.id_sucursal
 left join asociados t4 on t4.id_asociado = t1.id_asociado
 left join monedas t6 on t6.id_moneda = t1.id_moneda
 left join cfd_datos_extra t7 on t7.id_cfd = t1.id_cfd
 where     t1.id_cfd = @id", "id", id);
                // An unknown id returns before Inicializar, so the object keeps whatever it held
                // before the call.
                if (dt.Rows.Count == 0)
                {
                    mensajesSistema.RegistrarMensaje("No existe el CFD " + IdCFD);
                    return false;
                }
                DataRow dr = dt.Rows[0];
                // Cleared first so that nodes and lists of a previously loaded CFD do not remain.
                registro.Inicializar();
                registro.IdCFD = dr["id_cfd"].ToString();
                registro.EsNotaCredito = dr["es_nota_credito"].ToString();
                registro.IdCompania = dr["id_compania"].ToString();
                registro.DescCompania = dr["desc_compania"].ToString();
                registro.IdSucursal = dr["id_sucursal"].ToString();
                registro.DescSucursal = dr["desc_sucursal"].ToString();
                registro.IdAsociado = dr["id_asociado"].ToString();
                registro.DescAsociado = dr["desc_asociado"].ToString();
                registro.TipoCFD = (TiposCFD)Convert.ToInt32(dr["tipo_cfd"]);
                registro.IdMoneda = dr["id_moneda"].ToString();
                registro.Version = dr["version"].ToString();
                registro.Serie = dr["serie"].ToString();
                registro.Folio = dr["folio"].ToString();
                registro.Fecha = Convert.ToDateTime(dr["fecha"]);
                registro.CadenaOriginal = dr["cadena_original"].ToString();
                registro.Sello = dr["sello"].ToString();
                registro.NumeroAprobacion = dr["numero_aprobacion"].ToString();
                registro.AnoAprobacion = dr["ano_aprobacion"].ToString();
                registro.NumeroCertificado = dr["numero_certificado"].ToString();
                registro.Certificado = dr["certificado"].ToString();
                registro.TipoCambio = dr["tipo_cambio"].ToString();
                registro.Descuento = dr["descuento"].ToString();
                registro.Moneda = dr["desc_moneda"].ToString();
                registro.FormaDePago = dr["FormaPago"].ToString();
                registro.CondicionesDePago = dr["condiciones_de_pago"].ToString();
                registro.SubTotal = dr["sub_total"].ToString();
                registro.MotivoDescuento = dr["motivo_descuento"].ToString();
                registro.Total = dr["total"].ToString();
                registro.MetodoDePago = dr["metodo_de_pago"].ToString();
                registro.TipoDeComprobante = dr["tipo_de_comprobante"].ToString();
                // TipoComprobante33 mirrors the stored letter after a load.
                registro.TipoComprobante33 = registro.TipoDeComprobante;
                registro.EstaCancelado = dr["esta_cancelado"].ToString();
                registro.CuentaPago = dr["numero_cuenta"].ToString();
                // The column may come back as the text of a bit ("True") or of a number ("1");
                // both map to "1".
                registro.PagoEnParcialidades = dr["pago_en_parcialidades"].ToString() == "True" || dr["pago_en_parcialidades"].ToString() == "1" ? "1" : "0";
                registro.RefID = dr["timbre_id"].ToString();
                registro.cadena1 = dr["cadena1"].ToString();
                registro.cadena2 = dr["cadena2"].ToString();
                registro.cadena3 = dr["cadena3"].ToString();
                registro.cadena4 = dr["cadena4"].ToString();
                registro.cadena5 = dr["cadena5"].ToString();
                registro.MontoPago = dr["MontoPago"].ToString();
                registro.EstatusCancelado = dr["estatus_cancelacion"].ToString();
                registro.FechaVencimiento = dr["fecha_vencimiento"] == DBNull.Value ? null : (DateTime?)Convert.ToDateTime(dr["fecha_vencimiento"]);
                registro.SaldoPendiente = dr["saldo_pendiente"].ToString();
                registro.FechaCancelacion = dr["fecha_cancelacion"] == DBNull.Value ? null : (DateTime?)Convert.ToDateTime(dr["fecha_cancelacion"]);
                registro.MotivoCancelacion = dr["motivo_cancelacion"].ToString();
                registro.UUIDRelacionados = dr["uuid_relacionado"].ToString();
                registro.UsoCFDI = dr["id_UsoCFDI"].ToString();
                registro.idRegimen = dr["regimen_fiscal"].ToString();
                registro.Exportacion = dr["Exportacion"].ToString();
                registro.Periodicidad = dr["Periodicidad"].ToString();
                registro.Meses = dr["Meses"].ToString();
                registro.Anio = dr["Anio"].ToString();
                registro.TipoRelacion = dr["tipo_relacion"].ToString();
                registro.Comentarios = dr["comentarios"].ToString();
                registro.IdUsr = dr["id_usr"].ToString();
                registro.FR = Convert.ToDateTime(dr["f_r"]);
                registro.FM = Convert.ToDateTime(dr["f_m"]);

                // Each node gets the id before its own Consultar, as in CFDSelector.
                registro.Emisor.IdCFD = IdCFD;
                registro.Emisor.Consultar(cnx);
                registro.Receptor.IdCFD = IdCFD;
                registro.Receptor.Consultar(cnx);
                registro.Entrega.IdCFD = IdCFD;
                registro.Entrega.Consultar(cnx);
                registro.Impuestos.IdCFD = IdCFD;
                registro.Impuestos.Consultar(cnx);
                registro.Timbre.IdCFD = IdCFD;
                registro.Timbre.Consultar(cnx);
                registro.Complemento.IdCFD = IdCFD;
                registro.Complemento.ConsultarComplemento(cnx);
                registro.ComplementoEmisor.IdCFD = IdCFD;
                registro.ComplementoEmisor.ConsultarComplementoEmisor(cnx);
                registro.Addenda.IdCFD = IdCFD;
                registro.Addenda.Consultar(cnx);
                registro.Conceptos = new CFDConceptosSelector().ObtenerLista(cnx, IdCFD);
                registro.RegimenesFiscales = new CFDRegimenesFiscalesSelector().ObtenerLista(cnx, IdCFD);
                // The place of issue is stored since CFDI 3.3; older rows take the issuer's postal code.
                registro.LugarExpedicion = dr["lugar_expedicion"].ToString();
                if (registro.LugarExpedicion == "")
                    registro.LugarExpedicion = Emisor.CodigoPostalExpedicion != "" ? Emisor.CodigoPostalExpedicion : Emisor.CodigoPostal;
                return true;
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Fills Emisor from the company and, when idSucursal is given, the place of issue from the
        /// branch (pattern of Remisiones.PrepararDatosEmisorPorId). esDocumentoPago marks a payment
        /// document: Insertar then counts its folios apart from the invoices' folios. Throws with the
        /// last message when a lookup fails.
        /// </summary>
        public void PrepararDatosEmisorPorId(DAConexion cnx, string idCompania, string idSucursal, bool esDocumentoPago)
        {
            mensajesSistema.Inicializar();
            registro.IdCompania = idCompania;
            // Null is stored as "", which is the "no branch" value tested below and by Entero.
            registro.IdSucursal = idSucursal ?? "";
            registro.EsDocumentoPago = esDocumentoPago;

            Companias compania = new Companias();
            compania.IdCompania = idCompania;
            if (!compania.Consultar(cnx))
            {
                mensajesSistema.AdicionarMensajes(compania.MensajesSistema);
                throw new Exception(mensajesSistema.UltimoMensaje());
            }
            Emisor.RFC = compania.RFC;
            Emisor.Nombre = compania.RazonSocial;
            Emisor.Calle = compania.Calle;
            Emisor.NumeroExterior = compania.NumeroExterior;
            Emisor.NumeroInterior = compania.NumeroInterior;
            Emisor.Colonia = compania.Colonia;
            Emisor.Localidad = compania.Localidad;
            Emisor.Referencia = compania.Referencia;
            Emisor.Municipio = compania.Municipio;
            Emisor.Estado = compania.Estado;
            Emisor.Pais = compania.Pais;
            Emisor.CodigoPostal = compania.CodigoPostal;
            // Cleared so that without a branch LugarExpedicion falls back to the company postal
            // code.
            Emisor.CodigoPostalExpedicion = "";
            registro.Serie = compania.Serie;
            registro.NumeroCertificado = compania.NumeroCertificado;
            registro.NumeroAprobacion = compania.NumeroAprobacion;
            registro.AnoAprobacion = compania.AnoAprobacion;

            if (registro.IdSucursal != "")
            {
                Sucursales sucursal = new Sucursales();
                sucursal.IdCompania = idCompania;
                sucursal.IdSucursal = registro.IdSucursal;
                if (!sucursal.Consultar(cnx))
                {
                    mensajesSistema.AdicionarMensajes(sucursal.MensajesSistema);
                    throw new Exception(mensajesSistema.UltimoMensaje());
                }
                Emisor.CalleExpedicion = sucursal.Calle;
                Emisor.NumeroExteriorExpedicion = sucursal.NumeroExterior;
                Emisor.NumeroInteriorExpedicion = sucursal.NumeroInterior;
                Emisor.ColoniaExpedicion = sucursal.Colonia;
                Emisor.LocalidadExpedicion = sucursal.Localidad;
                Emisor.ReferenciaExpedicion = sucursal.Referencia;
                Emisor.MunicipioExpedicion = sucursal.Municipio;
                Emisor.EstadoExpedicion = sucursal.Estado;
                Emisor.PaisExpedicion = sucursal.Pais;
                Emisor.CodigoPostalExpedicion = sucursal.CodigoPostal;
                // A branch with its own series and certificate issues with them.
                if (DAUtileriasSIS.ObjectToString(sucursal.Serie).Trim() != "")
                    registro.Serie = sucursal.Serie;
                if (DAUtileriasSIS.ObjectToString(sucursal.NumeroCertificado).Trim() != "")
                    registro.NumeroCertificado = sucursal.NumeroCertificado;
            }
        }

        /// <summary>
        /// Same as the overload above, without a branch.
        /// </summary>
        public void PrepararDatosEmisorPorId(DAConexion cnx, string idCompania, bool esDocumentoPago)
        {
            PrepararDatosEmisorPorId(cnx, idCompania, "", esDocumentoPago);
        }

        /// <summary>
        /// Fills Receptor from the associate and its address idDireccion (RFC, name, regime, CFDI use),
        /// and Entrega from idDireccionEntrega. Throws when the associate cannot be loaded.
        /// </summary>
        public void PrepararDatosReceptorPorId(DAConexion cnx, string idAsociado, string idDireccion, string idDireccionEntrega)
        {
            mensajesSistema.Inicializar();
            registro.IdAsociado = idAsociado;
            Asociados asociado = new Asociados();
            asociado.IdAsociado = idAsociado;
            if (!asociado.Consultar(cnx))
            {
                mensajesSistema.AdicionarMensajes(asociado.MensajesSistema);
                throw new Exception(mensajesSistema.UltimoMensaje());
            }
            AsociadosDirecciones direccion = new AsociadosDirecciones();
            direccion.IdAsociado = idAsociado;
            direccion.IdDireccion = idDireccion;
            direccion.Consultar(cnx);
            Receptor.RFC = asociado.RFC;
            Receptor.Nombre = asociado.RazonSocial;
            Receptor.RegimenFiscal = asociado.RegimenFiscal;
            Receptor.UsoCFDI = asociado.UsoCFDi;
            Receptor.Calle = direccion.Calle;
            Receptor.NumeroExterior = direccion.NumeroExterior;
            Receptor.NumeroInterior = direccion.NumeroInterior;
            Receptor.Colonia = direccion.Colonia;
            Receptor.Localidad = direccion.Localidad;
            Receptor.Referencia = direccion.Referencia;
            Receptor.Municipio = direccion.Municipio;
            Receptor.Estado = direccion.Estado;
            Receptor.Pais = direccion.Pais;
            Receptor.CodigoPostal = direccion.CodigoPostal;
            Receptor.ResidenciaFiscal = direccion.ResidenciaFiscal;
            Receptor.NumRegTrib = direccion.NumRegTrib;

            // Delivery goes to idDireccionEntrega; an empty id means the billing address.
            if (DAUtileriasSIS.ObjectToString(idDireccionEntrega) != "")
            {
                direccion = new AsociadosDirecciones();
                direccion.IdAsociado = idAsociado;
                direccion.IdDireccion = idDireccionEntrega;
                direccion.Consultar(cnx);
            }
            // Entrega is always filled, so its Calle is set and InsertarRegistros also saves an
            // Entrega row, unless the address has an empty street.
            Entrega.Calle = direccion.Calle;
            Entrega.NumeroExterior = direccion.NumeroExterior;
            Entrega.NumeroInterior = direccion.NumeroInterior;
            Entrega.Colonia = direccion.Colonia;
            Entrega.Localidad = direccion.Localidad;
            Entrega.Referencia = direccion.Referencia;
            Entrega.Municipio = direccion.Municipio;
            Entrega.Estado = direccion.Estado;
            Entrega.Pais = direccion.Pais;
            Entrega.CodigoPostal = direccion.CodigoPostal;
        }

        /// <summary>
        /// Validates, builds the CFDI XML, seals its original string with the company's (or branch's)
        /// KEY, writes cfd, cfd_datos_extra, every node and the XML in CFD_archivos, and stamps it when
        /// timbrar is true, all in one transaction. esPago also saves Pagos (one cfd_pagos row per
        /// related document); esSustitucion goes to the PAC. False leaves the messages and rolls back.
        /// </summary>
        public bool Insertar(DAConexion cnx, bool timbrar, bool esPago, bool esSustitucion)
        {
            bool hayTransaccion = false;
            mensajesSistema.Inicializar();

            // Nothing is built nor written while a rule fails.
            if (!Validar(cnx))
            {
                return false;
            }
            try
            {
                // Commit and rollback happen only when this call opened the transaction. A
                // transaction the caller already holds is left for the caller to finish.
                hayTransaccion = cnx.BeginTransaction();

                // Runs inside the transaction because it reads the next id and the next folio from
                // cfd.
                CompletarDatos(cnx);
                XmlDocument xmlCFDi = ObtenerXMLCFDi();
                // The string is read from the document as it stands now. Any attribute or node
                // added to xmlCFDi after this line, other than the Addenda, would be in the XML
                // but not in the seal.
                registro.CadenaOriginal = ObtenerCadenaOriginal(xmlCFDi.DocumentElement);
                // DAKey already holds the KEY of the company or branch (CompletarDatos).
                registro.Sello = DACriptografia.SellarCadenaConMD5(registro.CadenaOriginal, DACriptografia.MetodoHash.SHA1);
                // Set after the string is taken; the string skips Sello either way.
                xmlCFDi.DocumentElement.SetAttribute("Sello", registro.Sello);

                // The cfd row and its nodes must exist before stamping: Timbrar updates that row
                // and saves the stamp under the same id.
                InsertarRegistros(cnx, xmlCFDi, esPago);

                if (timbrar)
                {
                    Timbrar(cnx, xmlCFDi, esSustitucion);
                }
                // Delivery notes are marked only after stamping (when requested) succeeded. A
                // failure up to here leaves them untouched by the rollback.
                if (registro.esOrigenRemision)
                {
                    ActualizarRemisiones(cnx);
                }
                if (hayTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception ex)
            {
                // The record keeps what CompletarDatos filled in, such as IdCFD, Folio, Fecha and
                // RefID. A second Insertar on the same object reuses them, since each is only
                // assigned while empty or non-numeric.
                if (hayTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Stores the stamped XML (the stored XML plus the TimbreFiscalDigital node of Timbre when it
        /// lacks one) and the PDF (the branch's or company's invoice layout rendered with
        /// InicializadorRDS.ListaRDS_CFD) in CFD_archivos. ruta: when it names an existing folder
        /// both files are also written there; otherwise (e.g. "") they are only stored. Throws when
        /// the files cannot be produced.
        /// </summary>
        public void GenerarArchivosXMLPDF(DAConexion cnx, string ruta)
        {
            int id;
            // Serie, Folio, Emisor, Sello and Timbre come from this object, not from the database.
            // The object must be loaded with Consultar or have just been inserted.
            if (!int.TryParse(IdCFD, out id) || !DAUtileriasSQL.ExisteRegistro(cnx, "cfd", "id_cfd = " + id))
                throw new Exception("No existe el CFD " + IdCFD);

            CFDArchivos archivos = new CFDArchivos();
            archivos.IdCFD = IdCFD;
            archivos.Consultar(cnx);
            if (archivos.ArchivoXML == null)
                throw new Exception("No existe el XML del CFD " + IdCFD);

            XmlDocument xmlCFDi = new XmlDocument();
            // A leading U+FEFF left by the UTF-8 bytes is stripped so the text starts with the XML
            // declaration.
            xmlCFDi.LoadXml(Encoding.UTF8.GetString(archivos.ArchivoXML).TrimStart('\uFEFF'));
            // Unstamped CFDs (empty Timbre.UUID) and XML that already has a stamp pass through
            // unchanged.
            AgregarTimbre(xmlCFDi);

            byte[] formato = ObtenerFormatoFactura(cnx);
            // Checked before anything is rendered or saved.
            if (formato == null)
                throw new Exception("No existe el formato de factura (RDLC) de la compañía o sucursal");
            LocalReport reporte = new LocalReport();
            reporte.DisplayName = Serie + Folio;
            reporte.LoadReportDefinition(new MemoryStream(formato));
            foreach (ReportDataSource rds in InicializadorRDS.ListaRDS_CFD(cnx, id))
                reporte.DataSources.Add(rds);

            archivos.ArchivoXML = Encoding.UTF8.GetBytes(xmlCFDi.OuterXml);
            archivos.ArchivoPDF = reporte.Render("PDF");
            if (!archivos.Modificar(cnx))
                throw new Exception("No se pudieron guardar los archivos del CFD" + Environment.NewLine + archivos.MensajesSistema.ObtenerStringMensajes());

            // Files are written only into an existing folder, named as in NombreArchivo. Otherwise
            // they are only stored in CFD_archivos.
            if (!string.IsNullOrEmpty(ruta) && Directory.Exists(ruta))
            {
                File.WriteAllBytes(Path.Combine(ruta, NombreArchivo() + ".xml"), archivos.ArchivoXML);
                File.WriteAllBytes(Path.Combine(ruta, NombreArchivo() + ".pdf"), archivos.ArchivoPDF);
            }
        }

        /// <summary>
        /// Mails the XML and PDF stored in CFD_archivos to the associate's addresses through DAEMail,
        /// with the company's mail parameters and the company's (or branch's) body text. Throws on any
        /// failure.
        /// </summary>
        public void EnviarEmail(DAConexion cnx)
        {
            if (!DAUtileriasSIS.ExisteConfiguracionCorreo(cnx, IdCompania, IdSucursal))
                throw new Exception("No existe la configuración de correo para enviar el CFD");

            List<string> correos = new List<string>();
            // Only valid addresses are used, once each. The duplicate check compares exact
            // strings.
            foreach (AsociadosDirecciones d in new AsociadosDireccionesSelector().ObtenerLista(cnx, IdAsociado))
                if (DAUtileriasSIS.DireccionEMailEsValida(d.EMail) && !correos.Contains(d.EMail))
                    correos.Add(d.EMail);
            if (correos.Count == 0)
                throw new Exception("El correo no fue enviado porque no se encontraron direcciones de correo válidas");

            CFDArchivos archivos = new CFDArchivos();
            archivos.IdCFD = IdCFD;
            archivos.Consultar(cnx);
            if (archivos.ArchivoXML == null || archivos.ArchivoPDF == null)
                throw new Exception("No existen los archivos XML y PDF del CFD " + IdCFD);

            // The branch's body text, or the company's when the branch has none.
            DataTable dt = ComandoSQLParametros.CrearDataTable(cnx,
                " select t1.cuerpo_email_envio_facturas, t2.cuerpo_email_envio_facturas from companias t1" +
                " left join sucursales t2 on t2.id_compania = t1.id_compania and t2.id_sucursal = @s where t1.id_compania = @c",
                "c", int.Parse(IdCompania), "s", Entero(IdSucursal));
            // Column 1 is the branch text, column 0 the company text. A blank branch text falls
            // back to the company's; no company row gives an empty body.
            string cuerpo = dt.Rows.Count == 0 ? "" : dt.Rows[0][1].ToString().Trim() != "" ? dt.Rows[0][1].ToString() : dt.Rows[0][0].ToString();

            // A new folder per send lets the attachments carry NombreArchivo names without
            // clashing with another send.
            string carpeta = Path.Combine(Path.GetTempPath(), "cfd" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(carpeta);
            try
            {
                string xml = Path.Combine(carpeta, NombreArchivo() + ".xml"), pdf = Path.Combine(carpeta, NombreArchivo() + ".pdf");
                File.WriteAllBytes(xml, archivos.ArchivoXML);
                File.WriteAllBytes(pdf, archivos.ArchivoPDF);
                string remitente = DAUtileriasSQL.ObtenerParametro(cnx, IdCompania, IdSucursal, "EMailDireccionRemitente");
                new DAEMail().EnviarEMailSMTP(
                    DAUtileriasSQL.ObtenerParametro(cnx, IdCompania, IdSucursal, "EMailServidorSMTP"),
                    int.Parse(DAUtileriasSQL.ObtenerParametro(cnx, IdCompania, IdSucursal, "UsarSSL")),
                    int.Parse(DAUtileriasSQL.ObtenerParametro(cnx, IdCompania, IdSucursal, "EMailNumeroPuerto")),
                    remitente,
                    DAUtileriasSQL.ObtenerParametro(cnx, IdCompania, IdSucursal, "EMailClaveAcceso"),
                    "Comprobante Fiscal Digital " + Serie + Folio + " de " + Emisor.Nombre,
                    cuerpo, remitente, correos.ToArray(), null, null, new string[] { xml, pdf });
            }
            finally
            {
                // Removes the folder and both attachments even when sending throws.
                Directory.Delete(carpeta, true);
            }
        }

        /// <summary>
        /// Collects every failing rule before anything is built. Payment receipts ("P") need no
        /// payment form or method.
        /// </summary>
        private bool Validar(DAConexion cnx)
        {
            bool esError = false;
            // Each failing rule adds its message and validation goes on, so the caller sees every
            // problem at once.
            Action<string> error = m => { mensajesSistema.RegistrarMensaje(m); esError = true; };
            decimal d;

            if (DAUtileriasSIS.ObjectToString(Emisor.RFC).Trim() == "")
                error("Debe especificar el RFC del Emisor");
            if (DAUtileriasSIS.ObjectToString(Receptor.RFC).Trim() == "")
                error("Debe especificar el RFC del Receptor");
            else if (!DAUtileriasSIS.RFCEsValido(Receptor.RFC))
                error("El formato del RFC del Receptor no es válido: " + Receptor.RFC);
            else if (Receptor.RFC == Emisor.RFC)
                error("No se puede Facturar." + Environment.NewLine + "El RFC del Emisor debe ser diferente del RFC Receptor");
            // A non-numeric id and an id with no row both end in the same message. For example, an
            // empty IdCompania reports that it does not exist.
            try
            {
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "companias", "id_compania = " + int.Parse(IdCompania)))
                    throw new Exception();
            }
            catch
            {
                error("IdCompania no existe en la tabla de Compañías: " + IdCompania);
            }
            try
            {
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "asociados", "id_asociado = " + int.Parse(IdAsociado)))
                    throw new Exception();
            }
            catch
            {
                error("IdAsociado no existe en la tabla de Asociados: " + IdAsociado);
            }
            try
            {
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "monedas", "id_moneda = " + int.Parse(IdMoneda)))
                    throw new Exception();
            }
            catch
            {
                error("IdMoneda no existe en la tabla de Monedas: " + IdMoneda);
            }
            if (DAUtileriasSIS.ObjectToString(Version).Trim() == "")
                error("Debe especificar la Versión del CFD");
            // An empty, non-numeric or negative SubTotal fails. "1,000.50" parses under the
            // invariant culture.
            if (!decimal.TryParse(SubTotal, NumberStyles.Number, ci, out d) || d < 0)
                error("El Sub Total debe ser numérico, mayor o igual que cero");
            if (!decimal.TryParse(Total, NumberStyles.Number, ci, out d) || d < 0)
                error("El Total debe ser numérico, mayor o igual que cero");
            // Applies to payment receipts too.
            if (Conceptos.Count == 0)
                error("Debe especificar al menos un Concepto");
            if (ObtenerTipoDeComprobante() != "P")
            {
                if (DAUtileriasSIS.ObjectToString(FormaDePago).Trim() == "")
                    error("Debe especificar la Forma de Pago");
                // "-1" counts as no method chosen.
                if (DAUtileriasSIS.ObjectToString(MetodoDePago).Trim() == "" || MetodoDePago.Trim() == "-1")
                    error("Debe especificar el Metodo de Pago");
            }
            return !esError;
        }

        /// <summary>
        /// Fills what callers never set: id, server date, series and next folio, stamp reference,
        /// pending balance, export code, comprobante type, currency code, place of issue, and the
        /// certificate and KEY (of the branch when it has its own, else of the company) into DAKey.
        /// </summary>
        private void CompletarDatos(DAConexion cnx)
        {
            int n;
            if (!int.TryParse(IdCFD, out n))
                registro.IdCFD = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_cfd", "cfd").ToString();
            // 1 Jan 1900 is the "not set" date from Inicializar.
            if (Fecha == new DateTime(1900, 1, 1))
                registro.Fecha = DAUtileriasSQL.ObtenerFechaServidor(cnx);
            // Drops the sub-second part so the stored fecha equals the XML Fecha, which is written
            // to whole seconds. For example, 10:15:30.75 loses 7,500,000 ticks and becomes
            // 10:15:30.
            registro.Fecha = registro.Fecha.AddTicks(-(registro.Fecha.Ticks % TimeSpan.TicksPerSecond));
            // From here on TipoDeComprobante holds the single letter, e.g. "ingreso" becomes "I".
            // ActualizarRemisiones compares against that letter.
            registro.TipoDeComprobante = ObtenerTipoDeComprobante();
            if (registro.TipoComprobante33 == "")
                registro.TipoComprobante33 = registro.TipoDeComprobante;
            if (registro.TipoCFD == null)
                registro.TipoCFD = registro.TipoDeComprobante == "P" ? TiposCFD.CFDiPagos : TiposCFD.Factura;
            if (registro.EsNotaCredito == "")
                registro.EsNotaCredito = registro.TipoDeComprobante == "E" ? "1" : registro.TipoDeComprobante == "P" ? "2" : "0";
            // Normalized to two decimals: "1500" becomes "1500.00".
            registro.Total = Numero(Total, "0.00");
            if (registro.SaldoPendiente == "")
                registro.SaldoPendiente = registro.TipoDeComprobante == "P" ? "0" : registro.Total;
            if (registro.Exportacion == "")
                registro.Exportacion = "01";
            if (registro.RefID == "")
                registro.RefID = Guid.NewGuid().ToString("N").ToUpper();
            if (registro.Moneda == "")
            {
                // Maps IdMoneda to the SAT currency code through c_Moneda.ID. With no match Moneda
                // stays "", and the required Moneda attribute is written empty.
                DataTable moneda = ComandoSQLParametros.CrearDataTable(cnx, " select id_Moneda from c_Moneda where ID = @m", "m", int.Parse(IdMoneda));
                registro.Moneda = moneda.Rows.Count > 0 ? moneda.Rows[0][0].ToString() : "";
            }
            if (registro.LugarExpedicion == "")
                registro.LugarExpedicion = Emisor.CodigoPostalExpedicion != "" ? Emisor.CodigoPostalExpedicion : Emisor.CodigoPostal;
            if (registro.UsoCFDI == "")
                registro.UsoCFDI = Receptor.UsoCFDI;
            // The receptor row stores the same UsoCFDI that goes into the XML.
            Receptor.UsoCFDI = registro.UsoCFDI;
            if (registro.idRegimen == "")
                registro.idRegimen = Emisor.RegimenFiscal;

            // The branch's series, certificate number, password and files are used only when its
            // sucursales_archivos row holds a KEY. Otherwise all of them come from the company.
            bool deSucursal = IdSucursal != "" && DAUtileriasSQL.ExisteRegistro(cnx, "sucursales_archivos",
                "id_compania = " + int.Parse(IdCompania) + " and id_sucursal = " + int.Parse(IdSucursal) + " and archivo_KEY is not null");
            string condicion = "id_compania = " + int.Parse(IdCompania) + (deSucursal ? " and id_sucursal = " + int.Parse(IdSucursal) : "");
            DataTable dt = ComandoSQLParametros.CrearDataTable(cnx, " select serie, numero_certificado, password_KEY from " + (deSucursal ? "sucursales" : "companias") +
                " where id_compania = @c" + (deSucursal ? " and id_sucursal = @s" : ""), "c", int.Parse(IdCompania), "s", Entero(IdSucursal));
            if (dt.Rows.Count > 0)
            {
                // Serie and NumeroCertificado already set, e.g. by PrepararDatosEmisorPorId, are
                // kept.
                if (registro.Serie == "")
                    registro.Serie = dt.Rows[0]["serie"].ToString();
                if (registro.NumeroCertificado == "")
                    registro.NumeroCertificado = dt.Rows[0]["numero_certificado"].ToString();
                // The KEY password and file go into DAKey.Key, which the sealing in Insertar
                // reads; both must be set before Insertar seals.
                DAKey.Key.PasswordKey = dt.Rows[0]["password_KEY"].ToString();
            }
            // Must stay after the series lookup above: a caller-given numeric Folio is kept as is,
            // and otherwise the folio depends on the final Serie.
            if (!int.TryParse(Folio, out n))
            {
                DataTable folio = ComandoSQLParametros.CrearDataTable(cnx,
                    " select max(folio) from cfd where id_compania = @compania and isnull(serie, '') = @serie and (case when tipo_de_comprobante = 'P' then 1 else 0 end) = @pago",
                    "compania", int.Parse(IdCompania), "serie", registro.Serie, "pago", registro.EsDocumentoPago ? 1 : 0);
                // Next folio is the highest stored folio for the same company, series and kind
                // (payment receipt or not), plus one. A max of 41 gives "42"; no rows gives "1".
                // This runs inside Insertar's transaction and after the series is settled, because
                // the count is per series.
                registro.Folio = folio.Rows[0][0] == DBNull.Value ? "1" : (Convert.ToInt64(folio.Rows[0][0]) + 1).ToString();
            }
            string tabla = deSucursal ? "sucursales_archivos" : "companias_archivos";
            // ObtenerArchivo yields a file path; the file is deleted after reading, even when
            // reading fails.
            DAKey.Key.FileKey = ObtenerBytesArchivo(cnx, tabla, "archivo_KEY", condicion);
            string cer = DAUtileriasSQL.ObtenerArchivo(cnx, tabla, "archivo_CER", condicion);
            try
            {
                registro.Certificado = DACriptografia.ObtenerCadenaCertificado(cer);
            }
            finally
            {
                // Deleted even when the certificate cannot be read.
                File.Delete(cer);
            }
        }

        /// <summary>
        /// "I" income, "E" credit note, "P" payment: the caller's value (first letter, so "ingreso"
        /// gives "I") or, when empty, the one implied by TipoCFD and EsNotaCredito.
        /// </summary>
        private string ObtenerTipoDeComprobante()
        {
            string tipo = DAUtileriasSIS.ObjectToString(TipoDeComprobante).Trim();
            if (tipo != "")
                return tipo.Substring(0, 1).ToUpper();
            if (TipoCFD == TiposCFD.CFDiPagos || EsNotaCredito == "2")
                return "P";
            return EsNotaCredito == "1" || TipoComprobante == TiposComprobantes.NotaCredito ? "E" : "I";
        }

        /// <summary>
        /// Builds the cfdi:Comprobante of Version ("4.0" builds the CFDI 4.0 nodes, any other version
        /// the 3.3 layout). The attributes are written in the order of the original string, which
        /// ObtenerCadenaOriginal then reads in document order. Sello stays empty until sealed.
        /// </summary>
        private XmlDocument ObtenerXMLCFDi()
        {
            // Only a Version starting with "4" produces the 4.0 nodes (Exportacion,
            // InformacionGlobal, DomicilioFiscalReceptor, ObjetoImp, ACuentaTerceros).
            bool v4 = Version.StartsWith("4");
            bool esPagoP = registro.TipoDeComprobante == "P";
            string ns = v4 ? "http://www.sat.gob.mx/cfd/4" : "http://www.sat.gob.mx/cfd/3";
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("cfdi", "Comprobante", ns);
            doc.AppendChild(root);
            root.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            // Version "4.0" gives ".../cfd/4/cfdv40.xsd"; "3.3" gives ".../cfd/3/cfdv33.xsd".
            EsquemaXSI(root, ns + " http://www.sat.gob.mx/sitio_internet/cfd/" + (v4 ? "4" : "3") + "/cfdv" + Version.Replace(".", "") + ".xsd");

            Atributo(root, "Version", Version);
            Atributo(root, "Serie", Serie, true);
            Atributo(root, "Folio", Folio, true);
            Atributo(root, "Fecha", Fecha.ToString("yyyy-MM-ddTHH:mm:ss", ci));
            // Sello is created empty here so that it keeps its place among the attributes.
            // Insertar later sets its value in place. It and Certificado use SetAttribute
            // directly, so they skip the whitespace folding of Atributo.
            root.SetAttribute("Sello", "");
            if (!esPagoP)
                Atributo(root, "FormaPago", FormaDePago, true);
            Atributo(root, "NoCertificado", registro.NumeroCertificado);
            root.SetAttribute("Certificado", registro.Certificado);
            if (!esPagoP)
                Atributo(root, "CondicionesDePago", CondicionesDePago, true);
            // A payment receipt ("P") writes SubTotal and Total as "0" and leaves out FormaPago,
            // CondicionesDePago, Descuento, TipoCambio and MetodoPago.
            Atributo(root, "SubTotal", esPagoP ? "0" : Numero(SubTotal, "0.00"));
            if (!esPagoP && Valor(Descuento) > 0)
                Atributo(root, "Descuento", Numero(Descuento, "0.00"));
            Atributo(root, "Moneda", Moneda);
            // TipoCambio is written only for a currency other than MXN or XXX and only when
            // positive. "17.2500" is written as "17.25".
            if (!esPagoP && Moneda != "MXN" && Moneda != "XXX" && Valor(TipoCambio) > 0)
                Atributo(root, "TipoCambio", Numero(TipoCambio, "0.######"));
            // Total was already formatted to "0.00" by CompletarDatos.
            Atributo(root, "Total", esPagoP ? "0" : Total);
            Atributo(root, "TipoDeComprobante", registro.TipoDeComprobante);
            if (v4)
                Atributo(root, "Exportacion", Exportacion);
            if (!esPagoP)
                Atributo(root, "MetodoPago", MetodoDePago, true);
            Atributo(root, "LugarExpedicion", LugarExpedicion);

            if (v4 && Periodicidad != "")
            {
                XmlElement global = Nodo(root, "InformacionGlobal");
                Atributo(global, "Periodicidad", Periodicidad);
                Atributo(global, "Meses", Meses);
                // The attribute name is "Año", with the tilde.
                Atributo(global, "Año", Anio);
            }
            // A single UUIDRelacionados is moved into UUIDRel here. Because this runs before
            // InsertarRegistros, that UUID is also saved as a cfd_uuid row.
            if (UUIDRel.Count == 0 && UUIDRelacionados != "")
                UUIDRel.Add(UUIDRelacionados);
            if (UUIDRel.Count > 0)
            {
                XmlElement relacionados = Nodo(root, "CfdiRelacionados");
                Atributo(relacionados, "TipoRelacion", TipoRelacion);
                foreach (string uuid in UUIDRel)
                    Atributo(Nodo(relacionados, "CfdiRelacionado"), "UUID", uuid);
            }

            XmlElement emisor = Nodo(root, "Emisor");
            Atributo(emisor, "Rfc", Emisor.RFC);
            Atributo(emisor, "Nombre", Emisor.Nombre);
            Atributo(emisor, "RegimenFiscal", idRegimen);

            XmlElement receptor = Nodo(root, "Receptor");
            Atributo(receptor, "Rfc", Receptor.RFC);
            Atributo(receptor, "Nombre", Receptor.Nombre);
            if (v4)
                Atributo(receptor, "DomicilioFiscalReceptor", Receptor.CodigoPostal);
            Atributo(receptor, "ResidenciaFiscal", Receptor.ResidenciaFiscal, true);
            Atributo(receptor, "NumRegIdTrib", Receptor.NumRegTrib, true);
            if (v4)
                Atributo(receptor, "RegimenFiscalReceptor", Receptor.RegimenFiscal);
            Atributo(receptor, "UsoCFDI", UsoCFDI);

            // Concept taxes, summed by tax, factor and rate for the comprobante's Impuestos node.
            List<string[]> impuestos = new List<string[]>();
            XmlElement conceptos = Nodo(root, "Conceptos");
            foreach (CFDConceptos c in Conceptos)
            {
                XmlElement concepto = Nodo(conceptos, "Concepto");
                Atributo(concepto, "ClaveProdServ", DAUtileriasSIS.ObjectToString(c.idClaveProdServ) != "" ? c.idClaveProdServ : c.ClaveProdServ);
                Atributo(concepto, "NoIdentificacion", c.NumeroIdentificacion, true);
                Atributo(concepto, "Cantidad", Numero(c.Cantidad, "0.######"));
                Atributo(concepto, "ClaveUnidad", c.idUnidadMedida);
                Atributo(concepto, "Unidad", c.UnidadMedida, true);
                Atributo(concepto, "Descripcion", c.Descripcion);
                Atributo(concepto, "ValorUnitario", Numero(c.ValorUnitario, "0.00####"));
                Atributo(concepto, "Importe", Numero(c.Importe, "0.00####"));
                if (Valor(c.Descuento) > 0)
                    Atributo(concepto, "Descuento", Numero(c.Descuento, "0.00####"));
                if (v4)
                    Atributo(concepto, "ObjetoImp", DAUtileriasSIS.ObjectToString(c.ObjetoImp) != "" ? c.ObjetoImp : "02");

                // The concept's tax base is its Base when positive, else Importe minus Descuento.
                // For example, 100.00 with a 10.00 discount gives 90.00.
                decimal baseConcepto = Valor(c.Base) > 0 ? Valor(c.Base) : Valor(c.Importe) - Valor(c.Descuento);
                // Each entry is { "T" or "R", tax code, TipoFactor, rate, base, amount }. The
                // grouping below relies on these positions.
                List<string[]> propios = new List<string[]>();
                if (c.TrasladarIVA == "1")
                    propios.Add(new[] { "T", "002", Factor(c.TipoFactor), Tasa(c.TasaIVA), BaseDeImpuesto(c.BaseIVA, baseConcepto), c.IVATRAS_Importe });
                if (c.TrasladarIEPS == "1")
                    propios.Add(new[] { "T", "003", Factor(c.FactorIEPS), Tasa(c.TasaIEPS), BaseDeImpuesto(c.BaseIEPS, baseConcepto), c.IEPSTRAS_Importe });
                if (c.RetenerIVA == "1")
                    propios.Add(new[] { "R", "002", Factor(c.FactorIVARet), Tasa(c.IVARET_TasaOCuota), BaseDeImpuesto("", baseConcepto), c.IVARET_Importe });
                if (c.RetenerISR == "1")
                    propios.Add(new[] { "R", "001", Factor(c.FactorISRRet), Tasa(c.ISRRET_TasaOCuota), BaseDeImpuesto("", baseConcepto), c.ISRRET_Importe });
                // Taxes of a concept with ObjetoImp "01" produce no node and are not added to the
                // comprobante totals. The check reads the concept's own value, not the "02"
                // default used above.
                if (propios.Count > 0 && c.ObjetoImp != "01")
                {
                    XmlElement impuestosConcepto = Nodo(concepto, "Impuestos");
                    foreach (string tipo in new[] { "T", "R" })
                    {
                        if (!propios.Any(p => p[0] == tipo))
                            continue;
                        XmlElement lista = Nodo(impuestosConcepto, tipo == "T" ? "Traslados" : "Retenciones");
                        foreach (string[] p in propios.Where(p => p[0] == tipo))
                            NodoImpuesto(Nodo(lista, tipo == "T" ? "Traslado" : "Retencion"), true, p[4], p[1], p[2], p[3], Numero(p[5], "0.00####"));
                    }
                    impuestos.AddRange(propios);
                }
                if (v4 && DAUtileriasSIS.ObjectToString(c.CuentaTerceros.RFCTerceros) != "")
                {
                    XmlElement terceros = Nodo(concepto, "ACuentaTerceros");
                    Atributo(terceros, "RfcACuentaTerceros", c.CuentaTerceros.RFCTerceros);
                    Atributo(terceros, "NombreACuentaTerceros", c.CuentaTerceros.NombreTerceros);
                    Atributo(terceros, "RegimenFiscalACuentaTerceros", c.CuentaTerceros.RegimenTerceros);
                    Atributo(terceros, "DomicilioFiscalACuentaTerceros", c.CuentaTerceros.DomicilioTerceros);
                }
                foreach (CFDConceptosAduanas a in c.Aduanas)
                    Atributo(Nodo(concepto, "InformacionAduanera"), "NumeroPedimento", a.Numero);
                if (DAUtileriasSIS.ObjectToString(c.CuentaPredial) != "")
                    Atributo(Nodo(concepto, "CuentaPredial"), "Numero", c.CuentaPredial);
                if (DAUtileriasSIS.ObjectToString(c.Complemento.XMLComplemento) != "")
                    Importar(Nodo(concepto, "ComplementoConcepto"), c.Complemento.XMLComplemento);
                foreach (CFDConceptosPartes p in c.Partes)
                {
                    XmlElement parte = Nodo(concepto, "Parte");
                    // Reads the concept's ClaveProdServ attribute already written above, so it
                    // must stay after that attribute is set.
                    Atributo(parte, "ClaveProdServ", concepto.GetAttribute("ClaveProdServ"));
                    Atributo(parte, "NoIdentificacion", p.NumeroIdentificacion, true);
                    Atributo(parte, "Cantidad", Numero(p.Cantidad, "0.######"));
                    Atributo(parte, "Unidad", p.UnidadMedida, true);
                    Atributo(parte, "Descripcion", p.Descripcion);
                    if (Valor(p.ValorUnitario) > 0)
                        Atributo(parte, "ValorUnitario", Numero(p.ValorUnitario, "0.00####"));
                    if (Valor(p.Importe) > 0)
                        Atributo(parte, "Importe", Numero(p.Importe, "0.00####"));
                    foreach (CFDConceptosPartesAduanas a in p.Aduanas)
                        Atributo(Nodo(parte, "InformacionAduanera"), "NumeroPedimento", a.Numero);
                }
            }

            if (impuestos.Count > 0)
            {
                XmlElement nodoImpuestos = Nodo(root, "Impuestos");
                // Retentions are grouped by tax code only. Transfers are grouped by tax, factor
                // and rate. Two IVA 0.160000 transfers of 16.00 and 8.00 become one Traslado of
                // 24.00; IVA at 0.160000 and 0.080000 stay as two.
                var retenciones = impuestos.Where(p => p[0] == "R").GroupBy(p => p[1]).ToList();
                var traslados = impuestos.Where(p => p[0] == "T").GroupBy(p => p[1] + "|" + p[2] + "|" + p[3]).ToList();
                if (retenciones.Count > 0)
                    Atributo(nodoImpuestos, "TotalImpuestosRetenidos", retenciones.Sum(g => g.Sum(p => Valor(p[5]))).ToString("0.00", ci));
                // Exempt transfer groups count toward no total. When every transfer is exempt,
                // TotalImpuestosTrasladados is left out.
                if (traslados.Any(g => g.First()[2] != "Exento"))
                    Atributo(nodoImpuestos, "TotalImpuestosTrasladados", traslados.Where(g => g.First()[2] != "Exento").Sum(g => g.Sum(p => Valor(p[5]))).ToString("0.00", ci));
                if (retenciones.Count > 0)
                {
                    XmlElement lista = Nodo(nodoImpuestos, "Retenciones");
                    foreach (var g in retenciones)
                    {
                        XmlElement retencion = Nodo(lista, "Retencion");
                        Atributo(retencion, "Impuesto", g.Key);
                        Atributo(retencion, "Importe", g.Sum(p => Valor(p[5])).ToString("0.00", ci));
                    }
                }
                if (traslados.Count > 0)
                {
                    XmlElement lista = Nodo(nodoImpuestos, "Traslados");
                    foreach (var g in traslados)
                        NodoImpuesto(Nodo(lista, "Traslado"), v4, g.Sum(p => Valor(p[4])).ToString("0.00", ci), g.First()[1], g.First()[2], g.First()[3],
                            g.Sum(p => Valor(p[5])).ToString("0.00", ci));
                }
            }

            // Complements: the XSD templates' XML (e.g. Pagos20, CartaPorte) and the local taxes.
            List<CFDOtrosImpuestos> otros = Impuestos.OtrosImpuestos;
            // The Complemento node is created only when there is something to put in it. Importar
            // itself ignores blank templates.
            if (Complemento.XMLPlantilla != "" || registro.ComplementoEmisor.XMLPlantilla != "" || otros.Count > 0)
            {
                XmlElement complemento = Nodo(root, "Complemento");
                Importar(complemento, Complemento.XMLPlantilla);
                Importar(complemento, registro.ComplementoEmisor.XMLPlantilla);
                if (otros.Count > 0)
                {
                    string nsLocal = "http://www.sat.gob.mx/implocal";
                    XmlElement locales = (XmlElement)complemento.AppendChild(doc.CreateElement("implocal", "ImpuestosLocales", nsLocal));
                    EsquemaXSI(locales, nsLocal + " http://www.sat.gob.mx/sitio_internet/cfd/implocal/implocal.xsd");
                    Atributo(locales, "version", "1.0");
                    Atributo(locales, "TotaldeRetenciones", Numero(Impuestos.TotalOtrosImpuestosRetenidos, "0.00"));
                    Atributo(locales, "TotaldeTraslados", Numero(Impuestos.TotalOtrosImpuestosTrasladados, "0.00"));
                    // Local retentions (IdTipoImpuesto 2) are written before local transfers.
                    // OrderBy is stable, so each group keeps its list order.
                    foreach (CFDOtrosImpuestos o in otros.OrderBy(o => o.IdTipoImpuesto == 2 ? 0 : 1))
                    {
                        bool retenido = o.IdTipoImpuesto == 2;
                        XmlElement local = (XmlElement)locales.AppendChild(doc.CreateElement("implocal", retenido ? "RetencionesLocales" : "TrasladosLocales", nsLocal));
                        Atributo(local, retenido ? "ImpLocRetenido" : "ImpLocTrasladado", o.Impuesto);
                        Atributo(local, retenido ? "TasadeRetencion" : "TasadeTraslado", Numero(o.Tasa, "0.00"));
                        Atributo(local, "Importe", Numero(o.Importe, "0.00"));
                    }
                }
            }
            if (registro.Addenda.XMLAddenda != "")
                Importar(Nodo(root, "Addenda"), registro.Addenda.XMLAddenda);
            return doc;
        }

        /// <summary>
        /// No XSLT ships with the code: the original string is "||" + every attribute value of the
        /// Comprobante and its nodes in document order, separated by "|", + "||"; Sello, Certificado,
        /// namespace declarations, xsi attributes and the Addenda are left out.
        /// </summary>
        private string ObtenerCadenaOriginal(XmlElement comprobante)
        {
            StringBuilder cadena = new StringBuilder("||");
            AgregarACadena(comprobante, comprobante, cadena);
            // The builder already ends in "|", so this closes with "||". Values "4.0" and "A" give
            // "||4.0|A||".
            return cadena.Append("|").ToString();
        }

        private void AgregarACadena(XmlElement nodo, XmlElement comprobante, StringBuilder cadena)
        {
            // The Addenda and everything under it stay out of the sealed string. An addenda can
            // therefore be added to the XML without changing Sello.
            if (nodo.LocalName == "Addenda")
                return;
            foreach (XmlAttribute a in nodo.Attributes)
            {
                // Namespace declarations and xsi:schemaLocation are not part of the string. Every
                // other attribute counts, in the order it was set on the element.
                if (a.Prefix == "xmlns" || a.Name == "xmlns" || a.NamespaceURI == "http://www.w3.org/2001/XMLSchema-instance")
                    continue;
                // Sello and Certificado are skipped only on the Comprobante. A nested attribute
                // with the same name is still included.
                if (nodo == comprobante && (a.Name == "Sello" || a.Name == "Certificado"))
                    continue;
                cadena.Append(a.Value).Append("|");
            }
            foreach (XmlNode hijo in nodo.ChildNodes)
                if (hijo is XmlElement)
                    AgregarACadena((XmlElement)hijo, comprobante, cadena);
        }

        /// <summary>
        /// Writes the cfd row first (every node checks that it exists), then cfd_datos_extra, the
        /// nodes, the related UUIDs, the complement templates, the payments and the sealed XML.
        /// </summary>
        private void InsertarRegistros(DAConexion cnx, XmlDocument xmlCFDi, bool esPago)
        {
            // esta_cancelado and esta_timbrado start at 0, and f_r and f_m both take the current
            // time. The FR and FM of the record are not used here.
            ComandoSQLParametros.EjecutarNoConsulta(cnx,
@" insert into cfd (id_cfd, tipo_cfd, es_nota_credito, id_compania, id_sucursal, id_asociado, id_moneda, version, serie, folio, fecha,
   cadena_original, sello, numero_aprobacion, ano_aprobacion, numero_certificado, certificado, tipo_cambio, condiciones_de_pago, sub_total,
   descuento, motivo_descuento, total, metodo_de_pago, forma_de_pago, tipo_de_comprobante, numero_cuenta, pago_en_parcialidades,
   esta_cancelado, esta_timbrado, saldo_pendiente, timbre_id, uuid_relacionado, lugar_expedicion, regimen_fiscal, id_UsoCFDI, Moneda,
   Exportacion, Periodicidad, Meses, Anio, tipo_relacion, comentarios, id_usr, f_r, f_m)
 values (@id, @tipo, @nota, @compania, @sucursal, @asociado, @moneda, @version, @serie, @folio, @fecha,
   @cadena, @sello, @aprobacion, @ano, @nocertificado, @certificado, @tipocambio, @condiciones, @subtotal,
   @descuento, @motivo, @total, @metodo, @forma, @tipocomprobante, @cuenta, @parcialidades,
   0, 0, @saldo, @timbre, @uuid, @lugar, @regimen, @uso, @monedasat,
   @exportacion, @periodicidad, @meses, @anio, @relacion, @comentarios, @usr, @ahora, @ahora)",
                "id", int.Parse(IdCFD), "tipo", (int)registro.TipoCFD, "nota", Entero(EsNotaCredito), "compania", int.Parse(IdCompania),
                "sucursal", Entero(IdSucursal), "asociado", int.Parse(IdAsociado), "moneda", int.Parse(IdMoneda), "version", Version,
                "serie", Serie, "folio", int.Parse(Folio), "fecha", Fecha, "cadena", registro.CadenaOriginal, "sello", Sello,
                "aprobacion", Entero(registro.NumeroAprobacion), "ano", Entero(registro.AnoAprobacion), "nocertificado", registro.NumeroCertificado,
                "certificado", registro.Certificado, "tipocambio", NumeroSQL(TipoCambio), "condiciones", CondicionesDePago, "subtotal", NumeroSQL(SubTotal),
                "descuento", NumeroSQL(Descuento), "motivo", MotivoDescuento, "total", NumeroSQL(Total), "metodo", MetodoDePago, "forma", FormaDePago,
                "tipocomprobante", TipoDeComprobante, "cuenta", CuentaPago, "parcialidades", PagoEnParcialiades == "1" ? 1 : 0,
                "saldo", NumeroSQL(SaldoPendiente), "timbre", RefID, "uuid", UUIDRelacionados, "lugar", LugarExpedicion, "regimen", idRegimen,
                "uso", UsoCFDI, "monedasat", Moneda, "exportacion", Exportacion, "periodicidad", Periodicidad, "meses", Meses, "anio", Anio,
                "relacion", TipoRelacion, "comentarios", Comentarios, "usr", Entero(cnx.IdUsuario), "ahora", DateTime.Now);
            ComandoSQLParametros.EjecutarNoConsulta(cnx,
                " insert into cfd_datos_extra (id_cfd, cadena1, cadena2, cadena3, cadena4, cadena5) values (@id, @c1, @c2, @c3, @c4, @c5)",
                "id", int.Parse(IdCFD), "c1", registro.cadena1, "c2", registro.cadena2, "c3", registro.cadena3, "c4", registro.cadena4, "c5", registro.cadena5);

            Emisor.IdCFD = IdCFD;
            Revisar(Emisor.Insertar(cnx), Emisor.MensajesSistema, "del Emisor");
            Receptor.IdCFD = IdCFD;
            Revisar(Receptor.Insertar(cnx), Receptor.MensajesSistema, "del Receptor");
            // Entrega is saved only when it has a street.
            if (DAUtileriasSIS.ObjectToString(Entrega.Calle).Trim() != "")
            {
                Entrega.IdCFD = IdCFD;
                Revisar(Entrega.Insertar(cnx), Entrega.MensajesSistema, "de Entrega");
            }
            foreach (CFDConceptos c in Conceptos)
            {
                c.IdCFD = IdCFD;
                Revisar(c.Insertar(cnx), c.MensajesSistema, "de los Conceptos");
            }
            Impuestos.IdCFD = IdCFD;
            Revisar(Impuestos.Insertar(cnx), Impuestos.MensajesSistema, "de los Impuestos");
            foreach (CFDRegimenesFiscales r in RegimenesFiscales)
            {
                r.IdCFD = IdCFD;
                Revisar(r.Insertar(cnx), r.MensajesSistema, "de los Regímenes Fiscales");
            }
            // Includes the UUIDRelacionados moved into UUIDRel while the XML was built.
            foreach (string uuid in UUIDRel)
            {
                CFDUUIDRelacionados relacionado = new CFDUUIDRelacionados();
                relacionado.IdCFD = IdCFD;
                relacionado.TipoRelacion = TipoRelacion;
                relacionado.UUID = uuid;
                Revisar(relacionado.Insertar(cnx), relacionado.MensajesSistema, "de los CFDI Relacionados");
            }
            // Templates are stored only when their id is an assigned XSD template (the payment
            // receipt passes "0": its XML lives only in the sealed comprobante).
            foreach (CFDPlantillasXSD plantilla in new[] { Complemento, registro.ComplementoEmisor })
            {
                int idPlantilla;
                if (plantilla.XMLPlantilla != "" && int.TryParse(plantilla.IdPlantillaXSD, out idPlantilla) && idPlantilla > 0)
                {
                    plantilla.IdCFD = IdCFD;
                    Revisar(plantilla.Insertar(cnx), plantilla.MensajesSistema, "del Complemento");
                }
            }
            if (registro.Addenda.XMLAddenda != "")
            {
                registro.Addenda.IdCFD = IdCFD;
                Revisar(registro.Addenda.Insertar(cnx), registro.Addenda.MensajesSistema, "de la Addenda");
            }
            if (esPago)
            {
                foreach (CFDPagos pago in Pagos)
                {
                    // Links each payment to this CFD. Consultar's MontoPago sums the cfd_pagos
                    // rows with this id_cfd_generado.
                    pago.IdCFDGenerado = IdCFD;
                    Revisar(pago.Insertar2(cnx), pago.MensajesSistema, "de los Pagos");
                }
            }
            CFDArchivos archivos = new CFDArchivos();
            archivos.IdCFD = IdCFD;
            // This stored copy is sealed but not stamped. GenerarArchivosXMLPDF adds the stamp
            // node when it produces the files.
            archivos.ArchivoXML = Encoding.UTF8.GetBytes(xmlCFDi.OuterXml);
            Revisar(archivos.Insertar(cnx), archivos.MensajesSistema, "del archivo XML");
        }

        /// <summary>
        /// Stamps with Timbrador, or with the company's "PAC" parameter when Timbrador has no stamping
        /// path here (the seven builder names). TimbreFiscal: the stamp is then saved with
        /// Timbre.Insertar; Elvovia saves the stamp and the stamped XML itself. Marks esta_timbrado.
        /// </summary>
        private void Timbrar(DAConexion cnx, XmlDocument xmlCFDi, bool esSustitucion)
        {
            CFDTimbre timbre = registro.Timbre;
            timbre.IdCFD = IdCFD;
            timbre.IdCompania = IdCompania;
            timbre.RFCEmisor = Emisor.RFC;
            timbre.RFCReceptor = Receptor.RFC;
            timbre.Serie = Serie;
            timbre.Total = Total;
            timbre.RefID = RefID;
            timbre.Sello = Sello;
            timbre.StringArchivoXML = xmlCFDi.OuterXml;
            timbre.ArchivoXML = Encoding.UTF8.GetBytes(xmlCFDi.OuterXml);
            if (Timbrador == PAC.TimbreFiscal || Timbrador == PAC.Elvovia)
                timbre.Timbrador = (CFDTimbre.Timbradores)(int)Timbrador;
            else
                timbre.Timbrador = DAUtileriasSQL.ObtenerParametro(cnx, IdCompania, IdSucursal, "PAC") == ((int)PAC.Elvovia).ToString()
                    ? CFDTimbre.Timbradores.Elvovia : CFDTimbre.Timbradores.TimbreFiscal;

            // CertificacionTimbreFiscal returns true on success, CertificacionElvovia on failure.
            bool fallo = timbre.Timbrador == CFDTimbre.Timbradores.TimbreFiscal
                ? !(timbre.CertificacionTimbreFiscal(cnx) && timbre.Insertar(cnx, esSustitucion))
                : timbre.CertificacionElvovia(cnx, EsTimbrePrueba, esSustitucion);
            // The timbre's messages are copied here before throwing. Insertar's catch then rolls
            // back, so an unstamped cfd row is not committed.
            if (fallo)
            {
                mensajesSistema.AdicionarMensajes(timbre.MensajesSistema);
                throw new Exception("No se pudo timbrar el CFD" + Environment.NewLine + timbre.MensajesSistema.UltimoMensaje());
            }
            // Reached only after the stamp succeeded; rows are inserted with esta_timbrado 0.
            ComandoSQLParametros.EjecutarNoConsulta(cnx, " update cfd set esta_timbrado = 1 where id_cfd = @id", "id", int.Parse(IdCFD));
        }

        /// <summary>
        /// Marks the delivery notes of a CFD made from them as invoiced by it (or as credited, for a
        /// credit note) through Remisiones.Modificar.
        /// </summary>
        private void ActualizarRemisiones(DAConexion cnx)
        {
            foreach (Remisiones r in registro.listaRemisiones)
            {
                // TipoDeComprobante is the one-letter code set by CompletarDatos.
                if (TipoDeComprobante == "E")
                {
                    r.GeneroNotaCredito = "1";
                    r.IdNotaCredito = IdCFD;
                }
                else
                {
                    r.EstaFacturado = "1";
                    r.IdCFDOriginal = IdCFD;
                    // Fecha has already been cut to whole seconds.
                    r.FechaFacturacion = Fecha;
                }
                Revisar(r.Modificar(cnx), r.MensajesSistema, "de la Remisión " + r.ClaveUnica);
            }
        }

        /// <summary>
        /// Adds the tfd:TimbreFiscalDigital of Timbre to a stored XML that has none.
        /// </summary>
        private void AgregarTimbre(XmlDocument xmlCFDi)
        {
            string nsTFD = "http://www.sat.gob.mx/TimbreFiscalDigital";
            // The tfd namespace and local name are matched, so a stamp with any prefix counts as
            // present.
            if (Timbre.UUID == "" || xmlCFDi.GetElementsByTagName("TimbreFiscalDigital", nsTFD).Count > 0)
                return;
            XmlElement root = xmlCFDi.DocumentElement;
            XmlElement complemento = null;
            foreach (XmlNode n in root.ChildNodes)
                if (n.LocalName == "Complemento")
                    complemento = (XmlElement)n;
            if (complemento == null)
            {
                // With no Complemento, one is created with the Comprobante's prefix and namespace.
                // It goes before the Addenda; InsertBefore with null appends it at the end.
                complemento = xmlCFDi.CreateElement(root.Prefix, "Complemento", root.NamespaceURI);
                XmlNode addenda = null;
                foreach (XmlNode n in root.ChildNodes)
                    if (n.LocalName == "Addenda")
                        addenda = n;
                root.InsertBefore(complemento, addenda);
            }
            XmlElement tfd = (XmlElement)complemento.AppendChild(xmlCFDi.CreateElement("tfd", "TimbreFiscalDigital", nsTFD));
            EsquemaXSI(tfd, nsTFD + " http://www.sat.gob.mx/sitio_internet/cfd/TimbreFiscalDigital/TimbreFiscalDigitalv11.xsd");
            tfd.SetAttribute("Version", Timbre.Version);
            tfd.SetAttribute("UUID", Timbre.UUID);
            // FechaTimbrado is written to whole seconds.
            tfd.SetAttribute("FechaTimbrado", Timbre.FechaTimbrado.ToString("yyyy-MM-ddTHH:mm:ss", ci));
            // SelloCFD is this object's Sello, the one stored with the cfd row.
            tfd.SetAttribute("SelloCFD", Sello);
            tfd.SetAttribute("NoCertificadoSAT", Timbre.NumeroCertificadoSAT);
            tfd.SetAttribute("SelloSAT", Timbre.SelloSAT);
        }

        /// <summary>
        /// The invoice layout (RDLC) of the branch when it has one, else of the company; null if none.
        /// </summary>
        private byte[] ObtenerFormatoFactura(DAConexion cnx)
        {
            DataTable dt;
            // A branch without a layout falls back to the company layout.
            if (IdSucursal != "")
            {
                dt = ComandoSQLParametros.CrearDataTable(cnx, " select archivo_formato_factura_rdlc from sucursales_archivos where id_compania = @c and id_sucursal = @s",
                    "c", int.Parse(IdCompania), "s", int.Parse(IdSucursal));
                if (dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value)
                    return (byte[])dt.Rows[0][0];
            }
            dt = ComandoSQLParametros.CrearDataTable(cnx, " select archivo_formato_factura_Rdlc from companias_archivos where id_compania = @c", "c", int.Parse(IdCompania));
            return dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value ? (byte[])dt.Rows[0][0] : null;
        }

        private byte[] ObtenerBytesArchivo(DAConexion cnx, string tabla, string campo, string condicion)
        {
            string archivo = DAUtileriasSQL.ObtenerArchivo(cnx, tabla, campo, condicion);
            try
            {
                return File.ReadAllBytes(archivo);
            }
            finally
            {
                File.Delete(archivo);
            }
        }

        private string NombreArchivo()
        {
            // RFC, "_", then series and folio run together: series "A" and folio "42" give
            // RFC_A42.
            return Emisor.RFC + "_" + Serie + Folio;
        }

        /// <summary>
        /// Copies the failing object's messages into this object before throwing. Insertar's catch
        /// then rolls back everything written so far.
        /// </summary>
        private void Revisar(bool correcto, DAMensajesSistema mensajes, string contexto)
        {
            if (!correcto)
            {
                mensajesSistema.AdicionarMensajes(mensajes);
                throw new Exception("No se pudo actualizar la información " + contexto + Environment.NewLine + mensajes.UltimoMensaje());
            }
        }

        private XmlElement Nodo(XmlElement padre, string nombre)
        {
            // Every node made here gets the "cfdi" prefix and the Comprobante namespace.
            // Complement nodes in other namespaces (implocal, tfd) are created directly instead.
            return (XmlElement)padre.AppendChild(padre.OwnerDocument.CreateElement("cfdi", nombre, padre.OwnerDocument.DocumentElement.NamespaceURI));
        }

        private void Atributo(XmlElement nodo, string nombre, string valor, bool opcional = false)
        {
            valor = FormatearDatoParaCFD(valor);
            // Optional attributes are omitted when empty. Required ones are written even when
            // empty.
            if (!opcional || valor != "")
                nodo.SetAttribute(nombre, valor);
        }

        private void NodoImpuesto(XmlElement nodo, bool conBase, string baseImpuesto, string impuesto, string factor, string tasa, string importe)
        {
            if (conBase)
                Atributo(nodo, "Base", baseImpuesto);
            Atributo(nodo, "Impuesto", impuesto);
            Atributo(nodo, "TipoFactor", factor);
            // An exempt tax carries only Impuesto and TipoFactor, never TasaOCuota or Importe.
            if (factor != "Exento")
            {
                Atributo(nodo, "TasaOCuota", tasa);
                Atributo(nodo, "Importe", importe);
            }
        }

        private void EsquemaXSI(XmlElement nodo, string esquema)
        {
            XmlAttribute atributo = nodo.OwnerDocument.CreateAttribute("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
            atributo.Value = esquema;
            nodo.SetAttributeNode(atributo);
        }

        private void Importar(XmlElement padre, string xml)
        {
            if (DAUtileriasSIS.ObjectToString(xml).Trim() == "")
                return;
            XmlDocument fragmento = new XmlDocument();
            // The fragment must be a single well-formed element; only its root element and
            // descendants are copied in.
            fragmento.LoadXml(xml.Trim().TrimStart('\uFEFF'));
            padre.AppendChild(padre.OwnerDocument.ImportNode(fragmento.DocumentElement, true));
        }

        /// <summary>
        /// Collapses line breaks, tabs and repeated spaces and trims (the XML writer escapes the rest).
        /// </summary>
        private string FormatearDatoParaCFD(string dato)
        {
            // Line breaks and tabs become spaces and runs of spaces fold into one. "Calle
            // 5\r\nNorte" becomes "Calle 5 Norte". Since these values enter the sealed string, the
            // fold must stay the same for every attribute.
            dato = (dato ?? "").Replace("\r", " ").Replace("\n", " ").Replace("\f", " ").Replace("\t", " ").Trim();
            return System.Text.RegularExpressions.Regex.Replace(dato, "[ ]{2,}", " ");
        }

        private static decimal Valor(string numero)
        {
            decimal d;
            // Invariant culture is tried first, then the machine culture. Empty or unparsable text
            // gives 0, so optional amounts simply drop out of the "> 0" checks.
            return decimal.TryParse(numero, NumberStyles.Number, ci, out d) || decimal.TryParse(numero, out d) ? d : 0m;
        }

        private static string Numero(string numero, string formato)
        {
            return Valor(numero).ToString(formato, ci);
        }

        private static string Factor(string factor)
        {
            // An empty factor is written as "Tasa".
            return DAUtileriasSIS.ObjectToString(factor).Trim() == "" ? "Tasa" : factor.Trim();
        }

        /// <summary>
        /// Rates arrive as a fraction (0.16) or a percentage (16.00); the CFDI takes the fraction.
        /// </summary>
        private static string Tasa(string tasa)
        {
            decimal t = Valor(tasa);
            // Values above 1 are taken as percentages and divided by 100; 1 and below are taken as
            // fractions. "16.00" and "0.16" both give "0.160000".
            return (t > 1 ? t / 100 : t).ToString("0.000000", ci);
        }

        private static string BaseDeImpuesto(string baseImpuesto, decimal baseConcepto)
        {
            // A tax-specific base wins when positive. Retentions pass "" and so always use the
            // concept base.
            return (Valor(baseImpuesto) > 0 ? Valor(baseImpuesto) : baseConcepto).ToString("0.00####", ci);
        }

        private static object NumeroSQL(string numero)
        {
            // Blank gives null; any other text is its parsed value, and text that does not parse
            // becomes 0.
            return DAUtileriasSIS.ObjectToString(numero).Trim() == "" ? null : (object)Valor(numero);
        }

        private static object Entero(string numero)
        {
            int n;
            // Anything that is not an integer gives null, e.g. the "" of no branch.
            return int.TryParse(numero, out n) ? (object)n : null;
        }
        #endregion
    }
}
