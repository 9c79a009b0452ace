namespace WelraBex.Common
{
   [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   [global::System.Xml.Serialization.XmlRootAttribute("MonthlyICHRAZipCdGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
   [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
   [global::System.SerializableAttribute()]
   [global::System.Diagnostics.DebuggerStepThroughAttribute()]
   [global::System.ComponentModel.DesignerCategoryAttribute("code")]
   public class MonthlyICHRAZipCdGrpType
   {
      /// <summary>
      /// All twelve fields begin as null, so a new instance serializes as an empty group until
      /// months are assigned.
      /// </summary>
      private string janICHRAZipCdField;
      private string febICHRAZipCdField;
      private string marICHRAZipCdField;
      private string aprICHRAZipCdField;
      private string mayICHRAZipCdField;
      private string junICHRAZipCdField;
      private string julICHRAZipCdField;
      private string augICHRAZipCdField;
      private string sepICHRAZipCdField;
      private string octICHRAZipCdField;
      private string novICHRAZipCdField;
      private string decICHRAZipCdField;
      
      /// <summary>
      /// The code is kept as text, which preserves leading zeros. No length or digit check is
      /// applied, so the value goes out exactly as stored.
      /// </summary>
      public string JanICHRAZipCd
      {
         get
         {
            return this.janICHRAZipCdField;
         }
         set
         {
            this.janICHRAZipCdField = value;
         }
      }
      
      public string FebICHRAZipCd
      {
         get
         {
            return this.febICHRAZipCdField;
         }
         set
         {
            this.febICHRAZipCdField = value;
         }
      }
      
      public string MarICHRAZipCd
      {
         get
         {
            return this.marICHRAZipCdField;
         }
         set
         {
            this.marICHRAZipCdField = value;
         }
      }
      
      public string AprICHRAZipCd
      {
         get
         {
            return this.aprICHRAZipCdField;
         }
         set
         {
            this.aprICHRAZipCdField = value;
         }
      }
      
      public string MayICHRAZipCd
      {
         get
         {
            return this.mayICHRAZipCdField;
         }
         set
         {
            this.mayICHRAZipCdField = value;
         }
      }
      
      public string JunICHRAZipCd
      {
         get
         {
            return this.junICHRAZipCdField;
         }
         set
         {
            this.junICHRAZipCdField = value;
         }
      }
      
      /// <summary>
      /// Reading a document fills only the months that are present, and absent months come back
      /// null. Callers can use this to tell a missing month from one that was set.
      /// </summary>
      public string JulICHRAZipCd
      {
         get
         {
            return this.julICHRAZipCdField;
         }
         set
         {
            this.julICHRAZipCdField = value;
         }
      }
      
      public string AugICHRAZipCd
      {
         get
         {
            return this.augICHRAZipCdField;
         }
         set
         {
            this.augICHRAZipCdField = value;
         }
      }
      
      public string SepICHRAZipCd
      {
         get
         {
            return this.sepICHRAZipCdField;
         }
         set
         {
            this.sepICHRAZipCdField = value;
         }
      }
      
      public string OctICHRAZipCd
      {
         get
         {
            return this.octICHRAZipCdField;
         }
         set
         {
            this.octICHRAZipCdField = value;
         }
      }
      
      public string NovICHRAZipCd
      {
         get
         {
            return this.novICHRAZipCdField;
         }
         set
         {
            this.novICHRAZipCdField = value;
         }
      }
      
      /// <summary>
      /// Setting a month to null is the way to remove it from the output. December is declared
      /// last, so it is written last when present.
      /// </summary>
      public string DecICHRAZipCd
      {
         get
         {
            return this.decICHRAZipCdField;
         }
         set
         {
            this.decICHRAZipCdField = value;
         }
      }
   }
}
