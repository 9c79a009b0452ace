#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("CvrIndivTINValidateNameRespDtl", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class TINValidateNameResponseDetailType {
        
        private TINValidateNameRequestDetailType tINValidateNameRequestDetailField;
        
        private NameControlValResultDetailType[] nameControlValResultDetailField;
        
        private ErrorMessageDetailType errorMessageDetailField;
        
        public TINValidateNameRequestDetailType TINValidateNameRequestDetail {
            get {
                return this.tINValidateNameRequestDetailField;
            }
            set {
                this.tINValidateNameRequestDetailField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("NameControlValResultDetail")]
        public NameControlValResultDetailType[] NameControlValResultDetail {
            get {
                return this.nameControlValResultDetailField;
            }
            set {
                this.nameControlValResultDetailField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public ErrorMessageDetailType ErrorMessageDetail {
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
