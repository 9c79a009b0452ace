/*
 * Adds a bindable FleetFault list to the Equipmen record, starting empty rather than null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace WelraBex.Modules.Equipment.Code;

public partial class EquWFaults : Galteza.Data.Tables.Equipmen
{
    /// <summary>
    /// The toolkit generates a FaultList property that raises change notification when the
    /// collection is replaced.
    /// </summary>
    [ObservableProperty]
    ObservableCollection<Galteza.Data.Tables.FleetFault> faultList = new();
}
