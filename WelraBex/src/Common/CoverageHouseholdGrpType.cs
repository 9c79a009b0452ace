#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("CoverageHouseholdGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class CoverageHouseholdGrpType {
        
        private CoveredIndividualDetailType[] coveredIndividualDetailField;
        
        [System.Xml.Serialization.XmlElementAttribute("CoveredIndividualDetail")]
        public CoveredIndividualDetailType[] CoveredIndividualDetail {
            get {
                return this.coveredIndividualDetailField;
            }
            set {
                this.coveredIndividualDetailField = value;
            }
        }
    }
}

#pragma warning restore 1591
