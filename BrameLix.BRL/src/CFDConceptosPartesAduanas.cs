/*
 * Keeps one customs-document row of table cfd_conceptos_partes_aduanas in memory and reads or
 * writes it through a DAConexion. The row is identified by four numeric keys. The public
 * properties read and write a nested RegistroDatos instance. Insertar, Modificar and Borrar each
 * call Validar first and only then run one SQL statement, inside a transaction they may open.
 * Consultar fills the same instance back from the database. Problems go into the shared
 * DAMensajesSistema, and a false result tells the caller to read MensajesSistema.
 */
using System;
using System.Data;
using System.Globalization;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CFDConceptosPartesAduanas
    {
        /// <summary>
        /// Every property below reads and writes straight through to this object, so its
        /// Inicializar resets all of them at once.
        /// </summary>
        private RegistroDatos registro;
        /// <summary>
        /// Validar and Consultar clear this at their start, and the write methods call Validar
        /// first. After any public operation it therefore holds only that operation's messages,
        /// including any SQL exception text.
        /// </summary>
        private DAMensajesSistema mensajesSistema;

        public CFDConceptosPartesAduanas()
        {
            registro = new RegistroDatos();
            mensajesSistema = new DAMensajesSistema();
        }

        public string IdCFD{ get{return registro.IdCFD;} set{registro.IdCFD=value;} } 
        public string IdRegistroConcepto{ get{return registro.IdRegistroConcepto;} set{registro.IdRegistroConcepto=value;} } 
        public string IdRegistroParte{ get{return registro.IdRegistroParte;} set{registro.IdRegistroParte=value;} } 
        public string IdRegistroAduana{ get{return registro.IdRegistroAduana;} set{registro.IdRegistroAduana=value;} } 
        public string Numero{ get{return registro.Numero;} set{registro.Numero=value;} } 
        public DateTime Fecha{ get{return registro.Fecha;} set{registro.Fecha=value;} } 
        public string Aduana{ get{return registro.Aduana;} set{registro.Aduana=value;} } 
        /// <summary>
        /// These have no public setter. They change only through Consultar or the internal Registro
        /// object, and the write methods take the user and timestamps from the connection and the
        /// clock instead.
        /// </summary>
        public string IdUsr{ get{return registro.IdUsr;} } 
        public DateTime FR{ get{return registro.FR;} } 
        public DateTime FM{ get{return registro.FM;} } 
        
        /// <summary>
        /// Returns the same RegistroDatos object the properties use, so assembly code writing to it
        /// changes what the properties return.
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
        /// Normalizes a key before it is concatenated into SQL. long.Parse with the invariant
        /// culture accepts surrounding spaces and a sign, so " 0042" becomes "42". An empty,
        /// non-numeric, null or out-of-range value throws, and each caller's catch turns that into
        /// a failure.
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
        /// Runs every check even after one fails, so a single call can register several messages.
        /// It returns true only when none failed.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            bool error = false;
            try
            {
                // Any exception here counts as a missing parent row, including a key IdParaSQL
                // cannot parse. For example, IdCFD = "" fails in long.Parse and produces the same
                // message as an absent row.
                if (!DAUtileriasSQL.ExisteRegistro(cnx, "cfd_conceptos_partes", " id_cfd               = " + IdParaSQL(IdCFD) + " and id_registro_concepto = " + IdParaSQL(IdRegistroConcepto) + " and id_registro_parte    = " + IdParaSQL(IdRegistroParte)) )
                    throw new Exception();
            }
            catch 
            {
                error = true;
                mensajesSistema.RegistrarMensaje("IdCFD+IdRegistroConcepto+IdRegistroParte no existe en la tabla cfd_conceptos_partes");
            }

            try
            {
                // After Inicializar this is "", which fails the int parse. Insertar therefore
                // assigns an id before it calls Validar.
                int.Parse( IdRegistroAduana );
            }
            catch
            {
                error = true;
                mensajesSistema.RegistrarMensaje("IdRegistroAduana debe ser numérico");
            }
			
			if (DAUtileriasSIS.ObjectToString(Numero).Trim() == "") 
			{
                error = true;
				mensajesSistema.RegistrarMensaje("Debe especificar el Número");
			}
			
			// 1900-01-01 is what RegistroDatos.Inicializar puts in Fecha, so it counts as no date
			// entered; the two values must stay in step.
			if (Fecha == new DateTime(1900, 1, 1)) 
			{
                error = true;
				mensajesSistema.RegistrarMensaje("Debe especificar la Fecha");
			}
			
			if (DAUtileriasSIS.ObjectToString(Aduana).Trim() == "") 
			{
                error = true;
				mensajesSistema.RegistrarMensaje("Debe especificar la Aduana");
			}
			
            return (!error);
        }
        
        public bool Insertar(DAConexion cnx)
        {
            string sql;
            bool BeginTran=false;

            // When IdRegistroAduana is not a valid int, the next id for the three parent keys is
            // requested and stored on this instance. After a successful insert the property then
            // holds the new row's key. A value that is already numeric is used as given.
            try
            {
                int.Parse(IdRegistroAduana);
            }
            catch
            {
                try
                {
                    IdRegistroAduana = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_registro_aduana", "cfd_conceptos_partes_aduanas",
                                                                             " id_cfd               = " + IdParaSQL(IdCFD) + " and id_registro_concepto = " + IdParaSQL(IdRegistroConcepto) + " and id_registro_parte    = " + IdParaSQL(IdRegistroParte)).ToString();
                }
                catch
                {
                    // The id stays as it is; Validar below reports the invalid keys and returns false.
                }
            }
			
			// Validation runs after the id assignment so its int check sees the generated value.
			if (!Validar(cnx, TipoAfectacionBD.Insert)) 
			{
				return false;
			}

            try
            {
                // The flag says whether this call opened a transaction. Commit and rollback happen
                // only when it is true; when it is false, this method ends no transaction.
                BeginTran = cnx.BeginTransaction();
                
                // id_usr comes from the connection's user and both f_r and f_m from the clock, not
                // from the IdUsr, FR and FM held in registro.
                sql =   " insert into cfd_conceptos_partes_aduanas (" +
                        "            id_cfd," +
                        "            id_registro_concepto," +
                        "            id_registro_parte," +
                        "            id_registro_aduana," +
                        "            numero," +
                        "            fecha," +
                        "            aduana," +
                        "            id_usr," +
                        "            f_r," +
                        "            f_m) values(" +
                         IdParaSQL(IdCFD) + "," +
                        "        " + IdParaSQL(IdRegistroConcepto) + "," +
                        "        " + IdParaSQL(IdRegistroParte) + "," +
                        "        " + IdParaSQL(IdRegistroAduana) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Numero) + "," +
                        "        " + DAUtileriasSQL.FechaParaSQL(Fecha) + "," +
                        "        " + DAUtileriasSQL.CadenaParaSQL(Aduana) + "," +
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
        /// Writes numero, fecha, aduana, the user and f_m to the row matching all four keys, and
        /// leaves f_r untouched. Validar checks only the parent row, and the affected-row count is
        /// not read. The method therefore also returns true when no aduana row matches.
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
                
                sql =   " update   cfd_conceptos_partes_aduanas set" +
                        "          numero               = " + DAUtileriasSQL.CadenaParaSQL(Numero) + "," +
                        "          fecha                = " + DAUtileriasSQL.FechaParaSQL(Fecha) + "," +
                        "          aduana               = " + DAUtileriasSQL.CadenaParaSQL(Aduana) + "," +
                        "          id_usr               = " + cnx.IdUsuario + "," +
                        "          f_m                  = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + 
                        " where    id_cfd               = " + IdParaSQL(IdCFD) + " and" +
                        "          id_registro_concepto = " + IdParaSQL(IdRegistroConcepto) + " and" +
                        "          id_registro_parte    = " + IdParaSQL(IdRegistroParte) + " and" +
                        "          id_registro_aduana   = " + IdParaSQL(IdRegistroAduana);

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

        public bool Borrar(DAConexion cnx)
        {
            string sql;
            bool BeginTran=false;

			// Delete goes through the same Validar, so Numero, Fecha and Aduana must still be
			// filled, for instance by calling Consultar first. Otherwise nothing is deleted.
			if (!Validar(cnx, TipoAfectacionBD.Delete)) 
			{
				return false;
			}

			
            try
            {
                BeginTran = cnx.BeginTransaction();
                
                sql = " delete from   cfd_conceptos_partes_aduanas where  id_cfd               = " + IdParaSQL(IdCFD) + " and" +
                        "        id_registro_concepto = " + IdParaSQL(IdRegistroConcepto) + " and" +
                        "        id_registro_parte    = " + IdParaSQL(IdRegistroParte) + " and" +
                        "        id_registro_aduana   = " + IdParaSQL(IdRegistroAduana);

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
        /// Loads the row matching the four keys into registro, including IdUsr, FR and FM. With no
        /// matching row it still returns true and the fields keep their earlier values. A NULL in
        /// fecha, f_r or f_m makes the DateTime cast throw, and fields assigned before it stay
        /// overwritten; the error returns false with its message.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            
            try
            {
                string sql =
                        " select   t1.* from     cfd_conceptos_partes_aduanas t1 with(nolock) " +
                        " where    id_cfd               = " + IdParaSQL(IdCFD) + " and" +
                        "          id_registro_concepto = " + IdParaSQL(IdRegistroConcepto) + " and" +
                        "          id_registro_parte    = " + IdParaSQL(IdRegistroParte) + " and" +
                        "          id_registro_aduana   = " + IdParaSQL(IdRegistroAduana);

                DataTable dt = cnx.CrearDataTable(sql);

                // If several rows came back, each overwrites the previous one and the last row
                // read wins.
                foreach(DataRow dr in dt.Rows)
                {
                    registro.IdCFD = dr["id_cfd"].ToString();
                    registro.IdRegistroConcepto = dr["id_registro_concepto"].ToString();
                    registro.IdRegistroParte = dr["id_registro_parte"].ToString();
                    registro.IdRegistroAduana = dr["id_registro_aduana"].ToString();
                    registro.Numero = dr["numero"].ToString();
                    registro.Fecha = (DateTime)dr["fecha"];
                    registro.Aduana = dr["aduana"].ToString();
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

        /// <summary>
        /// Plain field container. Its constructor calls Inicializar, so a new instance starts with
        /// empty strings, the 1900-01-01 date and FR and FM set to its creation time.
        /// </summary>
        public class RegistroDatos
        {
            public string IdCFD;
            public string IdRegistroConcepto;
            public string IdRegistroParte;
            public string IdRegistroAduana;
            public string Numero;
            public DateTime Fecha;
            public string Aduana;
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
                IdRegistroConcepto="";
                IdRegistroParte="";
                IdRegistroAduana="";
                Numero="";
                Fecha=new DateTime(1900,1,1);
                Aduana="";
                IdUsr="";
                FR=DateTime.Now;
                FM=DateTime.Now;
            }
        }
    }
}
