/*
 * Builds comma-separated text lines for an employer record tagged RE and for per-employee wage
 * records tagged RW. Callers fill the properties, then call ToString, which reads them but never
 * changes them. Text fields first pass through FormatField, which removes disallowed characters,
 * collapses spaces and caps the length, and then the values are joined with commas. Dollar amounts
 * are written as whole cents, and a missing indicator falls back to N.
 */
using Galteza.Data;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WelraBex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace WelraBex.Modules.Payroll;

public class MIUIUploadFile
{
    public string RecordIdentifier { get; } = "RE";
    public string? TaxYearQuarter { get; set; }
    public string? EmployerAccountNumber { get; set; }
    public string? TerminatingBusinessIndicator { get; set; }
    public string? EmployerName { get; set; }
    public string? AddressLine2 { get; set; }
    public string? AddressLine1 { get; set; }
    public string? City { get; set; }
    public string? StateAbbreviation { get; set; }
    public string? ZipCode { get; set; }
    public string? ZipCodeExtension { get; set; }
    public string? ApportionmentProgram { get; set; }
    public StateType? State1 { get; set; }
    public ICollection<RwRecord>? EmployeeRwRecords { get; set; }
    


    public override string ToString()
    {
        // The array order is the column order. Names and address lines go through FormatField with
        // limits of 60, 45, 45 and 35. City allows no symbols, so its spaces are dropped and
        // "Grand Rapids" becomes "GrandRapids". A null indicator becomes N; otherwise only its
        // first character is written.
        string[] values = { RecordIdentifier,
                    TaxYearQuarter!,
                    EmployerAccountNumber!,
                    EmployerName!.FormatField("#-()&/%' ",60),
                    AddressLine1!.FormatField("#-()&/%' ",45),
                    AddressLine2!.FormatField("#-()&/%' ",45),
                    City!.FormatField("",35),
                    State1.ToString(),
                    ZipCode!.FixSsn(),
                    ZipCodeExtension!.FixSsn(),
                    ApportionmentProgram?.Substring(0,1) ?? "N",
                    TerminatingBusinessIndicator?.Substring(0,1) ?? "N"
                };

        // Trim only strips whitespace at the two ends of the joined line, so an empty middle field
        // still leaves adjacent commas such as ",,".
        return string.Join(',', values).Trim();
    }

    
}
// RW
public class MIUIRwRecord
{
    public string RecordIdentifier { get; } = "RW";
    public string? EmployerAccountNumber { get; set; }
    public string? UnitNumber { get; set; }
    public string? TaxYearQuarter { get; set; }
    public int EmploymentMonth1 { get; set; }
    public int EmploymentMonth2 { get; set; }
    public int EmploymentMonth3 { get; set; }
    public string? SocialSecurityNumber { get; set; }
    public string? EmployeeFirstName { get; set; }
    public string? EmployeeMiddleNameOrInitial { get; set; }
    public string? EmployeeLastName { get; set; }
    public decimal WagesTipsAndOtherCompensation { get; set; }
    public string? SeasonalIndicator { get; set; }
    public string? OwnerOfficerIndicator { get; set; }
    public int AdjustmentCode { get; set; }
    public decimal ObligationGrossWages { get; set; }
    public string? VisaWageIndicator { get; set; }
    public string? OutOfStateAbbreviation { get; set; }
    public decimal OutOfStateWages { get; set; }

    public override string ToString()
    {
        // The month counts are written as plain integers. A null UnitNumber becomes 000.
        object[] values = { RecordIdentifier,
                    EmployerAccountNumber!,
                    UnitNumber ?? "000",
                    TaxYearQuarter!,
                    EmploymentMonth1,
                    EmploymentMonth2,
                    EmploymentMonth3,
                    SocialSecurityNumber!.FixSsn(),
                    EmployeeLastName!.FormatField("-' ",30),
                    EmployeeFirstName!.FormatField("-' ",15),
                    EmployeeMiddleNameOrInitial!.FormatField("-' ",30),
                    ((int)(WagesTipsAndOtherCompensation * 100)).ToString(),
                    SeasonalIndicator ?? "N".Substring(0,1),
                    OwnerOfficerIndicator ?? "N".Substring(0,1),
                    AdjustmentCode.ToString(),
                    ((int)(ObligationGrossWages * 100)).ToString(),
                    VisaWageIndicator ?? "N".Substring(0,1)
                };

        return string.Join(',', values).Trim();
    }
}



// Extensions for Field Validation

internal static class Extensions
{
    /// <summary>
    /// Keeps letters, digits when allowNum is true, and any character in allowedSymbols, stopping
    /// once maxLength characters are kept. For example, "  O'Brien--Smith  Jr." with "-' " gives
    /// "O'Brien--Smith Jr": the period is dropped and the double space collapses.
    /// </summary>
    public static string FormatField(this string str, string allowedSymbols, int maxLength, bool allowNum = true)
    {
        if (string.IsNullOrEmpty(str))
        {
            // Extension methods can be called on a null receiver, so a null value passed with !
            // produces an empty field instead of throwing.
            return string.Empty;
        }

        str = str.Trim();

        var culled = string.Empty;
        foreach (var ch in str)
        {
            if (char.IsLetter(ch) || (allowNum && char.IsDigit(ch)) || allowedSymbols.Contains(ch))
            {
                // A whitespace character reaches this point only if allowedSymbols contains it.
                // Leading whitespace and repeated whitespace are skipped.
                if(char.IsWhiteSpace(ch) && (culled.Length == 0 || char.IsWhiteSpace(culled[culled.Length - 1])))
                {
                    continue;
                }
                culled += ch;
            }


            // The cap counts only kept characters. The final Trim can make the result shorter than
            // maxLength when the last kept character is a space.
            if (culled.Length == maxLength)
            {
                break;
            }
        }

        return culled.Trim();
    }
}
