#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("AggrgtGroupMemberMonthlyIndGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class MonthlyIndicatorGrpType {
        
        private MonthIndicatorDetailType[] monthIndicatorDetailField;
        
        private EPDErrorDetailType[] errorDetailField;
        
        [System.Xml.Serialization.XmlElementAttribute("MonthIndicatorDetail")]
        public MonthIndicatorDetailType[] MonthIndicatorDetail {
            get {
                return this.monthIndicatorDetailField;
            }
            set {
                this.monthIndicatorDetailField = value;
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
