using System;

using BrameLix.DAL;


namespace BrameLix.BRL
{
    /// <summary>
    /// One container (Contenedor) of the maritime transport on a cargo supplement. Saves itself
    /// into cfd_cp_TMContenedor inside the caller's transaction or one of its own.
    /// </summary>
    public class CPTMContenedor
    {

        #region Registro de Datos
        /// <summary>
        /// Backing fields; every string starts as "", so Validar's empty checks also catch a value
        /// that was never set.
        /// </summary>
        public class RegistroDatos
        {
            public string MatriculaContenedor;
            public string TipoContenedor;
            public string NumPrecinto;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                MatriculaContenedor = "";
                TipoContenedor = "";
                NumPrecinto = "";
            }
        }
        #endregion

        #region Variables
        private CPTMContenedor.RegistroDatos registro;
        private DAL.DAMensajesSistema mensajesSistema;
        #endregion

        public CPTMContenedor()
        {
            registro = new CPTMContenedor.RegistroDatos();
            mensajesSistema = new BrameLix.DAL.DAMensajesSistema();
        }

        #region Propiedades
        public string MatriculaContenedor
        {
            get { return registro.MatriculaContenedor; }
            set { registro.MatriculaContenedor = value; }
        }

        public string TipoContenedor
        {
            get { return registro.TipoContenedor; }
            set { registro.TipoContenedor = value; }
        }

        public string NumPrecinto
        {
            get { return registro.NumPrecinto; }
            set { registro.NumPrecinto = value; }
        }

        public DAL.DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Returns true only when both the container plate and the container type are non-empty;
        /// NumPrecinto may stay empty. Earlier messages are cleared first, and both checks always
        /// run, so one call reports every missing field.
        /// </summary>
        public bool Validar(DAL.DAConexion cnx, DAL.TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            Boolean error = false;

            if (string.IsNullOrEmpty(MatriculaContenedor))
            {
                error = true;
                mensajesSistema.RegistrarMensaje("Debe especificar la matrícula del contenedor");
            }
            if (string.IsNullOrEmpty(TipoContenedor))
            {
                error = true;
                mensajesSistema.RegistrarMensaje("Debe especificar el tipo de contenedor");
            }
            return !error;
        }

        /// <param name="cnx">instancia de conexion abierta con transaccion si es el caso</param>
        public bool Insertar(DAL.DAConexion cnx, string idCP, string idMerc, string idTransporteMaritimo)
        {
            bool miTransaccion = false;

            // Validation runs before any transaction is opened, so a rejected container leaves the
            // connection untouched.
            if (!Validar(cnx, DAL.TipoAfectacionBD.Adicion))
            {
                return false;
            }
            try
            {
                miTransaccion = cnx.BeginTransaction();
                // long.Parse throws on an empty or non-numeric id; the catch turns that into a
                // false result with the parse message.
                ComandoSQLParametros.EjecutarNoConsulta(cnx, " insert into cfd_cp_TMContenedor (id_cp, id_merc, id_transportemaritimo, MatriculaContenedor, TipoContenedor, NumPrecinto)" +
                            " values (@id_cp, @id_merc, @id_transportemaritimo, @MatriculaContenedor, @TipoContenedor, @NumPrecinto)",
                            "id_cp", long.Parse(idCP), "id_merc", long.Parse(idMerc), "id_transportemaritimo", long.Parse(idTransporteMaritimo),
                            "MatriculaContenedor", this.MatriculaContenedor, "TipoContenedor", this.TipoContenedor, "NumPrecinto", this.NumPrecinto);
                // Commits only when this call opened the transaction; inside a caller's
                // transaction the row stays pending until the caller finishes.
                if (miTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception e)
            {
                // The exception text becomes the message the caller reads after false; nothing is
                // rethrown.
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
