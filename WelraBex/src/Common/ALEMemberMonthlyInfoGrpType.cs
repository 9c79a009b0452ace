#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("AprALEMonthlyInfoGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class ALEMemberMonthlyInfoGrpType {
        
        private DigitCodeType minEssentialCvrOffrCdField;
        
        private bool minEssentialCvrOffrCdFieldSpecified;
        
        private string aLEMemberFTECntField;
        
        private string totalEmployeeCntField;
        
        private DigitBooleanType aggregatedGroupIndField;
        
        private bool aggregatedGroupIndFieldSpecified;
        
        public DigitCodeType MinEssentialCvrOffrCd {
            get {
                return this.minEssentialCvrOffrCdField;
            }
            set {
                this.minEssentialCvrOffrCdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinEssentialCvrOffrCdSpecified {
            get {
                return this.minEssentialCvrOffrCdFieldSpecified;
            }
            set {
                this.minEssentialCvrOffrCdFieldSpecified = value;
            }
        }
        
        public string ALEMemberFTECnt {
            get {
                return this.aLEMemberFTECntField;
            }
            set {
                this.aLEMemberFTECntField = value;
            }
        }
        
        public string TotalEmployeeCnt {
            get {
                return this.totalEmployeeCntField;
            }
            set {
                this.totalEmployeeCntField = value;
            }
        }
        
        public DigitBooleanType AggregatedGroupInd {
            get {
                return this.aggregatedGroupIndField;
            }
            set {
                this.aggregatedGroupIndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AggregatedGroupIndSpecified {
            get {
                return this.aggregatedGroupIndFieldSpecified;
            }
            set {
                this.aggregatedGroupIndFieldSpecified = value;
            }
        }
    }
}

#pragma warning restore 1591
