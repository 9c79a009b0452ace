/*
 * Runs the general-ledger year-end close from a WPF window. The command first checks the new
 * fiscal-year start date and both journal descriptions, and it refuses to run while any journal
 * lock exists. It then decides whether to reuse an existing opening-balances journal number or
 * allocate a new one. Next it builds two in-memory journals: closing entries that offset each
 * active fund's revenue and expense totals into the fund's linked accounts, and opening balances
 * that carry every other account's year total forward. Both must pass a balance check before old
 * rows are replaced in one database transaction and the fiscal-year start setting advances.
 */
using CogUiFramework.CogUiBase.WpfMessageBox;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using UsedImplicitlyAttribute = JetBrains.Annotations.UsedImplicitlyAttribute;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using SharedCode;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger;

public partial class PostBalancesForwardViewModel : GaltezaBaseViewModel {
	/// <summary>
	/// Holds the default value until OnLoadedAsync sets it to one year after the current
	/// fiscal-year start. That assignment also fills both default journal descriptions through
	/// OnNewYearEffDateChanged.
	/// </summary>
	[ObservableProperty] DateTime _newYearEffDate = default;
	/// <summary>
	/// Read once at construction from StaticData. If the stored start date is null,
	/// GetValueOrDefault gives DateTime.MinValue, and every range query then begins at that value.
	/// </summary>
	private readonly DateTime _prevYearStartDate = StaticData.SysFiscalYearStartDate.GetValueOrDefault().Date;
	private readonly GlAcctData? _glAcctData;
	private readonly ILogger<PostBalancesForwardViewModel>? _logger;
	/// <summary>
	/// Set by OnCeJournalDescriptionChanged and cleared again in OnNewYearEffDateChanged. It stays
	/// true only after a change that did not come from the date handler.
	/// </summary>
	private bool _didEditCeDescription = false;
	[ObservableProperty]
	[NotNull] private string? _ceJournalDescription = string.Empty;
	private bool _didEditBfDescription = false;
	[ObservableProperty]
	[NotNull] private string? _bfJournalDescription = string.Empty;

	/// <summary>
	/// SQL `=` is never true when both sides are NULL, so each optional segment Acct2 through Acct8
	/// also matches when both sides are NULL. Acct1 must be equal.
	/// </summary>
	private const string GltGlaAcctNumbersEqual = "glt.Acct1 = gla.Acct1 AND (glt.Acct2 = gla.Acct2 OR (glt.Acct2 IS NULL AND gla.Acct2 IS NULL)) AND (glt.Acct3 = gla.Acct3 OR (glt.Acct3 IS NULL AND gla.Acct3 IS NULL)) AND (glt.Acct4 = gla.Acct4 OR (glt.Acct4 IS NULL AND gla.Acct4 IS NULL)) AND (glt.Acct5 = gla.Acct5 OR (glt.Acct5 IS NULL AND gla.Acct5 IS NULL)) AND (glt.Acct6 = gla.Acct6 OR (glt.Acct6 IS NULL AND gla.Acct6 IS NULL)) AND (glt.Acct7 = gla.Acct7 OR (glt.Acct7 IS NULL AND gla.Acct7 IS NULL)) AND (glt.Acct8 = gla.Acct8 OR (glt.Acct8 IS NULL AND gla.Acct8 IS NULL))";
	private const string GltAcct1Thru8 = "glt.Acct1, glt.Acct2, glt.Acct3, glt.Acct4, glt.Acct5, glt.Acct6, glt.Acct7, glt.Acct8";
	/// <summary>
	/// Keeps only GLTrans rows whose Acct1 equals the Acct1 of the account linked from an active
	/// fund. An active fund with no linked account yields a NULL Acct1, so it matches no
	/// transaction.
	/// </summary>
	private const string InnerJoinGlaFundIsActive = $"INNER JOIN (SELECT gla2.{nameof(GLAccts.Acct1)} " +
	                                                $"FROM {nameof(Funds)} LEFT JOIN {nameof(GLAccts)} AS gla2 ON {nameof(Funds)}.{nameof(Funds.AccountLink)} = gla2.{nameof(GLAccts.AutoIncrementID)} " +
	                                                $"WHERE {nameof(Funds)}.{nameof(Funds.IsActive)} = 1) AS f " +
	                                                $"ON glt.{nameof(GLTrans.Acct1)} = f.{nameof(GLAccts.Acct1)}";

	/// <summary>
	/// This constructor leaves _glAcctData null, so OnLoadedAsync throws and closes the window
	/// unless the two-argument constructor was used.
	/// </summary>
	[UsedImplicitly]
	public PostBalancesForwardViewModel() { }

	public string DisplayPrevYearStart => _prevYearStartDate.ToString("MM/dd/yyyy");

	/// <summary>
	/// Chains to the parameterless constructor, then stores the GL account cache used for fund-link
	/// lookups and account ids.
	/// </summary>
	public PostBalancesForwardViewModel(GlAcctData? glAcctData, ILogger<PostBalancesForwardViewModel> logger) : this() {
		_glAcctData = glAcctData;
		_logger = logger;
	}

	/// <summary>
	/// The toolkit generates a command for this method. Control passes in order through input
	/// checks, the lock check, journal detection, the account-type check, building the journals,
	/// balancing, saving and updating settings. Any return after ShowBusy still reaches the finally
	/// block's HideBusy.
	/// </summary>
	[RelayCommand]
	private async Task PostBalancesForwardAsync() {
		try {
			// The new start must be strictly later than the current start, so choosing the same
			// date is rejected.
			if (NewYearEffDate.Date <= _prevYearStartDate) {
				WpfMessageBox.Show(WpfWindow, "The new fiscal year start date must be after the current fiscal year start date.", "Invalid New Year Start Date", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			if (string.IsNullOrEmpty(CeJournalDescription)) {
				WpfMessageBox.Show(WpfWindow, "The description for the closing entries (CE) journal cannot be empty.", "Empty CE Journal Description", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			if (string.IsNullOrEmpty(BfJournalDescription)) {
				WpfMessageBox.Show(WpfWindow, "The description for the opening balances (BF) journal cannot be empty.", "Empty BF Journal Description", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			// Any date other than exactly one year after the current start needs a Yes answer.
			// Because the default button is No, pressing Enter cancels.
			if (NewYearEffDate.Date != _prevYearStartDate.AddYears(1) && WpfMessageBox.Show(WpfWindow, "Changing your fiscal year start date is a major undertaking and should only be done under the advisement of your auditor." + 
			                                   Environment.NewLine + Environment.NewLine + "Are you sure you want to continue?", "Changing Fiscal Year Start Date", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) != MessageBoxResult.Yes) {
				return;
			}

			ShowBusy("Posting closing entries and opening balances");

			// Any row in JournalLocks stops the run and closes the window.
			if (await WahooConnection.ExecuteScalerAsync<int?>("SELECT 1 WHERE EXISTS (SELECT TOP(1) LockId FROM JournalLocks)") == 1) {
				WpfMessageBox.Show(WpfWindow, "One or more journals are currently active or pending. All journals must be unlocked to calculate closing entries and opening balances.", "Locked Journal", MessageBoxButton.OK, MessageBoxImage.Warning);
				WpfWindow.Close();
				return;
			}

			// A value of -1 means no reusable journal was found, so a new shared number is
			// allocated just before saving.
			int journalNbr = -1;
			using (var existingJournalsTable = new WahooTable<GLTrans>()) {
				WahooTableConfiguration(existingJournalsTable);
				// Collects CE journals dated on or after the current year start and BF journals
				// dated on or after the new start. Dates are inlined as yyyyMMdd literals.
				await existingJournalsTable.PrepareWahooQueryAndReadResults($"SELECT DISTINCT {nameof(GLTrans.SOE)}, {nameof(GLTrans.JrnlNbr)}, {nameof(GLTrans.EffDate)} FROM {nameof(GLTrans)} AS glt WHERE (({nameof(GLTrans.SOE)} = '{StaticData.SoeClosingEntries}' AND {nameof(GLTrans.EffDate)} >= '{_prevYearStartDate:yyyyMMdd}') OR ({nameof(GLTrans.SOE)} = '{StaticData.SoeOpeningBalances}' AND {nameof(GLTrans.EffDate)} >= '{NewYearEffDate:yyyyMMdd}'))");
				if (existingJournalsTable.Rows.Count > 0) {
					// A CE journal dated on or after the new start, or a BF journal dated after
					// it, means a later year has already been closed. A BF journal dated exactly
					// on the new start only leads to the recalculation prompt below.
					if (existingJournalsTable.Rows.Any(glt 
						=> glt.SOE.Equals(StaticData.SoeClosingEntries, StringComparison.OrdinalIgnoreCase) && glt.EffDate.Date >= NewYearEffDate.Date 
						|| glt.SOE.Equals(StaticData.SoeOpeningBalances, StringComparison.OrdinalIgnoreCase) && glt.EffDate.Date > NewYearEffDate.Date)) {
						WpfMessageBox.Show(WpfWindow, "The new fiscal year has already been closed. Cannot post opening balances to a previously balanced fiscal year.", "New Fiscal Year Is Closed", MessageBoxButton.OK, MessageBoxImage.Warning);
						return;
					}

					// The year shown is the year of the day before the new start, which is the
					// last day of the year being closed.
					if (WpfMessageBox.Show(WpfWindow, $"Found existing {StaticData.SoeOpeningBalances} and/or {StaticData.SoeClosingEntries} journals for the end of fiscal year {(NewYearEffDate.AddDays(-1)).Year}. Do you want to recalculate?", WpfWindow.Title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) != MessageBoxResult.Yes) {
						return;
					}

					// Only the highest-numbered BF journal is considered for reuse.
					var maxBfJournal = existingJournalsTable.Rows.Where(wh => wh.SOE.Equals(StaticData.SoeOpeningBalances, StringComparison.OrdinalIgnoreCase)).MaxBy(t => t.JrnlNbr);
					// The BF number is reused when a CE journal in the same result set has that
					// number. Otherwise the helper is called, because of short-circuiting, and the
					// number is reused only when that check returns false. In every other case
					// journalNbr stays -1.
					if (maxBfJournal is not null && (existingJournalsTable.Rows.Any(j => j.SOE.Equals(StaticData.SoeClosingEntries, StringComparison.OrdinalIgnoreCase) && j.JrnlNbr == maxBfJournal.JrnlNbr) || !await CogMsdbHelpers.CheckIfJournalExists(maxBfJournal.JrnlNbr, StaticData.SoeClosingEntries, WahooConnection))) {
						journalNbr = maxBfJournal.JrnlNbr;
					}
				}
			}

			// Runs after the recalculation prompt, so the user may confirm first and then be
			// stopped here. The helper has already shown one message per bad account.
			if (!await CheckAccountTypesCorrectAsync()) {
				WpfMessageBox.Show(WpfWindow, "Cannot calculate closing entries and opening balances because there are accounts that either are missing or have an invalid account type. Please fix and try again.", WpfWindow.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
				WpfWindow.Close();
				return;
			}

			// Only a run that will create new journals asks for this OK. A recalculation has
			// already been confirmed above.
			if (journalNbr == -1 && WpfMessageBox.Show(WpfWindow, $"The closing entry amounts will be posted to a new journal with an SOE of \"{StaticData.SoeClosingEntries}\"." + Environment.NewLine +
			                                          $"The opening balances for balance sheet accounts will be posted to a new journal with an SOE of \"{StaticData.SoeOpeningBalances}\"." ,  WpfWindow.Title, MessageBoxButton.OKCancel, MessageBoxImage.Information, MessageBoxResult.Cancel) != MessageBoxResult.OK) {
				return;
			}

			using (var closingEntriesJournal = new GlTransJournal("CE", WahooConnection, StaticData.GaltezaUserId)) {
				// A false result means the helper has already shown its error or the account cache
				// was missing, so nothing is saved.
				if (!await CalcClosingEntriesAsync(closingEntriesJournal, journalNbr)) {
					return;
				}

				// Codes 1 and 2 stop the run before anything is written. Any other result
				// continues.
				switch (closingEntriesJournal.VerifyJournalBalance()) {
					case 1:
						WpfMessageBox.Show(WpfWindow, $"The closing entries ({StaticData.SoeClosingEntries}) journal is out of balance. Stopping.", WpfWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					case 2:
						WpfMessageBox.Show(WpfWindow, $"The closing entries ({StaticData.SoeClosingEntries}) journal is out of balance at the fund level. Stopping.", WpfWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
						return;
				}

				// Built only after the CE journal balances, because its fund-balance lines are
				// merged into this journal below.
				using (var balanceForwardJournal = new GlTransJournal(StaticData.SoeOpeningBalances, WahooConnection, StaticData.GaltezaUserId)) {
					await CalcBalancesForwardAsync(balanceForwardJournal, journalNbr);

					// CE lines on fund-balance accounts (type F or E, as enforced by
					// CheckLinkedFundAccount) carry into the new year. A matching BF line by
					// AcctId absorbs the amount; for example, a BF amount of 1000 plus a CE amount
					// of -200 becomes 800. With no match, a new BF line is created.
					foreach (var glt in closingEntriesJournal._journalTable.Rows.Where(wh => wh.AcctType?.ToUpper() is "F" or "E")) {
						var bf = balanceForwardJournal._journalTable.Rows.FirstOrDefault(fd => fd.AcctId == glt.AcctId);
						if (bf is not null) {
							bf.Amount += glt.Amount;
						} else {
							// MakeBalanceForward copies the segments and amount but not AcctId, so
							// the CE line's id is set on the returned row.
							MakeBalanceForward(balanceForwardJournal, glt, NewYearEffDate.Date).AcctId = glt.AcctId;
						}
					}

					// Sorts the opening-balance lines with TransactionAcctComparer before the
					// balance check and save.
					balanceForwardJournal._journalTable.Rows.Sort((t => t), new TransactionAcctComparer());

					switch (balanceForwardJournal.VerifyJournalBalance()) {
						case 1:
							WpfMessageBox.Show(WpfWindow, $"The opening balances ({StaticData.SoeOpeningBalances}) journal is out of balance. Stopping.", WpfWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
							return;
						case 2:
							WpfMessageBox.Show(WpfWindow, $"The opening balances ({StaticData.SoeOpeningBalances}) journal is out of balance at the fund level. Stopping.", WpfWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
							return;
					}

					if (journalNbr < 0) {
						// Takes the larger LastJrnlNbrUsed of the two SOEs and sets both to that
						// value plus one under a table lock, so CE and BF share a number. For
						// example, last numbers 7 and 9 both become 10, and 10 is returned.
						journalNbr = await WahooConnection.ExecuteScalerAsync<int>($"BEGIN TRAN j1; DECLARE @lastJrnlNbr INT = (SELECT MAX(LastJrnlNbrUsed) FROM GLSOE WHERE SOE IN ('{StaticData.SoeOpeningBalances}', '{StaticData.SoeClosingEntries}')); UPDATE GLSOE WITH (TabLockX) SET LastJrnlNbrUsed = @lastJrnlNbr + 1 WHERE SOE IN ('{StaticData.SoeOpeningBalances}', '{StaticData.SoeClosingEntries}'); SELECT LastJrnlNbrUsed FROM GLSOE WITH (TabLockX) WHERE SOE = '{StaticData.SoeOpeningBalances}'; COMMIT TRAN j1");
						closingEntriesJournal._jrnlnbr = journalNbr;
						balanceForwardJournal._jrnlnbr = journalNbr;
					}

					// The returned id ties the delete, both saves and the SOE update into one unit
					// that is committed or rolled back together.
					var journalTransId = await WahooConnection.TransactionMaintAsync();
					try {
						// The DELETE has no glt alias, so the alias is turned off. It removes CE
						// rows in the closing year and BF rows in the year starting at the new
						// date before the replacements are saved.
						await WahooConnection.ExecuteNonQueryAsync("DELETE FROM GLTrans WHERE " + GltIsCeOrBfForCalcYear(_prevYearStartDate, NewYearEffDate, false), journalTransId);
						await closingEntriesJournal.Save(journalTransId);
						await balanceForwardJournal.Save(journalTransId);
						await WahooConnection.ExecuteNonQueryAsync("dbo.SetGLSOELastJrnlNbrUsedUpdateLocked @strMainSOE = 'CE', @strLocalSOE = ''", journalTransId);

						await WahooConnection.TransactionMaintAsync(journalTransId, TransactionActionEnum.Commit);
					} catch {
						await WahooConnection.TransactionMaintAsync(journalTransId, TransactionActionEnum.Rollback);
						throw;
					}

					var closingEntries = closingEntriesJournal._journalTable.Rows.Count;
					var openingBalances = balanceForwardJournal._journalTable.Rows.Count;
					WpfMessageBox.Show(WpfWindow, $"Created {closingEntries} closing entries in journal {StaticData.SoeClosingEntries}:{closingEntriesJournal._jrnlnbr} and {openingBalances} opening balances in journal {StaticData.SoeOpeningBalances}:{balanceForwardJournal._jrnlnbr}.", WpfWindow.Title, MessageBoxButton.OK, MessageBoxImage.Information);
				}
			}

			// Runs only after the journal transaction has committed. The saved settings are then
			// copied into StaticData, which is what _prevYearStartDate is read from.
			AppSettings.SysFiscalYearStartDate = NewYearEffDate.Date;
			await AppSettings.SaveSettings(StaticData.GaltezaUserId, WahooConnection);
			StaticData.SysFiscalYearStartDate = AppSettings.SysFiscalYearStartDate;
			StaticData.SysFiscalYearStartMonthNumber = AppSettings.SysFiscalYearStartMonthNumber;

			// Verify that the AppSettings were correctly updated
			var settingsNotUpdated = new List<string>();
			// The month number is not assigned in this method, so this compares whatever
			// AppSettings holds after saving against the new date's month.
			if (AppSettings.SysFiscalYearStartDate != NewYearEffDate.Date) {
				settingsNotUpdated.Add("fiscal year start date");
			}

			if (AppSettings.SysFiscalYearStartMonthNumber != NewYearEffDate.Month) {
				settingsNotUpdated.Add("fiscal year start month number");
			}

			if (settingsNotUpdated.Count > 0) {
				var settingsList = string.Join(" and ", settingsNotUpdated);
				// With both settings listed, the text reads "fiscal year start date and fiscal
				// year start month number", and the plural wording is used.
				WpfMessageBox.Show(WpfWindow, $"The {WpfWindow.Title} utility completed successfully but was unable to set the {settingsList}. " +
				                              $"Please check {(settingsNotUpdated.Count == 1 ? "this value" : "these values")} under Settings > Organization > Accounting Defaults.", WpfWindow.Title + " Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None);
			}

			// Reached after every successful post, even when a settings warning was shown.
			ShutdownProgram(WpfWindow);
		} catch (Exception ex) {
			// Hides the busy indicator before the error box appears. The finally block then calls
			// HideBusy again.
			HideBusy(true);
			_logger?.LogError(ex, "There was a problem posting the closing entries and opening balances.");
			WpfMessageBox.Show(WpfWindow, "There was a problem posting the closing entries and opening balances. Please try again.", WpfWindow.Title + " Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
		} finally {
			HideBusy();
		}
	}

	/// <summary>
	/// Returns true only when no transaction in the closing year, in an active fund, points to an
	/// account that is missing or has a type outside A, L, E, F, R and X. Each such distinct
	/// account gets its own warning before false is returned.
	/// </summary>
	private async Task<bool> CheckAccountTypesCorrectAsync() {
		using var incorrectAccountsTable = new WahooTable<GLTrans>();
		WahooTableConfiguration(incorrectAccountsTable);
		// The LEFT JOIN keeps transactions that have no GLAccts row, which show up as a NULL
		// AcctId.
		await incorrectAccountsTable.PrepareWahooQueryAndReadResults($"SELECT DISTINCT {GltAcct1Thru8}, gla.AutoIncrementID AS AcctId, gla.AcctType " +
		                                                             $"FROM {nameof(GLTrans)} AS glt LEFT JOIN {nameof(GLAccts)} AS gla ON {GltGlaAcctNumbersEqual} {InnerJoinGlaFundIsActive} " +
		                                                             $"WHERE {GltEffDateInRange(_prevYearStartDate, NewYearEffDate)} " +
		                                                             "AND (gla.AutoIncrementID IS NULL OR gla.AcctType NOT IN ('A', 'L', 'E', 'F', 'R', 'X') OR gla.AcctType IS NULL) " +
		                                                             "ORDER BY glt.Acct1, glt.Acct2, glt.Acct3, glt.Acct4, glt.Acct5, glt.Acct6, glt.Acct7, glt.Acct8");
		foreach (var badAcct in incorrectAccountsTable.Rows) {
			// Built only so the account segments can be formatted in the warning text.
			var acctString = new GLAccts { Acct1 = badAcct.Acct1, Acct2 = badAcct.Acct2, Acct3 = badAcct.Acct3, Acct4 = badAcct.Acct4, Acct5 = badAcct.Acct5, Acct6 = badAcct.Acct6, Acct7 = badAcct.Acct7, Acct8 = badAcct.Acct8 };
			if (badAcct.AcctId is null) {
				WpfMessageBox.Show(WpfWindow, $"The account {acctString} does not have a GLAcct entry. Create the account in Accounts and try again.", WpfWindow.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
			} else if (badAcct.AcctType?.ToUpper() is not "A" and not "L" and not "E" and not "F" and not "R" and not "X") {
				WpfMessageBox.Show(WpfWindow, $"The account {acctString} does not have a valid account type. Choose a valid account type for the account in Accounts.", WpfWindow.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			
		}

		// The result depends on the query rows, not on how many warnings were shown.
		return incorrectAccountsTable.Rows.Count == 0;
	}

	/// <summary>
	/// Fills the CE journal and returns false, with a message already shown, on any fund-link or
	/// fund-lookup problem.
	/// </summary>
	private async Task<bool> CalcClosingEntriesAsync(GlTransJournal closingEntriesJournal, int journalNbr) {
		if (_glAcctData is null) {
			return false;
		}
			
		// Every closing line is dated on the last day of the year being closed.
		var lastDayCurrFiscalYear = NewYearEffDate.AddDays(-1).Date;
		using (var fundsTable = new WahooTable<FundClosingLinks>()) {
			WahooTableConfiguration(fundsTable);
			// FundNumber is the Acct1 of the fund's linked account, or an empty string when there
			// is none. Only active funds are read.
			await fundsTable.PrepareWahooQueryAndReadResults($"SELECT ISNULL(gla.Acct1, '') AS {nameof(FundClosingLinks.FundNumber)}, f.{nameof(FundClosingLinks.FundBalanceLink)}, f.{nameof(FundClosingLinks.ExpenseCreditLink)}, f.{nameof(FundClosingLinks.RevenueCreditLink)} FROM {nameof(Funds)} AS f LEFT JOIN {nameof(GLAccts)} AS gla ON f.{nameof(FundClosingLinks.AccountLink)} = gla.{nameof(GLAccts.AutoIncrementID)} WHERE f.{nameof(FundClosingLinks.IsActive)} = 1", nameof(Funds));
			
			// Every active fund's three links are checked before any totals are read. The first
			// failure stops the whole calculation.
			foreach (var fund in fundsTable.Rows) {
				fund.FundBalanceAcct = _glAcctData.GetGlAcctsFromId(fund.FundBalanceLink);
				if (!CheckLinkedFundAccount(fund.FundNumber, fund.FundBalanceAcct, "fund balance", "FE")) {
					return false;
				}

				fund.RevenueCreditAcct = _glAcctData.GetGlAcctsFromId(fund.RevenueCreditLink);
				if (!CheckLinkedFundAccount(fund.FundNumber, fund.RevenueCreditAcct, "revenue closing", "R")) {
					return false;
				}

				fund.ExpenseCreditAcct = _glAcctData.GetGlAcctsFromId(fund.ExpenseCreditLink);
				if (!CheckLinkedFundAccount(fund.FundNumber, fund.ExpenseCreditAcct, "expense closing", "X")) {
					return false;
				}
			}

			using (var fundTotalsTable = new WahooTable<GLTrans>()) {
				WahooTableConfiguration(fundTotalsTable);
				// Produces one summed row per fund and per R or X type for the closing year.
				// Existing CE rows are excluded so a recalculation does not include its own
				// earlier closing entries.
				await fundTotalsTable.PrepareWahooQueryAndReadResults($"SELECT glt.{nameof(GLTrans.Acct1)}, gla.{nameof(GLAccts.AcctType)}, SUM(glt.{nameof(GLTrans.Amount)}) AS {nameof(GLTrans.Amount)} " +
				                                                      $"FROM {nameof(GLTrans)} AS glt INNER JOIN {nameof(GLAccts)} AS gla ON {GltGlaAcctNumbersEqual} {InnerJoinGlaFundIsActive} " +
				                                                      $"WHERE {GltEffDateInRange(_prevYearStartDate, NewYearEffDate)} " +
				                                                      $"AND glt.{nameof(GLTrans.SOE)} <> '{StaticData.SoeClosingEntries}' AND glt.{nameof(GLTrans.Amount)} IS NOT NULL " +
				                                                      $"AND gla.AcctType IN ('R', 'X') " +
				                                                      $"GROUP BY glt.{nameof(GLTrans.Acct1)}, gla.AcctType " +
				                                                      $"ORDER BY glt.{nameof(GLTrans.Acct1)}, gla.AcctType");

				// Loads journal journalNbr, which is -1 for a new one, and then clears its rows so
				// only the freshly calculated lines remain.
				await closingEntriesJournal.LoadAsync(journalNbr, StaticData.SoeClosingEntries);
				closingEntriesJournal._journalTable.Rows.Clear();
				closingEntriesJournal.Description = CeJournalDescription;


				// Both type rows for one fund are handled together so the fund-balance line can
				// offset their sum.
				foreach (var fundTotals in fundTotalsTable.Rows.GroupBy(glt => glt.Acct1)) {
					var foundClosingFund = fundsTable.Rows.FirstOrDefault(fd => fd.FundNumber == fundTotals.Key);
					if (foundClosingFund is null) {
						WpfMessageBox.Show(WpfWindow, "There is no active entry in the funds list for fund " + fundTotals.Key + ". Stopping.", WpfWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
						return false;
					}

					var fundCrAmount = default(decimal);
					foreach (var glt in fundTotals.Where(wh => wh.Amount.GetValueOrDefault() != decimal.Zero)) {
						switch (glt.AcctType?.ToUpper()) {
							case "R": {
								fundCrAmount += glt.Amount.GetValueOrDefault();
								MakeClosingEntry(closingEntriesJournal, foundClosingFund.RevenueCreditAcct, -glt.Amount, lastDayCurrFiscalYear);
								break;
							}
							case "X": {
								fundCrAmount += glt.Amount.GetValueOrDefault();
								MakeClosingEntry(closingEntriesJournal, foundClosingFund.ExpenseCreditAcct, -glt.Amount, lastDayCurrFiscalYear);
								break;
							}
						}
					}

					// When revenue and expense cancel exactly, no fund-balance line is written.
					if (fundCrAmount != decimal.Zero) {
						MakeClosingEntry(closingEntriesJournal, foundClosingFund.FundBalanceAcct, fundCrAmount, lastDayCurrFiscalYear);
					}
				}

				return true;
			}
		}
	}

	/// <summary>
	/// Sums every non-R/X account over the closing year, including accounts with a NULL type. The
	/// previous BF journal is dated at the current year start and falls inside the range, so each
	/// result is the prior opening balance plus the year's activity.
	/// </summary>
	private async Task CalcBalancesForwardAsync(GlTransJournal balanceForwardJournal, int journalNbr) {
		using (var outstandingBalances = new WahooTable<GLTrans>()) {
			WahooTableConfiguration(outstandingBalances);
			await outstandingBalances.PrepareWahooQueryAndReadResults($"SELECT {GltAcct1Thru8}, SUM(glt.{nameof(GLTrans.Amount)}) AS {nameof(GLTrans.Amount)} " +
			                                                          $"FROM {nameof(GLTrans)} AS glt INNER JOIN {nameof(GLAccts)} as gla ON {GltGlaAcctNumbersEqual} {InnerJoinGlaFundIsActive} " +
			                                                          $"WHERE {GltEffDateInRange(_prevYearStartDate, NewYearEffDate)} AND glt.{nameof(GLTrans.SOE)} <> '{StaticData.SoeClosingEntries}' " +
			                                                          $"AND glt.{nameof(GLTrans.Amount)} IS NOT NULL AND glt.{nameof(GLTrans.Amount)} <> 0 AND (gla.AcctType NOT IN ('R', 'X') OR gla.AcctType IS NULL) " +
			                                                          $"GROUP BY {GltAcct1Thru8} " +
			                                                          $"ORDER BY {GltAcct1Thru8}");
			// Loads the journal header for journalNbr and then clears its rows, as the CE
			// calculation does.
			await balanceForwardJournal.LoadAsync(journalNbr, StaticData.SoeOpeningBalances);

			balanceForwardJournal._journalTable.Rows.Clear();
			balanceForwardJournal.Description = BfJournalDescription;

			// SQL only drops zero transaction rows. This filter also drops accounts whose summed
			// total nets to zero.
			foreach (var balance in outstandingBalances.Rows.Where(wh => wh.Amount.GetValueOrDefault() != decimal.Zero)) {
				// The id comes from the GL account cache by the eight segments. It is null if the
				// cache itself is null.
				MakeBalanceForward(balanceForwardJournal, balance, NewYearEffDate.Date).AcctId = _glAcctData?.GetAccountId(balance.Acct1, balance.Acct2, balance.Acct3, balance.Acct4, balance.Acct5, balance.Acct6, balance.Acct7, balance.Acct8);
			}
		}
	}

	/// <summary>
	/// Checks, in this order, that the link exists, that its Acct1 is the fund, that its type is
	/// allowed, and that it is not retired. NotNullWhen lets callers use the account without null
	/// checks once it returns true.
	/// </summary>
	private bool CheckLinkedFundAccount(string fund, [NotNullWhen(true)] GLAccts? linkedAcct, string acctLinkTypeDesc, string allowedAcctTypes) {
		if (linkedAcct is null) {
			WpfMessageBox.Show(WpfWindow, $"The {acctLinkTypeDesc} account ({linkedAcct}) for fund {fund} is missing.{Environment.NewLine}" +
			                              $"Select a valid {acctLinkTypeDesc} in Funds, then try running this calculation again.{Environment.NewLine}Stopping.",
				WpfWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
			return false;
		}

		if (!linkedAcct.Acct1!.Equals(fund, StringComparison.OrdinalIgnoreCase)) {
			WpfMessageBox.Show(WpfWindow, $"The {acctLinkTypeDesc} account ({linkedAcct}) for fund {fund} is not in the correct fund.{Environment.NewLine}" +
			                              $"The {acctLinkTypeDesc} account must be in fund {fund}.{Environment.NewLine}Stopping.",
				WpfWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
			return false;
		}

		// allowedAcctTypes is a string of one-letter codes checked with a case-insensitive
		// Contains. "FE" accepts F or E, and the message lists them as 'F' or 'E'.
		if (string.IsNullOrEmpty(linkedAcct.AcctType) || !allowedAcctTypes.Contains(linkedAcct.AcctType, StringComparison.OrdinalIgnoreCase)) {
			WpfMessageBox.Show(WpfWindow, $"The {acctLinkTypeDesc} account ({linkedAcct}) for fund {fund} has an incorrect type ('{linkedAcct.AcctType}').{Environment.NewLine}" +
			                              $"The type of a fund's {acctLinkTypeDesc} account must be {string.Join(" or ", allowedAcctTypes.Select(c => $"'{c}'"))}.{Environment.NewLine}" +
			                              $"Choose another account with the correct type to be the {acctLinkTypeDesc} account for fund {fund} in the Funds window,{Environment.NewLine}" +
			                              $"or make sure the correct type is selected for the account in the Accounts window.{Environment.NewLine}Stopping.",
				WpfWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
			return false;
		}

		if (linkedAcct.RetiredAccount.GetValueOrDefault()) {
			WpfMessageBox.Show(WpfWindow, $"The {acctLinkTypeDesc} account ({linkedAcct}) for fund {fund} is retired.{Environment.NewLine}" +
			                              $"The {acctLinkTypeDesc} account must not be retired to be used for closing entries.{Environment.NewLine}Stopping.",
				WpfWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Unlike MakeBalanceForward, this sets AcctId and an upper-cased AcctType from the account,
	/// which the F/E merge step relies on.
	/// </summary>
	private static void MakeClosingEntry(GlTransJournal ceJournal, GLAccts account, decimal? amount, DateTime effDate) {
		var ce = ceJournal.NewTransaction();
		ce.Description = "Closing Entries";
		ce.PostDate = DateTime.Now;
		ce.PostBy = StaticData.GaltezaUserName;
		ce.Amount = amount;
		ce.EffDate = effDate;
		ce.Acct1 = account.Acct1;
		ce.Acct2 = account.Acct2;
		ce.Acct3 = account.Acct3;
		ce.Acct4 = account.Acct4;
		ce.Acct5 = account.Acct5;
		ce.Acct6 = account.Acct6;
		ce.Acct7 = account.Acct7;
		ce.Acct8 = account.Acct8;
		ce.AcctId = account.AutoIncrementID;
		ce.AcctType = account.AcctType?.ToUpper();
	}

	/// <summary>
	/// Returns the new row so callers can set AcctId, which this method leaves unset along with
	/// AcctType.
	/// </summary>
	private static GLTrans MakeBalanceForward(GlTransJournal bfJournal, GLTrans accountBalance, DateTime effDate) {
		var newBalanceForward = bfJournal.NewTransaction();
		newBalanceForward.Description = "Opening Balances";
		newBalanceForward.PostDate = DateTime.Now;
		newBalanceForward.PostBy = StaticData.GaltezaUserName;
		newBalanceForward.EffDate = effDate;
		newBalanceForward.Amount = accountBalance.Amount;
		newBalanceForward.Acct1 = accountBalance.Acct1;
		newBalanceForward.Acct2 = accountBalance.Acct2;
		newBalanceForward.Acct3 = accountBalance.Acct3;
		newBalanceForward.Acct4 = accountBalance.Acct4;
		newBalanceForward.Acct5 = accountBalance.Acct5;
		newBalanceForward.Acct6 = accountBalance.Acct6;
		newBalanceForward.Acct7 = accountBalance.Acct7;
		newBalanceForward.Acct8 = accountBalance.Acct8;

		return newBalanceForward;
	}

	private static string GltEffDateInRange(DateTime startDate, DateTime endDate, bool gltAlias = true) {
		// A half-open range: start inclusive, end exclusive. When gltAlias is false the
		// interpolated null adds nothing, so the bare column name is used.
		return $"{(gltAlias ? "glt." : null)}{nameof(GLTrans.EffDate)} >= '{startDate:yyyyMMdd}' AND {(gltAlias ? "glt." : null)}{nameof(GLTrans.EffDate)} < '{endDate:yyyyMMdd}'";
	}

	private static string GltIsCeOrBfForCalcYear(DateTime prevYearStart, DateTime newYearStart, bool gltAlias = true) {
		// Matches CE rows in [prevYearStart, newYearStart) and BF rows in [newYearStart,
		// newYearStart plus one year).
		return $"({(gltAlias ? "glt." : null)}{nameof(GLTrans.SOE)} = '{StaticData.SoeClosingEntries}' " +
		       $"AND {GltEffDateInRange(prevYearStart, newYearStart, gltAlias)}) " +
		       $"OR ({(gltAlias ? "glt." : null)}{nameof(GLTrans.SOE)} = '{StaticData.SoeOpeningBalances}' " +
		       $"AND {GltEffDateInRange(newYearStart, newYearStart.AddYears(1), gltAlias)})";

	}

	public override async Task OnLoadedAsync(object? param) {
		try {
			await base.OnLoadedAsync(param);

			RefreshUserSecurityRights(MenuId.GLUnjournalize);
			// Setting the date runs OnNewYearEffDateChanged, which fills both default
			// descriptions.
			NewYearEffDate = _prevYearStartDate.AddYears(1).Date;

			SingleUserWarning(WpfWindow);
			// The check comes after the base load, so a missing cache closes the window through
			// the catch below.
			if (_glAcctData is null) {
				throw new Exception("GL Accounts data is null.");
			}

			await _glAcctData.LoadDataAsync(WahooConnection, true);
		} catch (Exception ex) {
			_logger?.LogError(ex, "Unable to load Post Balances Forward.");
			WpfMessageBox.Show(WpfWindow, "Unable to load Post Balances Forward.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, ex);
			// Marked as completed before closing so the base view model does not treat the load as
			// still pending.
			IsLoadedCompleted = true;
			WpfWindow.Close();
		}
	}

	/// <summary>
	/// Assigning a description triggers its change hook, which sets the edited flag. The flag is
	/// then cleared right after, so only a later user edit stops this refresh. For example, a start
	/// in the new year gives "&lt;previous year&gt; Closing Entries" and "&lt;new year&gt; Opening
	/// Balances".
	/// </summary>
	partial void OnNewYearEffDateChanged(DateTime value) {
		if (!_didEditCeDescription) {
			CeJournalDescription = $"{value.AddDays(-1).Year} Closing Entries";
			_didEditCeDescription = false;
		}

		if (!_didEditBfDescription) {
			BfJournalDescription = $"{value.Year} Opening Balances";
			_didEditBfDescription = false;
		}
	}

	/// <summary>
	/// Runs for every change, including the one made by OnNewYearEffDateChanged, which then resets
	/// the flag.
	/// </summary>
	partial void OnCeJournalDescriptionChanged(string value) {
		_didEditCeDescription = true;
	}

	partial void OnBfJournalDescriptionChanged(string value) {
		_didEditBfDescription = true;
	}
}
