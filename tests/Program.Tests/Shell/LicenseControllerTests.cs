using Galteza.Data.Common;
using Galteza.Data.Tables;
using WahooORM;
using WelraBex.Common;
using Xunit;

namespace Program.Tests.Shell;

/// <summary>
/// The menu's licence gate: without a readable activation code no menu entry is left. No test
/// makes or uses a valid key.
/// </summary>
public class LicenseControllerTests
{
    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("NOT-A-KEY")]
    public void ApplyLicenses_WithoutAReadableActivationCode_LeavesTheMenuEmpty(string? activationCode)
    {
        var saved = StaticData.ActivationCode;
        try
        {
            StaticData.ActivationCode = activationCode;
            var menu = new SynchronizedObservableCollection<MenuItem>
            {
                new() { MenuIdentifier = 1, DisplayName = "General Ledger" },
                new() { MenuIdentifier = 29, DisplayName = "Payroll" },
            };

            LicenseController.ApplyLicenses(menu);

            Assert.Empty(menu);
        }
        finally
        {
            StaticData.ActivationCode = saved;
        }
    }
}
