#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="CoveredIndividualType", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("CoveredIndividual", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class CoveredIndividualType1 {
        
        private EPDPersonType1 insuredPersonField;
        
        private System.DateTime coverageStartDtField;
        
        private System.DateTime coverageEndDtField;
        
        private bool coverageEndDtFieldSpecified;
        
        public EPDPersonType1 InsuredPerson {
            get {
                return this.insuredPersonField;
            }
            set {
                this.insuredPersonField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common", DataType="date")]
        public System.DateTime CoverageStartDt {
            get {
                return this.coverageStartDtField;
            }
            set {
                this.coverageStartDtField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common", DataType="date")]
        public System.DateTime CoverageEndDt {
            get {
                return this.coverageEndDtField;
            }
            set {
                this.coverageEndDtField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CoverageEndDtSpecified {
            get {
                return this.coverageEndDtFieldSpecified;
            }
            set {
                this.coverageEndDtFieldSpecified = value;
            }
        }
    }
}

#pragma warning restore 1591
