/*
 * Reads rows of c_TipoFigura into lists of Figuras objects. Each ObtenerLista overload builds a
 * select from SQLBase plus optional filters and passes it to CargarLista. CargarLista runs the
 * query on the given DAConexion and copies each row into the Registro of a new Figuras. No
 * exceptions are caught here, so database or parsing failures reach the caller.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrameLix.DAL;
using static BrameLix.BRL.Figuras;

namespace BrameLix.BRL
{
    /// <summary>
    /// Selector de listas de figuras.
    /// </summary>
    public class FigurasSelector
    {
        #region Métodos
        private string SQLBase
        {
            get
            {
                string cmdSQL;
                cmdSQL = " select   t1.* from     c_TipoFigura t1 with(nolock) ";
                return cmdSQL;
            }
        }

        /// <summary>
        /// Produces one Figuras per row, in result order, and an empty result gives an empty list.
        /// Registro.DescTipoFigura is left empty, while the Figuras.DescTipoFigura property still
        /// derives the name from the type. The DataTable is disposed once mapping ends.
        /// </summary>
        private List<Figuras> CargarLista(DAConexion cnx, string cmdSQL)
        {
            Figuras reg;
            List<Figuras> lista = new List<Figuras>();
            using (DataTable tbl = cnx.CrearDataTable(cmdSQL))
            {
                foreach (DataRow row in tbl.Rows)
                {
                    reg = new Figuras();
                    reg.Registro.IdFigura = row["id_TFigura"].ToString();
                    // A NULL or non-numeric TipoFigura makes int.Parse throw, which ends the whole
                    // load.
                    reg.Registro.IdTipoFigura = (TipoFigura)int.Parse(row["TipoFigura"].ToString());
                    reg.Registro.Clave = row["Clave"].ToString();
                    reg.Registro.Nombre = row["Nombre"].ToString();
                    reg.Registro.RFC = row["RFC"].ToString();
                    reg.Registro.NumeroLicencia = row["NumerodeLicencia"].ToString();
                    reg.Registro.NumRegIdTrib = row["IdTributario"].ToString();
                    reg.Registro.ResidenciaFiscal = row["ResidenciaFiscal"].ToString();
                    reg.Registro.Calle = row["Calle"].ToString();
                    reg.Registro.NumeroExterior = row["NumeroExterior"].ToString();
                    reg.Registro.NumeroInterior = row["NumeroInterior"].ToString();
                    reg.Registro.Colonia = row["Colonia"].ToString();
                    reg.Registro.Localidad = row["Localidad"].ToString();
                    reg.Registro.Referencia = row["Referencia"].ToString();
                    reg.Registro.Municipio = row["Municipio"].ToString();
                    reg.Registro.Estado = row["Estado"].ToString();
                    reg.Registro.Pais = row["Pais"].ToString();
                    reg.Registro.CodigoPostal = row["CodigoPostal"].ToString();
                    lista.Add(reg);
                }
            }
            return lista;
        }
        /// <summary>
        /// No filter, so every row of the table is returned.
        /// </summary>
        public List<Figuras> ObtenerLista(DAConexion cnx)
        {
            string cmdSQL = SQLBase;
            return CargarLista(cnx, cmdSQL);
        }
        public List<Figuras> ObtenerLista(DAConexion cnx, string idFigura)
        {
            // "where 1 = 1" lets each optional filter start with "and". An empty idFigura adds no
            // filter and returns every row.
            string cmdSQL = SQLBase + " where  1 = 1 ";
            if (idFigura != string.Empty)
            {
                cmdSQL = cmdSQL + " and t1.id_TFigura = " + DAUtileriasSQL.NumeroParaSQL(idFigura);
            }
            return CargarLista(cnx, cmdSQL);
        }
        public List<Figuras> ObtenerLista(DAConexion cnx, string razonSocial, string rfc, string clave)
        {
            string cmdSQL = SQLBase + " where  1 = 1 ";
            if (razonSocial != string.Empty)
            {
                // Each non-empty argument adds a substring match joined with "and": an rfc of
                // "ABC" becomes the pattern "%ABC%". With all three empty, every row is returned.
                cmdSQL = cmdSQL + " and t1.nombre like " + DAUtileriasSQL.CadenaParaSQL("%"+razonSocial+"%");
            }
            if (rfc != string.Empty)
            {
                cmdSQL = cmdSQL + " and t1.rfc like " + DAUtileriasSQL.CadenaParaSQL("%" + rfc + "%");
            }
            if (clave != string.Empty)
            {
                cmdSQL = cmdSQL + " and t1.clave like " + DAUtileriasSQL.CadenaParaSQL("%" + clave + "%");
            }


            return CargarLista(cnx, cmdSQL);
        }
        public List<Figuras> ObtenerLista(DAConexion cnx, TipoFigura tipoFigura)
        {
            // The enum is written as its number, so Propietario gives "where t1.TipoFigura = 2".
            string cmdSQL = SQLBase + " where t1.TipoFigura = " + ((int)tipoFigura).ToString();
            return CargarLista(cnx, cmdSQL);
        }
        #endregion
    }
}
