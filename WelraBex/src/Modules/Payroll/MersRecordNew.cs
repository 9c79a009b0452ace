/*
 * Holds the values of one record for several delimited export layouts, and for three of them turns
 * that record into a single text line. Each serializing ToString puts the properties into a fixed
 * array whose order is the column order, formats dates and decimals, and joins everything with one
 * separator character. The classes carrying IMersRecord only store values, so their string fields
 * appear exactly as whoever filled them wrote them. Nothing is shared between the classes: each
 * object is filled property by property and then serialized.
 */
using System.ComponentModel;

namespace WelraBex.Modules.Payroll;

/// <summary>
/// The ToString member is one that every object already has, so any class meets this interface
/// without declaring it, and the three implementers here rely on the inherited method.
/// </summary>
public interface IMersRecord
{
    string ToString();
}

/// <summary>
/// Only settable fields: dates are DateTime?, while hours and amounts are strings, so nothing in
/// this class formats them.
/// </summary>
public class Mers457Record : IMersRecord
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
    public string? ParticipantStatus { get; set; } //A,D,L,R,T,W
    public string? PayPeriodHours { get; set; }
    public string? PayPeriodGrossCompensation { get; set; }
    public string? EmployerContribution { get; set; }
    public string? EmployeePreTaxContribution { get; set; }
    public string? EmployeeRothContribution { get; set; }
    public string? LoanNumber1 { get; set; }
    public string? LoanAmount1 { get; set; }
    public string? LoanNumber2 { get; set; }
    public string? LoanAmount2 { get; set; }
}

/// <summary>
/// Does not carry IMersRecord; it writes itself through its own ToString override.
/// </summary>
public class Mers457RecordNew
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
    public string? Amount1BTK01EmployeePreTax { get; set; }
    public string? Amount2RTH01EmployeeRoth { get; set; }
    public string? Amount3ERM01EmployerMatch { get; set; }
    public string? Amount4ERO01EmployerNonMatch { get; set; }
    public string? Amount5LON01LoanRepayments { get; set; }
    /// <summary>
    /// This is non-nullable, so its column always holds a number, 0 when never set.
    /// </summary>
    public int YTDHoursWorked { get; set; }
    /// <summary>
    /// Nullable, but written as 0.00 when null, unlike the other nullable fields, which leave their
    /// column empty.
    /// </summary>
    public decimal? YTDPlanCompensation { get; set; }
    public decimal? SalaryAmount { get; set; }
    public string? SalaryAmountQualifier { get; set; }
    public DateTime? ParticipationDate { get; set; }
    public string? EligibilityCode { get; set; }
    public string? LOAReasonCode { get; set; }
    public DateTime? LOAStartDate { get; set; }
    public DateTime? LOAEndDate { get; set; }
    public string? TransferFlag { get; set; }

    /// <summary>
    /// Each column is one entry of the array below, in array order, and a null entry becomes an
    /// empty column between separators, so positions never shift. That gives 37 columns and 36
    /// separators whatever is filled in.
    /// </summary>
    public override string ToString()
    {
        // Each serializer declares its own copy of this separator, so changing one leaves the
        // others as they are.
        const char separator = (char)44;

        // Dates use MM/dd/yyyy and decimals use F2 with no culture passed, so the current culture
        // supplies the date separator and the decimal symbol; for example, a SalaryAmount of 52000
        // is written 52000.00. Values are joined without quoting, so a value that contains the
        // separator character adds a column.
        var fields = new[]
        {
            PlanNumber, EmployeeSSN, PayFrequency, LastName, FirstName, MiddleName, NameSuffix,
            DateOfBirth?.ToString("MM/dd/yyyy"), Gender, AddressLine, AddressLine2, City, State, Zip, CountryCode,
            MobileNumber, WorkEmailAddress, HireDate?.ToString("MM/dd/yyyy"),
            TerminationDate?.ToString("MM/dd/yyyy"), TerminationReasonCode, RehireDate?.ToString("MM/dd/yyyy"),
            CheckDate?.ToString("MM/dd/yyyy"), Amount1BTK01EmployeePreTax, Amount2RTH01EmployeeRoth,
            Amount3ERM01EmployerMatch, Amount4ERO01EmployerNonMatch, Amount5LON01LoanRepayments,
            YTDHoursWorked.ToString(), YTDPlanCompensation?.ToString("F2") ?? "0.00",
            SalaryAmount?.ToString("F2") ?? "0.00", SalaryAmountQualifier,
            ParticipationDate?.ToString("MM/dd/yyyy"), EligibilityCode, LOAReasonCode,
            LOAStartDate?.ToString("MM/dd/yyyy"), LOAEndDate?.ToString("MM/dd/yyyy"), TransferFlag
        };

        // Trim strips whitespace only at the two ends of the whole line, which affects only the
        // first and last values. Empty trailing columns stay because their separators are not
        // whitespace.
        return string.Join(separator, fields).Trim();
    }
}

/// <summary>
/// Seven-column layout that writes its date as yyyyMMdd and holds its amounts as non-nullable
/// decimals.
/// </summary>
public class MersDefinedBenefitRecord
{
    public string? SSN { get; set; }
    /// <summary>
    /// DisplayName sets the caption reported through the component model, for example by a property
    /// descriptor; properties without it report their own names.
    /// </summary>
    [DisplayName("Termination Date")]
    public DateTime? TerminationDate { get; set; }
    /// <summary>
    /// Non-nullable, so it is always written, and 0 comes out as 0.00.
    /// </summary>
    public decimal Wages { get; set; }
    [DisplayName("Pre-Tax Contributions")]
    public decimal PreTaxContribution { get; set; }
    [DisplayName("Post-Tax Contributions")]
    public decimal PostTaxContribution { get; set; }
    public string? Service { get; set; }
    [DisplayName("Muni Defined")]
    public string? MuniDefined { get; set; }

    public override string ToString()
    {
        const char separator = (char)44;

        // TerminationDate is the only nullable value here, and its column is empty when it is
        // null. Each amount gets two decimals, so Wages of 1500 is written as 1500.00.
        var fields = new[]
        {
            SSN,
            TerminationDate?.ToString("yyyyMMdd"),
            Wages.ToString("F2"),
            PreTaxContribution.ToString("F2"),
            PostTaxContribution.ToString("F2"),
            Service,
            MuniDefined
        };

        // As in the other serializers, only the outer whitespace of SSN and MuniDefined is
        // trimmed.
        return string.Join(separator, fields).Trim();
    }
}

/// <summary>
/// Stores two parallel sets of contributions and loans, each set under its own name prefix. Like
/// the other IMersRecord classes, it keeps every amount as text.
/// </summary>
public class MersDefinedContributionPlusRecord : IMersRecord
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
    public string? ParticipantStatus { get; set; } //A,D,L,R,T,W
    public string? PayPeriodHours { get; set; }
    public string? PayPeriodCompensation { get; set; }
    public string? DcEmployerContribution { get; set; }
    public string? DcEmployeePreTax { get; set; }
    public string? DcVoluntaryEmployeeContribution { get; set; }
    public string? Mers457EmployerContribution { get; set; }
    public string? Mers457EmployeePreTax { get; set; }
    public string? Mers457VoluntaryEmployeeContribution { get; set; }
    public string? DcLoanNumber1 { get; set; }
    public string? DcLoanAmount1 { get; set; }
    public string? DcLoanNumber2 { get; set; }
    public string? DcLoanAmount2 { get; set; }
    public string? Mers457LoanNumber1 { get; set; }
    public string? Mers457LoanAmount1 { get; set; }
    public string? Mers457LoanNumber2 { get; set; }
    public string? Mers457LoanAmount2 { get; set; }
}

/// <summary>
/// Same identity and date fields as Mers457Record, with the employee contribution split into
/// mandatory and voluntary columns.
/// </summary>
public class MersDefinedContributionRecord : IMersRecord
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
    public string? ParticipantStatus { get; set; } //A,D,L,R,T,W
    public string? PayPeriodHours { get; set; }
    public string? PayPeriodCompensation { get; set; }
    public string? EmployerContribution { get; set; }
    public string? MandatoryEmployeeContribution { get; set; }
    public string? VoluntaryEmployeeContribution { get; set; }
    public string? LoanNumber1 { get; set; }
    public string? LoanAmount1 { get; set; }
    public string? LoanNumber2 { get; set; }
    public string? LoanAmount2 { get; set; }
}

/// <summary>
/// Same layout as Mers457RecordNew except for the amount block, which has six entries instead of
/// five, so its line has 38 columns.
/// </summary>
public class MersDefinedContributionRecordNew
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
    public string? Amount2ATK02MandatoryAfterTax { get; set; }
    public string? Amount3ATK01VoluntaryAfterTax { get; set; }
    public string? Amount4ERM01EmployerMatch { get; set; }
    public string? Amount5ERO01EmployerNonMatch { get; set; }
    public string? Amount6LON01LoanRepayments { get; set; }
    /// <summary>
    /// This is non-nullable and always written, 0 when unset.
    /// </summary>
    public int YTDHoursWorked { get; set; }
    public decimal? YTDPlanCompensation { get; set; }
    public decimal? SalaryAmount { get; set; }
    public string? SalaryAmountQualifier { get; set; }
    public DateTime? ParticipationDate { get; set; }
    public string? EligibilityCode { get; set; }
    public string? LOAReasonCode { get; set; }
    public DateTime? LOAStartDate { get; set; }
    public DateTime? LOAEndDate { get; set; }
    public string? TransferFlag { get; set; }

    /// <summary>
    /// Column order follows the array, not the property list, so inserting an entry moves every
    /// later column one place right. A null YTDPlanCompensation or SalaryAmount becomes 0.00, while
    /// other nulls give empty columns.
    /// </summary>
    public override string ToString()
    {
        const char separator = (char)44;
        var fields = new[]
        {
            PlanNumber, EmployeeSSN, PayFrequency, LastName, FirstName, MiddleName, NameSuffix,
            DateOfBirth?.ToString("MM/dd/yyyy"), Gender, AddressLine, AddressLine2, City, State, Zip, CountryCode,
            MobileNumber, WorkEmailAddress, HireDate?.ToString("MM/dd/yyyy"),
            TerminationDate?.ToString("MM/dd/yyyy"), TerminationReasonCode, RehireDate?.ToString("MM/dd/yyyy"),
            CheckDate?.ToString("MM/dd/yyyy"), Amount1BTK02MandatoryPreTax, Amount2ATK02MandatoryAfterTax,
            Amount3ATK01VoluntaryAfterTax, Amount4ERM01EmployerMatch, Amount5ERO01EmployerNonMatch,
            Amount6LON01LoanRepayments,
            YTDHoursWorked.ToString(), YTDPlanCompensation?.ToString("F2") ?? "0.00",
            SalaryAmount?.ToString("F2") ?? "0.00",
            SalaryAmountQualifier, ParticipationDate?.ToString("MM/dd/yyyy"), EligibilityCode, LOAReasonCode,
            LOAStartDate?.ToString("MM/dd/yyyy"), LOAEndDate?.ToString("MM/dd/yyyy"), TransferFlag
        };

        // Only whitespace at the two ends of the joined line is removed; inner values keep theirs.
        return string.Join(separator, fields).Trim();
    }
}
