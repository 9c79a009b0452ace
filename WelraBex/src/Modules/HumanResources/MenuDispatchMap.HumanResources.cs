/*
 * Adds human resources' entries to the main-menu dispatch map, each a window target that Window
 * builds from the window class's name. MainViewModel's OpenMenuItemAsync finds an entry with
 * MenuDispatchMap.Find and opens it.
 */
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Modules.HumanResources;

namespace WelraBex.Common;

/// <summary>Human resources' entries of the main-menu map (MENU MAP, HR 137).</summary>
public static partial class MenuDispatchMap
{
    /// <summary>
    /// Assigning through the indexer replaces an earlier entry for the same id instead of throwing,
    /// as Add would.
    /// </summary>
    static partial void AddHumanResources(Dictionary<MenuId, MenuTarget> map)
    {
        map[MenuId.FmlaReporting] = Window(nameof(FmlaReportingWindow));
        map[MenuId.CreateEe04File] = Window(nameof(Eeo4FileWindow));
        map[MenuId.CreateClearinghouseFile] = Window(nameof(ClearinghouseFileWindow));
        map[MenuId.AcaTaxReporting] = Window(nameof(HealthcareTaxReportingWindow));
        map[MenuId.AcaCorrections] = Window(nameof(HealthcareCorrectionsWindow));
        map[MenuId.EmployeeMaintenance] = Window(nameof(EmployeeInfoWindow));
        map[MenuId.EmployeeW4] = Window(nameof(EmployeeW4Window));
    }
}
