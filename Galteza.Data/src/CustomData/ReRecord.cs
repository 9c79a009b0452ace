using System.Collections.Generic;
using System.Text;
using Galteza.Data.Extensions;

namespace Galteza.Data.CustomData
{
    /// <summary>
    /// Builds the employer (RE) line of the wage report and holds the employee, total, optional
    /// total and state total records that belong to that employer.
    /// </summary>
    public class ReRecord
    {
        /// <summary>
        /// RE
        /// </summary>
        public string RecordIdentifier { get; } = "RE";
        public int TaxYear { get; set; }
        public AgentIndicatorCodeEnum AgentIndicatorCode { get; set; }
        public enum AgentIndicatorCodeEnum
        {
            Irs2678Agent = 1,
            CommonPaymaster = 2,
            Irs3504Agent = 3,
        }
        public long EmployerAgentIdentificationNumber { get; set; }
        public string AgentForEin { get; set; }
        public bool TerminatingBusinessIndicator { get; set; }
        public string EstablishmentNumber { get; set; }
        public long OtherEin { get; set; }
        public string EmployerName { get; set; }
        public string LocationAddress { get; set; }
        public string DeliveryAddress { get; set; }
        public string City { get; set; }
        public string StateAbbreviation { get; set; }
        public string ZipCode { get; set; }
        public string ZipCodeExtension { get; set; }
        public KindOfEmployerEnum KindOfEmployer { get; set; }
        public string ForeignStateProvince { get; set; }
        public string ForeignPostalCode { get; set; }
        public string CountryCode { get; set; }
        public EmploymentCodeEnum EmploymentCode { get; set; }
        public TaxJurisdictionCodeEnum TaxJurisdictionCode { get; set; }
        public enum TaxJurisdictionCodeEnum
        {
            Blank = 0,
            V = 1,
            G = 2,
            S = 3,
            N = 4,
            P = 5,
            NotApplicable = Blank,
        }

        // Let empty represent none apply
        public enum W3KindOfEmployer
        {
            NoneApply = 1,
            W501CNonGovt = 2,
            StateLocalNon501C = 3,
            StateLocal501C = 4,
            FederalGovt = 5,
        }

        public enum W3KindOfPayer
        {
            W941 = 1,
            Military = 2,
            W943 = 3,
            W944 = 4,
            Ct1 = 5,
            HouseHoldEmp = 6,
            MedicareGovtEmp = 7,
        }

        public bool ThirdPartySickPayIndicator { get; set; }
        public string EmployerContactName { get; set; }
        public string EmployerContactPhoneNumber { get; set; }
        public int EmployerContactPhoneExtension { get; set; }
        public string EmployerContactFaxNumber { get; set; }
        public string EmployerContactEmailInternetAddress { get; set; }
        public int? EmployerPin { get; set; }
        public ICollection<RwRecord> EmployeeRwRecords { get; set; }
        public RtRecord TotalRecord { get; set; }
        public RuRecord TotalOptionalRecord { get; set; }
        public RvRecord StateTotalRecord { get; set; }
        public ReRecord()
        {
            // The child records start non-null so callers can add to them without checking.
            EmployeeRwRecords = new List<RwRecord>();
            TotalRecord = new RtRecord();
            TotalOptionalRecord = new RuRecord();
            StateTotalRecord = new RvRecord();

        }
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            var la_record = new StringBuilder(512);
            la_record.Append(RecordIdentifier);
            la_record.Append(TaxYear.ToString().TrimAndPadRight(4, ' '));
            // An agent indicator of 0, meaning no enum member, is written as a blank.
            la_record.Append((AgentIndicatorCode == 0 ? string.Empty : ((int)AgentIndicatorCode).ToString()).TrimAndPadRight(1, ' '));
            la_record.Append(EmployerAgentIdentificationNumber.ToString().TrimAndPadRight(9, ' '));
            la_record.Append(AgentForEin.TrimAndPadRight(9, ' '));
            la_record.Append(TerminatingBusinessIndicator ? "1" : "0");
            la_record.Append(EstablishmentNumber.TrimAndPadRight(4, ' '));
            // An OtherEin of 0 is written as nine blanks instead of digits.
            la_record.Append((OtherEin == 0 ? string.Empty : OtherEin.ToString()).TrimAndPadRight(9, ' '));
            la_record.Append(EmployerName.TrimAndPadRight(57, ' '));
            la_record.Append(LocationAddress.TrimAndPadRight(22, ' '));
            la_record.Append(DeliveryAddress.TrimAndPadRight(22, ' '));
            la_record.Append(City.TrimAndPadRight(22, ' '));
            la_record.Append(StateAbbreviation.TrimAndPadRight(2, ' '));
            la_record.Append(Extensions2.ZipBase(ZipCode).TrimAndPadRight(5, ' '));
            la_record.Append(Extensions2.ZipExtension(ZipCodeExtension).TrimAndPadRight(4, ' '));
            // Kind of employer is left blank when the jurisdiction code is P. The field is one
            // character wide, so a longer member name is cut.
            la_record.Append((TaxJurisdictionCode == TaxJurisdictionCodeEnum.P ? string.Empty : KindOfEmployer.ToString()).TrimAndPadRight(1, ' '));
            la_record.Append(" ".PadLeft(4));
            la_record.Append(ForeignStateProvince.TrimAndPadRight(23, ' '));
            la_record.Append(ForeignPostalCode.TrimAndPadRight(15, ' '));
            la_record.Append(CountryCode.TrimAndPadRight(2, ' '));
            // The EmploymentCode member name is written here and cut to one character.
            la_record.Append(EmploymentCode.ToString().TrimAndPadRight(1, ' '));
            // A jurisdiction of Blank (0) is written as a space; otherwise the one-letter member
            // name is written.
            la_record.Append((TaxJurisdictionCode == 0 ? string.Empty : TaxJurisdictionCode.ToString()).TrimAndPadRight(1, ' '));
            la_record.Append(ThirdPartySickPayIndicator ? "1" : "0");
            la_record.Append(EmployerContactName.TrimAndPadRight(27, ' '));
            la_record.Append(EmployerContactPhoneNumber.TrimAndPadRight(15, ' '));
            la_record.Append(EmployerContactPhoneExtension.ToString().TrimAndPadRight(5, ' '));
            la_record.Append(EmployerContactFaxNumber.TrimAndPadRight(10, ' '));
            la_record.Append(EmployerContactEmailInternetAddress.TrimAndPadRight(40, ' '));
            // The PIN is written as "S-", the PIN as six digits, "-" and the checksum divided by 10,
            // then cut or padded to ten characters; with no PIN the field is ten blanks.
            la_record.Append(EmployerPin.HasValue ? $"S-{EmployerPin:D6}-{EmployerPin.Value.GetCheckSum() / 10}".TrimAndPadRight(10, ' ') : " ".PadLeft(10));
            // The rest of the record is filled with spaces.
            la_record.Append(" ".PadLeft(184));
            la_record.AppendLine();
            return la_record.ToString();
        }
    }
}
