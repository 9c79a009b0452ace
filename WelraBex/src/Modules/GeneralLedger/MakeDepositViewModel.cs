/*
 * Lists bank-side receipt transactions from the ARP and CRJ sources that have not been deposited
 * yet, and posts a chosen subset as a new deposit journal into one bank account. ReloadData loads
 * the open bank accounts with their account maps, the raw GL rows, invoice descriptions and
 * customers. It then groups the raw rows by source and voucher into the display collection that
 * the grid binds to. Selection changes recompute the running total and whether the command is
 * enabled. MakeDepositAsync validates the input, marks and rechecks the matching raw rows, builds
 * the journal lines, and saves the journal and the stamped source rows in one database
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CogUiFramework.CogUiBase.WpfMessageBox;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using ObjectCopier = Galteza.Data.Common.ObjectCopier;
using SharedCode;
using WahooORM;

namespace WelraBex.Modules.GeneralLedger
{
    public partial class MakeDepositViewModel : GaltezaBaseViewModel
    {
        /// <summary>
        /// Holds the items selected in the grid as plain objects. Each is a grouped row from
        /// DisplayTransToDepositTable, not a raw row, so MakeDepositAsync maps it back to raw rows
        /// by voucher number and SOE.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanMakeDeposit))]
        private ObservableCollection<object> _selectedTrans = new();
        /// <summary>
        /// Starts at the current date and time; only the Date part is written to journal lines, and
        /// null is rejected before posting.
        /// </summary>
        [ObservableProperty] private DateTime? _depositDate = DateTime.Now;
        [ObservableProperty] private BankAccountInfo? _selectedBankAccountInfo;
        /// <summary>
        /// Sum of the selected grouped amounts. ReloadData and a successful deposit reset it to
        /// zero.
        /// </summary>
        [ObservableProperty] private decimal _depositTotal;
        /// <summary>
        /// Raw GLTrans rows whose Flag2 is null. Selected rows get Flag2 stamped and are saved back
        /// through this table.
        /// </summary>
        private readonly WahooTable<GLTrans> _transToDepositTable = new();
        public WahooTable<BankAccountInfo> BankAccountsTable { get; } = new();
        private readonly WahooTable<Galteza.Data.Tables.Customers> _customerTable = new();
        /// <summary>
        /// One synthetic row per SOE and voucher pair, rebuilt on every reload. Its rows are new
        /// objects, so editing them does not touch the raw table.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanMakeDeposit))]
        private SynchronizedObservableCollection<GLTrans>? _displayTransToDepositTable = new();
        /// <summary>
        /// UserCanEdit is not observed here, so code that changes it raises CanMakeDeposit
        /// explicitly with OnPropertyChanged.
        /// </summary>
        public bool CanMakeDeposit => DisplayTransToDepositTable != null && UserCanEdit && SelectedTrans.Any();
        private readonly ILogger<MakeDepositViewModel>? _logger;

        public MakeDepositViewModel()
        {
            // Removing the handler before adding it keeps exactly one handler attached.
            SelectedTrans.CollectionChanged -= SelectedTrans_CollectionChanged;
            SelectedTrans.CollectionChanged += SelectedTrans_CollectionChanged;
        }

        public MakeDepositViewModel(ILogger<MakeDepositViewModel>? logger) : this()
        {
            this._logger = logger;
        }

        private void SelectedTrans_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Treats every selected item as a GLTrans and counts a null amount as zero. For
            // example, groups of 100.00 and null give 100.00.
            DepositTotal = SelectedTrans.Sum(sm => ((GLTrans)sm).Amount ?? 0);
            OnPropertyChanged(nameof(this.CanMakeDeposit));
        }

        [RelayCommand]
        private async Task MakeDepositAsync()
        {
            ShowBusy("Making bank deposit");
            // Editing is switched off for the run. Each early exit below calls
            // RefreshUserSecurityRights and HideBusy before returning.
            UserCanEdit = false;
            if (SelectedBankAccountInfo is null)
            {
                RefreshUserSecurityRights(MenuId.MakeDeposit);
                WpfMessageBox.Show(WpfWindow!,
                    "There is no bank account selected to deposit into." + Environment.NewLine + "Please choose the bank account for this deposit.",
                    "Cannot Make Deposit", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return;
            }

            if (DepositDate is null)
            {
                RefreshUserSecurityRights(MenuId.MakeDeposit);
                WpfMessageBox.Show(WpfWindow!, "There is no Deposit Date selected.", "Cannot Make Deposit",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return;
            }

            // Rejects dates before the fiscal year, before the last reconciliation, or that cannot
            // be checked. Any other result lets the deposit proceed.
            if (StaticCode.ValidateEffDate(DepositDate.Value) is
                StaticCode.DateCheckResult.BeforeFiscalYear or
                StaticCode.DateCheckResult.BeforeLastReconciliation or
                StaticCode.DateCheckResult.Error)
            {
                RefreshUserSecurityRights(MenuId.MakeDeposit);
                WpfMessageBox.Show(WpfWindow!,
                    "The deposit date selected is in a closed fiscal year." + Environment.NewLine + "Please choose a different deposit date.",
                    "Cannot Make Deposit to Closed Fiscal Year", MessageBoxButton.OK, MessageBoxImage.Warning);
                HideBusy(false);
                return;
            }

            try
            {
                // Resolves every mapped account id and silently drops ids that do not resolve.
                // Only an empty result stops the deposit, so a partly resolved map still proceeds.
                List<GLAccts?> bankAccountLinks = new List<GLAccts?>();
                if (SelectedBankAccountInfo.BankToAccountMapTable != null)
                {
                    foreach (BankToAccountMap bankToAccountMap in SelectedBankAccountInfo.BankToAccountMapTable.Rows)
                    {
                        GLAccts? acct =
                            await CogMsdbHelpers.ResolveAccountLink(bankToAccountMap.AccountId, WahooConnection);
                        if (acct is not null)
                            bankAccountLinks.Add(acct);
                    }
                }

                if (bankAccountLinks.Count == 0)
                {
                    HideBusy(false);
                    RefreshUserSecurityRights(MenuId.MakeDeposit);
                    WpfMessageBox.Show(WpfWindow!,
                        "There are general ledger accounts missing for the selected bank account." + Environment.NewLine + "Cannot continue this deposit, please cancel and make sure that all of the correct general ledger accounts are set on this bank account.",
                        "Cannot Make Deposit",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                //Create a journal for the deposit
                using (GlTransJournal gtj = new GlTransJournal("DEP", WahooConnection, StaticData.GaltezaUserId))
                {
                    // The next DEP journal number comes from a locking helper, and the journal is
                    // then loaded under that number.
                    int jrnlNbr = await CogMsdbHelpers.GetNextJrnlNbrUpdateLocked(WahooConnection, "DEP");
                    await gtj.LoadAsync(jrnlNbr, "DEP");
                    gtj.Description = "Deposit On " + DepositDate!.Value.Date.ToShortDateString();

                    // A grouped row stands for several raw rows. Matching by voucher number and
                    // SOE without regard to case flags every raw row in that group.
                    foreach (object? transObj in SelectedTrans)
                    {
                        if (transObj is not GLTrans { } line) continue;
                        foreach (GLTrans? wh in _transToDepositTable.Rows.Where(wh =>
                                     string.Equals(wh.VoucherNbr, line.VoucherNbr, StringComparison.OrdinalIgnoreCase) &&
                                     string.Equals(wh.SOE.ToUpper(), line.SOE.ToUpper(),
                                         StringComparison.OrdinalIgnoreCase)).ToList())
                        {
                            wh.IsSelected = true;
                        }
                    }

                    // Reads Flag2 again from the database for each flagged row. This catches rows
                    // deposited elsewhere after this list was loaded.
                    foreach (GLTrans? gLTrans in _transToDepositTable.Rows)
                    {
                        if (!gLTrans.IsSelected) continue;
                        gLTrans.IsDeposited = await IsTransactionDeposited(gLTrans.TransactionId);
                    }

                    // A single already-deposited row aborts the whole deposit, and the reload
                    // discards the in-memory flags.
                    if (_transToDepositTable.Rows.Any(rw => rw.IsDeposited))
                    {
                        RefreshUserSecurityRights(MenuId.MakeDeposit);
                        WpfMessageBox.Show(WpfWindow!,
                            "There are transactions on this deposit that have already been deposited.",
                            "Cannot Make Deposit With Invalid Transactions",
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                        await ReloadData();
                        HideBusy(false);
                        return;
                    }

                    foreach (GLTrans glt in _transToDepositTable.Rows)
                    {
                        // set all items that should be deposited with the deposit jrnlnbr
                        if (glt.IsSelected)
                        {
                            // Stamping Flag2 with the journal number takes the row out of later
                            // reload queries, which require Flag2 to be null. It is also what
                            // IsTransactionDeposited detects.
                            glt.Flag2 = gtj._jrnlnbr;
                            GLTrans newDepositTrans = gtj.NewTransaction();
                            // The copy gets its original data, id and status reset so that it
                            // saves as a new row. Its negated amount reverses the source entry, so
                            // a 250.00 source gives a -250.00 detail line.
                            ObjectCopier.CopyObject(glt, newDepositTrans);
                            newDepositTrans.WahooOrigdata = null;
                            newDepositTrans.TransactionId = 0;
                            newDepositTrans.WahooModified = WahooRecordStatus.ModifiedNew;
                            newDepositTrans.Amount *= -1;
                            newDepositTrans.EffDate = DepositDate!.Value.Date;
                            newDepositTrans.SOE = "DEP";
                            newDepositTrans.SOEType = "DET";
                        }
                    }

                    // For each linked account, the journal lines with the same Acct1 are summed
                    // and negated. Detail lines of -250.00 on that Acct1 give a bank line of
                    // 250.00. If no line matches, Sum returns 0 and a zero bank line is added.
                    foreach (GLAccts bankAccount in bankAccountLinks)
                    {
                        decimal? totalDepositAmount = gtj._journalTable.Rows.Where(acct =>
                                acct.Acct1.Equals(bankAccount.Acct1))
                            .Sum(glt => glt.Amount) * -1;
                        GLTrans gLTrans = gtj.NewTransaction();
                        gLTrans.Amount = totalDepositAmount;
                        gLTrans.Acct1 = bankAccount.Acct1;
                        gLTrans.Acct2 = bankAccount.Acct2;
                        gLTrans.Acct3 = bankAccount.Acct3;
                        gLTrans.Acct4 = bankAccount.Acct4;
                        gLTrans.Acct5 = bankAccount.Acct5;
                        gLTrans.Acct6 = bankAccount.Acct6;
                        gLTrans.Acct7 = bankAccount.Acct7;
                        gLTrans.Acct8 = bankAccount.Acct8;
                        // On the bank line, Flag2 carries the bank account id rather than a
                        // journal number.
                        gLTrans.Flag2 = SelectedBankAccountInfo.BankAccountInfoId;
                        gLTrans.EffDate = DepositDate!.Value.Date;
                        gLTrans.SOE = "DEP";
                        gLTrans.SOEType = "BNK";
                    }

                    // A value of zero means no transaction was started, so the catch block skips
                    // the rollback.
                    int transId = 0;
                    try
                    {
                        // The journal is saved before the source rows are updated, so their Flag2
                        // stamps are only written once the deposit journal exists. Both writes share
                        // one database transaction, so a failure in either keeps neither.
                        transId = await WahooConnection.TransactionMaintAsync(0, TransactionActionEnum.Begin);
                        await gtj.Save(transId);
                        await _transToDepositTable.UpdateAsync(transId);
                        await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Commit);
                    }
                    catch (Exception e)
                    {
                        // After a rollback, the reload below replaces the raw rows whose in-memory
                        // Flag2 stamps were never saved.
                        if (transId != 0) await WahooConnection.TransactionMaintAsync(transId, TransactionActionEnum.Rollback);
                        RefreshUserSecurityRights(MenuId.MakeDeposit);
                        WpfMessageBox.Show(WpfWindow!,
                            " Error saving transactions." + Environment.NewLine + " " + e.Message + ".",
                            "Cannot Make Deposit",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        await ReloadData();
                        HideBusy(false);
                        return;
                    }

                    // The amount shown is the selection total, not a sum recomputed from the saved
                    // journal.
                    WpfMessageBox.Show(WpfWindow!, $"Deposit {gtj._jrnlnbr} for {DepositTotal:C} was created successfully.",
                        "Deposit Created Successfully",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }

                // Reloading drops the rows just deposited, because their Flag2 is no longer null.
                // Clearing the grid filters keeps them from hiding the refreshed rows.
                await ReloadData();
                DepositTotal = 0;
                if (WpfWindow is MakeDepositWindow makeDepositWindow)
                {
                    makeDepositWindow.DepositTransGrid.ClearFilters();
                }

                RefreshUserSecurityRights(MenuId.MakeDeposit);
                OnPropertyChanged(nameof(this.CanMakeDeposit));
                HideBusy(false);
            }
            catch (Exception e)
            {
                // Catches errors not handled above, such as failures while resolving accounts or
                // setting up the journal. The error is logged and shown with the exception
                // attached.
                _logger?.LogError(e, $"There was an issue with creating the deposit.");
                WpfMessageBox.Show(WpfWindow!, "There was an issue with creating the deposit.",
                    "Unable to Create a Deposit", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                    MessageBoxOptions.None, 0, e);
                HideBusy(true);
            }
        }

        [RelayCommand]
        private void Done()
        {
            WpfWindow!.Close();
        }

        private async Task<bool> IsTransactionDeposited(int transId)
        {
            // A null or empty Flag2 counts as not deposited. Any other value, such as a journal
            // number, counts as deposited.
            object? isDeposited =
                await WahooConnection.ExecuteScalerAsync($"select flag2 from GLTrans where TransactionId={transId}", 0);
            return isDeposited != null && !string.IsNullOrEmpty(isDeposited.ToString());
        }

        public async Task ReloadData()
        {
            // Resetting the bank account and the date means every reload starts a fresh deposit
            // form.
            RefreshUserSecurityRights(MenuId.MakeDeposit);
            SelectedBankAccountInfo = null;
            DepositDate = DateTime.Now;
            string bankSql =
                "SELECT Name, BankAccountInfoId, BankAccountDescription FROM BankAccountInfo WHERE IsClosed = 0 ";
            // Loads only accounts that are not closed. Each account then gets its own map table,
            // filled by one query per account.
            await BankAccountsTable.PrepareWahooQueryAndReadResults(bankSql);
            foreach (BankAccountInfo bankAccount in BankAccountsTable.Rows)
            {
                bankAccount.BankToAccountMapTable = new WahooTable<BankToAccountMap>(WahooConnection);
                await bankAccount.BankToAccountMapTable.PrepareWahooQueryAndReadResults(
                    "select * from BankToAccountMap where BankAccountInfoId = " + bankAccount.BankAccountInfoId);
            }

            // Keeps unstamped ARP and CRJ bank rows whose account matches the undeposited-funds
            // account linked from a fund. A null segment on the transaction matches any value in
            // that segment.
            string sql =
                """
                SELECT * FROM GLTrans t1 WHERE soe in ('ARP', 'CRJ') and SOETYpe = 'BNK' and Flag2 is null and EXISTS(SELECT 1 FROM GLAccts t2 inner join Funds on AutoIncrementID = Funds.UndepositedFundsLink WHERE t1.Acct1 = t2.Acct1 AND(t1.acct2 = t2.acct2 or t1.acct2 is null) AND(t1.acct3 = t2.acct3 or t1.acct3 is null) AND(t1.acct4 = t2.Acct4 or t1.acct4 is null) AND(t1.acct5 = t2.acct5 or t1.acct5 is null) AND(t1.acct6 = t2.acct6 or t1.acct6 is null) AND(t1.acct7 = t2.acct7 or t1.acct7 is null) AND(t1.acct8 = t2.acct8  or t1.acct8 is null))
                """;
            await _transToDepositTable.PrepareWahooQueryAndReadResults(sql);
            // Fetches invoice descriptions and memos for ARP control numbers that are still
            // undeposited. The memo is converted to varchar(100), so longer memos are cut at 100
            // characters.
            sql = "select SOEControlNbr, Description, Convert( varchar(100), Memo) as Memo from gltrans where soe = 'ARI' and SOEType = 'INV' and SOEControlNbr in (select distinct(SOEControlNbr) from gltrans where soe = 'ARP' and soetype = 'BNK' and Flag2 is null)";
            // This table is not passed through WahooTableConfiguration, so it copies
            // PortalInterfaceCalls from the configured transaction table.
            WahooTable<ArpDescription> arpDescriptionTable = new WahooTable<ArpDescription>()
                { PortalInterfaceCalls = _transToDepositTable.PortalInterfaceCalls };
            await arpDescriptionTable.PrepareWahooQueryAndReadResults(sql);

            //fill in descriptions for ARP transactions
            sql =
                "select * from Customers";
            // Reloads every customer on each reload, for the name lookup below.
            await _customerTable.PrepareWahooQueryAndReadResults(sql);
            foreach (GLTrans trans in _transToDepositTable.Rows)
            {
                if (trans.SOE.Equals(nameof(SoeSoe.CRJ)))
                {
                    // CRJ rows take their journal number as the voucher, so grouping by SOE and
                    // voucher yields one display row per journal.
                    trans.VoucherNbr = trans.JrnlNbr.ToString();
                }

                if (trans.SOE.Equals(nameof(SoeSoe.ARP)))
                {
                    // Uses the first invoice row for the control number. Description and memo are
                    // joined by a space, or the memo is used alone when the description is empty,
                    // so "Invoice 12" and "May rent" give "Invoice 12 May rent".
                    var arpDesc = arpDescriptionTable.Rows.FirstOrDefault(fd => fd.SOEControlNbr == trans.SOEControlNbr);
                    if (arpDesc != null)
                    {
                        trans.Description = arpDesc.Description;
                        if (string.IsNullOrEmpty(trans.Description))
                        {
                            trans.Description = arpDesc.Memo;
                        }
                        else if (!string.IsNullOrEmpty(arpDesc.Memo))
                        {
                            trans.Description += " ";
                            trans.Description += arpDesc.Memo;
                        }                        
                    }

                    // The description is flattened to one line and then prefixed with the customer
                    // name when a customer matches, ignoring case.
                    trans.Description = RemoveSpecialCharacters(trans.Description ?? string.Empty);
                    var customer = _customerTable.Rows.FirstOrDefault(fd =>
                        string.Equals(fd.CustomerCode, trans.CustomerCode, StringComparison.OrdinalIgnoreCase));
                    if (customer != null)
                    {
                        trans.Description = customer.CustomerName + " " + trans.Description;
                    }

                    trans.WahooModified = WahooRecordStatus.Field;
                }
            }

            // Amounts in a group are summed, and every other field takes the group's maximum. Rows
            // of 100 and 50 on voucher V1 show as one 150 row with the largest date, journal
            // number and check number.
            DisplayTransToDepositTable = _transToDepositTable.Rows
                .GroupBy(x => new Tuple<string, string>(x.SOE, x.VoucherNbr))
                .Select(grouping => new GLTrans
                {
                    Amount = grouping.Sum(x => x.Amount),
                    SOE = grouping.Key.Item1,
                    VoucherNbr = grouping.Key.Item2,
                    CustomerCode = grouping.Max(x => x.CustomerCode),
                    Description = grouping.Max(x => x.Description),
                    EffDate = grouping.Max(x => x.EffDate),
                    JrnlNbr = grouping.Max(x => x.JrnlNbr),
                    CheckNbr = grouping.Max(x => x.CheckNbr)
                })
                .ToWahooObservableCollection();
            DepositTotal = 0;
            OnPropertyChanged(nameof(CanMakeDeposit));
        }

        /// <summary>
        /// Turns text on several lines into a single line for the grid description.
        /// </summary>
        static string RemoveSpecialCharacters(string value)
        {
            // Null or empty text is returned unchanged. The ARP caller passes an empty string
            // instead of null.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // U+2028 and U+2029 are the Unicode line and paragraph separators, which are replaced
            // like the other line breaks.
            string lineSeparator = ((char)0x2028).ToString();
            string paragraphSeparator = ((char)0x2029).ToString();
            // The four passes that collapse double spaces shrink runs of up to 16 spaces to one.
            // For example, 16 becomes 8, 4, 2 and then 1, while 17 ends as 2.
            return value.Replace("\r\n", " ")
                .Replace("\n", " ")
                .Replace("\r", " ")
                .Replace(lineSeparator, " ")
                .Replace(paragraphSeparator, " ")
                .Replace("  ", " ")
                .Replace("  ", " ")
                .Replace("  ", " ")
                .Replace("  ", " ");
        }

        public override async Task OnLoadedAsync(object? passed)
        {
            try
            {
                ShowBusy("Loading transactions to deposit");
                await base.OnLoadedAsync(passed);
                RefreshUserSecurityRights(MenuId.MakeDeposit);
                // The tables must be configured before the first reload. The per-account map
                // tables are built with WahooConnection directly inside ReloadData.
                WahooTableConfiguration(_transToDepositTable);
                WahooTableConfiguration(BankAccountsTable);
                WahooTableConfiguration(_customerTable);

                await ReloadData();

                HideBusy(false);
            }
            catch (Exception e)
            {
                _logger?.LogError(e, $"Unable to load Make Deposits.");
                WpfMessageBox.Show(WpfWindow!, "Unable to load Make Deposits.", "Load Error", MessageBoxButton.OK,
                    MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.None, 0, e);
                // Marks loading as finished before closing the window after a load failure.
                IsLoadedCompleted = true;
                WpfWindow!.Close();
            }

            // Runs after both paths, so a successful load calls HideBusy(false) and then
            // HideBusy(true).
            HideBusy(true);
        }

        public override async Task<bool> OnClosingAsync()
        {
            bool allow = await base.OnClosingAsync();
            if (allow)
            {
                // The handler is removed only when closing is allowed, so a cancelled close keeps
                // the total updating.
                SelectedTrans.CollectionChanged -= SelectedTrans_CollectionChanged;
            }

            return allow;
        }
    }
}
