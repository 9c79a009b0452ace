using System.Reflection;
using System.Runtime.CompilerServices;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Modules.GeneralLedger;
using Xunit;

namespace Program.Tests.GeneralLedger;

/// <summary>
/// A fund is saved only with a fund number that holds no quote and fits the first account segment,
/// and with a description; every failing field is named in the message.
/// </summary>
public class FundValidationTests
{
    private static (bool valid, string fields) Validate(Funds fund)
    {
        var vm = (FundsViewModel)RuntimeHelpers.GetUninitializedObject(typeof(FundsViewModel));
        vm.AccountControlSet = new AccountControlSettings { Account1Length = 3 };
        var invalid = typeof(FundsViewModel).GetField("_invalidFields", BindingFlags.NonPublic | BindingFlags.Instance)!;
        invalid.SetValue(vm, string.Empty);
        var valid = (bool)typeof(FundsViewModel).GetMethod("ValidateRecord", BindingFlags.NonPublic | BindingFlags.Instance, [typeof(Funds)])!.Invoke(vm, [fund])!;
        return (valid, (string)invalid.GetValue(vm)!);
    }

    [Fact]
    public void Fund_number_must_fit_the_fund_segment_hold_no_quote_and_come_with_a_description()
    {
        Assert.Equal((true, ""), Validate(new Funds { FundNumber = "101", Description = "General" }));
        Assert.Equal((false, "Fund Number"), Validate(new Funds { FundNumber = "1010", Description = "General" }));
        Assert.Equal((false, "Fund Number, Description"), Validate(new Funds { FundNumber = "1'1", Description = "" }));
    }
}
