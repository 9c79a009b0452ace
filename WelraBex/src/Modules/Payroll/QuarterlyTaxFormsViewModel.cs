/*
 * A view model for quarterly payroll tax forms that prints federal and state forms and manages the
 * IRS deposit list of the selected QuarterlyTax record. A record whose EmployerId equals
 * UncalcedEmployerId counts as not yet calculated: only such records accept payment entry, and
 * CanUncalculate is false for them. EnterPaymentsAsync looks up the previous quarter's record to
 * show a carry-over, opens a modal deposits window bound to this view model, then serializes the
 * edited deposit list to XML in IrsDeposits and updates the record through QuarterlyTaxTable.
 * PrevQtrRecord and PrevQtrCarryOver are set only while that window is in use.
 */
#pragma warning disable CS8600
#pragma warning disable CS8601
#pragma warning disable CS8602
#pragma warning disable CS8603
#pragma warning disable CS8618
#pragma warning disable CS8625

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using CogUiFramework.CogUiBase.WpfMessageBox;
using CogUiFramework.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Galteza.Data.Common;
using Galteza.Data.Tables;
using WelraBex.Common;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.ScrollAxis;
using WahooORM;

namespace WelraBex.Modules.Payroll;

public partial class QuarterlyTaxFormsViewModel : GaltezaBaseViewModel
{
    // Constants ---------------------------------------------------------------------------------
    private const string UncalcedEmployerId = "999999999";

    // Properties --------------------------------------------------------------------------------
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanUncalculate))]
    private QuarterlyTax _currentItem;

    [ObservableProperty] private ObservableCollection<StateQuarterlyTaxReport> _stateTaxReportList = new();
    [ObservableProperty] private WahooORM.WahooTable<Galteza.Data.Tables.QuarterlyTax> _quarterlyTaxTable = new();
    [ObservableProperty] private WahooORM.WahooTable<QuarterlyTaxYearAndQuarter> _qtrYearList;
    [ObservableProperty] private QuarterlyTaxYearAndQuarter _selectedQtrYearToCalculate;
    [ObservableProperty] private string _mi1028Path;
    [ObservableProperty] private string _uiaEmployerNumber;
    [ObservableProperty] private int _selectedFedForm;
    [ObservableProperty] private int _selectedStateForm;
    [ObservableProperty] private bool _hasEfile = true;
    [ObservableProperty] private string _selectedState;
    [ObservableProperty] private Galteza.Data.Tables.QuarterlyTax _prevQtrRecord;
    /// <summary>
    /// Formatted currency string shown in the deposits window; EnterPaymentsAsync sets it before
    /// opening the window and sets it back to null once the deposits are saved.
    /// </summary>
    [ObservableProperty] private string _prevQtrCarryOver;
    [ObservableProperty] private string _employeeTypesToExclude;
    public List<Galteza.Data.Tables.PRTAX> AdjustedEmployees { get; set; } = [];
    private WahooORM.WahooTable<Galteza.Data.Tables.PrDeds> _employeeDeds = new();
    private readonly WahooORM.WahooTable<Galteza.Data.Tables.PrFile> _employees = new();
    private readonly WahooORM.WahooTable<Galteza.Data.Tables.DedTypes> _deductionTypes = new();
    private readonly WahooORM.WahooTable<Galteza.Data.Tables.PRTAX> _calculatedQtrRecordsTable = new();
    private readonly WahooORM.WahooTable<TaxByDay> _taxByDayTable = new();
    private decimal? _ficaMax;
    private decimal _electionWorkerFedWageBase;
    private decimal _electionWorkerFicaWageBase;
    private decimal _qtrFicaMax;
    private decimal _qtrFicaEmployeeRate;
    private decimal _qtrFicaEmployerRate;
    private decimal _qtrMedRate;
    private decimal _additionalMedRate;
    private decimal _additionalMedWageBase;
    private readonly ILogger<QuarterlyTaxFormsViewModel> _logger;


    // Constructors ------------------------------------------------------------------------------
    public QuarterlyTaxFormsViewModel() { }

    /// <summary>
    /// Chains to the parameterless constructor; that one leaves _logger null, which is why every
    /// log call uses the null-conditional operator.
    /// </summary>
    public QuarterlyTaxFormsViewModel(ILogger<QuarterlyTaxFormsViewModel> logger) : this()
    {
        _logger = logger;
    }


    // Properties --------------------------------------------------------------------------------
    public  string TotalIrsPayments =>
        CurrentItem?.IrsDepositsList.Sum(s => s.DaAmount.GetValueOrDefault()).ToString("$#0.00");


    /// <summary>
    /// Re-evaluated on each CurrentItem change through NotifyPropertyChangedFor; the sentinel match
    /// ignores case.
    /// </summary>
    public bool CanUncalculate => CurrentItem != null &&
                                  !CurrentItem.EmployerId.Equals(UncalcedEmployerId, StringComparison.OrdinalIgnoreCase);

    // Commands ----------------------------------------------------------------------------------
    [RelayCommand]
    private Task PrintFedFormAsync(CancellationToken token)
    {
        // Prints whichever form index SelectedFedForm holds at the moment the command runs.
        return PrintAsync(SelectedFedForm);
    }

    [RelayCommand]
    private Task PrintStateFormAsync(CancellationToken token)
    {
        return PrintAsync(SelectedStateForm);
    }

    [RelayCommand]
    private void AddIrsPayment(SfDataGrid dataGrid)
    {
        // The new deposit is stamped with the current user's name; its date and amount are left
        // for the user to fill in through the grid.
        var addedIrsPayment = new DatedAmount { Description = $"Added by {StaticData.GaltezaUserName}" };
        CurrentItem?.IrsDepositsList.Add(addedIrsPayment);

        // Select the new item
        dataGrid.SelectedItem = addedIrsPayment;

        // Make sure it's both in view and has keyboard focus
        var newRowIndex =
            GridIndexResolver.ResolveToRowIndex(dataGrid, addedIrsPayment);

        // A negative index means the grid has no row for the new item, so the current cell is not
        // moved and the grid is not scrolled.
        if (newRowIndex >= 0)
        {
            // Move the current cell into the new row
            dataGrid.MoveCurrentCell(new RowColumnIndex(newRowIndex, 1));
            dataGrid.ScrollInView(new RowColumnIndex(newRowIndex, 0));
        }

        // Ensure the grid has keyboard focus for editing
        dataGrid.Focus();
    }

    [RelayCommand]
    private void DeleteIrsPayment(object param)
    {
        // The command parameter arrives untyped; anything other than a DatedAmount is ignored.
        if (param is not DatedAmount selectedDeposit)
            return;

        CurrentItem?.IrsDepositsList.Remove(selectedDeposit);
    }

    [RelayCommand]
    private async Task ResetIrsPaymentsAsync()
    {
        // Both the record and the selected quarter are required because the default deposits are
        // rebuilt from them after the list is cleared.
        if (CurrentItem == null)
            return;

        if (SelectedQtrYearToCalculate == null)
            return;

        CurrentItem.IrsDepositsList.Clear();

        await SetDefaultIrsPaymentsAsync(CurrentItem, SelectedQtrYearToCalculate);
    }

    [RelayCommand]
    private async Task EnterPaymentsAsync()
    {
        if (CurrentItem == null)
            return;

        if (SelectedQtrYearToCalculate == null)
            return;

        // Payments can only be entered on a record still carrying the sentinel EmployerId.
        if (!CurrentItem.EmployerId.Equals(UncalcedEmployerId, StringComparison.OrdinalIgnoreCase))
        {
            WpfMessageBox.Show(WpfWindow,
                "Quarterly taxes for this quarter have already been calculated." + Environment.NewLine +
                "Please uncalculate this quarter's taxes before entering tax payments.",
                "Quarterly Taxes Calculated",
                MessageBoxButton.OK,
                MessageBoxImage.Error);

            return;
        }

        try
        {
            // Get quarter data and last quarter's balance to add to payment window
            var prevQtr = SelectedQtrYearToCalculate.PrQuarter - 1;
            var prevYear = SelectedQtrYearToCalculate.PrYear;

            if (prevQtr <= 0)
            {
                prevQtr = 4;
                prevYear--;
            }

            // A separate table instance disposed at the end of the method, so this lookup does not
            // change the rows held by QuarterlyTaxTable.
            using var qtrTaxTable = new WahooORM.WahooTable<Galteza.Data.Tables.QuarterlyTax>();
            WahooTableConfiguration(qtrTaxTable);

            await qtrTaxTable.PrepareWahooQueryAndReadResults(
                    $"SELECT * FROM {nameof(QuarterlyTax)} WHERE {nameof(Galteza.Data.Tables.QuarterlyTax.PrYear)}={prevYear} AND {nameof(Galteza.Data.Tables.QuarterlyTax.PrQtr)}={prevQtr}")
                ;

            // Null when no record exists for the previous quarter.
            PrevQtrRecord = qtrTaxTable.Rows.FirstOrDefault();

            // Carries over only an unrefunded negative balance, shown as a positive amount:
            // Balance -125.40 with SendRefund false gives "$125.40"; any other case, including no
            // previous record, gives "$0.00".
            PrevQtrCarryOver = PrevQtrRecord is {SendRefund: false, Balance: < 0}
                ? (PrevQtrRecord.Balance * -1).ToString("$#0.00")
                : 0.ToString("$#0.00");

            // This return leaves the whole method, so the save step and the clearing of the
            // previous-quarter values below do not run.
            if (GaltezaWindowService.CogLoadWindow<IrsDepositsWindow>(WpfWindow, this) is not IrsDepositsWindow win)
                return;

            // The window binds to this view model, so edits go straight into
            // CurrentItem.IrsDepositsList and show PrevQtrCarryOver.
            win.DataContext = this;
            win.IsChildWindow = true;
            win.ShowMainWindowButton = Visibility.Collapsed;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.SaveWindowPosition = false;
            win.ShowMinimizeButton = false;

            // Defaults are filled in only for an empty list, so deposits entered earlier are kept.
            if (CurrentItem.IrsDepositsList.Count == 0)
                await SetDefaultIrsPaymentsAsync(CurrentItem, SelectedQtrYearToCalculate);

            // Blocks until the user closes the window; the save block below then persists whatever
            // the list holds.
            win.ShowDialog();
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue with the tax payments window.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue with the tax payments window. Please try again.",
                "Save Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.OK,
                MessageBoxOptions.None,
                0,
                e
            );
        }

        // serialize and update changes
        try
        {
            // This save runs even if the window block failed, provided a record is still selected.
            if (CurrentItem != null)
            {
                // Serialize without XML namespace declarations
                var ns = new XmlSerializerNamespaces();
                // An empty prefix mapped to an empty namespace keeps the default xmlns attributes
                // out of the stored XML.
                ns.Add(string.Empty, string.Empty);

                var xml = new XmlSerializer(typeof(SynchronizedObservableCollection<DatedAmount>));
                var sb = new StringBuilder();
                // The writer is disposed before the builder is read, so all output is flushed into
                // sb first.
                await using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { Async = true }))
                {
                    xml.Serialize(writer, CurrentItem.IrsDepositsList, ns);
                }
                // The deposit list is stored as an XML string in IrsDeposits and written to the
                // database by the update that follows.
                CurrentItem.IrsDeposits = sb.ToString().Trim();

                await QuarterlyTaxTable.UpdateAsync(CurrentItem);
            }
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "There was an issue saving the tax payments.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue saving the tax payments. Please try again.",
                "Save Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.OK,
                MessageBoxOptions.None,
                0,
                e
            );
        }


        PrevQtrRecord = null;
        PrevQtrCarryOver = null;
        // TotalIrsPayments is computed from the deposit list, so its change is raised by hand
        // after editing.
        OnPropertyChanged(nameof(TotalIrsPayments));
    }
}
