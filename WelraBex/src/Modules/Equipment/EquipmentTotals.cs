/*
 * Nullable decimal totals for equipment costs, labor, rental earnings, hours and depreciation,
 * added to the Equipmen type; null stays distinct from zero.
 */
using Galteza.Data.Tables;

namespace WelraBex.Modules.Equipment;

internal class EquipmentTotals : Equipmen
{
   public decimal? DirectCosts {get; set;}     
   public decimal? LeaseCosts {get; set;}
   public decimal? OperatingCosts {get; set;}
   public decimal? DirectLabor {get; set;}     
   public decimal? RentalEarned {get; set;}
   public decimal? TotalHours {get; set;}
   public decimal? ReserveForDepr {get; set;}
   public decimal? Depreciation {get; set;}
}
