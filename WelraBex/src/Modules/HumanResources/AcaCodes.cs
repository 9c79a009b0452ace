/*
 * Fixed lookup tables pair each short code with its description and the enum value used when the
 * code is written to an e-file. Both lists share the OfferCode and OfferDescription shape from
 * OfferCodeDefinition, and each subclass adds one nullable enum property for its own code family.
 * Each list starts with a blank entry, so a caller can offer or store an empty selection, and that
 * entry leaves the enum property null. Matching a stored code against OfferCode finds its e-file
 * value: "1E" finds the entry holding OfferCoverageType.Item1E.
 */
using System.Collections.Generic;
using WelraBex.Common;

namespace WelraBex.Modules.HumanResources;

/// <summary>
/// The code and readable description shared by both code families; safe harbor entries also keep
/// their code in OfferCode.
/// </summary>
public class OfferCodeDefinition
{
    public string OfferCode { get; set; }
    public string OfferDescription { get; set; }
}

/// <summary>
/// Offer code entry. For every non-blank entry in AcaOfferCodes, the enum member is named Item plus
/// the code, so "1L" maps to Item1L.
/// </summary>
public class AcaOfferCode : OfferCodeDefinition
{
    /// <summary>
    /// This is null only on the blank first entry of AcaOfferCodes, so code converting entries to
    /// e-file values has to handle null before using the enum.
    /// </summary>
    public OfferCoverageType? OfferCodeForEfile { get; set; }
}

/// <summary>
/// Safe harbor code entry. It reuses OfferCode and OfferDescription from the base class rather than
/// declaring its own code and text properties.
/// </summary>
public class SafeHarborCodeDefinition : OfferCodeDefinition
{
    /// <summary>
    /// This is null only for the blank first entry of SafeHarborCodes. The other entries map "2A"
    /// through "2H" to Item2A through Item2H.
    /// </summary>
    public SafeHarborCdType? SafeHarborCodeForEfile { get; set; }
}

/// <summary>
/// Holds the two shared tables as static fields, built once when the class is first used and shared
/// by every caller in the process.
/// </summary>
public static class AcaCodes {
    /// <summary>
    /// Twenty-two entries: the blank one at index 0, then the twenty-one codes 1A through 1U in
    /// order, so "1A" sits at index 1 and "1U" at index 21. Readonly only stops the field from
    /// being reassigned; adding, removing or editing entries changes the table for every caller.
    /// </summary>
    public static readonly List<AcaOfferCode> AcaOfferCodes = [
        new AcaOfferCode { OfferCode = string.Empty, OfferDescription = string.Empty },
        new AcaOfferCode { OfferCode = "1A", OfferDescription = "Qualifying Offer", OfferCodeForEfile = OfferCoverageType.Item1A },
        new AcaOfferCode { OfferCode = "1B", OfferDescription = "Minimum essential coverage providing minimum value offered to employee only", OfferCodeForEfile = OfferCoverageType.Item1B },
        new AcaOfferCode { OfferCode = "1C", OfferDescription = "Minimum essential coverage providing minimum value offered to employee and at least minimum essential coverage offered to dependent(s) (not spouse)", OfferCodeForEfile = OfferCoverageType.Item1C },
        new AcaOfferCode { OfferCode = "1D", OfferDescription = "Minimum essential coverage providing minimum value offered to employee and at least minimum essential coverage offered to spouse (not dependent(s))", OfferCodeForEfile = OfferCoverageType.Item1D },
        new AcaOfferCode { OfferCode = "1E", OfferDescription = "Minimum essential coverage providing minimum value offered to employee and at least minimum essential coverage offered to dependent(s) and spouse", OfferCodeForEfile = OfferCoverageType.Item1E },
        new AcaOfferCode { OfferCode = "1F", OfferDescription = "Minimum essential coverage NOT providing minimum value offered to employee; employee and spouse or dependent(s); or employee, spouse and dependents", OfferCodeForEfile = OfferCoverageType.Item1F },
        new AcaOfferCode { OfferCode = "1G", OfferDescription = "Offer of coverage to employee who was not a full-time employee for any month of the calendar year (which may include one or more months in which the individual was not an employee) and who enrolled in self-insured coverage for one or more months of the calendar year", OfferCodeForEfile = OfferCoverageType.Item1G },
        new AcaOfferCode { OfferCode = "1H", OfferDescription = "No offer of coverage (employee not offered any health coverage or employee offered coverage that is not minimum essential coverage, which may include one or more months in which the individual was not an employee)", OfferCodeForEfile = OfferCoverageType.Item1H },
        new AcaOfferCode { OfferCode = "1I", OfferDescription = "Qualifying Offer Transition Relief 2015: Employee (and spouse or dependents) received no offer of coverage; received an offer that is not a qualifying offer; or received a qualifying offer for less than 12 months", OfferCodeForEfile = OfferCoverageType.Item1I },
        new AcaOfferCode { OfferCode = "1J", OfferDescription = "Minimum essential coverage providing minimum value offered to employee and at least minimum essential coverage conditionally offered to spouse; minimum essential coverage not offered to dependent(s)", OfferCodeForEfile = OfferCoverageType.Item1J },
        new AcaOfferCode { OfferCode = "1K", OfferDescription = "Minimum essential coverage providing minimum value offered to employee; at least minimum essential coverage offered to dependents; and at least minimum essential coverage conditionally offered to spouse", OfferCodeForEfile = OfferCoverageType.Item1K },
        new AcaOfferCode { OfferCode = "1L", OfferDescription = "Individual coverage HRA offered to employee only with affordability determined by using employee’s primary residence location ZIP code", OfferCodeForEfile = OfferCoverageType.Item1L },
        new AcaOfferCode { OfferCode = "1M", OfferDescription = "Individual coverage HRA offered to employee and dependent(s) (not spouse) with affordability determined by using employee’s primary residence location ZIP code", OfferCodeForEfile = OfferCoverageType.Item1M },
        new AcaOfferCode { OfferCode = "1N", OfferDescription = "Individual coverage HRA offered to employee, spouse, and dependent(s) with affordability determined by using employee’s primary residence location ZIP code", OfferCodeForEfile = OfferCoverageType.Item1N },
        new AcaOfferCode { OfferCode = "1O", OfferDescription = "Individual coverage HRA offered to employees only using the employee’s primary employment site ZIP code affordability safe harbor", OfferCodeForEfile = OfferCoverageType.Item1O },
        new AcaOfferCode { OfferCode = "1P", OfferDescription = "Individual coverage HRA offered to employee and dependent(s) (not spouse) using the employee’s primary employment site ZIP code affordability safe harbor", OfferCodeForEfile = OfferCoverageType.Item1P },
        new AcaOfferCode { OfferCode = "1Q", OfferDescription = "Individual coverage HRA offered to employee, spouse, and dependent(s) using employee’s primary employment site ZIP code affordability safe harbor", OfferCodeForEfile = OfferCoverageType.Item1Q },
        new AcaOfferCode { OfferCode = "1R", OfferDescription = "Individual coverage HRA that is NOT affordable offered to employee; employee and spouse, or dependent(s); or employee, spouse and dependents", OfferCodeForEfile = OfferCoverageType.Item1R },
        new AcaOfferCode { OfferCode = "1S", OfferDescription = "Individual coverage HRA offered to an individual who was not a full-time employee", OfferCodeForEfile = OfferCoverageType.Item1S },
        new AcaOfferCode { OfferCode = "1T", OfferDescription = "Individual coverage HRA offered to employee and spouse (no dependents) with affordability determined using primary residence ZIP code", OfferCodeForEfile = OfferCoverageType.Item1T },
        new AcaOfferCode { OfferCode = "1U", OfferDescription = "Individual coverage HRA offered to employee and spouse (no dependents) using employee's primary employment site ZIP code affordability safe harbor", OfferCodeForEfile = OfferCoverageType.Item1U },
    ];

    /// <summary>
    /// Nine entries: the blank one at index 0, then 2A at index 1 through 2H at index 8. Codes are
    /// unique within each list, so a match on OfferCode finds at most one entry. Both lists use the
    /// same property names for code and description.
    /// </summary>
    public static readonly List<SafeHarborCodeDefinition> SafeHarborCodes = [
        new SafeHarborCodeDefinition { OfferCode = string.Empty, OfferDescription = string.Empty },
        new SafeHarborCodeDefinition { OfferCode = "2A", OfferDescription = "Employee not employed during the month", SafeHarborCodeForEfile = SafeHarborCdType.Item2A },
        new SafeHarborCodeDefinition { OfferCode = "2B", OfferDescription = "Employee not a full-time employee", SafeHarborCodeForEfile = SafeHarborCdType.Item2B },
        new SafeHarborCodeDefinition { OfferCode = "2C", OfferDescription = "Employee enrolled in coverage offered", SafeHarborCodeForEfile = SafeHarborCdType.Item2C },
        new SafeHarborCodeDefinition { OfferCode = "2D", OfferDescription = "Employee in a section 4980H(b) Limited Non-Assessment Period", SafeHarborCodeForEfile = SafeHarborCdType.Item2D },
        new SafeHarborCodeDefinition { OfferCode = "2E", OfferDescription = "Multiemployer interim rule relief", SafeHarborCodeForEfile = SafeHarborCdType.Item2E },
        new SafeHarborCodeDefinition { OfferCode = "2F", OfferDescription = "Section 4980H affordability Form W-2 safe harbor", SafeHarborCodeForEfile = SafeHarborCdType.Item2F },
        new SafeHarborCodeDefinition { OfferCode = "2G", OfferDescription = "Section 4980H affordability federal poverty line safe harbor", SafeHarborCodeForEfile = SafeHarborCdType.Item2G },
        new SafeHarborCodeDefinition { OfferCode = "2H", OfferDescription = "Section 4980H affordability rate of pay safe harbor", SafeHarborCodeForEfile = SafeHarborCdType.Item2H },
    ];
}
