/*
 * Builds a multi-sheet workbook of financial statements for one selected financial, meaning a fund
 * and its fiscal year, and shows it in the window's spreadsheet control. OnLoadedAsync fills the
 * list of financials and gives each one its fund number. The CreateFinancialResults command then
 * queries general-ledger data and writes Budget Details, twelve month sheets, Balance Sheet and
 * Profit-Loss, in that order, before the workbook is handed back for display. SaveExcel writes
 * whatever the spreadsheet control currently holds to a file the user picks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using WelraBex.Common;
using System.ComponentModel;
using WahooORM;
using Galteza.Data;
using Galteza.Data.Tables;
using Galteza.Data.SqlViews;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Syncfusion.XlsIO;
using System.IO;
using System.Windows;
using Galteza.Data.Common;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WelraBex;
using Microsoft.Extensions.Logging;
namespace WelraBex.Modules.GeneralLedger;

public partial class FinancialStatementViewModel(ILogger<FinancialStatementViewModel> logger,GlAcctData glacct) : GaltezaBaseViewModel
{
	/// <summary>
	/// Holds the non-retired Financials rows loaded in OnLoadedAsync, newest fiscal year first.
	/// Each row whose FundId matches a fund gets its Fund, FiscalYearInt and DisplayString filled
	/// there.
	/// </summary>
	public WahooTable<Financials> FinancialsTable { get; } = new WahooTable<Financials>();
	/// <summary>
	/// The financial the statements are built for. CreateFinancialResults stops with a message when
	/// this is null or has no Fund.
	/// </summary>
	[ObservableProperty]
	private Financials _selectedFinancial;
	/// <summary>
	/// All Funds rows. OnLoadedAsync overwrites each FundNumber with Acct1 of the fund's resolved
	/// account link, and only then matches funds to financials by FundId.
	/// </summary>
	private readonly WahooTable<Funds> _fundsTable = new WahooTable<Funds>();
	public DateTime PriorEndDate { get; set; }
	public DateTime PriorStartDate { get; set; }
	/// <summary>
	/// When true, each balance-sheet section ends with an Unassigned group that lists the query
	/// rows no configured line item claimed.
	/// </summary>
	[ObservableProperty]
	private bool _useUnassignedAccounts = true;
	/// <summary>
	/// Controls fringe in two places. Budget Details and the month sheets get a rate cell plus
	/// per-line fringe formulas, and each expense group on Profit-Loss gets an extra Fringe line.
	/// </summary>
	[ObservableProperty]
	private bool _includeFringRate = true;
	/// <summary>
	/// Multiplier applied to labor amounts. While it is still zero, CreateFinancialResults copies
	/// the selected financial's own rate into it, so a nonzero rate set by the user is kept.
	/// </summary>
	[ObservableProperty]
	private decimal? _fringeRate = 0.00m;
	/// <summary>
	/// Cleared at the start of each run. It is set to the fiscal-year start and the final end date
	/// only after validation and budget loading succeed.
	/// </summary>
	[ObservableProperty]
	private string _displayDateRange = string.Empty;
	/// <summary>
	/// Replaced on every run with FinancialData for the selected financial. Its BudgetTable drives
	/// the Budget Details and month layouts, and its BalanceSheetTable drives the balance-sheet
	/// groups.
	/// </summary>
	public FinancialData fdbs;
	/// <summary>
	/// Upper bound for every query; null means the whole fiscal year. CreateFinancialResults may
	/// pull it back before a BF entry and always sets its time to 23:59:59 before use.
	/// </summary>
	[ObservableProperty]
	private DateTime? _endDate;
	/// <summary>
	/// Gets one entry for each budget line written to Budget Details, holding the line's row
	/// number. Revenue entries store the full display account; expense entries store Acct3 followed
	/// directly by Acct4.
	/// </summary>
	public List<AccountRows> AccountLocations { get; set; } = new List<AccountRows>();
	/// <summary>
	/// Passes null for both dependencies. This is why the logger and the GL account data are
	/// reached through null-conditional access in the methods below.
	/// </summary>
	public FinancialStatementViewModel() : this(null,null)
	{
		
	}
	readonly ILogger<FinancialStatementViewModel> _logger = logger;
	readonly GlAcctData glAcctsData =glacct;
	/// <summary>
	/// A single engine serves the whole view model; each run creates a fresh workbook from it.
	/// </summary>
	readonly ExcelEngine _excelEngine = new ExcelEngine();

	/// <summary>
	/// Creates a workbook whose fifteen sheets are named up front, because the generation code
	/// finds sheets by exactly these names. Generation runs on a worker task. The finished workbook
	/// is then saved to memory and reopened in the window's spreadsheet control. If the window is
	/// not a FinancialStatementWindow, the workbook is built but never shown.
	/// </summary>
	[RelayCommand]
	private async Task CreateFinancialResultsAsync()
	{
		string[] arrSheetName = new string[]{"Balance Sheet","Budget Details","Profit-Loss","M1","M2","M3","M4","M5","M6","M7","M8",
		"M9","M10","M11","M12"};

		//Instantiate the spreadsheet creation instance.
		IWorkbook workbook = _excelEngine.Excel.Workbooks.Create(arrSheetName);
		// Validation failures inside CreateFinancialResults return early without throwing. The
		// workbook still comes back, perhaps with untouched sheets, and is still saved and opened
		// below.
		await Task.Run(async () =>await CreateFinancialResults(workbook));
		HideBusy();
		using var ms = new MemoryStream();
		workbook?.SaveAs(ms);
		// SaveAs leaves the stream positioned at its end, so rewinding lets Open read the workbook
		// from its first byte.
		ms.Position = 0;
		if (WpfWindow is not FinancialStatementWindow window)
		{
			return;
		}
		window.spreadsheet.Open(ms);
	}
	/// <summary>
	/// Doubles each single quote so a value can sit inside a quoted SQL literal; for example, A'B
	/// becomes A''B. Null passes through as null, which interpolates as an empty literal.
	/// </summary>
	static string? EscapeSql(string? value) => value?.Replace("'", "''");
	/// <summary>
	/// Validates the selection and end date, loads budget and actual data, then fills the sheets
	/// one after another. Running row counters carry positions from one section to the next. The
	/// checks before the try block return early with a message. Any exception thrown after them is
	/// logged and shown, which can leave the workbook partly written.
	/// </summary>
	async Task CreateFinancialResults(IWorkbook myWorkBook)
	{
		DisplayDateRange = string.Empty;
		if (SelectedFinancial is null)
		{
			HideBusy(false);
			WpfMessageBox.Show(WpfWindow,
				$" No financial selected.{Environment.NewLine}Please select a financial.",
				"No Financial Selected",
				MessageBoxButton.OK,
				MessageBoxImage.Information);
			return;
		}
		if (SelectedFinancial.Fund is null)
		{
			HideBusy(false);
			WpfMessageBox.Show(WpfWindow,
				$" No fund found for the selected financial.{Environment.NewLine} Please select a different financial.",
				"Unable to Load financial",
				MessageBoxButton.OK,
				MessageBoxImage.Information);
			return;
		}
		var fiscalYear = SelectedFinancial.FiscalYear;
		// When EndDate is still null this lifted comparison is false, so an empty end date passes
		// here and is given a default further down.
		if (fiscalYear > EndDate)
		{
			HideBusy(false);
			WpfMessageBox.Show(WpfWindow,
				$" Selected end date is before selected financial's year start. {Environment.NewLine} Please select a date that is on or after {fiscalYear.ToShortDateString()}.",
				"Invalid End Date",
				MessageBoxButton.OK,
				MessageBoxImage.Information);
			return;
		}
		try
		{
			ShowBusy("Checking End Date");
			// Only an end date the user chose is checked against BF entries; the default end date
			// is filled in after this block.
			if (EndDate is not null)
			{
				// Finds the earliest EffDate of an entry with soe BF after the fiscal-year start.
				// An end date past that date is pulled back to one second before it. When that
				// EffDate is at midnight, the later 23:59:59 step keeps the end on the previous
				// day.
				var value = await WahooConnection.ExecuteScalerAsync($"select min(distinct(EffDate)) from GLTrans where soe='BF' and effdate>'{fiscalYear.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'");
				if (value is DateTime dateValue && EndDate > dateValue)
				{
					EndDate = dateValue.AddSeconds(-1);
					WpfMessageBox.Show(WpfWindow,
						$" Selected end date is after a post balances forward. {Environment.NewLine}"
						+
					$" {"Setting the end date to "}{EndDate.GetValueOrDefault().ToShortDateString()} ",
							"Invalid End Date",
							MessageBoxButton.OK,
							MessageBoxImage.Information);
				}
			}
			// Sheets are looked up by the names given in CreateFinancialResultsAsync; a renamed
			// sheet there makes this run end here.
			var budgetsheet = myWorkBook.Worksheets["Budget Details"];
			var balsheet = myWorkBook.Worksheets["Balance Sheet"];
			var pandlsheet = myWorkBook.Worksheets["Profit-Loss"];
			if (budgetsheet is null || balsheet is null || pandlsheet is null)
			{
				return;
			}
			ShowBusy("Preparing Financial Statements");
			// The budget data must be loaded before the empty-budget check and before any layout,
			// since every Budget Details and month row comes from its BudgetTable.
			fdbs = new FinancialData(WahooConnection, SelectedFinancial.FinancialId);
			await fdbs.LoadFinancialData(glAcctsData);
			// An empty budget ends the run before any sheet is cleared or written.
			if (fdbs.BudgetTable.Rows.Count == 0)
			{
				HideBusy();
				WpfMessageBox.Show(WpfWindow,
					$" No budget found in the given date. "
				+
				$"{Environment.NewLine} Please select a new date."
				,
					"No Budget Found",
					MessageBoxButton.OK,
					MessageBoxImage.Information);
				return;
			}
			// Default end date is one second before the fiscal year's first anniversary, which is
			// the last moment of the fiscal year.
			EndDate ??= fiscalYear.AddYears(1).AddSeconds(-1);
			// Forces the time to 23:59:59, so transactions anywhere on the end day fall inside the
			// date ranges of the queries below.
			EndDate = new DateTime(EndDate.Value.Year, EndDate.Value.Month, EndDate.Value.Day, 23, 59, 59);
			DisplayDateRange = $"Date range for the data is from {SelectedFinancial.FiscalYear:MM/dd/yyyy} to {EndDate:MM/dd/yyyy}";
			int rowctr = 5;
			//start of budget sheet
			if (FringeRate == 0.00m && SelectedFinancial.FringeRate is not null)
			{
				FringeRate = SelectedFinancial.FringeRate;
			}
			// Actual amounts from the distribution view for this fund, one row per full
			// seven-segment account and calendar month, with cost-category sums. LevelKey is
			// selected as NULL so the matching passes below can fill it in.
			var budgetrows = new WahooTable<GltDistributionsListView>(WahooConnection)
			{
				UserId = StaticData.GaltezaUserId
			};
			budgetrows.Rows.SuppressChangeNotifications = true;
			// The s format writes sortable ISO date-times, so the range runs from the fiscal start
			// through the 23:59:59 end. The fund number is escaped before it goes into the
			// literal.
			var compareQueryString =
	($"SELECT SUM([LaborAmount]) as LaborAmount,SUM([EquipmentAmount]) as EquipmentAmount,SUM([MaterialAmount]) as MaterialAmount" +
	$",SUM([VoucherAmount]) as VoucherAmount,SUM([MiscAmount]) as MiscAmount,SUM([ReceiptAmount]) as ReceiptAmount,SUM([FringeAmount]) as FringeAmount" +
	$",[Acct1],[Acct2],[Acct3],[Acct4],[Acct5],[Acct6],[Acct7],SUM([Qty]) as Qty,SUM([Amount]) as Amount, Month(Effdate) as Month, NULL as LevelKey " +
	$"FROM GLTDISTRIBUTIONSLISTVIEW WHERE EFFDATE BETWEEN '{fiscalYear:s}' AND '{EndDate:s}' and ACCT1='{EscapeSql(SelectedFinancial.Fund?.FundNumber)}' " +
	$"GROUP BY ACCT1, ACCT2, ACCT3, ACCT4,ACCT5,ACCT6,ACCT7, Month(EffDate)");
			await budgetrows.PrepareWahooQueryAndReadResults(compareQueryString);
			// Attaches the GL account id, name and type to each result row by looking up its
			// segments. Rows whose segments match no account are skipped and keep only what the
			// query returned.
			foreach (var data in budgetrows.Rows)
			{
				var account = glAcctsData?.GetGlAcctsFromId(glAcctsData.GetAccountId(data.Acct1, data.Acct2, data.Acct3, data.Acct4, data.Acct5, data.Acct6, data.Acct7, data.Acct8));
				if (account is null)
				{
					continue;
				}
				data.GlAcctId = account.AutoIncrementID;
				data.Description = account.AcctName;
				data.AcctType = account.AcctType;
				// When the account has no name, falls back to the name of the account with the
				// same Acct3 and an empty Acct4.
				if (string.IsNullOrEmpty(account.AcctName))
				{
					data.Description = glAcctsData?.AccountTable.Rows.FirstOrDefault(fd => string.Equals(fd.Acct3, account.Acct3, StringComparison.CurrentCulture)
					&& string.IsNullOrEmpty(fd.Acct4)
					)?.AcctName;
				}
			}
			budgetsheet.Clear();
			balsheet.Clear();
			pandlsheet.Clear();
			budgetsheet.EnableSheetCalculations();
			balsheet.EnableSheetCalculations();
			pandlsheet.EnableSheetCalculations();

			budgetsheet["A4"].Text = "Revenue";
			budgetsheet["A4"].CellStyle.Font.Bold = true;
			budgetsheet["C3"].Text = "Budget";
			budgetsheet["C3:E3"].Merge();
			budgetsheet["C4"].Text = "Budget";
			budgetsheet["D4"].Text = "Adjustments";
			budgetsheet["E4"].Text = "Actual";
			// Both layouts share Revenue at A4 and Budget, Adjustments and Actual in C4 to E4.
			// Detail mode adds category Budget and Actual pairs in rows 1 and 2 through column R;
			// otherwise a Dollar and Percent variance pair goes in F and G.
			if (SelectedFinancial.DetailMode)
			{
				budgetsheet["E1"].Text = "Labor";
				budgetsheet["E1:F1"].Merge();
				budgetsheet["E2"].Text = "Budget";
				budgetsheet["F2"].Text = "Actual";
				budgetsheet["G1"].Text = "Equipment";
				budgetsheet["G1:H1"].Merge();
				budgetsheet["G2"].Text = "Budget";
				budgetsheet["H2"].Text = "Actual";
				budgetsheet["I1"].Text = "Material";
				budgetsheet["I1:J1"].Merge();
				budgetsheet["I2"].Text = "Budget";
				budgetsheet["J2"].Text = "Actual";
				budgetsheet["K1"].Text = "Voucher";
				budgetsheet["K1:L1"].Merge();
				budgetsheet["K2"].Text = "Budget";
				budgetsheet["L2"].Text = "Actual";
				budgetsheet["M1"].Text = "Miscellaneous";
				budgetsheet["M1:N1"].Merge();
				budgetsheet["M2"].Text = "Budget";
				budgetsheet["N2"].Text = "Actual";
				budgetsheet["O1"].Text = "Totals";
				budgetsheet["O1:P1"].Merge();
				budgetsheet["O2"].Text = "Budget";
				budgetsheet["P2"].Text = "Actual";
				budgetsheet["Q1"].Text = "Variance";
				budgetsheet["Q1:R1"].Merge();
				budgetsheet["Q2"].Text = "Dollar";
				budgetsheet["R2"].Text = "Percent";
				budgetsheet["C1:R2"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
				budgetsheet["C1:R2"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
				budgetsheet["A1:R2"].CellStyle.Font.Bold = true;
				budgetsheet["C2:R2"].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Double;
			}
			else
	        {
				budgetsheet["F3"].Text = "Variance";
				budgetsheet["F3:G3"].Merge();
				budgetsheet["F4"].Text = "Dollar";
				budgetsheet["G4"].Text = "Percent";
				budgetsheet["C3:G4"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
				budgetsheet["C3:G4"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
				budgetsheet["C3:G4"].CellStyle.Font.Bold = true;
				budgetsheet["C4:G4"].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Medium;
			}
			// Title rows 1 and 2 are merged across A to G and centred, whichever layout was
			// chosen.
			budgetsheet["A1"].Text = AppSettings.OrgName;
			budgetsheet["A1"].CellStyle.Font.Bold = true;
			budgetsheet["A1:G1"].Merge();
			IRange cell = budgetsheet["A2"];
			cell.Text = $"Budget Detail for Fund {SelectedFinancial.Fund?.FundNumber} for Fiscal Year {SelectedFinancial.FiscalYearInt}";
			budgetsheet["A2"].CellStyle.Font.Bold = true;
			budgetsheet["A2:G2"].Merge();
			budgetsheet["A1:G2"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
			budgetsheet["A1:G2"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
			// Original budget lines decide which rows appear on Budget Details and the month
			// sheets. All other lines count as adjustments, which are totalled into column D.
			var orginalbudgetlines = fdbs.BudgetTable.Rows.Where(wh => wh.IsOriginal).ToWahooObservableCollection();
			var fundaccount = _fundsTable.Rows.FirstOrDefault(fd => string.Equals(fd.FundNumber, orginalbudgetlines?.FirstOrDefault()?.Account?.Acct1, StringComparison.CurrentCulture));
			var adjrows = fdbs.BudgetTable.Rows.Where(wh => !wh.IsOriginal).ToWahooObservableCollection();
			// Assigns each actual row to the most specific original budget line that covers it.
			// The level-7 pass matches on exact GL account id. Each later pass, from level 6 down
			// to 1, matches on one fewer leading segment plus AcctType equal to the line's
			// DisplayType, and claims only rows whose LevelKey is still empty. The key joins
			// GlAcctId, level and DisplayType, so id 123, level 4 and type R give 1234R.
			foreach (var lvl7 in orginalbudgetlines)
			{
				if (lvl7.Account is not null && lvl7.Account.AcctLevel == 7)
				{
					var accountrows = budgetrows.Rows.Where(wh => wh.GlAcctId == lvl7.GlAcctId).ToList();
					foreach (var lvlrows in accountrows)
					{
						lvlrows.LevelKey = $"{lvl7.GlAcctId}{7}{lvl7.DisplayType}";
					}
				}
			}
			// Segments one to six must match, and rows already keyed by a level-7 line are left
			// alone.
			foreach (var lvl6 in orginalbudgetlines)
			{
				if (lvl6.Account is not null && lvl6.Account.AcctLevel == 6)
				{
					var accountrows = budgetrows.Rows.Where(wh => string.Equals(wh.Acct1, lvl6.Account.Acct1, StringComparison.CurrentCulture) &&
					string.Equals(wh.Acct2, lvl6.Account.Acct2, StringComparison.CurrentCulture) && string.Equals(wh.Acct3, lvl6.Account.Acct3, StringComparison.CurrentCulture) &&
					string.Equals(wh.Acct4, lvl6.Account.Acct4, StringComparison.CurrentCulture) &&
					string.Equals(wh.Acct5, lvl6.Account.Acct5, StringComparison.CurrentCulture) &&
					string.Equals(wh.Acct6, lvl6.Account.Acct6, StringComparison.CurrentCulture) &&
					string.IsNullOrEmpty(wh.LevelKey) &&
					string.Equals(wh.AcctType, lvl6.DisplayType, StringComparison.CurrentCulture)).ToList();
					foreach (var lvlrows in accountrows)
					{
						lvlrows.LevelKey = $"{lvl6.GlAcctId}{6}{lvl6.DisplayType}";
					}
				}
			}

			foreach (var lvl5 in orginalbudgetlines)
			{
				if (lvl5.Account is not null && lvl5.Account.AcctLevel == 5)
				{
					var accountrows = budgetrows.Rows.Where(wh => string.Equals(wh.Acct1, lvl5.Account.Acct1, StringComparison.CurrentCulture) &&
					string.Equals(wh.Acct2, lvl5.Account.Acct2, StringComparison.CurrentCulture) && string.Equals(wh.Acct3, lvl5.Account.Acct3, StringComparison.CurrentCulture) &&
					string.Equals(wh.Acct4, lvl5.Account.Acct4, StringComparison.CurrentCulture) &&
					string.Equals(wh.Acct5, lvl5.Account.Acct5, StringComparison.CurrentCulture) &&
					string.IsNullOrEmpty(wh.LevelKey) &&
					string.Equals(wh.AcctType, lvl5.DisplayType, StringComparison.CurrentCulture)).ToList();
					foreach (var lvlrows in accountrows)
					{
						lvlrows.LevelKey = $"{lvl5.GlAcctId}{5}{lvl5.DisplayType}";
					}
				}
			}
			// Same rule on four segments; by now rows covered at levels 5 to 7 already carry a
			// key.
			foreach (var lvl4 in orginalbudgetlines)
			{
				if (lvl4.Account is not null && lvl4.Account.AcctLevel == 4)
				{
					var accountrows = budgetrows.Rows.Where(wh => string.Equals(wh.Acct1, lvl4.Account.Acct1, StringComparison.CurrentCulture) &&
					string.Equals(wh.Acct2, lvl4.Account.Acct2, StringComparison.CurrentCulture) && string.Equals(wh.Acct3, lvl4.Account.Acct3, StringComparison.CurrentCulture) &&
					string.Equals(wh.Acct4, lvl4.Account.Acct4, StringComparison.CurrentCulture) &&
					string.IsNullOrEmpty(wh.LevelKey) &&
					string.Equals(wh.AcctType, lvl4.DisplayType, StringComparison.CurrentCulture)).ToList();
					foreach (var lvlrows in accountrows)
					{
						lvlrows.LevelKey = $"{lvl4.GlAcctId}{4}{lvl4.DisplayType}";
					}
				}
			}
			foreach (var lvl3 in orginalbudgetlines)
			{
				if (lvl3.Account is not null && lvl3.Account.AcctLevel == 3)
				{
					var accountrows = budgetrows.Rows.Where(wh => string.Equals(wh.Acct1, lvl3.Account.Acct1, StringComparison.CurrentCulture) &&
					string.Equals(wh.Acct2, lvl3.Account.Acct2, StringComparison.CurrentCulture) && string.Equals(wh.Acct3, lvl3.Account.Acct3, StringComparison.CurrentCulture) &&
					string.IsNullOrEmpty(wh.LevelKey) &&
					string.Equals(wh.AcctType, lvl3.DisplayType, StringComparison.CurrentCulture)).ToList();
					foreach (var lvlrows in accountrows)
					{
						lvlrows.LevelKey = $"{lvl3.GlAcctId}{3}{lvl3.DisplayType}";
					}
				}
			}
			foreach (var lvl2 in orginalbudgetlines)
			{
				if (lvl2.Account is not null && lvl2.Account.AcctLevel == 2)
				{
					var accountrows = budgetrows.Rows.Where(wh => string.Equals(wh.Acct1, lvl2.Account.Acct1, StringComparison.CurrentCulture) &&
					string.Equals(wh.Acct2, lvl2.Account.Acct2, StringComparison.CurrentCulture) && string.IsNullOrEmpty(wh.LevelKey) &&
					string.Equals(wh.AcctType, lvl2.DisplayType, StringComparison.CurrentCulture)).ToList();
					foreach (var lvlrows in accountrows)
					{
						lvlrows.LevelKey = $"{lvl2.GlAcctId}{2}{lvl2.DisplayType}";
					}
				}
			}
			// Level-1 lines match on Acct1 alone, and the query already limits Acct1 to this fund.
			// So any row still unkeyed and of a level-1 line's type ends up under that line.
			foreach (var lvl1 in orginalbudgetlines)
			{
				if (lvl1.Account is not null && lvl1.Account.AcctLevel == 1)
				{
					var accountrows = budgetrows.Rows.Where(wh => string.Equals(wh.Acct1, lvl1.Account.Acct1, StringComparison.CurrentCulture) &&
					string.IsNullOrEmpty(wh.LevelKey) &&
					string.Equals(wh.AcctType, lvl1.DisplayType, StringComparison.CurrentCulture)).ToList();
					foreach (var lvlrows in accountrows)
					{
						lvlrows.LevelKey = $"{lvl1.GlAcctId}{1}{lvl1.DisplayType}";
					}
				}
			}
			var wherelklevelkeyisnotnull = budgetrows.Rows.Where(wh => !string.IsNullOrEmpty(wh.LevelKey)).ToList().Count;
			// Remembers the first revenue row so the revenue total can sum from it.
			int currentrow = rowctr;
			foreach (var row in orginalbudgetlines)
			{
				// Lines with no Account are skipped here and on the month sheets, so the month
				// sheets' rows line up with the same row numbers on Budget Details.
				if (!row.IsExpense && row.Account is not null)
				{
					// Rebuilds the same key format that the LevelKey passes wrote, so the sum
					// picks up exactly the actual rows this line claimed. With no matching rows
					// the sum is 0.
					var compstring = $"{row.GlAcctId}{row.Account?.AcctLevel}{row.DisplayType}";
					var amount = budgetrows.Rows.Where(wh => string.Equals(wh.LevelKey, compstring, StringComparison.CurrentCulture)).Sum(sm=>sm.Amount);
					// Adjustments match by GL account id and by revenue or expense side, not by
					// LevelKey, and only those dated on or before EndDate count. A zero total
					// leaves column D blank.
					var adjlines = adjrows.Where(wh => !wh.IsExpense && wh.GlAcctId == row.GlAcctId &&
					wh.EffDate <= EndDate
					).Sum(am=>am.BudgetAmt);
					var displayaccount = GetAccountDisplay(row.Account);
					budgetsheet[$"A{rowctr}"].Text = displayaccount;
					budgetsheet[$"B{rowctr}"].Text = row.Name;
					AccountLocations.Add(new AccountRows { AccountNumber = displayaccount, RowNumber = rowctr, IsExpense = false });
					budgetsheet[$"C{rowctr}"].Value2 = row.BudgetAmt;
					if (adjlines != 0)
					{
						budgetsheet[$"D{rowctr}"].Value2 = adjlines;
					}
					if(amount is not null)
					{
						budgetsheet[$"E{rowctr}"].Value2 = amount;
					}
					if (SelectedFinancial.DetailMode)
					{
						// Detail-mode revenue columns: O repeats the budget, P adds the actual and
						// category actual cells, Q is P minus O, and R is Q over O, or 0 when O is
						// zero.
						budgetsheet[$"O{rowctr}"].Formula = $"=C{rowctr}";
						budgetsheet[$"P{rowctr}"].Formula = $"=SUM(E{rowctr},F{rowctr},H{rowctr},J{rowctr},L{rowctr},N{rowctr})";
						budgetsheet[$"Q{rowctr}"].Formula = $"=P{rowctr}-O{rowctr}";
						budgetsheet[$"R{rowctr}"].Formula = $"=IF(O{rowctr}=0,0,Q{rowctr}/O{rowctr})";
					}
					else
					{
						// Dollar variance is actual minus the sum of budget and adjustments.
						// Percent is actual over that sum, minus one, and gives 0 when the sum is
						// zero. For budget 1000, adjustment 200 and actual 900, F is -300 and G is
						// -25.00%.
						budgetsheet[$"F{rowctr}"].Formula = $"=E{rowctr}-(C{rowctr}+D{rowctr})";
						budgetsheet[$"G{rowctr}"].Formula = $"=IF(C{rowctr}+D{rowctr}=0,,(E{rowctr}/(C{rowctr}+D{rowctr}))-1)";
						budgetsheet[$"G{rowctr}"].NumberFormat = "0.00%";
					}
					rowctr++;
				}
			}
			//total all rows for revenue
			rowctr++;
			budgetsheet[$"B{rowctr}"].Text = "Revenue Total: ";
			budgetsheet[$"C{rowctr}"].Formula = "=SUM(C" + currentrow + ":C" + (rowctr - 1) + ")";
			budgetsheet[$"D{rowctr}"].Formula = "=SUM(D" + currentrow + ":D" + (rowctr - 1) + ")";
			budgetsheet[$"E{rowctr}"].Formula = "=SUM(E" + currentrow + ":E" + (rowctr - 1) + ")";
			budgetsheet[$"F{rowctr}"].Formula = $"=E{rowctr}-(C{rowctr}+D{rowctr})";
			budgetsheet[$"G{rowctr}"].Formula = $"=IF(C{rowctr}+D{rowctr}=0,,(E{rowctr}/(C{rowctr}+D{rowctr}))-1)";
	        budgetsheet[$"G{rowctr}"].NumberFormat = "0.00%";
	        budgetsheet[$"B{rowctr}:G{rowctr}"].CellStyle.Font.Bold = true;
			rowctr++;
			// The Expense label row also holds the fringe rate cell. Expense lines start on the
			// row after it, at the same row numbers the month sheets use.
			budgetsheet[$"A{rowctr}"].Text = "Expense";
	        budgetsheet[$"A{rowctr}"].CellStyle.Font.Bold = true;
			//add Fringe amount & rate displayed before the expense rows are added.
			//this is for fringe for expenses only not revenue
			if (IncludeFringRate)
			{
				budgetsheet[$"I{rowctr}"].Text = "Fringe Amount";
				budgetsheet[$"I{rowctr}"].CellStyle.Font.Bold = true;
				budgetsheet[$"J{rowctr}"].Text = "Fringe Rate:";
				budgetsheet[$"J{rowctr}"].CellStyle.Font.Bold = true;
				budgetsheet[$"K{rowctr}"].Value2 = FringeRate;
				budgetsheet[$"K{rowctr}"].CellStyle.Font.Bold = true;
			}
			int fringerowctr = rowctr;
			rowctr++;
			int expenseStartRow = rowctr;
			foreach (var row in orginalbudgetlines)
			{
				if (row.IsExpense  && row.Account is not null)
				{
					// Same key lookup as for revenue. The labor sum is taken over the same claimed
					// rows for the fringe formula.
					var compstring = $"{row.GlAcctId}{row.Account?.AcctLevel}{row.DisplayType}";
					var amount = budgetrows.Rows.Where(wh => string.Equals(wh.LevelKey, compstring, StringComparison.CurrentCulture)).Sum(sm => sm.Amount);
					var laboramt = budgetrows.Rows.Where(wh => string.Equals(wh.LevelKey, compstring, StringComparison.CurrentCulture)).Sum(sm => sm.LaborAmount);
	                var adjdata = adjrows.Where(wh => wh.IsExpense && wh.GlAcctId == row.GlAcctId &&
					wh.EffDate <= EndDate
					).Sum(am => am.BudgetAmt);
					// Expense entries in AccountLocations store Acct3 and Acct4 run together, not
					// the display account written in column A.
					var displayaccount = GetAccountDisplay(row.Account);
					budgetsheet[$"A{rowctr}"].Text = displayaccount;
					budgetsheet[$"B{rowctr}"].Text = row.Name;
					AccountLocations.Add(new AccountRows { AccountNumber = $"{row.Account?.Acct3}{row.Account?.Acct4}", RowNumber = rowctr, IsExpense = true });
					budgetsheet[$"C{rowctr}"].Value2 = row.BudgetAmt;
					if (adjdata != 0)
					{
						budgetsheet[$"D{rowctr}"].Value2 = adjdata;
					}
					// In detail mode, category budgets go in E, G, I, K and M, and column C
					// becomes their sum. When actuals exist, column D becomes the sum of F, H, J,
					// L and N, replacing the adjustment total written just above.
					if (SelectedFinancial.DetailMode)
					{
						budgetsheet[$"E{rowctr}"].Value2 = row.LaborAmt;
						budgetsheet[$"G{rowctr}"].Value2 = row.EquipAmt;
						budgetsheet[$"I{rowctr}"].Value2 = row.MatAmt;
						budgetsheet[$"K{rowctr}"].Value2 = row.VchAmt;
						budgetsheet[$"M{rowctr}"].Value2 = row.MiscAmt;
						budgetsheet[$"C{rowctr}"].Formula = $"=SUM(E{rowctr},G{rowctr},I{rowctr},K{rowctr},M{rowctr})";
						if (amount is not null)
						{
							budgetsheet[$"D{rowctr}"].Formula = $"=SUM(F{rowctr},H{rowctr},J{rowctr},L{rowctr},N{rowctr})";
						}
					}
					else if (amount is not null)
					{
						if (IncludeFringRate)
						{
							budgetsheet[$"I{rowctr}"].Formula = $"=$K${fringerowctr}*({laboramt})";
							budgetsheet[$"E{rowctr}"].Formula = $"=$I${rowctr}+{amount}";
						}
						else
						{
							budgetsheet[$"E{rowctr}"].Value2 = amount;
						}
					}
					if (SelectedFinancial.DetailMode)
					{
						budgetsheet[$"O{rowctr}"].Formula = $"=C{rowctr}";
						budgetsheet[$"P{rowctr}"].Formula = $"=D{rowctr}";
						budgetsheet[$"Q{rowctr}"].Formula = $"=P{rowctr}-O{rowctr}";
						budgetsheet[$"R{rowctr}"].Formula = $"=IF(O{rowctr}=0,0,Q{rowctr}/O{rowctr})";
					}
					else
					{
						budgetsheet[$"F{rowctr}"].Formula = $"=E{rowctr}-(C{rowctr}+D{rowctr})";
						budgetsheet[$"G{rowctr}"].Formula = $"=IF(C{rowctr}+D{rowctr}=0,,(E{rowctr}/(C{rowctr}+D{rowctr}))-1)";
						budgetsheet[$"G{rowctr}"].NumberFormat = "0.00%";
					}
					rowctr++;
				}
			}
			//total rows for expense
			rowctr++;
			budgetsheet[$"B{rowctr}"].Text = "Expense Total: ";
			budgetsheet[$"C{rowctr}"].Formula = "=SUM(C" + expenseStartRow + ":C" + (rowctr - 1) + ")";
			budgetsheet[$"D{rowctr}"].Formula = "=SUM(D" + expenseStartRow + ":D" + (rowctr - 1) + ")";
			budgetsheet[$"E{rowctr}"].Formula = "=SUM(E" + expenseStartRow + ":E" + (rowctr - 1) + ")";
			budgetsheet[$"F{rowctr}"].Formula = $"=E{rowctr}-(C{rowctr}+D{rowctr})";
			budgetsheet[$"G{rowctr}"].Formula = $"=IF(C{rowctr}+D{rowctr}=0,,(E{rowctr}/(C{rowctr}+D{rowctr}))-1)";
	        budgetsheet[$"G{rowctr}"].NumberFormat = "0.00%";
	        budgetsheet[$"B{rowctr}:G{rowctr}"].CellStyle.Font.Bold = true;
	        // Detail mode adds column totals for E through N on the same total row, replacing the
	        // E to G formulas set just above.
	        if (SelectedFinancial.DetailMode)
	        {
				budgetsheet[$"E{rowctr}"].Formula = "=SUM(E" + expenseStartRow + ":E" + (rowctr - 1) + ")";
				budgetsheet[$"F{rowctr}"].Formula = "=SUM(F" + expenseStartRow + ":F" + (rowctr - 1) + ")";
				budgetsheet[$"G{rowctr}"].Formula = "=SUM(G" + expenseStartRow + ":G" + (rowctr - 1) + ")";
				budgetsheet[$"H{rowctr}"].Formula = "=SUM(H" + expenseStartRow + ":H" + (rowctr - 1) + ")";
				budgetsheet[$"I{rowctr}"].Formula = "=SUM(I" + expenseStartRow + ":I" + (rowctr - 1) + ")";
				budgetsheet[$"J{rowctr}"].Formula = "=SUM(J" + expenseStartRow + ":J" + (rowctr - 1) + ")";
				budgetsheet[$"K{rowctr}"].Formula = "=SUM(K" + expenseStartRow + ":K" + (rowctr - 1) + ")";
				budgetsheet[$"L{rowctr}"].Formula = "=SUM(L" + expenseStartRow + ":L" + (rowctr - 1) + ")";
				budgetsheet[$"M{rowctr}"].Formula = "=SUM(M" + expenseStartRow + ":M" + (rowctr - 1) + ")";
				budgetsheet[$"N{rowctr}"].Formula = "=SUM(N" + expenseStartRow + ":N" + (rowctr - 1) + ")";
			}
			rowctr++;
			budgetsheet[$"I{expenseStartRow}:I{budgetsheet.Rows.Length}"].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)";
			budgetsheet[$"C4:F{budgetsheet.Rows.Length}"].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)";
			budgetsheet[$"E2:E{budgetsheet.Rows.Length}"].Borders[ExcelBordersIndex.EdgeRight].LineStyle = ExcelLineStyle.Medium;
			budgetsheet.UsedRange.AutofitColumns();
			// Passes the keyed actual rows, the original lines and the adjustments along
			// unchanged, so the month sheets use the same LevelKey assignments and line order as
			// Budget Details.
			CreateMonthSpreadsheet(budgetrows, orginalbudgetlines, adjrows, myWorkBook);
			//start of balance sheet
			balsheet["A1"].Text = AppSettings.OrgName;
			balsheet["A1:E1"].Merge();
			cell = balsheet["A2"];
			cell.Text = $"Balance Sheet for Fund {SelectedFinancial.Fund?.FundNumber} for Fiscal Year {SelectedFinancial.FiscalYearInt}";
			balsheet["A2:E2"].Merge();
			balsheet["A3"].Text = "Assets";
			balsheet["A1:E3"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
			balsheet["A1:E3"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
			balsheet["A1:E3"].CellStyle.Font.Bold = true;
			// The cast cannot fail because EndDate was given a default above. The configured
			// number of account levels decides how deep the balance query groups.
			var balanceSheetQuery = GetQueryStringForBalanceSheet(AppSettings.SysNumberOfAccountLevelsUsed, fiscalYear, (DateTime)EndDate);
			var balancesheetbalances = new WahooTable<BalanceSheetLineItem>(WahooConnection)
			{
				UserId = StaticData.GaltezaUserId
			};
			await balancesheetbalances.PrepareWahooQueryAndReadResults(balanceSheetQuery);
			// Query rows are split by account type, with F and E sharing the equity section. The
			// checks upper-case the type and let null rows or types fall out.
			var bsassetsRows = balancesheetbalances.Rows.Where(wh => wh?.Type?.ToUpper() == "A").ToList();
			var bsLiabilityRows = balancesheetbalances.Rows.Where(wh => wh?.Type?.ToUpper() == "L").ToList();
			var bsFundBalanceRows = balancesheetbalances.Rows.Where(wh => wh?.Type?.ToUpper() == "F" || wh?.Type?.ToUpper() == "E").ToList();
			// Assets start on row 4. balrowctr marks the section's first row for the total
			// formula.
			currentrow = 4;
			int balrowctr = currentrow;
			int asset_t_row = 0, liab_t_row = 0, fund_t_row = 0;
			int unassignedbegin = 0;
			decimal net_amount = 0;
			// Configured balance-sheet lines are split by LineCategory in the same way. Their
			// order decides the order of groups on the sheet.
			var sheetassetrows = fdbs.BalanceSheetTable.Rows.Where(wh => wh.LineCategory.ToUpper() == "A").ToList();
			var sheetliabilityrows = fdbs.BalanceSheetTable.Rows.Where(wh => wh.LineCategory.ToUpper() == "L").ToList();
			var sheetfundbalancerows = fdbs.BalanceSheetTable.Rows.Where(wh => wh.LineCategory.ToUpper() == "F" || wh.LineCategory.ToUpper() == "E").ToList();
			// Each configured line takes a header row at begin, with its detail rows below. A line
			// item that is a full level-7 account, with Acct7 set and Acct8 empty, is looked up
			// directly in the query rows. Any other item is replaced by the accounts
			// GetLevelChildren returns for level 7. Every query row written is marked IsUsed, so
			// the Unassigned group lists only the rest.
			foreach (var sheet in sheetassetrows)
			{
				if (sheet.LineItems is not null)
				{
					var begin = currentrow;
					var subgroupbegin = ++currentrow;
					foreach (var accountid in sheet.LineItems)
					{
						var account = glAcctsData?.GetGlAcctsFromId(accountid.GlAcctId);
						if (!string.IsNullOrEmpty(account?.Acct7) && string.IsNullOrEmpty(account.Acct8))
						{
							var gla = bsassetsRows.FirstOrDefault(fd => fd.GlAcctId == accountid.GlAcctId);
							if (gla is not null)
							{
								balsheet[$"B{currentrow}"].Text = $"{gla.Acct3}+{gla.Acct4}+{gla.Acct5}+{gla.Acct6}+{gla.Acct7}";
								balsheet[$"C{currentrow}"].Text = gla.Name;
								balsheet[$"D{currentrow}"].Value2 = gla.Amount;
								balsheet[$"B{currentrow}:F{currentrow}"].CellStyle.Font.Size = 10;
								gla.IsUsed = true;
								currentrow++;
							}
						}
						else
						{
							List<Galteza.Data.Tables.GLAccts> glacctlist = new List<Galteza.Data.Tables.GLAccts>();
							if (account is not null)
							{
								glAcctsData?.GetLevelChildren(account, 7, ref glacctlist);
								foreach (var lvl7 in glacctlist)
								{
									if (lvl7 is not null)
									{
										var gla = bsassetsRows.FirstOrDefault(wh => wh.GlAcctId == lvl7.AutoIncrementID);
										if (gla is not null)
										{
											balsheet[$"B{currentrow}"].Text = $"{lvl7.Acct3}+{lvl7.Acct4}+{lvl7.Acct5}+{lvl7.Acct6}+{lvl7.Acct7}";
											balsheet[$"C{currentrow}"].Text = lvl7.AcctName;
											balsheet[$"B{currentrow}:F{currentrow}"].CellStyle.Font.Size = 10;
											balsheet[$"D{currentrow}"].Value2 = gla.Amount;
											gla.IsUsed = true;
											currentrow++;
										}
									}
								}
							}
						}
					}
					balsheet[$"B{begin}"].Text = sheet.LineName;
					balsheet[$"B{begin}"].CellStyle.Font.Bold = true;
					balsheet[$"D{begin}"].CellStyle.Font.Bold = true;
					// A line with detail rows gets a collapsed outline group and a header SUM over
					// those rows. A line with none shows 0.
					if (currentrow > subgroupbegin)
					{

						balsheet[$"B{subgroupbegin}:F{currentrow - 1}"].Group(ExcelGroupBy.ByRows);
						balsheet[$"B{subgroupbegin}:F{currentrow - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
						balsheet[$"D{begin}"].Formula = $"=SUM(D{subgroupbegin}:D{currentrow - 1})";
					}
					else
					{
						balsheet[$"D{begin}"].Value2 = 0;
					}
				}
			}
			// asset_t_row first marks the Unassigned header row so its SUM can be written there.
			// It is moved to the total row further down.
			asset_t_row = currentrow;
			if(UseUnassignedAccounts)
			{
				balsheet[$"B{currentrow}"].Text = "Unassigned Assets";
				balsheet[$"B{currentrow}:D{currentrow}"].CellStyle.Font.Bold = true;
				currentrow++;
				unassignedbegin = currentrow;
				// Lists every asset query row that no configured line marked as used, in query
				// order.
				foreach (var gla in bsassetsRows)
				{

					if (!gla.IsUsed)
					{
						balsheet[$"B{currentrow}"].Text = $"{gla.Acct3}+{gla.Acct4}+{gla.Acct5}+{gla.Acct6}+{gla.Acct7}";
						balsheet[$"C{currentrow}"].Text = gla.Name;
						balsheet[$"D{currentrow}"].Value2 = gla.Amount;
						currentrow++;
					}
				}
				if (currentrow > unassignedbegin)
				{
					balsheet[$"B{unassignedbegin}:F{currentrow - 1}"].Group(ExcelGroupBy.ByRows);
					balsheet[$"B{unassignedbegin}:F{currentrow - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
					balsheet[$"D{asset_t_row}"].Formula = $"=SUM(D{unassignedbegin}:D{currentrow - 1})";
				}
			}
			balsheet[$"D{currentrow}"].Borders[ExcelBordersIndex.EdgeTop].LineStyle = ExcelLineStyle.Dotted;
			balsheet[$"C{currentrow}"].Text = "Asset Total: ";
			balsheet[$"C{currentrow}"].CellStyle.Font.Bold = true;
			// The range covers the group header rows and their detail rows, so every amount is
			// counted twice, hence the halving. Headers of 300 and 50 with details 100, 200 and 50
			// sum to 700, and the total shows 350.
			balsheet[$"D{currentrow}"].Formula = $"=SUM(D{balrowctr}:D{currentrow-1})/2";
			balsheet[$"D{currentrow}"].CellStyle.Font.Bold = true;
			asset_t_row = currentrow;
			currentrow++;
			// Liabilities follow straight after the asset total, with the same group, Unassigned
			// and halved-total layout.
			balsheet[$"A{currentrow}"].Text = "Liabilities";
			balsheet[$"A{currentrow}"].CellStyle.Font.Bold = true;
			currentrow++;
			balrowctr = currentrow;
			foreach (var sheet in sheetliabilityrows)
			{
				if (sheet.LineItems is not null)
				{
					var begin = currentrow;
					currentrow++;
					var subgroupbegin = currentrow;
					foreach (var accountid in sheet.LineItems)
					{
						var account = glAcctsData?.GetGlAcctsFromId(accountid.GlAcctId);
						if (!string.IsNullOrEmpty(account?.Acct7) && string.IsNullOrEmpty(account.Acct8))
						{
							var gla = bsLiabilityRows.FirstOrDefault(fd => fd.GlAcctId == accountid.GlAcctId);
							if (gla is not null)
							{
								balsheet[$"B{currentrow}"].Text = $"{gla.Acct3}+{gla.Acct4}+{gla.Acct5}+{gla.Acct6}+{gla.Acct7}";
								balsheet[$"C{currentrow}"].Text = gla.Name;
								balsheet[$"D{currentrow}"].Value2 = gla.Amount;
								balsheet[$"B{currentrow}:F{currentrow}"].CellStyle.Font.Size = 10;
								gla.IsUsed = true;
								currentrow++;
							}
						}
						else
						{
							List<Galteza.Data.Tables.GLAccts> glacctlist = new List<Galteza.Data.Tables.GLAccts>();
							if (account is not null)
							{
								glAcctsData?.GetLevelChildren(account, 7, ref glacctlist);
								foreach (var lvl7 in glacctlist)
								{
									if (lvl7 is not null)
									{
										var gla = bsLiabilityRows.FirstOrDefault(wh => wh.GlAcctId == lvl7.AutoIncrementID);
										if (gla is not null)
										{
											balsheet[$"B{currentrow}"].Text = $"{lvl7.Acct3}+{lvl7.Acct4}+{lvl7.Acct5}+{lvl7.Acct6}+{lvl7.Acct7}";
											balsheet[$"C{currentrow}"].Text = lvl7.AcctName;
											balsheet[$"B{currentrow}:F{currentrow}"].CellStyle.Font.Size = 10;
											balsheet[$"D{currentrow}"].Value2 = gla.Amount;
											gla.IsUsed = true;
											currentrow++;
										}
									}
								}
							}
						}
					}
					balsheet[$"B{begin}"].Text = sheet.LineName;
					balsheet[$"B{begin}"].CellStyle.Font.Bold = true;
					balsheet[$"D{begin}"].CellStyle.Font.Bold = true;
					if (currentrow > subgroupbegin)
					{
						balsheet[$"B{subgroupbegin}:F{currentrow - 1}"].Group(ExcelGroupBy.ByRows);
						balsheet[$"B{subgroupbegin}:F{currentrow - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
						balsheet[$"D{begin}"].Formula = $"=SUM(D{subgroupbegin}:D{currentrow - 1})";
					}
					else
					{
						balsheet[$"D{begin}"].Value2 = 0;
					}
				}
			}
			liab_t_row = currentrow;
			if (UseUnassignedAccounts)
			{
				balsheet[$"B{currentrow}"].Text = "Unassigned Liabilities";
				balsheet[$"B{currentrow}:D{currentrow}"].CellStyle.Font.Bold = true;
				currentrow++;
				unassignedbegin = currentrow;
				foreach (var gla in bsLiabilityRows)
				{

					if (!gla.IsUsed)
					{
						// Unassigned liabilities show the query row's DisplayAccount rather than
						// the joined segments used for unassigned assets.
						balsheet[$"B{currentrow}"].Text = gla.DisplayAccount;
						balsheet[$"C{currentrow}"].Text = gla.Name;
						balsheet[$"D{currentrow}"].Value2 = gla.Amount;
						currentrow++;
					}
				}
				if (currentrow > unassignedbegin)
				{
					balsheet[$"B{unassignedbegin}:F{currentrow - 1}"].Group(ExcelGroupBy.ByRows);
					balsheet[$"B{unassignedbegin}:F{currentrow - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
					balsheet[$"D{liab_t_row}"].Formula = $"=SUM(D{unassignedbegin}:D{currentrow - 1})";
				}
			}
			balsheet[$"D{currentrow}"].Borders[ExcelBordersIndex.EdgeTop].LineStyle = ExcelLineStyle.Dotted;
			balsheet[$"C{currentrow}"].Text = "Liabilities Total: ";
			balsheet[$"C{currentrow}"].CellStyle.Font.Bold = true;
			balsheet[$"D{currentrow}"].Formula = $"=SUM(D{balrowctr}:D{currentrow-1})/2";
			// liab_t_row now points at the total row that the Balance Sheet Difference formula
			// reads.
			balsheet[$"D{currentrow}"].CellStyle.Font.Bold = true;
			liab_t_row = currentrow;
			currentrow++;
			balsheet[$"A{currentrow}"].Text = "Equity/Fund Balance";
			balsheet[$"A{currentrow}"].CellStyle.Font.Bold = true;
			currentrow++;
			balrowctr = currentrow;
			// Equity and fund-balance lines repeat the same layout against the combined F and E
			// query rows.
			foreach (var sheet in sheetfundbalancerows)
			{
				if (sheet.LineItems is not null)
				{
					var begin = currentrow;
					currentrow++;
					var subgroupbegin = currentrow;
					foreach (var accountid in sheet.LineItems)
					{
						var account = glAcctsData?.GetGlAcctsFromId(accountid.GlAcctId);
						if (!string.IsNullOrEmpty(account?.Acct7) && string.IsNullOrEmpty(account.Acct8))
						{
							var gla = bsFundBalanceRows.FirstOrDefault(fd => fd.GlAcctId == accountid.GlAcctId);
							if (gla is not null)
							{
								balsheet[$"B{currentrow}"].Text = $"{gla.Acct3}+{gla.Acct4}+{gla.Acct5}+{gla.Acct6}+{gla.Acct7}";
								balsheet[$"C{currentrow}"].Text = gla.Name;
								balsheet[$"D{currentrow}"].Value2 = gla.Amount;
								balsheet[$"B{currentrow}:F{currentrow}"].CellStyle.Font.Size = 10;
								gla.IsUsed = true;
								currentrow++;
							}
						}
						else
						{
							List<Galteza.Data.Tables.GLAccts> glacctlist = new List<Galteza.Data.Tables.GLAccts>();
							if (account is not null)
							{
								glAcctsData?.GetLevelChildren(account, 7, ref glacctlist);
								foreach (var lvl7 in glacctlist)
								{
									if (lvl7 is not null)
									{
										var gla = bsFundBalanceRows.FirstOrDefault(wh => wh.GlAcctId == lvl7.AutoIncrementID);
										if (gla is not null)
										{
											balsheet[$"B{currentrow}"].Text = $"{lvl7.Acct3}+{lvl7.Acct4}+{lvl7.Acct5}+{lvl7.Acct6}+{lvl7.Acct7}";
											balsheet[$"C{currentrow}"].Text = lvl7.AcctName;
											balsheet[$"B{currentrow}:F{currentrow}"].CellStyle.Font.Size = 10;
											balsheet[$"D{currentrow}"].Value2 = gla.Amount;
											gla.IsUsed = true;
											currentrow++;
										}
									}
								}
							}
						}
					}
					balsheet[$"B{begin}"].Text = sheet.LineName;
					balsheet[$"B{begin}"].CellStyle.Font.Bold = true;
					balsheet[$"D{begin}"].CellStyle.Font.Bold = true;
					if (currentrow > subgroupbegin)
					{
						balsheet[$"B{subgroupbegin}:F{currentrow - 1}"].Group(ExcelGroupBy.ByRows);
						balsheet[$"B{subgroupbegin}:F{currentrow - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
						balsheet[$"D{begin}"].Formula = $"=SUM(D{subgroupbegin}:D{currentrow - 1})";
					}
					else
					{
						balsheet[$"D{begin}"].Value2 = 0;
					}
				}

			}
			fund_t_row = currentrow;
			if (UseUnassignedAccounts)
			{
				balsheet[$"B{currentrow}"].Text = "Unassigned Equity/Funds";
				balsheet[$"B{currentrow}:D{currentrow}"].CellStyle.Font.Bold = true;
				currentrow++;

				unassignedbegin = currentrow;
				foreach (var gla in bsFundBalanceRows)
				{

					if (!gla.IsUsed)
					{
						balsheet[$"B{currentrow}"].Text = gla.DisplayAccount;
						balsheet[$"C{currentrow}"].Text = gla.Name;
						balsheet[$"D{currentrow}"].Value2 = gla.Amount;
						currentrow++;
					}
				}
				if (currentrow > unassignedbegin)
				{
					balsheet[$"B{unassignedbegin}:F{currentrow - 1}"].Group(ExcelGroupBy.ByRows);
					balsheet[$"B{unassignedbegin}:F{currentrow - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
					balsheet[$"D{fund_t_row}"].Formula = $"=SUM(D{unassignedbegin}:D{currentrow - 1})";
				}
			}
			balsheet[$"D{currentrow}"].Borders[ExcelBordersIndex.EdgeTop].LineStyle = ExcelLineStyle.Dotted;
			balsheet[$"C{currentrow}"].Text = "Equity/Fund Balance Total: ";
			balsheet[$"C{currentrow}"].CellStyle.Font.Bold = true;
			balsheet[$"D{currentrow}"].Formula = $"=SUM(D{balrowctr}:D{currentrow-1})/2";
			balsheet[$"D{currentrow}"].CellStyle.Font.Bold = true;
			fund_t_row = currentrow;
			currentrow += 2;
			balsheet[$"C{currentrow}"].Text = "Balance Sheet Difference";
			// Adds the three section totals as signed amounts, so the cell reads zero when they
			// cancel out.
			balsheet[$"D{currentrow}"].Formula = $"=D{asset_t_row}+D{liab_t_row}+D{fund_t_row}";
			balsheet[$"C{currentrow}:D{currentrow}"].CellStyle.Font.Bold = true;
			balsheet[$"D4:D{balsheet.Rows.Length}"].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)";
			balsheet.UsedRange.AutofitColumns();
			//start of profit and loss
			currentrow = 4;
			var pandlrows = new WahooTable<PandLView>(WahooConnection)
			{
				UserId = StaticData.GaltezaUserId
			};
			pandlrows.Rows.SuppressChangeNotifications = true;
			// Actuals for this fund's R and X accounts, summed per seven-segment account, with
			// entries whose soe is CE left out. The join to GLaccts supplies each row's name, type
			// and id.
			var pandlQueryString = $"select glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5,glt.Acct6,glt.Acct7,max(gla.AcctName)as Name,Max(gla.AcctType)as Type,ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId,SUM([Qty]) as Qty, " +
				$"SUM(glt.Amount) as Amount from GLTrans as glt left join(select acct1,acct2,acct3,acct4,acct5,acct6,acct7, AcctName,Accttype,AutoIncrementID from GLaccts) as gla on glt.acct1=gla.acct1 and glt.acct2=gla.acct2 " +
				$"and glt.acct3=gla.acct3 and glt.acct4=gla.acct4 and glt.acct5=gla.acct5 and glt.acct6=gla.acct6 and glt.acct7=gla.acct7 where glt.EffDate Between'{fiscalYear:s}' and '{EndDate:s}' and glt.ACCT1='{EscapeSql(SelectedFinancial.Fund?.FundNumber)}'" +
				$"and gla.AcctType in ('X','R') and soe not in ('CE') group by glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5,glt.Acct6,glt.Acct7";
			await pandlrows.PrepareWahooQueryAndReadResults(pandlQueryString);
			net_amount = default(decimal);
			int level_used = 0;
			// LevelsUsed collects the header row of each group written, so the total line can add
			// those headers.
			List<int>? LevelsUsed = new List<int>();
			pandlsheet["A1"].Text = AppSettings.OrgName;
			pandlsheet["A1:D1"].Merge();
			cell = pandlsheet["A2"];
			cell.Text = $"Profit/Loss Report for Fund {SelectedFinancial.Fund?.FundNumber} for Fiscal Year {SelectedFinancial.FiscalYearInt}";
			pandlsheet["A2:D2"].Merge();
			pandlsheet["A3"].Text = "Revenue";
			pandlsheet["A3:D3"].Merge();
			pandlsheet["A1:D3"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
			pandlsheet["A1:D3"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
			pandlsheet["A1:D3"].CellStyle.Font.Bold = true;
			pandlsheet["A1:D3"].CellStyle.Font.Size = 12;
			// Accounts of the selected fund with Acct3 set and Acct4 empty, compared without case.
			// Each one can become a group, first in Revenue and then in Expenses.
			var levelone = glAcctsData?.AccountTable.Rows.Where(wh => !string.IsNullOrEmpty(wh.Acct3) && string.IsNullOrEmpty(wh.Acct4) && string.Equals(wh.Acct1, SelectedFinancial?.Fund?.FundNumber, StringComparison.OrdinalIgnoreCase)).ToList();
			level_used = currentrow;
			if (levelone is not null)
			{
				foreach (var curracct in levelone)
				{
					// Header row at begining, detail rows below it. Groups with no rows of the
					// wanted type take no rows and are not recorded.
					var begining = currentrow;
					var lvl3data = pandlrows.Rows.Where(wh => wh.Type?.ToUpper() == "R" && string.Equals(wh.Acct1, curracct.Acct1, StringComparison.OrdinalIgnoreCase)
					 && string.Equals(wh.Acct2, curracct.Acct2, StringComparison.OrdinalIgnoreCase) && string.Equals(wh.Acct3, curracct.Acct3, StringComparison.OrdinalIgnoreCase)).ToList();
					if (lvl3data is not null && lvl3data.Count > 0)
					{
						currentrow++;
						foreach (var lvl3 in lvl3data)
						{
							pandlsheet[$"B{currentrow}"].Text = $"{lvl3.Acct4}-{lvl3.Acct5}-{lvl3.Acct6}-{lvl3.Acct7}";
							pandlsheet[$"C{currentrow}"].Text = lvl3.Name;
							pandlsheet[$"D{currentrow}"].Value2 = lvl3.Amount;
							net_amount += lvl3.Amount ?? 0;
							currentrow++;
						}
						LevelsUsed.Add(begining);
						pandlsheet[$"B{begining}"].Text = curracct.Acct3;
						pandlsheet[$"B{begining}:D{begining}"].CellStyle.Font.Bold = true;
						pandlsheet[$"C{begining}"].Text = curracct.AcctName;
						pandlsheet[$"D{begining}"].Formula = $"=Sum(D{begining + 1}:D{currentrow - 1})";
						pandlsheet[$"B{begining + 1}:B{currentrow - 1}"].Group(ExcelGroupBy.ByRows);
						pandlsheet[$"B{begining + 1}:B{currentrow - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
					}
				}
			}
			currentrow++;
			// Wraps the whole revenue block in one collapsed outline group, above the per-group
			// ones.
			pandlsheet[$"B{level_used}:B{currentrow - 1}"].Group(ExcelGroupBy.ByRows);
			pandlsheet[$"B{level_used}:B{currentrow - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
			string added = string.Empty;
			// Joins the recorded header cells with plus signs; headers on rows 4, 9 and 15 give
			// D4+D9+D15. With no groups the text stays empty.
			for (int i = 0; i < LevelsUsed.Count; i++)
			{
				if (LevelsUsed.Count == i + 1)
				{
					added += $"D{LevelsUsed[i]}";
				}
				else
				{
					added += $"D{LevelsUsed[i]}+";
				}
			}
			currentrow++;
			var rev_t = currentrow;
			pandlsheet[$"B{currentrow}"].Text = "Total Revenue";
			pandlsheet[$"D{currentrow}"].Formula = added;
			pandlsheet[$"B{currentrow}:D{currentrow}"].CellStyle.Font.Bold = true;
			pandlsheet[$"B{currentrow}:D{currentrow}"].CellStyle.Font.Size = 12;
			currentrow++;
			LevelsUsed.Clear();
			added = string.Empty;
			currentrow++;
			pandlsheet[$"A{currentrow}"].Text = "Expenses";
			pandlsheet[$"A{currentrow}:D{currentrow}"].Merge();
			pandlsheet[$"A{currentrow}:D{currentrow}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
			pandlsheet[$"A{currentrow}:D{currentrow}"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
			pandlsheet[$"A{currentrow}:D{currentrow}"].CellStyle.Font.Bold = true;
			pandlsheet[$"A{currentrow}:D{currentrow}"].CellStyle.Font.Size = 12;
			currentrow++;
			level_used = currentrow;
			if (levelone is not null)
			{
				foreach (var curracct in levelone)
				{
					var begining = currentrow;
					// Expense groups use type X, matched without case, and otherwise follow the
					// revenue layout.
					var lvl3data = pandlrows.Rows.Where(wh => string.Equals(wh.Type, "X", StringComparison.OrdinalIgnoreCase) && string.Equals(wh.Acct1, curracct.Acct1, StringComparison.OrdinalIgnoreCase) &&
					string.Equals(wh.Acct2, curracct.Acct2, StringComparison.OrdinalIgnoreCase) && string.Equals(wh.Acct3, curracct.Acct3, StringComparison.OrdinalIgnoreCase)).ToList();
					if (lvl3data is not null && lvl3data.Count > 0)
					{
						currentrow++;
						decimal lvl3qty = default(decimal);
						foreach (var lvl3 in lvl3data)
						{
							pandlsheet[$"B{currentrow}"].Text = $"{lvl3.Acct4}-{lvl3.Acct5}-{lvl3.Acct6}-{lvl3.Acct7}";
							pandlsheet[$"C{currentrow}"].Text = lvl3.Name;
							pandlsheet[$"D{currentrow}"].Value2 = lvl3.Amount;
							net_amount += lvl3.Amount ?? 0;
							currentrow++;
							// lvl3qty totals the labor amounts of the distribution rows whose
							// seven segments equal this row's, compared without case. That total
							// feeds the group's Fringe line.
							lvl3qty += budgetrows.Rows.Where(fd => string.Equals(fd.Acct1, lvl3.Acct1, StringComparison.OrdinalIgnoreCase) &&
							string.Equals(fd.Acct2, lvl3.Acct2, StringComparison.OrdinalIgnoreCase) && string.Equals(fd.Acct3, lvl3.Acct3, StringComparison.OrdinalIgnoreCase)
							&& string.Equals(fd.Acct4, lvl3.Acct4, StringComparison.OrdinalIgnoreCase) && string.Equals(fd.Acct5, lvl3.Acct5, StringComparison.OrdinalIgnoreCase)
							&& string.Equals(fd.Acct6, lvl3.Acct6, StringComparison.OrdinalIgnoreCase) && string.Equals(fd.Acct7, lvl3.Acct7, StringComparison.OrdinalIgnoreCase)
							).Sum(ds => ds.LaborAmount) ?? 0;
						}
	                    // The Fringe line writes the labor total and rate into the formula as
	                    // literals, so 4000 and 0.25 give =4000*0.25. It does not follow the rate
	                    // cell on Budget Details.
	                    if (IncludeFringRate)
	                    {
							pandlsheet[$"B{currentrow}"].Text = "No Account ";
							pandlsheet[$"C{currentrow}"].Text = "Fringe";
							pandlsheet[$"D{currentrow}"].Formula = $"={lvl3qty}*{FringeRate}";
							currentrow++;
						}
						LevelsUsed.Add(begining);
						pandlsheet[$"B{begining}"].Text = curracct.Acct3;
						pandlsheet[$"B{begining}:D{begining}"].CellStyle.Font.Bold = true;
						pandlsheet[$"C{begining}"].Text = curracct.AcctName;
						pandlsheet[$"D{begining}"].Formula = $"=Sum(D{begining + 1}:D{currentrow - 1})";
						pandlsheet[$"B{begining + 1}:B{currentrow - 1}"].Group(ExcelGroupBy.ByRows);
						pandlsheet[$"B{begining + 1}:B{currentrow - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
					}
				}
			}
			currentrow++;
			pandlsheet[$"B{level_used}:B{currentrow - 1}"].Group(ExcelGroupBy.ByRows);
			pandlsheet[$"B{level_used}:B{currentrow - 1}"].CollapseGroup(ExcelGroupBy.ByRows);
			for (int i = 0; i < LevelsUsed.Count; i++)
			{
				if (LevelsUsed.Count == i + 1)
				{
					added += $"D{LevelsUsed[i]}";
				}
				else
				{
					added += $"D{LevelsUsed[i]}+";
				}
			}
			currentrow++;
			var exp_t = currentrow;
			pandlsheet[$"B{currentrow}"].Text = "Total Expenses";
			pandlsheet[$"D{currentrow}"].Formula = added;
			pandlsheet[$"B{currentrow}:D{currentrow}"].CellStyle.Font.Bold = true;
			pandlsheet[$"B{currentrow}:D{currentrow}"].CellStyle.Font.Size = 12;
			currentrow++;
			pandlsheet[$"B{currentrow}"].Text = "Loss (Profit)";
			// Adds the two totals rather than subtracting them, so the sign of the stored amounts
			// decides whether a loss or a profit shows.
			pandlsheet[$"D{currentrow}"].Formula = $"=D{rev_t}+D{exp_t}";
			pandlsheet[$"B{currentrow}:D{currentrow}"].CellStyle.Font.Bold = true;
			pandlsheet[$"B{currentrow}:D{currentrow}"].CellStyle.Font.Size = 12;
			pandlsheet[$"D4:D{pandlsheet.Rows.Length}"].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)";
			pandlsheet.UsedRange.AutofitColumns();
			myWorkBook.Protect(true, false);
			HideBusy();


			//End of profit and loss
			budgetsheet = null;
			balsheet = null;
			pandlsheet = null;
			budgetrows = null;
			balancesheetbalances = null;
			pandlrows = null;
		}
		catch (Exception ex)
		{
			HideBusy();
			_logger?.LogError(ex, " There was an issue with creating the financial statements.");
			WpfMessageBox.Show(WpfWindow,
				$" Problem with creating the financial statements. {Environment.NewLine} Please try again.",
				"Error",
				MessageBoxButton.OK,
				MessageBoxImage.Error,
				exception: ex);
		}
	}
	/// <summary>
	/// Collects six values from the row at a stride of twelve, from T{month} up to T{month+60};
	/// month 3 gives T3, T15, T27, T39, T51 and T63. Null values are read as 0. Callers use
	/// positions 0 to 4 for the five detail categories and position 5 for the line itself, each as
	/// a percentage. A month outside 1 to 12 returns an empty list, and a caller indexing into it
	/// would throw.
	/// </summary>
	public static List<decimal> MonthlyTrends(FdBudget row, int month)
	{
        List<decimal> trends = new List<decimal>();
        switch (month)
        {
			case 1:
				trends.Add(row.T1 ?? 0);
				trends.Add(row.T13 ?? 0);
                trends.Add(row.T25 ?? 0);
                trends.Add(row.T37 ?? 0);
				trends.Add(row.T49 ?? 0);
                trends.Add(row.T61 ?? 0);
                break;
			case 2:
				trends.Add(row.T2 ?? 0);
                trends.Add(row.T14 ?? 0);
                trends.Add(row.T26 ?? 0);
                trends.Add(row.T38 ?? 0);
                trends.Add(row.T50 ?? 0);
                trends.Add(row.T62 ?? 0);
                break;
			case 3:
				trends.Add(row.T3 ?? 0);
                trends.Add(row.T15 ?? 0);
                trends.Add(row.T27 ?? 0);
                trends.Add(row.T39 ?? 0);
                trends.Add(row.T51 ?? 0);
                trends.Add(row.T63 ?? 0);
                break;
			case 4:
				trends.Add(row.T4 ?? 0);
                trends.Add(row.T16 ?? 0);
                trends.Add(row.T28 ?? 0);
                trends.Add(row.T40 ?? 0);
                trends.Add(row.T52 ?? 0);
                trends.Add(row.T64 ?? 0);
                break;
			case 5:
				trends.Add(row.T5 ?? 0);
                trends.Add(row.T17 ?? 0);
                trends.Add(row.T29 ?? 0);
                trends.Add(row.T41 ?? 0);
                trends.Add(row.T53 ?? 0);
                trends.Add(row.T65 ?? 0);
                break;
			case 6:
				trends.Add(row.T6 ?? 0);
                trends.Add(row.T18 ?? 0);
                trends.Add(row.T30 ?? 0);
                trends.Add(row.T42 ?? 0);
                trends.Add(row.T54 ?? 0);
                trends.Add(row.T66 ?? 0);
                break;
			case 7:
                trends.Add(row.T7 ?? 0);
                trends.Add(row.T19 ?? 0);
                trends.Add(row.T31 ?? 0);
                trends.Add(row.T43 ?? 0);
                trends.Add(row.T55 ?? 0);
                trends.Add(row.T67 ?? 0);
                break;
			case 8:
				trends.Add(row.T8 ?? 0);
                trends.Add(row.T20 ?? 0);
                trends.Add(row.T32 ?? 0);
                trends.Add(row.T44 ?? 0);
                trends.Add(row.T56 ?? 0);
                trends.Add(row.T68 ?? 0);
                break;
			case 9:
                trends.Add(row.T9 ?? 0);
                trends.Add(row.T21 ?? 0);
                trends.Add(row.T33 ?? 0);
                trends.Add(row.T45 ?? 0);
                trends.Add(row.T57 ?? 0);
                trends.Add(row.T69 ?? 0);
                break;
			case 10:
                trends.Add(row.T10 ?? 0);
                trends.Add(row.T22 ?? 0);
                trends.Add(row.T34 ?? 0);
                trends.Add(row.T46 ?? 0);
                trends.Add(row.T58 ?? 0);
                trends.Add(row.T70 ?? 0);
                break;
			case 11:
				trends.Add(row.T11 ?? 0);
                trends.Add(row.T23 ?? 0);
                trends.Add(row.T35 ?? 0);
                trends.Add(row.T47 ?? 0);
                trends.Add(row.T59 ?? 0);
                trends.Add(row.T71 ?? 0);
                break;
			case 12:
				trends.Add(row.T12 ?? 0);
                trends.Add(row.T24 ?? 0);
                trends.Add(row.T36 ?? 0);
                trends.Add(row.T48 ?? 0);
                trends.Add(row.T60 ?? 0);
                trends.Add(row.T72 ?? 0);
                break;
		}
		return trends; 
	}

	/// <summary>
	/// Fills sheets M1 to M12, one per fiscal month in order, with the same revenue and expense
	/// rows as Budget Details. Each line's budget is the yearly budget cell scaled by that line's
	/// month percentage. Actuals come from the keyed distribution rows of the matching calendar
	/// month, and totals and variances repeat the Budget Details formulas. Returns without writing
	/// when the workbook is null.
	/// </summary>
	void CreateMonthSpreadsheet(WahooTable<GltDistributionsListView> gltview, SynchronizedObservableCollection<FdBudget>? budgetrows,SynchronizedObservableCollection<FdBudget>? adjrows, IWorkbook myWorkBook)
	{	
		if(myWorkBook is null)
		{
			return;
		}
		var rowctr = 0;
		// Zero-based index of the fiscal year's first month, falling back to the system start
		// month when no financial is selected. For a July start the index is 6, so M1 shows month
		// 7 and M6 month 12. The index then wraps to 0, so M7 shows month 1.
		var fyearmonth = (SelectedFinancial?.FiscalYear.Month??StaticData.SysFiscalYearStartMonthNumber)-1;
		var sequentialList = new List<int>() { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
		//start at fyear month and add a month for each month
		for (int i =1; i <13; i++)
		{
			var currentmonth = sequentialList[fyearmonth];
			fyearmonth++;
			rowctr++;
			if(fyearmonth>11)
			{
				fyearmonth = 0;
			}
			// Filters by calendar month number only, so the sheet sees every keyed row from that
			// month within the queried date range.
			var selectedmonth = gltview?.Rows.Where(wh => wh.Month == currentmonth);
            var sheet = myWorkBook.Worksheets[$"M{i}"];
			sheet.Clear();
			sheet.EnableSheetCalculations();
			sheet["C3"].Text = "Budget";
			sheet["C3:E3"].Merge();
			sheet["C4"].Text = "Budget";
			sheet["D4"].Text = "Adjustments";
			sheet["E4"].Text = "Actual";
			sheet["F3"].Text = "Variance";
			sheet["F3:G3"].Merge();
			sheet["F4"].Text = "Dollar";
			sheet["G4"].Text = "Percent";
			sheet["A4"].Text = "Revenue";
			sheet["A4"].CellStyle.Font.Bold = true;
			sheet["C3:G4"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
			sheet["C3:G4"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
			sheet["B3:G4"].CellStyle.Font.Bold = true;
			sheet["C4:G4"].CellStyle.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Medium;
			sheet["A1"].Text = AppSettings.OrgName;
			sheet["A1"].CellStyle.Font.Bold = true;
			sheet["A1:G1"].Merge();
			IRange cell = sheet["A2"];
			cell.Text = $"Budget Detail for {SelectedFinancial?.Fund?.FundNumber} for Month {i} for Fiscal Year {SelectedFinancial?.FiscalYearInt}";
			sheet["A2"].CellStyle.Font.Bold = true;
			sheet["A2:G2"].Merge();
			sheet["A1:G3"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenterAcrossSelection;
			sheet["A1:G3"].CellStyle.VerticalAlignment = ExcelVAlign.VAlignCenter;
			// Data rows start on row 5, as on Budget Details, so every line lands on the same row
			// number as its yearly counterpart.
			var rowcounter = 5;
			var revtot = rowcounter;
			if (budgetrows is not null)
			{
				foreach (var row in budgetrows)
				{
					if (!row.IsExpense && row.Account is not null)
					{
						var compstring = $"{row.GlAcctId}{row.Account?.AcctLevel}{row.DisplayType}";
						var amount = selectedmonth?.Where(wh => string.Equals(wh.LevelKey, compstring, StringComparison.CurrentCulture)).Sum(sm => sm.Amount);
						// The adjustment total covers the whole period up to EndDate, not just
						// this month; the formula below scales it by the month percentage.
						var adjlines = adjrows?.Where(wh => !wh.IsExpense && wh.GlAcctId == row.GlAcctId &&
						wh.EffDate <= EndDate).Sum(am => am.BudgetAmt);
						var displayaccount = GetAccountDisplay(row.Account);
						sheet[$"A{rowcounter}"].Text = displayaccount;
						sheet[$"B{rowcounter}"].Text = row.Name;						
						// Passes the sheet position i, not the calendar month, so trend values
						// follow fiscal order.
						var trends = MonthlyTrends(row, i);
						// Scales the yearly budget on Budget Details at the same row by the month
						// percentage. A percentage of 8.5 against 12000 evaluates to 1020.
						sheet[$"C{rowcounter}"].Formula = $"=({trends[5]} *'Budget Details'!C{rowcounter})/100";
						if (adjlines != 0)
						{
							sheet[$"D{rowcounter}"].Formula = $"=({trends[5]}*{adjlines})/100";
						}
						if (amount is not null)
						{
							sheet[$"E{rowcounter}"].Value2 = amount;
						}
						sheet[$"F{rowcounter}"].Formula = $"=E{rowcounter}-(C{rowcounter}+D{rowcounter})";
						sheet[$"G{rowcounter}"].Formula = $"=IF(C{rowcounter}+D{rowcounter}=0,,(E{rowcounter}/(C{rowcounter}+D{rowcounter}))-1)";
						sheet[$"G{rowcounter}"].NumberFormat = "0.00%";
						// Each category gets a trend cell holding its percentage divided by 100,
						// plus a formula multiplying that cell by the line's category budget. For
						// labor, 10 and 5000 put 0.1 in K and 500 in I. The category headers in
						// rows 1 and 2 are rewritten on every line.
						if (SelectedFinancial?.DetailMode == true)
						{
							sheet["I1"].Text = "Labor";
							sheet["I1:K1"].Merge();
							sheet["I2"].Text = "Budget";
							sheet["J2"].Text = "Actual";
							sheet["K2"].Text = "Trend";
							//labor actual=budget trend*budget amount
							sheet[$"K{rowcounter}"].Value2 = trends[0] / 100;
							sheet[$"I{rowcounter}"].Formula = $"=(K{rowcounter}*{row.LaborAmt.GetValueOrDefault()})";
							sheet["F1"].Text = "Equipment";
							sheet["F1:H1"].Merge();
							sheet["F2"].Text = "Budget";
							sheet["G2"].Text = "Actual";
							sheet["H2"].Text = "Trend";
							//equipment actual=budget trend*budget amount
							sheet[$"H{rowcounter}"].Value2 = trends[1] / 100;
							sheet[$"F{rowcounter}"].Formula = $"=(H{rowcounter}*{row.EquipAmt.GetValueOrDefault()})";
							sheet["L1"].Text = "Material";
							sheet["L1:N1"].Merge();
							sheet["L2"].Text = "Budget";
							sheet["M2"].Text = "Actual";
							sheet["N2"].Text = "Trend";
							//material actual=budget trend*budget amount
							sheet[$"N{rowcounter}"].Value2 = trends[2] / 100;
							sheet[$"L{rowcounter}"].Formula = $"=(N{rowcounter}*{row.MatAmt.GetValueOrDefault()})";
							sheet["O1"].Text = "Voucher";
							sheet["O1:Q1"].Merge();
							sheet["O2"].Text = "Budget";
							sheet["P2"].Text = "Actual";
							sheet["Q2"].Text = "Trend";
							//voucher actual=budget trend*budget amount
							sheet[$"Q{rowcounter}"].Value2 = trends[3] / 100;
							sheet[$"O{rowcounter}"].Formula = $"=(Q{rowcounter}*{row.VchAmt.GetValueOrDefault()})";
							sheet["R1"].Text = "Miscellaneous";
							sheet["R1:T1"].Merge();
							sheet["R2"].Text = "Budget";
							sheet["S2"].Text = "Actual";
							sheet["T2"].Text = "Trend";
							//miscellaneous actual=budget trend*budget amount
							sheet[$"T{rowcounter}"].Value2 = trends[4] / 100;
							sheet[$"R{rowcounter}"].Formula = $"=(T{rowcounter}*{row.MiscAmt.GetValueOrDefault()})";
						}
						rowcounter++;
					}
				}
			}
			// Same blank-row-then-total layout as on Budget Details, so the Expense label and the
			// expense lines keep matching row numbers.
			rowcounter++;
			sheet[$"B{rowcounter}"].Text = "Revenue Total: ";
			sheet[$"C{rowcounter}"].Formula = "=SUM(C" + revtot + ":C" + (rowcounter - 1) + ")";
			sheet[$"D{rowcounter}"].Formula = "=SUM(D" + revtot + ":D" + (rowcounter - 1) + ")";
			sheet[$"E{rowcounter}"].Formula = "=SUM(E" + revtot + ":E" + (rowcounter - 1) + ")";
			sheet[$"F{rowcounter}"].Formula = $"=E{rowcounter}-(C{rowcounter}+D{rowcounter})";
			sheet[$"G{rowcounter}"].Formula = $"=IF(C{rowcounter}+D{rowcounter}=0,,(E{rowcounter}/(C{rowcounter}+D{rowcounter}))-1)";
			sheet[$"G{rowcounter}"].NumberFormat = "0.00%";
			sheet[$"B{rowcounter}:G{rowcounter}"].CellStyle.Font.Bold = true;
			sheet[$"C5:F{sheet.Rows.Length}"].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)";
			rowcounter++;
			sheet[$"A{rowcounter}"].Text = "Expense";
			sheet[$"A{rowcounter}"].CellStyle.Font.Bold = true;
			//add Fringe amount & rate displayed before the expense rows are added.
			//this is for fringe for expenses only not revenue
			if (IncludeFringRate)
			{
				sheet[$"I{rowcounter}"].Text = "Fringe Amount";
				sheet[$"I{rowcounter}"].CellStyle.Font.Bold = true;
				sheet[$"J{rowcounter}"].Text = "Fringe Rate:";
				sheet[$"J{rowcounter}"].CellStyle.Font.Bold = true;
				sheet[$"K{rowcounter}"].Value2 = FringeRate;
				sheet[$"K{rowcounter}"].CellStyle.Font.Bold = true;
			}
			// As on Budget Details, fringe formulas point at the rate cell on this sheet's Expense
			// label row, while the labor total is a literal for this month.
			var fringerowctr = rowcounter;
			rowcounter++;
			var expenseStartRow = rowcounter;
			if (budgetrows is not null)
			{
				foreach (var row in budgetrows)
				{
					if (row.IsExpense && row.Account is not null)
					{
						var compstring = $"{row.GlAcctId}{row.Account?.AcctLevel}{row.DisplayType}";
						var amount = selectedmonth?.Where(wh => string.Equals(wh.LevelKey, compstring, StringComparison.CurrentCulture)).Sum(sm => sm.Amount);
						var laboramt = selectedmonth?.Where(wh => string.Equals(wh.LevelKey, compstring, StringComparison.CurrentCulture)).Sum(sm => sm.LaborAmount);
						var adjlines = adjrows?.Where(wh => wh.IsExpense && wh.GlAcctId == row.GlAcctId &&
						wh.EffDate <= EndDate).Sum(am => am.BudgetAmt);
						var displayaccount = GetAccountDisplay(row.Account);
						sheet[$"A{rowcounter}"].Text = displayaccount;
						sheet[$"B{rowcounter}"].Text = row.Name;						
						var trends = MonthlyTrends(row, i);
						sheet[$"C{rowcounter}"].Formula = $"=({trends[5]} *'Budget Details'!C{rowcounter})/100";
						if (adjlines != 0)
						{
							sheet[$"D{rowcounter}"].Formula = $"=({trends[5]}*{adjlines})/100";
						}
						if (amount is not null)
						{
							if (IncludeFringRate)
							{
								sheet[$"I{rowcounter}"].Formula = $"=$K${fringerowctr}*({laboramt})";
								sheet[$"E{rowcounter}"].Formula = $"=$I${rowcounter}+{amount}";
							}
							else
							{
								sheet[$"E{rowcounter}"].Value2 = amount;
							}
						}
						sheet[$"F{rowcounter}"].Formula = $"=E{rowcounter}-(C{rowcounter}+D{rowcounter})";
						sheet[$"G{rowcounter}"].Formula = $"=IF(C{rowcounter}+D{rowcounter}=0,,(E{rowcounter}/(C{rowcounter}+D{rowcounter}))-1)";
						sheet[$"G{rowcounter}"].NumberFormat = "0.00%";
						if (SelectedFinancial?.DetailMode == true)
						{
							sheet["I1"].Text = "Labor";
							sheet["I1:K1"].Merge();
							sheet["I2"].Text = "Budget";
							sheet["J2"].Text = "Actual";
							sheet["K2"].Text = "Trend";
							//labor actual=budget trend*budget amount
							sheet[$"K{rowcounter}"].Value2 = trends[0] / 100;
							sheet[$"I{rowcounter}"].Formula = $"=(K{rowcounter}*{row.LaborAmt.GetValueOrDefault()})";
							sheet["F1"].Text = "Equipment";
							sheet["F1:H1"].Merge();
							sheet["F2"].Text = "Budget";
							sheet["G2"].Text = "Actual";
							sheet["H2"].Text = "Trend";
							//equipment actual=budget trend*budget amount
							sheet[$"H{rowcounter}"].Value2 = trends[1] / 100;
							sheet[$"F{rowcounter}"].Formula = $"=(H{rowcounter}*{row.EquipAmt.GetValueOrDefault()})";
							sheet["L1"].Text = "Material";
							sheet["L1:N1"].Merge();
							sheet["L2"].Text = "Budget";
							sheet["M2"].Text = "Actual";
							sheet["N2"].Text = "Trend";
							//material actual=budget trend*budget amount
							sheet[$"N{rowcounter}"].Value2 = trends[2] / 100;
							sheet[$"L{rowcounter}"].Formula = $"=(N{rowcounter}*{row.MatAmt.GetValueOrDefault()})";
							sheet["O1"].Text = "Voucher";
							sheet["O1:Q1"].Merge();
							sheet["O2"].Text = "Budget";
							sheet["P2"].Text = "Actual";
							sheet["Q2"].Text = "Trend";
							//voucher actual=budget trend*budget amount
							sheet[$"Q{rowcounter}"].Value2 = trends[3] / 100;
							sheet[$"O{rowcounter}"].Formula = $"=(Q{rowcounter}*{row.VchAmt.GetValueOrDefault()})";
							sheet["R1"].Text = "Miscellaneous";
							sheet["R1:T1"].Merge();
							sheet["R2"].Text = "Budget";
							sheet["S2"].Text = "Actual";
							sheet["T2"].Text = "Trend";
							//miscellaneous actual=budget trend*budget amount
							sheet[$"T{rowcounter}"].Value2 = trends[4] / 100;
							sheet[$"R{rowcounter}"].Formula = $"=(T{rowcounter}*{row.MiscAmt.GetValueOrDefault()})";
						}
						rowcounter++;
					}
					
				}
			}
			// No blank row comes before the expense total here, so it sits directly under the last
			// expense line.
			sheet[$"B{rowcounter.ToString()}"].Text = "Expense Total: ";
			sheet[$"C{rowcounter.ToString()}"].Formula = "=SUM(C" + expenseStartRow + ":C" + (rowcounter - 1) + ")";
			sheet[$"D{rowcounter.ToString()}"].Formula = "=SUM(D" + expenseStartRow + ":D" + (rowcounter - 1) + ")";
			sheet[$"E{rowcounter.ToString()}"].Formula = "=SUM(E" + expenseStartRow + ":E" + (rowcounter - 1) + ")";
			sheet[$"F{rowcounter}"].Formula = $"=E{rowcounter}-(C{rowcounter}+D{rowcounter})";
			sheet[$"G{rowcounter}"].Formula = $"=IF(C{rowcounter}+D{rowcounter}=0,,(E{rowcounter}/(C{rowcounter}+D{rowcounter}))-1)";
			sheet[$"G{rowcounter}"].NumberFormat = "0.00%";
			sheet[$"B{rowcounter}:G{rowcounter}"].CellStyle.Font.Bold = true;
			sheet[$"C{expenseStartRow}:F{sheet.Rows.Length}"].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)";
			sheet[$"I{expenseStartRow}:I{sheet.Rows.Length}"].NumberFormat = "_(* #,##0.00_);_(* (#,##0.00);_(* \"-\"??_);_(@_)";
			sheet[$"E4:E{sheet.Rows.Length}"].Borders[ExcelBordersIndex.EdgeRight].LineStyle = ExcelLineStyle.Medium;
			sheet.UsedRange.AutofitColumns();
		}
	}
	/// <summary>
	/// Builds the account label from its segments joined by plus signs, stopping at the first empty
	/// one. Acct1 and Acct2 appear only when Acct3 is empty; from Acct3 on they are dropped. So 10
	/// alone gives 10, 10 and 20 give 10+20, and 10, 20, 300 and 40 give 300+40. A null account
	/// gives an empty string.
	/// </summary>
	static string GetAccountDisplay(GLAccts? account)
	{
		if (account is null)
		{
			return string.Empty;
		}
		string displayed_account = account.Acct1;
		//account level 2
		if (string.IsNullOrEmpty(account.Acct2))
		{
			return displayed_account;
		}
		displayed_account = account.Acct1 + "+" + account.Acct2;
		//account level 3
		if (string.IsNullOrEmpty(account.Acct3))
		{
			return displayed_account;
		}
		displayed_account = account.Acct3;
		//account level 4
		if (string.IsNullOrEmpty(account.Acct4))
		{
			return displayed_account;
		}
		displayed_account = displayed_account + "+" + account.Acct4;
		//account level 5
		if (string.IsNullOrEmpty(account.Acct5))
		{
			return displayed_account;
		}
		displayed_account = displayed_account + "+" + account.Acct5;
		//account level 6
		if (string.IsNullOrEmpty(account.Acct6))
		{
			return displayed_account;
		}
		displayed_account = displayed_account + "+" + account.Acct6;
		//account level 7
		if (string.IsNullOrEmpty(account.Acct7))
		{
			return displayed_account;
		}
		displayed_account = displayed_account + "+" + account.Acct7;
		//account level 8
		if (string.IsNullOrEmpty(account.Acct8))
		{
			return displayed_account;
		}
		displayed_account = displayed_account + "+" + account.Acct8;
		return displayed_account;
	}
	/// <summary>
	/// Saves the workbook currently open in the window's spreadsheet control to a file the user
	/// picks. A cancelled dialog, or no selected financial, ends quietly.
	/// </summary>
	[RelayCommand]
	private async Task SaveExcelAsync()
	{
		try
		{
			var filename = GetSaveFileName(SelectedFinancial);
			if (string.IsNullOrEmpty(filename))
			{
				return;
			}
			(WpfWindow as FinancialStatementWindow)?.spreadsheet.SaveAs(filename);
			await ShowSaveConfirmationAsync(WpfWindow,"Saved Successfully.", "Saved Successfully", MenuId.FinancialStatements);
		}
		catch (IOException)
		{
			// An IOException is reported as the file being open elsewhere. Any other failure gets
			// a generic message that carries the exception.
			WpfMessageBox.Show(WpfWindow, $"A workbook with the same name is currently being used. {Environment.NewLine}" +
				$"Close the workbook before saving or use a different name."
				,
				"Unable to Save",
				MessageBoxButton.OK,
				MessageBoxImage.Error);
		}
		catch (Exception ex)
		{
			WpfMessageBox.Show(WpfWindow,$"There was an error with saving the workbook.",
				"Unable to Save",
				MessageBoxButton.OK,
				MessageBoxImage.Error,
				exception: ex);
		}

	}
	/// <summary>
	/// Returns an empty string when nothing is selected or the dialog is cancelled. The suggested
	/// name is the fiscal start year, the fund number and Financials.xlsx. ClientGuid gives this
	/// dialog its own remembered folder state.
	/// </summary>
	public static string GetSaveFileName(Financials selectedFinancial)
	{
		if (selectedFinancial is null)
		{
			return string.Empty;
		}
		var dialog = new Microsoft.Win32.SaveFileDialog
		{
			Title = "Please choose the folder and filename to save the worksheet to.",
			Filter = "Excel|*.xlsx|All Files|*.*",
			FileName = $"{selectedFinancial.FiscalYear.Year} {selectedFinancial.Fund?.FundNumber} Financials.xlsx",
			ClientGuid = FileDialogGuids.FinancialStatements
		};
		return dialog.ShowDialog() == true ? dialog.FileName : string.Empty;
	}
	/// <summary>
	/// Builds a per-account balance query for the selected fund. Transactions are grouped by the
	/// first acctlvlsused segments and joined to GLaccts for name, type and id; at depths 1 to 6
	/// the join takes only accounts whose next segment is null. Only types L, E, A and F are kept.
	/// A depth of zero or outside 1 to 7 returns an empty string. Dates are written as yyyyMMdd, so
	/// each bound keeps only its day.
	/// </summary>
	private string GetQueryStringForBalanceSheet(int acctlvlsused, DateTime begingdate, DateTime enddate)
	{
		string query = string.Empty;
		if (acctlvlsused == 0)
		{
			return query;
		}
		var fundNumber = EscapeSql(SelectedFinancial?.Fund?.FundNumber);
		switch (acctlvlsused)
		{
			case 1:
				query = $"select glt.Acct1,max(gla.AcctName)as Name,Max(gla.AcctType)as Type,ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId, SUM(glt.Amount) as Amount from GLTrans as glt " +
				$"left join(select acct1,AcctName,Accttype,AutoIncrementID from GLaccts where acct2 is null) as gla on glt.acct1=gla.acct1 " +
				$"where glt.EffDate>='{begingdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and glt.EffDate<='{enddate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and gla.AcctType in ('L','E','A','F') and glt.ACCT1='{fundNumber}'" +
				$"group by glt.Acct1";
				break;
			case 2:
				query = $"select glt.Acct1,glt.Acct2,max(gla.AcctName)as Name,Max(gla.AcctType)as Type, ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId, SUM(glt.Amount) as Amount from GLTrans as glt " +
				$"left join(select acct1,acct2,AcctName,Accttype,AutoIncrementID from GLaccts where acct3 is null) as gla on glt.acct1=gla.acct1 and glt.acct2=gla.acct2 " +
				$"where glt.EffDate>='{begingdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and glt.EffDate<='{enddate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and gla.AcctType in ('L','E','A','F') and glt.ACCT1='{fundNumber}'" +
				$"group by glt.Acct1,glt.Acct2";
				break;
			case 3:
				query = $"select glt.Acct1,glt.Acct2,glt.Acct3,max(gla.AcctName)as Name,Max(gla.AcctType)as Type,ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId, SUM(glt.Amount) as Amount from GLTrans as glt " +
				$"left join(select acct1,acct2,acct3,AcctName,Accttype,AutoIncrementID from GLaccts where acct4 is null) as gla on glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 " +
				$"where glt.EffDate>='{begingdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and glt.EffDate<='{enddate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and gla.AcctType in ('L','E','A','F') and glt.ACCT1='{fundNumber}'" +
				$"group by glt.Acct1,glt.Acct2,glt.Acct3";
				break;
			case 4:
				query = $"select glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,max(gla.AcctName)as Name,Max(gla.AcctType)as Type,ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId, SUM(glt.Amount) as Amount from GLTrans as glt " +
				$"left join(select acct1,acct2,acct3,acct4,AcctName,Accttype,AutoIncrementID from GLaccts where acct5 is null) as gla on glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 and glt.acct4=gla.acct4 " +
				$"where glt.EffDate>='{begingdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and glt.EffDate<='{enddate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and gla.AcctType in ('L','E','A','F') and glt.ACCT1='{fundNumber}'" +
				$"group by glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4";
				break;
			case 5:
				query = $"select glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5,max(gla.AcctName)as Name,Max(gla.AcctType)as Type,ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId, SUM(glt.Amount) as Amount from GLTrans as glt " +
				$"left join(select acct1,acct2,acct3,acct4,acct5, AcctName,Accttype,AutoIncrementID from GLaccts where acct6 is null) as gla on glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 and glt.acct4=gla.acct4 " +
				$"and glt.acct5=gla.acct5 where glt.EffDate>='{begingdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and glt.EffDate<='{enddate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and gla.AcctType in ('L','E','A','F') and glt.ACCT1='{fundNumber}'" +
				$"group by glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5";
				break;
			case 6:
				query = $"select glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5,glt.Acct6,max(gla.AcctName)as Name,Max(gla.AcctType)as Type,ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId, SUM(glt.Amount) as Amount from GLTrans as glt " +
				$"left join(select acct1,acct2,acct3,acct4,acct5,acct6, AcctName,Accttype,AutoIncrementID from GLaccts where acct7 is null) as gla on glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 and glt.acct4=gla.acct4 " +
				$"and glt.acct5=gla.acct5 and glt.acct6=gla.acct6 where glt.EffDate>='{begingdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and glt.EffDate<='{enddate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and gla.AcctType in ('L','E','A','F') and glt.ACCT1='{fundNumber}'" +
				$"group by glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5,glt.Acct6";
				break;
			case 7:
				query = $"select glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5,glt.Acct6,glt.Acct7,max(gla.AcctName)as Name,Max(gla.AcctType)as Type,ISNULL(Max(gla.AutoIncrementID),0) as GlAcctId, SUM(glt.Amount) as Amount from GLTrans as glt " +
				$"left join(select acct1,acct2,acct3,acct4,acct5,acct6,acct7, AcctName,Accttype,AutoIncrementID from GLaccts) as gla on glt.acct1=gla.acct1 and glt.acct2=gla.acct2 and glt.acct3=gla.acct3 and glt.acct4=gla.acct4 " +
				$"and glt.acct5=gla.acct5 and glt.acct6=gla.acct6 and glt.acct7=gla.acct7 where glt.EffDate>='{begingdate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and glt.EffDate<='{enddate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' and gla.AcctType in ('L','E','A','F') and glt.ACCT1='{fundNumber}'" +
				$"group by glt.Acct1,glt.Acct2,glt.Acct3,glt.Acct4,glt.Acct5,glt.Acct6,glt.Acct7";
				break;
		}
		return query;
	}
	/// <summary>
	/// Loads GL accounts first, then the non-retired financials and all funds, and links them
	/// together. Financials with no matching fund keep a null Fund, which CreateFinancialResults
	/// rejects. On any failure the error is logged and shown, and the window is closed.
	/// </summary>
	public override async Task OnLoadedAsync(object passed)
	{
		try
		{
			ShowBusy("Loading Accounts");
			await base.OnLoadedAsync(passed);										   
			if (glAcctsData is not null)
			{
				await glAcctsData.LoadDataAsync(this.WahooConnection, true);
			}
			this.RefreshUserSecurityRights(MenuId.FinancialStatements);
			var acctlvlsused = AppSettings.SysNumberOfAccountLevelsUsed;
			this.WahooTableConfiguration(FinancialsTable);
			FinancialsTable.Rows.SuppressChangeNotifications = true;
			await FinancialsTable.PrepareWahooQueryAndReadResults("select * from Financials where ISNULL(Retired, 0) <> 1 order by FiscalYear desc");
			FinancialsTable.Rows.SuppressChangeNotifications = false;

			this.WahooTableConfiguration(_fundsTable);
			_fundsTable.Rows.SuppressChangeNotifications = true;
			await _fundsTable.PrepareWahooQueryAndReadResults("select * from Funds");
			foreach (var fund in _fundsTable.Rows)
			{
				// Replaces each fund's number with Acct1 of its resolved account link. Funds whose
				// link does not resolve keep the number read from the table.
				var accountlink = await CogMsdbHelpers.ResolveAccountLink(fund.AccountLink,WahooConnection);
				if(accountlink is not null)
				{
					fund.FundNumber = accountlink.Acct1;
				}
			}
			foreach (var financial in FinancialsTable.Rows)
			{
				var fundcode = _fundsTable.Rows.FirstOrDefault(fd => fd.FundId == financial.FundId);
				if (fundcode is not null)
				{
					financial.Fund = fundcode;
					// Names the fiscal year by the calendar year of its last day. A year starting
					// the first of July in year N ends in June of N+1, so FiscalYearInt is N+1. A
					// year starting the first of January ends in December and stays N.
					if (financial.FiscalYear.AddYears(1).AddDays(-1).Year > financial.FiscalYear.Year)
					{
						financial.FiscalYearInt = financial.FiscalYear.Year + 1;
					}
					else
					{
						financial.FiscalYearInt = financial.FiscalYear.Year;
					}
					financial.DisplayString = $"{financial.Fund.FundNumber}-{financial.FiscalYearInt}";
				}

			}
			HideBusy(false);
		}
		catch (Exception ex)
		{
			HideBusy();
			_logger?.LogError(ex, $"Unable to load Financial Statements.");
			WpfMessageBox.Show(WpfWindow, $"Unable to load Financial Statements.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
			IsLoadedCompleted = true;
			WpfWindow.Close();
		}
	}
}
