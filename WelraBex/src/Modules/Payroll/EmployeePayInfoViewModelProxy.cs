/*
 * Stores an EmpCompPackageViewModel in a dependency property on a Freezable, so the view model can
 * be set and read through WPF property binding.
 */
using System.Windows;

namespace WelraBex.Modules.Payroll;

public class EmployeePayInfoViewModelProxy : Freezable
{
    protected override Freezable CreateInstanceCore() => new EmployeePayInfoViewModelProxy();

    public EmpCompPackageViewModel? ViewModel
    {
        get => (EmpCompPackageViewModel?)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    /// <summary>
    /// Registered with a null default, so ViewModel reads null until a value is set.
    /// </summary>
    public static readonly DependencyProperty ViewModelProperty =
        DependencyProperty.Register("ViewModel", typeof(EmpCompPackageViewModel),
        typeof(EmployeePayInfoViewModelProxy), new UIPropertyMetadata(null));
}
