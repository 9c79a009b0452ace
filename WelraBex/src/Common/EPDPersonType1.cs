#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="EPDPersonType", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("EPDPerson", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class EPDPersonType1 {
        
        private OtherCompletePersonNameType1 otherCompletePersonNameField;
        
        private string sSNField;
        
        private System.DateTime birthDtField;
        
        private bool birthDtFieldSpecified;
        
        public OtherCompletePersonNameType1 OtherCompletePersonName {
            get {
                return this.otherCompletePersonNameField;
            }
            set {
                this.otherCompletePersonNameField = value;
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
    }
}

#pragma warning restore 1591
