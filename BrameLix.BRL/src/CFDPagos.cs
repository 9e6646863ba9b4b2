namespace BrameLix.BRL
{
    using System.Collections.Generic;
    using System.Data;
    using System;
    using System.Xml;

    /// <summary>
    /// Representa una clase con la estructura de un pago de CFD (Comprobante Fiscal Digital).
    /// </summary>
    public class CFDPagos
    {
        private RegistroDatos registro;
        private List<RegistroDatos> registros;
        private DAL.DAMensajesSistema mensajesSistema;

        /// <summary>
        /// Almacena la cadena original del XML generado.
        /// </summary>
        private string cadenaOriginal;

        public CFDPagos()
        {
            this.registro = new RegistroDatos();
            this.registros = new List<RegistroDatos>();
            this.mensajesSistema = new DAL.DAMensajesSistema();
        }

        public string IdCFD
        {
            get { return registro.IdCFD; }
            set { registro.IdCFD = value; }
        }

        public string IdCFDGenerado
        {
            get { return registro.IdCFDGenerado; }
            set { registro.IdCFDGenerado = value; }
        }

        public string IdPago
        {
            get { return registro.IdPago; }
            set { registro.IdPago = value; }
        }

        public DateTime FechaTransaccion
        {
            get { return registro.FechaTransaccion; }
            set { registro.FechaTransaccion = value; }
        }

        public string MontoPago
        {
            get { return registro.MontoPago; }
            set { registro.MontoPago = value; }
        }

        public string MontoTotalOriginal
        {
            get { return registro.MontoTotalOriginal; }
            set { registro.MontoTotalOriginal = value; }
        }

        public string SaldoAnterior
        {
            get { return registro.SaldoAnterior; }
            set { registro.SaldoAnterior = value; }
        }

        public string SaldoNuevo
        {
            get { return registro.SaldoNuevo; }
            set { registro.SaldoNuevo = value; }
        }
       
        public string NumeroCheque
        {
            get { return registro.NumeroCheque; }
            set { registro.NumeroCheque = value; }
        }
        
        public string ReferenciaCheque
        {
            get { return registro.ReferenciaCheque; }
            set { registro.ReferenciaCheque = value; }
        }

        public string Descripcion
        {
            get { return registro.Descripcion; }
            set { registro.Descripcion = value; }
        }

        public string NumParcialidad
        {
            get { return registro.NumParcialidad; }
            set { registro.NumParcialidad = value; }
        }

        public string Monto_F
        {
            get { return registro.Monto_F; }
            set { registro.Monto_F = value; }
        }

        public string MetodoPagoDR_F
        {
            get { return registro.MetodoPagoDR_F; }
            set { registro.MetodoPagoDR_F = value; }
        }

        public bool EsFactoraje
        {
            get { return registro.EsFactoraje; }
            set { registro.EsFactoraje = value; }
        }

        public string Version
        {
            get { return registro.Version; }
            set { registro.Version = value; }
        }

        public string TipoPago
        {
            get { return registro.TipoPago; }
            set { registro.TipoPago = value; }
        }

        public string idMoneda
        {
            get { return registro.idMoneda; }
            set { registro.idMoneda = value; }
        }

        public string TipoCambio
        {
            get { return registro.TipoCambio; }
            set { registro.TipoCambio = value; }
        }

        public string Serie
        {
            get { return registro.Serie; }
            set { registro.Serie = value; }
        }

        public string RfcOrdenante
        {
            get { return registro.RfcOrdenante; }
            set { registro.RfcOrdenante = value; }
        }

        public string RfcReceptor
        {
            get { return registro.RfcReceptor; }
            set { registro.RfcReceptor = value; }
        }

        public string TipoCadPago
        {
            get { return registro.TipoCadPago; }
            set { registro.TipoCadPago = value; }
        }

        public string CertPago
        {
            get { return registro.CertPago; }
            set { registro.CertPago = value; }
        }

        public string CadPago
        {
            get { return registro.CadPago; }
            set { registro.CadPago = value; }
        }

        public string SelloPago
        {
            get { return registro.SelloPago; }
            set { registro.SelloPago = value; }
        }

        public string BancoOrdenante
        {
            get { return registro.BancoOrdenante; }
            set { registro.BancoOrdenante = value; }
        }

        public string CuentaOrdenante
        {
            get { return registro.CuentaOrdenante; }
            set { registro.CuentaOrdenante = value; }
        }

        public string Folios
        {
            get { return registro.Folios; }
            set { registro.Folios = value; }
        }

        public string CuentaReceptor
        {
            get { return registro.CuentaReceptor; }
            set { registro.CuentaReceptor = value; }
        }

        public List<CFDPagosComplemento> DoctoRel
        {
            get { return registro.DoctoRel; }
            set { registro.DoctoRel = value; }
        }

        public List<CFDFactoraje> factoraje
        {
            get { return registro.factoraje; }
            set { registro.factoraje = value; }
        }

        public List<CFDPagosTotales> PTotales
        {
            get { return registro.PTotales; }
            set { registro.PTotales = value; }
        }

        //Usuario con el que se autenticó
        public string IdUsr
        {
            get { return registro.IdUsr; }
            set { registro.IdUsr = value; }
        }

        //Fecha de registro
        public DateTime FR
        {
            get { return registro.FR; }
        }

        //Fecha de modificación
        public DateTime FM
        {
            get { return registro.FM; }
        }

        /// <summary>
        /// Determina si se ha cancelado el pago.
        /// </summary>
        public string EstaCancelado
        {
            get { return registro.EstaCancelado; }
            set { registro.EstaCancelado = value; }
        }

        /// <summary>
        /// Describe la razón de por qué se ha cancelado el pago.
        /// </summary>
        public string MotivoCanelacion
        {
            get { return registro.MotivoCancelacion; }
            set { registro.MotivoCancelacion = value; }
        }

        /// <summary>
        /// Fecha en la que se ha cancelado el pago.
        /// </summary>
        public Nullable<DateTime> FechaCancelacion
        {
            get { return registro.FechaCancelacion; }
        }

        public string Periodicidad
        {
            get { return registro.Periodicidad; }
            set { registro.Periodicidad = value; }
        }

        public string Meses
        {
            get { return registro.Meses; }
            set { registro.Meses = value; }
        }

        public string Anio
        {
            get { return registro.Anio; }
            set { registro.Anio = value; }
        }

        public List<RegistroDatos> Registros
        {
            get { return registros; }
        }

        public RegistroDatos Registro
        {
            get { return registro; }
        }

        public DAL.DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        /// <summary>
        /// Inicializa todas las propiedades de la instancia.
        /// </summary>
        public void Inicializar()
        {
            registros.Clear();
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Valida si la instancia tiene todos los datos necesarios y correctos
        /// para realizar algun tipo de afectación.
        /// </summary>
        /// <param name="cnx">Conexión a la BD que se usará para validar.</param>
        /// <returns>Verdadero si existe algún error de validación y 
        /// falso cuando los datos son consistentes y correctos.</returns>
        public bool Validar(DAL.DAConexion cnx)
        {
            bool error = false;

            try
            {
                Decimal mP = Decimal.Parse(MontoPago);
            }
            catch
            {
                mensajesSistema.RegistrarMensaje("El Pago solo puede contener cantidades numericas");
                error = true;
            }

            return error;
        }

        /// <summary>
        /// Registra en la BD la instancia actual.
        /// </summary>
        /// <param name="cnx">Conexión a la BD en la que se insertará.</param>
        /// <returns>True si ocurre el registro en la BD; False cuando algo falló.</returns>
        public bool Insertar(DAL.DAConexion cnx)
        {
            string sentencia;
            bool transaccion = false;

            // Validar returns true on error, so the insert stops before any ID or transaction work
            // is done.
            if (Validar(cnx) == true)
                return false;
            // A non-numeric IdPago, including the initial "", is replaced with the next id_pago
            // for this IdCFD, so numbering is per invoice.
            try
            {
                Int32.Parse(IdPago);
            }
            catch
            {
                IdPago = DAL.DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_pago", "cfd_pagos", "id_cfd = " + DAL.DAUtileriasSQL.NumeroParaSQL(IdCFD)).ToString();
            }

            try
            {
                // When NumParcialidad is not a number, the installment number falls back to the
                // payment ID.
                Int32.Parse(NumParcialidad);
            }
            catch
            {
                NumParcialidad = IdPago;
            }

            try
            {
                // The result tells whether this call opened the transaction. Commit and rollback
                // happen only in that case, so an outer caller's transaction is left for that
                // caller to finish.
                transaccion = cnx.BeginTransaction();

                sentencia =
                          " insert into cfd_pagos (" +
                          "  id_cfd, " +
                          "  id_cfd_generado,"+
                          "  id_pago, " +
                          "  id_usr, " +
                          "  saldo_anterior, " +
                          "  monto, " +
                          "  saldo_nuevo, " +
                          "  descripcion_de_pago,"+
                          "  tipo_de_pago, " +
                          "  numero_cheque, " +
                          "  referencia_cheque, " +
                          "  esta_cancelado, " +
                          "  motivo_cancelacion, " +
                          "  fecha_cancelacion, " +
                          "  fecha_pago,"+
                          "  f_r, " +
                          "  f_m, " +
                          "  num_parcialidad, " +
                          "  banco_ordenante, " +
                          "  cuenta_ordenante, " +
                          "  id_Moneda, " +
                          "  tipo_cambio, " +
                          "  cuenta_receptor, " +
                          "  rfc_ordenante, " +
                          "  rfc_receptor, " +
                          "  tipo_cadena_pago, " +
                          "  certificado_pago, " +
                          "  cadena_pago, " +
                          "  sello_pago) " +
                          "values (" +  
                          "          " + DAL.DAUtileriasSQL.NumeroParaSQL(IdCFD) + "," +
                          "          " + (IdCFDGenerado == string.Empty ? " null " : DAL.DAUtileriasSQL.CadenaParaSQL(IdCFDGenerado)) + "," +
                          "          " + DAL.DAUtileriasSQL.NumeroParaSQL(IdPago) + "," +
                          "          " + DAL.DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                          "          " + DAL.DAUtileriasSQL.NumeroParaSQL(SaldoAnterior) + "," +
                          "          " + DAL.DAUtileriasSQL.NumeroParaSQL(MontoPago) + "," +
                          "          " + DAL.DAUtileriasSQL.NumeroParaSQL(SaldoNuevo) + "," +                          
                          "           " + DAL.DAUtileriasSQL.CadenaParaSQL(Descripcion) + "," +
                          "          " + DAL.DAUtileriasSQL.CadenaParaSQL(TipoPago.ToString()) + "," +
                          "          " + (NumeroCheque == string.Empty ? " null " : DAL.DAUtileriasSQL.CadenaParaSQL(NumeroCheque))  + ","  +
                          "          " + (ReferenciaCheque == string.Empty ? " null " : DAL.DAUtileriasSQL.CadenaParaSQL(ReferenciaCheque)) + " ," +
                          "          " + (EstaCancelado == "0" ? "0" : DAL.DAUtileriasSQL.CadenaParaSQL(EstaCancelado))  + " ," +
                          "           " + (EstaCancelado == "0" ? "null" : DAL.DAUtileriasSQL.CadenaParaSQL(MotivoCanelacion)) + " ," +
                          "           " + (EstaCancelado == "0" ? "null" : DAL.DAUtileriasSQL.FechaHoraParaSQL(FechaCancelacion.Value))  + " ," +
                          "           " + DAL.DAUtileriasSQL.FechaHoraParaSQL(FechaTransaccion) + " ," +
                          "           " + DAL.DAUtileriasSQL.FechaHoraParaSQL(FR) + " ," +
                          "           " + DAL.DAUtileriasSQL.FechaHoraParaSQL(FM) + " ," +
                          "           " + DAL.DAUtileriasSQL.NumeroParaSQL(NumParcialidad) + " ," +
                          "           " + DAL.DAUtileriasSQL.CadenaParaSQL(BancoOrdenante) + " ," +
                          "           " + DAL.DAUtileriasSQL.CadenaParaSQL(CuentaOrdenante) + " ," +
                          "           " + DAL.DAUtileriasSQL.CadenaParaSQL(idMoneda) + " ," +
                          "           " + DAL.DAUtileriasSQL.CadenaParaSQL(TipoCambio) + " ," +
                          "           " + DAL.DAUtileriasSQL.CadenaParaSQL(CuentaReceptor) + "," +
                          "           " + DAL.DAUtileriasSQL.CadenaParaSQL(RfcOrdenante) + "," +
                          "           " + DAL.DAUtileriasSQL.CadenaParaSQL(RfcReceptor) + "," +
                          "           " + DAL.DAUtileriasSQL.CadenaParaSQL(TipoCadPago) + "," +
                          "           " + DAL.DAUtileriasSQL.CadenaParaSQL(CertPago) + "," +
                          "           " + DAL.DAUtileriasSQL.CadenaParaSQL(CadPago) + "," +
                          "           " + DAL.DAUtileriasSQL.CadenaParaSQL(SelloPago) + ") ";

                cnx.ExecuteNonQuery(sentencia);

                if (transaccion == true)
                    cnx.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {
                if (transaccion == true)
                    cnx.RollbackTransaction();

                mensajesSistema.RegistrarMensaje(ex.Message.ToString());

                return false;
            }
        }

        /// <summary>
        /// Registra en la BD un pago por cada documento relacionado.
        /// </summary>
        /// <param name="cnx">Conexión a la BD en la que se insertará.</param>
        /// <returns>True si ocurre el registro en la BD; False cuando algo falló.</returns>
        public bool Insertar2(DAL.DAConexion cnx)
        {
            string sentencia;
            bool transaccion = false;

            try
            {
                transaccion = cnx.BeginTransaction();
                foreach (CFDPagosComplemento pay in DoctoRel)
                {
                    try
                    {
                        Int32.Parse(IdPago);
                    }
                    catch
                    {
                        // The next ID is looked up per document's own IDCFD, since each document
                        // may belong to a different invoice.
                        IdPago = DAL.DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_pago", "cfd_pagos", "id_cfd = " + DAL.DAUtileriasSQL.NumeroParaSQL(pay.IDCFD)).ToString();
                    }

                    sentencia =
                        " insert into cfd_pagos (" +
                        "  id_cfd, " +
                        "  id_cfd_generado," +
                        "  id_pago, " +
                        "  id_usr, " +
                        "  saldo_anterior, " +
                        "  monto, " +
                        "  MontoOriginal, " +
                        "  MontoTotalOriginal, " +
                        "  saldo_nuevo, " +
                        "  descripcion_de_pago," +
                        "  tipo_de_pago, " +
                        "  numero_cheque, " +
                        "  referencia_cheque, " +
                        "  esta_cancelado, " +
                        "  motivo_cancelacion, " +
                        "  fecha_cancelacion, " +
                        "  fecha_pago," +
                        "  f_r, " +
                        "  f_m, " +
                        "  num_parcialidad, " +
                        "  banco_ordenante, " +
                        "  cuenta_ordenante, " +
                        "  id_Moneda, " +
                        "  tipo_cambio, " +
                        "  tipo_cambio_dr, " +
                        "  cuenta_receptor, " +
                        "  rfc_ordenante, " +
                        "  rfc_receptor, " +
                        "  tipo_cadena_pago, " +
                        "  certificado_pago, " +
                        "  cadena_pago, " +
                        "  sello_pago) " +
                        "values (" +
                        "          " + DAL.DAUtileriasSQL.NumeroParaSQL(pay.IDCFD) + "," +
                        "          " + (IdCFDGenerado == string.Empty ? " null " : DAL.DAUtileriasSQL.CadenaParaSQL(IdCFDGenerado)) + "," +
                        "          " + DAL.DAUtileriasSQL.NumeroParaSQL(IdPago) + "," +
                        "          " + DAL.DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                        "          " + DAL.DAUtileriasSQL.NumeroParaSQL(pay.SaldoAnterior) + "," +
                        "          " + DAL.DAUtileriasSQL.NumeroParaSQL(pay.MontoPagoDR) + "," +
                        "          " + DAL.DAUtileriasSQL.NumeroParaSQL(pay.MontoOriginal) + "," +
                        "          " + DAL.DAUtileriasSQL.NumeroParaSQL(MontoTotalOriginal) + "," +
                        "          " + DAL.DAUtileriasSQL.NumeroParaSQL(pay.SaldoNuevo) + "," +
                        "           " + DAL.DAUtileriasSQL.CadenaParaSQL(Descripcion) + "," +
                        "          " + DAL.DAUtileriasSQL.CadenaParaSQL(TipoPago.ToString()) + "," +
                        "          " + (NumeroCheque == string.Empty ? " null " : DAL.DAUtileriasSQL.CadenaParaSQL(NumeroCheque)) + "," +
                        "          " + (ReferenciaCheque == string.Empty ? " null " : DAL.DAUtileriasSQL.CadenaParaSQL(ReferenciaCheque)) + " ," +
                        "          " + (EstaCancelado == "0" ? "0" : DAL.DAUtileriasSQL.CadenaParaSQL(EstaCancelado)) + " ," +
                        "           " + (EstaCancelado == "0" ? "null" : DAL.DAUtileriasSQL.CadenaParaSQL(MotivoCanelacion)) + " ," +
                        "           " + (EstaCancelado == "0" ? "null" : DAL.DAUtileriasSQL.FechaHoraParaSQL(FechaCancelacion.Value)) + " ," +
                        "           " + DAL.DAUtileriasSQL.FechaHoraParaSQL(FechaTransaccion) + " ," +
                        "           " + DAL.DAUtileriasSQL.FechaHoraParaSQL(FR) + " ," +
                        "           " + DAL.DAUtileriasSQL.FechaHoraParaSQL(FM) + " ," +
                        "           " + DAL.DAUtileriasSQL.NumeroParaSQL(pay.NumParcialidad) + " ," +
                        "           " + DAL.DAUtileriasSQL.CadenaParaSQL(BancoOrdenante) + " ," +
                        "           " + DAL.DAUtileriasSQL.CadenaParaSQL(CuentaOrdenante) + " ," +
                        "           " + DAL.DAUtileriasSQL.CadenaParaSQL(idMoneda) + " ," +
                        "           " + DAL.DAUtileriasSQL.CadenaParaSQL(TipoCambio) + " ," +
                        "           " + DAL.DAUtileriasSQL.CadenaParaSQL(pay.TipoCambioDR) + " ," +
                        "           " + DAL.DAUtileriasSQL.CadenaParaSQL(CuentaReceptor) + "," +
                        "           " + DAL.DAUtileriasSQL.CadenaParaSQL(RfcOrdenante) + "," +
                        "           " + DAL.DAUtileriasSQL.CadenaParaSQL(RfcReceptor) + "," +
                        "           " + DAL.DAUtileriasSQL.CadenaParaSQL(TipoCadPago) + "," +
                        "           " + DAL.DAUtileriasSQL.CadenaParaSQL(CertPago) + "," +
                        "           " + DAL.DAUtileriasSQL.CadenaParaSQL(CadPago) + "," +
                        "           " + DAL.DAUtileriasSQL.CadenaParaSQL(SelloPago) + ") ";

                    cnx.ExecuteNonQuery(sentencia);
                    // Clearing IdPago makes the next document get a fresh ID from its own invoice
                    // instead of reusing this one.
                    IdPago = "";
                }

                if (transaccion == true) 
                    cnx.CommitTransaction();

                return true;

            }
            catch (Exception ex)
            {
                if (transaccion == true)
                    cnx.RollbackTransaction();

                mensajesSistema.RegistrarMensaje(ex.Message.ToString());

                return false;
            }
        }

        /// <summary>
        /// Actualiza la información anterior en la BD.
        /// </summary>
        /// <param name="cnx">Conexión a la BD en la que se modificará.</param>
        /// <returns>True si ocurre la modificación en la BD; False cuando algo falló.</returns>
        public bool Modificar(DAL.DAConexion cnx)
        {
            string sentencia;
            bool transaccion = false;

            if (Validar(cnx) == true)
                return false;

            try
            {
                transaccion = cnx.BeginTransaction();

                sentencia =
                          " update" +
                          "   cfd_pagos " +
                          " set " +
                          "   monto                  = " + DAL.DAUtileriasSQL.NumeroParaSQL(MontoPago)                  + "," +
                          "   descripcion_de_pago    = " + DAL.DAUtileriasSQL.CadenaParaSQL(Descripcion)                + "," +
                          "   tipo_de_pago           = " + DAL.DAUtileriasSQL.CadenaParaSQL(TipoPago)                + "," +
                          "   numero_cheque          = " + DAL.DAUtileriasSQL.CadenaParaSQL(NumeroCheque)               + "," +
                          "   referencia_cheque      = " + DAL.DAUtileriasSQL.CadenaParaSQL(ReferenciaCheque)           + " ," +
                          "   esta_cancelado         = " + DAL.DAUtileriasSQL.CadenaParaSQL(EstaCancelado)              + " ," +
                          "   motivo_cancelacion     = " + DAL.DAUtileriasSQL.CadenaParaSQL(MotivoCanelacion)           + " ," +
                          "   fecha_cancelacion      = " + (FechaCancelacion.HasValue ? DAL.DAUtileriasSQL.FechaHoraParaSQL(FechaCancelacion.Value) : "null") + " ," +
                          "   fecha_pago             = " + DAL.DAUtileriasSQL.FechaHoraParaSQL(FechaTransaccion)        + " ," +
                          "   f_m                    = " + DAL.DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)            + " ," +
                          "   num_parcialidad        = " + DAL.DAUtileriasSQL.NumeroParaSQL(NumParcialidad)             + " ," +
                          "   banco_ordenante        = " + DAL.DAUtileriasSQL.CadenaParaSQL(BancoOrdenante)             + " ," +
                          "   cuenta_ordenante       = " + DAL.DAUtileriasSQL.CadenaParaSQL(CuentaOrdenante)            + " ," +
                          "   id_Moneda              = " + DAL.DAUtileriasSQL.CadenaParaSQL(idMoneda)                   + " ," +
                          "   tipo_cambio            = " + DAL.DAUtileriasSQL.CadenaParaSQL(TipoCambio)                 + " ," +                          
                          "   cuenta_receptor        = " + DAL.DAUtileriasSQL.CadenaParaSQL(CuentaReceptor) +
                          "  where" +
                          "    id_cfd                 = " + DAL.DAUtileriasSQL.NumeroParaSQL(IdCFD) +
                          "  and" +
                          "    id_pago                = " + DAL.DAUtileriasSQL.NumeroParaSQL(IdPago);

                cnx.ExecuteNonQuery(sentencia);

                if (transaccion == true)
                    cnx.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {
                if (transaccion == true)
                    cnx.RollbackTransaction();

                mensajesSistema.RegistrarMensaje(ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Elimina el registro actual en la BD con base en su Id.
        /// </summary>
        /// <param name="cnx">Conexión a la BD en la que se eliminará.</param>
        /// <returns>True si ocurre la eliminación en la BD; False cuando algo falló.</returns>
        public bool Borrar(DAL.DAConexion cnx)
        {
            string sentencia;
            bool transaccion = false;

            // Deletion requires MontoPago to parse, even though only the two keys are used.
            if (Validar(cnx) == true)
                return false;

            try
            {
                transaccion = cnx.BeginTransaction();

                sentencia =
                          " delete from" +
                          "   cfd_pagos " +
                          " where" +
                          "  id_cfd  = " + DAL.DAUtileriasSQL.NumeroParaSQL(IdCFD) +
                          "  and" +
                          "   id_pago = " + DAL.DAUtileriasSQL.NumeroParaSQL(IdPago);
                cnx.ExecuteNonQuery(sentencia);

                if (transaccion == true)
                    cnx.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {
                if (transaccion == true)
                    cnx.RollbackTransaction();

                mensajesSistema.RegistrarMensaje(ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Consulta la BD y asigna los valores de la información encontrada.
        /// </summary>
        /// <param name="cnx">Conexión a la BD donde se consultarán los datos.</param>
        /// <returns>True si existen resultados; false, cuando ocurre algún error o cuando
        /// no se encuentran resultados.</returns>
        private bool Consultar(DAL.DAConexion cnx, bool consultarColeccion,
            bool consultarPago, bool consultarPorComprobanteEcho)
        {
            mensajesSistema.Inicializar();

            try
            {
                string query =
                    " select " +
                    "   t1.* " +
                    " from " +
                    "   cfd_pagos t1 with(nolock) " +
                    " where " +
                    "   1 = 1 ";

                if (consultarPorComprobanteEcho)
                {
                    query = query + " and id_cfd_generado = " + DAL.DAUtileriasSQL.CadenaParaSQL(IdCFDGenerado);
                }

                if (!consultarColeccion)
                {
                    query =
                        query +
                        " and " +
                        "   id_cfd = " + DAL.DAUtileriasSQL.NumeroParaSQL(IdCFD);

                    if (consultarPago)
                    {
                        query = query + " and id_pago = " + DAL.DAUtileriasSQL.NumeroParaSQL(IdPago);
                    }                  
                }
                query += " order by id_cfd ";

                DataTable dt = cnx.CrearDataTable(query);

                // An empty result is reported as a failure through the exception message, and the
                // method returns false.
                if (dt.Rows.Count == 0)
                    throw new Exception("No se encontraron registros para el IdCFD " + IdCFD);

                if (consultarColeccion)
                    registros.Clear();

                String SFolio="";

                foreach (DataRow row in dt.Rows)
                {
                    // A new instance per row keeps the entries added to Registros independent. As
                    // a result, lists and fields not read here are empty on the loaded record.
                    registro = new RegistroDatos();
                    registro.IdCFD = row["id_cfd"].ToString();
                    registro.IdCFDGenerado = row["id_cfd_generado"].ToString();

                    String B="select folio from cfd where id_cfd =  " + DAL.DAUtileriasSQL.NumeroParaSQL(registro.IdCFD);

                    // Folios accumulates one folio plus ";" per row across the whole result. For
                    // example, two rows give "F1;F2;", and each record holds the list accumulated
                    // up to its own row.
                    SFolio += DAL.DAUtileriasSQL.EjecutarConsultaSQL(cnx, B) + ";";

                    Folios = SFolio;
                    registro.IdPago = row["id_pago"].ToString();
                    registro.Descripcion = row["descripcion_de_pago"].ToString();
                    registro.EstaCancelado = row["esta_cancelado"].ToString();

                    if (row["fecha_cancelacion"] != DBNull.Value)
                    {
                        registro.FechaCancelacion = (DateTime)row["fecha_cancelacion"];
                    }
                    else
                    {
                        registro.FechaCancelacion = null;
                    }

                    registro.FechaTransaccion = (DateTime)row["fecha_pago"];
                    registro.FM = (DateTime)row["f_m"];
                    registro.FR = (DateTime)row["f_r"];
                    registro.IdUsr = row["id_usr"].ToString();
                    registro.MontoPago = row["monto"].ToString();
                    registro.MotivoCancelacion = row["motivo_cancelacion"].ToString();
                    registro.NumeroCheque = row["numero_cheque"].ToString();
                    registro.ReferenciaCheque = row["referencia_cheque"].ToString();
                    registro.TipoPago = row["tipo_de_pago"].ToString();
                    registro.SaldoAnterior = row["saldo_anterior"].ToString();
                    registro.SaldoNuevo = row["saldo_nuevo"].ToString();
                    registro.NumParcialidad = row["num_parcialidad"].ToString();
                    registro.BancoOrdenante = row["banco_ordenante"].ToString();
                    registro.CuentaOrdenante = row["cuenta_ordenante"].ToString();
                    registro.idMoneda = row["id_Moneda"].ToString();
                    registro.TipoCambio = row["tipo_cambio"].ToString();
                    registro.CuentaReceptor = row["cuenta_receptor"].ToString();

                    if (consultarColeccion)
                        registros.Add(registro);
                }

                return true;
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Consulta la BD y asigna los valores de la información encontrada.
        /// </summary>
        /// <param name="cnx">Conexión a la BD donde se consultarán los datos.</param>
        /// <returns>True si existen resultados; false, cuando ocurre algún error o cuando
        /// no se encuentran resultados.</returns>
        public bool Consultar(DAL.DAConexion cnx)
        {
            return Consultar(cnx, false, false, false);
        }

        /// <summary>
        /// Consulta la BD y asigna los valores de la información encontrada en el listado.
        /// </summary>
        /// <param name="cnx">Conexión a la BD donde se consultarán los datos.</param>
        /// <returns>True si existen resultados; false, cuando ocurre algún error o cuando
        /// no se encuentran resultados.</returns>
        public bool ConsultarColeccion(DAL.DAConexion cnx)
        {
            return Consultar(cnx, true, false, false);
        }

        /// <summary>
        /// Consulta la BD y asigna los valores de la información encontrada en el listado.
        /// </summary>
        /// <param name="cnx">Conexión a la BD donde se consultarán los datos.</param>
        /// <returns>True si existen resultados; false, cuando ocurre algún error o cuando
        /// no se encuentran resultados.</returns>
        public bool ConsultarPorComprobanteEcho(DAL.DAConexion cnx)
        {
            return Consultar(cnx, true, false, true);
        }

        /// <summary>
        /// Consulta un pago específico en la BD y asigna los valores de la información encontrada.
        /// </summary>
        /// <param name="cnx">Conexión a la BD donde se consultarán los datos.</param>
        /// <returns>True si existen resultados; false, cuando ocurre algún error o cuando
        /// no se encuentran resultados.</returns>
        public bool ConsultarPago(DAL.DAConexion cnx)
        {
            return Consultar(cnx, false, true, false);
        }

        /// <summary>
        /// Parcialidades.
        /// </summary>
        public bool GenerarPagoParcial(DAL.DAConexion cnx)
        {
            if (Validar(cnx) == true)
                return false;

            decimal ivaPorcentaje = 0.00M;
            decimal montoOriginal = decimal.Parse(MontoPago);
            decimal iva = 0.00M;
            decimal iepsTrasladado = 0.00M;
            decimal ivaRetenido = 0.00M;
            decimal isrRetenido = 0.00M;

            decimal ivaCalculado = 0.00M;
            decimal iepsCalculado = 0.00M;
            decimal ivaR_Calculado = 0.00M;
            decimal isrR_Calculado = 0.00M;
            decimal porcentajePago = 0.00M;

            decimal subTotal = 0.00M;
            decimal total = 0.00M;

            //Obtiene el timbrador a utilizar
            String TimbradoOn;

            //Carga los datos del Cfd original
            BrameLix.BRL.CFD cfd = new CFD();
            cfd.IdCFD = IdCFD;
            cfd.Consultar(cnx);

            CFD cfd_new = new CFD();
            cfd_new.TipoCFD = CFD.TiposCFD.Pago;
            cfd_new.IdCFD = "";
            cfd_new.PagoEnParcialiades = "0";

            // Test stamping is enabled only when the "TimbraPrueba" parameter is exactly "1".
            cfd_new.EsTimbrePrueba = DAL.DAUtileriasSQL.ObtenerParametro(cnx, cfd_new.IdCompania, cfd_new.IdSucursal, "TimbraPrueba") == "1" ? true : false;

            // Up to the update cutoff the original version is kept. After it, "2.0" and "2.2"
            // become "2.2", and anything else becomes "3.2".
            if (DAL.DAConstantes.Fecha <= DAL.DAConstantes.FechaActualizacion2012)
            {
                cfd_new.Version = cfd.Version;
            }
            else
            {
                if (cfd.Version == "2.0" || cfd.Version == "2.2")
                {
                    cfd_new.Version = "2.2";
                }
                else
                {
                    cfd_new.Version = "3.2";
                }
            }

            cfd_new.Fecha = System.DateTime.Now;

            cfd_new.FormaDePago = DAL.DAUtileriasSQL.EjecutarConsultaSQL(cnx, "SELECT Descripcion FROM CFD_Metodos_Pago WHERE replace(Descripcion,' ','') = " + DAL.DAUtileriasSQL.CadenaParaSQL(TipoPago.ToString()) + " ");

            cfd_new.TipoDeComprobante = "ingreso";

            //Detalle del Cfd
            cfd_new.Conceptos.Clear();

            cfd_new.Impuestos.Traslados.Clear();
            cfd_new.Impuestos.Retenciones.Clear();

            CFDConceptos cconc = new CFDConceptos();

            try
            {
                // The payment share as a percentage. For example, a MontoPago of 500 against a
                // Total of 2000 gives 25. A zero Total throws, and the catch reports it as a tax
                // calculation failure.
                porcentajePago = decimal.Parse(MontoPago) * 100 / decimal.Parse(cfd.Total);

                // These two are only used to tell whether the original has any transferred or
                // withheld taxes. Each tax line is then scaled separately below.
                ivaRetenido = decimal.Parse(cfd.Impuestos.TotalImpuestosTrasladados) * porcentajePago / 100;
                isrRetenido = decimal.Parse(cfd.Impuestos.TotalImpuestosRetenidos) * porcentajePago / 100;

                if (ivaRetenido > 0.00M)
                {
                    //If para verificar si existe el iva
                    if (DAL.DAUtileriasSQL.ExisteRegistro(cnx, "cfd_impuestos_traslados", "impuesto = 'IVA' and id_cfd = " + DAL.DAUtileriasSQL.NumeroParaSQL(cfd.IdCFD)))
                    {
                        // ivaPorcentaje is reused as a scratch value for each tax importe. For
                        // example, an importe of 320 at a 25 share gives 80.
                        ivaPorcentaje = decimal.Parse(DAL.DAUtileriasSQL.EjecutarConsultaSQL(cnx, " select importe from cfd_impuestos_traslados where impuesto = 'IVA'  and id_cfd = " + DAL.DAUtileriasSQL.NumeroParaSQL(cfd.IdCFD)));                   
                        ivaCalculado = ivaPorcentaje * porcentajePago / 100;                        
                    }
                    //If para verificar si existe el ieps
                    if (DAL.DAUtileriasSQL.ExisteRegistro(cnx, "cfd_impuestos_traslados", "impuesto = 'IEPS' and id_cfd = " + DAL.DAUtileriasSQL.NumeroParaSQL(cfd.IdCFD))) 
                    {
                        ivaPorcentaje = decimal.Parse(DAL.DAUtileriasSQL.EjecutarConsultaSQL(cnx, " select importe from cfd_impuestos_traslados where impuesto = 'IEPS'  and id_cfd = " + DAL.DAUtileriasSQL.NumeroParaSQL(cfd.IdCFD)));
                        iepsCalculado = ivaPorcentaje * porcentajePago / 100;                       
                    }                                       
                }

                if (isrRetenido > 0.00M)
                {
                    //If para verificar si existe el iva retenido
                    if (DAL.DAUtileriasSQL.ExisteRegistro(cnx, "cfd_impuestos_retenciones", "impuesto = 'IVA' and id_cfd = " + DAL.DAUtileriasSQL.NumeroParaSQL(cfd.IdCFD)))
                    {
                        ivaPorcentaje = decimal.Parse(DAL.DAUtileriasSQL.EjecutarConsultaSQL(cnx, " select importe from cfd_impuestos_retenciones where impuesto = 'IVA'  and id_cfd = " + DAL.DAUtileriasSQL.NumeroParaSQL(cfd.IdCFD)));
                        ivaR_Calculado = ivaPorcentaje * porcentajePago / 100;                        
                    }
                    //If para verificar si existe el isr retenido
                    if (DAL.DAUtileriasSQL.ExisteRegistro(cnx, "cfd_impuestos_retenciones", "impuesto = 'ISR' and id_cfd = " + DAL.DAUtileriasSQL.NumeroParaSQL(cfd.IdCFD)))
                    {
                        ivaPorcentaje = decimal.Parse(DAL.DAUtileriasSQL.EjecutarConsultaSQL(cnx, " select importe from cfd_impuestos_retenciones where impuesto = 'ISR'  and id_cfd = " + DAL.DAUtileriasSQL.NumeroParaSQL(cfd.IdCFD)));
                        isrR_Calculado = ivaPorcentaje * porcentajePago / 100;
                    }
                }

                //Cálculo de impuestos
                ivaCalculado = ivaCalculado + iepsCalculado;
                ivaR_Calculado = ivaR_Calculado + isrR_Calculado;

                //Cálculo del concepto
                iva = montoOriginal - ivaCalculado + ivaR_Calculado;
                total = decimal.Parse(MontoPago);

                subTotal = iva;

                cconc.Cantidad = "1";
                cconc.Descripcion =Descripcion;
                cconc.ValorUnitario = iva.ToString();
                cconc.RetenerIVA = ivaR_Calculado == 0.00M ? "0" : "1";
                cconc.TrasladarIVA = ivaCalculado == 0.00M ? "0" : "1";
                cconc.RetenerISR = isrR_Calculado == 0.00M ? "0" : "1";
                cconc.TrasladarIEPS = iepsCalculado == 0.00M ? "0" : "1";
                cconc.Importe = iva.ToString();
                cconc.UnidadMedida = "Parcialidad";
            }
            catch
            {
                throw new Exception("No se pudo calcular los impuestos");
            }

            cfd_new.Conceptos.Add(cconc);

            cfd_new.SubTotal = subTotal.ToString();
            cfd_new.Total = total.ToString();

            TimbradoOn = DAL.DAUtileriasSQL.ObtenerParametro(cnx, cfd_new.IdCompania, cfd_new.IdSucursal, "PAC");
            // When the "PAC" parameter matches neither value, Timbrador keeps whatever CFD sets by
            // default.
            if (TimbradoOn == ((int)PAC.TimbreFiscal).ToString())
            {
                cfd_new.Timbrador = CFD.PAC.TimbreFiscal;
            }
            else if (TimbradoOn == ((int)PAC.Elvovia).ToString())
            {
                cfd_new.Timbrador = CFD.PAC.Elvovia;
            }

            // Listado de regimenes fiscales
            cfd_new.RegimenesFiscales = cfd.RegimenesFiscales;


            //Impuestos
            cfd_new.Impuestos.TotalImpuestosTrasladados = ivaCalculado.ToString();
            cfd_new.Impuestos.TotalImpuestosRetenidos = ivaR_Calculado.ToString();

            //Importes
            cfd_new.Descuento = "0.00";

            BrameLix.BRL.CFDImpuestosTraslados imptCFD;
            if (ivaCalculado > 0.00M)
            {
                imptCFD = new CFDImpuestosTraslados();
                imptCFD.Impuesto = "IVA";
                imptCFD.Importe = ivaCalculado.ToString();
                imptCFD.Tasa = DAL.DAUtileriasSQL.EjecutarConsultaSQL(cnx, " select tasa from cfd_impuestos_traslados where id_cfd  = " + DAL.DAUtileriasSQL.NumeroParaSQL(cfd.IdCFD) + " and impuesto = 'IVA'");
                cfd_new.Impuestos.Traslados.Add(imptCFD);
            }
            //Agregado para el caso del ieps            
            if (iepsCalculado > 0.00M)
            {
                imptCFD = new CFDImpuestosTraslados();
                imptCFD.Impuesto = "IEPS";
                imptCFD.Importe = iepsCalculado.ToString();
                imptCFD.Tasa = DAL.DAUtileriasSQL.EjecutarConsultaSQL(cnx, " select tasa from cfd_impuestos_traslados where id_cfd  = " + DAL.DAUtileriasSQL.NumeroParaSQL(cfd.IdCFD) + " and impuesto = 'IEPS'");
                cfd_new.Impuestos.Traslados.Add(imptCFD);
            }

            BrameLix.BRL.CFDImpuestosRetenciones imprCFD;            
            if (ivaR_Calculado > 0.00M)
            {
                imprCFD = new CFDImpuestosRetenciones();
                imprCFD.Impuesto = "IVA";
                imprCFD.Tasa = DAL.DAUtileriasSQL.EjecutarConsultaSQL(cnx, " select tasa from cfd_impuestos_retenciones where id_cfd  = " + DAL.DAUtileriasSQL.NumeroParaSQL(cfd.IdCFD) + " and impuesto = 'IVA'");
                imprCFD.Importe = ivaR_Calculado.ToString();
                cfd_new.Impuestos.Retenciones.Add(imprCFD);
            }
            //Agregado para el caso del isr
            if (isrR_Calculado > 0.00M)
            {
                imprCFD = new CFDImpuestosRetenciones();
                imprCFD.Impuesto = "ISR";
                imprCFD.Tasa = DAL.DAUtileriasSQL.EjecutarConsultaSQL(cnx, " select tasa from cfd_impuestos_retenciones where id_cfd  = " + DAL.DAUtileriasSQL.NumeroParaSQL(cfd.IdCFD) + " and impuesto = 'ISR'");
                imprCFD.Importe = isrR_Calculado.ToString();
                cfd_new.Impuestos.Retenciones.Add(imprCFD);
            }

            cfd_new.Sello = "";

            //Datos del emisor
            cfd_new.PrepararDatosEmisorPorId(cnx,cfd.IdCompania,true);

            //Datos del receptor
            cfd_new.Receptor = cfd.Receptor;

            // When Validar on the original delivery address returns false, the delivery address is
            // copied field by field from the receiver. Otherwise the original's delivery address
            // is used.
            if (!cfd.Entrega.Validar(cnx, DAL.TipoAfectacionBD.Insertar))
            {
                cfd_new.Entrega.Calle = cfd.Receptor.Calle;
                cfd_new.Entrega.CodigoPostal = cfd.Receptor.CodigoPostal;
                cfd_new.Entrega.Colonia = cfd.Receptor.Colonia;
                cfd_new.Entrega.Estado = cfd.Receptor.Estado;
                cfd_new.Entrega.Localidad = cfd.Receptor.Localidad;
                cfd_new.Entrega.Municipio = cfd.Receptor.Municipio;
                cfd_new.Entrega.NumeroExterior = cfd.Receptor.NumeroExterior;
                cfd_new.Entrega.NumeroInterior = cfd.Receptor.NumeroInterior;
                cfd_new.Entrega.Pais = cfd.Receptor.Pais;
                cfd_new.Entrega.Referencia = cfd.Receptor.Referencia;
            }
            else
            {
                cfd_new.Entrega = cfd.Entrega;
            }

            cfd_new.IdAsociado = cfd.IdAsociado;
            cfd_new.IdMoneda = cfd.IdMoneda;

            //Pago
            cfd_new.CuentaPago = NumeroCheque;
            //Sentencia para obtener la clave del método de pago
            cfd_new.MetodoDePago = DAL.DAUtileriasSQL.EjecutarConsultaSQL(cnx, "SELECT clave FROM CFD_Metodos_Pago WHERE replace(Descripcion,' ','') = " + DAL.DAUtileriasSQL.CadenaParaSQL(TipoPago.ToString()) + " ");

            // Under "3" the original document is referenced by its stamp UUID. Otherwise it is
            // referenced by folio and series.
            if (DAL.DAConstantes.VersionCFD == "3")
            {
                cfd_new.FolioOriginal = cfd.Timbre.UUID;
            }
            else
            {
                cfd_new.FolioOriginal = cfd.Folio;
                cfd_new.SerieOriginal = cfd.Serie;
            }
            cfd_new.FechaFolioOriginal = cfd.Fecha;
            cfd_new.MontoOriginal = cfd.Total;

            //Si los regimenes son vacios, agrega el régimen fiscal con el que fué dado de alta la compañia
            if (cfd_new.RegimenesFiscales.Count == 0 && (cfd_new.Version == "2.2" | cfd_new.Version == "3.2"))
            {
                Companias compania = new Companias();
                compania.IdCompania = cfd_new.IdCompania;
                compania.Consultar(cnx);

                CFDRegimenesFiscales regimenCFD;
                foreach (RegimenesFiscales regimen in compania.RegimenFiscal)
                {
                    regimenCFD = new BrameLix.BRL.CFDRegimenesFiscales();
                    regimenCFD.Regimen = regimen.Regimen;
                    cfd_new.RegimenesFiscales.Add(regimenCFD);
                }
            }

            // The partial-payment invoice is saved and stamped like any new CFD.
            if (!cfd_new.Insertar(cnx, true, false, false))
            {
                mensajesSistema.AdicionarMensajes(cfd_new.MensajesSistema);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Cancelar Pagos.
        /// </summary>
        public bool Cancelar(DAL.DAConexion cnx)
        {
            bool error = true;

            bool transaccion = cnx.BeginTransaction();

            string query =
                " execute sp_ActualizarCancelacion  " +
                DAL.DAUtileriasSQL.NumeroParaSQL(this.IdCFD) + ", " +
                DAL.DAUtileriasSQL.NumeroParaSQL(this.IdPago) + ", " +
                Decimal.Parse(MontoPago) * Decimal.MinusOne + ", " +
                Decimal.Parse(SaldoAnterior) + ", " +
                Decimal.Parse(SaldoNuevo) + ", " +
                DAL.DAUtileriasSQL.CadenaParaSQL(Descripcion) + ", " +
                DAL.DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario);

            try
            {
                cnx.ExecuteNonQuery(query);

                if (transaccion) cnx.CommitTransaction();
            }
            catch (Exception ex)
            {
                mensajesSistema.RegistrarMensaje(ex.Message);

                if (transaccion) cnx.RollbackTransaction();
                error = false;
            }

            return error;
        }

        /// <summary>
        /// Obtener el documento XML del CFD i(Comprobante Fiscal por internet). Puede ser modificado.
        /// </summary>
        /// <returns>Cadena que contiene el XML.</returns>
        public XmlDocument ObtenerXMLCFDi()
        {
            // Builds the payments complement (Pagos20) and fills cadenaOriginal alongside it.
            // Every attribute that is written and also appended to cadenaOriginal must be appended
            // in the same order it is added to the XML. Moving an attribute block therefore
            // changes the signing string.
            String pagoIIVersion = "Pagos20";

            String pagoNS = "http://www.sat.gob.mx/" + pagoIIVersion;

            // The original string opens with "||". Each appended value is followed by "|", and a
            // final "|" is added at the end. With two values A and B the result is "||A|B||".
            cadenaOriginal = "||";

            //Comprobante fiscal
            XmlDocument xmlCFDi = new XmlDocument();

            XmlDeclaration declaration;
            declaration = xmlCFDi.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root = xmlCFDi.DocumentElement;
            xmlCFDi.InsertBefore(declaration, root);

            // root is a moving cursor, not a fixed root. Every AppendChild that descends into a
            // new element must be matched by exactly one root = ParentNode further down. Otherwise
            // the attributes that follow land on the wrong element.
            root = xmlCFDi.CreateElement("pago20" ,"Pagos", pagoNS);
            xmlCFDi.AppendChild(root);

            XmlAttribute xmlAttr;

            xmlAttr = xmlCFDi.CreateAttribute("Version");
            xmlAttr.Value = FormatearDatoParaCFD(this.Version);
            root.Attributes.Append(xmlAttr);
            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

            xmlAttr = xmlCFDi.CreateAttribute("xmlns:xsi");
            xmlAttr.Value = "http://www.w3.org/2001/XMLSchema-instance";
            root.Attributes.Append(xmlAttr);

            xmlAttr = xmlCFDi.CreateAttribute("xsi:schemaLocation",
                "http://www.w3.org/2001/XMLSchema-instance");

            xmlAttr.Value = "http://www.sat.gob.mx/Pagos20 http://www.sat.gob.mx/sitio_internet/cfd/Pagos/Pagos20.xsd ";
            
            root.Attributes.Append(xmlAttr);

            xmlAttr = xmlCFDi.CreateAttribute("xmlns:pago20");
            xmlAttr.Value = "http://www.sat.gob.mx/Pagos20";
            root.Attributes.Append(xmlAttr);

            // One Totales element is written per entry in PTotales. The cursor returns to Pagos at
            // the end of each pass.
            foreach (CFDPagosTotales Tot in PTotales)
            {
                root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"Totales", pagoNS));

                // In factoraje mode the total also includes Monto_F. Thousands commas are stripped
                // first, so "1,250.00" becomes 1250.00, and a MontoTotalPagos of 1000 then becomes
                // 2250.00.
                if (EsFactoraje == true)
                {
                    xmlAttr = xmlCFDi.CreateAttribute("MontoTotalPagos");
                    xmlAttr.Value = FormatearDatoParaCFD((Decimal.Parse(Tot.MontoTotalPagos) + Decimal.Parse(Monto_F.Replace(",", ""))).ToString());
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                }
                else
                {
                    xmlAttr = xmlCFDi.CreateAttribute("MontoTotalPagos");
                    xmlAttr.Value = FormatearDatoParaCFD(Tot.MontoTotalPagos);
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                }

                //Campos opcionales
                if (Decimal.Parse(Tot.TotalTrasladoImpuestoIVA16) > 0.00M)
                {
                    xmlAttr = xmlCFDi.CreateAttribute("TotalTrasladosBaseIVA16");
                    xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(Tot.TotalTrasladosBaseIVA16).ToString("0.00"));
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    xmlAttr = xmlCFDi.CreateAttribute("TotalTrasladosImpuestoIVA16");
                    xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(Tot.TotalTrasladoImpuestoIVA16).ToString("0.00"));
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                }

                if (Decimal.Parse(Tot.TotalTrasladoImpuestoIVA8) > 0.00M)
                {
                    xmlAttr = xmlCFDi.CreateAttribute("TotalTrasladosBaseIVA8");
                    xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(Tot.TotalTrasladosBaseIVA8).ToString("0.00"));
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    xmlAttr = xmlCFDi.CreateAttribute("TotalTrasladosImpuestoIVA8");
                    xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(Tot.TotalTrasladoImpuestoIVA8).ToString("0.00"));
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                }

                // This group is gated on the base rather than on the tax amount, because the tax
                // for this rate can be zero while the base is not.
                if (Decimal.Parse(Tot.TotalTrasladosBaseIVA0) > 0.00M)
                {
                    xmlAttr = xmlCFDi.CreateAttribute("TotalTrasladosBaseIVA0");
                    // Unlike the groups above, these values keep the precision they were parsed
                    // with, because no "0.00" format is applied.
                    xmlAttr.Value = Decimal.Parse(Tot.TotalTrasladosBaseIVA0).ToString();
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    xmlAttr = xmlCFDi.CreateAttribute("TotalTrasladosImpuestoIVA0");
                    xmlAttr.Value = Decimal.Parse(Tot.TotalTrasladoImpuestoIVA0).ToString();
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                }

                if (Decimal.Parse(Tot.TotalTrasladosBaseIVAExento) > 0.00M)
                {
                    xmlAttr = xmlCFDi.CreateAttribute("TotalTrasladosBaseIVAExento");
                    xmlAttr.Value = Decimal.Parse(Tot.TotalTrasladosBaseIVAExento).ToString();
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                }

                if (Decimal.Parse(Tot.TotalRetencionesIVA) > 0.00M)
                {
                    xmlAttr = xmlCFDi.CreateAttribute("TotalRetencionesIVA");
                    // This value is the raw string, without a Decimal round-trip or
                    // FormatearDatoParaCFD.
                    xmlAttr.Value = Tot.TotalRetencionesIVA.ToString();
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                }

                if (Decimal.Parse(Tot.TotalRetencionesISR) > 0.00M)
                {
                    xmlAttr = xmlCFDi.CreateAttribute("TotalRetencionesISR");
                    xmlAttr.Value = Decimal.Parse(Tot.TotalRetencionesISR).ToString("0.00");
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                }

                if (Decimal.Parse(Tot.TotalRetencionesIEPS) > 0.00M)
                {
                    xmlAttr = xmlCFDi.CreateAttribute("TotalRetencionesIEPS");
                    xmlAttr.Value = Decimal.Parse(Tot.TotalRetencionesIEPS).ToString("0.00");
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                }
                

                // Returns the cursor from Totales to Pagos, so that the next Totales or the Pago
                // element is created as a sibling.
                root = (XmlElement)root.ParentNode;
            }

                // The Pago element stays open as the cursor until the payment-level attributes
                // have been written further down. All DoctoRelacionado and ImpuestosP children are
                // nested inside it first.
                root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20","Pago", pagoNS));

                foreach (CFDPagosComplemento pay in DoctoRel)
                {
                    root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"DoctoRelacionado", pagoNS));
                    xmlAttr = xmlCFDi.CreateAttribute("IdDocumento");
                    xmlAttr.Value = FormatearDatoParaCFD(pay.IdDocumento);
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    // The condition tests the payment's own Serie, but the value written comes
                    // from the related document. A document's Serie is omitted whenever the
                    // payment Serie is blank.
                    if ((Serie ?? "").Trim() != "")
                    {
                        xmlAttr = xmlCFDi.CreateAttribute("Serie");
                        xmlAttr.Value = FormatearDatoParaCFD(pay.Serie);
                        root.Attributes.Append(xmlAttr);
                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                    }

                    if ((pay.Folio ?? "").Trim() != "")
                    {                  
                        xmlAttr = xmlCFDi.CreateAttribute("Folio");
                        xmlAttr.Value = FormatearDatoParaCFD(pay.Folio);
                        root.Attributes.Append(xmlAttr);
                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                    }

                    xmlAttr = xmlCFDi.CreateAttribute("MonedaDR");
                    xmlAttr.Value = FormatearDatoParaCFD(pay.MonedaDR);
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                    
                    xmlAttr = xmlCFDi.CreateAttribute("EquivalenciaDR");
                    // When the document currency equals the payment currency, the equivalence is
                    // exactly "1". Otherwise it is 1 divided by TipoCambioDR rounded to 10 places.
                    // For example, 20 gives "0.0500000000". A TipoCambioDR of zero throws
                    // DivideByZeroException.
                    if (pay.MonedaDR == this.idMoneda)
                    {
                        xmlAttr.Value = "1";
                    }
                    else
                    {                        
                        xmlAttr.Value = FormatearDatoParaCFD((1 / Math.Round(Decimal.Parse(pay.TipoCambioDR), 10)).ToString("0.0000000000"));
                    }
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    xmlAttr = xmlCFDi.CreateAttribute("NumParcialidad");
                    xmlAttr.Value = FormatearDatoParaCFD(pay.NumParcialidad);
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    xmlAttr = xmlCFDi.CreateAttribute("ImpSaldoAnt");
                    xmlAttr.Value = FormatearDatoParaCFD(pay.SaldoAnterior);
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";


                    xmlAttr = xmlCFDi.CreateAttribute("ImpPagado");

                    if (pay.MonedaDR == this.idMoneda)
                    {
                        xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(pay.MontoPagoDR).ToString("0.00"));
                    }
                    else
                    {
                        // Below 1, the rate is first rounded to 6 places and the quotient to 2.
                        // For example, 100 / 0.05 = 2000.00. Otherwise the amount is divided
                        // directly, so 100 / 20 gives "5.00".
                        if (Decimal.Parse(pay.TipoCambioDR) < 1)
                        {
                            xmlAttr.Value = FormatearDatoParaCFD(Math.Round(Decimal.Parse(pay.MontoPagoDR) / Math.Round(Decimal.Parse(pay.TipoCambioDR), 6), 2).ToString("0.00"));
                        }
                        else
                        {
                            xmlAttr.Value = FormatearDatoParaCFD((Decimal.Parse(pay.MontoPagoDR) / Decimal.Parse(pay.TipoCambioDR)).ToString("0.00"));
                        }

                    }
                    
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    xmlAttr = xmlCFDi.CreateAttribute("ImpSaldoInsoluto");
                    xmlAttr.Value = FormatearDatoParaCFD(pay.SaldoNuevo);
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    xmlAttr = xmlCFDi.CreateAttribute("ObjetoImpDR");
                    xmlAttr.Value = FormatearDatoParaCFD(pay.ObjetoImpDR);
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                        // Tax breakdown nodes are produced only for documents whose ObjetoImpDR is
                        // "02". Any other value leaves DoctoRelacionado without ImpuestosDR.
                        if (pay.ObjetoImpDR == "02")
                        {
                            root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"ImpuestosDR", pagoNS));

                            // RetencionesDR is created only if at least one PImp entry is a
                            // "Retencion". This avoids an empty container element.
                            bool existeRetencion = pay.PImp.Exists(x => x.TImp == "Retencion");

                            if (existeRetencion == true)
                            {
                                Decimal tb = Decimal.Zero;
                                string Tim = "";
                                string TiF = "";
                                Decimal TiO = Decimal.Zero;
                                Decimal Imp = Decimal.Zero;
                                Decimal tb2 = Decimal.Zero;
                                string Tim2 = "";
                                string TiF2 = "";
                                Decimal TiO2 = Decimal.Zero;
                                Decimal Imp2 = Decimal.Zero;

                                root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"RetencionesDR", pagoNS));

                                // Entries with the same ImpuestoDR are merged into one
                                // RetencionDR. BaseDR and ImporteDR are summed. TipoFactorDR and
                                // TasaOCuotaDR come from the last matching entry, so mixed rates
                                // under one code collapse into the last rate seen.
                                foreach (CFDPagosComplementoImpuestos pImp in pay.PImp)
                                {
                                    if (pImp.TImp == "Retencion")
                                    {
                                        if (pImp.ImpuestoDR == "001")
                                        {
                                            tb = tb + Decimal.Parse(pImp.BaseDR);
                                            Tim = pImp.ImpuestoDR;
                                            TiF = pImp.TipoFactorDR;
                                            TiO = Decimal.Parse(pImp.TasaOCuotaDR);
                                            Imp = Imp + Decimal.Parse(pImp.ImporteDR);
                                        }
                                            if (pImp.ImpuestoDR == "002")
                                            {
                                                tb2 = tb2 + Decimal.Parse(pImp.BaseDR);
                                                Tim2 = pImp.ImpuestoDR;
                                                TiF2 = pImp.TipoFactorDR;
                                                TiO2 = Decimal.Parse(pImp.TasaOCuotaDR);
                                                Imp2 = Imp2 + Decimal.Parse(pImp.ImporteDR);
                                            }



                                    }
                                }

                                // Tim stays "" when no entry with code "001" was seen, so no empty
                                // RetencionDR is written for it.
                                if (Tim == "001")
                                {
                                    root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20", "RetencionDR", pagoNS));

                                    xmlAttr = xmlCFDi.CreateAttribute("BaseDR");
                                    xmlAttr.Value = FormatearDatoParaCFD(tb.ToString("0.000000"));
                                    root.Attributes.Append(xmlAttr);
                                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                    xmlAttr = xmlCFDi.CreateAttribute("ImpuestoDR");
                                    xmlAttr.Value = FormatearDatoParaCFD(Tim);
                                    root.Attributes.Append(xmlAttr);
                                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                    xmlAttr = xmlCFDi.CreateAttribute("TipoFactorDR");
                                    xmlAttr.Value = FormatearDatoParaCFD(TiF);
                                    root.Attributes.Append(xmlAttr);
                                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                    xmlAttr = xmlCFDi.CreateAttribute("TasaOCuotaDR");
                                    xmlAttr.Value = FormatearDatoParaCFD(TiO.ToString("0.000000"));
                                    root.Attributes.Append(xmlAttr);
                                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                    xmlAttr = xmlCFDi.CreateAttribute("ImporteDR");
                                    xmlAttr.Value = FormatearDatoParaCFD(Imp.ToString("0.000000"));
                                    root.Attributes.Append(xmlAttr);
                                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";



                                    root = (XmlElement)root.ParentNode;
                                }

                                if (Tim2 == "002")
                                {
                                    root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20", "RetencionDR", pagoNS));

                                    xmlAttr = xmlCFDi.CreateAttribute("BaseDR");
                                    xmlAttr.Value = FormatearDatoParaCFD(tb2.ToString("0.000000"));
                                    root.Attributes.Append(xmlAttr);
                                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                    xmlAttr = xmlCFDi.CreateAttribute("ImpuestoDR");
                                    xmlAttr.Value = FormatearDatoParaCFD(Tim2);
                                    root.Attributes.Append(xmlAttr);
                                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                    xmlAttr = xmlCFDi.CreateAttribute("TipoFactorDR");
                                    xmlAttr.Value = FormatearDatoParaCFD(TiF2);
                                    root.Attributes.Append(xmlAttr);
                                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                    xmlAttr = xmlCFDi.CreateAttribute("TasaOCuotaDR");
                                    xmlAttr.Value = FormatearDatoParaCFD(TiO2.ToString("0.000000"));
                                    root.Attributes.Append(xmlAttr);
                                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                    xmlAttr = xmlCFDi.CreateAttribute("ImporteDR");
                                    xmlAttr.Value = FormatearDatoParaCFD(Imp2.ToString("0.000000"));
                                    root.Attributes.Append(xmlAttr);
                                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";



                                    root = (XmlElement)root.ParentNode;
                                }

                                // Closes RetencionesDR and returns to ImpuestosDR, so that
                                // TrasladosDR is its sibling.
                                root = (XmlElement)root.ParentNode;
                            }


                            //Traslados DR
                            bool existe = pay.PImp.Exists(x => x.TImp == "Traslado");

                            if (existe == true)
                            {
                                Decimal tb = Decimal.Zero;
                                string Tim = "";
                                string TiF = "";
                                Decimal TiO = Decimal.Zero;
                                Decimal Imp = Decimal.Zero;
                                Decimal tb2 = Decimal.Zero;
                                string TiF2 = "";
                                Decimal TiO2 = Decimal.Zero;
                                Decimal Imp2 = Decimal.Zero;
                                Decimal tb3 = Decimal.Zero;
                                string TiF3 = "";
                                Decimal TiO3 = Decimal.Zero;
                                Decimal Imp3 = Decimal.Zero;
                                Decimal tb4 = Decimal.Zero;
                                string TiF4 = "";
                                Decimal tb5 = Decimal.Zero;
                                string Tim5 = "";
                                string TiF5 = "";
                                Decimal TiO5 = Decimal.Zero;
                                Decimal Imp5 = Decimal.Zero;


                                //Porcentaje del traslado de IEPS para saber el caso 
                                string TiP5 = "";

                                root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"TrasladosDR", pagoNS));

                                // Code "002" entries are summed into four buckets by
                                // TImpPorcentaje: "16", "8", "0" and "Exento". Each BaseDR is
                                // rounded to 6 places before it is added. A TImpPorcentaje outside
                                // these four is ignored, apart from setting Tim.
                                foreach (CFDPagosComplementoImpuestos pImp in pay.PImp)
                                {
                                    if (pImp.TImp == "Traslado")
                                    {
                                        if (pImp.ImpuestoDR == "002")
                                        {
                                            if (pImp.TImpPorcentaje == "16")
                                            {
                                                tb = tb + Math.Round(Decimal.Parse(pImp.BaseDR), 6);
                                                Tim = pImp.ImpuestoDR;
                                                TiF = pImp.TipoFactorDR;
                                                TiO = Decimal.Parse(pImp.TasaOCuotaDR);
                                                Imp = Imp + Decimal.Parse(pImp.ImporteDR);
                                            }

                                            if (pImp.TImpPorcentaje == "8")
                                            {
                                                tb2 = tb2 + Math.Round(Decimal.Parse(pImp.BaseDR), 6);
                                                // All four buckets share Tim. It only marks that
                                                // some "002" transfer was seen, which the check at
                                                // the next block relies on.
                                                Tim = pImp.ImpuestoDR;
                                                TiF2 = pImp.TipoFactorDR;
                                                TiO2 = Decimal.Parse(pImp.TasaOCuotaDR);
                                                Imp2 = Imp2 + Decimal.Parse(pImp.ImporteDR);
                                            }

                                            if (pImp.TImpPorcentaje == "0")
                                            {
                                                tb3 = tb3 + Math.Round(Decimal.Parse(pImp.BaseDR), 6);
                                                Tim = pImp.ImpuestoDR;
                                                TiF3 = pImp.TipoFactorDR;
                                                TiO3 = Decimal.Parse(pImp.TasaOCuotaDR);
                                                Imp3 = Imp3 + Decimal.Parse(pImp.ImporteDR);
                                            }

                                            // Exempt entries contribute only a base and a factor
                                            // type. The exempt TrasladoDR therefore carries no
                                            // TasaOCuotaDR or ImporteDR.
                                            if (pImp.TImpPorcentaje == "Exento")
                                            {
                                                tb4 = tb4 + Math.Round(Decimal.Parse(pImp.BaseDR), 6);
                                                Tim = pImp.ImpuestoDR;
                                                TiF4 = pImp.TipoFactorDR;                                                
                                            }
                                        }

                                        if (pImp.ImpuestoDR == "003")
                                        {
                                            // For code "003" the last entry decides whether the
                                            // rate and amount attributes are written. Its
                                            // TImpPorcentaje is kept in TiP5 for that purpose.
                                            TiP5 = pImp.TImpPorcentaje;
                                            tb5 = tb5 + Math.Round(Decimal.Parse(pImp.BaseDR), 6);
                                            Tim5 = pImp.ImpuestoDR;
                                            TiF5 = pImp.TipoFactorDR;

                                            // Exempt "003" entries skip parsing TasaOCuotaDR and
                                            // ImporteDR, so those fields may be blank on them.
                                            if (pImp.TImpPorcentaje != "Exento")
                                            {
                                                TiO5 = Decimal.Parse(pImp.TasaOCuotaDR);
                                                Imp5 = Imp5 + Decimal.Parse(pImp.ImporteDR);
                                            }
                                        }
                                    } 
                                }

                                //Comparaciones para validar si hay cantidad mayor que 0
                                if(Tim == "002"){
                                    // Each bucket becomes a TrasladoDR only when its summed base
                                    // is positive. A bucket with a zero base is skipped even if
                                    // Tim is set.
                                    if(tb>0){
                                        root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"TrasladoDR", pagoNS));

                                        xmlAttr = xmlCFDi.CreateAttribute("BaseDR");
                                        xmlAttr.Value = FormatearDatoParaCFD(tb.ToString("0.000000"));
                                        root.Attributes.Append(xmlAttr);
                                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        xmlAttr = xmlCFDi.CreateAttribute("ImpuestoDR");
                                        xmlAttr.Value = FormatearDatoParaCFD(Tim);
                                        root.Attributes.Append(xmlAttr);
                                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        xmlAttr = xmlCFDi.CreateAttribute("TipoFactorDR");
                                        xmlAttr.Value = FormatearDatoParaCFD(TiF);
                                        root.Attributes.Append(xmlAttr);
                                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                            xmlAttr = xmlCFDi.CreateAttribute("TasaOCuotaDR");
                                            xmlAttr.Value = FormatearDatoParaCFD(TiO.ToString("0.000000"));
                                            root.Attributes.Append(xmlAttr);
                                            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                            xmlAttr = xmlCFDi.CreateAttribute("ImporteDR");
                                            xmlAttr.Value = FormatearDatoParaCFD(Imp.ToString("0.000000"));
                                            root.Attributes.Append(xmlAttr);
                                            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        root = (XmlElement)root.ParentNode;
                                    }

                                    if(tb2>0){
                                        root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"TrasladoDR", pagoNS));
                                        xmlAttr = xmlCFDi.CreateAttribute("BaseDR");
                                        xmlAttr.Value = FormatearDatoParaCFD(tb2.ToString("0.000000"));
                                        root.Attributes.Append(xmlAttr);
                                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        xmlAttr = xmlCFDi.CreateAttribute("ImpuestoDR");
                                        xmlAttr.Value = FormatearDatoParaCFD(Tim);
                                        root.Attributes.Append(xmlAttr);
                                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        xmlAttr = xmlCFDi.CreateAttribute("TipoFactorDR");
                                        xmlAttr.Value = FormatearDatoParaCFD(TiF2);
                                        root.Attributes.Append(xmlAttr);
                                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                            xmlAttr = xmlCFDi.CreateAttribute("TasaOCuotaDR");
                                            xmlAttr.Value = FormatearDatoParaCFD(TiO2.ToString("0.000000"));
                                            root.Attributes.Append(xmlAttr);
                                            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                            xmlAttr = xmlCFDi.CreateAttribute("ImporteDR");
                                            xmlAttr.Value = FormatearDatoParaCFD(Imp2.ToString("0.000000"));
                                            root.Attributes.Append(xmlAttr);
                                            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        root = (XmlElement)root.ParentNode;
                                    }

                                    if(tb3>0){
                                        root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"TrasladoDR", pagoNS));
                                        xmlAttr = xmlCFDi.CreateAttribute("BaseDR");
                                        xmlAttr.Value = FormatearDatoParaCFD(tb3.ToString("0.000000"));
                                        root.Attributes.Append(xmlAttr);
                                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        xmlAttr = xmlCFDi.CreateAttribute("ImpuestoDR");
                                        xmlAttr.Value = FormatearDatoParaCFD(Tim);
                                        root.Attributes.Append(xmlAttr);
                                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        xmlAttr = xmlCFDi.CreateAttribute("TipoFactorDR");
                                        xmlAttr.Value = FormatearDatoParaCFD(TiF3);
                                        root.Attributes.Append(xmlAttr);
                                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                            xmlAttr = xmlCFDi.CreateAttribute("TasaOCuotaDR");
                                            xmlAttr.Value = FormatearDatoParaCFD(TiO3.ToString("0.000000"));
                                            root.Attributes.Append(xmlAttr);
                                            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                            xmlAttr = xmlCFDi.CreateAttribute("ImporteDR");
                                            xmlAttr.Value = FormatearDatoParaCFD(Imp3.ToString("0.000000"));
                                            root.Attributes.Append(xmlAttr);
                                            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        root = (XmlElement)root.ParentNode;
                                    }

                                    if(tb4>0){
                                        root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"TrasladoDR", pagoNS));
                                        xmlAttr = xmlCFDi.CreateAttribute("BaseDR");
                                        xmlAttr.Value = FormatearDatoParaCFD(tb4.ToString("0.000000"));
                                        root.Attributes.Append(xmlAttr);
                                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        xmlAttr = xmlCFDi.CreateAttribute("ImpuestoDR");
                                        xmlAttr.Value = FormatearDatoParaCFD(Tim);
                                        root.Attributes.Append(xmlAttr);
                                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        xmlAttr = xmlCFDi.CreateAttribute("TipoFactorDR");
                                        xmlAttr.Value = FormatearDatoParaCFD(TiF4);
                                        root.Attributes.Append(xmlAttr);
                                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        root = (XmlElement)root.ParentNode;
                                    }
                                }

                                if(Tim5 == "003"){
                                    root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"TrasladoDR", pagoNS));
                                    xmlAttr = xmlCFDi.CreateAttribute("BaseDR");
                                    xmlAttr.Value = FormatearDatoParaCFD(tb5.ToString("0.000000"));
                                    root.Attributes.Append(xmlAttr);
                                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        xmlAttr = xmlCFDi.CreateAttribute("ImpuestoDR");
                                        xmlAttr.Value = FormatearDatoParaCFD(Tim5);
                                        root.Attributes.Append(xmlAttr);
                                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        xmlAttr = xmlCFDi.CreateAttribute("TipoFactorDR");
                                        xmlAttr.Value = FormatearDatoParaCFD(TiF5);
                                        root.Attributes.Append(xmlAttr);
                                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                        if (TiP5 != "Exento")
                                        {
                                            xmlAttr = xmlCFDi.CreateAttribute("TasaOCuotaDR");
                                            xmlAttr.Value = FormatearDatoParaCFD(TiO5.ToString("0.000000"));
                                            root.Attributes.Append(xmlAttr);
                                            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                            xmlAttr = xmlCFDi.CreateAttribute("ImporteDR");
                                            xmlAttr.Value = FormatearDatoParaCFD(Imp5.ToString("0.000000"));
                                            root.Attributes.Append(xmlAttr);
                                            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                                        }

                                        root = (XmlElement)root.ParentNode;
                                }
                                // Closes TrasladosDR and returns to ImpuestosDR.
                                root = (XmlElement)root.ParentNode;
                            }
                            // Closes ImpuestosDR and returns to DoctoRelacionado.
                            root = (XmlElement)root.ParentNode;
                        }
                        // Closes DoctoRelacionado and returns to Pago, so that the next document
                        // is added as a sibling.
                        root = (XmlElement)root.ParentNode;
                }

                //Comprobar si existen retenciones o traslados
                bool boolExTR = false;
                bool boolExTT = false;

                string tWebPack = "";
                string tIEPS = "";
                string tIVA = "";
                string tIEPSD = "";

                // Despite their names, TasaWP, TasaI8, TasaI0, TasaIExe and TasaIEPS hold
                // accumulated bases. The rates themselves are kept in TasaWPC, TasaI8C, TasaI0C
                // and TasaIEPSD.
                string TasaWP = "0";
                string TasaI8 = "0";
                string TasaI0 = "0";
                string TasaIExe = "0";
                string TasaIEPS = "0";

                string tFWP = "";
                string tFI8 = "";
                string tFI0 = "";
                string tFIExe = "";
                string tFIEPSD = "";

                // These running totals are kept as strings and re-parsed on every step. Their
                // format depends on the current culture matching the one used by Decimal.Parse.
                string ImpP1 = "0";
                string ImpP2 = "0";
                string ImpP3 = "0";
                string ImpP4 = "0";
                string ImpP6 = "0";
                string ImpP5 = "0";

                string TasaWPC = "";
                string TasaI8C = "";
                string TasaI0C = "";
                string TasaIEPSD = "";

                string tiIEPS = "";

                bool boolVxiva = false;

                string TasaMonto = "";

                foreach (CFDPagosComplemento pay in DoctoRel)
                {               
                    string LImpuestosI = "0";
                    string LImpuestosII = "0";
                    string LImpuestosIII = "0";
                    string LImpuestosIV = "0";
                    string LImpuestosV = "0";
                    string LImpuestosVI = "0";
                    string LImpuestosVII = "0";

                    string ImportePWP = "0";
                    string ImportePI8 = "0";
                    string ImportePI0 = "0";
                    string ImportePIEPSD = "0";

                    // Once either flag is true it stays true. Any single document with a retention
                    // or transfer is enough to open RetencionesP or TrasladosP.
                    if (boolExTR == false)
                    {
                        boolExTR = pay.PImp.Exists(x => x.TImp == "Retencion");
                    }

                    if (boolExTT == false)
                    {
                        boolExTT = pay.PImp.Exists(x => x.TImp == "Traslado");
                    } 

                    // ImpuestosP is written if any document has ObjetoImpDR "02".
                    if (pay.ObjetoImpDR == "02")
                    {
                        boolVxiva = true;
                    }

                    // TasaMonto is computed for every document, including those in the payment
                    // currency. TipoCambioDR must therefore always parse and be nonzero, or the
                    // method throws.
                    TasaMonto = (1 / Math.Round(Decimal.Parse(pay.TipoCambioDR), 6)).ToString("0.0000000000");

                    foreach (CFDPagosComplementoImpuestos pImp in pay.PImp)
                    {
                        if (pImp.TImp == "Retencion")
                        {
                            if (pImp.ImpuestoDR == "001")
                            {
                                tWebPack = pImp.ImpuestoDR;

                                if (pay.MonedaDR == this.idMoneda)
                                {
                                    LImpuestosI = (Decimal.Parse(LImpuestosI) + Decimal.Parse(pImp.ImporteDR)).ToString();
                                }
                                else
                                {
                                    // Both branches convert by the rounded TipoCambioDR. For a
                                    // rate of 20, TasaMonto is 0.05 (below 1), so 10 / 0.05 = 200.
                                    // For a rate of 0.05, TasaMonto is 20, so 10 * 20 = 200.
                                    if (Decimal.Parse(TasaMonto) < 1)
                                    {
                                        LImpuestosI = (Decimal.Parse(LImpuestosI) + (Math.Round(Decimal.Parse(pImp.ImporteDR), 6) / Decimal.Parse(TasaMonto))).ToString();
                                    }
                                    else
                                    {
                                        LImpuestosI = (Decimal.Parse(LImpuestosI) + (Math.Round(Decimal.Parse(pImp.ImporteDR), 6) * Decimal.Parse(TasaMonto))).ToString();
                                    }                                    
                                }                                
                            }

                            if (pImp.ImpuestoDR == "002")
                            {
                                tIEPS = pImp.ImpuestoDR;

                                if (pay.MonedaDR == this.idMoneda)
                                {
                                    LImpuestosII = (Decimal.Parse(LImpuestosII) + Decimal.Parse(pImp.ImporteDR)).ToString();
                                }
                                else
                                {
                                    if (Decimal.Parse(TasaMonto) < 1)
                                    {
                                        LImpuestosII = (Decimal.Parse(LImpuestosII) + (Math.Round(Decimal.Parse(pImp.ImporteDR), 6) / Decimal.Parse(TasaMonto))).ToString();
                                    }
                                    else
                                    {
                                        LImpuestosII = (Decimal.Parse(LImpuestosII) + (Math.Round(Decimal.Parse(pImp.ImporteDR), 6) * Decimal.Parse(TasaMonto))).ToString();
                                    }                                    
                                }
                            }
                        }

                        if (pImp.TImp == "Traslado")
                        {
                            if (pImp.ImpuestoDR == "002")
                            {
                                // The rate is matched as text. Only "16.000000", "0.160000" and
                                // "0.16" are recognised, and other spellings of the same value
                                // fall into no bucket.
                                if ((pImp.TasaOCuotaDR == "16.000000") || (pImp.TasaOCuotaDR == "0.160000") || (pImp.TasaOCuotaDR == "0.16"))
                                {
                                    if (pay.MonedaDR == this.idMoneda)
                                    {
                                        LImpuestosIII = (Decimal.Parse(LImpuestosIII) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6))).ToString();
                                    }
                                    else
                                    {
                                        if (Decimal.Parse(TasaMonto) < 1)
                                        {
                                            LImpuestosIII = (Decimal.Parse(LImpuestosIII) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6) / Decimal.Parse(TasaMonto))).ToString();
                                        }
                                        else
                                        {
                                            LImpuestosIII = (Decimal.Parse(LImpuestosIII) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6) * Decimal.Parse(TasaMonto))).ToString();
                                        }  
                                    }

                                    tIVA = pImp.ImpuestoDR;
                                    tFWP = pImp.TipoFactorDR;
                                    TasaWPC = pImp.TasaOCuotaDR;

                                    if (pay.MonedaDR == this.idMoneda)
                                    {
                                        ImportePWP = (Decimal.Parse(ImportePWP) + Decimal.Parse(pImp.ImporteDR)).ToString();
                                    }
                                    else
                                    {                                                                              
                                        if (Decimal.Parse(TasaMonto) < 1)
                                        {
                                            ImportePWP = (Decimal.Parse(ImportePWP) + (Math.Round(Decimal.Parse(pImp.ImporteDR), 6) / Decimal.Parse(TasaMonto))).ToString();
                                        }
                                        else
                                        {
                                            ImportePWP = (Decimal.Parse(ImportePWP) + (Math.Round(Decimal.Parse(pImp.ImporteDR), 6) * Decimal.Parse(TasaMonto))).ToString();
                                        }
                                    }
                                }

                                if ((pImp.TasaOCuotaDR == "8.000000") || (pImp.TasaOCuotaDR == "0.080000") || (pImp.TasaOCuotaDR == "0.08"))
                                {
                                    if (pay.MonedaDR == this.idMoneda)
                                    {
                                        LImpuestosIV = (Decimal.Parse(LImpuestosIV) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6))).ToString();
                                    }
                                    else
                                    {
                                        if (Decimal.Parse(TasaMonto) < 1)
                                        {
                                            LImpuestosIV = (Decimal.Parse(LImpuestosIV) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6) / Decimal.Parse(TasaMonto))).ToString();
                                        }
                                        else
                                        {
                                            LImpuestosIV = (Decimal.Parse(LImpuestosIV) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6) * Decimal.Parse(TasaMonto))).ToString();
                                        }
                                    }

                                    tIVA = pImp.ImpuestoDR;
                                    tFI8 = pImp.TipoFactorDR;
                                    TasaI8C = pImp.TasaOCuotaDR;

                                    if (pay.MonedaDR == this.idMoneda)
                                    {
                                        ImportePI8 = (Decimal.Parse(ImportePI8) + Decimal.Parse(pImp.ImporteDR)).ToString();
                                    }
                                    else
                                    {
                                        if (Decimal.Parse(TasaMonto) < 1)
                                        {
                                            ImportePI8 = (Decimal.Parse(ImportePI8) + (Math.Round(Decimal.Parse(pImp.ImporteDR), 6) / Decimal.Parse(TasaMonto))).ToString();
                                        }
                                        else
                                        {
                                            ImportePI8 = (Decimal.Parse(ImportePI8) + (Math.Round(Decimal.Parse(pImp.ImporteDR), 6) * Decimal.Parse(TasaMonto))).ToString();
                                        }
                                    }
                                }

                                // The exempt test comes first, and the zero-rate test is an
                                // else-if. An exempt entry with a "0" rate is therefore counted
                                // only as exempt.
                                if (pImp.TipoFactorDR == "Exento")
                                {
                                    if (pay.MonedaDR == this.idMoneda)
                                    {
                                        LImpuestosV = (Decimal.Parse(LImpuestosV) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6))).ToString();
                                    }
                                    else
                                    {
                                        if (Decimal.Parse(TasaMonto) < 1)
                                        {
                                            LImpuestosV = (Decimal.Parse(LImpuestosV) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6) / Decimal.Parse(TasaMonto))).ToString();
                                        }
                                        else
                                        {
                                            LImpuestosV = (Decimal.Parse(LImpuestosV) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6) * Decimal.Parse(TasaMonto))).ToString();
                                        }
                                    }

                                    tIVA = pImp.ImpuestoDR;
                                    tFIExe = pImp.TipoFactorDR;
                                }
                                else if ((pImp.TasaOCuotaDR == "0.000000") || (pImp.TasaOCuotaDR == "0.00") || (pImp.TasaOCuotaDR == "0"))
                                {
                                    if (pay.MonedaDR == this.idMoneda)
                                    {
                                        LImpuestosVII = (Decimal.Parse(LImpuestosVII) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6))).ToString();
                                    }
                                    else
                                    {
                                        if (Decimal.Parse(TasaMonto) < 1)
                                        {
                                            LImpuestosVII = (Decimal.Parse(LImpuestosVII) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6) / Decimal.Parse(TasaMonto))).ToString();
                                        }
                                        else
                                        {
                                            LImpuestosVII = (Decimal.Parse(LImpuestosVII) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6) * Decimal.Parse(TasaMonto))).ToString();
                                        }
                                    }

                                    tIVA = pImp.ImpuestoDR;
                                    tFI0 = pImp.TipoFactorDR;
                                    TasaI0C = pImp.TasaOCuotaDR;

                                    if (pay.MonedaDR == this.idMoneda)
                                    {
                                        ImportePI0 = (Decimal.Parse(ImportePI0) + Decimal.Parse(pImp.ImporteDR)).ToString();
                                    }
                                    else
                                    {
                                        if (Decimal.Parse(TasaMonto) < 1)
                                        {
                                            ImportePI0 = (Decimal.Parse(ImportePI0) + (Math.Round(Decimal.Parse(pImp.ImporteDR), 6) / Decimal.Parse(TasaMonto))).ToString();
                                        }
                                        else
                                        {
                                            ImportePI0 = (Decimal.Parse(ImportePI0) + (Math.Round(Decimal.Parse(pImp.ImporteDR), 6) * Decimal.Parse(TasaMonto))).ToString();
                                        }
                                    }
                                }                                
                            }
                            
                            if (pImp.ImpuestoDR == "003")
                            {
                                if (pay.MonedaDR == this.idMoneda)
                                {
                                    LImpuestosVI = (Decimal.Parse(LImpuestosVI) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6))).ToString();
                                }
                                else
                                {
                                    if (Decimal.Parse(TasaMonto) < 1)
                                    {
                                        LImpuestosVI = (Decimal.Parse(LImpuestosVI) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6) / Decimal.Parse(TasaMonto))).ToString();
                                    }
                                    else
                                    {
                                        LImpuestosVI = (Decimal.Parse(LImpuestosVI) + (Math.Round(Decimal.Parse(pImp.BaseDR), 6) * Decimal.Parse(TasaMonto))).ToString();
                                    }
                                }

                                tIEPSD = pImp.ImpuestoDR;
                                tFIEPSD = pImp.TipoFactorDR;
                                TasaIEPSD = pImp.TasaOCuotaDR;

                                // Exempt entries carry no amount, as in the DoctoRelacionado section.
                                if (pImp.TImpPorcentaje != "Exento")
                                {
                                    if (pay.MonedaDR == this.idMoneda)
                                    {
                                        ImportePIEPSD = (Decimal.Parse(ImportePIEPSD) + Decimal.Parse(pImp.ImporteDR)).ToString();
                                    }
                                    else
                                    {
                                        if (Decimal.Parse(TasaMonto) < 1)
                                        {
                                            // Unlike the other buckets, this amount is converted
                                            // without rounding ImporteDR to 6 places first.
                                            ImportePIEPSD = (Decimal.Parse(ImportePIEPSD) + (Decimal.Parse(pImp.ImporteDR) / Decimal.Parse(TasaMonto))).ToString();
                                        }
                                        else
                                        {
                                            ImportePIEPSD = (Decimal.Parse(ImportePIEPSD) + (Decimal.Parse(pImp.ImporteDR) * Decimal.Parse(TasaMonto))).ToString();
                                        }
                                    }
                                }

                                tiIEPS = pImp.TImpPorcentaje;
                            }
                        }
                    }

                    // Per-document totals are added to the payment totals only when positive. Each
                    // one is rounded to 6 places as it is added.
                    if (Decimal.Parse(LImpuestosI) > 0)
                    {
                        ImpP1 = (Decimal.Parse(ImpP1) + Math.Round(Decimal.Parse(LImpuestosI), 6)).ToString();
                    }

                    if (Decimal.Parse(LImpuestosII) > 0)
                    {
                        ImpP2 = (Decimal.Parse(ImpP2) + Math.Round(Decimal.Parse(LImpuestosII), 6)).ToString();
                    }

                    if (Decimal.Parse(LImpuestosIII) > 0)
                    {
                        TasaWP = (Decimal.Parse(TasaWP) + Decimal.Parse(LImpuestosIII)).ToString();
                        ImpP3 = (Decimal.Parse(ImpP3) + Math.Round(Decimal.Parse(ImportePWP), 6)).ToString();
                    }

                    if (Decimal.Parse(LImpuestosIV) > 0)
                    {
                        TasaI8 = (Decimal.Parse(TasaI8) + Decimal.Parse(LImpuestosIV)).ToString();
                        ImpP4 = (Decimal.Parse(ImpP4) + Math.Round(Decimal.Parse(ImportePI8), 6)).ToString();
                    }

                    if (Decimal.Parse(LImpuestosVII) > 0)
                    {
                        TasaI0 = (Decimal.Parse(TasaI0) + Decimal.Parse(LImpuestosVII)).ToString();
                        ImpP6 = (Decimal.Parse(ImpP6) + Math.Round(Decimal.Parse(ImportePI0), 6)).ToString();
                    }

                    if (Decimal.Parse(LImpuestosV) > 0)
                    {
                        TasaIExe = (Decimal.Parse(TasaIExe) + Decimal.Parse(LImpuestosV)).ToString();
                    }

                    if (Decimal.Parse(LImpuestosVI) > 0)
                    {
                        TasaIEPS = (Decimal.Parse(TasaIEPS) + Decimal.Parse(LImpuestosVI)).ToString();
                        ImpP5 = (Decimal.Parse(ImpP5) + Math.Round(Decimal.Parse(ImportePIEPSD), 6)).ToString();
                    }
                }

                if (boolVxiva == true)
                {
                    root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"ImpuestosP", pagoNS));

                    if (boolExTR == true)
                    {
                        root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"RetencionesP", pagoNS));

                        // Each ImpuestoP code found among the retentions yields one RetencionP
                        // carrying the summed amount for that code.
                        if (tWebPack == "001")
                        {
                            root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"RetencionP", pagoNS));
                            xmlAttr = xmlCFDi.CreateAttribute("ImpuestoP");
                            xmlAttr.Value = FormatearDatoParaCFD(tWebPack);
                            root.Attributes.Append(xmlAttr);
                            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("ImporteP");
                                xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(ImpP1).ToString("0.000000"));
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                            root = (XmlElement)root.ParentNode;
                        }

                        if (tIEPS == "002")
                        {
                            root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"RetencionP", pagoNS));
                            xmlAttr = xmlCFDi.CreateAttribute("ImpuestoP");
                            xmlAttr.Value = FormatearDatoParaCFD(tIEPS);
                            root.Attributes.Append(xmlAttr);
                            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("ImporteP");
                                xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(ImpP2).ToString("0.000000"));
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                            root = (XmlElement)root.ParentNode;
                        }


                        root = (XmlElement)root.ParentNode;
                    }

                    if (boolExTT == true)
                    {
                        root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"TrasladosP", pagoNS));

                        // TrasladoP elements are emitted in the order 16, 8, 0, exempt. Each is
                        // emitted only when its accumulated base is positive. TasaOCuotaP comes
                        // from the last document entry seen for that bucket.
                        if (tIVA == "002")
                        {
                            if (Decimal.Parse(TasaWP) > 0)
                            {
                                root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"TrasladoP", pagoNS));
                                xmlAttr = xmlCFDi.CreateAttribute("BaseP");
                                xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(TasaWP).ToString("0.000000"));
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("ImpuestoP");
                                xmlAttr.Value = FormatearDatoParaCFD(tIVA);
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("TipoFactorP");
                                xmlAttr.Value = FormatearDatoParaCFD(tFWP);
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("TasaOCuotaP");
                                xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(TasaWPC).ToString("0.000000"));
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("ImporteP");
                                xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(ImpP3).ToString("0.000000"));
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                root = (XmlElement)root.ParentNode;
                            }

                            if (Decimal.Parse(TasaI8) > 0)
                            {
                                root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"TrasladoP", pagoNS));
                                xmlAttr = xmlCFDi.CreateAttribute("BaseP");
                                xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(TasaI8).ToString("0.000000"));
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("ImpuestoP");
                                xmlAttr.Value = FormatearDatoParaCFD(tIVA);
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("TipoFactorP");
                                xmlAttr.Value = FormatearDatoParaCFD(tFI8);
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("TasaOCuotaP");
                                xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(TasaI8C).ToString("0.000000"));
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("ImporteP");
                                xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(ImpP4).ToString("0.000000"));
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                root = (XmlElement)root.ParentNode;
                            }

                            if (Decimal.Parse(TasaI0) > 0)
                            {
                                root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"TrasladoP", pagoNS));
                                xmlAttr = xmlCFDi.CreateAttribute("BaseP");
                                xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(TasaI0).ToString("0.000000"));
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("ImpuestoP");
                                xmlAttr.Value = FormatearDatoParaCFD(tIVA);
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("TipoFactorP");
                                xmlAttr.Value = FormatearDatoParaCFD(tFI0);
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("TasaOCuotaP");
                                xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(TasaI0C).ToString("0.000000"));
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("ImporteP");
                                xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(ImpP6).ToString("0.000000"));
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                root = (XmlElement)root.ParentNode;
                            }

                            if (Decimal.Parse(TasaIExe) > 0)
                            {
                                root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"TrasladoP", pagoNS));
                                xmlAttr = xmlCFDi.CreateAttribute("BaseP");
                                xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(TasaIExe).ToString("0.000000"));
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("ImpuestoP");
                                xmlAttr.Value = FormatearDatoParaCFD(tIVA);
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("TipoFactorP");
                                xmlAttr.Value = FormatearDatoParaCFD(tFIExe);
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                root = (XmlElement)root.ParentNode;
                            }
                        }


                        if (tIEPSD == "003")
                        {
                            // Gated on the accumulated base, as the IVA blocks are, so an exempt
                            // last entry without a rate still yields its TrasladoP.
                            if (Decimal.Parse(TasaIEPS) > 0)
                            {
                                root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"TrasladoP", pagoNS));
                                xmlAttr = xmlCFDi.CreateAttribute("BaseP");
                                xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(TasaIEPS).ToString("0.000000"));
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("ImpuestoP");
                                xmlAttr.Value = FormatearDatoParaCFD(tIEPSD);
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                xmlAttr = xmlCFDi.CreateAttribute("TipoFactorP");
                                xmlAttr.Value = FormatearDatoParaCFD(tFIEPSD);
                                root.Attributes.Append(xmlAttr);
                                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";


                                // When the last seen "003" entry is exempt, the rate and amount
                                // attributes are omitted, matching the exempt form used in the
                                // DoctoRelacionado section.
                                if(tiIEPS != "Exento")
                                {
                                    xmlAttr = xmlCFDi.CreateAttribute("TasaOCuotaP");
                                    xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(TasaIEPSD).ToString("0.000000"));
                                    root.Attributes.Append(xmlAttr);
                                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                                    xmlAttr = xmlCFDi.CreateAttribute("ImporteP");
                                    xmlAttr.Value = FormatearDatoParaCFD(Decimal.Parse(ImpP5).ToString("0.000000"));
                                    root.Attributes.Append(xmlAttr);
                                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                                }   
                            }

                            root = (XmlElement)root.ParentNode;
                        }

                        root = (XmlElement)root.ParentNode;
                    }

                    // Closes ImpuestosP and returns to Pago, so that the payment attributes below
                    // are set on Pago.
                    root = (XmlElement)root.ParentNode;

                }

            // These payment attributes are written only after all children. In the original string
            // they therefore follow the document and tax values.
            xmlAttr = xmlCFDi.CreateAttribute("FechaPago");
            xmlAttr.Value = FechaTransaccion.ToString("yyyy-MM-ddTHH:mm:ss");
            root.Attributes.Append(xmlAttr);
            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

            xmlAttr = xmlCFDi.CreateAttribute("FormaDePagoP");
            xmlAttr.Value = FormatearDatoParaCFD(TipoPago);
            root.Attributes.Append(xmlAttr);
            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

            xmlAttr = xmlCFDi.CreateAttribute("MonedaP");
            xmlAttr.Value = FormatearDatoParaCFD(idMoneda);
            root.Attributes.Append(xmlAttr);
            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";


            // For MXN the rate is always "1". For other currencies TipoCambioP is written with 6
            // decimals, and only when TipoCambio is not blank.
            if (idMoneda != "MXN")
            {
                if ((TipoCambio ?? "").Trim() != "")
                {
                    xmlAttr = xmlCFDi.CreateAttribute("TipoCambioP");
                    xmlAttr.Value = Decimal.Parse(TipoCambio).ToString("0.000000");
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                }
            }
            else
            {
                xmlAttr = xmlCFDi.CreateAttribute("TipoCambioP");
                xmlAttr.Value = "1";
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
            }

            xmlAttr = xmlCFDi.CreateAttribute("Monto");

            try
            {
                // If MontoPago does not parse, Monto is written as an empty value rather than
                // throwing, and an empty field is added to the original string.
                xmlAttr.Value = Decimal.Parse(MontoPago).ToString("0.00");
            }
            catch
            {
                xmlAttr.Value = "";
            }
            
            root.Attributes.Append(xmlAttr);
            cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

            if ((NumeroCheque ?? "").Trim() != "")
            {
                xmlAttr = xmlCFDi.CreateAttribute("NumOperacion");
                xmlAttr.Value = FormatearDatoParaCFD(NumeroCheque);
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
            }

            if ((RfcOrdenante ?? "").Trim() != "")
            {
                xmlAttr = xmlCFDi.CreateAttribute("RfcEmisorCtaOrd");
                xmlAttr.Value = FormatearDatoParaCFD(RfcOrdenante);
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
            }

            if ((BancoOrdenante ?? "").Trim() != "")
            {
                xmlAttr = xmlCFDi.CreateAttribute("NomBancoOrdExt");
                xmlAttr.Value = FormatearDatoParaCFD(BancoOrdenante);
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
            }

            if ((CuentaOrdenante ?? "").Trim() != "")
            {
                xmlAttr = xmlCFDi.CreateAttribute("CtaOrdenante");
                xmlAttr.Value = FormatearDatoParaCFD(CuentaOrdenante);
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
            }

            if ((RfcReceptor ?? "").Trim() != "")
            {
                xmlAttr = xmlCFDi.CreateAttribute("RfcEmisorCtaBen");
                xmlAttr.Value = FormatearDatoParaCFD(RfcReceptor);
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
            }

            if ((CuentaReceptor ?? "").Trim() != "")
            {
                xmlAttr = xmlCFDi.CreateAttribute("CtaBeneficiario");
                xmlAttr.Value = FormatearDatoParaCFD(CuentaReceptor);
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
            }

            // Any non-empty TipoCadPago writes the fixed value "01". CertPago, CadPago and
            // SelloPago are then written even when they are blank.
            if ((TipoCadPago != ""))
            {
                xmlAttr = xmlCFDi.CreateAttribute("TipoCadPago");
                xmlAttr.Value = FormatearDatoParaCFD("01");
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                xmlAttr = xmlCFDi.CreateAttribute("CertPago");
                xmlAttr.Value = FormatearDatoParaCFD(CertPago);
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                xmlAttr = xmlCFDi.CreateAttribute("CadPago");
                xmlAttr.Value = FormatearDatoParaCFD(CadPago);
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                xmlAttr = xmlCFDi.CreateAttribute("SelloPago");
                xmlAttr.Value = FormatearDatoParaCFD(SelloPago);
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
            }

            // Closes the first Pago and returns the cursor to Pagos.
            root = (XmlElement)root.ParentNode;

            // Factoraje adds a second Pago with one DoctoRelacionado per factoraje entry. It uses
            // fixed values for FormaDePagoP ("17"), NumParcialidad ("1") and ObjetoImpDR ("01").
            if (EsFactoraje == true)
            {
                root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"Pago", pagoNS));

                foreach (CFDFactoraje Fac in factoraje)
                {
                    root = (XmlElement)root.AppendChild(xmlCFDi.CreateElement("pago20" ,"DoctoRelacionado", pagoNS));
                    xmlAttr = xmlCFDi.CreateAttribute("IdDocumento");
                    xmlAttr.Value = FormatearDatoParaCFD(Fac.UUID);
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    if ((Serie ?? "").Trim() != "")
                    {
                        xmlAttr = xmlCFDi.CreateAttribute("Serie");
                        xmlAttr.Value = FormatearDatoParaCFD(Fac.Serie);
                        root.Attributes.Append(xmlAttr);
                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                    }

                    if ((Fac.Folio ?? "").Trim() != "")
                    {
                        xmlAttr = xmlCFDi.CreateAttribute("Folio");
                        xmlAttr.Value = FormatearDatoParaCFD(Fac.Folio);
                        root.Attributes.Append(xmlAttr);
                        cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";
                    }

                    xmlAttr = xmlCFDi.CreateAttribute("MonedaDR");
                    xmlAttr.Value = FormatearDatoParaCFD(Fac.MonedaP);
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    xmlAttr = xmlCFDi.CreateAttribute("EquivalenciaDR");
                    if (Fac.MonedaP == this.idMoneda)
                    {
                        xmlAttr.Value = "1";
                    }
                    else
                    {
                        // Here the equivalence is the stored TipoCambioDR string, not the computed
                        // 1/rate used for the ordinary documents.
                        xmlAttr.Value = FormatearDatoParaCFD(Fac.TipoCambioDR);
                    }
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    xmlAttr = xmlCFDi.CreateAttribute("NumParcialidad");
                    xmlAttr.Value = FormatearDatoParaCFD("1");
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    xmlAttr = xmlCFDi.CreateAttribute("ImpSaldoAnt");
                    // Thousands commas are removed so that "1,250.00" is written as "1250.00".
                    xmlAttr.Value = FormatearDatoParaCFD(Fac.SaldoAnterior.Replace(",", ""));
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    xmlAttr = xmlCFDi.CreateAttribute("ImpPagado");
                    xmlAttr.Value = FormatearDatoParaCFD(Fac.ImportePagado.Replace(",", ""));
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    xmlAttr = xmlCFDi.CreateAttribute("ImpSaldoInsoluto");
                    xmlAttr.Value = FormatearDatoParaCFD(Fac.SaldoNuevo.Replace(",", ""));
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                    xmlAttr = xmlCFDi.CreateAttribute("ObjetoImpDR");
                    xmlAttr.Value = FormatearDatoParaCFD("01");
                    root.Attributes.Append(xmlAttr);
                    cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";


                    root = (XmlElement)root.ParentNode;
                }
                xmlAttr = xmlCFDi.CreateAttribute("FechaPago");
                xmlAttr.Value = FechaTransaccion.ToString("yyyy-MM-ddTHH:mm:ss");
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                xmlAttr = xmlCFDi.CreateAttribute("FormaDePagoP");
                xmlAttr.Value = FormatearDatoParaCFD("17");
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                xmlAttr = xmlCFDi.CreateAttribute("MonedaP");
                xmlAttr.Value = FormatearDatoParaCFD(idMoneda);
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                xmlAttr = xmlCFDi.CreateAttribute("TipoCambioP");
                if (idMoneda != "MXN")
                {
                    // TipoCambio is written raw, without the 6-decimal formatting used in the
                    // first Pago.
                    xmlAttr.Value = TipoCambio.ToString();
                }
                else 
                {
                    xmlAttr.Value = "1";
                }
                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";

                xmlAttr = xmlCFDi.CreateAttribute("Monto");

                try
                {
                    // Monto_F has its thousands commas removed before parsing. A parse failure
                    // writes an empty Monto.
                    xmlAttr.Value = Decimal.Parse(Monto_F.Replace(",", "")).ToString("0.00");
                }
                catch
                {
                    xmlAttr.Value = "";
                }

                root.Attributes.Append(xmlAttr);
                cadenaOriginal = cadenaOriginal + xmlAttr.Value + "|";


                root = (XmlElement)root.ParentNode;
            }

            // Adds the closing "|" that ends the original string with "||".
            cadenaOriginal += "|";

            return xmlCFDi;
        }
        /// <summary>
        /// Prepara una cadena de texto para ser procesada en el CFD, por ejemplo, eliminando los acentos.
        /// </summary>
        /// <param name="dato">Cadena de texto a normalizar</param>
        /// <returns>Cadena de texto normalizada.</returns>
        private string FormatearDatoParaCFD(string dato)
        {
            // Null becomes "", so callers may pass unset fields and every result is a non-null
            // string.
            dato = dato ?? "";

            // Eliminar los caracteres de retorno de carro y salto de línea
            dato = dato.Replace(Environment.NewLine, " ");

            // Este comando evita errores de validación que existían anteriormente.
            // Puede que estos caracteres aparezcan en el texto que sustituímos
            // desde el Asistente de importación.
            dato = dato.Replace("\f", " ");    // Eliminar los "saltos de página"
            dato = dato.Replace("\n", " ");    // Eliminar los "saltos de línea"
            dato = dato.Replace("\r", " ");    // Eliminar los "retornos de carro"

            dato = dato.Replace("\t", " ");    // Eliminar los "tabuladores"

            // XML special characters are kept as they are. The XML writer escapes them when the
            // document is serialized.

            // Elimina espacios extras al principio y al final del texto.
            dato = dato.Trim();

            System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;

            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[ ]{2,}", options);

            // Runs of two or more spaces collapse to one. For example, "a   b" becomes "a b".
            dato = regex.Replace(dato, " ");

            return dato;

        }

        /// <summary>
        /// Representa un tipo de CFD generado.
        /// </summary>
        public enum TiposCFD
        {
            /// <summary>
            /// The numeric values are significant and must stay stable if they are stored or
            /// compared elsewhere.
            /// </summary>
            Emision = 1,
            Recepcion = 2,
            Parcialidad = 3,
            Pago = 4,
        }

        public enum TiposPago
        {
            Otros = 99,
            Efectivo = 1,
            Cheque = 2,
            Transferencia = 3,
            Tarjetasdecrédito = 4,
            Monederoselectrónicos = 5,
            Dineroelectrónico = 6,
            Valesdedespensa = 8,
            TarjetadeDébito = 28,
            TarjetadeServicio = 29,
        }

        /// <summary>
        /// Representa un proveedor de servicios de timbrado
        /// </summary>
        public enum PAC
        {
            /// <summary>
            /// The values are compared as integer strings against the "PAC" parameter in
            /// GenerarPagoParcial, so renumbering would change which provider is picked.
            /// </summary>
            TimbreFiscal = 1,
            Elvovia = 2,
            FEL = 3,
        }

        /// <summary>
        /// Representa un registro actual de los datos de la instancia.
        /// </summary>
        public class RegistroDatos
        {
            /// <summary>
            /// This is a plain data holder. The public properties of CFDPagos read and write these
            /// fields through the current instance, so replacing registro (as Consultar does) swaps
            /// all of them at once.
            /// </summary>
            public string IdCFD;
            public string IdCFDGenerado;
            public string IdPago;
            public DateTime FechaTransaccion;
            public string MontoPago;
            public string MontoTotalOriginal;
            public string SaldoAnterior;
            public string SaldoNuevo;
            public string NumeroCheque;
            public string ReferenciaCheque;
            public string Descripcion;
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;
            public string EstaCancelado;
            public string MotivoCancelacion;
            public Nullable<DateTime> FechaCancelacion;
            public string Version;
            public string Serie;
            public List<CFDPagosComplemento> DoctoRel;

            public string TipoPago;
            public string idMoneda;
            public string TipoCambio;
            public string RfcOrdenante;
            public string RfcReceptor;
            public string TipoCadPago;
            public string CertPago;
            public string CadPago;
            public string SelloPago;
            public string BancoOrdenante;
            public string CuentaOrdenante;
            public string CuentaReceptor;

            public string NumParcialidad;

            public string Folios;

            public List<CFDFactoraje> factoraje;
            public string Monto_F;
            public string MetodoPagoDR_F;
            public bool EsFactoraje;

            public List<CFDPagosTotales> PTotales;

            //propiedades Periodiocidad
            public string Periodicidad;
            public string Meses;
            public string Anio;            

            /// <summary>
            /// Coloca los valores predeterminados para todas las propiedades.
            /// </summary>
            public RegistroDatos()
            {
                // The lists must exist before Inicializar runs, because it calls DoctoRel.Clear.
                this.factoraje = new List<CFDFactoraje>();
                this.DoctoRel = new List<CFDPagosComplemento>();
                this.PTotales = new List<CFDPagosTotales>();
                Inicializar();
            }

            /// <summary>
            /// This resets the scalar fields and clears DoctoRel. It leaves SaldoAnterior,
            /// SaldoNuevo, idMoneda, TipoCambio, the bank and account fields, Folios, factoraje and
            /// PTotales as they are.
            /// </summary>
            public void Inicializar()
            {
                IdCFD = "";
                IdCFDGenerado = "";
                IdPago = "";
                FechaTransaccion = DateTime.Now;
                MontoPago = "";
                MontoTotalOriginal = "";
                NumeroCheque = "";
                ReferenciaCheque = "";
                Descripcion = "";
                IdUsr = "";
                FR = DateTime.Now;
                FM = DateTime.Now;
                // "0" is the value Insertar treats as not cancelled. With it, the cancellation
                // reason and date are written as null.
                EstaCancelado = "0";
                MotivoCancelacion = "";
                FechaCancelacion = null;
                Version = "";
                Serie = "";
                DoctoRel.Clear();

                TipoPago = "";
                RfcOrdenante = "";
                RfcReceptor = "";
                TipoCadPago = "";
                CertPago = "";
                CadPago = "";
                SelloPago = "";

                NumParcialidad = "";

                Monto_F = "";
                MetodoPagoDR_F = "";
                EsFactoraje = false;

                Periodicidad = "";
                Meses = "";
                Anio = "";

            }
        } 
    }
}
