/*
 * Holds one identification guide tied to a goods item and inserts it as a row of cfd_cp_GuiaIdent.
 * Insertar first calls Validar, which requires IdMercanciaGuias to parse as an integer; when
 * inserting, it draws a new id from the table instead of failing. Only after that is the insert
 * command built from the record and run, inside a transaction when the connection reports opening
 * one. Messages from either step are collected in the object exposed by the MensajesSistema
 * property.
 */
using BrameLix.DAL;
using System;

namespace BrameLix.BRL
{
    public class CPGuiasIdentificacion
    {
        public class RegistroDatos
        {
            public string IdMercanciaGuias;
            public string NumeroGuiaIdentificacion;
            public string DescripGuiaIdentificacion;
            public string PesoGuiaIdentificacion;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                IdMercanciaGuias = "";
                NumeroGuiaIdentificacion = "";
                DescripGuiaIdentificacion = "";
                PesoGuiaIdentificacion = "";
            }
        }

        #region atributos

		private RegistroDatos registro;
        /// <summary>
        /// Collects validation and insertion messages; it is cleared by Inicializar and again at
        /// the start of every Validar call.
        /// </summary>
        private DAMensajesSistema mensajesSistema;
        #endregion

        #region propiedades

		public string IdMercanciaGuias
		{
            get { return registro.IdMercanciaGuias; }
            set { registro.IdMercanciaGuias = value; }
		}

		public string NumeroGuiaIdentificacion
		{
            get { return registro.NumeroGuiaIdentificacion; }
            set { registro.NumeroGuiaIdentificacion = value; }
		}

		public string DescripGuiaIdentificacion
		{
            get { return registro.DescripGuiaIdentificacion; }
            set { registro.DescripGuiaIdentificacion = value; }
		}

		public string PesoGuiaIdentificacion
		{
            get { return registro.PesoGuiaIdentificacion; }
            set { registro.PesoGuiaIdentificacion = value; }
		}

		public DAMensajesSistema MensajesSistema
		{
			get {return mensajesSistema;}
		}
		#endregion

        #region metodos

        public CPGuiasIdentificacion()
        {
            registro = new RegistroDatos();		
			mensajesSistema = new DAMensajesSistema();
        }

        public void Inicializar()
        {
			registro.Inicializar();
			mensajesSistema.Inicializar();
        }

		/// <summary>
		/// Returns true when no error was recorded. It clears earlier messages first, so only this
		/// call's messages remain afterwards.
		/// </summary>
		public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD, string idCP, string idMerc, string idMercancia)
		{
			mensajesSistema.Inicializar();
			bool hayErrores = false;
			
			try 
			{ 
				// int.Parse throws on empty, null, non-numeric or out-of-range text, so the
				// default empty id left by Inicializar always takes the catch path.
				int.Parse(this.IdMercanciaGuias); 
			}
			catch
			{
				// On insertion a non-numeric id is replaced, not rejected. For example, with an
				// empty id and keys 5, 2 and 1, ObtenerSiguienteId is asked for id_GuiaIdent over
				// rows matching id_cp 5, id_merc 2 and id_mercancia 1, and its result is stored
				// back as text.
				if(tipoAfectacionBD == TipoAfectacionBD.Insercion)
				{
					this.IdMercanciaGuias = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_GuiaIdent", "cfd_cp_GuiaIdent", 
						" id_cp = " + DAUtileriasSQL.NumeroParaSQL(idCP) + " and id_merc = " + DAUtileriasSQL.NumeroParaSQL(idMerc) + " and id_mercancia = " + DAUtileriasSQL.NumeroParaSQL(idMercancia)).ToString(); 
				}
				else
				{
					// For any other operation, a non-numeric id is recorded as an error.
					hayErrores = true;
					mensajesSistema.RegistrarMensaje("IdMercanciaGuias debe ser numérico");
				}
			}
			
			if(tipoAfectacionBD == TipoAfectacionBD.Borrado) 
				return !hayErrores;

			return !hayErrores;
		}

		public bool Insertar(DAConexion cnx, string idCP, string idMerc, string idMercancia)
		{
			string comando; 
			bool hayTransaccion = false; 

			// Validation runs before any transaction starts, so a failed check returns false with
			// nothing opened and its message left in MensajesSistema.
			if (! Validar(cnx, TipoAfectacionBD.Insercion, idCP, idMerc, idMercancia) ) 
				return false; 

			try
			{
				// The commit and rollback below run only when this call reports that it began the
				// transaction.
				hayTransaccion = cnx.BeginTransaction();

	            comando = " insert into cfd_cp_GuiaIdent (";
				comando += "              id_cp,";
				comando += "              id_merc,";
				comando += "              id_mercancia,";
				comando += "              id_GuiaIdent,";
				comando += "              Numero, ";
				comando += "              Descrip, ";
				comando += "              Peso) " ;
				comando += " values ( " + DAUtileriasSQL.NumeroParaSQL(idCP) + ", ";
				comando += "          " + DAUtileriasSQL.NumeroParaSQL(idMerc) + ", ";
				comando += "          " + DAUtileriasSQL.NumeroParaSQL(idMercancia) + ", ";
				// The id_GuiaIdent column takes IdMercanciaGuias, which may be the id just generated;
				// the Numero column takes NumeroGuiaIdentificacion.
				comando += "          " + DAUtileriasSQL.NumeroParaSQL(this.IdMercanciaGuias) + ", ";
				comando += "          " + DAUtileriasSQL.CadenaParaSQL(this.NumeroGuiaIdentificacion) + ", ";
				comando += "          " + DAUtileriasSQL.CadenaParaSQL(this.DescripGuiaIdentificacion) + ", ";
				// An empty weight is written as SQL null instead of an empty string.
				if(this.PesoGuiaIdentificacion != "")
					{comando += "          " + DAUtileriasSQL.CadenaParaSQL(this.PesoGuiaIdentificacion) + ") ";}
				else
					{comando += "          null) ";}
				
				cnx.ExecuteNonQuery(comando);

				if(hayTransaccion)
					cnx.CommitTransaction();

				return true;
			}
			catch(Exception e)
			{
				// The exception text is recorded for the caller, and any transaction started here
				// is rolled back before returning false.
				mensajesSistema.RegistrarMensaje(e.Message); 
			
                if (hayTransaccion) 
                    cnx.RollbackTransaction();                               
            
				return false; 
			}
		}
        #endregion

    }
}
