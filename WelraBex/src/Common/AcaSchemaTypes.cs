// IRS AIR (ACA information returns) schema types the generated ACA classes beside this file
// refer to: code lists as enums, and the error-detail and group types as classes. Written from
// the classes and view models that use them.
using System.Xml.Serialization;

namespace WelraBex.Common
{
   /// <summary>
   /// A yes/no indicator written as the digit 0 or 1.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:common")]
   public enum DigitBooleanType
   {
      [XmlEnum("0")]
      Item0,
      [XmlEnum("1")]
      Item1,
   }

   /// <summary>
   /// A yes/no indicator written as the text 0 or 1.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:common")]
   public enum BooleanStringType
   {
      [XmlEnum("0")]
      Item0,
      [XmlEnum("1")]
      Item1,
   }

   /// <summary>
   /// A one-digit code (0, 1 or 2).
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:common")]
   public enum DigitCodeType
   {
      [XmlEnum("0")]
      Item0,
      [XmlEnum("1")]
      Item1,
      [XmlEnum("2")]
      Item2,
   }

   /// <summary>
   /// Form 1095-C line 14 offer-of-coverage codes 1A to 1U; C is the program's placeholder for a month with no code (its Specified flag stays false).
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:common")]
   public enum OfferCoverageType
   {
      C,
      [XmlEnum("1A")]
      Item1A,
      [XmlEnum("1B")]
      Item1B,
      [XmlEnum("1C")]
      Item1C,
      [XmlEnum("1D")]
      Item1D,
      [XmlEnum("1E")]
      Item1E,
      [XmlEnum("1F")]
      Item1F,
      [XmlEnum("1G")]
      Item1G,
      [XmlEnum("1H")]
      Item1H,
      [XmlEnum("1I")]
      Item1I,
      [XmlEnum("1J")]
      Item1J,
      [XmlEnum("1K")]
      Item1K,
      [XmlEnum("1L")]
      Item1L,
      [XmlEnum("1M")]
      Item1M,
      [XmlEnum("1N")]
      Item1N,
      [XmlEnum("1O")]
      Item1O,
      [XmlEnum("1P")]
      Item1P,
      [XmlEnum("1Q")]
      Item1Q,
      [XmlEnum("1R")]
      Item1R,
      [XmlEnum("1S")]
      Item1S,
      [XmlEnum("1T")]
      Item1T,
      [XmlEnum("1U")]
      Item1U,
   }

   /// <summary>
   /// Form 1095-C line 16 safe-harbor codes 2A to 2I; Item2b, Item1F and Item3 are the values the program uses as placeholders and for its HRA offers.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:common")]
   public enum SafeHarborCdType
   {
      [XmlEnum("2A")]
      Item2A,
      [XmlEnum("2B")]
      Item2B,
      [XmlEnum("2C")]
      Item2C,
      [XmlEnum("2D")]
      Item2D,
      [XmlEnum("2E")]
      Item2E,
      [XmlEnum("2F")]
      Item2F,
      [XmlEnum("2G")]
      Item2G,
      [XmlEnum("2H")]
      Item2H,
      [XmlEnum("2I")]
      Item2I,
      [XmlEnum("2b")]
      Item2b,
      [XmlEnum("1F")]
      Item1F,
      [XmlEnum("3")]
      Item3,
   }

   /// <summary>
   /// Whether a TIN belongs to a business or a person, or is not available.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:common")]
   public enum TINRequestTypeCodeType
   {
      BUSINESS_TIN,
      INDIVIDUAL_TIN,
      TIN_NOT_AVAILABLE,
   }

   /// <summary>
   /// The kind of taxpayer identification number.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:common")]
   public enum TINTypeCodeType
   {
      EIN,
      SSN,
      ITIN,
      ATIN,
   }

   /// <summary>
   /// The form family of a transmission.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public enum FormNameType
   {
      [XmlEnum("1094/1095B")]
      Item10941095B,
      [XmlEnum("1094/1095C")]
      Item10941095C,
   }

   /// <summary>
   /// The format of a transmitted file.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:common")]
   public enum BinaryFormatCodeType
   {
      [XmlEnum("application/xml")]
      applicationxml,
   }

   /// <summary>
   /// O original, C correction, R replacement transmission.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public enum TransmissionTypeCdType
   {
      O,
      C,
      R,
   }

   /// <summary>
   /// Minimum essential coverage indicator of a month.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public enum Form1095CMECCodeType
   {
      [XmlEnum("1")]
      Item1,
      [XmlEnum("2")]
      Item2,
      [XmlEnum("3")]
      Item3,
   }

   /// <summary>
   /// Status the IRS gives a submission.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public enum SubmissionStatusCodeType
   {
      Accepted,
      [XmlEnum("Accepted with Errors")]
      AcceptedwithErrors,
      [XmlEnum("Partially Accepted")]
      PartiallyAccepted,
      Rejected,
      Processing,
      [XmlEnum("Not Found")]
      NotFound,
   }

   /// <summary>
   /// Status of one submission in an acknowledgement.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public enum SubmissionLevelStatusCodeType
   {
      Accepted,
      [XmlEnum("Accepted with Errors")]
      AcceptedwithErrors,
      Rejected,
   }

   /// <summary>
   /// Status the IRS gives a transmission.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public enum TransmissionStatusCodeType
   {
      Accepted,
      [XmlEnum("Accepted with Errors")]
      AcceptedwithErrors,
      [XmlEnum("Partially Accepted")]
      PartiallyAccepted,
      Rejected,
      Processing,
      [XmlEnum("Not Found")]
      NotFound,
   }

   /// <summary>
   /// The category of a bulk batch.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:msg:irsacabulkrequesttransmitter")]
   public enum BatchCategoryCodeType
   {
      IRS_ACA_BULK_REQ,
      IRS_ACA_BULK_RESP,
   }

   /// <summary>
   /// Which element ReportPeriodDateType.Item stands for.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:msg:irsacabulkrequesttransmitter")]
   public enum ItemChoiceType
   {
      Year,
      YearMonth,
   }

   /// <summary>
   /// Which element a status request's Item stands for.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public enum ItemChoiceType2
   {
      ReceiptId,
      UniqueTransmissionId,
   }

   /// <summary>
   /// Which element TransmitterErrorDetailGrpType.Item stands for.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public enum ItemChoiceType3
   {
      SchemaErrorInfo,
      UniqueRecordId,
      UniqueSubmissionId,
   }

   /// <summary>
   /// Which name control element Item1 stands for.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public enum Item1ChoiceType
   {
      BusinessNameControlTxt,
      PersonNameControlTxt,
   }

   /// <summary>
   /// US state, district, territory and military post codes.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:common")]
   public enum StateType
   {
      AL,
      AK,
      AZ,
      AR,
      CA,
      CO,
      CT,
      DE,
      DC,
      FL,
      GA,
      HI,
      ID,
      IL,
      IN,
      IA,
      KS,
      KY,
      LA,
      ME,
      MD,
      MA,
      MI,
      MN,
      MS,
      MO,
      MT,
      NE,
      NV,
      NH,
      NJ,
      NM,
      NY,
      NC,
      ND,
      OH,
      OK,
      OR,
      PA,
      RI,
      SC,
      SD,
      TN,
      TX,
      UT,
      VT,
      VA,
      WA,
      WV,
      WI,
      WY,
      AS,
      FM,
      GU,
      MH,
      MP,
      PW,
      PR,
      VI,
      AA,
      AE,
      AP,
   }

   /// <summary>
   /// Country code of a foreign address.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:common")]
   public enum CountryType
   {
      US,
      CA,
      MX,
   }

   /// <summary>
   /// One error the IRS reports: code, text and the path of the element at fault.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:common")]
   public partial class EPDErrorDetailType
   {
      [XmlElement(Namespace="urn:us:gov:treasury:irs:common")]
      public string ErrorMessageCd { get; set; }
      [XmlElement(Namespace="urn:us:gov:treasury:irs:common")]
      public string ErrorMessageTxt { get; set; }
      [XmlElement(Namespace="urn:us:gov:treasury:irs:common")]
      public string XpathContent { get; set; }
   }

   /// <summary>
   /// The errors of an employee coverage record.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public partial class EmployeeCoverageErrorDtlType
   {
      [XmlElement("ErrorDetail", Namespace="urn:us:gov:treasury:irs:common")]
      public EPDErrorDetailType[] ErrorDetail { get; set; }
   }

   /// <summary>
   /// The errors of an employer's minimum essential coverage record.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public partial class EmployerMECErrorDtlType
   {
      [XmlElement("ErrorDetail", Namespace="urn:us:gov:treasury:irs:common")]
      public EPDErrorDetailType[] ErrorDetail { get; set; }
   }

   /// <summary>
   /// The errors of a person record.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public partial class EPDPersonErrorDtlType
   {
      [XmlElement("ErrorDetail", Namespace="urn:us:gov:treasury:irs:common")]
      public EPDErrorDetailType[] ErrorDetail { get; set; }
   }

   /// <summary>
   /// The errors of a US address.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public partial class USAddressErrorDtlType
   {
      [XmlElement("ErrorDetail", Namespace="urn:us:gov:treasury:irs:common")]
      public EPDErrorDetailType[] ErrorDetail { get; set; }
   }

   /// <summary>
   /// The errors of an employee SHOP policy.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public partial class EmployeeSHOPPolicyErrorDtlType
   {
      [XmlElement("ErrorDetail", Namespace="urn:us:gov:treasury:irs:common")]
      public EPDErrorDetailType[] ErrorDetail { get; set; }
   }

   /// <summary>
   /// The errors of a covered individual.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public partial class CoveredIndividualErrorDtlType
   {
      [XmlElement("ErrorDetail", Namespace="urn:us:gov:treasury:irs:common")]
      public EPDErrorDetailType[] ErrorDetail { get; set; }
   }

   /// <summary>
   /// The errors of a business address.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public partial class BusinessAddressErrorDtlType
   {
      [XmlElement("ErrorDetail", Namespace="urn:us:gov:treasury:irs:common")]
      public EPDErrorDetailType[] ErrorDetail { get; set; }
   }

   /// <summary>
   /// The errors of one dependent.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public partial class DependentInfoErrorsGrpType
   {
      public EPDPersonErrorDtlType DependentInfoErrorDtl { get; set; }
      [XmlElement("ErrorDetail", Namespace="urn:us:gov:treasury:irs:common")]
      public EPDErrorDetailType[] ErrorDetail { get; set; }
   }

   /// <summary>
   /// The result of matching a name control with a TIN.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public partial class NameControlValResultDetailType
   {
      [XmlElement(Namespace="urn:us:gov:treasury:irs:common")]
      public string SSN { get; set; }
      public string PersonNameControlTxt { get; set; }
      public string ResultCd { get; set; }
   }

   /// <summary>
   /// A request to match a name control with a TIN.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public partial class TINValidateNameRequestDetailType
   {
      [XmlElement(Namespace="urn:us:gov:treasury:irs:common")]
      public string SSN { get; set; }
      public string PersonNameControlTxt { get; set; }
   }

   /// <summary>
   /// An employee covered under a SHOP policy.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public partial class EmployeeCoverageType1
   {
      public string EmployeeId { get; set; }
      public OtherCompletePersonNameType1 OtherCompletePersonName { get; set; }
      [XmlElement(Namespace="urn:us:gov:treasury:irs:common")]
      public string SSN { get; set; }
   }

   /// <summary>
   /// Part I of Form 1095-C: the employee's name, name control, SSN and mailing address. TINRequestTypeCd is written only when its Specified flag is set.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public partial class EmployeeInformationGrpType
   {
      public OtherCompletePersonNameType1 OtherCompletePersonName { get; set; }
      public string PersonNameControlTxt { get; set; }
      public TINRequestTypeCodeType TINRequestTypeCd { get; set; }
      [XmlIgnore]
      public bool TINRequestTypeCdSpecified { get; set; }
      [XmlElement(Namespace="urn:us:gov:treasury:irs:common")]
      public string SSN { get; set; }
      public BusinessAddressGrpType MailingAddressGrp { get; set; }
   }

   /// <summary>
   /// Part II of Form 1095-C. Each Item holds either the one all-year value or the month-by-month group: offer code (line 14), employee share (line 15), safe-harbor code (line 16) and ZIP code (line 17); null leaves the line out.
   /// </summary>
   [XmlType(Namespace="urn:us:gov:treasury:irs:ext:aca:air:ty26")]
   public partial class EmployeeOfferAndCoverageGrpType
   {
      [XmlElement("AnnualOfferOfCoverageCd", typeof(OfferCoverageType))]
      [XmlElement("MonthlyOfferCoverageGrp", typeof(OfferCoverageByMonthType))]
      public object Item { get; set; }
      [XmlElement("AnnlShrLowestCostMthlyPremAmt", typeof(string))]
      [XmlElement("MonthlyEmployeeRequiredContriGrp", typeof(AmountByMonthDetailType))]
      public object Item1 { get; set; }
      [XmlElement("AnnualSafeHarborCd", typeof(SafeHarborCdType))]
      [XmlElement("MonthlySafeHarborGrp", typeof(MonthlySafeHarborCdType))]
      public object Item2 { get; set; }
      [XmlElement("AnnualEmployeeZipCd", typeof(string))]
      [XmlElement("MonthlyICHRAZipCdGrp", typeof(MonthlyICHRAZipCdGrpType))]
      public object Item3 { get; set; }
   }

}
