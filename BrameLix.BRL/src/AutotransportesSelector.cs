/*
 * Loads rows of c_AutoTransporte into Autotransportes objects: all of them, those matching permit
 * and key filters, or one Id_AutoTransporte. Every overload builds a query from SQLBase and hands
 * it to CargarLista, which copies the columns into each object's Registro. For each of the three
 * insurance id columns that holds a value, CargarLista loads that insurance through
 * AutotransporteSeguros.Consultar on the same connection and adds it to Registro.Seguros.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class AutotransportesSelector
    {
        private string SQLBase
        {
            get
            {
                String tmpSQL;

                tmpSQL = " select   t1.* from     c_AutoTransporte t1 with(nolock) ";
                return tmpSQL;
            }
        }

        private List<Autotransportes> CargarLista(DAConexion cnx, string cmdSQL)
        {
            Autotransportes Autotransportes;
            
            List<Autotransportes> tmpLista = new List<Autotransportes>();
            AutotransporteSeguros RespCivil;
            AutotransporteSeguros MedAmbiente;
            AutotransporteSeguros Carga;


            // The reader stays open while the Consultar calls below run their own queries on cnx.
            // It is disposed in finally even if reading a row throws.
            DbDataReader ListaDatos = cnx.CrearDbDataReader(cmdSQL);

            try
            {
                while (ListaDatos.Read())
                {
                    Autotransportes = new Autotransportes();
                    Autotransportes.Registro.IdAutotransporte = ListaDatos["Id_AutoTransporte"].ToString();
                    Autotransportes.Registro.PermisoSCT = ListaDatos["PermisoSCT"].ToString();
                    Autotransportes.Registro.NumeroPermisoSCT = ListaDatos["NumeroPermisoSCT"].ToString();
                    Autotransportes.Registro.Clave = ListaDatos["Clave"].ToString();
                    Autotransportes.Registro.IdSegRC = ListaDatos["idSegRC"].ToString();
                    Autotransportes.Registro.IdSegMA = ListaDatos["idSegMA"].ToString();
                    Autotransportes.Registro.IdSegCa = ListaDatos["idSegCa"].ToString();
                    Autotransportes.Registro.ConfiguracionVehicular = ListaDatos["ConfiguracionVehicular"].ToString();
                    Autotransportes.Registro.Placa= ListaDatos["Placa"].ToString();
                    Autotransportes.Registro.Año = ListaDatos["Anio"].ToString();
                    Autotransportes.Registro.Habilitado = ListaDatos["Habilitado"].ToString();
                    // A NULL column reads through ToString as an empty string, so only filled ids
                    // are loaded. The result of Consultar is not checked, so a seguro whose lookup
                    // fails is still added, with the error kept in its MensajesSistema. Seguros
                    // receives entries in the order RC, MA, Ca with missing ones skipped, so a
                    // position does not tell which type an entry is.
                    if (ListaDatos["idSegRC"].ToString() != "")
                    {
                        RespCivil = new AutotransporteSeguros();
                        RespCivil.IdSeguro = ListaDatos["idSegRC"].ToString();
                        RespCivil.Consultar(cnx);
                        Autotransportes.Registro.Seguros.Add(RespCivil);
                    }
                    if (ListaDatos["idSegMA"].ToString() != "")
                    {
                        MedAmbiente = new AutotransporteSeguros();
                        MedAmbiente.IdSeguro = ListaDatos["idSegMA"].ToString();
                        MedAmbiente.Consultar(cnx);
                        Autotransportes.Registro.Seguros.Add(MedAmbiente);
                    }
                    if (ListaDatos["idSegCa"].ToString() != "")
                    {
                        Carga = new AutotransporteSeguros();
                        Carga.IdSeguro = ListaDatos["idSegCa"].ToString();
                        Carga.Consultar(cnx);
                        Autotransportes.Registro.Seguros.Add(Carga);
                    }
                    tmpLista.Add(Autotransportes);
                }
            }
            finally
            {
                if (ListaDatos != null)
                {
                    ListaDatos.Dispose();
                }
            }
            return tmpLista;
        }
        public List<Autotransportes> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }
        public List<Autotransportes> ObtenerLista(DAConexion cnx, string permsct, string numpermsct, string clave)
        {
	        // where 1 = 1 lets each filter below be appended with a leading and, whether or not an
	        // earlier one was added. With all three arguments empty, every row is returned.
	        string cmdSQL = SQLBase + "where 1 = 1";

            if (permsct != "")
            {
                // Each filter is a substring match: permsct "ABC" adds PermisoSCT like "%ABC%" as
                // passed through CadenaParaSQL. An empty argument adds nothing.
                cmdSQL = cmdSQL + " and t1.PermisoSCT like " + DAUtileriasSQL.CadenaParaSQL("%" + permsct + "%");
            }
            if (numpermsct != "")
            {
                cmdSQL = cmdSQL + " and t1.NumeroPermisoSCT like " + DAUtileriasSQL.CadenaParaSQL("%" + numpermsct + "%");
            }
            if (clave != "")
            {
                cmdSQL = cmdSQL + " and t1.Clave like " + DAUtileriasSQL.CadenaParaSQL("%" + clave + "%");
            }
            return CargarLista(cnx, cmdSQL);
        }
        public List<Autotransportes> ObtenerLista(DAConexion cnx, string id_autotransporte)
        {
            // Filters on Id_AutoTransporte formatted by NumeroParaSQL and returns the matching
            // rows as a list.
            string cmdSQL = SQLBase + " where  t1.Id_AutoTransporte = " + DAUtileriasSQL.NumeroParaSQL(id_autotransporte);
            return CargarLista(cnx, cmdSQL);
        }
    }
}
