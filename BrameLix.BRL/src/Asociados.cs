/*
 * Holds one associate record in memory, exposes its columns as properties, and moves it to and
 * from the asociados table together with its accounts and addresses. Most properties read and
 * write the fields of the current RegistroDatos, so whatever record is current is what Validar,
 * Insertar, Modificar and Borrar act on. Each write method first calls Validar, which clears the
 * shared message list and records every problem it finds. It then runs its SQL inside a
 * transaction on the given connection and turns any exception into a message and a false result.
 * The query methods fill Registros and leave the last row read as the current record, so property
 * reads after a query reflect that row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    /// <summary>
    /// Representa la lógica de negocios asociada a los Asociados: clientes, proveedores, empleados o ambos.
    /// </summary>
    public class Asociados
    {
        /// <summary>
        /// Current record behind every delegating property. Consultar replaces this reference with
        /// a new instance for each row it reads, so a reference handed out earlier by Registro
        /// stops tracking the properties.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Rows collected by the query methods, in the order the SQL returns them.
        /// </summary>
        private List<RegistroDatos> registros;
        /// <summary>
        /// Message list shared by validation, writes and queries. Validar and Consultar reset it at
        /// their start, so it holds only what the latest call recorded plus anything added after.
        /// </summary>
        private DAMensajesSistema mensajesSistema;
        private List<AsociadosDirecciones> direcciones;


        /// <summary>
        /// The current record starts with empty strings, type Cliente and both dates at the current
        /// time, as set by RegistroDatos.Inicializar.
        /// </summary>
        public Asociados()
        {
            registro        = new RegistroDatos();
            registros       = new List<RegistroDatos>();
            direcciones     = new List<AsociadosDirecciones>();
            mensajesSistema = new DAMensajesSistema();
        }
        public string IdAsociado 
        {
            get { return registro.IdAsociado; }
            set { registro.IdAsociado = value; }
        }

        public string ClaveAsociado 
        {
            get { return registro.ClaveAsociado; }
            set { registro.ClaveAsociado = value; }
        }

        public TipoAsociado IdTipoAsociado 
        {
            get { return registro.IdTipoAsociado; }
            set { registro.IdTipoAsociado = value; }
        }

        public string DescTipoAsociado
        {
            // Gives the enum member name of the current type, so a stored 2 reads as "Proveedor";
            // a number with no enum member comes back as its digits.
            get { return this.IdTipoAsociado.ToString(); }
        }

        public string RazonSocial 
        {
            get { return registro.RazonSocial; }
            set { registro.RazonSocial = value; }
        }

        public string RFC 
        {
            get { return registro.RFC; }
            // Normalizes before storing, so " abc-123 456 " becomes "ABC123456". A null value
            // throws because Replace is called on it directly.
            set { registro.RFC = value.Replace(" ", "").Replace("-", "").Trim().ToUpper(); }
        }

        /// <summary>
        /// The setter replaces the list object on the current record, and that list is what
        /// Insertar and Modificar walk.
        /// </summary>
        public List<AsociadosDirecciones> Direcciones 
        {
            get { return registro.Direcciones; }
            set { registro.Direcciones = value; }
        }

        public List<AsociadosCuentas> Cuentas
        {
            get { return registro.Cuentas; }
            set { registro.Cuentas = value; }
        }

        public string PeriodoPago 
        {
            get { return registro.PeriodoPago; }
            set { registro.PeriodoPago = value; }
        }

        public string IdMoneda 
        {
            get { return registro.IdMoneda; }
            set { registro.IdMoneda = value; }
        }

        public string TiempoPago
        {
            get { return registro.TiempoPago; }
            set { registro.TiempoPago = value; }
        }

        public string CondicionesDePago 
        {
            get { return registro.CondicionesDePago; }
            set { registro.CondicionesDePago = value; }
        }

        public string MetodoDePago 
        {
            get { return registro.MetodoDePago; }
            set { registro.MetodoDePago = value; }
        }

        public string FormaPago 
        {
            get { return registro.FormaPago; }
            set { registro.FormaPago = value; }
        }

        public string RegimenFiscal 
        {
            get { return registro.RegimenFiscal; }
            set { registro.RegimenFiscal = value; }
        }
        public string UsoCFDi 
        {
            get { return registro.UsoCFDi; }
            set { registro.UsoCFDi = value; }
        }
        public string DescPeriodoPago 
        {
            get { return registro.DescPeriodoPago; }
            set { registro.DescPeriodoPago = value; }
        }
        
        public string NumeroCuenta
        {
            get { return registro.NumeroCuenta; }
            set { registro.NumeroCuenta = value; }
        }

        public string CER 
        {
            get { return registro.CER; }
            set { registro.CER = value; }
        }

        public string PrecioLista 
        {
            get { return registro.PrecioLista; }
            // Null is stored as "", so the empty check in Insertar and Modificar treats both cases
            // the same way and writes SQL null.
            set { registro.PrecioLista = value == null ? "" : value; }
        }

        /// <summary>
        /// IdUsr, FR and FM have no setter; they change only through RegistroDatos.Inicializar or
        /// when Consultar loads a row.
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

        public string tipodireccion
        {
            get { return registro.tipodireccion; }
            set { registro.tipodireccion = value; }
        }



        /// <summary>
        /// Returns the live list, so callers see it cleared by Inicializar and refilled by the
        /// collection queries.
        /// </summary>
        public List<RegistroDatos> Registros 
        {
            get { return this.registros; }
        }
        
        /// <summary>
        /// Returns the current record object itself; changes made through it show up in the
        /// properties until a query replaces it.
        /// </summary>
        public RegistroDatos Registro 
        {
            get { return this.registro; }
        }
        
        public DAMensajesSistema MensajesSistema 
        {
            get { return this.mensajesSistema; }
        }


        /// <summary>
        /// These numeric values are what Insertar and Modificar write to id_tipo_asociado through
        /// an int cast, and what Consultar casts back.
        /// </summary>
        public enum TipoAsociado
        {
            Cliente     = 1,
            Proveedor   = 2,
            Ambos       = 3,
            Empleado    = 4,
            Factoraje   = 5
        }

        /// <summary>
        /// Registro con los elementos de datos que conformana un Asociado (cliente, proveedor, empleado o ambos)
        /// </summary>
        public class RegistroDatos 
        {
            public string IdAsociado;
            public string ClaveAsociado;
            public TipoAsociado IdTipoAsociado;
            public string DescTipoAsociado;
            public string RazonSocial;
            public string RFC;
            public string PeriodoPago;
            public string IdMoneda;
            public string TiempoPago;
            public string DescPeriodoPago;
            public string CondicionesDePago;
            public string MetodoDePago;
            public string NumeroCuenta;
            public List<AsociadosDirecciones> Direcciones;
            public List<AsociadosCuentas> Cuentas;
            public string CER;
            public string PrecioLista;
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;
            public string tipodireccion;
            public string FormaPago;

            // Campos agregados fuera de la version 5 (Requerido por el SAT)
            public string RegimenFiscal;
            public string UsoCFDi;

            /// <summary>
            /// The lists must exist before Inicializar runs, because it calls Clear on them rather
            /// than creating new ones.
            /// </summary>
            public RegistroDatos()
            {
                Direcciones  = new List<AsociadosDirecciones>();
                Cuentas = new List<AsociadosCuentas>();
                Inicializar();
            }

            /// <summary>
            /// Resets every field to an empty string, the type to Cliente and both dates to the
            /// current local time. The lists are cleared in place, so any other holder of the same
            /// list objects, such as a list passed in through the Direcciones or Cuentas setter,
            /// sees them emptied too.
            /// </summary>
            public void Inicializar()
            {
                this.IdAsociado             = "";
                this.ClaveAsociado          = "";
                this.IdTipoAsociado         = TipoAsociado.Cliente;
                this.DescTipoAsociado       = "";
                this.RazonSocial            = "";
                this.RFC                    = "";
                // The addresses and accounts lists are both cleared here.
                this.Direcciones.Clear();
                this.Cuentas.Clear();
                this.PeriodoPago            = "";
                this.IdMoneda               = "";
                this.TiempoPago             = "";
                this.NumeroCuenta           = "";
                this.DescPeriodoPago        = "";
                this.MetodoDePago           = "";
                this.CondicionesDePago      = "";
                this.CER                    = "";
                this.PrecioLista            = "";
                this.IdUsr                  = "";
                this.FR                     = DateTime.Now;
                this.FM                     = DateTime.Now;
                this.tipodireccion          = "";
                this.FormaPago              = "";
                // Campos agregados fuera de la version 5 (Requerido por el SAT)
                this.RegimenFiscal          = "";
                this.UsoCFDi                = "";
            }
        }


        /// <summary>
        /// Inicializa los valores de memoria involucrados con  los Asociados (registro, registros y mensajesSistema)
        /// </summary>
        public void Inicializar() 
        {
            // Resets the current record in place rather than replacing it, then empties the result
            // list and the messages.
            registro.Inicializar();
            registros.Clear();            
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Realiza algunas validaciones con los datos de los Asociados, antes que se realice una operación de actualización (insert, update, delete)
        /// </summary>
        /// <param name="cnx">Conexión a la Base de Datos</param>
        /// <param name="tipoAfectacionBD">Tipo de cambio a la BD</param>
        /// <returns>Bool que indica si la validación fue exitosa</returns>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD) 
        {
            // The checks do not stop at the first failure. Each failing rule adds its own message
            // and only sets e, so the caller gets every problem at once.
            mensajesSistema.Inicializar();
            bool e = false;

            // The id must parse as an int for every operation type; null, empty, non-digit or
            // out-of-range text all land in the catch. A delete runs only this check.
            try { int.Parse(IdAsociado); }
            catch 
            {
                e = true;
                mensajesSistema.RegistrarMensaje("IdAsociado debe ser numérico");
            }
            
            if (tipoAfectacionBD == TipoAfectacionBD.btbdInsertar || tipoAfectacionBD == TipoAfectacionBD.btbdModificar)
            {
                // Side effect: a blank key is filled with the id before the uniqueness check, so a
                // new record with key "" and id "57" is stored with key "57".
                if (DAUtileriasSIS.ObjectToString(this.ClaveAsociado).Trim() == "") 
                { 
                    this.ClaveAsociado = this.IdAsociado; 
                }
                // Skipped when the id failed to parse, since the id is concatenated into the
                // filter text unformatted. The filter excludes the record's own id, so a modify
                // that keeps its key does not collide with itself.
                if (!e && DAUtileriasSQL.ExisteRegistro(cnx, "asociados", "clave_asociado = " + DAUtileriasSQL.CadenaParaSQL(this.ClaveAsociado) + " and id_asociado != " + this.IdAsociado)) 
                { 
                    e = true;
                    mensajesSistema.RegistrarMensaje("La Clave de Asociado " + this.ClaveAsociado + " ya está asignada a otro Asociado"); 
                }
                if (DAUtileriasSIS.ObjectToString(this.RazonSocial).Trim() == "") 
                { 
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Razón Social"); 
                }
                if (!DAUtileriasSIS.RFCEsValido(this.RFC))
                { 
                    e = true;
                    mensajesSistema.RegistrarMensaje("El RFC no tiene el formato correcto"); 
                }
                if (DAUtileriasSIS.ObjectToString(this.IdMoneda).Trim() == "") 
                { 
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar una Moneda para el asociado (0 'cero' para todas)"); 
                }
                if (DAUtileriasSIS.ObjectToString(this.TiempoPago).Trim() == "") 
                { 
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el tiempo de pago"); 
                }
                // The payment range is optional, but when given it must parse as an int; it is
                // saved to the periodo_vencimiento column.
                if (DAUtileriasSIS.ObjectToString(this.DescPeriodoPago).Trim() != "")
                {
                    try { int.Parse(this.DescPeriodoPago); }
                    catch
                    {
                        e = true;
                        mensajesSistema.RegistrarMensaje("Debe especificar un tiempo valido para el rango de de pago");
                    }
                }
                if (DAUtileriasSIS.ObjectToString(this.PeriodoPago).Trim() == "") 
                { 
                    e = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el periodo de pago"); 
                }
            }
            return !e;
        }

        /// <summary>
        /// Inserta un nuevo Asociado a la BD
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <returns>Bool que indica si el nuevo Asociado fue insertado exitosamente</returns>
        public bool Insertar(DAConexion cnx)
        {
            string e;
            bool t = false;

            // A missing or non-numeric id is replaced by the next id from the table before
            // validation, so the numeric-id check in Validar passes for new records that arrive
            // without one.
            try { int.Parse(this.IdAsociado); }
            catch { IdAsociado = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_asociado", "asociados").ToString(); }

            if (!this.Validar(cnx, TipoAfectacionBD.btbdInsertar)) {
                return false;
            }

            // Clients never keep a CER value. The property is cleared before the SQL is built, so
            // the caller's object changes as well.
            if (this.IdTipoAsociado == TipoAsociado.Cliente) 
            { 
                this.CER = ""; 
            }

            try
            {
                // t records whether this call's BeginTransaction returned true; the commit and
                // rollback below happen only in that case.
                t = cnx.BeginTransaction();

                // Both f_r and f_m get the current time, and id_usr comes from the connection
                // rather than from IdUsr; the in-memory FR, FM and IdUsr are not updated.
                // DescPeriodoPago goes into periodo_vencimiento.
                e = " insert into asociados (" +
                        "id_asociado," +
                        "clave_asociado," +
                        "id_tipo_asociado," +
                        "razon_social," +
                        "RFC," +
                        "id_moneda," +
                        "periodo_de_pago," +
                        " tiempo_de_pago," +
                        " condiciones_de_pago," +
                        " numero_cuenta," +
                        " metodo_de_pago," +
                        "forma_pago," +
                        "CER," +
                        "precio_lista," +
                        "id_usr," +
                        "f_r," +
                        "f_m," +
                        "regimen_fiscal," +
                        "periodo_vencimiento," +
                        " uso_cfdi" +
                    ") values(" +
                        DAUtileriasSQL.NumeroParaSQL(this.IdAsociado) + "," +
                        DAUtileriasSQL.CadenaParaSQL(this.ClaveAsociado) + "," +
                        ((int)this.IdTipoAsociado).ToString() + "," +
                        DAUtileriasSQL.CadenaParaSQL(this.RazonSocial) + "," +
                        DAUtileriasSQL.CadenaParaSQL(this.RFC) + "," +
                        DAUtileriasSQL.CadenaParaSQL(this.IdMoneda) + "," +
                        DAUtileriasSQL.CadenaParaSQL(this.PeriodoPago) + "," +
                        DAUtileriasSQL.CadenaParaSQL(this.TiempoPago) + "," +
                        DAUtileriasSQL.CadenaParaSQL(this.CondicionesDePago) + "," +
                        DAUtileriasSQL.CadenaParaSQL(this.NumeroCuenta) + "," +
                        DAUtileriasSQL.CadenaParaSQL(this.MetodoDePago) + "," +
                        DAUtileriasSQL.CadenaParaSQL(this.FormaPago) + "," +
                        DAUtileriasSQL.CadenaParaSQL(this.CER) + "," + 
                        ((this.PrecioLista == null ? "" : this.PrecioLista) == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(this.PrecioLista)) + "," +
                        DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                        DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                        DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                        DAUtileriasSQL.CadenaParaSQL(this.RegimenFiscal) + "," +
                        DAUtileriasSQL.CadenaParaSQL(DescPeriodoPago) + "," +
                        DAUtileriasSQL.CadenaParaSQL(UsoCFDi) + 
                    ")";
                    // The parent row is written first, then the accounts and the addresses, each
                    // stamped with this id. A failing child copies its messages here and throws,
                    // which sends control to the catch and rolls back the whole insert when t is
                    // true.
                    cnx.ExecuteNonQuery(e);

                foreach(AsociadosCuentas cta in this.Cuentas)
                {
                    cta.IdAsociado = this.IdAsociado;
                    if(!cta.Insertar(cnx))
                    {
                        this.mensajesSistema.AdicionarMensajes(cta.MensajesSistema);
                        throw new Exception("No se pudo actualizar la informacion de las cuentas " + Environment.NewLine + cta.MensajesSistema.UltimoMensaje());
                    }
                }

                foreach (AsociadosDirecciones dir in this.Direcciones)
                {
                    dir.IdAsociado = this.IdAsociado;
                    if (!dir.Insertar(cnx))
                    {
                        this.mensajesSistema.AdicionarMensajes(dir.MensajesSistema);
                        throw new Exception("No se pudo actualizar la informacion de las direcciones " + Environment.NewLine + dir.MensajesSistema.UltimoMensaje());
                    }
                 }
                    
                if (t) 
                { 
                    cnx.CommitTransaction(); 
                }
                // Copies the enum name into the record field that Consultar otherwise fills, so
                // the record reads consistently after a successful insert.
                registro.DescTipoAsociado = this.DescTipoAsociado;

                return true;
            }
            catch (Exception ex)
            {
                // Any exception ends here, including those thrown for failing children. The
                // transaction is undone only if this call opened it, and the exception text is
                // added after any child messages already merged.
                if (t) 
                { 
                    cnx.RollbackTransaction(); 
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Modifica la información de un Asociado existente en la BD
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <returns>Bool que indica si los datos del Asociado fueron modificados exitosamente</returns>
        public bool Modificar(DAConexion cnx)
        {
            string e;
            bool t = false;

            if (!this.Validar(cnx, TipoAfectacionBD.btbdModificar)) 
            { 
                return false;
            }

            if (this.IdTipoAsociado == TipoAsociado.Cliente) 
            { 
                this.CER = ""; 
            }
            
            try
            {
                t = cnx.BeginTransaction();

                // The update text is built here but executed only after the account and address
                // rewrites below, all within the same transaction, so if a child step throws the
                // update never runs. f_r is left untouched and f_m is set to now.
                e = " update " +
                        "asociados set " +
                        "  clave_asociado              = " + DAUtileriasSQL.CadenaParaSQL(this.ClaveAsociado) + "," +
                        "  id_tipo_asociado            = " + ((int)this.IdTipoAsociado).ToString() + "," +
                        "  razon_social                = " + DAUtileriasSQL.CadenaParaSQL(this.RazonSocial) + "," +
                        "  rfc                         = " + DAUtileriasSQL.CadenaParaSQL(this.RFC) + "," +
                        "  id_moneda                   = " + DAUtileriasSQL.CadenaParaSQL(this.IdMoneda) + "," +
                        "  periodo_de_pago             = " + DAUtileriasSQL.CadenaParaSQL(this.PeriodoPago) + "," +
                        "  tiempo_de_pago              = " + DAUtileriasSQL.CadenaParaSQL(this.TiempoPago) + "," +
                        "  condiciones_de_pago         = " + DAUtileriasSQL.CadenaParaSQL(this.CondicionesDePago) + "," +
                        "  numero_cuenta               = " + DAUtileriasSQL.CadenaParaSQL(this.NumeroCuenta) + "," +
                        "  metodo_de_pago              = " + DAUtileriasSQL.CadenaParaSQL(this.MetodoDePago) + "," +
                        "  forma_pago                  = " + DAUtileriasSQL.CadenaParaSQL(this.FormaPago) + "," +
                        "  CER                         = " + DAUtileriasSQL.CadenaParaSQL(this.CER) + "," + 
                        "  precio_lista                = " + ((this.PrecioLista == null ? "" : this.PrecioLista).Trim() == "" ? "null" : DAUtileriasSQL.NumeroParaSQL(this.PrecioLista)) + "," +
                        "  id_usr                      = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                        "  f_m                         = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                        "  regimen_fiscal              = " + DAUtileriasSQL.CadenaParaSQL(RegimenFiscal) + "," +
                        "  uso_cfdi                    = " + DAUtileriasSQL.CadenaParaSQL(UsoCFDi) + "," +
                        "  periodo_vencimiento         = " + DAUtileriasSQL.CadenaParaSQL(DescPeriodoPago)  +
                        " where " +
                        "  id_asociado                 = " + DAUtileriasSQL.NumeroParaSQL(this.IdAsociado);

                // Accounts are replaced wholesale: every stored account for the id is deleted,
                // then each one in Cuentas is inserted again, so an empty Cuentas list leaves the
                // associate with no accounts.
                AsociadosCuentas cuenta = new AsociadosCuentas();
                cuenta.IdAsociado = this.IdAsociado;
                cuenta.BorrarPorIdAsociado(cnx);

                foreach(AsociadosCuentas c in this.Cuentas)
                {
                    c.IdAsociado = this.IdAsociado;
                    if(!c.Insertar(cnx))
                    {
                        this.mensajesSistema.AdicionarMensajes(c.MensajesSistema);
                        throw new Exception("No se pudo actualizar la información de las Cuentas " + Environment.NewLine + c.MensajesSistema.UltimoMensaje());
                    }
                }
                // This object carries only the id and the chosen address type. The existence
                // queries below use the literal tipo_direccion values 1 and 2 rather than reading
                // IdTipoDireccion.
                AsociadosDirecciones direccion = new AsociadosDirecciones();
                direccion.IdAsociado = IdAsociado;

                // Exact, case-sensitive match: only "Entrega" selects delivery addresses (type 2).
                // Any other value, including "" after Inicializar or "entrega", takes the fiscal
                // (type 1) route.
                if (this.tipodireccion != "Entrega")
                {
                    direccion.IdTipoDireccion = AsociadosDirecciones.TipoDireccion.Fiscal;
                    // When a fiscal address row already exists, each address in the list is
                    // updated through its own Modificar; otherwise each one is inserted. The other
                    // branch makes the same choice for type 2.
                    if (DAUtileriasSQL.ExisteRegistro(cnx, "asociados_direcciones", " id_asociado = " + DAUtileriasSQL.NumeroParaSQL(direccion.IdAsociado) + " and  tipo_direccion = 1"))
                    {
                        // esto es para actualizar el registro con id_asociado y tipo_direccion
                        foreach (AsociadosDirecciones dir in this.Direcciones)
                        {
                            dir.IdAsociado = IdAsociado;
                            if (!dir.Modificar (cnx))
                            {
                                this.mensajesSistema.AdicionarMensajes(dir.MensajesSistema);
                                throw new Exception("No se pudo actualizar la informacion de las direcciones " + Environment.NewLine + dir.MensajesSistema.UltimoMensaje());
                            }
                        }
                    }
                    else
                    {
                        foreach (AsociadosDirecciones dir in this.Direcciones)
                        {
                            dir.IdAsociado = this.IdAsociado;
                            if (!dir.Insertar(cnx))
                            {
                                this.mensajesSistema.AdicionarMensajes(dir.MensajesSistema);
                                throw new Exception("No se pudo actualizar la información de las Direcciones " + Environment.NewLine + dir.MensajesSistema.UltimoMensaje());
                            }
                        }
                    }
                }
                else
                {
                    direccion.IdTipoDireccion = AsociadosDirecciones.TipoDireccion.Entrega;

                    if (DAUtileriasSQL.ExisteRegistro(cnx, "asociados_direcciones", " id_asociado = " + DAUtileriasSQL.NumeroParaSQL(direccion.IdAsociado) + " and  tipo_direccion = 2"))
                    {
                        foreach (AsociadosDirecciones dir in this.Direcciones)
                        {
                            dir.IdAsociado = IdAsociado;
                            if (!dir.Modificar(cnx))
                            {
                                this.mensajesSistema.AdicionarMensajes(dir.MensajesSistema);
                                throw new Exception("No se pudo actualizar la iformacion de las direcciones " + Environment.NewLine + dir.MensajesSistema.UltimoMensaje());
                            }
                        }
                    }
                    else
                    {
                        foreach (AsociadosDirecciones dir in this.Direcciones)
                        {
                            dir.IdAsociado = IdAsociado;
                            if (!dir.Insertar(cnx))
                            {
                                this.mensajesSistema.AdicionarMensajes(dir.MensajesSistema);
                                throw new Exception("No se pudo actualizar la información de las Direcciones " + Environment.NewLine + dir.MensajesSistema.UltimoMensaje());
                            }
                        }
                    }
                }

                // Runs the associate update last, after the accounts and addresses have succeeded.
                cnx.ExecuteNonQuery(e);

                if (t) 
                { 
                    cnx.CommitTransaction(); 
                }
                registro.DescTipoAsociado = this.DescTipoAsociado;

                
                return true;
            }
            catch (Exception ex)
            {
                if (t) 
                { 
                    cnx.RollbackTransaction(); 
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Borra un Asociado.
        /// </summary>
        /// <param name="cnx">Conexión a la BD</param>
        /// <returns>Bool que indica si el Asociado fue borrado exitosamente.</returns>
        public bool Borrar(DAConexion cnx)
        {
            string e;
            bool t = false;

            // With btbdBorrar, Validar checks only that the id is numeric, and that check is what
            // lets the id be concatenated as-is into the delete statements below.
            if (!this.Validar(cnx, TipoAfectacionBD.btbdBorrar)) 
            { 
                return false;
            }
                            
            try
            {
                t = cnx.BeginTransaction();

                // Rows tied to the id in plantillas_xsd_asignadas, asociados_direcciones and the
                // accounts are removed before the asociados row, so the parent row goes last. Any
                // failure rolls all of them back when t is true.
                e = " delete from " +
                        "   plantillas_xsd_asignadas " +
                        "where " +
                        "   id_asociado = " + this.IdAsociado;

                cnx.ExecuteNonQuery(e);

                e = " delete " +
                        " from " +
                        "   asociados_direcciones " +
                        " where " +
                        "   id_asociado = " + this.IdAsociado;

                cnx.ExecuteNonQuery(e);

                AsociadosCuentas cuenta = new AsociadosCuentas();
                cuenta.IdAsociado = this.IdAsociado;
                cuenta.BorrarPorIdAsociado(cnx);

                e = " delete from " +
                        "   asociados " +
                        "where " +
                        "   id_asociado = " + this.IdAsociado;

                cnx.ExecuteNonQuery(e);

                if (t) 
                { 
                    cnx.CommitTransaction(); 
                }

                return true;
            }
            catch (Exception ex)
            {
                if (t) 
                { 
                    cnx.RollbackTransaction(); 
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Consulta la información de todos los Asociados en la BD que satisfacen unos filtros
        /// </summary>
        /// <param name="cnx">Conexión con la BD</param>
        /// <param name="consultarColeccion">Colección de datos</param>
        /// <param name="rfc">RFC</param>
        /// <param name="clave">Clave</param>
        /// <returns>Bool que indica si la Consulta fue exitosa</returns>
        private bool Consultar(DAConexion cnx, bool consultarColeccion, string rfc, string clave)
        {
            // Single mode filters by int.Parse(IdAsociado), so a blank or non-numeric id throws
            // and the method returns false with that message. Collection mode adds the id filter
            // only when IdAsociado is not empty.
            mensajesSistema.Inicializar();

            try
            {
                // with(nolock) is the SQL Server hint that reads without taking shared locks, so
                // rows from uncommitted transactions can be returned.
                string q = " select " +
                               "   t1.* " +
                               " from " +
                               "   asociados t1 with(nolock) ";
                
                if (!consultarColeccion) 
                { 
                    q += " where " +
                             "   id_asociado = " + int.Parse(this.IdAsociado);
                }
                else
                {
                    if (this.IdAsociado != string.Empty)
                    {
                        q += " where " +
                                "   id_asociado = " + int.Parse(this.IdAsociado);
                    }
                }

                // Each extra filter checks whether " where " is already present to choose between
                // " where " and " and ". For example, collection mode with a blank id, rfc "ABC"
                // and clave "" gives "... asociados t1 with(nolock)  where t1.rfc = <ABC
                // formatted> order by clave_asociado, rfc , razon_social".
                if (rfc != string.Empty)
                { 
                    q += (q.Contains(" where ") ? " and " : " where ") + "t1.rfc = " + DAUtileriasSQL.CadenaParaSQL(rfc);
                }
                if (clave != string.Empty)
                {
                    q += (q.Contains(" where ") ? " and " : " where ") + "  t1.clave_asociado = " + DAUtileriasSQL.CadenaParaSQL(clave);
                }

                q += " order by clave_asociado, rfc , razon_social";

                DataTable d = cnx.CrearDataTable(q);

                // An empty result is reported as an error and returns false. This happens before
                // Registros is cleared, so a collection query with no match leaves the previous
                // results in place.
                if (d.Rows.Count == 0) { 
                    throw new Exception("No se encontraron registros para el IdAsociado " + this.IdAsociado); 
                }
                // Only collection mode clears Registros; a single-id query appends its row to
                // whatever the list already holds.
                if (consultarColeccion) { registros.Clear(); }

                foreach (DataRow r in d.Rows) 
                {
                    // Each row gets a fresh record assigned as the current one, so the property
                    // getters used below (DescTipoAsociado, IdAsociado) read this row, and after
                    // the loop the current record is the last row.
                    this.registro = new RegistroDatos();

                    registro.IdAsociado = r["id_asociado"].ToString();
                    registro.ClaveAsociado = r["clave_asociado"].ToString();
                    registro.CondicionesDePago = r["condiciones_de_pago"].ToString();
                    // This is a direct unboxing cast, so the column value must be boxed as an int
                    // to become a TipoAsociado. The dates below likewise must be non-null DateTime
                    // values, and any cast failure ends the query with false.
                    registro.IdTipoAsociado = (TipoAsociado)r["id_tipo_asociado"];
                    // DescTipoAsociado reads IdTipoAsociado through the new current record, so
                    // this stores the name of the type set on the line above.
                    registro.DescTipoAsociado = this.DescTipoAsociado;
                    registro.RazonSocial = r["razon_social"].ToString();
                    registro.RFC = r["rfc"].ToString();
                    registro.IdMoneda = r["id_moneda"].ToString();
                    registro.TiempoPago = r["tiempo_de_pago"].ToString();
                    registro.DescPeriodoPago = r["periodo_vencimiento"].ToString();
                    registro.PeriodoPago = r["periodo_de_pago"].ToString();
                    registro.NumeroCuenta = r["numero_cuenta"].ToString();
                    registro.MetodoDePago = r["metodo_de_pago"].ToString();
                    registro.FormaPago = r["forma_pago"].ToString();
                    registro.CER = r["CER"].ToString();
                    registro.PrecioLista = r["precio_lista"].ToString();
                    registro.IdUsr = r["id_usr"].ToString();
                    registro.FR = (DateTime)r["f_r"];
                    registro.FM = (DateTime)r["f_m"];
                    registro.RegimenFiscal = r["regimen_fiscal"].ToString();
                    registro.UsoCFDi = r["uso_cfdi"].ToString();
                    // this.IdAsociado now reads the id of the row being loaded, so each row's
                    // addresses and accounts are fetched for that row's own id.
                    registro.Direcciones = new AsociadosDireccionesSelector().ObtenerLista(cnx, this.IdAsociado);
                    registro.Cuentas = new AsociadosCuentasSelector().ObtenerLista(cnx, this.IdAsociado);
                    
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
        /// Loads the single associate whose id is set in IdAsociado.
        /// </summary>
        public bool Consultar(DAConexion cnx) 
        { 
            return this.Consultar(cnx, false, "", ""); 
        }
        
        /// <summary>
        /// Loads all associates, or only the one whose id is set when IdAsociado is not empty.
        /// </summary>
        public bool ConsultarColeccion(DAConexion cnx) 
        { 
            return this.Consultar(cnx, true, "", ""); 
        }
        
        /// <summary>
        /// An empty rfc or clave skips that filter, and an id set in IdAsociado is still applied as
        /// well.
        /// </summary>
        public bool ConsultarPorClaveyRFC(DAConexion cnx, string rfc, string clave) 
        { 
            return this.Consultar(cnx, true, rfc, clave); 
        }
    }
}
