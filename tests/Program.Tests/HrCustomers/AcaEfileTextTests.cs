/*
 * Checks the e-file text rules by invoking the private FormatString and GenerateNameControlString
 * methods through reflection, on view models created without their constructors.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using WelraBex.Modules.HumanResources;
using Xunit;

namespace Program.Tests.HrCustomers;

public class AcaEfileTextTests
{
    // The view model's constructor reaches the WPF application; the text rules of the AIR
    // e-file need none of its state.
    private static readonly HealthCareReportViewModel Vm =
        (HealthCareReportViewModel)RuntimeHelpers.GetUninitializedObject(typeof(HealthCareReportViewModel));

    /// <summary>
    /// GetMethod by name alone throws AmbiguousMatchException if the method is overloaded.
    /// </summary>
    private static string Call(string method, params object?[] args) =>
        (string)typeof(HealthCareReportViewModel)
            .GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(Vm, args)!;

    [Fact]
    public void BusinessName_IsCleanedForTheEfileAndNameControlTakesFourSignificantCharacters()
    {
        // Traced: the period and exclamation mark are outside the allowed set and drop out, the
        // double space and double hyphen each collapse to one, and the outer spaces are trimmed.
        Assert.Equal("Main St Road-Commission",
            Call("FormatString", "  Main St.  Road--Commission! ", "#-()&' ", 75, true));
        Assert.Equal("O'Neil", Call("FormatString", "O'Neil", "'", 75, true));
        // With an empty allowed set the digit drops out and the rest is cut to the maximum of 5.
        Assert.Equal("ABCDE", Call("FormatString", "AB1CDEFG", "", 5, false));
        // Name control is upper-cased and takes the first four kept characters. Spaces drop, while
        // the hyphen, ampersand and digits stay.
        Assert.Equal("O-NE", Call("GenerateNameControlString", "O-Neil Road Co"));
        Assert.Equal("A&B1", Call("GenerateNameControlString", "a & b 1 road"));
    }

    [Fact]
    public void CorrectionText_KeepsSymbolsForTheSerializerAndTakesTextStartingWithADroppedCharacter()
    {
        var corrections = (HealthcareCorrectionsViewModel)RuntimeHelpers.GetUninitializedObject(typeof(HealthcareCorrectionsViewModel));
        string Format(params object?[] args) => (string)typeof(HealthcareCorrectionsViewModel)
            .GetMethod("FormatString", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(corrections, args)!;

        Assert.Equal("Smith & Sons", Format("Smith & Sons", "#-()&' ", 75, true));
        // A city that starts with digits, which a city field drops.
        Assert.Equal("Mile Road", Format("12 Mile Road", " ", 22, false));
        // The # is outside the allowed set and drops, so the result starts at the hyphen.
        Assert.Equal("-North", Format("#-North", "-", 35, true));
    }
}
