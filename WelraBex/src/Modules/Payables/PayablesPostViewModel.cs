/*
 * Backs the payables posting screen, where a journal holds invoices and each invoice holds
 * distribution lines. CurrentItem is the invoice being edited, and SelectedLineItem is the
 * distribution line being edited within it. Adding a line seeds it from that invoice and its
 * vendor, then selects it and scrolls the grid to it. Deleting a line removes it from its invoice,
 * and lines that already carry a DistTrans are also queued in _distributionsToDelete. Lookup
 * tables back the screen's pickers, and the vendor and inventory commands reopen maintenance
 * dialogs and then refresh those tables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data;
using Galteza.Data.Common;
using Galteza.Data.CustomData;
using Galteza.Data.Tables;
using WelraBex.Common;
using WelraBex.Modules.Inventory;
using Syncfusion.SfInput.Wpf;
using Syncfusion.UI.Xaml.Grid;
using WahooORM;

namespace WelraBex.Modules.Payables
{
    public partial class PayablesPostViewModel : CogPostBaseViewModel
    {
        /// <summary>
        /// Static, so one value is shared by every instance of this view model in the process.
        /// </summary>
        private static string? _lastUsedVendorCode;
        private bool _showDuplicateInvoiceWarning;
        private decimal? _invPctChangeLimit;
        private readonly ILogger<PayablesPostViewModel>? _logger;
        [ObservableProperty] private AccountControlSettings? _accountControlSet;
        [ObservableProperty] private FilterSettings? _filteredSettings;
        [ObservableProperty] private int? _acctId;
        [ObservableProperty] private SynchronizedObservableCollection<PayablesPostInvoice> _invoices = new();
        [ObservableProperty] [NotifyPropertyChangedFor(nameof(CanChangeLineItem))]
        private PayablesPostDistribution? _selectedLineItem;

        /// <summary>
        /// True only when item editing is allowed and a line is selected; the attributes raise its
        /// change notice when SelectedLineItem or CanUpdateFields change.
        /// </summary>
        public bool CanChangeLineItem => CanChangeItem && SelectedLineItem is not null;

        [ObservableProperty] [NotifyPropertyChangedFor(nameof(CanChangeLineItem))]
        private bool _canUpdateFields;

        [ObservableProperty] private decimal _amountPaid;
        [ObservableProperty] private bool _hasPrepay;
        [ObservableProperty] private bool _canOpenVendors;
        [ObservableProperty] private bool _canOpenInventory;
        [ObservableProperty] private bool _canOpenEquipment;
        [ObservableProperty] private bool _canOpenJobTypes;
        [ObservableProperty] private bool _canOpenPurchaseOrders;
        [ObservableProperty] private bool _canPrintVendorHistory = true;
        [ObservableProperty] private bool _showJobTypes;
        [ObservableProperty] private bool _showWorkOrders;
        [ObservableProperty] private bool _showPoDropDown;


        /// <summary>
        /// Null invoice amounts count as zero, so amounts of 100, null and 50 give 150.
        /// </summary>
        public decimal JournalTotal => Invoices.Sum(s => s.Amount ?? 0);

        /// <summary>
        /// The part of the current invoice's amount not yet spread over its lines, with null line
        /// amounts counted as zero.
        /// </summary>
        public decimal InvoiceTotal
        {
            get
            {
                // For example, an invoice of 500 with lines of 200 and null gives 500 - 200 = 300;
                // when CurrentItem is not a PayablesPostInvoice, both parts fall back to 0 and the
                // result is 0.
                var amount = (CurrentItem as PayablesPostInvoice)?.Amount ?? 0;
                var distributionTotal =
                    (CurrentItem as PayablesPostInvoice)?.Distributions.Sum(s => s.Amount ?? 0) ?? 0;
                return amount - distributionTotal;
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the default filter and flags are set
        /// before the logger and GL data are stored.
        /// </summary>
        public PayablesPostViewModel(ILogger<PayablesPostViewModel>? logger, GlAcctData pglAcctData) : this()
        {
            _logger = logger;
            _glAcctData = pglAcctData;
        }

        public WahooTable<VendFile> VendorsTable { get; } = new();
        public WahooTable<JobTypes> JobTypesTable { get; } = new();
        public WahooTable<Inventor> InventoryTable { get; } = new();
        public WahooTable<WoLinesForPayablesPost> WorkOrderLinesTable { get; } = new();
        public WahooTable<GLTrans> PaymentTransactions { get; } = new();
        public WahooTable<PayInvoicesViewModel.ApPrepay> ApPrepayTable { get; } = new();
        public WahooTable<Funds> FundsTable { get; } = new();
        public WahooTable<POHeader> PurchaseOrderTable { get; } = new();

        /// <summary>
        /// Holds removed lines that already had a DistTrans; lines removed before they ever got one
        /// are simply dropped.
        /// </summary>
        private ObservableCollection<PayablesPostDistribution> _distributionsToDelete = [];
        private readonly List<string> _soeTypeList = [];
        private readonly DocumentDataForIpc _documentDataForIpc = new();

        public PayablesPostViewModel()
        {
            // Default account filter applied to every new instance, whichever constructor is used.
            FilteredSettings = new FilterSettings { ExcludeRetired = true, ValidAccountTypes = "RELAXF" };

            ShowDocManagementButton = StaticData.SysGaltezaDocumentsEnabled;
            IsJournalLoaded = false;
        }

        [RelayCommand]
        private void AddInvoiceLine()
        {
            // The command is a no-op when there is no current item or editing is not allowed.
            if (CurrentItem is null)
            {
                return;
            }

            if (!CanChangeItem)
            {
                return;
            }

            // The new line takes its effective date and description from the current item.
            var detail = new PayablesPostDistribution(_glAcctData , ShowWorkOrders, WorkOrderLinesTable, InventoryTable)
            {
                EffDate = CurrentItem.EffDate, Description = CurrentItem.Description
            };

            // Account segments are copied from the invoice's vendor, and each one is null when no
            // vendor is selected. Only an invoice receives the line; for any other item the line
            // is still selected but belongs to no collection.
            if (CurrentItem is PayablesPostInvoice invoice)
            {
                detail.AcctId = invoice.SelectedVendor?.AccountId;
                detail.Acct1 = invoice.SelectedVendor?.Acct1;
                detail.Acct2 = invoice.SelectedVendor?.Acct2;
                detail.Acct3 = invoice.SelectedVendor?.Acct3;
                detail.Acct4 = invoice.SelectedVendor?.Acct4;
                detail.Acct5 = invoice.SelectedVendor?.Acct5;
                detail.Acct6 = invoice.SelectedVendor?.Acct6;
                detail.Acct7 = invoice.SelectedVendor?.Acct7;
                detail.Acct8 = invoice.SelectedVendor?.Acct8;
                invoice.Distributions.Add(detail);
            }

            SelectedLineItem = detail;
            // Quantity is cleared on the selected line before GetBalance runs on it.
            SelectedLineItem.Quantity = null;
            // The next statement casts WpfWindow to PayablesPostWindow, so any other window type
            // throws InvalidCastException here.
            GetBalance(SelectedLineItem);
            ((PayablesPostWindow)WpfWindow).InvoiceLinesGrid.ExpandAndScrollToRecord(detail);
        }

        [RelayCommand]
        private async Task DeleteDistributionAsync(PayablesPostDistribution? distributionToDelete)
        {
            // Because of short-circuiting, the confirmation prompt is only shown when both the
            // line and PostingJournal are non-null, and declining it leaves everything unchanged.
            if (distributionToDelete is null || PostingJournal is null ||
                !await GaltezaBaseViewModel.ShowDeleteConfirmationAsync(WpfWindow,
                    "Are you sure you want to delete the selected distribution line?"))
            {
                return;
            }

            try
            {
                if (CurrentItem is PayablesPostInvoice invoice)
                {
                    // Only lines that already carry a DistTrans are queued in
                    // _distributionsToDelete.
                    if (distributionToDelete.DistTrans != null)
                    {
                        _distributionsToDelete.Add(distributionToDelete);
                    }

                    invoice.Distributions.Remove(distributionToDelete);
                    // The flag is OR'd in, so status bits already set on the invoice are kept.
                    invoice.WahooModified |= WahooRecordStatus.WahooRecordChildAdded;
                }

                // Clearing the selection also raises the change notice for CanChangeLineItem.
                SelectedLineItem = null;
            }
            catch (Exception exception)
            {
                // Errors are logged and shown to the user but not rethrown, so the command always
                // completes.
                _logger?.LogError(exception, "There was an issue deleting the selected invoice line.");
                WpfMessageBox.Show(WpfWindow, "There was an issue deleting the selected invoice line.",
                    "Unable to Delete", exception: exception);
            }
        }

        [RelayCommand]
        public async Task OpenVendorMaint(VendFile? vendor)
        {
            try
            {
                if (CanOpenVendors)
                {
                    // The vendor's code is passed when a vendor is given and null otherwise.
                    var results = GaltezaWindowService.CogShowDialog<VendorWindow>(WpfWindow, vendor?.VndCode);

                    // The vendor table is refreshed only when the dialog returns true, so a
                    // cancelled or closed dialog leaves it untouched.
                    if (results == true)
                    {
                        // The refresh goes to the view model bound to the window and is skipped
                        // when the DataContext is of another type.
                        if(WpfWindow.DataContext is PayablesPostViewModel viewModel)
                        {
                            // The vendor list is reloaded after maintenance saved changes; without
                            // it edited vendors stay stale.
                            await viewModel.VendorsTable.RefreshTable();
                        }
                    }
                }
                else
                {
                    WpfMessageBox.Show(WpfWindow,
                        "You do not have permission to open Vendors." + Environment.NewLine +
                        "Please contact your administrator.",
                        "Permission Denied");
                }
            }
            catch (Exception exception)
            {
                // The busy state is cleared before the error is reported.
                HideBusy(true);
                _logger?.LogError(exception, "There was an issue loading Vendors.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading Vendors.", "Unable To Load Vendors",
                    exception: exception);
            }
        }

        [RelayCommand]
        public async Task OpenInventoryMaintAsync(Inventor? inventory)
        {
            try
            {
                if (CanOpenInventory)
                {
                    // The dialog's result is ignored, so the inventory table is refreshed after
                    // every close, unlike the vendor path.
                    GaltezaWindowService.CogShowDialog<InventoryWindow>(WpfWindow, inventory?.Code, (int)MenuId.InventoryMaintenance);
                    await InventoryTable.RefreshTable();
                }
                else
                {
                    // Users without inventory permission only get this message and no dialog
                    // opens.
                    WpfMessageBox.Show(WpfWindow,
                        "You do not have permission to open Inventory." + Environment.NewLine +
                        "Please contact your administrator.",
                        "Permission Denied");
                }
            }
            catch (Exception exception)
            {
                HideBusy(true);
                _logger?.LogError(exception, "There was an issue loading Inventory.");
                WpfMessageBox.Show(WpfWindow, "There was an issue loading Inventory.", "Unable To Load Inventory",
                    exception: exception);
            }
        }
    }
}
