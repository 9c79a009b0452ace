/*
 * Row shape for one employee's identity, dates, hours, compensation, deferral amounts and address,
 * with the name fixed at construction.
 */
using System;
using WahooORM;

namespace WelraBex.Modules.HumanResources;

public class Pr457GLayout
{
    public Pr457GLayout (string firstName, string lastName, string middleInitial)
    {
        // Uses the same "Last, First M" format as MoneyPurchaseLayout; null parts join as empty
        // strings.
        EmployeeName = lastName + ", " + firstName + " " + middleInitial;
    }

    [WahooIgnore]
    public string EmpNbr { get; set; }

    public int SocialSecurityNumber { get; set; }

    public string EmployeeName { get;}
    public DateTime? DateOfBirth { get; set; }
    public DateTime? DateOfHire { get; set; }
    public DateTime? DateOfTermination { get; set; }

    public decimal? Hours { get; set; }

    public decimal? TotalComp { get; set; }

    public decimal? EmployeeDeferrals { get; set; }

    /// <summary>
    /// Unlike the other amounts, this is not nullable, so it reads 0 until set rather than null.
    /// </summary>
    public decimal ContributionRatePreTax { get; set; }

    public int ExcludedEmployees { get; set; }

    public string DivisionCode { get; set; }
    public string StreetAddress1 { get; set; }
    public string StreetAddress2 { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string ZipCode { get; set; }
}
