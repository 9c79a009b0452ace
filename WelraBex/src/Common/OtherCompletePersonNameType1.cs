using System.Xml.Serialization;

namespace WelraBex.Common
{
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", TypeName = "OtherCompletePersonNameType")]
  [System.Xml.Serialization.XmlRootAttribute("CorrectedRecRecipientPrsnName", Namespace = "urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable = false)]
  public partial class OtherCompletePersonNameType1
  {
    private string personFirstNmField;

    private string personMiddleNmField;

    private string personLastNmField;

    private string suffixNmField;

    public string PersonFirstNm
    {
      get
      {
        return this.personFirstNmField;
      }
      set
      {
        this.personFirstNmField = value;
      }
    }

    public string PersonMiddleNm
    {
      get
      {
        return this.personMiddleNmField;
      }
      set
      {
        this.personMiddleNmField = value;
      }
    }

    public string PersonLastNm
    {
      get
      {
        return this.personLastNmField;
      }
      set
      {
        this.personLastNmField = value;
      }
    }

    public string SuffixNm
    {
      get
      {
        return this.suffixNmField;
      }
      set
      {
        this.suffixNmField = value;
      }
    }
  }
}
