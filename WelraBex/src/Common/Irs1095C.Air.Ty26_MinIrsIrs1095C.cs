namespace WelraBex.Common {
    using System;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("OtherALEMembersGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class OtherALEMembersType {
        
        private BusinessNameType businessNameField;
        
        private string businessNameControlTxtField;
        
        private TINRequestTypeCodeType tINRequestTypeCdField;
        
        private bool tINRequestTypeCdFieldSpecified;
        
        private string eINField;
        
        /// <remarks/>
        public BusinessNameType BusinessName {
            get {
                return this.businessNameField;
            }
            set {
                this.businessNameField = value;
            }
        }
        
        /// <remarks/>
        public string BusinessNameControlTxt {
            get {
                return this.businessNameControlTxtField;
            }
            set {
                this.businessNameControlTxtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public TINRequestTypeCodeType TINRequestTypeCd {
            get {
                return this.tINRequestTypeCdField;
            }
            set {
                this.tINRequestTypeCdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TINRequestTypeCdSpecified {
            get {
                return this.tINRequestTypeCdFieldSpecified;
            }
            set {
                this.tINRequestTypeCdFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public string EIN {
            get {
                return this.eINField;
            }
            set {
                this.eINField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("Form1095CUpstreamDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class Form1095CUpstreamDetailType {
        
        private string recordIdField;
        
        private string testScenarioIdField;
        
        private DigitBooleanType correctedIndField;
        
        private CorrectedRecordRecipientGrpType correctedRecordRecipientGrpField;
        
        private string taxYrField;
        
        private EmployeeInformationGrpType employeeInfoGrpField;
        
        private string aLEContactPhoneNumField;
        
        private string startMonthNumberCdField;
        
        private string ageNumField;
        
        private EmployeeOfferAndCoverageGrpType employeeOfferAndCoverageGrpField;
        
        private DigitBooleanType coveredIndividualIndField;
        
        private bool coveredIndividualIndFieldSpecified;
        
        private EmployerCoveredIndividualType[] coveredIndividualGrpField;
        
        private string recordTypeField;
        
        private string lineNumField;
        
        /// <remarks/>
        public string RecordId {
            get {
                return this.recordIdField;
            }
            set {
                this.recordIdField = value;
            }
        }
        
        /// <remarks/>
        public string TestScenarioId {
            get {
                return this.testScenarioIdField;
            }
            set {
                this.testScenarioIdField = value;
            }
        }
        
        /// <remarks/>
        public DigitBooleanType CorrectedInd {
            get {
                return this.correctedIndField;
            }
            set {
                this.correctedIndField = value;
            }
        }
        
        /// <remarks/>
        public CorrectedRecordRecipientGrpType CorrectedRecordRecipientGrp {
            get {
                return this.correctedRecordRecipientGrpField;
            }
            set {
                this.correctedRecordRecipientGrpField = value;
            }
        }
        
        /// <remarks/>
        public string TaxYr {
            get {
                return this.taxYrField;
            }
            set {
                this.taxYrField = value;
            }
        }
        
        /// <remarks/>
        public EmployeeInformationGrpType EmployeeInfoGrp {
            get {
                return this.employeeInfoGrpField;
            }
            set {
                this.employeeInfoGrpField = value;
            }
        }
        
        /// <remarks/>
        public string ALEContactPhoneNum {
            get {
                return this.aLEContactPhoneNumField;
            }
            set {
                this.aLEContactPhoneNumField = value;
            }
        }
        
        /// <remarks/>
        public string StartMonthNumberCd {
            get {
                return this.startMonthNumberCdField;
            }
            set {
                this.startMonthNumberCdField = value;
            }
        }
        
        /// <remarks/>
        public string AgeNum {
            get {
                return this.ageNumField;
            }
            set {
                this.ageNumField = value;
            }
        }
        
        /// <remarks/>
        public EmployeeOfferAndCoverageGrpType EmployeeOfferAndCoverageGrp {
            get {
                return this.employeeOfferAndCoverageGrpField;
            }
            set {
                this.employeeOfferAndCoverageGrpField = value;
            }
        }
        
        /// <remarks/>
        public DigitBooleanType CoveredIndividualInd {
            get {
                return this.coveredIndividualIndField;
            }
            set {
                this.coveredIndividualIndField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CoveredIndividualIndSpecified {
            get {
                return this.coveredIndividualIndFieldSpecified;
            }
            set {
                this.coveredIndividualIndFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CoveredIndividualGrp")]
        public EmployerCoveredIndividualType[] CoveredIndividualGrp {
            get {
                return this.coveredIndividualGrpField;
            }
            set {
                this.coveredIndividualGrpField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string recordType {
            get {
                return this.recordTypeField;
            }
            set {
                this.recordTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string lineNum {
            get {
                return this.lineNumField;
            }
            set {
                this.lineNumField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("FullTimeEmployeeMonthlyTotalsGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class TotalMonthlyCountsGrpType {
        
        private MonthCountDetailType[] monthCountDetailField;
        
        private EPDErrorDetailType[] errorDetailField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MonthCountDetail")]
        public MonthCountDetailType[] MonthCountDetail {
            get {
                return this.monthCountDetailField;
            }
            set {
                this.monthCountDetailField = value;
            }
        }
        
        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("MonthCountDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class MonthCountDetailType {
        
        private string monthNumField;
        
        private long monthCntField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MonthNum {
            get {
                return this.monthNumField;
            }
            set {
                this.monthNumField = value;
            }
        }
        
        /// <remarks/>
        public long MonthCnt {
            get {
                return this.monthCntField;
            }
            set {
                this.monthCntField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="InsuranceCoverageType", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("InsuranceCoverage", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class InsuranceCoverageType1 {
        
        private string applicableCoverageMonthNumField;
        
        private string qHPPolicyNumField;
        
        private BooleanStringType pediatricDentalPlanPremiumIndField;
        
        private bool pediatricDentalPlanPremiumIndFieldSpecified;
        
        private string qHPIssuerEINField;
        
        private string issuerNmField;
        
        private System.DateTime policyCoverageStartDtField;
        
        private System.DateTime policyCoverageEndDtField;
        
        private bool policyCoverageEndDtFieldSpecified;
        
        private decimal totalQHPMonthlyPremiumAmtField;
        
        private decimal aPTCPaymentAmtField;
        
        private CoveredIndividualType1[] coveredIndividualField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common", DataType="nonNegativeInteger")]
        public string ApplicableCoverageMonthNum {
            get {
                return this.applicableCoverageMonthNumField;
            }
            set {
                this.applicableCoverageMonthNumField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public string QHPPolicyNum {
            get {
                return this.qHPPolicyNumField;
            }
            set {
                this.qHPPolicyNumField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public BooleanStringType PediatricDentalPlanPremiumInd {
            get {
                return this.pediatricDentalPlanPremiumIndField;
            }
            set {
                this.pediatricDentalPlanPremiumIndField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PediatricDentalPlanPremiumIndSpecified {
            get {
                return this.pediatricDentalPlanPremiumIndFieldSpecified;
            }
            set {
                this.pediatricDentalPlanPremiumIndFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public string QHPIssuerEIN {
            get {
                return this.qHPIssuerEINField;
            }
            set {
                this.qHPIssuerEINField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public string IssuerNm {
            get {
                return this.issuerNmField;
            }
            set {
                this.issuerNmField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common", DataType="date")]
        public System.DateTime PolicyCoverageStartDt {
            get {
                return this.policyCoverageStartDtField;
            }
            set {
                this.policyCoverageStartDtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common", DataType="date")]
        public System.DateTime PolicyCoverageEndDt {
            get {
                return this.policyCoverageEndDtField;
            }
            set {
                this.policyCoverageEndDtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PolicyCoverageEndDtSpecified {
            get {
                return this.policyCoverageEndDtFieldSpecified;
            }
            set {
                this.policyCoverageEndDtFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public decimal TotalQHPMonthlyPremiumAmt {
            get {
                return this.totalQHPMonthlyPremiumAmtField;
            }
            set {
                this.totalQHPMonthlyPremiumAmtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public decimal APTCPaymentAmt {
            get {
                return this.aPTCPaymentAmtField;
            }
            set {
                this.aPTCPaymentAmtField = value;
            }
        }
        
        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="InsurancePolicyType", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("InsurancePolicy", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class InsurancePolicyType1 {
        
        private InsuranceCoverageType1[] insuranceCoverageField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("InsuranceCoverage")]
        public InsuranceCoverageType1[] InsuranceCoverage {
            get {
                return this.insuranceCoverageField;
            }
            set {
                this.insuranceCoverageField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("Month1095CMECIndicatorDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class Month1095CMECIndicatorDetailType {
        
        private string monthNumField;
        
        private Form1095CMECCodeType form1095CMECCdField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MonthNum {
            get {
                return this.monthNumField;
            }
            set {
                this.monthNumField = value;
            }
        }
        
        /// <remarks/>
        public Form1095CMECCodeType Form1095CMECCd {
            get {
                return this.form1095CMECCdField;
            }
            set {
                this.form1095CMECCdField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("MonthAmountDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class MonthAmountDetailType {
        
        private string monthNumField;
        
        private long monthAmtField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MonthNum {
            get {
                return this.monthNumField;
            }
            set {
                this.monthNumField = value;
            }
        }
        
        /// <remarks/>
        public long MonthAmt {
            get {
                return this.monthAmtField;
            }
            set {
                this.monthAmtField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("MonthlyMECMinimumValueOfferedGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class Monthly1095CMECIndicatorGrpType {
        
        private Month1095CMECIndicatorDetailType[] month1095CMECIndicatorDetailField;
        
        private EPDErrorDetailType[] errorDetailField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Month1095CMECIndicatorDetail")]
        public Month1095CMECIndicatorDetailType[] Month1095CMECIndicatorDetail {
            get {
                return this.month1095CMECIndicatorDetailField;
            }
            set {
                this.month1095CMECIndicatorDetailField = value;
            }
        }
        
        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("MonthPolicyTotalAmountsDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class MonthPolicyInformationDetailType {
        
        private string monthNumField;
        
        private MonthlyPolicyInformationDetailType monthlyPolicyInformationDetailField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MonthNum {
            get {
                return this.monthNumField;
            }
            set {
                this.monthNumField = value;
            }
        }
        
        /// <remarks/>
        public MonthlyPolicyInformationDetailType MonthlyPolicyInformationDetail {
            get {
                return this.monthlyPolicyInformationDetailField;
            }
            set {
                this.monthlyPolicyInformationDetailField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("RecipientDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class RecipientDetailType {
        
        private CompletePersonNameDetailType completePersonNameDetailField;
        
        private string sSNField;
        
        private System.DateTime birthDtField;
        
        private bool birthDtFieldSpecified;
        
        private BusinessAddressGrpType mailingAddressGrpField;

        private TINValidateNameResponseDetailType tINValidateNameResponseDetailField;

        private EPDErrorDetailType[] errorDetailField;

        /// <remarks/>
        public CompletePersonNameDetailType CompletePersonNameDetail {
            get {
                return this.completePersonNameDetailField;
            }
            set {
                this.completePersonNameDetailField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public string SSN {
            get {
                return this.sSNField;
            }
            set {
                this.sSNField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime BirthDt {
            get {
                return this.birthDtField;
            }
            set {
                this.birthDtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BirthDtSpecified {
            get {
                return this.birthDtFieldSpecified;
            }
            set {
                this.birthDtFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public BusinessAddressGrpType MailingAddressGrp {
            get {
                return this.mailingAddressGrpField;
            }
            set {
                this.mailingAddressGrpField = value;
            }
        }

        /// <remarks/>
        public TINValidateNameResponseDetailType TINValidateNameResponseDetail {
            get {
                return this.tINValidateNameResponseDetailField;
            }
            set {
                this.tINValidateNameResponseDetailField = value;
            }
        }

        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("RecipientMonthlyPolicyInfo", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class RecipientMonthlyPolicyInfoType {
        
        private decimal monthlyPremiumAmtField;
        
        private decimal monthlyPremiumSLCSPAmtField;
        
        private decimal monthlyAdvancedPTCAmtField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public decimal MonthlyPremiumAmt {
            get {
                return this.monthlyPremiumAmtField;
            }
            set {
                this.monthlyPremiumAmtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public decimal MonthlyPremiumSLCSPAmt {
            get {
                return this.monthlyPremiumSLCSPAmtField;
            }
            set {
                this.monthlyPremiumSLCSPAmtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public decimal MonthlyAdvancedPTCAmt {
            get {
                return this.monthlyAdvancedPTCAmtField;
            }
            set {
                this.monthlyAdvancedPTCAmtField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("RecipientPolicyCoverageDtl", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class RecipientPolicyCoverageDtlType {
        
        private string qHPPolicyNumField;
        
        private string issuerNmField;
        
        private System.DateTime policyCoverageStartDtField;
        
        private System.DateTime policyCoverageEndDtField;
        
        private bool policyCoverageEndDtFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public string QHPPolicyNum {
            get {
                return this.qHPPolicyNumField;
            }
            set {
                this.qHPPolicyNumField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public string IssuerNm {
            get {
                return this.issuerNmField;
            }
            set {
                this.issuerNmField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common", DataType="date")]
        public System.DateTime PolicyCoverageStartDt {
            get {
                return this.policyCoverageStartDtField;
            }
            set {
                this.policyCoverageStartDtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common", DataType="date")]
        public System.DateTime PolicyCoverageEndDt {
            get {
                return this.policyCoverageEndDtField;
            }
            set {
                this.policyCoverageEndDtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PolicyCoverageEndDtSpecified {
            get {
                return this.policyCoverageEndDtFieldSpecified;
            }
            set {
                this.policyCoverageEndDtFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("RecipientPolicyDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class RecipientPolicyDetailType {
        
        private string qHPPolicyNumField;
        
        private string issuerNmField;
        
        private System.DateTime policyCoverageStartDtField;
        
        private System.DateTime policyCoverageEndDtField;

        private EPDErrorDetailType[] errorDetailField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public string QHPPolicyNum {
            get {
                return this.qHPPolicyNumField;
            }
            set {
                this.qHPPolicyNumField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public string IssuerNm {
            get {
                return this.issuerNmField;
            }
            set {
                this.issuerNmField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common", DataType="date")]
        public System.DateTime PolicyCoverageStartDt {
            get {
                return this.policyCoverageStartDtField;
            }
            set {
                this.policyCoverageStartDtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common", DataType="date")]
        public System.DateTime PolicyCoverageEndDt {
            get {
                return this.policyCoverageEndDtField;
            }
            set {
                this.policyCoverageEndDtField = value;
            }
        }

        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("RecipientPolicyInfoDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class TaxHouseholdPolicyInformationGrpType {
        
        private MonthPolicyInformationDetailType[] monthPolicyTotalAmountsDetailField;
        
        private MonthlyPolicyInformationDetailType annualPolicyTotalAmountsDetailField;
        
        private EPDErrorDetailType[] errorDetailField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MonthPolicyTotalAmountsDetail")]
        public MonthPolicyInformationDetailType[] MonthPolicyTotalAmountsDetail {
            get {
                return this.monthPolicyTotalAmountsDetailField;
            }
            set {
                this.monthPolicyTotalAmountsDetailField = value;
            }
        }
        
        /// <remarks/>
        public MonthlyPolicyInformationDetailType AnnualPolicyTotalAmountsDetail {
            get {
                return this.annualPolicyTotalAmountsDetailField;
            }
            set {
                this.annualPolicyTotalAmountsDetailField = value;
            }
        }
        
        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("RecipientSpouseDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class RecipientSpouseDetailType {
        
        private CompletePersonNameDetailType completePersonNameDetailField;
        
        private string sSNField;
        
        private System.DateTime birthDtField;
        
        private bool birthDtFieldSpecified;

        private TINValidateNameResponseDetailType tINValidateNameResponseDetailField;

        private EPDErrorDetailType[] errorDetailField;

        /// <remarks/>
        public CompletePersonNameDetailType CompletePersonNameDetail {
            get {
                return this.completePersonNameDetailField;
            }
            set {
                this.completePersonNameDetailField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public string SSN {
            get {
                return this.sSNField;
            }
            set {
                this.sSNField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime BirthDt {
            get {
                return this.birthDtField;
            }
            set {
                this.birthDtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BirthDtSpecified {
            get {
                return this.birthDtFieldSpecified;
            }
            set {
                this.birthDtFieldSpecified = value;
            }
        }

        /// <remarks/>
        public TINValidateNameResponseDetailType TINValidateNameResponseDetail {
            get {
                return this.tINValidateNameResponseDetailField;
            }
            set {
                this.tINValidateNameResponseDetailField = value;
            }
        }

        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="SHOPEmployeeType", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("SHOPEmployee", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class SHOPEmployeeType1 {
        
        private EmployeeCoverageType1[] employeeCoverageField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("EmployeeCoverage")]
        public EmployeeCoverageType1[] EmployeeCoverage {
            get {
                return this.employeeCoverageField;
            }
            set {
                this.employeeCoverageField = value;
            }
        }
    }
}
