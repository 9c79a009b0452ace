#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("CompletePersonNameDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class CompletePersonNameDetailType {
        
        private OtherCompletePersonNameType1 otherCompletePersonNameField;
        
        private EPDErrorDetailType[] errorDetailField;
        
        public OtherCompletePersonNameType1 OtherCompletePersonName {
            get {
                return this.otherCompletePersonNameField;
            }
            set {
                this.otherCompletePersonNameField = value;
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
