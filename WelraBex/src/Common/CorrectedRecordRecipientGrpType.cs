#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("CorrectedRecordRecipientGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class CorrectedRecordRecipientGrpType {
        
        private string correctedUniqueRecordIdField;
        
        private object itemField;
        
        private string correctedRecRecipientTINField;
        
        public string CorrectedUniqueRecordId {
            get {
                return this.correctedUniqueRecordIdField;
            }
            set {
                this.correctedUniqueRecordIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CorrectedRecRecipientName", typeof(BusinessNameType))]
        [System.Xml.Serialization.XmlElementAttribute("CorrectedRecRecipientPrsnName", typeof(OtherCompletePersonNameType1))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        public string CorrectedRecRecipientTIN {
            get {
                return this.correctedRecRecipientTINField;
            }
            set {
                this.correctedRecRecipientTINField = value;
            }
        }
    }
}

#pragma warning restore 1591
