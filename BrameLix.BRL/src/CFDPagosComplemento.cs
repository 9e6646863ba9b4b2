/*
 * A plain record for one entry of a payment complement: every value is kept as a string, along
 * with a list of tax entries of type CFDPagosComplementoImpuestos. Each property reads and writes
 * a field of the inner RegistroDatos, so the class adds no checks or conversion. Nothing here
 * touches a database. Callers fill the properties and read them back. Inicializar returns the
 * record to empty strings and a fresh, empty tax list.
 */
using System;
using System.Data.SqlClient;
using BrameLix.DAL;
using System.Data.OleDb;
using System.Collections.Generic;

namespace BrameLix.BRL
{
    public class CFDPagosComplemento
    {
        /// <summary>
        /// Holds all the values behind the properties; it is created in the constructor and never
        /// replaced, so Inicializar resets the same object in place.
        /// </summary>
        private RegistroDatos registro;

        public CFDPagosComplemento()

        {
            registro = new RegistroDatos();
        }

        public String IDCFD
        {
            get { return registro.IDCFD; }
            set { registro.IDCFD = value; }
        }
        public String IdDocumento
        {
            get { return registro.IdDocumento; }
            set { registro.IdDocumento = value; }
        }
        public String Serie
        {
            get { return registro.Serie; }
            set { registro.Serie = value; }
        }
        public String Folio
        {
            get { return registro.Folio; }
            set { registro.Folio = value; }
        }
        public String MonedaDR
        {
            get { return registro.MonedaDR; }
            set { registro.MonedaDR = value; }
        }
        public String TipoCambioDR
        {
            get { return registro.TipoCambioDR; }
            set { registro.TipoCambioDR = value; }
        }
        public String MetodoPagoDR
        {
            get { return registro.MetodoPagoDR; }
            set { registro.MetodoPagoDR = value; }
        }
        public String MontoPagoDR
        {
            get { return registro.MontoPagoDR; }
            set { registro.MontoPagoDR = value; }
        }
        public String MontoOriginal
        {
            get { return registro.MontoOriginal; }
            set { registro.MontoOriginal = value; }
        }
        public String NumParcialidad
        {
            get { return registro.NumParcialidad; }
            set { registro.NumParcialidad = value; }
        }
        public String SaldoAnterior
        {
            get { return registro.SaldoAnterior; }
            set { registro.SaldoAnterior = value; }
        }
        public String SaldoNuevo
        {
            get { return registro.SaldoNuevo; }
            set { registro.SaldoNuevo = value; }
        }
        public String ObjetoImpDR
        {
            get { return registro.ObjetoImpDR; }
            set { registro.ObjetoImpDR = value; }
        }
        public string PorcPago
        {
            get { return registro.PorcPago; }
            set { registro.PorcPago = value; }
        }
        /// <summary>
        /// The getter returns the live list, so calling Add on it changes this record directly. The
        /// setter swaps in the caller's list reference, which can also be null.
        /// </summary>
        public List<CFDPagosComplementoImpuestos> PImp
        {
            get { return registro.PImp; }
            set { registro.PImp = value; }
        }
        /// <summary>
        /// Any PImp list a caller got before this call is no longer attached to the record, because
        /// RegistroDatos.Inicializar assigns a new list.
        /// </summary>
        public void Inicializar()
        {
            registro.Inicializar();
        }

        /// <summary>
        /// Public fields with no validation. The constructor runs Inicializar, so a new instance
        /// starts with empty strings and a non-null PImp rather than nulls.
        /// </summary>
        public class RegistroDatos
        {
            public String IDCFD;
            public String IdDocumento;
            public String Serie;
            public String Folio;
            public String MonedaDR;
            public String TipoCambioDR;
            public String MetodoPagoDR;
            public String NumParcialidad;
            public String SaldoAnterior;
            public String MontoPagoDR;
            public String MontoOriginal;
            public String SaldoNuevo;
            public String ObjetoImpDR;
            public string PorcPago;
            public List<CFDPagosComplementoImpuestos> PImp;

            public RegistroDatos()
            {
                Inicializar();
            }
            public void Inicializar()
            {
                IDCFD = "";
                IdDocumento = "";
                Serie = "";
                Folio = "";
                MonedaDR = "";
                TipoCambioDR = "";
                MetodoPagoDR = "";
                NumParcialidad = "";
                SaldoAnterior = "";
                MontoPagoDR = "";
                MontoOriginal = "";
                SaldoNuevo = "";
                ObjetoImpDR = "";
                PorcPago = "";
                // A new empty list, never null, so callers can add tax entries right after
                // construction or reset without checking.
                PImp = new List<CFDPagosComplementoImpuestos>();
            }
        }
    }
}
