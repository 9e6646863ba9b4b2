/*
 * Holds one product row as strings and moves it between callers and the productos table.
 * Properties read and write a nested RegistroDatos, Validar checks that record against the
 * database and collects messages, and Insertar, Modificar and Borrar build SQL text from it and
 * run it on a DAConexion. Consultar and ConsultarPorNumeroIdentificacion fill the record from the
 * first matching row and then load the product's unit of measure through the nested
 * UnidadesDeMedida object. Errors caught inside these methods become a text in the shared message
 * list plus a false result. The write methods call Validar first, and commit or roll back only
 * when their own BeginTransaction call returned true.
 */
using System;
using System.Linq;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    /// <summary>
    /// One instance carries one product at a time. Each successful load overwrites the record, and
    /// a failed load can leave it partly filled or unchanged, so call Inicializar before reusing an
    /// instance for another product.
    /// </summary>
    public class Productos
    {
        /// <summary>
        /// Plain field bag behind the Productos properties. Prices, flags and percentages are all
        /// kept as strings, so nothing checks their numeric meaning until Validar parses them or
        /// the SQL helpers format them. Values read from a database null arrive as an empty string.
        /// </summary>
        public class RegistroDatos
        {        
            public String IdCompania;
            public String IdProducto;
            public String NumeroIdentificacion;
            public String Descripcion;
            public String EsImportado;
            public String IdMoneda;
            public String IdUnidadMedida;
            /// <summary>
            /// The five price lists are stored as text; Validar rejects any of them that does not
            /// parse as a Double greater than zero on insert or update.
            /// </summary>
            public String PrecioLista1;
            public String PrecioLista2;
            public String PrecioLista3;
            public String PrecioLista4;
            public String PrecioLista5;
            public String TransladarIVA;
            public String TrasladarIEPS;
            /// <summary>
            /// ConstanteIEPS is written as SQL null when empty and through NumeroParaSQL otherwise;
            /// Gasolina follows the same rule.
            /// </summary>
            public String ConstanteIEPS;
            /// <summary>
            /// The four percentage fields are written as SQL null when they hold an empty string,
            /// and otherwise go through CadenaParaSQL rather than NumeroParaSQL.
            /// </summary>
            public String PorcentajeIVATrasladado;
            public String PorcentajeIEPSTrasladado;
            public String PorcentajeIVARetencion;
            public String PorcentajeISRRetencion;
            public String RetenerIVA;
            public String RetenerISR;
            /// <summary>
            /// Gasolina has no check in Validar; an empty value is written as null by Insertar and
            /// Modificar.
            /// </summary>
            public String Gasolina;
            public String CodigoSat;
            public String ClaveUnidadSat;
            /// <summary>
            /// Only ConsultarPorNumeroIdentificacion fills IdUsr; Insertar and Modificar write
            /// cnx.IdUsuario to id_usr and never read this field.
            /// </summary>
            public String IdUsr;
            /// <summary>
            /// Rebuilt by Inicializar and refilled by both Consultar methods, which copy the
            /// product's unit id and company id into it before querying.
            /// </summary>
            public UnidadesDeMedida UnidadMedida;
            /// <summary>
            /// Stays at 1 January 1900 until a Consultar method reads f_r; Insertar writes the
            /// current time to f_r without reading this field.
            /// </summary>
            public DateTime FR;
            /// <summary>
            /// Holds f_m as last loaded; Modificar writes the current time to the column but does
            /// not refresh this field.
            /// </summary>
            public DateTime FM;            
            /// <summary>
            /// The fields from ObjetoImp down to ImporteIsrRet receive no check in Validar and are
            /// written through CadenaParaSQL exactly as held, empty strings included.
            /// </summary>
            public String ObjetoImp;
            public String tasa_cuota;
            public String FactorIEPS;
            public String FactorIVARet;
            public String FactorISRRet;
            public String ImporteIvaTras;
            public String ImporteIepsTras;
            public String ImporteIvaRet;
            public String ImporteIsrRet;


            /// <summary>
            /// Runs Inicializar so no string field starts as null before the first set or load.
            /// </summary>
            public RegistroDatos()
            {
                Inicializar();
            }

            /// <summary>
            /// Resets the record to an empty state: strings to "", both dates to 1 January 1900 and
            /// a new UnidadesDeMedida. Any UnidadesDeMedida a caller fetched before this call is no
            /// longer the one the record uses.
            /// </summary>
            public void Inicializar()
            {
                 IdCompania = "";
                 IdProducto = "";
                 NumeroIdentificacion = "";
                 EsImportado = "";
                 IdMoneda = "";
                 IdUnidadMedida = "";
                 PrecioLista1 = "";
                 PrecioLista2 = "";
                 PrecioLista3 = "";
                 PrecioLista4 = "";
                 PrecioLista5 = "";
                 TransladarIVA = "";
                 TrasladarIEPS = "";
                 ConstanteIEPS = "";
                 PorcentajeIVATrasladado = "";
                 PorcentajeIEPSTrasladado = "";
                 PorcentajeIVARetencion = "";
                 PorcentajeISRRetencion = "";
                 RetenerIVA = "";
                 RetenerISR = "";
                 Descripcion = "";
                 Gasolina = "";
                 CodigoSat = "";
                 ClaveUnidadSat = "";
                 IdUsr = "";
                 // FR and FM keep this date until a successful load; a caller reading them before
                 // that sees 1900-01-01, not the real dates.
                 FR = new DateTime(1900, 1, 1);
                 FM = new DateTime(1900, 1, 1);
                 // A new object is created rather than its contents being cleared, so earlier
                 // references to UnidadMedida are detached from this record.
                 UnidadMedida = new UnidadesDeMedida();
                 ObjetoImp = "";
                 tasa_cuota = "";
                 FactorIEPS = "";
                 RetenerIVA = "";
                 RetenerISR = "";
                 FactorIVARet = "";
                 FactorISRRet = "";
                 ImporteIvaTras = "";
                 ImporteIepsTras = "";
                 ImporteIvaRet = "";
                 ImporteIsrRet = "";
            }
        }//END class registroDatos

        /// <summary>
        /// Owned by this instance and shared by every property and method; the public properties
        /// are pass-throughs to its fields.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Message list shared by all operations. Validar and both Consultar methods clear it
        /// first; Insertar, Modificar and Borrar clear it through Validar, so after a call it holds
        /// only that call's messages.
        /// </summary>
        private DAMensajesSistema mensajesSistema;
        
        /// <summary>
        /// Both members are created here, so registro and mensajesSistema are never null for the
        /// life of the instance.
        /// </summary>
        public Productos()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public String IdMoneda
        {
            get { return registro.IdMoneda; }
            set { registro.IdMoneda = value; }
        }
        
        public String IdUnidadMedida
        {
            get { return registro.IdUnidadMedida; }
            set { registro.IdUnidadMedida = value; }
        }
        
        public String Descripcion
        {
            get { return registro.Descripcion; }
            set { registro.Descripcion = value; }
        }
        
        /// <summary>
        /// Read-only; it has a value only after ConsultarPorNumeroIdentificacion, and Consultar
        /// leaves whatever was there before.
        /// </summary>
        public String IdUsr
        {
            get { return registro.IdUsr; }
        }
        
        /// <summary>
        /// Read-only creation time; filled only by the Consultar methods, otherwise 1 January 1900
        /// after Inicializar.
        /// </summary>
        public DateTime FR
        {
            get { return registro.FR; }
        }
        
        /// <summary>
        /// Read-only modification time as last loaded; a successful Modificar does not update it in
        /// memory.
        /// </summary>
        public DateTime FM
        {
            get { return registro.FM; }
        }

        public String IdCompania
        {
            get { return registro.IdCompania; }
            set { registro.IdCompania = value; }
        }

        public String IdProducto
        {
            get { return registro.IdProducto; }
            set { registro.IdProducto = value; }
        }

        public String NumeroIdentificacion
        {
            get { return registro.NumeroIdentificacion; }
            set { registro.NumeroIdentificacion = value; }
        }

        public String PorcentajeIVATrasladado
        {
            get { return registro.PorcentajeIVATrasladado; }
            set { registro.PorcentajeIVATrasladado = value; }
        }

        public String PorcentajeIEPSTrasladado
        {
            get { return registro.PorcentajeIEPSTrasladado; }
            set { registro.PorcentajeIEPSTrasladado = value; }
        }

        public String PorcentajeIVARetencion
        {
            get { return registro.PorcentajeIVARetencion; }
            set { registro.PorcentajeIVARetencion = value; }
        }

        public String PorcentajeISRRetencion
        {
            get { return registro.PorcentajeISRRetencion; }
            set { registro.PorcentajeISRRetencion = value; }
        }

        /// <summary>
        /// The setter swaps in a whole object, but both Consultar methods then overwrite its
        /// IdUnidadMedida and IdCompania with the product's values before querying it.
        /// </summary>
        public UnidadesDeMedida UnidadMedida
        {
            get { return registro.UnidadMedida; }
            set { registro.UnidadMedida = value; }
        }

        public String EsImportado
        {
            get { return registro.EsImportado; }
            set { registro.EsImportado = value; }
        }

        public String PrecioLista1
        {
            get { return registro.PrecioLista1; }
            set { registro.PrecioLista1 = value; }
        }

        public String PrecioLista2
        {
            get { return registro.PrecioLista2; }
            set { registro.PrecioLista2 = value; }
        }

        public String PrecioLista3
        {
            get { return registro.PrecioLista3; }
            set { registro.PrecioLista3 = value; }
        }

        public String PrecioLista4
        {
            get { return registro.PrecioLista4; }
            set { registro.PrecioLista4 = value; }
        }

        public String PrecioLista5
        {
            get { return registro.PrecioLista5; }
            set { registro.PrecioLista5 = value; }
        }

        public String TransladarIVA
        {
            get { return registro.TransladarIVA; }
            set { registro.TransladarIVA = value; }
        }

        public String TrasladarIEPS
        {
            get { return registro.TrasladarIEPS; }
            set { registro.TrasladarIEPS = value; }
        }

        public String ConstanteIEPS
        {
            get { return registro.ConstanteIEPS; }
            set { registro.ConstanteIEPS = value; }
        }

        public String RetenerIVA
        {
            get { return registro.RetenerIVA; }
            set { registro.RetenerIVA = value; }
        }

        public String RetenerISR
        {
            get { return registro.RetenerISR; }
            set { registro.RetenerISR = value; }
        }

        public String Gasolina
        {
            get { return registro.Gasolina; }
            set { registro.Gasolina = value; }
        }

        public String CodigoSat
        {
            get { return registro.CodigoSat; }
            set { registro.CodigoSat = value; }
        }

        public String ClaveUnidadSat
        {
            get { return registro.ClaveUnidadSat; }
            set { registro.ClaveUnidadSat = value; }
        }

        public String ObjetoImp
        {
            get { return registro.ObjetoImp; }
            set { registro.ObjetoImp = value; }
        }

        public String tasa_cuota
        {
            get { return registro.tasa_cuota; }
            set { registro.tasa_cuota = value; }
        }

        public String FactorIEPS
        {
            get { return registro.FactorIEPS; }
            set { registro.FactorIEPS = value; }
        }

        public String FactorIVARet
        {
            get { return registro.FactorIVARet; }
            set { registro.FactorIVARet = value; }
        }

        public String FactorISRRet
        {
            get { return registro.FactorISRRet; }
            set { registro.FactorISRRet = value; }
        }

        public String ImporteIvaTras
        {
            get { return registro.ImporteIvaTras; }
            set { registro.ImporteIvaTras = value; }
        }

        public String ImporteIepsTras
        {
            get { return registro.ImporteIepsTras; }
            set { registro.ImporteIepsTras = value; }
        }

        public String ImporteIvaRet
        {
            get { return registro.ImporteIvaRet; }
            set { registro.ImporteIvaRet = value; }
        }

        public String ImporteIsrRet
        {
            get { return registro.ImporteIsrRet; }
            set { registro.ImporteIsrRet = value; }
        }
        
        /// <summary>
        /// Gives code in the same assembly the record object itself, so changes through it are seen
        /// by every property of this instance.
        /// </summary>
        internal RegistroDatos Registro
        {
            get { return registro; }
        }

        /// <summary>
        /// Read after a false result to find out why; each message is one text added through
        /// RegistrarMensaje.
        /// </summary>
        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }	


        /// <summary>
        /// Clears the product data and the message list together, leaving the instance as if newly
        /// constructed except that UnidadMedida is a fresh object.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Runs every check that applies to tipoAfectacionBD and returns true only when none
        /// failed. The company and numeric-id checks apply to every operation; the remaining checks
        /// apply only to Insercion and Modificacion, so Borrado checks just those two.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            // Clearing first makes the list hold only this validation's messages, so a caller can
            // show them all after a false result.
            mensajesSistema.Inicializar();
            // Set by any failed check; checks do not stop at the first failure, so one call can
            // register several messages.
            Boolean e = false;

            // The try covers both a missing company and a failing ExisteRegistro query, and both
            // end in the same message.
            try
            {
                if (! DAUtileriasSQL.ExisteRegistro(cnx, "companias", "id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania)))
                {
                    // The empty exception only redirects a "not found" result into the catch below
                    // so both cases share one message path.
                    throw new Exception();
                }
            }
            catch
            {
                e = true;
                mensajesSistema.RegistrarMensaje("Id Compania no existe en la tabla Compañías");
            }

            try
            {
                // Only the parse result matters: "12" passes, while "", "12a" or "3000000000",
                // which overflows Int32, throw and register the message.
                Int32.Parse(IdProducto);
            }
            catch
            {
                e = true;
                mensajesSistema.RegistrarMensaje("Id Producto debe ser numérico");
            }

            // Borrado falls past this block, so deleting needs no description, currency or prices.
            if ((tipoAfectacionBD == TipoAfectacionBD.Insercion) ||
                (tipoAfectacionBD == TipoAfectacionBD.Modificacion))
            {

                if (tipoAfectacionBD == TipoAfectacionBD.Insercion)
                {
                    // The duplicate check on numero_identificacion within the company runs only
                    // for Insercion; on Modificacion it is not repeated here.
                    if (DAUtileriasSQL.ExisteRegistro(cnx, "productos", " numero_identificacion = " + DAUtileriasSQL.CadenaParaSQL(NumeroIdentificacion) + " and id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania)))
                    {
                        e = true;
                        mensajesSistema.RegistrarMensaje("El codigo del producto " + NumeroIdentificacion + " ya se encuentra registrado para otro producto");
                    }
                }

                // Unlike the Descripcion check below, this one applies no Trim of its own.
                if (String.IsNullOrEmpty(DAUtileriasSIS.ObjectToString(NumeroIdentificacion)))
                {
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar El Numero de Identificación");
                }
            

                // Trim makes a description of only spaces count as missing.
                if (DAUtileriasSIS.ObjectToString(Descripcion).Trim() == String.Empty)
                {
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Descripción");
                }

                // IdMoneda is only checked for presence here; whether it exists as a currency is
                // not checked.
                if (String.IsNullOrEmpty(DAUtileriasSIS.ObjectToString(IdMoneda)))
                {
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar un Tipo de Moneda");
                }

                try
                {
                    // Double.Parse uses the current culture. "15" passes, while "0", "-3", "" and
                    // "abc" all reach the catch, the first two through the explicit throw, and
                    // register the price message.
                    if (Double.Parse(PrecioLista1) <= 0)
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar un Precio de Lista 1 mayor que cero");
                }

                try
                {
                    if (Double.Parse(PrecioLista2) <= 0)
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar un Precio de Lista 2 mayor que cero");
                }

                try
                {
                    if (Double.Parse(PrecioLista3) <= 0)
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar un Precio de Lista 3 mayor que cero");
                }

                try
                {
                    if (Double.Parse(PrecioLista4) <= 0)
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar un Precio de Lista 4 mayor que cero");
                }

                try
                {
                    if (Double.Parse(PrecioLista5) <= 0)
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar un Precio de Lista 5 mayor que cero");
                }
            }
            
            // e is true when at least one check failed, so the result is true only when the
            // message list received nothing from these checks.
            return !e;
        }

        /// <summary>
        /// Fills in IdProducto when it is not an integer, validates for insertion, then inserts one
        /// row with both timestamps set to now. Returns false when validation fails or the insert
        /// throws.
        /// </summary>
        public Boolean Insertar(DAConexion cnx)
        {
            String query = "";
            Boolean TransaccionLocal = false;


            try
            {
                // A caller-supplied numeric id is kept as is; Validar does not check it for
                // duplicates.
                Int32.Parse(IdProducto);
            }
            catch
            {
                // The next id is taken from id_producto within this company only. For example,
                // when the company's highest id is 41 this presumably yields 42, stored back as
                // text so the parse in Validar then succeeds.
                IdProducto = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_producto", "productos", "id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania)).ToString();
            }

            // Validation runs after the id is set so the numeric IdProducto check sees the
            // generated value, and no transaction is begun when it fails.
            if (!Validar(cnx, TipoAfectacionBD.Insercion))
            {
                return false;
            }
            try
            {
                // The returned flag decides below whether this method commits or rolls back; when
                // it is false, this method does neither.
                TransaccionLocal = cnx.BeginTransaction();

                // Columns and values are listed in the same order and must stay aligned when
                // either list changes. Empty percentages and empty ConstanteIEPS or Gasolina
                // become SQL null, for example PorcentajeIVARetencion = "" writes null to
                // porcentaje_iva_retencion. id_usr comes from the connection and f_r and f_m from
                // two separate reads of DateTime.Now.
                query = " insert into productos " +
                        " (            id_compania," +
                        "            id_producto," +
                        "            numero_identificacion," +
                        "            descripcion," +
                        "            es_importado," +
                        "            id_unidad_medida," +
                        "            id_moneda," +
                        "            precio_lista_1," +
                        "            precio_lista_2," +
                        "            precio_lista_3," +
                        "            precio_lista_4," +
                        "            precio_lista_5," +
                        "            trasladar_iva," +
                        "            trasladar_ieps," +
                        "            porcentaje_ieps_trasladado," +
                        "            porcentaje_iva_trasladado," +
                        "            porcentaje_iva_retencion," +
                        "            porcentaje_isr_retencion," +
                        "            retener_iva," +
                        "            retener_isr," +                        
                        "            constante_ieps," +  
                        "            gasolina," +
                        "            CodigoSat, " +
                        "            ClaveUnidadSat, " +
                        "            ObjetoImp, " +
                        "            tasa_cuota, " +
                        "            FactorIEPS, " +
                        "            FactorIVARet, " +
                        "            FactorISRRet, " +
                        "            importe_iva_traslado," +
                        "            importe_ieps_traslado," +
                        "            importe_iva_retenido," +
                        "            importe_isr_retenido," +
                        "            id_usr," +                        
                        "            f_r," +
                        "            f_m)" +
                        " values(" + DAUtileriasSQL.NumeroParaSQL(IdCompania) + "," +
                        "        " + DAUtileriasSQL.NumeroParaSQL(IdProducto) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(NumeroIdentificacion) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Descripcion) + "," +
                        "        " + DAUtileriasSQL.NumeroParaSQL(EsImportado) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(IdUnidadMedida) + "," +
                        "        " + DAUtileriasSQL.NumeroParaSQL(IdMoneda) + "," +
                        "        " + DAUtileriasSQL.NumeroParaSQL(PrecioLista1) + "," +
                        "        " + DAUtileriasSQL.NumeroParaSQL(PrecioLista2) + "," +
                        "        " + DAUtileriasSQL.NumeroParaSQL(PrecioLista3) + "," +
                        "        " + DAUtileriasSQL.NumeroParaSQL(PrecioLista4) + "," +
                        "        " + DAUtileriasSQL.NumeroParaSQL(PrecioLista5) + "," +
                        "        " + DAUtileriasSQL.NumeroParaSQL(TransladarIVA) + "," +
                        "        " + DAUtileriasSQL.NumeroParaSQL(TrasladarIEPS) + "," +
                        "        " + (PorcentajeIEPSTrasladado == "" ? " null " : DAUtileriasSQL.CadenaParaSQL(PorcentajeIEPSTrasladado)) + "," +
                        "        " + (PorcentajeIVATrasladado == "" ? " null " : DAUtileriasSQL.CadenaParaSQL(PorcentajeIVATrasladado)) + "," +
                        "        " + (PorcentajeIVARetencion == "" ? " null " : DAUtileriasSQL.CadenaParaSQL(PorcentajeIVARetencion)) + "," +
                        "        " + (PorcentajeISRRetencion == "" ? " null " : DAUtileriasSQL.CadenaParaSQL(PorcentajeISRRetencion)) + "," +
                        "        " + DAUtileriasSQL.NumeroParaSQL(RetenerIVA) + "," +
                        "        " + DAUtileriasSQL.NumeroParaSQL(RetenerISR) + "," +                        
                        "        " +  (ConstanteIEPS == "" ? "null" :  DAUtileriasSQL.NumeroParaSQL(ConstanteIEPS)) + "," +
                        "        " +  (Gasolina == "" ? "null" :  DAUtileriasSQL.NumeroParaSQL(Gasolina)) + "," +
                        
                        "        " +  DAUtileriasSQL.CadenaParaSQL(CodigoSat) + "," +
                        "        " +  DAUtileriasSQL.CadenaParaSQL(ClaveUnidadSat) + "," +
                        "        " +  DAUtileriasSQL.CadenaParaSQL(ObjetoImp) + "," +
                        "        " +  DAUtileriasSQL.CadenaParaSQL(tasa_cuota) + "," +
                        "        " +  DAUtileriasSQL.CadenaParaSQL(FactorIEPS) + "," +
                        "        " +  DAUtileriasSQL.CadenaParaSQL(FactorIVARet) + "," +
                        "        " +  DAUtileriasSQL.CadenaParaSQL(FactorISRRet) + "," +
                        "        " +  DAUtileriasSQL.CadenaParaSQL(ImporteIvaTras) + "," +
                        "        " +  DAUtileriasSQL.CadenaParaSQL(ImporteIepsTras) + "," +
                        "        " +  DAUtileriasSQL.CadenaParaSQL(ImporteIvaRet) + "," +
                        "        " +  DAUtileriasSQL.CadenaParaSQL(ImporteIsrRet) + "," +
                        
                        "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +                        
                        "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                        "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

                // Any failure here, including a duplicate key, goes to the catch, which returns
                // false instead of throwing.
                cnx.ExecuteNonQuery(query);

                // Committed only when this method opened the transaction, so work begun by the
                // caller stays under the caller's control.
                if (TransaccionLocal)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception e)
            {
                // Rollback happens only when this method began the transaction; otherwise the
                // exception message is recorded and the transaction is left as it was.
                if (TransaccionLocal)
                {
                    cnx.RollbackTransaction();
                }
                // The database error text is added after any messages Validar registered, which is
                // none here since validation passed.
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Validates for modification, then updates every non-key column of the row matching
        /// IdCompania and IdProducto, setting f_m to now and id_usr to the connection's user.
        /// Returns false on failed validation or a thrown error.
        /// </summary>
        public Boolean Modificar(DAConexion cnx)
        {
            String query = "";
            Boolean TransaccionLocal = false;

            // Validation for Modificacion still requires IdProducto to be numeric, so an update
            // never falls back to generating an id as Insertar does.
            if (!Validar(cnx, TipoAfectacionBD.Modificacion))
            {
                return false;
            }
            try
            {
                // Same transaction rule as Insertar: commit and rollback only when this call's
                // BeginTransaction returned true.
                TransaccionLocal = cnx.BeginTransaction();

                // id_compania, id_producto and f_r are left out of the SET list, so the key and
                // the creation time never change through this method. Empty percentages and empty
                // ConstanteIEPS or Gasolina are written as null, same as on insert.
                query = " update   productos set " +                        
                        "      numero_identificacion      = " + DAUtileriasSQL.CadenaParaSQL(NumeroIdentificacion) + "," +
                        "      descripcion                = " + DAUtileriasSQL.CadenaParaSQL(Descripcion) + "," +
                        "      es_importado               = " + DAUtileriasSQL.NumeroParaSQL(EsImportado) + "," +
                        "      id_unidad_medida           = " + DAUtileriasSQL.CadenaParaSQL(IdUnidadMedida) + "," +
                        "      id_moneda                  = " + DAUtileriasSQL.NumeroParaSQL(IdMoneda) + "," +
                        "      precio_lista_1             = " + DAUtileriasSQL.NumeroParaSQL(PrecioLista1) + "," +
                        "      precio_lista_2             = " + DAUtileriasSQL.NumeroParaSQL(PrecioLista2) + "," +
                        "      precio_lista_3             = " + DAUtileriasSQL.NumeroParaSQL(PrecioLista3) + "," +
                        "      precio_lista_4             = " + DAUtileriasSQL.NumeroParaSQL(PrecioLista4) + "," +
                        "      precio_lista_5             = " + DAUtileriasSQL.NumeroParaSQL(PrecioLista5) + "," +
                        "      trasladar_iva              = " + DAUtileriasSQL.NumeroParaSQL(TransladarIVA) + "," +
                        "      porcentaje_ieps_trasladado = " + (PorcentajeIEPSTrasladado == "" ? " null " : DAUtileriasSQL.CadenaParaSQL(PorcentajeIEPSTrasladado)) + "," +
                        "      porcentaje_iva_trasladado  = " + (PorcentajeIVATrasladado == "" ? " null " : DAUtileriasSQL.CadenaParaSQL(PorcentajeIVATrasladado)) + "," +
                        "      porcentaje_iva_retencion = " + (PorcentajeIVARetencion == "" ? " null " : DAUtileriasSQL.CadenaParaSQL(PorcentajeIVARetencion)) + "," +
                        "      porcentaje_isr_retencion  = " + (PorcentajeISRRetencion == "" ? " null " : DAUtileriasSQL.CadenaParaSQL(PorcentajeISRRetencion)) + "," +
                        "      trasladar_ieps             = " + DAUtileriasSQL.NumeroParaSQL(TrasladarIEPS) + "," +
                        "      retener_iva                = " + DAUtileriasSQL.NumeroParaSQL(RetenerIVA) + "," +
                        "      retener_isr                = " + DAUtileriasSQL.NumeroParaSQL(RetenerISR) + "," +
                        "      constante_ieps             = " + (ConstanteIEPS == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(ConstanteIEPS)) + "," +
                        "      gasolina                   = " + (Gasolina == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(Gasolina)) + "," +
                        
                        "      id_usr                     = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                        
                        "      CodigoSat                  = " + DAUtileriasSQL.CadenaParaSQL(CodigoSat) + "," +
                        "      ClaveUnidadSat             = " + DAUtileriasSQL.CadenaParaSQL(ClaveUnidadSat) + "," +
                        "      ObjetoImp                  = " + DAUtileriasSQL.CadenaParaSQL(ObjetoImp) + "," +
                        "      tasa_cuota                 = " + DAUtileriasSQL.CadenaParaSQL(tasa_cuota) + "," +
                        "      FactorIEPS                 = " + DAUtileriasSQL.CadenaParaSQL(FactorIEPS) + "," +
                        "      FactorIVARet               = " + DAUtileriasSQL.CadenaParaSQL(FactorIVARet) + "," +
                        "      FactorISRRet               = " + DAUtileriasSQL.CadenaParaSQL(FactorISRRet) + "," +
                        "      importe_ieps_traslado      = " + DAUtileriasSQL.CadenaParaSQL(ImporteIepsTras) + "," +
                        "      importe_iva_traslado       = " + DAUtileriasSQL.CadenaParaSQL(ImporteIvaTras) + "," +
                        "      importe_iva_retenido       = " + DAUtileriasSQL.CadenaParaSQL(ImporteIvaRet) + "," +
                        "      importe_isr_retenido       = " + DAUtileriasSQL.CadenaParaSQL(ImporteIsrRet) + "," +
                        
                        "      f_m                        = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                        " where    id_compania                = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) + " and " +
                        "          id_producto                = " + DAUtileriasSQL.NumeroParaSQL(IdProducto);

                // The affected row count is not checked, so an update that matches no row still
                // returns true.
                cnx.ExecuteNonQuery(query);

                if (TransaccionLocal)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception e)
            {
                if (TransaccionLocal)
                {
                    cnx.RollbackTransaction();
                }
                // The exception text becomes the only message after a passed validation.
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Deletes the row matching IdCompania and IdProducto after a Borrado validation, which
        /// checks only that the company exists and the id is numeric.
        /// </summary>
        public Boolean Borrar(DAConexion cnx)
        {
            String query = "";
            Boolean TransaccionLocal = false;

            // Validation does not check that the product row exists, so a delete of a missing
            // product reaches the database.
            if (!Validar(cnx, TipoAfectacionBD.Borrado))
            {
                return false;
            }
            try
            {
                TransaccionLocal = cnx.BeginTransaction();

                // Keyed on company and product id together, so at most the row with that pair is
                // removed.
                query = " delete   productos where " +
                        "    id_compania = " + DAUtileriasSQL.NumeroParaSQL(IdCompania) + " and " +
                        "    id_producto = " + DAUtileriasSQL.NumeroParaSQL(IdProducto);

                // As in Modificar, the row count is not checked; deleting a nonexistent product
                // returns true.
                cnx.ExecuteNonQuery(query);

                if (TransaccionLocal)
                {
                    cnx.CommitTransaction();
                }

                // True means the statement ran without an exception, not that a row was removed.
                return true;
            }
            catch (Exception e)
            {
                if (TransaccionLocal)
                {
                    cnx.RollbackTransaction();
                }
                // Errors from the delete, such as a rejected statement, surface only through this
                // message and the false result.
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads the product with the given company and product ids into the record and then its
        /// unit of measure. Returns true only when a row was found and loading completed without an
        /// exception.
        /// </summary>
        public Boolean Consultar(DAConexion cnx, String idCompania, String idProducto)
        {
            String query = "";
            // Validar is not called, so the message list is cleared here directly.
            mensajesSistema.Inicializar();

            try
            {
                // with(nolock) is a SQL Server table hint that reads without shared locks, so the
                // result can include uncommitted changes from other transactions.
                query = " select   * " +
                        " from     productos with(nolock) " +
                        " where    id_compania = " + DAUtileriasSQL.NumeroParaSQL(idCompania) + " and " +
                        "          id_producto = " + DAUtileriasSQL.NumeroParaSQL(idProducto);

                System.Data.DataTable dt = cnx.CrearDataTable(query);

                // The loop returns on its first pass, so only the first row is loaded; an empty
                // table falls through to the not-found message.
                foreach (System.Data.DataRow r in dt.Rows)
                {
                    // ToString on a DBNull value gives "", so a null column becomes an empty
                    // string. For example a null porcentaje_iva_retencion loads as "", and a later
                    // Modificar writes it back as null.
                    registro.IdCompania = r["id_compania"].ToString();
                    registro.IdProducto = r["id_producto"].ToString();
                    registro.NumeroIdentificacion = r["numero_identificacion"].ToString();
                    registro.Descripcion = r["descripcion"].ToString();
                    registro.EsImportado = r["es_importado"].ToString();
                    registro.IdUnidadMedida = r["id_unidad_medida"].ToString();
                    registro.IdMoneda = r["id_moneda"].ToString();
                    registro.PrecioLista1 = r["precio_lista_1"].ToString();
                    registro.PrecioLista2 = r["precio_lista_2"].ToString();
                    registro.PrecioLista3 = r["precio_lista_3"].ToString();
                    registro.PrecioLista4 = r["precio_lista_4"].ToString();
                    registro.PrecioLista5 = r["precio_lista_5"].ToString();
                    registro.TransladarIVA = r["trasladar_iva"].ToString();
                    registro.TrasladarIEPS = r["trasladar_ieps"].ToString();
                    // Loaded as text; an empty value from a null column is later turned back into
                    // SQL null by Insertar and Modificar.
                    registro.PorcentajeIVATrasladado = r["porcentaje_iva_trasladado"].ToString();
                    registro.PorcentajeIEPSTrasladado = r["porcentaje_ieps_trasladado"].ToString();
                    registro.PorcentajeIVARetencion = r["porcentaje_iva_retencion"].ToString();
                    registro.PorcentajeISRRetencion = r["porcentaje_isr_retencion"].ToString();
                    registro.RetenerIVA = r["retener_iva"].ToString();
                    registro.RetenerISR = r["retener_isr"].ToString();
                    registro.ConstanteIEPS = r["constante_ieps"].ToString();
                    registro.Gasolina = r["gasolina"].ToString();
                    
                    registro.CodigoSat = r["CodigoSat"].ToString();
                    registro.ClaveUnidadSat = r["ClaveUnidadSat"].ToString();
                    registro.ObjetoImp = r["ObjetoImp"].ToString();
                    registro.tasa_cuota = r["tasa_cuota"].ToString();
                    registro.FactorIEPS = r["FactorIEPS"].ToString();
                    registro.FactorIVARet = r["FactorIVARet"].ToString();
                    registro.FactorISRRet = r["FactorISRRet"].ToString();
                    registro.ImporteIvaTras = r["importe_iva_traslado"].ToString();
                    registro.ImporteIepsTras = r["importe_ieps_traslado"].ToString();
                    registro.ImporteIvaRet = r["importe_iva_retenido"].ToString();
                    registro.ImporteIsrRet = r["importe_isr_retenido"].ToString();
                    
                    // Casting DBNull to DateTime throws, which lands in the catch with the fields
                    // above already overwritten, leaving the record partly loaded.
                    registro.FR = (DateTime)r["f_r"];
                    registro.FM = (DateTime)r["f_m"];

                    // The unit is looked up by the product's own unit and company ids, so the
                    // setter value of UnidadMedida never decides which unit is loaded.
                    registro.UnidadMedida.IdUnidadMedida = registro.IdUnidadMedida;
                    registro.UnidadMedida.IdCompania = registro.IdCompania;
                    // Its result is ignored: a unit that cannot be found does not turn this call
                    // into a failure.
                    registro.UnidadMedida.Consultar(cnx);

                    // Success is declared only after the unit lookup, so every field, the unit
                    // included, has been refreshed.
                    return true;
                }

                // When no row matches, the record keeps its previous values and only this message
                // and the false result signal the miss.
                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla productos para Id Compania = " + idCompania + " + Id Producto = " + idProducto);
                return false;
            }
            catch (Exception e)
            {
                // A query failure or a bad cast registers the exception text; fields may already
                // hold values from the partly read row.
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Same as Consultar, but finds the product by its identification number within the
        /// company. This variant also loads IdUsr.
        /// </summary>
        public Boolean ConsultarPorNumeroIdentificacion(DAConexion cnx, String idCompania, String numeroIdentificacion)
        {
            // Clears the message list so after this call it holds only this lookup's messages.
            String query = "";
            mensajesSistema.Inicializar();

            try
            {
                // The identification number goes through CadenaParaSQL while the company id goes
                // through NumeroParaSQL, matching how Insertar writes those columns.
                query = " select   * " +
                        " from     productos with(nolock) " +
                        " where    id_compania           = " + DAUtileriasSQL.NumeroParaSQL(idCompania) + " and " +
                        "          numero_identificacion = " + DAUtileriasSQL.CadenaParaSQL(numeroIdentificacion);

                System.Data.DataTable dt = cnx.CrearDataTable(query);

                // Only the first row is used. Modificar does not check numero_identificacion for
                // duplicates, so when more than one row matches, the one returned first by this
                // unordered query wins.
                foreach (System.Data.DataRow r in dt.Rows)
                {
                    registro.IdCompania = r["id_compania"].ToString();
                    registro.IdProducto = r["id_producto"].ToString();
                    registro.NumeroIdentificacion = r["numero_identificacion"].ToString();
                    registro.Descripcion = r["descripcion"].ToString();
                    registro.EsImportado = r["es_importado"].ToString();
                    registro.IdUnidadMedida = r["id_unidad_medida"].ToString();
                    registro.IdMoneda = r["id_moneda"].ToString();
                    registro.PrecioLista1 = r["precio_lista_1"].ToString();
                    registro.PrecioLista2 = r["precio_lista_2"].ToString();
                    registro.PrecioLista3 = r["precio_lista_3"].ToString();
                    registro.PrecioLista4 = r["precio_lista_4"].ToString();
                    registro.PrecioLista5 = r["precio_lista_5"].ToString();
                    registro.TransladarIVA = r["trasladar_iva"].ToString();
                    registro.PorcentajeIVATrasladado = r["porcentaje_iva_trasladado"].ToString();
                    registro.PorcentajeIEPSTrasladado = r["porcentaje_ieps_trasladado"].ToString();
                    registro.PorcentajeIVARetencion = r["porcentaje_iva_retencion"].ToString();
                    registro.PorcentajeISRRetencion = r["porcentaje_isr_retencion"].ToString();
                    registro.TrasladarIEPS = r["trasladar_ieps"].ToString();
                    registro.RetenerIVA = r["retener_iva"].ToString();
                    registro.RetenerISR = r["retener_isr"].ToString();
                    registro.ConstanteIEPS = r["constante_ieps"].ToString();
                    registro.Gasolina = r["gasolina"].ToString();
                    // id_usr holds the user stored by the last Insertar or Modificar; this is the
                    // only method that fills IdUsr.
                    registro.IdUsr = r["id_usr"].ToString();
                    // These casts run before the SAT fields below are read, so a null date here
                    // throws and leaves those fields with their previous values.
                    registro.FR = (DateTime)r["f_r"];
                    registro.FM = (DateTime)r["f_m"];
                    
                    registro.CodigoSat = r["CodigoSat"].ToString();
                    registro.ClaveUnidadSat = r["ClaveUnidadSat"].ToString();
                    registro.ObjetoImp = r["ObjetoImp"].ToString();
                    registro.tasa_cuota = r["tasa_cuota"].ToString();
                    registro.FactorIEPS = r["FactorIEPS"].ToString();
                    registro.FactorIVARet = r["FactorIVARet"].ToString();
                    registro.FactorISRRet = r["FactorISRRet"].ToString();
                    registro.ImporteIvaTras = r["importe_iva_traslado"].ToString();
                    registro.ImporteIepsTras = r["importe_ieps_traslado"].ToString();
                    registro.ImporteIvaRet = r["importe_iva_retenido"].ToString();
                    registro.ImporteIsrRet = r["importe_isr_retenido"].ToString();

                    // The unit is loaded by the product's ids just as in Consultar, and its result
                    // is likewise not checked.
                    registro.UnidadMedida.IdUnidadMedida = registro.IdUnidadMedida;
                	registro.UnidadMedida.IdCompania = registro.IdCompania;
                	registro.UnidadMedida.Consultar(cnx);

                    // Returning from inside the loop ends the search on the first matching row.
                    return true;
                }

                // The record is left unchanged when nothing matches; the message names the company
                // and the identification number searched.
                mensajesSistema.RegistrarMensaje("No se encontró información en la tabla productos para Id Compania = " + idCompania + " + Número Identificación = " + numeroIdentificacion);
                return false;
            }
            catch (Exception e)
            {
                // Exceptions from the query, the casts or the unit lookup are reduced to their
                // message text and a false result.
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
    }
}
