using System.Xml.Serialization;

namespace WelraBex.Common
{
  // ************** Group – ACA Bulk Transmitter Service Response Group Header (Type) ************** //

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26")]
  [System.Xml.Serialization.XmlRootAttribute("ACABulkReqTrnsmtRespGrpHeader", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class ACABulkReqTrnsmtRespGrpHeaderType
  {
    private string aCABusinessCorrelationIdField;

    private string messageSentTsField;

    private string receiptIdField;

    private System.DateTime submissionReceivedTsField;

    private SubmissionStatusCodeType submissionStatusCdField;

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common", DataType = "token")]
    public string ACABusinessCorrelationId
    {
      get
      {
        return this.aCABusinessCorrelationIdField;
      }
      set
      {
        this.aCABusinessCorrelationIdField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public string MessageSentTs
    {
      get
      {
        return this.messageSentTsField;
      }
      set
      {
        this.messageSentTsField = value;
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

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public System.DateTime SubmissionReceivedTs
    {
      get
      {
        return this.submissionReceivedTsField;
      }
      set
      {
        this.submissionReceivedTsField = value;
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
  }
}
