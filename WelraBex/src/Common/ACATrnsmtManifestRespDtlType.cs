using System.Xml.Serialization;

namespace WelraBex.Common
{
  // ************** Group – ACA Transmitter Manifest Response Detail Group (Type) ************** //

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26")]
  [System.Xml.Serialization.XmlRootAttribute("ACATransmitterManifestRespDtl", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class ACATrnsmtManifestRespDtlType
  {
    private string uniqueTransmitterIdField;

    private string transmitterControlCdField;

    private string shipmentRecordNumField;

    private string receiptIdField;

    private FormNameType formTypeCdField;

    private System.DateTime timestampField;

    private SubmissionStatusCodeType submissionStatusCdField;

    private ErrorMessageDetailType errorMessageDetailField;

    private string documentSystemFileNmField;

    private string checksumAugmentationNumField;

    private string attachmentByteSizeNumField;

    public string UniqueTransmitterId
    {
      get
      {
        return this.uniqueTransmitterIdField;
      }
      set
      {
        this.uniqueTransmitterIdField = value;
      }
    }

    public string TransmitterControlCd
    {
      get
      {
        return this.transmitterControlCdField;
      }
      set
      {
        this.transmitterControlCdField = value;
      }
    }

    public string ShipmentRecordNum
    {
      get
      {
        return this.shipmentRecordNumField;
      }
      set
      {
        this.shipmentRecordNumField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public string ReceiptId
    {
      get
      {
        return this.receiptIdField;
      }
      set
      {
        this.receiptIdField = value;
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
    public System.DateTime Timestamp
    {
      get
      {
        return this.timestampField;
      }
      set
      {
        this.timestampField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public SubmissionStatusCodeType SubmissionStatusCd
    {
      get
      {
        return this.submissionStatusCdField;
      }
      set
      {
        this.submissionStatusCdField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public ErrorMessageDetailType ErrorMessageDetail
    {
      get
      {
        return this.errorMessageDetailField;
      }
      set
      {
        this.errorMessageDetailField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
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
  }
}
