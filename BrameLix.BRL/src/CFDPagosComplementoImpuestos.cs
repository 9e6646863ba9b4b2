/*
 * A plain record for one tax line of a payment complement entry, with every value kept as a
 * string. Each property forwards to a field of the inner RegistroDatos. Instances are collected in
 * CFDPagosComplemento.PImp. Nothing here validates, converts or stores the values.
 */
using System;
using System.Data.SqlClient;
using BrameLix.DAL;
using System.Data.OleDb;

namespace BrameLix.BRL
{
    public class CFDPagosComplementoImpuestos
    {
        /// <summary>
        /// Created once in the constructor. Inicializar clears this same object instead of
        /// replacing it.
        /// </summary>
        private RegistroDatos registro;

        public CFDPagosComplementoImpuestos()

        {
            registro = new RegistroDatos();
        }

        public String IDCFD
        {
            get { return registro.IDCFD; }
            set { registro.IDCFD = value; }
        }
        public String BaseDR
        {
            get { return registro.BaseDR; }
            set { registro.BaseDR = value; }
        }
        public String ImpuestoDR
        {
            get { return registro.ImpuestoDR; }
            set { registro.ImpuestoDR = value; }
        }
        public String TipoFactorDR
        {
            get { return registro.TipoFactorDR; }
            set { registro.TipoFactorDR = value; }
        }
        public String TasaOCuotaDR
        {
            get { return registro.TasaOCuotaDR; }
            set { registro.TasaOCuotaDR = value; }
        }
        public String ImporteDR
        {
            get { return registro.ImporteDR; }
            set { registro.ImporteDR = value; }
        }
        public String TImp
        {
            get { return registro.TImp; }
            set { registro.TImp = value; }
        }
        public String TImpPorcentaje
        {
            get { return registro.TImpPorcentaje; }
            set { registro.TImpPorcentaje = value; }
        }
        /// <summary>
        /// Sets all eight fields back to empty strings.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
        }

        /// <summary>
        /// The constructor calls Inicializar, so no field of a new instance is null.
        /// </summary>
        public class RegistroDatos
        {
            public String IDCFD;
            public String BaseDR;
            public String ImpuestoDR;
            public String TipoFactorDR;
            public String TasaOCuotaDR;
            public String ImporteDR;
            public String TImp;
            public String TImpPorcentaje;

            public RegistroDatos()
            {
                Inicializar();
            }
            public void Inicializar()
            {
                IDCFD = "";
                BaseDR = "";
                ImpuestoDR = "";
                TipoFactorDR = "";
                TasaOCuotaDR = "";
                ImporteDR = "";
                TImp = "";
                TImpPorcentaje = "";
            }
        }
    }
}
