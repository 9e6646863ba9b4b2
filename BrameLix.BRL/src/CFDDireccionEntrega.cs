/*
 * Keeps the delivery address of one CFD in table cfd_direcciones_entrega and reads or writes it
 * through a DAConexion. The address is keyed only by id_cfd. The properties read and write a
 * nested RegistroDatos, and their setters are internal, so only code in this assembly can fill an
 * address before Insertar or Modificar. Each write method calls Validar and then runs one SQL
 * statement inside a transaction it may open. Consultar loads the first matching row back into the
 * same record. Failures come back as false plus messages in the shared DAMensajesSistema.
 */
using System;
using System.Data;
using System.Globalization;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CFDDireccionEntrega
    {
        private RegistroDatos registro;
        /// <summary>
        /// Validar and Consultar clear this at their start, and the write methods call Validar
        /// first. After any public operation it therefore holds only that operation's messages,
        /// including SQL exception text.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        public CFDDireccionEntrega()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        /// <summary>
        /// The setters are internal, so outside this assembly an instance can be read but not
        /// changed, not even its IdCFD key.
        /// </summary>
        public string IdCFD{ get{return registro.IdCFD;} internal set{registro.IdCFD=value;} } 
        public string Calle{ get{return registro.Calle;} internal set{registro.Calle=value;} } 
        public string NumeroExterior{ get{return registro.NumeroExterior;} internal set{registro.NumeroExterior=value;} } 
        public string NumeroInterior{ get{return registro.NumeroInterior;} internal set{registro.NumeroInterior=value;} } 
        public string Colonia{ get{return registro.Colonia;} internal set{registro.Colonia=value;} } 
        public string Localidad{ get{return registro.Localidad;} internal set{registro.Localidad=value;} } 
        public string Referencia{ get{return registro.Referencia;} internal set{registro.Referencia=value;} } 
        public string Municipio{ get{return registro.Municipio;} internal set{registro.Municipio=value;} } 
        public string Estado{ get{return registro.Estado;} internal set{registro.Estado=value;} } 
        public string Pais{ get{return registro.Pais;} internal set{registro.Pais=value;} } 
        public string CodigoPostal{ get{return registro.CodigoPostal;} internal set{registro.CodigoPostal=value;} } 
        public string IdUsr{ get{return registro.IdUsr;} } 
        public DateTime FR{ get{return registro.FR;} } 
        public DateTime FM{ get{return registro.FM;} } 
        
        /// <summary>
        /// Returns the live record object, so assembly code can fill every field through it,
        /// including IdUsr, FR and FM, which have no setter here.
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
        /// Parses the key as a long with the invariant culture and prints it back, so "007" becomes
        /// "7". Empty, non-numeric, null or out-of-range input throws, and callers report that as a
        /// failed check or operation.
        /// </summary>
        private static string IdParaSQL(string valor)
        {
            return long.Parse(valor, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        public void Inicializar()
        {
            registro.Inicializar();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Which fields are required depends on the operation. Insert and Update need Calle,
        /// Municipio, Estado, Pais and CodigoPostal to be non-blank, while Delete only needs the
        /// CFD to exist. NumeroExterior, NumeroInterior, Colonia, Localidad and Referencia are
        /// never checked. Each failing check adds its own message, and the result is true only when
        /// none failed.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            bool error = false;
            try
            {
                // A key IdParaSQL cannot parse, such as "", throws here and is reported with the
                // same message as a CFD that does not exist.
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "cfd", "id_cfd = " + IdParaSQL(IdCFD)) )
                    throw new Exception();
            }
            catch 
            {
                error = true;
                mensajesSistema.RegistrarMensaje("IdCFD no existe en la tabla CFD");
            }

            if (tipoAfectacionBD == TipoAfectacionBD.Insert || tipoAfectacionBD == TipoAfectacionBD.Update)
            {
                // The comparison uses the trimmed text, so a value the helper returns as "   " is
                // rejected just like "".
                if (DAUtileriasSIS.ObjectToString(Calle).Trim() == "") 
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar la Calle");
                }
                
                if (DAUtileriasSIS.ObjectToString(Municipio).Trim() == "") 
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Municipio");
                }
                
                if (DAUtileriasSIS.ObjectToString(Estado).Trim() == "") 
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Estado");
                }
                
                if (DAUtileriasSIS.ObjectToString(Pais).Trim() == "") 
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el País");
                }
                
                if (DAUtileriasSIS.ObjectToString(CodigoPostal).Trim() == "") 
                {
                    error = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar el Código Postal");
                }
            }

            return (!error);
        }
        
        /// <summary>
        /// No id is generated here, so IdCFD must already name an existing CFD. Validar does not
        /// look for an address already stored for that CFD. A second address is therefore stopped
        /// only if the database refuses the insert, and the refusal text then comes back through
        /// MensajesSistema.
        /// </summary>
        public bool Insertar(DAConexion cnx)
        {
            string sql;
            bool BeginTran=false;
			
			if (!Validar(cnx, TipoAfectacionBD.Insert)) 
			{
				return false;
			}

            try
            {
                // The flag says whether this call opened a transaction. Commit and rollback below
                // happen only when it is true; when it is false, this method ends no transaction.
                BeginTran = cnx.BeginTransaction();
                
                // id_usr comes from the connection's user and both f_r and f_m from the clock, not
                // from the IdUsr, FR and FM held in the record.
                sql =   " insert into cfd_direcciones_entrega (" +
                        "            id_cfd," +
                        "            calle," +
                        "            numero_exterior," +
                        "            numero_interior," +
                        "            colonia," +
                        "            localidad," +
                        "            referencia," +
                        "            municipio," +
                        "            estado," +
                        "            pais," +
                        "            codigo_postal," +
                        "            id_usr," +
                        "            f_r," +
                        "            f_m) values(" +
                        "        " + DAUtileriasSQL.NumeroParaSQL(IdCFD) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Calle) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Colonia) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Localidad) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Referencia) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Municipio) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Estado) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Pais) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + "," +
                        "        " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                        "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                        "        " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + ")";

                cnx.DbCommand.CommandText = sql;
                cnx.DbCommand.ExecuteNonQuery();

                if (BeginTran)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch(Exception exc)
            {
                if (BeginTran)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(exc.Message);
                return false;
            }
        }

        /// <summary>
        /// Rewrites every address column plus the user and f_m for all rows with this id_cfd, and
        /// leaves f_r alone. Optional fields are written too, so any field not loaded first, for
        /// example through Consultar, replaces the stored value. The affected-row count is not
        /// read, so the call still returns true when no address is stored for the CFD.
        /// </summary>
        public bool Modificar(DAConexion cnx)
        {
            string sql;
            bool BeginTran=false;
			
			if (!Validar(cnx, TipoAfectacionBD.Update)) 
			{
				return false;
			}

            try
            {
                BeginTran = cnx.BeginTransaction();
                
                sql =   " update   cfd_direcciones_entrega  set" +
                        "          calle            = " + DAUtileriasSQL.CadenaParaSQL(Calle) + "," +
                        "          numero_exterior  = " + DAUtileriasSQL.CadenaParaSQL(NumeroExterior) + "," +
                        "          numero_interior  = " + DAUtileriasSQL.CadenaParaSQL(NumeroInterior) + "," +
                        "          colonia          = " + DAUtileriasSQL.CadenaParaSQL(Colonia) + "," +
                        "          localidad        = " + DAUtileriasSQL.CadenaParaSQL(Localidad) + "," +
                        "          referencia       = " + DAUtileriasSQL.CadenaParaSQL(Referencia) + "," +
                        "          municipio        = " + DAUtileriasSQL.CadenaParaSQL(Municipio) + "," +
                        "          estado           = " + DAUtileriasSQL.CadenaParaSQL(Estado) + "," +
                        "          pais             = " + DAUtileriasSQL.CadenaParaSQL(Pais) + "," +
                        "          codigo_postal    = " + DAUtileriasSQL.CadenaParaSQL(CodigoPostal) + "," +
                        "          id_usr           = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                        "          f_m              = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) +
                        " where    id_cfd           = " + IdParaSQL(IdCFD);

                cnx.DbCommand.CommandText = sql;
                cnx.DbCommand.ExecuteNonQuery();

                if (BeginTran)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch(Exception exc)
            {
                if (BeginTran)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(exc.Message);
                return false;
            }
        }

        /// <summary>
        /// Removes every address row of this CFD. Validar skips the address checks for Delete, so
        /// only IdCFD has to be set, and it must exist in cfd.
        /// </summary>
        public bool Borrar(DAConexion cnx)
        {
            string sql;
            bool BeginTran=false;

			if (!Validar(cnx, TipoAfectacionBD.Delete)) 
			{
				return false;
			}

			
            try
            {
                BeginTran = cnx.BeginTransaction();
                
                sql = " delete from   cfd_direcciones_entrega  where  id_cfd = " + IdParaSQL(IdCFD);

                cnx.DbCommand.CommandText = sql;
                cnx.DbCommand.ExecuteNonQuery();

                if (BeginTran)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch(Exception exc)
            {
                if (BeginTran)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(exc.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads with nolock, so the row can reflect changes other transactions have not yet
        /// committed. Only the first returned row is copied. With no row, the record keeps its
        /// earlier values and the method still returns true, so the result alone does not tell "not
        /// found" from "found". A NULL in f_r or f_m makes the cast throw after the other fields
        /// were already overwritten, and the method then returns false with the error text.
        /// </summary>
        public bool Consultar(DAConexion cnx, bool consultarColeccion)
        {
            mensajesSistema.Inicializar();
            
            try
            {
                string sql =
                        " select   t1.* from     cfd_direcciones_entrega t1 with(nolock) " +
                        " where    id_cfd = " + IdParaSQL(IdCFD);

                DataTable dt = cnx.CrearDataTable(sql);

                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    registro.IdCFD = dr["id_cfd"].ToString();
                    registro.Calle = dr["calle"].ToString();
                    registro.NumeroExterior = dr["numero_exterior"].ToString();
                    registro.NumeroInterior = dr["numero_interior"].ToString();
                    registro.Colonia = dr["colonia"].ToString();
                    registro.Localidad = dr["localidad"].ToString();
                    registro.Referencia = dr["referencia"].ToString();
                    registro.Municipio = dr["municipio"].ToString();
                    registro.Estado = dr["estado"].ToString();
                    registro.Pais = dr["pais"].ToString();
                    registro.CodigoPostal = dr["codigo_postal"].ToString();
                    registro.IdUsr = dr["id_usr"].ToString();
                    registro.FR = (DateTime)dr["f_r"];
                    registro.FM = (DateTime)dr["f_m"];
                }

                return true;
            }
            catch(Exception exc)
            {
                mensajesSistema.RegistrarMensaje(exc.Message);
                return false;
            }
        }

        public bool Consultar(DAConexion cnx)
        {
            return Consultar(cnx, false);
        }

        public bool ConsultarColeccion(DAConexion cnx)
        {
            return Consultar(cnx, true);
        }

        /// <summary>
        /// Field container shared by the properties. Its constructor calls Inicializar, so every
        /// string starts as "" and FR and FM hold the creation time until Consultar replaces them.
        /// </summary>
        public class RegistroDatos
        {
            public string IdCFD;
            public string Calle;
            public string NumeroExterior;
            public string NumeroInterior;
            public string Colonia;
            public string Localidad;
            public string Referencia;
            public string Municipio;
            public string Estado;
            public string Pais;
            public string CodigoPostal;
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;

            public RegistroDatos()
            {
                Inicializar();
            }

            public void Inicializar()
            {
                IdCFD="";
                Calle="";
                NumeroExterior="";
                NumeroInterior="";
                Colonia="";
                Localidad="";
                Referencia="";
                Municipio="";
                Estado="";
                Pais="";
                CodigoPostal="";
                IdUsr="";
                FR=DateTime.Now;
                FM=DateTime.Now;
            }
        }
    }
}
