/*
 * Lets the user apply customers' credit (negative) AR balances to their open invoices in the same
 * fund, and records the transfers as GLTrans rows on a new ARP journal. OnLoadedAsync must run
 * first. It loads the credit balances and the funds, and sets each fund's number from its linked
 * GL account. For each credit it loads that customer's open invoices, keeps the credits that have
 * at least one, and preselects them. ApplyCreditBalancesAsync checks the date and the selection
 * and asks for confirmation. It then builds four balancing entries for each credit and invoice
 * pair, locks the next ARP journal number, and inserts the entries and a journal description in
 * one database transaction.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using Galteza.Data.Tables;
using SharedCode;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WahooORM;

namespace WelraBex.Modules.Customers;

public partial class ApplyCreditBalancesViewModel : GaltezaBaseViewModel
{
	private readonly Microsoft.Extensions.Logging.ILogger<ApplyCreditBalancesViewModel> _logger;
	/// <summary>
	/// Apply returns at once when this is null; load derives fund numbers only when it is set.
	/// </summary>
	private readonly GlAcctData _glAcctData;

	/// <summary>
	/// Each row is one combination of control number, customer, bill code and account segments
	/// whose summed AR amount is negative.
	/// </summary>
	public WahooTable<CreditBalances> CreditBalancesTable { get; } = new WahooTable<CreditBalances>();

	/// <summary>
	/// Holds objects, but apply iterates it as CreditBalances, so any other item type throws and
	/// goes to apply's outer error handler.
	/// </summary>
	public ObservableCollection<object> SelectedRecords { get; } = new();

	/// <summary>
	/// Subset of CreditBalancesTable: only credits that found at least one open invoice during
	/// load.
	/// </summary>
	public WahooORM.SynchronizedObservableCollection<CreditBalances> AvailableBalances { get; } = new();

	public WahooTable<JrnlDscr> JournalDescriptionTable { get; } = new WahooTable<JrnlDscr>();

	/// <summary>
	/// Used as the effective date of every entry, and at load as the latest invoice EffDate. The
	/// invoices are queried only once, so a date changed after load does not reload them.
	/// </summary>
	[ObservableProperty]
	private DateTime? selectedDate = DateTime.Today;

	[ObservableProperty]
	private string journalDescriptionString = string.Empty;

	[ObservableProperty]
	private CreditBalances selectedBalance = new();

	/// <summary>
	/// FundNumber is overwritten on load with the Acct1 of each fund's AccountLink; apply finds a
	/// credit's fund by comparing its Acct1 with this value.
	/// </summary>
	public WahooTable<Funds> FundTable { get; set; } = new WahooTable<Funds>();
	/// <summary>
	/// Prepared on load with a query that matches no rows, so it holds only the entries inserted by
	/// apply.
	/// </summary>
	private readonly WahooTable<GLTrans> _updateTransTable = new WahooTable<GLTrans>();

	/// <summary>
	/// With this constructor the logger and GL account data stay null; logging is skipped through
	/// ?. and apply does nothing.
	/// </summary>
	public ApplyCreditBalancesViewModel() { }

	public ApplyCreditBalancesViewModel(ILogger<ApplyCreditBalancesViewModel> logger, GlAcctData pglAcctData) : this()
	{
		_logger = logger;
		this._glAcctData = pglAcctData;
	}

	[RelayCommand]
	private void Cancel() => WpfWindow.Close();

	[RelayCommand]
	private async Task ApplyCreditBalancesAsync()
	{
		// Returns without a message, so nothing happens when the view model was built without GL
		// account data.
		if (_glAcctData == null)
		{
			return;
		}
		if(!SelectedDate.HasValue)
		{
			HideBusy(false);
			WpfMessageBox.Show(WpfWindow, "No date entered. Enter a date.", "No Date Entered", MessageBoxButton.OK, MessageBoxImage.Error);
			return;
		}
		var effDateValidationResult = StaticCode.ValidateEffDate(SelectedDate.GetValueOrDefault());
		// Only these three results reject the date; any other result lets the apply go ahead.
		if (effDateValidationResult == StaticCode.DateCheckResult.BeforeFiscalYear || effDateValidationResult == StaticCode.DateCheckResult.BeforeLastReconciliation || effDateValidationResult == StaticCode.DateCheckResult.Error)
		{
			HideBusy(false);
			WpfMessageBox.Show(WpfWindow, "The entered date is before the current fiscal year. Enter a date that is in the current fiscal year.", "Invalid Date", MessageBoxButton.OK, MessageBoxImage.Error);
			return;
		}
		if (SelectedRecords.Count == 0)
		{
			HideBusy(false);
			WpfMessageBox.Show(WpfWindow, "No credit balances Selected. Please select at least 1 credit balance to apply.", "No Credit Balance Selected", MessageBoxButton.OK,
				MessageBoxImage.Error);
			return;
		}

		// Nothing has been built or written yet, so answering No leaves no trace.
		if (WpfMessageBox.Show(
			    WpfWindow,
			    "Credit balance will apply all selected open credits to open invoices in the same fund. Do you wish to continue?",
			    "Apply Credit Balance Validation",
			    MessageBoxButton.YesNo,
			    MessageBoxImage.Question) != MessageBoxResult.Yes)
		{
			return;
		}

		try
		{
			var journalEntries = new List<GLTrans>();

			// Shared by all credits in the run, so each application takes four consecutive line
			// numbers, e.g. 1-4, then 5-8.
			int currentJournalLine = 1;
			// Amount already applied to each open invoice by earlier credits in this run.
			var appliedToInvoices = new Dictionary<string, decimal>();
            
			foreach (CreditBalances creditBalance in SelectedRecords)
			{
				// An exception here, or in the two checks below, is thrown before anything is
				// saved, so the outer handler just logs and reports it.
				var fund = FundTable.Rows.FirstOrDefault(fnd => fnd.FundNumber.Equals(creditBalance.Acct1, StringComparison.OrdinalIgnoreCase));

				if (fund == null)
				{
					throw new Exception("Error Finding Fund: " + creditBalance.Acct1);
				}

				var undepositedFundAcct = _glAcctData.GetGlAcctsFromId(fund.UndepositedFundsLink);

				if (undepositedFundAcct == null)
				{
					throw new Exception("Error Finding Undeposited Funds Account For Fund: " + creditBalance.Acct1);
				}
				// The undeposited funds account must be in the same fund (Acct1) as the credit,
				// because both sides of the transfer post there.
				if(!undepositedFundAcct.Acct1.Equals(creditBalance.Acct1, StringComparison.OrdinalIgnoreCase))
				{
					throw new Exception("Error: Undeposited Funds Account For Fund " + creditBalance.Acct1 + " has incorrect Acct1");
				}

				//Since the credit balances are saved as a negative, switch it to positive
				decimal customerCredit = creditBalance.DueAmount ?? 0;
				// A null DueAmount becomes 0, so that credit applies nothing.
				if (customerCredit < 0)
				{
					customerCredit = -customerCredit;
				}

				//Iterate over the invoices to use the credit.
				foreach (OpenInvoices inv in creditBalance.OpenInvoicesTable.Rows.Where(wh => wh.Acct1.Equals(creditBalance.Acct1, StringComparison.OrdinalIgnoreCase)))
				{
					if (customerCredit <= 0)
					{
						break;
					}//End if there's no more credit to add
					ShowBusy((
						$"Applying {creditBalance.CustomerCode} invoice #{inv.InvoiceNbr} with bill code {inv.JobTypeCode}"));

					//Figure out how much to apply to the invoice
					string invoiceKey = $"{inv.SOEControlNbr}|{inv.TransactionId}|{inv.JobTypeCode}|{inv.CustomerCode}|{inv.Acct1}|{inv.Acct2}|{inv.Acct3}|{inv.Acct4}|{inv.Acct5}|{inv.Acct6}|{inv.Acct7}|{inv.Acct8}";
					// The key identifies an invoice across credits, so two credits of one customer
					// cannot both pay the same due amount.
					appliedToInvoices.TryGetValue(invoiceKey, out decimal alreadyApplied);
					// Example: a credit of 100 against an invoice due 60 applies 60 and leaves 40.
					// A later credit of 50 finds 60 already applied, computes 60 - 60 = 0 and
					// skips that invoice.
					decimal amountApplied = Math.Min(customerCredit, (inv.DueAmt ?? 0) - alreadyApplied);
					if (amountApplied <= 0)
					{
						continue;
					}

					// Each application takes its own control number, and all four of its entries
					// carry it as VoucherNbr.
					int soeControlNbr = await CogMsdbHelpers.GetNextSoeControlUpdateLocked(WahooConnection, "ARP", 0);

					//Make entry to take money out of the negative account
					GLTrans fromCR = new()
					{
						SOE = "ARP",
						SOEType = "BNK",
						Amount = -amountApplied,
						JrnlLine = currentJournalLine++,
						JrnlNbr = 0,
						PostBy = "Apply AR Credits",
						PostDate = DateTime.Today,
						EffDate = this.SelectedDate ?? DateTime.Today,
						InvoiceDate = creditBalance.InvoiceDate,
						InvoiceNbr = creditBalance.InvoiceNbr,
						Acct1 = undepositedFundAcct.Acct1,
						Acct2 = undepositedFundAcct.Acct2,
						Acct3 = undepositedFundAcct.Acct3,
						Acct4 = undepositedFundAcct.Acct4,
						Acct5 = undepositedFundAcct.Acct5,
						Acct6 = undepositedFundAcct.Acct6,
						Acct7 = undepositedFundAcct.Acct7,
						Acct8 = undepositedFundAcct.Acct8,
						Description = "Transfer Credit Balance From",
						CustomerCode = creditBalance.CustomerCode,
						TicketNbr = "Apply CR",
						JobTypeCode = creditBalance.JobTypeCode,
						VoucherNbr = soeControlNbr.ToString(),
						SOEControlNbr = creditBalance.SOEControlNbr,
						ReferenceId = creditBalance.TransactionId
					};

					// Positive AR entry on the credit's accounts, moving its negative balance
					// toward zero.
					GLTrans fromCRInverse = new()
					{
						SOE = "ARP",
						SOEType = "AR",
						Amount = amountApplied,
						JrnlLine = currentJournalLine++,
						JrnlNbr = 0,
						PostBy = "Apply AR Credits",
						PostDate = DateTime.Today,
						EffDate = this.SelectedDate ?? DateTime.Today,
						InvoiceDate = creditBalance.InvoiceDate,
						InvoiceNbr = creditBalance.InvoiceNbr,
						Acct1 = creditBalance.Acct1,
						Acct2 = creditBalance.Acct2,
						Acct3 = creditBalance.Acct3,
						Acct4 = creditBalance.Acct4,
						Acct5 = creditBalance.Acct5,
						Acct6 = creditBalance.Acct6,
						Acct7 = creditBalance.Acct7,
						Acct8 = creditBalance.Acct8,
						Description = "Transfer Credit Balance From",
						CustomerCode = creditBalance.CustomerCode,
						TicketNbr = "Apply CR",
						JobTypeCode = creditBalance.JobTypeCode,
						VoucherNbr = soeControlNbr.ToString(),
						SOEControlNbr = creditBalance.SOEControlNbr,
						ReferenceId = creditBalance.TransactionId
					};

					// Puts the amount back into the same undeposited funds account on the invoice
					// side, so the two BNK entries cancel out.
					GLTrans toInvoice = new()
					{
						SOE = "ARP",
						SOEType = "BNK",
						Amount = amountApplied,
						JrnlLine = currentJournalLine++,
						JrnlNbr = 0,
						PostBy = "Apply AR Credits",
						PostDate = DateTime.Today,
						EffDate = this.SelectedDate ?? DateTime.Today,
						InvoiceDate = inv.InvoiceDate,
						InvoiceNbr = inv.InvoiceNbr,
						Acct1 = undepositedFundAcct.Acct1,
						Acct2 = undepositedFundAcct.Acct2,
						Acct3 = undepositedFundAcct.Acct3,
						Acct4 = undepositedFundAcct.Acct4,
						Acct5 = undepositedFundAcct.Acct5,
						Acct6 = undepositedFundAcct.Acct6,
						Acct7 = undepositedFundAcct.Acct7,
						Acct8 = undepositedFundAcct.Acct8,
						Description = "Transfer Credit Balance To",
						CustomerCode = inv.CustomerCode,
						TicketNbr = "Apply CR",
						JobTypeCode = inv.JobTypeCode,
						VoucherNbr = soeControlNbr.ToString(),
						SOEControlNbr = inv.SOEControlNbr,
						ReferenceId = inv.TransactionId
					};

					// Negative AR entry on the invoice's accounts, lowering what is due. For 60
					// applied, the four amounts are -60, +60, +60 and -60, which sum to zero.
					GLTrans toInvoiceInverse = new GLTrans
					{
						SOE = "ARP",
						SOEType = "AR",
						Amount = -amountApplied,
						JrnlLine = currentJournalLine++,
						JrnlNbr = 0,
						PostBy = "Apply AR Credits",
						PostDate = DateTime.Today,
						EffDate = this.SelectedDate ?? DateTime.Today,
						InvoiceDate = inv.InvoiceDate,
						InvoiceNbr = inv.InvoiceNbr,
						Acct1 = inv.Acct1,
						Acct2 = inv.Acct2,
						Acct3 = inv.Acct3,
						Acct4 = inv.Acct4,
						Acct5 = inv.Acct5,
						Acct6 = inv.Acct6,
						Acct7 = inv.Acct7,
						Acct8 = inv.Acct8,
						Description = "Transfer Credit Balance To",
						CustomerCode = inv.CustomerCode,
						TicketNbr = "Apply CR",
						JobTypeCode = inv.JobTypeCode,
						VoucherNbr = soeControlNbr.ToString(),
						SOEControlNbr = inv.SOEControlNbr,
						ReferenceId = inv.TransactionId

					};

					// The remaining credit drops to zero at most, because amountApplied never
					// exceeds it; at zero the loop breaks on the next invoice.
					customerCredit -= amountApplied;
					appliedToInvoices[invoiceKey] = alreadyApplied + amountApplied;

					journalEntries.Add(toInvoiceInverse);
					journalEntries.Add(fromCRInverse);
					journalEntries.Add(toInvoice);
					journalEntries.Add(fromCR);
				} //End applying customer's balance to their open invoices
			} //End applying all selected customers balances

			//If we didn't do anything, let the user know
			if (journalEntries.Count == 0)
			{
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, "No credit balances were applied. Verify you have open invoices with the credited bill codes.", "No Valid Balances", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
			}

			//Sort by voucher number
			journalEntries.Sort((a, b) => string.Compare(a.VoucherNbr, b.VoucherNbr, StringComparison.OrdinalIgnoreCase));

            ShowBusy("Saving Journal");
            // The journal number is taken only after all entries are built, so a run that builds
            // nothing takes no journal number.
            int arpJournalNbr = await CogMsdbHelpers.GetNextJrnlNbrUpdateLocked(WahooConnection, "ARP", 0);
            JournalLock journalStatus = new JournalLock(WahooConnection, WpfWindow, Galteza.Data.Tables.MenuId.AcctsRecPosting);

            //If the next journal is already locked for some reason block the user.
            var (journalLocked, lockedMsg) = await journalStatus.LockAsync("ARP", arpJournalNbr);
            // Returns before any row is inserted, so a journal in use leaves the database
            // unchanged.
            if (!journalLocked)
            {
                HideBusy(true);
                WpfMessageBox.Show(WpfWindow, $"Journal {arpJournalNbr} is currently in use{Environment.NewLine}Unable to create journal. Canceling Apply.", "Journal in Use", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

			//Save it to the database
			foreach (var newEntry in journalEntries)
			{
				//Save it
				newEntry.WahooModified = WahooRecordStatus.Insert;
				// Set here because the journal number is not known while the entries are built.
				newEntry.JrnlNbr = arpJournalNbr;
				_updateTransTable.Rows.Add(newEntry);
			}

			// One transaction covers both the entries and the description, so either both are
			// saved or neither is.
			int transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
			try
			{
				await _updateTransTable.UpdateAsync(transId);
				var journalDescription = JournalDescriptionTable.NewRow(true);
				journalDescription.JrnlDescription = JournalDescriptionString;
				journalDescription.JrnlNbr = arpJournalNbr;
				journalDescription.SOE = "ARP";
				// The description row was added to this table by NewRow, and it is inserted under
				// the same transaction as the entries.
				await JournalDescriptionTable.UpdateAsync(transId);
				await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
			}
			catch
			{
				// Rolls back, unlocks the journal (the rethrow skips the unlock below) and rethrows
				// to the outer handler, which logs the error and shows it to the user.
				await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
				await journalStatus.UnlockAsync();
				throw;
			}

			//Unlock the journal now that we're done creating it.
			await journalStatus.UnlockAsync();

			HideBusy(true);
			WpfMessageBox.Show(WpfWindow, $"Created {journalEntries.Count} entries on Journal ARP:{arpJournalNbr}.{Environment.NewLine}Apply Credit Balances will close now.", "Selected Credit Balances Applied Successfully", MessageBoxButton.OK, MessageBoxImage.Information);
			WpfWindow.Close();
		}
		catch (Exception ex)
		{
			// Catches the fund and account exceptions thrown above, as well as failures rethrown
			// from the save.
			HideBusy(true);
			_logger?.LogError(ex, "There was an error applying the credit balances.");
			WpfMessageBox.Show(WpfWindow, $"There was an error applying the credit balances.", "Applying Balances Error", MessageBoxButton.OK, MessageBoxImage.Error, innerMostException: ex);
		}

	}

	public override async Task OnLoadedAsync(object passed)
	{
		try
		{
			await base.OnLoadedAsync(passed);
			ShowBusy("Loading Credit Balances");

			//Menu ID 27 is for Accounts Receivable Posting - Used to determine if the user can relock their own journal or if someone else is using it.
			RefreshUserSecurityRights(Galteza.Data.Tables.MenuId.AcctsRecPosting);
			WahooTableConfiguration(CreditBalancesTable);

			// Built from the date at load time; changing SelectedDate later does not update this
			// text.
			JournalDescriptionString = $"Apply credit balances {this.SelectedDate:MM/dd/yyyy}";

			// Turns off change notifications during the bulk load and turns them back on after the
			// read.
			CreditBalancesTable.Rows.SuppressChangeNotifications = true;
			// The inner query sums AR amounts from ARI and ARP rows for each control number,
			// customer, bill code and account set. The outer query keeps negative sums whose
			// control number also totals below zero per customer, ordered by invoice date.
			// TransactionId comes from ARI rows, or from the ReferenceId of ARP rows, and is -1
			// when there is none.
			string sqlQuery = "select * from (select MIN(InvoiceDate) AS InvoiceDate, MAX(InvoiceNbr) AS InvoiceNbr, CustomerCode, sum(Balance) as DueAmount, SOEControlNbr, " +
			                  "ISNULL(Max(TransactionId), -1) as TransactionId, JobTypeCode, Acct1, Acct2, Acct3,Acct4, Acct5, Acct6,Acct7,Acct8 from (select MIN(InvoiceDate) AS InvoiceDate, MAX(InvoiceNbr) AS InvoiceNbr, CustomerCode, " +
			                  "sum(Amount) as Balance, SOEControlNbr, MAX(case when soe='ARI' THEN TransactionId ELSE ISNULL(ReferenceId, -1) END) as TransactionId, JobTypeCode, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8 " +
			                  "from GLTrans where soe in ('ari', 'arp') and soetype = 'AR' Group by SOEControlNbr, CustomerCode, JobTypeCode, Acct1, Acct2, Acct3,Acct4, Acct5, Acct6,Acct7,Acct8) as j " +
			                  "Group by SOEControlNbr, CustomerCode, JobTypeCode, Acct1, Acct2, Acct3,Acct4, Acct5, Acct6,Acct7,Acct8) as I LEFT JOIN (SELECT CustomerCode, CustomerName FROM Customers) AS Cust " +
			                  "on Cust.CustomerCode = I.CustomerCode where DueAmount < 0 AND SOEControlNbr in (SELECT SOEControlNbr FROM gltrans WHERE SOE IN ('ARI', 'ARP') AND SOEType='AR' " +
			                  "GROUP BY SOEControlNbr, CustomerCode HAVING SUM(Amount) < 0) order by InvoiceDate, SOEControlNbr";
			await CreditBalancesTable.PrepareWahooQueryAndReadResults(sqlQuery);
			CreditBalancesTable.Rows.SuppressChangeNotifications = false;

			FundTable.Rows.SuppressChangeNotifications = true;
			WahooTableConfiguration(FundTable);
			await FundTable.PrepareWahooQueryAndReadResults("select * from Funds");

			//used to find fund number from acct link
			if (_glAcctData != null)
			{
				await _glAcctData.LoadDataAsync(WahooConnection);
				foreach (Funds fnd in FundTable.Rows)
				{
					// Funds whose linked account is not found keep the FundNumber they were loaded
					// with.
					var acct = _glAcctData.GetGlAcctsFromId(fnd.AccountLink);
					if (acct != null)
					{
						fnd.FundNumber = acct.Acct1;
					}
				}
			}

			FundTable.Rows.SuppressChangeNotifications = false;

			WahooTableConfiguration(_updateTransTable);
			WahooTableConfiguration(JournalDescriptionTable);
			// The query matches no rows; it only prepares an empty table for the description
			// insert.
			await JournalDescriptionTable.PrepareWahooQueryOnly("SELECT * FROM JrnlDscr WHERE JrnlDscrId=-1");
			await _updateTransTable.PrepareWahooQueryOnly("select * from GLTrans where TransactionId=-1");

			ShowBusy("Loading open invoices");
			//Preload the properties and lists in the credit balances so we don't have to load it later
			AvailableBalances.SuppressChangeNotifications = true;
			foreach (CreditBalances cust in CreditBalancesTable.Rows)
			{
				WahooTableConfiguration(cust.OpenInvoicesTable);
				cust.OpenInvoicesTable.Rows.SuppressChangeNotifications = true;
				// Single quotes are doubled because the code is placed inside a SQL string
				// literal.
				string safeCustomerCode = cust.CustomerCode?.Replace("'", "''");
				// Open invoices of this customer: groups with a positive due amount, on control
				// numbers whose whole ARI (AR or INV) and ARP AR total is still positive, with
				// EffDate on or before the selected date in yyyyMMdd form.
				string openInvoiceSqlQuery = $"select * from " +
				                             $"(select sum(ISNULL(Balance,0)) as DueAmt, SOEControlNbr, ISNULL(Max(TransactionId), -1) as TransactionId, " +
				                             $"JobTypeCode, CustomerCode, MAX(InvoiceNbr) AS InvoiceNbr, MIN(InvoiceDate) as InvoiceDate, MAX(EffDate) AS EffDate, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8 " +
				                             $"from (select sum(ISNULL(Amount,0)) as Balance, SOEControlNbr, MAX(case when soe='ARI' THEN TransactionId ELSE ISNULL(ReferenceId, -1) END) as TransactionId, JobTypeCode, CustomerCode, " +
				                             $"MAX(InvoiceNbr) AS InvoiceNbr, MIN(InvoiceDate) AS InvoiceDate, MAX(EffDate) AS EffDate, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8 " +
				                             $"from GLTrans where soe in ('ari', 'arp') and soetype = 'AR' and CustomerCode = '{safeCustomerCode}' Group by SOEControlNbr, JobTypeCode, TransactionId, CustomerCode, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8) " +
				                             $"as j Group by SOEControlNbr, JobTypeCode, TransactionId, CustomerCode, Acct1, Acct2, Acct3, Acct4, Acct5, Acct6, Acct7, Acct8) as I where SOEControlNbr in (Select il.SOEControlNbr from " +
				                             $"(select SOEControlNbr, sum(ISNULL(amount,0)) as DueAmt " +
				                             $"from GLTrans where (SOE = 'ARI' and SOEtype IN ('AR', 'INV')) or ( SOE = 'ARP' and SOEtype = 'AR') group by SOEControlNbr) as IL Where DueAmt > 0) AND DueAmt > 0 AND EffDate <= '{this.SelectedDate?.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}'";
				await cust.OpenInvoicesTable.PrepareWahooQueryAndReadResults(openInvoiceSqlQuery);
				cust.OpenInvoicesTable.Rows.SuppressChangeNotifications = false;
				// Credits without any open invoice are left out of the list and cannot be
				// selected.
				if (cust.OpenInvoicesTable.Rows.Count > 0)
				{
					AvailableBalances.Add(cust);
				}
			}
			AvailableBalances.SuppressChangeNotifications = false;

			//select all records on default to start
			foreach (var avail in AvailableBalances)
			{
				SelectedRecords.Add(avail);
			}

			HideBusy(true);

			//Let the user know they don't have any open invoices to apply the credit balances to
			if (AvailableBalances.Count == 0)
			{
				// Shown after HideBusy, and followed by closing the window, because with no
				// available credits there is nothing to apply.
				WpfMessageBox.Show(WpfWindow, "There are no open invoices to apply the credit balances to." + Environment.NewLine + "The window will now close.", "No Open Invoices", MessageBoxButton.OK, MessageBoxImage.Warning);
				IsLoadedCompleted = true;
				WpfWindow.Close();
			}
		}
		catch (Exception ex)
		{
			HideBusy(true);
			// Errors during load are logged and shown, and the window stays open.
			_logger?.LogError(ex, "Unable to load Apply Credit Balances.");
			WpfMessageBox.Show(WpfWindow, "Unable to load Apply Credit Balances.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, innerMostException: ex);
		}
	}

}
