/*
 * Reads remisiones from the database into Remisiones objects, together with their company, branch
 * and currency descriptions and their related documents. Both ObtenerLista overloads start from
 * the SQLBase query; the filtered one appends one condition per supplied filter plus access rules
 * for non-administrators, and both hand the final SQL to CargarLista. CargarLista walks the reader
 * row by row, copies the columns into each object's Registro, then makes further lookups on the
 * same connection for the linked entrega, CFD documents and conceptos, and optionally for emisor,
 * receptor and impuestos.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using DAL = BrameLix.DAL;

namespace BrameLix.BRL
{
    public class RemisionesSelector
    {
        /// <summary>
        /// companias and monedas are inner joins, so a remision without a matching company or
        /// currency is not returned, while sucursales is a left join, so a remision with no branch
        /// still appears with desc_sucursal null. The closing 1 = 1 lets every filter be appended
        /// as " and ..." without tracking whether a condition already exists.
        /// </summary>
        private string SQLBase
        {
            get
            {
                string cmdSQL =
                    " select " +
                    "       t1.*, " +
                    "       t2.razon_social as desc_compania, " +
                    "       t3.nombre as desc_sucursal, " +
                    "       t4.descripcion as desc_moneda " +
                    " from " +
                    "       remisiones t1 with(nolock) " +
                    " join " +
                    "       companias t2 on t1.id_compania = t2.id_compania " +
                    " left join " +
                    "   sucursales t3 on t3.id_compania = t1.id_compania and t3.id_sucursal = t1.id_sucursal " +
                    " join " +
                    "       monedas t4 on t4.id_moneda = t1.id_moneda " +
                    " where " +
                    "        1 = 1 ";

                return cmdSQL;
            }
        }

        /// <summary>
        /// Builds one Remisiones per reader row in the order the query returns them, and returns an
        /// empty list when there are no rows. Each row costs five more lookup calls, for Entrega,
        /// CFDOriginal, CFD, NotaCredito and the conceptos list, plus up to three more when the
        /// cargar flags are set, so N rows make between 5N and 8N further calls.
        /// </summary>
        private List<Remisiones> CargarLista(
                        DAL.DAConexion cnx,
                        bool cargarEmisor,
                        bool cargarReceptor,
                        bool cargarImpuestos,
                        string cmdSQL
                        )
        {
            Remisiones oRemision = null;

            List<Remisiones> lista = new List<Remisiones>();

            // The using block disposes the reader when the loop ends or when an exception escapes;
            // exceptions are not caught here and reach the caller.
            using (DbDataReader dr = cnx.CrearDbDataReader(cmdSQL))
            {
                while (dr.Read())
                {
                    oRemision = new Remisiones();

                    oRemision.Registro.IdRemision = dr["id_remision"].ToString();
                    oRemision.Registro.IdCFDOriginal = dr["id_cfd_original"].ToString();
                    oRemision.Registro.IdSucursal = dr["id_sucursal"].ToString();
                    oRemision.Registro.IdAsociado = dr["id_asociado"].ToString();
                    oRemision.Registro.IdMoneda = dr["id_moneda"].ToString();
                    oRemision.Registro.EstaFacturado = dr["esta_facturado"].ToString();
                    oRemision.Registro.GeneroNotaCredito = dr["genero_nota_credito"].ToString();
                    oRemision.Registro.MetodoDePago = dr["metodo_de_pago"].ToString();
                    oRemision.Registro.FormaDePago = dr["forma_de_pago"].ToString();
                    oRemision.Registro.CondicionesDePago = dr["condiciones_de_pago"].ToString();
                    oRemision.Registro.NumeroCuenta = dr["numero_cuenta"].ToString();
                    oRemision.Registro.idEstatus = dr["estatus"].ToString();
                    oRemision.Registro.EstaCancelado = dr["esta_cancelado"].ToString();
                    oRemision.Registro.IdCFD = dr["id_cfd"].ToString();
                    oRemision.Registro.IdNotaCredito = dr["id_nota_credito"].ToString();
                    oRemision.Registro.MotivoDescuento = dr["motivo_descuento"].ToString();
                    oRemision.Registro.Comentarios = dr["comentarios"].ToString();
                    oRemision.Registro.SubTotal = dr["sub_total"].ToString();
                    oRemision.Registro.Descuento = dr["descuento"].ToString();
                    oRemision.Registro.Total = dr["total"].ToString();
                    oRemision.Registro.Folio = dr["folio"].ToString();
                    oRemision.Registro.ClaveUnica = dr["clave_unica"].ToString();
                    oRemision.Registro.DescCompania = dr["desc_compania"].ToString();
                    oRemision.Registro.DescMoneda = dr["desc_moneda"].ToString();
                    oRemision.Registro.DescSucursal = dr["desc_sucursal"].ToString();
                    // Nullable dates map DBNull to null; fecha_remision, f_r and f_m are cast
                    // directly, so a null in any of them throws InvalidCastException.
                    oRemision.Registro.FechaCancelacion = dr["fecha_cancelacion"] == DBNull.Value ? (DateTime?)null : (DateTime)dr["fecha_cancelacion"];
                    oRemision.Registro.MotivoCancelacion = dr["motivo_cancelacion"].ToString();
                    oRemision.Registro.FechaRemision = (DateTime)dr["fecha_remision"];
                    oRemision.Registro.FechaFacturacion = dr["fecha_facturacion"] == DBNull.Value ? (DateTime?)null : (DateTime)dr["fecha_facturacion"];
                    oRemision.Registro.IdUsr = dr["id_usr"].ToString();
                    oRemision.Registro.FR = (DateTime)dr["f_r"];
                    oRemision.Registro.FM = (DateTime)dr["f_m"];

                    // The child objects get the remision key before their Consultar calls; Entrega
                    // and the three CFD objects are loaded for every row, the CFD ones keyed by
                    // the id_cfd_original, id_cfd and id_nota_credito values read above.
                    oRemision.Registro.Emisor.IdRemision = oRemision.Registro.IdRemision;
                    oRemision.Registro.Receptor.IdRemision = oRemision.Registro.IdRemision;
                    oRemision.Registro.Impuestos.IdRemision = oRemision.Registro.IdRemision;
                    oRemision.Registro.Entrega.IdRemision = oRemision.Registro.IdRemision;
                    oRemision.Registro.Entrega.Consultar(cnx);
                    oRemision.Registro.CFDOriginal.IdCFD = oRemision.Registro.IdCFDOriginal;
                    oRemision.Registro.CFDOriginal.Consultar(cnx);
                    oRemision.Registro.CFD.IdCFD = oRemision.Registro.IdCFD;
                    oRemision.Registro.CFD.Consultar(cnx);
                    oRemision.Registro.NotaCredito.IdCFD = oRemision.Registro.IdNotaCredito;
                    oRemision.Registro.NotaCredito.Consultar(cnx);

                    // Emisor, Receptor and Impuestos are queried only when requested; otherwise
                    // only their IdRemision is set here.
                    if (cargarEmisor) oRemision.Registro.Emisor.Consultar(cnx);
                    if (cargarReceptor) oRemision.Registro.Receptor.Consultar(cnx);
                    if (cargarImpuestos) oRemision.Registro.Impuestos.Consultar(cnx);

                    oRemision.Registro.Conceptos = new RemisionesConceptosSelector().ObtenerLista(cnx, oRemision.Registro.IdRemision);

                    lista.Add(oRemision);
                }
            }
            return lista;
        }

        /// <summary>
        /// Returns every remision the base joins produce, with no company, branch or user
        /// restriction.
        /// </summary>
        public List<Remisiones> ObtenerLista(DAL.DAConexion cnx, bool cargarEmisor, bool cargarReceptor, bool cargarImpuestos)
        {
            List<Remisiones> lista = new List<Remisiones>();
            lista = CargarLista(cnx, cargarEmisor, cargarReceptor, cargarImpuestos, this.SQLBase);
            return lista;
        }

        /// <summary>
        /// Adds a filter for each argument that carries a value and, for non-administrators, limits
        /// results to the companies and branches assigned to idUsuario.
        /// </summary>
        public List<Remisiones> ObtenerLista(DAL.DAConexion cnx, bool cargarEmisor, bool cargarReceptor, bool cargarImpuestos,
                string idCompania, string idSucursal, string idAsociado, string folioDesde, string folioHasta, int estatus, DateTime? fechaDesde, DateTime? fechaHasta,
                string idUsuario)
        {
            // Se prepara consulta sql

            string cmdSQL = this.SQLBase;

            // Looked up once and reused by both access filters below.
            bool esAdministrador = Seguridad.EsUsuarioAdministrador(cnx, idUsuario);

            try
            {
                // int.Parse only decides whether the filter applies: a value that is not a whole
                // number, such as "", "ABC" or null, skips the company filter, while "12" appends
                // " and t1.id_compania = 12" using the original string; the branch and asociado
                // filters below follow the same rule.
                int.Parse(idCompania);
                cmdSQL = cmdSQL + " and t1.id_compania = " + idCompania;
            }
            catch
            {

            }

            // Validar que el usuario tenga acceso a las compañías
            if (!esAdministrador)
            {
                // Non-administrators only see remisiones of companies listed for them in
                // usuarios_companias, even when no company filter was given.
                cmdSQL = cmdSQL + " and t1.id_compania in (select id_compania from usuarios_companias where id_usuario = " + BrameLix.DAL.DAUtileriasSQL.NumeroParaSQL(idUsuario) + ")";
            }

            try
            {
                int.Parse(idSucursal);
                cmdSQL = cmdSQL + " and t1.id_sucursal = " + idSucursal;
            }
            catch
            {

            }

            {
                // Validar que el usuario tenga acceso a la sucursal
                if (!esAdministrador)
                {
                    // A non-administrator passes this rule when usuarios_sucursales grants the
                    // remision's company and branch, or when the remision has no branch and the
                    // user has its company; a remision with a branch the user was not granted
                    // stays hidden even if the company is granted.
                    cmdSQL = cmdSQL + " and (exists (select  1 " +
                                                   "  from    usuarios_sucursales tx " +
                                                   "  where   tx.id_usuario = " + BrameLix.DAL.DAUtileriasSQL.NumeroParaSQL(idUsuario) + " and " +
                                                   "          tx.id_compania = t1.id_compania and " +
                                                   "          tx.id_sucursal = t1.id_sucursal) " +
                                        "      or " +
                            "      exists (select  1 " +
                            "              from    usuarios_companias ty " +
                            "              where   ty.id_usuario = " + BrameLix.DAL.DAUtileriasSQL.NumeroParaSQL(idUsuario) + " and " +
                            "                      ty.id_compania = t1.id_compania and " +
                            "                      t1.id_sucursal is null))";
                }
            }

            try
            {
                int.Parse(idAsociado);
                cmdSQL = cmdSQL + " and t1.id_asociado = " + idAsociado;
            }
            catch
            {

            }

            if (fechaDesde != null)
            {
                cmdSQL = cmdSQL + " and t1.fecha_remision >= " + BrameLix.DAL.DAUtileriasSQL.FechaParaSQL((DateTime)fechaDesde);
            }

            if (fechaHasta != null)
            {
                // fechaHasta is moved one day forward and compared with <, so the whole final day
                // is included: a range ending on day D keeps everything before the start of day
                // D+1, while the lower bound above is inclusive.
                cmdSQL = cmdSQL + " and t1.fecha_remision < " + BrameLix.DAL.DAUtileriasSQL.FechaParaSQL(((DateTime)fechaHasta).AddDays(1));
            }

            // -1 means no status filter; any other value, including 0, is matched exactly.
            if (estatus != -1)
            {
                cmdSQL = cmdSQL + " and t1.estatus = " + BrameLix.DAL.DAUtileriasSQL.NumeroParaSQL(estatus.ToString());
            }

            // Folio bounds are inclusive, each applies only when its string is not empty, and both
            // are written as quoted strings through CadenaParaSQL.
            if (folioDesde != string.Empty)
            {
                cmdSQL = cmdSQL + " and t1.folio >= " + BrameLix.DAL.DAUtileriasSQL.CadenaParaSQL(folioDesde);
            }

            if (folioHasta != string.Empty)
            {
                cmdSQL = cmdSQL + " and t1.folio <= " + BrameLix.DAL.DAUtileriasSQL.CadenaParaSQL(folioHasta);
            }

            // The finished SQL goes through the same loader as the unfiltered overload.
            return CargarLista(cnx, cargarEmisor, cargarReceptor, cargarImpuestos, cmdSQL);

        }

    }
}
