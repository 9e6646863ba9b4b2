/*
 * Holds one line item (concepto) of a CFD in memory and persists it to the cfd_conceptos table,
 * together with its Aduanas and Partes detail lists, its Complemento and its CuentaTerceros link.
 * Every value lives in the nested RegistroDatos object, and the public properties read and write
 * its fields directly. Insertar, Modificar, Borrar and BorrarPorIdCFD each call Validar first and
 * stop if it fails; otherwise they run their statements inside a transaction and push the parent
 * keys into each child before inserting it. Consultar reloads the record and its children by IdCFD
 * and IdRegistroConcepto. All methods report problems through the shared mensajesSistema
 * collection rather than by throwing.
 */
using System;
using System.Data;
using System.Collections.Generic;
using BrameLix.BRL;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CFDConceptos
    {
        /// <summary>
        /// Single store for every scalar value and child collection; the properties, Validar, the
        /// write methods and Consultar all read and write this one instance.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Collects the messages from every method of this object. Validar and Consultar clear it
        /// when they start, and the write methods add to it on failure, including messages copied
        /// from child objects.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        /// <summary>
        /// Builds an empty record and an empty message list. RegistroDatos creates its own lists
        /// and child objects, so the collection properties are never null on a new instance.
        /// </summary>
        public CFDConceptos() 
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public string IdCFD
        {
            get { return registro.IdCFD; }
            set { registro.IdCFD = value; }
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
        public string ValorUnitario
        {
            get { return registro.ValorUnitario; }
            set { registro.ValorUnitario = value; }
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
        public string Base
        {
            get { return registro.Base; }
            set { registro.Base = value; }
        }
        public string BaseIVA
        {
            get { return registro.BaseIVA; }
            set { registro.BaseIVA = value; }
        }
        public string BaseIEPS
        {
            get { return registro.BaseIEPS; }
            set { registro.BaseIEPS = value; }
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
        public string CuentaPredial
        {
            get { return registro.CuentaPredial; }
            set { registro.CuentaPredial = value; }
        }
        public string ClaveProdServ
        {
            get { return registro.ClaveProdServ; }
            set { registro.ClaveProdServ = value; }
        }
        /// <summary>
        /// There is no setter, but the list can be changed in place. Insertar and Modificar write
        /// every entry in it, and Consultar replaces it with a new list loaded from the database,
        /// so a reference taken before Consultar no longer matches this property.
        /// </summary>
        public List<CFDConceptosAduanas> Aduanas
        {
            get { return registro.Aduanas; }
        }
        /// <summary>
        /// Works like Aduanas. Each entry gets this concept's IdCFD and IdRegistroConcepto when
        /// Insertar or Modificar writes it.
        /// </summary>
        public List<CFDConceptosPartes> Partes
        {
            get { return registro.Partes; }
        }
        /// <summary>
        /// Only IdTerceros is used when writing. A blank value is stored as 0 in the CuentaTerceros
        /// column.
        /// </summary>
        public CFDConceptosCuentaTerceros CuentaTerceros
        {
            get { return registro.CuentaTerceros; }
            set { registro.CuentaTerceros = value; }
        }
        /// <summary>
        /// Its XMLComplemento decides whether Insertar and Modificar write it: a blank or null XML
        /// means no complement row is inserted.
        /// </summary>
        public CFDConceptosComplemento Complemento
        {
            get { return registro.Complemento; }
            set { registro.Complemento = value; }
        }
        /// <summary>
        /// These three values are read-only here and are filled only by Consultar. Insertar and
        /// Modificar write cnx.IdUsuario and DateTime.Now instead, so values set in memory are
        /// never the source for those columns.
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
        public string idUnidadMedida
        {
            get { return registro.idUnidadMedida; }
            set { registro.idUnidadMedida = value; }
        }
        public string idClaveProdServ
        {
            get { return registro.idClaveProdServ; }
            set { registro.idClaveProdServ = value; }
        }
        public string DescProdServ
        {
            get { return registro.DescProdServ; }
            set { registro.DescProdServ = value; }
        }
        public string UnidadDesc
        {
            get { return registro.UnidadDesc; }
            set { registro.UnidadDesc = value; }
        }
        public string TipoFactor
        {
            get { return registro.TipoFactor; }
            set { registro.TipoFactor = value; }
        }
        public string FactorIEPS
        {
            get { return registro.FactorIEPS; }
            set { registro.FactorIEPS = value; }
        }
        public string FactorIVARet
        {
            get { return registro.FactorIVARet; }
            set { registro.FactorIVARet = value; }
        }
        public string FactorISRRet
        {
            get { return registro.FactorISRRet; }
            set { registro.FactorISRRet = value; }
        }
        public string IVATRAS_Importe
        {
            get { return registro.IVATRAS_Importe; }
            set { registro.IVATRAS_Importe = value; }
        }
        public string IEPSTRAS_Importe
        {
            get { return registro.IEPSTRAS_Importe; }
            set { registro.IEPSTRAS_Importe = value; }
        }
        public string IVARET_Importe
        {
            get { return registro.IVARET_Importe; }
            set { registro.IVARET_Importe = value; }
        }
        public string IVARET_TasaOCuota
        {
            get { return registro.IVARET_TasaOCuota; }
            set { registro.IVARET_TasaOCuota = value; }
        }
        public string ISRRET_Importe
        {
            get { return registro.ISRRET_Importe; }
            set { registro.ISRRET_Importe = value; }
        }
        public string ISRRET_TasaOCuota
        {
            get { return registro.ISRRET_TasaOCuota; }
            set { registro.ISRRET_TasaOCuota = value; }
        }
        public string ObjetoImp
        {
            get { return registro.ObjetoImp; }
            set { registro.ObjetoImp = value; }
        }

        /// <summary>
        /// Gives code inside the same assembly direct access to the underlying field holder.
        /// </summary>
        internal RegistroDatos Registro
        {
            get { return registro; }
        }

        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        /// <summary>
        /// Turns a key into a bare integer literal for a WHERE clause. The trimmed text is parsed
        /// as a long, for example " 42 " gives "42" and "007" gives "7". Text that does not parse,
        /// such as "" or "abc", gives the literal NULL, so the statement can be built but, under
        /// standard SQL null comparison, matches no rows.
        /// </summary>
        private static string IdParaSQL(string valor)
        {
            long numero;
            if (long.TryParse(DAUtileriasSIS.ObjectToString(valor).Trim(), out numero))
                return numero.ToString();
            return "NULL";
        }

        /// <summary>
        /// Resets every field, clears the child lists and the complement, and empties the messages.
        /// Use it before reusing an instance for another concept.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }
        /// <summary>
        /// Checks the record before a write and also normalises some fields in place, so running it
        /// changes the object. It records every failed check instead of stopping at the first, and
        /// returns true only when none failed. The kind of operation matters only for
        /// IdRegistroConcepto: on insert a non-numeric value is replaced with the next id, while on
        /// modify or delete it is an error.
        /// </summary>
        public bool Validar(DAConexion cnx,TipoAfectacionBD tipoAfectacionBD)
        {
            // Clears earlier messages so the returned result and the message list describe only
            // this run.
            mensajesSistema.Inicializar();
            bool Errores=false;

            try
            {
                // The parent CFD must exist. Any exception from the lookup is caught and reported
                // the same way as a missing row, and a non-numeric IdCFD becomes "id_cfd = NULL",
                // which finds nothing.
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "cfd", "id_cfd = " + IdParaSQL(IdCFD))) { throw new Exception(); }
            }
            catch
            {
                Errores=true;
                mensajesSistema.RegistrarMensaje("IdCFD no existen en la tabla cfd");
            }
            try
            {
                // An empty, null or non-integer value throws here and leads to the catch below.
                Int32.Parse(IdRegistroConcepto);
            }
            catch
            {
                // For inserts the id is assigned automatically, and the next id is counted only
                // among concepts of the same IdCFD. The new value is written back to the property,
                // so Insertar and the child objects use it.
                if (tipoAfectacionBD == TipoAfectacionBD.INSERTA)
                    this.IdRegistroConcepto = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_registro_concepto", "cfd_conceptos", " id_cfd               = " + IdParaSQL(IdCFD)).ToString();
                else
                {
                    Errores = true;
                    mensajesSistema.RegistrarMensaje("IdRegistroConcepto debe ser numérico");
                }
            }
            try
            {
                // The value must parse as a decimal under the current culture and be strictly
                // positive. For example "0" and "-1" fail, and "2.5" passes where "." is the
                // decimal separator.
                if (Decimal.Parse(Cantidad) <= Decimal.Zero) { throw new Exception(); }
            }
            catch
            {
                Errores=true;
                mensajesSistema.RegistrarMensaje("Cantidad debe ser numérico, mayor que cero");
            }
            // Null and whitespace-only descriptions are treated as empty.
            if(DAUtileriasSIS.ObjectToString(Descripcion).Trim() == "")
            {
                Errores = true; 
                mensajesSistema.RegistrarMensaje("Debe especificar la Descripción");
            }
            try
            {
                // Only checks that the value parses. Zero and negative values pass this step even
                // though the message mentions "greater than zero".
                Decimal.Parse(ValorUnitario);
            }
            catch
            {
                Errores = true;
                mensajesSistema.RegistrarMensaje("Valor unitario debe ser numérico, mayor que cero");
            }
            try
            {
                // Only checks that the value parses. Whether it agrees with Cantidad ×
                // ValorUnitario is checked further down.
                Decimal.Parse(Importe);
            }
            catch
            {
                Errores = true;
                mensajesSistema.RegistrarMensaje("Importe debe ser numérico, mayor que cero");
            }
            try
            {
                // The optional numeric fields below never cause a validation error. Any value that
                // does not parse, including empty or null, is replaced with "0", so the statements
                // that follow always get a number.
                Decimal.Parse(PorcentajeDescuento);
            }
            catch
            {
                // After this, PorcentajeDescuento always holds parseable text.
                PorcentajeDescuento = "0";
            }
            try
            {
                Decimal.Parse(TasaIVA);
            }
            catch
            {
                // An unparseable IVA rate becomes "0".
                TasaIVA = "0";
            }
            try
            {
                Decimal.Parse(TasaIEPS);
            }
            catch
            {
                // An unparseable IEPS rate becomes "0".
                TasaIEPS = "0";
            }
            try
            {
                Decimal.Parse(Descuento);
            }
            catch
            {
                // An unparseable discount amount becomes "0". That leaves Descuento parseable when
                // the amount check below reads it.
                Descuento = "0";
            }
            try
            {
                Decimal.Parse(IVARET_TasaOCuota);
            }
            catch
            {
                // An unparseable withheld IVA rate or quota becomes "0".
                IVARET_TasaOCuota = "0";
            }
            try
            {
                Decimal.Parse(ISRRET_TasaOCuota);
            }
            catch
            {
                // An unparseable withheld ISR rate or quota becomes "0".
                ISRRET_TasaOCuota = "0";
            }
            // These are set one after the other inside the try, so the error message shows
            // whatever was parsed before a failure. If Cantidad parses but ValorUnitario does not,
            // the message shows the quantity and 0.00.
            decimal dCantidad = 0;
            decimal dValorUnitario = 0;
            try
            {
                dCantidad = Decimal.Parse(Cantidad);
                dValorUnitario = Decimal.Parse(ValorUnitario);
                
                // The product is first rounded to 6 decimals, then both sides are rounded to whole
                // units before comparing. Example: Cantidad 3 and ValorUnitario 10.333 give
                // 30.999, which rounds to 31. An Importe of 31.00 passes, but 30.40 rounds to 30
                // and fails. Math.Round with no mode rounds halves to the even number, so 2.5
                // becomes 2.
                Decimal importe = Math.Round(Decimal.Parse(Cantidad) * Decimal.Parse(ValorUnitario),6);
                // A parse failure here, or on Cantidad or ValorUnitario above, ends up in the same
                // catch and produces the same "Importe must equal" message as a real mismatch.
                Decimal importeTotal = Decimal.Parse(Importe);
                Decimal devQA = Decimal.Parse(Descuento);

                importe = Math.Round(importe, 0);
                importeTotal = Math.Round(importeTotal, 0);
                if (importe != importeTotal) {
                    throw new Exception();       
                }
            }
            catch
            {
                Errores = true;
                // The numbers are formatted with two decimals and group separators. Because they
                // come from dCantidad and dValorUnitario, a field that failed to parse shows as
                // 0.00.
                mensajesSistema.RegistrarMensaje("Importe debe ser igual a Cantidad {" + dCantidad.ToString("##,##0.00")
                    + "} * ValorUnitario {" + dValorUnitario.ToString("##,##0.00")+"}");
            }
            //Nuevo TrasladarIVA: 05-03-2014, TrasladarIEPS: 06-03-2014
            if (this.TrasladarIVA != "0" && this.TrasladarIVA != "1")
                this.TrasladarIVA = "0";
            // Each tax flag must be exactly "0" or "1". Any other text, such as "true", "", or
            // null, is silently set to "0" and does not count as an error.
            if (this.TrasladarIEPS != "0" && this.TrasladarIEPS != "1")
                this.TrasladarIEPS = "0";
            if (this.RetenerIVA != "0" && this.RetenerIVA != "1")
                this.RetenerIVA = "0";
            if (this.RetenerISR != "0" && this.RetenerISR != "1")
                this.RetenerISR = "0";

            // The normalised flags and defaults stay on the object even when validation fails.
            return !Errores;
        }
        /// <summary>
        /// Inserts the concept row and then its Aduanas, Partes and, if present, its Complemento,
        /// all in one transaction. Validation runs first, outside the try, and a failed validation
        /// returns false before any statement runs. The messages Validar recorded stay in
        /// MensajesSistema for the caller.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            // Holds the SQL text for the insert statement.
            string cadAux;
            // Set from cnx.BeginTransaction. Commit and rollback below run only when it is true,
            // so a call that joins a transaction opened by its caller leaves the final commit or
            // rollback to that caller.
            bool iniciaTransaccion = false;
            // Default stored in the CuentaTerceros column when no third-party account is attached.
            string IdTerceros = "0";
            if (!Validar(cnx,TipoAfectacionBD.INSERTA)) { return false; }
            try
            {
                // A null or blank IdTerceros keeps the default "0". Any other value is written as
                // the third-party id.
                if (DAUtileriasSIS.ObjectToString(CuentaTerceros.IdTerceros).Trim() != "")
                   IdTerceros = this.CuentaTerceros.IdTerceros.ToString();
                //Insertar la parte descriptiva
                iniciaTransaccion = cnx.BeginTransaction();
                //Nuevo TrasladarIVA: 05-03-2014, TrasladarIEPS: 06-03-2014
                cadAux = " insert into cfd_conceptos (" +
                         "            id_cfd," +
                         "            id_registro_concepto," +
                         "            cantidad," +
                         "            unidad_medida," +
                         "            UnidadDesc," +
                         "            numero_identificacion," +
                         "            descripcion," +
                         "            observaciones," +
                         "            valor_unitario," +
                         "            porcentaje_descuento, " +
                         "            descuento," +
                         "            importe," +
                         "            trasladar_iva," +
                         "            trasladar_ieps," +
                         "            retener_iva," +
                         "            retener_isr," +
                         "            cuenta_predial," +

                         "            importe_ivatras," +
                         "            factorTrasIva," +
                         "            tasa_iva," +

                         "            importe_iepstras," +
                         "            factorTrasIeps," +
                         "            tasa_ieps," +

                         "            importe_ivaret," +
                         "            factorRetIva," +
                         "            TasaIvaRet," +

                         "            importe_isrret," +
                         "            factorRetIsr," +
                         "            Tasa_ISR," +

                         "            id_ClaveProdServ," +
                         "            id_unidad_medida," +
                         "            DescProdServ," +
                         "            ObjetoImp," +
                         "            CuentaTerceros," +

                         "            id_usr," +
                         "            f_r," +
                         "            f_m) values(" +
                                DAUtileriasSQL.NumeroParaSQL(this.IdCFD) + "," +
                         "        " + DAUtileriasSQL.NumeroParaSQL(this.IdRegistroConcepto) + "," +
                         "        " + DAUtileriasSQL.NumeroParaSQL(this.Cantidad) + "," +
                         "        " + DAUtileriasSQL.CadenaParaSQL(this.UnidadMedida) + "," +
                         "        " + DAUtileriasSQL.CadenaParaSQL(this.UnidadDesc) + "," +
                         "        " + DAUtileriasSQL.CadenaParaSQL(this.NumeroIdentificacion) + ", " +
                         "        " + DAUtileriasSQL.CadenaParaSQL(this.Descripcion) + ", " +
                         "        " + DAUtileriasSQL.CadenaParaSQL(this.Observaciones) + ", " +
                         "        " + DAUtileriasSQL.NumeroParaSQL(this.ValorUnitario) + ", " +
                         "        " + DAUtileriasSQL.NumeroParaSQL(this.PorcentajeDescuento) + ", " +
                         "        " + DAUtileriasSQL.NumeroParaSQL(this.Descuento) + ", " +
                         "        " + DAUtileriasSQL.NumeroParaSQL(this.Importe) + ", " +
                         "        " + DAUtileriasSQL.NumeroParaSQL(this.TrasladarIVA) + ", " +
                         "        " + DAUtileriasSQL.NumeroParaSQL(this.TrasladarIEPS) + ", " +
                         "        " + DAUtileriasSQL.NumeroParaSQL(this.RetenerIVA) + ", " +
                         "        " + DAUtileriasSQL.NumeroParaSQL(this.RetenerISR) + ", " +
                         "        " + DAUtileriasSQL.CadenaParaSQL(this.CuentaPredial) + ", " +

                         "        " + DAUtileriasSQL.NumeroParaSQL(this.IVATRAS_Importe) + ", " +
                         "        " + DAUtileriasSQL.CadenaParaSQL(this.TipoFactor) + ", " +
                         "        " + DAUtileriasSQL.NumeroParaSQL(this.TasaIVA) + ", " +

                         "        " + DAUtileriasSQL.NumeroParaSQL(this.IEPSTRAS_Importe) + ", " +
                         "        " + DAUtileriasSQL.CadenaParaSQL(this.FactorIEPS) + ", " +
                         "        " + DAUtileriasSQL.NumeroParaSQL(this.TasaIEPS) + ", " +

                         "        " + DAUtileriasSQL.NumeroParaSQL(this.IVARET_Importe) + ", " +
                         "        " + DAUtileriasSQL.CadenaParaSQL(this.FactorIVARet) + ", " +
                         "        " + DAUtileriasSQL.NumeroParaSQL(this.IVARET_TasaOCuota) + ", " +

                         "        " + DAUtileriasSQL.NumeroParaSQL(this.ISRRET_Importe) + ", " +
                         "        " + DAUtileriasSQL.CadenaParaSQL(this.FactorISRRet) + ", " +
                         "        " + DAUtileriasSQL.NumeroParaSQL(this.ISRRET_TasaOCuota) + ", " +

                         "        " + DAUtileriasSQL.CadenaParaSQL(this.idClaveProdServ) + ", " +
                         "        " + DAUtileriasSQL.CadenaParaSQL(this.idUnidadMedida) + ", " +
                         "        " + DAUtileriasSQL.CadenaParaSQL(this.DescProdServ) + ", " +
                         "        " + DAUtileriasSQL.CadenaParaSQL(this.ObjetoImp) + ", " +
                         "        " + DAUtileriasSQL.NumeroParaSQL(IdTerceros) + ", " +

                         "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ", " +
                         "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                         "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";
                // Runs the insert. Column mapping to note: TipoFactor goes into factorTrasIva, the
                // IVA and ISR withholding rates go into TasaIvaRet and Tasa_ISR, the local
                // IdTerceros goes into CuentaTerceros, and f_r and f_m both get the current time.
                // If the statement fails, the exception goes to the catch, which rolls back the
                // transaction if this call opened it.
                cnx.ExecuteNonQuery(cadAux);



                //Inserta los detalles de los Aduanas
                foreach (CFDConceptosAduanas rd in this.Aduanas)
                {
                    // Each child gets the parent keys before its own insert. On insert this
                    // includes an IdRegistroConcepto that Validar may have just generated.
                    rd.IdCFD = this.IdCFD;
                    rd.IdRegistroConcepto = this.IdRegistroConcepto;
                    if (!rd.Insertar(cnx))
                    {
                        // The child's messages are copied into this object's list before the
                        // exception, so the caller sees both the child's reasons and the generic
                        // message added in the catch.
                        mensajesSistema.AdicionarMensajes(rd.MensajesSistema);
                        throw new Exception("No se pudo actualizar la información en la tabla de Aduanas de Conceptos");
                    }
                }


                //Inserta los detalles de los Partes
                foreach (CFDConceptosPartes rd in this.Partes)
                {
                    rd.IdCFD = this.IdCFD;
                    rd.IdRegistroConcepto = this.IdRegistroConcepto;
                    // The first Parte that fails to insert stops the loop. The catch then rolls
                    // back the concept row and any Aduanas already inserted, if this call owns the
                    // transaction.
                    if (!rd.Insertar(cnx))
                    {
                        mensajesSistema.AdicionarMensajes(rd.MensajesSistema);
                        throw new Exception("No se pudo actualizar la información en la tabla de Partes de Conceptos");
                    }
                }

                // The complement is written only when it has XML content. A null or
                // whitespace-only XMLComplemento skips it without an error.
                if (DAUtileriasSIS.ObjectToString(Complemento.XMLComplemento).Trim() != "")
                {
                    this.Complemento.IdCFD = this.IdCFD;
                    this.Complemento.IdRegistroConcepto = this.IdRegistroConcepto;
                    // The complement uses the same keys as the concept, so it can be found again
                    // through both ids in Consultar.
                    if (!Complemento.Insertar(cnx))
                    {
                        mensajesSistema.AdicionarMensajes(Complemento.MensajesSistema);
                        throw new Exception("No se pudo actualizar la información en la tabla cfd_conceptos_complemento");
                    }
                }


                // Reached only after every statement succeeded. If an outer caller owns the
                // transaction, nothing is committed here.
                if (iniciaTransaccion) { cnx.CommitTransaction(); }
                return true;
            }
            catch (Exception exp)
            {
                // Undoes every statement of this call, but only when this call opened the
                // transaction. The exception text is recorded and false is returned, so the
                // exception never leaves the method.
                if (iniciaTransaccion) { cnx.RollbackTransaction(); }
                mensajesSistema.RegistrarMensaje(exp.Message);
                return false;
            }
        }

        /// <summary>
        /// Updates the concept row and then rebuilds its child data. All existing detail rows for
        /// the concept are deleted and the current in-memory lists are inserted again. An entry
        /// removed from Aduanas or Partes therefore disappears from the database, and an empty list
        /// leaves no rows. The same transaction-ownership rule as Insertar applies.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            string cadAux;
            bool iniciaTransaccion = false;
            string IdTerceros = "0";

            // With the modify mode, an IdRegistroConcepto that is not an integer is an error
            // instead of being generated.
            if (!Validar(cnx,TipoAfectacionBD.MODIFICA)) { return false; }

            try
            {
                // A null or blank IdTerceros keeps "0", as in Insertar.
                if (DAUtileriasSIS.ObjectToString(CuentaTerceros.IdTerceros).Trim() != "")
                    IdTerceros = this.CuentaTerceros.IdTerceros.ToString();
                //Insertar la parte descriptiva
                iniciaTransaccion = cnx.BeginTransaction();
                
                // Changes only the columns listed here and refreshes id_usr and f_m; f_r is left
                // as it was. The row is found by both keys through IdParaSQL, so keys that do not
                // parse match no row and the statement changes nothing without raising an error.
                cadAux = " update   cfd_conceptos set " +
                         "      cantidad              = " + DAUtileriasSQL.NumeroParaSQL(this.Cantidad) + "," +
                         "          unidad_medida         = " + DAUtileriasSQL.CadenaParaSQL(this.UnidadMedida) + "," +
                         "          numero_identificacion = " + DAUtileriasSQL.CadenaParaSQL(this.NumeroIdentificacion) + ", " +
                         "          descripcion           = " + DAUtileriasSQL.CadenaParaSQL(this.Descripcion) + ", " +
                         "          observaciones         = " + DAUtileriasSQL.CadenaParaSQL(this.Observaciones) + ", " +
                         "          valor_unitario        = " + DAUtileriasSQL.NumeroParaSQL(this.ValorUnitario) + ", " +
                         "          porcentaje_descuento  = " + DAUtileriasSQL.NumeroParaSQL(this.PorcentajeDescuento) + ", " +
                         "          descuento             = " + DAUtileriasSQL.NumeroParaSQL(this.Descuento) + ", " +
                         "          importe               = " + DAUtileriasSQL.NumeroParaSQL(this.Importe) + ", " +
                         "          trasladar_IVA         = " + DAUtileriasSQL.NumeroParaSQL(this.TrasladarIVA) + ", " +
                         "          tasa_IVA              = " + DAUtileriasSQL.NumeroParaSQL(this.TasaIVA) + ", " +
                         "          trasladar_IEPS        = " + DAUtileriasSQL.NumeroParaSQL(this.TrasladarIEPS) + ", " +
                         "          tasa_IEPS             = " + DAUtileriasSQL.NumeroParaSQL(this.TasaIEPS) + ", " +
                         "          retener_IVA           = " + DAUtileriasSQL.NumeroParaSQL(this.RetenerIVA) + ", " +
                         "          retener_ISR           = " + DAUtileriasSQL.NumeroParaSQL(this.RetenerISR) + ", " +
                         "          cuenta_predial        = " + DAUtileriasSQL.CadenaParaSQL(this.CuentaPredial) + ", " +
                         "          ObjetoImp             = " + DAUtileriasSQL.CadenaParaSQL(this.ObjetoImp) + ", " +
                         "          CuentaTerceros        = " + DAUtileriasSQL.NumeroParaSQL(IdTerceros) + ", " +
                         "          id_usr                = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + ", " +
                         "          f_m                   = " + DAUtileriasSQL.FechaHoraParaSQL(System.DateTime.Now) +
                         " where    id_cfd                = " + IdParaSQL(this.IdCFD) + " and " +
                         "          id_registro_concepto  = " + IdParaSQL(this.IdRegistroConcepto);
                // Runs the update. Whether a row was actually matched is not checked before the
                // child tables are cleared.
                cnx.ExecuteNonQuery(cadAux);

                // The four delete statements run in this order, cfd_conceptos_partes_aduanas
                // before cfd_conceptos_partes and cfd_conceptos_aduanas, then the complement, all
                // scoped to this concept's two keys.
                cadAux = " delete from   cfd_conceptos_partes_aduanas where  id_cfd               = " + IdParaSQL(IdCFD) + " and " +
                         "        id_registro_concepto = " + IdParaSQL(IdRegistroConcepto);
                cnx.ExecuteNonQuery(cadAux);

                cadAux = " delete from   cfd_conceptos_partes where  id_cfd               = " + IdParaSQL(IdCFD) + " and " +
                         "        id_registro_concepto = " + IdParaSQL(IdRegistroConcepto);
                cnx.ExecuteNonQuery(cadAux);

                cadAux = " delete from   cfd_conceptos_aduanas where  id_cfd               = " + IdParaSQL(IdCFD) + " and " +
                         "        id_registro_concepto = " + IdParaSQL(IdRegistroConcepto);
                cnx.ExecuteNonQuery(cadAux);
                                
                cadAux = " delete from   cfd_conceptos_complemento where  id_cfd               = " + IdParaSQL(IdCFD) + " and " +
                         "        id_registro_concepto = " + IdParaSQL(IdRegistroConcepto);
                // Clears the complement row so the block below can insert it again. If the current
                // XMLComplemento is blank, the concept ends up with no complement row.
                cnx.ExecuteNonQuery(cadAux);

                //Inserta los detalles de los Aduanas
                foreach (CFDConceptosAduanas rd in this.Aduanas)
                {
                    rd.IdCFD = this.IdCFD;
                    rd.IdRegistroConcepto = this.IdRegistroConcepto;
                    // Each Aduana is inserted again with the parent keys, the same way as in
                    // Insertar.
                    if (!rd.Insertar(cnx))
                    {
                        mensajesSistema.AdicionarMensajes(rd.MensajesSistema);
                        throw new Exception("No se pudo actualizar la información en la tabla de Aduanas de Conceptos");
                    }
                }


                //Inserta los detalles de los Partes
                foreach (CFDConceptosPartes rd in this.Partes)
                {
                    rd.IdCFD = this.IdCFD;
                    rd.IdRegistroConcepto = this.IdRegistroConcepto;
                    // Each Parte is inserted again. The Partes delete above is what allows them to
                    // be inserted under the same keys.
                    if (!rd.Insertar(cnx))
                    {
                        mensajesSistema.AdicionarMensajes(rd.MensajesSistema);
                        throw new Exception("No se pudo actualizar la información en la tabla de Partes de Conceptos");
                    }
                }

                // The complement is inserted again only when its XML is present.
                if (DAUtileriasSIS.ObjectToString(Complemento.XMLComplemento).Trim() != "")
                {
                    this.Complemento.IdCFD = this.IdCFD;
                    this.Complemento.IdRegistroConcepto = this.IdRegistroConcepto;
                    if (!Complemento.Insertar(cnx))
                    {
                        mensajesSistema.AdicionarMensajes(Complemento.MensajesSistema);
                        throw new Exception("No se pudo actualizar la información en la tabla cfd_conceptos_complemento");
                    }
                }


                // Commits the update, the deletes and the new inserts together, but only when this
                // call opened the transaction.
                if (iniciaTransaccion) { cnx.CommitTransaction(); }
                return true;
            }
            catch (Exception exp)
            {
                // A failure anywhere, including a child insert, rolls back the update as well as
                // the deletes when this call owns the transaction.
                if (iniciaTransaccion) { cnx.RollbackTransaction(); }
                mensajesSistema.RegistrarMensaje(exp.Message);
                return false;
            }

        }

        /// <summary>
        /// Deletes one concept and its detail rows. Full validation runs first, so the object must
        /// still hold a valid positive Cantidad, a matching Importe, a numeric IdRegistroConcepto
        /// and an existing IdCFD, even though the deletes use only the two keys.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {
            string cadAux;
            bool iniciaTransaccion = false;

            if (!Validar(cnx,TipoAfectacionBD.BORRA)) { return false; }

            try
            {
                // Same ownership rule: only a transaction opened here is committed or rolled back
                // here.
                iniciaTransaccion = cnx.BeginTransaction();


                // Detail rows are deleted before the concept row itself. The order matches the one
                // used in Modificar.
                cadAux = " delete from   cfd_conceptos_partes_aduanas where  id_cfd               = " + IdParaSQL(IdCFD) + " and " +
                         "        id_registro_concepto = " + IdParaSQL(IdRegistroConcepto);
                cnx.ExecuteNonQuery(cadAux);

                cadAux = " delete from   cfd_conceptos_partes where  id_cfd               = " + IdParaSQL(IdCFD) + " and " +
                         "        id_registro_concepto = " + IdParaSQL(IdRegistroConcepto);
                cnx.ExecuteNonQuery(cadAux);

                cadAux = " delete from   cfd_conceptos_aduanas where  id_cfd               = " + IdParaSQL(IdCFD) + " and " +
                         "        id_registro_concepto = " + IdParaSQL(IdRegistroConcepto);
                cnx.ExecuteNonQuery(cadAux);

                cadAux = " delete from   cfd_conceptos where  id_cfd               = " + IdParaSQL(IdCFD) + " and " +
                         "        id_registro_concepto = " + IdParaSQL(IdRegistroConcepto);
                // Deletes the concept row last. Keys that do not parse become NULL and delete
                // nothing without an error.
                cnx.ExecuteNonQuery(cadAux);

                if (iniciaTransaccion) { cnx.CommitTransaction(); }
                return true;
            }
            catch (Exception exp)
            {
                if (iniciaTransaccion) { cnx.RollbackTransaction(); }
                mensajesSistema.RegistrarMensaje(exp.Message);
                return false;
            }
        }
        /// <summary>
        /// Deletes every concept of one CFD and their detail rows by IdCFD alone. It still calls
        /// Validar with the delete mode, so the fields of the concept currently held, including
        /// IdRegistroConcepto, Cantidad and Importe, must pass validation before anything is
        /// deleted.
        /// </summary>
        public bool BorrarPorIdCFD(DAConexion cnx)
        {
            string cadAux;
            bool iniciaTransaccion = false;

            if (!Validar(cnx, TipoAfectacionBD.BORRA)) { return false; }

            try
            {
                iniciaTransaccion = cnx.BeginTransaction();


                // No id_registro_concepto filter here, so detail rows of every concept of this CFD
                // are removed.
                cadAux = " delete from   cfd_conceptos_partes_aduanas where  id_cfd               = " + IdParaSQL(IdCFD);
                cnx.ExecuteNonQuery(cadAux);

                cadAux = " delete from   cfd_conceptos_partes where  id_cfd               = " + IdParaSQL(IdCFD);
                cnx.ExecuteNonQuery(cadAux);

                cadAux = " delete from   cfd_conceptos_aduanas where  id_cfd               = " + IdParaSQL(IdCFD);
                cnx.ExecuteNonQuery(cadAux);

                // Removes all concept rows of the CFD after their details, in the same table order
                // as Borrar.
                cadAux = " delete from   cfd_conceptos where  id_cfd               = " + IdParaSQL(IdCFD);
                cnx.ExecuteNonQuery(cadAux);

                if (iniciaTransaccion) { cnx.CommitTransaction(); }
                return true;
            }
            catch (Exception exp)
            {
                // Rolls back all four deletes together if any of them fails and this call owns the
                // transaction.
                if (iniciaTransaccion) { cnx.RollbackTransaction(); }
                mensajesSistema.RegistrarMensaje(exp.Message);
                return false;
            }
        }

        /// <summary>
        /// Loads the concept with the current IdCFD and IdRegistroConcepto, then loads its Aduanas,
        /// Partes, third-party account and complement. If no row matches, it still returns true:
        /// the child lists are left empty and the complement reset, but the other fields keep their
        /// old values. It returns false only when an exception occurs, recording its message.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            try
            {
                //Inicializa los registros que cargan listas
                registro.Aduanas.Clear();
                // Child collections and the complement are reset before the query, so a concept
                // that is not found does not keep details from an earlier load.
                registro.Partes.Clear();
                Complemento.Inicializar();

                // Both keys go through IdParaSQL. The with(nolock) hint reads without waiting for
                // locks, so uncommitted rows may be seen.
                string cadAux = " select   t1.* from     cfd_conceptos t1 with(nolock)  where    id_cfd               = " + IdParaSQL(IdCFD) + " and " +
                                "          id_registro_concepto = " + IdParaSQL(IdRegistroConcepto);

                // The whole result is loaded into a DataTable before the fields are filled.
                DataTable table = cnx.CrearDataTable(cadAux);

                foreach (DataRow dr in table.Rows)
                {
                    // Each column is copied as text. A database NULL in these columns becomes an
                    // empty string through DBNull's ToString.
                    registro.IdCFD = dr["id_cfd"].ToString();
                    registro.IdRegistroConcepto = dr["id_registro_concepto"].ToString();
                    registro.Cantidad = dr["cantidad"].ToString();
                    registro.UnidadMedida = dr["unidad_medida"].ToString();
                    registro.NumeroIdentificacion = dr["numero_identificacion"].ToString();
                    registro.Descripcion = dr["descripcion"].ToString();
                    registro.Observaciones = dr["observaciones"].ToString();
                    registro.ValorUnitario = dr["valor_unitario"].ToString();
                    registro.PorcentajeDescuento = dr["porcentaje_descuento"].ToString();
                    registro.Descuento = dr["descuento"].ToString();
                    registro.Importe = dr["importe"].ToString();
                    registro.TrasladarIVA = dr["trasladar_iva"].ToString();
                    registro.TasaIVA = dr["tasa_iva"].ToString();
                    registro.TrasladarIEPS = dr["trasladar_ieps"].ToString();
                    registro.TasaIEPS = dr["tasa_ieps"].ToString();
                    registro.RetenerIVA = dr["retener_iva"].ToString();
                    registro.RetenerISR = dr["retener_isr"].ToString();
                    registro.CuentaPredial = dr["cuenta_predial"].ToString();
                    registro.IdUsr = dr["id_usr"].ToString();
                    // Unlike the text columns, the dates are cast directly. A NULL f_r or f_m
                    // throws, and the catch then turns that into a false result with a message.
                    registro.FR = (DateTime)dr["f_r"];
                    registro.FM = (DateTime)dr["f_m"];
                    registro.idUnidadMedida = dr["id_unidad_medida"].ToString();
                    // This column is read into idClaveProdServ. ClaveProdServ, Base, BaseIVA,
                    // BaseIEPS, TipoFactor, UnidadDesc and DescProdServ are not read here and keep
                    // their previous values.
                    registro.idClaveProdServ = dr["ClaveProdServ"].ToString();
                    registro.FactorIEPS = dr["factorTrasIeps"].ToString();
                    registro.FactorIVARet = dr["factorRetIva"].ToString();
                    registro.FactorISRRet = dr["factorRetIsr"].ToString();
                    registro.IVATRAS_Importe = dr["importe_ivatras"].ToString();
                    registro.IEPSTRAS_Importe = dr["importe_iepstras"].ToString();
                    registro.IVARET_Importe = dr["importe_ivaret"].ToString();
                    registro.ISRRET_Importe = dr["importe_isrret"].ToString();
                    registro.ObjetoImp = dr["ObjetoImp"].ToString();
                    registro.CuentaTerceros.IdTerceros = dr["CuentaTerceros"].ToString();
                    // Replaces the list instances with the ones the selectors load for these keys,
                    // instead of filling the lists cleared above.
                    registro.Aduanas = new CFDConceptosAduanasSelector().ObtenerLista(cnx, this.registro.IdCFD, this.registro.IdRegistroConcepto);
                    registro.Partes = new CFDConceptosPartesSelector().ObtenerLista(cnx, this.registro.IdCFD, this.registro.IdRegistroConcepto);

                    CuentaTerceros.IdTerceros = this.registro.CuentaTerceros.IdTerceros;
                    // Loads the third-party account details for the id just read. A blank or 0 id
                    // is passed as is.
                    CuentaTerceros.Consultar(cnx);

                    Complemento.IdCFD = registro.IdCFD;
                    Complemento.IdRegistroConcepto = registro.IdRegistroConcepto;
                    // Loads the complement by the same two keys that Insertar and Modificar use to
                    // store it.
                    Complemento.Consultar(cnx);
                }
                return true;
            }
            catch (Exception exp)
            {
                mensajesSistema.RegistrarMensaje(exp.Message);
                return false;
            }
        }

        /// <summary>
        /// A plain holder of public fields with no logic beyond resetting them. All values are
        /// strings except the dates and child objects, so numeric checks and defaults happen in
        /// Validar, not here.
        /// </summary>
        public class RegistroDatos
        {
            public string IdCFD;
            public string IdRegistroConcepto;
            public string Cantidad;
            public string UnidadMedida;
            public string NumeroIdentificacion;
            public string Descripcion;
            public string Observaciones;
            public string ValorUnitario;
            public string PorcentajeDescuento;
            public string Descuento;
            public string Importe;
            public string TrasladarIVA;
            public string TasaIVA;
            public string TrasladarIEPS;
            public string TasaIEPS;
            public string RetenerIVA;
            public string RetenerISR;
            public string CuentaPredial;
            public string ClaveProdServ;

            /// <summary>
            /// Mutable collections shared with the outer class properties. Inicializar clears them
            /// in place, and Consultar replaces them.
            /// </summary>
            public List<CFDConceptosAduanas> Aduanas;
            public List<CFDConceptosPartes> Partes;
            public CFDConceptosComplemento Complemento;
            public CFDConceptosCuentaTerceros CuentaTerceros;

            public string IdUsr;
            public DateTime FR;
            public DateTime FM;
            #region Parametros para RVSA Desgloce
            public string Base;
            public string BaseIVA;
            public string BaseIEPS;
            public string idUnidadMedida;
            public string idClaveProdServ;
            public string DescProdServ;
            public string UnidadDesc;
            public string TipoFactor;
            public string FactorIEPS;
            public string FactorIVARet;
            public string FactorISRRet;
            public string IVATRAS_Importe;
            public string IEPSTRAS_Importe;
            public string IVARET_Importe;
            public string IVARET_TasaOCuota;
            public string ISRRET_Importe;
            public string ISRRET_TasaOCuota;
            public string ObjetoImp;
            #endregion

            /// <summary>
            /// The collections and child objects must exist before Inicializar runs, because
            /// Inicializar calls Clear and Inicializar on them and would throw on null fields.
            /// </summary>
            public RegistroDatos()
            {
                Aduanas = new List<CFDConceptosAduanas>();
                Partes = new List<CFDConceptosPartes>();
                Complemento = new CFDConceptosComplemento();
                CuentaTerceros = new CFDConceptosCuentaTerceros();
                Inicializar();
            }
            /// <summary>
            /// Sets every text field to "" and both dates to the current time. The lists are
            /// cleared in place, so references obtained earlier see the cleared lists.
            /// </summary>
            public void Inicializar()
            {
                this.IdCFD = "";
                this.IdRegistroConcepto = "";
                this.Cantidad = "";
                this.UnidadMedida = "";
                this.NumeroIdentificacion = "";
                this.Descripcion = "";
                this.Observaciones = "";
                this.ValorUnitario = "";
                this.PorcentajeDescuento = "";
                this.Descuento = "";
                this.Importe = "";
                this.TrasladarIVA = "";
                this.TasaIVA = "";
                this.TrasladarIEPS = "";
                this.TasaIEPS = "";
                this.RetenerIVA = "";
                this.RetenerISR = "";
                this.CuentaPredial = "";
                this.ClaveProdServ = "";

                this.Aduanas.Clear();
                this.Partes.Clear();
                // Only the complement is reset here; CuentaTerceros keeps whatever it held.
                this.Complemento.Inicializar();

                this.IdUsr = "";
                // FR and FM both get DateTime.Now, so a fresh record reports the time it was reset
                // until Consultar loads the stored dates.
                this.FR = DateTime.Now;
                this.FM = DateTime.Now;
                this.idUnidadMedida = "";
                this.idClaveProdServ = "";
                this.DescProdServ = "";
                this.UnidadDesc = "";
                this.TipoFactor = "";
                this.FactorIEPS = "";
                this.FactorIVARet = "";
                this.FactorISRRet = "";
                this.Base = "";
                this.BaseIVA = "";
                this.BaseIEPS = "";
                this.IVATRAS_Importe = "";
                this.IEPSTRAS_Importe = "";
                this.IVARET_Importe = "";
                this.IVARET_TasaOCuota = "";
                this.ISRRET_Importe = "";
                this.ISRRET_TasaOCuota = "";
                // Empty strings here pass Validar's numeric checks only for the optional fields,
                // which Validar replaces with "0". An empty Cantidad, ValorUnitario or Importe is
                // reported as an error.
                this.ObjetoImp = "";

            }
        }
    }

}
