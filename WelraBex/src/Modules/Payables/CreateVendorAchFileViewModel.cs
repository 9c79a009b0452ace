/*
 * Lets a user build a NACHA-style ACH file for a chosen bank account, either from loaded
 * accounts-payable ACH payments or as zero-amount prenotes for ACH vendors, and save it as a text
 * file. OnLoadedAsync fills the bank account and vendor tables, and LoadPaymentsAsync queries
 * payments for the selected bank and date range and preselects the ones not yet stamped.
 * CreateAchFileAsync validates the selections, asks BuildAchFileForVendor for the AchFile with its
 * total and entry count, writes the generated text, and in normal mode calls UpdateAchCreationTime
 * to stamp the sent payments. Changing the selected bank clears the loaded payments.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Galteza.Data.Common;
using Galteza.Data.Enums;
using Galteza.Data.Tables;
using WelraBex.Common;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Windows;
using WahooORM;
using WpfMsgBox = CogUiFramework.CogUiBase.WpfMessageBox.WpfMessageBox;

#nullable disable
namespace WelraBex.Modules.Payables;

public partial class CreateVendorAchFileViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// May stay null when the parameterless constructor is used, so every log call goes through the
    /// null-conditional operator.
    /// </summary>
    private readonly ILogger<VendorViewModel> _logger;

    /// <summary>
    /// Payment rows for the selected bank. The query in LoadPaymentsAsync fills it, and
    /// OnSelectedBankIdChanged empties it.
    /// </summary>
    public WahooTable<AchTrans> AchPaymentsTable { get; } = [];

    [ObservableProperty] private WahooTable<BankAccountInfo> _bankAccountInfoTable = [];
    public WahooTable<VendFile> AchVendorsTable { get; } = [];
    /// <summary>
    /// Items are cast to AchTrans when the file is built, so any other item type throws
    /// InvalidCastException, which the catch in CreateAchFileAsync handles. While this is null,
    /// LoadPaymentsAsync preselects nothing.
    /// </summary>
    [ObservableProperty] private ObservableCollection<object>? _selectedTransForAch = null;
    /// <summary>
    /// Items are cast to VendFile in BuildAchFileForVendor. While this is null, OnLoadedAsync adds
    /// no vendors to it.
    /// </summary>
    [ObservableProperty] private ObservableCollection<object>? _selectedVendorsForPrenote = null;

    /// <summary>
    /// Set once, at construction, to the day after the view model was created. CreateAchFileAsync
    /// compares only the date part against AchEffDate.
    /// </summary>
    [ObservableProperty] private DateTime? _minimumAchEffDate = DateTime.Now.AddDays(1);

    [ObservableProperty] private DateTime? _achEffDate = DateTime.Now.AddDays(1);
    /// <summary>
    /// The default load window covers the thirty days before construction up to that moment.
    /// </summary>
    [ObservableProperty] private DateTime? _startDate = DateTime.Now.AddDays(-30);
    [ObservableProperty] private DateTime? _endDate = DateTime.Now;
    [ObservableProperty] private int? _selectedBankId = null;
    /// <summary>
    /// Nullable, so SwitchPrenoteMode toggles true and false but leaves a null value as null.
    /// </summary>
    [ObservableProperty] private bool? _isPrenoteMode = false;

    public CreateVendorAchFileViewModel()
    {
    }

    public CreateVendorAchFileViewModel(ILogger<VendorViewModel> logger) : this()
    {
        _logger = logger;
    }

    /// <summary>
    /// The loaded payments were filtered by bank (GLT.Flag4), so they no longer apply once the bank
    /// changes. Items already in SelectedTransForAch are not removed here.
    /// </summary>
    partial void OnSelectedBankIdChanged(int? value)
    {
        AchPaymentsTable.Rows.Clear();
    }

    [RelayCommand]
    private async Task CreateAchFileAsync(string prenoteString)
    {
        // The command parameter is compared to PrenoteModeEnum values. Text that is not an integer
        // makes the command do nothing, with no message.
        if ( !int.TryParse( prenoteString, out var prenoteInt ) )
            return;

        // Any value other than Normal is labelled as a prenote in the messages and in the file
        // name.
        var typeFileToCreateString = prenoteInt == (int)PrenoteModeEnum.Normal ? "AP ACH" : "AP Prenote";

        // A validation failure returns from inside the try, which skips the HideBusy and window
        // close at the end of the method. The window stays open so the user can correct the input.
        try
        {
            if ( AchEffDate == null )
            {
                WpfMsgBox.Show( WpfWindow, $"No ACH date was selected for the {typeFileToCreateString} file.", "No ACH Date Selected", MessageBoxButton.OK, MessageBoxImage.Warning );
                return;
            }

            // With a minimum of tomorrow, choosing today fails here and choosing tomorrow passes.
            // Only dates are compared, never times.
            if ( AchEffDate.Value.Date < MinimumAchEffDate.GetValueOrDefault( DateTime.Now ).Date )
            {
                WpfMsgBox.Show( WpfWindow, "The selected ACH date must be greater than today.", "ACH Date Invalid", MessageBoxButton.OK, MessageBoxImage.Warning );
                return;
            }

            if ( prenoteInt == (int)PrenoteModeEnum.Normal )
            {
                if ( SelectedTransForAch == null || SelectedTransForAch.Count <= 0 )
                {
                    WpfMsgBox.Show( WpfWindow, $"No ACH transactions were selected for the {typeFileToCreateString} file.", "No ACH transactions Selected", MessageBoxButton.OK, MessageBoxImage.Warning );
                    return;
                }

                // Latest effective date among the selected payments. The null-conditional operator
                // covers a null result from MaxBy.
                var maxTxnForSelectedList = ((AchTrans)SelectedTransForAch.MaxBy( rw => ((AchTrans)rw).EffDate ))?.EffDate.Date;
                // The check applies only when the latest payment date falls after the minimum
                // date. Example: if the latest selected payment is dated five days after the
                // minimum, the ACH date must be at least that day. A latest date on or before the
                // minimum is already covered by the earlier check.
                if ( maxTxnForSelectedList != null && maxTxnForSelectedList > MinimumAchEffDate.GetValueOrDefault( DateTime.Now ).Date && AchEffDate.GetValueOrDefault( DateTime.Now ).Date < maxTxnForSelectedList.Value.Date )
                {
                    WpfMsgBox.Show( WpfWindow, $"The selected ACH date must be greater than or equal to the greatest effective date, {maxTxnForSelectedList.Value.ToShortDateString()}, of the selected ACH transactions.", "ACH Date Invalid", MessageBoxButton.OK, MessageBoxImage.Warning );
                    return;
                }
            }
            else
            {
                if ( SelectedVendorsForPrenote == null || SelectedVendorsForPrenote.Count <= 0 )
                {
                    WpfMsgBox.Show( WpfWindow, $"No Vendors were selected for the {typeFileToCreateString} file.", "No Vendors Selected", MessageBoxButton.OK, MessageBoxImage.Warning );
                    return;
                }
            }

            if ( SelectedBankId == null )
            {
                WpfMsgBox.Show(WpfWindow, $"Please select a Financial Institution to create the {typeFileToCreateString} file for.", "No Financial Institution selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // SelectedBankId comes from the bank list but is looked up again here. Equals on the
            // boxed int? compares by value.
            var selectedBankAccountInfo = BankAccountInfoTable.Rows.FirstOrDefault(bnk => bnk.BankAccountInfoId.Equals(SelectedBankId));

            if ( selectedBankAccountInfo == null )
            {
                WpfMsgBox.Show( WpfWindow, "The selected Financial Institution was not found.", "Selected Financial Institution Not Found", MessageBoxButton.OK, MessageBoxImage.Error );
                return;
            }

            ShowBusy( $"Creating {typeFileToCreateString} file." );
            // A null result means BuildAchFileForVendor has already shown its own message, whether
            // for missing settings, missing vendor data or an exception.
            var fileDataTuple = BuildAchFileForVendor( selectedBankAccountInfo, prenoteInt );
            if ( fileDataTuple == null )
            {
                HideBusy();
                return;
            }

            // Item1 is the file, Item2 the dollar total and Item3 the entry count. Generate
            // produces the full file text that is written below.
            var fileInfo = fileDataTuple.Item1.Generate();

            // Spaces are removed from the label and the slashes from the short date, so the
            // suggested name is the label followed by the date digits. The exact digits depend on
            // the current culture's short date pattern.
            var typeFileNameString = typeFileToCreateString.Replace( " ", "" );

            var saveFile = new SaveFileDialog
            {
                DefaultExt = ".txt",
                FileName = $"{typeFileNameString}{AchEffDate.GetValueOrDefault( DateTime.Now ).ToShortDateString().Replace( "/", "" )}.txt",
                Filter = "Text documents (.txt)|*.txt",
                ClientGuid = FileDialogGuids.ApAch
            };

            var saveFileOpened = saveFile.ShowDialog();

            if ( saveFileOpened == true )
            {
                // In normal mode the payments are stamped only after the file has been written. If
                // stamping fails, the file is already on disk, and the exception goes to the catch
                // below.
                File.WriteAllText(saveFile.FileName, fileInfo);
                if ( prenoteInt == (int)PrenoteModeEnum.Normal )
                    await UpdateAchCreationTime();

                // The total is formatted as currency, using the current culture.
                WpfMsgBox.Show(WpfWindow, $"The {typeFileToCreateString} file totaling {fileDataTuple.Item2:C} with {fileDataTuple.Item3} entry(s) was created successfully.", $"{typeFileToCreateString} file created successfully", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                // Cancelling the save dialog writes nothing, stamps nothing and leaves the window
                // open.
                HideBusy(true);
                return;
            }

            fileDataTuple = null;
        }
        catch ( Exception ex )
        {
            HideBusy(true);
            _logger?.LogError( ex, $"There was an issue with creating the {typeFileToCreateString} file. "  );
            WpfMsgBox.Show(WpfWindow, $"There was an issue with creating the {typeFileToCreateString} file. Please check the ACH settings on your selected Financial Institution.", $"Issue Creating {typeFileToCreateString} File", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
        // Reached after a successful save and also after any caught exception, so in both cases
        // the window closes.
        HideBusy(true);
        WpfWindow.Close();
    }

    [RelayCommand]
    private async Task LoadPaymentsAsync()
    {
        if (SelectedBankId == null)
        {
            WpfMsgBox.Show(WpfWindow, "Please select a Financial Institution to load payments for.", "No Financial Institution Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (StartDate == null)
        {
            WpfMsgBox.Show(WpfWindow, "Please select the start date to load payments for.", "No Start Date Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (EndDate == null)
        {
            WpfMsgBox.Show(WpfWindow, "Please select the end date to load payments for.", "No End Date Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Both nullable dates are non-null here, so this is a plain comparison that includes the
        // time of day.
        if (StartDate > EndDate)
        {
            WpfMsgBox.Show(WpfWindow, "Please select an end date after the start date.", "Invalid End Date Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        ShowBusy(" Loading data.");
        // Change notifications stay off while rows are read, so the grid is not updated once for
        // each row. They are turned back on after the read.
        AchPaymentsTable.Rows.SuppressChangeNotifications = true;

        try
        {
            AchPaymentsTable.Rows.SuppressChangeNotifications = true;

            // The bank id and dates are written straight into the SQL text, and the dates use the
            // invariant year-month-day format. Rows marked with a void description prefix are
            // left out, and amounts are summed per journal, vendor and date.
            string sqString = $"SELECT SUM(GLT.Amount) AS GroupedAmount, GLT.EffDate, GLT.ExtraDate1, GLT.JrnlNbr, GLT.VendorCode, VFH.VndName, VFH.VndRoutingNbr, VFH.VndAccountNbr " +
                $"FROM GLTrans GLT LEFT JOIN VendFileHistory VFH ON GLT.TicketNbr=VFH.VendHistId " +
                $"WHERE GLT.SOE='AP' AND GLT.SOEType='PAY' AND GLT.CheckNbr='ACH' AND GLT.Flag4={SelectedBankId} AND GLT.EffDate >= '{(StartDate ?? DateTime.Now).ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND GLT.EffDate <= '{(EndDate ?? DateTime.Now).ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' " +
                $"AND COALESCE(Description,'') NOT LIKE '#VOID-%' " +
                $"GROUP BY GLT.JrnlNbr, GLT.EffDate, GLT.ExtraDate1, GLT.JrnlNbr, GLT.VendorCode, VFH.VndName, VFH.VndRoutingNbr, VFH.VndAccountNbr";

            // Vendor name, routing and account numbers come from the left-joined history row. A
            // payment with no matching row gets nulls, and BuildAchFileForVendor later stops at
            // the missing account number check.
            await AchPaymentsTable.PrepareWahooQueryAndReadResults( sqString, "GLTrans" );
            AchPaymentsTable.Rows.SuppressChangeNotifications = false;

            // ExtraDate1 is the stamp that UpdateAchCreationTime writes, so only payments never
            // included in a saved ACH file are preselected.
            foreach (var rw in AchPaymentsTable.Rows.Where(rw => rw.ExtraDate1 == null))
                SelectedTransForAch?.Add(rw);
        }
        catch (Exception ex)
        {
            _logger?.LogError( ex, "There was an issue with loading the data tables.");

            WpfMsgBox.Show(WpfWindow, "There was an issue with loading the data tables. Please try again.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }
        finally
        {
            HideBusy();
        }
    }

    [RelayCommand]
    private void SwitchPrenoteMode()
    {
        IsPrenoteMode = !IsPrenoteMode;
    }

    /// <summary>
    /// Returns the file with its header and one batch, plus the total of the positive amounts and
    /// the entry count, or null after showing a message. Entries are numbered in the order they are
    /// added.
    /// </summary>
    private Tuple<AchFile, decimal, int> BuildAchFileForVendor(BankAccountInfo selectedBankAccountInfo, int prenoteInt)
    {
        // Used to turn the summed payments into a balancing entry with the opposite sign.
        var offsetSign = -1;

        // Stops before any entries are built when the bank account lacks required header fields.
        // That method has already shown the message.
        var lbResult = VerifyVendorAchSettings(selectedBankAccountInfo);
        if (!lbResult) return null;

        try
        {
            // FillAchBlock follows the bank's IncludeAchBlocking setting. A null setting counts as
            // false.
            var achFile = new AchFile
            {
                FillAchBlock = selectedBankAccountInfo.IncludeAchBlocking.GetValueOrDefault()
            };

            var fileHeader = new FileHeader
            {
                ImmediateDestination = selectedBankAccountInfo.ImmediateDestination,
                ImmediateOrigin = selectedBankAccountInfo.ImmediateOrigin,
                ImmediateDestinationName = selectedBankAccountInfo.ImmediateDestinationName,
                ImmediateOriginName = selectedBankAccountInfo.ImmediateOriginName,
                ReferenceCode = selectedBankAccountInfo.ReferenceCode
            };

            var batch = new Batch();

            var batchHeader = new BatchHeader
            {
                CompanyName = selectedBankAccountInfo.CompanyName,
                CompanyDiscreationaryData = selectedBankAccountInfo.CompanyDiscretionaryData,
                CompanyId = selectedBankAccountInfo.CompanyIdentification,
                EffectiveEntryDate = AchEffDate.GetValueOrDefault(),
                OriginatingDfiIdentification = selectedBankAccountInfo.OriginatingDfiIdentification ?? string.Empty,
                EntryDescription = prenoteInt == (int)PrenoteModeEnum.Normal ? "PURCHASE" : "PRENOTE",
                StandardEntryClassCode = "CCD"
            };

            batch.Header = batchHeader;

            var achTranList = new List<AchTrans>();

            if (prenoteInt == (int)PrenoteModeEnum.Prenote)
            {
                if (SelectedVendorsForPrenote == null)
                    return null;

                // The loop stops at the first vendor with missing data and returns null, so no
                // partial file is produced.
                foreach (VendFile vnd in SelectedVendorsForPrenote)
                {
                    var entry = new EntryDetail
                    {
                        Amount = 0.0M
                    };

                    if (string.IsNullOrEmpty(vnd.VndAccountNbr))
                    {
                        WpfMsgBox.Show(WpfWindow, $"Could not find Account Number for {vnd.VndCode}.", "Could Not Find Account Number For Vendor", MessageBoxButton.OK, MessageBoxImage.Error);
                        return null;
                    }

                    entry.DfiAccountNumber = vnd.VndAccountNbr;

                    if (string.IsNullOrEmpty(vnd.VndRoutingNbr))
                    {
                        WpfMsgBox.Show(WpfWindow, $"Could not find Routing Number for {vnd.VndCode}.", "Could Not Find Routing Number For Vendor", MessageBoxButton.OK, MessageBoxImage.Error);
                        return null;
                    }

                    // The first character of the stored routing number is an account type letter
                    // and the rest is the routing number. Example: "S123456789" becomes
                    // "123456789", with a savings transaction code.
                    entry.ReceivingDfiIdentification = vnd.VndRoutingNbr[1..];

                    if (string.IsNullOrEmpty(vnd.VndRoutingNbr[..1]))
                    {
                        WpfMsgBox.Show(WpfWindow, $"Could not find Account Type for {vnd.VndCode}. Please ensure the routing number starts with C or S.", "Could Not Find Account Type For Vendor", MessageBoxButton.OK, MessageBoxImage.Error);
                        return null;
                    }

                    // Prenote entries carry a zero amount and use the prenote credit transaction
                    // codes, matching the credit codes that normal payments to the vendor use.
                    entry.TransactionCode = string.Equals(vnd.VndRoutingNbr[..1], "S", StringComparison.OrdinalIgnoreCase) ? TransactionCode.SavingsPrenoteCredit : TransactionCode.CheckingPrenoteCredit;
                    entry.IndividualName = vnd.VndName ?? string.Empty;
                    entry.IndividualIdentificationNumber = vnd.VndCode;

                    var routeNum = selectedBankAccountInfo.RoutingNumberOfAchOperator;
                    if (string.IsNullOrEmpty(routeNum))
                    {
                        // Without an operator routing number, the trace number starts with eight
                        // spaces.
                        routeNum = "        ";
                    }
                    // Trace numbers are the operator routing number followed by a one-based
                    // sequence. Example: with "12345678", the third entry gets "123456783". The
                    // sequence is not zero-padded.
                    entry.TraceNumber = routeNum + (batch.Entries.Count + 1).ToString();

                    batch.Entries.Add(entry);
                }
            }
            else
            {
                if (SelectedTransForAch == null)
                    return null;

                foreach (AchTrans rd in SelectedTransForAch)
                {
                    achTranList.Add(rd);
                }

                // When the bank requires a balancing entry, one extra row carries minus the sum of
                // the selected amounts. Example: payments of 100.00 and 250.50 give an offset of
                // -350.50. Null amounts are skipped by Sum.
                if (selectedBankAccountInfo.IncludeCreditEntry.GetValueOrDefault())
                {
                    var offsetEntry = new AchTrans
                    {
                        GroupedAmount = SelectedTransForAch.Sum(rw => ((AchTrans)rw).GroupedAmount) * offsetSign
                    };
                    achTranList.Add(offsetEntry);
                }

                foreach (var tr in achTranList)
                {
                    var entry = new EntryDetail
                    {
                        Amount = tr.GroupedAmount.GetValueOrDefault()
                    };

                    // A negative amount, normally the offset row, becomes a positive debit drawn
                    // from the company's own bank account. The code is a savings debit when the
                    // bank's account type is savings, and a checking debit otherwise.
                    if (tr.GroupedAmount < 0.0M)
                    {
                        // Example: -350.50 is written as an amount of 350.50.
                        entry.Amount *= -1.0M;
                        entry.TransactionCode = TransactionCode.CheckingDebitConsumer;
                        if (selectedBankAccountInfo.AccountType.Equals((int)Galteza.Data.Enums.InstructionAccountType.SavingsAccount))
                            entry.TransactionCode = TransactionCode.SavingsDebitConsumer;
                        entry.ReceivingDfiIdentification = selectedBankAccountInfo.RoutingNumber ?? string.Empty;
                        entry.DfiAccountNumber = selectedBankAccountInfo.AccountNumber ?? string.Empty;
                        // Title-cases the company name with the current culture's rules, so a name
                        // in all capitals becomes only initial capitals.
                        entry.IndividualName = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(selectedBankAccountInfo.CompanyName ?? string.Empty);
                        entry.IndividualIdentificationNumber = "000";
                    }
                    else
                    {
                        // Zero and null amounts also take this branch. They become vendor credits
                        // and still need vendor account data.
                        if (string.IsNullOrEmpty(tr.VndAccountNbr))
                        {
                            WpfMsgBox.Show(WpfWindow, $"Could not find Account Number for {tr.VendorCode}.", "Could Not Find Account Number For Transaction", MessageBoxButton.OK, MessageBoxImage.Error);
                            return null;
                        }

                        entry.DfiAccountNumber = tr.VndAccountNbr;

                        if (string.IsNullOrEmpty(tr.VndRoutingNbr))
                        {
                            WpfMsgBox.Show(WpfWindow, $"Could not find Routing Number for {tr.VendorCode}.", "Could Not Find Routing Number For Transaction", MessageBoxButton.OK, MessageBoxImage.Error);
                            return null;
                        }

                        if (string.IsNullOrEmpty(tr.VndRoutingNbr[..1]))
                        {
                            WpfMsgBox.Show(WpfWindow, $"Could not find Account Type for {tr.VendorCode}. Please ensure the routing number starts with C or S.", "Could Not Find Account Type For Transaction", MessageBoxButton.OK, MessageBoxImage.Error);
                            return null;
                        }

                        // The routing number is split the same way as in the prenote loop: the
                        // leading letter chooses savings or checking, and the rest is used as the
                        // routing number.
                        entry.ReceivingDfiIdentification = tr.VndRoutingNbr[1..];
                        entry.TransactionCode = string.Equals(tr.VndRoutingNbr[..1], "S", StringComparison.OrdinalIgnoreCase) ? TransactionCode.SavingsCreditConsumer : TransactionCode.CheckingCreditConsumer;
                        entry.IndividualName = tr.VndName ?? string.Empty;
                        entry.IndividualIdentificationNumber = tr.VendorCode ?? string.Empty;
                    }

                    var routeNum = selectedBankAccountInfo.RoutingNumberOfAchOperator;
                    if (string.IsNullOrEmpty(routeNum))
                    {
                        routeNum = "        ";
                    }
                    entry.TraceNumber = routeNum + (batch.Entries.Count + 1).ToString();

                    batch.Entries.Add(entry);
                }

            }

            // In normal mode the total counts only positive payment amounts, so the offset and any
            // negative rows are left out. Example: 100.00, 250.50 and an offset of -350.50 give
            // 350.50. Prenote entries all have a zero amount, so their total is 0.
            var achFileTotal = prenoteInt == (int)PrenoteModeEnum.Normal ? achTranList.Where(dr => dr.GroupedAmount > 0).Sum(dr => dr.GroupedAmount.GetValueOrDefault()) : batch.Entries.Where(dr => dr.Amount > 0).Sum(dr => dr.Amount);
            // In normal mode the count includes the offset row when there is one. In the example
            // above it is 3.
            var achEntryCount = prenoteInt == (int)PrenoteModeEnum.Normal ? achTranList.Count : batch.Entries.Count;

            achFile.Batches.Add(batch);
            achFile.Header = fileHeader;
            return new Tuple<AchFile, decimal, int>(achFile, achFileTotal, achEntryCount);
        }
        catch (Exception ex)
        {
            // Any exception while building is logged and shown here. The method then returns null,
            // so the caller just hides the busy indicator and returns.
            _logger?.LogError( ex, " There was an issue with creating the ACH file.");
            WpfMsgBox.Show(WpfWindow, " There was an issue with creating the ACH file.", "Create ACH File Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
        }

        return null;
    }

    /// <summary>
    /// Checks immediate destination, immediate origin, company name, company identification and
    /// originating DFI identification, in that order. The first empty one stops the check.
    /// suppressMessage only hides the warning; the result is the same.
    /// </summary>
    private bool VerifyVendorAchSettings(BankAccountInfo bankAccountToVerify, bool suppressMessage = false)
    {
        if (string.IsNullOrEmpty(bankAccountToVerify.ImmediateDestination))
        {
            if (!suppressMessage)
            {
                WpfMsgBox.Show(WpfWindow, "The immediate destination is missing for this Financial Institution." + Environment.NewLine + "Please check the ACH settings for the selected Financial Institution and make sure the immediate destination is filled in.", "Missing information", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            return false;
        }

        if (string.IsNullOrEmpty(bankAccountToVerify.ImmediateOrigin))
        {
            if (!suppressMessage)
            {
                WpfMsgBox.Show(WpfWindow, "The immediate origin is missing for this Financial Institution." + Environment.NewLine + "Please check the ACH settings for the selected Financial Institution and make sure the immediate origin is filled in.", "Missing information", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            return false;
        }

        if (string.IsNullOrEmpty(bankAccountToVerify.CompanyName))
        {
            if (!suppressMessage)
            {
                WpfMsgBox.Show(WpfWindow, "The company name is missing for this Financial Institution." + Environment.NewLine + "Please check the ACH settings for the selected Financial Institution and make sure the company name is filled in.", "Missing information", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            return false;
        }

        if (string.IsNullOrEmpty(bankAccountToVerify.CompanyIdentification))
        {
            if (!suppressMessage)
            {
                WpfMsgBox.Show(WpfWindow, "The company identification information is missing for this Financial Institution." + Environment.NewLine + "Please check the ACH settings for the selected Financial Institution and make sure the company identification field is filled in.", "Missing information", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            return false;
        }

        // This is the last required field, so a non-empty value means every check has passed.
        if (!string.IsNullOrEmpty(bankAccountToVerify.OriginatingDfiIdentification))
            return true;

        if (!suppressMessage)
        {
            WpfMsgBox.Show(WpfWindow, "The originating dfi identification is missing for this Financial Institution." + Environment.NewLine + "Please check the ACH for the selected Financial Institution and make sure the originating dfi identification field is filled in.", "Missing information", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        return false;
    }

    private async Task UpdateAchCreationTime()
    {
        if (SelectedTransForAch != null)
        {
            // All stamp updates run in one transaction, so either every selected payment is marked
            // as sent or none is. A failure rolls back and the error is raised again to the
            // caller.
            int transId = await WahooConnection.TransactionMaintAsync(0, SharedCode.TransactionActionEnum.Start);

            try
            {
                foreach (AchTrans tr in SelectedTransForAch)
                {
                    // The timestamp uses the invariant sortable format. The vendor code has its
                    // single quotes doubled inside the literal. Rows are matched by journal,
                    // vendor and ACH check number, the same keys LoadPaymentsAsync groups on, so
                    // every row that was summed into a payment gets the stamp.
                    string sqString = $"UPDATE {nameof(GLTrans)} SET ExtraDate1 = '{DateTime.Now.ToString("s", CultureInfo.InvariantCulture)}' WHERE JrnlNbr = {tr.JrnlNbr} AND VendorCode='{tr.VendorCode?.Replace("'", "''")}' AND CheckNbr='ACH'";
                    await WahooConnection.ExecuteNonQueryAsync(sqString, transId);
                }

                await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Commit);
            }
            catch
            {
                await WahooConnection.TransactionMaintAsync(transId, SharedCode.TransactionActionEnum.Rollback);
                throw;
            }
        }
    }

    /// <summary>
    /// Failures here show an error and close the window. IsLoadedCompleted is set first, before the
    /// close.
    /// </summary>
    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            await base.OnLoadedAsync(passed);
            ShowBusy("Loading Bank Account table.");
            // Applies the user's rights for the Payables ACH file menu before any data is loaded.
            RefreshUserSecurityRights(MenuId.PayablesAchFile);

            // All three tables are configured before any of them is queried.
            this.WahooTableConfiguration(AchPaymentsTable);
            this.WahooTableConfiguration(BankAccountInfoTable);
            this.WahooTableConfiguration(AchVendorsTable);

            // Every bank account is loaded. The bank selector and the lookup in CreateAchFileAsync
            // both use this table.
            await BankAccountInfoTable.PrepareWahooQueryAndReadResults(selectQuery: "SELECT * FROM BankAccountInfo");

            AchVendorsTable.Rows.SuppressChangeNotifications = true;

            // Only vendors with PaymentSource 2 are loaded as prenote candidates.
            await AchVendorsTable.PrepareWahooQueryAndReadResults( selectQuery: "SELECT * FROM VendFile WHERE PaymentSource = 2 ");

            AchVendorsTable.Rows.SuppressChangeNotifications = false;

            // Preselects every loaded vendor, but only when a collection has already been assigned
            // to SelectedVendorsForPrenote.
            foreach ( var rw in AchVendorsTable.Rows)
                SelectedVendorsForPrenote?.Add( rw );

            HideBusy();
        }
        catch (Exception ex)
        {
            HideBusy(true);
            _logger?.LogError(ex, "Unable to load Create ACH File.");
            WpfMsgBox.Show(WpfWindow, "Unable to load Create ACH File.", "Load Error", MessageBoxButton.OK, MessageBoxImage.Error, exception: ex);
            IsLoadedCompleted = true;
            WpfWindow.Close();
        }
    }
}
