/*
 * Lists unvoided accounts-payable check payments in a date range and voids the ones the user
 * selects by adding reversing general-ledger lines to their journals. OnLoadedAsync sets up
 * PaymentsTable and the default range. LoadPaymentsAsync fills the table with one grouped row per
 * journal, check and vendor, each with a suggested void date. VoidChecksAsync first moves each
 * selected row's void date into the fiscal year and not before its effective date. It then loads
 * each distinct journal once, appends offsetting transactions, saves all journals and closes the
 * window.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase;
using CogUiFramework.CogUiBase.WpfMessageBox;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using WahooORM;
using ObjectCopier = Galteza.Data.Common.ObjectCopier;

namespace WelraBex.Modules.Payables;
public partial class VoidApChecksViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Grouped payment rows shown to the user; it starts empty and is configured by
    /// WahooTableConfiguration in OnLoadedAsync before the first load.
    /// </summary>
    public WahooTable<VapcGlTrans> PaymentsTable { get; } = [];

    /// <summary>
    /// Multi-selection bound from the view; VoidChecksAsync casts every item to VapcGlTrans, so an
    /// item of any other type throws InvalidCastException there.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<object> _selectedPayments;
    /// <summary>
    /// Inclusive lower bound on EffDate in the load query; OnLoadedAsync replaces this default.
    /// </summary>
    [ObservableProperty]
    private DateTime _startDate;
    /// <summary>
    /// Inclusive upper bound; it is sent to SQL as yyyyMMdd, so its time part is dropped.
    /// </summary>
    [ObservableProperty]
    private DateTime _endDate = DateTime.Today;

    /// <summary>
    /// Stays null when the parameterless constructor is used, so every log call goes through ?. and
    /// logging is simply skipped.
    /// </summary>
    private readonly ILogger<VoidApChecksViewModel>? _logger;

    public VoidApChecksViewModel()
    {
    }

    public VoidApChecksViewModel(ILogger<VoidApChecksViewModel> logger) : this()
    {
        _logger = logger;
    }

    [RelayCommand]
    private void Cancel()
    {
        // Closes without saving; voiding saves its own journals, so nothing is left pending here.
        WpfWindow!.Close();
    }

    [RelayCommand]
    private async Task LoadPaymentsAsync()
    {
        try
        {
            ShowBusy("Loading payments");

            // Checked before any query runs; HideBusy is called here because the early return
            // skips the HideBusy(false) after the load.
            if (StartDate > EndDate)
            {
                WpfMessageBox.Show(WpfWindow!, "Please select an end date after the start date.", "Invalid End Date",
                    MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None, MessageBoxOptions.None);
                HideBusy();
                return;
            }

            // The query and the voiding both move dates up to the fiscal year start, so loading is
            // refused until that setting has a value.
            if (!StaticData.SysFiscalYearStartDate.HasValue)
            {
                WpfMessageBox.Show(WpfWindow!, "Please set the fiscal year start date in settings before voiding checks.", "Invalid Fiscal Year Start Date",
                    MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None, MessageBoxOptions.None);
                HideBusy();
                return;
            }

            // Turned off while rows stream in so the bound grid is not notified once per row; it
            // is turned back on after the read.
            PaymentsTable.Rows.SuppressChangeNotifications = true;
            // Sums Amount over AP PAY and DSC lines per journal, check and vendor, takes MAX of
            // the other columns, and puts the vendor name from VendFileHistory (joined on
            // TicketNbr) into ExtraString1. VoidDate is the latest EffDate, raised to the fiscal
            // year start when earlier: a check dated before the start gets the start, and one
            // inside the year keeps its own date. Already voided lines and cleared checks are
            // excluded, and the newest rows come first. The yyyyMMdd literals are read the same
            // way whatever SQL Server's language setting is.
            await PaymentsTable.PrepareWahooQueryAndReadResults(
                "SELECT SUM(Amount) AS Amount, JrnlNbr, CheckNbr, ISNULL(MAX(EffDate), CAST('01/01/1900' AS DateTime)) AS EffDate, MAX(Description) AS Description, ISNULL(MAX(GLTrans.Acct1), '0') AS Acct1, Max(GLTrans.Acct2) AS Acct2, Max(GLTrans.Acct3) AS Acct3, MAX(GLTrans.Acct4) AS Acct4, MAX(GLTrans.Acct5) AS Acct5, MAX(GLTrans.Acct6) AS Acct6, MAX(GLTrans.Acct7) AS Acct7, MAX(GLTrans.Acct8) AS Acct8, MAX(GLTrans.VendorCode) AS VendorCode, MAX(vfh.VndName) AS ExtraString1, " +
                "ISNULL(CASE WHEN ISNULL(MAX(EffDate), CAST('01/01/1900' AS DateTime)) < " +
                    $"ISNULL('{StaticData.SysFiscalYearStartDate?.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}', DATEFROMPARTS(YEAR(GETDATE()), 1, 1)) " +
                    $"THEN ISNULL('{StaticData.SysFiscalYearStartDate?.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}', DATEFROMPARTS(YEAR(GETDATE()), 1, 1)) " +
                    "ELSE ISNULL(MAX(EffDate), CAST('01/01/1900' AS DateTime)) END, CAST('01/01/1900' AS DateTime)) AS VoidDate " +
                "FROM GLTrans AS GLTrans INNER JOIN VendFileHistory AS vfh ON GLTrans.TicketNbr=vfh.VendHistID WHERE GLTrans.SOE = 'AP' AND GLTrans.SOEType IN ('PAY', "
                + "'DSC') " +
                $"AND EffDate <='{EndDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' AND EffDate >='{StartDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)}' " +
                "AND COALESCE(Description, '') NOT LIKE '#VOID-%' AND CheckCleared IS NULL GROUP BY JrnlNbr, CheckNbr, VendorCode ORDER BY EffDate DESC");
            PaymentsTable.Rows.SuppressChangeNotifications = false;
            HideBusy(false);
        }
        catch (Exception exc)
        {
            // Clears the busy state first so the error dialog is not shown over a busy overlay.
            HideBusy();
            _logger?.LogError(exc, "An error occurred while attempting to load the payments.");
            WpfMessageBox.Show(WpfWindow!, "An error occurred while attempting to load the payments.", "Load payments failed",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, exc);
        }
    }

    [RelayCommand]
    private async Task VoidChecksAsync()
    {
        // Stops before any date checks or journal loads when nothing is selected.
        if (SelectedPayments == null || SelectedPayments.Count == 0)
        {
            WpfMessageBox.Show(WpfWindow!,
                "There are no payments selected to void. Please choose at lease one payment to void.",
                "Void checks", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Shared across all payments and all three date checks below. Only the first adjustment of
        // any kind asks; once the user answers Yes, later adjustments of any kind are applied
        // without asking.
        var showDateError = true;

        foreach (var payment in SelectedPayments.Cast<VapcGlTrans>())
        {
            // Falls back to the start of the calendar year. AddYears(1).AddDays(-1) gives the day
            // before the next anniversary, so a year that starts on the first of a month ends on
            // the last day of the month before it, one year on.
            var firstDayOfFiscalYear = StaticData.SysFiscalYearStartDate ?? new DateTime(DateTime.Now.Year, 1, 1);
            var lastDayOfFiscalYear = firstDayOfFiscalYear.AddYears(1).AddDays(-1);

            // BeforeFiscalYear, BeforeLastReconciliation and Error all lead to the same fix: the
            // void date moves to the first day of the fiscal year.
            var checkResult = StaticCode.ValidateEffDate(payment.VoidDate);

            if (checkResult is StaticCode.DateCheckResult.BeforeFiscalYear or
                    StaticCode.DateCheckResult.BeforeLastReconciliation or
                    StaticCode.DateCheckResult.Error)
            {
                if (showDateError)
                {
                    // Answering No returns before any journal is loaded. Void dates already
                    // changed on earlier rows keep their new values in the table.
                    if (WpfMessageBox.Show(WpfWindow!,
                            $"There are one or more void dates before the current fiscal year.{Environment.NewLine}" +
                            $"These void dates will be set to the first day of the fiscal year: {firstDayOfFiscalYear:MM/dd/yyyy}.",
                            "Void Dates Before Current Fiscal Year", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None) != MessageBoxResult.Yes)
                    {
                        HideBusy();
                        return;
                    }
                }

                showDateError = false;

                payment.VoidDate = firstDayOfFiscalYear;
            }

            // Runs after the fiscal-start check, so a date that was just moved to the year start
            // is moved again to EffDate when the payment is later. A reversal is therefore never
            // dated before the payment it reverses.
            if (payment.VoidDate < payment.EffDate)
            {
                if (showDateError)
                {
                    if (WpfMessageBox.Show(WpfWindow!, "There are one or more void dates set before the effective date of the payment." +
                                Environment.NewLine + "These void dates will be set to the effective date of the payments.", "Void Dates Before Effective Date",
                            MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None) != MessageBoxResult.Yes)
                    {
                        HideBusy();
                        return;
                    }
                }

                showDateError = false;

                payment.VoidDate = payment.EffDate;
            }

            // A void date past the year end is pulled back to the payment's own EffDate rather
            // than to the year end.
            if (payment.VoidDate > lastDayOfFiscalYear)
            {
                if (showDateError)
                {
                    if (WpfMessageBox.Show(WpfWindow!, "There are one or more void dates after the current fiscal year." +
                                Environment.NewLine + "These void dates will be set to the effective date of the payments.", "Void Dates After Current Fiscal Year",
                            MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None) != MessageBoxResult.Yes)
                    {
                        HideBusy();
                        return;
                    }
                }

                showDateError = false;

                payment.VoidDate = payment.EffDate;
            }
        }
        // One journal object per journal number, shared by every selected payment from that
        // journal, so all their reversing lines build up in memory before any save.
        List<GlTransJournal> jrnlsList = [];
        try
        {
            // Distinct journal numbers, so a journal holding several selected checks is loaded
            // only once.
            var uniqueJournals = SelectedPayments!.Cast<VapcGlTrans>().Select(tr => tr.JrnlNbr).Distinct().ToList();

            foreach (var uniqueJournalId in uniqueJournals)
            {
                var journal = new GlTransJournal("AP", WahooConnection!, StaticData.GaltezaUserId);
                await journal.LoadAsync(uniqueJournalId, "AP");
                jrnlsList.Add(journal);
            }

            var fundAccountLevel = AppSettings.SysFundAccountLevel.ToString();
            //this assumed there is only 1 level of accounting
            foreach (var payment in SelectedPayments!.Cast<VapcGlTrans>())
            {
                // Finds the journal loaded above for this payment by its number; the payment is
                // skipped if there is none.
                var paymentJournal = jrnlsList.FirstOrDefault(fd => fd._jrnlnbr == payment.JrnlNbr);
                if (paymentJournal != null)
                {
                    // Original lines of this check in the journal, matched on check number and
                    // vendor code with ordinal string comparison; lines without a check number are
                    // left out.
                    var originalPaymentsInJournal = paymentJournal._journalTable.Rows.Where(trans => trans.CheckNbr != null &&
                        trans.CheckNbr.Equals(payment.CheckNbr) &&
                        string.Equals(trans.VendorCode, payment.VendorCode)).ToList();

                    // CA and DSE lines of the journal, keeping only the first line for each
                    // distinct eight-part account combination. These supply the offsetting
                    // accounts for the reversing lines below.
                    var originalRebatesInJournal = paymentJournal._journalTable.Rows.Where(trans => trans.SOEType?.Equals("CA") == true
                        || trans.SOEType?.Equals("DSE") == true).ToList()
                        .GroupBy(item => new
                        {
                            item.Acct1,
                            item.Acct2,
                            item.Acct3,
                            item.Acct4,
                            item.Acct5,
                            item.Acct6,
                            item.Acct7,
                            item.Acct8
                        })
                        .Select(group => group.First()).ToList();

                    foreach (var origPayment in originalPaymentsInJournal)
                    {
                        // Skips lines already marked void. Marking the original as well keeps it
                        // from loading again: "#VOID- Original…" matches the query's '#VOID-%'
                        // exclusion.
                        if (string.IsNullOrEmpty(origPayment.Description) || !origPayment.Description.StartsWith("#VOID"))
                        {
                            origPayment.Description = "#VOID- Original" + payment.VoidDate.ToString("MM/dd/yyyy");
                            switch (origPayment.SOEType)
                            {
                                case "PAY":
                                    // A new transaction in the same journal, copied from the
                                    // original. Zeroing TransactionId, marking it Added and
                                    // clearing WahooOrigdata lets it be saved as a new row and not
                                    // as a change to the original.
                                    var paymentVoidTrans = paymentJournal.NewTransaction();
                                    ObjectCopier.CopyObject(origPayment, paymentVoidTrans);
                                    paymentVoidTrans.TransactionId = 0;
                                    paymentVoidTrans.WahooModified = WahooRecordStatus.Added;
                                    paymentVoidTrans.WahooOrigdata = null;
                                    paymentVoidTrans.Description = "#VOID-" + payment.VoidDate.ToString("MM/dd/yyyy");
                                    paymentVoidTrans.PostBy = StaticData.GaltezaUserName;
                                    paymentVoidTrans.ChangedBy = StaticData.GaltezaUserName;
                                    paymentVoidTrans.ChangedDate = DateTime.Today;
                                    // Negates the original: a payment of 150.00 gets a line of
                                    // -150.00 on the same accounts, dated on the void date.
                                    paymentVoidTrans.Amount = 0 - origPayment.Amount;
                                    paymentVoidTrans.Flag1 = null;
                                    paymentVoidTrans.EffDate = payment.VoidDate;
                                    // The cash line must be in the same journal and have the same
                                    // Acct1 as the payment; the first match wins.
                                    var apCashRecord = originalRebatesInJournal.Find(delegate (GLTrans cashAcct) { return cashAcct.JrnlNbr == origPayment.JrnlNbr && string.Equals(cashAcct.SOEType, "CA", StringComparison.OrdinalIgnoreCase) && cashAcct.Acct1 == origPayment.Acct1; });
                                    // Throwing here goes to the catch before any journal is saved,
                                    // so edits made in memory are not written.
                                    if (apCashRecord == null)
                                        throw new Exception("Cannot void checks because the accounts payable cash account was not found " + Environment.NewLine +
                                                $"for fund: {origPayment.Acct1}, in payment journal {origPayment.JrnlNbr} " + Environment.NewLine +
                                                $"for check nbr: {origPayment.CheckNbr} and vendor code: {origPayment.VendorCode}.");

                                    // The second line puts the original amount, with its original
                                    // sign, on the cash accounts as a CA line. With the negated
                                    // line above, the pair nets to zero: -150.00 and +150.00.
                                    var rebateVoidTransCa = paymentJournal.NewTransaction();
                                    ObjectCopier.CopyObject(origPayment, rebateVoidTransCa);
                                    rebateVoidTransCa.TransactionId = 0;
                                    rebateVoidTransCa.WahooModified = WahooRecordStatus.Added;
                                    rebateVoidTransCa.WahooOrigdata = null;
                                    rebateVoidTransCa.Acct1 = apCashRecord.Acct1;
                                    rebateVoidTransCa.Acct2 = apCashRecord.Acct2;
                                    rebateVoidTransCa.Acct3 = apCashRecord.Acct3;
                                    rebateVoidTransCa.Acct4 = apCashRecord.Acct4;
                                    rebateVoidTransCa.Acct5 = apCashRecord.Acct5;
                                    rebateVoidTransCa.Acct6 = apCashRecord.Acct6;
                                    rebateVoidTransCa.Acct7 = apCashRecord.Acct7;
                                    rebateVoidTransCa.Acct8 = apCashRecord.Acct8;
                                    rebateVoidTransCa.Description = "#VOID-" + payment.VoidDate.ToString("MM/dd/yyyy");
                                    rebateVoidTransCa.PostBy = StaticData.GaltezaUserName;
                                    rebateVoidTransCa.ChangedBy = StaticData.GaltezaUserName;
                                    rebateVoidTransCa.ChangedDate = DateTime.Today;
                                    rebateVoidTransCa.Amount = origPayment.Amount;
                                    rebateVoidTransCa.SOEType = "CA";
                                    // Invoice, ticket, check and voucher fields are cleared, so
                                    // only the account, amount, date and description tie this line
                                    // to the payment.
                                    rebateVoidTransCa.InvoiceNbr = null;
                                    rebateVoidTransCa.InvoiceDate = null;
                                    rebateVoidTransCa.Rate = null;
                                    rebateVoidTransCa.DiscountDate = null;
                                    rebateVoidTransCa.NetDate = null;
                                    rebateVoidTransCa.DiscAmount = null;
                                    rebateVoidTransCa.TicketNbr = null;
                                    rebateVoidTransCa.CheckNbr = null;
                                    rebateVoidTransCa.VoucherNbr = null;
                                    rebateVoidTransCa.Flag1 = null;
                                    rebateVoidTransCa.EffDate = payment.VoidDate;
                                    break;
                                case "DSC":
                                    // Discount lines follow the same pattern as payments, with the
                                    // DSE discount-earned line as the offset in place of the CA
                                    // cash line.
                                    var discountVoidTrans = paymentJournal.NewTransaction();
                                    ObjectCopier.CopyObject(origPayment, discountVoidTrans);
                                    discountVoidTrans.TransactionId = 0;
                                    discountVoidTrans.WahooModified = WahooRecordStatus.Added;
                                    discountVoidTrans.WahooOrigdata = null;
                                    discountVoidTrans.Description = "#VOID-" + payment.VoidDate.ToString("MM/dd/yyyy");
                                    discountVoidTrans.PostBy = StaticData.GaltezaUserName;
                                    discountVoidTrans.ChangedBy = StaticData.GaltezaUserName;
                                    discountVoidTrans.ChangedDate = DateTime.Today;
                                    discountVoidTrans.Amount = 0 - origPayment.Amount;
                                    discountVoidTrans.Flag1 = null;
                                    discountVoidTrans.EffDate = payment.VoidDate;
                                    // Same matching rule as the cash lookup: same journal, DSE
                                    // type and same Acct1.
                                    var apDiscountEarnedRecord = originalRebatesInJournal.Find(delegate (GLTrans dseAcct) { return dseAcct.JrnlNbr == origPayment.JrnlNbr && string.Equals(dseAcct.SOEType, "DSE", StringComparison.OrdinalIgnoreCase) && dseAcct.Acct1 == origPayment.Acct1; });
                                    if (apDiscountEarnedRecord == null)
                                        throw new Exception("Cannot void checks because the accounts payable discount earned account was not found " + Environment.NewLine +
                                            $"for fund: {origPayment.Acct1}, in payment journal {origPayment.JrnlNbr} " + Environment.NewLine +
                                            $"for check nbr: {origPayment.CheckNbr} and vendor code: {origPayment.VendorCode}.");

                                    var rebateVoidTransDse = paymentJournal.NewTransaction();
                                    ObjectCopier.CopyObject(origPayment, rebateVoidTransDse);
                                    rebateVoidTransDse.TransactionId = 0;
                                    rebateVoidTransDse.WahooModified = WahooRecordStatus.Added;
                                    rebateVoidTransDse.WahooOrigdata = null;
                                    rebateVoidTransDse.Acct1 = apDiscountEarnedRecord.Acct1;
                                    rebateVoidTransDse.Acct2 = apDiscountEarnedRecord.Acct2;
                                    rebateVoidTransDse.Acct3 = apDiscountEarnedRecord.Acct3;
                                    rebateVoidTransDse.Acct4 = apDiscountEarnedRecord.Acct4;
                                    rebateVoidTransDse.Acct5 = apDiscountEarnedRecord.Acct5;
                                    rebateVoidTransDse.Acct6 = apDiscountEarnedRecord.Acct6;
                                    rebateVoidTransDse.Acct7 = apDiscountEarnedRecord.Acct7;
                                    rebateVoidTransDse.Acct8 = apDiscountEarnedRecord.Acct8;
                                    rebateVoidTransDse.Description = "#VOID-" + payment.VoidDate.ToString("MM/dd/yyyy");
                                    rebateVoidTransDse.PostBy = StaticData.GaltezaUserName;
                                    rebateVoidTransDse.ChangedBy = StaticData.GaltezaUserName;
                                    rebateVoidTransDse.ChangedDate = DateTime.Today;
                                    // Original amount and sign, offsetting the negated discount
                                    // line above so the pair nets to zero.
                                    rebateVoidTransDse.Amount = origPayment.Amount;
                                    rebateVoidTransDse.SOEType = "DSE";
                                    rebateVoidTransDse.InvoiceNbr = null;
                                    rebateVoidTransDse.InvoiceDate = null;
                                    rebateVoidTransDse.Rate = null;
                                    rebateVoidTransDse.DiscountDate = null;
                                    rebateVoidTransDse.NetDate = null;
                                    rebateVoidTransDse.DiscAmount = null;
                                    rebateVoidTransDse.TicketNbr = null;
                                    rebateVoidTransDse.CheckNbr = null;
                                    rebateVoidTransDse.VoucherNbr = null;
                                    rebateVoidTransDse.Flag1 = null;
                                    rebateVoidTransDse.EffDate = payment.VoidDate;
                                    break;
                            }
                        }
                    }

                }
            }

            // Journals are saved one after another. An exception jumps to the catch, so journals
            // saved before it stay saved and later ones are not saved.
            foreach (var journal in jrnlsList)
            {
                await journal.Save();
                journal.Dispose();
            }
            WpfMessageBox.Show(WpfWindow!, "The selected payments were successfully voided.", "Void payments successful",
                MessageBoxButton.OK, MessageBoxImage.Information);
            // Closes only after every journal has saved; the failure path leaves the window open
            // so the user can try again.
            WpfWindow!.Close();
        }
        catch (Exception exc)
        {
            HideBusy();
            _logger?.LogError(exc, "An error occurred while attempting to void the selected payments.");
            WpfMessageBox.Show(WpfWindow!, "An error occurred while attempting to void the selected payments.", "Void payments failed",
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxOptions.None, 0, exc);
        }
    }

    public override async Task OnLoadedAsync(object? passed)
    {
        try
        {
            // The base load runs before the busy indicator is shown and before the rights and
            // table setup.
            await base.OnLoadedAsync(passed);
            ShowBusy("Loading Window");

            // Loads the user's rights for the void checks menu entry.
            RefreshUserSecurityRights(MenuId.ApVoidChecks);

            // Must run before any load, since LoadPaymentsAsync reads into this table.
            WahooTableConfiguration(PaymentsTable);
            // The range defaults to the fiscal year start up to today, or the last two years when
            // no fiscal start is set.
            StartDate = StaticData.SysFiscalYearStartDate ?? DateTime.Today.AddYears(-2);
            EndDate = DateTime.Today;

            HideBusy(false);
        }
        catch (Exception exc)
        {
            HideBusy();
            _logger?.LogError(exc, "Unable to load Vendors.");

            WpfMessageBox.Show(WpfWindow!, $"Unable to load Vendors.",
                "Load Error", MessageBoxButton.OK, MessageBoxImage.Error,
                MessageBoxResult.None, MessageBoxOptions.None, 0, exc);
            // Set before closing so the window closes even though loading failed part way.
            IsLoadedCompleted = true;
            WpfWindow!.Close();
        }
    }

    public partial class VapcGlTrans : WahooRecord
    {
        /// <summary>
        /// Row shape of the load query; each property matches a column alias there. Amount is the
        /// summed total for the group, ExtraString1 holds the vendor name, and VoidDate is the
        /// query's suggestion, which VoidChecksAsync may change.
        /// </summary>
        [ObservableProperty]
        private int _jrnlNbr;
        [ObservableProperty]
        private decimal? _amount;
        [ObservableProperty]
        private DateTime _effDate;
        [ObservableProperty]
        private string? _description;
        /// <summary>
        /// Starts empty; the query replaces a missing Acct1 with '0'.
        /// </summary>
        [ObservableProperty]
        private string? _acct1 = string.Empty;
        [ObservableProperty]
        private string? _acct2;
        [ObservableProperty]
        private string? _acct3;
        [ObservableProperty]
        private string? _acct4;
        [ObservableProperty]
        private string? _acct5;
        [ObservableProperty]
        private string? _acct6;
        [ObservableProperty]
        private string? _acct7;
        [ObservableProperty]
        private string? _acct8;
        [ObservableProperty]
        private string? _vendorCode;
        [ObservableProperty]
        private string? _checkNbr;
        [ObservableProperty]
        private string? _extraString1;
        /// <summary>
        /// Read and possibly rewritten by the date checks in VoidChecksAsync, then stamped on every
        /// reversing line's EffDate and description.
        /// </summary>
        [ObservableProperty]
        private DateTime _voidDate;
    }
}
