/*
 * Adds an observable preventive-maintenance count to an equipment row; changing PmCount also
 * raises change notification for HasPms.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace WelraBex.Modules.Equipment;

public partial class EquWithPms : Galteza.Data.Tables.Equipmen
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasPms))]
    [WahooIgnore] 
    private int pmCount = 0;


    public bool HasPms => PmCount > 0;
}
