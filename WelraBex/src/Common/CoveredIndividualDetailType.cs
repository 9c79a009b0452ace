#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("CoveredIndividualDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class CoveredIndividualDetailType {
        
        private CompletePersonNameDetailType completePersonNameDetailField;
        
        private string sSNField;
        
        private System.DateTime birthDtField;
        
        private bool birthDtFieldSpecified;
        
        private TINValidateNameResponseDetailType tINValidateNameResponseDetailField;
        
        private System.DateTime coverageStartDtField;
        
        private System.DateTime coverageEndDtField;
        
        private EPDErrorDetailType[] errorDetailField;
        
        public CompletePersonNameDetailType CompletePersonNameDetail {
            get {
                return this.completePersonNameDetailField;
            }
            set {
                this.completePersonNameDetailField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public string SSN {
            get {
                return this.sSNField;
            }
            set {
                this.sSNField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime BirthDt {
            get {
                return this.birthDtField;
            }
            set {
                this.birthDtField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BirthDtSpecified {
            get {
                return this.birthDtFieldSpecified;
            }
            set {
                this.birthDtFieldSpecified = value;
            }
        }
        
        public TINValidateNameResponseDetailType TINValidateNameResponseDetail {
            get {
                return this.tINValidateNameResponseDetailField;
            }
            set {
                this.tINValidateNameResponseDetailField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute("ErrorDetail")]
        public EPDErrorDetailType[] ErrorDetail {
            get {
                return this.errorDetailField;
            }
            set {
                this.errorDetailField = value;
            }
        }
    }
}

#pragma warning restore 1591
