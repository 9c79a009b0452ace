#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("TransmitterErrorDetailGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class TransmitterErrorDetailGrpType {
        
        private SubmissionLevelStatusCodeType submissionLevelStatusCdField;
        
        private bool submissionLevelStatusCdFieldSpecified;
        
        private string itemField;
        
        private ItemChoiceType3 itemElementNameField;
        
        private ErrorMessageDetailType[] errorMessageDetailField;
        
        public SubmissionLevelStatusCodeType SubmissionLevelStatusCd {
            get {
                return this.submissionLevelStatusCdField;
            }
            set {
                this.submissionLevelStatusCdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SubmissionLevelStatusCdSpecified {
            get {
                return this.submissionLevelStatusCdFieldSpecified;
            }
            set {
                this.submissionLevelStatusCdFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("SchemaErrorInfo", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("UniqueRecordId", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("UniqueSubmissionId", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public string Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType3 ItemElementName {
            get {
                return this.itemElementNameField;
            }
            set {
                this.itemElementNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ErrorMessageDetail", Namespace="urn:us:gov:treasury:irs:common")]
        public ErrorMessageDetailType[] ErrorMessageDetail {
            get {
                return this.errorMessageDetailField;
            }
            set {
                this.errorMessageDetailField = value;
            }
        }
    }
}

#pragma warning restore 1591
