namespace WelraBex.Common
{
   [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   [global::System.Xml.Serialization.XmlRootAttribute("Employer1095CDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
   [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
   [global::System.SerializableAttribute()]
   [global::System.Diagnostics.DebuggerStepThroughAttribute()]
   [global::System.ComponentModel.DesignerCategoryAttribute("code")]
   public class Employer1095CDetailType
   {
      private string employerNmField;
      private string employerEINField;
      private BusinessAddressGrpType employerMailingAddressField;
      private string employerContactPhoneNumField;
      private EPDErrorDetailType[] errorDetailField;
      
      public string EmployerNm
      {
         get
         {
            return this.employerNmField;
         }
         set
         {
            this.employerNmField = value;
         }
      }
      
      /// <summary>
      /// The element keeps the name EmployerEIN but is qualified with the common namespace rather
      /// than the class's ty26 namespace. A reader that matches on ty26 alone would not find it.
      /// </summary>
      [global::System.Xml.Serialization.XmlElementAttribute(Namespace="urn:us:gov:treasury:irs:common")]
      public string EmployerEIN
      {
         get
         {
            return this.employerEINField;
         }
         set
         {
            this.employerEINField = value;
         }
      }
      
      public BusinessAddressGrpType EmployerMailingAddress
      {
         get
         {
            return this.employerMailingAddressField;
         }
         set
         {
            this.employerMailingAddressField = value;
         }
      }
      
      public string EmployerContactPhoneNum
      {
         get
         {
            return this.employerContactPhoneNumField;
         }
         set
         {
            this.employerContactPhoneNumField = value;
         }
      }
      
      /// <summary>
      /// Each array entry is written as its own ErrorDetail sibling element, with no wrapper
      /// element. A null or empty array writes none.
      /// </summary>
      [global::System.Xml.Serialization.XmlElementAttribute("ErrorDetail")]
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
}
