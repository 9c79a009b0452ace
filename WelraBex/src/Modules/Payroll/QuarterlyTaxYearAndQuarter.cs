/*
 * A year and quarter choice read from payroll history, shown by its text form.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class QuarterlyTaxYearAndQuarter : WahooRecord
{
	[ObservableProperty] private int? _prYear;
	[ObservableProperty] private int? _prQuarter;

	#region Methods
	/// <summary>
	/// Year Y, quarter 3 renders as "Y - 3"; a null part prints as empty.
	/// </summary>
	public override string ToString()
	{
		return $"{PrYear} - {PrQuarter}";
	}
	#endregion
}
