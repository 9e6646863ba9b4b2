/*
 * Looks up the tax data of the partner named by IdTerceros. Consultar reads the RFC, the company
 * name, the tax regime and the postal code of that partner's address 1 from asociados and
 * asociados_direcciones into a RegistroDatos holder. The class has no write methods. Validar only
 * checks that the concept named by IdCFD and IdRegistroConcepto exists in cfd_conceptos, and
 * Consultar neither calls it nor uses those keys. Outcomes come back as a Boolean plus messages in
 * MensajesSistema.
 */
using System;
using System.Linq;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    public class CFDConceptosCuentaTerceros
    {

        /// <summary>
        /// Holds all values. Only Validar reads IdCFD and IdRegistroConcepto, and only Consultar
        /// reads IdTerceros.
        /// </summary>
        private RegistroDatos registro;
        private BrameLix.DAL.DAMensajesSistema mensajesSistema;


        public CFDConceptosCuentaTerceros()
        {
            this.registro = new RegistroDatos();
            this.mensajesSistema = new BrameLix.DAL.DAMensajesSistema();
        }


        public System.String IdCFD
        {
            get { return registro.IdCFD; }
            set { registro.IdCFD = value; }
        }
        public System.String IdRegistroConcepto
        {
            get { return registro.IdRegistroConcepto; }
            set { registro.IdRegistroConcepto = value; }
        }
        public System.String IdTerceros
        {
            get { return registro.IdTerceros; }
            set { registro.IdTerceros = value; }
        }
        public System.String RFCTerceros
        {
            get { return registro.RFCTerceros; }
            set { registro.RFCTerceros = value; }
        }
        public System.String NombreTerceros
        {
            get { return registro.NombreTerceros; }
            set { registro.NombreTerceros = value; }
        }
        public System.String DomicilioTerceros
        {
            get { return registro.DomicilioTerceros; }
            set { registro.DomicilioTerceros = value; }
        }
        public System.String RegimenTerceros
        {
            get { return registro.RegimenTerceros; }
            set { registro.RegimenTerceros = value; }
        }
        public BrameLix.DAL.DAMensajesSistema MensajesSistema
        {
            get { return mensajesSistema; }
        }

        public void Inicializar()
        {
            this.registro.Inicializar();
            this.mensajesSistema.Inicializar();
        }
        /// <summary>
        /// Returns true only when both concept keys parse as Int64 and a matching cfd_conceptos row
        /// exists. A bad key and a missing row both land in the same catch and produce one message.
        /// </summary>
        public Boolean Validar(BrameLix.DAL.DAConexion cnx, BrameLix.DAL.TipoAfectacionBD tipoAfectacionBD)
        {
            this.mensajesSistema.Inicializar();
            Boolean conError = false;

            // Validar que existe el registro concepto padre
            try
            {
                // These parses only make sure the keys are numeric before they are joined into the
                // filter text; the results are discarded.
                Int64.Parse(this.IdCFD);
                Int64.Parse(this.IdRegistroConcepto);

                if (!BrameLix.DAL.DAUtileriasSQL.ExisteRegistro(cnx, "cfd_conceptos", " id_cfd               = " + this.IdCFD + " and id_registro_concepto = " + this.IdRegistroConcepto))
                {
                    throw new Exception();
                }
            }
            catch
            {
                conError = true;
                this.mensajesSistema.RegistrarMensaje("IdCFD+IdRegistroConcepto no existe en la tabla cfd_conceptos");
            }

            return ! conError;
        }



        public Boolean Consultar(BrameLix.DAL.DAConexion cnx)
        {
            String consultaSQL;

            // The messages and the partner fields are cleared here, so nothing from an earlier
            // call survives.
            this.mensajesSistema.Inicializar();
            this.registro.RFCTerceros = "";
            this.registro.NombreTerceros = "";
            this.registro.RegimenTerceros = "";
            this.registro.DomicilioTerceros = "";


            try
            {
                // A null, empty or non-numeric IdTerceros throws here, and the method returns
                // false with the exception text, leaving the four partner fields empty as cleared
                // above.
                Int64.Parse(this.IdTerceros);

                // This is an inner join on address id 1. A partner without address 1 returns no
                // rows, so the fields stay empty and the method returns false.
                consultaSQL = " select " +
                              "   t1.RFC, t1.razon_social, t1.regimen_fiscal, t2.codigo_postal " +
                              " from " +
                              "   asociados t1 with(nolock) " +
                              " inner join asociados_direcciones t2 with(nolock)" +
                              "           on t2.id_asociado = t1.id_asociado" +
                              "           and t2.id_direccion = 1" +
                              " where " +
                              "   t1.id_asociado = " + this.IdTerceros;

                System.Data.DataTable dtCFDConceptosCuentaTerceros = cnx.CrearDataTable(consultaSQL);

                if (dtCFDConceptosCuentaTerceros.Rows.Count == 0)
                {
                    this.mensajesSistema.RegistrarMensaje("IdTerceros no existe en la tabla asociados o no tiene la direccion 1");
                    return false;
                }

                // The foreach copies every row, so if more than one row came back, the last row's
                // values remain.
                foreach (System.Data.DataRow r in dtCFDConceptosCuentaTerceros.Rows)
                {
                    this.registro.RFCTerceros = r["RFC"].ToString();
                    this.registro.NombreTerceros = r["razon_social"].ToString();
                    this.registro.RegimenTerceros = r["regimen_fiscal"].ToString(); 
                    // DomicilioTerceros receives only the postal code of address 1. DBNull columns
                    // become empty strings through ToString.
                    this.registro.DomicilioTerceros = r["codigo_postal"].ToString();
                }

                return true;
            }
            catch (Exception e)
            {
                this.mensajesSistema.RegistrarMensaje(e.Message);
                return false;
            }

        }



        /// <summary>
        /// All strings start empty, so an unset IdTerceros fails the Int64.Parse in Consultar.
        /// </summary>
        public class RegistroDatos
        {
            public System.String IdCFD;
            public System.String IdRegistroConcepto;
            public System.String IdTerceros;
            public System.String RFCTerceros;
            public System.String NombreTerceros;
            public System.String DomicilioTerceros;
            public System.String RegimenTerceros;

            public RegistroDatos()
            {
                this.Inicializar();
            }
            public void Inicializar()
            {
                this.IdCFD = "";
                this.IdRegistroConcepto = "";
                this.IdTerceros = "";
                this.RFCTerceros = "";
                this.NombreTerceros = "";
                this.DomicilioTerceros = "";
                this.RegimenTerceros = "";
            }


        }

    }
}
