/*
 * Builds payroll direct deposit and prenote ACH files from database rows and writes them to a text
 * file the user picks. On load it reads payrolls from the last month, all PrFile rows with their
 * PrDeds rows, Address rows that carry deposit accounts, and all BankAccountInfo rows; the PrDeds
 * and Address accounts become prenote entries in PrenoteInfoList. Selecting a payroll runs
 * GetPayrollDirectDepositData, which sets _selectedBankAccountInfo from the payroll's
 * BankAccountId and fills DirectDepositInfoList and SelectedEmpsForDirectDeposit from that
 * payroll's DedHist rows. Both create commands call BuildAchFileForDirectDeposit, which validates,
 * builds one file header and one PPD batch, and returns the file with a total and an entry count.
 * A payroll must be selected and loaded first, because the builder refuses to run while
 * _selectedBankAccountInfo is null.
 */
using Microsoft.Extensions.Logging;
using WelraBex.Common;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WahooORM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Win32;
using Galteza.Data.Common;

namespace WelraBex.Modules.Payroll;

public partial class DirectDepositViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Employee rows read once on load; GetPayrollDirectDepositData looks up each DedHist row's
    /// EmpNbr here, and OnLoadedAsync fills each row's PrDedsList.
    /// </summary>
    private readonly WahooTable<PrFile> _prFileTable = new();
    /// <summary>
    /// Address rows that have both a DD routing number and a DD account number; OnLoadedAsync turns
    /// each one into a prenote entry.
    /// </summary>
    private readonly WahooTable<Address> _addressTable = new();
    /// <summary>
    /// Set by GetPayrollDirectDepositData from the selected payroll's BankAccountId.
    /// BuildAchFileForDirectDeposit stops when it is null and takes every header value, batch value
    /// and offset-account value from it.
    /// </summary>
    private BankAccountInfo _selectedBankAccountInfo;

    /// <summary>
    /// All BankAccountInfo rows, read at the end of OnLoadedAsync and searched by BankAccountInfoId
    /// whenever a payroll is selected.
    /// </summary>
    private readonly WahooTable<BankAccountInfo> _bankAccountInfoTable =  new();

    [ObservableProperty] private DateTime? minimumDirectDepositEffDate;
    /// <summary>
    /// Goes into the batch header as the effective entry date and into both file names. Direct
    /// deposits require a date after today. Prenotes do not check it, so a null date reaches the
    /// header as DateTime.MinValue through GetValueOrDefault.
    /// </summary>
    [ObservableProperty] private DateTime? directDepositEffDate;
    /// <summary>
    /// Cutoff for the initial payroll query: the date one month before today. Only payrolls paid on
    /// or after it are listed until LoadAllPayrollAsync runs.
    /// </summary>
    private DateTime _loadDate;
    /// <summary>
    /// Set to "DirectDeposit" by both load paths.
    /// </summary>
    [ObservableProperty] private String state;

    /// <summary>
    /// Holds DirectDepositInfo objects typed as object. The builder casts every item, so any other
    /// type throws InvalidCastException. GetPayrollDirectDepositData fills it, and the builder adds
    /// and later removes the company offset entry.
    /// </summary>
    [ObservableProperty] private ObservableCollection<object> selectedEmpsForDirectDeposit;
    /// <summary>
    /// Recipients read by the prenote path of BuildAchFileForDirectDeposit, cast to
    /// DirectDepositInfo in the same way.
    /// </summary>
    [ObservableProperty] private ObservableCollection<object> selectedEmpsForPrenote;

    /// <summary>
    /// Gets the data table backing the list of payroll information.
    /// </summary>
    public WahooTable<PayrollInfo> PayrollInfoTable { get; } = new() ;


    /// <summary>
    /// Assigning a new value runs OnSelectedPayrollInfoChanged, which reloads the deposit lists for
    /// that payroll.
    /// </summary>
    [ObservableProperty]
    private PayrollInfo? _selectedPayrollInfo;

    /// <summary>
    /// Deposit rows for the selected payroll. It is created on the first selection and is null
    /// before that, which is why most uses go through ?.
    /// </summary>
    public SynchronizedObservableCollection<DirectDepositInfo>? DirectDepositInfoList { get; set; }

    /// <summary>
    /// OnLoadedAsync adds to this collection without a null check, so it must hold a collection
    /// before loading runs.
    /// </summary>
    public SynchronizedObservableCollection<DirectDepositInfo>? PrenoteInfoList { get; set; }

    /// <summary>
    /// Every use goes through ?., so a view model built without this constructor logs nothing.
    /// </summary>
    private readonly ILogger<DirectDepositViewModel> _logger;

    #region Constructors
    /// <summary>
    /// Runs the parameterless constructor first, then stores the logger.
    /// </summary>
    public DirectDepositViewModel(ILogger<DirectDepositViewModel> logger) : this()
    {
        _logger = logger;
    }
    #endregion

    #region Commands
    /// <summary>
    /// Generates an Ach Prenote file
    /// </summary>
    [RelayCommand]
    private void CreatePrenoteFile()
    {
        // The busy indicator is shown before any check, so each early return below hides it before
        // leaving.
        try
        {
            ShowBusy("Creating Prenote file");
            // The builder checks only the bank account, so a missing payroll selection is caught
            // here.
            if (SelectedPayrollInfo is null)
            {
                WpfMessageBox.Show(WpfWindow, "You must select a Payroll before creating a Prenote file.", "No Payroll Selected", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                HideBusy(true);
                return;
            }

            // true selects the prenote path: entries come from SelectedEmpsForPrenote with zero
            // amounts, and no effective date check is made. A null result means the builder has
            // already shown its own message.
            var achFileDetails = BuildAchFileForDirectDeposit(true);

            if (achFileDetails == null)
            {
                HideBusy(false);
                return;
            }

            // Item1 is the AchFile; Generate turns it into the text that is written to disk.
            var file = achFileDetails.Item1.Generate();

            // The default name is "ACHPrenote" followed by the effective date as yyMMdd.
            var saveFileDialog = new SaveFileDialog()
            {
                DefaultExt = ".txt",
                FileName = "ACHPrenote" + DirectDepositEffDate.GetValueOrDefault().ToString("yyMMdd") + ".txt",
                Filter = "Text documents (.txt)|*.txt",
                ClientGuid = FileDialogGuids.DirectDeposit,
            };

            // ShowDialog returns bool?, and any value other than true (cancel or close) stops
            // without writing.
            var result = saveFileDialog.ShowDialog();

            if (result != true)
            {
                HideBusy(false);
                return;
            }

            // WriteAllText replaces any existing file at the chosen path.
            File.WriteAllText(saveFileDialog.FileName, file);
            WpfMessageBox.Show(WpfWindow, "Prenote file successfully created.", "Save Complete", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            // Failures in building, generating or writing all end up here.
            _logger?.LogError(ex, "There was an issue with creating the prenote file.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with creating the prenote file. Please try again.", "Issue Creating Prenote File", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            HideBusy(true);
        }
        // Reached after both a successful save and a caught exception.
        HideBusy(false);
    }

    /// <summary>
    /// Generates an Ach DirectDeposit file
    /// </summary>
    [RelayCommand]
    private void CreateDirectDepositFile()
    {
        
        // Follows the same pattern as the prenote command, but with the direct deposit path of the
        // builder.
        try
        {
            ShowBusy("Creating direct deposit file.");

            if (SelectedPayrollInfo is null)
            {
                WpfMessageBox.Show(WpfWindow, "Select a Payroll before creating a Direct Deposit file.", "No Payroll Selected", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                HideBusy(true);
                return;
            }

            // false selects the direct deposit path: it requires an effective date after today,
            // uses the entries' real amounts, and adds the company offset entry when the bank is
            // configured for it.
            var achFileDetails = BuildAchFileForDirectDeposit(false);

            if (achFileDetails == null)
            {
                HideBusy(false);
                return;
            }

            var achFileText = achFileDetails.Item1.Generate();

            // The name uses the current culture's short date with '/' removed. A M/d/yyyy pattern
            // therefore runs month, day and year digits together, while a culture with other
            // separators keeps them in the name.
            var saveFileDialog = new SaveFileDialog()
            {
                DefaultExt = ".txt",
                FileName = "ACH" + DirectDepositEffDate.GetValueOrDefault().ToShortDateString().Replace("/", "") + "PRID" + SelectedPayrollInfo?.PayrollID + ".txt",
                Filter = "Text documents (.txt)|*.txt",
                ClientGuid = FileDialogGuids.DirectDeposit,
            };

            // The dialog result is checked the same way as for the prenote file: anything other
            // than true means nothing is written.
            var result = saveFileDialog.ShowDialog();

            if (result != true)
            {
                //user has cancelled file save dialog
                HideBusy(false);
                return;
            }

            File.WriteAllText(saveFileDialog.FileName, achFileText);
            // Item2 is the sum of all entries except the "000" offset entry, formatted as currency
            // in the current culture. Item3 counts every entry in the batch, including the offset
            // entry when one was added.
            WpfMessageBox.Show(WpfWindow, $"The direct deposit file totaling {achFileDetails.Item2:C} with {achFileDetails.Item3} direct deposit entries was created successfully.", "Direct deposit file created successfully", MessageBoxButton.OK, MessageBoxImage.Information);

        }
        catch (Exception ex)
        {
            // Hides busy before logging; HideBusy(false) still runs below after the catch.
            HideBusy(true);
            _logger?.LogError(ex, "There was an issue with creating the direct deposit file.");
            WpfMessageBox.Show(WpfWindow, "There was an issue with creating the direct deposit file. Please try again.", "Issue Creating Direct Deposit File", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
        HideBusy(false);
    }

    [RelayCommand]
    private void Cancel()
    {
        // Closes the window that hosts this view model.
        WpfWindow.Close();
    }

    [RelayCommand]
    private async Task LoadAllPayrollAsync()
    {
        // Reloads the payroll list without the one-month cutoff that OnLoadedAsync applies.
        ShowBusy("Please wait while the direct deposit information is being loaded");

        State = "DirectDeposit";

        // Row change notifications are turned off during the bulk read and turned back on
        // afterwards.
        PayrollInfoTable.Rows.SuppressChangeNotifications = true;
        // The join with dedhist, together with "empnbr is not null", keeps only payrolls that have
        // at least one DedHist row. distinct collapses the many DedHist rows of one payroll into a
        // single row.
        await PayrollInfoTable.PrepareWahooQueryAndReadResults(
            "SELECT distinct PayDate, Description, LowEarningsEffDate, HighEarningsEffDate, PayrollInfo.PayrollID, BankAccountId FROM PayrollInfo " +
            "left join (select * from dedhist) as dh on payrollinfo.PayrollID = dh.PayrollID " +
            "where empnbr is not null " +
            "order by PayDate Desc, Description Desc");
        PayrollInfoTable.Rows.SuppressChangeNotifications = false;

        // Clears the deposit lists so rows from an earlier selection cannot go into a file for a
        // different payroll.
        DirectDepositInfoList?.Clear();
        // Accessed without a null check, so the collection must already exist.
        SelectedEmpsForDirectDeposit.Clear();

        (WpfWindow as DirectDepositWindow)?.PayrollDataGrid.ClearFilters();
        

        HideBusy(false);
    }
    #endregion

    #region Validate Data
    /// <summary>
    /// Validates if routing number and account number are present.
    /// </summary>
    /// <param name="selectedRecipients"></param>
    /// <returns></returns>
    private bool ValidateEmployeeInfo(ObservableCollection<object> selectedRecipients)
    {
        // An empty selection stops with a message before any recipient is checked.
        if (!selectedRecipients.Any())
        {
            WpfMessageBox.Show(WpfWindow, "You must select at least one recipient before creating a Direct Deposit or Prenote file.", "No Recipient Selected", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return false;
        }

        // Every item is cast to DirectDepositInfo. The first recipient that fails a check shows
        // one message and ends validation.
        foreach (DirectDepositInfo rd in selectedRecipients)
        {
            // RoutingNumber has already had its leading account-type letter removed when the entry
            // was built.
            if (string.IsNullOrEmpty(rd.RoutingNumber))
            {
                WpfMessageBox.Show(WpfWindow, "Recipient with code " + rd.EmployeeNumber + " is missing a routing number. Please add a routing number and try again.", "Missing Routing Number", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // Only the length is checked. For example, a stored "C123456789" becomes "123456789"
            // and passes with 9 characters, while a value of 8 or 10 characters fails.
            if (rd.RoutingNumber.Length != 9)
            {
                WpfMessageBox.Show(WpfWindow, "Recipient with code " + rd.EmployeeNumber + " has an invalid bank routing number for Direct Deposit. " + Environment.NewLine + "The Bank routing number for Direct Deposit must start with a C (for checking) or an S (for savings) account " + Environment.NewLine + "followed by a nine digit routing number.", "Cannot save", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            // The account number is checked only for presence.
            if (string.IsNullOrEmpty(rd.AccountNumber))
            {
                WpfMessageBox.Show(WpfWindow, "Recipient with code " + rd.EmployeeNumber + " is missing an account number. Please add an account number and try again.", "Missing Account Number", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        // Reached only when every recipient has passed all three checks.
        return true;
    }

    /// <summary>
    /// Returns the file, the total sent and the entry count, or null after showing a message.
    /// Checks run in this order: bank selected, effective date (direct deposit only), bank ACH
    /// settings, then recipients. The first failure stops the build.
    /// </summary>
    private Tuple<AchFile, decimal, int> BuildAchFileForDirectDeposit(bool isPrenote)
    {
        // Null until a payroll has been selected and its bank account found.
        if (_selectedBankAccountInfo is null)
        {
            WpfMessageBox.Show(WpfWindow, "Please select a Financial Institution to create the " + (isPrenote ? "prenote" : "direct deposit") + " file for.", "No Financial Institution selected", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return null;
        }

        if (isPrenote == false)
        {
            // For direct deposits, an effective date that is missing or not after today is
            // rejected. Prenotes skip this check because they move no money.
            if (DirectDepositEffDate is null || DirectDepositEffDate.Value.Date <= DateTime.Today)
            {
                WpfMessageBox.Show(WpfWindow, "Please choose an effective date that is later than today.", "Invalid effective date", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return null;
            }
        }

        // VerifyDirectDepositSettings first shows its own message for the first missing field, and
        // then this general message follows it.
        if (VerifyDirectDepositSettings(_selectedBankAccountInfo) is false)
        {
            WpfMessageBox.Show(WpfWindow, "The selected Financial Institution failed the ACH settings validation for one or more fields." + Environment.NewLine + "Please go to the ACH settings for the selected Financial Institution and verify that all of the required information is filled in.", "Failed ACH settings validation", MessageBoxButton.OK, MessageBoxImage.Error);
            return null;
        }

        // Stays 0 for prenotes, which carry no money.
        decimal totalAmountToSend = default;
        int recipientCount;
        // A null IncludeAchBlocking setting is treated as false.
        var achFile = new AchFile()
        {
            FillAchBlock = _selectedBankAccountInfo.IncludeAchBlocking ?? false
        };

        // ImmediateDestination and ImmediateOrigin are known to be non-empty here because of the
        // settings check above.
        var fileHeader = new FileHeader()
        {
            ImmediateDestination = _selectedBankAccountInfo.ImmediateDestination,
            ImmediateOrigin = _selectedBankAccountInfo.ImmediateOrigin,
            ImmediateDestinationName = _selectedBankAccountInfo.ImmediateDestinationName,
            ImmediateOriginName = _selectedBankAccountInfo.ImmediateOriginName,
            ReferenceCode = _selectedBankAccountInfo.ReferenceCode
        };

        // Both file types use class code PPD; only EntryDescription tells a prenote batch from a
        // payroll batch.
        var batchHeader = new BatchHeader()
        {
            CompanyName = _selectedBankAccountInfo.CompanyName,
            CompanyDiscreationaryData = _selectedBankAccountInfo.CompanyDiscretionaryData,
            CompanyId = _selectedBankAccountInfo.CompanyIdentification,
            EffectiveEntryDate = DirectDepositEffDate.GetValueOrDefault(),
            OriginatingDfiIdentification = _selectedBankAccountInfo.OriginatingDfiIdentification ?? string.Empty,
            EntryDescription = isPrenote ? "PRENOTE" : "PAYROLL",
            StandardEntryClassCode = "PPD"
        };

        // Every entry, including any offset entry, goes into this single batch.
        var batch = new Batch()
        {
            Header = batchHeader,
        };

        if (isPrenote)
        {
            // Recipients are validated only after the headers are built, so a failure simply
            // discards them.
            if (!ValidateEmployeeInfo(SelectedEmpsForPrenote))
                return null;

            // A copy of the selection, so the loop does not depend on later changes to the bound
            // collection.
            List<DirectDepositInfo> recipientData = SelectedEmpsForPrenote.Cast<DirectDepositInfo>().ToList();
            foreach (DirectDepositInfo rd in recipientData)
            {
                EntryDetail entryDetail = new EntryDetail();

                //this is done here instead of the DirectDepositInfo class since there is no manipulating that class
                if (rd.DeductionAmount < 0)
                {
                    // Flips the sign in place on the shared object, so the change stays in the
                    // displayed list. Prenote entries ignore the amount anyway.
                    rd.DeductionAmount *= -1;
                }

                // Prenote entries always carry a zero amount. Their transaction codes are the
                // prenote credit codes set on load.
                entryDetail.Amount = default;
                entryDetail.TransactionCode = rd.TransactionCodeEnum;
                entryDetail.DfiAccountNumber = rd.AccountNumber ?? string.Empty;
                entryDetail.IndividualIdentificationNumber = rd.EmployeeNumber ?? string.Empty;
                // Uses the first letter of the first name, or an empty string when there is no
                // first name.
                entryDetail.DiscretionaryData = !string.IsNullOrEmpty(rd.EmployeeFirstName) ? rd.EmployeeFirstName.Substring(0, 1) : string.Empty;
                entryDetail.IndividualName = rd.EmployeeLastName ?? string.Empty;
                entryDetail.ReceivingDfiIdentification = rd.RoutingNumber ?? string.Empty;

                var ach_operator_trace_number = _selectedBankAccountInfo.RoutingNumberOfAchOperator;

                if (string.IsNullOrEmpty(ach_operator_trace_number))
                {
                    ach_operator_trace_number = "        "; //an ach operator's routing number is 8 spaces 
                }

                //in order to get unique values for the TraceNumber property in the entry detail, use the bank's ach operator routing number along with the count of the entries in the batch
                entryDetail.TraceNumber = ach_operator_trace_number + (batch.Entries.Count + 1);

                // The trace number is the prefix plus the 1-based position of the entry. For
                // example, prefix "12345678" on the third entry gives "123456783".
                batch.Entries.Add(entryDetail);
            }
            // The count of prenote recipients added to the batch.
            recipientCount = recipientData.Count;
        }
        else
        {
            // Validation runs before the offset entry is added, so the offset entry's bank routing
            // and account numbers are not checked by it.
            if (!ValidateEmployeeInfo(SelectedEmpsForDirectDeposit))
                return null;

            //create a note/offset entry because payroll file is individual checks, so multiple transactions
            //in an Ach file are needed. One transaction will be for the company account
            //and the other will be for the employees direct deposit account.
            //See debit and credit rules here https://achdevguide.nacha.org/ach-file-balancing

            DirectDepositInfo checkingAccountOffsetEntry = new DirectDepositInfo();
            
            // When IncludeCreditEntry is false or null, the empty offset object is never added,
            // and the Remove calls after the loop find nothing to remove.
            if (_selectedBankAccountInfo.IncludeCreditEntry ?? false)
            {
                // The company account is debited from checking unless AccountType equals 2, in
                // which case savings is debited.
                TransactionCode transactionCode = TransactionCode.CheckingDebit;

                if (_selectedBankAccountInfo.AccountType.Equals(2))
                {
                    transactionCode = TransactionCode.SavingsDebit;
                }

                // "000" marks the offset entry, so it can be left out of the total computed at the
                // end.
                checkingAccountOffsetEntry.EmployeeNumber = "000";
                checkingAccountOffsetEntry.EmployeeLastName = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(_selectedBankAccountInfo.CompanyName ?? string.Empty);
                checkingAccountOffsetEntry.RoutingNumber = _selectedBankAccountInfo.RoutingNumber;
                checkingAccountOffsetEntry.AccountNumber = _selectedBankAccountInfo.AccountNumber;
                // The debit equals the sum of absolute amounts. For example, entries of 100.00 and
                // -50.00 give -150.00 here, which the loop below turns into 150.00 with a debit
                // code.
                checkingAccountOffsetEntry.DeductionAmount = SelectedEmpsForDirectDeposit.Sum(dd => Math.Abs(((DirectDepositInfo)dd).DeductionAmount)) * -1; //Get total amount so it can be debited from the company ('CO') account
                checkingAccountOffsetEntry.IsSelected = true;
                checkingAccountOffsetEntry.TransactionType = "Employer Direct Deposit";
                checkingAccountOffsetEntry.TransactionCodeEnum = transactionCode;

                // Added to both lists, so it is included in the snapshot below and is written to
                // the batch as the last entry.
                DirectDepositInfoList?.Add(checkingAccountOffsetEntry);
                SelectedEmpsForDirectDeposit.Add(checkingAccountOffsetEntry); 
            }

            // Snapshot taken after the offset entry was added; it keeps that entry even after the
            // removals below.
            List<DirectDepositInfo> recipientData = SelectedEmpsForDirectDeposit.Cast<DirectDepositInfo>().ToList();

            foreach (DirectDepositInfo rd in recipientData)
            {
                EntryDetail entryDetail = new EntryDetail();

                //this is done here instead of the DirectDepositInfo class since there is no manipulating that class
                if (rd.DeductionAmount < 0)
                {
                    // Amounts are always positive in the file, and the direction comes from the
                    // transaction code. The flip is made on the shared objects, so a second build
                    // sees them already positive.
                    rd.DeductionAmount *= -1;
                }

                // Unlike prenotes, the positive deduction amount is sent.
                entryDetail.Amount = rd.DeductionAmount;
                entryDetail.TransactionCode = rd.TransactionCodeEnum;
                entryDetail.DfiAccountNumber = rd.AccountNumber ?? string.Empty;
                entryDetail.IndividualIdentificationNumber = rd.EmployeeNumber ?? string.Empty;
                entryDetail.DiscretionaryData = !string.IsNullOrEmpty(rd.EmployeeFirstName) ? rd.EmployeeFirstName.Substring(0, 1) : string.Empty;
                entryDetail.IndividualName = rd.EmployeeLastName ?? string.Empty;
                entryDetail.ReceivingDfiIdentification = rd.RoutingNumber ?? string.Empty;

                var ach_operator_trace_number = _selectedBankAccountInfo.RoutingNumberOfAchOperator;

                if (string.IsNullOrEmpty(ach_operator_trace_number))
                {
                    ach_operator_trace_number = "        "; //an ach operator's routing number is 8 spaces 
                }

                //in order to get unique values for the TraceNumber property in the entry detail, use the bank's ach operator routing number along with the count of the entries in the batch
                entryDetail.TraceNumber = ach_operator_trace_number + (batch.Entries.Count + 1);

                // Trace numbering here follows the same rule as the prenote path.
                batch.Entries.Add(entryDetail);
            }

            //Remove the checkingAccountOffsetEntry from UI so it doesn't display in the datagrid for when we are saving the file.
            DirectDepositInfoList?.Remove(checkingAccountOffsetEntry);
            // Takes the offset entry out of the bound selection again; recipientData still holds
            // it.
            SelectedEmpsForDirectDeposit.Remove(checkingAccountOffsetEntry);

            // Includes the offset entry when one was added.
            recipientCount = recipientData.Count;

            //the sum requires the additional checkingAccountOffsetEntry to be in the list otherwise the batch will not balance
            //this will result in a failure on the bank generated report, so this sum is calculated here
            totalAmountToSend = recipientData.Where(dr => dr.EmployeeNumber != "000").Sum(dr => dr.DeductionAmount);
        }

        // The file holds exactly one batch, and its header is set after the batch is added.
        achFile.Batches.Add(batch);
        achFile.Header = fileHeader;

        // Item1 is the file, Item2 the total and Item3 the entry count.
        return new Tuple<AchFile, decimal, int>(achFile, totalAmountToSend, recipientCount);
    }
    
    /// <summary>
    /// check that all values are filled in so the Ach file created is valid
    /// </summary>
    /// <param name="bankAccountToVerify"></param>
    /// <param name="suppressMessage"></param>
    /// <returns></returns>
    private bool VerifyDirectDepositSettings(BankAccountInfo bankAccountToVerify, bool suppressMessage = false)
    {
        // Fields are checked in this order, and the first empty one decides the result. With
        // suppressMessage true the same checks run without showing messages.
        if (string.IsNullOrEmpty(bankAccountToVerify.ImmediateDestination))
        {
            if (!suppressMessage)
                WpfMessageBox.Show(WpfWindow, "The immediate destination is missing for this Financial Institution." + Environment.NewLine + "Please check the ACH settings for the selected Financial Institution and make sure the immediate destination is filled in.", "Missing ACH information", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            return false;
        }

        if (string.IsNullOrEmpty(bankAccountToVerify.ImmediateOrigin))
        {
            if (!suppressMessage)
                WpfMessageBox.Show(WpfWindow, "The immediate origin is missing for this Financial Institution." + Environment.NewLine + "Please check the Financial Institution settings for the selected bank account and make sure the immediate origin is filled in.", "Missing ACH information", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            return false;
        }

        if (string.IsNullOrEmpty(bankAccountToVerify.CompanyName))
        {
            if (!suppressMessage)
                WpfMessageBox.Show(WpfWindow, "The company name is missing for this Financial Institution." + Environment.NewLine + "Please check the ACH settings for the selected Financial Institution and make sure the company name is filled in.", "Missing ACH information", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            return false;
        }

        if (string.IsNullOrEmpty(bankAccountToVerify.CompanyIdentification))
        {
            if (!suppressMessage)
                WpfMessageBox.Show(WpfWindow, "The company identification information is missing for this Financial Institution." + Environment.NewLine + "Please check the ACH settings for the selected bank account and make sure the company identification field is filled in.", "Missing ACH information", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            return false;
        }

        if (string.IsNullOrEmpty(bankAccountToVerify.OriginatingDfiIdentification))
        {
            if (!suppressMessage)
                WpfMessageBox.Show(WpfWindow, "The originating dfi identification is missing for this Financial Institution." + Environment.NewLine + "Please check the ACH settings for the selected Financial Institution and make sure the originating dfi identification field is filled in.", "Missing ACH information", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            return false;
        }

        // true only when all five fields are non-empty.
        return true;
    }
    #endregion

    #region Payroll Debit Deposit Data Filter
    /// <summary>
    /// Rebuilds the deposit lists for one payroll. It picks the payroll's bank account, makes one
    /// entry per DedHist row that has both SParam1 and SParam2, and then adds one entry per bank
    /// address from the grouped sums. An unknown employee or deduction code clears both lists and
    /// stops.
    /// </summary>
    private async Task GetPayrollDirectDepositData(PayrollInfo selectedPayrollInfo)
    {
        // The list is created on first use and reused after that.
        DirectDepositInfoList ??= new SynchronizedObservableCollection<DirectDepositInfo>();
        DirectDepositInfoList.Clear();
        SelectedEmpsForDirectDeposit.Clear();

        // When no bank matches, _selectedBankAccountInfo becomes null, so any later build stops at
        // its first check.
        _selectedBankAccountInfo = _bankAccountInfoTable.Rows.FirstOrDefault(fd => fd.BankAccountInfoId.Equals(selectedPayrollInfo.BankAccountId));

        if (_selectedBankAccountInfo is null)
        {
            WpfMessageBox.Show(WpfWindow, "There are no Financial Institutions found for the selected payroll.", "No Financial Institutions found", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return;
        }

        // ConfigureAwait(true) keeps the continuation on the UI thread, because message boxes and
        // bound collections are used after it.
        ISqlInterfaceCalls wahooConnection = await StaticData.CreateWahooConnection().ConfigureAwait(true);
        using WahooTable<DedHist> deductionsTable = new(wahooConnection)
        {
            UserId = StaticData.GaltezaUserId,
        };

        // The order by EmpNbr and DedCode sets the order of entries in the list and in the batch.
        await deductionsTable.PrepareWahooQueryAndReadResults(
            "Select * from DedHist where PayrollID = " + selectedPayrollInfo.PayrollID + " order by EmpNbr, DedCode");
        
        // With no rows, both lists stay empty, but the bank account stays set.
        if (deductionsTable.Rows.Count <= 0)
        {
            WpfMessageBox.Show(WpfWindow, "There are no deductions found for the selected payroll.", "No deductions found", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return;
        }

        foreach (DedHist deduction in deductionsTable.Rows)
        {
            // Each DedHist row is looked up by a linear search of the employee rows loaded on
            // load.
            var employee = _prFileTable.Rows.FirstOrDefault(prd => prd.EmpNbr.Equals(deduction.EmpNbr));

            if (employee == null)
            {
                WpfMessageBox.Show(WpfWindow, "Employee number " + deduction.EmpNbr + " does not exist, cannot continue.", "Employee does not exist", MessageBoxButton.OK, MessageBoxImage.Warning);
                // Partial results are cleared so that a half-built list cannot be written to a
                // file.
                DirectDepositInfoList.Clear();
                SelectedEmpsForDirectDeposit.Clear();
                return;
            }

            // A null PrDedsList is treated the same as a missing deduction code.
            if (employee.PrDedsList?.Rows.FirstOrDefault(fd => fd.DedCode.Equals(deduction.DedCode)) is null)
            {
                WpfMessageBox.Show(WpfWindow, "Deduction code " + deduction.DedCode + " does not exist for employee number " + employee.EmpNbr + ", cannot continue.", "Deduction code does not exist for employee", MessageBoxButton.OK, MessageBoxImage.Warning);
                DirectDepositInfoList.Clear();
                SelectedEmpsForDirectDeposit.Clear();
                return;
            }

            // SParam1 holds the account number, and SParam2 holds an account-type letter followed
            // by the routing number.
            string? accountNbr = deduction.SParam1;
            string? routingNbr = deduction.SParam2;

            // Rows that lack either value are skipped without a message.
            if (!string.IsNullOrEmpty(accountNbr) && !string.IsNullOrEmpty(routingNbr))
            {
                // For example, "S123456789" gives type "S", routing "123456789" and SavingsCredit.
                // Any other first letter gives CheckingCredit.
                string accountType = routingNbr.Substring(0, 1);
                routingNbr = routingNbr.Substring(1);

                var transactionCode = accountType.Equals("S") ? TransactionCode.SavingsCredit : TransactionCode.CheckingCredit;

                DirectDepositInfo di = new DirectDepositInfo
                {
                    IsSelected = true,
                    RoutingNumber = routingNbr,
                    AccountNumber = accountNbr,
                    EmployeeFirstName = employee.FirstName,
                    EmployeeLastName = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(employee.LastName ?? string.Empty),
                    EmployeeNumber = employee.EmpNbr,
                    DeductionAmount = deduction.Amount.GetValueOrDefault(),
                    DeductionCode = deduction.DedCode,
                    TransactionType = "Employee Direct Deposit",
                    TransactionCodeEnum = transactionCode
                };

                // Added to both the displayed list and the selection that the builder reads.
                DirectDepositInfoList.Add(di);

                //add the direct deposit data to the list that will be used in the create Ach file methods
                SelectedEmpsForDirectDeposit.Add(di);
            }
        }

        using WahooTable<DedHist> bankDeductionsTable = new(wahooConnection)
        {
            UserId = StaticData.GaltezaUserId,
        };

        // Groups the payroll's DedHist rows by a non-empty BankAddressCode, sums the amounts, and
        // joins to Address for the name and deposit account. The result is read into DedHist rows
        // through the matching column names.
        await bankDeductionsTable.PrepareWahooQueryAndReadResults(
            "select  BankAddressCode, AddrTbl.Name, sum(amount) as DedAmount, " +
            "\tAddrTbl.DDRoutingNbr, AddrTbl.DDAccountNbr from DedHist " +
            "join (select * from address) as AddrTbl on BankAddressCode = AddressCode " +
            "where PayrollID = " + selectedPayrollInfo.PayrollID + " and BankAddressCode <> '' " +
            "group by BankAddressCode, AddrTbl.name, AddrTbl.DDRoutingNbr, AddrTbl.DDAccountNbr");
            
        // Each grouped bank address becomes one credit entry for the summed amount.
        foreach (DedHist bankDeduction in bankDeductionsTable.Rows)
        {
            //guard clause for empty routing numbers
            if (string.IsNullOrEmpty(bankDeduction.DDAccountNbr) || string.IsNullOrEmpty(bankDeduction.DDRoutingNbr))
            {
                continue;
            }

            string? routingNbr = bankDeduction.DDRoutingNbr;
            // Uses the same first-letter rule for the account type as the employee entries.
            string accountType = routingNbr.Substring(0, 1);
            routingNbr = routingNbr.Substring(1);

            var transactionCode = accountType.Equals("S") ? TransactionCode.SavingsCredit : TransactionCode.CheckingCredit;

            DirectDepositInfo di = new DirectDepositInfo();
            // The address code takes the place of an employee number, so it appears as the
            // recipient code in validation messages.
            di.EmployeeNumber = bankDeduction.BankAddressCode;
            // A null sum becomes 0.
            di.DeductionAmount = bankDeduction.DedAmount.GetValueOrDefault();
            di.AccountNumber = bankDeduction.DDAccountNbr;
            di.RoutingNumber = routingNbr;
            di.EmployeeLastName = bankDeduction.Name;
            di.TransactionType = "Deduction Check Direct Deposit";
            di.IsSelected = true;
            di.TransactionCodeEnum = transactionCode;

            // Added to both lists, the same as the employee entries.
            DirectDepositInfoList.Add(di);

            //add the direct deposit data to the list that will be used in the create Ach file methods
            SelectedEmpsForDirectDeposit.Add(di);
        }
    }
    #endregion

    #region OnLoad
    public override async Task OnLoadedAsync(object passed)
    {
        try
        {
            // The base load runs first, followed by the security rights for this menu.
            await base.OnLoadedAsync(passed);
            RefreshUserSecurityRights(MenuId.DirectDeposit);
            ShowBusy("Please wait while the direct deposit information is being loaded");

            State = "DirectDeposit";

            // Each table is configured before its first query.
            WahooTableConfiguration(PayrollInfoTable);
            WahooTableConfiguration(_prFileTable);
            WahooTableConfiguration(_bankAccountInfoTable);
            WahooTableConfiguration(_addressTable);

            // For example, loading on the 15th of a month gives a cutoff of the 15th of the month
            // before.
            _loadDate = DateTime.Today;
            _loadDate = _loadDate.AddMonths(-1).Date;

            PayrollInfoTable.Rows.SuppressChangeNotifications = true;
            // PayDate is compared with the cutoff written as yyyyMMdd in the invariant culture, so
            // the query text does not depend on the user's culture.
            await PayrollInfoTable.PrepareWahooQueryAndReadResults(
                "SELECT distinct PayDate, Description, LowEarningsEffDate, HighEarningsEffDate, PayrollInfo.PayrollID, BankAccountId FROM PayrollInfo " +
                "left join (select * from dedhist) as dh on payrollinfo.PayrollID = dh.PayrollID " +
                "where empnbr is not null and PayDate>='" + _loadDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' " +
                "order by PayDate Desc, Description Desc");
            PayrollInfoTable.Rows.SuppressChangeNotifications = false;

            _prFileTable.Rows.SuppressChangeNotifications = true;
            await _prFileTable.PrepareWahooQueryAndReadResults(
                "select * from prfile");
            _prFileTable.Rows.SuppressChangeNotifications = false;

            // Runs one PrDeds query per employee, and each load replaces the employee's
            // PrDedsList.
            foreach (PrFile emp in _prFileTable.Rows)
            {
                emp.PrDedsList = new WahooTable<PrDeds>();
                WahooTableConfiguration(emp.PrDedsList);

                // Single quotes in EmpNbr are doubled so that the value stays inside the quoted
                // literal.
                await emp.PrDedsList.PrepareWahooQueryAndReadResults(
                    "select * from PrDeds where empnbr='" + emp.EmpNbr?.Replace("'", "''") + "'");

                // Only PrDeds rows with both SParam1 and SParam2 become prenote entries.
                List<PrDeds> bankDeductions = emp.PrDedsList.Rows.Where(dd => !string.IsNullOrEmpty(dd.SParam1) && !string.IsNullOrEmpty(dd.SParam2)).ToList();
                if (bankDeductions.Count != 0)
                {
                    foreach (PrDeds bankDeduction in bankDeductions)
                    {
                        var routingNbr = bankDeduction.SParam2;
                        var accountType = routingNbr?.Substring(0, 1);
                        routingNbr = routingNbr?.Substring(1);
                        // Prenote entries use the prenote credit codes, savings when the first
                        // letter is "S" and checking otherwise.
                        TransactionCode transactionCode = string.Equals(accountType, "S") ? TransactionCode.SavingsPrenoteCredit : TransactionCode.CheckingPrenoteCredit;

                        DirectDepositInfo di = new DirectDepositInfo
                        {
                            EmployeeNumber = emp.EmpNbr,
                            EmployeeFirstName = emp.FirstName,
                            EmployeeLastName = emp.LastName,
                            AccountNumber = bankDeduction.SParam1,
                            RoutingNumber = routingNbr,
                            DeductionCode = bankDeduction.DedCode,
                            TransactionCodeEnum = transactionCode
                        };

                        // IsSelected is not set here, so prenote entries start unselected, unlike
                        // deposit entries.
                        PrenoteInfoList.Add(di);
                    }
                }
            }

            _addressTable.Rows.SuppressChangeNotifications = true;
            // The query already excludes empty or null deposit fields, so the Substring calls
            // below always have at least one character to work with.
            await _addressTable.PrepareWahooQueryAndReadResults(
                "select * from Address WHERE DDRoutingNbr IS NOT NULL AND DDRoutingNbr <> '' AND DDAccountNbr IS NOT NULL AND DDAccountNbr <> ''");
            _addressTable.Rows.SuppressChangeNotifications = false;

            foreach (Address address in _addressTable.Rows)
            {
                // The first character sets the account type, and the rest is stored as the routing
                // number.
                var accountType = address.DDRoutingNbr?.Substring(0, 1);
                TransactionCode transactionCode = string.Equals(accountType, "S") ? TransactionCode.SavingsPrenoteCredit : TransactionCode.CheckingPrenoteCredit;

                DirectDepositInfo di = new DirectDepositInfo
                {
                    EmployeeNumber = address.AddressCode,
                    EmployeeFirstName = "",
                    EmployeeLastName = address.Name,
                    AccountNumber = address.DDAccountNbr,
                    RoutingNumber = address.DDRoutingNbr?.Substring(1),
                    DeductionCode = "",
                    TransactionCodeEnum = transactionCode
                };

                // Address accounts are listed in PrenoteInfoList together with the employee
                // accounts.
                PrenoteInfoList.Add(di);
            }

            // Read last; selecting a payroll searches these rows for its bank account.
            await _bankAccountInfoTable.PrepareWahooQueryAndReadResults(
                "select * from BankAccountInfo");
        }
        catch (Exception ex)
        {
            // A failure stops the remaining reads, and rows read before it stay loaded.
            _logger?.LogError(ex, "Unable to load Direct Deposit.");
            WpfMessageBox.Show(WpfWindow, "Unable to load Direct Deposit.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
        finally
        {
            // The finally block hides the busy indicator on every path.
            HideBusy(false);
        }
    }
    #endregion

    #region DirectDepositInfo
    public partial class DirectDepositInfo : ObservableObject
    {
        /// <summary>
        /// Only this field raises change notifications; the plain properties below do not.
        /// </summary>
        [ObservableProperty] private bool isSelected;
        /// <summary>
        /// Holds the employee number, an address code for bank rows, or "000" for the company
        /// offset entry.
        /// </summary>
        public string EmployeeNumber { get; set; }
        /// <summary>
        /// May be negative as read from the data; the builder flips the sign in place.
        /// </summary>
        public decimal DeductionAmount { get; set; }
        public string DeductionCode { get; set; }
        public string EmployeeFirstName { get; set; }
        public string EmployeeLastName { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>
        /// Stored without the leading account-type letter.
        /// </summary>
        public string RoutingNumber { get; set; }
        public string TransactionType { get; set; }
        /// <summary>
        /// Copied directly into the entry's transaction code.
        /// </summary>
        public TransactionCode TransactionCodeEnum { get; set; }
    }
    #endregion

    #region OnPropertyChanged Methods

    /// <summary>
    /// Runs after SelectedPayrollInfo changes. A null selection skips loading, and the lists keep
    /// their previous contents.
    /// </summary>
    async partial void OnSelectedPayrollInfoChanged(PayrollInfo? value)
    {
        if (value is not null)
        {
            // Loading the deductions for the new selection is queued on the UI dispatcher, and
            // the returned task is awaited.
            try
            {
                // InvokeAsync returns an operation that yields the load task, and the second await
                // waits for that task, so load exceptions reach this catch.
                var loadTask = await Application.Current.Dispatcher.InvokeAsync(() => GetPayrollDirectDepositData(value));
                await loadTask;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Unable to load the direct deposit data for the selected payroll.");
                WpfMessageBox.Show(WpfWindow, "Unable to load the direct deposit data for the selected payroll.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            }
        }

        (WpfWindow as DirectDepositWindow)?.DirectDepositDataGrid.ClearFilters();
    }
    #endregion
}
