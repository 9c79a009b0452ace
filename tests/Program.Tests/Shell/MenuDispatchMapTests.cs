/*
 * Checks that MenuDispatchMap.Find maps a menu identifier to a target whose Kind selects how the
 * entry opens, and that each target carries what its opener uses: a tag function, a window name or
 * a document reference type.
 */
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using Xunit;

namespace Program.Tests.Shell;

public class MenuDispatchMapTests
{
    [Theory]
    [InlineData(7, MenuTargetKind.Native)]           // state trunkline update: native form
    [InlineData(12, MenuTargetKind.Report)]          // general ledger reports
    [InlineData(76, MenuTargetKind.Window)]          // security
    [InlineData(184, MenuTargetKind.DocumentManager)] // general ledger documents
    [InlineData(9999, MenuTargetKind.None)]
    public void Find_GivesTheEntrysKindOfTarget(int menuId, MenuTargetKind kind)
    {
        // An unknown identifier such as 9999 still yields a target, with Kind None, since Kind is
        // read from the result directly.
        Assert.Equal(kind, MenuDispatchMap.Find(menuId).Kind);
    }

    [Fact]
    public void Targets_CarryWhatTheirOpenerNeeds()
    {
        var item = new MenuItem { MenuIdentifier = 12, DisplayName = "Reports" };

        Assert.Same(item, MenuDispatchMap.Find(12).TagFor!(item));
        Assert.Equal("GaltezaSecurityWindow", MenuDispatchMap.Find(76).WindowName);
        Assert.Equal(DocumentRefTypes.GeneralLedger, MenuDispatchMap.Find(184).DocumentRefType);
    }
}
