/*
 * Loads open timecards and prepares them for import into payroll and invoice journals. The load
 * builds the merge-journal choices and reads fiscal, GL account and lookup tables. It then begins
 * a Wahoo transaction, groups timecard items by employee and validates each item before
 * committing. The import runs ProcessTransactions with the process date. If that fails, the open
 * transaction is rolled back and the journals are unlocked. WahooTrans carries the transaction
 * handle between these steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Galteza.Data;
using Galteza.Data.Enums;
using Galteza.Data.Extensions;
using Galteza.Data.Tables;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using SharedCode;
using WahooORM;
using WelraBex.Common;

namespace WelraBex.Modules.Payroll;

/// <summary>
///     Import My Work timecards into payroll and invoice journals
/// </summary>
public partial class ImportMyWorkViewModel : GaltezaBaseViewModel
{
	private readonly ILogger<ImportMyWorkViewModel> _logger;
	private readonly WahooTable<BnkTypes> _bankTypesTable = new();
	public SynchronizedObservableCollection<GLAccts> GlAccounts { get; } = new();
	public WahooTable<Funds> FundTable { get; } = new();
	public ObservableCollection<MergeJournal> PrMergeJournals { get; } = new();
	public ObservableCollection<MergeJournal> InvMergeJournals { get; } = new();
	private readonly TcRepositoryData _tcRepoData = new();
	/// <summary>
	/// Each read builds a new collection: PrTypes keeps the types with an empty Acct1, and
	/// PersonalPrTypes keeps the rest. Both are null when ViewPRTypesTable is null.
	/// </summary>
	public ObservableCollection<PRTypes>? PrTypes => _tcRepoData.ViewPRTypesTable
		?.Rows.Where(prt => string.IsNullOrEmpty(prt.Acct1)).ToObservableCollection();
	public ObservableCollection<PRTypes>? PersonalPrTypes => _tcRepoData.ViewPRTypesTable
		?.Rows.Where(prt => !string.IsNullOrEmpty(prt.Acct1)).ToObservableCollection();
	public SynchronizedObservableCollection<EmployeeTimeCardList> EmpTimeCardList { get; } = new();
	public WahooTable<OpenTimeCardDates> ImportDates { get; } = new();
	public WahooTable<TimeCardItem> EmpTimeCards { get; private set; } = new();
	private readonly WahooTable<GlAccrued> _accruedPayrollLinks = new();
	private WahooTable<Tci_Attachment> _empTciAttachments = new();
	public WahooTable<TCTemplates> TcTemplatesTable { get; } = new();
	public WahooTable<Equipmen> EquipmentTable { get; private set; } = new();
	public WahooTable<EquNotes> EquNotesTable { get; private set; } = new();
	public WahooTable<Inventor> InventoryTable { get; } = new();
	public WahooTable<W2TaxableWages> EmpBenefitRates { get; } = new();
	public WahooTable<WOLines> WorkLinesTable { get; } = new();
	public WahooTable<PRTypes> PRtypesTable { get; } = new();
	/// <summary>
	///     List of all PrTypes
	/// </summary>
	private SynchronizedObservableCollection<PRTypes> _allPrTypes = new();
	public WahooTable<WorkOrde> WorkOrderTable { get; private set; } = new();
	public WahooTable<JobTypes> JobTypeTable { get; } = new();
	private readonly GlAcctData _glAcctsData;
	private PRTypes _compTimePrType;
	private readonly List<JournalLock> _lockedJournalList = new();
	/// <summary>
	/// Holds the handle returned by the Begin call; 0 means no transaction has been recorded.
	/// </summary>
	public int WahooTrans = 0;
	/// <summary>
	/// Guards the RowPropertyChanged subscription in LoadDate.
	/// </summary>
	private bool _rowPropertyChangedAttached;
	public SynchronizedObservableCollection<GLAccts> DirectEquipmentAccounts { get; } = new();
	public SynchronizedObservableCollection<GLAccts> EcoAccounts { get; } = new();
	public SynchronizedObservableCollection<GLAccts> DirectInventoryAccounts { get; } = new();

	[ObservableProperty]
	private SynchronizedObservableCollection<PayrollInfo>? _payrollInfos;

    [ObservableProperty]
    private DateTime? _processDate;

	[ObservableProperty]
	private MergeJournal? selectedPrJournal;

	[ObservableProperty]
	private MergeJournal? selectedInvJournal;

	[ObservableProperty]
	private OpenTimeCardDates? selectedDate;

	[ObservableProperty]
	private EmployeeTimeCardList? selectedEmpTimeCard;

	[ObservableProperty]
	private PayrollInfo? selectedPri;

	[ObservableProperty]
	private ObservableCollection<object>? selectedTransactions = new();

	/// <summary>
	/// Chains to the parameterless constructor first. The parameterless constructor leaves _logger
	/// and _glAcctsData unset, and LoadDate reads _glAcctsData.
	/// </summary>
	public ImportMyWorkViewModel(ILogger<ImportMyWorkViewModel> logger, GlAcctData glAcct)
		: this()
	{
		_logger = logger;
		_glAcctsData = glAcct;
	}

	public ImportMyWorkViewModel()
	{
	}

	[RelayCommand]
	private async Task Import()
	{
		try
		{
			// With no process date, DateTime.MinValue is passed on, so ProcessTransactions must
			// cope with that value.
			await ProcessTransactions(ProcessDate.GetValueOrDefault(DateTime.MinValue));
		}
		catch (Exception err)
		{
			HideBusy(true);
			try
			{
				// Rollback is attempted only when a handle was recorded, while unlocking always
				// runs.
				if (WahooTrans != 0)
				{
					await WahooConnection.TransactionMaintAsync(WahooTrans, TransactionActionEnum.RollBack);
				}

				await UnlockAllJournals();
			}
			catch (Exception ex)
			{
				// A cleanup failure is only logged, so the original error still reaches the user
				// below.
				_logger?.LogError(ex, "There was an issue rolling back and unlocking the import timecard transaction.");
			}

			_logger?.LogError(err,"There was an issue importing timecards.");
			WpfMessageBox.Show(this.WpfWindow, "There was an issue importing timecards. Please try again.", "Import My Work Timecards", exception: err);
		}
	}

	[RelayCommand]
	private async Task LoadImportDateAsync()
	{
		// Without a process date nothing is loaded and the busy indicator is cleared.
		if (!ProcessDate.HasValue)
		{
			HideBusy(true);
			return;
		}

		await LoadTimecards();
	}

	private async Task LoadDate()
	{
		try
		{
			// Both lists are rebuilt, and each selection is reset to its "Create New" entry.
			BuildMergeJournalList(WahooConnection.SeekAll<JrnlDscr, object>("Jrnl_dscr_by_type", JournalTypes.Payroll), JournalTypes.Payroll);
			BuildMergeJournalList(WahooConnection.SeekAll<JrnlDscr, object>("Jrnl_dscr_by_type", JournalTypes.Invoice), JournalTypes.Invoice);
			await TimecardRepository.InitializeState(WahooConnection, _tcRepoData);
			FiscalTable.ReloadTable();
			// An empty fiscal table stops the load; the finally block clears the busy indicator
			// again.
			if (FiscalTable.Rows.Count == 0)
			{
				WpfMessageBox.Show(WpfWindow, "Fiscal Year is not ready. Contact Payroll Department.",
					"Import My Work Timecards", exception: null, button: MessageBoxButton.OK);
				HideBusy(true);
				return;
			}

			PRtypesTable.ReloadTable();

			GlAccounts.Clear(); GlAccounts.AddRange(_glAcctsData.AccountTable.Rows);
			// This exception goes to the outer catch, which shows the load error message.
			if (GlAccounts.Count == 0)
			{
				throw new Exception("Unable to load GL Accounts");
			}

			// The enclosing connection is disposed when this block ends, and ImportDates is read
			// through it.
			using (NewWahooConnection connection = WahooConnection.DefaultConnection.CreateEnclosingConnection())
			{
				try
				{
					WahooTrans = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
					_accruedPayrollLinks.ReloadTable(0, "accrued_payroll_links");
					// The first pay type with CompTimeFlag set, or null when there is none.
					_compTimePrType = (await CogMsdbHelpers.GetPrTypeList(WahooConnection, true)).FirstOrDefault(fd => fd.CompTimeFlag.GetValueOrDefault());
					ImportDates.ReloadTable(connection, "AllOpenTimeCardDates");
					if (ImportDates.Rows.Count == 0)
					{
						WpfMessageBox.Show(WpfWindow, "No TimeCards are available for import at this time", "Import My Work Timecards", exception: null, button: MessageBoxButton.OK);
						// Returning here rolls the transaction back instead of committing it, and the
						// finally block of the outer try still clears the busy indicator.
						await WahooConnection.TransactionMaintAsync(WahooTrans, TransactionActionEnum.RollBack);
						return;
					}

					WorkLinesTable.ReloadTable();
					PRtypesTable.ReloadTable();
					EmpBenefitRates.ReloadTable();
					FundTable.ReloadTable();
					WorkOrderTable.ReloadTable();
					EmpTimeCards.ReloadTable();

					// Items for employees 12, 12 and 40 give two groups, keyed 12 and 40.
					IEnumerable<IGrouping<int, TimeCardItem>> empTimecardGp = EmpTimeCards.Rows.GroupBy(tci => tci.EmpNbr);
					EmpTimeCardList.Clear();
					foreach (IGrouping<int, TimeCardItem> empGrp in empTimecardGp)
					{
						EmployeeTimeCardList employeeTimeCardList = new() {EmpNbr = empGrp.Key.ToString(),};
						EmpTimeCardList.Add(employeeTimeCardList);
						// When no EmpTcInfo is returned, the employee stays in the list with no
						// timecard items.
						EmpTcInfo? empTc = await EmpTcInfo.CreateOrSeekRecord(empGrp.Key, 0);
						if (empTc is null)
						{
							continue;
						}

						foreach (TimeCardItem tci in empGrp)
						{
                            // The shared record is assigned only to items that have none. Its
                            // EmpNbr is then aligned with the item.
                            tci.EmpTcInfo ??= empTc;
                            if (tci.EmpTcInfo?.EmpNbr != tci.EmpNbr)
							{
								if (tci.EmpTcInfo != null) tci.EmpTcInfo.EmpNbr = tci.EmpNbr;
							}
							// The name and department are copied from the list entry onto the
							// shared record.
							empTc.EmpName = employeeTimeCardList.EmployeeName;
							empTc.EmpDepartment = employeeTimeCardList.EmpDept;
							empTc.FilterB = true;
							tci.FilterB = true;
							tci.EmpNbr = empGrp.Key;
							employeeTimeCardList.TimeCardItems.Add(tci);
							// The temporary lists are emptied before ValidateTimecardItem runs for
							// this item.
							tci.TempWorkLinesList.Clear();
							tci.TempWorkOrderList.Clear();
							empTc.TempWorkLinesList.Clear();

							await ValidateTimecardItem(tci);

							// The row count is checked after each item is validated. An empty
							// table ends the load with a message.
							if (EmpTimeCards.Rows.Count == 0)
							{
								WpfMessageBox.Show(this.WpfWindow!, "No TimeCards are available for import at this time", "Import My Work Timecards", exception: null, button: MessageBoxButton.OK);
								HideBusy(true);
								return;
							}
						}

						// Set once per employee, after all of that employee's items are handled.
						empTc.HasWarningsEmp = true;
					}

					// This handler is subscribed on the first load only, so repeated loads do not
					// add more handlers to the same table.
					if (!_rowPropertyChangedAttached)
					{
						// The "as" cast passes null when the list is not a WahooTable of
						// TimeCardItem.
						EmpTimeCards.RowPropertyChanged += async (current, previous, list) => await EmpTimeCards_RowPropertyChanged(current, previous, list as WahooTable<TimeCardItem>);
						_rowPropertyChangedAttached = true;
					}

					// Commit happens only after every employee group has been processed.
					await WahooConnection.TransactionMaintAsync(WahooTrans, TransactionActionEnum.Commit);
				}
				catch (Exception ex)
				{
					// Rollback, then rethrow, so the outer catch shows and logs the error.
					await WahooConnection.TransactionMaintAsync(WahooTrans, TransactionActionEnum.RollBack);
					throw;
				}
			}
		}
		catch (Exception err)
		{
			WpfMessageBox.Show(this.WpfWindow!, "Unable to load selected Journal Entries to import", "Import My Work Timecards", exception: err, button: MessageBoxButton.OK);
			_logger?.LogError(err, "");
		}
		finally
		{
			HideBusy(true);
		}
	}

	/// <summary>
	/// Revalidates every item of the employee, then sets both employee flags to true.
	/// </summary>
	public async Task OnSelectionChanged(EmployeeTimeCardList emp)
	{
		if (emp.TimeCardItems != null)
		{
			foreach (TimeCardItem tci in emp.TimeCardItems)
			{
				await ValidateTimecardItem(tci);
			}
		}

		emp.HasErrorsEmp = true;
		emp.HasExtraRateEmp = true;
	}

	public async Task ValidateSelectedEmployee()
	{
		// With no employee selected there is nothing to validate.
		if (SelectedEmpTimeCard is null)
		{
			return;
		}

		await OnSelectionChanged(SelectedEmpTimeCard);
	}

	private static string GetSortString(GLTrans glt)
	{
		// The sort key is the last 8 characters of the zero-padded employee number followed by a
		// 10-digit control number. For example, EmpNbr "123" with control 45 gives "00000123" +
		// "0000000045". An empty EmpNbr becomes "ZZZZZZZZ", which sorts after digit keys in
		// ordinal order.
		string empKey = "00000000000" + glt.EmpNbr;
		if (string.IsNullOrEmpty(glt.EmpNbr)) empKey = "ZZZZZZZZZ";
		string controlKey = "00000000000" + Convert.ToInt32(glt.SOEControlNbr).ToString("D10");
		return empKey[^8..] + controlKey[^10..];
	}

	/// <summary>
	///     Prepare the Merge Journal list by comparing internal list with journal to display
	/// </summary>
	/// <param name="existingJournals">Full list of Journal</param>
	/// <param name="journalType">The journal grouping or module name</param>
	private void BuildMergeJournalList(IEnumerable<JrnlDscr> existingJournals, JournalTypes journalType)
	{
		// Journal number 0 with a hidden number marks the "Create New" entry placed first in the
		// list.
		MergeJournal newJournal = new()
		{
			JrnlNbr = 0,
			ShowJrnlNbr = false
		};
		// Journal types other than Payroll and Invoice change neither list.
		switch (journalType)
		{
			case JournalTypes.Payroll:
				PrMergeJournals.Clear();
				newJournal.JrnlDescription = "Create New PR Journal";
				PrMergeJournals.Add(newJournal);
				SelectedPrJournal = newJournal;
				break;
			case JournalTypes.Invoice:
				InvMergeJournals.Clear();
				newJournal.JrnlDescription = "Create New INV Journal";
				InvMergeJournals.Add(newJournal);
				SelectedInvJournal = newJournal;
				break;
		}
		
		// Existing journals follow the "Create New" entry, in the order they are enumerated.
		foreach (JrnlDscr existJrnl in existingJournals)
		{
			MergeJournal mergeJournal = new()
			{
				JrnlNbr = existJrnl.JrnlNbr,
				JrnlDescription = existJrnl.JrnlDescription,
				ShowJrnlNbr = true
			};
			switch (journalType)
			{
				case JournalTypes.Payroll:
					PrMergeJournals.Add(mergeJournal);
					break;
				case JournalTypes.Invoice:
					InvMergeJournals.Add(mergeJournal);
					break;
			}
		}
	}
}
