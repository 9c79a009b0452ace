namespace WelraBex.Common {
    using System.Xml.Serialization;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("SponsoringEmployerDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class SponsoringEmployerDetailType {
        
        private string sponsoringEmployerNmField;
        
        private string sponsoringEmployerEINField;
        
        private BusinessAddressGrpType sponsoringEmployerMailingAddressField;
        
        private EPDErrorDetailType[] errorDetailField;
        
        public string SponsoringEmployerNm {
            get {
                return this.sponsoringEmployerNmField;
            }
            set {
                this.sponsoringEmployerNmField = value;
            }
        }
        
        public string SponsoringEmployerEIN {
            get {
                return this.sponsoringEmployerEINField;
            }
            set {
                this.sponsoringEmployerEINField = value;
            }
        }
        
        public BusinessAddressGrpType SponsoringEmployerMailingAddress {
            get {
                return this.sponsoringEmployerMailingAddressField;
            }
            set {
                this.sponsoringEmployerMailingAddressField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ErrorDetail")]
        public EPDErrorDetailType[] ErrorDetail
        {
            get
            {
                return errorDetailField;
            }
            set
            {
                errorDetailField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("TransmissionDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class TransmissionDetailType {
        private string taxYrField;
        
        private DigitBooleanType replacementIndField;
        
        private string totalPayeeRecordCntField;
        
        private System.DateTime actualReceiptDtField;
        
        private System.DateTime adjustedReceiptDtField;
        
        private EPDErrorDetailType[] errorDetailField;
        
        public string TaxYr {
            get {
                return this.taxYrField;
            }
            set {
                this.taxYrField = value;
            }
        }
        
        public DigitBooleanType ReplacementInd {
            get {
                return this.replacementIndField;
            }
            set {
                this.replacementIndField = value;
            }
        }
        
        public string TotalPayeeRecordCnt {
            get {
                return this.totalPayeeRecordCntField;
            }
            set {
                this.totalPayeeRecordCntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime ActualReceiptDt {
            get {
                return this.actualReceiptDtField;
            }
            set {
                this.actualReceiptDtField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime AdjustedReceiptDt {
            get {
                return this.adjustedReceiptDtField;
            }
            set {
                this.adjustedReceiptDtField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ErrorDetail")]
        public EPDErrorDetailType[] ErrorDetail
        {
            get
            {
                return errorDetailField;
            }
            set
            {
                errorDetailField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
    [System.Xml.Serialization.XmlRootAttribute("TransmitterRecordDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
    public class TransmitterRecordDetailType {
        private string uniqueTransmitterIdField;
        
        private string taxYrField;
        
        private string transmitterControlCdField;
        
        private string totalPayeeRecordCntField;
        
        private string totalPayerRecordCntField;
        
        private System.DateTime actualReceiptDtField;
        
        private System.DateTime adjustedReceiptDtField;
        
        private string shipmentRecordNumField;
        
        private DigitBooleanType priorYrFilingIndField;
        
        private EPDErrorDetailType[] errorDetailField;
        
        public string UniqueTransmitterId {
            get {
                return this.uniqueTransmitterIdField;
            }
            set {
                this.uniqueTransmitterIdField = value;
            }
        }

        public string TaxYr {
            get {
                return this.taxYrField;
            }
            set {
                this.taxYrField = value;
            }
        }

        public string TransmitterControlCd {
            get {
                return this.transmitterControlCdField;
            }
            set {
                this.transmitterControlCdField = value;
            }
        }

        public string TotalPayeeRecordCnt {
            get {
                return this.totalPayeeRecordCntField;
            }
            set {
                this.totalPayeeRecordCntField = value;
            }
        }

        public string TotalPayerRecordCnt {
            get {
                return this.totalPayerRecordCntField;
            }
            set {
                this.totalPayerRecordCntField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime ActualReceiptDt {
            get {
                return this.actualReceiptDtField;
            }
            set {
                this.actualReceiptDtField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime AdjustedReceiptDt {
            get {
                return this.adjustedReceiptDtField;
            }
            set {
                this.adjustedReceiptDtField = value;
            }
        }

        public string ShipmentRecordNum {
            get {
                return this.shipmentRecordNumField;
            }
            set {
                this.shipmentRecordNumField = value;
            }
        }

        public DigitBooleanType PriorYrFilingInd {
            get {
                return this.priorYrFilingIndField;
            }
            set {
                this.priorYrFilingIndField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ErrorDetail")]
        public EPDErrorDetailType[] ErrorDetail
        {
            get
            {
                return this.errorDetailField;
            }
            set
            {
                this.errorDetailField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:msg:acauibusinessheader")]
    [System.Xml.Serialization.XmlRootAttribute("ACAUIBusinessHeader", Namespace="urn:us:gov:treasury:irs:msg:acauibusinessheader", IsNullable=false)]
    public class TransmitterACAUIBusinessHeaderType {
        
        private ACABulkBusinessHeaderRequestType aCABusinessHeaderField;
        
        private ACATrnsmtManifestReqDtlType aCATransmitterManifestReqDtlField;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:msg:acabusinessheader")]
        public ACABulkBusinessHeaderRequestType ACABusinessHeader
        {
            get
            {
                return this.aCABusinessHeaderField;
            }
            set
            {
                this.aCABusinessHeaderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
        public ACATrnsmtManifestReqDtlType ACATransmitterManifestReqDtl
        {
            get
            {
                return this.aCATransmitterManifestReqDtlField;
            }
            set
            {
                this.aCATransmitterManifestReqDtlField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:msg:acabusinessheader")]
    [System.Xml.Serialization.XmlRootAttribute("ACABusinessHeaderResponse", Namespace="urn:us:gov:treasury:irs:msg:acabusinessheader", IsNullable=false)]
    public class TransmitterACABulkBusinessHeaderResponseType {
        
        private ACABulkBusinessHeaderResponseType aCATransmitterBusinessHeaderResponseField;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
        public ACABulkBusinessHeaderResponseType ACATransmitterBusinessHeaderResponse
        {
            get
            {
                return this.aCATransmitterBusinessHeaderResponseField;
            }
            set
            {
                this.aCATransmitterBusinessHeaderResponseField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:msg:acasecurityheader")]
    [System.Xml.Serialization.XmlRootAttribute("ACASecurityHeader", Namespace="urn:us:gov:treasury:irs:msg:acasecurityheader", IsNullable=false)]
    public class TransmitterACASecurityHeaderType {
        
        private string itemField;
        
        [System.Xml.Serialization.XmlElementAttribute("UserId", Namespace="urn:us:gov:treasury:irs:common")]
        public string Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:msg:form1094-1095BCtransmittermessage")]
    [System.Xml.Serialization.XmlRootAttribute("FormBCTransmitterSubmissionDtl", Namespace="urn:us:gov:treasury:irs:msg:form1094-1095BCtransmittermessage", IsNullable=false)]
    public class FormBCTrnsmtSubmissionDtlType {
        private TransmitterErrorDetailGrpType[] aCATransmitterSubmissionDetailField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
        [System.Xml.Serialization.XmlArrayItemAttribute("TransmitterErrorDetailGrp", IsNullable=false)]
        public TransmitterErrorDetailGrpType[] ACATransmitterSubmissionDetail
        {
            get
            {
                return this.aCATransmitterSubmissionDetailField;
            }
            set
            {
                this.aCATransmitterSubmissionDetailField = value;
            }
        }
    }
}
