using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables;


public partial class EquPMBOM : WahooRecord
{
	[PrimaryKey, AutoGen]
	public int EquPMBOMId { get; set; }

	[ObservableProperty]
	private string _equNbr = string.Empty;

	[ObservableProperty]
	private int _pMLineNbr;

	[ObservableProperty]
	private string _invCode = string.Empty;

	[ObservableProperty]
	private decimal? _partQty;

	[ObservableProperty]
	private decimal? _priceEach;

	/// <summary>
	/// Unlike the other strings, this starts null.
	/// </summary>
	[ObservableProperty]
	private string _otherInfo;
}
