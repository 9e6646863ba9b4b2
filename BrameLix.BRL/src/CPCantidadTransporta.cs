using System;
using BrameLix.DAL;


namespace BrameLix.BRL
{
    /// <summary>
    /// Clase de Cantidad Transportada.
    /// </summary>
    public class CPCantidadTransporta
    {
        /// <summary>
        /// Declara Instancia e datos de un (1) registro.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Declara variable para mensajes del sistema.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CPCantidadTransporta()
        {
            // A single DAMensajesSistema per object keeps the messages of the last Validar or
            // Insertar call.
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }
        /// <summary>
        /// Obtiene o establece el valor de la propiedad de idCantidadTransp de la tabla "cfd_cp_CantidadTransporta".
        /// </summary>
        public string idCantidadTransp
        {
            get { return registro.idCantidadTransp; }
            set { registro.idCantidadTransp = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de IdMercancia de la tabla "cfd_cp_CantidadTransporta".
        /// </summary>
        public string IdMercancia
        {
            get { return registro.IdMercancia; }
            set { registro.IdMercancia = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de Cantidad de la tabla "cfd_cp_CantidadTransporta".
        /// </summary>
        public decimal Cantidad
        {
            get { return registro.Cantidad; }
            set { registro.Cantidad = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de IDOrigen de la tabla "cfd_cp_CantidadTransporta".
        /// </summary>
        public string IDOrigen
        {
            get { return registro.IDOrigen; }
            set { registro.IDOrigen = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de IDDestino de la tabla "cfd_cp_CantidadTransporta".
        /// </summary>
        public string IDDestino
        {
            get { return registro.IDDestino; }
            set { registro.IDDestino = value; }
        }

        /// <summary>
        /// Obtiene o establece el valor de la propiedad de CvesTransporte de la tabla "cfd_cp_CantidadTransporta".
        /// </summary>
        public string CvesTransporte
        {
            get { return registro.CvesTransporte; }
            set { registro.CvesTransporte = value; }
        }

        /// <summary>
        /// Obtiene el llamada a la clase de mensajes del sistema
        /// </summary>
        public DAMensajesSistema MensajesSistema { get { return mensajesSistema; } }

        /// <summary>
        /// Inicializa el objeto.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Función que revisa que los valores a almacenar en el objeto sean válidos 
        /// :para la operación definiada por el parámetro de TipoAfectacionBD.
        /// </summary>
        /// <returns></returns>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD, string idCP, string idMerc, string idMercancia)
        {
            mensajesSistema.Inicializar();
            bool Errores = false;
            
            // A non-numeric idCantidadTransp (empty after Inicializar) gets a new id only on
            // Insert; for other operations it is reported as an error.
            try { int Id = Int32.Parse(idCantidadTransp); } 
            catch 
            {
                if (tipoAfectacionBD == TipoAfectacionBD.Insert)
                {
                    // The next id_CantTransp is computed within the id_cp, id_merc and
                    // id_mercancia triple, so numbering restarts for each merchandise.
                    idCantidadTransp = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_CantTransp", "cfd_cp_CantidadTransporta", " id_cp = " + DAUtileriasSQL.NumeroParaSQL(idCP) + " and id_merc = " + DAUtileriasSQL.NumeroParaSQL(idMerc) + " and id_mercancia = " + DAUtileriasSQL.NumeroParaSQL(idMercancia)).ToString();
                }
                else 
                {
                    Errores = true;
                    mensajesSistema.RegistrarMensaje("IdMercanciaGuias debe ser numérico");
                } 
            }

            // Both branches return the same result, so Validar checks nothing beyond the id.
            if (tipoAfectacionBD == TipoAfectacionBD.Borrar) return (!Errores);
            {
                return (!Errores);
            }
        }

        /// <summary>
        /// Realiza operación de Insertar, los datos los toma del objeto, para evitar la
        /// interacción con el usuario
        /// </summary>
        /// <returns></returns>
        public bool Insertar(DAConexion cnx, string idCP, string idMerc, string idMercancia)
        {
            string cmdSQL;
            bool cnxTransaccion = false;

            if (!this.Validar(cnx, TipoAfectacionBD.Insert, idCP, idMerc, idMercancia)) return false;

            try
            {
                cnxTransaccion = cnx.BeginTransaction();
                cmdSQL = " insert into cfd_cp_CantidadTransporta ( ";
                cmdSQL += "              id_cp, ";
                cmdSQL += "              id_merc, ";
                cmdSQL += "              id_mercancia, ";
                cmdSQL += "              id_CantTransp, ";
                cmdSQL += "              Cantidad,  ";
                cmdSQL += "              IDOrigen,  ";
                cmdSQL += "              IDDestino,  ";
                cmdSQL += "              CvesTransporte) ";
                // The id obtained in Validar is stored in id_CantTransp.
                cmdSQL += " values ( " + DAUtileriasSQL.NumeroParaSQL(idCP) + ", ";
                cmdSQL += "          " + DAUtileriasSQL.NumeroParaSQL(idMerc) + ", ";
                cmdSQL += "          " + DAUtileriasSQL.NumeroParaSQL(idMercancia) + ", ";
                cmdSQL += "          " + DAUtileriasSQL.NumeroParaSQL(idCantidadTransp) + ", ";
                // Zero or negative Cantidad is stored as null. A positive one is sent as a quoted
                // decimal.ToString() under the current culture, so a comma decimal separator would
                // reach SQL as written.
                if (Cantidad > 0) {
                    cmdSQL += "          " + DAUtileriasSQL.CadenaParaSQL(Cantidad.ToString()) + ", ";
                }
                else {
                    cmdSQL += "          null, "; 
                }
                cmdSQL += "          " + DAUtileriasSQL.CadenaParaSQL(IDOrigen) + ", ";
                cmdSQL += "          " + DAUtileriasSQL.CadenaParaSQL(IDDestino) + ", ";
                cmdSQL += "          " + DAUtileriasSQL.CadenaParaSQL(CvesTransporte) + ")";

                cnx.ExecuteNonQuery(cmdSQL);
                if (cnxTransaccion)
                {
                    cnx.CommitTransaction();
                }
                return true;
            }
            catch (Exception Excp)
            {
                // Here the message is recorded before the rollback, unlike the other classes;
                // either order leaves the same final state.
                mensajesSistema.RegistrarMensaje(Excp.Message);
                if (cnxTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                return false;
            }
        }

        /// <summary>
        /// Clase para guardar datos del registro.
        /// </summary>
        public class RegistroDatos
        {
            ///<sumariy>
            ///(obligatorio) Id de la cantidad transportada.
            ///</sumariy>
            public string idCantidadTransp;

            ///<sumariy>
            ///(obligatorio) Id de la mercancía.
            ///</sumariy>
            public string IdMercancia;

            ///<sumariy>
            ///Cantidad transportada [decimal].
            ///</sumariy>
            public decimal Cantidad;

            ///<sumariy>
            ///Indica el Id de origen.
            ///</sumariy>
            public string IDOrigen;

            ///<sumariy>
            ///Indica el Id de destino.
            ///</sumariy>
            public string IDDestino;

            ///<sumariy>
            ///Indica las claves de transporte.
            ///</sumariy>
            public string CvesTransporte;
           

            public RegistroDatos()
            {
                Inicializar();
            }
            public void Inicializar()
            {
                // idCantidadTransp starts empty, which makes the next Insert generate a fresh id.
                idCantidadTransp = "";
                IdMercancia = "";
                Cantidad = 0;
                IDOrigen = "";
                IDDestino = "";
                CvesTransporte = "";
            }
        }
    }
}
