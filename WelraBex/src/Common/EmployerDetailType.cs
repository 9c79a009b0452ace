namespace WelraBex.Common
{
   [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   [global::System.Xml.Serialization.XmlRootAttribute("EmployerDetail", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
   [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
   [global::System.SerializableAttribute()]
   [global::System.Diagnostics.DebuggerStepThroughAttribute()]
   [global::System.ComponentModel.DesignerCategoryAttribute("code")]
   public class EmployerDetailType
   {
      private string employerNmField;
      private string employerEINField;
      private TINTypeCodeType tINTypeCdField;
      private TINValidateNameResponseDetailType emplrTINValidateNameRespDetailField;
      private BusinessAddressGrpType employerMailingAddressField;
      private CompletePersonNameDetailType employerContactNameField;
      /// <summary>
      /// The phone number is stored and written exactly as given, with no check on its format.
      /// </summary>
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
      /// This element is qualified with the irs common namespace instead of ty26, so the EIN
      /// differs in namespace from its sibling elements.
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
      
      public TINTypeCodeType TINTypeCd
      {
         get
         {
            return this.tINTypeCdField;
         }
         set
         {
            this.tINTypeCdField = value;
         }
      }
      
      public TINValidateNameResponseDetailType EmplrTINValidateNameRespDetail
      {
         get
         {
            return this.emplrTINValidateNameRespDetailField;
         }
         set
         {
            this.emplrTINValidateNameRespDetailField = value;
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
      
      public CompletePersonNameDetailType EmployerContactName
      {
         get
         {
            return this.employerContactNameField;
         }
         set
         {
            this.employerContactNameField = value;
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
      /// Each array entry becomes a separate ErrorDetail element directly under the parent, and a
      /// null or empty array writes none. On reading, the serializer collects the repeated
      /// ErrorDetail elements back into one array.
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
