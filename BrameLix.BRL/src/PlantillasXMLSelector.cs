/*
 * Loads lists of XML templates, each joined to its XSD base to get the XSD description, and
 * returns them as PlantillaXML objects. Both ObtenerLista overloads run the shared select through
 * CargarLista; the second adds a filter by XSD base.
 */
namespace BrameLix.BRL
{
    using System;
    using BrameLix.DAL;
    using System.Data.Common;
    using System.Collections.Generic;

    public class PlantillasXMLSelector
    {
        /// <summary>
        /// Rebuilt on every read. The statement ends without a where clause so that callers can
        /// append one.
        /// </summary>
        private string SQLBase
        {
            get
            {
                string SQLBase;
                SQLBase = " select      t1.id_plantilla_xml,    " +
                          "             t1.descripcion as plantilla_xml,    " +
                          "             t1.id_plantilla_xsd_base,           " +
                          "             t2.descripcion as plantilla_xsd,    " +
                          "             t1.cadena_xml,                      " +
                          "             t1.id_usr,                          " +
                          "             t1.f_r,                             "+
                          "             t1.f_m                              "+
                          " from        plantillas_xml t1 with(nolock)  "   +
                          " inner join  plantillas_xsd_base t2  "           +
                          " on          t1.id_plantilla_xsd_base = t2.id_plantilla_xsd_base ";
                return SQLBase;
            }
        }

        private List<PlantillaXML> CargarLista(DAConexion cnx, string cmdSQL)
        {
            List<PlantillaXML> listaRegistros;
            PlantillaXML       plantillasXML;

            listaRegistros = new List<PlantillaXML>();
            
            // The using block disposes the reader even if a cast fails. Nothing here catches the
            // exception, so it reaches the caller.
            using(DbDataReader DR = cnx.CrearDbDataReader(cmdSQL))
            {
                while(DR.Read())
                {
                    plantillasXML = new PlantillaXML();
                    // Fields are set through the internal Registro, which gets past the read-only
                    // IdUsr, FR and FM properties; DescripcionXSD is filled only here.
                    plantillasXML.Registro.IdPlantillaXML = DR["id_plantilla_xml"].ToString();
                    plantillasXML.Registro.DescripcionXML = DR["plantilla_xml"].ToString();
                    plantillasXML.Registro.IdPlantilaXSDBase = DR["id_plantilla_xsd_base"].ToString();
                    plantillasXML.Registro.DescripcionXSD = DR["plantilla_xsd"].ToString();
                    plantillasXML.Registro.CadenaXML = DR["cadena_xml"].ToString();
                    plantillasXML.Registro.IdUsr = DR["id_usr"].ToString();
                    plantillasXML.Registro.FR = (DateTime)DR["f_r"];
                    plantillasXML.Registro.FM = (DateTime)DR["f_m"];
                    listaRegistros.Add(plantillasXML);                
                }
            }

            // An empty result yields an empty list, never null.
            return listaRegistros;
        }

        public List<PlantillaXML> ObtenerLista(DAConexion cnx)
        {
            return CargarLista(cnx, SQLBase);
        }

        public List<PlantillaXML> ObtenerLista(DAConexion cnx, string IdPlantillaXSDBase)
        {
            string cmdSQL;
            // Matches the XSD base given as the argument. The rows keep SQLBase's column aliases,
            // so CargarLista can read them.
            cmdSQL = SQLBase + 
                     " where  t1.id_plantilla_xsd_base = " + DAUtileriasSQL.CadenaParaSQL(IdPlantillaXSDBase);

            return CargarLista(cnx, cmdSQL);
        }
    }
}
