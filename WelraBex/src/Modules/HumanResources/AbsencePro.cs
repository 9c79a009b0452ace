/*
 * Holds the data shapes for an employee export: AbsenceProRecord is one flat row per employee, and
 * AbsenceProCompanyData carries per-account values that can be shared across those rows. Neither
 * class has any logic. Unset strings stay null, and the nullable numbers and dates stay null.
 * AbsenceProCompanyData is the exception: it starts with filled-in defaults, so a new instance is
 * never empty.
 */
using CogUiFramework.CogUiBase.CogWindow;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using System.IO.Compression;
using System.Text.Json;

namespace WelraBex.Modules.HumanResources
{
    /// <summary>
    /// One row per employee. Each property is a single output column, so adding, removing or
    /// reordering properties changes the record's shape for every consumer that maps or serializes
    /// it.
    /// </summary>
    public class AbsenceProRecord
    {
        /// <summary>
        /// Nullable, unlike AbsenceProCompanyData.AccountNumber, so a record can be built with no
        /// account assigned.
        /// </summary>
        public int? AccountNumber { get; set; }
        public string AccountName { get; set; }
        public string EmpNbr { get; set; }
        public string EmpSsn { get; set; }
        public string FirstName { get; set; }
        public string MiddleInitial { get; set; }
        public string LastName { get; set; }
        public string HomeAddressLine1 { get; set; }
        public string HomeAddressLine2 { get; set; }
        public string HomeCity { get; set; }
        public string HomeState { get; set; }
        public string HomeZip { get; set; }
        public string HomeCountry { get; set; }
        public string PrimaryPhone { get; set; }
        public string Gender { get; set; }
        /// <summary>
        /// Date-only values with no time part. Null means the date is unknown, not a default date.
        /// </summary>
        public DateOnly? DOB { get; set; }
        public string PrimaryLanguage { get; set; }
        public string WorkAddressId { get; set; }
        public string WorkAddressLine1 { get; set; }
        public string WorkAddressLine2 { get; set; }
        public string WorkCity { get; set; }
        public string WorkState { get; set; }
        public string WorkZip { get; set; }
        public string WorkCountry { get; set; }
        public string WorkPhone { get; set; }
        public string WorkPhoneExt { get; set; }
        public string BusinessUnit { get; set; }
        public string Organization { get; set; }
        /// <summary>
        /// Eight numbered free-text group slots with no typed meaning here.
        /// AbsenceProCompanyData.EmpGroup7 is the only company-level value shown that lines up with
        /// one of them.
        /// </summary>
        public string EmployeeGroup1 { get; set; }
        public string EmployeeGroup2 { get; set; }
        public string EmployeeGroup3 { get; set; }
        public string EmployeeGroup4 { get; set; }
        public string EmployeeGroup5 { get; set; }
        public string EmployeeGroup6 { get; set; }
        public string EmployeeGroup7 { get; set; }
        public string EmployeeGroup8 { get; set; }
        public string FullTimePartTimeStatus { get; set; }
        public DateOnly? HireDate { get; set; }
        public DateOnly? AdjustedEmploymentDate { get; set; }
        public DateOnly? AnniversaryDate { get; set; }
        public DateOnly? TerminationDate { get; set; }
        /// <summary>
        /// Hours and earnings use decimal, so fractional amounts keep their exact value, with no
        /// binary floating-point rounding.
        /// </summary>
        public decimal? HoursWorkedPrev12Months { get; set; }
        public string KeyEmployee { get; set; }
        public string JobTitle { get; set; }
        public string WorkEmail { get; set; }
        public decimal? ScheduledHoursPerWeek { get; set; }
        public int? ScheduledDaysPerWeek { get; set; }
        public string AdditionalLetterEmail { get; set; }
        public string SpouseEmployed { get; set; }
        public string SpouseEmpNbr { get; set; }
        public decimal? StdEarnings { get; set; }
        public DateOnly? StdEligibilityDate { get; set; }
        public DateOnly? LtdEligibilityDate { get; set; }
        /// <summary>
        /// Ten numbered contact slots, each one string rather than a list. Any grouping of several
        /// IDs into one slot is left to whoever fills it.
        /// </summary>
        public string EmployerContact1Ids { get; set; }
        public string EmployerContact2Ids { get; set; }
        public string EmployerContact3Ids { get; set; }
        public string EmployerContact4Ids { get; set; }
        public string EmployerContact5Ids { get; set; }
        public string EmployerContact6Ids { get; set; }
        public string EmployerContact7Ids { get; set; }
        public string EmployerContact8Ids { get; set; }
        public string EmployerContact9Ids { get; set; }
        public string EmployerContact10Ids { get; set; }
    }

    /// <summary>
    /// Company-level values with non-null defaults, so a new instance is already usable without
    /// setting every property.
    /// </summary>
    public class AbsenceProCompanyData
    {
        //In AbsencePro this is called Account Number, not company number.
        public int AccountNumber { get; set; } = 0;
        /// <summary>
        /// Initializers run only at construction. Callers that need other values must overwrite
        /// each property; unset ones keep these defaults.
        /// </summary>
        public string AccountName { get; set; } = "Example Township, MI";
        public string CompanyName { get; set; } = "ExampleTownship_0000ELIG";
        public string WorkCity { get; set; } = "Exampleville";
        public string WorkState { get; set; } = "MI";
        public string Organization { get; set; } = "EXDOT";
        public string EmpGroup7 { get; set; } = "LOAEXDOT";
    }
}
