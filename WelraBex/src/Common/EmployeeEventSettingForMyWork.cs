using CommunityToolkit.Mvvm.ComponentModel;

namespace WelraBex.Common;

/// <summary>
/// One employee event (birthday, anniversary, licence renewal, ...) and whether MyWork shows it
/// to supervisors and to the employee. FieldName is the employee column the event date comes from.
/// </summary>
public partial class EmployeeEventSettingForMyWork : ObservableObject
{
    public EmployeeEventSettingForMyWork(string fieldName, string displayName)
    {
        FieldName = fieldName;
        DisplayName = displayName;
    }

    public string FieldName { get; }

    public string DisplayName { get; }

    [ObservableProperty] private bool _showForSupervisor;

    [ObservableProperty] private bool _showForEmployee;
}
