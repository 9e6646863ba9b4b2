using System;
using System.Xml.Serialization;

namespace BrameLix.BRL
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.sat.gob.mx/ine")]
    [XmlRoot(Namespace = "http://www.sat.gob.mx/ine", IsNullable = false)]

    public class INE
    {

        private INEEntidad[] entidadField;
        [XmlAttribute(Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string schemaLocation = "http://www.sat.gob.mx/ine http://www.sat.gob.mx/sitio_internet/cfd/ine/INE11.xsd";
        private string versionField;

        private INETipoProceso tipoProcesoField;

        private INETipoComite tipoComiteField;

        private bool tipoComiteFieldSpecified;

        private int idContabilidadField;

        private bool idContabilidadFieldSpecified;

        public INE()
        {
            this.versionField = "1.1";
        }

        [System.Xml.Serialization.XmlElementAttribute("Entidad")]
        public INEEntidad[] Entidad
        {
            get
            {
                return this.entidadField;
            }
            set
            {
                this.entidadField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version
        {
            get { return this.versionField; }
            set { this.versionField = value; }
        }
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public INETipoProceso TipoProceso
        {
            get
            {
                return this.tipoProcesoField;
            }
            set
            {
                this.tipoProcesoField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public INETipoComite TipoComite
        {
            get
            {
                return this.tipoComiteField;
            }
            set
            {
                this.tipoComiteField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TipoComiteSpecified
        {
            get
            {
                return this.tipoComiteFieldSpecified;
            }
            set
            {
                this.tipoComiteFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int IdContabilidad
        {
            get
            {
                return this.idContabilidadField;
            }
            set
            {
                this.idContabilidadField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IdContabilidadSpecified
        {
            get
            {
                return this.idContabilidadFieldSpecified;
            }
            set
            {
                this.idContabilidadFieldSpecified = value;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.sat.gob.mx/ine")]
    public class INEEntidad
    {

        private INEEntidadContabilidad[] contabilidadField;

        private t_ClaveEntidad claveEntidadField;

        private INEEntidadAmbito ambitoField;

        private bool ambitoFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute("Contabilidad")]
        public INEEntidadContabilidad[] Contabilidad
        {
            get
            {
                return this.contabilidadField;
            }
            set
            {
                this.contabilidadField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public t_ClaveEntidad ClaveEntidad
        {
            get
            {
                return this.claveEntidadField;
            }
            set
            {
                this.claveEntidadField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public INEEntidadAmbito Ambito
        {
            get
            {
                return this.ambitoField;
            }
            set
            {
                this.ambitoField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AmbitoSpecified
        {
            get
            {
                return this.ambitoFieldSpecified;
            }
            set
            {
                this.ambitoFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.sat.gob.mx/ine")]
    public class INEEntidadContabilidad
    {

        private int idContabilidadField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int IdContabilidad
        {
            get
            {
                return this.idContabilidadField;
            }
            set
            {
                this.idContabilidadField = value;
            }
        }
    }
}
