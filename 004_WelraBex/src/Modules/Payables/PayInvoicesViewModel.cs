// Pay Invoices (menu 16): no first-commit file defines this view model; it is written from its
// callers. Payables post reads the APPrepay rows (SOEControlNbr, VendorCode, InvoiceNbr) to lock
// an invoice that is staged for payment, and ClearControlLocks checks the window is open. Here the
// user stages posted AP invoices that have no payment yet into APPrepay, or takes them out again.
using System.Windows;

using CogUiFramework.CogUiBase.WpfMessageBox;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Galteza.Data.Common;
using Galteza.Data.Tables;

using Microsoft.Extensions.Logging;

using WahooORM;

using WelraBex.Common;

namespace WelraBex.Modules.Payables;

public partial class PayInvoicesViewModel : GaltezaBaseViewModel
{
    /// <summary>An AP invoice staged for payment (one APPrepay row).</summary>
    public class ApPrepay : WahooRecord
    {
        public int? SOEControlNbr { get; set; }
        public string? VendorCode { get; set; }
        public string? InvoiceNbr { get; set; }
        public decimal? Amount { get; set; }
    }

    /// <summary>A posted AP invoice with no payment and not yet staged.</summary>
    public class OpenInvoice : WahooRecord
    {
        public int? SOEControlNbr { get; set; }
        public string? VendorCode { get; set; }
        public string? InvoiceNbr { get; set; }
        public DateTime? EffDate { get; set; }
        public decimal? Amount { get; set; }
    }

    private readonly ILogger<PayInvoicesViewModel>? _logger;

    public WahooTable<OpenInvoice> OpenInvoices { get; } = new();

    public WahooTable<ApPrepay> ApPrepayTable { get; } = new();

    [ObservableProperty]
    public partial OpenInvoice? SelectedOpenInvoice { get; set; }

    [ObservableProperty]
    public partial ApPrepay? SelectedPrepay { get; set; }

    public PayInvoicesViewModel(ILogger<PayInvoicesViewModel> logger) : this()
    {
        _logger = logger;
    }

    public PayInvoicesViewModel()
    {
    }

    public override async Task OnLoadedAsync(object? passed)
    {
        await base.OnLoadedAsync(passed);
        RefreshUserSecurityRights(MenuId.PayInvoices);
        WahooTableConfiguration(OpenInvoices);
        WahooTableConfiguration(ApPrepayTable);
        await LoadAsync();
    }

    /// <summary>
    /// Reads the staged invoices and the posted AP invoices (SOEType INV) whose base control number
    /// has neither a payment (SOEType PAY) nor an APPrepay row.
    /// </summary>
    private async Task LoadAsync()
    {
        await ApPrepayTable.PrepareWahooQueryAndReadResults("SELECT SOEControlNbr, VendorCode, InvoiceNbr, Amount FROM APPrepay ORDER BY VendorCode, InvoiceNbr");
        await OpenInvoices.PrepareWahooQueryAndReadResults(
            "SELECT inv.SOEControlNbr, inv.VendorCode, inv.InvoiceNbr, inv.EffDate, inv.Amount FROM GLTrans inv " +
            "WHERE inv.SOE = 'AP' AND inv.SOEType = 'INV' " +
            "AND NOT EXISTS (SELECT 1 FROM GLTrans pay WHERE pay.SOE = 'AP' AND pay.SOEType = 'PAY' AND pay.SOEControlNbr/100 = inv.SOEControlNbr/100) " +
            "AND NOT EXISTS (SELECT 1 FROM APPrepay pre WHERE pre.SOEControlNbr/100 = inv.SOEControlNbr/100) " +
            "ORDER BY inv.VendorCode, inv.InvoiceNbr");
    }

    /// <summary>Stages the selected open invoice for payment.</summary>
    [RelayCommand]
    private async Task AddToPaymentAsync()
    {
        if (SelectedOpenInvoice is not { } invoice)
        {
            WpfMessageBox.Show(WpfWindow, "Please select an invoice to pay.", "No invoice selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        await WahooConnection.ExecuteParameterizedNonQueryAsync(
            "INSERT INTO APPrepay (SOEControlNbr, VendorCode, InvoiceNbr, Amount) VALUES (@p0, @p1, @p2, @p3)",
            [invoice.SOEControlNbr, invoice.VendorCode, invoice.InvoiceNbr, invoice.Amount]);
        await LoadAsync();
    }

    /// <summary>Takes the selected invoice out of the payment run.</summary>
    [RelayCommand]
    private async Task RemoveFromPaymentAsync()
    {
        if (SelectedPrepay is not { } prepay)
        {
            WpfMessageBox.Show(WpfWindow, "Please select a staged invoice to remove.", "No invoice selected", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        await WahooConnection.ExecuteParameterizedNonQueryAsync("DELETE FROM APPrepay WHERE SOEControlNbr = @p0", [prepay.SOEControlNbr]);
        await LoadAsync();
    }

    [RelayCommand]
    private void Close()
    {
        WpfWindow.Close();
    }
}
