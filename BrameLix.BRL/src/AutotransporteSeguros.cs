/*
 * Keeps one insurance record in the c_Seguros table and inserts, updates, deletes or loads it by
 * its numeric IdSeguro. The public properties read and write the current registro, so whatever is
 * set on them before Insertar, Modificar or Borrar is what gets written. Consulta replaces
 * registro with each row it reads and also appends that row to Registros. Each write first calls
 * Validar, which returns true when it found errors. Failures inside the SQL steps end as text in
 * MensajesSistema with a false result rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class AutotransporteSeguros
    {
        /// <summary>
        /// Plain field holder behind the properties. Inicializar blanks the strings but leaves
        /// IdTipoSeguro as it was, so a fresh instance holds 0, which is none of the TipoSeguro
        /// members.
        /// </summary>
        public class RegistroDatos
        {
            public string IdSeguro;
            public TipoSeguro IdTipoSeguro;
            public string DescTipoSeguro;
            public string Aseguradora;
            public string Poliza;
            public string PrimaSeguro;

            public RegistroDatos()
            {
                Inicializar();
            }
            public void Inicializar()
            {
                IdSeguro = "";
                DescTipoSeguro = "";
                Aseguradora = "";
                Poliza = "";
                PrimaSeguro = "";
            }
        }

        /// <summary>
        /// These numbers are what goes into TipoSeg, padded with a leading zero: Carga (3) is
        /// written as "03", and int.Parse reads it back as 3.
        /// </summary>
        public enum TipoSeguro : int
        {
            RespCivil = 1,
            MedAmbiente = 2,
            Carga = 3
        }

        private RegistroDatos registro;
        private List<RegistroDatos> registros;
        private DAMensajesSistema mensajesSistema;

        public AutotransporteSeguros()
        {
            registro = new RegistroDatos();
            registros = new List<RegistroDatos>();
            mensajesSistema = new DAMensajesSistema();
        }
        public string IdSeguro
        {
            get { return registro.IdSeguro; }
            set { registro.IdSeguro = value; }
        }
        public TipoSeguro IdTipoSeguro
        {
            get { return registro.IdTipoSeguro; }
            set { registro.IdTipoSeguro = value; }
        }
        /// <summary>
        /// Derived from IdTipoSeguro, not from the DescTipoSeguro field: Carga gives "Carga", and a
        /// value outside the enum such as 0 gives "0".
        /// </summary>
        public string DescTipoSeguro
        {
            get 
            {
                return IdTipoSeguro.ToString(); 
            }
        }
        public string Aseguradora
        {
            get { return registro.Aseguradora; }
            set { registro.Aseguradora = value; }
        }
        public string Poliza
        {
            get { return registro.Poliza; }
            set { registro.Poliza = value; }
        }
        public string PrimaSeguro
        {
            get { return registro.PrimaSeguro; }
            set { registro.PrimaSeguro = value; }
        }
        public List<RegistroDatos> Registros
        {
            get { return registros; }
        }
        public RegistroDatos Registro
        {
            get { return registro; }
        }

        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        /// <summary>
        /// Blanks the current record, empties Registros and clears messages. Consulta does not
        /// clear Registros itself, so calling this first gives a list holding only the next lookup.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            registros.Clear();
            mensajesSistema.Inicializar();
        }

        /// <summary>
        /// Returns true when at least one error was recorded, so callers stop on a true result.
        /// Only Modificacion requires a numeric id, and Insercion and Modificacion require a
        /// non-blank one. Borrado checks nothing and returns false. Messages from an earlier call
        /// are discarded first.
        /// </summary>
        public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            bool hayError = false;
            if (tipoAfectacionBD == TipoAfectacionBD.Modificacion)
            {
                // El dato debe ser entero
                try
                {
                    // int.Parse throws for null, blank, non-digit or out-of-range text such as
                    // "12a", and the catch turns that into the message. The parsed value itself is
                    // not kept.
                    int dato = int.Parse(this.IdSeguro);
                }
                catch
                {
                    hayError = true;
                    mensajesSistema.RegistrarMensaje("IdSeguro debe ser numerico");
                }

                if (DAUtileriasSIS.ObjectToString(this.IdSeguro).Trim() == "")
                {
                    hayError = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar un IdSeguro");
                }
            }

            if (tipoAfectacionBD == TipoAfectacionBD.Insercion || tipoAfectacionBD == TipoAfectacionBD.Modificacion)
            {
                if (DAUtileriasSIS.ObjectToString(this.IdSeguro).Trim() == "")
                {
                    hayError = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar un IdSeguro");
                }
            }

            return hayError;
        }

        public bool Insertar(DAConexion cnx)
        {
            string cmdSQL;
            bool TransaccionIniciada = false;
            try
            {
                // A non-numeric or blank IdSeguro is replaced by what ObtenerSiguienteId returns
                // for column IdSeg of c_Seguros, so Validar's blank check normally passes on
                // insert. A numeric id the caller set is kept as is.
                int dato = int.Parse(this.IdSeguro);
            }
            catch
            {
                IdSeguro = DAUtileriasSQL.ObtenerSiguienteId(cnx, "IdSeg", "c_Seguros").ToString();
            }

            if (Validar(cnx, TipoAfectacionBD.Insercion))
            {
                return false;
            }

            try
            {
                // Commit and rollback below run only when this BeginTransaction call returned
                // true.
                TransaccionIniciada = cnx.BeginTransaction();

                // IdSeguro goes in as a number and the other values as quoted strings. TipoSeg is
                // "0" plus the enum number, so RespCivil becomes "01".
                cmdSQL = " insert into c_Seguros (" +
                    "             IdSeg," +
                    "             TipoSeg," +
                    "             Aseg," +
                    "            Pol," +
                    "            PrimaSeg) values(" +
                    DAUtileriasSQL.NumeroParaSQL(IdSeguro) + "," +
                    "        " + DAUtileriasSQL.CadenaParaSQL("0"+ ((int)IdTipoSeguro).ToString()) + "," +
                    "        " + DAUtileriasSQL.CadenaParaSQL(Aseguradora) + "," +
                    "        " + DAUtileriasSQL.CadenaParaSQL(Poliza) + "," +
                    "        " + DAUtileriasSQL.CadenaParaSQL(PrimaSeguro) + ")";

                cnx.ExecuteNonQuery(cmdSQL);

                if (TransaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;

            }
            catch (Exception ex)
            {
                // An exception from running the command is rolled back when this call owns the
                // transaction, and is reported through MensajesSistema instead of being rethrown.
                if (TransaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        public bool Modificar(DAConexion cnx)
        {
            string cmdSQL;
            bool TransaccionIniciada = false;

            // Validar runs outside the transaction. A non-numeric or blank IdSeguro stops here
            // with the messages it recorded.
            if (Validar(cnx, TipoAfectacionBD.Modificacion))
            {
                return false;
            }

            try
            {
                TransaccionIniciada = cnx.BeginTransaction();

                // Every column except IdSeg is overwritten from the current properties, and the
                // row is matched by IdSeguro.
                cmdSQL = " update   c_Seguros set" +
                    "      TipoSeg  = " + DAUtileriasSQL.CadenaParaSQL("0" + ((int)IdTipoSeguro).ToString()) + "," +
                    "          Aseg     = " + DAUtileriasSQL.CadenaParaSQL(Aseguradora) + "," +
                    "          Pol      = " + DAUtileriasSQL.CadenaParaSQL(Poliza) +  "," +
                    "          PrimaSeg = " + DAUtileriasSQL.CadenaParaSQL(PrimaSeguro) +
                    " where    IdSeg         = " + DAUtileriasSQL.NumeroParaSQL(IdSeguro);

                cnx.ExecuteNonQuery(cmdSQL);

                if (TransaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                // After a successful update, the stored description is refreshed to the enum name
                // of the type just written.
                registro.DescTipoSeguro = this.DescTipoSeguro;

                return true;
            }
            catch (Exception ex)
            {
                if (TransaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        public bool Borrar(DAConexion cnx)
        {
            string cmdSQL;
            bool TransaccionIniciada = false;

            // With Borrado, Validar records nothing and returns false, so the delete is always
            // attempted.
            if (Validar(cnx, TipoAfectacionBD.Borrado))
            {
                return false;
            }

            try
            {
                TransaccionIniciada = cnx.BeginTransaction();

                cmdSQL = " delete from   c_Seguros where  IdSeg = " + DAUtileriasSQL.NumeroParaSQL(IdSeguro);
                cnx.ExecuteNonQuery(cmdSQL);

                if (TransaccionIniciada)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (TransaccionIniciada)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Loads the rows of c_Seguros with the current IdSeguro. Each row becomes a new registro
        /// appended to Registros, so after the loop the properties show the last row read, and the
        /// record's DescTipoSeguro stays blank. No rows throws into the catch, which gives false
        /// with a not-found message.
        /// </summary>
        private bool Consulta(DAConexion cnx)
        {
            mensajesSistema.Inicializar();
            try
            {
                // with(nolock) reads without taking shared locks, so rows other sessions have not
                // yet committed can be seen.
                string tmpSQL = " select   t1.* from     c_Seguros t1 with(nolock) " +
                    " where    IdSeg = " + DAUtileriasSQL.NumeroParaSQL(IdSeguro);
                tmpSQL += " order by IdSeg, TipoSeg";
                System.Data.DataTable tabladatos = cnx.CrearDataTable(tmpSQL);

                if (tabladatos.Rows.Count == 0)
                {
                    throw (new Exception("No se encontraron registros para el IdSeguro " + IdSeguro));
                }
                foreach (System.Data.DataRow rDatos in tabladatos.Rows)
                {
                    registro = new RegistroDatos();
                    registro.IdSeguro = rDatos["IdSeg"].ToString();
                    // TipoSeg is parsed back as an integer, so "03" becomes Carga. Non-numeric
                    // text throws and ends in the catch.
                    registro.IdTipoSeguro = (TipoSeguro)int.Parse(rDatos["TipoSeg"].ToString());
                    registro.Aseguradora = rDatos["Aseg"].ToString();
                    registro.Poliza = rDatos["Pol"].ToString();
                    registro.PrimaSeguro = rDatos["PrimaSeg"].ToString();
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
        /// Public entry to Consulta. It returns false with a message when nothing is found or the
        /// read fails.
        /// </summary>
        public bool Consultar(DAConexion cnx)
        {
            return Consulta(cnx);
        }


    }
}
