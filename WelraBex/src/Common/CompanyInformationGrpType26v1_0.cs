using System.Xml.Serialization;

namespace WelraBex.Common
{
  // ************** Group – ACA Transmitter Company Information Group (Type) ************** //

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26")]
  [System.Xml.Serialization.XmlRootAttribute("CompanyInformationGrp", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class CompanyInformationGrpType
  {
    private string companyNmField;

    private BusinessAddressGrpType mailingAddressGrpField;

    private OtherCompletePersonNameType1 contactNameGrpField;

    private string contactPhoneNumField;

    public string CompanyNm
    {
      get
      {
        return this.companyNmField;
      }
      set
      {
        this.companyNmField = value;
      }
    }

    public BusinessAddressGrpType MailingAddressGrp
    {
      get
      {
        return this.mailingAddressGrpField;
      }
      set
      {
        this.mailingAddressGrpField = value;
      }
    }

    public OtherCompletePersonNameType1 ContactNameGrp
    {
      get
      {
        return this.contactNameGrpField;
      }
      set
      {
        this.contactNameGrpField = value;
      }
    }

    public string ContactPhoneNum
    {
      get
      {
        return this.contactPhoneNumField;
      }
      set
      {
        this.contactPhoneNumField = value;
      }
    }
  }
}
