namespace WelraBex.Common;

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [XmlRootAttribute("EmployerInformationGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class EmployerInformationGrpType {
        
        private BusinessNameType businessNameField;
        
        private string businessNameControlTxtField;
        
        private TINRequestTypeCodeType tINRequestTypeCdField;

        private bool tINRequestTypeCdFieldSpecified;
        
        private string employerEINField;
        
        private BusinessAddressGrpType mailingAddressGrpField;
        
        private OtherCompletePersonNameType1 contactNameGrpField;
        
        private string contactPhoneNumField;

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
        public string EmployerEIN {
            get {
                return this.employerEINField;
            }
            set {
                this.employerEINField = value;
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
        public OtherCompletePersonNameType1 ContactNameGrp {
            get {
                return this.contactNameGrpField;
            }
            set {
                this.contactNameGrpField = value;
            }
        }
        
        /// <remarks/>
        public string ContactPhoneNum {
            get {
                return this.contactPhoneNumField;
            }
            set {
                this.contactPhoneNumField = value;
            }
        }
    }

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(TypeName="ExemptionCoverageType", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [XmlRootAttribute("ExemptionCoverage", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class ExemptionCoverageType1 {
        
        private string applicableCoverageMonthNumField;
        
        private EPDPersonType1 exemptPersonField;
        
        private string exemptionCertificateNumField;
        
        private System.DateTime monthsExemptStartDtField;
        
        private System.DateTime monthsExemptEndDtField;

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
        public EPDPersonType1 ExemptPerson {
            get {
                return this.exemptPersonField;
            }
            set {
                this.exemptPersonField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
        public string ExemptionCertificateNum {
            get {
                return this.exemptionCertificateNumField;
            }
            set {
                this.exemptionCertificateNumField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common", DataType="date")]
        public System.DateTime MonthsExemptStartDt {
            get {
                return this.monthsExemptStartDtField;
            }
            set {
                this.monthsExemptStartDtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common", DataType="date")]
        public System.DateTime MonthsExemptEndDt {
            get {
                return this.monthsExemptEndDtField;
            }
            set {
                this.monthsExemptEndDtField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(TypeName="ExemptionType", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [XmlRootAttribute("Exemption", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class ExemptionType1 {
        
        private ExemptionCoverageType1[] exemptionCoverageField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ExemptionCoverage")]
        public ExemptionCoverageType1[] ExemptionCoverage {
            get {
                return this.exemptionCoverageField;
            }
            set {
                this.exemptionCoverageField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [XmlRootAttribute("Form1094BUpstreamDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class Form1094BUpstreamDetailType {
        
        private string submissionIdField;
        
        private string originalUniqueSubmissionIdField;
        
        private string testScenarioIdField;
        
        private string taxYrField;
        
        private BusinessNameType businessNameField;
        
        private string businessNameControlTxtField;
        
        private TINRequestTypeCodeType tINRequestTypeCdField;

        private bool tINRequestTypeCdFieldSpecified;
        
        private string employerEINField;
        
        private OtherCompletePersonNameType1 contactNameGrpField;
        
        private string contactPhoneNumField;
        
        private BusinessAddressGrpType mailingAddressGrpField;
        
        private string form1095BAttachedCntField;
        
        private Form1095BUpstreamDetailType[] form1095BUpstreamDetailField;
        
        private string juratSignaturePINField;
        
        private string personTitleTxtField;
        
        private System.DateTime signatureDtField;

        private bool signatureDtFieldSpecified;
        
        private string recordTypeField;
        
        private string lineNumField;

        /// <remarks/>
        public string SubmissionId {
            get {
                return this.submissionIdField;
            }
            set {
                this.submissionIdField = value;
            }
        }

        /// <remarks/>
        public string OriginalUniqueSubmissionId {
            get {
                return this.originalUniqueSubmissionIdField;
            }
            set {
                this.originalUniqueSubmissionIdField = value;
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
        public string TaxYr {
            get {
                return this.taxYrField;
            }
            set {
                this.taxYrField = value;
            }
        }
        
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
        public string EmployerEIN {
            get {
                return this.employerEINField;
            }
            set {
                this.employerEINField = value;
            }
        }
        
        /// <remarks/>
        public OtherCompletePersonNameType1 ContactNameGrp {
            get {
                return this.contactNameGrpField;
            }
            set {
                this.contactNameGrpField = value;
            }
        }
        
        /// <remarks/>
        public string ContactPhoneNum {
            get {
                return this.contactPhoneNumField;
            }
            set {
                this.contactPhoneNumField = value;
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
        public string Form1095BAttachedCnt {
            get {
                return this.form1095BAttachedCntField;
            }
            set {
                this.form1095BAttachedCntField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Form1095BUpstreamDetail")]
        public Form1095BUpstreamDetailType[] Form1095BUpstreamDetail {
            get {
                return this.form1095BUpstreamDetailField;
            }
            set {
                this.form1095BUpstreamDetailField = value;
            }
        }

        /// <remarks/>
        public string JuratSignaturePIN {
            get {
                return this.juratSignaturePINField;
            }
            set {
                this.juratSignaturePINField = value;
            }
        }
        
        /// <remarks/>
        public string PersonTitleTxt {
            get {
                return this.personTitleTxtField;
            }
            set {
                this.personTitleTxtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime SignatureDt {
            get {
                return this.signatureDtField;
            }
            set {
                this.signatureDtField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SignatureDtSpecified {
            get {
                return this.signatureDtFieldSpecified;
            }
            set {
                this.signatureDtFieldSpecified = value;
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

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [XmlRootAttribute("Form1095BUpstreamDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class Form1095BUpstreamDetailType {
        
        private string recordIdField;
        
        private string testScenarioIdField;
        
        private DigitBooleanType correctedIndField;
        
        private CorrectedRecordRecipientGrpType correctedRecordRecipientGrpField;
        
        private string taxYrField;
        
        private ResponsibleIndividualGrpType responsibleIndividualGrpField;
        
        private SponsoringEmployerInfoGrpType sponsoringEmployerInfoGrpField;
        
        private IssuerInfoGrpType issuerInfoGrpField;
        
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
        public ResponsibleIndividualGrpType ResponsibleIndividualGrp {
            get {
                return this.responsibleIndividualGrpField;
            }
            set {
                this.responsibleIndividualGrpField = value;
            }
        }

        /// <remarks/>
        public SponsoringEmployerInfoGrpType SponsoringEmployerInfoGrp {
            get {
                return this.sponsoringEmployerInfoGrpField;
            }
            set {
                this.sponsoringEmployerInfoGrpField = value;
            }
        }

        /// <remarks/>
        public IssuerInfoGrpType IssuerInfoGrp {
            get {
                return this.issuerInfoGrpField;
            }
            set {
                this.issuerInfoGrpField = value;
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

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [XmlRootAttribute("ResponsibleIndividualGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class ResponsibleIndividualGrpType {
        
        private object itemField;
        
        private string item1Field;

        private Item1ChoiceType item1ElementNameField;

        private TINRequestTypeCodeType tINRequestTypeCdField;

        private bool tINRequestTypeCdFieldSpecified;
        
        private object item2Field;
        
        private BusinessAddressGrpType mailingAddressGrpField;
        
        private string healthCoverageOriginCdField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ResponsibleBusinessName", typeof(BusinessNameType))]
        [System.Xml.Serialization.XmlElementAttribute("ResponsibleIndividualName", typeof(OtherCompletePersonNameType1))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BusinessNameControlTxt", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("PersonNameControlTxt", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("Item1ElementName")]
        public string Item1 {
            get {
                return this.item1Field;
            }
            set {
                this.item1Field = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Item1ChoiceType Item1ElementName {
            get {
                return this.item1ElementNameField;
            }
            set {
                this.item1ElementNameField = value;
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
        [System.Xml.Serialization.XmlElementAttribute("BirthDt", typeof(System.DateTime), DataType="date")]
        [System.Xml.Serialization.XmlElementAttribute("TIN", typeof(string))]
        public object Item2 {
            get {
                return this.item2Field;
            }
            set {
                this.item2Field = value;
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
        public string HealthCoverageOriginCd {
            get {
                return this.healthCoverageOriginCdField;
            }
            set {
                this.healthCoverageOriginCdField = value;
            }
        }
    }

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [XmlRootAttribute("SponsoringEmployerInfoGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class SponsoringEmployerInfoGrpType {
        
        private BusinessNameType businessNameField;
        
        private string businessNameControlTxtField;
        
        private string eINField;
        
        private TINRequestTypeCodeType tINRequestTypeCdField;

        private bool tINRequestTypeCdFieldSpecified;
        
        private BusinessAddressGrpType mailingAddressGrpField;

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
        public string EIN {
            get {
                return this.eINField;
            }
            set {
                this.eINField = value;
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
        public BusinessAddressGrpType MailingAddressGrp {
            get {
                return this.mailingAddressGrpField;
            }
            set {
                this.mailingAddressGrpField = value;
            }
        }
    }

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [XmlRootAttribute("IssuerInfoGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class IssuerInfoGrpType {
        
        private BusinessNameType businessNameField;
        
        private string businessNameControlTxtField;
        
        private TINRequestTypeCodeType tINRequestTypeCdField;

        private bool tINRequestTypeCdFieldSpecified;
        
        private string eINField;
        
        private string contactPhoneNumField;
        
        private BusinessAddressGrpType mailingAddressGrpField;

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
        
        /// <remarks/>
        public string ContactPhoneNum {
            get {
                return this.contactPhoneNumField;
            }
            set {
                this.contactPhoneNumField = value;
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
    }

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [XmlRootAttribute("Form1094CUpstreamDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class Form1094CUpstreamDetailType {
        
        private string submissionIdField;
        
        private string originalUniqueSubmissionIdField;
        
        private string testScenarioIdField;
        
        private string taxYrField;
        
        private DigitBooleanType correctedIndField;
        
        private CorrectedSubmissionInfoGrpType correctedSubmissionInfoGrpField;
        
        private EmployerInformationGrpType employerInformationGrpField;
        
        private GovtEntityEmployerInfoGrpType govtEntityEmployerInfoGrpField;

        private string form1095CAttachedCntField;
        
        private DigitBooleanType authoritativeTransmittalIndField;
        
        private string totalForm1095CALEMemberCntField;
        
        private DigitCodeType aggregatedGroupMemberCdField;

        private bool aggregatedGroupMemberCdFieldSpecified;
        
        private DigitBooleanType qualifyingOfferMethodIndField;

        private bool qualifyingOfferMethodIndFieldSpecified;
        
        private DigitBooleanType ninetyEightPctOfferMethodIndField;

        private bool ninetyEightPctOfferMethodIndFieldSpecified;
        
        private string juratSignaturePINField;
        
        private string personTitleTxtField;
        
        private System.DateTime signatureDtField;

        private bool signatureDtFieldSpecified;
        
        private ALEMemberInformationGrpType aLEMemberInformationGrpField;
        
        private OtherALEMembersType[] otherALEMembersGrpField;
        
        private Form1095CUpstreamDetailType[] form1095CUpstreamDetailField;
        
        private string recordTypeField;
        
        private string lineNumField;

        /// <remarks/>
        public string SubmissionId {
            get {
                return this.submissionIdField;
            }
            set {
                this.submissionIdField = value;
            }
        }

        /// <remarks/>
        public string OriginalUniqueSubmissionId {
            get {
                return this.originalUniqueSubmissionIdField;
            }
            set {
                this.originalUniqueSubmissionIdField = value;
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
        public string TaxYr {
            get {
                return this.taxYrField;
            }
            set {
                this.taxYrField = value;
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
        public CorrectedSubmissionInfoGrpType CorrectedSubmissionInfoGrp {
            get {
                return this.correctedSubmissionInfoGrpField;
            }
            set {
                this.correctedSubmissionInfoGrpField = value;
            }
        }

        /// <remarks/>
        public EmployerInformationGrpType EmployerInformationGrp {
            get {
                return this.employerInformationGrpField;
            }
            set {
                this.employerInformationGrpField = value;
            }
        }

        /// <remarks/>
        public GovtEntityEmployerInfoGrpType GovtEntityEmployerInfoGrp {
            get {
                return this.govtEntityEmployerInfoGrpField;
            }
            set {
                this.govtEntityEmployerInfoGrpField = value;
            }
        }
        
        /// <remarks/>
        public string Form1095CAttachedCnt {
            get {
                return this.form1095CAttachedCntField;
            }
            set {
                this.form1095CAttachedCntField = value;
            }
        }
        
        /// <remarks/>
        public DigitBooleanType AuthoritativeTransmittalInd {
            get {
                return this.authoritativeTransmittalIndField;
            }
            set {
                this.authoritativeTransmittalIndField = value;
            }
        }
        
        /// <remarks/>
        public string TotalForm1095CALEMemberCnt {
            get {
                return this.totalForm1095CALEMemberCntField;
            }
            set {
                this.totalForm1095CALEMemberCntField = value;
            }
        }
        
        /// <remarks/>
        public DigitCodeType AggregatedGroupMemberCd {
            get {
                return this.aggregatedGroupMemberCdField;
            }
            set {
                this.aggregatedGroupMemberCdField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AggregatedGroupMemberCdSpecified {
            get {
                return this.aggregatedGroupMemberCdFieldSpecified;
            }
            set {
                this.aggregatedGroupMemberCdFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public DigitBooleanType QualifyingOfferMethodInd {
            get {
                return this.qualifyingOfferMethodIndField;
            }
            set {
                this.qualifyingOfferMethodIndField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QualifyingOfferMethodIndSpecified {
            get {
                return this.qualifyingOfferMethodIndFieldSpecified;
            }
            set {
                this.qualifyingOfferMethodIndFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public DigitBooleanType NinetyEightPctOfferMethodInd {
            get {
                return this.ninetyEightPctOfferMethodIndField;
            }
            set {
                this.ninetyEightPctOfferMethodIndField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NinetyEightPctOfferMethodIndSpecified {
            get {
                return this.ninetyEightPctOfferMethodIndFieldSpecified;
            }
            set {
                this.ninetyEightPctOfferMethodIndFieldSpecified = value;
            }
        }

        /// <remarks/>
        public string JuratSignaturePIN {
            get {
                return this.juratSignaturePINField;
            }
            set {
                this.juratSignaturePINField = value;
            }
        }
        
        /// <remarks/>
        public string PersonTitleTxt {
            get {
                return this.personTitleTxtField;
            }
            set {
                this.personTitleTxtField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime SignatureDt {
            get {
                return this.signatureDtField;
            }
            set {
                this.signatureDtField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SignatureDtSpecified {
            get {
                return this.signatureDtFieldSpecified;
            }
            set {
                this.signatureDtFieldSpecified = value;
            }
        }

        /// <remarks/>
        public ALEMemberInformationGrpType ALEMemberInformationGrp {
            get {
                return this.aLEMemberInformationGrpField;
            }
            set {
                this.aLEMemberInformationGrpField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("OtherALEMembersGrp")]
        public OtherALEMembersType[] OtherALEMembersGrp {
            get {
                return this.otherALEMembersGrpField;
            }
            set {
                this.otherALEMembersGrpField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Form1095CUpstreamDetail")]
        public Form1095CUpstreamDetailType[] Form1095CUpstreamDetail {
            get {
                return this.form1095CUpstreamDetailField;
            }
            set {
                this.form1095CUpstreamDetailField = value;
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

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [XmlRootAttribute("GovtEntityEmployerInfoGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class GovtEntityEmployerInfoGrpType {
        
        private BusinessNameType businessNameField;
        
        private string businessNameControlTxtField;
        
        private TINRequestTypeCodeType tINRequestTypeCdField;

        private bool tINRequestTypeCdFieldSpecified;
        
        private string employerEINField;
        
        private BusinessAddressGrpType mailingAddressGrpField;
        
        private OtherCompletePersonNameType1 contactNameGrpField;
        
        private string contactPhoneNumField;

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
        public string EmployerEIN {
            get {
                return this.employerEINField;
            }
            set {
                this.employerEINField = value;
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
        public OtherCompletePersonNameType1 ContactNameGrp {
            get {
                return this.contactNameGrpField;
            }
            set {
                this.contactNameGrpField = value;
            }
        }
        
        /// <remarks/>
        public string ContactPhoneNum {
            get {
                return this.contactPhoneNumField;
            }
            set {
                this.contactPhoneNumField = value;
            }
        }
    }
