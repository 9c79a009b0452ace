/*
 * View model behind a window that edits a single IRS 1099 entry for one vendor, tax year and form
 * type. OnLoadedAsync reads the vendors eligible for 1099 reporting. When the window is opened
 * with a (vendor id, year, form) tuple, it selects those values and calls LoadExistingEntry, which
 * either reads the matching Irs1099 row or builds a new one prefilled from organisation settings
 * and the vendor. CurrentEntry is the shared record the window edits. SaveCurrentEntryAsync stamps
 * it and writes it through EntriesTable, and BackAsync settles any pending changes before closing.
 */
using System;
using System.Windows;
using Galteza.Data.CustomData;
using WahooORM;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Input;
using Galteza.Data;
using Galteza.Data.Tables;
using WelraBex.Common;
using CommunityToolkit.Mvvm.ComponentModel;
using CogUiFramework.CogUiBase.WpfMessageBox;
using System.Linq;
using System.Threading.Tasks;

namespace WelraBex.Modules.Payables
{
    public partial class Irs1099EntryViewModel : GaltezaBaseViewModel
    {
        #region Private Member Fields

        /// <summary>
        /// Only the logger-taking constructor sets this; the parameterless constructor leaves it
        /// null, which is why every call goes through `?.`.
        /// </summary>
        private readonly ILogger<Irs1099EntryViewModel> _logger;

        #endregion Private Member Fields


        #region Public Properties

        [ObservableProperty]
        public partial WahooTable<VendFile> VendTable { get; set; } = new();
        [ObservableProperty]
        public partial WahooTable<Irs1099> EntriesTable { get; set; } = new();
        [ObservableProperty]
        public partial VendFile SelectedVendFile { get; set; }
        /// <summary>
        /// CurrentEntry starts with VendFileId -1, which SaveCurrentEntryAsync treats as "no
        /// vendor". The two address blocks are re-notified only when the entry object is replaced,
        /// not when its individual fields change.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(PayerAddressBlock), nameof(RecipientAddressBlock))]
        public partial Irs1099 CurrentEntry { get; set; } = new() { VendFileId = -1 };
        /// <summary>The entry's payer and recipient addresses as the form's address boxes show them (street and suite, then city, state and zip); the window shows them read-only.</summary>
        public string PayerAddressBlock => $"{CurrentEntry?.PayerStreetAddr} {CurrentEntry?.PayerSuiteNo}".Trim() + Environment.NewLine + $"{CurrentEntry?.PayerCity}, {CurrentEntry?.PayerState} {CurrentEntry?.PayerZip}";
        /// <summary>
        /// Same layout as the payer block: street "12 Main" with a null apt number trims to "12
        /// Main", then a new line with "Town, ST 12345".
        /// </summary>
        public string RecipientAddressBlock => $"{CurrentEntry?.RecipientStreetAddr} {CurrentEntry?.RecipientAptNo}".Trim() + Environment.NewLine + $"{CurrentEntry?.RecipientCity}, {CurrentEntry?.RecipientState} {CurrentEntry?.RecipientZip}";
        [ObservableProperty]
        public partial int SelectedYear { get; set; } = DateTime.Now.Year;
        /// <summary>
        /// Stays -1 until OnLoadedAsync takes it from the passed tuple; it filters the entry query
        /// and is copied into FormType on save.
        /// </summary>
        [ObservableProperty]
        public partial int SelectedForm { get; set; } = -1;
        /// <summary>
        /// Turned off only when the passed form is 1; every other form value leaves it true.
        /// </summary>
        [ObservableProperty]
        public partial bool IsMisc { get; set; } = true;
        /// <summary>The years the year pickers offer, as the 1099 forms window lists them: one year ahead down to twelve back.</summary>
        public IEnumerable<int> SystemYears { get; } = Enumerable.Range(DateTime.Now.Year - 12, 14).Reverse().ToList();

        #endregion Public Properties
        
        
        #region Constructor

        /// <summary>
        /// Chains to the parameterless constructor first, then keeps the injected logger.
        /// </summary>
        public Irs1099EntryViewModel(ILogger<Irs1099EntryViewModel> logger) : this()
        {
            _logger = logger;
        }

        public Irs1099EntryViewModel()
        {
        }

        #endregion Constructor

        #region Commands

        [RelayCommand]
        public async Task BackAsync()
        {
            // A null entry counts as having no changes. If the user saves and the save fails, the
            // window still closes, because SaveCurrentEntryAsync catches its own errors.
            if (CurrentEntry?.HasPendingChanges() ?? false)
            {
                var userAnswer = WpfMessageBox.Show(WpfWindow,
                    "There are unsaved changes on this record. Would you like to save those changes now?", "Unsaved Changes",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning);
                
                if (userAnswer ==  MessageBoxResult.Yes)
                    await SaveCurrentEntryAsync();
                else
                {
                    // Declining the save rolls the row back and resets its status to Ok, so the
                    // pending edits are dropped rather than carried forward.
                    EntriesTable.UndoRow(CurrentEntry);
                    CurrentEntry.WahooModified = WahooRecordStatus.Ok;
                }
            }

            WpfWindow.Close();
        }
        
        [RelayCommand]
        public async Task LoadExistingEntryAsync()
        {
            // Shows a message to the user, whereas the same check inside LoadExistingEntry just
            // returns silently.
            if (SelectedVendFile?.VendFileId == null)
            {
                WpfMessageBox.Show(WpfWindow, "No Vendor selected.", "No Vendor Selected", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }
            
            ShowBusy("Loading Existing 1099 Entry.");

            try
            {
                await LoadExistingEntry();
                HideBusy();
            }
            catch (Exception exception)
            {
                HideBusy(true);
                _logger?.LogError(exception, "Unable to load Existing 1099 Entry.");
                WpfMessageBox.Show(WpfWindow, "Unable to load Existing 1099 Entry.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
                // A failed reload is treated as fatal: the window is marked loaded and then
                // closed.
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
        
        [RelayCommand]
        public async Task SaveCurrentEntryAsync()
        {
            if (CurrentEntry == null)
            {
                WpfMessageBox.Show(WpfWindow, "No 1099 Entry selected to save.", "No 1099 Entry Selected", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // -1 is the value set by the CurrentEntry initializer and left in place when no vendor
            // was chosen.
            if (CurrentEntry.VendFileId == -1)
            {
                WpfMessageBox.Show(WpfWindow, "No Vendor selected.", "No Vendor Selected", MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            ShowBusy("Saving 1099 Entry.");

            try
            {
                CurrentEntry.UserModified = true;
                // The form type is taken at save time, so switching the form picker after loading
                // changes the type that gets saved.
                CurrentEntry.FormType = SelectedForm;
                
                // The entry is added only when absent, so rows that were read in or already saved
                // are not added twice.
                if (! EntriesTable.Rows.Contains(CurrentEntry)) EntriesTable.Rows.Add(CurrentEntry);
                await EntriesTable.UpdateAsync(CurrentEntry);
                
                WpfMessageBox.Show(WpfWindow, "1099 Entry saved.", "1099 Entry saved", MessageBoxButton.OK,
                    MessageBoxImage.Information);
                HideBusy();

            }
            catch (Exception exception)
            {
                HideBusy(true);
                _logger?.LogError(exception, "Unable to save 1099 Entry.");
                WpfMessageBox.Show(WpfWindow, "Unable to save 1099 Entry.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
                // Unlike a load failure, a save failure leaves the window open so the user can
                // retry.
                IsLoadedCompleted = true;
            }
        }

        #endregion Commands


        #region Private / Helper Procedures

        private async Task LoadExistingEntry()
        {
            if (SelectedVendFile?.VendFileId is null)
                return;

            // Matches vendor, year and form type; all three are integers placed directly into the
            // SQL text.
            var sqlCommand = $"SELECT * FROM {nameof(Irs1099)} WHERE {nameof(Irs1099.VendFileId)} = {SelectedVendFile.VendFileId} AND {nameof(Irs1099.Year)} = {SelectedYear} AND FormType = {SelectedForm}";
            await EntriesTable.PrepareWahooQueryAndReadResults(sqlCommand);

            // Only the first matching row is edited; when none exists, a new row is built below.
            CurrentEntry = EntriesTable.Rows.FirstOrDefault();

            if (CurrentEntry == null)
            {
                // A new row gets payer fields from organisation settings and recipient fields from
                // the vendor's 1099 data. Suite and apartment numbers may stay null, while the
                // other text fields fall back to empty strings.
                CurrentEntry = EntriesTable.NewRow(true);
                CurrentEntry.VendFileId = SelectedVendFile.VendFileId;
                CurrentEntry.Year = SelectedYear;
                CurrentEntry.PayerName = AppSettings.OrgLegalName ?? string.Empty; 
                CurrentEntry.PayerStreetAddr = AppSettings.OrgAddressLine1 ?? string.Empty; 
                CurrentEntry.PayerSuiteNo = AppSettings.OrgAddressLine2; 
                CurrentEntry.PayerCity = AppSettings.OrgCity ?? string.Empty; 
                CurrentEntry.PayerState = AppSettings.OrgState ?? string.Empty; 
                CurrentEntry.PayerZip = AppSettings.OrgZip ?? string.Empty; 
                CurrentEntry.PayerPhone = (AppSettings.OrgMainPhone.FixPhone()) ?? string.Empty;
                CurrentEntry.PayerTIN = AppSettings.OrgEmployerIdNumber.ToEin() ?? string.Empty;
                // The vendor's federal id is reduced by FixSsn, parsed as an integer and
                // re-formatted with the vendor's mask; a null or empty result becomes 0, and any
                // non-numeric result makes int.Parse throw, which the caller's catch turns into a
                // load error.
                CurrentEntry.RecipientTIN = string.Format($"{{0:{SelectedVendFile.TaxTypeFormatMask}}}",
                    int.Parse(string.IsNullOrEmpty(SelectedVendFile.VndFederalIDNbr.FixSsn()) ? "0" : SelectedVendFile.VndFederalIDNbr.FixSsn()));
                // The vendor's 1099 name is preferred; an empty or null one falls back to the
                // general vendor name.
                CurrentEntry.RecipientName = (string.IsNullOrEmpty(SelectedVendFile.Vnd1099Name) ? SelectedVendFile.VndName : SelectedVendFile.Vnd1099Name) ?? string.Empty; 
                CurrentEntry.RecipientStreetAddr = SelectedVendFile.Vnd1099Addr1 ?? string.Empty; 
                CurrentEntry.RecipientAptNo = SelectedVendFile.Vnd1099Addr2;
                CurrentEntry.RecipientCity = SelectedVendFile.Vnd1099City ?? string.Empty; 
                CurrentEntry.RecipientState = SelectedVendFile.Vnd1099State ?? string.Empty; 
                CurrentEntry.RecipientZip = SelectedVendFile.Vnd1099Zip ?? string.Empty;
                CurrentEntry.AccountNumber = string.Empty;
            }
        }

        #endregion Private / Helper Procedures


        #region Base Overrides

        /// <summary>
        /// The base load runs first, then both tables are configured before querying, then the
        /// optional tuple drives the entry load; any failure closes the window.
        /// </summary>
        public override async Task OnLoadedAsync(object passed)
        {
            ShowBusy("Loading 1099 Vendors");
            
            try
            {
                await base.OnLoadedAsync(passed);

                WahooTableConfiguration(VendTable);    
                WahooTableConfiguration(EntriesTable);
                RefreshUserSecurityRights(MenuId.OneNinetyNine); 
                // Selects vendors with Use1099Nec = 1 regardless of the flag, or vendors flagged
                // for 1099 that do not use NEC.
                var sqlCommand = """
                                 SELECT VendFileId, VndCode, VndName, Vnd1099Flag, VndFederalIDNbr, Vnd1099Name, Vnd1099Addr1, Vnd1099Addr2, Vnd1099City, Vnd1099State, Vnd1099Zip, Use1099Nec
                                 FROM VendFile
                                 WHERE (Vnd1099Flag = 1 AND Use1099Nec = 0) OR Use1099Nec = 1
                                 """;
                await VendTable.PrepareWahooQueryAndReadResults(sqlCommand);

                // Tuple order is vendor id, year, form type. Without a tuple, CurrentEntry keeps
                // its -1 placeholder.
                if (passed is Tuple<int, int, int> mTuple)
                {
                    SelectedYear = mTuple.Item2;
                    // An id not in the vendor list leaves SelectedVendFile null, so
                    // LoadExistingEntry returns without replacing CurrentEntry.
                    SelectedVendFile = VendTable.Rows?.FirstOrDefault(v => v.VendFileId == mTuple.Item1);
                    SelectedForm = mTuple.Item3;             
                    if (SelectedForm == 1) IsMisc = false;
                    await LoadExistingEntry();
                }
                HideBusy();
            }
            catch (Exception exception)
            {
                HideBusy(true);
                _logger?.LogError(exception, "Unable to load 1099 Vendors.");
                WpfMessageBox.Show(WpfWindow, "Unable to load 1099 Vendors.", "Load Error",
                    MessageBoxButton.OK, MessageBoxImage.Error, exception: exception);
                IsLoadedCompleted = true;
                WpfWindow.Close();
            }
        }
        #endregion
        
    }
}
