using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace WelraBex.Common
{
  // ************** Group – ACA Transmitter Manifest Request Detail Group (Type) ************** //

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26")]
  [System.Xml.Serialization.XmlRootAttribute("ACATransmitterManifestReqDtl", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class ACATrnsmtManifestReqDtlType
  {
    private string paymentYrField;

    private DigitBooleanType priorYearDataIndField;

    private string eINField;

    private TransmissionTypeCdType transmissionTypeCdField;

    private string testFileCdField;

    private string originalReceiptIdField;

    private DigitBooleanType transmitterForeignEntityIndField;

    private bool transmitterForeignEntityIndFieldSpecified;

    private BusinessNameType transmitterNameGrpField;

    private CompanyInformationGrpType companyInformationGrpField;

    private VendorInformationGrpType vendorInformationGrpField;

    private string totalPayeeRecordCntField;

    private string totalPayerRecordCntField;

    private string softwareIdField;

    private FormNameType formTypeCdField;

    private BinaryFormatCodeType binaryFormatCdField;

    private string checksumAugmentationNumField;

    private string attachmentByteSizeNumField;

    private string documentSystemFileNmField;

    private string idField;

    private System.Xml.XmlAttribute[] anyAttrField;

    public string PaymentYr
    {
      get
      {
        return this.paymentYrField;
      }
      set
      {
        this.paymentYrField = value;
      }
    }

    public DigitBooleanType PriorYearDataInd
    {
      get
      {
        return this.priorYearDataIndField;
      }
      set
      {
        this.priorYearDataIndField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public string EIN
    {
      get
      {
        return this.eINField;
      }
      set
      {
        this.eINField = value;
      }
    }

    public TransmissionTypeCdType TransmissionTypeCd
    {
      get
      {
        return this.transmissionTypeCdField;
      }
      set
      {
        this.transmissionTypeCdField = value;
      }
    }

    public string TestFileCd
    {
      get
      {
        return this.testFileCdField;
      }
      set
      {
        this.testFileCdField = value;
      }
    }

    public string OriginalReceiptId
    {
      get
      {
        return this.originalReceiptIdField;
      }
      set
      {
        this.originalReceiptIdField = value;
      }
    }

    public DigitBooleanType TransmitterForeignEntityInd
    {
      get
      {
        return this.transmitterForeignEntityIndField;
      }
      set
      {
        this.transmitterForeignEntityIndField = value;
      }
    }

    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool TransmitterForeignEntityIndSpecified
    {
      get
      {
        return this.transmitterForeignEntityIndFieldSpecified;
      }
      set
      {
        this.transmitterForeignEntityIndFieldSpecified = value;
      }
    }

    public BusinessNameType TransmitterNameGrp
    {
      get
      {
        return this.transmitterNameGrpField;
      }
      set
      {
        this.transmitterNameGrpField = value;
      }
    }

    public CompanyInformationGrpType CompanyInformationGrp
    {
      get
      {
        return this.companyInformationGrpField;
      }
      set
      {
        this.companyInformationGrpField = value;
      }
    }

    public VendorInformationGrpType VendorInformationGrp
    {
      get
      {
        return this.vendorInformationGrpField;
      }
      set
      {
        this.vendorInformationGrpField = value;
      }
    }

    public string TotalPayeeRecordCnt
    {
      get
      {
        return this.totalPayeeRecordCntField;
      }
      set
      {
        this.totalPayeeRecordCntField = value;
      }
    }

    public string TotalPayerRecordCnt
    {
      get
      {
        return this.totalPayerRecordCntField;
      }
      set
      {
        this.totalPayerRecordCntField = value;
      }
    }

    public string SoftwareId
    {
      get
      {
        return this.softwareIdField;
      }
      set
      {
        this.softwareIdField = value;
      }
    }

    public FormNameType FormTypeCd
    {
      get
      {
        return this.formTypeCdField;
      }
      set
      {
        this.formTypeCdField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public BinaryFormatCodeType BinaryFormatCd
    {
      get
      {
        return this.binaryFormatCdField;
      }
      set
      {
        this.binaryFormatCdField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public string ChecksumAugmentationNum
    {
      get
      {
        return this.checksumAugmentationNumField;
      }
      set
      {
        this.checksumAugmentationNumField = value;
      }
    }

    public string AttachmentByteSizeNum
    {
      get
      {
        return this.attachmentByteSizeNumField;
      }
      set
      {
        this.attachmentByteSizeNumField = value;
      }
    }

    public string DocumentSystemFileNm
    {
      get
      {
        return this.documentSystemFileNmField;
      }
      set
      {
        this.documentSystemFileNmField = value;
      }
    }

    [System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", DataType = "ID")]
    public string Id
    {
      get
      {
        return this.idField;
      }
      set
      {
        this.idField = value;
      }
    }

    [System.Xml.Serialization.XmlAnyAttributeAttribute()]
    public System.Xml.XmlAttribute[] AnyAttr
    {
      get
      {
        return this.anyAttrField;
      }
      set
      {
        this.anyAttrField = value;
      }
    }
  }
}
