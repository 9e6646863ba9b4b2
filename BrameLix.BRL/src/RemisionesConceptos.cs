using System;
using System.Data;
using BrameLix.DAL;
namespace BrameLix.BRL
{
    /// <summary>
    /// Business object for one concept line of a remisión, keyed by the pair id_remision and
    /// id_registro_concepto. Every value is held as a string so that it can go straight into the
    /// concatenated SQL.
    /// </summary>
    public class RemisionesConceptos
    {
        /// <summary>
        /// Plain field bag behind the properties. The selector fills it directly through Registro,
        /// which also sets the read-only IdUsr, FR and FM.
        /// </summary>
        public class RegistroDatos
        {
            public string   IdRemision;
            public string   IdRegistroConcepto;
            public string   NumeroIdentificacion;
            public string   Descripcion;
            public string   Observaciones;
            public string   Cantidad;
            public string   CantidadEntregada;
            public string   PrecioUnitario;
            public string   UnidadMedida;
            public string   TrasladarIVA;
            public string   TasaIVA;
            public string   TrasladarIEPS;
            public string   TasaIEPS;
            public string   TasaIvaRet;
            public string   TasaIsrRet;
            public string   RetenerIVA;
            public string   RetenerISR;
            public string   Descuento;
            public string   PorcentajeDescuento;
            public string   Importe;
            public bool     EsGasolina;
            public string   IdUsr;
            public DateTime FR;
            public DateTime FM;
            public string   IdUnidadMedida;
            public string   IdClaveProd;
            public string   TasaOCuota;
            public string   FactorTrasIeps;
            public string   FactorRetIva;
            public string   FactorRetIsr;
            public string   ImporteIvaTras;
            public string   ImporteIepsTras;
            public string   ImporteIvaRet;
            public string   ImporteIsrRet;
            public string   ObjetoImp;

            public RegistroDatos()
            {
                this.Inicializar();
            }

            /// <summary>
            /// Resets the record to empty strings. TasaIvaRet and TasaIsrRet are not listed here,
            /// so they stay null on a new record. EsGasolina keeps its default of false.
            /// </summary>
            public void Inicializar()
            {
                IdRemision            = "";
                IdRegistroConcepto    = "";
                Cantidad              = "";
                CantidadEntregada     = "";
                UnidadMedida          = "";
                NumeroIdentificacion  = "";
                Descripcion           = "";
                Observaciones         = "";
                PrecioUnitario        = "";
                PorcentajeDescuento   = "";
                Descuento             = "";
                Importe               = "";
                TrasladarIVA          = "";
                TasaIVA               = "";
                TrasladarIEPS         = "";
                TasaIEPS              = "";
                RetenerIVA            = "";
                RetenerISR            = "";
                IdUsr                 = "";

                // These are placeholders until Consultar or the selector loads f_r and f_m.
                // Insertar and Modificar never read them and stamp DateTime.Now instead.
                FR                    = DateTime.Now;
                FM                    = DateTime.Now;
                IdUnidadMedida        = "";
                IdClaveProd           = "";
                TasaOCuota            = "";
                FactorTrasIeps        = "";
                FactorRetIva          = "";
                FactorRetIsr          = "";
                ImporteIvaTras        = "";
                ImporteIepsTras       = "";
                ImporteIvaRet         = "";
                ImporteIsrRet         = "";
                ObjetoImp             = "";
            }
        }

        private RegistroDatos      registro;
        private DAMensajesSistema  mensajesSistema;
        
        public RemisionesConceptos()
        {
            registro       = new RegistroDatos();
            mensajesSistema= new DAMensajesSistema();
        }
        public string IdRemision
        {
            get { return registro.IdRemision; }
            set { registro.IdRemision = value; }
        }
        public string IdRegistroConcepto
        {
            get { return registro.IdRegistroConcepto; }
            set { registro.IdRegistroConcepto = value; }
        }
        public string Cantidad
        {
            get { return registro.Cantidad; }
            set { registro.Cantidad = value; }
        }
        public string CantidadEntregada
        {
            get { return registro.CantidadEntregada; }
            set { registro.CantidadEntregada = value; }
        }
        public string UnidadMedida
        {
            get { return registro.UnidadMedida; }
            set { registro.UnidadMedida = value; }
        }
        public string NumeroIdentificacion
        {
            get { return registro.NumeroIdentificacion; }
            set { registro.NumeroIdentificacion = value; }
        }
        public string Descripcion
        {
            get { return registro.Descripcion; }
            set { registro.Descripcion = value; }
        }
        public string Observaciones
        {
            get { return registro.Observaciones; }
            set { registro.Observaciones = value; }
        }
        /// <summary>
        /// The public name is ValorUnitario, but it is backed by PrecioUnitario and the
        /// precio_unitario column.
        /// </summary>
        public string ValorUnitario
        {
            get { return registro.PrecioUnitario; }
            set { registro.PrecioUnitario = value; }
        }
        public string PorcentajeDescuento
        {
            get { return registro.PorcentajeDescuento; }
            set { registro.PorcentajeDescuento = value; }
        }
        public string Descuento
        {
            get { return registro.Descuento; }
            set { registro.Descuento = value; }
        }
        public string Importe
        {
            get { return registro.Importe; }
            set { registro.Importe = value; }
        }
        public string TrasladarIVA
        {
            get { return registro.TrasladarIVA; }
            set { registro.TrasladarIVA = value; }
        }
        public string TasaIVA
        {
            get { return registro.TasaIVA; }
            set { registro.TasaIVA = value; }
        }
        public string TasaIEPS
        {
            get { return registro.TasaIEPS; } 
            set { registro.TasaIEPS = value; }
        }
        public string TasaIvaRet
        {
            get { return registro.TasaIvaRet; }
            set { registro.TasaIvaRet = value; }
        }
        public string TasaIsrRet
        {
            get { return registro.TasaIsrRet; }
            set { registro.TasaIsrRet = value; }
        }
        public string TrasladarIEPS
        {
            get { return registro.TrasladarIEPS; } 
            set { registro.TrasladarIEPS = value; }
        }
        public string RetenerIVA
        {
            get { return registro.RetenerIVA; }
            set { registro.RetenerIVA = value; }
        }
        public string RetenerISR
        {
            get { return registro.RetenerISR; } 
            set { registro.RetenerISR = value; }
        }
        public string IdUnidadMedida
        {
            get { return registro.IdUnidadMedida; }
            set { registro.IdUnidadMedida = value; }
        }
        public string IdClaveProd
        {
            get { return registro.IdClaveProd; }
            set { registro.IdClaveProd = value; }
        }
        /// <summary>
        /// TasaOCuota is written to and read from the factorTrasIva column. Both directions must be
        /// changed together.
        /// </summary>
        public string TasaOCuota
        {
            get { return registro.TasaOCuota; }
            set { registro.TasaOCuota = value; }
        }
        public string FactorTrasIeps
        {
            get { return registro.FactorTrasIeps; } 
            set { registro.FactorTrasIeps = value; }
        }
        public string FactorRetIva
        {
            get { return registro.FactorRetIva; }
            set { registro.FactorRetIva = value; }
        }
        public string FactorRetIsr
        {
            get { return registro.FactorRetIsr; } 
            set { registro.FactorRetIsr = value; }
        }
        public string ImporteIvaTras
        {
            get { return registro.ImporteIvaTras; }
            set { registro.ImporteIvaTras = value; }
        }
        public string ImporteIepsTras
        {
            get { return registro.ImporteIepsTras; } 
            set { registro.ImporteIepsTras = value; }
        }
        public string ImporteIvaRet
        {
            get { return registro.ImporteIvaRet; }
            set { registro.ImporteIvaRet = value; }
        }
        public string ImporteIsrRet
        {
            get { return registro.ImporteIsrRet; }
            set { registro.ImporteIsrRet = value; }
        }
        public bool EsGasolina
        {
            get { return registro.EsGasolina; }
            set { registro.EsGasolina = value; }
        }
        /// <summary>
        /// There are no setters, because these are loaded from the database only. Writes take the
        /// user from cnx.IdUsuario.
        /// </summary>
        public string IdUsr
        {
            get { return registro.IdUsr; }
        }
        public DateTime FR
        {
            get { return registro.FR; }
        }
        public DateTime FM
        {
            get { return registro.FM; }
        }
        public string ObjetoImp
        {
            get { return registro.ObjetoImp; }
            set { registro.ObjetoImp = value; }
        }
        /// <summary>
        /// Internal so that RemisionesConceptosSelector can fill fields that have no public setter.
        /// </summary>
        internal RegistroDatos Registro
        {
            get { return registro; }
        }

        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        #region Validar

        /// <summary>
        /// Clears earlier messages and then runs every check, so one call can report several
        /// problems. result means "an error was found", which is why the method returns its
        /// negation. It also mutates the object: it may assign IdRegistroConcepto and it defaults
        /// optional numbers and flags. Insertar depends on that.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            bool result = false;

            // IdRemision
            try
            {
                // If ExisteRegistro throws, this is treated the same as "not found": the exception
                // is swallowed into the message.
                if(!DAUtileriasSQL.ExisteRegistro(cnx,"remisiones","id_remision = " + DAUtileriasSQL.CadenaParaSQL(IdRemision)))
                    throw new Exception();
            }
            catch
            {
                result = true;
                mensajesSistema.RegistrarMensaje("IdRemision no existen en la tabla Remisiones");
            }

            // IdRegistroConcepto
            try
            {
                // A non-numeric or empty id is only accepted on insert. In that case the next id
                // is taken from the concepts of this same remisión, so numbering restarts for each
                // remisión.
                Int32.Parse(IdRegistroConcepto);
            }
            catch
            {
                if(tipoAfectacionBD == TipoAfectacionBD.Insertar)
                {
                    // ObtenerSiguienteId runs outside the transaction that Insertar opens later.
                    // The id is picked before the row is written.
                    IdRegistroConcepto = DAUtileriasSQL.ObtenerSiguienteId(cnx,
                                                                           "id_registro_concepto",
                                                                           "remisiones_conceptos"," id_remision               = " + DAUtileriasSQL.CadenaParaSQL(IdRemision)).ToString();
                }
                else
                {
                    result = true;
                    mensajesSistema.RegistrarMensaje("IdRegistroConcepto debe ser numérico");
                }
            }

            // Cantidad
            try
            {
                // This covers both an unparseable value and a value at or below zero. For example,
                // "0" and "-1" fail here, just as "abc" does.
                if(Decimal.Parse(Cantidad) <= 0)
                    throw new Exception();
            }
            catch
            {
                result = true;
                mensajesSistema.RegistrarMensaje("Cantidad debe ser numérico, mayor que cero");
            }

            // Descripcion
            if(DAUtileriasSIS.ObjectToString(Descripcion).Trim() == "")
            {
                result = true;
                mensajesSistema.RegistrarMensaje("Debe especificar la Descripción");
            }

            // ValorUnitario
            try
            {
                // Only parseability is enforced for ValorUnitario and Importe. Their range is not
                // checked here. Decimal.Parse uses the current culture's separators.
                Decimal.Parse(ValorUnitario);
            }
            catch
            {
                result = true;
                mensajesSistema.RegistrarMensaje("Valor unitario debe ser numérico, mayor que cero");
            }

            // Importe
            try
            {
                Decimal.Parse(Importe);
            }
            catch
            {
                result = true;
                mensajesSistema.RegistrarMensaje("Importe debe ser numérico, mayor que cero");
            }

            // PorcentajeDescuento
            try
            {
                // Missing or unparseable optional amounts become "0" instead of failing. This
                // keeps NumeroParaSQL from receiving an empty value.
                Decimal.Parse(PorcentajeDescuento);
            }
            catch
            {
                PorcentajeDescuento = "0";
            }

            // TasaIVA
            try
            {
                Decimal.Parse(TasaIVA);
            }
            catch
            {
                TasaIVA = "0";
            }

            // TasaIEPS
            try
            {
                Decimal.Parse(TasaIEPS);
            }
            catch
            {
                TasaIEPS = "0";
            }

            // Descuento
            try
            {
                Decimal.Parse(Descuento);
            }
            catch
            {
                Descuento = "0";
            }

            // VerificarCantidadPorValorUnitario
            try
            {
                // Both sides are rounded to 2 decimals before they are compared, so small
                // differences in precision pass. For example, 3 × 10.333 = 30.999 rounds to 31.00,
                // and Importe 31.004 also rounds to 31.00. Math.Round on decimal rounds midpoints
                // to even, so 1.5 × 1.23 = 1.845 becomes 1.84, and an Importe of 1.85 is rejected.
                // If any of the three values does not parse, it fails here too, which can add a
                // second message for the same field.
                Decimal cantidadPorValorUnitario = Decimal.Parse(this.Cantidad) * Decimal.Parse(this.ValorUnitario);
                Decimal importe = Decimal.Parse(this.Importe);

                cantidadPorValorUnitario = Math.Round(cantidadPorValorUnitario, 2);
                importe = Math.Round(importe, 2);

                if(cantidadPorValorUnitario != importe)
                    throw new Exception();
            }
            catch
            {
                result = true;
                mensajesSistema.RegistrarMensaje("Importe debe ser igual a Cantidad * ValorUnitario");
            }

            // The flags are normalised to exactly "0" or "1", and anything else becomes "0". This
            // includes "true", an empty string and null.
            if(TrasladarIVA != "0" && TrasladarIVA != "1") TrasladarIVA = "0";
            if(TrasladarIEPS != "0" && TrasladarIEPS != "1") TrasladarIEPS = "0";
            if(RetenerIVA != "0" && RetenerIVA != "1") RetenerIVA = "0";
            if(RetenerISR != "0" && RetenerISR != "1") RetenerISR = "0";

            return !result;
        }
        #endregion

        #region Insertar
        
        public bool Insertar(DAConexion cnx)
        {
            string cmdSQL;
            bool blnTransaccion = false;
            // Validation runs before the transaction is opened, so a rejected record never touches
            // the connection's transaction state.
            if(!this.Validar(cnx, TipoAfectacionBD.Insertar)) return false;
            try
            {
                // Inicializar transacción
                blnTransaccion = cnx.BeginTransaction();

                // Creando SQL
                cmdSQL = " insert into remisiones_conceptos " +
                         " (          id_remision,          id_registro_concepto, " +
                         "          numero_identificacion,          descripcion, " +
                         "          observaciones,          cantidad, " +
                         "          cantidad_entregada, " +
                         "           precio_unitario,          unidad_medida, " +
                         "          trasladar_iva,          tasa_iva, " +
                         "          trasladar_ieps,          tasa_ieps, " +
                         "          tasa_iva_ret,          tasa_isr_ret, " +
                         "          retener_iva,          retener_isr, " +
                         "          descuento,          porcentaje_descuento, " +
                         "          importe,		" +
                         "          es_gasolina,          id_usr, " +
                         "          f_r,          f_m, " +
                         "           Id_UnidadMedida, " +
                         "           Id_ClaveProd, " +
                         "           ObjetoImp, " +
                         "          factorTrasIva, " +
                         "           factorTrasIeps, " +
                         "           factorRetIva, " +
                         "           factorRetIsr, " +
                         "           importe_ivatras, " +
                         "           importe_iepstras, " +
                         "           importe_ivaret, " +
                         "           importe_isrret) " +
                         " values(" + DAUtileriasSQL.NumeroParaSQL(IdRemision) + "," +
                         "        " + DAUtileriasSQL.NumeroParaSQL(IdRegistroConcepto) + "," +
                         "        " + DAUtileriasSQL.CadenaParaSQL(NumeroIdentificacion) + "," +
                         "         " + DAUtileriasSQL.CadenaParaSQL(Descripcion)         + "," +
                         "         " + DAUtileriasSQL.CadenaParaSQL(Observaciones)       + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(Cantidad)            + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(Cantidad)            + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(ValorUnitario)       + "," +
                         "         " + DAUtileriasSQL.CadenaParaSQL(UnidadMedida)        + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(TrasladarIVA)        + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(TasaIVA)             + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(TrasladarIEPS)       + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(TasaIEPS)            + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(TasaIvaRet)          + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(TasaIsrRet)          + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(RetenerIVA)          + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(RetenerISR)          + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(Descuento)           + "," +
                         "        " + DAUtileriasSQL.NumeroParaSQL(PorcentajeDescuento)  + "," +
                         "        " + DAUtileriasSQL.NumeroParaSQL(Importe)              + "," +
                         "		  " + DAUtileriasSQL.NumeroParaSQL(EsGasolina ? "1": "0") + "," +
                         "        " + DAUtileriasSQL.CadenaParaSQL(cnx.IdUsuario)        + "," +
                         "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)      + "," +
                         "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)      + "," +
                         "         " + DAUtileriasSQL.CadenaParaSQL(IdUnidadMedida) + "," +
                         "         " + DAUtileriasSQL.CadenaParaSQL(IdClaveProd)    + "," +
                         "         " + DAUtileriasSQL.CadenaParaSQL(ObjetoImp)      + "," +
                         "         " + DAUtileriasSQL.CadenaParaSQL(TasaOCuota)     + "," +
                         "         " + DAUtileriasSQL.CadenaParaSQL(FactorTrasIeps) + "," +
                         "         " + DAUtileriasSQL.CadenaParaSQL(FactorRetIva)   + "," +
                         "         " + DAUtileriasSQL.CadenaParaSQL(FactorRetIsr)   + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(ImporteIvaTras) + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(ImporteIepsTras) + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(ImporteIvaRet) + "," +
                         "         " + DAUtileriasSQL.NumeroParaSQL(ImporteIsrRet) + ")";

                // On insert, cantidad_entregada always starts equal to Cantidad. The
                // CantidadEntregada property is ignored here and is only written by Modificar. f_r
                // and f_m both get the same local DateTime.Now, and id_usr comes from the
                // connection, not from IdUsr.
                cnx.ExecuteNonQuery(cmdSQL);
                // Commit and rollback only happen when BeginTransaction returned true. Otherwise
                // this method leaves the transaction as it found it.
                if(blnTransaccion) cnx.CommitTransaction();

                return true;
            }
            catch(Exception ex)
            {
                // Messages are appended without first clearing the list, so any validation
                // messages from this call remain next to the database error.
                if(blnTransaccion) cnx.RollbackTransaction();

                // Mostrando Error
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        #endregion

        #region Modificar

        /// <summary>
        /// Validar is not called, and messages are not cleared, so earlier messages accumulate. The
        /// update covers only the listed columns. f_r, TasaOCuota (factorTrasIva), the three factor
        /// columns and the four tax-amount columns keep their stored values. Every value, numeric
        /// ones included, goes through CadenaParaSQL. If no row matches the key, nothing changes
        /// and the method still returns true.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            string cmdSQL;
            bool blnTransaccion = false;
            try
            {
                // Inicializar transacción
                blnTransaccion = cnx.BeginTransaction();

                // Creando SQL
                cmdSQL = " update remisiones_conceptos " +
                            "  set        numero_identificacion = " + DAUtileriasSQL.CadenaParaSQL(NumeroIdentificacion) + "," +
                            "              descripcion = "           + DAUtileriasSQL.CadenaParaSQL(Descripcion)          + "," +
                            "              observaciones = "         + DAUtileriasSQL.CadenaParaSQL(Observaciones)        + "," +
                            "              cantidad = "              + DAUtileriasSQL.CadenaParaSQL(Cantidad)             + "," +
                            "              cantidad_entregada = "    + DAUtileriasSQL.CadenaParaSQL(CantidadEntregada)    + "," +
                            "             precio_unitario = "        + DAUtileriasSQL.CadenaParaSQL(ValorUnitario)        + "," +
                            "              unidad_medida = "         + DAUtileriasSQL.CadenaParaSQL(UnidadMedida)         + "," +
                            "              trasladar_iva = "         + DAUtileriasSQL.CadenaParaSQL(TrasladarIVA)         + "," +
                            "              tasa_iva = "              + DAUtileriasSQL.CadenaParaSQL(TasaIVA)              + "," +
                            "              trasladar_ieps = "        + DAUtileriasSQL.CadenaParaSQL(TrasladarIEPS)        + "," +
                            "              tasa_ieps = "             + DAUtileriasSQL.CadenaParaSQL(TasaIEPS)             + "," +
                            "              tasa_iva_ret = "          + DAUtileriasSQL.CadenaParaSQL(TasaIvaRet)           + "," +
                            "              tasa_isr_ret = "          + DAUtileriasSQL.CadenaParaSQL(TasaIsrRet)           + "," +
                            "              retener_iva = "           + DAUtileriasSQL.CadenaParaSQL(RetenerIVA)           + "," +
                            "              retener_isr = "           + DAUtileriasSQL.CadenaParaSQL(RetenerISR)           + "," +
                            "              descuento = "             + DAUtileriasSQL.CadenaParaSQL(Descuento)            + "," +
                            "              porcentaje_descuento = "  + DAUtileriasSQL.CadenaParaSQL(PorcentajeDescuento)  + "," +
                            "              importe = "               + DAUtileriasSQL.CadenaParaSQL(Importe)              + ", " +
							"			   es_gasolina = "           + DAUtileriasSQL.NumeroParaSQL(EsGasolina ? "1": "0") + "," +
                            "              ObjetoImp             = " + DAUtileriasSQL.CadenaParaSQL(ObjetoImp)            + "," +
                            "              id_usr = "                + DAUtileriasSQL.CadenaParaSQL(cnx.IdUsuario)        + "," +
                            "              f_m = "                   + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now)      + "," +
                            "              Id_UnidadMedida = " + DAUtileriasSQL.CadenaParaSQL(IdUnidadMedida) + "," +
                            "              Id_ClaveProd = " + DAUtileriasSQL.CadenaParaSQL(IdClaveProd) +
                            "   where      id_remision = "       + DAUtileriasSQL.CadenaParaSQL(IdRemision) + 
                            "  and        id_registro_concepto = " + DAUtileriasSQL.CadenaParaSQL(IdRegistroConcepto);   
                cnx.ExecuteNonQuery(cmdSQL);
                if(blnTransaccion) cnx.CommitTransaction();
                return true;
            }
            catch(Exception ex)
            {
                if(blnTransaccion) cnx.RollbackTransaction();

                // Mostrando Error
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        #endregion

        #region Consultar

        /// <summary>
        /// Reads with the nolock hint, so it may see rows that are not yet committed. When nothing
        /// matches, it returns true and leaves the current values untouched. The caller cannot tell
        /// "not found" from "found".
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            try
            {
                // Creando SQL
                string cmdSQL = " select   t1.* " +
                                " from     remisiones_conceptos t1 with(nolock) " +
                                " where    id_remision          = " + DAUtileriasSQL.CadenaParaSQL(this.IdRemision) + " and " + 
                                "          id_registro_concepto = " + DAUtileriasSQL.CadenaParaSQL(this.IdRegistroConcepto);

                DataTable dtbDatos = cnx.CrearDataTable(cmdSQL);
                // The key should match at most one row. If it matched several, the last row would
                // win.
                foreach(DataRow row in dtbDatos.Rows)
                {
                    registro.IdRemision          = row["id_remision"].ToString();
                    registro.IdRegistroConcepto  = row["id_registro_concepto"].ToString();
                    registro.Cantidad            = row["cantidad"].ToString();
                    registro.UnidadMedida        = row["unidad_medida"].ToString();               
                    registro.NumeroIdentificacion= row["numero_identificacion"].ToString();
                    registro.Descripcion         = row["descripcion"].ToString();
                    registro.Observaciones       = row["observaciones"].ToString();
                    registro.PrecioUnitario      = row["precio_unitario"].ToString();
                    registro.PorcentajeDescuento = row["porcentaje_descuento"].ToString();
                    registro.Descuento           = row["descuento"].ToString();
                    registro.Importe             = row["importe"].ToString();
                    registro.TrasladarIVA        = row["trasladar_iva"].ToString();
                    registro.TasaIVA             = row["tasa_iva"].ToString();
                    registro.TrasladarIEPS       = row["trasladar_ieps"].ToString();
                    registro.TasaIEPS            = row["tasa_ieps"].ToString();
                    registro.TasaIvaRet          = row["tasa_iva_ret"].ToString();
                    registro.TasaIsrRet          = row["tasa_isr_ret"].ToString();
                    registro.RetenerIVA          = row["retener_iva"].ToString();
                    registro.RetenerISR          = row["retener_isr"].ToString();
                    registro.CantidadEntregada   = row["cantidad_entregada"].ToString();
                    registro.EsGasolina          = row["es_gasolina"].ToString() == "1" ? true: false;
                    registro.IdUsr		         = row["id_usr"].ToString();
                    // A direct cast: a NULL f_r or f_m throws here. By that point the fields above
                    // are already overwritten, and the method returns false.
                    registro.FR                  = (DateTime)row["f_r"];
                    registro.FM                  = (DateTime)row["f_m"];
                    registro.IdUnidadMedida      = row["Id_UnidadMedida"].ToString();
                    registro.IdClaveProd         = row["Id_ClaveProd"].ToString();
                    // This reads the factorTrasIva column, mirroring how Insertar writes
                    // TasaOCuota.
                    registro.TasaOCuota          = row["factorTrasIva"].ToString();
                    registro.FactorTrasIeps      = row["factorTrasIeps"].ToString();
                    registro.FactorRetIva        = row["factorRetIva"].ToString();
                    registro.FactorRetIsr        = row["factorRetIsr"].ToString();
                    registro.ImporteIvaTras      = row["importe_ivatras"].ToString();
                    registro.ImporteIepsTras     = row["importe_iepstras"].ToString();
                    registro.ImporteIvaRet       = row["importe_ivaret"].ToString();
                    registro.ImporteIsrRet       = row["importe_isrret"].ToString();
                    registro.ObjetoImp           = row["ObjetoImp"].ToString();
                }
                return true;
            }
            catch(Exception ex)
            {
                // Mostrando Error
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
            
        }
        #endregion

        #region Borrar

        /// <summary>
        /// With borrarPorIdRemision set to true, only IdRemision is used and every concept of that
        /// remisión is deleted. With false, only the single row matching IdRegistroConcepto is
        /// deleted. Deleting zero rows still returns true.
        /// </summary>
        private bool Borrar(DAConexion cnx, Boolean borrarPorIdRemision)
        {
            string cmdSQL;
            bool blnTransaccion = false;
            try
            {
                // Inicializar transacción
                blnTransaccion = cnx.BeginTransaction();

                // Creando SQL
                cmdSQL =" delete " + 
                        " from   remisiones_conceptos " +
                        " where  id_remision = " + DAUtileriasSQL.CadenaParaSQL(this.IdRemision);

                if(borrarPorIdRemision == false)
                {
                    cmdSQL = cmdSQL + " and id_registro_concepto = " + DAUtileriasSQL.CadenaParaSQL(this.IdRegistroConcepto);
                }                

                cnx.ExecuteNonQuery(cmdSQL);
                if(blnTransaccion) cnx.CommitTransaction();
                return true;
            }
            catch(Exception ex)
            {
                if(blnTransaccion) cnx.RollbackTransaction();

                // RegistrarMensaje Error
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Removes all concept lines of IdRemision, whatever IdRegistroConcepto holds.
        /// </summary>
        public bool BorrarPorIdRemision(DAConexion cnx)
        {
            return Borrar(cnx, true);
        }

        public bool Borrar(DAConexion cnx)
        {
            return Borrar(cnx, false);
        }
        #endregion
    }
}
