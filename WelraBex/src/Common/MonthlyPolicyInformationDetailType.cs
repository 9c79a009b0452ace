#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("AnnualPolicyTotalAmountsDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class MonthlyPolicyInformationDetailType {
        
        private decimal totalHsldMonthlyPremiumAmtField;
        
        private decimal sLCSPAdjMonthlyPremiumAmtField;
        
        private decimal householdAPTCAmtField;
        
        private EPDErrorDetailType[] errorDetailField;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public decimal TotalHsldMonthlyPremiumAmt {
            get {
                return this.totalHsldMonthlyPremiumAmtField;
            }
            set {
                this.totalHsldMonthlyPremiumAmtField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public decimal SLCSPAdjMonthlyPremiumAmt {
            get {
                return this.sLCSPAdjMonthlyPremiumAmtField;
            }
            set {
                this.sLCSPAdjMonthlyPremiumAmtField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public decimal HouseholdAPTCAmt {
            get {
                return this.householdAPTCAmtField;
            }
            set {
                this.householdAPTCAmtField = value;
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
