using System.Xml.Serialization;

namespace WelraBex.Common
{
  // ************** Group – ACA Bulk Transmitter Service Request Group Header (Type) ************** //

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26")]
  [System.Xml.Serialization.XmlRootAttribute("ACABulkReqTrnsmtReqGrpHeader", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class ACABulkReqTrnsmtReqGrpHeaderType
  {
    private string userSiteMinderSessionTxtField;

    private string authorizationTxtField;

    private string userIdField;

    private string aCABusinessCorrelationIdField;

    private string messageSentTsField;

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public string UserSiteMinderSessionTxt
    {
      get
      {
        return this.userSiteMinderSessionTxtField;
      }
      set
      {
        this.userSiteMinderSessionTxtField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public string AuthorizationTxt
    {
      get
      {
        return this.authorizationTxtField;
      }
      set
      {
        this.authorizationTxtField = value;
      }
    }

    [System.Xml.Serialization.XmlElementAttribute(Namespace = "urn:us:gov:treasury:irs:common")]
    public string UserId
    {
      get
      {
        return this.userIdField;
      }
      set
      {
        this.userIdField = value;
      }
    }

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
  }
}
