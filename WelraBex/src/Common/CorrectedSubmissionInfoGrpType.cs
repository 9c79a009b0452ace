#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("CorrectedSubmissionInfoGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class CorrectedSubmissionInfoGrpType {
        
        private string correctedUniqueSubmissionIdField;
        
        private BusinessNameType correctedSubmissionPayerNameField;
        
        private string correctedSubmissionPayerTINField;
        
        public string CorrectedUniqueSubmissionId {
            get {
                return this.correctedUniqueSubmissionIdField;
            }
            set {
                this.correctedUniqueSubmissionIdField = value;
            }
        }
        
        public BusinessNameType CorrectedSubmissionPayerName {
            get {
                return this.correctedSubmissionPayerNameField;
            }
            set {
                this.correctedSubmissionPayerNameField = value;
            }
        }
        
        public string CorrectedSubmissionPayerTIN {
            get {
                return this.correctedSubmissionPayerTINField;
            }
            set {
                this.correctedSubmissionPayerTINField = value;
            }
        }
    }
}

#pragma warning restore 1591
