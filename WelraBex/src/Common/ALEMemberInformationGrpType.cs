#pragma warning disable 1591

namespace WelraBex.Common {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("ALEMemberInformationGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public partial class ALEMemberInformationGrpType {
        
        private ALEMemberAnnualInfoGrpType yearlyALEMemberDetailField;
        
        private ALEMemberMonthlyInfoGrpType janALEMonthlyInfoGrpField;
        
        private ALEMemberMonthlyInfoGrpType febALEMonthlyInfoGrpField;
        
        private ALEMemberMonthlyInfoGrpType marALEMonthlyInfoGrpField;
        
        private ALEMemberMonthlyInfoGrpType aprALEMonthlyInfoGrpField;
        
        private ALEMemberMonthlyInfoGrpType mayALEMonthlyInfoGrpField;
        
        private ALEMemberMonthlyInfoGrpType junALEMonthlyInfoGrpField;
        
        private ALEMemberMonthlyInfoGrpType julALEMonthlyInfoGrpField;
        
        private ALEMemberMonthlyInfoGrpType augALEMonthlyInfoGrpField;
        
        private ALEMemberMonthlyInfoGrpType septALEMonthlyInfoGrpField;
        
        private ALEMemberMonthlyInfoGrpType octALEMonthlyInfoGrpField;
        
        private ALEMemberMonthlyInfoGrpType novALEMonthlyInfoGrpField;
        
        private ALEMemberMonthlyInfoGrpType decALEMonthlyInfoGrpField;
        
        public ALEMemberAnnualInfoGrpType YearlyALEMemberDetail {
            get {
                return this.yearlyALEMemberDetailField;
            }
            set {
                this.yearlyALEMemberDetailField = value;
            }
        }
        
        public ALEMemberMonthlyInfoGrpType JanALEMonthlyInfoGrp {
            get {
                return this.janALEMonthlyInfoGrpField;
            }
            set {
                this.janALEMonthlyInfoGrpField = value;
            }
        }
        
        public ALEMemberMonthlyInfoGrpType FebALEMonthlyInfoGrp {
            get {
                return this.febALEMonthlyInfoGrpField;
            }
            set {
                this.febALEMonthlyInfoGrpField = value;
            }
        }
        
        public ALEMemberMonthlyInfoGrpType MarALEMonthlyInfoGrp {
            get {
                return this.marALEMonthlyInfoGrpField;
            }
            set {
                this.marALEMonthlyInfoGrpField = value;
            }
        }
        
        public ALEMemberMonthlyInfoGrpType AprALEMonthlyInfoGrp {
            get {
                return this.aprALEMonthlyInfoGrpField;
            }
            set {
                this.aprALEMonthlyInfoGrpField = value;
            }
        }
        
        public ALEMemberMonthlyInfoGrpType MayALEMonthlyInfoGrp {
            get {
                return this.mayALEMonthlyInfoGrpField;
            }
            set {
                this.mayALEMonthlyInfoGrpField = value;
            }
        }
        
        public ALEMemberMonthlyInfoGrpType JunALEMonthlyInfoGrp {
            get {
                return this.junALEMonthlyInfoGrpField;
            }
            set {
                this.junALEMonthlyInfoGrpField = value;
            }
        }
        
        public ALEMemberMonthlyInfoGrpType JulALEMonthlyInfoGrp {
            get {
                return this.julALEMonthlyInfoGrpField;
            }
            set {
                this.julALEMonthlyInfoGrpField = value;
            }
        }
        
        public ALEMemberMonthlyInfoGrpType AugALEMonthlyInfoGrp {
            get {
                return this.augALEMonthlyInfoGrpField;
            }
            set {
                this.augALEMonthlyInfoGrpField = value;
            }
        }
        
        public ALEMemberMonthlyInfoGrpType SeptALEMonthlyInfoGrp {
            get {
                return this.septALEMonthlyInfoGrpField;
            }
            set {
                this.septALEMonthlyInfoGrpField = value;
            }
        }
        
        public ALEMemberMonthlyInfoGrpType OctALEMonthlyInfoGrp {
            get {
                return this.octALEMonthlyInfoGrpField;
            }
            set {
                this.octALEMonthlyInfoGrpField = value;
            }
        }
        
        public ALEMemberMonthlyInfoGrpType NovALEMonthlyInfoGrp {
            get {
                return this.novALEMonthlyInfoGrpField;
            }
            set {
                this.novALEMonthlyInfoGrpField = value;
            }
        }
        
        public ALEMemberMonthlyInfoGrpType DecALEMonthlyInfoGrp {
            get {
                return this.decALEMonthlyInfoGrpField;
            }
            set {
                this.decALEMonthlyInfoGrpField = value;
            }
        }
    }
}

#pragma warning restore 1591
