/*
 * Holds twelve monthly amounts, January through December, as plain strings for XML serialization.
 * Each property only stores and returns its backing field. When the class is the document root,
 * XmlSerializer names the element MonthlyEmployeeRequiredContriGrp in the ty26 namespace; when it
 * is nested, the parent property decides the name. Month elements are written in the order the
 * properties are declared, so moving a property changes the output order.
 */
namespace WelraBex.Common
{
   [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   [global::System.Xml.Serialization.XmlRootAttribute("MonthlyEmployeeRequiredContriGrp", Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26", IsNullable=false)]
   [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
   [global::System.SerializableAttribute()]
   [global::System.Diagnostics.DebuggerStepThroughAttribute()]
   [global::System.ComponentModel.DesignerCategoryAttribute("code")]
   public class AmountByMonthDetailType
   {
      /// <summary>
      /// Backing fields start as null, and XmlSerializer omits any month whose field is still null.
      /// A partly filled year therefore serializes with only the months that were set.
      /// </summary>
      private string januaryAmtField;
      private string februaryAmtField;
      private string marchAmtField;
      private string aprilAmtField;
      private string mayAmtField;
      private string juneAmtField;
      private string julyAmtField;
      private string augustAmtField;
      private string septemberAmtField;
      private string octoberAmtField;
      private string novemberAmtField;
      private string decemberAmtField;
      
      /// <summary>
      /// Nothing is parsed or formatted here. The string is written exactly as given and read back
      /// exactly as found, so any numeric layout the receiving schema expects must already be in
      /// the value.
      /// </summary>
      public string JanuaryAmt
      {
         get
         {
            return this.januaryAmtField;
         }
         set
         {
            this.januaryAmtField = value;
         }
      }
      
      public string FebruaryAmt
      {
         get
         {
            return this.februaryAmtField;
         }
         set
         {
            this.februaryAmtField = value;
         }
      }
      
      public string MarchAmt
      {
         get
         {
            return this.marchAmtField;
         }
         set
         {
            this.marchAmtField = value;
         }
      }
      
      public string AprilAmt
      {
         get
         {
            return this.aprilAmtField;
         }
         set
         {
            this.aprilAmtField = value;
         }
      }
      
      public string MayAmt
      {
         get
         {
            return this.mayAmtField;
         }
         set
         {
            this.mayAmtField = value;
         }
      }
      
      public string JuneAmt
      {
         get
         {
            return this.juneAmtField;
         }
         set
         {
            this.juneAmtField = value;
         }
      }
      
      public string JulyAmt
      {
         get
         {
            return this.julyAmtField;
         }
         set
         {
            this.julyAmtField = value;
         }
      }
      
      public string AugustAmt
      {
         get
         {
            return this.augustAmtField;
         }
         set
         {
            this.augustAmtField = value;
         }
      }
      
      public string SeptemberAmt
      {
         get
         {
            return this.septemberAmtField;
         }
         set
         {
            this.septemberAmtField = value;
         }
      }
      
      public string OctoberAmt
      {
         get
         {
            return this.octoberAmtField;
         }
         set
         {
            this.octoberAmtField = value;
         }
      }
      
      public string NovemberAmt
      {
         get
         {
            return this.novemberAmtField;
         }
         set
         {
            this.novemberAmtField = value;
         }
      }
      
      /// <summary>
      /// On reading, a month element missing from the XML leaves its property null rather than
      /// zero. Callers that add up the amounts must handle null separately.
      /// </summary>
      public string DecemberAmt
      {
         get
         {
            return this.decemberAmtField;
         }
         set
         {
            this.decemberAmtField = value;
         }
      }
   }
}
