/*
 * Plain data classes for a batch manifest, which XmlSerializer maps to elements in the
 * urn:us:gov:treasury:irs:common namespace. A manifest detail gathers four nested parts: batch,
 * transmission, reporting-service period and attachment. The manifest detail is wrapped either by
 * a list type that repeats it or by a bulk type that pairs one manifest with file bytes encoded as
 * base64. The response and error types hold a response code, a description and error details. The
 * business header carries a correlation id, a timestamp and a version attribute that defaults to
 * "1.0". Counts, sizes and sequence numbers map to xs:integer but are held as strings, so no
 * numeric conversion happens in this code.
 */
namespace WelraBex.Common {
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("ACAAttachmentDetail", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class ACAAttachmentDetailType {
        
        private BinaryFormatCodeType binaryFormatCdField;
        
        /// <summary>
        /// The checksum is held as text, and nothing here computes it or compares it against the
        /// attachment bytes.
        /// </summary>
        private string checksumAugmentationNumField;
        
        /// <summary>
        /// The byte size maps to xs:integer, which is unbounded, so the value is kept as a string,
        /// for example "20480", and never limited to the range of int or long.
        /// </summary>
        private string attachmentByteSizeNumField;
        
        /// <summary>
        /// The file name and the document id are stored as plain text, with no format enforced.
        /// </summary>
        private string documentSystemFileNmField;
        
        private string systemDocumentIdField;
        
        /// <summary>
        /// The sequence number is a string, so it sorts as text, where "10" comes before "9". Parse
        /// it before any numeric ordering or comparison.
        /// </summary>
        private string sequenceNumField;
        
        public BinaryFormatCodeType BinaryFormatCd {
            get {
                return this.binaryFormatCdField;
            }
            set {
                this.binaryFormatCdField = value;
            }
        }
        
        public string ChecksumAugmentationNum {
            get {
                return this.checksumAugmentationNumField;
            }
            set {
                this.checksumAugmentationNumField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string AttachmentByteSizeNum {
            get {
                return this.attachmentByteSizeNumField;
            }
            set {
                this.attachmentByteSizeNumField = value;
            }
        }
        
        public string DocumentSystemFileNm {
            get {
                return this.documentSystemFileNmField;
            }
            set {
                this.documentSystemFileNmField = value;
            }
        }
        
        public string SystemDocumentId {
            get {
                return this.systemDocumentIdField;
            }
            set {
                this.systemDocumentIdField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string SequenceNum {
            get {
                return this.sequenceNumField;
            }
            set {
                this.sequenceNumField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("ACABatchDetail", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class ACABatchDetailType {
        
        /// <summary>
        /// BatchId is a DateTime with no DataType, so it is written as a full xs:dateTime including
        /// the time. Whether an offset or Z is appended follows the value's DateTimeKind.
        /// </summary>
        private System.DateTime batchIdField;
        
        /// <summary>
        /// The partner id is plain text, and a null value omits the element.
        /// </summary>
        private string batchPartnerIdField;
        
        /// <summary>
        /// The attachment count and the transmission count below are xs:integer text. Nothing here
        /// checks them against the number of attachments actually sent.
        /// </summary>
        private string batchAttachmentTransmissionQtyField;
        
        /// <summary>
        /// The category code's XML form comes from BatchCategoryCodeType.
        /// </summary>
        private BatchCategoryCodeType batchCategoryCdField;
        
        private string batchTransmissionQtyField;
        
        public System.DateTime BatchId {
            get {
                return this.batchIdField;
            }
            set {
                this.batchIdField = value;
            }
        }
        
        public string BatchPartnerId {
            get {
                return this.batchPartnerIdField;
            }
            set {
                this.batchPartnerIdField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string BatchAttachmentTransmissionQty {
            get {
                return this.batchAttachmentTransmissionQtyField;
            }
            set {
                this.batchAttachmentTransmissionQtyField = value;
            }
        }
        
        public BatchCategoryCodeType BatchCategoryCd {
            get {
                return this.batchCategoryCdField;
            }
            set {
                this.batchCategoryCdField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string BatchTransmissionQty {
            get {
                return this.batchTransmissionQtyField;
            }
            set {
                this.batchTransmissionQtyField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("ACABatchManifestDetail", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class ACABatchManifestDetailType {
        
        /// <summary>
        /// These are the four parts of a manifest, written in declaration order. Any part left null
        /// is omitted rather than written empty.
        /// </summary>
        private ACABatchDetailType aCABatchDetailField;
        
        private ACABatchTransmissionDetailType aCABatchTransmissionDetailField;
        
        private ACAReportingServiceDetailType aCAReportingServiceDetailField;
        
        private ACAAttachmentDetailType aCAAttachmentDetailField;
        
        public ACABatchDetailType ACABatchDetail {
            get {
                return this.aCABatchDetailField;
            }
            set {
                this.aCABatchDetailField = value;
            }
        }
        
        public ACABatchTransmissionDetailType ACABatchTransmissionDetail {
            get {
                return this.aCABatchTransmissionDetailField;
            }
            set {
                this.aCABatchTransmissionDetailField = value;
            }
        }
        
        public ACAReportingServiceDetailType ACAReportingServiceDetail {
            get {
                return this.aCAReportingServiceDetailField;
            }
            set {
                this.aCAReportingServiceDetailField = value;
            }
        }
        
        public ACAAttachmentDetailType ACAAttachmentDetail {
            get {
                return this.aCAAttachmentDetailField;
            }
            set {
                this.aCAAttachmentDetailField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("ACABatchTransmissionDetail", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class ACABatchTransmissionDetailType {
        
        /// <summary>
        /// The quantity and sequence number are both xs:integer values carried as strings, and
        /// neither is parsed here.
        /// </summary>
        private string transmissionAttachmentQtyField;
        
        private string sequenceNumField;
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string TransmissionAttachmentQty {
            get {
                return this.transmissionAttachmentQtyField;
            }
            set {
                this.transmissionAttachmentQtyField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string SequenceNum {
            get {
                return this.sequenceNumField;
            }
            set {
                this.sequenceNumField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("ACAReportingServiceDetail", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class ACAReportingServiceDetailType {
        
        /// <summary>
        /// The reporting period is held in the choice type below.
        /// </summary>
        private ReportPeriodDateType reportPeriodDateField;
        
        public ReportPeriodDateType ReportPeriodDate {
            get {
                return this.reportPeriodDateField;
            }
            set {
                this.reportPeriodDateField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("ReportPeriodDate", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class ReportPeriodDateType {
        
        /// <summary>
        /// The period text must suit the chosen element: "2015" for Year (gYear) or "2015-06" for
        /// YearMonth (gYearMonth).
        /// </summary>
        private string itemField;
        
        /// <summary>
        /// This discriminator decides which element name Item is written under. It is set from
        /// whichever element is found when XML is read.
        /// </summary>
        private ItemChoiceType itemElementNameField;
        
        /// <summary>
        /// The two XmlElement attributes let Item appear as either Year or YearMonth.
        /// XmlChoiceIdentifier makes the serializer pick the name from the ItemChoiceType value
        /// whose name matches, so the discriminator must be set before writing.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute("Year", typeof(string), DataType="gYear")]
        [global::System.Xml.Serialization.XmlElementAttribute("YearMonth", typeof(string), DataType="gYearMonth")]
        [global::System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public string Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        /// <summary>
        /// XmlIgnore keeps the discriminator from becoming its own element, since it only names
        /// Item's element.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType ItemElementName {
            get {
                return this.itemElementNameField;
            }
            set {
                this.itemElementNameField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("ACABatchManifestDetailList", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class ACABatchManifestDetailListType {
        
        /// <summary>
        /// The manifest details become repeated ACABatchManifestDetail siblings with no wrapper,
        /// and array order is kept.
        /// </summary>
        private ACABatchManifestDetailType[] aCABatchManifestDetailField;
        
        [global::System.Xml.Serialization.XmlElementAttribute("ACABatchManifestDetail")]
        public ACABatchManifestDetailType[] ACABatchManifestDetail {
            get {
                return this.aCABatchManifestDetailField;
            }
            set {
                this.aCABatchManifestDetailField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("ACABulkBatchManifestDetail", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class ACABulkBatchManifestDetailType {
        
        /// <summary>
        /// A bulk manifest holds one manifest detail together with the raw file contents.
        /// </summary>
        private ACABatchManifestDetailType aCABatchManifestDetailField;
        
        private byte[] bulkExchangeFileField;

        public ACABatchManifestDetailType ACABatchManifestDetail {
            get {
                return this.aCABatchManifestDetailField;
            }
            set {
                this.aCABatchManifestDetailField = value;
            }
        }
        
        /// <summary>
        /// With DataType base64Binary, the bytes are written as base64 text inside the element and
        /// decoded back to bytes on read. The whole file is held in memory as a single array.
        /// </summary>
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] BulkExchangeFile {
            get {
                return this.bulkExchangeFileField;
            }
            set {
                this.bulkExchangeFileField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("ACABatchManifestResponseDetail", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class ACABatchManifestResponseDetailType {
        
        /// <summary>
        /// The response code and its description are free text, so their meaning is not interpreted
        /// here.
        /// </summary>
        private string responseCdField;
        
        private string responseCodeDescriptionField;
        
        private string systemDocumentIdField;
        
        /// <summary>
        /// The sequence number is xs:integer kept as a string, like the other sequence numbers in
        /// this code.
        /// </summary>
        private string sequenceNumField;
        
        /// <summary>
        /// The error detail is a nested object that is omitted when null.
        /// </summary>
        private ErrorMessageDetailType errorMessageDetailField;
        
        public string ResponseCd {
            get {
                return this.responseCdField;
            }
            set {
                this.responseCdField = value;
            }
        }
        
        public string ResponseCodeDescription {
            get {
                return this.responseCodeDescriptionField;
            }
            set {
                this.responseCodeDescriptionField = value;
            }
        }
        
        public string SystemDocumentId {
            get {
                return this.systemDocumentIdField;
            }
            set {
                this.systemDocumentIdField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string SequenceNum {
            get {
                return this.sequenceNumField;
            }
            set {
                this.sequenceNumField = value;
            }
        }
        
        public ErrorMessageDetailType ErrorMessageDetail {
            get {
                return this.errorMessageDetailField;
            }
            set {
                this.errorMessageDetailField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("ErrorMessageDetail", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class ErrorMessageDetailType {
        
        /// <summary>
        /// The error code, message and path content are stored as plain strings with no parsing.
        /// </summary>
        private string errorMessageCdField;
        
        private string errorMessageTxtField;
        
        private string xpathContentField;
        
        public string ErrorMessageCd {
            get {
                return this.errorMessageCdField;
            }
            set {
                this.errorMessageCdField = value;
            }
        }
        
        public string ErrorMessageTxt {
            get {
                return this.errorMessageTxtField;
            }
            set {
                this.errorMessageTxtField = value;
            }
        }
        
        public string XpathContent {
            get {
                return this.xpathContentField;
            }
            set {
                this.xpathContentField = value;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:common")]
    [global::System.Xml.Serialization.XmlRootAttribute("ACABusinessHeaderDetail", Namespace="urn:us:gov:treasury:irs:common", IsNullable=false)]
    public partial class ACABusinessHeaderType {
        
        /// <summary>
        /// The correlation id maps to xs:token. It is stored as given, and nothing generates or
        /// checks it here.
        /// </summary>
        private string aCABusinessCorrelationIdField;
        
        /// <summary>
        /// The timestamp has no DataType, so it is written as a full xs:dateTime, with any offset
        /// following its DateTimeKind.
        /// </summary>
        private System.DateTime timestampField;
        
        private string versionField;
        
        /// <summary>
        /// The constructor gives version the value "1.0", so a header written without setting
        /// version still carries version="1.0". On read, the value is replaced only if the
        /// attribute is present.
        /// </summary>
        public ACABusinessHeaderType() {
            this.versionField = "1.0";
        }
        
        [global::System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string ACABusinessCorrelationId {
            get {
                return this.aCABusinessCorrelationIdField;
            }
            set {
                this.aCABusinessCorrelationIdField = value;
            }
        }
        
        public System.DateTime Timestamp {
            get {
                return this.timestampField;
            }
            set {
                this.timestampField = value;
            }
        }
        
        /// <summary>
        /// XmlAttribute writes version as an attribute on the header element instead of as a child
        /// element.
        /// </summary>
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
}
