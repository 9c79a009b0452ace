/*
 * Declares plain holders for retirement-plan payroll data and builds two kinds of output text.
 * MersHcspRecordNew turns its 32 values into one comma-separated line with MM/dd/yyyy dates. The
 * other MERS classes only hold values. PlanRecordSet and ContributionSet build fixed-width lines
 * from zero-padded numbers, space-padded text and a trailing 3, and their fields add up to 80
 * characters when each text value fits its width. They rely on MissionSquareFormats to turn
 * amounts into whole cents and dates into MMddyyyy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Windows;
using Microsoft.Win32;
using Galteza.Data;
using Galteza.Data.Tables;


namespace WelraBex.Modules.Payroll
{
	// MERS HCSP Record - Retirement

	public class MersHcspRecord : IMersRecord
	{
		public string? MersDivisionNumber { get; set; }
		public string? SocialSecurityNumber { get; set; }
		public string? FullName { get; set; }
		public string? Address { get; set; }
		public string? Address2 { get; set; }
		public string? City { get; set; }		
		public string? State { get; set; }
		public string? Zip { get; set; }
		public string? EmailAddress { get; set; }
		public DateTime? DateOfBirth { get; set; }
		public DateTime? OriginalDateOfHire { get; set; }
		public DateTime? DateOfEligibility { get; set; }
		public DateTime? DateOfRehire { get; set; }
		public DateTime? DateOfTermination { get; set; }
		public string? ParticipantStatus { get; set; }
		public string? PayPeriodHours { get; set; }
		/// <summary>
		/// These amounts are strings, so any number formatting has to happen before they are set.
		/// </summary>
		public string? PayPeriodGrossCompensation { get; set; }
		public string? EmployerContribution { get; set; }
		public string? MandatoryEmployeeSalaryReduction { get; set; }
		public string? LeaveConversions { get; set; }
		public string? VoluntaryEmployeeContribution { get; set; }
	}

	public class MersHcspRecordNew
	{
		public string? PlanNumber { get; set; }
		public string? EmployeeSSN { get; set; }
		public string? PayFrequency { get; set; }
		public string? LastName { get; set; }
		public string? FirstName { get; set; }
		public string? MiddleName { get; set; }
		public string? NameSuffix { get; set; }
		public DateTime? DateOfBirth { get; set; }
		public string? Gender { get; set; }
		public string? AddressLine { get; set; }
		public string? AddressLine2 { get; set; }
		public string? City { get; set; }
		public string? State { get; set; }
		public string? Zip { get; set; }
		public string? CountryCode { get; set; }
		public string? MobileNumber { get; set; }
		public string? WorkEmailAddress { get; set; }
		public DateTime? HireDate { get; set; }
		public DateTime? TerminationDate { get; set; }
		public string? TerminationReasonCode { get; set; }
		public DateTime? RehireDate { get; set; }
		public DateTime? CheckDate { get; set; }
		public string? Amount1BTK02MandatoryPreTax { get; set; }
		public string? Amount2ERO01Employer { get; set; }
		public string? Amount3BTK01LeaveConversion { get; set; }
		public int YTDHoursWorked { get; set; }
		public decimal? YTDPlanCompensation { get; set; }
		public decimal? SalaryAmount { get; set; }
		public string? SalaryAmountQualifier { get; set; }
		public DateTime? ParticipationDate { get; set; }
		public string? EligibilityCode { get; set; }
		public string? TransferFlag { get; set; }

		/// <summary>
		/// string.Join writes a null value as an empty field, and a null YTDPlanCompensation or
		/// SalaryAmount is written as 0.00. The "/" in the date format and the decimal point in F2
		/// follow the current culture's separators. Trim only affects the two ends of the whole
		/// line.
		/// </summary>
		public override string ToString() => string.Join(',',
			PlanNumber,
			EmployeeSSN,
			PayFrequency,
			LastName,
			FirstName,
			MiddleName,
			NameSuffix,
			DateOfBirth?.ToString("MM/dd/yyyy"),
			Gender,
			AddressLine,
			AddressLine2,
			City,
			State,
			Zip,
			CountryCode,
			MobileNumber,
			WorkEmailAddress,
			HireDate?.ToString("MM/dd/yyyy"),
			TerminationDate?.ToString("MM/dd/yyyy"),
			TerminationReasonCode,
			RehireDate?.ToString("MM/dd/yyyy"),
			CheckDate?.ToString("MM/dd/yyyy"),
			Amount1BTK02MandatoryPreTax,
			Amount2ERO01Employer,
			Amount3BTK01LeaveConversion,
			YTDHoursWorked.ToString(),
			YTDPlanCompensation.GetValueOrDefault().ToString("F2"),
			SalaryAmount.GetValueOrDefault().ToString("F2"),
			SalaryAmountQualifier,
			ParticipationDate?.ToString("MM/dd/yyyy"),
			EligibilityCode,
			TransferFlag
			).Trim();
	}

	public class MersRecord
	{
		public string? SocialSecurityNumber { get; set; }
		public string? FullName { get; set; }
		public string? LastName { get; set; }
		public string? FirstName { get; set; }
		public string? MiddleName { get; set; }
		public string? NameSuffix { get; set; }
		public string? Gender { get; set; }
		public string? Address { get; set; }
		public string? Address2 { get; set; }
		public string? City { get; set; }
		public string? State { get; set; }
		public string? Zip { get; set; }
		public string? CountryCode { get; set; }
		public string? PhoneNumber { get; set; }
		public string? EmailAddress { get; set; }

		// Dates
		public DateTime? DateOfBirth { get; set; }
		public DateTime? CheckDate { get; set; }
		public DateTime? OriginalDateOfHire { get; set; }
		public DateTime? DateOfEligibility { get; set; }
		public DateTime? DateOfRehire { get; set; }
		public DateTime? DateOfTermination { get; set; }
		public string? ParticipantStatus { get; set; }
		public string? PayFrequency { get; set; }
		public decimal? SalaryAmount { get; set; }
		public string? SalaryAmountQualifier { get; set; }
		public decimal? YTDHoursWorked { get; set; }
		public decimal? YTDPlanCompensation { get; set; }

		// Money totals

		public decimal? PayPeriodHours { get; set; }
		public decimal? GrossCompensation { get; set; }
		public decimal? PreTaxContributionAmount { get; set; }
		public decimal? PostTaxContributionAmount { get; set; }
		public decimal? EmployerContributionAmount { get; set; }
		public decimal? EmployerContributionAmountMatching { get; set; }
		public decimal? EmployerContributionAmountNonMatching { get; set; }
		public decimal? MedicalLeaveConversions { get; set; }
		public decimal? LoanAmount1 { get; set; }
		public decimal? LoanAmount2 { get; set; }
		public string? LoanNumber1 { get; set; }
		public string? LoanNumber2 { get; set; }

		public PrFile? PrFileRecord { get; set; }

		/// <summary>
		/// Only these two values are reset. Every other property, including PrFileRecord, keeps its
		/// value, so a reused instance must have the remaining fields overwritten.
		/// </summary>
		public void Clear()
		{
			SocialSecurityNumber = null;
			FullName = null;
		}

	}

	public class PlanRecordSet
	{
		public int IcmarcPlanNumber { get; set; }
		public int IrsNumber { get; set; }
		public string PlanName { get; set; }
		public decimal TotalRemittance { get; set; }
		public DateTime PayrollDate { get; set; }
		public string? TaxYearIndicator { get; set; }

		/// <summary>
		/// The widths are 6 (plan number), 2 ("01"), 4 ("0001"), 4 spaces, 9 (IRS number), 30
		/// (name), 24 spaces and the final 3, for 80 characters in total. Alignment pads but never
		/// cuts, so a PlanName longer than 30 characters makes the line longer.
		/// </summary>
		public string ToLine1() =>
$"{IcmarcPlanNumber:D6}{1:D2}{1:D4}{" ",4}{IrsNumber:D9}{PlanName,-30}{" ",24}3";

		/// <summary>
		/// The widths are 6+2+4+4+9+10+25+2+6+8+1+2+1, for 80 characters. A TotalRemittance of
		/// 1234.56 becomes 123456 cents and is written as "0000123456". A null TaxYearIndicator
		/// becomes one space.
		/// </summary>
		public string ToLine2() =>
$"{IcmarcPlanNumber:D6}{1:D2}{2:D4}{" ",4}{IrsNumber:D9}{MissionSquareFormats.FromCurrency(TotalRemittance):D10}{" ",25}03{" ",6}{MissionSquareFormats.FromDateTime(PayrollDate),8}{TaxYearIndicator,1}{" ",2}3";
	}

	public class ContributionSet
	{
		public int IcmarcPlanNumber { get; set; }
		/// <summary>
		/// Because the SSN is held as an int, D9 restores its leading zeros: 12345678 is written as
		/// "012345678".
		/// </summary>
		public int ParticipantSsn { get; set; }
		public string? ParticipantName { get; set; }
		public string? ContributionType { get; set; }
		public string? InsuranceProvider { get; set; }
		public string? SourceCodeForContributionType { get; set; }
		public decimal ContributionAmount { get; set; }
		public string? TaxYearIndicator { get; set; }
		public string? FundId { get; set; }
		public string? LocationId { get; set; }
		public string? DedCode { get; set; }

		public int LoanNumber { get; set; }
		public string? LoanPayoffIndicator { get; set; }

		/// <summary>
		/// This has the same layout as PlanRecordSet.ToLine1, but uses "02" and puts the
		/// participant SSN where the IRS number would be.
		/// </summary>
		public string ToLine1() =>
$"{IcmarcPlanNumber:D6}{2:D2}{1:D4}{" ",4}{ParticipantSsn:D9}{ParticipantName,-30}{" ",24}3";

		/// <summary>
		/// The widths are 6+2+4+2+2+9+10+1+4+35+4+1, for 80 characters. Null codes are padded to
		/// all spaces.
		/// </summary>
		public string ToLine2() =>
$"{IcmarcPlanNumber:D6}{2:D2}{2:D4}{InsuranceProvider,-2}{SourceCodeForContributionType,-2}{ParticipantSsn:D9}{MissionSquareFormats.FromCurrency(ContributionAmount):D10}{TaxYearIndicator,1}{FundId,-4}{" ",35}{LocationId,-4}3";

		/// <summary>
		/// This has the same layout as ToLine1, but uses the pair "03".
		/// </summary>
		public string ToLoanLine1() =>
$"{IcmarcPlanNumber:D6}{3:D2}{1:D4}{" ",4}{ParticipantSsn:D9}{ParticipantName,-30}{" ",24}3";

		/// <summary>
		/// The widths are 6+2+4, then one space and a three-digit loan number, then 9+10+40+4+1,
		/// for 80 characters. The amount field reuses ContributionAmount.
		/// </summary>
		public string ToLoanLine2() =>
$"{IcmarcPlanNumber:D6}{3:D2}{2:D4}{" "}{LoanNumber:D3}{ParticipantSsn:D9}{MissionSquareFormats.FromCurrency(ContributionAmount):D10}{" ",40}{LoanPayoffIndicator,-4}3";

	}


	public static class MissionSquareFormats
	{
		/// <summary>
		/// Produces 8 characters with no separators: two-digit month, two-digit day and four-digit
		/// year.
		/// </summary>
		public static string FromDateTime(DateTime date) => date.ToString("MMddyyyy");

		/// <summary>
		/// Truncates toward zero, so 12.345 gives 1234. A product outside int range throws
		/// OverflowException.
		/// </summary>
		public static int FromCurrency(decimal amount) => (int)(amount * 100);
	}
}
