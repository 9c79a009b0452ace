/*
 * Holds a financial record's columns and extra view fields; the toolkit's generator turns each
 * marked field into a property that raises change notification.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using WahooORM;

namespace Galteza.Data.Tables
{
    public partial class Financials : WahooRecord
    {
        [PrimaryKey][AutoGen]
		public int FinancialId { get; set; }
		/// <summary>
		/// Unlike the generated properties, FinancialId and FundId are plain auto-properties, so
		/// setting them raises no change notification.
		/// </summary>
		public int FundId { get; set; }
		[ObservableProperty]
		private DateTime fiscalYear;
		[ObservableProperty]
		private string description;
		[ObservableProperty]
		private bool detailMode = false;
		[ObservableProperty]
		private bool? retired;
		[ObservableProperty]
		private decimal? fringeRate;

		//Extra Virtual columns for views
		[ObservableProperty]
		[WahooIgnore]
		private Funds fund = null;
		[ObservableProperty]
		[WahooIgnore]
		private int? fiscalYearInt;
		[ObservableProperty]
		[WahooIgnore]
		private string displayString;
		[ObservableProperty]
		[WahooIgnore]
		private bool isCreated = false;
    }
}
