using System;

using BrameLix.DAL;


namespace BrameLix.BRL
{
    /// <summary>
    /// One trailer (Remolques/Remolque) of the road transport on a cargo supplement. Saves itself
    /// into cfd_cp_Remolques inside the caller's transaction or one of its own.
    /// </summary>
    public class CPRemolques
    {

        #region Registro de Datos
        public class RegistroDatos
        {
            public string SubTipoRem;
            public string Placa;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                SubTipoRem = "";
                Placa = "";
            }
        }
        #endregion

        #region Variables
        private CPRemolques.RegistroDatos registro;
        private DAL.DAMensajesSistema mensajesSistema;
        #endregion

        public CPRemolques()
        {
            registro = new CPRemolques.RegistroDatos();
            mensajesSistema = new BrameLix.DAL.DAMensajesSistema();
        }

        #region Propiedades
        public string SubTipoRem
        {
            get { return registro.SubTipoRem; }
            set { registro.SubTipoRem = value; }
        }

        public string Placa
        {
            get { return registro.Placa; }
            set { registro.Placa = value; }
        }

        public DAL.DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }
        #endregion

        #region Metodos
        /// <summary>
        /// The connection and operation type are not used here. Only the two text fields are
        /// checked.
        /// </summary>
        public bool Validar(DAL.DAConexion cnx, DAL.TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            Boolean error = false;

            // Both checks always run, so a record missing both values gets two messages.
            if (string.IsNullOrEmpty(SubTipoRem))
            {
                error = true;
                mensajesSistema.RegistrarMensaje("Debe especificar el subtipo del remolque");
            }
            if (string.IsNullOrEmpty(Placa))
            {
                error = true;
                mensajesSistema.RegistrarMensaje("Debe especificar la placa del remolque");
            }
            return !error;
        }

        /// <param name="cnx">instancia de conexion abierta con transaccion si es el caso</param>
        public bool Insertar(DAL.DAConexion cnx, string idCP, string idMerc, string idAutotransporte)
        {
            bool miTransaccion = false;

            // A failed validation returns before any transaction is started.
            if (!Validar(cnx, DAL.TipoAfectacionBD.Adicion))
            {
                return false;
            }
            try
            {
                miTransaccion = cnx.BeginTransaction();
                // The three keys are parsed inside the try. An empty, null or non-numeric key
                // throws here and is recorded as a message. Any transaction this call opened is
                // rolled back.
                ComandoSQLParametros.EjecutarNoConsulta(cnx, " insert into cfd_cp_Remolques (id_cp, id_merc, id_autotransporte, SubTipoRem, Placa)" +
                            " values (@id_cp, @id_merc, @id_autotransporte, @SubTipoRem, @Placa)",
                            "id_cp", long.Parse(idCP), "id_merc", long.Parse(idMerc), "id_autotransporte", long.Parse(idAutotransporte),
                            "SubTipoRem", this.SubTipoRem, "Placa", this.Placa);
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
                    // Only a transaction opened by this call is rolled back. A caller's
                    // transaction stays open for the caller to resolve.
                    cnx.RollbackTransaction();
                }
                return false;
            }
        }
        #endregion
    }
}
