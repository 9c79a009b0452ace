/*
 * Holds an observable record linking a group name to an equipment number; Equ carries an Equipmen
 * object marked WahooIgnore.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class EquGroup : WahooRecord
{
	[PrimaryKey]
	[AutoGen]
	public int EquGroupId { get; set; }
	[ObservableProperty]
	string _equGroupName = string.Empty;
	[ObservableProperty]
	string _equNbr = string.Empty;
	[ObservableProperty]
	[property: WahooIgnore]
	Equipmen? _equ;
}
