using System;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    /// <summary>
    /// Otros impuestos trasladados o retenidos de un CFD (tabla cfd_otros_impuestos), con la misma
    /// forma que RemisionesOtrosImpuestos. IdTipoImpuesto: 1 = Traslado, 2 = Retención.
    /// </summary>
    public class CFDOtrosImpuestos
    {
        #region "Declaraciones de Variables"
        #region "Registro"
        /// <summary>
        /// Inicializar leaves IdTipoImpuesto at 0, which Validar rejects, so callers must set 1 or
        /// 2 before Insertar.
        /// </summary>
        public class RegistroDatos
        {
            public string IdCFD;
            /// <summary>
            /// IdRegistro has no public property. On Insercion, Validar always overwrites it with
            /// the next id, and other modes leave it unchanged.
            /// </summary>
            public string IdRegistro;
            public int    IdTipoImpuesto;
            public string Impuesto;
            public string Tasa;
            public string Importe;

            #region Constructor
            public RegistroDatos()
            {
                Inicializar();
            }
            #endregion
            #region Inicializar
            public void Inicializar()
            {
                IdCFD = "";
                IdRegistro = "";
                IdTipoImpuesto = 0;
                Impuesto = "";
                Tasa = "";
                Importe = "";
            }
            #endregion
        }
        #endregion

        private RegistroDatos registro;
        private DAMensajesSistema mensajesSistema;
        #endregion

        //== SECCIÓN: Propiedades Públicas
        #region Constructor
        public CFDOtrosImpuestos()
        {
            registro = new CFDOtrosImpuestos.RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }
        #endregion

        public string IdCFD { get { return registro.IdCFD; } set { registro.IdCFD = value; } }
        public int IdTipoImpuesto { get { return registro.IdTipoImpuesto; } set { registro.IdTipoImpuesto = value; } }
        public string Impuesto { get { return registro.Impuesto; } set { registro.Impuesto = value; } }
        public string Tasa { get { return registro.Tasa; } set { registro.Tasa = value; } }
        public string Importe { get { return registro.Importe; } set { registro.Importe = value; } }

        internal RegistroDatos Registro
        {
            get { return registro; }
        }

        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }
        //== FIN SECCIÓN: Propiedades Públicas

        #region Validar
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            bool error = false;

            #region IdCFD
            try
            {
                // long.Parse throws on an empty or non-numeric IdCFD, and that is also reported as
                // a missing IdCFD.
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "cfd", "id_cfd = " + long.Parse(IdCFD)))
                {
                    throw new Exception();
                }
            }
            catch
            {
                error = true;
                mensajesSistema.RegistrarMensaje("IdCFD no existe en la tabla CFD");
                // Unlike the other checks, this one returns at once, so the id lookup below never
                // runs for an unknown invoice.
                return false;
            }
            #endregion
            #region IdRegistro
            if (tipoAfectacionBD == TipoAfectacionBD.Insercion)
            {
                // The id is numbered per id_cfd, from the rows already in cfd_otros_impuestos for
                // that invoice.
                registro.IdRegistro = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_registro", "cfd_otros_impuestos",
                    " id_cfd = " + long.Parse(IdCFD)).ToString();
            }
            #endregion
            #region TipoImpuesto
            if (IdTipoImpuesto != 1 && IdTipoImpuesto != 2)
            {
                error = true;
                mensajesSistema.RegistrarMensaje("El tipo de impuesto debe ser Traslado (1) o Retención (2)");
            }
            #endregion
            #region Impuesto
            if (DAUtileriasSIS.ObjectToString(Impuesto).Trim() == "")
            {
                error = true;
                mensajesSistema.RegistrarMensaje("Debe especificar el Concepto de Impuesto");
            }
            #endregion
            #region Tasa
            try
            {
                // Zero passes. Negative, empty or non-numeric text fails.
                if (decimal.Parse(Tasa) < decimal.Zero) throw new Exception();
            }
            catch
            {
                error = true;
                mensajesSistema.RegistrarMensaje("La Tasa debe ser numérico mayor que cero");
            }
            #endregion
            #region Importe
            try
            {
                decimal.Parse(Importe);
            }
            catch
            {
                error = true;
                mensajesSistema.RegistrarMensaje("El Importe debe ser numérico");
            }
            #endregion

            return (!error);
        }
        #endregion

        #region Inserción
        /// <summary>
        /// Se une a la transacción del llamador si existe; cualquier falla regresa false con el mensaje.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            bool isTransaccion = false;
            if (!Validar(cnx, TipoAfectacionBD.Insercion)) { return false; }
            try
            {
                // Validar has already filled registro.IdRegistro, which the insert below parses.
                isTransaccion = cnx.BeginTransaction();
                // Values are sent as parameters, not spliced into the text.
                // int.Parse(cnx.IdUsuario) is the one parse that Validar does not cover, and if it
                // throws, the catch rolls back and records the message. f_r and f_m are separate
                // DateTime.Now reads.
                ComandoSQLParametros.EjecutarNoConsulta(cnx, " insert into cfd_otros_impuestos (id_cfd, id_registro, tipo_impuesto, impuesto, tasa, importe, id_usr, f_r, f_m)" +
                         " values (@id_cfd, @id_registro, @tipo_impuesto, @impuesto, @tasa, @importe, @id_usr, @f_r, @f_m)",
                         "id_cfd", long.Parse(IdCFD), "id_registro", int.Parse(registro.IdRegistro), "tipo_impuesto", IdTipoImpuesto,
                         "impuesto", Impuesto, "tasa", decimal.Parse(Tasa), "importe", decimal.Parse(Importe),
                         "id_usr", int.Parse(cnx.IdUsuario), "f_r", DateTime.Now, "f_m", DateTime.Now);
                if (isTransaccion) { cnx.CommitTransaction(); }
                return true;
            }
            catch (Exception e)
            {
                if (isTransaccion) { cnx.RollbackTransaction(); }
                mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }
        }
        #endregion
    }
}
