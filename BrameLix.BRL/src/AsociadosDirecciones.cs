/*
 * Holds one address of an asociado in memory and moves it to and from the asociados_direcciones
 * table. Each instance wraps a current RegistroDatos exposed through pass-through properties, a
 * list filled by ConsultarColeccion, and a DAMensajesSistema that collects errors. Insertar,
 * Modificar, Borrar and BorrarPorIdAsociado each call Validar first. They then build a literal SQL
 * statement from the current record and run it in a transaction, which they commit or roll back
 * only if they opened it. Failures inside their try blocks return false and leave the exception
 * text in MensajesSistema. Consultar and ConsultarColeccion share one private query routine that
 * replaces the current record with each row read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class AsociadosDirecciones
    {
        // Enumerador
        public enum TipoDireccion { Principal = 0, Fiscal = 1, Entrega = 2 }

        // Clase que guarda la información de un registro a nivel memoria.
        public class RegistroDatos
        {
            public string IdAsociado;
            public string IdDireccion;
            /// <summary>
            /// Not reset by Inicializar; a new record starts as Principal because that is the
            /// enum's zero value.
            /// </summary>
            public TipoDireccion IdTipoDireccion;
            /// <summary>
            /// Filled only by Modificar after a successful update; Consultar and the selector leave
            /// it null. The outer DescTipoDireccion property computes its text from IdTipoDireccion
            /// instead of reading this field.
            /// </summary>
            public string DescTipoDireccion;
            public string Calle;
            public string NumeroExterior;
            public string NumeroInterior;
            public string EntreCalles;
            public string Colonia;
            public string Localidad;
            public string Referencia;
            public string Municipio;
            public string Estado;
            public string Pais;
            public string CodigoPostal;
            public string Telefono;
            public string Fax;
            public string EMail;
            /// <summary>
            /// IdUsr, FR and FM are loaded from the row by Consultar; Insertar and Modificar write
            /// cnx.IdUsuario and the current time to the table, not these fields.
            /// </summary>
            public string IdUsr;
            public DateTime FR;
            public DateTime FM;
            public string ResidenciaFiscal;
            public string NumRegTrib;
            
            /// Constructor
            public RegistroDatos()
            {
                Inicializar();
            }
              
            /// Método para inicializar la estructura de datos
            public void Inicializar()
            {
                // Every string becomes empty rather than null. An empty IdDireccion is what makes
                // Insertar generate a new id and ConsultarColeccion skip the id_direccion filter.
                // FR and FM take the current local time until a row is loaded.
                IdAsociado = "";
                IdDireccion = "";                
                Calle = "";
                NumeroExterior = "";
                NumeroInterior = "";
                EntreCalles = "";
                Colonia = "";
                Localidad = "";
                Referencia = "";
                Municipio = "";
                Estado = "";
                Pais = "";
                CodigoPostal = "";
                Telefono = "";
                Fax = "";
                EMail = "";
                IdUsr = "";
                FR = DateTime.Now;
                FM = DateTime.Now;
                ResidenciaFiscal = "";
                NumRegTrib = "";
            }
        }
        
        // Estructura de manejo de datos
        RegistroDatos registro;
        /// <summary>
        /// Filled only by ConsultarColeccion; Consultar leaves it as it was.
        /// </summary>
        List<RegistroDatos> registros;
        DAMensajesSistema mensajesSistema;

        // Constructor
        public AsociadosDirecciones()
        {
            registro     = new RegistroDatos();
            registros    = new List<RegistroDatos>();
            mensajesSistema = new DAMensajesSistema();
        }

        // Propiedades de acceso a los datos
        
        public string IdAsociado
        {
            // Every property below reads or writes the current registro, so after
            // ConsultarColeccion they show the last row loaded, not the first.
            get { return registro.IdAsociado; }
            set { registro.IdAsociado = value; }
        }

        public string IdDireccion
        {
            get { return registro.IdDireccion; }
            set { registro.IdDireccion = value; }
        }

        public TipoDireccion IdTipoDireccion
        {
            get { return registro.IdTipoDireccion; }
            set { registro.IdTipoDireccion = value; }
        }

        public string DescTipoDireccion
        {
            // Computed from the enum member name, e.g. TipoDireccion.Fiscal gives "Fiscal";
            // registro.DescTipoDireccion is not consulted.
            get { return IdTipoDireccion.ToString(); }
        }

        public string Calle
        {
            get { return registro.Calle; }
            set { registro.Calle = value; }
        }

        public string NumeroExterior
        {
            get { return registro.NumeroExterior; }
            set { registro.NumeroExterior = value; }
        }

        public string NumeroInterior
        {
            get { return registro.NumeroInterior; }
            set { registro.NumeroInterior = value; }
        }

        public string EntreCalles
        {
            get { return registro.EntreCalles; }
            set { registro.EntreCalles = value; }
        }

        public string Colonia
        {
            get { return registro.Colonia; }
            set { registro.Colonia = value; }
        }

        public string Localidad
        {
            get { return registro.Localidad; }
            set { registro.Localidad = value; }
        }

        public string Referencia
        {
            get { return registro.Referencia; }
            set { registro.Referencia = value; }
        }

        public string Municipio
        {
            get { return registro.Municipio; }
            set { registro.Municipio = value; }
        }

        public string Estado
        {
            get { return registro.Estado; }
            set { registro.Estado = value; }
        }

        public string Pais
        {
            get { return registro.Pais; }
            set { registro.Pais = value; }
        }

        public string CodigoPostal
        {
            get { return registro.CodigoPostal; }
            set { registro.CodigoPostal = value; }
        }

        public string Telefono
        {
            get { return registro.Telefono; }
            set { registro.Telefono = value; }
        }

        public string Fax
        {
            get { return registro.Fax; }
            set { registro.Fax = value; }
        }

        public string EMail
        {
            get { return registro.EMail; }
            set { registro.EMail = value; }
        }

        public string IdUsr
        {
            // Read-only: these three values arrive only from the database through Consultar or the
            // selector.
            get { return registro.IdUsr;  }
        }

        public DateTime FR
        {
            get { return registro.FR; }
        }

        public DateTime FM
        {
            get { return registro.FM; }
        }

        public string ResidenciaFiscal
        {
            get { return registro.ResidenciaFiscal; }
            set { registro.ResidenciaFiscal = value; }
        }

        public string NumRegTrib
        {
            get { return registro.NumRegTrib; }
            set { registro.NumRegTrib = value; }
        }

        public List<RegistroDatos> Registros
        {
            // Holds the rows of the last ConsultarColeccion and is emptied by Inicializar. The
            // same list object is returned, so callers see later changes to it.
            get { return registros;  }
        }

        public RegistroDatos Registro
        {
            // Returns the current object by reference; Consultar assigns a new RegistroDatos per
            // row, so a reference taken before a query keeps the old data.
            get { return registro; }
        }
        
        public DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }


        // Método de inicialización de la estructura de datos
        public void Inicializar()
        {
            // Resets the existing record in place (IdTipoDireccion keeps its value), empties the
            // collection and clears pending messages.
            registro.Inicializar();
            registros.Clear();
            mensajesSistema.Inicializar();
        }

        // Método de Validación de la entidad
        public Boolean Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            // Returns true when any check fails, the opposite of the other methods, so callers
            // abort on true. Messages are cleared first, so only this validation's messages
            // remain.
            mensajesSistema.Inicializar();
            Boolean hayError = false;

            // Only Update requires a usable IdDireccion; for Insert it has already been filled by
            // Insertar. An empty IdDireccion fails both the parse and the blank check, leaving two
            // messages.
            if (tipoAfectacionBD == TipoAfectacionBD.Update)
            {
                try
                {
                    // int.Parse accepts surrounding whitespace, so " 7 " passes, while "7a" or a
                    // value above Int32.MaxValue throws and is reported.
                    int.Parse(IdDireccion);
                }
                catch
                {
                    hayError = true;
                    mensajesSistema.RegistrarMensaje("IdDireccion debe ser numerico");
                }
            
                if (DAUtileriasSIS.ObjectToString(IdDireccion).Trim() == "")
                {
                    hayError = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar un IdDireccion");
                }
            }

            try
            {
                // Runs for every operation, Delete included, so the delete methods can rely on
                // IdAsociado being an integer string.
                int.Parse(IdAsociado);
            }
            catch
            {
                hayError = true;
                mensajesSistema.RegistrarMensaje("IdAsociado debe ser numérico");
            } 

            // Delete skips the blank check, but a blank IdAsociado has already failed the parse
            // above, so it still returns true with one message.
            if (tipoAfectacionBD == TipoAfectacionBD.Insert || tipoAfectacionBD == TipoAfectacionBD.Update)
            {
                if (DAUtileriasSIS.ObjectToString(IdAsociado).Trim() == "")
                {
                    hayError = true;
                    mensajesSistema.RegistrarMensaje("Debe especificar un IdAsociado");
                }
            }
            
            return hayError;
        }

        // Método para insertar un registro en la base de datos
        public Boolean Insertar(DAConexion cnx)
        {
            string cmdSql;
            Boolean unaTransaccion = false;

            // A non-numeric IdDireccion, such as the empty string left by Inicializar, means a new
            // address: the next id_direccion is requested among this asociado's rows only, so ids
            // are numbered per asociado. This runs before Validar, using IdAsociado as given.
            try
            {
                int.Parse(IdDireccion);
            }
            catch
            {
                IdDireccion = DAUtileriasSQL.ObtenerSiguienteId(cnx,
                    "id_direccion",
                    "asociados_direcciones",
                    "id_asociado = " + DAUtileriasSQL.NumeroParaSQL(IdAsociado)).ToString();
            }


            // Validar returns true on error; its messages stay in MensajesSistema for the caller.
            if (Validar(cnx, TipoAfectacionBD.Insert))
            {
                return false;
            }

            try
            {
                // The result records whether this call opened the transaction; the commit and
                // rollback below run only in that case, otherwise nothing here commits or rolls
                // back.
                unaTransaccion = cnx.BeginTransaction();

                // Values are embedded as literals through the DAUtileriasSQL helpers and the enum
                // goes in as its integer code. id_usr comes from the connection's user and both
                // f_r and f_m from the current time, while the in-memory IdUsr, FR and FM stay
                // unchanged.
                cmdSql =
                    " insert into asociados_direcciones (" +
                    "             id_asociado," +
                    "             id_direccion," +
                    "             tipo_direccion," +

                    "            calle," +
                    "            numero_exterior," +
                    "            numero_interior," +
                    "            entre_calles," +
                    "            colonia," +
                    "            localidad," +
                    "            referencia," +
                    "            municipio," +
                    "            estado," + 
                    "            pais," +
                    "            codigo_postal," +
                    "            telefono," +
                    "            fax," +
                    "            email," +

                    "            id_usr," +
                    "            f_r," +
                    "            f_m, " +

                    "            residencia_fiscal, " +
                    "            num_reg_tributario ) values(" +

                    DAUtileriasSQL.NumeroParaSQL(this.IdAsociado) + "," +
                    DAUtileriasSQL.NumeroParaSQL(this.IdDireccion) + "," +
                    ((int)this.IdTipoDireccion).ToString() + "," +

                    DAUtileriasSQL.CadenaParaSQL(this.Calle) + "," +
                    DAUtileriasSQL.CadenaParaSQL(this.NumeroExterior) + "," +
                    DAUtileriasSQL.CadenaParaSQL(this.NumeroInterior) + "," +
                    DAUtileriasSQL.CadenaParaSQL(this.EntreCalles) + "," +
                    DAUtileriasSQL.CadenaParaSQL(this.Colonia) + "," +
                    DAUtileriasSQL.CadenaParaSQL(this.Localidad) + "," +
                    DAUtileriasSQL.CadenaParaSQL(this.Referencia) + "," +
                    DAUtileriasSQL.CadenaParaSQL(this.Municipio) + "," +
                    DAUtileriasSQL.CadenaParaSQL(this.Estado) + "," +
                    DAUtileriasSQL.CadenaParaSQL(this.Pais) + "," +
                    DAUtileriasSQL.CadenaParaSQL(this.CodigoPostal) + "," +
                    DAUtileriasSQL.CadenaParaSQL(this.Telefono) + "," +
                    DAUtileriasSQL.CadenaParaSQL(this.Fax) + "," +
                    DAUtileriasSQL.CadenaParaSQL(this.EMail) + "," +

                    DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                    DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +
                    DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +

                    DAUtileriasSQL.CadenaParaSQL(this.ResidenciaFiscal) + ", " +
                    DAUtileriasSQL.CadenaParaSQL(this.NumRegTrib) + ")";

                cnx.ExecuteNonQuery(cmdSql);

                if (unaTransaccion)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including one during commit, rolls back only a transaction this
                // call opened, and the exception text becomes the latest system message.
                if (unaTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }

        }

        // Método para modificar un registro de la base de datos
        public Boolean Modificar(DAConexion cnx)
        {
            string cmdSql;
            Boolean unaTransaccion = false;

            // Update validation needs both ids numeric and non-blank.
            if (Validar(cnx, TipoAfectacionBD.Update) == true)
            {
                return false;
            }

            try
            {
                unaTransaccion = cnx.BeginTransaction();

                // id_asociado and id_direccion only select the row and are never changed; f_r is
                // not written, so the creation time stays as inserted.
                cmdSql =
                    " update   asociados_direcciones set " +
                    "      tipo_direccion      = " + ((int)IdTipoDireccion).ToString() + "," +

                    "          calle               = " + DAUtileriasSQL.CadenaParaSQL(this.Calle) + "," +
                    "          numero_exterior     = " + DAUtileriasSQL.CadenaParaSQL(this.NumeroExterior) + "," +
                    "          numero_interior     = " + DAUtileriasSQL.CadenaParaSQL(this.NumeroInterior) + "," +
                    "          entre_calles        = " + DAUtileriasSQL.CadenaParaSQL(this.EntreCalles) + "," +
                    "          colonia             = " + DAUtileriasSQL.CadenaParaSQL(this.Colonia) + "," +
                    "          localidad           = " + DAUtileriasSQL.CadenaParaSQL(this.Localidad) + "," +
                    "          referencia          = " + DAUtileriasSQL.CadenaParaSQL(this.Referencia) + "," +
                    "          municipio           = " + DAUtileriasSQL.CadenaParaSQL(this.Municipio) + "," +
                    "          estado              = " + DAUtileriasSQL.CadenaParaSQL(this.Estado) + "," +
                    "          pais                = " + DAUtileriasSQL.CadenaParaSQL(this.Pais) + "," +
                    "          codigo_postal       = " + DAUtileriasSQL.CadenaParaSQL(this.CodigoPostal) + "," +
                    "          telefono            = " + DAUtileriasSQL.CadenaParaSQL(this.Telefono) + "," +
                    "          fax                 = " + DAUtileriasSQL.CadenaParaSQL(this.Fax) + "," +
                    "          email               = " + DAUtileriasSQL.CadenaParaSQL(this.EMail) + "," +

                    "          id_usr              = " + DAUtileriasSQL.NumeroParaSQL(cnx.IdUsuario) + "," +
                    "          f_m                 = " + DAUtileriasSQL.FechaHoraParaSQL(DateTime.Now) + "," +

                    "          residencia_fiscal   = " + DAUtileriasSQL.CadenaParaSQL(this.ResidenciaFiscal) + "," +
                    "          num_reg_tributario  = " + DAUtileriasSQL.CadenaParaSQL(this.NumRegTrib) + 
                    " where    id_asociado         = " + DAUtileriasSQL.NumeroParaSQL(this.IdAsociado) + 
                    " and      id_direccion        = " + DAUtileriasSQL.NumeroParaSQL(this.IdDireccion);

                cnx.ExecuteNonQuery(cmdSql);

                if (unaTransaccion)
                {
                    cnx.CommitTransaction();
                } 
              
                // Set only after the statement ran without error, so the stored description
                // matches the type just written.
                registro.DescTipoDireccion = DescTipoDireccion;
                return true;
            }
            catch (Exception ex)
            {
                if (unaTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        // Método para borrar los domicilios dependientes de un asociado
        public Boolean BorrarPorIdAsociado(DAConexion cnx)
        {
            string cmdSql;
            Boolean unaTransaccion = false;

            // Delete validation checks only that IdAsociado parses as an integer; IdDireccion is
            // not looked at.
            if (Validar(cnx, TipoAfectacionBD.Delete) == true)
            {
                return false;
            }

            try
            {
                unaTransaccion = cnx.BeginTransaction();

                // Removes every address of the asociado. IdAsociado is appended as written, which
                // Validar has required to parse as an integer.
                cmdSql =
                    " delete from   asociados_direcciones where  id_asociado = " + this.IdAsociado;

                cnx.ExecuteNonQuery(cmdSql);

                if (unaTransaccion)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (unaTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

         // Método para borrar un registro de la base de datos
        public Boolean Borrar(DAConexion cnx)
        {
            string cmdSql;
            Boolean unaTransaccion = false;

            // Delete validation does not look at IdDireccion, so its format is left to
            // NumeroParaSQL and the database.
            if (Validar(cnx, TipoAfectacionBD.Delete) == true)
            {
                return false;
            }

            try
            {
                unaTransaccion = cnx.BeginTransaction();

                // Removes only rows matching both ids.
                cmdSql =
                    " delete from   asociados_direcciones where  id_asociado = " + this.IdAsociado
                    + " and    id_direccion = " + DAUtileriasSQL.NumeroParaSQL(this.IdDireccion);

                cnx.ExecuteNonQuery(cmdSql);

                if (unaTransaccion)
                {
                    cnx.CommitTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (unaTransaccion)
                {
                    cnx.RollbackTransaction();
                }
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }

        // Métodos para consultar los datos de un registro de la base de datos
        private Boolean Consultar(DAConexion cnx, Boolean consultarColeccion)
        {
            string cmdSql;
            DataTable dt;

            // Messages are cleared here directly because this routine does not go through Validar.
            mensajesSistema.Inicializar();

            try
            {
                // with(nolock) is a SQL Server table hint that reads without taking shared locks,
                // so rows from uncommitted transactions may be returned.
                cmdSql =
                    " select   t1.* from     asociados_direcciones t1 with(nolock) " +
                    " where    id_asociado = " + DAUtileriasSQL.NumeroParaSQL(this.IdAsociado);
                
                // Single mode always filters by IdDireccion, even when it is empty; collection
                // mode adds the filter only for a non-empty IdDireccion, e.g. IdAsociado 5 with
                // IdDireccion "" loads all addresses of asociado 5.
                if (consultarColeccion == false)
                { 
                    cmdSql = cmdSql + " and    id_direccion = " + DAUtileriasSQL.NumeroParaSQL(this.IdDireccion);
                }
                else
                {
                    if (this.IdDireccion != string.Empty)
                    {
                        cmdSql = cmdSql + " and    id_direccion = " + DAUtileriasSQL.NumeroParaSQL(this.IdDireccion);    
                    }
                }
                
                // The ordering decides which row is left in registro: the one with the highest
                // id_direccion returned.
                cmdSql += " order by id_asociado, id_direccion";
                
                dt = cnx.CrearDataTable(cmdSql);

                // An empty result is turned into an exception so the catch below returns false
                // with this message; Registros is not cleared in that case, so it keeps its
                // previous contents.
                if (dt.Rows.Count == 0)
                {
                    throw new Exception("No se encontraron registros para el IdAsociado " + this.IdAsociado);
                }
                else
                {
                    if (consultarColeccion)
                    {
                        registros.Clear();
                    }
                    
                    foreach (DataRow dr in dt.Rows)
                    {
                        // A fresh record per row replaces the current registro each time; in
                        // collection mode the same object is also kept in the list, so the
                        // properties then reflect the last list entry.
                        registro = new RegistroDatos();
                        // DBNull.ToString() returns an empty string, so null text columns become
                        // "".
                        registro.IdAsociado = dr["id_asociado"].ToString();
                        registro.IdDireccion = dr["id_direccion"].ToString();
                        // Unboxing to the enum works only when the column arrives as a boxed
                        // Int32; another numeric type or DBNull throws InvalidCastException and
                        // ends in the catch with false. The same holds for the DateTime casts of
                        // f_r and f_m.
                        registro.IdTipoDireccion = (TipoDireccion)dr["tipo_direccion"];
                        registro.Calle = dr["calle"].ToString();
                        registro.NumeroExterior = dr["numero_exterior"].ToString();
                        registro.NumeroInterior = dr["numero_interior"].ToString();
                        registro.EntreCalles = dr["entre_calles"].ToString();
                        registro.Colonia = dr["colonia"].ToString();
                        registro.Localidad = dr["localidad"].ToString();
                        registro.Referencia = dr["referencia"].ToString();
                        registro.Municipio = dr["municipio"].ToString();
                        registro.Estado = dr["estado"].ToString();
                        registro.Pais = dr["pais"].ToString();
                        registro.CodigoPostal = dr["codigo_postal"].ToString();
                        registro.Telefono = dr["telefono"].ToString();
                        registro.Fax = dr["fax"].ToString();
                        registro.EMail = dr["email"].ToString();
                        registro.IdUsr = dr["id_usr"].ToString();
                        registro.FR = (DateTime)dr["f_r"];
                        registro.FM = (DateTime)dr["f_m"];
                        registro.ResidenciaFiscal = dr["residencia_fiscal"].ToString();
                        registro.NumRegTrib = dr["num_reg_tributario"].ToString();

                        if (consultarColeccion)
                        {
                            registros.Add(registro);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // In collection mode, rows added before a failing row stay in Registros.
                mensajesSistema.RegistrarMensaje(ex.Message);
                return false;
            }
        }
        
        /// <summary>
        /// Loads one address by IdAsociado and IdDireccion into the current record; Registros is
        /// untouched.
        /// </summary>
        public Boolean Consultar(DAConexion cnx)
        {
            return Consultar(cnx, false);    
        }

        /// <summary>
        /// Loads the asociado's addresses into Registros, or only the one with IdDireccion when
        /// that is not empty.
        /// </summary>
        public Boolean ConsultarColeccion(DAConexion cnx)
        {
            return Consultar(cnx, true);
        }
    }
}
