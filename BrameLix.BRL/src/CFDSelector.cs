/*
 * Loads CFD records from the database into lists of CFD objects by building a SQL text for each
 * call and reading it row by row. Four private properties hold base SELECT statements over the cfd
 * table, joined with company, branch, associate and currency tables, and each is narrowed to one
 * kind of CFD. The public ObtenerLista overloads and ObtenerListaUUIDRel pick a base by
 * TipoAfectacion, append conditions taken from their arguments and pass the text to CargarLista.
 * CargarLista maps each row into a new CFD. It then loads the delivery data, the optional parts
 * the boolean flags ask for and the concept lines, all on the same connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    /// <summary>
    /// Holds no fields, so every list is built only from the connection and arguments of each call,
    /// and one instance can serve repeated calls.
    /// </summary>
    public class CFDSelector
    {
        /// <summary>
        /// Chooses the base query and the extra filters in the ObtenerLista overloads. Exportacion
        /// has no base query of its own. The overloads that handle it use SQLBase with their own
        /// tipo_cfd filter, and the overload without an id or filters sends it to the default
        /// branch, which also uses SQLBase.
        /// </summary>
        public enum TipoAfectacion
        {
            Pagos = 1,
            Importacion = 2,
            Timbrar = 3,
            Base = 4,
            Exportacion = 5
        }

        /// <summary>
        /// Widest base query. Besides the cfd row and the company, branch and associate names, it
        /// adds the stamp uuid, the currency description, five cadena columns from cfd_datos_extra,
        /// the payment total and the payment form description. Branch and stamp use left joins, so
        /// a CFD without them still appears with nulls, but the inner join to cfd_datos_extra drops
        /// any CFD with no row there. The text ends inside the c_Moneda join with "and 1 = 1 ", so
        /// callers can add a where clause or more "and" conditions; on an inner join, conditions in
        /// the on clause filter rows like a where.
        /// </summary>
        private String SQLBase
        {
            get
            {
                // MontoPago sums cfd_pagos.monto over rows whose id_cfd_generado is this CFD, but
                // only when its tipo_de_comprobante is 'P'; otherwise the subquery sums nothing
                // and isnull turns that into 0. For example, a 'P' CFD with payments of 100 and 50
                // gets 150, and an 'I' CFD gets 0. The cfd table is read with the SQL Server
                // NOLOCK hint, so uncommitted changes from other transactions can be returned.
                String cadena
                    = " select " +
                      "       t1.*, " +
                      "       t2.razon_social as desc_compania, " +
                      "       t3.nombre as desc_sucursal, " +
                      "       t4.razon_social as desc_asociado,  " +
                      "       t5.uuid as uuid,  " +
                      "       t6.descripcion as desc_moneda,  " +
                      "       t7.cadena1, t7.cadena2, t7.cadena3, t7.cadena4, t7.cadena5,  " +
                      "       isnull ((select sum(monto) from cfd_pagos where id_cfd_generado = t1.id_cfd and t1.tipo_de_comprobante = 'P'), 0) as MontoPago, " +
                      "       (select descripcion from c_formapago where id_formapago = t1.forma_de_pago) as FormaPago, " +
                      "       t9.id_moneda " +
                      " from         cfd t1 with(nolock) " +
                      " join         companias t2 on t1.id_compania = t2.id_compania " +
                      " left join    sucursales t3 on t3.id_compania = t1.id_compania and t3.id_sucursal = t1.id_sucursal " +
                      " join         asociados t4 on t1.id_asociado = t4.id_asociado " +
                      " left join    cfd_datos_timbre t5 on t1.id_cfd = t5.id_cfd " +
                      " join         monedas t6 on t6.id_moneda = t1.id_moneda " +
                      " inner join   cfd_datos_extra t7 on t1.id_cfd = t7.id_cfd " +
                      " join         c_Moneda t9 on t1.id_moneda = t9.ID  and  " +
                      " 1 = 1 ";

                return cadena;
            }
        }

        /// <summary>
        /// Carries only the cfd row plus the company, branch and associate names. The condition
        /// t1.tipo_cfd = 3 sits in the on clause of the inner join to c_Moneda, so it limits rows
        /// to tipo_cfd 3 before any caller adds a where clause. It selects neither desc_moneda,
        /// FormaPago, the cadena columns nor MontoPago, so CargarLista leaves those fields empty
        /// for its rows.
        /// </summary>
        private String SQLBasePagos
        {
            get
            {
                String cadena
                    = " select " +
                      "       t1.*, " +
                      "       t2.razon_social as desc_compania, " +
                      "       t3.nombre as desc_sucursal, " +
                      "       t4.razon_social as desc_asociado  " +
                      " from         cfd t1 with(nolock) " +
                      " join         companias t2 on t1.id_compania = t2.id_compania " +
                      " left join    sucursales t3 on t3.id_compania = t1.id_compania and t3.id_sucursal = t1.id_sucursal " +
                      " join         asociados t4 on t1.id_asociado = t4.id_asociado " +
                      " join         c_Moneda t9 on t1.id_moneda = t9.ID  and  " +
                 "  t1.tipo_cfd = 3";

                return cadena;
            }
        }

        /// <summary>
        /// Same columns as SQLBasePagos, but the c_Moneda join carries t1.tipo_cfd = 2, so only
        /// that type is returned. The same optional fields come back empty in CargarLista.
        /// </summary>
        private String SQLBaseImportacion
        {
            get
            {
                String cadena
                    = " select " +
                      "       t1.*, " +
                      "       t2.razon_social as desc_compania, " +
                      "       t3.nombre as desc_sucursal, " +
                      "       t4.razon_social as desc_asociado  " +
                      " from         cfd t1 with(nolock) " +
                      " join         companias t2 on t1.id_compania = t2.id_compania " +
                      " left join    sucursales t3 on t3.id_compania = t1.id_compania and t3.id_sucursal = t1.id_sucursal " +
                      " join         asociados t4 on t1.id_asociado = t4.id_asociado " +
                      " join         c_Moneda t9 on t1.id_moneda = t9.ID  and " +
                      "t1.tipo_cfd = 2 ";

                return cadena;
            }
        }

        /// <summary>
        /// Base for unstamped CFDs. esta_timbrado = 0 and a version check ride on the asociados
        /// join, and the text ends after the c_Moneda join with no trailing condition, so callers
        /// must open their own where clause.
        /// </summary>
        private String SQLBaseTimbre
        {
            get
            {
                String cadena;

                // Compares DAConstantes.Fecha with DAConstantes.FechaActualizacion2012. Up to and
                // including that date, '3.0' and '3.2' both qualify; after it, only '3.2' does.
                // The comparison runs again on every read of the property.
                if (DAConstantes.Fecha <= DAConstantes.FechaActualizacion2012)
                {
                    cadena
                        = " select " +
                          "       t1.*, " +
                          "       t2.razon_social as desc_compania, " +
                          "       t3.nombre as desc_sucursal, " +
                          "       t4.razon_social as desc_asociado  " +
                          " from         cfd t1 with(nolock) " +
                          " join         companias t2 on t1.id_compania  = t2.id_compania " +
                          "   left join    sucursales t3 on t3.id_compania = t1.id_compania and t3.id_sucursal = t1.id_sucursal " +
                          "   join         asociados t4 on t1.id_asociado  = t4.id_asociado " +
                          "   and          t1.esta_timbrado = 0 " +
                          "   and          t1.version in( '3.0' , '3.2' ) " +
                          "   join         c_Moneda t9 on t1.id_moneda = t9.ID ";
                }
                else
                {
                    cadena
                        = " select " +
                          "       t1.*, " +
                          "       t2.razon_social as desc_compania, " +
                          "       t3.nombre as desc_sucursal, " +
                          "       t4.razon_social as desc_asociado  " +
                          " from         cfd t1 with(nolock) " +
                          " join         companias t2 on t1.id_compania = t2.id_compania " +
                          "   left join    sucursales t3 on t3.id_compania = t1.id_compania and t3.id_sucursal = t1.id_sucursal " +
                          "   join         asociados t4 on t1.id_asociado = t4.id_asociado " +
                          "   and          t1.esta_timbrado = 0 " +
                          "   and          t1.version = '3.2' " +
                          "   join         c_Moneda t9 on t1.id_moneda = t9.ID ";
                }

                return cadena;
            }
        }

        /// <summary>
        /// The value of the named column, or "" when the query does not select it.
        /// </summary>
        private static String LeerTextoOpcional(DbDataReader dr, String columna)
        {
            // Scans the reader's column names on every call, ignoring case, and returns the first
            // match. A database null becomes "" through DBNull's ToString. On a query lacking
            // these columns, each of the seven optional lookups per row walks all of the columns.
            for (int i = 0; i < dr.FieldCount; i++)
            {
                if (String.Equals(dr.GetName(i), columna, StringComparison.OrdinalIgnoreCase))
                    return dr[i].ToString();
            }
            return "";
        }

        /// <summary>
        /// Runs cmdSQL and builds one CFD per row. Most columns read here must exist in the query,
        /// or the reader throws. desc_moneda, FormaPago, the cadena columns and MontoPago are left
        /// empty when missing.
        /// </summary>
        private List<CFD> CargarLista(DAConexion cnx,
                                      Boolean cargarEmisor,
                                      Boolean cargarReceptor,
                                      Boolean cargarComplemento,
                                      Boolean cargarAddenda,
                                      Boolean cargarComplemento_Emisor,
                                      Boolean cargarImpuestos,
                                      Boolean cargarTimbre,
                                      String cmdSQL,
                                      TipoAfectacion tipoAfectacion)
        {
            CFD nRegistro;

            List<CFD> lista = new List<CFD>();

            // The reader stays open for the whole loop while Entrega.Consultar, the flagged
            // Consultar calls and CFDConceptosSelector also use cnx for each row. The using block
            // closes it even when one of those calls throws, and the partly built list is then
            // discarded.
            using (DbDataReader dr = cnx.CrearDbDataReader(cmdSQL))
            {
                while (dr.Read())
                {
                    // Each row gets its own CFD, filled from the row's columns and then from the
                    // follow-up loads below. An empty result gives an empty list, not null.
                    nRegistro = new CFD();

                    // desc_compania, desc_sucursal and desc_asociado are aliases that each of the
                    // four base queries defines. A null text column becomes "" through ToString.
                    nRegistro.Registro.IdCFD = dr["id_cfd"].ToString();
                    nRegistro.Registro.EsNotaCredito = dr["es_nota_credito"].ToString();
                    nRegistro.Registro.IdCompania = dr["id_compania"].ToString();
                    nRegistro.Registro.DescCompania = dr["desc_compania"].ToString();
                    nRegistro.Registro.IdSucursal = dr["id_sucursal"].ToString();
                    nRegistro.Registro.DescSucursal = dr["desc_sucursal"].ToString();
                    nRegistro.Registro.IdAsociado = dr["id_asociado"].ToString();
                    nRegistro.Registro.DescAsociado = dr["desc_asociado"].ToString();
                    // This is an unboxing cast, so the boxed column value must be of the enum's
                    // underlying type or InvalidCastException is thrown; a null tipo_cfd also
                    // throws.
                    nRegistro.Registro.TipoCFD = (CFD.TiposCFD)dr["tipo_cfd"];
                    nRegistro.Registro.IdMoneda = dr["id_moneda"].ToString();
                    nRegistro.Registro.Version = dr["version"].ToString();
                    nRegistro.Registro.Serie = dr["serie"].ToString();
                    nRegistro.Registro.Folio = dr["folio"].ToString();
                    try
                    {
                        // Formatting to "dd/MM/yyyy HH:mm:ss" and parsing back drops anything
                        // below the second. For example, 10:15:30.750 becomes 10:15:30. If the
                        // value cannot be converted, the catch stores the raw column value
                        // instead.
                        DateTime dtTmp = Convert.ToDateTime(dr["fecha"]);
                        string strTmp = dtTmp.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                        nRegistro.Registro.Fecha = DateTime.ParseExact(strTmp, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                       // A null fecha fails here too, because DBNull cannot be cast to DateTime,
                       // so the exception leaves the method.
                       nRegistro.Registro.Fecha = (DateTime)dr["fecha"];
                    }
                    nRegistro.Registro.CadenaOriginal = dr["cadena_original"].ToString();
                    nRegistro.Registro.Sello = dr["sello"].ToString();
                    nRegistro.Registro.NumeroAprobacion = dr["numero_aprobacion"].ToString();
                    nRegistro.Registro.AnoAprobacion = dr["ano_aprobacion"].ToString();
                    nRegistro.Registro.TipoCambio = dr["tipo_cambio"].ToString();
                    nRegistro.Registro.Descuento = dr["descuento"].ToString();
                    // Only SQLBase selects desc_moneda. With the other bases the indexer throws
                    // for the unknown column, and the catch stores "". FormaPago below reaches the
                    // same result through LeerTextoOpcional without an exception.
                    try
                    {
                        nRegistro.Registro.Moneda = dr["desc_moneda"].ToString();
                    }
                    catch
                    {
                        nRegistro.Registro.Moneda = "";
                    }
                    nRegistro.Registro.FormaDePago = LeerTextoOpcional(dr, "FormaPago");
                    nRegistro.Registro.NumeroCertificado = dr["numero_certificado"].ToString();
                    nRegistro.Registro.Certificado = dr["certificado"].ToString();
                    nRegistro.Registro.CondicionesDePago = dr["condiciones_de_pago"].ToString();
                    nRegistro.Registro.SubTotal = dr["sub_total"].ToString();
                    nRegistro.Registro.Descuento = dr["descuento"].ToString();
                    nRegistro.Registro.MotivoDescuento = dr["motivo_descuento"].ToString();
                    nRegistro.Registro.Total = dr["total"].ToString();
                    nRegistro.Registro.MetodoDePago = dr["metodo_de_pago"].ToString();
                    nRegistro.Registro.TipoDeComprobante = dr["tipo_de_comprobante"].ToString();
                    nRegistro.Registro.EstaCancelado = dr["esta_cancelado"].ToString();
                    nRegistro.Registro.CuentaPago = dr["numero_cuenta"].ToString();
                    // Stores "1" only when the column's text is exactly "True", which is how a
                    // boolean true prints. False, null (printed as "") and any other value give
                    // "0".
                    nRegistro.Registro.PagoEnParcialidades = dr["pago_en_parcialidades"].ToString()=="True" ? "1" : "0";
                    nRegistro.Registro.RefID = dr["timbre_id"].ToString();
                    nRegistro.Registro.cadena1 = LeerTextoOpcional(dr, "cadena1");
                    nRegistro.Registro.cadena2 = LeerTextoOpcional(dr, "cadena2");
                    nRegistro.Registro.cadena3 = LeerTextoOpcional(dr, "cadena3");
                    nRegistro.Registro.cadena4 = LeerTextoOpcional(dr, "cadena4");
                    nRegistro.Registro.cadena5 = LeerTextoOpcional(dr, "cadena5");
                    // MontoPago, like FormaPago and the cadena fields, is filled only for queries
                    // built on SQLBase; rows from the other bases get "".
                    nRegistro.Registro.MontoPago = LeerTextoOpcional(dr, "MontoPago");
                    nRegistro.Registro.EstatusCancelado = dr["estatus_cancelacion"].ToString();
                    // FechaVencimiento and FechaCancelacion are nullable, so a database null
                    // becomes null here instead of failing the cast. A non-null value must already
                    // be a DateTime.
                    if (dr["fecha_vencimiento"] == DBNull.Value)
                    {
                        nRegistro.Registro.FechaVencimiento = null;
                    }
                    else
                    {
                        nRegistro.Registro.FechaVencimiento = (DateTime)(dr["fecha_vencimiento"]);
                    }

                    nRegistro.Registro.SaldoPendiente = dr["saldo_pendiente"].ToString();
                    if (dr["fecha_cancelacion"] == DBNull.Value)
                    {
                        nRegistro.Registro.FechaCancelacion = null;
                    }
                    else
                    {
                        nRegistro.Registro.FechaCancelacion = (DateTime)(dr["fecha_cancelacion"]);
                    }
                    nRegistro.Registro.MotivoCancelacion = dr["motivo_cancelacion"].ToString();
                    nRegistro.Registro.IdUsr = dr["id_usr"].ToString();
                    // f_r and f_m have no null check, so a null in either column makes the cast
                    // throw and stops the whole load.
                    nRegistro.Registro.FR = (DateTime)(dr["f_r"]);
                    nRegistro.Registro.FM = (DateTime)(dr["f_m"]);


                    // Copies the row id into every child object before any of them is loaded, so
                    // each child carries its parent's id.
                    nRegistro.Registro.Emisor.IdCFD = nRegistro.Registro.IdCFD;
                    nRegistro.Registro.Receptor.IdCFD = nRegistro.Registro.IdCFD;
                    nRegistro.Registro.Complemento.IdCFD = nRegistro.Registro.IdCFD;
                    nRegistro.Registro.Addenda.IdCFD = nRegistro.Registro.IdCFD;
                    nRegistro.Registro.ComplementoEmisor.IdCFD = nRegistro.IdCFD;
                    nRegistro.Registro.Impuestos.IdCFD = nRegistro.Registro.IdCFD;
                    nRegistro.Registro.Timbre.IdCFD = nRegistro.Registro.IdCFD;
                    nRegistro.Registro.Entrega.IdCFD = nRegistro.Registro.IdCFD;

                    //Cargar Datos de Domicilio
                    nRegistro.Registro.Entrega.Consultar(cnx);

                    // Entrega is loaded for every row, but each of these seven parts is queried
                    // only when its flag is true. With all flags on, each row triggers nine
                    // follow-up calls: Entrega, the seven parts and the concept lines. A 10-row
                    // result then makes 90 such calls.
                    if (cargarEmisor)
                        nRegistro.Registro.Emisor.Consultar(cnx);

                    if (cargarReceptor)
                        nRegistro.Registro.Receptor.Consultar(cnx);

                    if (cargarComplemento)
                        nRegistro.Registro.Complemento.Consultar(cnx);

                    if (cargarAddenda)
                        nRegistro.Registro.Addenda.Consultar(cnx);

                    if (cargarComplemento_Emisor)
                        nRegistro.Registro.ComplementoEmisor.ConsultarComplementoEmisor(cnx);

                    if (cargarImpuestos)
                        nRegistro.Registro.Impuestos.Consultar(cnx);

                    if (cargarTimbre)
                        nRegistro.Registro.Timbre.Consultar(cnx);

                    // Concept lines are always loaded, through a new CFDConceptosSelector for each
                    // row, whatever the flags say.
                    nRegistro.Registro.Conceptos = new CFDConceptosSelector().ObtenerLista(cnx, nRegistro.Registro.IdCFD);

                    lista.Add(nRegistro);
                }
            }

            return lista;
        }

        /// <summary>
        /// Lists every CFD the chosen base returns, with no where clause, so the base's built-in
        /// conditions are the only filter. For example, Pagos yields rows of tipo_cfd 3 and
        /// Importacion rows of tipo_cfd 2. Exportacion and any unlisted value fall to the default
        /// branch and use SQLBase, like Base.
        /// </summary>
        public List<CFD> ObtenerLista(DAConexion cnx,
                                      Boolean cargarEmisor,
                                      Boolean cargarReceptor,
                                      Boolean cargarComplemento,
                                      Boolean cargarAddenda,
                                      Boolean cargarComplementoEmisor,
                                      Boolean cargarImpuestos,
                                      Boolean cargarTimbre,
                                      TipoAfectacion tipoAfectacion)
        {
            List<CFD> lista = new List<CFD>();

            switch (tipoAfectacion)
            {
                case TipoAfectacion.Base:
                    lista = CargarLista(cnx,
                                         cargarEmisor,
                                         cargarReceptor,
                                         cargarComplemento,
                                         cargarAddenda,
                                         cargarComplementoEmisor,
                                         cargarImpuestos,
                                         cargarTimbre,
                                         this.SQLBase,
                                         tipoAfectacion);
                    break;

                case TipoAfectacion.Pagos:
                    lista = CargarLista(cnx,
                                         cargarEmisor,
                                         cargarReceptor,
                                         cargarComplemento,
                                         cargarAddenda,
                                         cargarComplementoEmisor,
                                         cargarImpuestos,
                                         cargarTimbre,
                                         this.SQLBasePagos,
                                         tipoAfectacion);
                    break;

                case TipoAfectacion.Importacion:
                    lista = CargarLista(cnx,
                                         cargarEmisor,
                                         cargarReceptor,
                                         cargarComplemento,
                                         cargarAddenda,
                                         cargarComplementoEmisor,
                                         cargarImpuestos,
                                         cargarTimbre,
                                         this.SQLBaseImportacion,
                                         tipoAfectacion);
                    break;

                case TipoAfectacion.Timbrar:
                    lista = CargarLista(cnx,
                                         cargarEmisor,
                                         cargarReceptor,
                                         cargarComplemento,
                                         cargarAddenda,
                                         cargarComplementoEmisor,
                                         cargarImpuestos,
                                         cargarTimbre,
                                         this.SQLBaseTimbre,
                                         tipoAfectacion);
                    break;

                default:
                    lista = CargarLista(cnx,
                                         cargarEmisor,
                                         cargarReceptor,
                                         cargarComplemento,
                                         cargarAddenda,
                                         cargarComplementoEmisor,
                                         cargarImpuestos,
                                         cargarTimbre,
                                         this.SQLBase,
                                         tipoAfectacion);
                    break;
            }

            return lista;
        }

        /// <summary>
        /// Loads the CFDs with one id_cfd, under the chosen base and type filter. The id passes
        /// through DAUtileriasSQL.CadenaParaSQL and is appended last with "and". That works because
        /// every branch leaves the text open for more conditions: after "where 1 = 1", after the
        /// Timbrar where clause, or, in the default branch, inside SQLBase's trailing "1 = 1" join
        /// condition.
        /// </summary>
        public List<CFD> ObtenerLista(DAConexion cnx,
                                      Boolean cargarEmisor,
                                      Boolean cargarReceptor,
                                      Boolean cargarComplemento,
                                      Boolean cargarAddenda,
                                      Boolean cargarComplementoEmisor,
                                      Boolean cargarImpuestos,
                                      Boolean cargarTimbre,
                                      String IdCFD,
                                      TipoAfectacion tipoAfectacion)
        {
            String lSQL;

            switch (tipoAfectacion)
            {
                case TipoAfectacion.Exportacion:
                    lSQL = this.SQLBase + " where 1 = 1 ";
                    lSQL += " and t1.tipo_cfd in (1,3)";
                    break;
                // Base narrows to tipo_cfd 1, so an id that belongs to a CFD of another type
                // returns an empty list.
                case TipoAfectacion.Base:
                    lSQL = this.SQLBase + " where 1 = 1 ";
                    lSQL += " and t1.tipo_cfd = 1 ";
                    break;
                // Pagos returns the CFD only when SQLBasePagos finds it with tipo_cfd 3 and it is
                // not cancelled.
                case TipoAfectacion.Pagos:
                    lSQL = this.SQLBasePagos + " where 1 = 1 ";
                    lSQL += " and esta_cancelado = 0 ";
                    break;
                case TipoAfectacion.Importacion:
                    lSQL = this.SQLBaseImportacion + " where 1 = 1 ";
                    break;
                // SQLBaseTimbre has no where clause of its own, so this branch supplies one before
                // the id condition is joined on with "and".
                case TipoAfectacion.Timbrar:
                    lSQL = this.SQLBaseTimbre;
                    lSQL += " where esta_timbrado = 0";
                    break;
                default:
                    lSQL = this.SQLBase;
                    break;
            }

            // An id that is missing or fails the base's conditions gives an empty list rather than
            // an exception.
            lSQL = lSQL + " and t1.id_cfd = " + DAUtileriasSQL.CadenaParaSQL(IdCFD);
            return CargarLista(cnx,
                                cargarEmisor,
                                cargarReceptor,
                                cargarComplemento,
                                cargarAddenda,
                                cargarComplementoEmisor,
                                cargarImpuestos,
                                cargarTimbre,
                                lSQL,
                                tipoAfectacion);
        }

        /// <summary>
        /// Builds a filtered search from screen-style arguments. Each filter applies only when its
        /// argument holds a usable value; text arguments are compared with sentinels such as
        /// "&lt;SELECCIONE&gt;" and "-1", and numeric ones are tested with Int32.Parse, whose
        /// failure skips the filter. Company and branch fall back to the user's permissions when no
        /// specific one is given. The finished text goes to CargarLista once.
        /// </summary>
        public List<CFD> ObtenerLista(DAConexion cnx,
                                      Boolean cargarEmisor,
                                      Boolean cargarReceptor,
                                      Boolean cargarComplemento,
                                      Boolean cargarAddenda,
                                      Boolean cargarComplementoEmisor,
                                      Boolean cargarImpuestos,
                                      Boolean cargarTimbre,
                                      Boolean incluirTodos,
                                      String idCompania,
                                      String idSucursal,
                                      String idAsociado,
                                      String TipoComprobante,
                                      String MetodoPago,
                                      String Moneda,
                                      String Estatus,
                                      DateTime? fechaDesde,
                                      DateTime? fechaHasta,
                                      String folioInicial,
                                      String folioFinal,
                                      String idUsuario,
                                      TipoAfectacion tipoAfectacion,
                                      Boolean es_nota_credito,
                                      Boolean es_factura)
        {
            String lSQL;

            // Chooses the base and type filter as the id overload does, except that Exportacion
            // and Base both take tipo_cfd 1 or 4 and Pagos gets the extra conditions below.
            switch (tipoAfectacion)
            {
                case TipoAfectacion.Exportacion:
                    lSQL = this.SQLBase + " where 1 = 1 ";
                    lSQL += " and t1.tipo_cfd in (1,4)";
                    break;
                case TipoAfectacion.Base:
                    lSQL = this.SQLBase + " where 1 = 1 ";
                    lSQL += " and t1.tipo_cfd in (1 , 4) ";
                    break;
                case TipoAfectacion.Pagos:
                    lSQL = this.SQLBasePagos + " where 1 = 1 ";
                    // The Pagos version list depends on DAConstantes.Fecha. On or after
                    // FechaActualizacion2012, '2.0' and '2.2' both pass; before it, only '2.0'. On
                    // the boundary date this takes the first branch, while SQLBaseTimbre counts
                    // that date in its earlier period.
                    if (DAConstantes.Fecha >= DAConstantes.FechaActualizacion2012)
                    {
                        lSQL += " and version in('2.0','2.2')\t and t1.tipo_cfd = 1 ";
                    }
                    else
                    {
                        lSQL += " and version in('2.0') and t1.tipo_cfd = 1 ";
                    }
                    lSQL += " and t1.es_nota_credito = 0 ";
                    lSQL += " and t1.esta_cancelado = 0 ";
                    // When incluirTodos is false, only CFDs with a positive saldo_pendiente are
                    // listed; when true, paid ones appear too. The flag matters only for Pagos.
                    if (!incluirTodos)
                        lSQL += " and t1.saldo_pendiente > 0.00 ";
                    break;
                case TipoAfectacion.Importacion:
                    lSQL = this.SQLBaseImportacion + " where 1 = 1 ";
                    break;
                case TipoAfectacion.Timbrar:
                    lSQL = this.SQLBaseTimbre;
                    lSQL += " where esta_timbrado = 0";
                    break;
                default:
                    lSQL = this.SQLBase;
                    break;
            }

            // Int32.Parse serves only as a test, and the original text of idCompania is what gets
            // appended, so " 7" passes and is appended with its space. Null, empty or non-numeric
            // text throws, and the catch applies the permission filter instead.
            try
            {
                System.Int32.Parse(idCompania);
                lSQL = lSQL + " and t1.id_compania = " + idCompania;
            }
            catch
            {
                // When no company is given, administrators get no company restriction. Other users
                // see only companies linked to them in usuarios_companias. idUsuario passes
                // through DAUtileriasSQL.CadenaParaSQL here and in the branch filter.
                if (!Seguridad.EsUsuarioAdministrador(cnx, idUsuario))
                {
                    lSQL = lSQL + " and t1.id_compania in (select id_compania from usuarios_companias where id_usuario = " + DAUtileriasSQL.CadenaParaSQL(idUsuario) + ")";
                }
            }

            try
            {
                System.Int32.Parse(idSucursal);
                lSQL = lSQL + " and t1.id_sucursal = " + idSucursal;
            }
            catch
            {
                // When no specific branch is given, a non-administrator sees a CFD in two cases:
                // the user is linked to its exact company and branch in usuarios_sucursales, or
                // the CFD has no branch and the user is linked to its company. If both company and
                // branch are missing, EsUsuarioAdministrador is queried twice in one call.
                if (!Seguridad.EsUsuarioAdministrador(cnx, idUsuario))
                {
                    lSQL = lSQL + @" and (exists (select  1
                                                            from    usuarios_sucursales tx
                                                            where   tx.id_usuario = " + DAUtileriasSQL.CadenaParaSQL(idUsuario) + @" and 
                                                                    tx.id_compania = t1.id_compania and 
                                                                    tx.id_sucursal = t1.id_sucursal) 
                                                      or 
                                                    exists (select  1
                                                            from    usuarios_companias ty
                                                            where   ty.id_usuario = " + DAUtileriasSQL.CadenaParaSQL(idUsuario) + @" and 
                                                                    ty.id_compania = t1.id_compania and 
                                                                    t1.id_sucursal is null))";
                                        
                }
            }

            try
            {
                // A non-numeric or empty idAsociado adds no filter, and there is no permission
                // fallback, so every associate stays in the result.
                System.Int32.Parse(idAsociado);
                lSQL = lSQL + " and t1.id_asociado = " + idAsociado;
            }
            catch
            {

            }

            if (fechaDesde.HasValue)
            {
                lSQL = lSQL + " and t1.fecha >= " + DAUtileriasSQL.FechaParaSQL(fechaDesde.Value);
            }

            // The whole fechaHasta day is included by comparing strictly below the next day. A
            // fechaHasta at midnight of day D keeps rows up to the last instant of D and drops
            // rows from midnight of D+1. Any time part is kept, so the bound becomes that time one
            // day later.
            if (fechaHasta.HasValue)
            {
                lSQL = lSQL + " and t1.fecha < " + DAUtileriasSQL.FechaParaSQL(fechaHasta.Value.AddDays(1));
            }

            // "<SELECCIONE>" means no filter. "Ingreso" maps to "I", "Egreso" to "E", and any
            // other text maps to "P". A null value does not equal the sentinel and reaches
            // ToString, which throws, so callers must pass the sentinel instead of null.
            if (TipoComprobante != "<SELECCIONE>")
            {
                lSQL = lSQL + " and t1.tipo_de_comprobante = " +
                    DAUtileriasSQL.CadenaParaSQL(TipoComprobante.ToString() == "Ingreso" ? "I" : TipoComprobante.ToString() == "Egreso" ? "E" : "P");
            }

            // "-1" means no filter. Only "PPD" and "PUE" add a condition; any other code leaves
            // the result unnarrowed.
            if (MetodoPago != "-1")
            {
               if (MetodoPago == "PPD")
                {
                    lSQL = lSQL + " and (t1.Metodo_de_Pago = " +
                    DAUtileriasSQL.CadenaParaSQL(MetodoPago.ToString()) + " and t1.Metodo_de_Pago <> 'PUE')  ";
                }
                if (MetodoPago == "PUE")
                {
                    lSQL = lSQL + " and (t1.Metodo_de_Pago = " +
                    DAUtileriasSQL.CadenaParaSQL(MetodoPago.ToString()) + " and t1.Metodo_de_Pago <> 'PPD')  ";
                }
                
               
            }

            // "-1" means any currency. Otherwise the value, after CadenaParaSQL, is matched
            // against t9.id_moneda from c_Moneda, which every base joins.
            if (Moneda != "-1")
            {
                lSQL = lSQL + " and t9.id_moneda = " +
                    DAUtileriasSQL.CadenaParaSQL(Moneda.ToString());
            }

            // "<SELECCIONE>" keeps cancelled and active CFDs together. "Cancelado" keeps only
            // cancelled ones, and every other value keeps only active ones.
            if (Estatus != "<SELECCIONE>")
            {
                if (Estatus == "Cancelado")
                {
                    lSQL += " and t1.esta_cancelado = 1 ";
                }
                else
                {
                    lSQL += " and t1.esta_cancelado = 0 ";
                }
            }

            // Both folio bounds are inclusive, and each applies only when its text parses as
            // Int32. folioInicial "100" with folioFinal "250" keeps folios 100 through 250, while
            // an empty folioFinal leaves the range open above 100.
            try
            {
                System.Int32.Parse(folioInicial);
                lSQL = lSQL + " and t1.folio >= " + folioInicial;
            }
            catch
            {

            }

            try
            {
                System.Int32.Parse(folioFinal);
                lSQL = lSQL + " and t1.folio <= " + folioFinal;
            }
            catch
            {

            }

            // The version condition is appended after all optional filters and applies to every
            // tipoAfectacion.
            lSQL += "and t1.version >= 3.3";

                return CargarLista(cnx,
                                cargarEmisor,
                                cargarReceptor,
                                cargarComplemento,
                                cargarAddenda,
                                cargarComplementoEmisor,
                                cargarImpuestos,
                                cargarTimbre,
                                lSQL,
                                tipoAfectacion);


        }

        /// <summary>
        /// Runs the same search as the filtered ObtenerLista overload, condition by condition, and
        /// adds one filter on uuid_relacionado. A change to any shared filter has to be made in
        /// both methods to keep their results aligned.
        /// </summary>
        public List<CFD> ObtenerListaUUIDRel(DAConexion cnx,
                                      Boolean cargarEmisor,
                                      Boolean cargarReceptor,
                                      Boolean cargarComplemento,
                                      Boolean cargarAddenda,
                                      Boolean cargarComplementoEmisor,
                                      Boolean cargarImpuestos,
                                      Boolean cargarTimbre,
                                      Boolean incluirTodos,
                                      String idCompania,
                                      String idSucursal,
                                      String idAsociado,
                                      String TipoComprobante,
                                      String MetodoPago,
                                      String Moneda,
                                      String Estatus,
                                      DateTime? fechaDesde,
                                      DateTime? fechaHasta,
                                      String folioInicial,
                                      String folioFinal,
                                      String idUsuario,
                                      TipoAfectacion tipoAfectacion,
                                      Boolean es_nota_credito,
                                      Boolean es_factura,
                                      String uuid)
        {
            String lSQL;

            switch (tipoAfectacion)
            {
                case TipoAfectacion.Exportacion:
                    lSQL = this.SQLBase + " where 1 = 1 ";
                    lSQL += " and t1.tipo_cfd in (1,4)";
                    break;
                case TipoAfectacion.Base:
                    lSQL = this.SQLBase + " where 1 = 1 ";
                    lSQL += " and t1.tipo_cfd in (1 , 4) ";
                    break;
                case TipoAfectacion.Pagos:
                    lSQL = this.SQLBasePagos + " where 1 = 1 ";
                    if (DAConstantes.Fecha >= DAConstantes.FechaActualizacion2012)
                    {
                        lSQL += " and version in('2.0','2.2')\t and t1.tipo_cfd = 1 ";
                    }
                    else
                    {
                        lSQL += " and version in('2.0') and t1.tipo_cfd = 1 ";
                    }
                    lSQL += " and t1.es_nota_credito = 0 ";
                    lSQL += " and t1.esta_cancelado = 0 ";
                    if (!incluirTodos)
                        lSQL += " and t1.saldo_pendiente > 0.00 ";
                    break;
                case TipoAfectacion.Importacion:
                    lSQL = this.SQLBaseImportacion + " where 1 = 1 ";
                    break;
                case TipoAfectacion.Timbrar:
                    lSQL = this.SQLBaseTimbre;
                    lSQL += " where esta_timbrado = 0";
                    break;
                default:
                    lSQL = this.SQLBase;
                    break;
            }

            try
            {
                System.Int32.Parse(idCompania);
                lSQL = lSQL + " and t1.id_compania = " + idCompania;
            }
            catch
            {
                if (!Seguridad.EsUsuarioAdministrador(cnx, idUsuario))
                {
                    lSQL = lSQL + " and t1.id_compania in (select id_compania from usuarios_companias where id_usuario = " + DAUtileriasSQL.CadenaParaSQL(idUsuario) + ")";
                }
            }

            try
            {
                System.Int32.Parse(idSucursal);
                lSQL = lSQL + " and t1.id_sucursal = " + idSucursal;
            }
            catch
            {
                if (!Seguridad.EsUsuarioAdministrador(cnx, idUsuario))
                {
                    lSQL = lSQL + @" and (exists (select  1
                                                            from    usuarios_sucursales tx
                                                            where   tx.id_usuario = " + DAUtileriasSQL.CadenaParaSQL(idUsuario) + @" and 
                                                                    tx.id_compania = t1.id_compania and 
                                                                    tx.id_sucursal = t1.id_sucursal) 
                                                      or 
                                                    exists (select  1
                                                            from    usuarios_companias ty
                                                            where   ty.id_usuario = " + DAUtileriasSQL.CadenaParaSQL(idUsuario) + @" and 
                                                                    ty.id_compania = t1.id_compania and 
                                                                    t1.id_sucursal is null))";

                }
            }

            try
            {
                System.Int32.Parse(idAsociado);
                lSQL = lSQL + " and t1.id_asociado = " + idAsociado;
            }
            catch
            {

            }

            if (fechaDesde.HasValue)
            {
                lSQL = lSQL + " and t1.fecha >= " + DAUtileriasSQL.FechaParaSQL(fechaDesde.Value);
            }

            if (fechaHasta.HasValue)
            {
                lSQL = lSQL + " and t1.fecha < " + DAUtileriasSQL.FechaParaSQL(fechaHasta.Value.AddDays(1));
            }

            if (TipoComprobante != "<SELECCIONE>")
            {
                lSQL = lSQL + " and t1.tipo_de_comprobante = " +
                    DAUtileriasSQL.CadenaParaSQL(TipoComprobante.ToString() == "Ingreso" ? "I" : TipoComprobante.ToString() == "Egreso" ? "E" : "P");
            }

            if (MetodoPago != "-1")
            {
                if (MetodoPago == "PPD")
                {
                    lSQL = lSQL + " and (t1.Metodo_de_Pago = " +
                        DAUtileriasSQL.CadenaParaSQL(MetodoPago.ToString()) + " and t1.Metodo_de_Pago <> 'PUE')  ";
                }
                if (MetodoPago == "PUE")
                {
                    lSQL = lSQL + " and (t1.Metodo_de_Pago = " +
                        DAUtileriasSQL.CadenaParaSQL(MetodoPago.ToString()) + " and t1.Metodo_de_Pago <> 'PPD')  ";
                }
            }

            if (Moneda != "-1")
            {
                lSQL = lSQL + " and t9.id_moneda = " +
                    DAUtileriasSQL.CadenaParaSQL(Moneda.ToString());
            }

            if (Estatus != "<SELECCIONE>")
            {
                if (Estatus == "Cancelado")
                {
                    lSQL += " and t1.esta_cancelado = 1 ";
                }
                else
                {
                    lSQL += " and t1.esta_cancelado = 0 ";
                }
            }

            try
            {
                System.Int32.Parse(folioInicial);
                lSQL = lSQL + " and t1.folio >= " + folioInicial;
            }
            catch
            {

            }

            try
            {
                System.Int32.Parse(folioFinal);
                lSQL = lSQL + " and t1.folio <= " + folioFinal;
            }
            catch
            {

            }

            // An empty uuid adds no filter. Otherwise the value is wrapped in % signs, so any
            // uuid_relacionado containing it as a substring matches; for example, "ABC" finds
            // "X-ABC-Y". A null uuid does not equal "", concatenates to "%%" and matches every
            // non-null uuid_relacionado.
            if (uuid != "")
            {
                lSQL = lSQL + " and uuid_relacionado like " + DAUtileriasSQL.CadenaParaSQL("%" + uuid + "%");
            }

            // As in the other filtered overload, the version condition is appended last, here
            // after the uuid filter.
            lSQL += "and t1.version >= 3.3";

            return CargarLista(cnx,
                            cargarEmisor,
                            cargarReceptor,
                            cargarComplemento,
                            cargarAddenda,
                            cargarComplementoEmisor,
                            cargarImpuestos,
                            cargarTimbre,
                            lSQL,
                            tipoAfectacion);
        }
    }
}
