/*
 * Holds one carta porte record and produces two things from it. The first is an XML element tree
 * in the CartaPorte20 namespace, built together with a pipe-delimited string of every attribute
 * value it emits. The second is a set of database rows written inside a transaction. Every
 * property in the ATRIBUTOS region reads and writes a field of the nested RegistroDatos instance,
 * so the XML builder, the validator and the inserter all work on the same state. Insertar calls
 * Validar first, which may assign idCP, then inserts the parent rows and passes the generated keys
 * to each child collection's own Insertar. Errors collect in a DAMensajesSistema that callers read
 * through MensajesSistema.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using BrameLix.DAL;

namespace BrameLix.BRL
{
    /// <summary>
    /// The record data lives in registro. The other fields only add the message list, the Registros
    /// collection and the chain text that ObtenerXMLCFDi builds.
    /// </summary>
    public class CPCartaPorte
	{
        #region VARIABLES DE TRABAJO
        /// <summary>
        /// Backing store for every property in ATRIBUTOS. It is created once in the constructor and
        /// never reassigned, so the object returned by Registro is the same one the properties
        /// write to.
        /// </summary>
        private RegistroDatos registro;
		/// <summary>
		/// This class only clears this list, in Inicializar, and exposes it through Registros. No
		/// method here adds items to it.
		/// </summary>
		private List<RegistroDatos> registros;
		/// <summary>
		/// Receives error text from Validar, from Insertar and from the child Insertar calls.
		/// Validar clears it at its start, and Insertar always calls Validar first, so messages
		/// from an earlier insert attempt do not survive a new one.
		/// </summary>
		private DAMensajesSistema mensajesSistema;
		/// <summary>
		/// Rebuilt from scratch on every ObtenerXMLCFDi call. It starts as "||", gets each emitted
		/// attribute value followed by "|" in the exact order the attributes are written, and gets
		/// one more "|" at the end.
		/// </summary>
		private string cadenaOriginal;

        #endregion
        
        #region CONSTRUCTOR

        /// <summary>
        /// Starts with empty strings, zeros and empty child lists, all created by RegistroDatos. A
        /// fresh instance can therefore go straight into ObtenerXMLCFDi or Insertar without hitting
        /// a null list in their foreach loops.
        /// </summary>
        public CPCartaPorte()
        {
			registro = new RegistroDatos();
            registros = new List<RegistroDatos>();
            mensajesSistema = new DAMensajesSistema();
        }

        #endregion

        #region ATRIBUTOS
        /// <summary>
        /// Held as a string but used as an integer key. Validar parses it, and Insertar passes it
        /// through NumeroParaSQL into the id_cp column of the CartaPorte, Mercancias,
        /// Autotransporte and maritime rows, as well as to each child insert.
        /// </summary>
        public string idCP
        {
            get { return registro.idCP; }
            set { registro.idCP = value; }
        }

        public string CPVersion
        {
            get { return registro.CPVersion; }
            set { registro.CPVersion = value; }
        }
        public string CPTranspInternac
        {
            get { return registro.CPTranspInternac; }
            set { registro.CPTranspInternac = value; }
        }
        public string CPEntradaSalidaMerc
        {
            get { return registro.CPEntradaSalidaMerc; }
            set { registro.CPEntradaSalidaMerc = value; }
        }
        public string CPPaisOrigenDestino
        {
            get { return registro.CPPaisOrigenDestino; }
            set { registro.CPPaisOrigenDestino = value; }
        }
        public string CPViaEntradaSalida
        {
            get { return registro.CPViaEntradaSalida; }
            set { registro.CPViaEntradaSalida = value; }
        }
        /// <summary>
        /// Zero means absent in both outputs. The XML builder omits TotalDistRec when the value is
        /// 0, and Insertar stores null for any value not greater than 0. A negative value is
        /// therefore written to the XML but stored as null.
        /// </summary>
        public decimal CPTotalDistRec
        {
            get { return registro.CPTotalDistRec; }
            set { registro.CPTotalDistRec = value; }
        }
        /// <summary>
        /// The setter replaces the list inside registro. Neither ObtenerXMLCFDi nor Insertar checks
        /// the list for null before iterating, so it must not be set to null. The same holds for
        /// the other list properties.
        /// </summary>
        public List<CPUbicacion> Ubicaciones
        {
            get { return registro.Ubicaciones; }
            set { registro.Ubicaciones = value; }
        }
        public decimal CPPesoBrutoTotal
        {
            get { return registro.CPPesoBrutoTotal; }
            set { registro.CPPesoBrutoTotal = value; }
        }
        public string CPUnidadPeso
        {
            get { return registro.CPUnidadPeso; }
            set { registro.CPUnidadPeso = value; }
        }
        public decimal CPPesoNetoTotal
        {
            get { return registro.CPPesoNetoTotal; }
            set { registro.CPPesoNetoTotal = value; }
        }
        /// <summary>
        /// Zero omits NumTotalMercancias from the XML and stores null in the Mercancias row. Any
        /// positive count is written as its plain integer text.
        /// </summary>
        public int CPNumTotalMercancias
        {
            get { return registro.CPNumTotalMercancias; }
            set { registro.CPNumTotalMercancias = value; }
        }
        public string CPCargoPorTasacion
        {
            get { return registro.CPCargoPorTasacion; }
            set { registro.CPCargoPorTasacion = value; }
        }
        /// <summary>
        /// Each entry becomes one Mercancia element in the XML. In the database, each entry is
        /// inserted under the single id_merc that Insertar creates for this carta porte.
        /// </summary>
        public List<CPMercancias> Mercancia
        {
            get { return registro.Mercancia; }
            set { registro.Mercancia = value; }
        }
        /// <summary>
        /// Acts as the switch for the whole Autotransporte branch. When it is empty, neither the
        /// XML nor Insertar writes vehicle, insurance or trailer data, whatever those fields hold.
        /// </summary>
        public string CPAPermSCT
        {
            get { return registro.CPAPermSCT; }
            set { registro.CPAPermSCT = value; }
        }
        public string CPANumPermisoSCT
        {
            get { return registro.CPANumPermisoSCT; }
            set { registro.CPANumPermisoSCT = value; }
        }
        public string CPConfigVehicular
        {
            get { return registro.CPConfigVehicular; }
            set { registro.CPConfigVehicular = value; }
        }
        public string CPPlacaVM
        {
            get { return registro.CPPlacaVM; }
            set { registro.CPPlacaVM = value; }
        }
        public int CPAnioModeloVM
        {
            get { return registro.CPAnioModeloVM; }
            set { registro.CPAnioModeloVM = value; }
        }
        public string CPAseguraRespCivil
        {
            get { return registro.CPAseguraRespCivil; }
            set { registro.CPAseguraRespCivil = value; }
        }
        public string CPPolizaRespCivil
        {
            get { return registro.CPPolizaRespCivil; }
            set { registro.CPPolizaRespCivil = value; }
        }
        public string CPAseguraMedAmbiente
        {
            get { return registro.CPAseguraMedAmbiente; }
            set { registro.CPAseguraMedAmbiente = value; }
        }
        public string CPPolizaMedAmbiente
        {
            get { return registro.CPPolizaMedAmbiente; }
            set { registro.CPPolizaMedAmbiente = value; }
        }
        public string CPAseguraCarga
        {
            get { return registro.CPAseguraCarga; }
            set { registro.CPAseguraCarga = value; }
        }
        public string CPPolizaCarga
        {
            get { return registro.CPPolizaCarga; }
            set { registro.CPPolizaCarga = value; }
        }
        public string CPPrimaSeguro
        {
            get { return registro.CPPrimaSeguro; }
            set { registro.CPPrimaSeguro = value; }
        }
        /// <summary>
        /// Trailers are read only when CPAPermSCT is set, because both the XML block and the insert
        /// loop sit inside that branch.
        /// </summary>
        public List<CPRemolques> Remolques
        {
            get { return registro.Remolques; }
            set { registro.Remolques = value; }
        }
        public string CPTMPermSCT
        {
            get { return registro.CPTMPermSCT; }
            set { registro.CPTMPermSCT = value; }
        }
        public string CPTMNumPermisoSCT
        {
            get { return registro.CPTMNumPermisoSCT; }
            set { registro.CPTMNumPermisoSCT = value; }
        }
        public string CPTMNombreAseg
        {
            get { return registro.CPTMNombreAseg; }
            set { registro.CPTMNombreAseg = value; }
        }
        public string CPTMNumPolizaSeguro
        {
            get { return registro.CPTMNumPolizaSeguro; }
            set { registro.CPTMNumPolizaSeguro = value; }
        }
        /// <summary>
        /// Acts as the switch for the TransporteMaritimo branch in both the XML and Insertar.
        /// Permit, insurance and vessel fields are ignored while it is empty.
        /// </summary>
        public string CPTipoEmbarcacion
        {
            get { return registro.CPTipoEmbarcacion; }
            set { registro.CPTipoEmbarcacion = value; }
        }
        public string CPMatricula
        {
            get { return registro.CPMatricula; }
            set { registro.CPMatricula = value; }
        }
        public string CPNumeroOMI
        {
            get { return registro.CPNumeroOMI; }
            set { registro.CPNumeroOMI = value; }
        }
        public int CPAnioEmbarcacion
        {
            get { return registro.CPAnioEmbarcacion; }
            set { registro.CPAnioEmbarcacion = value; }
        }
        public string CPNombreEmbarc
        {
            get { return registro.CPNombreEmbarc; }
            set { registro.CPNombreEmbarc = value; }
        }
        public string CPNacionalidadEmbarc
        {
            get { return registro.CPNacionalidadEmbarc; }
            set { registro.CPNacionalidadEmbarc = value; }
        }
        public decimal CPUnidadesDeArqBruto
        {
            get { return registro.CPUnidadesDeArqBruto; }
            set { registro.CPUnidadesDeArqBruto = value; }
        }
        public string CPTipoCarga
        {
            get { return registro.CPTipoCarga; }
            set { registro.CPTipoCarga = value; }
        }
        public string CPNumCertITC
        {
            get { return registro.CPNumCertITC; }
            set { registro.CPNumCertITC = value; }
        }
        public decimal CPEslora
        {
            get { return registro.CPEslora; }
            set { registro.CPEslora = value; }
        }
        public decimal CPManga
        {
            get { return registro.CPManga; }
            set { registro.CPManga = value; }
        }
        public decimal CPCalado
        {
            get { return registro.CPCalado; }
            set { registro.CPCalado = value; }
        }
        public string CPLineaNaviera
        {
            get { return registro.CPLineaNaviera; }
            set { registro.CPLineaNaviera = value; }
        }
        public string CPNombreAgenteNaviero
        {
            get { return registro.CPNombreAgenteNaviero; }
            set { registro.CPNombreAgenteNaviero = value; }
        }
        public string CPNumAutorizacionNaviero
        {
            get { return registro.CPNumAutorizacionNaviero; }
            set { registro.CPNumAutorizacionNaviero = value; }
        }
        public string CPNumViaje
        {
            get { return registro.CPNumViaje; }
            set { registro.CPNumViaje = value; }
        }
        public string CPNumConocEmbarc
        {
            get { return registro.CPNumConocEmbarc; }
            set { registro.CPNumConocEmbarc = value; }
        }
        /// <summary>
        /// Containers are read only inside the maritime branch, so they are dropped when
        /// CPTipoEmbarcacion is empty.
        /// </summary>
        public List<CPTMContenedor> TMContenedor
        {
            get { return registro.TMContenedor; }
            set { registro.TMContenedor = value; }
        }
        /// <summary>
        /// Acts as the switch for the TransporteAereo element. The other air fields, including the
        /// shipper data, are written only when this permit field is set.
        /// </summary>
        public string CPTAPermSCT
        {
            get { return registro.CPTAPermSCT; }
            set { registro.CPTAPermSCT = value; }
        }
        public string CPTANumPermisoSCT
        {
            get { return registro.CPTANumPermisoSCT; }
            set { registro.CPTANumPermisoSCT = value; }
        }
        public string CPMatriculaAeronave
        {
            get { return registro.CPMatriculaAeronave; }
            set { registro.CPMatriculaAeronave = value; }
        }
        public string CPTANombreAseg
        {
            get { return registro.CPTANombreAseg; }
            set { registro.CPTANombreAseg = value; }
        }
        public string CPTANumPolizaSeguro
        {
            get { return registro.CPTANumPolizaSeguro; }
            set { registro.CPTANumPolizaSeguro = value; }
        }
        public string CPNumeroGuia
        {
            get { return registro.CPNumeroGuia; }
            set { registro.CPNumeroGuia = value; }
        }
        public string CPLugarContrato
        {
            get { return registro.CPLugarContrato; }
            set { registro.CPLugarContrato = value; }
        }
        public string CPCodigoTransportista
        {
            get { return registro.CPCodigoTransportista; }
            set { registro.CPCodigoTransportista = value; }
        }
        public string CPRFCEmbarcador
        {
            get { return registro.CPRFCEmbarcador; }
            set { registro.CPRFCEmbarcador = value; }
        }
        public string CPNumRegIdTribEmbarc
        {
            get { return registro.CPNumRegIdTribEmbarc; }
            set { registro.CPNumRegIdTribEmbarc = value; }
        }
        public string CPResidenciaFiscalEmbarc
        {
            get { return registro.CPResidenciaFiscalEmbarc; }
            set { registro.CPResidenciaFiscalEmbarc = value; }
        }
        public string CPNombreEmbarcador
        {
            get { return registro.CPNombreEmbarcador; }
            set { registro.CPNombreEmbarcador = value; }
        }
        /// <summary>
        /// Acts as the switch for the TransporteFerroviario element. Its rights-of-way and rail car
        /// lists are serialized only when this field is set.
        /// </summary>
        public string CPTipoDeServicio
        {
            get { return registro.CPTipoDeServicio; }
            set { registro.CPTipoDeServicio = value; }
        }
        public string CPTipoDeTrafico
        {
            get { return registro.CPTipoDeTrafico; }
            set { registro.CPTipoDeTrafico = value; }
        }
        public string CPTFNombreAseg
        {
            get { return registro.CPTFNombreAseg; }
            set { registro.CPTFNombreAseg = value; }
        }
        public string CPTFNumPolizaSeguro
        {
            get { return registro.CPTFNumPolizaSeguro; }
            set { registro.CPTFNumPolizaSeguro = value; }
        }
        public List<CPDerechosDePaso> TFDerechosDePaso
        {
            get { return registro.TFDerechosDePaso; }
            set { registro.TFDerechosDePaso = value; }
        }
        public List<CPCarro> TFCarro
        {
            get { return registro.TFCarro; }
            set { registro.TFCarro = value; }
        }
        /// <summary>
        /// In the XML, entries with an empty TipoFigura produce no element. Insertar still inserts
        /// every entry, empty or not.
        /// </summary>
        public List<CPTiposFigura> TiposFigura
        {
            get { return registro.TiposFigura; }
            set { registro.TiposFigura = value; }
        }
        #endregion

        #region PROPIEDADES
        public List<RegistroDatos> Registros
		{
			get { return registros; }
		}

		/// <summary>
		/// Returns the live backing record, not a copy. Changing its fields is the same as setting
		/// the matching properties.
		/// </summary>
		public RegistroDatos Registro
		{
			get { return registro; }
		}

		public DAMensajesSistema MensajesSistema
		{
			get
			{
				return mensajesSistema;
			}
		}
		#endregion

		#region METODOS
		/// <summary>
		/// Prepares the instance for reuse. Scalar fields go back to "" or 0 and the messages are
		/// cleared. The child lists (Ubicaciones, Mercancia, Remolques and the rest) keep their
		/// items, because RegistroDatos.Inicializar does not touch them.
		/// </summary>
		public void Inicializar()
		{
			registros.Clear();
			registro.Inicializar();
            mensajesSistema.Inicializar();
        }

		/// <summary>
		/// Builds a new document whose root is CartaPorte and fills cadenaOriginal in the same
		/// pass. A single cursor, nodo, moves down with AppendChild and back up with ParentNode.
		/// Every descent has a matching ascent, so each later sibling lands under the right parent.
		/// String values go through FormatearDatoParaCFD, and empty strings and zero numbers are
		/// skipped. Reordering any attribute block changes both the attribute order and the chain.
		/// </summary>
		public XmlDocument ObtenerXMLCFDi()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement nodo;
			XmlAttribute atr;
			// Every element is created in this namespace with the cartaporte20 prefix. Attributes
			// are created without a namespace, so they carry no prefix.
			string CCCPNS = "http://www.sat.gob.mx/CartaPorte20";

			// Reset on each call, so a second call starts a new chain instead of appending to the
			// old one. For example, with only CPVersion = "2.0" set and every other field empty or
			// zero, the finished chain is "||2.0||".
			cadenaOriginal = "||";

			doc = new XmlDocument();
			nodo = doc.CreateElement("cartaporte20", "CartaPorte", CCCPNS);
			doc.AppendChild(nodo);

			// Version is the only root attribute written unconditionally. An empty CPVersion still
			// yields Version="" and adds a lone "|" to the chain.
			atr = doc.CreateAttribute("Version");
			atr.Value = FormatearDatoParaCFD(CPVersion);
			nodo.Attributes.Append(atr);
			cadenaOriginal += atr.Value.Trim() + "|";

			if (!string.IsNullOrEmpty(CPTranspInternac))
			{
				atr = doc.CreateAttribute("TranspInternac");
				atr.Value = FormatearDatoParaCFD(CPTranspInternac);
				nodo.Attributes.Append(atr);
				cadenaOriginal += atr.Value.Trim() + "|";

			}
			if (!string.IsNullOrEmpty(CPEntradaSalidaMerc))
			{
				atr = doc.CreateAttribute("EntradaSalidaMerc");
				atr.Value = FormatearDatoParaCFD(CPEntradaSalidaMerc);
				nodo.Attributes.Append(atr);
				cadenaOriginal += atr.Value.Trim() + "|";

			}
			if (!string.IsNullOrEmpty(CPPaisOrigenDestino))
			{
				atr = doc.CreateAttribute("PaisOrigenDestino");
				atr.Value = FormatearDatoParaCFD(CPPaisOrigenDestino);
				nodo.Attributes.Append(atr);
				cadenaOriginal += atr.Value.Trim() + "|";

			}
			if (!string.IsNullOrEmpty(CPViaEntradaSalida))
			{
				atr = doc.CreateAttribute("ViaEntradaSalida");
				atr.Value = FormatearDatoParaCFD(CPViaEntradaSalida);
				nodo.Attributes.Append(atr);
				cadenaOriginal += atr.Value.Trim() + "|";

			}
			// The decimal is written with ToString() and does not go through FormatearDatoParaCFD.
			// The text keeps the stored scale, so 120.50m becomes "120.50", and uses the current
			// culture's decimal separator.
			if (CPTotalDistRec != 0)
			{
				atr = doc.CreateAttribute("TotalDistRec");
				atr.Value = CPTotalDistRec.ToString();
				nodo.Attributes.Append(atr);
				cadenaOriginal += atr.Value.Trim() + "|";

			}
			// nodo now points at Ubicaciones. At the end of every iteration it is returned there,
			// so each Ubicacion becomes a direct child of Ubicaciones.
			nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "Ubicaciones", CCCPNS));

			foreach (CPUbicacion ubicacion in Ubicaciones)
			{
				// A location with an empty TipoUbicacion gets no Ubicacion element, so none of its
				// identity, station, date or distance attributes appear in the XML or the chain.
				if (!string.IsNullOrEmpty(ubicacion.TipoUbicacion))
				{
					nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "Ubicacion", CCCPNS));

					if (!string.IsNullOrEmpty(ubicacion.TipoUbicacion))
					{
						atr = doc.CreateAttribute("TipoUbicacion");
						atr.Value = FormatearDatoParaCFD(ubicacion.TipoUbicacion);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.IDUbicacion))
					{
						atr = doc.CreateAttribute("IDUbicacion");
						atr.Value = FormatearDatoParaCFD(ubicacion.IDUbicacion);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.RFCRemitenteDestinatario))
					{
						atr = doc.CreateAttribute("RFCRemitenteDestinatario");
						atr.Value = FormatearDatoParaCFD(ubicacion.RFCRemitenteDestinatario);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.NombreRemitenteDestinatario))
					{
						atr = doc.CreateAttribute("NombreRemitenteDestinatario");
						atr.Value = FormatearDatoParaCFD(ubicacion.NombreRemitenteDestinatario);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.NumRegIdTrib))
					{
						atr = doc.CreateAttribute("NumRegIdTrib");
						atr.Value = FormatearDatoParaCFD(ubicacion.NumRegIdTrib);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.ResidenciaFiscal))
					{
						atr = doc.CreateAttribute("ResidenciaFiscal");
						atr.Value = FormatearDatoParaCFD(ubicacion.ResidenciaFiscal);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.NumEstacion))
					{
						atr = doc.CreateAttribute("NumEstacion");
						atr.Value = FormatearDatoParaCFD(ubicacion.NumEstacion);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.NombreEstacion))
					{
						atr = doc.CreateAttribute("NombreEstacion");
						atr.Value = FormatearDatoParaCFD(ubicacion.NombreEstacion);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.NavegacionTrafico))
					{
						atr = doc.CreateAttribute("NavegacionTrafico");
						atr.Value = FormatearDatoParaCFD(ubicacion.NavegacionTrafico);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.FechaHoraSalidaLlegada))
					{
						atr = doc.CreateAttribute("FechaHoraSalidaLlegada");
						atr.Value = FormatearDatoParaCFD(ubicacion.FechaHoraSalidaLlegada);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.TipoEstacion))
					{
						atr = doc.CreateAttribute("TipoEstacion");
						atr.Value = FormatearDatoParaCFD(ubicacion.TipoEstacion);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					// Zero omits the attribute. The number is converted to text and then passed
					// through FormatearDatoParaCFD, which has nothing to normalize in plain
					// numeric text.
					if (ubicacion.DistanciaRecorrida != 0)
					{
						atr = doc.CreateAttribute("DistanciaRecorrida");
						atr.Value = FormatearDatoParaCFD(ubicacion.DistanciaRecorrida.ToString());
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
				}
				// The address is keyed on CodigoPostal: if the postal code is empty, street, city
				// and state are not written even when filled. Domicilio is appended to nodo as it
				// stands, which is the new Ubicacion when TipoUbicacion was set and Ubicaciones
				// otherwise.
				if (!string.IsNullOrEmpty(ubicacion.CodigoPostal))
				{
					nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "Domicilio", CCCPNS));

					if (!string.IsNullOrEmpty(ubicacion.Calle))
					{
						atr = doc.CreateAttribute("Calle");
						atr.Value = FormatearDatoParaCFD(ubicacion.Calle);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.NumeroExterior))
					{
						atr = doc.CreateAttribute("NumeroExterior");
						atr.Value = FormatearDatoParaCFD(ubicacion.NumeroExterior);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.NumeroInterior))
					{
						atr = doc.CreateAttribute("NumeroInterior");
						atr.Value = FormatearDatoParaCFD(ubicacion.NumeroInterior);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.Colonia))
					{
						atr = doc.CreateAttribute("Colonia");
						atr.Value = FormatearDatoParaCFD(ubicacion.Colonia);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.Localidad))
					{
						atr = doc.CreateAttribute("Localidad");
						atr.Value = FormatearDatoParaCFD(ubicacion.Localidad);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.Referencia))
					{
						atr = doc.CreateAttribute("Referencia");
						atr.Value = FormatearDatoParaCFD(ubicacion.Referencia);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.Municipio))
					{
						atr = doc.CreateAttribute("Municipio");
						atr.Value = FormatearDatoParaCFD(ubicacion.Municipio);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.Estado))
					{
						atr = doc.CreateAttribute("Estado");
						atr.Value = FormatearDatoParaCFD(ubicacion.Estado);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.Pais))
					{
						atr = doc.CreateAttribute("Pais");
						atr.Value = FormatearDatoParaCFD(ubicacion.Pais);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(ubicacion.CodigoPostal))
					{
						atr = doc.CreateAttribute("CodigoPostal");
						atr.Value = FormatearDatoParaCFD(ubicacion.CodigoPostal);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					// Climbs from Domicilio back to the node it was appended to, so the step that
					// follows sees the same cursor it had before the address block.
					nodo = (XmlElement)nodo.ParentNode;
				}
				// This step returns from the Ubicacion to Ubicaciones. It runs only when a
				// Ubicacion element was created in this iteration.
				if (!string.IsNullOrEmpty(ubicacion.TipoUbicacion))
				{
					nodo = (XmlElement)nodo.ParentNode;
				}
			}
			// Leaves Ubicaciones for the root. Mercancias then becomes the root's second child,
			// and it is also the parent of every transport branch built below.
			nodo = (XmlElement)nodo.ParentNode;
			nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "Mercancias", CCCPNS));
			// The Mercancias totals follow the same rule as the root: zero numbers and empty
			// strings are left out of both the element and the chain.
			if(CPPesoBrutoTotal != 0)
			{
				atr = doc.CreateAttribute("PesoBrutoTotal");
				atr.Value = CPPesoBrutoTotal.ToString();
				nodo.Attributes.Append(atr);
				cadenaOriginal += atr.Value.Trim() + "|";
			}
			if (!string.IsNullOrEmpty(CPUnidadPeso))
			{
				atr = doc.CreateAttribute("UnidadPeso");
				atr.Value = FormatearDatoParaCFD(CPUnidadPeso);
				nodo.Attributes.Append(atr);
				cadenaOriginal += atr.Value.Trim() + "|";

			}
			if(CPPesoNetoTotal != 0)
			{
				atr = doc.CreateAttribute("PesoNetoTotal");
				atr.Value = CPPesoNetoTotal.ToString();
				nodo.Attributes.Append(atr);
				cadenaOriginal += atr.Value.Trim() + "|";
			}
			if(CPNumTotalMercancias != 0)
			{
				atr = doc.CreateAttribute("NumTotalMercancias");
				atr.Value = CPNumTotalMercancias.ToString();
				nodo.Attributes.Append(atr);
				cadenaOriginal += atr.Value.Trim() + "|";
			}
			if (!string.IsNullOrEmpty(CPCargoPorTasacion))
			{
				atr = doc.CreateAttribute("CargoPorTasacion");
				atr.Value = FormatearDatoParaCFD(CPCargoPorTasacion);
				nodo.Attributes.Append(atr);
				cadenaOriginal += atr.Value.Trim() + "|";

			}
			// Each goods entry opens a Mercancia element. Its Pedimentos, GuiasIdentificacion and
			// CantidadTransporta lists each add one child element per item, even when every
			// attribute of that item is empty. Those three lists must therefore be non-null.
			foreach (CPMercancias mercancia in Mercancia)
			{
				nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "Mercancia", CCCPNS));

				if (!string.IsNullOrEmpty(mercancia.MBienesTransp))
				{
					atr = doc.CreateAttribute("BienesTransp");
					atr.Value = FormatearDatoParaCFD(mercancia.MBienesTransp);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(mercancia.MClaveSTCC))
				{
					atr = doc.CreateAttribute("ClaveSTCC");
					atr.Value = FormatearDatoParaCFD(mercancia.MClaveSTCC);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(mercancia.MDescripcion))
				{
					atr = doc.CreateAttribute("Descripcion");
					atr.Value = FormatearDatoParaCFD(mercancia.MDescripcion);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				// Zero omits Cantidad. A non-zero value is converted to text and then normalized
				// like the string fields.
				if(mercancia.MCantidad != 0)
				{
					atr = doc.CreateAttribute("Cantidad");
					atr.Value = FormatearDatoParaCFD(mercancia.MCantidad.ToString());
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";
				}
				if (!string.IsNullOrEmpty(mercancia.MClaveUnidad))
				{
					atr = doc.CreateAttribute("ClaveUnidad");
					atr.Value = FormatearDatoParaCFD(mercancia.MClaveUnidad);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(mercancia.MUnidad))
				{
					atr = doc.CreateAttribute("Unidad");
					atr.Value = FormatearDatoParaCFD(mercancia.MUnidad);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(mercancia.MDimensiones))
				{
					atr = doc.CreateAttribute("Dimensiones");
					atr.Value = FormatearDatoParaCFD(mercancia.MDimensiones);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				// MaterialPeligroso is written only when the value is exactly "Sí", with the
				// accent. The comparison is ordinal and case-sensitive, so "No", "si" or an empty
				// value all leave the attribute out, while CveMaterialPeligroso below is still
				// written if set.
				if (mercancia.MMaterialPeligroso == "Sí")
				{
					atr = doc.CreateAttribute("MaterialPeligroso");
					atr.Value = FormatearDatoParaCFD(mercancia.MMaterialPeligroso);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(mercancia.MCveMaterialPeligroso))
				{
					atr = doc.CreateAttribute("CveMaterialPeligroso");
					atr.Value = FormatearDatoParaCFD(mercancia.MCveMaterialPeligroso);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(mercancia.MEmbalaje))
				{
					atr = doc.CreateAttribute("Embalaje");
					atr.Value = FormatearDatoParaCFD(mercancia.MEmbalaje);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(mercancia.MDescripEmbalaje))
				{
					atr = doc.CreateAttribute("DescripEmbalaje");
					atr.Value = FormatearDatoParaCFD(mercancia.MDescripEmbalaje);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				// PesoEnKg is written straight from decimal.ToString(), without the string
				// normalizer, and is omitted at zero.
				if(mercancia.MPesoEnKg != 0)
				{
					atr = doc.CreateAttribute("PesoEnKg");
					atr.Value = mercancia.MPesoEnKg.ToString();
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";
				}
				if (!string.IsNullOrEmpty(mercancia.MValorMercancia))
				{
					atr = doc.CreateAttribute("ValorMercancia");
					atr.Value = FormatearDatoParaCFD(mercancia.MValorMercancia);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(mercancia.MMoneda))
				{
					atr = doc.CreateAttribute("Moneda");
					atr.Value = FormatearDatoParaCFD(mercancia.MMoneda);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(mercancia.MFraccionArancelaria))
				{
					atr = doc.CreateAttribute("FraccionArancelaria");
					atr.Value = FormatearDatoParaCFD(mercancia.MFraccionArancelaria);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(mercancia.MUUIDComercioExt))
				{
					atr = doc.CreateAttribute("UUIDComercioExt");
					atr.Value = FormatearDatoParaCFD(mercancia.MUUIDComercioExt);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				// One Pedimentos element per item. Pedimento is assigned as given, not through
				// FormatearDatoParaCFD, so tabs or repeated spaces inside it reach the attribute
				// unchanged; only the chain copy is trimmed.
				foreach (CPPedimentos CPPedimento in mercancia.MPedimentos)
				{
					nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "Pedimentos", CCCPNS));

					if (!string.IsNullOrEmpty(CPPedimento.Pedimento))
					{
						atr = doc.CreateAttribute("Pedimento");
						atr.Value = CPPedimento.Pedimento;
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					nodo = (XmlElement)nodo.ParentNode;
				}
				// Each guide gets its own GuiasIdentificacion element. PesoGuiaIdentificacion is a
				// string here, so it is skipped when empty, not when zero.
				foreach(CPGuiasIdentificacion CPGuiaIdentificacion in mercancia.MGuiasIdentificacion)
				{
					nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "GuiasIdentificacion", CCCPNS));

					if (!string.IsNullOrEmpty(CPGuiaIdentificacion.NumeroGuiaIdentificacion))
					{
						atr = doc.CreateAttribute("NumeroGuiaIdentificacion");
						atr.Value = FormatearDatoParaCFD(CPGuiaIdentificacion.NumeroGuiaIdentificacion);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(CPGuiaIdentificacion.DescripGuiaIdentificacion))
					{
						atr = doc.CreateAttribute("DescripGuiaIdentificacion");
						atr.Value = FormatearDatoParaCFD(CPGuiaIdentificacion.DescripGuiaIdentificacion);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(CPGuiaIdentificacion.PesoGuiaIdentificacion))
					{
						atr = doc.CreateAttribute("PesoGuiaIdentificacion");
						atr.Value = FormatearDatoParaCFD(CPGuiaIdentificacion.PesoGuiaIdentificacion);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					nodo = (XmlElement)nodo.ParentNode;
               }
				// Each item adds one CantidadTransporta element. Its Cantidad is written as raw
				// numeric text and omitted at zero, while the origin, destination and transport
				// key strings are normalized.
				foreach (CPCantidadTransporta CPCantidadTransporta in mercancia.MCantidadTransporta)
				{
					nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "CantidadTransporta", CCCPNS));

					if(CPCantidadTransporta.Cantidad != 0)
					{
						atr = doc.CreateAttribute("Cantidad");
						atr.Value = CPCantidadTransporta.Cantidad.ToString();
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";
					}
					if (!string.IsNullOrEmpty(CPCantidadTransporta.IDOrigen))
					{
						atr = doc.CreateAttribute("IDOrigen");
						atr.Value = FormatearDatoParaCFD(CPCantidadTransporta.IDOrigen);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(CPCantidadTransporta.IDDestino))
					{
						atr = doc.CreateAttribute("IDDestino");
						atr.Value = FormatearDatoParaCFD(CPCantidadTransporta.IDDestino);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(CPCantidadTransporta.CvesTransporte))
					{
						atr = doc.CreateAttribute("CvesTransporte");
						atr.Value = FormatearDatoParaCFD(CPCantidadTransporta.CvesTransporte);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					nodo = (XmlElement)nodo.ParentNode;
               }
				// DetalleMercancia exists only when MPesoBruto is non-zero. A unit, net weight,
				// tare or piece count set alongside a zero gross weight is dropped from both the
				// XML and the chain.
				if (mercancia.MPesoBruto != 0)
				{
					nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "DetalleMercancia", CCCPNS));
               
					if (!string.IsNullOrEmpty(mercancia.MUnidadPeso))
					{
						atr = doc.CreateAttribute("UnidadPeso");
						atr.Value = FormatearDatoParaCFD(mercancia.MUnidadPeso);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if(mercancia.MPesoBruto != 0)
					{
						atr = doc.CreateAttribute("PesoBruto");
						atr.Value = mercancia.MPesoBruto.ToString();
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";
					}
					if(mercancia.MPesoNeto != 0)
					{
						atr = doc.CreateAttribute("PesoNeto");
						atr.Value = mercancia.MPesoNeto.ToString();
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";
					}
					if (mercancia.MPesoTara != 0)
					{
						atr = doc.CreateAttribute("PesoTara");
						atr.Value = mercancia.MPesoTara.ToString();
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";
					}
					if(mercancia.MNumPiezas != 0)
					{
						atr = doc.CreateAttribute("NumPiezas");
						atr.Value = mercancia.MNumPiezas.ToString();
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";
					}
					// Climbs from DetalleMercancia back to Mercancia so the ascent after it lands
					// on Mercancias.
					nodo = (XmlElement)nodo.ParentNode;
				}
				// Returns to Mercancias, so the next Mercancia and, after the loop, every
				// transport branch attach there.
				nodo = (XmlElement)nodo.ParentNode;
			}

			// Autotransporte
			if (!string.IsNullOrEmpty(CPAPermSCT))
			{
				// Autotransporte is appended under Mercancias. PermSCT is checked again inside,
				// but the block is only entered when it is non-empty.
				nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "Autotransporte", CCCPNS));
				if(!string.IsNullOrEmpty(CPAPermSCT))
				{
					atr = doc.CreateAttribute("PermSCT");
					atr.Value = FormatearDatoParaCFD(CPAPermSCT);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPANumPermisoSCT))
				{
					atr = doc.CreateAttribute("NumPermisoSCT");
					atr.Value = FormatearDatoParaCFD(CPANumPermisoSCT);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				// IdentificacionVehicular is always created inside Autotransporte. Its attributes
				// appear only when CPConfigVehicular is set, so an empty configuration leaves an
				// empty element.
				nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "IdentificacionVehicular", CCCPNS));
				if (!string.IsNullOrEmpty(CPConfigVehicular))
				{
					if (!string.IsNullOrEmpty(CPConfigVehicular))
					{
						atr = doc.CreateAttribute("ConfigVehicular");
						atr.Value = FormatearDatoParaCFD(CPConfigVehicular);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(CPPlacaVM))
					{
						atr = doc.CreateAttribute("PlacaVM");
						atr.Value = FormatearDatoParaCFD(CPPlacaVM);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if(!string.IsNullOrEmpty(CPAnioModeloVM.ToString()) || CPAnioModeloVM > 0)
					{
						atr = doc.CreateAttribute("AnioModeloVM");
						atr.Value = CPAnioModeloVM.ToString();
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";
					}
				}
				// Climbs from IdentificacionVehicular to Autotransporte before adding Seguros.
				// Seguros is likewise always created, with each insurance attribute optional.
				nodo = (XmlElement)nodo.ParentNode;
				nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "Seguros", CCCPNS));
				if (!string.IsNullOrEmpty(CPAseguraRespCivil))
				{
					atr = doc.CreateAttribute("AseguraRespCivil");
					atr.Value = FormatearDatoParaCFD(CPAseguraRespCivil);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPPolizaRespCivil))
				{
					atr = doc.CreateAttribute("PolizaRespCivil");
					atr.Value = FormatearDatoParaCFD(CPPolizaRespCivil);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPAseguraMedAmbiente))
				{
					atr = doc.CreateAttribute("AseguraMedAmbiente");
					atr.Value = FormatearDatoParaCFD(CPAseguraMedAmbiente);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPPolizaMedAmbiente))
				{
					atr = doc.CreateAttribute("PolizaMedAmbiente");
					atr.Value = FormatearDatoParaCFD(CPPolizaMedAmbiente);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPAseguraCarga))
				{
					atr = doc.CreateAttribute("AseguraCarga");
					atr.Value = FormatearDatoParaCFD(CPAseguraCarga);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPPolizaCarga))
				{
					atr = doc.CreateAttribute("PolizaCarga");
					atr.Value = FormatearDatoParaCFD(CPPolizaCarga);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPPrimaSeguro))
				{
					atr = doc.CreateAttribute("PrimaSeguro");
					atr.Value = FormatearDatoParaCFD(CPPrimaSeguro);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				nodo = (XmlElement)nodo.ParentNode;
				// Every trailer with a subtype or a plate gets its own Remolques wrapper holding a
				// single Remolque, so two trailers give two Remolques siblings. A trailer with
				// both fields empty adds nothing.
				foreach (CPRemolques CPRemolques in Remolques)
				{
					if(!string.IsNullOrEmpty(CPRemolques.SubTipoRem) || !string.IsNullOrEmpty(CPRemolques.Placa))
					{
						nodo = (XmlElement) nodo.AppendChild(doc.CreateElement("cartaporte20", "Remolques", CCCPNS));
						nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "Remolque", CCCPNS));
						if (!string.IsNullOrEmpty(CPRemolques.SubTipoRem))
						{
							atr = doc.CreateAttribute("SubTipoRem");
							atr.Value = FormatearDatoParaCFD(CPRemolques.SubTipoRem);
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";

						}
						if (!string.IsNullOrEmpty(CPRemolques.Placa))
						{
							atr = doc.CreateAttribute("Placa");
							atr.Value = FormatearDatoParaCFD(CPRemolques.Placa);
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";

						}
						// Two ascents are needed here: from Remolque to its Remolques wrapper,
						// then from the wrapper to Autotransporte.
						nodo = (XmlElement)nodo.ParentNode;
						nodo = (XmlElement)nodo.ParentNode;
					}
				}
				// Leaves Autotransporte for Mercancias, so the maritime, air and rail branches
				// that follow become its siblings.
				nodo = (XmlElement)nodo.ParentNode;
			}
			// transporte maritimo
			if (!string.IsNullOrEmpty(CPTipoEmbarcacion))
			{
				// TransporteMaritimo is appended under Mercancias. The permit and insurance
				// attributes are written before TipoEmbarcacion even though TipoEmbarcacion is the
				// field that opens the block.
				nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "TransporteMaritimo", CCCPNS));

				if (!string.IsNullOrEmpty(CPTMPermSCT))
				{
					atr = doc.CreateAttribute("PermSCT");
					atr.Value = FormatearDatoParaCFD(CPTMPermSCT);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPTMNumPermisoSCT))
				{
					atr = doc.CreateAttribute("NumPermisoSCT");
					atr.Value = FormatearDatoParaCFD(CPTMNumPermisoSCT);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPTMNombreAseg))
				{
					atr = doc.CreateAttribute("NombreAseg");
					atr.Value = FormatearDatoParaCFD(CPTMNombreAseg);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPTMNumPolizaSeguro))
				{
					atr = doc.CreateAttribute("NumPolizaSeguro");
					atr.Value = FormatearDatoParaCFD(CPTMNumPolizaSeguro);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPTipoEmbarcacion))
				{
					atr = doc.CreateAttribute("TipoEmbarcacion");
					atr.Value = FormatearDatoParaCFD(CPTipoEmbarcacion);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPMatricula))
				{
					atr = doc.CreateAttribute("Matricula");
					atr.Value = FormatearDatoParaCFD(CPMatricula);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPNumeroOMI))
				{
					atr = doc.CreateAttribute("NumeroOMI");
					atr.Value = FormatearDatoParaCFD(CPNumeroOMI);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				// The year is an int, and 0 leaves AnioEmbarcacion out. The length, beam, draft
				// and gross-tonnage decimals below follow the same zero rule and are written with
				// plain ToString().
				if (CPAnioEmbarcacion != 0)
				{
					atr = doc.CreateAttribute("AnioEmbarcacion");
					atr.Value = CPAnioEmbarcacion.ToString();
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPNombreEmbarc))
				{
					atr = doc.CreateAttribute("NombreEmbarc");
					atr.Value = FormatearDatoParaCFD(CPNombreEmbarc);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPNacionalidadEmbarc))
				{
					atr = doc.CreateAttribute("NacionalidadEmbarc");
					atr.Value = FormatearDatoParaCFD(CPNacionalidadEmbarc);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (CPUnidadesDeArqBruto != 0)
				{
					atr = doc.CreateAttribute("UnidadesDeArqBruto");
					atr.Value = CPUnidadesDeArqBruto.ToString();
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPTipoCarga))
				{
					atr = doc.CreateAttribute("TipoCarga");
					atr.Value = FormatearDatoParaCFD(CPTipoCarga);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPNumCertITC))
				{
					atr = doc.CreateAttribute("NumCertITC");
					atr.Value = FormatearDatoParaCFD(CPNumCertITC);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (CPEslora != 0)
				{
					atr = doc.CreateAttribute("Eslora");
					atr.Value = CPEslora.ToString();
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if(CPManga != 0)
				{
					atr = doc.CreateAttribute("Manga");
					atr.Value = CPManga.ToString();
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";
				}
				if(CPCalado != 0)
				{
					atr = doc.CreateAttribute("Calado");
					atr.Value = CPCalado.ToString();
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";
				}
				if (!string.IsNullOrEmpty(CPLineaNaviera))
				{
					atr = doc.CreateAttribute("LineaNaviera");
					atr.Value = FormatearDatoParaCFD(CPLineaNaviera);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPNombreAgenteNaviero))
				{
					atr = doc.CreateAttribute("NombreAgenteNaviero");
					atr.Value = FormatearDatoParaCFD(CPNombreAgenteNaviero);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPNumAutorizacionNaviero))
				{
					atr = doc.CreateAttribute("NumAutorizacionNaviero");
					atr.Value = FormatearDatoParaCFD(CPNumAutorizacionNaviero);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPNumViaje))
				{
					atr = doc.CreateAttribute("NumViaje");
					atr.Value = FormatearDatoParaCFD(CPNumViaje);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPNumConocEmbarc))
				{
					atr = doc.CreateAttribute("NumConocEmbarc");
					atr.Value = FormatearDatoParaCFD(CPNumConocEmbarc);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				// One Contenedor per entry, with up to three optional attributes each. The cursor
				// climbs back to TransporteMaritimo after every container.
				foreach (CPTMContenedor contenedor in TMContenedor)
				{
					nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "Contenedor", CCCPNS));

					if (!string.IsNullOrEmpty(contenedor.MatriculaContenedor))
					{
						atr = doc.CreateAttribute("MatriculaContenedor");
						atr.Value = FormatearDatoParaCFD(contenedor.MatriculaContenedor);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(contenedor.TipoContenedor))
					{
						atr = doc.CreateAttribute("TipoContenedor");
						atr.Value = FormatearDatoParaCFD(contenedor.TipoContenedor);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(contenedor.NumPrecinto))
					{
						atr = doc.CreateAttribute("NumPrecinto");
						atr.Value = FormatearDatoParaCFD(contenedor.NumPrecinto);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					nodo = (XmlElement)nodo.ParentNode;
				}
				// Leaves TransporteMaritimo for Mercancias.
				nodo = (XmlElement)nodo.ParentNode;
			}
			// transporte aereo
			if (!string.IsNullOrEmpty(CPTAPermSCT))
			{
				// TransporteAereo is appended under Mercancias. It also carries the shipper's tax
				// data (RFC, foreign id, fiscal residence, name) as attributes, in the order
				// shown.
				nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "TransporteAereo", CCCPNS));

				if (!string.IsNullOrEmpty(CPTAPermSCT))
				{
					atr = doc.CreateAttribute("PermSCT");
					atr.Value = FormatearDatoParaCFD(CPTAPermSCT);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPTANumPermisoSCT))
				{
					atr = doc.CreateAttribute("NumPermisoSCT");
					atr.Value = FormatearDatoParaCFD(CPTANumPermisoSCT);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPMatriculaAeronave))
				{
					atr = doc.CreateAttribute("MatriculaAeronave");
					atr.Value = FormatearDatoParaCFD(CPMatriculaAeronave);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPTANombreAseg))
				{
					atr = doc.CreateAttribute("NombreAseg");
					atr.Value = FormatearDatoParaCFD(CPTANombreAseg);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPTANumPolizaSeguro))
				{
					atr = doc.CreateAttribute("NumPolizaSeguro");
					atr.Value = FormatearDatoParaCFD(CPTANumPolizaSeguro);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPNumeroGuia))
				{
					atr = doc.CreateAttribute("NumeroGuia");
					atr.Value = FormatearDatoParaCFD(CPNumeroGuia);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPLugarContrato))
				{
					atr = doc.CreateAttribute("LugarContrato");
					atr.Value = FormatearDatoParaCFD(CPLugarContrato);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPCodigoTransportista))
				{
					atr = doc.CreateAttribute("CodigoTransportista");
					atr.Value = FormatearDatoParaCFD(CPCodigoTransportista);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPRFCEmbarcador))
				{
					atr = doc.CreateAttribute("RFCEmbarcador");
					atr.Value = FormatearDatoParaCFD(CPRFCEmbarcador);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPNumRegIdTribEmbarc))
				{
					atr = doc.CreateAttribute("NumRegIdTribEmbarc");
					atr.Value = FormatearDatoParaCFD(CPNumRegIdTribEmbarc);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPResidenciaFiscalEmbarc))
				{
					atr = doc.CreateAttribute("ResidenciaFiscalEmbarc");
					atr.Value = FormatearDatoParaCFD(CPResidenciaFiscalEmbarc);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPNombreEmbarcador))
				{
					atr = doc.CreateAttribute("NombreEmbarcador");
					atr.Value = FormatearDatoParaCFD(CPNombreEmbarcador);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				// Leaves TransporteAereo for Mercancias.
				nodo = (XmlElement)nodo.ParentNode;
			}
			// transporte ferroviario
			if (!string.IsNullOrEmpty(CPTipoDeServicio))
			{
				// TransporteFerroviario is appended under Mercancias and opened by TipoDeServicio.
				// Its insurance attributes are optional.
				nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "TransporteFerroviario", CCCPNS));

				if (!string.IsNullOrEmpty(CPTipoDeServicio))
				{
					atr = doc.CreateAttribute("TipoDeServicio");
					atr.Value = FormatearDatoParaCFD(CPTipoDeServicio);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPTipoDeTrafico))
				{
					atr = doc.CreateAttribute("TipoDeTrafico");
					atr.Value = FormatearDatoParaCFD(CPTipoDeTrafico);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPTFNombreAseg))
				{
					atr = doc.CreateAttribute("NombreAseg");
					atr.Value = FormatearDatoParaCFD(CPTFNombreAseg);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				if (!string.IsNullOrEmpty(CPTFNumPolizaSeguro))
				{
					atr = doc.CreateAttribute("NumPolizaSeguro");
					atr.Value = FormatearDatoParaCFD(CPTFNumPolizaSeguro);
					nodo.Attributes.Append(atr);
					cadenaOriginal += atr.Value.Trim() + "|";

				}
				// Each right-of-way adds a DerechosDePaso element and then climbs back to
				// TransporteFerroviario.
				foreach (CPDerechosDePaso CPDerechoDePaso in TFDerechosDePaso)
				{
					nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "DerechosDePaso", CCCPNS));

					if (!string.IsNullOrEmpty(CPDerechoDePaso.TipoDerechoDePaso))
					{
						atr = doc.CreateAttribute("TipoDerechoDePaso");
						atr.Value = FormatearDatoParaCFD(CPDerechoDePaso.TipoDerechoDePaso);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(CPDerechoDePaso.KilometrajePagado.ToString()) || CPDerechoDePaso.KilometrajePagado != "0")
					{
						atr = doc.CreateAttribute("KilometrajePagado");
						atr.Value = FormatearDatoParaCFD(CPDerechoDePaso.KilometrajePagado.ToString());
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}

					nodo = (XmlElement)nodo.ParentNode;
				}
				// Each rail car adds a Carro element. Its ToneladasNetasCarro is omitted at zero,
				// and a non-zero value is converted to text before normalizing.
				foreach (CPCarro CPCarros in TFCarro)
				{
					nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "Carro", CCCPNS));

					if (!string.IsNullOrEmpty(CPCarros.TipoCarro))
					{
						atr = doc.CreateAttribute("TipoCarro");
						atr.Value = FormatearDatoParaCFD(CPCarros.TipoCarro);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(CPCarros.MatriculaCarro))
					{
						atr = doc.CreateAttribute("MatriculaCarro");
						atr.Value = FormatearDatoParaCFD(CPCarros.MatriculaCarro);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(CPCarros.GuiaCarro))
					{
						atr = doc.CreateAttribute("GuiaCarro");
						atr.Value = FormatearDatoParaCFD(CPCarros.GuiaCarro);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if(CPCarros.ToneladasNetasCarro != 0)
					{
						atr = doc.CreateAttribute("ToneladasNetasCarro");
						atr.Value = FormatearDatoParaCFD(CPCarros.ToneladasNetasCarro.ToString());
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";
					}
					// The car's own containers nest one level deeper than Carro. Each Contenedor
					// climbs back to Carro, and the car then climbs back to TransporteFerroviario.
					foreach (CPCContenedor CPCContenedor in CPCarros.CPCarroContenedor)
					{
						nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "Contenedor", CCCPNS));

						if (!string.IsNullOrEmpty(CPCContenedor.TipoContenedor))
						{
							atr = doc.CreateAttribute("TipoContenedor");
							atr.Value = FormatearDatoParaCFD(CPCContenedor.TipoContenedor);
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";

						}
						if(CPCContenedor.PesoContenedorVacio != 0)
						{
							atr = doc.CreateAttribute("PesoContenedorVacio");
							atr.Value = FormatearDatoParaCFD(CPCContenedor.PesoContenedorVacio.ToString());
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";
						}
						if(CPCContenedor.PesoNetoMercancia != 0)
						{
							atr = doc.CreateAttribute("PesoNetoMercancia");
							atr.Value = FormatearDatoParaCFD(CPCContenedor.PesoNetoMercancia.ToString());
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";
						}
						nodo = (XmlElement)nodo.ParentNode;
					}
					nodo = (XmlElement)nodo.ParentNode;
				}
				// Leaves TransporteFerroviario for Mercancias.
				nodo = (XmlElement) nodo.ParentNode;
			}
			// Whichever transport branches ran, the cursor is back on Mercancias here. This ascent
			// returns it to the root, so FiguraTransporte becomes a sibling of Mercancias, not its
			// child.
			nodo = (XmlElement)nodo.ParentNode;

			// FiguraTransporte is always created, even when TiposFigura is empty or all its
			// entries are skipped.
			nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "FiguraTransporte", CCCPNS));

			foreach (CPTiposFigura CPTipoFigura in TiposFigura)
			{
				// Entries with an empty TipoFigura are skipped entirely, including their transport
				// parts and address.
				if (!string.IsNullOrEmpty(CPTipoFigura.TipoFigura))
				{
					nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "TiposFigura", CCCPNS));

					if (!string.IsNullOrEmpty(CPTipoFigura.TipoFigura))
					{
						atr = doc.CreateAttribute("TipoFigura");
						atr.Value = FormatearDatoParaCFD(CPTipoFigura.TipoFigura);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(CPTipoFigura.RFCFigura))
					{
						atr = doc.CreateAttribute("RFCFigura");
						atr.Value = FormatearDatoParaCFD(CPTipoFigura.RFCFigura);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(CPTipoFigura.NumLicencia))
					{
						atr = doc.CreateAttribute("NumLicencia");
						atr.Value = FormatearDatoParaCFD(CPTipoFigura.NumLicencia);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(CPTipoFigura.NombreFigura))
					{
						atr = doc.CreateAttribute("NombreFigura");
						atr.Value = FormatearDatoParaCFD(CPTipoFigura.NombreFigura);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(CPTipoFigura.NumRegIdTribFigura))
					{
						atr = doc.CreateAttribute("NumRegIdTribFigura");
						atr.Value = FormatearDatoParaCFD(CPTipoFigura.NumRegIdTribFigura);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					if (!string.IsNullOrEmpty(CPTipoFigura.ResidenciaFiscalFigura))
					{
						atr = doc.CreateAttribute("ResidenciaFiscalFigura");
						atr.Value = FormatearDatoParaCFD(CPTipoFigura.ResidenciaFiscalFigura);
						nodo.Attributes.Append(atr);
						cadenaOriginal += atr.Value.Trim() + "|";

					}
					// A transport part creates a PartesTransporte element only when
					// ParteTransporte is non-empty. Each element climbs straight back to
					// TiposFigura.
					foreach (CPPartesTransporte CPParteTransporte in CPTipoFigura.PartesTransporte)
					{
						if (!string.IsNullOrEmpty(CPParteTransporte.ParteTransporte))
						{
							nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "PartesTransporte", CCCPNS));

							if (!string.IsNullOrEmpty(CPParteTransporte.ParteTransporte))
							{
								atr = doc.CreateAttribute("ParteTransporte");
								atr.Value = FormatearDatoParaCFD(CPParteTransporte.ParteTransporte);
								nodo.Attributes.Append(atr);
								cadenaOriginal += atr.Value.Trim() + "|";

							}
							nodo = (XmlElement)nodo.ParentNode;
						}
					}
					// As with Ubicacion, the address block depends on the postal code: without
					// TFCodigoPostal no Domicilio is written for this figure.
					if (!string.IsNullOrEmpty(CPTipoFigura.TFCodigoPostal))
					{
						nodo = (XmlElement)nodo.AppendChild(doc.CreateElement("cartaporte20", "Domicilio", CCCPNS));

						// These address values are assigned as given, without
						// FormatearDatoParaCFD, unlike the Ubicacion address. Inner tabs or
						// repeated spaces stay in the attribute, and only the chain copy is
						// trimmed.
						if (!string.IsNullOrEmpty(CPTipoFigura.TFCalle))
						{
							atr = doc.CreateAttribute("Calle");
							atr.Value = CPTipoFigura.TFCalle;
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";

						}
						if (!string.IsNullOrEmpty(CPTipoFigura.TFNumeroExterior))
						{
							atr = doc.CreateAttribute("NumeroExterior");
							atr.Value = CPTipoFigura.TFNumeroExterior;
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";

						}
						if (!string.IsNullOrEmpty(CPTipoFigura.TFNumeroInterior))
						{
							atr = doc.CreateAttribute("NumeroInterior");
							atr.Value = CPTipoFigura.TFNumeroInterior;
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";

						}
						if (!string.IsNullOrEmpty(CPTipoFigura.TFColonia))
						{
							atr = doc.CreateAttribute("Colonia");
							atr.Value = CPTipoFigura.TFColonia;
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";

						}
						if (!string.IsNullOrEmpty(CPTipoFigura.TFLocalidad))
						{
							atr = doc.CreateAttribute("Localidad");
							atr.Value = CPTipoFigura.TFLocalidad;
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";

						}
						if (!string.IsNullOrEmpty(CPTipoFigura.TFReferencia))
						{
							atr = doc.CreateAttribute("Referencia");
							atr.Value = CPTipoFigura.TFReferencia;
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";

						}
						if (!string.IsNullOrEmpty(CPTipoFigura.TFMunicipio))
						{
							atr = doc.CreateAttribute("Municipio");
							atr.Value = CPTipoFigura.TFMunicipio;
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";

						}
						if (!string.IsNullOrEmpty(CPTipoFigura.TFEstado))
						{
							atr = doc.CreateAttribute("Estado");
							atr.Value = CPTipoFigura.TFEstado;
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";

						}
						if (!string.IsNullOrEmpty(CPTipoFigura.TFPais))
						{
							atr = doc.CreateAttribute("Pais");
							atr.Value = CPTipoFigura.TFPais;
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";

						}
						if (!string.IsNullOrEmpty(CPTipoFigura.TFCodigoPostal))
						{
							atr = doc.CreateAttribute("CodigoPostal");
							atr.Value = CPTipoFigura.TFCodigoPostal;
							nodo.Attributes.Append(atr);
							cadenaOriginal += atr.Value.Trim() + "|";

						}
						nodo = (XmlElement)nodo.ParentNode;
					}
					// Climbs from TiposFigura back to FiguraTransporte so the next figure becomes
					// its sibling.
					nodo = (XmlElement)nodo.ParentNode;
				}

			}
			// Final ascent to the root. The cursor is not used after this point, because the
			// document is already complete.
			nodo = (XmlElement)nodo.ParentNode;
			// The closing pipe gives the chain a double-pipe ending to match the double-pipe
			// start. For example, "||2.0|" becomes "||2.0||".
			cadenaOriginal += "|";
			return doc;
		}

		/// <summary>
		/// Normalizes a value for the XML and the chain. Null becomes "". Form feed, newline,
		/// carriage return and tab each become a space. XML special characters are kept as they
		/// are. The result is trimmed and runs of spaces are folded into one. For example, "
		/// a\t\tb " gives "a b".
		/// </summary>
		private string FormatearDatoParaCFD(string dato)
		{
            #region Paso 1

            dato = dato ?? "";
            // Environment.NewLine ("\r\n" on Windows) is replaced before its parts, so "a\r\nb"
            // becomes "a b" at once. The folding step would give the same result anyway.
            dato = dato.Replace(Environment.NewLine, " ");
            dato = dato.Replace("\f", " "); //Salto de pagina
            dato = dato.Replace("\n", " "); //Salto de linea
            dato = dato.Replace("\r", " "); //Retorno de carro
            dato = dato.Replace("\t", " "); //Tabulador

            // XML special characters are kept as they are. The XML writer escapes them when the
            // document is serialized.

            #endregion

            // Eliminar espacios al principio y al final de la cadena
            dato = dato.Trim();

            #region Paso 2

            const RegexOptions OPCIONES_EXP_REG = RegexOptions.None;
            // Only runs of the ASCII space are folded. Trim has already run, so folding cannot
            // leave a leading or trailing space; for example, "x    y" becomes "x y".
            Regex regex = new Regex("[ ]{2,}", OPCIONES_EXP_REG);
            dato = regex.Replace(dato, " ");

            #endregion

            return dato;
		}

		/// <summary>
		/// Checks only idCP. It clears earlier messages and then tries int.Parse. A value that
		/// parses, such as "15", is kept. One that fails, such as "" after Inicializar, "abc", null
		/// or a number too large for int, is replaced by the next id from cfd_cp_CartaPorte when
		/// inserting and is recorded as an error for any other operation. Returns true when no
		/// error was recorded.
		/// </summary>
		public bool Validar(DAConexion cnx, TipoAfectacionBD tipoAfectacionBD)
		{
			mensajesSistema.Inicializar();

			bool huboError = false;

			try
			{
				int.Parse( idCP );
			}
			catch
			{
				if (tipoAfectacionBD == TipoAfectacionBD.Insertar)
                {
					// Writes the new id back through the property, so the Insertar that follows,
					// and every child insert it makes, uses this id.
					idCP = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_cp", "cfd_cp_CartaPorte").ToString();
				}
				else
				{
					huboError = true;
					mensajesSistema.RegistrarMensaje("IdCP debe ser numérico");
				}
			}

			if(tipoAfectacionBD == TipoAfectacionBD.Borrar)
			{
				return !huboError;
			}
			return !huboError;
		}

		/// <summary>
		/// Persists the record under idCFD within one transaction. It inserts the CartaPorte row,
		/// each Ubicacion, one Mercancias row with a fresh id_merc and each Mercancia. Then come
		/// the Autotransporte and maritime rows with their children when their switch fields are
		/// set, and finally each TiposFigura. A child failure copies that child's messages here and
		/// throws, and the catch records the text and returns false.
		/// </summary>
		public bool Insertar( DAConexion cnx, string idCFD)
		{
			string SQL;
			bool LocalTran = false;

			// Validation runs before the transaction is opened, so the id lookup for a new idCP
			// happens outside it.
			if (!Validar(cnx, TipoAfectacionBD.Insertar))
			{
				return false;
			}
			try
			{
				// The returned flag decides whether this method commits or rolls back. When it is
				// false, neither CommitTransaction nor RollbackTransaction is called here.
				LocalTran = cnx.BeginTransaction();

				#region INGRESO CARTAPORTE
				// The column list and the value list must stay in the same order.
				// PaisOrigenDestino comes before EntradaSalidaMerc in both, which is not the order
				// the XML uses.
				SQL = " insert into cfd_cp_CartaPorte " +
						"(              id_cfd," +
						"              id_cp," +
						"              Version," +
						"              TranspInternac," +
						"               PaisOrigenDestino," +
						"               EntradaSalidaMerc," +
						"               ViaEntradaSalida," +
						"               TotalDistRec)" +
						" values ( " + DAUtileriasSQL.NumeroParaSQL(idCFD) + "," +
						"           " + DAUtileriasSQL.NumeroParaSQL(idCP) + "," +
						"           " + DAUtileriasSQL.NumeroParaSQL(CPVersion) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPTranspInternac) + ", ";

				// An empty country is stored as SQL null instead of an empty string. Any other
				// value, including null, goes through CadenaParaSQL.
				if(CPPaisOrigenDestino != "")
				{
					SQL += "          " + DAUtileriasSQL.CadenaParaSQL(CPPaisOrigenDestino) + ", ";
				}
				else
				{
					SQL += "          " + "null" + ", ";
				}
				SQL += "          " + DAUtileriasSQL.CadenaParaSQL(CPEntradaSalidaMerc) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPViaEntradaSalida) + ", ";

				// The distance is stored only when positive; 0 or a negative value becomes null.
				// The number is sent through CadenaParaSQL as text, not through NumeroParaSQL.
				if (CPTotalDistRec > 0)
				{
					SQL += "          " + DAUtileriasSQL.CadenaParaSQL(CPTotalDistRec.ToString()) + ") ";
				}
				else
				{
					SQL += "          " + "null" + ") ";
				}
				cnx.ExecuteNonQuery(SQL);
				#endregion CARTAPORTE

				#region INGRESO UBICACIONES
				foreach (CPUbicacion ubicacion in Ubicaciones)
				{
					if (!ubicacion.Insertar(cnx, idCP))
					{
						mensajesSistema.AdicionarMensajes(ubicacion.MensajesSistema);
						throw new Exception("No se pudo actualizar la información de los Conceptos: " + ubicacion.MensajesSistema.UltimoMensaje());
					}
				}
                #endregion UBICACIONES

                #region INGRESO MERCANCIAS
                string id_merc;

                // One id_merc per carta porte, taken before the Mercancias insert. It is reused as
                // a key by every Mercancia, the Autotransporte row and its trailers, and the
                // maritime row and its containers.
                id_merc = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_merc", "cfd_cp_Mercancias").ToString();

                SQL = " insert into cfd_cp_Mercancias " +
						"(              id_cp," +
						"              id_merc," +
						"              PesoBrutoTotal," +
						"              UnidadPeso," +
						"               PesoNetoTotal," +
						"               NumTotalMercancias," +
						"               CargoPorTasacion)" +
						" values ( " + DAUtileriasSQL.NumeroParaSQL(idCP) + "," +
						"           " + DAUtileriasSQL.NumeroParaSQL(id_merc) + ", ";

				// The weight and count columns below use the same rule: a value greater than zero
				// is sent as text, and zero or negative becomes null.
				if (CPPesoBrutoTotal > 0)
				{
					SQL += "          " + DAUtileriasSQL.CadenaParaSQL(CPPesoBrutoTotal.ToString()) + ", ";
				}
				else
				{
					SQL += "          " + "null" + ", ";
				}
				SQL += "          " + DAUtileriasSQL.CadenaParaSQL(CPUnidadPeso) + ", ";

				if(CPPesoNetoTotal > 0)
				{
					SQL += "          " + DAUtileriasSQL.CadenaParaSQL(CPPesoNetoTotal.ToString()) + ", ";
				}
				else
				{
					SQL += "          " + "null" + ", ";
				}
				if(CPNumTotalMercancias > 0)
				{
					SQL += "          " + DAUtileriasSQL.CadenaParaSQL(CPNumTotalMercancias.ToString()) + ", ";
				}
				else
				{
					SQL += "          " + "null" + ", ";
				}
				SQL += "          " + DAUtileriasSQL.CadenaParaSQL(CPCargoPorTasacion) + ")";
				cnx.ExecuteNonQuery(SQL);
				#endregion MERCANCIAS
				#region CONCEPTOS
				// Each goods item is inserted with both idCP and the shared id_merc. The first
				// failure throws and ends the whole insert.
				foreach (CPMercancias mercancia in Mercancia)
				{
					if (!mercancia.Insertar(cnx, idCP, id_merc))
					{
						mensajesSistema.AdicionarMensajes(mercancia.MensajesSistema);
						throw new Exception("No se pudo actualizar la información de los Conceptos: " + mercancia.MensajesSistema.UltimoMensaje());
					}
				}
				#endregion CONCEPTOS

				#region RAMA AUTOTRANSPORTE FEDERAL

				// Uses the same switch as the XML builder: without CPAPermSCT, no Autotransporte
				// row and no trailer rows are written.
				if(!string.IsNullOrEmpty(CPAPermSCT))
				{
					string id_autotransporte;
					id_autotransporte = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_autotransporte", "cfd_cp_Autotransporte").ToString();

					SQL = " insert into cfd_cp_Autotransporte " +
						"(              id_cp," +
						"              id_merc," +
						"              id_autotransporte," +
						"              PermSCT," +
						"               NumPermisoSCT," +
						"               ConfigVeh," +
						"               PlacaVM," +
						"               AnioVehVM," +
						"               AseguraRespCivil," +
						"               PolizaRespCivil," +
						"               AseguraMedAmbiente," +
						"               PolizaMedAmbiente," +
						"               AseguraCarga," +
						"               PolizaCarga," +
						"               PrimaSeguro)" +
						" values ( " + DAUtileriasSQL.NumeroParaSQL(idCP) + "," +
						"           " + DAUtileriasSQL.NumeroParaSQL(id_merc) + "," +
						"           " + DAUtileriasSQL.NumeroParaSQL(id_autotransporte) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPAPermSCT) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPANumPermisoSCT) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPConfigVehicular) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPPlacaVM) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPAnioModeloVM.ToString()) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPAseguraRespCivil) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPPolizaRespCivil) + "," +                  
						"           " + DAUtileriasSQL.CadenaParaSQL(CPAseguraMedAmbiente) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPPolizaMedAmbiente) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPAseguraCarga) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPPolizaCarga) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPPrimaSeguro) + ")";

					cnx.ExecuteNonQuery(SQL);
					#region INGRESO REMOLQUE
					// Trailers are inserted with all three keys. Unlike the XML builder, this loop
					// does not skip entries whose SubTipoRem and Placa are both empty.
					foreach (CPRemolques Remolque in Remolques)
					{
						if (!Remolque.Insertar(cnx, idCP, id_merc, id_autotransporte))
						{
							mensajesSistema.AdicionarMensajes(Remolque.MensajesSistema);
							throw new Exception("No se pudo actualizar la información de los Conceptos: " + Remolque.MensajesSistema.UltimoMensaje());
						}
					}
					#endregion REMOLQUE
				}
				#endregion RAMA AUTOTRANSPORTE FEDERAL

				#region RAMA TRANSPORTE MARITIMO
				if(!string.IsNullOrEmpty(CPTipoEmbarcacion))
				{
					string id_transportemaritimo;
					// Unlike the other id lookups, this one passes ObtenerSiguienteId a condition
					// on id_cp and id_merc.
					id_transportemaritimo = DAUtileriasSQL.ObtenerSiguienteId(cnx, "id_transportemaritimo", "cfd_cp_TransporteMaritimo", $" id_cp = {idCP} and id_merc = {id_merc}").ToString();

					SQL = " insert into cfd_cp_TransporteMaritimo " +
						"(              id_cp," +
						"              id_merc," +
						"              id_transportemaritimo," +
						"              PermSCT," +
						"               NumPermisoSCT," +
						"               NombreAseg," +
						"               NumPolizaSeguro," +
						"               TipoEmbarcacion," +
						"               Matricula," +
						"               NumeroOMI," +
						"               AnioEmbarcacion," +
						"               NombreEmbarc," +
						"               NacionalidadEmbarc," +
						"               UnidadesDeArqBruto," +
						"               TipoCarga," +
						"               NumCertITC," +
						"               Eslora," +
						"               Manga," +
						"               Calado," +
						"               LineaNaviera," +
						"               NombreAgenteNaviero," +
						"               NumAutorizacionNaviero," +
						"               NumViaje," +
						"               NumConocEmbarc)" +
						" values ( " + DAUtileriasSQL.NumeroParaSQL(idCP) + "," +
						"           " + DAUtileriasSQL.NumeroParaSQL(id_merc) + "," +
						"           " + DAUtileriasSQL.NumeroParaSQL(id_transportemaritimo) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPTMPermSCT) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPTMNumPermisoSCT) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPTMNombreAseg) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPTMNumPolizaSeguro) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPTipoEmbarcacion) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPMatricula) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPNumeroOMI) + "," +
						"           " + DAUtileriasSQL.NumeroParaSQL(CPAnioEmbarcacion.ToString()) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPNombreEmbarc) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPNacionalidadEmbarc) + "," +
						"           " + DAUtileriasSQL.NumeroParaSQL(CPUnidadesDeArqBruto.ToString()) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPTipoCarga) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPNumCertITC) + "," +
						"           " + DAUtileriasSQL.NumeroParaSQL(CPEslora.ToString()) + "," +
						"           " + DAUtileriasSQL.NumeroParaSQL(CPManga.ToString()) + "," +
						"           " + DAUtileriasSQL.NumeroParaSQL(CPCalado.ToString()) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPLineaNaviera) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPNombreAgenteNaviero) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPNumAutorizacionNaviero) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPNumViaje) + "," +
						"           " + DAUtileriasSQL.CadenaParaSQL(CPNumConocEmbarc) + ")";

					cnx.ExecuteNonQuery(SQL);

					#region INGRESO CONTENEDOR
					// Containers receive the maritime row's id along with idCP and id_merc, so
					// they must be inserted after that row.
					foreach (CPTMContenedor contenedor in TMContenedor)
					{
						if (!contenedor.Insertar(cnx, idCP, id_merc, id_transportemaritimo))
						{
							mensajesSistema.AdicionarMensajes(contenedor.MensajesSistema);
							throw new Exception("No se pudo actualizar la información de los Conceptos: " + contenedor.MensajesSistema.UltimoMensaje());
						}
					}
					#endregion CONTENEDOR
				}
                #endregion RAMA TRANSPORTE MARITIMO

                #region INGRESO TIPO FIGURA

				// Every TiposFigura entry is inserted with idCP only, including entries with an
				// empty TipoFigura that the XML builder skips.
				foreach (CPTiposFigura TipoFigura in TiposFigura)
				{
					if (!TipoFigura.Insertar(cnx, idCP))
					{
						mensajesSistema.AdicionarMensajes(TipoFigura.MensajesSistema);
						throw new Exception("No se pudo actualizar la información de los Conceptos: " + TipoFigura.MensajesSistema.UltimoMensaje());
					}
				}
				#endregion INGRESO TIPO FIGURA
				// Reached only when every insert succeeded, so a commit here covers the whole
				// carta porte.
				if (LocalTran)
				{
					cnx.CommitTransaction();
				}
				return true;
			}
			catch (Exception e)
			{
				// The exception text is recorded as the last message. For a child failure, this
				// repeats the child's last message after the messages already copied from it.
				mensajesSistema.RegistrarMensaje(e.Message);
				if (LocalTran)
				{
					cnx.RollbackTransaction();
				}
				return false;
			}
		}
		#endregion

        #region "CLASE 1"
        /// <summary>
        /// Plain container behind CPCartaPorte's properties. Its fields are public and unvalidated,
        /// so every rule about empty or zero values lives in ObtenerXMLCFDi and Insertar.
        /// </summary>
        public class RegistroDatos
		{
			public string idCP;
            public string CPVersion;
            public string CPTranspInternac;
            public string CPEntradaSalidaMerc;
            public string CPPaisOrigenDestino;
            public string CPViaEntradaSalida;
            public decimal CPTotalDistRec;
            public List<CPUbicacion> Ubicaciones;
            public decimal CPPesoBrutoTotal;
            public string CPUnidadPeso;
            public decimal CPPesoNetoTotal;
            public int CPNumTotalMercancias;
            public string CPCargoPorTasacion;
            public List<CPMercancias> Mercancia;
            public string CPAPermSCT;
            public string CPANumPermisoSCT;
            public string CPConfigVehicular;
            public string CPPlacaVM;
            public int CPAnioModeloVM;
            public string CPAseguraRespCivil;
            public string CPPolizaRespCivil;
            public string CPAseguraMedAmbiente;
            public string CPPolizaMedAmbiente;
            public string CPAseguraCarga;
            public string CPPolizaCarga;
            public string CPPrimaSeguro;
            public List<CPRemolques> Remolques;
            public string CPTMPermSCT;
            public string CPTMNumPermisoSCT;
            public string CPTMNombreAseg;
            public string CPTMNumPolizaSeguro;
		    public string CPTipoEmbarcacion;
            public string CPMatricula;
            public string CPNumeroOMI;
            public int CPAnioEmbarcacion;
            public string CPNombreEmbarc;
            public string CPNacionalidadEmbarc;
            public decimal CPUnidadesDeArqBruto;
            public string CPTipoCarga;
            public string CPNumCertITC;
            public decimal CPEslora;
            public decimal CPManga;
            public decimal CPCalado;
            public string CPLineaNaviera;
            public string CPNombreAgenteNaviero;
            public string CPNumAutorizacionNaviero;
            public string CPNumViaje;
            public string CPNumConocEmbarc;
			public List<CPTMContenedor> TMContenedor;
			public string CPTAPermSCT;
            public string CPTANumPermisoSCT;
            public string CPMatriculaAeronave;
            public string CPTANombreAseg;
            public string CPTANumPolizaSeguro;
            public string CPNumeroGuia;
            public string CPLugarContrato;
            public string CPCodigoTransportista;
            public string CPRFCEmbarcador;
            public string CPNumRegIdTribEmbarc;
            public string CPResidenciaFiscalEmbarc;
            public string CPNombreEmbarcador;
            public string CPTipoDeServicio;
            public string CPTipoDeTrafico;
            public string CPTFNombreAseg;
            public string CPTFNumPolizaSeguro;
            public List<CPDerechosDePaso> TFDerechosDePaso;
            public List<CPCarro> TFCarro;
            public List<CPTiposFigura> TiposFigura;

			/// <summary>
			/// The lists are created only here, once per instance. Inicializar is then called to
			/// set the scalar fields, and it leaves these lists as they are.
			/// </summary>
			public RegistroDatos()
			{
                Ubicaciones = new List<CPUbicacion>();
                Mercancia = new List<CPMercancias>();
                Remolques = new List<CPRemolques>();
                TMContenedor = new List<CPTMContenedor>();
                TFDerechosDePaso = new List<CPDerechosDePaso>();
                TFCarro = new List<CPCarro>();
                TiposFigura = new List<CPTiposFigura>();
                Inicializar();
            }

            /// <summary>
            /// Sets every string field to "" and every numeric field to 0. The XML builder and
            /// Insertar read these values as absent. idCP becomes "", which Validar replaces with a
            /// fresh id on the next insert.
            /// </summary>
            public void Inicializar()
			{
				idCP = "";
                CPVersion = "";
                CPTranspInternac = "";
                CPEntradaSalidaMerc = "";
                CPPaisOrigenDestino = "";
                CPViaEntradaSalida = "";
                CPTotalDistRec = 0;
                CPPesoBrutoTotal = 0;
                CPUnidadPeso = "";
                CPPesoNetoTotal = 0;
                CPNumTotalMercancias = 0;
                CPCargoPorTasacion = "";
                CPAPermSCT = "";
                CPANumPermisoSCT = "";
                CPConfigVehicular = "";
                CPPlacaVM = "";
                CPAnioModeloVM = 0;
                CPAseguraRespCivil = "";
                CPPolizaRespCivil = "";
                CPAseguraMedAmbiente = "";
                CPPolizaMedAmbiente = "";
                CPAseguraCarga = "";
                CPPolizaCarga = "";
                CPPrimaSeguro = "";
                CPTMPermSCT = "";
                CPTMNumPermisoSCT = "";
                CPTMNombreAseg = "";
                CPTMNumPolizaSeguro = "";
                CPTipoEmbarcacion = "";
                CPMatricula = "";
                CPNumeroOMI = "";
                CPAnioEmbarcacion = 0;
                CPNombreEmbarc = "";
                CPNacionalidadEmbarc = "";
                CPUnidadesDeArqBruto = 0;
                CPTipoCarga = "";
                CPNumCertITC = "";
                CPEslora = 0;
                CPManga = 0;
                CPCalado = 0;
                CPLineaNaviera = "";
                CPNombreAgenteNaviero = "";
                CPNumAutorizacionNaviero = "";
                CPNumViaje = "";
                CPNumConocEmbarc = "";
                CPTAPermSCT = "";
                CPTANumPermisoSCT = "";
                CPMatriculaAeronave = "";
                CPTANombreAseg = "";
                CPTANumPolizaSeguro = "";
                CPNumeroGuia = "";
                CPLugarContrato = "";
                CPCodigoTransportista = "";
                CPRFCEmbarcador = "";
                CPNumRegIdTribEmbarc = "";
                CPResidenciaFiscalEmbarc = "";
                CPNombreEmbarcador = "";
                CPTipoDeServicio = "";
                CPTipoDeTrafico = "";
                CPTFNombreAseg = "";
                CPTFNumPolizaSeguro = "";
            }
		}
		#endregion
	}
}
