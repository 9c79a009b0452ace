/*
 * Holds one employer's RE record for the wage file together with its employee, total, optional
 * total and state total records. The constructor creates each child, so none of them is null on a
 * new object. ToString writes only this record's own fields, at fixed widths, and does not include
 * the children. Codes are written as digits or as member names depending on the field. Some zero
 * values become blanks, and others become zeros.
 */
using System.Collections.Generic;
using System.Text;
using Galteza.Data.Extensions;

namespace Galteza.Data.CustomData
{
    public class ReRecord
    {
        /// <summary>
        /// RE
        /// </summary>
        public string RecordIdentifier { get; } = "RE";
        public int TaxYear { get; set; }
        public AgentIndicatorCodeEnum AgentIndicatorCode { get; set; }
        /// <summary>
        /// Written as its digit; a value of 0, which has no member, leaves the field blank.
        /// </summary>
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
        /// <summary>
        /// Written by member name, except Blank and NotApplicable, which share the value 0 and
        /// leave the field blank.
        /// </summary>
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
        /// <summary>
        /// Creates an empty employee list and empty total records so callers can add employees and
        /// fill in totals straight away.
        /// </summary>
        public ReRecord()
        {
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
            // The widths add up to 512 characters when each field comes out at its given width,
            // and the line end follows.
            var builder = new StringBuilder(512);
            builder.Append(RecordIdentifier);
            builder.Append(TaxYear.ToString().TrimAndPadRight(4, ' '));
            // For example, CommonPaymaster gives "2".
            builder.Append((AgentIndicatorCode == 0 ? string.Empty : ((int)AgentIndicatorCode).ToString()).TrimAndPadRight(1, ' '));
            // Unlike OtherEin below, a value of 0 here is written as nine zeros, not blanks.
            builder.Append(EmployerAgentIdentificationNumber.ToString("D9").TrimAndPadRight(9, ' '));
            builder.Append(AgentForEin.TrimAndPadRight(9, ' '));
            // Booleans go in as 1 or 0.
            builder.Append(TerminatingBusinessIndicator ? "1" : "0");
            builder.Append(EstablishmentNumber.TrimAndPadRight(4, ' '));
            // An OtherEin of 0 is written as nine blanks instead of digits; any other as nine digits.
            builder.Append((OtherEin == 0 ? string.Empty : OtherEin.ToString("D9")).TrimAndPadRight(9, ' '));
            builder.Append(EmployerName.TrimAndPadRight(57, ' '));
            builder.Append(LocationAddress.TrimAndPadRight(22, ' '));
            builder.Append(DeliveryAddress.TrimAndPadRight(22, ' '));
            builder.Append(City.TrimAndPadRight(22, ' '));
            builder.Append(StateAbbreviation.TrimAndPadRight(2, ' '));
            builder.Append(NumberFormatExtensions.ZipBase(ZipCode).TrimAndPadRight(5, ' '));
            builder.Append(NumberFormatExtensions.ZipExtension(ZipCodeExtension).TrimAndPadRight(4, ' '));
            // KindOfEmployer is written by name, and the field is left blank when the tax
            // jurisdiction is P.
            builder.Append((TaxJurisdictionCode == TaxJurisdictionCodeEnum.P ? string.Empty : KindOfEmployer.ToString()).TrimAndPadRight(1, ' '));
            builder.Append(" ".PadLeft(4));
            builder.Append(ForeignStateProvince.TrimAndPadRight(23, ' '));
            builder.Append(ForeignPostalCode.TrimAndPadRight(15, ' '));
            builder.Append(CountryCode.TrimAndPadRight(2, ' '));
            builder.Append(EmploymentCode.ToString().TrimAndPadRight(1, ' '));
            // G, for example, writes "G"; Blank leaves the field blank.
            builder.Append((TaxJurisdictionCode == 0 ? string.Empty : TaxJurisdictionCode.ToString()).TrimAndPadRight(1, ' '));
            builder.Append(ThirdPartySickPayIndicator ? "1" : "0");
            builder.Append(EmployerContactName.TrimAndPadRight(27, ' '));
            builder.Append(EmployerContactPhoneNumber.TrimAndPadRight(15, ' '));
            // An extension of 0 is written as "0", not blank.
            builder.Append(EmployerContactPhoneExtension.ToString().TrimAndPadRight(5, ' '));
            builder.Append(EmployerContactFaxNumber.TrimAndPadRight(10, ' '));
            builder.Append(EmployerContactEmailInternetAddress.TrimAndPadRight(40, ' '));
            // The PIN is written as "S-", the PIN as six digits, "-" and the checksum divided by 10,
            // then cut or padded to ten characters; with no PIN the field is ten blanks.
            builder.Append(EmployerPin.HasValue ? $"S-{EmployerPin:D6}-{EmployerPin.Value.GetCheckSum() / 10}".TrimAndPadRight(10, ' ') : " ".PadLeft(10));
            // 184 blanks fill out the rest of the record.
            builder.Append(" ".PadLeft(184));
            builder.AppendLine();
            return builder.ToString();
        }
    }
}
