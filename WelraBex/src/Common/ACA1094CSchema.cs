/*
 * Plain data classes that XmlSerializer maps to and from XML elements in the
 * urn:us:gov:treasury:irs:common namespace, with each non-ignored property written as a child
 * element in the order the properties are declared. The types nest by reference: a coverage
 * household holds covered individuals, each of which wraps a person with a name, and employee
 * coverage holds a SHOP policy with spouse and dependent persons, while an exemption holds a list
 * of exemption coverage entries. No member validates or converts anything, so values go out
 * exactly as set. Optional date and number elements depend on paired bool XxxSpecified flags,
 * which must be set true before serializing or the element is left out. Every class carries an
 * XmlRoot, so each one can also be serialized on its own as a document root.
 */
namespace WelraBex.Common {
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("AssociatedPolicy", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class AssociatedPolicyType {
        
        /// <summary>
        /// The backing fields hold values exactly as assigned, with no trimming, length check or
        /// pattern check, so any format rule is left to the schema or to the caller. When a string
        /// field is null, XmlSerializer leaves that element out instead of writing an empty one.
        /// </summary>
        private string qHPPolicyNumField;
        
        /// <summary>
        /// This field is independent of the QHPIssuerEIN on EmployerPlansOfferedType, and nothing
        /// here copies or compares the two values.
        /// </summary>
        private string qHPIssuerEINField;
        
        /// <summary>
        /// This field is paired with the flag below, and the serializer writes
        /// PediatricDentalPlanPremiumInd only while that flag is true, whatever value is stored
        /// here.
        /// </summary>
        private BooleanStringType pediatricDentalPlanPremiumIndField;

        /// <summary>
        /// The flag defaults to false, so a newly built object omits the indicator until the flag
        /// is set. When XML is read, the serializer sets the flag to true only if the element was
        /// present.
        /// </summary>
        private bool pediatricDentalPlanPremiumIndFieldSpecified;

        /// <summary>
        /// This amount has no Specified partner, so the element is always written, and an amount
        /// that was never assigned goes out as 0.
        /// </summary>
        private decimal sLCSPAdjMonthlyPremiumAmtField;

        /// <summary>
        /// This amount is optional through HouseholdAPTCAmtSpecified. For example, after
        /// HouseholdAPTCAmt = 150.25 with the flag still false, the output contains no
        /// HouseholdAPTCAmt element at all.
        /// </summary>
        private decimal householdAPTCAmtField;

        private bool householdAPTCAmtFieldSpecified;

        /// <summary>
        /// Like SLCSPAdjMonthlyPremiumAmt, this amount has no flag and is always emitted, with 0
        /// written when it was never set.
        /// </summary>
        private decimal totalHsldMonthlyPremiumAmtField;
        
        public string QHPPolicyNum {
            get {
                return this.qHPPolicyNumField;
            }
            set {
                this.qHPPolicyNumField = value;
            }
        }
        
        public string QHPIssuerEIN {
            get {
                return this.qHPIssuerEINField;
            }
            set {
                this.qHPIssuerEINField = value;
            }
        }
        
        public BooleanStringType PediatricDentalPlanPremiumInd {
            get {
                return this.pediatricDentalPlanPremiumIndField;
            }
            set {
                this.pediatricDentalPlanPremiumIndField = value;
            }
        }
        
        /// <summary>
        /// XmlIgnore keeps the flag itself out of the XML. XmlSerializer links the flag to its
        /// value by the name pattern PropertyName plus "Specified", so renaming either side
        /// silently breaks the pairing and changes what is written.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PediatricDentalPlanPremiumIndSpecified {
            get {
                return this.pediatricDentalPlanPremiumIndFieldSpecified;
            }
            set {
                this.pediatricDentalPlanPremiumIndFieldSpecified = value;
            }
        }
        
        public decimal SLCSPAdjMonthlyPremiumAmt {
            get {
                return this.sLCSPAdjMonthlyPremiumAmtField;
            }
            set {
                this.sLCSPAdjMonthlyPremiumAmtField = value;
            }
        }
        
        public decimal HouseholdAPTCAmt {
            get {
                return this.householdAPTCAmtField;
            }
            set {
                this.householdAPTCAmtField = value;
            }
        }
        
        /// <summary>
        /// Set this flag to true together with HouseholdAPTCAmt when writing. After reading, false
        /// means the element was absent, in which case the 0 in HouseholdAPTCAmt is a default
        /// rather than a value that was sent.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HouseholdAPTCAmtSpecified {
            get {
                return this.householdAPTCAmtFieldSpecified;
            }
            set {
                this.householdAPTCAmtFieldSpecified = value;
            }
        }
        
        public decimal TotalHsldMonthlyPremiumAmt {
            get {
                return this.totalHsldMonthlyPremiumAmtField;
            }
            set {
                this.totalHsldMonthlyPremiumAmtField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("CoveredIndividual", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class CoveredIndividualType {
        
        /// <summary>
        /// When InsuredPerson is null, no InsuredPerson element is written. On read it stays null
        /// if the element is missing, so callers must check it before reaching into the name or
        /// SSN.
        /// </summary>
        private EPDPersonType insuredPersonField;
        
        /// <summary>
        /// The start date has no Specified flag, so it is always written. A start date that was
        /// never set goes out as DateTime.MinValue, which appears as 0001-01-01.
        /// </summary>
        private System.DateTime coverageStartDtField;

        /// <summary>
        /// The end date is optional, and the flag below decides whether it appears. Without that
        /// flag, an unset end date would look the same as DateTime.MinValue.
        /// </summary>
        private System.DateTime coverageEndDtField;

        private bool coverageEndDtFieldSpecified;
        
        public EPDPersonType InsuredPerson {
            get {
                return this.insuredPersonField;
            }
            set {
                this.insuredPersonField = value;
            }
        }
        
        /// <summary>
        /// DataType "date" makes the serializer write only the yyyy-MM-dd part. For example,
        /// 2015-03-01 14:30 is written as 2015-03-01, and reading it back gives midnight of that
        /// day.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime CoverageStartDt {
            get {
                return this.coverageStartDtField;
            }
            set {
                this.coverageStartDtField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime CoverageEndDt {
            get {
                return this.coverageEndDtField;
            }
            set {
                this.coverageEndDtField = value;
            }
        }
        
        /// <summary>
        /// The flag must be true for CoverageEndDt to be emitted. After reading, false means no end
        /// date was present in the XML.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CoverageEndDtSpecified {
            get {
                return this.coverageEndDtFieldSpecified;
            }
            set {
                this.coverageEndDtFieldSpecified = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("EPDPerson", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class EPDPersonType {
        
        /// <summary>
        /// The name is a nested object of the same type that EmployeeCoverageType and
        /// SHOPExchangePersonType use, so a change to OtherCompletePersonNameType reshapes the name
        /// in all three places.
        /// </summary>
        private OtherCompletePersonNameType otherCompletePersonNameField;
        
        /// <summary>
        /// The SSN is kept as text, so leading zeros and any separators survive unchanged. Nothing
        /// here masks the value or checks its format.
        /// </summary>
        private string sSNField;
        
        /// <summary>
        /// The birth date is optional through BirthDtSpecified and is written as a date only, with
        /// the time of day dropped.
        /// </summary>
        private System.DateTime birthDtField;

        private bool birthDtFieldSpecified;
        
        public OtherCompletePersonNameType OtherCompletePersonName {
            get {
                return this.otherCompletePersonNameField;
            }
            set {
                this.otherCompletePersonNameField = value;
            }
        }
        
        public string SSN {
            get {
                return this.sSNField;
            }
            set {
                this.sSNField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime BirthDt {
            get {
                return this.birthDtField;
            }
            set {
                this.birthDtField = value;
            }
        }

        /// <summary>
        /// BirthDt is emitted only when this flag is true. This applies wherever EPDPersonType is
        /// used, including InsuredPerson and ExemptPerson.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BirthDtSpecified {
            get {
                return this.birthDtFieldSpecified;
            }
            set {
                this.birthDtFieldSpecified = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("OtherCompletePersonName", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class OtherCompletePersonNameType {
        
        /// <summary>
        /// The name parts are written in the order first, middle, last, suffix, following their
        /// declaration. Any part left null is skipped, so a name may carry only some of the four
        /// elements.
        /// </summary>
        private string personFirstNmField;
        
        private string personMiddleNmField;
        
        private string personLastNmField;
        
        private string suffixNmField;
        
        public string PersonFirstNm {
            get {
                return this.personFirstNmField;
            }
            set {
                this.personFirstNmField = value;
            }
        }
        
        public string PersonMiddleNm {
            get {
                return this.personMiddleNmField;
            }
            set {
                this.personMiddleNmField = value;
            }
        }
        
        public string PersonLastNm {
            get {
                return this.personLastNmField;
            }
            set {
                this.personLastNmField = value;
            }
        }
        
        public string SuffixNm {
            get {
                return this.suffixNmField;
            }
            set {
                this.suffixNmField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("CoverageHousehold", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class CoverageHouseholdType {
        
        /// <summary>
        /// The array order is kept as element order in the XML. A null array writes no
        /// CoveredIndividual elements.
        /// </summary>
        private CoveredIndividualType[] coveredIndividualField;
        
        /// <summary>
        /// XmlElement on an array gives repeated CoveredIndividual siblings directly under the
        /// household with no wrapping list element. An XmlArray attribute would add a wrapper
        /// instead and change the document shape.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("CoveredIndividual")]
        public CoveredIndividualType[] CoveredIndividual {
            get {
                return this.coveredIndividualField;
            }
            set {
                this.coveredIndividualField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("EmployerPlansOffered", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class EmployerPlansOfferedType {
        
        /// <summary>
        /// The issuer identifier and name are stored as plain text, with no format enforced here.
        /// </summary>
        private string qHPIssuerEINField;
        
        private string issuerNmField;
        
        /// <summary>
        /// The coverage code is a free string, so the allowed codes are not restricted by this
        /// class.
        /// </summary>
        private string qHPFamilyOrIndivCoverageCdField;
        
        /// <summary>
        /// Neither contribution value has a Specified flag, so both are always written and default
        /// to 0.
        /// </summary>
        private decimal employerQHPPremiumContriAmtField;

        /// <summary>
        /// The class imposes no range or scale on the percentage. Whether a half share is stored as
        /// 0.5 or as 50 is up to the caller, and the value is written exactly as given.
        /// </summary>
        private decimal employerQHPPremiumContriPctField;
        
        public string QHPIssuerEIN {
            get {
                return this.qHPIssuerEINField;
            }
            set {
                this.qHPIssuerEINField = value;
            }
        }
        
        public string IssuerNm {
            get {
                return this.issuerNmField;
            }
            set {
                this.issuerNmField = value;
            }
        }
        
        public string QHPFamilyOrIndivCoverageCd {
            get {
                return this.qHPFamilyOrIndivCoverageCdField;
            }
            set {
                this.qHPFamilyOrIndivCoverageCdField = value;
            }
        }
        
        public decimal EmployerQHPPremiumContriAmt {
            get {
                return this.employerQHPPremiumContriAmtField;
            }
            set {
                this.employerQHPPremiumContriAmtField = value;
            }
        }
        
        public decimal EmployerQHPPremiumContriPct {
            get {
                return this.employerQHPPremiumContriPctField;
            }
            set {
                this.employerQHPPremiumContriPctField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("EmployeeCoverage", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class EmployeeCoverageType {
        
        /// <summary>
        /// The month number is stored as a string that maps to xs:nonNegativeInteger, so text such
        /// as "3" is passed through without being parsed. No int conversion or range check happens
        /// here.
        /// </summary>
        private string applicableCoverageMonthNumField;
        
        private OtherCompletePersonNameType otherCompletePersonNameField;
        
        private string sSNField;
        
        /// <summary>
        /// This contribution amount has no flag and is always emitted, with 0 written when it was
        /// never set.
        /// </summary>
        private decimal employerQHPPremiumContriAmtField;
        
        /// <summary>
        /// When the nested SHOP policy is null, the whole EmployeeSHOPPolicy element is omitted.
        /// </summary>
        private EmployeeSHOPPolicyType employeeSHOPPolicyField;
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string ApplicableCoverageMonthNum {
            get {
                return this.applicableCoverageMonthNumField;
            }
            set {
                this.applicableCoverageMonthNumField = value;
            }
        }
        
        public OtherCompletePersonNameType OtherCompletePersonName {
            get {
                return this.otherCompletePersonNameField;
            }
            set {
                this.otherCompletePersonNameField = value;
            }
        }
        
        public string SSN {
            get {
                return this.sSNField;
            }
            set {
                this.sSNField = value;
            }
        }
        
        public decimal EmployerQHPPremiumContriAmt {
            get {
                return this.employerQHPPremiumContriAmtField;
            }
            set {
                this.employerQHPPremiumContriAmtField = value;
            }
        }
        
        public EmployeeSHOPPolicyType EmployeeSHOPPolicy {
            get {
                return this.employeeSHOPPolicyField;
            }
            set {
                this.employeeSHOPPolicyField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("EmployeeSHOPPolicy", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class EmployeeSHOPPolicyType {
        
        /// <summary>
        /// The coverage code is a free-form string, as it is on EmployerPlansOfferedType.
        /// </summary>
        private string qHPFamilyOrIndivCoverageCdField;
        
        /// <summary>
        /// The start date is always written because it has no flag, while the end date below is
        /// optional.
        /// </summary>
        private System.DateTime policyCoverageStartDtField;

        private System.DateTime policyCoverageEndDtField;

        /// <summary>
        /// This flag controls PolicyCoverageEndDt. It is false by default, so the end date is left
        /// out until the flag is set.
        /// </summary>
        private bool policyCoverageEndDtFieldSpecified;
        
        /// <summary>
        /// The spouse is serialized under the element name SHOPSpouse, taken from this property.
        /// The type's own root name, SHOPDependent, applies only when a SHOPExchangePersonType is
        /// serialized alone.
        /// </summary>
        private SHOPExchangePersonType sHOPSpouseField;
        
        /// <summary>
        /// The dependents are written as repeated SHOPDependent elements after SHOPSpouse. A null
        /// array writes none of them.
        /// </summary>
        private SHOPExchangePersonType[] sHOPDependentField;
        
        /// <summary>
        /// The employee share is always written, and 0 is written if it was never set.
        /// </summary>
        private decimal employeeQHPShareOfPremiumAmtField;
        
        public string QHPFamilyOrIndivCoverageCd {
            get {
                return this.qHPFamilyOrIndivCoverageCdField;
            }
            set {
                this.qHPFamilyOrIndivCoverageCdField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime PolicyCoverageStartDt {
            get {
                return this.policyCoverageStartDtField;
            }
            set {
                this.policyCoverageStartDtField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime PolicyCoverageEndDt {
            get {
                return this.policyCoverageEndDtField;
            }
            set {
                this.policyCoverageEndDtField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PolicyCoverageEndDtSpecified {
            get {
                return this.policyCoverageEndDtFieldSpecified;
            }
            set {
                this.policyCoverageEndDtFieldSpecified = value;
            }
        }
        
        public SHOPExchangePersonType SHOPSpouse {
            get {
                return this.sHOPSpouseField;
            }
            set {
                this.sHOPSpouseField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute("SHOPDependent")]
        public SHOPExchangePersonType[] SHOPDependent {
            get {
                return this.sHOPDependentField;
            }
            set {
                this.sHOPDependentField = value;
            }
        }
        
        public decimal EmployeeQHPShareOfPremiumAmt {
            get {
                return this.employeeQHPShareOfPremiumAmtField;
            }
            set {
                this.employeeQHPShareOfPremiumAmtField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("SHOPDependent", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class SHOPExchangePersonType {
        
        /// <summary>
        /// This person type is lighter than EPDPersonType because it holds only a name and an SSN,
        /// with no birth date.
        /// </summary>
        private OtherCompletePersonNameType otherCompletePersonNameField;
        
        private string sSNField;
        
        public OtherCompletePersonNameType OtherCompletePersonName {
            get {
                return this.otherCompletePersonNameField;
            }
            set {
                this.otherCompletePersonNameField = value;
            }
        }
        
        public string SSN {
            get {
                return this.sSNField;
            }
            set {
                this.sSNField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("Exemption", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class ExemptionType {
        
        /// <summary>
        /// The coverage entries are serialized as repeated ExemptionCoverage elements with no
        /// wrapper, in array order. A null array yields an Exemption element with no children.
        /// </summary>
        private ExemptionCoverageType[] exemptionCoverageField;
        
        [global::System.Xml.Serialization.XmlElementAttribute("ExemptionCoverage")]
        public ExemptionCoverageType[] ExemptionCoverage {
            get {
                return this.exemptionCoverageField;
            }
            set {
                this.exemptionCoverageField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("ExemptionCoverage", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class ExemptionCoverageType {
        
        /// <summary>
        /// The month number is kept as xs:nonNegativeInteger text, like the one on
        /// EmployeeCoverageType, and is not parsed.
        /// </summary>
        private string applicableCoverageMonthNumField;
        
        /// <summary>
        /// The exempt person reuses EPDPersonType, so its optional BirthDt follows that type's
        /// Specified flag.
        /// </summary>
        private EPDPersonType exemptPersonField;
        
        /// <summary>
        /// The certificate number is plain text, and null omits the element.
        /// </summary>
        private string exemptionCertificateNumField;
        
        /// <summary>
        /// Neither exemption date has a Specified flag, so both are always written as dates. An
        /// unset end date goes out as 0001-01-01 instead of being left out.
        /// </summary>
        private System.DateTime monthsExemptStartDtField;

        private System.DateTime monthsExemptEndDtField;
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string ApplicableCoverageMonthNum {
            get {
                return this.applicableCoverageMonthNumField;
            }
            set {
                this.applicableCoverageMonthNumField = value;
            }
        }
        
        public EPDPersonType ExemptPerson {
            get {
                return this.exemptPersonField;
            }
            set {
                this.exemptPersonField = value;
            }
        }
        
        public string ExemptionCertificateNum {
            get {
                return this.exemptionCertificateNumField;
            }
            set {
                this.exemptionCertificateNumField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime MonthsExemptStartDt {
            get {
                return this.monthsExemptStartDtField;
            }
            set {
                this.monthsExemptStartDtField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime MonthsExemptEndDt {
            get {
                return this.monthsExemptEndDtField;
            }
            set {
                this.monthsExemptEndDtField = value;
            }
        }
    }
}
