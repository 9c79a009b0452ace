/*
 * Plain record of one equipment item's figures for one reporting year: purchase details,
 * depreciation reserve, equity, cost breakdowns, hours, rental earnings and disposal data.
 */
using WahooORM;

namespace Galteza.Data.Tables;

public class EquQuestionaire : WahooRecord
{
  [PrimaryKey, AutoGen]
  public int EquQuestionID { get; set; }

  public int ReportingYear { get; set; }

  /// <summary>
  /// EquCode starts as an empty string. EquName has no initializer, so it stays null until it is
  /// set.
  /// </summary>
  public string EquCode { get; set; } = string.Empty;

  public string EquName { get; set; }

  public string? StateCode { get; set; }

  public int? PurchaseMonth { get; set; }

  public int? PurchaseYear { get; set; }

  public int? ModelYear { get; set; }

  public decimal? PurchasePrice { get; set; }

  public decimal? ReserveForDepr { get; set; }

  public decimal? Equity { get; set; }

  public decimal? GainLossOnDisposal { get; set; }

  public decimal? DirectCost { get; set; }

  public decimal? IndirectCost { get; set; }

  public decimal? OperatingCost { get; set; }

  public decimal? Depreciation { get; set; }

  public decimal? Hours { get; set; }

  public decimal? RentalEarned { get; set; }

  public string? FuelType { get; set; }

  public decimal? ValueAdded { get; set; }

  public DateTime? DisposalDate { get; set; }

  public decimal? DirectLabor { get; set; }


}
