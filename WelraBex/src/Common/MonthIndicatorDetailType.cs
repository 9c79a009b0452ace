#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("MonthIndicatorDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class MonthIndicatorDetailType {
        
        private string monthNumField;
        
        private DigitBooleanType monthIndField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MonthNum {
            get {
                return this.monthNumField;
            }
            set {
                this.monthNumField = value;
            }
        }
        
        public DigitBooleanType MonthInd {
            get {
                return this.monthIndField;
            }
            set {
                this.monthIndField = value;
            }
        }
    }
}

#pragma warning restore 1591
