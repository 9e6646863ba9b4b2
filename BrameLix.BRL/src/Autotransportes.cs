using System;
using System.Collections.Generic;
using System.Data;

using BrameLix.DAL;

namespace BrameLix.BRL
{
    /// <summary>
    /// Manages transport vehicles in c_AutoTransporte together with up to three linked insurance
    /// policies: civil liability, environment and cargo.
    /// </summary>
    public class Autotransportes
    {
        private RegistroDatos                registro;
        private List<RegistroDatos>          registros;
        private DAMensajesSistema            mensajesSistema;
        private List<AutotransporteSeguros>  seguros;

        public Autotransportes()
        {
            registro = new RegistroDatos();
            registros = new List<RegistroDatos>();
            mensajesSistema = new DAMensajesSistema();
            seguros = new List<AutotransporteSeguros>();
        }
        public String IdAutotransporte
        {
            get { return registro.IdAutotransporte; }
            set { registro.IdAutotransporte = value; }
        }
        public String PermisoSCT
        {
            get { return registro.PermisoSCT; }
            set { registro.PermisoSCT = value; }
        }
        public String NumeroPermisoSCT
        {
            get { return registro.NumeroPermisoSCT; }
            set { registro.NumeroPermisoSCT = value; }
        }
        public String Clave
        {
            get { return registro.Clave; }
            set { registro.Clave = value; }
        }
        /// <summary>
        /// Reads and writes the current record's list, not the seguros field built in the
        /// constructor.
        /// </summary>
        public List<AutotransporteSeguros> Seguros
        {
            get { return registro.Seguros; }
            set { registro.Seguros = value; }
        }
        public String IdSegRC
        {
            get { return registro.IdSegRC; }
            set { registro.IdSegRC = value; }
        }
        public String IdSegMA
        {
            get { return registro.IdSegMA; }
            set { registro.IdSegMA = value; }
        }
        public String IdSegCa
        {
            get { return registro.IdSegCa; }
            set { registro.IdSegCa = value; }
        }
        public String ConfiguracionVehicular
        {
            get { return registro.ConfiguracionVehicular; }
            set { registro.ConfiguracionVehicular = value; }
        }
        public String Placa
        {
            get { return registro.Placa; }
            set { registro.Placa = value; }
        }
        public String Año
        {
            get { return registro.Año; }
            set { registro.Año = value; }
        }
        public String Habilitado
        {
            get { return registro.Habilitado; }
            set { registro.Habilitado = value; }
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
        /// Flat copy of one c_AutoTransporte row plus its loaded insurance objects.
        /// </summary>
        public class RegistroDatos
        {
            public String                      IdAutotransporte;
            public String                      PermisoSCT;
            public String                      NumeroPermisoSCT;
            public String                      Clave;
            public List<AutotransporteSeguros> Seguros;
            public String                      IdSegRC;
            public String                      IdSegMA;
            public String                      IdSegCa;
            public String                      ConfiguracionVehicular;
            public String                      Placa;
            public String                      Año;
            public String                      Habilitado;
            public RegistroDatos()
            {
                Seguros = new List<AutotransporteSeguros>();
                Inicializar();
            }
            /// <summary>
            /// Also empties Seguros, so a new vehicle does not carry the policies of the previous one.
            /// </summary>
            public void Inicializar()
            {
                this.Seguros.Clear();
                this.IdAutotransporte = "";
                this.PermisoSCT = "";
                this.NumeroPermisoSCT = "";
                this.Clave = "";
                this.IdSegRC = "";
                this.IdSegMA = "";
                this.IdSegCa = "";
                this.ConfiguracionVehicular = "";
                this.Placa = "";
                this.Año = "";
                this.Habilitado = "";
            }
        }
        /// <summary>
        /// Clears the current record, the loaded collection and the messages.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
            registros.Clear();
            mensajesSistema.Inicializar();
        }
        /// <summary>
        /// Clears earlier messages first, then returns true only when no check flagged an error.
        /// </summary>
        public Boolean Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
        {
            mensajesSistema.Inicializar();
            Boolean resultado = false;
            try
            {
                // IdAutotransporte must parse as an int; an empty string fails this check.
                int.Parse(IdAutotransporte);
            }
            catch
            {
                resultado = true;
                mensajesSistema.RegistrarMensaje("IdAutotransporte debe ser numérico");
            }

            if ((tipoAfectacionBD == TipoAfectacionBD.daInsert) || (tipoAfectacionBD == TipoAfectacionBD.daUpdate))
            {
                // The pair PermisoSCT plus NumeroPermisoSCT and the Clave are each checked against
                // the other rows in the table; on update the vehicle being changed is left out.
                string otros = (tipoAfectacionBD == TipoAfectacionBD.daUpdate && !resultado) ? " and Id_AutoTransporte <> " + DAUtileriasSQL.NumeroParaSQL(IdAutotransporte) : "";
                if (DAUtileriasSQL.ExisteRegistro(cnx, "c_AutoTransporte", "PermisoSCT = " + DAUtileriasSQL.CadenaParaSQL(PermisoSCT) + " and NumeroPermisoSCT = " + DAUtileriasSQL.CadenaParaSQL(NumeroPermisoSCT) + otros))
                {
                    resultado = true;
                    mensajesSistema.RegistrarMensaje("Ya se registró un Autotransporte con el Permiso SCT " + PermisoSCT + " y Numero Permiso SCT " + NumeroPermisoSCT);
                }
                if (DAUtileriasSQL.ExisteRegistro(cnx, "c_AutoTransporte", "Clave = " + DAUtileriasSQL.CadenaParaSQL(Clave) + otros))
                {
                    resultado = true;
                    mensajesSistema.RegistrarMensaje("Ya se registró un Autotransporte con la clave " + Clave + " y Numero Permiso SCT ");
                }
            }
            return !resultado;
        }
        /// <summary>
        /// Inserts the policies and the vehicle in one transaction when this call opens it.
        /// </summary>
        public Boolean Insertar(DAConexion cnx)
        {
            String   cmdSQL;
            Boolean  lTransaccion = false;
            String   idSegRC      = "";
            String   idSegMA      = "";
            String   idSegCar     = "";

            // A non-numeric or empty id is replaced by the next id from the table before
            // validation, so the numeric check in Validar then passes.
            try
            {
                int.Parse(IdAutotransporte);
            }
            catch
            {
                IdAutotransporte = DAUtileriasSQL.ObtenerSiguienteId(cnx, "Id_AutoTransporte", "c_AutoTransporte").ToString();
            }
            if (!Validar(cnx, TipoAfectacionBD.daInsert))
            {
                return false;
            }
            else
            {
                try
                {
                    lTransaccion = cnx.BeginTransaction();
                    // Policies are inserted first so their new ids can be written into the vehicle
                    // row; a failure throws so the outer catch rolls back.
                    foreach (AutotransporteSeguros registro in Seguros)
                    {
                        if (!registro.Insertar(cnx))
                        {
                            mensajesSistema.AdicionarMensajes(registro.MensajesSistema);
                            throw new Exception("No se pudo actualizar la informacion de las cuentas " + Environment.NewLine + registro.MensajesSistema.UltimoMensaje());
                        }
                        // Policies are matched by description text; if two share a type the later
                        // one's id wins.
                        if (registro.DescTipoSeguro == "RespCivil") idSegRC = registro.IdSeguro;
                        if (registro.DescTipoSeguro == "MedAmbiente") idSegMA = registro.IdSeguro;
                        if (registro.DescTipoSeguro == "Carga")
                            idSegCar = registro.IdSeguro;
                    }
                    try
                    {
                        cmdSQL = " insert into c_AutoTransporte " +
                                 "        (" +
                                 "            Id_AutoTransporte," +
                                 "            PermisoSCT," +
                                 "            NumeroPermisoSCT," +
                                 "            Clave," +
                                 "            idSegRC," +
                                 "            idSegMA," +
                                 "            idSegCa," +
                                 "            ConfiguracionVehicular, " +
                                 "            Placa, " +
                                 "            Anio, " +
                                 "            Habilitado) " +
                                 " values(" +
                                 DAUtileriasSQL.NumeroParaSQL(IdAutotransporte) + "," +
                                 "        " + DAUtileriasSQL.CadenaParaSQL(PermisoSCT) + "," +
                                 "        " + DAUtileriasSQL.CadenaParaSQL(NumeroPermisoSCT) + "," +
                                 "        " + DAUtileriasSQL.CadenaParaSQL(Clave) + ",";
                        // An empty policy id is written as SQL null.
                        if (idSegRC == "")
                        {
                            cmdSQL = cmdSQL + " null, ";
                        }
                        else
                        {
                            cmdSQL = cmdSQL + DAUtileriasSQL.NumeroParaSQL(idSegRC) + ", ";
                        }
                        if (idSegMA == "")
                        {
                            cmdSQL = cmdSQL + " null, ";
                        }
                        else
                        {
                            cmdSQL = cmdSQL + DAUtileriasSQL.NumeroParaSQL(idSegMA) + ", ";
                        }
                        if (idSegCar == "")
                        {
                            cmdSQL = cmdSQL + " null, ";
                        }
                        else
                        {
                            cmdSQL = cmdSQL + DAUtileriasSQL.NumeroParaSQL(idSegCar) + ", ";
                        }
                        cmdSQL = cmdSQL + "        " + DAUtileriasSQL.CadenaParaSQL(ConfiguracionVehicular) + ",";
                        cmdSQL = cmdSQL + "        " + DAUtileriasSQL.CadenaParaSQL(Placa) + ",";
                        // The Año property maps to the Anio column.
                        cmdSQL = cmdSQL + "        " + DAUtileriasSQL.CadenaParaSQL(Año) + ",";
                        cmdSQL = cmdSQL + "        " + DAUtileriasSQL.CadenaParaSQL(Habilitado) + ")";
                        cnx.ExecuteNonQuery(cmdSQL);
                    }
                    catch (Exception excep)
                    {
                        if (lTransaccion)
                        {
                            cnx.RollbackTransaction();
                        }
                        mensajesSistema.RegistrarMensaje(excep.Message);
                        return false;
                    }
                    if (lTransaccion)
                    {
                        cnx.CommitTransaction();
                    }
                    return true;
                }
                catch (Exception excep)
                {
                    if (lTransaccion)
                    {
                        cnx.RollbackTransaction();
                    }
                    mensajesSistema.RegistrarMensaje(excep.Message);
                    return false;
                }
            }
        }
        public Boolean Modificar(DAConexion cnx)
        {
            String   cmdSQL;
            Boolean  lTransaccion = false;

            if (!Validar(cnx, TipoAfectacionBD.daUpdate))
            {
                return false;
            }
            else
            {
                try
                {
                    lTransaccion = cnx.BeginTransaction();
                    // Each policy is modified when it already exists, otherwise inserted and its
                    // new id stored in the matching IdSeg property.
                    foreach (AutotransporteSeguros registro in Seguros)
                    {
                        if (!registro.Consultar(cnx))
                        {
                            if (registro.Insertar(cnx))
                            {
                                if (registro.IdTipoSeguro == AutotransporteSeguros.TipoSeguro.RespCivil)
                                {
                                    IdSegRC = registro.IdSeguro;
                                }
                                else if (registro.IdTipoSeguro == AutotransporteSeguros.TipoSeguro.MedAmbiente)
                                {
                                    IdSegMA = registro.IdSeguro;
                                }
                                else if (registro.IdTipoSeguro == AutotransporteSeguros.TipoSeguro.Carga)
                                {
                                    IdSegCa = registro.IdSeguro;
                                }
                            }
                            else
                            {
                                mensajesSistema.AdicionarMensajes(registro.MensajesSistema);
                                throw new Exception("No se pudo actualizar la información del Seguro: " + registro.MensajesSistema.UltimoMensaje());
                            }
                        }
                        else
                        {
                            if (!registro.Modificar(cnx))
                            {
                                mensajesSistema.AdicionarMensajes(registro.MensajesSistema);
                                throw new Exception("No se pudo actualizar la información del Seguro: " + registro.MensajesSistema.UltimoMensaje());
                            }
                        }
                    }
                    cmdSQL = " update   c_AutoTransporte " +
                             " set " +
                             "          PermisoSCT              = " + DAUtileriasSQL.CadenaParaSQL(PermisoSCT) + "," +
                             "          NumeroPermisoSCT        = " + DAUtileriasSQL.CadenaParaSQL(NumeroPermisoSCT) + "," +
                             "          Clave                   = " + DAUtileriasSQL.CadenaParaSQL(Clave) + ",";
                    // An empty policy id leaves the column as it is instead of clearing it.
                    if (IdSegRC != "")
                    {
                        cmdSQL = cmdSQL + "          idSegRC                 = " + DAUtileriasSQL.CadenaParaSQL(IdSegRC) + ",";
                    }
                    if (IdSegMA != "")
                    {
                        cmdSQL = cmdSQL + "          idSegMA                 = " + DAUtileriasSQL.CadenaParaSQL(IdSegMA) + ",";
                    }
                    if (IdSegCa != "")
                    {
                        cmdSQL = cmdSQL + "          idSegCa                 = " + DAUtileriasSQL.CadenaParaSQL(IdSegCa) + ",";
                    }
                    cmdSQL = cmdSQL + "          ConfiguracionVehicular  = " + DAUtileriasSQL.CadenaParaSQL(ConfiguracionVehicular) + "," +
                                      "          Placa                   = " + DAUtileriasSQL.CadenaParaSQL(Placa) + "," +
                                      "          Anio                    = " + DAUtileriasSQL.CadenaParaSQL(Año) + "," +
                                      "          Habilitado              = " + DAUtileriasSQL.CadenaParaSQL(Habilitado) + 
                                      " where    Id_AutoTransporte       = " + DAUtileriasSQL.NumeroParaSQL(IdAutotransporte);
                    cnx.ExecuteNonQuery(cmdSQL);
                    if (lTransaccion)
                    {
                        cnx.CommitTransaction();
                    }
                    return true;
                }
                catch (Exception excep)
                {
                    if (lTransaccion)
                    {
                        cnx.RollbackTransaction();
                    }
                    mensajesSistema.RegistrarMensaje(excep.Message);
                    return false;
                }
            }
        }
        /// <summary>
        /// Deletes the vehicle row first, then each linked policy whose id is not empty, reusing
        /// one AutotransporteSeguros instance.
        /// </summary>
        public Boolean Borrar(DAConexion cnx)
        {
            String               cmdSQL;
            Boolean              lTransaccion = false;
            AutotransporteSeguros datosSeg;
            datosSeg = new AutotransporteSeguros();

            if(!Validar(cnx, TipoAfectacionBD.daDelete))
            {
                return false;
            }
            else
            {
                try
                {
                    lTransaccion = cnx.BeginTransaction();
                    cmdSQL = " delete from   c_AutoTransporte " +
                             " where  Id_AutoTransporte = " + IdAutotransporte;
                    cnx.ExecuteNonQuery(cmdSQL);
                    if (IdSegRC != "")
                    {
                        datosSeg.IdSeguro = IdSegRC;
                        if (!datosSeg.Borrar(cnx))
                        {
                            throw new Exception("No se pudo borrar la información del Seguro: " + datosSeg.MensajesSistema.UltimoMensaje());
                        }
                    }
                    if (IdSegMA != "")
                    {
                        datosSeg.IdSeguro = IdSegMA;
                        if (!datosSeg.Borrar(cnx))
                        {
                            throw new Exception("No se pudo borrar la información del Seguro: " + datosSeg.MensajesSistema.UltimoMensaje());
                        }
                    }
                    if (IdSegCa != "")
                    {
                        datosSeg.IdSeguro = IdSegCa;
                        if (!datosSeg.Borrar(cnx))
                        {
                            throw new Exception("No se pudo borrar la información del Seguro: " + datosSeg.MensajesSistema.UltimoMensaje());
                        }
                    }
                    if (lTransaccion)
                    {
                        cnx.CommitTransaction();
                    }
                    return true;
                }
                catch (Exception excep)
                {
                    if (lTransaccion)
                    {
                        cnx.RollbackTransaction();
                    }
                    mensajesSistema.RegistrarMensaje(excep.Message);
                    return false;
                }
            }
        }
        /// <summary>
        /// Loads one vehicle by id, or when consultarColeccion is true a filtered or full list; no
        /// matching rows counts as a failure.
        /// </summary>
        private Boolean Consultar(DAConexion cnx, Boolean consultarColeccion, String permiso, String numpermiso)
        {
            String    cmdSQL;
            DataTable datosCargados;

            mensajesSistema.Inicializar();
            try
            {
                cmdSQL = " select   t1.* from     c_AutoTransporte t1 with(nolock) ";
                // In single mode the id is always used in the where clause; in collection mode
                // only when it is not empty.
                if (!consultarColeccion)
                {
                    cmdSQL = cmdSQL + " where    Id_AutoTransporte = " + DAUtileriasSQL.NumeroParaSQL(IdAutotransporte);
                }
                else if(IdAutotransporte != String.Empty)
                {
                    cmdSQL = cmdSQL + " where    id_Autotransporte = " + DAUtileriasSQL.NumeroParaSQL(IdAutotransporte);
                }
                // filtros en caso de ser elegidos
                if(permiso != String.Empty)
                {
                    cmdSQL = cmdSQL + (cmdSQL.Contains(" where ") ? " and " : " where ") + "t1.PermisoSCT = " + DAUtileriasSQL.CadenaParaSQL(permiso);
                }
                if(numpermiso != String.Empty)
                {
                    cmdSQL = cmdSQL + (cmdSQL.Contains(" where ") ? " and " : " where ") + "t1.NumeroPermisoSCT = " + DAUtileriasSQL.CadenaParaSQL(numpermiso);
                }
                // Ordering by id then permit keeps the collection in a stable order.
                cmdSQL += " order by id_Autotransporte, PermisoSCT , NumeroPermisoSCT";
                datosCargados = cnx.CrearDataTable(cmdSQL);
                if (datosCargados.Rows.Count == 0)
                {
                    throw new Exception("No se encontraron registros para el IdAutotransporte " + IdAutotransporte);
                }
                // Only collection mode clears earlier results; single mode appends to Registros.
                if (consultarColeccion) 
                {
                    registros.Clear();
                }
                foreach (DataRow registro in datosCargados.Rows)
                {
                    this.registro = new RegistroDatos();
                    this.registro.IdAutotransporte = registro["id_Autotransporte"].ToString();
                    this.registro.PermisoSCT = registro["PermisoSCT"].ToString();
                    this.registro.NumeroPermisoSCT = registro["NumeroPermisoSCT"].ToString();
                    this.registro.Clave = registro["Clave"].ToString();
                    this.registro.IdSegRC = registro["idSegRC"].ToString();
                    this.registro.IdSegMA = registro["idSegMA"].ToString();
                    this.registro.IdSegCa = registro["idSegCa"].ToString();
                    this.registro.ConfiguracionVehicular = registro["ConfiguracionVehicular"].ToString();
                    this.registro.Placa = registro["Placa"].ToString();
                    this.registro.Año = registro["Anio"].ToString();
                    this.registro.Habilitado = registro["Habilitado"].ToString();

                    // IdSegRC reads this.registro, just filled from the row, so each row loads its
                    // own policies; a policy that cannot be read is skipped.
                    if (IdSegRC != "")
                    {
                        AutotransporteSeguros datosSeg = new AutotransporteSeguros();
                        datosSeg.IdSeguro = IdSegRC;
                        if (datosSeg.Consultar(cnx))
                        {
                            this.registro.Seguros.Add(datosSeg);
                        }
                    }
                    if (IdSegMA != "")
                    {
                        AutotransporteSeguros datosSeg = new AutotransporteSeguros();
                        datosSeg.IdSeguro = IdSegMA;
                        if (datosSeg.Consultar(cnx))
                        {
                            this.registro.Seguros.Add(datosSeg);
                        }
                    }
                    if (IdSegCa != "")
                    {
                        AutotransporteSeguros datosSeg = new AutotransporteSeguros();
                        datosSeg.IdSeguro = IdSegCa;
                        if (datosSeg.Consultar(cnx))
                        {
                            this.registro.Seguros.Add(datosSeg);
                        }
                    }
                    registros.Add(this.registro);
                }
                return true;
            }
            catch (Exception excep)
            {
                mensajesSistema.RegistrarMensaje(excep.Message);
                return false;
            }
        }
        /// <summary>
        /// Loads the vehicle whose id is IdAutotransporte.
        /// </summary>
        public Boolean Consultar(DAConexion cnx)
        {
            return Consultar(cnx, false,"","");
        }
        /// <summary>
        /// Loads all vehicles, or only the one with IdAutotransporte when it is not empty.
        /// </summary>
        public Boolean ConsultarColeccion(DAConexion cnx)
        {
            return Consultar(cnx, true, "", "");
        }
        /// <summary>
        /// Loads vehicles filtered by permit type and permit number; an empty value skips that
        /// filter.
        /// </summary>
        public Boolean ConsultarPorPermYNum(DAConexion cnx, String permiso, String numpermiso)
        {
            return Consultar(cnx, true, permiso, numpermiso);
        }
    }
}
