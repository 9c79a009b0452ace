/*
 * Adds a bindable FleetDefect list to the Equipmen record, starting empty rather than null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace WelraBex.Modules.Equipment.Code;

public partial class EquWDefects : Galteza.Data.Tables.Equipmen
{
    /// <summary>
    /// The toolkit generates a DefectList property that raises change notification when the
    /// collection is replaced.
    /// </summary>
    [ObservableProperty]
    ObservableCollection<Galteza.Data.Tables.FleetDefect> defectList = new();
}
