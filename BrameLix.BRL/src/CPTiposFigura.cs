using System;
using System.Collections.Generic;

using BrameLix.DAL;


namespace BrameLix.BRL
{
    /// <summary>
    /// One figure (FiguraTransporte/TiposFigura) of a cargo supplement, with its address and its
    /// transport parts. Saves itself into cfd_cp_TipoFigura, and its parts into cfd_cp_ParteTransp,
    /// inside the caller's transaction or one of its own.
    /// </summary>
    public class CPTiposFigura
    {

        #region Registro de Datos
        /// <summary>
        /// Backing fields; every string starts as "" and the part list starts empty, so a figure
        /// with no parts inserts only its own row.
        /// </summary>
        public class RegistroDatos
        {
            public string idTipoFigura;
            public string TipoFigura;
            public string RFCFigura;
            public string NumLicencia;
            public string NombreFigura;
            public string NumRegIdTribFigura;
            public string ResidenciaFiscalFigura;
            public string TFCalle;
            public string TFNumeroExterior;
            public string TFNumeroInterior;
            public string TFColonia;
            public string TFLocalidad;
            public string TFReferencia;
            public string TFMunicipio;
            public string TFEstado;
            public string TFPais;
            public string TFCodigoPostal;
            public List<CPPartesTransporte> PartesTransporte;

            /// <summary>
            /// The list has to exist before Inicializar runs, because Inicializar calls Clear on
            /// it.
            /// </summary>
            public RegistroDatos()
            {
                PartesTransporte = new List<CPPartesTransporte>();
                Inicializar();
            }

            public void Inicializar()
            {
                idTipoFigura = "";
                TipoFigura = "";
                RFCFigura = "";
                NumLicencia = "";
                NombreFigura = "";
                NumRegIdTribFigura = "";
                ResidenciaFiscalFigura = "";
                TFCalle = "";
                TFNumeroExterior = "";
                TFNumeroInterior = "";
                TFColonia = "";
                TFLocalidad = "";
                TFReferencia = "";
                TFMunicipio = "";
                TFEstado = "";
                TFPais = "";
                TFCodigoPostal = "";
                // Clear empties the list in place, so a list handed in through the
                // PartesTransporte setter is emptied too.
                PartesTransporte.Clear();
            }
        }
        #endregion

        #region Variables
        private CPTiposFigura.RegistroDatos registro;
        private DAL.DAMensajesSistema mensajesSistema;
        #endregion

        public CPTiposFigura()
        {
            registro = new CPTiposFigura.RegistroDatos();
            mensajesSistema = new BrameLix.DAL.DAMensajesSistema();
        }

        #region Propiedades
        public string TipoFigura { get { return registro.TipoFigura; } set { registro.TipoFigura = value; } }
        public string RFCFigura { get { return registro.RFCFigura; } set { registro.RFCFigura = value; } }
        public string NumLicencia { get { return registro.NumLicencia; } set { registro.NumLicencia = value; } }
        public string NombreFigura { get { return registro.NombreFigura; } set { registro.NombreFigura = value; } }
        public string NumRegIdTribFigura { get { return registro.NumRegIdTribFigura; } set { registro.NumRegIdTribFigura = value; } }
        public string ResidenciaFiscalFigura { get { return registro.ResidenciaFiscalFigura; } set { registro.ResidenciaFiscalFigura = value; } }
        public string TFCalle { get { return registro.TFCalle; } set { registro.TFCalle = value; } }
        public string TFNumeroExterior { get { return registro.TFNumeroExterior; } set { registro.TFNumeroExterior = value; } }
        public string TFNumeroInterior { get { return registro.TFNumeroInterior; } set { registro.TFNumeroInterior = value; } }
        public string TFColonia { get { return registro.TFColonia; } set { registro.TFColonia = value; } }
        public string TFLocalidad { get { return registro.TFLocalidad; } set { registro.TFLocalidad = value; } }
        public string TFReferencia { get { return registro.TFReferencia; } set { registro.TFReferencia = value; } }
        public string TFMunicipio { get { return registro.TFMunicipio; } set { registro.TFMunicipio = value; } }
        public string TFEstado { get { return registro.TFEstado; } set { registro.TFEstado = value; } }
        public string TFPais { get { return registro.TFPais; } set { registro.TFPais = value; } }
        public string TFCodigoPostal { get { return registro.TFCodigoPostal; } set { registro.TFCodigoPostal = value; } }

        public List<CPPartesTransporte> PartesTransporte
        {
            get { return registro.PartesTransporte; }
            set { registro.PartesTransporte = value; }
        }

        public DAL.DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }
        #endregion

        #region Metodos
        /// <summary>
        /// On an addition the figure gets the next free id within idCP.
        /// </summary>
        public bool Validar(DAL.DAConexion cnx, DAL.TipoAfectacionBD tipoAfectacionBD, string idCP)
        {
            mensajesSistema.Inicializar();
            Boolean error = false;

            if (string.IsNullOrEmpty(TipoFigura))
            {
                error = true;
                mensajesSistema.RegistrarMensaje("Debe especificar el tipo de figura");
            }
            // The id is looked up only when no error was found and only on Adicion, so a failed
            // validation never queries the table.
            if (!error && tipoAfectacionBD == DAL.TipoAfectacionBD.Adicion)
            {
                // The next id is taken over id_TFigura among rows with the same id_cp. long.Parse
                // throws here on an empty or non-numeric idCP, and because Insertar calls Validar
                // outside its try, that exception reaches the caller of Insertar instead of
                // becoming a message.
                registro.idTipoFigura = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_TFigura", "cfd_cp_TipoFigura", " id_cp = " + long.Parse(idCP)).ToString();
            }
            return !error;
        }

        /// <param name="cnx">instancia de conexion abierta con transaccion si es el caso</param>
        public bool Insertar(DAL.DAConexion cnx, string idCP)
        {
            bool miTransaccion = false;

            // Validation must run first: on Adicion it assigns idTipoFigura, which the insert and
            // every part below depend on.
            if (!Validar(cnx, DAL.TipoAfectacionBD.Adicion, idCP))
            {
                return false;
            }
            try
            {
                miTransaccion = cnx.BeginTransaction();
                // int.Parse of idTipoFigura relies on Validar having just filled it with a number.
                ComandoSQLParametros.EjecutarNoConsulta(cnx, " insert into cfd_cp_TipoFigura (id_cp, id_TFigura, TipoFigura, RFCFigura, NumLicencia, NombreFigura, NumRegIdTribFigura, ResidenciaFiscalFigura, Calle, NumeroExterior, NumeroInterior, Colonia, Localidad, Referencia, Municipio, Estado, Pais, CodigoPostal)" +
                            " values (@id_cp, @id_TFigura, @TipoFigura, @RFCFigura, @NumLicencia, @NombreFigura, @NumRegIdTribFigura, @ResidenciaFiscalFigura, @Calle, @NumeroExterior, @NumeroInterior, @Colonia, @Localidad, @Referencia, @Municipio, @Estado, @Pais, @CodigoPostal)",
                            "id_cp", long.Parse(idCP), "id_TFigura", int.Parse(registro.idTipoFigura),
                            "TipoFigura", this.TipoFigura,
                            "RFCFigura", this.RFCFigura,
                            "NumLicencia", this.NumLicencia,
                            "NombreFigura", this.NombreFigura,
                            "NumRegIdTribFigura", this.NumRegIdTribFigura,
                            "ResidenciaFiscalFigura", this.ResidenciaFiscalFigura,
                            "Calle", this.TFCalle,
                            "NumeroExterior", this.TFNumeroExterior,
                            "NumeroInterior", this.TFNumeroInterior,
                            "Colonia", this.TFColonia,
                            "Localidad", this.TFLocalidad,
                            "Referencia", this.TFReferencia,
                            "Municipio", this.TFMunicipio,
                            "Estado", this.TFEstado,
                            "Pais", this.TFPais,
                            "CodigoPostal", this.TFCodigoPostal);
                // The figure row is written before its parts, and each part receives idCP and this
                // figure's id on the same connection.
                foreach (CPPartesTransporte parte in PartesTransporte)
                {
                    // The first failing part stops the loop. Its messages are copied here and the
                    // throw sends its last message to the catch below, which records it again and
                    // rolls back the figure row when this call owns the transaction.
                    if (!parte.Insertar(cnx, idCP, registro.idTipoFigura))
                    {
                        mensajesSistema.AdicionarMensajes(parte.MensajesSistema);
                        throw new Exception("No se pudo guardar la parte de transporte: " + parte.MensajesSistema.UltimoMensaje());
                    }
                }
                // Commits only a transaction this call opened; otherwise the figure and its parts
                // stay inside the caller's transaction.
                if (miTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception e)
            {
                this.mensajesSistema.RegistrarMensaje(e.Message);
                if (miTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                return false;
            }
        }
        #endregion
    }
}
