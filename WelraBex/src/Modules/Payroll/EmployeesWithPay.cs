/*
 * A record pairing an employee number with an optional month, exposed as generated observable
 * properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class EmployeesWithPay : WahooRecord
{
	[ObservableProperty] private string _empNbr = string.Empty;
	[ObservableProperty] private int? _mon;
}
