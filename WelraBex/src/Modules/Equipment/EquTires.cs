/*
 * Adds an equipment number to the tire table row and defines a tire-expense record whose two
 * fields become change-notifying properties.
 */
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;

namespace WelraBex.Modules.Equipment;

public class EqwEquTires : Galteza.Data.Tables.EquTires
{
	public string EquNbr { get; set; } = string.Empty;
}

public partial class TireExpense : WahooORM.WahooRecord
{
	[ObservableProperty] private string tireNbr = string.Empty;
	/// <summary>
	/// Nullable, so a tire with no expense total stays null rather than zero.
	/// </summary>
	[ObservableProperty] private decimal? totalExpense;
}
