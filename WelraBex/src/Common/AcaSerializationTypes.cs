namespace WelraBex.Common {

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("SHOPDependentErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class SHOPExchPersonErrorDtlType {
        private ErrorMessageDetailType[] completePersonNameErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        [System.Xml.Serialization.XmlArrayItemAttribute("ErrorMessageDetail", IsNullable=false)]
        public ErrorMessageDetailType[] CompletePersonNameErrorDtl {
            get {
                return this.completePersonNameErrorDtlField;
            }
            set {
                this.completePersonNameErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("EmployerPlansOfferedErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class EmployerPlansOfferedErrorDtlType {
        private EPDErrorDetailType[] ePDErrorDetailField;

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("EmployeeRosterErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class EmployeeRosterErrorDtlType {
        private SHOPEmployeeErrorDtlType sHOPEmployeeErrorDtlField;
        private EmployeeSHOPPolicyErrorDtlType[] employeeSHOPPolicyErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        public SHOPEmployeeErrorDtlType SHOPEmployeeErrorDtl {
            get {
                return this.sHOPEmployeeErrorDtlField;
            }
            set {
                this.sHOPEmployeeErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EmployeeSHOPPolicyErrorDtl")]
        public EmployeeSHOPPolicyErrorDtlType[] EmployeeSHOPPolicyErrorDtl {
            get {
                return this.employeeSHOPPolicyErrorDtlField;
            }
            set {
                this.employeeSHOPPolicyErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("SHOPEmployeeErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class SHOPEmployeeErrorDtlType {
        private EmployeeCoverageErrorDtlType[] employeeCoverageErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        [System.Xml.Serialization.XmlElementAttribute("EmployeeCoverageErrorDtl")]
        public EmployeeCoverageErrorDtlType[] EmployeeCoverageErrorDtl {
            get {
                return this.employeeCoverageErrorDtlField;
            }
            set {
                this.employeeCoverageErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("ExemptionErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class ExemptionErrorDtlType {
        private ExemptionCoverageErrorDtlType[] exemptionCoverageErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        [System.Xml.Serialization.XmlElementAttribute("ExemptionCoverageErrorDtl")]
        public ExemptionCoverageErrorDtlType[] ExemptionCoverageErrorDtl {
            get {
                return this.exemptionCoverageErrorDtlField;
            }
            set {
                this.exemptionCoverageErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("ExemptionCoverageErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class ExemptionCoverageErrorDtlType {
        private EPDPersonErrorDtlType exemptPersonErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        public EPDPersonErrorDtlType ExemptPersonErrorDtl {
            get {
                return this.exemptPersonErrorDtlField;
            }
            set {
                this.exemptPersonErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("HouseholdErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class HouseholdErrorDtlType {
        private PrimaryInfoErrorsGrpType primaryInfoErrorsGrpField;
        private SpouseInfoErrorsGrpType spouseInfoErrorsGrpField;
        private DependentInfoErrorsGrpType[] dependentInfoErrorsGrpField;
        private EPDErrorDetailType[] associatedPolicyErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        public PrimaryInfoErrorsGrpType PrimaryInfoErrorsGrp {
            get {
                return this.primaryInfoErrorsGrpField;
            }
            set {
                this.primaryInfoErrorsGrpField = value;
            }
        }

        public SpouseInfoErrorsGrpType SpouseInfoErrorsGrp {
            get {
                return this.spouseInfoErrorsGrpField;
            }
            set {
                this.spouseInfoErrorsGrpField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("DependentInfoErrorsGrp")]
        public DependentInfoErrorsGrpType[] DependentInfoErrorsGrp {
            get {
                return this.dependentInfoErrorsGrpField;
            }
            set {
                this.dependentInfoErrorsGrpField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("EPDErrorDetail", IsNullable=false)]
        public EPDErrorDetailType[] AssociatedPolicyErrorDtl {
            get {
                return this.associatedPolicyErrorDtlField;
            }
            set {
                this.associatedPolicyErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("PrimaryInfoErrorsGrp", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class PrimaryInfoErrorsGrpType {
        private PersonInformationErrorDtlType primaryInfoErrorDtlField;
        private EmployerMECErrorDtlType[] employerMECErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        public PersonInformationErrorDtlType PrimaryInfoErrorDtl {
            get {
                return this.primaryInfoErrorDtlField;
            }
            set {
                this.primaryInfoErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EmployerMECErrorDtl")]
        public EmployerMECErrorDtlType[] EmployerMECErrorDtl {
            get {
                return this.employerMECErrorDtlField;
            }
            set {
                this.employerMECErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("OtherRelevantAdultErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class PersonInformationErrorDtlType {
        private ErrorMessageDetailType[] completePersonNameErrorDtlField;
        private USAddressErrorDtlType uSAddressErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        [System.Xml.Serialization.XmlArrayItemAttribute("ErrorMessageDetail", IsNullable=false)]
        public ErrorMessageDetailType[] CompletePersonNameErrorDtl {
            get {
                return this.completePersonNameErrorDtlField;
            }
            set {
                this.completePersonNameErrorDtlField = value;
            }
        }

        public USAddressErrorDtlType USAddressErrorDtl {
            get {
                return this.uSAddressErrorDtlField;
            }
            set {
                this.uSAddressErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("SpouseInfoErrorsGrp", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class SpouseInfoErrorsGrpType {
        private EPDPersonErrorDtlType spouseInfoErrorDtlField;
        private EmployerMECErrorDtlType[] employerMECErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        public EPDPersonErrorDtlType SpouseInfoErrorDtl {
            get {
                return this.spouseInfoErrorDtlField;
            }
            set {
                this.spouseInfoErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EmployerMECErrorDtl")]
        public EmployerMECErrorDtlType[] EmployerMECErrorDtl {
            get {
                return this.employerMECErrorDtlField;
            }
            set {
                this.employerMECErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("IRSHouseholdErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class IRSHouseholdErrorDtlType {
        private string iRSGroupIdentificationNumField;
        private TaxHouseholdErrorDtlType[] taxHouseholdErrorDtlField;
        private ExemptionErrorDtlType[] exemptionErrorDtlField;
        private InsurancePolicyErrorDtlType[] insurancePolicyErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        public string IRSGroupIdentificationNum {
            get {
                return this.iRSGroupIdentificationNumField;
            }
            set {
                this.iRSGroupIdentificationNumField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("TaxHouseholdErrorDtl")]
        public TaxHouseholdErrorDtlType[] TaxHouseholdErrorDtl {
            get {
                return this.taxHouseholdErrorDtlField;
            }
            set {
                this.taxHouseholdErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ExemptionErrorDtl")]
        public ExemptionErrorDtlType[] ExemptionErrorDtl {
            get {
                return this.exemptionErrorDtlField;
            }
            set {
                this.exemptionErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("InsurancePolicyErrorDtl")]
        public InsurancePolicyErrorDtlType[] InsurancePolicyErrorDtl {
            get {
                return this.insurancePolicyErrorDtlField;
            }
            set {
                this.insurancePolicyErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("TaxHouseholdErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class TaxHouseholdErrorDtlType {
        private TaxHouseholdCoverageErrorDtlType[] taxHouseholdCoverageErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        [System.Xml.Serialization.XmlElementAttribute("TaxHouseholdCoverageErrorDtl")]
        public TaxHouseholdCoverageErrorDtlType[] TaxHouseholdCoverageErrorDtl {
            get {
                return this.taxHouseholdCoverageErrorDtlField;
            }
            set {
                this.taxHouseholdCoverageErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("TaxHouseholdCoverageErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class TaxHouseholdCoverageErrorDtlType {
        private object itemField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        [System.Xml.Serialization.XmlElementAttribute("HouseholdErrorDtl", typeof(HouseholdErrorDtlType))]
        [System.Xml.Serialization.XmlElementAttribute("OtherRelevantAdultErrorDtl", typeof(PersonInformationErrorDtlType))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("InsurancePolicyErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class InsurancePolicyErrorDtlType {
        private InsuranceCoverageErrorDtlType[] insuranceCoverageErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        [System.Xml.Serialization.XmlElementAttribute("InsuranceCoverageErrorDtl")]
        public InsuranceCoverageErrorDtlType[] InsuranceCoverageErrorDtl {
            get {
                return this.insuranceCoverageErrorDtlField;
            }
            set {
                this.insuranceCoverageErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("InsuranceCoverageErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class InsuranceCoverageErrorDtlType {
        private CoveredIndividualErrorDtlType[] coveredIndividualErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        [System.Xml.Serialization.XmlElementAttribute("CoveredIndividualErrorDtl")]
        public CoveredIndividualErrorDtlType[] CoveredIndividualErrorDtl {
            get {
                return this.coveredIndividualErrorDtlField;
            }
            set {
                this.coveredIndividualErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("IndividualExchangeError", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class IndividualExchangeErrorType {
        private string healthExchangeIdField;
        private IRSHouseholdErrorDtlType[] iRSHouseholdErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        public string HealthExchangeId {
            get {
                return this.healthExchangeIdField;
            }
            set {
                this.healthExchangeIdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("IRSHouseholdErrorDtl")]
        public IRSHouseholdErrorDtlType[] IRSHouseholdErrorDtl {
            get {
                return this.iRSHouseholdErrorDtlField;
            }
            set {
                this.iRSHouseholdErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("SHOPEmployerInfoErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class SHOPEmployerInfoErrorDtlType {
        private EPDErrorDetailType[] businessNameErrorDtlField;
        private BusinessAddressErrorDtlType businessAddressErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        [System.Xml.Serialization.XmlArrayItemAttribute("EPDErrorDetail", IsNullable=false)]
        public EPDErrorDetailType[] BusinessNameErrorDtl {
            get {
                return this.businessNameErrorDtlField;
            }
            set {
                this.businessNameErrorDtlField = value;
            }
        }

        public BusinessAddressErrorDtlType BusinessAddressErrorDtl {
            get {
                return this.businessAddressErrorDtlField;
            }
            set {
                this.businessAddressErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("SHOPExchangeError", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class SHOPExchangeErrorType {
        private string healthExchangeIdField;
        private SHOPEmployerErrorDtlType[] sHOPEmployerErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        public string HealthExchangeId {
            get {
                return this.healthExchangeIdField;
            }
            set {
                this.healthExchangeIdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SHOPEmployerErrorDtl")]
        public SHOPEmployerErrorDtlType[] SHOPEmployerErrorDtl {
            get {
                return this.sHOPEmployerErrorDtlField;
            }
            set {
                this.sHOPEmployerErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("SHOPEmployerErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class SHOPEmployerErrorDtlType {
        private string eINField;
        private SHOPEmployerInfoErrorDtlType[] sHOPEmployerInfoErrorDtlField;
        private SHOPEmployeeErrorDtlType[] sHOPEmployeeErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        public string EIN {
            get {
                return this.eINField;
            }
            set {
                this.eINField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SHOPEmployerInfoErrorDtl")]
        public SHOPEmployerInfoErrorDtlType[] SHOPEmployerInfoErrorDtl {
            get {
                return this.sHOPEmployerInfoErrorDtlField;
            }
            set {
                this.sHOPEmployerInfoErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SHOPEmployeeErrorDtl")]
        public SHOPEmployeeErrorDtlType[] SHOPEmployeeErrorDtl {
            get {
                return this.sHOPEmployeeErrorDtlField;
            }
            set {
                this.sHOPEmployeeErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }

    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [System.Xml.Serialization.XmlRootAttribute("SHOPExchangeErrorDtl", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public class SHOPExchangeErrorDtlType {
        private string eINField;
        private SHOPEmployerErrorDtlType[] sHOPEmployerErrorDtlField;
        private EPDErrorDetailType[] ePDErrorDetailField;

        public string EIN {
            get {
                return this.eINField;
            }
            set {
                this.eINField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("SHOPEmployerErrorDtl")]
        public SHOPEmployerErrorDtlType[] SHOPEmployerErrorDtl {
            get {
                return this.sHOPEmployerErrorDtlField;
            }
            set {
                this.sHOPEmployerErrorDtlField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("EPDErrorDetail")]
        public EPDErrorDetailType[] EPDErrorDetail {
            get {
                return this.ePDErrorDetailField;
            }
            set {
                this.ePDErrorDetailField = value;
            }
        }
    }
}
