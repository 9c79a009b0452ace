#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="CoverageHouseholdType", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("CoverageHousehold", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class CoverageHouseholdType1 {
        
        private CoveredIndividualType1[] coveredIndividualField;
        
        [System.Xml.Serialization.XmlElementAttribute("CoveredIndividual")]
        public CoveredIndividualType1[] CoveredIndividual {
            get {
                return this.coveredIndividualField;
            }
            set {
                this.coveredIndividualField = value;
            }
        }
    }
}

#pragma warning restore 1591
