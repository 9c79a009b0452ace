/*
 * Builds fixed-width text lines for a file made of three record kinds: a header line tagged "A",
 * an employee detail line tagged "E", and a trailer line tagged "Z". Each class is a set of
 * settable properties whose ToString builds the line by appending fields in a fixed order. Each
 * field goes through the TrimAndPadLeft or TrimAndPadRight extension from the first using, with a
 * width and, for TrimAndPadLeft, a pad character. Header and trailer lines get a final right
 * padding to 1225 characters; the employee line ends after its last field. Callers set the
 * properties and then call ToString, and no state is shared between the classes.
 */
using Galteza.Data.Extensions;
using WelraBex.Common;
namespace WelraBex.Modules.HumanResources;

/// <summary>
/// HEADER Record Type
/// </summary>
public class MetLifeHeaderRecord
{
    /// <summary>
    /// Static data type, the "A" section of the A/E/Z
    /// </summary>
    public string RecordType => "A";
    /// <summary>
    /// Written as a 7-character field filled with '0', so the number must fit in seven digits to
    /// keep the later fields in place.
    /// </summary>
    public int UisCustomerNumber { get; set; }
    /// <summary>
    /// Written as month, day and four-digit year with no separators, which gives exactly the 8
    /// characters reserved for it.
    /// </summary>
    public DateOnly DateFileCreated { get; set; }
    public string? EmployerName { get; set; }
    /// <summary>
    /// Written as "Y" when true and "N" when false.
    /// </summary>
    public bool ChangesOnlyIndicator { get; set; }
    /// <summary>
    /// Appends five fields (1 + 7 + 8 + 50 + 1 characters) and then pads the result on the right to
    /// 1225, so the header has the same fixed length as the trailer.
    /// </summary>
    public override string ToString()
    {
        var sb = new System.Text.StringBuilder();

        sb.Append(RecordType.TrimAndPadLeft(lenght: 1, padCharacter: ' '));
        sb.Append(UisCustomerNumber.ToString().TrimAndPadLeft(lenght: 7, padCharacter: '0'));
        sb.Append(DateFileCreated.ToString("MMddyyyy").TrimAndPadLeft(lenght: 8, padCharacter: ' '));
        sb.Append(EmployerName.TrimAndPadLeft(lenght: 50, padCharacter: ' '));
        // Maps the flag to the one-letter code the 1-character field holds.
        var changesOnlyIndicator = ChangesOnlyIndicator ? "Y" : "N";
        sb.Append(changesOnlyIndicator.TrimAndPadLeft(lenght: 1, padCharacter: ' '));

        // TrimAndPadRight is called here with only a width; the `?? string.Empty` makes the method
        // return an empty string rather than null if the extension returns null.
        return sb.ToString().TrimAndPadRight(1225) ?? string.Empty;
    }
}

/// <summary>
/// EMPLOYEE Record Type
/// </summary>
public class MetLifeEmployeeDetailRecord
{
    /// <summary>
    /// Static data type, the "E" section of the A/E/Z
    /// </summary>
    public string RecordType => "E";
    /// <summary>
    /// Nullable like most fields below; a null int? formats to an empty string, so its field
    /// becomes padding only.
    /// </summary>
    public int? CustomerNumber { get; set; }
    public string? Ssn { get; set; }
    public string? PersonnelId { get; set; }
    public int? RelationshipCode { get; set; }
    public string? LastName { get; set; }
    public string? FirstName { get; set; }
    public DateOnly? Birthdate { get; set; }
    public string? MaritalStatus { get; set; }
    public string? Sex { get; set; }
    public DateOnly? EmploymentDate { get; set; }
    public string? MailingAddressLine1 { get; set; }
    public string? MailingCity { get; set; }
    public string? MailingState { get; set; }
    public string? MailingZip { get; set; }
    public string? WorkState { get; set; }
    public string? LocationCode { get; set; }
    public string? FedMaritalTaxCode { get; set; }
    public string? WorkStatusCode { get; set; }
    public DateOnly? WorkStatusAsOfDate { get; set; }
    public int? SalaryAmount { get; set; }
    public string? SalaryMode { get; set; }
    public DateOnly? SalaryEffDate { get; set; }
    public int? WeeklyScheduledWorkHours { get; set; }
    public int? WorkWeekSchedule { get; set; }
    public string? StdCoverage { get; set; }
    public DateOnly? StdCoverageStartDate { get; set; }
    public DateOnly? StdCoverageStopDate { get; set; }
    public int? StdReportNumber { get; set; }
    public int? StdSubCode { get; set; }
    public string? StdSubPoint { get; set; }
    /// <summary>
    /// Kept as a plain bool, so it can never be null.
    /// </summary>
    public bool StdContributoryPlanIndicator { get; set; }
    public int? StdContributoryPlanPercentage { get; set; }
    public int? StdContributoryPreTaxPercentage { get; set; }
    public string? LtdCoverage { get; set; }
    public DateOnly? LtdCoverageStartDate { get; set; }
    public DateOnly? LtdCoverageStopDate { get; set; }
    public int? LtdReportNumber { get; set; }
    public int? LtdSubCode { get; set; }
    public string? LtdSubPoint { get; set; }
    public int? LtdSalary { get; set; }
    public bool LtdContributoryPlanIndicator { get; set; }
    public int? LtdContributoryPlanPercentage { get; set; }
    public int? LtdContributoryPreTaxPercentage { get; set; }
    public string? NyPflCoverage { get; set; }
    public DateOnly? NyPflCoverageStartDate { get; set; }
    public DateOnly? NyPflCoverageStopDate { get; set; }
    public int? NyPflReportNumber { get; set; }
    public int? NyPflSubCode { get; set; }
    public string? NyPflSubPoint { get; set; }
    public string? JobStatusCode { get; set; }
    public DateOnly? JobStatusAsOfDate { get; set; }
    /// <summary>
    /// "To be provided in 10ths and in whole dimension. If the calculation results in a decimal, the decimal should be truncated.
    /// Send positive number. MetLife converts negative numbers by subtracting them from an odometer total and therefore the result will be incorrect."
    /// </summary>
    public int? HoursWorkedInPast12Months { get; set; }
    public string? PaidFamilyLeaveCoverageCode { get; set; }
    public DateOnly? PaidFamilyLeaveCoverageStartDate { get; set; }
    public DateOnly? PaidFamilyLeaveCoverageStopDate { get; set; }
    public int? PaidFamilyLeaveReportNumber { get; set; }
    public int? PaidFamilyLeaveSubCode { get; set; }
    public string? PaidFamilyLeaveSubPoint { get; set; }
    public string? PaidMedicalLeaveCoverageCode { get; set; }
    public DateOnly? PaidMedicalLeaveCoverageStartDate { get; set; }
    public DateOnly? PaidMedicalLeaveCoverageStopDate { get; set; }
    public int? PaidMedicalLeaveReportNumber { get; set; }
    public int? PaidMedicalLeaveSubCode { get; set; }
    public string? PaidMedicalLeaveSubPoint { get; set; }
    public string? AbsenceManagementCoverage { get; set; }
    public DateOnly? AbsenceManagementCoverageStartDate { get; set; }
    public DateOnly? AbsenceManagementCoverageStopDate { get; set; }
    public int? AbsenceManagementReportNumber { get; set; }
    public int? AbsenceManagementSubCode { get; set; }
    public string? AbsenceManagementSubPoint { get; set; }
    public DateOnly? OriginalHireDate { get; set; }
    public string? RegularOrTemporary { get; set; }
    public string? SalariedOrHourly { get; set; }
    public string? UnionOrNonUnion { get; set; }
    public string? WorkPhone { get; set; }
    public string? WorkEmail { get; set; }
    /// <summary>
    /// "To be provided in 10ths and in whole dimension.e.g. 25.5 should be provided as 255.If the calculated value results in a decimal,
    /// the number should be rounded to the nearest whole number. e.g. 25.2 should be provided as 252"
    /// </summary>
    public int? ActualWeeklyHoursWorked { get; set; }
    public string LeaveAbsence1ApproverId { get; set; }
    public string LeaveAbsence1ApprovalFlowType { get; set; }
    public int? LeaveAbsence1ApprovalFlowLevel { get; set; }
    public string LeaveAbsence2ApproverId { get; set; }
    public string LeaveAbsence2ApprovalFlowType { get; set; }
    public int? LeaveAbsence2ApprovalFlowLevel { get; set; }

    /// <summary>
    /// Appends the fields in the order the fixed layout requires, so moving or resizing any Append
    /// shifts every later field. string.Empty padded to a width writes a blank filler of that many
    /// characters for positions this class does not fill. The result gets no final padding to 1225,
    /// unlike the header and trailer.
    /// </summary>
    public override string ToString()
    {
        // Create a new instance of the StringBuilder class.
        var sb = new System.Text.StringBuilder();

        sb.Append(this.RecordType.TrimAndPadLeft(lenght: 1, padCharacter: ' '));
        // Nullable<int>.ToString() returns an empty string when there is no value, so a missing
        // customer number yields a field made only of '0' padding.
        sb.Append(this.CustomerNumber.ToString().TrimAndPadLeft(lenght: 7, padCharacter: '0'));
        // The social security number is padded with '0' to 11 characters rather than with spaces.
        sb.Append(this.Ssn.TrimAndPadLeft(lenght: 11, padCharacter: '0'));
        // Two blank fillers of 9 and 13 characters hold the positions between the SSN and the
        // relationship code.
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 9, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 13, padCharacter: ' '));
        sb.Append(this.RelationshipCode.ToString().TrimAndPadLeft(lenght: 1, padCharacter: ' '));
        // Names use the right-padding variant with widths 20 and 12.
        sb.Append(LastName.TrimAndPadRight(20));
        sb.Append(FirstName.TrimAndPadRight(12));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 1, padCharacter: ' '));
        // The local shadows the property name; the right-hand side reads the property through
        // `this`. A null date gives null here, which the next line turns into an empty string and
        // so a blank 8-character field.
        var Birthdate = this.Birthdate?.ToString("MMddyyyy");
        sb.Append((Birthdate??String.Empty).TrimAndPadLeft(lenght: 8, padCharacter: ' '));
        sb.Append(this.MaritalStatus.TrimAndPadLeft(lenght: 1, padCharacter: ' '));
        sb.Append(this.Sex.TrimAndPadLeft(lenght: 1, padCharacter: ' '));
        var EmploymentDate = this.EmploymentDate?.ToString("MMddyyyy");
        sb.Append((EmploymentDate??String.Empty).TrimAndPadLeft(lenght: 8, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 18, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 1, padCharacter: ' '));
        sb.Append(MailingAddressLine1.TrimAndPadRight(32));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 32, padCharacter: ' '));
        sb.Append(MailingCity.TrimAndPadRight(21));
        sb.Append(MailingState.TrimAndPadRight(2));
        sb.Append(MailingZip.TrimAndPadRight(9));
        sb.Append(this.WorkState.TrimAndPadLeft(lenght: 2, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 12, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 1, padCharacter: ' '));
        sb.Append(FedMaritalTaxCode.TrimAndPadLeft(lenght: 1, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 2, padCharacter: ' '));
        sb.Append(WorkStatusCode.TrimAndPadLeft(lenght: 1, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 8, padCharacter: ' '));
        // A missing salary is written as 0; the "0" format prints the integer with no separators,
        // then the result is filled with '0' to 9 characters.
        sb.Append((this.SalaryAmount??0).ToString("0").TrimAndPadLeft(lenght: 9, padCharacter: '0'));
        sb.Append(this.SalaryMode.TrimAndPadLeft(lenght: 1, padCharacter: ' '));
        var SalaryEffDate = this.SalaryEffDate?.ToString("MMddyyyy");
        sb.Append((SalaryEffDate??String.Empty).TrimAndPadLeft(lenght: 8, padCharacter: ' '));
        // The lifted multiply keeps null as null, so a missing value gives a blank 3-character
        // field. For a value of 40 the field text is "400", whole hours times ten.
        sb.Append((this.WeeklyScheduledWorkHours * 10).ToString().TrimAndPadLeft(lenght: 3, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 2, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 44, padCharacter: ' '));
        // The explicit `?? string.Empty` gives a blank 2-character field when no coverage code is
        // set.
        sb.Append((this.StdCoverage ?? string.Empty).TrimAndPadLeft(lenght: 2, padCharacter: ' '));
        var StdCoverageStartDate = this.StdCoverageStartDate?.ToString("MMddyyyy");
        sb.Append((StdCoverageStartDate??string.Empty).TrimAndPadLeft(lenght: 8, padCharacter: ' '));
        var StdCoverageStopDate = this.StdCoverageStopDate?.ToString("MMddyyyy");
        sb.Append((StdCoverageStopDate??string.Empty).TrimAndPadLeft(lenght: 8, padCharacter: ' '));
        // Report number, sub code and sub point are each filled with '0' to widths 7, 4 and 4;
        // when null the numeric ones format to an empty string before padding.
        sb.Append(this.StdReportNumber.ToString().TrimAndPadLeft(lenght: 7, padCharacter: '0'));
        sb.Append(this.StdSubCode.ToString().TrimAndPadLeft(lenght: 4, padCharacter: '0'));
        sb.Append(this.StdSubPoint.TrimAndPadLeft(lenght: 4, padCharacter: '0'));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 17, padCharacter: ' '));
        // The LTD block repeats the STD block's layout: 2-character coverage, two 8-character
        // dates, then 7, 4 and 4 character codes and a 17-character filler.
        sb.Append((this.LtdCoverage ?? string.Empty).TrimAndPadLeft(lenght: 2, padCharacter: ' '));
        var LtdCoverageStartDate = this.LtdCoverageStartDate?.ToString("MMddyyyy");
        sb.Append((LtdCoverageStartDate??string.Empty).TrimAndPadLeft(lenght: 8, padCharacter: ' '));
        var LtdCoverageStopDate = this.LtdCoverageStopDate?.ToString("MMddyyyy");
        sb.Append((LtdCoverageStopDate??string.Empty).TrimAndPadLeft(lenght: 8, padCharacter: ' '));
        sb.Append(this.LtdReportNumber.ToString().TrimAndPadLeft(lenght: 7, padCharacter: '0'));
        sb.Append(this.LtdSubCode.ToString().TrimAndPadLeft(lenght: 4, padCharacter: '0'));
        sb.Append(this.LtdSubPoint.TrimAndPadLeft(lenght: 4, padCharacter: '0'));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 17, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 35, padCharacter: ' '));
        sb.Append(JobStatusCode.TrimAndPadLeft(lenght: 1, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 11, padCharacter: ' '));
        // The value is written as stored, with no multiplication, and filled with '0' to 4
        // characters.
        sb.Append(HoursWorkedInPast12Months.ToString().TrimAndPadLeft(lenght: 4, padCharacter: '0'));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 17, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 8, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 35, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 38, padCharacter: ' '));
        // The absence management block uses the same coverage, dates and codes layout as the STD
        // and LTD blocks.
        sb.Append(AbsenceManagementCoverage.TrimAndPadLeft(lenght: 2, padCharacter: ' '));
        var AbsenceManagementCoverageStartDate = this.AbsenceManagementCoverageStartDate?.ToString("MMddyyyy");
        sb.Append((AbsenceManagementCoverageStartDate??string.Empty).TrimAndPadLeft(lenght: 8, padCharacter: ' '));
        var AbsenceManagementCoverageStopDate = this.AbsenceManagementCoverageStopDate?.ToString(" MMddyyyy");
        sb.Append((AbsenceManagementCoverageStopDate??string.Empty).TrimAndPadLeft(lenght: 8, padCharacter: ' '));
        sb.Append(this.AbsenceManagementReportNumber.ToString().TrimAndPadLeft(lenght: 7, padCharacter: '0'));
        sb.Append(this.AbsenceManagementSubCode.ToString().TrimAndPadLeft(lenght: 4, padCharacter: '0'));
        sb.Append(this.AbsenceManagementSubPoint.TrimAndPadLeft(lenght: 4, padCharacter: '0'));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 16, padCharacter: ' '));
        // Original hire date follows the same null-to-blank date handling as the other dates.
        var OriginalHireDate = this.OriginalHireDate?.ToString("MMddyyyy");
        sb.Append((OriginalHireDate??string.Empty).TrimAndPadLeft(lenght: 8, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 16, padCharacter: ' '));
        sb.Append(RegularOrTemporary.TrimAndPadLeft(lenght: 1, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 3, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 117, padCharacter: ' '));
        sb.Append(this.WorkPhone.TrimAndPadLeft(lenght: 10, padCharacter: ' '));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 21, padCharacter: ' '));
        sb.Append(WorkEmail.TrimAndPadRight(99));
        // Like the scheduled hours field this multiplies by ten, but it fills with '0' instead of
        // spaces, so a null value gives "000" rather than blanks. A value of 25 becomes "250".
        sb.Append((this.ActualWeeklyHoursWorked * 10).ToString().TrimAndPadLeft(lenght: 3, padCharacter: '0'));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 183, padCharacter: ' '));
        // Each leave approver group is a 9-character id filled with '0', a 31-character filler, a
        // 40-character flow type and a 2-character flow level filled with '0'; the second group
        // repeats the first.
        sb.Append(this.LeaveAbsence1ApproverId.TrimAndPadLeft(lenght: 9, padCharacter: '0'));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 31, padCharacter: ' '));
        sb.Append(this.LeaveAbsence1ApprovalFlowType.TrimAndPadLeft(lenght: 40, padCharacter: ' '));
        sb.Append(this.LeaveAbsence1ApprovalFlowLevel.ToString().TrimAndPadLeft(lenght: 2, padCharacter: '0'));
        sb.Append(this.LeaveAbsence2ApproverId.TrimAndPadLeft(lenght: 9, padCharacter: '0'));
        sb.Append(string.Empty.TrimAndPadLeft(lenght: 31, padCharacter: ' '));
        sb.Append(this.LeaveAbsence2ApprovalFlowType.TrimAndPadLeft(lenght: 40, padCharacter: ' '));
        sb.Append(this.LeaveAbsence2ApprovalFlowLevel.ToString().TrimAndPadLeft(lenght: 2, padCharacter: '0'));

        return sb.ToString();
    }
}

/// <summary>
/// Clossing Record
/// </summary>
public class MetLifeTrailerRecord
{
    /// <summary>
    /// Static data type, the "Z" section of the A/E/Z
    /// </summary>
    public string RecordType => "Z";
    /// <summary>
    /// Written as a 7-character field filled with '0'.
    /// </summary>
    public int? UisCustomerNumber { get; set; }
    /// <summary>
    /// Written as an 8-character field filled with '0'.
    /// </summary>
    public int? TotalRecordCount { get; set; }

    /// <summary>
    /// Appends three fields (1 + 7 + 8 characters) and pads the result on the right to 1225,
    /// matching the header's total length.
    /// </summary>
    public override string ToString()
    {
        var trailerRecord = new System.Text.StringBuilder();

        // Passes the width and pad character by position rather than by name as the other classes
        // do.
        trailerRecord.Append(RecordType.TrimAndPadLeft(1, ' '));
        // Both trailer numbers are nullable; a null value formats to an empty string, so its field
        // is all '0' padding.
        trailerRecord.Append(UisCustomerNumber.ToString().TrimAndPadLeft(7, '0'));
        trailerRecord.Append(TotalRecordCount.ToString().TrimAndPadLeft(8, '0'));

        // The `?? string.Empty` makes the method return an empty string rather than null if the
        // padding call returns null.
        return trailerRecord.ToString().TrimAndPadRight(1225) ?? string.Empty;
    }
}
