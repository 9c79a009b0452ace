/*
 * An observable id and name pair; the constructor sets the backing fields directly, so no change
 * notifications fire.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace WelraBex.Modules.Payroll;

public partial class StateQuarterlyTaxReport : ObservableObject
{
	public StateQuarterlyTaxReport(int id, string name)
	{
		_id = id;
		_name = name;
	}

	[ObservableProperty] private int _id;
	[ObservableProperty] private string _name;
}
